/*
 * Names the modes a control panel can run in, numbered from zero in declaration order.
 */
namespace Syriren.Options.ControlPanel
{
    public enum ControlPanelMode
    {
        All,
        Syriren,
        V2vAll,
        V2vBasic,
        V2vTask,
        V2v,
    }
}
