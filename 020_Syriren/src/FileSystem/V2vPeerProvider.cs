using V2v2;
using System.Windows.Controls;
using V2vData2;
using Syriren.FileSystem;

namespace Syriren.FileSystem
{
    /// <summary>
    /// Callback types used by the peer provider; the peer itself is passed untyped as object.
    /// </summary>
    public delegate void GetV2vPeerPrivatePasswdCallback(string passwd);
    public delegate void GetV2vPeerCallback(object peer);

}
