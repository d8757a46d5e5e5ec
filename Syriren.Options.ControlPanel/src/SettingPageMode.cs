namespace Syriren.Options.ControlPanel
{
    /// <summary>
    /// Tells a page whether it sits inside the main window or is its own window.
    /// </summary>
    public enum SettingPageMode
    {
        Embedded,    // In MainWindow
        StandAlone,  // Self is a window
    }
}
