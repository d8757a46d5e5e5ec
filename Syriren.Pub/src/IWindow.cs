/*
 * Contract for an object that exposes a WindowInfo property that can be read and set.
 */
using System.Windows.Browser;
using System.Windows.Controls;
using Syriren.Window;

namespace Syriren
{
    public interface IWindow
    {
        WindowInfo WindowInfo { get; set; }
    }
}
