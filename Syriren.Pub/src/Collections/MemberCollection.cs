/*
 * Stores Member objects keyed by uin in an observable hash list and resolves them by uin, IP
 * string or ID string. IP and ID lookups try a private cache dictionary, then a scan of the
 * members, and, when AllowOnDemandAdd is set and the login's core engine is present, ask the
 * engine's Tools to resolve the key and add a new Member. Those lookups return uin 0 for not
 * found. Sort and NotiryOnlineChanged order members by Member's own comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using Syriren.Domain.Coree;

namespace Syriren.Collections
{
    /*
     * 可支持：
     *  Uin --> Member
     * Ip --> Member
     * ID --> Member
     */
    public class MemberCollection : ObservableHashList<uint, Member>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region PrivateMembers

        /// <summary>
        /// IP-to-uin and ID-to-uin caches, created on first use by the properties below; only
        /// Ip2Uin and Id2Uin write them, and only by adding entries.
        /// </summary>
        private Dictionary<string, uint> _ip2uin;
        private Dictionary<string, uint> _id2uin;

        #endregion

        #region Properties
        /// <summary>
        /// 是否允许排序
        /// </summary>
        public bool AllowSort { get; set; }
        /// <summary>
        /// 允许动态获取UIN对应Member
        /// </summary>
        public bool AllowOnDemandAdd { get; set; }

        public ICoreEngine CoreEngine
        {
            get
            {
                // Read through SyrirenProxy.Login on every access rather than stored;
                // InternalAllowOnDemandAdd guards against it being null.
                return SyrirenProxy.Login.CoreEngine;
            }
        }

        private Dictionary<string, uint> Ip2UinDic
        {
            get
            {
                if (_ip2uin == null)
                {
                    _ip2uin = new Dictionary<string, uint>();
                }

                return _ip2uin;
            }
        }

        private Dictionary<string, uint> Id2UinDic
        {
            get
            {
                if (_id2uin == null)
                {
                    _id2uin = new Dictionary<string, uint>();
                }

                return _id2uin;
            }
        }

        private bool InternalAllowOnDemandAdd
        {
            get
            {
                return CoreEngine != null && this.AllowOnDemandAdd;
            }
        }

        #endregion // Properties

        #region Index

        public new Member this[int uin]
        {
            get
            {
                // Plain cast: a negative int becomes a large uint, e.g. -1 looks up 4294967295.
                return this[(uint)uin];
            }
        }

        public new Member this[uint uin]
        {
            get
            {
                // A hit returns the stored member; a miss lands in the catch, which only recovers
                // when on-demand adding is allowed and the engine resolves the uin.
                try
                {
                    return base[uin];
                }
                catch(KeyNotFoundException err)
                {
                    if (InternalAllowOnDemandAdd)
                    {
                        string id;
                        uint ip;
                        // A return of 0 means the engine found the uin; its numeric IP is turned
                        // into a string before storing. Any other result falls through to rethrow
                        // the original KeyNotFoundException.
                        uint ret = CoreEngine.Tools.Uin2IdIp(uin, out id, out ip);
                        if (ret == 0)
                        {
                            Member m;
                            string ipString = Syriren.Net.IPAddress.toString(ip);

                            if (this.ContainsKey(uin))
                            {
                                m = this[uin];
                                m.ID = id;
                                m.IP = ipString;
                            }
                            else
                            {
                                m = new Member(uin);
                                m.ID = id;
                                m.IP = ipString;
                                this.Add(m);
                            }
                            
                            return m;
                        }
                    }

                    throw err;
                }
            }
        }

        public new Member this[string key]
        {
            get
            {
                // ParseUin turns the key into a uin or throws ArgumentException, then the uint
                // indexer does the lookup.
                return this[ParseUin(key)];
            }
        }

        uint Ip2Uin(string ip)
        {
            // 先查找本地Dictionary
            if (!this.Ip2UinDic.ContainsKey(ip))
            {

                // 本地Dictionary没有找到，遍历当前Collection
                bool found = false;
                // Find again based on foreach;
                foreach (var m in this)
                {
                    if (m.IP == ip)
                    {
                        this.Ip2UinDic[ip] = m.Uin;
                        found = true;
                        break;
                    }
                }

                // 当前Collection里面也没有找到
                if (!found)
                {
                    if (InternalAllowOnDemandAdd)
                    {
                        uint ipNum = 0;
                        try
                        {
                            ipNum = Syriren.Net.IPAddress.fromString(ip);
                        }
                        catch
                        {
                            // 无效IP地址
                            return 0;
                        }
                        uint gwip;
                        uint uin;
                        string idStr;
                        // gwip is received but not used. When the uin already exists, only its ID
                        // is updated and its IP left as it was.
                        uint ret = CoreEngine.Tools.Ip2IdUin(ipNum, out idStr, out uin, out gwip);
                        if (ret == 0)
                        {
                            Member m;

                            if (this.ContainsKey(uin))
                            {
                                m = this[uin];
                                m.ID = idStr;
                            }
                            else
                            {
                                m = new Member(uin);
                                m.ID = idStr;

                                m.IP = ip;

                                this.Add(m);
                            }
                            
                            return uin;
                        }
                    }
                    return 0;
                }
            }

            return this.Ip2UinDic[ip];
        }

        /// <summary>
        /// Same three stages as Ip2Uin, keyed by ID; here an existing member found through the
        /// engine gets only its IP refreshed. Returns 0 when nothing resolves.
        /// </summary>
        uint Id2Uin(string id)
        {
            // 先查找本地Dictionary
            if (!this.Id2UinDic.ContainsKey(id))
            {

                // 本地Dictionary没有找到，遍历当前Collection
                bool found = false;
                // Find again based on foreach;
                foreach (var m in this)
                {
                    if (m.ID == id)
                    {
                        this.Id2UinDic[id] = m.Uin;
                        found = true;
                        break;
                    }
                }

                // 当前Collection里面也没有找到
                if (!found)
                {
                    if (InternalAllowOnDemandAdd)
                    {
                        uint ip;
                        uint uin;
                        uint ret = CoreEngine.Tools.Id2UinIp(id, out uin, out ip);
                        if (ret == 0)
                        {
                            Member m;
                            if (this.ContainsKey(uin))
                            {
                                m = this[uin];
                                m.IP = Syriren.Net.IPAddress.toString(ip);
                            }
                            else
                            {
                                m = new Member(uin);
                                m.ID = id;
                                m.IP = Syriren.Net.IPAddress.toString(ip);

                                this.Add(m);
                            }
                            
                            return uin;
                        }
                    }
                    return 0;
                }
            }

            return this.Id2UinDic[id];
        }

        private uint ParseUin(string key)
        {
            uint uin;
            if (uint.TryParse(key, out uin))
            {
                return uin;
            }

            System.Net.IPAddress ip;
            if (System.Net.IPAddress.TryParse(key, out ip))
            {	// IP地址
                if ((uin = Ip2Uin(key)) != 0)
                {
                    return uin;
                }
            }
            else
            {	// ID
                if ((uin = Id2Uin(key)) != 0)
                {
                    return uin;
                }
            }

            // Reached when the IP or ID lookup returns 0.
            throw new ArgumentException("Key Not Found");
        }

        public override uint GetKeyFromData(Member data)
        {
            // Uin is the key each member is stored under in the base list.
            return data.Uin;
        }
        #endregion

        #region PublicMethods
        public Member GetMember(uint uin)
        {
            try
            {
                // May still add a member on demand through the indexer; any exception becomes
                // null.
                return this[uin];
            }
            catch
            {
                return null;
            }
        }

        public Member GetMember(string key, IndexType type)
        {
            try
            {
                // Every failure, such as a non-numeric UIN key or an unknown type, returns null.
                // For IP and ID a miss returns 0, which is then looked up as uin 0.
                switch (type)
                {
                    case Collections.IndexType.IP:
                        return this[Ip2Uin(key)];
                    case Collections.IndexType.ID:
                        return this[Id2Uin(key)];
                    case Collections.IndexType.UIN:
                        return this[uint.Parse(key)];
                    default:
                        throw new ArgumentException();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public void Sort()
        {
            // Copies the members, sorts the copy with Member's comparison, then clears the base
            // list and re-adds them in order; does nothing unless AllowSort is set.
            if (this.AllowSort)
            {
                List<Member> lst = this.ToList<Member>();
                lst.Sort();

                base.Clear();
                foreach (Member m in lst)
                {
                    base.Add(m);
                }
            }
        }

        /// <summary>
        /// 当某台机器的上线状态改变时，通知Collection，重新排序
        /// </summary>
        public void NotiryOnlineChanged(uint uin, bool online)
        {
            // Moves one member to its sorted place: removes it, then inserts it before the first
            // remaining member that compares greater, so after any equal ones. Assumes the rest
            // are already in order and does not check AllowSort. Example: order A, B, D with m = C
            // gives pos 2 and A, B, C, D. A uin that cannot be resolved does nothing.
            Member m = GetMember(uin);
            if (m != null)
            {
                base.Remove(m);
                int pos = 0;
                // 查找排序后的位置
                for (; pos < base.Count; pos++)
                {
                    if (base.Items[pos].CompareTo(m) > 0)
                    {
                        break;
                    }
                }

                base.Insert(pos, m);
            }
        }

        #endregion
    }
}
