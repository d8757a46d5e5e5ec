/*
 * Static helpers for a browser-hosted Silverlight client. They cover reversible escaping of emails
 * into IDs and of text into a URL-friendly Base64 variant, query-string parsing, cookie reading
 * and writing, names for numeric result codes, and discovery of the host, port and UI language.
 * They also build member display names, format and parse byte sizes, and provide a polling wait.
 * GetHost and GetLanguage both parse the query string through IsQueryValid. The host and the
 * reflected code tables are cached in static fields after first use, and the Cookies instance
 * created in the static constructor reads through GetValueFromCookies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Text;
using System.Net;
using System.Windows.Threading;
using System.Reflection;
using Syriren.Domain.V2v2;

namespace Syriren.Obravo
{
    public class Tools
    {
        /// <summary>
        /// Lazily filled caches of the public static uint fields of three code tables, which
        /// ErrorToText searches in order.
        /// </summary>
        private static FieldInfo[] _errorList1;
        private static FieldInfo[] _errorList2;
        private static FieldInfo[] _errorList3;

        /// <summary>
        /// Host resolved by GetHost on its first call. An empty result is not cached and is
        /// recomputed on the next call.
        /// </summary>
        private static string _host;
        public static Tools.BrowserCookies Cookies { get; private set; }
        /// <summary>
        /// Unit suffixes, indexed by how many times ByteSizeToString divided by 1024.
        /// </summary>
        public static string[] units = { "B", "KB", "MB", "GB", "TB" };

        static Tools()
        {
            Cookies = new BrowserCookies();
        }

        /// <summary>
        /// Escapes '-', '.' and '@' as two-character sequences that start with '-', so the output
        /// contains no '.' or '@' and ID2Email can undo it. For example, "a.b@c-d" becomes
        /// "a-pb-ac--d". The capacity is doubled because each character expands to at most two.
        /// </summary>
        public static string Email2ID(string input)
        {
            StringBuilder output = new StringBuilder(input.Length * 2);
            for (int i = 0; i < input.Length; i++)
            {
                switch (input[i])
                {
                    case '-':
                        output.Append("--");
                        break;
                    case '.':
                        output.Append("-p");
                        break;
                    case '@':
                        output.Append("-a");
                        break;
                    default:
                        output.Append(input[i]);
                        break;
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Reverses Email2ID: a '-' consumes the next character as an escape code, so "a-pb-ac--d"
        /// returns "a.b@c-d". An unknown code such as "-x" yields just "x".
        /// </summary>
        public static string ID2Email(string input)
        {
            StringBuilder output = new StringBuilder(input.Length * 2);
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] == '-')
                {
                    switch (input[++i])
                    {
                        case '-':
                            output.Append("-");
                            break;
                        case 'p':
                            output.Append(".");
                            break;
                        case 'a':
                            output.Append("@");
                            break;
                        default:
                            output.Append(input[i]);
                            break;
                    }
                }
                else
                {
                    output.Append(input[i]);
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Expects the extension with its leading dot, as GetFileType returns it. Only .jpg and
        /// .jpeg count, in any letter case.
        /// </summary>
        public static bool IsImage(string ext)
        {
            ext = ext.ToLower();
            return ext == ".jpg" || ext == ".jpeg";
        }

        /// <summary>
        /// Returns everything from the last '.' onward, lowercased, so "photo.Tar.GZ" gives ".gz".
        /// A dot in a folder name also counts, so "dir.v1/file" gives ".v1/file".
        /// </summary>
        public static string GetFileType(string path)
        {
            if (path.Contains('.'))
                return path.Substring(path.LastIndexOf('.')).ToLower();
            else
                return string.Empty;
        }

        /// <summary>
        /// Accepts only a string that starts with '?', and after that returns true even if no pair
        /// is usable. Pairs are split on '&amp;' and must contain exactly one '=', so
        /// "?Host=x&amp;flag&amp;a=b=c" yields only {host: x}. Keys are lowercased and values are
        /// kept as they are. args is never null on return, and a repeated key makes Dictionary.Add
        /// throw.
        /// </summary>
        public static bool IsQueryValid(string query, out Dictionary<string, string> args)
        {
            args = new Dictionary<string, string>();
            if (query == null || query == string.Empty)
                return false;
            if (query[0] != '?')
                return false;

            query = query.Substring(1);
            var spi1 = query.Split('&');
            args = new Dictionary<string, string>();
            foreach (var sp in spi1)
            {
                var spi2 = sp.Split('=');
                if (spi2.Length != 2)
                    continue;

                string key = spi2[0].ToLower();
                string value = spi2[1];
                args.Add(key, value);
            }
            return true;
        }

        /// <summary>
        /// 自定义Base64编码
        /// </summary>
        public static string URLBase64Encode(string input)
        {
            string temp = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
            // The order of replacements matters: the letters a, b and c are first moved to '_',
            // '-' and '*', which frees them to stand for '=', '+' and '/'. For example, the Base64
            // text "cb+=" becomes "*-ba".
            temp = temp.Replace('a', '_').Replace('b', '-').Replace('c', '*');
            return temp.Replace('=', 'a').Replace('+', 'b').Replace('/', 'c');
        }

        /// <summary>
        /// 自定义Base64解码
        /// </summary>
        public static string URLBase64Decode(string input)
        {
            // Undoes URLBase64Encode with the steps in reverse order: "*-ba" first becomes "*-+="
            // and then "cb+=". If the text is not valid Base64 after mapping,
            // Convert.FromBase64String throws.
            string temp = input.Replace('a', '=').Replace('b', '+').Replace('c', '/');
            temp = temp.Replace('_', 'a').Replace('-', 'b').Replace('*', 'c');
            var data = System.Convert.FromBase64String(temp);
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public static string GetValueFromCookies(string key)
        {
            // Out of the browser there is no document cookie, so the method returns null.
            if (!Application.Current.IsRunningOutOfBrowser)
            {
                //Respect Equals-signs in cookie values, case-insensitive (required per RFC 2109 and RFC 2965)
                var cookies = HtmlPage.Document.Cookies;
                // The key is looked for first at the start of the cookie string and then after a
                // ';', with spaces allowed around '='. The value runs up to the next ';' or space,
                // so key "L" in "L=EN; x=1" gives "EN".
                var match = Regex.Match(cookies, string.Format(@"^{0} *= *([^; ]+)", key), RegexOptions.IgnoreCase);
                if (!match.Success)
                    match = Regex.Match(cookies, string.Format(@"; *{0} *= *([^; ]+)", key), RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过返回码提示结果
        /// </summary>
        public static void NotifyFail(uint code)
        {
            // Code 0 counts as success and logs nothing. Any other code is logged with its field
            // name, or with an empty name if no field matches.
            if (code == 0)
                return;
            var text = Tools.ErrorToText(code);

            Syriren.Log.LogHelper.Log(string.Format("API call failed {0}", text), Syriren.Log.LogType.INTERNAL);
        }

        //获取错误提示文本
        public static string ErrorToText(uint code)
        {
            // Looks the code up by value among the ERROR fields, then the CONSTS fields, then the
            // CONSTS type of the dynamically loaded Syriren.Domain.V2v2 assembly. It returns the
            // first field name found, or an empty string. First throws when nothing matches, and
            // each catch turns that into an empty name so the next table is tried.
            string name = string.Empty;
            if (_errorList1 == null)
                _errorList1 = GetStaticUintFileds(typeof(ERROR));
            try
            {
                name = _errorList1.Where(fi => (uint)fi.GetValue(null) == code).First().Name;
            }
            catch
            {
                name = string.Empty;
            }
            if (name == string.Empty)
            {
                if (_errorList2 == null)
                    _errorList2 = GetStaticUintFileds(typeof(CONSTS));
                try
                {
                    name = _errorList2.Where(fi => (uint)fi.GetValue(null) == code).First().Name;
                }
                catch
                {
                    name = string.Empty;
                }
            }
            if (name == string.Empty)
            {
                if (_errorList3 == null)
                {
                    // The third table is built only once that assembly appears in
                    // DllInfo.DllLoaded. Until then _errorList3 stays null, and the lookup is
                    // retried on every call.
                    if (DllInfo.DllLoaded.ContainsKey("Syriren.Domain.V2v2"))
                    {
                        var type = DllInfo.DllLoaded["Syriren.Domain.V2v2"].GetType("Syriren.Domain.V2v2.CONSTS");
                        if (type != null)
                            _errorList3 = GetStaticUintFileds(type);
                    }
                }
                if (_errorList3 != null)
                {
                    try
                    {
                        name = _errorList3.Where(fi => (uint)fi.GetValue(null) == code).First().Name;
                    }
                    catch
                    {
                        name = string.Empty;
                    }
                }
            }
            return name;
        }

        private static FieldInfo[] GetStaticUintFileds(Type type)
        {
            // Keeps only public static fields of type uint, which includes constants.
            // ErrorToText's (uint) casts of field values rely on this filter.
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
            fields = fields.Where(fi => fi.FieldType == typeof(uint)).ToArray();
            return fields;
        }

        /// <summary>
        /// Reads the port from syriren.cfg served on port 19293 of GetHost(). Every path calls the
        /// callback exactly once: with the parsed "gw=" value, or with 4525 if the download fails
        /// or no "gw=" entry is found.
        /// </summary>
        public static void GetSyrirenPort(Action<ushort> callback)
        {
            ushort port = 4525;
            var wc = new WebClient();
            // The handler is attached before DownloadStringAsync starts. It runs when the download
            // completes, not during this call.
            wc.DownloadStringCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    // Takes the first "gw" followed by '=' and digits anywhere in the file,
                    // ignoring letter case and any whitespace around '='.
                    var matches = Regex.Match(e.Result, @"gw\s*=\s*(\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (matches.Success)
                    {
                        if (ushort.TryParse(matches.Groups[1].Value, out port))
                        {
                            callback(port);
                            return;
                        }
                    }
                }
                Log.LogHelper.Log("get SYRIREN port failed", Log.LogType.NETWORK, Log.LogLevel.Notice);
                callback(port);
            };
            // Port 19293 and the file name are fixed; only the host part varies, through GetHost.
            string url = string.Format("http://{0}:19293/syriren.cfg", GetHost());
            wc.DownloadStringAsync(new Uri(url, UriKind.Absolute));
        }

        public static string GetHost()
        {
            if (string.IsNullOrEmpty(_host))
            {
                Uri uri;
                if (Application.Current.IsRunningOutOfBrowser)
                    uri = Application.Current.Host.Source;
                else
                    uri = HtmlPage.Document.DocumentUri;
                string query = uri.Query;
                Dictionary<string, string> args;
                if (IsQueryValid(query, out args))
                {
                    foreach (var key in args.Keys)
                    {
                        if (key.Equals("host", StringComparison.InvariantCultureIgnoreCase))
                        {
                            _host = args[key];
                            return args[key];
                        }
                    }
                }
                _host = "127.0.0.1";
                return "127.0.0.1";
            }
            else
            {
                return _host;
            }
        }

        /// <summary>
        /// Unlike Member.GetMemberName, this ignores Alias and ID and uses NickName, then IP, then
        /// Uin.
        /// </summary>
        public static string GetMemberName(Member member)
        {
            if (member == null)
            {
                Syriren.Log.LogHelper.Log("GetMemberName: member is null", Syriren.Log.LogType.INTERNAL);
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(member.NickName))
                return member.NickName;

            if (!string.IsNullOrEmpty(member.IP))
                return member.IP;

            return member.Uin.ToString();
        }

        /// <summary>
        /// Never returns an empty string. Without a NickName it gives a bracketed placeholder,
        /// which includes the IP when one is known.
        /// </summary>
        public static string GetMemberNick(Member member)
        {
            if (string.IsNullOrEmpty(member.NickName))
            {
                if (string.IsNullOrEmpty(member.IP))
                    return "[未命名]";
                else
                    return string.Format("[未命名({0})]", member.IP);
            }
            else
            {
                return member.NickName;
            }
        }

        public static string GetMemberNick2(Member member)
        {
            if (member == null)
                return string.Empty;
            // Reference comparison with the shared U.C.Self. Only that member gets the extra
            // prefix text.
            if (member == U.C.Self)
            {
                return string.Format("当前计算机({0})", GetMemberNick(member));
            }
            else
            {
                return GetMemberNick(member);
            }
        }

        public static string GetMemberLongName3(Member member)
        {
            if (member == null)
            {
                Syriren.Log.LogHelper.Log("GetMemberName: member is null", Syriren.Log.LogType.INTERNAL);
                return string.Empty;
            }

            // The "nick(ip)" form needs both parts. Otherwise the NickName, IP, Uin chain of
            // GetMemberName is used.
            if (!string.IsNullOrEmpty(member.NickName) && !string.IsNullOrEmpty(member.IP))
                return string.Format("{0}({1})", member.NickName, member.IP);
            else
                return GetMemberName(member);
        }

        /// <summary>
        /// 字节数转换为易读字符串
        /// </summary>
        public static string ByteSizeToString(ulong size)
        {
            // Divides by 1024 until the value is below 1024 and counts the steps: 1536 becomes 1.5
            // after one step and prints "1.50KB". Sizes that need five or more steps (1024 TB and
            // up) have no unit and return an empty string. F2 formatting uses the current
            // culture's decimal separator.
            int i = 0;
            decimal dbSize = size;
            while (dbSize >= 1024)
            {
                dbSize /= 1024;
                i++;
            }

            if (i < units.Length)
            {
                return dbSize.ToString("F2") + units[i];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// 易读字符串转字节数
        /// </summary>
        public static double StrSize2Byte(string size)
        {
            size = size.ToLower();
            double byteSize;
            // Takes the first number directly followed by a unit anywhere in the lowercased text.
            // "1.5MB" gives 1.5 × 1024² = 1572864. "10 kb" has a space before the unit and gives
            // 0, as does any text with no match.
            Regex regex = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
            Match match = regex.Match(size);
            if (match.Success)
            {
                string strSize = match.Groups[1].ToString();
                string strUnit = match.Groups[2].ToString();
                double baseSize = double.Parse(strSize);
                double pow = 0;
                switch (strUnit)
                {
                    case "b":
                        pow = 0;
                        break;
                    case "kb":
                        pow = 1;
                        break;
                    case "mb":
                        pow = 2;
                        break;
                    case "gb":
                        pow = 3;
                        break;
                    case "tb":
                        pow = 4;
                        break;
                    default:
                        throw new ArgumentException("strSize2Byte : Unit Error");
                }
                byteSize = baseSize * Math.Pow(1024, pow);
            }
            else
            {
                byteSize = 0;
            }
            return byteSize;
        }

        /// <summary>
        /// 速度“字符串” 转成 速度“字节数”
        /// </summary>
        public static double strSpeed2Byte(string speed)
        {
            speed = speed.ToLower();
            double byteSpeed;
            // Works like StrSize2Byte, but the unit must be followed by "/s": "2kb/s" gives 2048,
            // while "2kb" gives 0.
            Regex regex = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))[/]s");
            Match match = regex.Match(speed);
            if (match.Success)
            {
                string strSpeed = match.Groups[1].ToString();
                string strUnit = match.Groups[2].ToString();
                double baseSpeed = double.Parse(strSpeed);
                double pow = 0;
                switch (strUnit)
                {
                    case "b":
                        pow = 0;
                        break;
                    case "kb":
                        pow = 1;
                        break;
                    case "mb":
                        pow = 2;
                        break;
                    case "gb":
                        pow = 3;
                        break;
                    case "tb":
                        pow = 4;
                        break;
                    default:
                        throw new Exception("strSpeed2Byte : Unit Error");
                }
                byteSpeed = baseSpeed * Math.Pow(1024, pow);
            }
            else
            {
                byteSpeed = 0;
            }
            return byteSpeed;
        }

        /// <summary>
        /// Returns the "lang" query value, taken from the page address or, out of the browser, from
        /// the application source URI. Returns null when the parameter is absent.
        /// </summary>
        private static string GetURLLangStr()
        {
            Uri uri;
            if (Application.Current.IsRunningOutOfBrowser)
                uri = Application.Current.Host.Source;
            else
                uri = HtmlPage.Document.DocumentUri;
            string query = uri.Query;
            Dictionary<string, string> args;
            if (IsQueryValid(query, out args))
            {
                foreach (var key in args.Keys)
                {
                    if (key.Equals("lang", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return args[key];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取当前语言类型
        /// </summary>
        public static CultureInfo GetLanguage()
        {
            // Sources are tried in order, and the first recognised value wins: the URL "lang"
            // code, then the "L" cookie, then the browser's systemLanguage or language. URL and
            // cookie accept only CN or EN, and the browser value only exact zh-CN or en-US.
            // Anything else falls through, and zh-CN is the final default. Out of the browser,
            // only the URL is consulted.
            string lang = "zh-CN";
            bool isHit = false;
            //url lang
            string urlLang = GetURLLangStr();
            if (!string.IsNullOrEmpty(urlLang))
            {
                if (urlLang.Equals("CN", StringComparison.InvariantCultureIgnoreCase))
                {
                    lang = "zh-CN";
                    isHit = true;
                }
                else if (urlLang.Equals("EN", StringComparison.InvariantCultureIgnoreCase))
                {
                    lang = "en-US";
                    isHit = true;
                }
            }
            //cookies lang
            if (!isHit && !Application.Current.IsRunningOutOfBrowser)
            {
                string l = Cookies["L"];
                if (!string.IsNullOrEmpty(l))
                {
                    if (l.Equals("CN", StringComparison.InvariantCultureIgnoreCase))
                    {
                        lang = "zh-CN";
                        isHit = true;
                    }
                    else if (l.Equals("EN", StringComparison.InvariantCultureIgnoreCase))
                    {
                        lang = "en-US";
                        isHit = true;
                    }
                }
            }
            //cur lang
            if (!isHit && !Application.Current.IsRunningOutOfBrowser)
            {
                var navigator = HtmlPage.Window.GetProperty("navigator") as ScriptObject;
                //浏览器语言设置
                if (navigator != null)
                {
                    string l = (navigator.GetProperty("systemLanguage") as string) ?? (navigator.GetProperty("language") as string);
                    if (l != null)
                    {
                        if (l.Equals("zh-CN", StringComparison.InvariantCultureIgnoreCase))
                        {
                            lang = "zh-CN";
                            isHit = true;
                        }
                        else if (l.Equals("en-US", StringComparison.InvariantCultureIgnoreCase))
                        {
                            lang = "en-US";
                            isHit = true;
                        }
                    }
                }
            }

            CultureInfo result = new CultureInfo(lang);
            return result;
        }

        /// <summary>
        /// 等待
        /// </summary>
        public static void Wait(Func<bool> assertion, Action cb)
        {
            // If the condition already holds, cb runs synchronously before Wait returns. Otherwise
            // a DispatcherTimer rechecks the condition every 200 ms on the UI thread and stops at
            // the first true result. There is no timeout, so the timer keeps running for as long
            // as the condition stays false.
            if (assertion())
            {
                if (cb != null)
                    cb();
            }
            else
            {
                var tmr = new DispatcherTimer();
                tmr.Interval = TimeSpan.FromMilliseconds(200);
                tmr.Tick += (e, m) =>
                    {
                        if (assertion())
                        {
                            tmr.Stop();
                            if (cb != null)
                                cb();
                        }
                    };
                tmr.Start();
            }
        }
        /// <summary>
        /// Indexer view of document.cookie. Reads go through GetValueFromCookies, and writes are
        /// ignored out of the browser.
        /// </summary>
        public class BrowserCookies
        {
            private const int expireDays = 1000;
            private const long DayToMillisecond = 86400000;
            public const string ExpiresName = "expires";

            public string this[string key]
            {
                get
                {
                    return GetValueFromCookies(key);
                }
                set
                {
                    if (!Application.Current.IsRunningOutOfBrowser)
                    {
                        string str = string.Empty;
                        str += string.Format("{0}={1};", key, value);
                        // Adds path=/ and an expiry 1000 days ahead, in the "R" (RFC1123) format,
                        // only when no cookie named "expires" can be read. Otherwise the cookie is
                        // written without them.
                        if (this[ExpiresName] == null)
                        {
                            string expires = (DateTime.Now + TimeSpan.FromDays(expireDays)).ToString("R");
                            str += string.Format("{0}={1};", "path", "/");
                            str += string.Format("{0}={1};", ExpiresName, expires);
                        }
                        // Assigning document.cookie sets or replaces only this one cookie; other
                        // cookies stay in place.
                        HtmlPage.Document.SetProperty("cookie", str);
                    }
                }
            }
        }
    }
}
