/*
 * Carries arguments and results for the gateway's BackgroundWorker handlers: value holds input or
 * output, and ret keeps 0xffffffff until a gateway call stores its code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

#region StringParam

namespace Syriren.V2v.AccessGateway
{
    public class StringParam
    {
        public string value;
        public uint ret = 0xffffffff;
    }
}

#endregion

#region AutoSendPeersParam

namespace Syriren.V2v.AccessGateway
{
    public class AutoSendPeersParam
    {
        public Syriren.Domain.V2v2.AUTO_SENDING_PEER[] value;
        public uint ret = 0xffffffff;
    }
}

#endregion
