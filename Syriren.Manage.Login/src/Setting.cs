/*
 * Holds two string constants so every caller uses the same spelling for these setting names.
 */
namespace Syriren.Manage.Login
{
    public class Setting
    {
        public const string IsFirstRunName = "IsFirstRun";

        public const string SyrirenAuthPassName = "SyrirenAuthPass";
    }
}
