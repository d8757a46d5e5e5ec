/*
 * Each settings page loads from and saves to the engine, reports success, and names its group.
 */
using System.Windows.Controls;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public interface ISettingGroup
    {
        bool Load(ICoreEngine engine);
        bool Save(ICoreEngine engine);

        SettingGroups ID { get; }
    }
}
