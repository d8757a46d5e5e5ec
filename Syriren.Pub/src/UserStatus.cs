namespace Syriren
{
    /// <summary>
    /// 用于标识客户端的当前用户状态
    /// </summary>
    public enum UserStatus
    {
        /// <summary>
        /// 未登录
        /// </summary>
        UnLogin,
        /// <summary>
        /// 正在登录中..
        /// </summary>
        Loginning,
        /// <summary>
        /// 管理状态
        /// </summary>
        Manage,
        /// <summary>
        /// 正在注销中..
        /// </summary>
        Logouting
    }
}
