// Host stand-in: the web server that served the Silverlight page and its XAP folder. Not the real server: an
// HttpListener on 127.0.0.1 serving the files of ClientBin under /ClientBin/ (names matched without regard to case,
// as the Windows server did) and a small hosting page at / and /index.html.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SilverlightHost
{
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _clientBin;
        private Thread _thread;

        public WebServer(string clientBin, int port)
        {
            _clientBin = Path.GetFullPath(clientBin);
            if (port == 0) port = FreePort();
            Port = port;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }
        public Uri BaseUri { get { return new Uri("http://127.0.0.1:" + Port + "/"); } }

        /// <summary>Called with a line for each request served ("GET /ClientBin/x.dll 200").</summary>
        public Action<string> Log { get; set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "http" };
            _thread.Start();
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext c;
                try { c = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(c));
            }
        }

        private void Serve(HttpListenerContext c)
        {
            int status = 200;
            try
            {
                string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
                byte[] body;
                string type = "application/octet-stream";
                if (path == "/" || path.Equals("/index.html", StringComparison.OrdinalIgnoreCase))
                {
                    body = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><title>Syriren</title></head><body>" +
                        "<p>Host stand-in: the Silverlight plug-in is played by the SilverlightHost console program, " +
                        "which reads the user's actions on its standard input.</p></body></html>");
                    type = "text/html; charset=utf-8";
                }
                else
                {
                    string file = Find(path);
                    if (file == null) { status = 404; body = Encoding.UTF8.GetBytes("404 " + path); type = "text/plain"; }
                    else
                    {
                        body = File.ReadAllBytes(file);
                        if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) type = "text/xml";
                        else if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) type = "image/png";
                        else if (file.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) type = "text/plain";
                    }
                }
                c.Response.StatusCode = status;
                c.Response.ContentType = type;
                c.Response.ContentLength64 = body.Length;
                if (c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
            catch (Exception e)
            {
                status = 500;
                try { c.Response.StatusCode = 500; c.Response.Close(); } catch (Exception) { }
                if (Log != null) Log("http error: " + e.Message);
            }
            if (Log != null) Log(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + status);
        }

        /// <summary>The file of ClientBin that a path under /ClientBin/ names (exact spelling first, then any case).</summary>
        internal string Find(string path)
        {
            const string prefix = "/ClientBin/";
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return null;
            string rel = path.Substring(prefix.Length);
            if (rel.Length == 0 || rel.Contains("..")) return null;
            string dir = _clientBin;
            string[] parts = rel.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string exact = Path.Combine(dir, parts[i]);
                if (last ? File.Exists(exact) : Directory.Exists(exact)) { dir = exact; continue; }
                string found = null;
                if (!Directory.Exists(dir)) return null;
                foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
                if (found == null) return null;
                dir = found;
            }
            return File.Exists(dir) ? dir : null;
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
        }
    }
}
