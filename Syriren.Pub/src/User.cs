/*
 * Holds one process-wide user database: the signed-in user's group, its member lists and three
 * readiness flags, all filled by network callbacks. The static constructor creates the shared
 * Current instance and Clear replaces it. The private constructor wires change handlers so each
 * change to Members is mirrored into SortedMembers, and also into Peers and SortedPeers unless the
 * member is Self; Group.Members is mirrored the same way into the group's sorted lists. The On*
 * callbacks drop nonzero statuses and run their work through UIDispatcher, which must be set
 * before they are called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Syriren.Domain.Coree;
using Syriren.Log;
using Syriren.Collections;
using Syriren.Resources;
namespace Syriren
{
    /// <summary>
    /// The constructor is private, so Current is the only way to reach an instance from outside.
    /// </summary>
    public class User :IUserDatabase
    {
        /// <summary>
        /// Cache for Self, filled on first access once ID is set; later changes to ID or Members do
        /// not refresh it.
        /// </summary>
        private Member _self;
        public Group Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }
        public Member Self
        {
            get
            {
                // If the lookup finds nothing and leaves _self null, the next access tries again.
                if (_self == null && ID != null)
                {
                    _self = Members.GetMember(ID, IndexType.ID);
                }
                return _self;
            }
        }
        private ObservableCollection<Group> trustGroups;
        public ObservableCollection<Group> TrustGroups
        {
            get
            {
                return trustGroups;
            }
            set
            {
                trustGroups = value;
            }
        }

        private ObservableCollection<Member> friendList;
        public ObservableCollection<Member> FriendList
        {
            get
            {
                return friendList;
            }
            set
            {
                friendList = value;
            }
        }

        private ObservableCollection<Member> blackList;
        public ObservableCollection<Member> BlackList
        {
            get
            {
                return blackList;
            }
            set
            {
                blackList = value;
            }
        }

        private MemberCollection members;
        public MemberCollection Members
        {
            get
            {
                return members;
            }
            set
            {
                members = value;
            }
        }

        private MemberCollection sortedMembers;
        public MemberCollection SortedMembers
        {
            get
            {
                return sortedMembers;
            }
            set
            {
                sortedMembers = value;
            }
        }

        private MemberCollection peers;
        public MemberCollection Peers
        {
            get
            {
                return peers;
            }
            set
            {
                peers = value;
            }
        }

        private MemberCollection sortedPeers;
        public MemberCollection SortedPeers
        {
            get
            {
                return sortedPeers;
            }
            set
            {
                sortedPeers = value;
            }
        }

        private Dispatcher uiDispatcher;
        public Dispatcher UIDispatcher
        {
            get
            {
                return uiDispatcher;
            }
            set
            {
                uiDispatcher = value;
            }
        }

        private static User current;
        public static User Current
        {
            get
            {
                return current;
            }
            private set
            {
                current = value;
            }
        }

        /// <summary>
        /// The logged hash code tells apart the instance made here from those made later by Clear.
        /// </summary>
        static User()
        {
            Current = new User();
            LogHelper.Log(string.Format("New User(IUserDatabase)({0})", Current.GetHashCode()), LogType.Network, LogLevel.W);
        }

        public event EventHandler GroupMembersReady;
        public event EventHandler BasicInfoReady;
        public event EventHandler V2vInfoReady;

        /// <summary>
        /// Code holding the old instance, and handlers subscribed to its events, stay attached to
        /// that old object and see none of the new instance's data.
        /// </summary>
        public static void Clear()
        {
            Current = new User();
            LogHelper.Log(string.Format("New User(IUserDatabase)({0})", Current.GetHashCode()), LogType.Network, LogLevel.W);
        }

        private User()
        {
            
            // The group gets its own collections, separate from the user-level ones below. Only
            // its sorted lists have AllowSort set.
            this.Group = new Group();
            this.Group.Members = new MemberCollection();
            this.Group.SortedMembers = new MemberCollection();
            this.Group.SortedPeers = new MemberCollection();
            this.Group.SortedMembers.AllowSort = true;
            this.Group.SortedPeers.AllowSort = true;

            TrustGroups = new ObservableCollection<Group>();
            FriendList = new ObservableCollection<Member>();
            BlackList = new ObservableCollection<Member>();
            Members = new MemberCollection();
            // Members stays unsorted and allows on-demand adds; ordering is left to SortedMembers
            // and SortedPeers.
            Members.AllowSort = false;
            Members.AllowOnDemandAdd = true;
            Peers = new MemberCollection();
            SortedMembers = new MemberCollection();
            SortedPeers = new MemberCollection();
            SortedMembers.AllowSort = true;
            SortedPeers.AllowSort = true;

            // Both handlers read Self.Uin, so Self must already resolve (ID set and found in
            // Members) before either collection changes.
            Members.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Members_CollectionChanged);
            this.Group.Members.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(GroupMembers_CollectionChanged);
        }

        /// <summary>
        /// Keeps the derived lists in step with Members. Removals are handled before additions. For
        /// example, with Self.Uin 1, removing member 5 takes it out of SortedMembers, Peers and
        /// SortedPeers, while removing member 1 touches only SortedMembers.
        /// </summary>
        private void Members_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Member m;
            if (e.OldItems != null)
            {
                foreach (object o in e.OldItems)
                {
                    m = (Member)o;
                    this.SortedMembers.Remove(m);
                    if(m.Uin != this.Self.Uin)
                    {
                        this.Peers.Remove(m);
                        this.SortedPeers.Remove(m);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (object o in e.NewItems)
                {
                    m = (Member)o;
                    this.SortedMembers.Add(m);
                    if (m.Uin != this.Self.Uin)
                    {
                        this.Peers.Add(m);
                        this.SortedPeers.Add(m);
                    }
                }
            }
        }

        /// <summary>
        /// Group counterpart of Members_CollectionChanged; the group has no unsorted peer list, so
        /// only the two sorted lists are kept in step.
        /// </summary>
        private void GroupMembers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Member m;
            if (e.OldItems != null)
            {
                foreach (object o in e.OldItems)
                {
                    m = (Member)o;
                    this.Group.SortedMembers.Remove(m);
                    if (m.Uin != this.Self.Uin)
                    {
                        this.Group.SortedPeers.Remove(m);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (object o in e.NewItems)
                {
                    m = (Member)o;
                    this.Group.SortedMembers.Add(m);
                    if (m.Uin != this.Self.Uin)
                    {
                        this.Group.SortedPeers.Add(m);
                    }
                }
            }
        }

        public void OnUpdateGroupInfo(uint status, uint uin, GroupInfo info)
        {
            // A nonzero status is dropped with no log entry.
            if (status != 0)
            {
                return;
            }

            // The update is queued on the UI dispatcher and runs later, after this method has
            // returned.
            UIDispatcher.BeginInvoke(() =>
            {
                this.Group.UpdateGroupInfo(info);
            });
        }

        public void OnGetGroupMembers(uint status, uint uin, Dictionary<uint, byte> uins, uint startUin, bool finished)
        {
            if (status != 0)
            {
                return;
            }

            UIDispatcher.BeginInvoke(() =>
           {
               // A startUin of 0 marks the first page, so both lists are emptied before it is
               // added. Later pages, with a nonzero startUin, are appended to what is already
               // there.
               if (startUin == 0)
               {
                   this.Group.Members.Clear();
                   this.Members.Clear();
               }
               foreach (uint u in uins.Keys)
               {
                   // The signed-in user is already in Members (Self looks it up there): the group shows that one.
                   Member m = this.Members.ContainsKey(u) ? this.Members[u] : new Member(u);
                   // Every member added here is linked back to this user's Group.
                   m.Group = this.Group;
                   // An exception from either Add is logged and the loop moves on to the next uin.
                   // If the group add succeeds and the Members add throws, that member ends up in
                   // the group only.
                   try
                   {
                       this.Group.Members.Add(m);
                       // Self is already in Members, so it is not added again.
                       if(m.Uin != this.Self.Uin)
                        this.Members.Add(m);
                   }
                   catch (Exception e)
                   {
                       Syriren.Log.LogHelper.Log("Add group member error: " + e.Message, Syriren.Log.LogType.Network, Syriren.Log.LogLevel.W);
                   }
               }
           });
        }

        /// <summary>
        /// No status is checked here. Info for a uin that is not yet in Members is discarded.
        /// </summary>
        public void OnGetUserInfo(uint uin, UserInfo info)
        {
            UIDispatcher.BeginInvoke(() =>
            {
                // The lookup runs on the UI thread, after any member pages queued earlier on that
                // dispatcher have been added.
                if (this.Members.ContainsKey(uin))
                {
                    this.Members[uin].UpdateUserInfo(info);
                }
            });
        }

        public void RaiseGroupMembersReady()
        {
            // The flag is set before the event is raised, so a handler that calls this method
            // again does not raise the event a second time.
            if (!IsGroupMembersReady)
            {
                IsGroupMembersReady = true;
                if (this.GroupMembersReady != null)
                    this.GroupMembersReady(this, EventArgs.Empty);
            }
        }

        public void RaiseBasicInfoReady()
        {
            // Same one-shot guard as RaiseGroupMembersReady, applied to the basic-info event.
            if (!IsBasicInfoReady)
            {
                IsBasicInfoReady = true;
                if (this.BasicInfoReady != null)
                    this.BasicInfoReady(this, EventArgs.Empty);
            }
        }

        public void RaiseV2vInfoReady()
        {
            if (!IsV2vInfoReady)
            {
                // The flag is set before the conversion runs, so a failed conversion is not
                // retried by later calls and V2vInfoReady is never raised for it.
                IsV2vInfoReady = true;
                uint uin, ip;
                // Splits ID into a uin and an IP. The result goes to NotifyFail whether it is zero
                // or not.
                uint result = SyrirenProxy.Login.CoreEngine.Tools.Id2UinIp(this.ID, out uin, out ip);
                Tools.NotifyFail(result);
                if (result == 0)
                {
                    // Self must resolve here; its ID and its IP in string form are filled in
                    // before subscribers are notified.
                    this.Self.ID = this.ID;
                    this.Self.IP = Syriren.Net.IPAddress.toString(ip);
                    if (this.V2vInfoReady != null)
                        this.V2vInfoReady(this, EventArgs.Empty);
                }
            }
        }

        #region IUserDatabase 成员

        /// <summary>
        /// Backing field for the Group property.
        /// </summary>
        private Group group;
        private string id;
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        #endregion

        /// <summary>
        /// The setters are public, so putting a flag back to false lets the matching Raise method
        /// fire its event again.
        /// </summary>
        public bool IsGroupMembersReady { get; set; }
        public bool IsBasicInfoReady { get; set; }
        public bool IsV2vInfoReady { get; set; }


    }
}
