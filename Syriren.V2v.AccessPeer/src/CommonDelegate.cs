/*
 * Delegate types for callbacks receiving a string, or a Peer plus a UInt32 result.
 */
using System;

namespace Syriren.V2v.AccessPeer
{
    public delegate void DoWorkWithString(String str);

    public delegate void PeerInitCallback(Peer peer, UInt32 ret);

    public delegate void GetV2vPeerPrivatePasswdCallback(String passwd);
}
