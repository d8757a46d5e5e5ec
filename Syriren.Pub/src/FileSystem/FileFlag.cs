using System;

namespace Syriren.FileSystem
{
    /// <summary>
    /// Low 16 bits hold file attribute or drive type values, and the high 16 bits hold a separate
    /// folder flag reached through GetV2vFlag and SetV2vFlag.
    /// </summary>
    public class FileFlag
    {
        public static readonly UInt32 ARCHIVE = 0x00000020;
        public static readonly UInt32 COMPRESSED = 0x00000800;
        public static readonly UInt32 DEVICE = 0x00000040;
        public static readonly UInt32 DIRECTORY = 0x00000010;
        public static readonly UInt32 ENCRYPTED = 0x00004000;
        public static readonly UInt32 HIDDEN = 0x00000002;
        public static readonly UInt32 NORMAL = 0x00000080;
        public static readonly UInt32 NOT_CONTENT_INDEXED = 0x00002000;
        public static readonly UInt32 OFFLINE = 0x00001000;
        public static readonly UInt32 READONLY = 0x00000001;
        public static readonly UInt32 REPARSE_POINT = 0x00000400;
        public static readonly UInt32 SPARSE_FILE = 0x00000200;
        public static readonly UInt32 SYSTEM = 0x00000004;
        public static readonly UInt32 TEMPORARY = 0x00000100;
        public static readonly UInt32 VIRTUAL = 0x00010000;

        /// <summary>
        /// Drive type codes are plain enumerated values, not bits, so compare them with == and
        /// never test them with a mask.
        /// </summary>
        public const UInt32 DRIVE_UNKNOWN = 0;  //The drive type cannot be determined. 
        public const UInt32 DRIVE_NO_ROOT_DIR = 1;  //The root path is invalid; for example, there is no volume mounted at the specified path.
        public const UInt32 DRIVE_REMOVABLE = 2;  //The drive has removable media; for example, a floppy drive, thumb drive, or flash card reader.
        public const UInt32 DRIVE_FIXED = 3;  //The drive has fixed media; for example, a hard disk drive or flash drive.
        public const UInt32 DRIVE_REMOTE = 4;  //The drive is a remote (network) drive.
        public const UInt32 DRIVE_CDROM = 5;  //The drive is a CD-ROM drive
        public static readonly UInt32 DRIVE = 8;
        public static readonly UInt32 COMPUTER = 0x8000;
        public const UInt32 DRIVE_RAMDISK = 6;  //The drive is a RAM disk.

        /// <summary>
        /// These values live in the upper half of the word, so they are compared against GetV2vFlag
        /// and never against the raw value.
        /// </summary>
        public const UInt32 FLAG_V2V_VIRTURL_FOLDER = 10;
        public const UInt32 FLAG_V2V_SHARE_ROOT = 11;
        public const UInt32 FLAG_V2V_PUBLISH_ROOT = 12;

        public static bool IsVFolder(uint value)
        {
            return GetV2vFlag(value) == FLAG_V2V_VIRTURL_FOLDER;
        }
        public static bool IsShareRoot(uint value)
        {
            return GetV2vFlag(value) == FLAG_V2V_SHARE_ROOT;
        }

        public static bool IsPublishRoot(uint value)
        {
            return GetV2vFlag(value) == FLAG_V2V_PUBLISH_ROOT;
        }

        public static void SetV2vFlag(ref uint input, UInt32 flag)
        {
            // Replaces only the upper half and keeps the low 16 bits, so input 0x00000010 with
            // flag 11 gives 0x000B0010; flag bits above 0xFFFF are shifted out.
            input = (flag << 16) | (input&0xffff);
        }

        public static UInt32 GetV2vFlag(uint input)
        {
            // Returns only the upper 16 bits, so 0x000B0010 gives 11.
            return input >> 16;
        }
    }
}
