/*
 * Contract for listing a folder or the root, with results passed to a GetFilesCallback instead of
 * being returned.
 */
namespace Syriren.FileSystem
{
    public interface IFileSystemDataProvider
    {
        void GetFiles(string folder, GetFilesCallback callback);
        void GetRoot(GetFilesCallback callback);
    }
}
