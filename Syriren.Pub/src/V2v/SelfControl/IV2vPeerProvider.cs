/*
 * Asynchronously looks up a V2V peer by address, delivering it untyped through a callback.
 */
namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// 获得V2V对端的代理
    /// </summary>
    public interface IV2vPeerProvider
    {
        void GetV2vPeer(string ip, bool isPrivate, GetV2vPeerCallback cb);
    }

    public delegate void GetV2vPeerCallback(object peer);
}
