using System;

namespace Syriren.V2v.AccessPeer
{
    /// <summary>
    /// The views of the AccessPeer page that 022's menu opens: peers and their shares, transfers, own shares, history.
    /// </summary>
    public enum AccessPeerPosition
    {
        Home,
        Download,
        Share,
        Log
    }

    /// <summary>
    /// Direction of a transfer as this side sees it: a file this side sends is an upload.
    /// </summary>
    public enum TransferType
    {
        Upload,
        Download
    }

    /// <summary>
    /// A share folder is public (anyone may read) or private (read or write with the share password).
    /// </summary>
    public enum ShareType
    {
        Private,
        Public
    }

    /// <summary>
    /// Which choices WinReplace offers.
    /// </summary>
    public enum WinReplaceButton
    {
        ReplaceCancel,
        ReplaceRenameCancel
    }

    public enum WinReplaceResult
    {
        Replace,
        Rename,
        Cancel
    }

    /// <summary>
    /// WinDownloadAs opened to download to the default folder, or to save as into another one (the values of
    /// WinUploadDialogType).
    /// </summary>
    public enum WinDownloadDialogType
    {
        Download,
        SaveAs
    }

    /// <summary>
    /// The keys of Setting.
    /// </summary>
    public enum SettingKey
    {
        DoNotConfirmLogOut
    }

    public delegate void DelHistoryItemHandler(HistoryInfo info);

    /// <summary>
    /// Asks the user for a peer's password (private browse or upload) and hands it to the callback.
    /// </summary>
    public delegate void GetV2vPeerPrivatePasswdDelegate(string ip, bool privateOrUpload, Action<string> callback);

    public class PromptStringEventArgs : EventArgs
    {
        public string Value { get; private set; }

        public PromptStringEventArgs(string value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// The peer password cache of V2vPeerProvider beside the IV2vPeerProvider call.
    /// </summary>
    public interface IAdvancedV2vPeerProvider
    {
        void InvalidateCache(string host, bool privateOrUpload);
        void ValidPasswdCache(string host, string passwd, bool privateOrUpload);
        string GetCachePasswd(string ip, bool privateOrUpload);
        GetV2vPeerPrivatePasswdDelegate GetV2vPeerPrivatePasswd { get; set; }
    }
}

namespace Syriren.V2v
{
    /// <summary>
    /// The web server kind MediaPlayer would read a peer's media from.
    /// </summary>
    public enum WebServerType
    {
        Apache
    }
}
