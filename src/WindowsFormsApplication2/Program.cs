/*
 * Starts the main form and runs its message loop unless the form already disposed itself while it
 * was being built. After the loop ends, it registers a process-exit handler. When the process
 * exits, that handler marks a fixed list of bundled library and manifest files as hidden. The file
 * names are relative, so they resolve against the current working directory at exit time.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace WindowsFormsApplication2
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form1 principal = new Form1();
            // Form1 closes itself in its constructor when there is no internet or no licence file.
            if (!principal.IsDisposed)
            {
                Application.Run(principal);
            }

            // The handler is attached only after Application.Run returns, or after the form was
            // found already disposed. It therefore acts at the final process exit, not while the
            // form is running.
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);


        }


        private static void OnProcessExit(object sender, System.EventArgs e)
        {
            ArrayList archivos = new ArrayList();
            archivos.Add("Microsoft.Threading.Tasks.dll");
            archivos.Add("JavaScriptCore.dll");
            archivos.Add("libcurl.dll");
            archivos.Add("libeay32.dll");
            archivos.Add("libxml2.dll");
            archivos.Add("Newtonsoft.Json.dll");
            archivos.Add("pthreadVC2.dll");
            archivos.Add("ssleay32.dll");
            archivos.Add("WebKit.dll");
            archivos.Add("WebKit.Interop.dll");
            archivos.Add("WebKitBrowser.dll");
            archivos.Add("CFLite.dll");
            archivos.Add("icudt40.dll");
            archivos.Add("icuin40.dll");
            archivos.Add("icuuc40.dll");
            archivos.Add("cover.dll");
            archivos.Add("jcsmwl.dll");
            archivos.Add("libexslt.dll");
            archivos.Add("libxslt.dll");
            archivos.Add("Microsoft.Threading.Tasks.Extensions.Desktop.dll");
            archivos.Add("Microsoft.Threading.Tasks.Extensions.dll");
            archivos.Add("objc.dll");
            archivos.Add("SQLite3.dll");
            archivos.Add("WebKitBrowser.dll.manifest");




            // Each file is handled on its own. A missing or locked file makes SetAttributes throw,
            // and continue moves on to the next name instead of stopping the loop.
            foreach (string archivo in archivos)
            {
                try
                {
                    // SetAttributes replaces the whole attribute set, so any other flag such as
                    // ReadOnly is cleared and only Hidden remains.
                    File.SetAttributes(archivo, FileAttributes.Hidden);
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }
    }
}
