/*
 * Loads event descriptions and the engine's event list over HTTP and shows them newest-first in
 * the dgEvent grid. BindCoreEnghine must be called first: it stores the engine and, if no
 * descriptions are cached yet, downloads the description file for the current UI culture. The
 * completion handler turns that file into format templates and then requests the event list. The
 * list is parsed into Event structs whose Description fills a template with the event's
 * parameters. The templates and the ready flag are static, so every instance shares them, and a
 * single WebClient carries both requests, told apart by a WorkType user state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

using System.Text.RegularExpressions;


namespace Syriren.Options.ControlPanel
{
    public partial class CoreEngineEvent : UserControl
    {
        #region private elements
        private WebClient wc = new WebClient();
        private Syriren.Domain.Coree.ICoreEngine _coreEngine;

        private enum WorkType
        {
            GetEventDesc,
            GetEvents
        }

        /// <summary>
        /// Matches one description line such as "[7]:text": group 1 is the numeric id, group 2 the
        /// text, with the optional colon and a trailing carriage return left out of the groups.
        /// </summary>
        private Regex eventDescRegex = new Regex(@"^\[(\d+)\][:]?([^$]*?)\r?$",
                                           RegexOptions.Multiline);

        private List<Event> _eventList = new List<Event>();
        #endregion

        #region de/ctor's
        public CoreEngineEvent()
        {
            InitializeComponent();
            MouseWheelHelper.AddClient(dgEvent);

            wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
        }
        #endregion

        #region common
        /// <summary>
        /// The user state names which request finished; a failed or cancelled download is dropped
        /// without any message.
        /// </summary>
        private void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            WorkType wt = (WorkType)e.UserState;
            if (e.Error != null || e.Cancelled) return;

            if (wt == WorkType.GetEventDesc)
            {
                MatchCollection collection = eventDescRegex.Matches(e.Result);
                // Turns one-based "{_n}" placeholders into zero-based string.Format slots, so
                // "{_1} joined {_2}" becomes "{0} joined {1}".
                Regex reReplacement = new Regex(@"\{[_](\d+)\}");

                try
                {
                    foreach (Match i in collection)
                    {
                        string temple = reReplacement.Replace(i.Groups[2].ToString(),
                            (m) => { return "{0}".Replace("0", (uint.Parse(m.Groups[1].ToString()) - 1).ToString()); }
                            );

                        // Dictionary.Add throws on a repeated id; that and any parse failure
                        // surface as "bad event desc file", and entries added before the failure
                        // stay in the table.
                        Event._eventDesc.Add(uint.Parse(i.Groups[1].ToString()), temple);
                    }
                }
                catch
                {
                    throw new Exception("bad event desc file");
                }

                if (!_eventDescReady) _eventDescReady = true;
                // The event list is requested only after the templates exist, so each Description
                // can find its template.
                DownloadEvents();
            }
            else if (wt == WorkType.GetEvents)
            {
                char[] sep = { ';' };
                // Line breaks are removed before splitting on ';', so a record may span lines, and
                // empty records are dropped.
                string[] eventStrings = e.Result.Replace("\r\n", "").Split(sep, StringSplitOptions.RemoveEmptyEntries);
                // ItemsSource is cleared before the same list is refilled and set again, so the
                // grid is rebound to it.
                dgEvent.ItemsSource = null;
                _eventList.Clear();

                // Walking backwards puts the last record in the file first in the grid.
                for (int i = eventStrings.Length - 1; i >= 0; --i)
                {
                    _eventList.Add(new Event(eventStrings[i]));
                }

                dgEvent.ItemsSource = _eventList;
            }
            else
            {
                System.Diagnostics.Debug.Assert(false);
            }
        }


        private static Boolean _eventDescReady = false;
        public void BindCoreEnghine(Syriren.Domain.Coree.ICoreEngine engine)
        {
            _coreEngine = engine;
            // The table is static, so a second instance skips the description download and goes
            // straight to the event list.
            if (!Event.HasEventDesc)
            {
                string url;
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
                {
                    // Every ".." is stripped before the engine's absolute URL is used.
                    url = _coreEngine.Tools.EventDescriptionUrl_CN.Replace("..", string.Empty);
                }
                else
                {
                    url = _coreEngine.Tools.EventDescriptionUrl_EN.Replace("..", string.Empty);
                }

                // The stripped URL must still be absolute, or the Uri constructor throws.
                Uri uri = new Uri(url, System.UriKind.Absolute);
                wc.DownloadStringAsync(uri, WorkType.GetEventDesc);
            }
            else
            {
                DownloadEvents();
            }
        }

        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            DownloadEvents();
        }

        /// <summary>
        /// Does nothing until descriptions have loaded, so a refresh clicked before then is
        /// ignored.
        /// </summary>
        private void DownloadEvents()
        {
            if (_eventDescReady)
            {
                _eventList.Clear();
                Uri uri = new Uri(_coreEngine.Tools.EventContentUrl, System.UriKind.Absolute);
                wc.DownloadStringAsync(uri, WorkType.GetEvents);
            }
        }
        #endregion

        #region event
        public struct Event
        {
            internal string _time;
            internal uint _id;
            internal string[] _params;

            private static Regex _paramsRegex = new Regex(@"\{([^}]*)\}");
            /// <summary>
            /// Maps event id to its format template; shared by every Event and filled only by the
            /// description download.
            /// </summary>
            internal static Dictionary<uint, string> _eventDesc = new Dictionary<uint, string>();

            public string Time
            {
                get { return _time; }
            }

            /// <summary>
            /// An event without parameters returns its template unformatted; a template with more
            /// slots than there are parameters makes string.Format throw.
            /// </summary>
            public string Description
            {
                get
                {
                    if (_params == null)
                        return _eventDesc[_id];
                    return string.Format(_eventDesc[_id], _params);
                }
            }

            internal static bool HasEventDesc
            {
                get { return _eventDesc.Count > 0; }
            }

            /// <summary>
            /// Parses a tab-separated record: time, bracketed id, then optional "{value}"
            /// parameters. Example: "12:00\t[7]\t{a}{b}" gives time "12:00", id 7 and parameters
            /// "a" and "b".
            /// </summary>
            public Event(string eventStr)
            {
                char[] sep = { '\t' };
                // Trailing tabs are trimmed first, so an empty last field does not count as a
                // parameter field.
                string[] parts = eventStr.TrimEnd(sep).Split(sep);
                _time = parts[0];

                // Substring drops the first and last characters, the brackets round the id.
                if (!uint.TryParse(parts[1].Substring(1, parts[1].Length - 2), out _id))
                {
                    System.Diagnostics.Debug.Assert(false, "bad event string");
                }

                if (parts.Length > 2)
                {
                    MatchCollection matches = _paramsRegex.Matches(parts[2]);
                    _params = new string[matches.Count];
                    for (int i = 0; i < matches.Count; i++)
                    {
                        _params[i] = matches[i].Groups[1].ToString();
                    }
                }
                else
                {
                    _params = null;
                }
            }
        }
        #endregion
    }
}
