/*
 * Holds the shared constant tables for the V2V file-transfer layer: byte codes for a file
 * transfer's state, ushort codes for a send task's state, and general values in CONSTS. CONSTS
 * covers existing-file handling, the name length limit, default ports, upload kinds, uint error
 * codes, progress texts and Windows network constants. All the members are compile-time constants.
 * The only method is getErrorDescription, which returns the same fixed text for any code.
 */
using System;

namespace Syriren.Domain.V2v2
{
    /// <summary>
    /// 文件传输的状态
    /// </summary>
    public sealed class FILE_TRANS_STATUS
    {
        public const byte FILE_TRANS_STATUS_INIT = 1;
        public const byte FILE_TRANS_STATUS_TRASFERRING = 2;
        public const byte FILE_TRANS_STATUS_FINISHED = 3;
        public const byte FILE_TRANS_STATUS_TRY_RESEND = 4;
        public const byte FILE_TRANS_STATUS_PAUSED = 6;
        /// <summary>
        /// NONE sits at 254, far above the 1–6 values, so it never matches a real transfer state.
        /// </summary>
        public const byte FILE_TRANS_STATUS_NONE = 254; //避免冲突 ALSTATE_NONE 0 


    }
    /// <summary>
    /// 定义一个发送任务的状态
    /// <para>Pending 未开始</para>
    /// <para>Scheduling 开始尝试连接对方</para>
    /// <para>Transferring 连接上开始传输</para>
    /// <para>Completed 任务结束，成功或者失败</para>
    /// </summary>
    public sealed class SEND_TASK_STATUS
    {
        /// <summary>
        /// 开始
        /// </summary>
        public const ushort SEND_TASK_STATUS_START = 1;
        /// <summary>
        /// 暂停
        /// </summary>
        public const ushort SEND_TASK_STATUS_PAUSED = 2;
        /// <summary>
        /// 未开始
        /// </summary>
        public const ushort SEND_TASK_STATUS_PENDING = 3;
        /// <summary>
        /// 开始尝试连接对方
        /// </summary>
        public const ushort SEND_TASK_STATUS_SCHEDULEING = 4;
        /// <summary>
        /// 任务结束，成功或者失败
        /// </summary>
        public const ushort SEND_TASK_STATUS_COMPLETED = 5;
        /// <summary>
        /// NOT_EXISTED is 0xFFFF, the largest ushort, outside the 1–5 range of the real task
        /// states, so a lookup that finds no task can return it without clashing.
        /// </summary>
        public const ushort SEND_TASK_STATUS_NOT_EXISTED = 0xFFFF;
    }

    /// <summary>
    /// CONSTS is a plain holder of constants and one static method; it keeps no state.
    /// </summary>
    public class CONSTS
    {
        /// <summary>
        /// These two byte values choose how an already existing target file is treated: keep using
        /// it or overwrite it.
        /// </summary>
        public const byte USE_EXIST_FILE = 1;
        public const byte COVER_EXIST_FILE = 2;

        /// <summary>
        /// Task names are limited to 64 characters.
        /// </summary>
        public const int MAX_TASK_NAME_LENGTH = 64;

        /// <summary>
        /// HTTP服务器端口
        /// </summary>
        public const UInt16 V2V_HTTP_INT_PORT = 17070;
        /// <summary>
        /// TCP服务器端口
        /// </summary>
        public const UInt16 V2V_TCP_INT_PORT = 4518;

        /// <summary>
        /// Upload kinds are small byte values starting at 0.
        /// </summary>
        public const byte V2V_UPLOAD_TYPE_INCOMING = 0;
        public const byte V2V_UPLOAD_TYPE_TRUST = 1;
        public const byte V2V_UPLOAD_TYPE_IM = 2;
        
        //  ERROR CODE
        // 0xFD010001
        public const uint V2V_ERROR_CONNECTION_BROKEN = 0xFD010001;
        // 0xFD010002
        public const uint V2V_ERROR_TCP_SERVER_DOWN = 0xFD010002;
        // 0xFD010003
        public const uint V2V_ERROR_PEER_REFUSE = 0xFD010003;
        // 0xFD010004
        public const uint V2V_ERROR_INVALID_PACKET = 0xFD010004;
        // 0xFD010005
        public const uint V2V_ERROR_INVALID_PARAMETER = 0xFD010005;
        // 0xFD010006
        public const uint V2V_ERROR_PASSWORD = 0xFD010006;
        // 0xFD010007
        public const uint V2V_ERROR_SYSTEM_ERROR = 0xFD010007;
        // 0xFD010008
        public const uint V2V_ERROR_NO_PRIVILEGE = 0xFD010008;
        // 0xFD010009
        public const uint V2V_ERROR_SYRIREN_NETWORK_INAVILABLE = 0xFD010009;
        // 0xFD01000A
        public const uint V2V_ERROR_INIT_FILE_SEND = 0xFD01000A;
        // 0xFD01000B
        public const uint V2V_ERROR_DB = 0xFD01000B;
        // 0xFD01000C
        public const uint V2V_ERROR_FILE_TRANSFERRING = 0xFD01000C;
        // 0xFD01000D
        public const uint V2V_ERROR_EMPTY_FILE = 0xFD01000D;
        // 0xFD01000E
        public const uint V2V_ERROR_USER_CANCEL = 0xFD01000E;
        // 0xFD01000F
        public const uint V2V_ERROR_FILE_ALREADY_EXISTED = 0xFD01000F;
        // 0xFD010010
        public const uint V2V_ERROR_FILE_NOT_EXISTED = 0xFD010010;
        // 0xFD010011
        public const uint V2V_ERROR_USER_PAUSED = 0xFD010011;
        // 0xFD010012
        public const uint V2V_ERROR_OS_NOT_SUPPORT = 0xFD010012;
        // 0xFD010013
        public const uint V2V_ERROR_INVALID_FILE_PATH = 0xFD010013;
        //0xFD010014
        public const uint V2V_ERROR_FILENAME_DUPLICATE = 0xFD010014;
        //0xFD010015
        public const uint V2V_ERROR_FILE_OPERATION_FAILED = 0xFD010015;
        //0xFD010016
        public const uint V2V_ERROR_INDEX_NOT_EXIST = 0xFD010016;
        /// <summary>
        /// 0xFD010017
        /// </summary>
        public const uint V2V_ERROR_NOT_SUPPORT = 0xFD010017; // 将来或者暂不支持的功能
        /// <summary>
        /// 0xFD010018
        /// </summary>
        public const uint V2V_ERROR_SEND_PACKET = 0xFD010018;

        /// <summary>
        /// 大于4GB, 因超过windows系统支持
        /// </summary>
        public const uint V2V_ERROR_FILE_TOO_LARGE = 0xFD010019;
        /// <summary>
        /// 没有好友，只有自己
        /// </summary>
        public const uint V2V_ERROR_NO_UI_EXIST = 0xFD01001a;
        /// <summary>
        /// 任务不可用
        /// </summary>
        public const uint V2V_ERROR_TASK_DISABLED = 0xFD01001B;
        /// <summary>
        /// Virtual Folder Not Exist
        /// </summary>
        public const uint V2V_ERROR_VFOLDER_NOT_EXIST = 0xFD01001c;

        /// <summary>
        /// The 0xFD01 error numbering steps by one from 0xFD010001, but it goes from 0xFD01001c
        /// straight to 0xFD01001E here.
        /// </summary>
        public const uint V2V_ERROR_TRANS_QUEUE_FULL = 0xFD01001E;//本端正在传输的回话太多，队列满，不用重试
        public const uint V2V_ERROR_PEER_TRANS_QUEUE_FULL = 0xFD01001F;//对方正在传输的回话太多，队列满，可以重试
        /// <summary>
        /// NOT_INITED lies outside the 0xFD01xxxx block used by every other V2V error code, so a
        /// range check on that prefix will not catch it.
        /// </summary>
        public const uint V2V_ERROR_NOT_INITED = 0xF0001001;


        /// <summary>
        /// These are exact display texts, and their case differs ("Initializing" and "Paused" are
        /// capitalised, the rest are not). A C# == string comparison is ordinal and case-sensitive,
        /// so any matching must use the exact text.
        /// </summary>
        public const string PROGRESS_STATUS_INIT        = "Initializing"; /* 正在初始化 */
        public const string PROGRESS_STATUS_CHECKING_FILE = "checking file";
        public const string PROGRESS_STATUS_NEG_PEER    = "negotiate peer"; /* 正在协商对方 */
        public const string PROGRESS_STATUS_DLING_METADATA      = "downloading metadata"; /* 正在下载meta文件 */
        public const string PROGRESS_STATUS_DLING       = "downloading"; /* 正在下载 */
        public const string PROGRESS_STATUS_FINISHED    = "finished"; /* 下载已经完成 */
        public const string PROGRESS_STATUS_SEEDING     = "seeding"; /* 除了下载已经完成，还允许上传 */
        public const string PROGRESS_STATUS_ALLOCATING  = "allocating"; /* 正在分配区块 */
        public const string PROGRESS_STATUS_PAUSED      = "Paused"; /* 暂停 */



        #region Windows Net Operation Constant
        /// <summary>
        /// The RESOURCE_ values are named after the Windows network-resource scope flags.
        /// </summary>
        public const uint RESOURCE_CONNECTED = 0x00000001;
        public const uint RESOURCE_GLOBALNET = 0x00000002;
        public const uint RESOURCE_REMEMBERED = 0x00000003;

        /// <summary>
        /// These error values carry the names of Windows network and logon error codes, so that
        /// results from Windows network calls can be compared by name.
        /// </summary>
        public const uint ERROR_ACCESS_DENIED = 5;
        public const uint ERROR_ALREADY_ASSIGNED = 85;
        public const uint ERROR_BAD_DEV_TYPE = 66;
        public const uint ERROR_BAD_DEVICE = 1200;
        public const uint ERROR_BAD_NET_NAME = 67;
        public const uint ERROR_BAD_PROVIDER = 1204;
        public const uint ERROR_BAD_PROFILE = 1206;
        public const uint ERROR_BUSY = 170;
        public const uint ERROR_CANCELLED = 1223;
        public const uint ERROR_CANNOT_OPEN_PROFILE = 1205;
        public const uint ERROR_DEVICE_ALREADY_REMEMBERED = 1202;
        public const uint ERROR_EXTENDED_ERROR = 1208;
        public const uint ERROR_INVALID_PASSWORD = 86;
        public const uint ERROR_NO_NET_OR_BAD_PATH = 1203;
        public const uint ERROR_NO_NETWORK = 1222;
        public const uint ERROR_SESSION_CREDENTIAL_CONFLICT = 1219;
        public const uint ERROR_LOGON_FAILURE = 1326;
        public const uint ERROR_CONNECTED_OTHER_PASSWORD = 2108;
        public const uint ERROR_CONNECTED_OTHER_PASSWORD_DEFAULT = 2109;
        public const uint ERROR_BAD_USERNAME = 2202;
        public const uint ERROR_NOT_CONNECTED = 2250;
        public const uint ERROR_OPEN_FILES = 2401;
        public const uint ERROR_ACTIVE_CONNECTIONS = 2402;
        public const uint ERROR_DEVICE_IN_USE = 2404;
        #endregion
        /// <summary>
        /// The ErrorCode argument is not read, so "Unknow Error" is returned for every code,
        /// including the V2V codes above.
        /// </summary>
        public static string getErrorDescription(uint ErrorCode)
        {
            return "Unknow Error";
        }
    }

}
