// Stand-in for the local core-engine service, not the real service: what the login server tells the signed-in members
// of a group when another member goes on- or offline (a session opens or closes, or the console says so) and when a
// member's alias changes; and the console commands that change them:
//   online <id> on|off     the member is online (or not) apart from any session here
//   alias <id> <alias>     the member's alias in the group
using System;
using System.Linq;
using Syriren.Domain.Coree;
using Syriren.Net;

namespace CoreService
{
    public sealed partial class Server
    {
        /// <summary>Runs a console command; prints what it did or why not.</summary>
        public void Command(string line)
        {
            string[] t = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (t.Length == 0) return;
            lock (Lock)
            {
                Account account = t.Length > 1 ? Store.FindId(t[1]) : null;
                if (t.Length < 3 || (t[0] != "online" && t[0] != "alias") || (t[0] == "online" && t[2] != "on" && t[2] != "off"))
                    Print("commands: offer <peer> <file> [<user>], online <id> on|off, alias <id> <alias>, quit");
                else if (account == null)
                    Print("no account {0}", t[1]);
                else if (t[0] == "online")
                {
                    bool was = IsOnline(account);
                    account.Online = t[2] == "on";
                    Store.Save();
                    if (was != IsOnline(account)) NotifyOnline(account);
                    Print("{0} is {1}", account.Id, IsOnline(account) ? "online" : "offline");
                }
                else
                {
                    account.Alias = t[2];
                    Store.Save();
                    // PT_UPDATE_ACS_CONFIG_NOTIFY: [u32 group][u8 list index 0, the aliases]
                    Notify(account.Group, 0, PacketType.PT_UPDATE_ACS_CONFIG_NOTIFY, w => { PackParser.pack(w, account.Group); PackParser.pack(w, (byte)0); });
                    Print("{0} is called {1}", account.Id, account.Alias);
                }
            }
        }

        /// <summary>PT_PEER_ONLINE_CHGED [u32 uin][bool online] to the other members of the account's group.</summary>
        internal void NotifyOnline(Account account)
        {
            bool online = IsOnline(account);
            Notify(account.Group, account.Uin, PacketType.PT_PEER_ONLINE_CHGED, w => { PackParser.pack(w, account.Uin); PackParser.pack(w, online); });
        }

        /// <summary>Sends a notice to every session of the group's members but the one of uin <paramref name="except"/>.</summary>
        private void Notify(uint group, uint except, ushort type, PayloadPacker body)
        {
            foreach (UserSession s in _sessions.Values.ToList())
            {
                Account member = Store.FindUin(s.Uin);
                if (member != null && member.Group == group && s.Uin != except) s.Connection.Notice(s, type, body);
            }
        }
    }

    public sealed partial class Connection
    {
        /// <summary>A notice of one of this connection's sessions.</summary>
        internal void Notice(UserSession session, ushort type, PayloadPacker body)
        {
            Send(type, 0, 0, session.Index, PackParser.pack(body));
        }
    }
}
