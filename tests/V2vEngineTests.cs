/*
 * Checks that the Self engine authenticates a known account and keeps its default save path, and
 * that it refuses an account the service does not know. ConnectAndAuth reads the gateway port from
 * the service's syriren.cfg, connects, calls Auth from OnConnected, and returns its result after
 * waiting up to 10 s.
 */
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Syriren.Domain.V2v2;
using Xunit;

namespace Syriren.Tests
{
    /// <summary>The V2v2 engine (013 Self) against the service stand-in, the way Tools.EnsureHasV2vEngine starts it.</summary>
    [Collection("CoreService")]
    public class V2vEngineTests
    {
        private readonly CoreServiceFixture _service;

        public V2vEngineTests(CoreServiceFixture service) { _service = service; }

        /// <summary>Reads gw= from the service's syriren.cfg, connects, and authenticates in OnConnected as the program does.</summary>
        private uint ConnectAndAuth(Self engine, string id, uint ip)
        {
            string cfg = new HttpClient().GetStringAsync("http://127.0.0.1:" + _service.Server.HttpPort + "/syriren.cfg").Result;
            ushort port = ushort.Parse(Regex.Match(cfg, @"gw\s*=\s*(\d+)").Groups[1].Value);
            // Starts at uint.MaxValue so a callback that never ran is not read as success.
            uint ret = uint.MaxValue;
            ManualResetEventSlim done = new ManualResetEventSlim();
            engine.OnConnected += e =>
            {
                // If this assertion throws, done is never set, so the test fails on the wait
                // below.
                Assert.Equal(SocketError.Success, e);
                ret = engine.Auth(ip, id);
                done.Set();
            };
            engine.ConnectAsync("127.0.0.1", port);
            Assert.True(done.Wait(10000), "no OnConnected");
            return ret;
        }

        [Fact]
        public void V2v_AuthenticatesAndKeepsTheDefaultSavePath()
        {
            Self engine = new Self();
            // Authenticates with alice's own address as the service store records it.
            uint ip = Syriren.Net.IPAddress.fromString(_service.Server.Store.FindId("alice").Ip);
            Assert.Equal(ERROR.None, ConnectAndAuth(engine, "alice", ip));
            Assert.True(engine.Ready);

            Assert.Equal(0u, engine.SetDefaultSavePath(@"C:\Downloads\From peers"));
            string path;
            Assert.Equal(0u, engine.GetDefaultSavePath(out path));
            Assert.Equal(@"C:\Downloads\From peers", path);
            engine.Close();
        }

        [Fact]
        public void V2v_RefusesAnAccountTheServiceDoesNotKnow()
        {
            Self engine = new Self();
            uint ret = ConnectAndAuth(engine, "nobody", Syriren.Net.IPAddress.fromString("10.1.1.9"));
            // An unknown id gets V2V_ERROR_NO_PRIVILEGE, and the engine does not become Ready.
            Assert.Equal(Syriren.Domain.V2v2.CONSTS.V2V_ERROR_NO_PRIVILEGE, ret);
            Assert.False(engine.Ready);
            engine.Close();
        }
    }
}
