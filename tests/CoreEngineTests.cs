/*
 * Runs CoreEngine against a CoreService.Server started in this process on loopback, with a temp
 * data folder. CoreServiceFixture holds that server and is shared by every test class in its
 * collection. Each test connects, unlocks with the control password, and then covers one area:
 * settings that persist across connections, listing a folder of a mapped drive backed by the data
 * folder, or account login reporting group and members to an IUserDatabase. Tests close their
 * engines, and the fixture stops the server and deletes the folder when the collection is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Syriren;
using Syriren.Domain.Coree;
using Xunit;

namespace Syriren.Tests
{
    /// <summary>The core-engine service stand-in (stubs/CoreService) on a loopback port of 4502-4532, with a temp data folder.</summary>
    public sealed class CoreServiceFixture : IDisposable
    {
        public readonly CoreService.Server Server = new CoreService.Server();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "coreservice-test-" + Guid.NewGuid().ToString("N"));
        public int Port { get { return Server.TcpPort; } }

        /// <summary>
        /// Tries service ports from 4502 upward. Before each try it moves gw down from 4532 until
        /// that port can be bound, and it takes a fresh OS-chosen port for the third argument. A
        /// failing Start is swallowed only while port &lt; 4532; at 4532 the filter is false, so
        /// the exception escapes and the fixture fails. Example: if 4502 is in use, Start throws,
        /// and the next pass tries 4503 with the same gw if it is still free.
        /// </summary>
        public CoreServiceFixture()
        {
            int gw = 4532;
            for (int port = 4502; ; port++)
            {
                while (!IsFree(gw)) gw--;
                try { Server.Start(Data, port, FreePort(), gw); return; }
                catch (Exception) when (port < 4532) { }
            }
        }

        /// <summary>
        /// Binds a loopback listener and releases it at once. It returns true only if that bind
        /// succeeded when probed; a SocketException marks the port as busy.
        /// </summary>
        private static bool IsFree(int port)
        {
            try { TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, port); listener.Start(); listener.Stop(); return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// Port 0 lets the OS choose an unused port. The listener is stopped at once so the server
        /// can bind that number itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Stop();
            // An IOException, such as a file still open, leaves the folder in place instead of
            // failing the teardown.
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }

    /// <summary>One service stand-in for every test class that talks to it.</summary>
    [CollectionDefinition("CoreService")]
    public class CoreServiceCollection : ICollectionFixture<CoreServiceFixture> { }

    /// <summary>
    /// The in-process tests: they share the program's static state (SyrirenProxy, User, the stand-in's UI thread), so
    /// they run one at a time; those that need the service stand-in get one of their own.
    /// </summary>
    [CollectionDefinition("SilverlightStandIn")]
    public class SilverlightStandInCollection : ICollectionFixture<CoreServiceFixture> { }

    [Collection("CoreService")]
    public class CoreEngineTests
    {
        /// <summary>
        /// Milliseconds, used for every ManualResetEventSlim wait in these tests.
        /// </summary>
        private const int Timeout = 10000;
        private readonly CoreServiceFixture _service;

        public CoreEngineTests(CoreServiceFixture service) { _service = service; }

        /// <summary>Connects as the program does; OnConnected comes on the UI dispatcher.</summary>
        private CoreEngine Connect()
        {
            CoreEngine engine = new CoreEngine();
            SocketError? result = null;
            ManualResetEventSlim connected = new ManualResetEventSlim();
            // result is written before connected is set, so once Wait returns true the handler's
            // value is there to assert. Any SocketError other than Success fails the test.
            engine.OnConnected += e => { result = e; connected.Set(); };
            engine.ConnectAsync("127.0.0.1", (ushort)_service.Port);
            Assert.True(connected.Wait(Timeout), "no OnConnected");
            Assert.Equal(SocketError.Success, result);
            return engine;
        }

        private CoreEngine Unlocked()
        {
            CoreEngine engine = Connect();
            // 0 is AuthConnectionSync's success status, and admin is the control password the
            // server accepts.
            Assert.Equal(0u, engine.AuthConnectionSync("admin"));
            return engine;
        }

        [Fact]
        public void CoreEngine_UnlocksWithTheControlPassword()
        {
            CoreEngine engine = Connect();
            Assert.Equal(0u, engine.AuthConnectionSync("admin"));
            Assert.True(engine.Ready);
            Assert.True(engine.IsLocalAccess);
            engine.Close();
            // once closed, the engine reads as not ready
            Assert.False(engine.Ready);
        }

        [Fact]
        public void CoreEngine_RefusesAWrongControlPasswordThenTakesTheRightOne()
        {
            CoreEngine engine = Connect();
            // The wrong password returns 0xFFFFFFF0 and leaves Ready false, but the connection
            // stays open, so the right password then succeeds on the same engine.
            Assert.Equal(0xFFFFFFF0u, engine.AuthConnectionSync("not-the-password"));
            Assert.False(engine.Ready);
            Assert.Equal(0u, engine.AuthConnectionSync("admin"));
            Assert.True(engine.Ready);
            engine.Close();
        }

        [Fact]
        public void CoreEngine_KeepsAChangedSetting()
        {
            CoreEngine engine = Unlocked();
            LocalSettings settings;
            Assert.Equal(0u, engine.Option.GetSettings(out settings));
            settings._udpAllowBegin = 7000;
            settings._onlyUseTcp = true;
            Assert.Equal(0u, engine.Option.SetSettings(settings));
            engine.Close();

            // The values are read back over a new connection, so the server must keep them after
            // the first engine closes.
            CoreEngine again = Unlocked();
            LocalSettings read;
            Assert.Equal(0u, again.Option.GetSettings(out read));
            Assert.Equal((ushort)7000, read._udpAllowBegin);
            Assert.True(read._onlyUseTcp);
            again.Close();
        }

        [Fact]
        public void CoreEngine_EnumeratesAFolderOfAMappedDrive()
        {
            // Drive C maps to Data/drives/C, so this folder is what C:\Enum\* lists. The file's
            // five characters give FileSize 5.
            string folder = Path.Combine(_service.Data, "drives", "C", "Enum");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "hello");

            CoreEngine engine = Unlocked();
            EnumFileArgs args = new EnumFileArgs { Match = @"C:\Enum\*" };
            ManualResetEventSlim done = new ManualResetEventSlim();
            // EnumFileSystem completes asynchronously: Error and Files are read only after
            // Completed has set done.
            args.Completed += (s, e) => done.Set();
            engine.Tools.EnumFileSystem(args);
            Assert.True(done.Wait(Timeout), "EnumFile did not complete");

            Assert.Equal(0u, args.Error);
            Assert.Equal(new[] { "a.txt", "sub" }, args.Files.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(5ul, args.Files["a.txt"].FileSize);
            // sub was created as a directory, so its Attr must have the 0x10 bit set. The mask
            // keeps its other bits out of the check.
            Assert.Equal(0x10u, args.Files["sub"].Attr & 0x10);
            engine.Close();
        }

        /// <summary>
        /// Records what login delivers. Each OnGetGroupMembers call replaces Members, so only the
        /// last batch is kept. AllUsers is set when the number of user infos equals the member
        /// count, which needs Members to be set before the last OnGetUserInfo arrives.
        /// </summary>
        private sealed class RecordingDatabase : IUserDatabase
        {
            public GroupInfo Group;
            public Dictionary<uint, byte> Members;
            public readonly List<UserInfo> Users = new List<UserInfo>();
            public readonly ManualResetEventSlim AllUsers = new ManualResetEventSlim();

            public void OnUpdateGroupInfo(uint status, uint uin, GroupInfo info) { Group = info; }
            public void OnGetGroupMembers(uint status, uint groupUin, Dictionary<uint, byte> uins, uint startUin, bool finished) { Members = uins; }
            public void OnGetUserInfo(uint uin, UserInfo info)
            {
                Users.Add(info);
                if (Members != null && Users.Count == Members.Count) AllUsers.Set();
            }
        }

        [Fact]
        public void CoreEngine_AccountLoginDeliversGroupAndMembers()
        {
            CoreEngine engine = Unlocked();
            LnedUser user = new LnedUser();
            // The user is bound to the unlocked engine and authenticated before the database is
            // bound and LoginAsync starts. Group, members and user info then arrive through the
            // database callbacks.
            Assert.True(user.BindCoreEngine(engine));
            Assert.Equal(0u, user.AuthSync("alice", "alice123", false));
            RecordingDatabase database = new RecordingDatabase();
            Assert.True(user.BindDatabase(database));
            user.LoginAsync();

            Assert.True(database.AllUsers.Wait(Timeout), "the group's members did not arrive");
            Assert.Equal("syriren-lab", database.Group.Name);
            Assert.Equal(new uint[] { 1001, 1002, 1003, 1004 }, database.Members.Keys.OrderBy(u => u).ToArray());
            // Users[0] is the first info delivered: alice, with the address as formatted by
            // Syriren.Net.IPAddress.toString.
            Assert.Equal("alice", database.Users[0]._id);
            Assert.Equal("10.8.0.2", Syriren.Net.IPAddress.toString(database.Users[0]._ip));
            engine.Close();
        }

        [Fact]
        public void CoreEngine_AccountLoginWithAWrongPasswordIsRefused()
        {
            CoreEngine engine = Unlocked();
            LnedUser user = new LnedUser();
            user.BindCoreEngine(engine);
            // A wrong account password makes AuthSync return VNS_PASSWD_MISMATCH.
            Assert.Equal((uint)LN_STATUS.VNS_PASSWD_MISMATCH, user.AuthSync("alice", "wrong-password", false));
            engine.Close();
        }
    }
}
