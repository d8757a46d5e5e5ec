/*
 * Holds one member's state, copied from a UserInfo record, and notifies listeners when it changes
 * so UI bindings stay current. UpdateUserInfo copies each field through the property setters. A
 * setter that receives a new value raises PropertyChanged for its own name and then for "Self", so
 * a binding to the whole object also refreshes. StartTime and StopTime are read through the owning
 * Group's time window, so Group has to be assigned before they are read. Members sort online
 * first, then by the display name from GetMemberName, which prefers Alias, then ID, then IP, then
 * Uin.
 */
using System;
using System.ComponentModel;

namespace Syriren.Obravo {
    public class Member : INotifyPropertyChanged, IComparable<Member>, IComparable {
        private uint _uin;
        private string _id;
        private string _ip;
        private MemberType _type;
        private uint _groupUin;
        /// <summary>
        /// Privilege bit set read by the Can* properties. It is written only in UpdateUserInfo and
        /// has no property, so changes to it raise no notification.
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
        private string _nickName;
        private DateTime _lastTime;
        private bool _online;

        /// <summary>
        /// Returns the instance itself. RaisePropertyChanged reports a change on "Self" after every
        /// property change, so a binding that targets the whole member re-evaluates.
        /// </summary>
        public Member Self {
            get {
                return this;
            }
        }
        public uint Uin {
            get {
                return _uin;
            }
            // Unlike most other setters here, this one raises no PropertyChanged, so bindings to
            // Uin do not refresh when it is reassigned.
            set {
                _uin = value;
            }
        }
        public string IP {
            get {
                return _ip;
            }
            set {
                if (_ip != value) {
                    _ip = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("IP"));
                }
            }
        }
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
        public string Alias {
            get {
                return _alias;
            }
            set {
                if (_alias != value) {
                    _alias = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Alias"));
                }
            }
        }
        public string NickName {
            get {
                return _nickName;
            }
            set {
                if (_nickName != value) {
                    _nickName = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("NickName"));
                }
            }
        }
        public bool Online {
            get {
                return this._online;
            }
            set {
                if (this._online != value) {
                    this._online = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Online"));
                }
            }
        }
        public MemberType Type {
            get {
                return _type;
            }
            internal set {
                if (this._type != value) {
                    this._type = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Type"));
                }
            }
        }
        public MemberState State {
            get {
                return _state;
            }
            internal set {
                if (this._state != value) {
                    this._state = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("State"));
                }
            }
        }
        public uint GroupUin {
            get {
                return this._groupUin;
            }
            set {
                if (this._groupUin != value) {
                    _groupUin = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("GroupUin"));
                }
            }
        }
        public DateTime StartTime {
            get {
                // Clamps to the group window: a stored time outside Group.StartTime to
                // Group.StopTime is replaced by the group's start. If the group runs from hour 10
                // to hour 20, a stored hour 15 is returned as is and a stored hour 5 gives hour
                // 10. Reading this while Group is unset throws a NullReferenceException.
                return _startTime >= this.Group.StartTime && _startTime <= this.Group.StopTime ? _startTime : this.Group.StartTime;
            }
            internal set {
                if (_startTime != value) {
                    _startTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StartTime"));
                }
            }
        }
        public DateTime StopTime {
            get {
                // Uses the same clamp as StartTime, but an out-of-window value falls back to the
                // group's stop time. Against a window from hour 10 to hour 20, a stored hour 25
                // returns hour 20.
                return _stopTime >= this.Group.StartTime && _stopTime <= this.Group.StopTime ? _stopTime : this.Group.StopTime;
            }
            internal set {
                if (_stopTime != value) {
                    _stopTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("StopTime"));
                }
            }
        }
        public byte SubNetSize {
            get {
                return _subsize;
            }
            internal set {
                if (this._subsize != value) {
                    this._subsize = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("SubNetSize"));
                }
            }
        }
        public byte ValidSubNetSize {
            get {
                return _validSubsize;
            }
            internal set {
                if (this._validSubsize != value) {
                    this._validSubsize = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("ValidSubNetSize"));
                }
            }
        }
        public string Introduction {
            get {
                return this._intro;
            }
            internal set {
                if (this._intro != value) {
                    this._intro = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Introduction"));
                }
            }

        }
        public string Email {
            get {
                return this._email;
            }
            set {
                if (this._email != value) {
                    this._email = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("Email"));
                }
            }
        }
        public DateTime LastUpdateTime {
            get {
                return this._lastTime;
            }
            internal set {
                if (this._lastTime != value) {
                    this._lastTime = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs("LastUpdateTime"));
                }
            }
        }
        /// <summary>
        /// Owning group, assignable only inside the assembly. The StartTime and StopTime getters
        /// dereference it.
        /// </summary>
        public Group Group {
            get;
            internal set;
        }
        /// <summary>
        /// Each Can* flag is derived from _privilege by UserHelper.Privilege and is recomputed on
        /// every read. None of them raises PropertyChanged.
        /// </summary>
        public bool CanEditRset {
            get {
                return UserHelper.Privilege.CanEditRset(this._privilege);
            }
        }

        public bool CanEditFirewall {
            get {
                return UserHelper.Privilege.CanEditFirewall(this._privilege);
            }
        }
        public bool CanEditInfo {
            get {
                return UserHelper.Privilege.CanEditInfo(this._privilege);
            }
        }
        public bool CanEditSubnet {
            get {
                return UserHelper.Privilege.CanEditSubnet(this._privilege);
            }
        }
        public bool CanBindMac {
            get {
                return UserHelper.Privilege.CanBindMac(this._privilege);
            }
        }
        public Member() {
        }
        public Member(uint uin)
            : this() {
            this._uin = uin;
        }
        /// <summary>
        /// Copies a UserInfo snapshot into this member through the setters, so only fields whose
        /// values differ raise notifications. Uin, Alias and Online are not touched here, and
        /// _privilege and _trustLevel are written straight to the fields.
        /// </summary>
        public void UpdateUserInfo(UserInfo info) {
            this.ID = info._id;
            // The raw address is turned into text by Net.IPAddress.toString before it is assigned
            // to IP.
            this.IP = Net.IPAddress.toString(info._ip);
            this.Type = (MemberType)info._type;
            this.GroupUin = info._groupUin;
            this._privilege = info._privilege;
            this._trustLevel = info._trustLevel;
            this.SubNetSize = info._subsize;
            this.ValidSubNetSize = info._validSubsize;
            // Times arrive as second counts from TimeHelper.BaseTime and become local DateTime
            // values through TimeHelper.v2vTimeToSysTime.
            this.StartTime = TimeHelper.v2vTimeToSysTime(info._startTime);
            this.StopTime = TimeHelper.v2vTimeToSysTime(info._stopTime);
            this.State = (MemberState)info._state;
            this.Email = info._email;
            this.Introduction = info._intro;
            this.LastUpdateTime = TimeHelper.v2vTimeToSysTime(info._lastTime);
            this.NickName = info._nickName;
        }
        /// <summary>
        /// Forwards the change to subscribers, then raises a second event for "Self". The handler
        /// list is checked again between the two calls because a handler may unsubscribe during the
        /// first. If no handler remains, an error is logged instead of raising "Self".
        /// </summary>
        internal void RaisePropertyChanged(PropertyChangedEventArgs e) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, e);
                if (this.PropertyChanged != null) {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Self"));
                } else {
                    Syriren.Log.LogHelper.Log("PropertyChanged hander set PropertyChanged to null?", Log.LogType.ERROR);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Online members sort before offline ones: the method returns -1 when only this member is
        /// online and 1 when only the other is. Members with the same Online state are ordered by a
        /// culture-aware comparison of their GetMemberName strings.
        /// </summary>
        public int CompareTo(Member other) {
            if (this.Online == other.Online) {
                return GetMemberName(this).CompareTo(GetMemberName(other));
            } else {
                return this.Online ? -1 : 1;
            }
        }

        public override string ToString() {
            return ID;
        }

        /// <summary>
        /// Display name fallback chain: Alias, then ID, then IP, then Uin as a decimal string, so a
        /// member with only Uin 42 set yields "42". A null member is logged and gives an empty
        /// string. Tools.GetMemberName uses a different chain based on NickName.
        /// </summary>
        public static string GetMemberName(Member member) {
            if (member == null) {
                Syriren.Log.LogHelper.Log("GetMemberName: member is null", Syriren.Log.LogType.INTERNAL);
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(member.Alias))
                return member.Alias;

            if (!string.IsNullOrEmpty(member.ID))
                return member.ID;

            if (!string.IsNullOrEmpty(member.IP))
                return member.IP;

            return member.Uin.ToString();
        }

        #region IComparable 成员

        /// <summary>
        /// Non-generic path used when sorting untyped lists. obj is cast with "as", so any
        /// non-Member argument reaches the typed CompareTo as null.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo(obj as Member);
        }

        #endregion
    }
}
