/*
 * Declares two callback delegates, one taking a password string and one taking a peer as object.
 */
using System.Windows.Controls;
using Syriren.FileSystem;

namespace Syriren.FileSystem
{
    public delegate void GetV2vPeerPrivatePasswdCallback(string passwd);
    public delegate void GetV2vPeerCallback(object peer);

}
