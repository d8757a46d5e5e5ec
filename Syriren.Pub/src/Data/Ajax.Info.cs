using System.Collections.Generic;
using System.Json;

namespace Syriren.Data
{
    /// <summary>
    /// The page's account data: a peer's and a group's record, asked of the page script (GetPeerInfo(uin),
    /// GetGroupInfo(guin)) as JSON text, the way GetPortMap answers.
    /// </summary>
    public partial class Ajax
    {
        /// <summary>
        /// A peer's record ({id, ip, uin, guin, alias, email, intro, online, privilege, startT, stopT, lastTime}), or null
        /// when the page has none; kept in Cache.Peers under the uin when cache is true.
        /// </summary>
        public static Peer GetPeerInfo(object sender, long uin, bool cache)
        {
            Packet p = new Packet(sender, PacketType.AjaxFunction, false, "GetPeerInfo", new object[] { uin }, null);
            JsonValue o = Parse(p.result);
            if (o == null) return null;
            Peer peer = new Peer
            {
                id = (string)o["id"], ip = (string)o["ip"], uin = (long)o["uin"], guin = (long)o["guin"],
                alias = (string)o["alias"], email = (string)o["email"], intro = (string)o["intro"], online = (bool)o["online"],
                privilege = (int)o["privilege"], startT = (long)o["startT"], stopT = (long)o["stopT"], lastTime = (int)o["lastTime"]
            };
            if (cache) Cache.Peers[uin] = peer;
            return peer;
        }

        /// <summary>
        /// A group's record ({uin, name, members: [uin, ...]}), its members in the page's order, or null when the page has
        /// none; kept in Cache.Groups under the group's uin when cache is true.
        /// </summary>
        public static Group GetGroupInfo(object sender, long guin, bool cache)
        {
            Packet p = new Packet(sender, PacketType.AjaxFunction, false, "GetGroupInfo", new object[] { guin }, null);
            JsonValue o = Parse(p.result);
            if (o == null) return null;
            Group g = new Group { Uin = (uint)(long)o["uin"], Name = (string)o["name"], Members = new Syriren.Collections.MemberCollection() };
            foreach (JsonValue m in (JsonArray)o["members"])
                g.Members.Add(new Member((uint)(long)m));
            if (cache) Cache.Groups[guin] = g;
            return g;
        }

        private static JsonValue Parse(object result)
        {
            JsonValue o = result == null ? null : JsonValue.Parse(result.ToString());
            return o != null && o.JsonType == JsonType.Object ? o : null;
        }
    }
}
