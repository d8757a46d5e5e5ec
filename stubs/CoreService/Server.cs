// Stand-in for the local core-engine service, not the real service: listens on 127.0.0.1 for the core protocol
// (TCP) and for the service's HTTP files, keeps the signed-in user sessions and writes the event log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CoreService
{
    /// <summary>A signed-in account on one connection; its index is the coreIndex of the session's packets.</summary>
    public sealed class UserSession
    {
        public uint Index;
        public uint Uin;
        public string Id;
        public Connection Connection;
    }

    public sealed partial class Server
    {
        /// <summary>Held while a request is handled, so requests of all connections see one state.</summary>
        internal readonly object Lock = new object();
        private readonly Dictionary<uint, UserSession> _sessions = new Dictionary<uint, UserSession>();
        private readonly List<Connection> _connections = new List<Connection>();
        private uint _lastSession;
        private TcpListener _listener;
        private HttpListener _http;
        private V2vServer _v2v;

        public Store Store { get; private set; }
        /// <summary>The V2v port's peers, shares, transfers and tasks.</summary>
        public V2vServer V2v { get { return _v2v; } }
        public int TcpPort { get; private set; }
        public int HttpPort { get; private set; }
        /// <summary>The V2v port, named by syriren.cfg's gw=.</summary>
        public int V2vPort { get; private set; }
        /// <summary>Where the service prints what it does (the console for the program); null prints nothing.</summary>
        public TextWriter Output { get; set; }

        /// <summary>Opens the data folder and starts listening; throws when a port cannot be had. httpPort 0: no HTTP.
        /// v2vPort -1: the data file's.</summary>
        public void Start(string dataFolder, int tcpPort, int httpPort, int v2vPort = -1)
        {
            Store = new Store(dataFolder);
            _listener = new TcpListener(IPAddress.Loopback, tcpPort);
            _listener.Start();
            TcpPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            if (httpPort != 0)
            {
                _http = new HttpListener();
                _http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
                try { _http.Start(); }
                catch (Exception) { _listener.Stop(); throw; }
                HttpPort = httpPort;
                Run("CoreService HTTP", ServeHttp);
            }
            Run("CoreService TCP", Accept);
            _v2v = new V2vServer(id => { lock (Lock) { Account a = Store.FindId(id); return a == null ? (uint?)null : a.IpValue; } }, Store.Folder) { Store = Store, StoreLock = Lock, BoundAccount = () => { lock (Lock) return Store.Data.BoundAccount; } };
            _v2v.Start(v2vPort < 0 ? Store.Data.V2vPort : v2vPort);
            V2vPort = _v2v.Port;
            Print("listening on 127.0.0.1:{0} (V2v protocol)", V2vPort);
            Print("listening on 127.0.0.1:{0} (core protocol), data {1}", TcpPort, Store.Folder);
            if (_http != null) Print("listening on http://127.0.0.1:{0}/ (syriren.cfg gw={1})", HttpPort, V2vPort);
            Event(100001, TcpPort);
        }

        public void Stop()
        {
            _listener.Stop();
            _v2v.Stop();
            if (_http != null) _http.Close();
            Connection[] open;
            lock (_connections) open = _connections.ToArray();
            foreach (Connection c in open) c.Close();
        }

        private static void Run(string name, ThreadStart loop)
        {
            new Thread(loop) { IsBackground = true, Name = name }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                Socket socket;
                try { socket = _listener.AcceptSocket(); }
                catch (Exception) { return; }
                Connection connection = new Connection(this, socket);
                lock (_connections) _connections.Add(connection);
                Run("CoreService connection", connection.Run);
            }
        }

        internal void Closed(Connection connection)
        {
            lock (_connections) _connections.Remove(connection);
        }

        internal UserSession OpenSession(Account account, Connection connection)
        {
            bool wasOnline = IsOnline(account);
            UserSession session = new UserSession { Index = ++_lastSession, Uin = account.Uin, Id = account.Id, Connection = connection };
            _sessions[session.Index] = session;
            if (!wasOnline) NotifyOnline(account);
            return session;
        }

        internal void CloseSession(UserSession session)
        {
            if (!_sessions.Remove(session.Index)) return;
            Event(100005, session.Id);
            Account account = Store.FindUin(session.Uin);
            if (account != null && !IsOnline(account)) NotifyOnline(account);
        }

        internal IEnumerable<UserSession> Sessions { get { return _sessions.Values; } }

        internal bool IsOnline(Account account)
        {
            return account.Online || _sessions.Values.Any(s => s.Uin == account.Uin);
        }

        /// <summary>Appends a record to eventlog/syriren4c.log ("time TAB [id] TAB {arg}{arg};") and to the service log.</summary>
        internal void Event(uint id, params object[] args)
        {
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string record = time + "\t[" + id + "]" + (args.Length == 0 ? "" : "\t") + string.Concat(args.Select(a => "{" + a + "}")) + ";\r\n";
            lock (Store) File.AppendAllText(Store.PathOf(Store.EventLog), record, Encoding.UTF8);
            string text = Store.EventTexts[id][0];
            for (int i = 0; i < args.Length; i++) text = text.Replace("{_" + (i + 1) + "}", Convert.ToString(args[i]));
            Log(text);
        }

        /// <summary>A line of log/coreservice.log, unless the log level is None; also printed.</summary>
        internal void Log(string text)
        {
            if (Store.Data.LogLevel != 0)
                lock (Store) File.AppendAllText(Store.PathOf("log/coreservice.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + "\n");
            Print("{0}", text);
        }

        private void Print(string format, params object[] args)
        {
            TextWriter output = Output;
            if (output != null) lock (output) output.WriteLine(format, args);
        }

        private void ServeHttp()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _http.GetContext(); }
                catch (Exception) { return; }
                try { Serve(context); }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        /// <summary>GET syriren.cfg, eventdes/eventdes_{cn,en}.txt, eventlog/syriren4c.log, log/&lt;file&gt;.</summary>
        private void Serve(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            byte[] body = null;
            if (path == "syriren.cfg")
                body = Encoding.UTF8.GetBytes(string.Format("[syriren]\r\ncore={0}\r\nhttp={1}\r\ngw={2}\r\n", TcpPort, HttpPort, V2vPort));
            else if (path == "eventdes/eventdes_cn.txt" || path == "eventdes/eventdes_en.txt" || path == Store.EventLog ||
                     path.StartsWith("log/") && path.IndexOfAny(new[] { '/', '\\' }, 4) < 0 && !path.Contains(".."))
            {
                string file = Store.PathOf(path);
                if (File.Exists(file))
                    using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (MemoryStream copy = new MemoryStream()) { stream.CopyTo(copy); body = copy.ToArray(); }
            }
            if (body == null) { context.Response.StatusCode = 404; return; }
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
