using System;
using Microsoft.Win32;
using WebKit;

namespace jcsmwl
{
    /// <summary>
    /// The game's settings under the registry key that mejoras reads: Resolution, Minimizer,
    /// minimize_key1 and minimize_key2.
    /// </summary>
    public class mu
    {
        private const string clave = "Software\\Webzen\\Mu\\Config";
        private static readonly string[] nombres = { "Resolution", "Minimizer", "minimize_key1", "minimize_key2" };
        private static readonly string[] porDefecto = { "2", "0", "1", "0" };
        private readonly string[] valores = new string[4];
        private string ultimoEvento = "";

        /// <summary>
        /// Opens the key, creating it and any missing value with its default, and loads the values.
        /// </summary>
        public void configurar()
        {
            using (RegistryKey config = Registry.CurrentUser.CreateSubKey(clave))
            {
                for (int i = 0; i < nombres.Length; i++)
                {
                    if (config.GetValue(nombres[i]) == null)
                    {
                        config.SetValue(nombres[i], porDefecto[i]);
                    }
                    valores[i] = config.GetValue(nombres[i]).ToString();
                }
            }
        }

        /// <summary>
        /// The loaded values as name=value pairs joined by "&amp;".
        /// </summary>
        public string obtenerConfiguracion()
        {
            string[] pares = new string[nombres.Length];
            for (int i = 0; i < nombres.Length; i++)
            {
                pares[i] = nombres[i] + "=" + valores[i];
            }
            return string.Join("&", pares);
        }

        /// <summary>
        /// Acts on the state of the options panel once for each URL it shows: "guardar" writes the
        /// values in the URL's query to the registry, "cerrar" hides the panel.
        /// </summary>
        public void manejarEventos(string estado, WebKitBrowser ventana, string weblauncher)
        {
            string evento = estado + " " + ventana.Url;
            if (evento == ultimoEvento)
            {
                return;
            }
            ultimoEvento = evento;
            if (estado == "guardar")
            {
                using (RegistryKey config = Registry.CurrentUser.CreateSubKey(clave))
                {
                    foreach (string par in ventana.Url.Query.TrimStart('?').Split('&'))
                    {
                        string[] partes = par.Split('=');
                        if (partes.Length == 2 && Array.IndexOf(nombres, partes[0]) >= 0)
                        {
                            config.SetValue(partes[0], Uri.UnescapeDataString(partes[1]));
                        }
                    }
                }
            }
            else if (estado == "cerrar")
            {
                ventana.Visible = false;
            }
        }
    }
}
