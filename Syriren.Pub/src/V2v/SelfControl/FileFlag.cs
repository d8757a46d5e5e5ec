/*
 * Named numeric constants for file-entry attributes and drive kinds, kept as fields of a class
 * rather than an enum, so they are plain uint values.
 */
namespace Syriren.V2v.SelfControl
{
    // 文件类型标志
    public class FileFlag
    {
        /// <summary>
        /// Each value from here to COMPUTER is a distinct single bit, so they can be combined with
        /// OR and tested with AND.
        /// </summary>
        public static readonly uint ARCHIVE = 32u;
        public static readonly uint COMPRESSED = 2048u;
        public static readonly uint DEVICE = 64u;
        public static readonly uint DIRECTORY = 16u;
        public static readonly uint ENCRYPTED = 16384u;
        public static readonly uint HIDDEN = 2u;
        public static readonly uint NORMAL = 128u;
        public static readonly uint NOT_CONTENT_INDEXED = 8192u;
        public static readonly uint OFFLINE = 4096u;
        public static readonly uint READONLY = 1u;
        public static readonly uint REPARSE_POINT = 1024u;
        public static readonly uint SPARSE_FILE = 512u;
        public static readonly uint SYSTEM = 4u;
        public static readonly uint TEMPORARY = 256u;
        public static readonly uint VIRTUAL = 65536u;
        public static readonly uint DRIVE = 8u;
        public static readonly uint COMPUTER = 0x8000;

        /// <summary>
        /// Drive kinds are sequential codes, not bits: DRIVE_FIXED is 3, the same number as
        /// READONLY | HIDDEN.
        /// </summary>
        public const uint DRIVE_UNKNOWN = 0;
        public const uint DRIVE_NO_ROOT_DIR = 1;
        public const uint DRIVE_REMOVABLE = 2;
        public const uint DRIVE_FIXED = 3;
        public const uint DRIVE_REMOTE = 4;
        public const uint DRIVE_CDROM = 5;
        public const uint DRIVE_RAMDISK = 6;
    }
}
