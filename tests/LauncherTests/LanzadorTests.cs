/*
 * Integration tests that open Form1 through the Lanzador helpers. They wait for the main page to
 * reach #jugar, drive it by changing the URL fragment, and read private fields and methods by
 * reflection. They cover the file update, the progress page on port 7779, a start with no licence
 * file, the cerrar, minimizar, mantenimiento and config states, game starts with and without the
 * minimizer, and dragging the window. The tests share the working folder, the game's registry key
 * and the port, which is why the assembly turns off parallel test runs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using jcsmwl;
using Microsoft.Win32;
using WindowsFormsApplication2;
using Xunit;
using static Lanzador;

public class LanzadorTests
{
    // The display mode as user32 keeps it, the same library CResolution changes it through.
    [DllImport("user32")]
    private static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE1 devMode);

    /// <summary>
    /// Reads the mode that is active now (modeNum -1 is ENUM_CURRENT_SETTINGS, as in CResolution),
    /// not the size Screen caches.
    /// </summary>
    private static Size ModoPantalla()
    {
        DEVMODE1 modo = new DEVMODE1();
        EnumDisplaySettings(null, -1, ref modo);
        return new Size(modo.dmPelsWidth, modo.dmPelsHeight);
    }

    /// <summary>
    /// Reads a file of stubs/site, five folders above the test output folder, so it can be compared
    /// with what the launcher downloaded.
    /// </summary>
    private static string Sitio(string ruta)
    {
        return File.ReadAllText("../../../../../stubs/site/" + ruta);
    }

    [Fact]
    public void Inicio_actualiza_los_archivos_y_termina_en_jugar()
    {
        // Deleting cover.dll and data/uno.txt and altering data/dos.txt forces the update to fetch
        // all three again.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        File.Delete("cover.dll");
        File.Delete("data/uno.txt");
        Directory.CreateDirectory("data");
        File.WriteAllText("data/dos.txt", "alterado");
        Form1 form = AbrirHastaJugar();
        try
        {
            Assert.Equal(Sitio("update/data/uno.txt"), File.ReadAllText("data/uno.txt"));
            Assert.Equal(Sitio("update/data/dos.txt"), File.ReadAllText("data/dos.txt"));
            // The update writes the version on the first line of cover.dll.
            Assert.Equal("1.0.1.1", File.ReadAllLines("cover.dll")[0]);
            Assert.Contains("Nuevo evento", Web(form, "webusuario").DocumentText);
            Assert.Equal(new Size(600, 300), Web(form, "webusuario").Size);
            // The private status field is expected to be false once the update has finished.
            Assert.False(Campo<bool>(form, "status"));
        }
        finally
        {
            Cerrar(form);
        }
    }

    [Fact]
    public void La_pagina_de_progreso_se_sirve_en_7779_hasta_que_se_quita()
    {
        Form1 form = AbrirHastaJugar();
        WebClient cliente = new WebClient();
        // After the update, the progress page shows 100%. A call to porcentaje rewrites it with
        // the new value.
        Assert.Contains(">100%<", cliente.DownloadString("http://localhost:7779/"));
        form.porcentaje(37.5f);
        Assert.Contains(">37.5%<", cliente.DownloadString("http://localhost:7779/"));
        // Stopping the server deletes the progress folder, and the port stops answering. The form
        // is then disposed directly, because Cerrar would find no folder to clean up.
        form.KillProgress_Server(Campo<SimpleHTTPServer>(form, "myServer"));
        Assert.False(Directory.Exists(Progreso));
        Assert.Throws<WebException>(() => cliente.DownloadString("http://localhost:7779/"));
        form.Dispose();
    }

    [Fact]
    public void Sin_archivo_de_licencia_termina_sin_error()
    {
        // An empty temporary folder as the working directory means there is no licence file. The
        // real executable runs as its own process and must exit with code 0 within 60 s.
        string carpeta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        ProcessStartInfo inicio = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WindowsFormsApplication2.exe"))
        {
            WorkingDirectory = carpeta,
            UseShellExecute = false
        };
        using (Process lanzador = Process.Start(inicio))
        {
            Assert.True(lanzador.WaitForExit(60000));
            Assert.Equal(0, lanzador.ExitCode);
        }
        Directory.Delete(carpeta, true);
    }

    [Fact]
    public void Cerrar_cierra_el_lanzador()
    {
        Form1 form = AbrirHastaJugar();
        // The cerrar state both disposes the form and removes the progress folder, so no Cerrar
        // follows.
        Estado(Web(form, "webkit"), "cerrar");
        Assert.True(Esperar(() => form.IsDisposed));
        Assert.False(Directory.Exists(Progreso));
    }

    [Fact]
    public void Minimizar_y_mantenimiento_vuelven_a_la_pagina_cargada()
    {
        Form1 form = AbrirHastaJugar();
        try
        {
            string cargada = Web(form, "webkit").Url.AbsoluteUri;
            foreach (string estado in new[] { "minimizar", "mantenimiento" })
            {
                Estado(Web(form, "webkit"), estado);
                Assert.True(Esperar(() => Web(form, "webkit").Url.AbsoluteUri == cargada));
            }
            // A state the timer does not handle leaves the page as it is, and its tick returns.
            Estado(Web(form, "webkit"), "actualizame");
            // The tick runs on a pool thread with a null sender. Wait(5000) makes a tick that
            // never returns fail the assertion instead of blocking the test run.
            MethodInfo tick = typeof(Form1).GetMethod("disparador_estados_principal_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Task.Run(() => tick.Invoke(form, new object[] { null, EventArgs.Empty })).Wait(5000));
        }
        finally
        {
            Cerrar(form);
        }
    }

    [Fact]
    public void Config_abre_las_opciones_que_guardan_y_se_cierran()
    {
        mu juego = new mu();
        // Calling configurar first makes sure the key holds all four values. The options page's
        // query should be exactly those values, followed by the language.
        juego.configurar();
        Form1 form = AbrirHastaJugar();
        try
        {
            Estado(Web(form, "webkit"), "config");
            Assert.True(Esperar(() => Web(form, "webkitconfig").Visible));
            Assert.Contains("?" + juego.obtenerConfiguracion() + "&idioma=", Web(form, "webkitconfig").Url.AbsoluteUri);
            // The panel has loaded opciones.php once its text holds the link to #guardar.
            Assert.True(Esperar(() => Web(form, "webkitconfig").DocumentText.Contains("#guardar")));
            // Navigates the way that link would, with new values in the query. The wait re-reads
            // the registry until all four values have been stored.
            Web(form, "webkitconfig").Navigate(new Uri(Web(form, "webkitconfig").Url, "opciones.php?Resolution=3&Minimizer=1&minimize_key1=2&minimize_key2=10#guardar").AbsoluteUri);
            Assert.True(Esperar(() => { juego.configurar(); return juego.obtenerConfiguracion() == "Resolution=3&Minimizer=1&minimize_key1=2&minimize_key2=10"; }));
            Estado(Web(form, "webkitconfig"), "cerrar");
            // The cerrar state on the options panel only hides it; the launcher stays open.
            Assert.True(Esperar(() => !Web(form, "webkitconfig").Visible));
        }
        finally
        {
            Cerrar(form);
        }
    }

    /// <summary>
    /// Starts the game from the frontend; while it plays, mientrasJuega is called every 200 ms
    /// until it returns true.
    /// </summary>
    private static string IniciarJuego(string minimizer, Func<bool> mientrasJuega)
    {
        // Written before the launcher opens, so it reads these values when the game starts.
        using (RegistryKey config = Registry.CurrentUser.CreateSubKey("Software\\Webzen\\Mu\\Config"))
        {
            config.SetValue("Minimizer", minimizer);
            config.SetValue("Resolution", "1");
        }
        File.Delete("started.txt");
        Form1 form = AbrirHastaJugar();
        // A WinForms timer ticks on the UI thread while Esperar pumps messages. It calls
        // mientrasJuega every 200 ms until that returns true.
        Timer reloj = new Timer { Interval = 200 };
        reloj.Tick += delegate
        {
            if (mientrasJuega())
            {
                reloj.Stop();
            }
        };
        reloj.Start();
        try
        {
            Estado(Web(form, "webkit"), "iniciar");
            Assert.True(Esperar(() => Web(form, "webkit").Url.AbsoluteUri.EndsWith("#jugar"), 40));
            Assert.False(Directory.Exists(Progreso));
            return File.ReadAllText("started.txt").Trim();
        }
        finally
        {
            reloj.Dispose();
            Cerrar(form);
        }
    }

    [Fact]
    public void Iniciar_sin_minimizador_espera_al_cliente()
    {
        // With Minimizer 0 the callback returns true at once. The client is started with the
        // connect address and port.
        Assert.Equal("main.exe connect /u127.0.0.1 /p44405", IniciarJuego("0", () => true));
    }

    [Fact]
    public void Iniciar_con_minimizador_cambia_el_modo_y_la_tecla_lo_alterna()
    {
        // modos[0] holds the mode while playing, and modos[1] and modos[2] the mode after each of
        // two key messages.
        Size original = Screen.PrimaryScreen.Bounds.Size;
        Size[] modos = new Size[3];
        Func<bool> teclas = delegate
        {
            // The minimizer form is looked up by its name and only used once it is visible.
            Form mejoras = Application.OpenForms["mejoras"];
            if (mejoras == null || !mejoras.Visible)
            {
                return false;
            }
            MethodInfo wndProc = typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            modos[0] = ModoPantalla();
            for (int i = 1; i < 3; i++)
            {
                // Builds the message on mejoras' own handle and hands it straight to the protected
                // WndProc, as if the key had been pressed.
                object[] mensaje = { Message.Create(mejoras.Handle, 0x0312, (IntPtr)1, IntPtr.Zero) };
                wndProc.Invoke(mejoras, mensaje);
                modos[i] = ModoPantalla();
            }
            return true;
        };
        Assert.Equal("main.exe connect /u127.0.0.1 /p44405", IniciarJuego("1", teclas));
        // With Resolution 1 the game plays at 800x600. The first key press restores the original
        // mode and the second returns to 800x600. Once the game ends, the original mode is back.
        Assert.Equal(new[] { new Size(800, 600), original, new Size(800, 600) }, modos);
        Assert.Equal(original, ModoPantalla());
    }

    [Fact]
    public void El_panel_superior_arrastra_la_ventana()
    {
        // Abrir is enough here, because dragging needs no loaded page.
        Form1 form = Abrir();
        try
        {
            Control panel = Campo<Control>(form, "panel1");
            MethodInfo raton = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo mover = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo soltar = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
            // Left button pressed at (10, 10) in the panel. The location is read only after the
            // first move, so only the change of 50 by 60 between the two cursor positions is
            // compared.
            MouseEventArgs izquierdo = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);
            raton.Invoke(panel, new object[] { izquierdo });
            Cursor.Position = new Point(300, 200);
            mover.Invoke(panel, new object[] { izquierdo });
            Point antes = form.Location;
            Cursor.Position = new Point(350, 260);
            mover.Invoke(panel, new object[] { izquierdo });
            Assert.Equal(new Point(antes.X + 50, antes.Y + 60), form.Location);
            // After the button is released, moving the cursor to (100, 100) must leave the window
            // where it is.
            soltar.Invoke(panel, new object[] { izquierdo });
            Cursor.Position = new Point(100, 100);
            mover.Invoke(panel, new object[] { izquierdo });
            Assert.Equal(new Point(antes.X + 50, antes.Y + 60), form.Location);
        }
        finally
        {
            Cerrar(form);
        }
    }
}
