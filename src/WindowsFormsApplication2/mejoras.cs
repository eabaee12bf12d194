/*
 * Runs the game executable from an invisible borderless form. When the registry value Minimizer is
 * "1", it switches the display to the game's configured resolution and adopts the game window as a
 * child placed at a centred position. It also registers a global hotkey that hides both windows at
 * the original resolution and shows them again at the chosen one. The constructor's order matters:
 * it turns the error-report UI off, records the screen size, reads settings, builds the form,
 * adjusts the screen, registers the hotkey and finally starts the client. When the game exits, the
 * resolution and error-report setting are restored and the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;


namespace WindowsFormsApplication2
{
    public class mejoras : System.Windows.Forms.Form
    {

        //constantes
        const int SW_SHOWMINNOACTIVE = 7;
        /// <summary>
        /// The same id is passed to RegisterHotKey and compared with the WM_HOTKEY wParam in
        /// WndProc.
        /// </summary>
        const int MYACTION_HOTKEY_ID = 1;
        //enums
        enum WindowStyles : long
        {
            /// <summary>
            /// This value is used as the entire window style of the game window, so every other
            /// style bit is removed when it is applied.
            /// </summary>
            WS_GROUP = 0x00020000L
        }
        enum WindowLongFlags : int
        {
            GWL_STYLE = -16,
        }
        //variables

        private bool activado = false;
        /// <summary>
        /// x and y hold the game window's position, computed by ajustaPantalla. They stay 0 when
        /// Minimizer is not "1" or the resolution setting is unknown.
        /// </summary>
        private int x;
        private int y;
        /// <summary>
        /// The primary screen size is captured before any resolution change, so it can be restored
        /// on hotkey or game exit.
        /// </summary>
        private int original_Width = 0;
        private int original_Height = 0;
        /// <summary>
        /// These hold the chosen game resolution, which is reapplied when the hotkey shows the
        /// windows again.
        /// </summary>
        private int elegido_Height = 0;
        private int elegido_Width = 0;
        private string archivoMain;
        private string ejec;
        private string args;
        /// <summary>
        /// This is compared as a string: only "1" enables embedded mode.
        /// </summary>
        private string minimizer = "";
        /// <summary>
        /// This is set only in embedded mode. The else branch of iniciarCliente declares its own
        /// local, which shadows this field.
        /// </summary>
        private Process mu = null;
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        private static extern IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int W, int H, uint uFlags);
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Winapi)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vlc);
        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        [DllImport("USER32.DLL")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// This delegate lets cerrar re-invoke itself on the form's UI thread.
        /// </summary>
        private delegate void cerrarcallback(mejoras form);

        private System.ComponentModel.IContainer components = null;

        //inicio app
        public mejoras(string argumentos, string ejecutable)
        {
            // Error-report UI is turned off before the game starts and turned back on by
            // fix_closeCrash(false) when the game ends.
            fix_closeCrash(true);
            save_screenConfig();
           
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
            // The key and the Minimizer value must both exist. If either is missing, OpenSubKey or
            // GetValue yields null and the following calls throw.
            Microsoft.Win32.RegistryKey regConfig = regKey.OpenSubKey("Software\\Webzen\\Mu\\Config", true);
            minimizer = regConfig.GetValue("Minimizer").ToString();
            regConfig.Close();
            ejec = ejecutable;
            args = argumentos;
            InitializeComponent();
            if (minimizer == "1")
            {
                ajustaPantalla();
            }
            setearTeclas();
            // This call must come last. In embedded mode it shows this form modally, so the
            // constructor returns only after the form closes.
            iniciarCliente();

        }
        /// <summary>
        /// Bounds is the full screen including the taskbar, unlike WorkingArea, which
        /// ajustaPantalla uses for centring.
        /// </summary>
        private void save_screenConfig() {
            var pantalla = Screen.PrimaryScreen;
            original_Width= pantalla.Bounds.Width;
            original_Height = pantalla.Bounds.Height;

        }
        /// <summary>
        /// Passing true writes DontShowUI = 1 and passing false writes 0, both in the current
        /// user's Windows Error Reporting key, which must already exist.
        /// </summary>
        private void fix_closeCrash(bool iniciar) {
            if (iniciar)
            {
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey regConfig = regKey.OpenSubKey("Software\\Microsoft\\Windows\\Windows Error Reporting", true);
                regConfig.SetValue("DontShowUI", 1, Microsoft.Win32.RegistryValueKind.DWord);
                regConfig.Close();
            }
            else
            {
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey regConfig = regKey.OpenSubKey("Software\\Microsoft\\Windows\\Windows Error Reporting", true);
                regConfig.SetValue("DontShowUI", 0, Microsoft.Win32.RegistryValueKind.DWord);
                regConfig.Close();
            }
        }
        private void iniciarCliente()
        {
            if (minimizer == "1")
            {
                archivoMain = ejec;
                ProcessStartInfo start = new ProcessStartInfo();
                // The executable is resolved against the application folder here. The non-embedded
                // branch passes the name unchanged.
                start.FileName = Application.StartupPath + "\\" + archivoMain;
                start.Arguments = args;
                start.CreateNoWindow = false;
                start.UseShellExecute = false;
                mu = Process.Start(start);
                // This gives the game five seconds to create its main window before
                // MainWindowHandle is read for the calls below.
                Thread.Sleep(5000);
                SetWindowLong(mu.MainWindowHandle, (int)WindowLongFlags.GWL_STYLE, (int)WindowStyles.WS_GROUP);
                // The game window becomes a child of this form, so it is hidden and shown along
                // with it.
                SetParent(mu.MainWindowHandle, this.Handle);
                // The flags are SWP_NOSIZE | SWP_NOZORDER | SWP_SHOWWINDOW. The call moves the
                // window to (x, y) relative to this form's client area, keeps its size and shows
                // it.
                SetWindowPos(mu.MainWindowHandle, 0, x, y, 0, 0, 0x0004 | 0x0040 | 0x0001);
                // Exited is raised only when EnableRaisingEvents is true. It arrives on a worker
                // thread, which is why myProcess_Exited closes the form through cerrar.
                mu.EnableRaisingEvents = true;
                mu.Exited += new EventHandler(myProcess_Exited);
                // ShowDialog blocks until myProcess_Exited closes the form.
                this.ShowDialog();
                this.Close();

            }
            else
            {
                archivoMain = ejec;
                // This branch waits for the game inside the constructor, so the form is never
                // shown. It then restores the error-report setting.
                Process mu = Process.Start(archivoMain, args);
                mu.WaitForExit();
                fix_closeCrash(false);
                this.Close();
            }

        }
        /// <summary>
        /// This restores the original resolution, releases the process handle, re-enables the
        /// error-report UI and then closes the form from the UI thread.
        /// </summary>
        private void myProcess_Exited(object sender, System.EventArgs e)
        {
            new Resolution.CResolution(original_Width, original_Height);
            mu.Close();
            fix_closeCrash(false);
            cerrar(this);
        }
        private void cerrar(mejoras form)
        {

            // When called from the worker thread, Invoke runs cerrar again on the UI thread. There
            // InvokeRequired is false, so Close is called directly.
            if (form.InvokeRequired)
            {
                cerrarcallback r = new cerrarcallback(cerrar);
                this.Invoke(r, new object[] { form });
            }
            else
                form.Close();
        }

        private void setearTeclas()
        {

            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey regConfig = regKey.OpenSubKey("Software\\Webzen\\Mu\\Config", true);
            string modificador = regConfig.GetValue("minimize_key1").ToString();
            string tecla = regConfig.GetValue("minimize_key2").ToString();
            regConfig.Close();
            int modificadorkey;
            Keys teclakey;
            // minimize_key1 selects the modifier: "0" is MOD_SHIFT, "1" is MOD_CONTROL, "2" is
            // MOD_ALT, and anything else means no modifier.
            switch (modificador)
            {
                case "0":
                    modificadorkey = 0x0004;
                    break;
                case "1":
                    modificadorkey = 0x0002;
                    break;
                case "2":
                    modificadorkey = 0x0001;
                    break;
                default:
                    modificadorkey = 0x0000;
                    break;
            }
            // minimize_key2 values "0" to "10" map to F2 to F12. For example, "3" gives F5. Any
            // other value falls back to Enter.
            switch (tecla)
            {
                case "0":
                    teclakey = Keys.F2;
                    break;
                case "1":
                    teclakey = Keys.F3;
                    break;
                case "2":
                    teclakey = Keys.F4;
                    break;
                case "3":
                    teclakey = Keys.F5;
                    break;
                case "4":
                    teclakey = Keys.F6;
                    break;
                case "5":
                    teclakey = Keys.F7;
                    break;
                case "6":
                    teclakey = Keys.F8;
                    break;
                case "7":
                    teclakey = Keys.F9;
                    break;
                case "8":
                    teclakey = Keys.F10;
                    break;
                case "9":
                    teclakey = Keys.F11;
                    break;
                case "10":
                    teclakey = Keys.F12;
                    break;
                default:
                    teclakey = Keys.Enter;
                    break;
            }
            // The hotkey is registered on this form's handle, so the system posts WM_HOTKEY to
            // WndProc. This runs in both modes, not only in embedded mode.
            RegisterHotKey(this.Handle, MYACTION_HOTKEY_ID, modificadorkey, (int)teclakey);

        }
        /// <summary>
        /// This maps the Resolution registry index to a "WxH" string. An unknown index gives
        /// "1024x768".
        /// </summary>
        private string configuracion()
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey regConfig = regKey.OpenSubKey("Software\\Webzen\\Mu\\Config", true);
            string resolucion = regConfig.GetValue("Resolution").ToString();
            regConfig.Close();
            switch (resolucion)
            {
                case "0":
                    return "640x480";
                case "1":
                    return "800x600";
                case "2":
                    return "1024x768";
                case "3":
                    return "1280x1024";
            }
            return "1024x768";
        }

        /// <summary>
        /// For each known size, this switches the display, parses the width and height back out of
        /// the string and centres the game window in the working area. For example, 800x600 on a
        /// 1920x1040 working area gives x = (1920 - 800) / 2 = 560 and y = (1040 - 600) / 2 - 10 =
        /// 210.
        /// </summary>
        private void ajustaPantalla()
        {
            int ancho;
            int alto;
            string configuracion_string = configuracion();
            if (configuracion_string == "640x480")
            {
                new Resolution.CResolution(640, 480);
                // configuracion() is read again from the registry here. The fixed Substring
                // offsets fit this string's digit counts: "640x480" has width at 0 and height at
                // 4.
                ancho = Convert.ToInt32(configuracion().Substring(0, 3));
                alto = Convert.ToInt32(configuracion().Substring(4, 3));
                x = (Screen.PrimaryScreen.WorkingArea.Width - ancho) / 2;
                y = (Screen.PrimaryScreen.WorkingArea.Height - alto) / 2;
                elegido_Width = 640;
                elegido_Height = 480;

            }
            if (configuracion_string == "800x600")
            {
                new Resolution.CResolution(800, 600);
                ancho = Convert.ToInt32(configuracion().Substring(0, 3));
                alto = Convert.ToInt32(configuracion().Substring(4, 3));
                x = (Screen.PrimaryScreen.WorkingArea.Width - ancho) / 2;
                y = ((Screen.PrimaryScreen.WorkingArea.Height - alto) / 2)-10;
                elegido_Width = 800;
                elegido_Height = 600;
            }
            if (configuracion_string == "1024x768")
            {
                new Resolution.CResolution(1024, 768);
                // The 1024 width has four digits, so the height starts at offset 5. The y offset
                // also subtracts 25 before halving.
                ancho = Convert.ToInt32(configuracion().Substring(0, 4));
                alto = Convert.ToInt32(configuracion().Substring(5, 3));
                x = (Screen.PrimaryScreen.WorkingArea.Width - ancho) / 2;
                y = ((Screen.PrimaryScreen.WorkingArea.Height - alto - 25) / 2);
                elegido_Width = 1024;
                elegido_Height = 768;
            }
            if (configuracion_string == "1280x1024")
            {
                new Resolution.CResolution(1280, 1024);
                ancho = Convert.ToInt32(configuracion().Substring(0, 4));
                alto = Convert.ToInt32(configuracion().Substring(5, 4));
                x = (Screen.PrimaryScreen.WorkingArea.Width - ancho) / 2;
                y = (Screen.PrimaryScreen.WorkingArea.Height - alto) / 2;
                elegido_Width = 1280;
                elegido_Height = 1024;
            }

        }
        protected override void WndProc(ref Message m)
        {
            // 0x0312 is WM_HOTKEY. The first press, with activado false, restores the original
            // resolution and hides both windows. The next press applies the chosen resolution and
            // shows them again.
            if (m.Msg == 0x0312 && m.WParam.ToInt32() == MYACTION_HOTKEY_ID)
            {
                if (this.activado == true)
                {

                    new Resolution.CResolution(elegido_Width, elegido_Height);
                    maximizar();
                    this.activado = false;
                }
                else
                {
                    new Resolution.CResolution(original_Width, original_Height);
                    minimizar();
                    this.activado = true;
                }



            }
            // Every message, the hotkey included, is still passed to the base handler.
            base.WndProc(ref m);
        }

        private void minimizar()
        {

            // ShowWindow command 0 is SW_HIDE. It is applied to this process's main window and to
            // the game window.
            Process actual = Process.GetCurrentProcess();

            ShowWindow(actual.MainWindowHandle, 0);
            ShowWindow(mu.MainWindowHandle, 0);

        }
        private void maximizar()
        {

            Process actual = Process.GetCurrentProcess();

            // Command 5 is SW_SHOW, which reverses minimizar for both windows.
            ShowWindow(actual.MainWindowHandle, 5);
            ShowWindow(mu.MainWindowHandle, 5);

        }

        private void mejoras_Load(object sender, EventArgs e)
        {

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            
        }
        /// <summary>
        /// A magenta background combined with a magenta TransparencyKey makes the 1x1 borderless
        /// form see-through.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // mejoras
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Magenta;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "mejoras";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "muWlauncher";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.Load += new System.EventHandler(this.mejoras_Load);
            this.ResumeLayout(false);

        }
    }
    /// <summary>
    /// This panel adds the WS_EX_TRANSPARENT extended style (0x20) and skips background painting,
    /// so whatever lies beneath it stays visible.
    /// </summary>
    public class TransparentPanel : Panel
    {
        public TransparentPanel()
        {
            
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The style bit is OR'ed in, which keeps the base class's extended styles intact.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //do nothing
        }

    }
}
