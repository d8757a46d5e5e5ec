namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// The file data the V2v modules' trees and dialogs list (030 Page, 025 WinUploadAs): this machine's drives and
    /// folders through the core engine of the signed-in user (SyrirenProxy.Login.CoreEngine), by 020's DataProvider,
    /// taken when it is first asked for data.
    /// </summary>
    public class DataHandler : FileSystem.IFileSystemDataProvider
    {
        private FileSystem.DataProvider _provider;

        private FileSystem.DataProvider Provider
        {
            get { return _provider ?? (_provider = new FileSystem.DataProvider(SyrirenProxy.Login.CoreEngine)); }
        }

        public void GetFiles(string folder, FileSystem.GetFilesCallback callback)
        {
            Provider.GetFiles(folder, callback);
        }

        public void GetRoot(FileSystem.GetFilesCallback callback)
        {
            Provider.GetRoot(callback);
        }
    }
}
