/*
 * Lists the core engine's log files in a data grid and lets each row be downloaded. BindCoreEngine
 * stores the engine and must come before GetLogFiles or the refresh button, since both read it;
 * each call rebuilds the row list from ListLogFiles. Rows wrap the engine's records in
 * UILogFileInfo, whose Size is a SizeString, so ordering by size compares byte counts parsed back
 * from the shown text rather than the text itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Controls;
using Syriren.Domain.Coree;
using System.Text.RegularExpressions;
using System.Windows.Browser;

namespace Syriren.Options.ControlPanel
{
    public partial class CoreEngineLog : UserControl
    {
        ICoreEngine _coreEngine;
        List<UILogFileInfo> _logList = new List<UILogFileInfo>();
        public CoreEngineLog()
        {
            InitializeComponent();
        }
        public void BindCoreEngine(ICoreEngine engine)
        {
            _coreEngine = engine;
            GetLogFiles();
        }
        /// <summary>
        /// Clears and refills the same list instance, then resets ItemsSource to null before
        /// assigning it again, since a plain List raises no change notice and the grid would
        /// otherwise keep showing the old rows.
        /// </summary>
        public void GetLogFiles()
        {
            _logList.Clear();
            LogFileInfo[] list;
            _coreEngine.Tools.ListLogFiles(out list);
            foreach (var item in list)
            {
                _logList.Add(new UILogFileInfo(item));
            }
            dgLog.ItemsSource = null;
            dgLog.ItemsSource = _logList;
        }

        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetLogFiles();
        }

        /// <summary>
        /// The row's item arrives through the button's Tag; the link is set at click time from the
        /// engine's prefix URL plus the file's bare name, not its full path.
        /// </summary>
        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            UILogFileInfo info = ((sender as HyperlinkButton).Tag as UILogFileInfo);
            string url= _coreEngine.Tools.LogFilePrefixUrl + info.Name;
            (sender as HyperlinkButton).NavigateUri = new Uri(url, UriKind.Absolute);
        }
        public sealed class UILogFileInfo
        {
            LogFileInfo _info;
            /// <summary>
            /// Keeps only the text after the last backslash; with no backslash LastIndexOf gives
            /// -1, so the whole name is kept.
            /// </summary>
            public string Name { get { return _info._name.Substring(_info._name.LastIndexOf('\\') + 1); } }
            public SizeString Size { get { return new SizeString(BytesToSizeString(_info._size)); } }
            public DateTime Date { get { return _info._date; } }
            public UILogFileInfo(LogFileInfo info)
            {
                _info = info;
            }
            /// <summary>
            /// Divides by 1024 while the value is above 1024, stepping up one unit each time:
            /// 1536000 gives 1500, then 1.46484375, shown as 1.46MB. Exactly 1024 is not above the
            /// limit and stays 1024.00B.
            /// </summary>
            string BytesToSizeString(uint size)
            {
                // 1048576 == 1024 * 1024
                double dsize = size;
                string[] Unit = new string[] { "B", "KB", "MB", "GB", "TB"};
                int unitIndex = 0;
                while (dsize > 1024)
                {
                    dsize /= 1024;
                    unitIndex++;
                }
                return String.Format("{0:F2}{1}", dsize, Unit[unitIndex]);
            }
        }
        public class SizeString : IComparable
        {
            string _str;
            public SizeString(string s) { _str = s; }
            public override string ToString()
            {
                return _str;
            }
            public int CompareTo(object obj)
            {
                try
                {
                    return (int)(StrSize2Byte(_str) - StrSize2Byte((obj as SizeString)._str));
                }
                catch (ArgumentException e)
                {
                    return -1;
                }
            }
            /// <summary>
            /// Parses text like 1.46MB back to bytes, ignoring case: 1.46 times 1024 squared gives
            /// 1530920.96. Text with no number-and-unit match yields 0.
            /// </summary>
            public static double StrSize2Byte(string size)
            {
                size = size.ToLower();
                double result;
                Regex reg = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
                Match match = reg.Match(size);
                if (match.Success)
                {
                    string sLength = match.Groups[1].ToString();
                    string unit=match.Groups[2].ToString();

                    double length = double.Parse(sLength);
                    double unitLv = 0;
                    switch (unit)
                    {
                        case "b": unitLv = 0; break;
                        case "kb": unitLv = 1; break;
                        case "mb": unitLv = 2; break;
                        case "gb": unitLv = 3; break;
                        case "tb": unitLv = 4; break;
                        default: throw new ArgumentException("strSize2Byte : Unit Error");
                    }
                    result = length * Math.Pow(1024, unitLv);
                }
                else
                {
                    result = 0;
                }
                return result;
            }
        }

    }
}
