<html>
<head><title>Launcher</title><link rel="stylesheet" href="estilo.css"></head>
<body>
<iframe src="http://localhost:7779/"></iframe>
<a href="#iniciar">Jugar</a>
<a href="#config">Opciones</a>
<a href="#minimizar">Minimizar</a>
<a href="#mantenimiento">Mantenimiento</a>
<a href="#cerrar">Cerrar</a>
<a href="http://www.example.com/">www.example.com</a>
</body>
</html>
