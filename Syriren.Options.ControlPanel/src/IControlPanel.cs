using System;

namespace Syriren.Options.ControlPanel
{
    /// <summary>
    /// The control panel as its host sees it: Close is raised when the panel wants its window closed (OK after a
    /// successful save, or Cancel).
    /// </summary>
    public interface IControlPanel
    {
        event EventHandler Close;
    }
}
