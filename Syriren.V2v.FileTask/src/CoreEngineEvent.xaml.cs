/*
 * Shows a grid of engine events, fetched over HTTP as text and turned into localized rows.
 * DownloadEvents runs in two stages on one shared WebClient. The first call downloads the
 * description table for the UI culture into the static Event._eventDesc, and its completion
 * handler then calls DownloadEvents again to fetch the event list. The WorkType passed as the
 * async user state tells the single completion handler which stage finished. Because the table and
 * its ready flag are static, later instances and refreshes go straight to the event list.
 */
using System;
using System.Windows.Controls;
using System.Net;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Syriren.V2v.Resources;
using Syriren.Log;

namespace Syriren.V2v.FileTask
{
    public partial class CoreEngineEvent : UserControl
    {
        public struct Event
        {
            /// <summary>
            /// Captures the text inside each {...} group of the parameter field.
            /// </summary>
            static Regex _paramsRegex = new Regex(@"\{([^}]*)\}");
            /// <summary>
            /// Matches four dot-separated digit runs, so a parameter shaped like a dotted IPv4
            /// address is looked up as an IP; the range of each number is not checked.
            /// </summary>
            static Regex _ipRegex = new Regex(@"^\d+\.\d+\.\d+\.\d+$");
            /// <summary>
            /// Id-to-format-string table shared by every Event and every control instance; filled
            /// by wc_DownloadStringCompleted and read by Description.
            /// </summary>
            internal static Dictionary<uint, string> _eventDesc = new Dictionary<uint, string>();

            internal string _time;
            internal uint _id;
            internal string[] _params;

            public string Time
            {
                get { return _time; }
            }

            public string Description
            {
                get
                {
                    // Falls back to Strings.unknownRecord when the id is missing from the table or
                    // string.Format fails because the format needs more arguments than _params
                    // holds; the catch logs the raw format and the argument count.
                    try
                    {
                        // Without parameters the format string is returned as it is, so any braces
                        // in it are shown literally.
                        if (_params == null) return _eventDesc[_id];
                        return string.Format(_eventDesc[_id], _params);
                    }
                    catch
                    {
                        string desc;
                        _eventDesc.TryGetValue(_id, out desc);
                        LogHelper.Log(string.Format("bad event description: {0} argument count: {1}", desc, _params == null ? 0 : _params.Length), LogType.DEBUG);
                        return Strings.unknownRecord;
                    }
                }
            }

            public Event(string eventStr)
            {
                String[] items = eventStr.TrimEnd('\t').Split('\t');
                _time = items[0];
                // Substring drops the first and last characters, the brackets; if the rest is not
                // a uint, _id stays 0 and only the debug assert reports it.
                if (!uint.TryParse(items[1].Substring(1, items[1].Length - 2), out _id))
                {
                    Debug.Assert(false, "bad event string");
                }
                if (items.Length > 2)
                {
                    MatchCollection mc = _paramsRegex.Matches(items[2]);
                    _params = new string[mc.Count];
                    for (int i = 0; i < mc.Count; ++i)
                    {
                        _params[i] = mc[i].Groups[1].ToString();
                        if (_ipRegex.Match(_params[i]).Success) // 这是一个IP
                        {
                            string memberName = null;
                            // Any failure while reading the current user or group is swallowed,
                            // leaving the raw IP as the parameter.
                            try
                            {
                                // 自己的IP
                                if (_params[i]==User.Current.Self.IP)
                                {
                                    _params[i] = Strings.self;
                                }
                                else
                                {
                                    // 成员IP
                                    Member member = User.Current.Group.Members.GetMember(_params[i], Collections.IndexType.IP);
                                    // An IP not found among the group members stays as the raw
                                    // address.
                                    if (member != null)
                                    {
                                        memberName = Tools.GetMemberName(member);
                                        _params[i] = memberName;
                                    }
                                }
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                }
                else
                {
                    _params = null;
                }
            }
        }

        /// <summary>
        /// Passed as the async user state so the one completion handler can tell which download
        /// finished.
        /// </summary>
        enum WorkType
        {
            GetEventDesc,
            GetEvents
        }

        private WebClient wc = new WebClient();
        private Syriren.Domain.Coree.ICoreEngine _coreEngine;
        /// <summary>
        /// Static, so once any instance has loaded the description table, every instance skips that
        /// stage.
        /// </summary>
        static bool _eventDescReady = false;

        public CoreEngineEvent()
        {
            InitializeComponent();
            MouseWheelHelper.AddClient(dgEvent);
            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
        }

        /// <summary>
        /// Matches one table line per id, as [id]text or [id]:text, dropping a trailing carriage
        /// return; group 1 is the id and group 2 the text.
        /// </summary>
        Regex eventDescRegex = new Regex(@"^\[(\d+)\][:]?([^$]*?)\r?$", RegexOptions.Multiline);
        List<Event> _eventList = new List<Event>();

        /// <summary>
        /// On a download error this only logs and returns; nothing is retried and the chain to the
        /// event list stops.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LogHelper.Log("FileTask Load Log Error", LogType.ERROR);
                return;
            }

            WorkType workType = (WorkType)e.UserState;

            if (workType == WorkType.GetEventDesc)
            {
                MatchCollection mc = eventDescRegex.Matches(e.Result);
                // Turns the table's 1-based {_n} placeholders into string.Format's 0-based ones,
                // e.g. "{_1} sent {_2}" becomes "{0} sent {1}".
                Regex replaceRegex = new Regex(@"\{[_](\d+)\}");
                // A parse error or a duplicate id from Dictionary.Add aborts here before the ready
                // flag is set, keeping the entries added so far.
                try
                {
                    foreach (Match match in mc)
                    {
                        string description = replaceRegex.Replace(match.Groups[2].ToString(), new MatchEvaluator(
                            m => "{0}".Replace("0", (uint.Parse(m.Groups[1].ToString())-1).ToString())
                            ));
                        Event._eventDesc.Add(uint.Parse(match.Groups[1].ToString()), description);
                    }
                }
                catch
                {
                    LogHelper.Log("bad event desc file", LogType.ERROR);
                    return;
                }
                if (!_eventDescReady) _eventDescReady = true;
                LogHelper.Log("DownloadEvents Call");
                // Chains to the event-list download now that the table is ready.
                DownloadEvents();
            }
            else if (workType == WorkType.GetEvents)
            {
                LogHelper.Log("Got Events");
                // Line breaks are removed and the text is split on ';' into event strings, with
                // empty entries dropped.
                string[] eventsItem = e.Result.Replace("\r\n", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // The grid is unbound before the same list is refilled and rebound, because a List
                // raises no change notifications and reassigning the same instance would not
                // refresh the grid.
                dgEvent.ItemsSource = null;
                _eventList.Clear();
                // Walks the entries from last to first, so the grid shows them in reverse of the
                // downloaded order; only ids above 100000 are kept.
                for (int i = eventsItem.Length - 1; i >= 0; --i)
                {
                    Event eve = new Event(eventsItem[i]);
                    if (eve._id > 100000)
                    {
                        _eventList.Add(eve);
                    }
                }
                dgEvent.ItemsSource = _eventList;
                LogHelper.Log(string.Format("Prase Count: {0}", _eventList.Count));
            }
            else
            {
                Debug.Assert(false, "FileTask Load Log Error: Unknown OP Type");
            }
        }

        internal void DownloadEvents()
        {
            // A call while the WebClient is busy is ignored, not queued.
            if (wc.IsBusy) return;
            if (!_eventDescReady)
            {
                string url;
                // zh-CN gets the Chinese table and every other culture the English one; every ".."
                // in the configured URL is removed.
                if (Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
                {
                    url = _coreEngine.Tools.EventDescriptionUrl_CN.Replace("..", string.Empty);
                }
                else
                {
                    url = _coreEngine.Tools.EventDescriptionUrl_EN.Replace("..", string.Empty);
                }
                // The tick count in the query makes each request URL distinct.
                Uri uri = new Uri(string.Format("{0}?t={1}", url, DateTime.Now.Ticks));
                LogHelper.Log("Download EventDesc Async");
                wc.DownloadStringAsync(uri, WorkType.GetEventDesc);
            }
            else
            {
                _eventList.Clear();
                // UriKind.Absolute makes the Uri constructor throw if EventContentUrl is relative.
                Uri uri = new Uri(string.Format("{0}?t={1}", _coreEngine.Tools.EventContentUrl, DateTime.Now.Ticks), UriKind.Absolute);
                if (!wc.IsBusy)
                {
                    LogHelper.Log("Download Events Async");
                    wc.DownloadStringAsync(uri, WorkType.GetEvents);
                }
            }
        }

        /// <summary>
        /// Must run before any DownloadEvents call, since that reads its URLs from _coreEngine;
        /// binding also starts the first download.
        /// </summary>
        public void BindCoreEngine(Syriren.Domain.Coree.ICoreEngine engine)
        {
            _coreEngine = engine;
            LogHelper.Log("BindCoreEnghine");
            DownloadEvents();
        }

        private void btRefresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DownloadEvents();
        }

        private void dgEvent_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.Column.Header.ToString())
            {
                case "Time":
                    e.Column.Header = Strings.time;
                    break;
                case "Description":
                    e.Column.Header = Strings.eventStr;
                    break;
            }
        }
    }
}
