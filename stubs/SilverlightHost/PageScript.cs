// Host stand-in: the hosting web page's JavaScript, as the Silverlight code calls it through HtmlPage. Not the real
// page (which is not in the tree): each function does the work such a page would do, with the page's data kept in
// <data>/page.json (cookies, the port map, the V2v port); its accounts are the service stand-in's (PageScript.Accounts.cs).
//   SLPageLoaded()      the page learns the plug-in is ready (recorded and printed)
//   HideMainSL()        the page hides the plug-in (printed)
//   LoadingMainSL()     the page reloads the plug-in: the application is stopped and a new one started
//   SyrirenLogin(u, p)  the page signs in, then calls SL.Call("Login", uin) (or SL.Call("Logout", "") when refused)
//   GetPeerInfo(uin), GetGroupInfo(guin)  a peer's / a group's record as JSON text
//   SyrirenLogout()     the page signs out, then calls SL.Call("Logout", "")
//   GetPortMap()        the port map JSON {"rulesSet":[..],"rulesUse":[..],"sessions":[{"rule":..,"connections":[..]}]}
//   SetPortMap(json)    stores a new rulesSet array; true, or false for what cannot be stored
//   GetV2VPort()        the V2v port (the service stand-in's gw=, default 4518)
//   LANG                a page variable (only when --lang is given, or after navigating to ?LANG=XX)
//   document.cookie, alert, confirm, navigate (to the page itself: a reload; elsewhere: printed)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Windows.Browser;

namespace SilverlightHost
{
    public sealed partial class PageScript : IPageScript
    {
        private readonly Host _host;
        private readonly string _file;
        private readonly object _sync = new object();
        private readonly Dictionary<string, object> _vars = new Dictionary<string, object>();
        private JsonObject _data;

        public PageScript(Host host, string dataFolder, Uri documentUri, string lang)
        {
            _host = host;
            Directory.CreateDirectory(dataFolder);
            _file = Path.Combine(dataFolder, "page.json");
            DocumentUri = documentUri;
            Lang = NormalLang(lang);
            Load();
        }

        public Uri DocumentUri { get; private set; }

        /// <summary>The page's LANG variable ("zh-CN" / "en-US"), or null when the page does not define it.</summary>
        public string Lang { get; set; }

        /// <summary>Whether the page has hidden the plug-in (HideMainSL).</summary>
        public bool PluginHidden { get; set; }

        /// <summary>CN/EN/zh-CN/en-US (any case) to zh-CN/en-US; null stays null.</summary>
        internal static string NormalLang(string lang)
        {
            if (string.IsNullOrEmpty(lang)) return null;
            string u = lang.ToUpperInvariant();
            return u == "CN" || u == "ZH-CN" || u == "ZH" ? "zh-CN" : "en-US";
        }

        // ---- the data file ----
        private void Load()
        {
            lock (_sync)
            {
                try { if (File.Exists(_file)) _data = JsonNode.Parse(File.ReadAllText(_file)) as JsonObject; }
                catch (Exception e) { _host.Print("page: cannot read " + _file + ": " + e.Message); }
                if (_data == null) _data = new JsonObject();
                bool changed = false;
                if (!(_data["cookies"] is JsonObject)) { _data["cookies"] = new JsonObject(); changed = true; }
                if (!(_data["portMap"] is JsonObject)) { _data["portMap"] = DefaultPortMap(); changed = true; }
                JsonObject pm = (JsonObject)_data["portMap"];
                foreach (string k in new[] { "rulesSet", "rulesUse", "sessions" })
                    if (!(pm[k] is JsonArray)) { pm[k] = new JsonArray(); changed = true; }
                if (_data["v2vPort"] == null) { _data["v2vPort"] = 4518; changed = true; }
                if (changed) Save();
            }
        }

        private void Save()
        {
            lock (_sync) File.WriteAllText(_file, _data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        private static JsonObject Rule(string lip, int lport, string rip, int rport)
        {
            return new JsonObject { ["localIp"] = lip, ["localPort"] = lport, ["remoteIp"] = rip, ["remotePort"] = rport };
        }

        private static JsonObject DefaultPortMap()
        {
            return new JsonObject
            {
                ["rulesSet"] = new JsonArray(Rule("127.0.0.1", 8081, "192.168.1.20", 80)),
                ["rulesUse"] = new JsonArray(Rule("127.0.0.1", 8081, "192.168.1.20", 80)),
                ["sessions"] = new JsonArray(new JsonObject
                {
                    ["rule"] = Rule("127.0.0.1", 8081, "192.168.1.20", 80),
                    ["connections"] = new JsonArray(new JsonObject
                    {
                        ["clientIp"] = "127.0.0.1", ["clientPort"] = 50312,
                        ["localSrvIp"] = "127.0.0.1", ["localSrvPort"] = 8081,
                        ["localCltIp"] = "10.8.0.1", ["localCltPort"] = 50313,
                        ["remoteIp"] = "192.168.1.20", ["remotePort"] = 80,
                    }),
                }),
            };
        }

        /// <summary>The port map as the page keeps it (a copy).</summary>
        public string PortMapJson { get { lock (_sync) return _data["portMap"].ToJsonString(); } }

        // ---- IPageScript ----
        public object Invoke(string name, object[] args)
        {
            args = args ?? new object[0];
            switch (name)
            {
                case "SLPageLoaded":
                    _host.Record("SLPageLoaded");
                    PluginHidden = false;
                    return null;
                case "HideMainSL":
                    _host.Record("HideMainSL");
                    PluginHidden = true;
                    _host.Print("page: the plug-in is hidden");
                    return null;
                case "LoadingMainSL":
                    _host.Record("LoadingMainSL");
                    _host.ReloadLater();
                    return null;
                case "GetPortMap":
                    _host.Record("GetPortMap");
                    return PortMapJson;
                case "SetPortMap":
                    {
                        string json = args.Length > 0 && args[0] != null ? args[0].ToString() : null;
                        bool ok = SetPortMap(json);
                        _host.Record("SetPortMap " + (ok ? "true" : "false"));
                        return ok;
                    }
                case "GetV2VPort":
                    _host.Record("GetV2VPort");
                    lock (_sync) return (double)_data["v2vPort"].GetValue<int>();
                case "SyrirenLogin":
                    {
                        string user = args.Length > 0 && args[0] != null ? args[0].ToString() : "";
                        string pass = args.Length > 1 && args[1] != null ? args[1].ToString() : "";
                        JsonObject account = SignIn(user, pass);
                        bool ok = account != null;
                        _host.Record("SyrirenLogin " + user + (ok ? "" : " refused"));
                        if (ok) _host.CallScriptableLater("SL", "Call", "Login", account["uin"].ToString());
                        else _host.CallScriptableLater("SL", "Call", "Logout", "");
                        return ok;
                    }
            }
            if (name == "SyrirenLogout")
            {
                _host.Record("SyrirenLogout");
                _host.CallScriptableLater("SL", "Call", "Logout", "");
                return true;
            }
            object app;
            if (LocalApp(name, args, out app)) return app;
            object info;
            if (AccountInfo(name, args, out info)) return info;
            object f;
            lock (_vars) _vars.TryGetValue(name, out f);
            Delegate d = f as Delegate;
            if (d != null) return d.DynamicInvoke(new object[] { args });
            _host.Record("error: the page has no function " + name);
            throw new InvalidOperationException("Failed to Invoke: " + name + " (the page script has no such function).");
        }

        /// <summary>Stores a rulesSet array; false for what is not an array of rules with non-empty IPs and ports 1-65535.</summary>
        public bool SetPortMap(string json)
        {
            JsonArray rules;
            try { rules = JsonNode.Parse(json ?? "") as JsonArray; }
            catch (Exception) { return false; }
            if (rules == null) return false;
            JsonArray clean = new JsonArray();
            foreach (JsonNode n in rules)
            {
                JsonObject o = n as JsonObject;
                if (o == null) return false;
                string lip = Str(o["localIp"]), rip = Str(o["remoteIp"]);
                int lport = Port(o["localPort"]), rport = Port(o["remotePort"]);
                if (string.IsNullOrEmpty(lip) || string.IsNullOrEmpty(rip) || lport <= 0 || rport <= 0) return false;
                clean.Add(Rule(lip, lport, rip, rport));
            }
            lock (_sync)
            {
                ((JsonObject)_data["portMap"])["rulesSet"] = clean;
                Save();
            }
            return true;
        }

        private static string Str(JsonNode n)
        {
            JsonValue v = n as JsonValue;
            string s;
            return v != null && v.TryGetValue(out s) ? s.Trim() : null;
        }

        private static int Port(JsonNode n)
        {
            JsonValue v = n as JsonValue;
            if (v == null) return -1;
            int i; double d; string s;
            if (v.TryGetValue(out i)) return i >= 1 && i <= 65535 ? i : -1;
            if (v.TryGetValue(out d)) return d == Math.Floor(d) && d >= 1 && d <= 65535 ? (int)d : -1;
            if (v.TryGetValue(out s) && int.TryParse(s, out i)) return i >= 1 && i <= 65535 ? i : -1;
            return -1;
        }

        /// <summary>
        /// Only a single function call with literal arguments, or a bare or dotted name, is
        /// evaluated here; a browser's eval runs any script, and any other code throws.
        /// </summary>
        public object Eval(string code)
        {
            string c = (code ?? "").Trim().TrimEnd(';').Trim();
            Match call = Regex.Match(c, @"^([A-Za-z_$][\w$]*)\s*\((.*)\)$");
            if (call.Success)
            {
                List<object> args = new List<object>();
                foreach (string a in call.Groups[2].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string t = a.Trim();
                    double num;
                    if (t.Length >= 2 && (t[0] == '"' || t[0] == '\'') && t[t.Length - 1] == t[0]) args.Add(t.Substring(1, t.Length - 2));
                    else if (double.TryParse(t, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num)) args.Add(num);
                    else args.Add(t == "true" ? (object)true : t == "false" ? (object)false : t == "null" ? null : t);
                }
                return Invoke(call.Groups[1].Value, args.ToArray());
            }
            if (Regex.IsMatch(c, @"^[A-Za-z_$][\w$.]*$"))
            {
                if (c == "LANG" && Lang == null) throw new InvalidOperationException("ReferenceError: LANG is not defined");
                if (c == "document.cookie") return Cookies;
                object v = GetProperty(c);
                if (v != null) return v;
                lock (_vars) if (_vars.ContainsKey(c)) return null;
                if (!c.Contains(".")) throw new InvalidOperationException("ReferenceError: " + c + " is not defined");
                return null;
            }
            // a browser would show the script's error: the page prints what it cannot run
            _host.Print("page: cannot evaluate " + code);
            throw new InvalidOperationException("The page script cannot evaluate: " + code);
        }

        public object GetProperty(string name)
        {
            switch (name)
            {
                case "LANG": return Lang;
                case "navigator":
                    // The userAgent and platform are fixed values here, not the running browser's.
                    return new Dictionary<string, object>
                    {
                        { "language", Lang ?? "en-US" }, { "userLanguage", Lang ?? "en-US" },
                        { "userAgent", "Mozilla/5.0 (Syriren host stand-in)" }, { "platform", "Linux" },
                    };
                case "navigator.language": return Lang ?? "en-US";
                case "location":
                    return new Dictionary<string, object>
                    {
                        { "href", DocumentUri.AbsoluteUri }, { "search", DocumentUri.Query }, { "host", DocumentUri.Authority },
                        { "hostname", DocumentUri.Host }, { "port", DocumentUri.Port.ToString() }, { "pathname", DocumentUri.AbsolutePath },
                    };
                case "location.href": return DocumentUri.AbsoluteUri;
            }
            lock (_vars) { object v; return _vars.TryGetValue(name, out v) ? v : null; }
        }

        public void SetProperty(string name, object value)
        {
            if (name == "LANG") { Lang = value == null ? null : value.ToString(); return; }
            lock (_vars) _vars[name] = value;
        }

        /// <summary>document.cookie: reading gives "k=v; k2=v2"; writing "k=v; path=/; expires=..." sets (or, with an
        /// expiry in the past or max-age=0, deletes) one cookie. Kept in the data file.</summary>
        public string Cookies
        {
            get
            {
                lock (_sync)
                {
                    List<string> l = new List<string>();
                    JsonObject cookies = (JsonObject)_data["cookies"];
                    List<string> expired = new List<string>();
                    foreach (KeyValuePair<string, JsonNode> kv in cookies)
                    {
                        JsonObject o = kv.Value as JsonObject;
                        string exp = o == null ? null : Str(o["expires"]);
                        DateTime when;
                        if (exp != null && DateTime.TryParse(exp, null, System.Globalization.DateTimeStyles.RoundtripKind, out when) && when.ToUniversalTime() < DateTime.UtcNow)
                        { expired.Add(kv.Key); continue; }
                        l.Add(kv.Key + "=" + (o == null ? Str(kv.Value) : Str(o["value"])));
                    }
                    if (expired.Count > 0) { foreach (string k in expired) cookies.Remove(k); Save(); }
                    return string.Join("; ", l);
                }
            }
            // Only the name, value, expires and max-age are read; path, domain and secure are
            // ignored, so every cookie is seen at every address, unlike a browser, which scopes
            // cookies by path and domain. Cookies without an expiry are kept in the data file
            // across restarts, whereas a browser drops session cookies when the session ends.
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                string[] parts = value.Split(';');
                int eq = parts[0].IndexOf('=');
                string key = (eq < 0 ? "" : parts[0].Substring(0, eq)).Trim();
                string val = eq < 0 ? parts[0].Trim() : parts[0].Substring(eq + 1).Trim();
                DateTime? expires = null;
                for (int i = 1; i < parts.Length; i++)
                {
                    int e = parts[i].IndexOf('=');
                    if (e < 0) continue;
                    string an = parts[i].Substring(0, e).Trim().ToLowerInvariant(), av = parts[i].Substring(e + 1).Trim();
                    DateTime d; int secs;
                    if (an == "expires" && DateTime.TryParse(av, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out d)) expires = d;
                    else if (an == "max-age" && int.TryParse(av, out secs)) expires = DateTime.UtcNow.AddSeconds(secs);
                }
                lock (_sync)
                {
                    JsonObject cookies = (JsonObject)_data["cookies"];
                    cookies.Remove(key);
                    if (expires == null || expires.Value > DateTime.UtcNow)
                        cookies[key] = new JsonObject { ["value"] = val, ["expires"] = expires == null ? null : expires.Value.ToString("o") };
                    Save();
                }
                _host.Record("cookie " + key + "=" + val);
            }
        }

        /// <summary>
        /// The message is only recorded and the call returns at once; a browser shows a modal
        /// dialog and waits for the user.
        /// </summary>
        public void Alert(string message)
        {
            _host.Record("alert " + message);
        }

        /// <summary>
        /// Every message is answered true without asking, where a browser shows a dialog and gives
        /// false when the user cancels.
        /// </summary>
        public bool Confirm(string message)
        {
            _host.Record("confirm " + message + " -> true");
            return true;
        }

        /// <summary>To the hosting page itself (same host, port and path; "_self", "_top" or no target): the page
        /// reloads with that address, and ?LANG=XX sets the LANG variable. Anywhere else: printed (a new window).</summary>
        public void Navigate(Uri uri, string target, string targetFeatures)
        {
            // Only navigating this same page in the same window has an effect, a reload; any other
            // address or window is just recorded, where a browser would load it.
            Uri abs = uri.IsAbsoluteUri ? uri : new Uri(DocumentUri, uri);
            bool self = string.IsNullOrEmpty(target) || target == "_self" || target == "_top" || target == "_parent";
            bool samePage = string.Equals(abs.Authority, DocumentUri.Authority, StringComparison.OrdinalIgnoreCase)
                && string.Equals(abs.AbsolutePath, DocumentUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
            _host.Record("navigate " + abs.OriginalString + (self ? "" : " (window " + target + ")"));
            if (!self || !samePage) return;
            Match m = Regex.Match(abs.Query, @"[?&]LANG=([^&]*)", RegexOptions.IgnoreCase);
            if (m.Success) Lang = NormalLang(m.Groups[1].Value);
            DocumentUri = new Uri(DocumentUri.GetLeftPart(UriPartial.Path) + abs.Query);
            _host.ReloadLater();
        }
    }
}
