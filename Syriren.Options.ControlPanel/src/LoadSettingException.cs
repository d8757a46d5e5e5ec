/*
 * Records which settings group failed to load, and extends the base Syriren.LoadSettingException
 * of the same simple name.
 */
using System;

namespace Syriren.Options.ControlPanel
{
    public class LoadSettingException : Syriren.LoadSettingException
    {        
        public SettingGroups SettingGroup
        {
            set;
            get;
        }

        public LoadSettingException(SettingGroups sg)
        {
            this.SettingGroup = sg;
        }
    }
}
