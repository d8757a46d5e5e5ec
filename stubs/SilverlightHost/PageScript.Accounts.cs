// Host stand-in: the hosting page's account functions. The page's server would check a sign-in and answer a peer's
// or a group's record from the accounts of the login server; here that is the service stand-in's data file
// (<service data>/coreservice.json, the folder the host's --service-data names, read at each call):
//   SyrirenLogin(u, p)   the account whose id (any case) and password match, else refused
//   GetPeerInfo(uin)     {"id","ip","uin","guin","alias","email","intro","online","privilege","startT","stopT","lastTime"}
//   GetGroupInfo(guin)   {"uin","name","members":[uin, ...]} (the group's accounts by uin); null for an unknown uin
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace SilverlightHost
{
    public sealed partial class PageScript
    {
        /// <summary>The service stand-in's data folder (its --data), where coreservice.json is.</summary>
        public string ServiceDataFolder { get; set; }

        private JsonObject ServiceData()
        {
            string file = Path.Combine(ServiceDataFolder ?? "coreservice-data", "coreservice.json");
            try { return JsonNode.Parse(File.ReadAllText(file), null, new System.Text.Json.JsonDocumentOptions { CommentHandling = System.Text.Json.JsonCommentHandling.Skip, AllowTrailingCommas = true }) as JsonObject; }
            catch (Exception e) { _host.Print("page: cannot read the accounts in " + file + ": " + e.Message); return null; }
        }

        private JsonObject[] List(JsonObject data, string key)
        {
            JsonArray a = data == null ? null : data[key] as JsonArray;
            return a == null ? new JsonObject[0] : a.OfType<JsonObject>().ToArray();
        }

        private static long Num(JsonNode n)
        {
            return n == null ? 0 : (long)n.GetValue<double>();
        }

        /// <summary>The account that signs in with this id and password, or null.</summary>
        private JsonObject SignIn(string user, string pass)
        {
            if (string.IsNullOrEmpty(user)) return null;
            return List(ServiceData(), "accounts").FirstOrDefault(a =>
                string.Equals(Str(a["id"]), user, StringComparison.OrdinalIgnoreCase) && (a["password"] == null ? "" : a["password"].GetValue<string>()) == pass);
        }

        /// <summary>GetPeerInfo and GetGroupInfo: true with the record as JSON text (or null) for these names.</summary>
        private bool AccountInfo(string name, object[] args, out object info)
        {
            info = null;
            if (name != "GetPeerInfo" && name != "GetGroupInfo") return false;
            long uin = args.Length > 0 && args[0] != null ? Convert.ToInt64(args[0], System.Globalization.CultureInfo.InvariantCulture) : 0;
            _host.Record(name + " " + uin);
            JsonObject data = ServiceData();
            JsonObject[] accounts = List(data, "accounts");
            if (name == "GetPeerInfo")
            {
                JsonObject a = accounts.FirstOrDefault(x => Num(x["uin"]) == uin);
                if (a != null)
                    info = new JsonObject
                    {
                        ["id"] = Str(a["id"]), ["ip"] = Str(a["ip"]), ["uin"] = uin, ["guin"] = Num(a["group"]),
                        ["alias"] = Str(a["alias"]), ["email"] = Str(a["email"]), ["intro"] = Str(a["intro"]),
                        ["online"] = a["online"] != null && a["online"].GetValue<bool>(), ["privilege"] = Num(a["privilege"]),
                        ["startT"] = Num(a["startTime"]), ["stopT"] = Num(a["stopTime"]), ["lastTime"] = Num(a["lastTime"]),
                    }.ToJsonString();
                return true;
            }
            JsonObject g = List(data, "groups").FirstOrDefault(x => Num(x["uin"]) == uin);
            if (g != null)
                info = new JsonObject
                {
                    ["uin"] = uin, ["name"] = Str(g["name"]),
                    ["members"] = new JsonArray(accounts.Where(a => Num(a["group"]) == uin).Select(a => Num(a["uin"])).OrderBy(u => u).Select(u => (JsonNode)u).ToArray()),
                }.ToJsonString();
            return true;
        }
    }
}
