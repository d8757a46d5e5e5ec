namespace Syriren.Controls.OpenFileDialog
{
    /// <summary>
    /// What SyrirenOpenFileDialog lets its user choose: one folder, one item, any files and folders, or (Custom) any
    /// files and folders whose sizes the FileSizeProvider tells.
    /// </summary>
    public enum SelectMode
    {
        SelectFolder,
        SelectOne,
        SelectFileAndFolder,
        Custom,
        /// <summary>The control panel's name (018 V2vBasic) for SelectFolder.</summary>
        Folder = SelectFolder
    }
}
