/*
 * Represents one group member as an object that WPF views can bind to. Lower-level user data
 * arrives through UpdateUserInfo, which sends most fields through the property setters. Every real
 * change then raises PropertyChanged for that property and then for Self. Start and stop times are
 * reported clamped to the owning Group's time range, and the edit permissions come from
 * UserHelper.Privilege, checked against the stored privilege value. Members sort with online ones
 * first and then by the name that Tools.GetMemberName gives them.
 */
using System;
using Syriren.Core;
using Syriren.Net;
using System.ComponentModel;
using Syriren.Log;

namespace Syriren{
    /// <summary>
    /// 成员类，实现组成员功能
    /// </summary>
    public class Member:INotifyPropertyChanged,IComparable<Member>,IComparable {
        /// <summary>
        /// Set only by the constructor or the internal Uin setter. UpdateUserInfo leaves it
        /// untouched, and changing it raises no notification.
        /// </summary>
        private uint _uin;
        private string _id;
        private string _ip;
        private MemberType _type;
        private uint _groupUin;
        /// <summary>
        /// UpdateUserInfo writes this straight into the field, so a change here raises no
        /// PropertyChanged, not even for the CanEdit properties that read it.
        /// </summary>
        private uint _privilege;
        private byte _trustLevel;
        private byte _subsize;
        private byte _validSubsize;
        private DateTime _startTime;
        private DateTime _stopTime;
        private MemberState _state;
        private string _email;
        private string _intro;
        private string _alias;
        private DateTime _lastTime;
        private Boolean _online;

        /// <summary>
        /// 成员属性结构的属性
        /// 后获得该属性，用以C#WPF通知绑定
        /// </summary>
        public Member Self {
            get {
                // Returning the instance itself lets a binding to Self re-evaluate the whole
                // member, because RaisePropertyChanged follows every change notice with one for
                // Self.
                return this;
            }
        }
        /// <summary>
        /// 成员的唯一标识
        /// </summary>
        public uint Uin {
            get {
                return _uin;
            }
            internal set {
                _uin = value;
            }
        }
        /// <summary>
        /// 成员IP
        /// </summary>
        public string IP {
            get {
                return _ip;
            }
            set {
                // Setters compare before assigning, so writing an equal value raises no
                // notification. UpdateUserInfo writes equal values on every refresh.
                if (_ip != value) {
                    _ip = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("IP"));
                }
            }
        }
        /// <summary>
        /// 成员ID
        /// </summary>
        public string ID {
            get {
                return _id;
            }
            set {
                if (_id != value) {
                    _id = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("ID"));
                }
            }
        }
        /// <summary>
        /// 成员别名，本机常用
        /// </summary>
        public String Alias {
            get {
                return _alias;
            }
            // Alias has a public setter and UpdateUserInfo does not touch it, so an alias set
            // locally survives refreshes from lower-level data.
            set {
                if (_alias != value) {
                    _alias = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Alias"));
                }
            }
        }
        /// <summary>
        /// 标识成员是否在线
        /// </summary>
        public Boolean Online {
            get {
                return _online;
            }
            // UpdateUserInfo does not set Online either, so it must be set from outside. CompareTo
            // orders members by it before comparing names.
            set {
                if (_online != value) {
                    _online = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Online"));
                }
            }
        }
        /// <summary>
        /// 成员是否创建者
        /// </summary>
        public MemberType Type {
            get {
                return _type;
            }
            internal set {
                if (_type != value) {
                    _type = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Type"));
                }
            }
        }
        /// <summary>
        /// 标识以成员在线通知是,是成员主动下线还是被踢
        /// </summary>
        public MemberState State {
            get {
                return _state;
            }
            internal set {
                if (_state != value) {
                    _state = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("State"));
                }
            }
        }
        /// <summary>
        /// 指示成员所属组
        /// </summary>
        public uint GroupUin {
            get {
                return _groupUin;
            }
            internal set {
                if (_groupUin != value) {
                    _groupUin = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("GroupUin"));
                }
            }
        }
        
        public DateTime StartTime {
            get {
                // A stored start inside the group's window is returned as is; otherwise the
                // group's start is returned. For a group running from T1 to T2, a stored start
                // before T1 or after T2 reads as T1. Group must be set before this is read, or the
                // getter throws NullReferenceException.
                return _startTime >= Group.StartTime && _startTime <= Group.StopTime ? _startTime : Group.StartTime;
            }
            internal set {
                // The comparison uses the raw stored value, not the clamped one the getter
                // reports, so a notification can fire even when the visible value stays the same.
                if (_startTime != value) {
                    _startTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StartTime"));
                }
            }
        }
        public DateTime StopTime {
            get {
                // Clamps the same way as StartTime: a stored stop outside the group's window reads
                // as the group's stop time. Both bounds are checked against the group, not against
                // this member's start.
                return _stopTime >= Group.StartTime && _stopTime <= Group.StopTime ? _stopTime : Group.StopTime;
            }
            internal set {
                if (_stopTime != value) {
                    _stopTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StopTime"));
                }
            }
        }
        public Byte SubNetSize {
            get {
                return _subsize;
            }
            internal set {
                if (_subsize != value) {
                    _subsize = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("SubNetSize"));
                }
            }
        }
        public Byte ValidSubNetSize {
            get {
                return _validSubsize;
            }
            internal set {
                if (_validSubsize != value) {
                    _validSubsize = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("ValidSubNetSize"));
                }
            }
        }
        public String Introduction {
            get {
                return _intro;
            }
            internal set {
                if (_intro != value) {
                    _intro = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Introduction"));
                }
            }
        }
        public String Email {
            get {
                return _email;
            }
            internal set {
                if (_email != value) {
                    _email = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Email"));
                }
            }
        }
        public DateTime LastUpdateTime {
            get {
                return _lastTime;
            }
            internal set {
                if (_lastTime != value) {
                    _lastTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("LastUpdateTime"));
                }
            }
        }
        /// <summary>
        /// 成员所属的组
        /// </summary>
        public Group Group {
            // StartTime and StopTime dereference this, so it has to be assigned before either is
            // read. Neither constructor nor UpdateUserInfo sets it.
            get;
            internal set;
        }
        /// <summary>
        /// 是否创建者或能编辑自定义路由
        /// </summary>
        public Boolean CanEditRset {
            get {
                // Each CanEdit property passes the stored privilege value to the matching
                // UserHelper.Privilege check and caches nothing, so it reflects the value from the
                // latest UpdateUserInfo.
                return UserHelper.Privilege.CanEditRset(_privilege);
           }
        }
        /// <summary>
        /// 是否创建者或能编辑防火墙
        /// </summary>
        public Boolean CanEditFirewall {
            get {
                return UserHelper.Privilege.CanEditFirewall(_privilege);
            }
        }
        /// <summary>
        /// 是否创建者或能编辑自己的信息
        /// </summary>
        public Boolean CanEditInfo {
            get {
                return UserHelper.Privilege.CanEditInfo(_privilege);
            }
        }
        /// <summary>
        /// 是否创建者或能编辑虚拟子网
        /// </summary>
        public Boolean CanEditSubnet {
            get {
                return UserHelper.Privilege.CanEditSubnet(_privilege);
            }
        }
        /// <summary>
        /// 是否创建者或能编辑绑定
        /// </summary>
        public Boolean CanBindMac {
            get {
                return UserHelper.Privilege.CanBindMac(_privilege);
            }
        }

        public Member() {
        }
        /// <summary>
        /// Sets only the identifier. Every other field keeps its default until UpdateUserInfo runs,
        /// and Group stays null.
        /// </summary>
        public Member(uint uin):this() {
            this._uin = uin;
        }

        /// <summary>
        /// 更新成员信息，通过参数传入的成员信息结构，通常是底层传过来的
        /// </summary>
        /// <param name="info"></param>
        internal void UpdateUserInfo(UserInfo info) {
            // Uin, Alias, Online and Group are not touched here. Fields that go through setters
            // raise notifications only for values that actually differ.
            this.ID = info._id;
            this.IP = info._ip.toString(); ;
            this.Type = (MemberType)info._type;
            this.GroupUin = info._groupUin;
            // Privilege and trust level skip the setters and are written to fields directly, so
            // they raise no notification.
            this._privilege = info._privilege;
            this._trustLevel = info._trustLevel;
            this.SubNetSize = info._subsize;
            this.ValidSubNetSize = info._validSubsize;
            // The three time fields arrive in the lower layer's format and are converted with
            // v2vTimeToSysTime before storing. StartTime and StopTime are stored raw, and the
            // clamping applies only when they are read.
            this.StartTime = info._startTime.v2vTimeToSysTime();
            this.StopTime = info._stopTime.v2vTimeToSysTime();
            this.State = (MemberState)info._state;
            this.Email = info._email;
            this.Introduction = info._intro;
            this.LastUpdateTime = info._lastTime.v2vTimeToSysTime();
        }

        internal void RaisePropertyChanged(PropertyChangedEventArgs e) {
            // Does nothing when no handler is attached. Otherwise each notice is followed by a
            // Self notice, so bindings to the whole object refresh too.
            if (PropertyChanged != null) {
                PropertyChanged(this, e);
                //通知Self更新
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("Self"));
                } else {
                    LogHelper.Log("PropertyChanged hander set PropertyChanged to null?", Syriren.Log.LogType.ERROR);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public int CompareTo(Member other) {
            // With equal online status, display names from Tools.GetMemberName are compared using
            // the current culture's string comparison. Otherwise the online member sorts first:
            // with this one online and the other offline the result is -1, and the reverse gives
            // 1.
            if (this.Online == other.Online) {
                return Tools.GetMemberName(this).CompareTo(Tools.GetMemberName(other));
            } else {
                return this.Online == true ? -1 : 1;
            }
        }

        public override string ToString() {
            // The ID is the text produced wherever the member is turned into a string.
            return this.ID;
        }
        public int CompareTo(object obj) {
            // A null or non-Member argument becomes null through as, and the typed CompareTo then
            // throws NullReferenceException when it reads other.Online.
            return this.CompareTo(obj as Member);
        }
    }
}
