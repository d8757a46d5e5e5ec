/*
 * Static entry points that each describe one loadable module by a name and the assembly files it
 * needs, then start it. Each method builds a fresh list and constructs a Syriren.Module with that
 * name, the list and isMain set to true. It then immediately calls Module.Run with the same name,
 * the caller's completion callback and a pop flag. The methods differ in name and assembly list,
 * and ModuleLanguage alone chooses part of its list from the current language and passes false for
 * the pop flag instead of a caller's hasPop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Browser;

namespace Syriren.Windows
{
    public class Api
    {
        /// <summary>
        /// 语言模块
        /// </summary>
        /// <param name="todo">这个语言相对另外的子模块来讲，一定要优先加载，语言子模块加载完后要执行的其它任务</param>
        public static void ModuleLanguage(EventHandler todo)
        {
            bool isMain = true;//可以运行程序时可以被主程序接管，在后面的代码中有调用。
            string moduleName = "SyrirenLanguage";
            List<string> urls = new List<string>()//程序集列表，必须指定。
            {
                "Syriren.Resources.Lang.dll"
            };
            // The extra resource assembly is added only when Syriren.Lang.Value equals "zh-CN"
            // exactly; any other value, including a different casing, loads just the base language
            // assembly.
            if (Syriren.Lang.Value == "zh-CN") urls.Add("Syriren.Resources.Lang.Resources.dll");
             new Syriren.Module(moduleName, urls, isMain);
             Syriren.Module.Run(moduleName, todo, false);
        }
        /// <summary>
        /// 同时只能弹出一个模块
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">子模块加载完成以后要做的事情</param>
        public static void ModuleManage(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            List<string> urls = new List<string>()
            {
                "Syriren.Manage.dll"
            };
            // ModuleName.Manage is passed to both calls, so the constructor and Run refer to the
            // same module.
            new Syriren.Module(Syriren.ModuleName.Manage, urls, isMain);
            Syriren.Module.Run(Syriren.ModuleName.Manage, todo, hasPop);
        }
        /// <summary>
        /// 同时只能弹出一个模块
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">子模块加载完成以后要做的事情</param>
        public static void ModuleOption(bool hasPop,EventHandler todo)
        {
            bool isMain = true;
            // Registered and run under ModuleName.PortMap, with the Options language, resource and
            // main assemblies listed after the two System.Windows.Controls libraries.
            new Syriren.Module(Syriren.ModuleName.PortMap,
            new List<string>() 
            {
                "System.Windows.Controls.dll",
                "System.Windows.Controls.Data.dll",
                "Syriren.Options.Lang.dll",
                "Syriren.Options.Lang.resources.dll",
                "Syriren.Options.dll"
            },isMain);
            Syriren.Module.Run(Syriren.ModuleName.PortMap, todo,hasPop);
        }
        /// <summary>
        /// 同时只能弹出一个模块,端口转发
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">模块加载完后要做的事</param>
        public static void ModuleAccessGateway(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            // Module and ModuleName here resolve to Syriren.Module and Syriren.ModuleName through
            // the enclosing Syriren namespace; this module lists only the shared controls library.
            new Module(ModuleName.AccessGateway,
                new List<string>() 
                {
                    "System.Windows.Controls.dll"
                },isMain);
            Module.Run(ModuleName.AccessGateway,todo, hasPop);
        }
        /// <summary>
        /// 文件点对点传送控制模块
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">模块加载完后要做的事</param>
        public static void ModuleSelfControl(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            // The self-control, send/receive and peer-access modules share the file tree, file
            // viewer, domain, V2v language and controls assemblies, and each ends its list with
            // its own assembly.
            new Syriren.Module(ModuleName.SelfControl,
            new List<string>() 
            { 
                "Syriren.V2v.SelfControl.FileTree.dll",
                "Syriren.V2v.SelfControl.FileViewer.dll",
                "Syriren.Domain.Infrastructure.dll",
                "Syriren.V2vLang.dll",
                "Syriren.V2vLang.resources.dll",
                "Syriren.V2v.SelfControl.Pub.dll",
                "Syriren.Domain.V2v.dll",
                "System.Windows.Controls.Data.dll",
                "System.Windows.Controls.dll",
                "Syriren.V2v.SelfControl.PageRoot.dll"
            }, isMain);
            Syriren.Module.Run(Syriren.ModuleName.SelfControl, todo, hasPop);
        }
        /// <summary>
        /// Syriren.V2v.SendRecvFile发送接收文件
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">模块加载完后要做的事</param>
        public static void ModuleSendRecvFile(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            // Same shared set as the self-control module minus System.Windows.Controls.Data.dll,
            // ending with the send/receive assembly.
            new Syriren.Module(ModuleName.SendRecvFile,
            new List<string>() 
            { 
                "Syriren.V2v.SelfControl.FileTree.dll",
                "Syriren.V2v.SelfControl.FileViewer.dll",
                "Syriren.Domain.Infrastructure.dll",
                "Syriren.V2vLang.dll",
                "Syriren.V2vLang.resources.dll",
                "Syriren.V2v.SelfControl.Pub.dll",
                "System.Windows.Controls.dll",
                "Syriren.Domain.V2v.dll",
                "Syriren.V2v.SendRecvFile.dll"
            }, isMain);
            Syriren.Module.Run(Syriren.ModuleName.SendRecvFile, todo, hasPop);
        }
        /// <summary>
        /// 文件共享点对多点
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">模块加载完后要做的事</param>
        public static void ModuleAccessPeer(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            // Identical list to ModuleSendRecvFile except for the final AccessPeer assembly.
            new Syriren.Module(ModuleName.AccessPeer,
            new List<string>() 
            { 
                "Syriren.V2v.SelfControl.FileTree.dll",
                "Syriren.V2v.SelfControl.FileViewer.dll",
                "Syriren.Domain.Infrastructure.dll",
                "Syriren.V2vLang.dll",
                "Syriren.V2vLang.resources.dll",
                "Syriren.V2v.SelfControl.Pub.dll",
                "System.Windows.Controls.dll",
                "Syriren.Domain.V2v.dll",
                "Syriren.V2v.AccessPeer.dll"
            }, isMain);
            Syriren.Module.Run(Syriren.ModuleName.AccessPeer, todo, hasPop);
        }
        /// <summary>
        /// ag发送文件；带进度条的文件发送
        /// </summary>
        /// <param name="hasPop">显示主模块上面的悬浮窗口</param>
        /// <param name="todo">模块加载完后要做的事</param>
        public static void ModuleAgSendFile(bool hasPop, EventHandler todo)
        {
            bool isMain = true;
            // Registered under ModuleName.AgSendFile while loading the AccessGateway assembly and
            // its language resources, alongside the data controls and domain assemblies.
            new Syriren.Module(Syriren.ModuleName.AgSendFile,
            new List<string>() 
            { 
                "System.Windows.Controls.Data.dll",
                "Syriren.Domain.Infrastructure.dll",
                "Syriren.Domain.V2v.dll",
                "Syriren.V2v.AccessGateway.Lang.dll",
                "Syriren.V2v.AccessGateway.Lang.resources.dll",
                "Syriren.V2v.AccessGateway.dll"
            }, isMain);
            Syriren.Module.Run(Syriren.ModuleName.AgSendFile, todo, hasPop);
        }
    }
}
