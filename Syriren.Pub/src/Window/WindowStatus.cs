/*
 * Declares seven window states covering open, closing, hiding, hidden and active conditions,
 * numbered 0 to 6.
 */
namespace Syriren.Window
{
    public enum WindowStatus
    {
        IsOpen,
        IsClosing,
        IsHiding,
        IsHide,
        IsActive,
        ChildIsActive,
        IsNoActive,
    }
}
