// Host stand-in: the hosting page's functions that start applications of this machine (the account's LocalApps:
// OpenDirectory, SelectFileInExplorer, RunApp, ...). No application is started here: the page prints what it would
// open ("page: SelectFileInExplorer C:\..") and answers 0, as when it started.
using System;
using System.Linq;

namespace SilverlightHost
{
    public sealed partial class PageScript
    {
        private static readonly string[] LocalApps =
        {
            "OpenDirectory", "SelectFileInExplorer", "RunApp", "RunAppInBack", "PingSync", "NetworkNeighborSync",
            "RemoteDesktopSync", "RemoteControlConnectSync", "ConferenceJoinSync", "TeamspeakStart", "TeamspeakJoinSync",
        };

        /// <summary>Whether name is a local application; if so it is printed and answered.</summary>
        private bool LocalApp(string name, object[] args, out object result)
        {
            result = 0.0;
            if (!LocalApps.Contains(name)) return false;
            _host.Record(name + (args.Length == 0 ? "" : " " + string.Join(" ", args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)))));
            return true;
        }
    }
}
