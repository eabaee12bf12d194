using System.IO;

namespace jcsmwl
{
    /// <summary>
    /// Reads the launcher's licence file and gives the addresses of the template's pages on the
    /// game's web site.
    /// </summary>
    public class join_server
    {
        public string config_serialKey;
        public string config_serialKeyTemplate;
        public string config_dominio;
        public string config_serverXML;
        public string Config_frontend;
        public string Config_configMenu;
        public string Config_stylesheet;

        /// <summary>
        /// Reads one name=value pair a line (serialKey, serialKeyTemplate, dominio, serverXML).
        /// Returns false when the file is missing or holds no serial key or no domain.
        /// </summary>
        public bool verificar(string archivo)
        {
            if (!File.Exists(archivo))
            {
                return false;
            }
            foreach (string linea in File.ReadAllLines(archivo))
            {
                string[] partes = linea.Split(new[] { '=' }, 2);
                if (partes.Length < 2)
                {
                    continue;
                }
                string valor = partes[1].Trim();
                switch (partes[0].Trim())
                {
                    case "serialKey":
                        config_serialKey = valor;
                        break;
                    case "serialKeyTemplate":
                        config_serialKeyTemplate = valor;
                        break;
                    case "dominio":
                        config_dominio = valor;
                        break;
                    case "serverXML":
                        config_serverXML = valor;
                        break;
                }
            }
            return !string.IsNullOrEmpty(config_serialKey) && !string.IsNullOrEmpty(config_dominio);
        }

        /// <summary>
        /// The template's frontend (index.php), options page and stylesheet, all in its folder on
        /// the domain.
        /// </summary>
        public void sincronizar_datos(string template)
        {
            string carpeta = "http://" + config_dominio + "/" + template + "/";
            Config_frontend = carpeta + "index.php";
            Config_configMenu = carpeta + "opciones.php";
            Config_stylesheet = carpeta + "estilo.css";
        }
    }
}
