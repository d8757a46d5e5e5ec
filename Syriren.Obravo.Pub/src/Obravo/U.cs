/*
 * Holds shared session state in the static instance C, which the static constructor creates: the
 * current Group, the local member Self, Admin and the Peers collection. Clear resets Self and the
 * group's members but leaves Peers and Admin as they are. IsTrustIP is true only when the group
 * has a member indexed under that IP.
 */
namespace Syriren.Obravo
{
    public class U
    {
        private Member _admin;
        public Group Group { get; set; }
        public Member Self { get; set; }
        public Member Admin { get; set; }
        public Collections.MemberCollection Peers { get; set; }
        public static U C { get; private set; }
        static U()
        {
            C = new U();
        }

        public U()
        {
            this.Group = new Syriren.Obravo.Group(); ;
            this.Peers = new Syriren.Obravo.Collections.MemberCollection();
        }

        public void Clear()
        {
            this._admin = null;

            this.Group.Members.Clear();
            this.Self = null;
        }

        public bool IsTrustIP(string ip)
        {
            Member member = this.Group.Members.GetMember(ip, Obravo.Collections.IndexType.IP);
            if (member == null)
                return false;
            return true;
        }
    }
}
