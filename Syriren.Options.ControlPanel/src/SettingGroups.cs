/*
 * Identifies each settings group; ConnectStatus reports ConnectStatus as its ID. Values are
 * implicit, so reordering the members renumbers them.
 */
namespace Syriren.Options.ControlPanel
{
    public enum SettingGroups
    {
        RemoteAccess,
        LogLevel,
        EncryptArithmetic,
        GatewayMode,
        ServiceAccount,
        ConnectStatus,
        UDPPortRange,
        NATPortMap,
        TCPRelayOnly,
        V2vBasic,
        V2vShare,
        V2vTask,
        V2vP2P,
        LoginPassword,
    }
}
