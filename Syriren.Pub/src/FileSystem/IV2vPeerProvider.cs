/*
 * Contract that takes an IP and a bool flag and passes a password string to a callback.
 */
namespace Syriren.FileSystem
{
    public interface IV2vPeerProvider
    {
        void GetV2vPeerPasswd(string ip, bool privateOrUpload, GetV2vPeerPrivatePasswdCallback cb);
    }
}
