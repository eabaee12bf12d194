/*
 * Unit tests for join_server and mu. They check that the licence file is parsed and needs both a
 * serial key and a domain, and that the template's page addresses are built from the domain. They
 * also check that configurar fills in the missing registry values with their defaults, and that
 * manejarEventos acts only once for each pair of state and URL.
 */
using System.IO;
using jcsmwl;
using Microsoft.Win32;
using WebKit;
using Xunit;

public class JcsmwlTests
{
    [Fact]
    public void Verificar_lee_el_archivo_de_licencia_y_exige_clave_y_dominio()
    {
        string archivo = Path.GetTempFileName();
        // The domain keeps its port, and sincronizar_datos puts it unchanged into every address.
        File.WriteAllText(archivo, "serialKey=ABC\nserialKeyTemplate=T1\ndominio=juego.test:81\nserverXML=7\n");
        join_server servidor = new join_server();
        Assert.True(servidor.verificar(archivo));
        Assert.Equal(new[] { "ABC", "T1", "juego.test:81", "7" },
            new[] { servidor.config_serialKey, servidor.config_serialKeyTemplate, servidor.config_dominio, servidor.config_serverXML });

        // A file with a key but no dominio line fails, and so does a path that does not exist.
        File.WriteAllText(archivo, "serialKey=ABC\n");
        Assert.False(new join_server().verificar(archivo));
        Assert.False(new join_server().verificar(archivo + ".no"));
    }

    [Fact]
    public void Sincronizar_datos_da_las_paginas_del_template()
    {
        join_server servidor = new join_server { config_dominio = "juego.test:81" };
        servidor.sincronizar_datos("oscuro");
        Assert.Equal("http://juego.test:81/oscuro/index.php", servidor.Config_frontend);
        Assert.Equal("http://juego.test:81/oscuro/opciones.php", servidor.Config_configMenu);
        Assert.Equal("http://juego.test:81/oscuro/estilo.css", servidor.Config_stylesheet);
    }

    [Fact]
    public void Configurar_crea_los_valores_que_faltan()
    {
        // The false argument means a missing key raises no error. Once the key is gone, configurar
        // has to write all four defaults.
        Registry.CurrentUser.DeleteSubKeyTree("Software\\Webzen\\Mu\\Config", false);
        mu juego = new mu();
        juego.configurar();
        Assert.Equal("Resolution=2&Minimizer=0&minimize_key1=1&minimize_key2=0", juego.obtenerConfiguracion());
    }

    [Fact]
    public void Cada_estado_del_panel_se_atiende_una_vez()
    {
        mu juego = new mu();
        juego.configurar();
        WebKitBrowser panel = new WebKitBrowser();
        // A fresh browser has no loaded document, so this absolute URL counts as a navigation and
        // sets Url even if the download fails.
        panel.Navigate("http://127.0.0.1:8080/default/opciones.php?Resolution=3&Minimizer=1#guardar");
        juego.manejarEventos("guardar", panel, "");
        // The registry is changed behind the handler's back. The second call repeats the same
        // state and URL and returns early, so Resolution stays 0 while Minimizer keeps the 1 from
        // the first call.
        Registry.CurrentUser.CreateSubKey("Software\\Webzen\\Mu\\Config").SetValue("Resolution", "0");
        juego.manejarEventos("guardar", panel, "");
        juego.configurar();
        Assert.Contains("Resolution=0&Minimizer=1", juego.obtenerConfiguracion());
    }
}
