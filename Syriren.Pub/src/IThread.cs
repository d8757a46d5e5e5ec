/*
 * Lets an implementer be handed the UI thread and its Dispatcher, both settable, for work that
 * must run on that thread.
 */
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

namespace Syriren
{
    /// <summary>
    /// 该Interface表示可以使用多线程运算的类。
    /// Thread表示UIThread
    /// </summary>
    public interface IThread
    {
        Thread UIThread { get; set; }
        Dispatcher UIDispatcher { get; set; }
    }
}
