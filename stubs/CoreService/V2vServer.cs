// Stand-in for the V2v engine of the local core-engine service, not the real service: it answers the V2v
// client (013 Engine/Self) over TCP on 127.0.0.1 with the project's own wire format (Syriren.Net).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Syriren.Net;

namespace CoreService
{
    public partial class V2vServer
    {
        public const uint V2V_ERROR_NO_PRIVILEGE = 0xFD010008;
        public const uint V2V_ERROR_NOT_SUPPORT = 0xFD010017;
        private const ushort AUTH = 0x1001, GET_DEFAULT_SAVE_PATH = 0x1002, SET_DEFAULT_SAVE_PATH = 0x1003;

        private readonly Func<string, uint?> _syrirenIpOf;
        private readonly string _savePathFile;
        private TcpListener _listener;
        private ushort _lastSession;

        /// <param name="syrirenIpOf">the Syriren IP of an account id of this machine, null for one it does not know</param>
        /// <param name="dataFolder">where the default save path is kept</param>
        public V2vServer(Func<string, uint?> syrirenIpOf, string dataFolder)
        {
            _syrirenIpOf = syrirenIpOf;
            _savePathFile = Path.Combine(dataFolder, "v2v-savepath.txt");
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start(int port)
        {
            _listener = new TcpListener(System.Net.IPAddress.Loopback, port);
            _listener.Start();
            if (Store != null) LoadData();
            new Thread(() =>
            {
                try { while (true) { TcpClient client = _listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true, Name = "V2v accept" }.Start();
        }

        public void Stop()
        {
            if (_listener != null) _listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                V2vClient c = new V2vClient { Stream = stream };
                byte[] header = new byte[PayloadHeader.LENGTH];
                try
                {
                    while (ReadAll(stream, header, header.Length))
                    {
                        PayloadHeader request;
                        Message.parse(header, 0, out request);
                        byte[] body = new byte[request.dataLength];
                        if (!ReadAll(stream, body, body.Length)) break;
                        PayloadHeader reply = new PayloadHeader { type = (ushort)(request.type + 0x0FFF), uiIndex = request.uiIndex, sessIndex = c.Session };
                        byte[] replyBody = new byte[0];
                        if (request.type == AUTH) { replyBody = Auth(body, client, reply, ref c.Session); if (reply.retVal == 0) Joined(c, body); }
                        else if (c.Session == 0 || request.sessIndex != c.Session) reply.retVal = V2V_ERROR_NO_PRIVILEGE;
                        else if (request.type == GET_DEFAULT_SAVE_PATH) replyBody = PackParser.pack(bw => PackParser.pack(bw, SavePath));
                        else if (request.type == SET_DEFAULT_SAVE_PATH) PackParser.parse(body, br => { string path = null; PackParser.parse(br, ref path); SavePath = path; });
                        else replyBody = Handle(c, request, body, reply);
                        Write(c, reply, replyBody);
                    }
                }
                catch (IOException) { }
                finally { Left(c); }
            }
        }

        /// <summary>[bool special][str id] -> [u32 the address the client reached][u32 n][n x u32 Syriren IPs of this machine's user]</summary>
        private byte[] Auth(byte[] body, TcpClient client, PayloadHeader reply, ref ushort session)
        {
            string id = null;
            PackParser.parse(body, br => { bool special = false; PackParser.parse(br, ref special); PackParser.parse(br, ref id); });
            uint? ip = _syrirenIpOf(AccountOf(id));
            if (ip == null)
            {
                reply.retVal = V2V_ERROR_NO_PRIVILEGE;
                return new byte[0];
            }
            lock (this) session = ++_lastSession == 0 ? ++_lastSession : _lastSession;
            reply.sessIndex = session;
            uint reached = Syriren.Net.IPAddress.fromString(((IPEndPoint)client.Client.LocalEndPoint).Address.MapToIPv4().ToString());
            return PackParser.pack(bw => { PackParser.pack(bw, reached); PackParser.pack(bw, 1u); PackParser.pack(bw, ip.Value); });
        }

        private string SavePath
        {
            get { lock (this) return File.Exists(_savePathFile) ? File.ReadAllText(_savePathFile) : @"C:\SyrirenDownload"; }
            set { lock (this) File.WriteAllText(_savePathFile, value ?? ""); }
        }

        private static bool ReadAll(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }
    }
}
