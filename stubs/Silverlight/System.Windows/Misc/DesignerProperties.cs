// Silverlight stand-in: System.ComponentModel.DesignerProperties (System.Windows.dll). The program never runs in a
// design tool here, so IsInDesignTool is false.
namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
