/*
 * Static helpers for the client: they convert byte sizes, speeds and v2v second counts, parse page
 * query strings and cookies, invert 2D affine matrices, name error codes by reflection, build
 * member display names, and bring up the V2v engine connection. Several values are cached in
 * static fields the first time they are needed: the host in _host, and the reflected error fields
 * in _errorList1 and _errorList2. The engine setup runs in order. GetSyrirenPort downloads the
 * config and passes a port to EnsureHasV2vEngine, which connects, authenticates, publishes the
 * engine and then runs the callback. _connectPending and _pendingCallbacks let calls that arrive
 * meanwhile wait in InvokeWhenConnected until the connection is up.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Globalization;
using Syriren.Log;
using System.Collections.Generic;
using System.Reflection;
using Syriren.Resources.Lang;
using Syriren.Net;
using System.Windows.Browser;
using Syriren.Domain.V2v2;
using System.Net.Sockets;
using System.Linq;

namespace Syriren
{



    /// <summary>
    /// 公共工具方法
    /// </summary>
    public class Tools
    {


        /// <summary>
        /// Browser Local Cookies
        /// </summary>
        public class BrowserCookies
        {
            /// <summary>
            /// Reading returns null outside the browser or when no cookie has this key; see
            /// GetValueFromCookies for how the match works.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    return Tools.GetValueFromCookies(key);
                }
                set
                {
                    // Outside the browser an assignment is dropped without any error.
                    if (Tools.InBrowser())
                    {
                        string strCookiesValue = string.Empty;
                        strCookiesValue += string.Format("{0}={1};", key, value);

                        // The path and expiry attributes are added only when reading a cookie
                        // named "expires" through this same indexer gives null.
                        if (this[ExpiresName] == null)
                        {
                            // add path and expire date
                            string strExpire = (DateTime.Now + TimeSpan.FromDays(expireDays)).ToString("R");
                            strCookiesValue += string.Format("{0}={1};", "path", "/");
                            strCookiesValue += string.Format("{0}={1};", ExpiresName, strExpire);
                        }

                        // Each assignment to document.cookie adds or replaces one cookie in the
                        // browser; it does not overwrite the others.
                        HtmlPage.Document.SetProperty("cookie", strCookiesValue);
                    }
                }
            }

            private const int expireDays = 1000;
            private const long DayToMillisecond = 24 * 3600 * 1000L;

            public const string ExpiresName = "expires";
        }

        /// <summary>
        /// A unit's index is its power of 1024: "MB" at index 2 means 1024^2 bytes.
        /// </summary>
        public static string[] units = { "B", "KB", "MB", "GB", "TB" };
        /// <summary>
        /// Reflection results for ERROR and CONSTS, filled on first use by NotifyFail or
        /// ErrorToText.
        /// </summary>
        private static FieldInfo[] _errorList1;
        private static FieldInfo[] _errorList2;

        /// <summary>
        /// Filled by the first GetHost call that resolves a non-empty host, and returned as is
        /// after that.
        /// </summary>
        private static string _host;

        /// <summary>
        /// Vnn登录的时间基线
        /// </summary>
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);

        /// <summary>
        /// c#time和v2vtime的刻度比
        /// 1秒 ＝ 10^7
        /// </summary>
        public static readonly long UnitScale = 10000000L;

        /// <summary>
        /// True from the moment ConnectAsync is started until the engine's OnConnected handler
        /// runs.
        /// </summary>
        private static bool _connectPending = false;

        /// <summary>
        /// Callbacks waiting for the connection in progress; read and written only under a lock on
        /// the list itself.
        /// </summary>
        private static readonly List<Action> _pendingCallbacks = new List<Action>();

        public static BrowserCookies Cookies { get; private set; } = new BrowserCookies();

        /// <summary>
        /// 将单位为Byte的数据转化为KB、MB、GB
        /// 将单位为Byte/Second的速度转换为KB/S、MB/S、GB/S
        /// </summary>
        /// <param name="size">单位为B的数据大小</param>
        /// <returns>最高单位为TB的文件大小</returns>
        public static string ByteSizeToString(ulong size)
        {
            // Divides by 1024 until the value drops below 1024, counting the steps. 1536 gives 1.5
            // after one step and so "1.50KB".
            int i = 0;
            decimal dResult = size;
            while (dResult >= 1024)
            {
                dResult /= 1024;
                i++;
            }
            // Values of 1024^5 bytes or more need five or more steps and have no unit, so they
            // give an empty string.
            if (i < units.Length)
                return dResult.ToString("F2") + units[i];
            return string.Empty;
        }


        /// <summary>
        /// 将以B、KB、MB、GB、TB为单位的数据大小字符串转化为单位为Byte的数据
        /// </summary>
        /// <param name="size">带单位的文件大小</param>
        /// <returns>单位为B的数据大小</returns>
        public static double StrSize2Byte(string size)
        {
            // A null size throws here.
            size = size.ToLower();
            double ret;
            // Finds the first number immediately followed by a unit anywhere in the text, so
            // "1.5KB/s" reads as 1.5kb. "4.2 GB", with a space, does not match and gives 0.
            Regex r = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
            var match = r.Match(size);
            if (match.Success)
            {
                string sNum = match.Groups[1].ToString();
                string sUnit = match.Groups[2].ToString();

                double iNum = Double.Parse(sNum);
                double iCnt = 0;

                switch (sUnit)
                {
                    case "b": { iCnt = 0; break; }
                    case "kb": { iCnt = 1; break; }
                    case "mb": { iCnt = 2; break; }
                    case "gb": { iCnt = 3; break; }
                    case "tb": { iCnt = 4; break; }
                    default:
                        throw new ArgumentException("strSize2Byte : Unit Error");
                }

                // "4.2gb" gives 4.2 * 1024^3 = 4509715660.8.
                ret = iNum * Math.Pow(1024, iCnt);
            }
            else
            {
                // Empty or unmatched text counts as 0 bytes rather than an error.
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// 将以B/S、KB/S、MB/S、GB/S、TB/S为单位的速度字符串转化为单位为Byte/Second的速度
        /// </summary>
        /// <param name="speed">带单位的速度</param>
        /// <returns>单位为B/S的速度</returns>
        public static double strSpeed2Byte(string speed)
        {
            speed = speed.ToLower();
            double ret;
            // Same as StrSize2Byte, except "/s" must follow the unit: "1.5KB/s" gives 1536, while
            // a bare "1.5KB" gives 0.
            Regex r = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))[/]s");
            var match = r.Match(speed);
            if (match.Success)
            {
                string sNum = match.Groups[1].ToString();
                string sUnit = match.Groups[2].ToString();

                double iNum = Double.Parse(sNum);
                double iCnt = 0;

                switch (sUnit)
                {
                    case "b": { iCnt = 0; break; }
                    case "kb": { iCnt = 1; break; }
                    case "mb": { iCnt = 2; break; }
                    case "gb": { iCnt = 3; break; }
                    case "tb": { iCnt = 4; break; }
                    default:
                        throw new Exception("strSpeed2Byte : Unit Error");
                }

                ret = iNum * Math.Pow(1024, iCnt);
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Returns false, with args left null, for a null or empty query or one not starting with
        /// '?'. "?" alone returns true with an empty dictionary.
        /// </summary>
        public static bool IsQueryValid(string query, out Dictionary<string, string> args)
        {
            args = null;
            if (query == null || query == string.Empty)
                return false;
            if (query[0] != '?')
                return false;

            query = query.Substring(1);
            // "?host=h&lang=EN" gives two entries. Values are not URL-decoded.
            string[] args1 = query.Split('&');
            args = new Dictionary<string, string>();
            string key;
            string val;

            foreach (string arg in args1)
            {
                string[] arg1 = arg.Split('=');
                // Pieces without exactly one '=', such as "flag" or "a=b=c", are skipped.
                if (arg1.Length != 2)
                    continue;

                key = arg1[0];
                val = arg1[1];
                // A repeated key makes Dictionary.Add throw ArgumentException. Keys keep their
                // case, so callers scan the keys with a case-insensitive compare.
                args.Add(key, val);
            }
            return true;
        }

        /// <summary>
        /// 求逆矩阵
        /// </summary>
        /// <param name="matrix">原先的矩阵</param>
        /// <param name="newOne">新的逆矩阵</param>
        /// <returns></returns>
        public static bool InvertMatrix(Matrix matrix, out Matrix newOne)
        {
            newOne = new Matrix();
            // The determinant of the 2x2 linear part only; the offsets do not affect whether an
            // inverse exists.
            double dDet = matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21;

            //不存在逆矩阵
            if (dDet == 0) return false;

            //求矩阵逆，利用公式可得如下结果
            newOne.M11 = matrix.M22 / dDet;
            newOne.M12 = -1 * matrix.M12 / dDet;
            newOne.M21 = -1 * matrix.M21 / dDet;
            newOne.M22 = matrix.M11 / dDet;
            // The offsets of the inverse. A scale of 2 with OffsetX 10 (x' = 2x + 10) has det 4,
            // M11 0.5 and OffsetX (0 - 10*2)/4 = -5, which is x = 0.5x' - 5.
            newOne.OffsetX = (matrix.OffsetY * matrix.M21 - matrix.OffsetX * matrix.M22) / dDet;
            newOne.OffsetY = (matrix.OffsetX * matrix.M12 - matrix.OffsetY * matrix.M11) / dDet;

            matrix = newOne;
            return true;
        }

        #region common

        /// <summary>
        /// 记录API调用失败的错误码
        /// </summary>
        /// <param name="code"></param>
        public static void NotifyFail(uint code)
        {
            // A success code logs nothing.
            if (code == (uint)ERROR.None) return;

            if (_errorList1 == null) _errorList1 = GetStaticUintFileds(typeof(ERROR));

            // A code found in neither ERROR nor CONSTS is logged with an empty name.
            LogHelper.Log(string.Format("API call failed {0}", ErrorToText(code)));
        }

        public static string ErrorToText(uint code)
        {
            string ret;
            if (_errorList1 == null) _errorList1 = GetStaticUintFileds(typeof(ERROR));

            ret = string.Empty;
            try
            {
                // First throws when no field has this value; the catch turns that into an empty
                // string so the CONSTS lookup below runs. When several fields share a value, the
                // first one GetFields lists wins.
                ret = _errorList1.Where(fi => (uint)fi.GetValue(null) == code).First().Name;
            }
            catch
            {
                ret = string.Empty;
            }

            if (ret == string.Empty)
            {
                // CONSTS is looked at only when ERROR has no match.
                if (_errorList2 == null) _errorList2 = GetStaticUintFileds(typeof(CONSTS));
                try
                {
                    ret = _errorList2.Where(fi => (uint)fi.GetValue(null) == code).First().Name;
                }
                catch
                {
                    ret = string.Empty;
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取一个类型下的全部静态uint FieldInfo
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static FieldInfo[] GetStaticUintFileds(Type type)
        {
            // Public static fields, which includes const members; the filter below keeps only the
            // uint ones, so the (uint) casts in ErrorToText cannot fail.
            FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Static | BindingFlags.Public);
            fieldInfos = fieldInfos.Where(fi => fi.FieldType == typeof(uint)).ToArray();
            return fieldInfos;
        }

        public static void InfoBox(string msg)
        {
            // The captions come from the localized Strings resources.
            MessageBox.Show(msg, Strings.tip, MessageBoxButton.OK);
        }
        public static void WarnBox(string msg)
        {
            MessageBox.Show(msg, Strings.warn, MessageBoxButton.OK);
        }
        public static void ErrorBox(string msg)
        {
            MessageBox.Show(msg, Strings.error, MessageBoxButton.OK);
        }

        #endregion


        #region V2vHelper

        public static string GetHost()
        {
            // An empty host is never cached, so a call that resolved to an empty string resolves
            // again next time.
            if (string.IsNullOrEmpty(_host))
            {
                Uri sourceUri;
                // Outside the browser the application's source address is used; in the browser,
                // the page address.
                if (Application.Current.IsRunningOutOfBrowser)
                {
                    sourceUri = Application.Current.Host.Source;
                }
                else
                {
                    sourceUri = HtmlPage.Document.DocumentUri;
                }
                string query = sourceUri.Query;
                Dictionary<string, string> args;
                if (IsQueryValid(query, out args))
                {
                    foreach (var key in args.Keys)
                    {
                        // A "host" query parameter, in any letter case, takes priority over the
                        // address's own host.
                        if (key.Equals("host", StringComparison.OrdinalIgnoreCase))
                        {
                            _host = args[key];
                            return args[key];
                        }
                    }
                }

                string host = sourceUri.Host;
                if (!string.IsNullOrEmpty(host))
                {
                    _host = host;
                    return host;
                }
                else
                {
                    // Fallback used when the address has no host part.
                    _host = "127.0.0.1";
                    return "127.0.0.1"; //在VS中调试时，没有Browser，直接调到这里。
                }
            }
            else
                return _host;
        }

        private static string GetURLLangStr()
        {
            Uri sourceUri;
            // Uses the same source address as GetHost, but only looks for a "lang" parameter;
            // returns null when there is none.
            if (Application.Current.IsRunningOutOfBrowser)
            {
                sourceUri = Application.Current.Host.Source;
            }
            else
            {
                sourceUri = HtmlPage.Document.DocumentUri;
            }
            string query = sourceUri.Query;
            Dictionary<string, string> args;
            if (IsQueryValid(query, out args))
            {
                foreach (var key in args.Keys)
                {
                    if (key.Equals("lang", StringComparison.OrdinalIgnoreCase))
                    {
                        return args[key];
                    }
                }
            }
            return null;
        }

        public static CultureInfo GetLanguage()
        {
            // The choice runs in order: URL lang, then the "L" cookie, then the browser navigator,
            // then this zh-CN default. Each step only runs if the earlier ones found nothing.
            string sLanguage = "zh-CN";
            bool bFound = false;

            string sLang = GetURLLangStr();
            if (!string.IsNullOrEmpty(sLang))
            {
                // Only "CN" and "EN" are recognized, in any case; any other value moves on to the
                // next source.
                if (sLang.Equals("CN", StringComparison.OrdinalIgnoreCase))
                {
                    sLanguage = "zh-CN";
                    bFound = true;
                }
                else if (sLang.Equals("EN", StringComparison.OrdinalIgnoreCase))
                {
                    sLanguage = "en-US";
                    bFound = true;
                }
            }

            // find in cookies
            if (!bFound)
            {
                if (InBrowser())
                {
                    string strLang = Cookies["L"];
                    if (!string.IsNullOrEmpty(strLang))
                    {
                        if (strLang.Equals("CN", StringComparison.OrdinalIgnoreCase))
                        {
                            sLanguage = "zh-CN";
                            bFound = true;
                        }
                        else if (strLang.Equals("EN", StringComparison.OrdinalIgnoreCase))
                        {
                            sLanguage = "en-US";
                            bFound = true;
                        }
                    }
                }
            }

            if (!bFound)
            {
                if (InBrowser())
                {
                    ScriptObject oNavigator = HtmlPage.Window.GetProperty("navigator") as ScriptObject;
                    if (oNavigator != null)
                    {
                        // systemLanguage is tried first and language after it. Only an exact
                        // "zh-CN" or "en-US" is accepted, so "en-GB" ends at the default.
                        string language = oNavigator.GetProperty("systemLanguage") as string;
                        if (language == null) language = oNavigator.GetProperty("language") as string;

                        if (language != null)
                        {
                            if (language.Equals("zh-CN", StringComparison.OrdinalIgnoreCase))
                            {
                                sLanguage = "zh-CN";
                                bFound = true;
                            }
                            else if (language.Equals("en-US", StringComparison.OrdinalIgnoreCase))
                            {
                                sLanguage = "en-US";
                                bFound = true;
                            }
                        }
                    }
                }
            }

            CultureInfo currentCulture = new CultureInfo(sLanguage);
            return currentCulture;
        }

        /// <summary>
        /// return true if running in browser
        /// </summary>
        /// <returns></returns>
        public static bool InBrowser()
        {
            return !Application.Current.IsRunningOutOfBrowser;
        }
        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            // BaseTime has an unspecified kind, which ToLocalTime treats as UTC. 86400 seconds
            // gives one day after BaseTime in UTC, shown in local time.
            return (BaseTime + new TimeSpan((long)tSeconds * UnitScale)).ToLocalTime();
        }
        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            // Negative counts give default(DateTime) instead of a time before BaseTime.
            if (tSeconds < 0) return default(DateTime);

            return v2vTimeToSysTime((uint)tSeconds);
        }


        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            int nums;
            // ToUniversalTime treats an unspecified kind as local time. Times before BaseTime give
            // -1.
            if (sysTime.ToUniversalTime() < BaseTime)
            {
                return -1;
            }
            else
            {
                var dt = sysTime.ToUniversalTime() - BaseTime;
                // The cast drops fractions of a second, and any result that comes out negative is
                // also reported as -1.
                nums = (int)dt.TotalSeconds;
                return (nums < 0) ? -1 : nums;
            }
        }

        /// <summary>
        /// 把无符号的秒数转化为格式化的timespan字符串
        /// </summary>
        /// <param name="tSeconds">无符号的秒数</param>
        /// <returns></returns>
        public static string intervalToString(uint tSeconds)
        {
            // Intervals of a day or more are all shown as "99:99:99".
            if (tSeconds >= 24 * 60 * 60)
                return "99:99:99";

            // Under a day, TimeSpan prints hh:mm:ss, so 3725 seconds gives "01:02:05". The check
            // below strips a fractional part if one appears.
            string str = new TimeSpan((long)tSeconds * UnitScale).ToString();
            if (str.IndexOf('.') != -1)
            {
                str = str.Substring(0, str.LastIndexOf('.'));
            }
            return str;
        }

        public static string GetMemberName(Member member)
        {
            if (member == null)
            {
                LogHelper.Log("GetMemberName: member is null");
                return string.Empty;
            }
            // Fallback order is Alias, ID, IP and then Uin. Member.CompareTo sorts by this name.
            if (!string.IsNullOrEmpty(member.Alias))
                return member.Alias;

            if (!string.IsNullOrEmpty(member.ID))
                return member.ID;

            if (!string.IsNullOrEmpty(member.IP))
                return member.IP;

            return member.Uin.ToString();
        }


        public static string GetMemberLongName(Member member)
        {
            if (member == null)
            {
                LogHelper.Log("GetMemberName: member is null");
                return string.Empty;
            }

            // Gives "ID(Alias)", or "Uin(Alias)" when there is no ID. IP is never used: ID "id1"
            // with Alias "a1" gives "id1(a1)".
            string alias = string.Empty;
            if (!string.IsNullOrEmpty(member.Alias))
                alias = string.Format("({0})", member.Alias);

            if (!string.IsNullOrEmpty(member.ID))
                return member.ID + alias;

            return member.Uin.ToString() + alias;
        }

        public static string GetMemberLongName2(Member member)
        {
            if (member == null)
            {
                LogHelper.Log("GetMemberName: member is null");
                return string.Empty;
            }

            // "Alias(ID)" only when both are set; otherwise the short name.
            if (!string.IsNullOrEmpty(member.Alias) && !string.IsNullOrEmpty(member.ID))
                return string.Format("{0}({1})", member.Alias, member.ID);

            return GetMemberName(member);
        }

        public static string GetMemberLongName3(Member member)
        {
            if (member == null)
            {
                LogHelper.Log("GetMemberName: member is null");
                return string.Empty;
            }

            // "ID(IP)" only when both are set; otherwise the short name.
            if (!string.IsNullOrEmpty(member.ID) && !string.IsNullOrEmpty(member.IP))
                return string.Format("{0}({1})", member.ID, member.IP);

            return GetMemberName(member);
        }



        public static void GetSyrirenPort(Action<ushort> callback)
        {
            // The port the callback receives when the download fails or no gw entry is found.
            ushort port = 4525;
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    // Takes the first "gw = number" in the config, in any case, so "GW=5000"
                    // yields 5000.
                    var match = Regex.Match(e.Result, @"gw\s*=\s*(\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        if (ushort.TryParse(match.Groups[1].Value, out port))
                        {
                            callback.Invoke(port);
                            return;
                        }
                    }
                }
                LogHelper.Log("get SYRIREN port failed", LogType.Runtime, LogLevel.Error);
                callback.Invoke(port);
            };
            // The service's HTTP port: the page address's ?http=, else 19293.
            string http = "19293";
            Dictionary<string, string> args;
            if (IsQueryValid(HtmlPage.Document.DocumentUri.Query, out args) && args.ContainsKey("http")) http = args["http"];
            string url = string.Format("http://{0}:{1}/syriren.cfg", GetHost(), http);
            // Returns at once; the callback runs later, from the completion handler.
            client.DownloadStringAsync(new Uri(url, UriKind.Absolute));
        }


        /// <summary>
        /// 保证有VnnProxy.V2v.Engine可用，执行callback。
        /// </summary>
        /// <param name="callback"></param>
        public static void EnsureHasV2vEngine(Action callback)
        {
            // Only the first caller starts a connection. If an engine exists or a connection is
            // pending, the callback goes to InvokeWhenConnected.
            if (SyrirenProxy.V2v.Engine == null && !_connectPending)
            {
                GetSyrirenPort((port) =>
                {
                    // Checked again because another call may have started connecting while the
                    // port was being fetched.
                    if (SyrirenProxy.V2v.Engine == null && !_connectPending)
                    {
                        string strSyrirenIP = User.Current.Members[User.Current.ID].IP;
                        Self _engine = new Self();
                        // Closing the login connection closes this engine, and the engine's close
                        // clears SyrirenProxy.V2v.Engine so the next call connects again.
                        SyrirenProxy.Login.OnConnectionClosed += (d, e) =>
                        {
                            _engine.Close();
                        };
                        _engine.OnClosed += (sErr) =>
                        {
                            SyrirenProxy.V2v.Engine = null;
                        };
                        _engine.OnConnected += (sErr) =>
                        {
                            // Cleared before the checks below, so a failed connect or auth does
                            // not leave later calls treating the connection as still pending.
                            _connectPending = false;

                            // A socket error or a failed Auth throws inside this handler, and the
                            // engine is then not published.
                            if (sErr != SocketError.Success) throw new Exception("ConnectSync failed");
                            uint ret = _engine.Auth(Syriren.Net.IPAddress.fromString(strSyrirenIP), User.Current.ID);
                            if (ret != ERROR.None) throw new Exception(string.Format("Auth failed, ret: {0}", ret));
                            // Published before any callback runs, so the callbacks see the engine.
                            SyrirenProxy.V2v.Engine = _engine;
                            callback.Invoke();
                            Action[] queued;
                            // Queued callbacks are copied and cleared under the lock, then run
                            // outside it, so the list is not held or changed while they execute.
                            lock (_pendingCallbacks)
                            {
                                queued = _pendingCallbacks.ToArray();
                                _pendingCallbacks.Clear();
                            }
                            foreach (var cb in queued) cb();
                        };
                        // Set before ConnectAsync so that calls arriving during the connect are
                        // queued instead of starting a second connection.
                        _connectPending = true;
                        _engine.ConnectAsync(GetHost(), port);
                    }
                    else
                    {
                        InvokeWhenConnected(callback);
                    }
                });
            }
            else
            {
                InvokeWhenConnected(callback);
            }
        }

        private static void InvokeWhenConnected(Action callback)
        {
            lock (_pendingCallbacks)
            {
                // A callback is queued only while there is no engine and a connect is pending; in
                // every other case it runs at once.
                if (SyrirenProxy.V2v.Engine == null && _connectPending)
                {
                    _pendingCallbacks.Add(callback);
                    return;
                }
            }
            callback();
        }

        #endregion

        public static string ParseHexString(uint ret)
        {
            // Eight lowercase hex digits with leading zeros: 255 gives "0x000000ff".
            return string.Format("0x{0:x8}", ret);
        }

        /// <summary>
        /// 从Cookies中获取参数键值
        /// </summary>
        /// <param name="key">要获取值参数的键</param>
        /// <returns></returns>
        public static string GetValueFromCookies(string key)
        {
            if (InBrowser())
            {
                string cookie = HtmlPage.Document.Cookies;
                // Matches the key either at the start of the cookie string or after a ';',
                // ignoring case. The value stops at ';' or a space, so "a=1; L=EN" gives "EN" for
                // key "L", while a key such as "XL" does not match "L".
                Match match = Regex.Match(cookie, string.Format(@"^{0} *= *([^; ]+)", key), RegexOptions.IgnoreCase);
                if (!match.Success)
                    match = Regex.Match(cookie, string.Format(@"; *{0} *= *([^; ]+)", key), RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }

            return null;
        }
    }
}
