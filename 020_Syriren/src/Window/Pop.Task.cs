namespace Syriren.Window
{
    /// <summary>
    /// What the older task bar (PopTask, 002's TaskManager) reads on a window: the header's mouse
    /// helper, which it disables while the window is inactive, and the active flag, which is the
    /// window's WindowStatus.
    /// </summary>
    public partial class Pop
    {
        /// <summary>The header's drag/double-click helper, made in Create.</summary>
        public MouseEventHelper Mousehelper;

        public bool IsActive
        {
            get { return Base != null && Base.Status == WindowStatus.IsActive; }
            set { if (Base != null) Base.Status = value ? WindowStatus.IsActive : WindowStatus.IsNoActive; }
        }
    }
}
