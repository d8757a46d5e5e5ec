using System;

namespace Syriren
{
    public partial class MsgBox
    {
        /// <summary>
        /// The form the modules call with optional and named arguments, e.g.
        /// MsgBox.Show(text, LogType.WARRING, 5000), MsgBox.Show(text, LogType.INFO, 0, "LogOutPending") or
        /// MsgBox.Show(text, typeLog: LogType.Log, delay: 2000, bind: "RecvStatusBrowse"). bind is the group: a
        /// message with the same bind joins the box already open. A delay of 0 or -1 keeps the box open.
        /// </summary>
        public static void Show(string message, Log.LogType typeLog = Log.LogType.Event, int delay = 2000, string bind = null)
        {
            Show(message, typeLog, delay, bind, null);
        }
    }
}
