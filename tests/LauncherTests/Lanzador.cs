using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WebKit;
using WindowsFormsApplication2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the launcher's main window as Program does, in the folder where its licence file,
/// server.xml and the stand-in client sit, and stops its licence checker before it ticks.
/// </summary>
static class Lanzador
{
    public static Form1 Abrir()
    {
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        Form1 form = new Form1();
        Campo<System.Windows.Forms.Timer>(form, "checker").Stop();
        form.Show();
        return form;
    }

    /// <summary>Opens the launcher and waits until its game files update ends on #jugar.</summary>
    public static Form1 AbrirHastaJugar()
    {
        Form1 form = Abrir();
        Assert.True(Esperar(() => Web(form, "webkit").Url.AbsoluteUri.EndsWith("#jugar")));
        return form;
    }

    public static T Campo<T>(object objeto, string nombre)
    {
        return (T)objeto.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objeto);
    }

    public static WebKitBrowser Web(Form1 form, string nombre)
    {
        return Campo<WebKitBrowser>(form, nombre);
    }

    /// <summary>What the frontend's link to "#estado" does: a same-page change of the fragment.</summary>
    public static void Estado(WebKitBrowser web, string estado)
    {
        web.Navigate(web.Url.GetLeftPart(UriPartial.Query) + "#" + estado);
    }

    public static bool Esperar(Func<bool> condicion, int segundos = 20)
    {
        Stopwatch reloj = Stopwatch.StartNew();
        while (!condicion() && reloj.Elapsed.TotalSeconds < segundos)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return condicion();
    }

    public static string Progreso
    {
        get { return Application.UserAppDataPath + "/progress"; }
    }

    public static void Cerrar(Form1 form)
    {
        if (Directory.Exists(Progreso))
        {
            form.KillProgress_Server(Campo<SimpleHTTPServer>(form, "myServer"));
        }
        form.Dispose();
    }
}
