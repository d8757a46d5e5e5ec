namespace Syriren.Obravo
{
    #region 基础定义
    /// <summary>
    /// 用户在线状态
    /// </summary>
    public enum MemberState : byte
    {
        /// <summary>
        /// 在线
        /// </summary>
        Activity = 0,

        /// <summary>
        /// 离线
        /// </summary>
        Fallow = 1,

        /// <summary>
        /// 被删除
        /// </summary>
        Deleted = 2,
    }

    /// <summary>
    /// 用户类型
    /// </summary>
    public enum MemberType : byte
    {
        /// <summary>
        /// 普通用户
        /// </summary>
        Normal = 0x02,
        /// <summary>
        /// 网关
        /// </summary>
        Gateway = 0x04
    }
    #endregion
}
