/*
 * Its order differs from SettingGroups, so the numeric values of the two enums don't correspond.
 */
namespace Syriren.Options.ControlPanel
{
    public enum ControlPanelPosition
    {
        LogLevel,
        RemoteAccess,
        GatewayMode,
        ServiceAccount,
        ConnectStatus,
        UDPPortRange,
        NATPortMap,
        EncryptArithmetic,
        TCPRelayOnly,
        V2vBasic,
        V2vShare,
        V2vTask,
    }
}
