/*
 * Plain data holders for the V2V file and peer messages: a peer entry, an upload request, a
 * received-file notice, a receive-file request and an upload response. They hold fields only, with
 * no packing or checks of their own, so any length or non-empty rule noted on them is kept by the
 * code that fills them.
 */
using System;
using System.Collections.Generic;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    public class AUTO_SENDING_PEER
    {
        public uint ip;
        public string id;
        public string desc;
        /// <summary>
        /// Strings start empty rather than null, and ip starts at 0.
        /// </summary>
        public AUTO_SENDING_PEER()
        {
            ip = 0;
            id = "";
            desc = "";
        }
    }

    public class UPLOAD_FILE_REQ
    {
        /// <summary>
        /// 必须填大于等于1字节
        /// </summary>
        public const int MIN_LENGTH = 16;
		
		/// <summary>
		/// Must not be empty.
		/// </summary>
		public string file; //非空
        public UInt64 size;
        //PEER lists
        public List<uint> peers;
        /// <summary>
        /// peers has no initializer, so it stays null until a caller sets it.
        /// </summary>
        public byte coverFlag = 0;
    }

    public class RECV_FILE
    {
        /// <summary>
        /// 必须填大于等于1字节
        /// </summary>
        public const int MIN_LENGTH = 10; 
		
		public string file; //非空
        public bool isAllow;
        public uint srcIp;
        public UInt16 srcPort;
    }

    public class RECV_FILE_REQ
    {
        /// <summary>
        /// 必须填大于等于1字节
        /// </summary>
        public const int MIN_LENGTH = 17;  
		
		public string file; //非空
        public uint selfIp;
        public uint peerIp;
        public UInt16 peerPort;
        public Int32 startTime;
	
    }

    //在服务器点击文件弹窗本机上传文件的时候。相当于在本机浏览器地址栏打的命令
    
    public class UPLOAD_RESP_CALLBACK
    {
        /// <summary>
        /// 必须填大于等于1字节
        /// </summary>
        public const int MIN_LENGTH = 10;
		
        public uint errCode;
        public string fileName;
        public string fullFileName;
    }
}
