using System.Linq;

namespace Syriren.Obravo.Collections
{
    /// <summary>
    /// Members keyed by Uin, the Obravo copy of 020's MemberCollection for Obravo's Member: only what U and Group call
    /// (Clear, GetMember by IP, ID or UIN).
    /// </summary>
    public class MemberCollection : Syriren.Collections.ObservableHashList<uint, Member>
    {
        public override uint GetKeyFromData(Member data)
        {
            return data.Uin;
        }

        /// <summary>
        /// Null when no member has that key.
        /// </summary>
        public Member GetMember(string key, IndexType type)
        {
            switch (type)
            {
                case IndexType.IP:
                    return this.FirstOrDefault(m => m.IP == key);
                case IndexType.ID:
                    return this.FirstOrDefault(m => m.ID == key);
                default:
                    return this.FirstOrDefault(m => m.Uin.ToString() == key);
            }
        }
    }
}
