namespace Syriren.V2v.SelfControl
{
    public class AppSettingType
    {
        /// <summary>
        /// Settings key names; changing one means values stored under the old name are no longer
        /// found.
        /// </summary>
        public const string SessionIndex = "SelfControl_sessionIndex";
        public const string ViewStatusSIndex = "ViewStatus_sessionIndex";
        public const string resource2UserPass = "SelfControl_resource2UserPass";
    }
}
