using System;

namespace WindowsFormsApplication2
{
    partial class Form1
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.webkit = new WebKit.WebKitBrowser();
            this.disparador_estados_principal = new System.Windows.Forms.Timer(this.components);
            this.disparador_estados_config = new System.Windows.Forms.Timer(this.components);
            this.checker = new System.Windows.Forms.Timer(this.components);
            this.webkitconfig = new WebKit.WebKitBrowser();
            this.webusuario = new WebKit.WebKitBrowser();
            this.panel1 = new WindowsFormsApplication2.TransparentPanel();
            this.SuspendLayout();
            // 
            // webkit
            // 
            this.webkit.AllowDownloads = false;
            this.webkit.AllowNewWindows = false;
            this.webkit.BackColor = System.Drawing.Color.Transparent;
            this.webkit.IsWebBrowserContextMenuEnabled = false;
            this.webkit.Location = new System.Drawing.Point(0, -4);
            this.webkit.Name = "webkit";
            this.webkit.Size = new System.Drawing.Size(901, 534);
            this.webkit.TabIndex = 4;
            this.webkit.Url = new System.Uri("#", System.UriKind.Relative);
            // 
            // disparador_estados_principal
            // 
            this.disparador_estados_principal.Interval = 1000;
            this.disparador_estados_principal.Tick += new System.EventHandler(this.disparador_estados_principal_Tick);
            // 
            // disparador_estados_config
            // 
            this.disparador_estados_config.Interval = 500;
            this.disparador_estados_config.Tick += new System.EventHandler(this.disparador_estados_config_Tick);
            // 
            // checker
            // 
            this.checker.Tick += new System.EventHandler(this.checker_Tick);
            // 
            // webkitconfig
            // 
            this.webkitconfig.AllowDownloads = false;
            this.webkitconfig.AllowNewWindows = false;
            this.webkitconfig.BackColor = System.Drawing.Color.DarkRed;
            this.webkitconfig.IsWebBrowserContextMenuEnabled = false;
            this.webkitconfig.Location = new System.Drawing.Point(165, 108);
            this.webkitconfig.Name = "webkitconfig";
            this.webkitconfig.Size = new System.Drawing.Size(570, 315);
            this.webkitconfig.TabIndex = 9;
            this.webkitconfig.Url = null;
            this.webkitconfig.Visible = false;
            // 
            // webusuario
            // 
            this.webusuario.BackColor = System.Drawing.Color.Black;
            this.webusuario.Location = new System.Drawing.Point(0, 46);
            this.webusuario.Name = "webusuario";
            this.webusuario.Size = new System.Drawing.Size(901, 355);
            this.webusuario.TabIndex = 11;
            this.webusuario.Url = null;
            this.webusuario.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webusuario_Navigating);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.panel1.Location = new System.Drawing.Point(0, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(749, 47);
            this.panel1.TabIndex = 6;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(900, 528);
            this.Controls.Add(this.webkitconfig);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.webusuario);
            this.Controls.Add(this.webkit);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Launcher";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion
        private WebKit.WebKitBrowser webkit;
        private System.Windows.Forms.Timer disparador_estados_principal;
        private System.Windows.Forms.Timer disparador_estados_config;
        private System.Windows.Forms.Timer checker;
        private WebKit.WebKitBrowser webkitconfig;
        private TransparentPanel panel1;
        private WebKit.WebKitBrowser webusuario;
    }
}
