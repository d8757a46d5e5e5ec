/*
 * Reports whether a folder entry's attribute bits include the directory flag.
 */
using Syriren.Domain.Coree;
namespace Syriren.FileSystem
{
    public static class EnumFolderAttrExtensions
    {
        public static bool IsDir(this ENUM_FOLDER_ATTR attr)
        {
            return (attr.Attr & FileFlag.DIRECTORY) != 0;
        }
    }
}
