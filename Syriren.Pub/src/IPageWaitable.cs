/*
 * A page implements PageWait to enter its waiting state and PageActive to leave it.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace Syriren
{
    /// <summary>
    /// 支持页面挂起操作
    /// </summary>
    public interface IPageWaitable
    {
        void PageWait();
        void PageActive();
    }
}
