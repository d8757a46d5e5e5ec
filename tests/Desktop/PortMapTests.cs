/*
 * Loads the Options module's port mapping through the host process, with the page's data taken
 * from page.json, then drives its grids and form with script commands. Run writes PortMapJson into
 * a fresh data folder, and every script starts with SL.Call PortMap and a 3 s wait for the module
 * to load. Rows cuts the output into one string per tree dump of a named DataGrid.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Syriren.Tests.Desktop
{
    /// <summary>The Options module's port mapping (017) as the desktop loads it with SL.Call PortMap, its data in the page.</summary>
    public class PortMapTests
    {
        /// <summary>
        /// One rule in rulesSet on 8081, one in rulesUse on 8082, and one session on that in-use
        /// rule with a single connection from client port 50312; the tests expect these values back
        /// in the grids.
        /// </summary>
        private const string PortMapJson =
            "{\"portMap\":{" +
            "\"rulesSet\":[{\"localIp\":\"127.0.0.1\",\"localPort\":8081,\"remoteIp\":\"10.0.0.5\",\"remotePort\":80}]," +
            "\"rulesUse\":[{\"localIp\":\"127.0.0.1\",\"localPort\":8082,\"remoteIp\":\"10.0.0.6\",\"remotePort\":22}]," +
            "\"sessions\":[{\"rule\":{\"localIp\":\"127.0.0.1\",\"localPort\":8082,\"remoteIp\":\"10.0.0.6\",\"remotePort\":22}," +
            "\"connections\":[{\"clientIp\":\"127.0.0.1\",\"clientPort\":50312,\"localSrvIp\":\"127.0.0.1\",\"localSrvPort\":8082," +
            "\"localCltIp\":\"10.8.0.1\",\"localCltPort\":50313,\"remoteIp\":\"10.0.0.6\",\"remotePort\":22}]}]}}";

        private static string Run(params string[] commands)
        {
            string data = HostProcess.NewData();
            File.WriteAllText(Path.Combine(data, "page.json"), PortMapJson);
            return HostProcess.Run(data, false, new[] { "SL.Call PortMap", "wait 3000" }.Concat(commands).ToArray());
        }

        /// <summary>The rows of the grid named name after each "tree name" command, one string per command.</summary>
        private static string[] Rows(string output, string name)
        {
            // Splitting on "name DataGrid" gives one part per dump after Skip(1). In each part the
            // header line is skipped and the next lines starting with two spaces and "[" are the
            // rows, trimmed and joined by "|". A dump with no rows gives "". Example: "rules
            // DataGrid\n  [0] {a}\n  [1] {b}" gives "[0] {a}|[1] {b}".
            return output.Split(new[] { name + " DataGrid" }, System.StringSplitOptions.None).Skip(1)
                .Select(part => string.Join("|", part.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("  [")).Select(l => l.Trim()))).ToArray();
        }

        [Fact]
        public void PortMap_ShowsTheRulesTheRulesInUseAndASessionsConnections()
        {
            // Rows(output, "rules") keeps the dumps in order: [0] comes from rules#1 and [1] from
            // rules#2. Selecting row 0 of rules#3 fills Connections with that session's one
            // connection.
            string output = Run("select tab3 1", "select tab3 2", "select rules#3 0", "tree rules#1", "tree rules#2", "tree Connections");
            Assert.Equal("[0] {localIp=\"127.0.0.1\", localPort=8081, remoteIp=\"10.0.0.5\", remotePort=80}", Rows(output, "rules")[0]);
            Assert.Equal("[0] {localIp=\"127.0.0.1\", localPort=8082, remoteIp=\"10.0.0.6\", remotePort=22}", Rows(output, "rules")[1]);
            Assert.Contains("clientPort=50312", Rows(output, "Connections").Single());
        }

        [Fact]
        public void PortMap_AddsARuleThroughThePageAndRefusesBadOnes()
        {
            // The attempts, in order: a non-numeric local port, an empty remote IP, a remote IP of
            // this computer, and port 70000, above 65535. Only the last attempt, on port 8090, is
            // valid.
            string output = Run(
                "type lip 127.0.0.1", "type lport abc", "type rip 10.0.0.9", "type rport 90", "click RulesSet/StackPanel/Button", "tree ruleAddError",
                "close ruleAddError", "type lport 8090", "type rip", "click RulesSet/StackPanel/Button", "tree ruleAddError",
                "type rip 127.0.0.1", "click RulesSet/StackPanel/Button", "tree remoteIperrer",
                "type rip 10.0.0.9", "type lport 70000", "click RulesSet/StackPanel/Button",
                "type lport 8090", "click RulesSet/StackPanel/Button", "tree rules#1");
            // The format message appears twice: once for "abc" and once for the empty remote IP.
            Assert.Equal(2, output.Split('\n').Count(l => l.Contains("MessageContent TextBlock Text=\"Wrong input format. Check the IP addresses and ports\"")));
            Assert.Contains("MessageContent TextBlock Text=\"The remote IP cannot be an IP of this computer\"", output);
            // the page refuses port 70000, and that rule is not sent again with the next one
            Assert.Contains("page: SetPortMap false", output);
            // Exactly one save is accepted, the 8090 rule, and the final rules#1 dump holds the
            // original rule followed by it.
            Assert.Equal(1, output.Split('\n').Count(l => l.Contains("page: SetPortMap true")));
            Assert.Equal("[0] {localIp=\"127.0.0.1\", localPort=8081, remoteIp=\"10.0.0.5\", remotePort=80}|" +
                         "[1] {localIp=\"127.0.0.1\", localPort=8090, remoteIp=\"10.0.0.9\", remotePort=90}", Rows(output, "rules").Last());
        }

        [Fact]
        public void PortMap_DeletesARuleAndRefreshReloadsFromThePage()
        {
            // Deleting the only rule saves through SetPortMap. Both dumps are empty: the one after
            // the delete and the one after PortMap/Button reloads from the page.
            string output = Run("select rules#1 0", "click RulesSet/Button", "tree rules#1", "click PortMap/Button", "tree rules#1", "page");
            Assert.Contains("page: SetPortMap true", output);
            Assert.Equal(new[] { "", "" }, Rows(output, "rules"));
            // The page log shows GetPortMap once at load, again after the save, and once more for
            // the refresh.
            Assert.Contains("page: calls SLPageLoaded | GetPortMap | SetPortMap true | GetPortMap | GetPortMap", output);
        }
    }
}
