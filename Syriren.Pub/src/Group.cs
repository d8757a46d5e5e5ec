/*
 * Holds one group's details for data binding and tells a bound view when they change.
 * UpdateGroupInfo copies a GroupInfo record into the object, sending most values through property
 * setters that raise PropertyChanged only when a value really changes. Every such notification is
 * followed by a second one for "Self", so anything bound to the whole object re-reads it. The
 * capability flags are computed on each read from a privilege value by GroupInfoHelper, and only
 * UpdateGroupInfo writes that value.
 */
using System;
using System.ComponentModel ;

using Syriren;
using Syriren.Collections;

namespace Syriren
{
    /// <summary>
    /// <para lang="en">The Class for Group</para>
    /// <para lang="zh">此类定义了企业信息</para>
    /// </summary>
    public class Group : INotifyPropertyChanged
    {
        private uint _uin;

        /// <summary>
        /// Privilege value that the Can* and IsPayed properties are derived from; it has no
        /// property setter, changes only in UpdateGroupInfo, and raises no event of its own.
        /// </summary>
        private uint _privilege;

	    private uint _maxUserCount;
	    private uint _currentUserCount;

	    private DateTime _startTime;
	    private DateTime _stopTime;

	    private string _adminEmail;
	    private string _adminIntro;
	    /// <summary>
	    /// Backing delegate for the PropertyChanged event; it is null while no handler is
	    /// subscribed.
	    /// </summary>
	    private PropertyChangedEventHandler mPropertyChanged;

        #region Public Property
        /// <summary>
        /// Returns the instance itself; RaisePropertyChanged announces "Self" after every property
        /// change, so bindings to the object as a whole re-evaluate.
        /// </summary>
        public Group Self
        {
            get { return this; }
        }
        public MemberCollection Members { get; set; }
        public MemberCollection SortedMembers { get; set; }
        public MemberCollection SortedPeers { get; set; }

        /// <summary>
        /// <para lang="en">Uin</para>
        /// <para lang="zh">UIN</para>
        /// </summary>
        public uint Uin { get { return _uin; } internal set { _uin = value; } }
        /// <summary>
        /// <para lang="en">Name</para>
        /// <para lang="zh">名字</para>
        /// </summary>
        public string Name { get; set; }
        public string Suffix { get; set; }

        /// <summary>
        /// <para lang="en">MaxUserCount</para>
        /// <para lang="zh">MaxUserCount</para>
        /// </summary>
        public uint MaxUserCount
        {
            get { return _maxUserCount; }
            set
            {
                // Equality guard: assigning the value already stored raises no event, so repeated
                // UpdateGroupInfo calls with unchanged data produce no notifications here.
                if (_maxUserCount != value)
                {
                    _maxUserCount = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("MaxUserCount"));
                }
            }
        }
        /// <summary>
        /// <para lang="en">CurrentUserCount</para>
        /// <para lang="zh">CurrentUserCount</para>
        /// </summary>
        public uint CurrentUserCount
        {
            get { return _currentUserCount; }
            set
            {
                if (_currentUserCount != value)
                {
                    _currentUserCount = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("CurrentUserCount"));
                }
            }
        }

        /// <summary>
        /// <para lang="en">StartTime</para>
        /// <para lang="zh">起始时间</para>
        /// </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StartTime"));
                }
            }
        }

        /// <summary>
        /// <para lang="en">StopTime</para>
        /// <para lang="zh">停止时间</para>
        /// </summary>
        public DateTime StopTime
        {
            get { return _stopTime; }
            set
            {
                if (_stopTime != value)
                {
                    _stopTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StopTime"));
                }
            }
        }

        /// <summary>
        /// <para lang="en">AdminID</para>
        /// <para lang="zh">管理员ID</para>
        /// </summary>
        public string AdminID { get; set; }

        /// <summary>
        /// <para lang="en">AdminEmail</para>
        /// <para lang="zh">管理员的邮件地址</para>
        /// </summary>
        public string Email
        {
            get { return _adminEmail; }
            set
            {
                if (_adminEmail != value)
                {
                    _adminEmail = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Email"));
                }
            }
        }

        /// <summary>
        /// <para lang="en">AdminIntro</para>
        /// <para lang="zh">管理员介绍</para>
        /// </summary>
        public string Introduction
        {
            get { return _adminIntro; }
            set
            {
                if (_adminIntro != value)
                {
                    _adminIntro = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Introduction"));
                }
            }
        }

        /// <summary>
        /// Each of these flags is recomputed from _privilege on every read, so it reflects the
        /// latest UpdateGroupInfo call without any caching.
        /// </summary>
        public bool CanRegister
        {
            get { return GroupInfoHelper.IsRegable(_privilege); }
        }

        public bool IsPayed
        {
            get { return GroupInfoHelper.IsPayed(_privilege); }
        }

        public bool CanCreateGWID
        {
            get { return GroupInfoHelper.IsGwRegable(_privilege); }
        }

        public bool CanWOC
        {
            get { return GroupInfoHelper.IsWoc(_privilege); }
        }

        public bool CanFullApp
        {
            get { return GroupInfoHelper.IsAppRestricted(_privilege); }
        }

        public bool CanFilter
        {
            get { return GroupInfoHelper.IsFilterable(_privilege); }
        }

        public bool CanNat
        {
            get { return GroupInfoHelper.IsGwNatable(_privilege); }
        }

        public bool CanV2v
        {
            get { return GroupInfoHelper.IsV2vable(_privilege); }
        }

        public bool CanV2vTask
        {
            get { return GroupInfoHelper.IsV2vTaskable(_privilege); }
        }

        public bool CanChat
        {
            get { return GroupInfoHelper.IsIMable(_privilege); }
        }

        public bool CanVnc
        {
            get { return GroupInfoHelper.IsVncable(_privilege); }
        }

        public bool CanFirewall
        {
            get { return GroupInfoHelper.IsFirewallable(_privilege); }
        }

        public bool CanAdmin
        {
            get { return GroupInfoHelper.IsCenterControllable(_privilege); }
        }


        #endregion


        /// <summary>
        /// Raises the specific property name first and then "Self"; with no subscribers, no handler
        /// is called and the passed-in args go unused.
        /// </summary>
        internal void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            if (mPropertyChanged != null)
            {
                mPropertyChanged(this, e);
                mPropertyChanged(this, new PropertyChangedEventArgs("Self"));
            }
        }

        /// <summary>
        /// A null info throws NullReferenceException at the first read. Name, AdminID, _uin and
        /// _privilege are assigned directly and raise no event, while the other values go through
        /// setters that notify only on change. A view that reads capability flags through "Self"
        /// sees a new privilege only if a notifying property also changed in the same update.
        /// </summary>
        public void UpdateGroupInfo(GroupInfo info)
        {
            Name = info.Name;
            _uin = info.Uin;
            _privilege = info.Privilege;

            MaxUserCount = info.MaxUsers;
            CurrentUserCount = info.CurrentUsers;
            // Start and stop times are converted by TimeHelper.v2vTimeToSysTime before the setter
            // compares them with the stored DateTime values.
            StartTime = TimeHelper.v2vTimeToSysTime(info.StartTime);
            StopTime = TimeHelper.v2vTimeToSysTime(info.StopTime);
            Email = info.AdminEmail;
            Introduction = info.AdminIntro;
            AdminID = info.AdminId;
        }

        /// <summary>
        /// Returns Name unchanged, so the result is null until a name has been assigned.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Explicit accessors add and remove handlers on mPropertyChanged, the field that
        /// RaisePropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { mPropertyChanged += value; }
            remove { mPropertyChanged -= value; }
        }
    }
}
