<html>
<head><title>Opciones</title><link rel="stylesheet" href="estilo.css"></head>
<body>
<a href="opciones.php?Resolution=1&Minimizer=1&minimize_key1=0&minimize_key2=3#guardar">Guardar: 800x600, minimizador, Shift+F5</a>
<a href="opciones.php?Resolution=2&Minimizer=0&minimize_key1=1&minimize_key2=0#guardar">Guardar: 1024x768, sin minimizador, Ctrl+F2</a>
<a href="#cerrar">Cerrar</a>
</body>
</html>
