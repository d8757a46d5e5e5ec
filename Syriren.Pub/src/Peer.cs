namespace Syriren
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Plain data record with no logic; every member is freely settable and nothing is checked on
    /// assignment.
    /// </summary>
    public class Peer
    {
        public string id { get; set; }

        public String ip { get; set; }

        public String vip { get; set; }

        public long uin { get; set; }

        public String alias { get; set; }

        public long guin { get; set; }

        public long startT { get; set; }

        public long stopT { get; set; }

        public int cType { get; set; }

        public int maxSub { get; set; }

        public int curSub { get; set; }

        public int privilege { get; set; }

        public String email { get; set; }

        public String intro { get; set; }

        public bool online { get; set; }

        public bool deleted { get; set; }

        public int filterType { get; set; }

        public int lastTime { get; set; }

        public long activeTime { get; set; }

        public int os { get; set; }

        public int version { get; set; }

        public bool active { get; set; }

        public String nat { get; set; }

        public int sn { get; set; }

        public DateTime updateTime { get; set; }


        /// <summary>
        /// None of the three lists is created here, so each stays null until a caller assigns one.
        /// </summary>
        public List<long> friends { get; set; }

        public List<long> blacks { get; set; }

        public List<long> partners { get; set; }
    }
}
