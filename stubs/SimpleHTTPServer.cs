// Stand-in for the outside SimpleHTTPServer class that the launcher compiles in: serves the files
// of one folder over HTTP on a port until Stop(); "/" answers index.html.
using System;
using System.IO;
using System.Net;
using System.Threading;

public class SimpleHTTPServer
{
    private readonly string carpeta;
    private readonly HttpListener servidor = new HttpListener();

    public SimpleHTTPServer(string path, int port)
    {
        carpeta = path;
        servidor.Prefixes.Add("http://*:" + port + "/");
        servidor.Start();
        new Thread(Escuchar) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        servidor.Stop();
    }

    private void Escuchar()
    {
        while (servidor.IsListening)
        {
            HttpListenerContext contexto;
            try
            {
                contexto = servidor.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string nombre = contexto.Request.Url.AbsolutePath.TrimStart('/');
            try
            {
                byte[] datos = File.ReadAllBytes(Path.Combine(carpeta, nombre == "" ? "index.html" : nombre));
                contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            }
            catch (Exception)
            {
                contexto.Response.StatusCode = 404;
            }
            contexto.Response.Close();
        }
    }
}
