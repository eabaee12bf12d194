/*
 * Runs a borderless launcher window. It checks DNS reachability and a license, reads update and
 * client settings from server.xml, checks its own build against a remote update index, compares
 * local files with a remote MD5 list, downloads the ones that differ and then opens mejoras with
 * the executable and arguments read from server.xml. Three browsers work together: webkit shows
 * the weblauncher page, and comprobar_estados polls its URL fragment (#actualizame, #config,
 * #iniciar, #cerrar and others) every second; webkitconfig is polled every 500 ms; webusuario
 * shows the notices page. Download progress is written as a self-refreshing index.html in a folder
 * under the user's application data and handed to a SimpleHTTPServer. The flags updateTermino and
 * noActualizo, set as the update advances, decide which fragment requests are acted on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using WebKit;
using jcsmwl;
using System.Globalization;

namespace WindowsFormsApplication2
{
    public partial class Form1 : Form
    {
        private string rutaLocal = "";
        /// <summary>
        /// Result of the license check made in the constructor with config_serialKey; checker_Tick
        /// reads it on its first tick and closes the form when it is false.
        /// </summary>
        private bool status;
        private bool fixCloseWindow = false;
        private string primeraURL = "";
        private string idioma;
        /// <summary>
        /// Sent as the p parameter of the first #actualizame URL, so that page starts at p=1.
        /// </summary>
        private double contador = 1;
        private string rutaActualizacion = "";
        private string rutaCRCupdate = "";
        private string versiones = "";
        /// <summary>
        /// Build of this launcher. It is written to cover.dll on first run, passed to leerServerXML
        /// as the expected remote version, and compared with the build named in the update index in
        /// UpdateBuild.
        /// </summary>
        private string version = "1.0.1.1";
        private string argumentos = "";
        private string ejecutable = "";
        private string standaloneMode = "";
        private string serverXML;
        private string indexUser;
        /// <summary>
        /// Set once the integrity check has been started, or when the license fails. Together with
        /// noActualizo it decides whether a #config request opens the configuration browser or is
        /// sent back to #actualizame.
        /// </summary>
        private bool updateTermino = false;
        /// <summary>
        /// Set when updateParcial reaches its final navigation to #jugar, whether or not any file
        /// was downloaded.
        /// </summary>
        private bool noActualizo = false;
        private string weblauncher;
        private string webConfig;
        private string hojaEstilos;
        /// <summary>
        /// leerServerXML fills this from "mantenimiento:off", so index 1 holds the value sent as
        /// the mantenimiento URL parameter; it stays empty if server.xml could not be read.
        /// </summary>
        private string[] estadoMantenimiento = new string[0];
        private string dominio;
        private string testInternet = "www.google.com";
        private string archivo = @".\sgac\ac.exe";
        /// <summary>
        /// Supplies the license file check and the domain, page and stylesheet settings read in the
        /// constructor.
        /// </summary>
        private join_server connect_server = new join_server();
        private mu juego = new mu();
        private bool fixdecarga;
        /// <summary>
        /// Used by webusuario_Navigating: false lets the next navigation load inside the control,
        /// true sends it to the shell instead.
        /// </summary>
        private bool mainIndex = false;
        /// <summary>
        /// Folder under the user's application data that holds the progress page;
        /// InitProgress_Server creates it and KillProgress_Server removes it.
        /// </summary>
        private string myFolder;
        private SimpleHTTPServer myServer;

        /// <summary>
        /// The call order matters: weblauncher must be set before InitProgress_Server builds the
        /// first progress page, the controls must exist before leerServerXML navigates webusuario,
        /// and leerServerXML must run before UpdateBuild and iniciarComprobacion, which use
        /// standaloneMode, versiones and the update paths it fills.
        /// </summary>
        public Form1()
        {
            // Reachability is judged only by resolving testInternet through DNS; no connection is
            // opened.
            if (AccesoInternet(testInternet))
            {
                if (connect_server.verificar("licencia.key"))
                {
                    string serialKey = connect_server.config_serialKey;
                    Serial_Key my_timbrado = new Serial_Key();
                    // A non-empty template replaces the key passed to checkTemplate, while status
                    // is still computed from config_serialKey.
                    if (connect_server.config_serialKeyTemplate != null && connect_server.config_serialKeyTemplate != "")
                    {
                        serialKey = connect_server.config_serialKeyTemplate;
                    }
                    dominio = connect_server.config_dominio;
                    connect_server.sincronizar_datos(my_timbrado.checkTemplate(serialKey));
                    weblauncher = connect_server.Config_frontend;
                    webConfig = connect_server.Config_configMenu;
                    hojaEstilos = connect_server.Config_stylesheet;
                    indexUser = connect_server.config_serverXML;
                    serverXML = "server.xml";
                    // Needs weblauncher, set just above, because htmlbar calls Replace on it.
                    InitProgress_Server();
                    InitializeComponent();
                    setearIdioma();
                    leerServerXML(version);
                    UpdateBuild();
                    status = my_timbrado.Check(connect_server.config_serialKey);
                    // The timer keeps the default WinForms interval, so checker_Tick runs soon
                    // after the message loop starts and acts on status.
                    checker.Start();
                    juego.configurar();
                    iniciarComprobacion();
                    // These handlers are attached after iniciarComprobacion has already called
                    // Navigate on webkit and added its own DocumentCompleted handler.
                    this.webkit.Navigating += new WebBrowserNavigatingEventHandler(this.webkit_Navigating);
                    this.webkit.Navigated += new WebBrowserNavigatedEventHandler(this.webkit_Navigated);
                    this.webkitconfig.Navigated += new WebBrowserNavigatedEventHandler(this.webkitconfig_Navigated);
                }
                else
                {
                    // InitProgress_Server has not run on this path or on the no-internet path
                    // below, so myServer is still null and KillProgress_Server returns at once.
                    KillProgress_Server(myServer);
                    this.Close();
                    Application.ExitThread();
                    Application.Exit();
                }
            }
            else
            {
                KillProgress_Server(myServer);
                MessageBox.Show("No hay conexion a internet. Tambien es posible que nuestro servidor este en mantenimiento.\nVerifica si no hay problemas en tu conexion. De no ser asi  te pedimos disculpas, estamos trabajando para estar pronto ONLINE.", "Revisa tu conexion");
                this.Close();
            }
            
        }

        /// <summary>
        /// Builds the progress page, which reloads itself every 2 seconds, links estilo.css from
        /// the folder of web (the "index.php" part removed) and sets the width of the .carga bar
        /// from num; the label always shows num with up to two decimals.
        /// </summary>
        private string htmlbar(float num, string web)
        {
            // Below 8 the bar width is held at 8%: num 5 gives width 8% and label "5%".
            if (num < 8)
            {
                string etiqueta = "<html><head><meta http-equiv='CACHE-CONTROL' content='no-cache'>"+
                    "<link rel='stylesheet' href='" + web.Replace("index.php", "") + "estilo.css'><style>"+
                    ".carga{width:8% !important;}</style><META HTTP-EQUIV='refresh' CONTENT='2'></head>"+
                    "<body><span style='margin:0px !important;' class='carga'>" + num.ToString("0.##") + "%</span></body></html>";
                return etiqueta;
            }
            else if(num == 100)
            {
                string etiqueta = "<html><head><meta http-equiv='CACHE-CONTROL' content='no-cache'>" +
                    "<link rel='stylesheet' href='" + web.Replace("index.php", "") + "estilo.css'><style>" +
                    ".carga{width:100% !important;}</style><META HTTP-EQUIV='refresh' CONTENT='2'></head>" +
                    "<body><span style='margin:0px !important;' class='carga'>" + num.ToString("0.##") + "%</span></body></html>";
                return etiqueta;
            }
            else
            {
                // Between 8 and 100 the width is Math.Round(num), which rounds halves to even:
                // 42.5 gives width 42% and label "42.5%".
                string etiqueta = "<html><head><meta http-equiv='CACHE-CONTROL' content='no-cache'><link rel='stylesheet' href='" +
                    web.Replace("index.php", "") + "estilo.css'><style>.carga{width:" +
                    Math.Round(num) + "% !important;}</style><META HTTP-EQUIV='refresh' CONTENT='2'></head>" +
                    "<body><span style='margin:0px !important;' class='carga'>" + num.ToString("0.##") + "%</span></body></html>";
                return etiqueta;
            }
        }

        /// <summary>
        /// Writes a 0% page before any download and serves the folder through SimpleHTTPServer on
        /// port 7779; File.CreateText overwrites a page left by an earlier run.
        /// </summary>
        public void InitProgress_Server()
        {
            myFolder = Application.UserAppDataPath + "\\progress\\";
            Directory.CreateDirectory(myFolder);
            StreamWriter write = File.CreateText(myFolder + "index.html");
            write.WriteLine(htmlbar(0, weblauncher));
            write.Close();
            myServer = new SimpleHTTPServer(myFolder, 7779);
        }

        /// <summary>
        /// Stops the server, then deletes index.html and myFolder. Directory.Delete without
        /// recursion needs an empty folder, and the code here writes only index.html into it. Null
        /// means the server was never created.
        /// </summary>
        public void KillProgress_Server(SimpleHTTPServer servidor)
        {
            if (servidor == null)
            {
                return;
            }
            servidor.Stop();
            File.Delete(myFolder + "index.html");
            Directory.Delete(myFolder);
        }

        private void mostrar(string url)
        {
            MessageBox.Show(url);
        }

        // mouse listener
        bool isMouseDown = false;
        Point mouseOffset;

        /// <summary>
        /// panel1 is the drag handle of the borderless form. The offset is minus the click point in
        /// the panel, minus border and caption sizes, plus 25: a click at (10,5) with a 4x4 border
        /// and a 23-pixel caption gives (-14,-7).
        /// </summary>
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                        
                int xOffset = -e.X - SystemInformation.FrameBorderSize.Width;
                int yOffset = -e.Y - SystemInformation.CaptionHeight - SystemInformation.FrameBorderSize.Height;
                mouseOffset = new Point(xOffset, yOffset + 25);
                isMouseDown = true;
            }
        }

        /// <summary>
        /// Uses the screen cursor position rather than e.X/e.Y, because the panel moves with the
        /// form and its relative coordinates shift during the drag.
        /// </summary>
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                Point mousePos = Control.MousePosition;
                mousePos.Offset(mouseOffset.X, mouseOffset.Y);
                Location = mousePos;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isMouseDown = false;
            }
        }

        /// <summary>
        /// Reads server.xml from the working folder as lines with empty ones dropped, so indices
        /// count only non-empty lines: 1 is the update base URL, 3 the notices page, 5 the
        /// executable, 7 its arguments and 9, optionally, the standalone mode. The version comes
        /// from version_build, not from the file.
        /// </summary>
        public void leerServerXML(string version_build)
        {
            var rutaUpdate = new List<string>();
            var product = new List<string>();
            var version = new List<string>();
            var ruta = new List<string>();
            var rutacrc = new List<string>();
            var offline = new List<string>();
            var argumentosCliente = new List<string>();
            var ejecutables = new List<string>();
            var modosStandalone = new List<string>();
            
            
            try
            {
                byte[] file = File.ReadAllBytes(serverXML);
                file = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, file);
                string fileText = Encoding.Default.GetString(file);
                // Splitting on Environment.NewLine means a file with bare "\n" line ends yields
                // one line; the indexing below then fails into the outer catch.
                string[] lineas = fileText.Split(new[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            
                product.Add("Mu Online");
                version.Add(version_build);
                rutaUpdate.Add(lineas[1]);
                ruta.Add("./");
                // The update base is joined directly with file names here and in updateParcial, so
                // lineas[1] must end with a path separator.
                rutacrc.Add(lineas[1] + "checksums.xml");
                offline.Add("mantenimiento:off");
                argumentosCliente.Add(lineas[7]);
                ejecutables.Add(lineas[5]);
                Uri noticesUri = new Uri(lineas[3]);
                webusuario.Navigate(noticesUri.ToString());
                this.rutaActualizacion = rutaUpdate[0];
                this.rutaLocal = ruta[0];
                this.rutaCRCupdate = rutacrc[0];
                this.versiones = version[0];
                this.argumentos = argumentosCliente[0];
                this.ejecutable = ejecutables[0];
                // Splitting on ':' gives {"mantenimiento","off"}.
                this.estadoMantenimiento = offline[0].Split(':');
                // With fewer than ten non-empty lines this index throws, and the mode falls back
                // to "no".
                try
                {
                    modosStandalone.Add(lineas[9]);
                }
                catch (Exception)
                {
                    modosStandalone.Add("no");
                }
                finally
                {
                    this.standaloneMode = modosStandalone[0];
                }
            }
            catch
            {
                // Any failure only shows a message; the fields keep their initial values and the
                // constructor goes on.
                MessageBox.Show("Estamos experimentando problemas con el servidor de actualizaciones en este momento.\nSi no puedes conectarte al servidor envia un mensaje al administrador.", "Revisa tu conexion");
            }
        }

        private string obtenerVersionRemota()
        {
            try
            {
                return this.versiones;
            }
            catch
            {
                MessageBox.Show("Es probable que no tengas internet o que haya un problema en el servidor de actualizaciones.");
                return "0";
            }
        }

        /// <summary>
        /// Returns the first line of cover.dll in the working folder. When the file is missing it
        /// is created holding the current version, so a first run always matches. An IO error shows
        /// a message and returns "0", which then fails the comparison in iniciarComprobacion.
        /// </summary>
        private string obtenerVersionLocal()
        {
            try
            {
                if (!File.Exists("cover.dll"))
                {
                    StreamWriter escritor = new StreamWriter(@".\cover.dll");
                    escritor.WriteLine(version);
                    escritor.Close();
                    return version;
                }
                StreamReader lector = new StreamReader(@".\cover.dll");
                string versionLocal = lector.ReadLine();
                lector.Close();
                return versionLocal;
            }
            catch
            {
                MessageBox.Show("Es posible que hayas alterado la localizacion de los archivos de los clientes, reinstala las aplicaciones");
                return "0";
            }
        }

        /// <summary>
        /// Returns the text after the first '#' of the browser URL:
        /// "...index.php?e=2&amp;p=1&amp;idioma=es#actualizame" gives "actualizame". A URL without
        /// '#' or a null Url throws inside the try and yields "0".
        /// </summary>
        private string obtenerEstado(WebKit.WebKitBrowser navegador)
        {
            try
            {
                string url = navegador.Url.AbsoluteUri;
                string [] partes = url.Split('#');
                return partes[1];
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// A failure while writing the progress page is shown and stops the current load of webkit,
        /// but the download loop that called this goes on.
        /// </summary>
        public void porcentaje(float num)
        {
            try
            {
                actualizar_porcentaje(num);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                webkit.Stop();
            }
        }

        /// <summary>
        /// Opens the file with FileShare.None. Any IOException counts as locked;
        /// FileNotFoundException is an IOException, so a missing file also returns true. Other
        /// exceptions propagate.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //el archivo está bloqueado por un proceso
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        /// <summary>
        /// Rewrites the progress page only when it can be opened exclusively; otherwise this value
        /// is skipped and the next call writes a newer one.
        /// </summary>
        private void actualizar_porcentaje(float num)
        {
            FileInfo fileInfo = new FileInfo(myFolder + "\\index.html");
            if (IsFileLocked(fileInfo)==false)
            {
                StreamWriter write = new StreamWriter(myFolder + "\\index.html");
                write.WriteLine(htmlbar(num, weblauncher));
                write.Close();
            }
        }

        /// <summary>
        /// Called from Form1_Load, after the constructor has set hojaEstilos.
        /// </summary>
        public void obtenerEstilo()
        {
            estilo_webkitusuario(hojaEstilos, webusuario);
        }

        /// <summary>
        /// Downloads the stylesheet and looks for the literal rule "#webkitusuario
        /// {ancho:Npx;alto:Npx;}" with exactly this spacing. The first two digit runs in the match
        /// become width and height: "ancho:901px;alto:355px;" sizes the browser 901 by 355.
        /// </summary>
        private static void estilo_webkitusuario(string hojaEstilos, WebKitBrowser ventana_navegador)
        {
            WebClient client = new WebClient();
            string patern = @"#webkitusuario {ancho:[0-9]*px;alto:[0-9]*px;}";
            string paternPx = @"[0-9]+";
            Stream stream = client.OpenRead(hojaEstilos);
            StreamReader reader = new StreamReader(stream);
            string contenidoEstilo = reader.ReadToEnd();
            reader.Close();
            client.Dispose();
            // With no match, miMatch[0] throws. The pattern also allows an empty number, which
            // leaves fewer than two digit runs and makes medidasPx[1] throw. Values above 32767
            // overflow short.Parse.
            MatchCollection miMatch = Regex.Matches(contenidoEstilo, patern);
            string cadenaMatch = miMatch[0].Value;
            MatchCollection medidasPx = Regex.Matches(cadenaMatch, paternPx);
            string anchoPx = medidasPx[0].Value;
            string altoPx = medidasPx[1].Value;
            
            ventana_navegador.Width = short.Parse(anchoPx);
            ventana_navegador.Height = short.Parse(altoPx);
        }

        private void webkit_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            //obtenemos el dominio del navegador
            Regex patronDominio = new Regex("www.[a-z0-9]+[.a-z]+");
            MatchCollection partes = patronDominio.Matches(webkit.DocumentText);
            foreach (Match part in partes){
                if(e.Url.ToString()=="http://"+part.Value+"/"){
                    webkit.Stop();
                    Process.Start(e.Url.ToString());
                    break;
                }
            }
        }

        /// <summary>
        /// Each navigation of webkit becomes primeraURL, the baseline that comprobar_estados
        /// compares against and returns to. Starting the timer when it already runs changes
        /// nothing. A null Url lands in the catch, which closes the form.
        /// </summary>
        private void webkit_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            try
            {
                primeraURL = e.Url.AbsoluteUri;
                disparador_estados_principal.Start();
            }
            catch
            {
                MessageBox.Show("Los servidores de muWlauncher estan en mantenimiento o experimentan algun tipo de problema de conectividad, por favor contacta con atencion al cliente.");
                this.Close();
            }
        }

        /// <summary>
        /// Runs every second with primeraURL and the current URL and acts only when they differ.
        /// The fragment chooses the action: mantenimiento and minimizar return to primeraURL,
        /// cerrar shuts down, iniciar opens mejoras, and config shows the configuration browser.
        /// </summary>
        private void comprobar_estados(string anterior, string nav)
        {
            // Before the comparison, a #config request made while updateTermino and noActualizo
            // are not both true is replaced by the #actualizame page at p=1. nav is refreshed so
            // the check below sees the change.
            if (obtenerEstado(webkit) == "config" && (updateTermino != true || noActualizo != true))
            {
                webkit.Navigate(weblauncher + "?e=2&p=1&idioma=" + idioma + "#actualizame");
                nav = webkit.Url.AbsoluteUri;
            }
            // Every path through the body ends in break or return, so it runs once. Several ifs
            // can fire in turn, because each one reads the fragment again after an earlier one may
            // have reset webkit.Url.
            while (true)
            {
                if (anterior == nav)
                {
                    break;
                }
                else
                {
                    if (obtenerEstado(webkit) == "mantenimiento")
                    {
                        nav = primeraURL;
                        webkit.Url = new Uri(nav);
                    }
                    if (obtenerEstado(webkit) == "cerrar")
                    {
                        nav = primeraURL;
                        webkit.Url = new Uri(nav);
                        disparador_estados_config.Stop();
                        disparador_estados_principal.Stop();
                        KillProgress_Server(myServer);
                        this.Close();
                    }
                    if (obtenerEstado(webkit) == "minimizar")
                    {
                        this.WindowState = FormWindowState.Minimized;
                        nav = primeraURL;
                        webkit.Url = new Uri(nav);
                    }
                    if (obtenerEstado(webkit) == "iniciar")
                    {
                        // Launches only when the URL equals one of the composed #iniciar URLs
                        // built from weblauncher, indexUser, the maintenance value and idioma, and
                        // the forms with p=100 also need updateTermino. Any other #iniciar URL
                        // returns without action.
                        if ((updateTermino == true && webkit.Url.AbsoluteUri == weblauncher + "?e=3&indexUser=" + indexUser + "&p=100&mantenimiento=" + estadoMantenimiento[1] + "&idioma=" + idioma + "#iniciar") || webkit.Url.AbsoluteUri == weblauncher + "?e=3&indexUser=" + indexUser + "&mantenimiento=" + estadoMantenimiento[1] + "&idioma=" + idioma + "#iniciar" || (updateTermino == true && webkit.Url.AbsoluteUri == weblauncher + "?e=3&indexUser=" + indexUser + "&mantenimiento=" + estadoMantenimiento[1] + "&p=100&idioma=" + idioma + "#iniciar") || webkit.Url.AbsoluteUri == weblauncher + "?e=3&indexUser=" + indexUser + "&mantenimiento=" + estadoMantenimiento[1] + "&idioma=" + idioma + "#iniciar")
                        {
                            disparador_estados_config.Stop();
                            disparador_estados_principal.Stop();
                            // webkitconfig is disposed only after its timer has been stopped on
                            // the lines above, because each config tick reads that browser.
                            webkitconfig.Dispose();
                            try
                            {
                            KillProgress_Server(myServer);
                            this.WindowState = FormWindowState.Minimized;
                            // ShowDialog blocks here until the mejoras window closes, and then the
                            // launcher closes. Any exception returns webkit to primeraURL and
                            // closes as well.
                            mejoras ventanaJuego = new mejoras(argumentos, ejecutable);
                            ventanaJuego.ShowDialog();
                            this.Close();
                            }                            catch (Exception)
                            {
                                nav = primeraURL;
                                webkit.Url = new Uri(nav);
                                this.Close();
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    if (obtenerEstado(webkit) == "config" && (updateTermino == true || noActualizo == true))
                    {
                        juego.configurar();
                        string configuracion = juego.obtenerConfiguracion();
                        // Centres the config browser vertically on webkit at x 156: with heights
                        // 534 and 315, Y = 267 - 157 = 110.
                        int mitadAlto = this.webkit.Size.Height / 2;
                        int mitadAltoConfig = this.webkitconfig.Size.Height / 2;
                        int posicionY = mitadAlto - mitadAltoConfig;
                        this.webkitconfig.Location = new Point(156, posicionY);
                        // The query comes from juego.obtenerConfiguracion plus idioma and ends
                        // with #ready. The Navigated event of this browser then starts
                        // disparador_estados_config.
                        webkitconfig.Navigate(webConfig + "?" + configuracion + "&idioma=" + idioma + "#ready");
                        this.webkitconfig.Visible = true;
                        nav = primeraURL;
                        webkit.Url = new Uri(nav);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Any exception from GetHostEntry, such as no DNS answer, returns false.
        /// </summary>
        private bool AccesoInternet(string servidor)
        {
            try
            {
                Dns.GetHostEntry(servidor);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A mismatch between cover.dll and versiones closes the launcher. On a match it loads the
        /// #actualizame page and hooks iniciarActualizacionParcial to every DocumentCompleted of
        /// webkit, which starts the integrity check once that page has loaded.
        /// </summary>
        private void iniciarComprobacion()
        {
            string localVersion = obtenerVersionLocal();
            string remoteVersion = obtenerVersionRemota();
            if (localVersion != remoteVersion)
            {
                MessageBox.Show("Launcher corrupto.");
                this.KillProgress_Server(myServer);
                this.Close();
            }
            else
            {
                string actualizame = this.weblauncher + "?e=2&p=" + contador + "&idioma=" + idioma + "#actualizame";
                webkit.Navigate(actualizame);
                webkit.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(iniciarActualizacionParcial);
            }
        }

        /// <summary>
        /// Each navigation of the config browser starts its 500 ms poll, if it is not already
        /// running.
        /// </summary>
        private void webkitconfig_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            disparador_estados_config.Start();
        }

        private void disparador_estados_principal_Tick(object sender, EventArgs e)
        {
            comprobar_estados(primeraURL, webkit.Url.AbsoluteUri);
        }

        /// <summary>
        /// Passes the config browser's fragment, the browser and weblauncher to
        /// juego.manejarEventos on each tick.
        /// </summary>
        private void disparador_estados_config_Tick(object sender, EventArgs e)
        {
            juego.manejarEventos(obtenerEstado(webkitconfig), webkitconfig, weblauncher);
        }

        /// <summary>
        /// Loads checksums.xml from rutaCRCupdate and, for each Archivo element under the first
        /// Root, reads the file name from its first child and the expected hash from its last
        /// child. It returns the names whose local MD5 differs. XmlResolver null stops the loader
        /// from fetching external entities or DTDs.
        /// </summary>
        private List<string> chequeoIntegridad()
        {
            try
            {
                List<string> resultado = new List<string>();
                //cargamos el xml de checksums
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(rutaCRCupdate);
                //Cargamos el root
                XmlNodeList raiz = xmldoc.GetElementsByTagName("Root");

                //Cargamos los archivos
                XmlNodeList archivoPreservado = ((XmlElement)raiz[0]).GetElementsByTagName("Archivo");

                foreach (XmlNode nodoArchivo in archivoPreservado)
                {
                    StringBuilder nombreArchivo = new StringBuilder(nodoArchivo.FirstChild.InnerText);
                    StringBuilder checksumnXml = new StringBuilder(nodoArchivo.LastChild.InnerText);
                    StringBuilder checksum = GetMD5HashFromFile(nombreArchivo);
                    // The local hash is 32 uppercase hex digits without dashes, so the XML value
                    // must use exactly that form to count as equal.
                    if (!checksum.Equals(checksumnXml))
                    {
                        resultado.Add(nombreArchivo.ToString());
                    }
                }

                return resultado;
            }
            catch (Exception x)
            {
                // Any failure, including a missing Root or an unreachable server, is appended to
                // mwlog.txt with the time and returns an empty list, which updateParcial treats as
                // nothing to download.
                StreamWriter archivoLog = System.IO.File.AppendText("mwlog.txt");
                archivoLog.WriteLine(DateTime.Now.ToString());
                archivoLog.WriteLine(x.Message);
                archivoLog.WriteLine("El servidor de actualizaciones esta fuera de servicio. ERROR 407");
                archivoLog.WriteLine("************************************************");
                archivoLog.Close();
                List<string> resultado = new List<string>();
                return resultado;
            }
        }

        /// <summary>
        /// A missing file is first created empty, along with its folder when the name has one
        /// (GetDirectoryName gives "" for a bare name). The result is then the hash of empty
        /// content, so the file is listed for download whenever the expected file is not empty.
        /// </summary>
        protected StringBuilder GetMD5HashFromFile(StringBuilder fileName)
        {
            if (System.IO.File.Exists(fileName.ToString()) == false)
            {
                string createpath = System.IO.Path.GetDirectoryName(fileName.ToString());
                if (System.IO.Directory.Exists(createpath) == false && createpath != "")
                {
                    System.IO.Directory.CreateDirectory(createpath);
                }
                FileStream fs = System.IO.File.Create(fileName.ToString());
                fs.Close();
            }
            using (var md5 = MD5.Create())
            {
                using (System.IO.FileStream stream = System.IO.File.OpenRead(fileName.ToString()))
                {
                    return new StringBuilder(BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty));
                }
            }
        }

        /// <summary>
        /// Downloads each listed file from rutaActualizacion plus its name to the same relative
        /// path, one at a time on a pool task. ConfigureAwait(true) resumes on the UI thread so
        /// that porcentaje and webkit can be used. Progress is reported before each download: with
        /// 4 files it writes 25, 50, 75 and 100, then 100 again.
        /// </summary>
        private async void updateParcial(List<string> archivosCorruptos)
        {
            int cuenta = archivosCorruptos.Count;
            float porcentajeActual = 0;
            if (cuenta > 0)
            {
                float incremento = 100f / cuenta;
                foreach (string corrupto in archivosCorruptos)
                {
                    porcentajeActual = porcentajeActual + incremento;
                    WebClient downloader = new WebClient();
                    Uri direccion = new Uri(rutaActualizacion + corrupto);
                    porcentaje(porcentajeActual);
                    try
                    {
                        await System.Threading.Tasks.Task.Factory.StartNew(() => downloader.DownloadFile(direccion, corrupto)).ConfigureAwait(true);
                    }
                    catch
                    {
                        // A failed download only shows a message, and the loop goes on with the
                        // next file.
                        MessageBox.Show("No es posible descargar el archivo.\nVerifica tu conexion y el espacio en disco. ERROR 909");
                    }
                }
                porcentaje(100);
                // Both branches end the same way: 100%, navigation to the #jugar page with
                // indexUser, the maintenance value and idioma, and noActualizo set.
                string play = this.weblauncher + "?e=3&indexUser=" + indexUser + "&mantenimiento=" + this.estadoMantenimiento[1] + "&idioma=" + idioma + "#jugar";
                webkit.Navigate(play);
                noActualizo = true;
            }
            else
            {
                porcentaje(100);
                string play = this.weblauncher + "?e=3&indexUser=" + indexUser + "&mantenimiento=" + this.estadoMantenimiento[1] + "&idioma=" + idioma + "#jugar";
                webkit.Navigate(play);
                noActualizo = true;
            }
        }

        /// <summary>
        /// DocumentCompleted fires for every page webkit loads, so updateTermino guards against a
        /// second check. updateParcial is async void and returns at its first await, so
        /// updateTermino is set while downloads may still run; with an empty list it has already
        /// finished.
        /// </summary>
        private void iniciarActualizacionParcial(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (obtenerEstado(webkit) == "actualizame" && updateTermino != true)
            {
                updateParcial(chequeoIntegridad());
                updateTermino = true;
            }
        }

        /// <summary>
        /// Checks status once: a valid license stops the timer. An invalid one sets updateTermino
        /// so that no update starts, slows further ticks to 10 seconds, shows the message and
        /// closes.
        /// </summary>
        private void checker_Tick(object sender, EventArgs e)
        {
            if (status != true)
            {
                updateTermino = true;
                checker.Interval = 10000;
                MessageBox.Show("Su licencia no es valida, contactese con el administrador para comprar o renovar la licencia.");
                KillProgress_Server(myServer);
                this.Close();
            }
            else
            {
                checker.Stop();
            }
        }

        /// <summary>
        /// Keeps the current culture's two-letter code when it is one of the listed ones and uses
        /// "en" otherwise; idioma goes into the idioma parameter of every launcher URL.
        /// </summary>
        private void setearIdioma()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            switch (ci.TwoLetterISOLanguageName)
            {
                case "es": {
                        idioma = "es";
                    } break;
                case "en": {
                        idioma = "en";
                    } break;
                case "pt": {
                        idioma = "pt";
                    } break;
                case "hk": {
                        idioma = "hk";
                    } break;
                case "zh": {
                        idioma = "zh";
                    } break;
                case "pl": {
                        idioma = "pl";
                    } break;
                case "ru": {
                        idioma = "ru";
                    } break;
                case "ko": {
                        idioma = "ko";
                    } break;
                case "vi": {
                        idioma = "vi";
                    } break;
                case "uk": {
                        idioma = "uk";
                    } break;
                case "sv": {
                        idioma = "sv";
                    } break;
                case "ja": {
                        idioma = "ja";
                    } break;
                case "de": {
                        idioma = "de";
                    } break;
                case "fr": {
                        idioma = "fr";
                    } break;
                default: {
                        idioma = "en"; 
                    } break;
            }
        }

        /// <summary>
        /// Downloads a text of the form "a|b" from the update folder under dominio; b is the newest
        /// launcher build. When a is not empty, an old mwu.dll is deleted. If b also differs from
        /// version, the updater is saved as mwu.dll, started with dominio, a and standaloneMode as
        /// arguments, and this process is killed.
        /// </summary>
        private void UpdateBuild()
        {

            WebClient downloader = new WebClient();
            string[] comprobacion = downloader.DownloadString("http://" + dominio + "/clientes/muWlauncher/update/index.html").Split('|');
            // A reply without '|' throws here, and nothing in this method catches it, so it
            // propagates out of the constructor.
            String versionFinal = comprobacion[1];
            if (comprobacion[0] != "")
            {
                if (File.Exists("mwu.dll"))
                {
                    File.Delete("mwu.dll");
                }
                if (version != versionFinal)
                {
                    if (idioma != "es")
                    {
                            MessageBox.Show("The muWlauncher core files have an update, please wait until muWlauncher run automatic.");
                    }
                    else
                    {
                            MessageBox.Show("El nucleo muWlauncher tiene una actualizacion, por favor espere hasta que muWlauncher se ejecute automaticamente.");
                    }
                    try
                    {
                        downloader.DownloadFile("http://" + dominio + "/clientes/muWlauncher/update/mwupdater.exe", "mwu.dll");
                        Process myProcess = new Process();
                        myProcess.StartInfo.Arguments = dominio + " " + comprobacion[0] + " " + standaloneMode;
                        myProcess.StartInfo.CreateNoWindow = false;
                        myProcess.StartInfo.FileName = "mwu.dll";
                        myProcess.StartInfo.UseShellExecute = false;
                        myProcess.Start();
                        // Kill ends the launcher at once, without closing the form or stopping the
                        // progress server.
                        Process.GetCurrentProcess().Kill();
                    }
                    catch (Exception)
                    {
                        // If the download or the start fails, the WebClient is disposed and
                        // startup goes on with the current build.
                        downloader.Dispose();
                    }
                }
            }
            
        }

        /// <summary>
        /// Sizes webusuario from the stylesheet when the form loads.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.obtenerEstilo();
        }

        /// <summary>
        /// mainIndex is true after every call, so only the first navigation loads inside the
        /// control. Each later one is cancelled, opened with Process.Start and replaced by a
        /// navigation to "#".
        /// </summary>
        private void webusuario_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (mainIndex == true)
            {
                Process.Start(e.Url.ToString());
                e.Cancel = true;
                mainIndex = false;
                webusuario.Navigate("#");
            }
            mainIndex = true;
        }
        
    }
}
