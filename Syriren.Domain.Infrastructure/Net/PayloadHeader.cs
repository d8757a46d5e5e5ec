using System;

namespace Syriren.Net
{
    /// <summary>
    /// 存储会话层payload的头信息
    /// </summary>
    public class PayloadHeader : ISyncHeader
    {
        /// <summary>
        /// Every payload starts with a fixed 48-byte header, and the body begins at offset +
        /// LENGTH.
        /// </summary>
        public const UInt16 LENGTH = 48;
        public const UInt16 CRC_LEN = 4;
        public const UInt16 RESERVED_LEN = 22;

        public UInt16 type;
        public UInt16 eventIndex;
        public UInt32 sdkIndex;
        public UInt32 coreIndex;
        //v2 用作client和service在auth的时候作为index
        public UInt16 sessIndex;
        public UInt16 uiIndex;
        public UInt32 retVal;

        /// <summary>
        /// The body length is limited to 65535 bytes.
        /// </summary>
        public UInt16 dataLength;

        #region ISyncHeader Members
        public uint getUiIndex()
        {
            return uiIndex;
        }

        public uint getSessIndex()
        {
            return sessIndex;
        }

        public uint getRetValue()
        {
            return retVal;
        }

        public ushort getDataLength()
        {
            return dataLength;
        }
        #endregion
    }

    /// <summary>What a synchronous caller needs of a reply header.</summary>
    public interface ISyncHeader
    {
        uint getUiIndex();
        uint getSessIndex();
        uint getRetValue();
        ushort getDataLength();
    }
}
