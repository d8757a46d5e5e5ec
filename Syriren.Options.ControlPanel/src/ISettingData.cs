/*
 * Implementers compare themselves against another instance, passed only as object, to report
 * changes.
 */
namespace Syriren.Options.ControlPanel
{
    /// <summary>
    /// 用于判断配置对话框里的某一组参数是否发生了变化
    /// </summary>
    public interface ISettingData
    {
        bool HasChanged(object other);
    }
}
