namespace Syriren
{
    /// <summary>
    /// 模块名称
    /// </summary>
    public enum ModuleName
    {
        /// <summary>
        /// 模块未命名
        /// </summary>
        Null,

        /// <summary>
        /// 顶部菜单栏模块(TopMenu)
        /// </summary>
        TopMenu,

        /// <summary>
        /// 任务栏列模块(TaskColumn)
        /// </summary>
        TaskColumn,

        /// <summary>
        /// 端口映射模块(PortMap)
        /// </summary>
        PortMap,

        /// <summary>
        /// 访问网关模块(AccessGateway)
        /// </summary>
        AccessGateway,

        /// <summary>
        /// 访问网关发送文件(AgSendFile)
        /// </summary>
        AgSendFile,

        /// <summary>
        /// 本机控制台模块(SelfControl)
        /// </summary>
        SelfControl,

        /// <summary>
        /// 虚拟网络模块(Syriren)
        /// </summary>
        Syriren,

        /// <summary>
        /// P2P发送/接收文件模块(SendRecvFile)
        /// </summary>
        SendRecvFile,

        /// <summary>
        /// 访问对端服务 (AccessPeer)
        /// </summary>
        AccessPeer,

        /// <summary>
        /// 管理模块(Manage)
        /// </summary>
        Manage
    }  
}
