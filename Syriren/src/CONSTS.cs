/*
 * Collects the file names of the assemblies the desktop loads on demand, plus three module name
 * strings. Page passes names such as DLL_Manage, DLL_Options, DLL_SCPageRoot, DLL_SendRecvFile and
 * DLL_AccessPeer to Syriren.LoadAssembly.Load together with a type name. AccessGatewayPage does
 * the same with DLL_AccessGw and DLL_SCPageRoot.
 */
namespace Syriren
{
    using System.Windows;

    /// <summary>
    /// 定义常量
    /// </summary>
    public class CONSTS
    {
        /// <summary>
        /// Each value is a bare file name with its extension and no folder, so renaming a deployed
        /// assembly means changing the matching constant here.
        /// </summary>
        public const string DLL_SWC = "System.Windows.Controls.dll";
        public const string DLL_SWCD = "System.Windows.Controls.Data.dll";
        public const string DLL_Pub1 = "Syriren.Pub1.dll";
        public const string DLL_Options = "Syriren.Options.dll";
        public const string DLL_MWC = "Microsoft.Windows.Controls.dll";
        public const string DLL_MWCD = "Microsoft.Windows.Controls.DataVisualization.dll";
        public const string DLL_Input = "Microsoft.Windows.Controls.Input.dll";
        public const string DLL_Json = "System.Json.dll";
        public const string DLL_AccessGw        = "Syriren.V2v.AccessGateway.dll";
        public const string DLL_V2V             = "Syriren.Domain.V2v.dll";
        public const string DLL_AccessGwLang    = "Syriren.V2v.AccessGateway.Lang.dll";
        public const string DLL_Infrastructure  = "Syriren.Domain.Infrastructure.dll";
        /// <summary>
        /// Each name ending in CN refers to a resources assembly that shares the stem of a Lang
        /// entry, as DLL_AccessGwLangCN does with DLL_AccessGwLang.
        /// </summary>
        public const string DLL_AccessGwLangCN  = "Syriren.V2v.AccessGateway.Lang.resources.dll";
        public const string DLL_SCCtrlFileTree  = "Syriren.V2v.SelfControl.FileTree.dll";
        public const string DLL_SCPageRoot      = "Syriren.V2v.SelfControl.PageRoot.dll";
        public const string DLL_SCLang          = "Syriren.V2vLang.dll";
        public const string DLL_SCPub           = "Syriren.V2v.SelfControl.Pub.dll";
        public const string DLL_SCLangCN        = "Syriren.V2vLang.resources.dll";
        public const string DLL_SCCtrlFileViewer = "Syriren.V2v.SelfControl.FileViewer.dll";
        public const string DLL_Manage          = "Syriren.Manage.dll";
        public const string DLL_SendRecvFile    = "Syriren.V2v.SendRecvFile.dll";
        public const string DLL_AccessPeer      = "Syriren.V2v.AccessPeer.dll";
        public const string DLL_ResourcesLang = "Syriren.Resources.Lang.dll";
        public const string DLL_ResourcesLangCN = "Syriren.Resources.Lang.Resources.dll";
        public const string DLL_OptionsLang = "Syriren.Options.Lang.dll";
        public const string DLL_OptionsLangCN = "Syriren.Options.Lang.resources.dll";

        /// <summary>
        /// Every member is const, so this empty public constructor carries no state and callers use
        /// the names through the type itself.
        /// </summary>
        public CONSTS()
        {
        }


        /// <summary>
        /// These module names are plain strings, kept apart from the ModuleName values that Page
        /// passes to Module.CheckEnable.
        /// </summary>
        public const string MODULE_app1 = "App1";
        public const string MODULE_app2 = "App2";
        public const string MODULE_app3 = "App3";
    }
}
