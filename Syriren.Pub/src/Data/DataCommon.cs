/*
 * Declares two enums naming a packet's transport kind and its sending status, implicitly numbered
 * from zero in declaration order.
 */
using System.Net;

namespace Syriren.Data
{
    public enum PacketType
    {
        HttpWebRequest,
        WebClient,
        Socket,
        Function,
        AjaxFunction,
        AjaxEval
    }

    public enum PacketStatus
    {
        Wait,
        Sending,
        Completed,
        ReSending,
        Cancel
    }
}
