using System.Windows.Controls;

namespace Syriren.Controls
{
    /// <summary>
    /// The program's dialog window: a ChildWindow (Title, Content, DialogResult, OverlayBrush, Show, Close, Closed)
    /// that the login prompt (015) and the V2v dialogs (025, 026) derive from or host their pages in.
    /// </summary>
    public class SyrirenChildWindow : ChildWindow
    {
    }
}
