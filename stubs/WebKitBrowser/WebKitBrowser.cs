// Stand-in for the WebKit browser control (WebKitBrowser.dll) that the launcher embeds; that
// engine can't run here. It loads a page with WebClient, raises the browser's events from the
// message loop and shows the page's links as link labels: no layout, no scripts.
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WebKit
{
    public class WebKitBrowser : Control
    {
        private Uri url;
        private Uri documento;
        private bool detenido;
        private readonly Timer cargado = new Timer { Interval = 1 };
        private readonly FlowLayoutPanel enlaces = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };

        public event WebBrowserNavigatingEventHandler Navigating;
        public event WebBrowserNavigatedEventHandler Navigated;
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public WebKitBrowser()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Controls.Add(enlaces);
            cargado.Tick += delegate { cargado.Stop(); Mostrar(); };
        }

        public bool AllowDownloads { get; set; }
        public bool AllowNewWindows { get; set; }
        public bool IsWebBrowserContextMenuEnabled { get; set; }
        public string DocumentText { get; private set; } = "";

        /// <summary>
        /// Setting an absolute URL navigates; a relative URL, or a change of the fragment alone of
        /// the loaded page, only sets it, as a browser's same-document navigation does.
        /// </summary>
        public Uri Url
        {
            get { return url; }
            set
            {
                if (value == null || !value.IsAbsoluteUri || (documento != null && value.AbsoluteUri.Contains("#")
                    && value.GetLeftPart(UriPartial.Query) == documento.GetLeftPart(UriPartial.Query)))
                {
                    url = value;
                    return;
                }
                WebBrowserNavigatingEventArgs e = new WebBrowserNavigatingEventArgs(value, null);
                detenido = false;
                Navigating?.Invoke(this, e);
                if (e.Cancel || detenido)
                {
                    return;
                }
                url = value;
                documento = value;
                try
                {
                    using (WebClient cliente = new WebClient())
                    {
                        DocumentText = cliente.DownloadString(value);
                    }
                }
                catch (WebException ex)
                {
                    DocumentText = ex.Message;
                }
                cargado.Start();
            }
        }

        public void Navigate(string urlString)
        {
            Url = new Uri(urlString, UriKind.RelativeOrAbsolute);
        }

        public void Stop()
        {
            detenido = true;
        }

        private void Mostrar()
        {
            enlaces.Controls.Clear();
            foreach (Match enlace in Regex.Matches(DocumentText, "<a [^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Uri destino = new Uri(documento, enlace.Groups[1].Value);
                LinkLabel etiqueta = new LinkLabel { Text = enlace.Groups[2].Value, AutoSize = true };
                etiqueta.LinkClicked += delegate { Url = destino; };
                enlaces.Controls.Add(etiqueta);
            }
            Navigated?.Invoke(this, new WebBrowserNavigatedEventArgs(documento));
            DocumentCompleted?.Invoke(this, new WebBrowserDocumentCompletedEventArgs(documento));
        }
    }
}
