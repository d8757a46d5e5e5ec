using System;
using System.Collections.Generic;
using System.Linq;
using Syriren;
using System.IO.IsolatedStorage;
using System.Windows.Browser;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using System.Windows;

namespace Syriren
{
    public class Lang
    {
        public const string CN = "zh-CN";
        public const string EN = "en-US";

        public static string Value;

        /// <summary>
        /// 取得语言
        /// </summary>
        public static void Get(bool set)
        {
            // The query is upper-cased, so "lang=cn" and "LANG=CN" match alike; every value other
            // than CN becomes English.
            string s = HtmlPage.Document.DocumentUri.Query.ToUpper();
            string lang = "LANG=";
            if (s.Contains(lang))
            {
                int start = s.IndexOf(lang) + lang.Length;
                string str = s.Substring(start);
                int end = str.IndexOf("&");
                // Only end > 0 trims; an "&" right after "LANG=" leaves the rest of the query,
                // which then resolves to English.
                if (end > 0) str = str.Substring(0, end);
                Value = str == "CN" ? CN : EN;
            }

            // Falls back in turn to the page's LANG script variable, then the saved setting, then
            // English.
            if (Value != CN && Value != EN)
            {
                try
                {
                    // Any script error, or a missing variable, is swallowed so the next fallback
                    // runs.
                    string str = HtmlPage.Window.Eval("LANG").ToString().ToUpper();
                    if (!string.IsNullOrEmpty(str)) Value = (str == "ZH-CN") ? CN : EN;
                }
                catch
                {
                }

                if (Value != CN && Value != EN)
                {
                    IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
                    // The stored string is used as is, so an unexpected saved value can reach Set
                    // and the CultureInfo constructor.
                    if (setting.Contains("Language")) Value = setting["Language"].ToString();
                    else
                    {
                        Value = EN;
                    }
                }
            }

            if (set) Set(Value, false);
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        public static void Set(string value, bool reStart)
        {
            Value = value;
            // Always stored; only the restart path calls Save, so the other path relies on a later
            // save.
            IsolatedStorageSettings.ApplicationSettings["Language"] = Value;
            
            if (reStart)
            {
                IsolatedStorageSettings.ApplicationSettings.Save();
                // Reloads through a page script function instead of changing culture in place.
                HtmlPage.Window.Invoke("LoadingMainSL");
            }
            else
            {
                // Throws if Value is not a valid culture name.
                var c = new CultureInfo(Value);
                Thread.CurrentThread.CurrentUICulture = c;
                Thread.CurrentThread.CurrentCulture = c;
            }
        }

        /// <summary>
        /// 加载语言包
        /// </summary>
        public static void Load(string langDll, string langResource, EventHandler todo)
        {
            Get(false);
            
            List<string> dlls = new List<string>(){langDll};
            // The Chinese resource assembly is loaded only when the language is CN.
            if (Value == CN) dlls.Add(langResource);
            DllForCheckCN = langResource;

            // Culture is applied only after the assemblies finish loading, so resources resolve
            // against the loaded satellite.
            new LoadAssembly(dlls, (d, e) =>
            {
                Set(Lang.Value, false);

                if (todo != null) todo(null, null);
            });
        }

        private static DispatcherTimer _timer1;
        private static string DllForCheckCN;
        private static bool CheckedCN;
        public static void Check(string curDll)
        {
            // Runs at most once, and only for the Chinese resource named in Load.
            if (CheckedCN || curDll != DllForCheckCN) return;
            if (_timer1 != null) _timer1.Stop();
            else
            {
                _timer1 = new DispatcherTimer();
                _timer1.Interval = new TimeSpan(0, 0, 0, 5);
                _timer1.Tick += (d, e) =>
                {
                    _timer1.Stop();
                    // After five seconds with no visual root, loading is taken to have failed for
                    // lack of a Chinese font; English is saved and the page reloads.
                    bool b = (Application.Current.RootVisual as FrameworkElement == null);
                    if (!b) return;
                    
                    IsolatedStorageSettings.ApplicationSettings["Language"] = Syriren.Lang.EN;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                    HtmlPage.Window.Alert("Your computer doesn't install chinese font.");
                    // The language parameter is matched case-insensitively in any position and
                    // rewritten; the rest of the URL is kept as is.
                    HtmlPage.Window.Navigate(new Uri(Regex.Replace(HtmlPage.Document.DocumentUri.ToString(), "([?&])LANG=CN(?=&|#|$)", "$1Lang=EN", RegexOptions.IgnoreCase)));
                };
            }
            _timer1.Start();
            CheckedCN = true;
        }
     }
}
