/*
 * Models one group with change notification for data binding: most setters raise PropertyChanged
 * only when the value actually differs, and each raise is followed by a second one for Self so
 * bindings to the whole object refresh. UpdateGroupInfo is the refresh path; it copies a GroupInfo
 * into the properties and stores its privilege value. The Can* and IsPayed properties are computed
 * from that stored value through GroupInfoHelper on every read. Uin, Name, Suffix, AdminID and
 * Members are plain stores that raise no notification.
 */
using System;
using System.ComponentModel;

using Syriren.Obravo.Collections;
namespace Syriren.Obravo
{
    public class Group : INotifyPropertyChanged
    {
        /// <summary>
        /// Written directly by UpdateGroupInfo, bypassing the Uin setter, which raises no event
        /// either.
        /// </summary>
        private uint _uin;

        /// <summary>
        /// Passed to every GroupInfoHelper check in the operations region; it is assigned only in
        /// UpdateGroupInfo and stays 0 until then.
        /// </summary>
        private uint _privilege;

        private uint _maxUserCount;

        private uint _currentUserCount;

        private DateTime _startTime;

        private DateTime _stopTime;

        private string _adminEmail;

        private string _adminIntro;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the instance itself; because RaisePropertyChanged always follows a change with a
        /// "Self" notification, a binding to this property re-evaluates whenever any notifying
        /// property changes.
        /// </summary>
        public Group Self
        {
            get { return this; } 
        }

        /// <summary>
        /// 群的成员
        /// </summary>
        public MemberCollection Members { get; set; } 
        /// <summary>
        /// 群的UIN
        /// </summary>
        public uint Uin 
        { 
            get { return _uin; }
            // No equality check and no event, unlike the notifying setters below.
            set
            {
                _uin = value;
            }
        }
        public string Name { get; set; }
        /// <summary>
        /// 群的标识或域名
        /// </summary>
        public string Suffix { get; set; }
        
        /// <summary>
        /// 允许的最大用户数
        /// </summary>
        public uint MaxUserCount 
        { 
            get { return _maxUserCount ; }
            set
            {
                // Suppresses the event when the value is unchanged; e.g. calling UpdateGroupInfo
                // twice with MaxUsers 50 raises it only the first time.
                if (_maxUserCount != value)
                {
                    _maxUserCount = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("MaxUserCount"));
                }
            }        
        }

        /// <summary>
        /// 当前用户数
        /// </summary>
        public uint CurrentUserCount 
        {
            get { return _currentUserCount; }
            set
            {
                if (_currentUserCount != value)
                {
                    _currentUserCount = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("CurrentUserCount"));
                }
            }
        }

        public DateTime StartTime 
        {
            get { return _startTime; }
            set
            {
                // DateTime equality compares ticks only, so values differing just in Kind count as
                // equal and raise nothing.
                if (_startTime != value)
                {
                    _startTime = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("StartTime"));
                }
            }
        }

        public DateTime StopTime 
        {
            get { return _stopTime; }
            set
            {
                if (_stopTime != value)
                {
                    _stopTime = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("StopTime"));
                }
            }
        }

        /// <summary>
        /// Its setter raises no event, so a binding to AdminID alone is not refreshed by
        /// UpdateGroupInfo.
        /// </summary>
        string _adminID;
        /// <summary>
        /// 管理者ID
        /// </summary>
        public string AdminID 
        {
            get
            {
                return _adminID;
            }
            set
            {
                _adminID = value;
            }
        }
        /// <summary>
        /// 管理者邮箱
        /// </summary>
        public string Email 
        {
            get { return _adminEmail; }
            set
            {
                // String inequality compares content, so assigning equal text raises nothing,
                // while changing null to an empty string counts as a change.
                if (_adminEmail != value)
                {
                    _adminEmail = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("Email"));
                }
            }
        }
        /// <summary>
        /// 群介绍
        /// </summary>
        public string Introduction
        {
            get { return _adminIntro; }
            set
            {
                if (_adminIntro != value)
                {
                    _adminIntro = value;
                    this.RaisePropertyChanged(new PropertyChangedEventArgs("Introduction"));
                }
            }
        }

        #region 如下为可进行的操作
        /// <summary>
        /// 允许注册?
        /// </summary>
        public bool CanRegister
        {
            // Each permission is computed on read and raises no event of its own; a bound view
            // only sees a new _privilege when some notifying setter actually changes a value and
            // triggers "Self".
            get { return GroupInfoHelper.IsRegable(_privilege); }
        }
        /// <summary>
        /// 已缴费
        /// </summary>
        public bool IsPayed
        {
            get { return GroupInfoHelper.IsPayed(_privilege); }
        }
        /// <summary>
        /// 允许手动创建组网ID？
        /// </summary>
        public bool CanCreateGWID
        {
            get { return GroupInfoHelper.IsGwRegable(_privilege); }
        }
        /// <summary>
        /// 允许WOC
        /// </summary>
        public bool CanWOC 
        {
            get { return GroupInfoHelper.IsWoc(_privilege); }
        }
        /// <summary>
        /// 网络接入权限是受限的
        /// </summary>
        public bool CanFullApp 
        {
            // The value is exactly IsAppRestricted(_privilege), so true means the check for
            // restricted access held, as the summary states.
            get { return GroupInfoHelper.IsAppRestricted(_privilege); }
        }
        /// <summary>
        /// 允许窗口过滤
        /// </summary>
        public bool CanFilter 
        {
            get { return GroupInfoHelper.IsFilterable(_privilege); }
        }
        public bool CanNat 
        {
            get { return GroupInfoHelper.IsGwNatable(_privilege); }
        }
        /// <summary>
        /// 允许V2V
        /// </summary>
        public bool CanV2v
        {
            get { return GroupInfoHelper.IsV2vable(_privilege); }
        }
        /// <summary>
        /// 允许RDP加速
        /// </summary>
        public bool CanV2vTask
        {
            get { return GroupInfoHelper.IsV2vTaskable(_privilege); }
        }
        /// <summary>
        /// 允许IM
        /// </summary>
        public bool CanChat
        {
            get { return GroupInfoHelper.IsIMable(_privilege); }
        }
        /// <summary>
        /// 允许VNC
        /// </summary>
        public bool CanVnc
        {
            get { return GroupInfoHelper.IsVncable(_privilege); }
        }
        /// <summary>
        /// 允许使用防火墙
        /// </summary>
        public bool CanFirewall
        {
            get { return GroupInfoHelper.IsFirewallable(_privilege); }
        }
        /// <summary>
        /// 允许管理？
        /// </summary>
        public bool CanAdmin
        {
            get { return GroupInfoHelper.IsCenterControllable(_privilege); }
        }
        #endregion

        public Group()
        {
            // Members starts as an empty collection, so it is non-null unless a caller assigns
            // null.
            Members = new MemberCollection();
        }
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Raises nothing when there are no subscribers; otherwise it sends the named property
        /// first, then "Self".
        /// </summary>
        internal void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
                PropertyChanged(this, new PropertyChangedEventArgs("Self"));
            }
        }

        #endregion

        /// <summary>
        /// _privilege is stored before the notifying setters run, so handlers fired by MaxUserCount
        /// and the later ones already read the new permission flags through Self.
        /// </summary>
        public void UpdateGroupInfo(GroupInfo info)
        {
            this.Name = info.Name;
            this._uin = info.Uin;
            this._privilege = info.Privilege;
            this.MaxUserCount = info.MaxUsers;
            this.CurrentUserCount = info.CurrentUsers;
            // Both times pass through TimeHelper.v2vTimeToSysTime before the change check, so the
            // comparison is made on converted values.
            this.StartTime = TimeHelper.v2vTimeToSysTime(info.StartTime);
            this.StopTime = TimeHelper.v2vTimeToSysTime(info.StopTime);
            this.Email = info.AdminEmail;
            this.Introduction = info.AdminIntro;
            this.AdminID = info.AdminId;
        }

        public override string ToString()
        {
            // Returns null until Name is set directly or by UpdateGroupInfo.
            return this.Name;
        }
    }
}
