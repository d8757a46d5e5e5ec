/*
 * Holds process-wide static data: lookup tables of Peer and Group objects keyed by a long id, the
 * current user's MyInfo, and a string-keyed table of earlier logins' MyInfo objects.
 */
using System;
using System.Collections.Generic;

namespace Syriren
{
    public class Cache//缓存数据用
    {
        public static Dictionary<long, Peer> Peers = new Dictionary<long, Peer>();
        public static Dictionary<long, Group> Groups = new Dictionary<long, Group>();
        public static MyInfo myInfo = new MyInfo();//用户信息
        /// <summary>
        /// Has no initializer, so it stays null until assigned and must be set before any read or
        /// add.
        /// </summary>
        public static  Dictionary<string, MyInfo> Logins;//之前登陆用户对象缓存
    }

    public class MyInfo//用户信息
    {
        public long uin;
        public string id;
        public string password;
        public bool savePs;
        public bool autoLogin;
        public int times;
        public UserStatus state = UserStatus.UnLogin;
        public DateTime loginT;
    }
}
