/*
 * Contract for reading a file's size, which is passed to a GetFileSizeCallBack instead of being
 * returned.
 */
namespace Syriren.FileSystem
{
    public interface IFileSizeProvider
    {
        void GetFileSize(string file, GetFileSizeCallBack callback);
    }
}
