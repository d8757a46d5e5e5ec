/*
 * Keeps a static registry of launchable apps, keyed by name, and starts them on request. The full
 * constructor registers each new instance in Collection. The static Run looks an app up, attaches
 * a one-shot Loaded callback and calls the instance Run, which copies the start settings into the
 * Running fields before StartRun. StartRun checks the owning entry in Module.Collection and loads
 * its NeedDlls through LoadAssembly the first time, tracked by Status. RunCompleted then builds
 * the page into Result and fires Loaded. The Running fields, AppName and Result are shared state
 * that every run overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Syriren.UI;
using System.Collections.ObjectModel;


namespace Syriren
{
    public class AppTool
    {
        /// <summary>
        /// Registry shared by all instances and filled only by the full constructor; Run and
        /// CheckEnable treat names absent here as unknown.
        /// </summary>
        public static Dictionary<string, AppTool> Collection = new Dictionary<string, AppTool>();


        #region base property

        /// <summary>
        /// 模块唯一标示
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 运行时的Dll和Page唯一标示
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 模块对应Dll的名称
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// 起始Page
        /// </summary>
        public string StartPage { get; set; }
        /// <summary>
        /// 起始Dll
        /// </summary>
        public string StartDll { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string Intro { get; set; }

        /// <summary>
        /// 运行参数
        /// </summary>
        public object[] RunParms { get; set; }

        /// <summary>
        /// 只能运行一次，再运行取第一个运行的实例
        /// </summary>
        public bool OnlyOne = false;

        /// <summary>
        /// 是由程序自带的模块类型
        /// </summary>
        public bool IsSys = true;

        /// <summary>
        /// 结果（实例化完毕的页面对象）
        /// </summary>
        public object Result;

        /// <summary>
        /// 是否开放
        /// </summary>
        public bool IsEnabled;
        /// <summary>
        /// 模块类型
        /// </summary>
        public string Type;
        #endregion


        /// <summary>
        /// 完成实例化回调
        /// </summary>
        public EventHandler Loaded;

        /// <summary>
        /// 程序运行的Page
        /// </summary>
        public string RunningPage;
        /// <summary>
        /// 程序运行的Dll
        /// </summary>
        public string RunningDll;
        /// <summary>
        /// 程序运行的参数
        /// </summary>
        public object[] RunningParms;

        /// <summary>
        /// 模块状态
        /// </summary>
        DllStatus Status;

        /// <summary>
        /// 空构造
        /// </summary>
        public AppTool() { }

        /// <summary>
        /// 构造一个可被启动的App
        /// </summary>
        /// <param name="name">模块名称</param>
        /// <param name="icon">图标</param>
        /// <param name="module">所在DLL名称</param>
        /// <param name="page">起始页面名</param>
        /// <param name="dll">起始页面所在DLL名</param>
        /// <param name="title">标题</param>
        /// <param name="intro">简介</param>
        /// <param name="parms">参数</param>
        public AppTool(string name, string title, string icon, string module, string page, string dll, string intro, object[] parms, bool onlyOne, string type, bool isEnabled)
        {
            // A null or already registered name leaves this object unregistered with only field
            // defaults, so the first registration under a name wins.
            if (name == null) return;
            if (Collection.ContainsKey(name)) return;

            Name = name;
            Title = title;
            Icon = icon;
            ModuleName = module;

            StartPage = page;
            StartDll = dll;
            Intro = intro;
            RunParms = parms;

            OnlyOne = onlyOne;
            Type = type;
            IsEnabled = isEnabled;

            // Computed here and again on every StartRun, from the running page and parameters.
            AppName = GetAppName(StartPage, parms);
            Collection.Add(name, this);
        }

        /// <summary>
        /// Joins the page and the string form of each parameter with underscores. For example, page
        /// "Main" with parms {1, "a"} gives "Main_1_a", and an empty array gives "Main_". parms and
        /// each of its elements must be non-null, because Length and ToString are called on them.
        /// </summary>
        private string GetAppName(string page, object[] parms)
        {
            int l = parms.Length;
            string[] strs = new string[l];
            for (int i = 0; i < l; i++)
            {
                strs[i] = parms[i].ToString();
            }
            return string.Format("{0}_{1}",page,string.Join("_", strs));
        }

        /// <summary>
        /// 运行起始模块
        /// </summary>
        public void Run()
        {
            // A disabled app shows a message and stops before any module lookup.
            if (!IsEnabled) {
                var lp = new Pop("该应用没有开放！");
                return;
            }
            if (ModuleName == null || Name == null || string.IsNullOrEmpty(StartPage) || string.IsNullOrEmpty(StartDll)) return;
            // Unregistered instances, such as those made by the empty constructor or rejected as
            // duplicates, do nothing here.
            if (!Collection.ContainsKey(Name)) return;

            // Resets the running target to the start defaults, undoing any overrides left by the
            // three-argument Run.
            RunningPage = StartPage;
            RunningDll = StartDll;
            RunningParms = RunParms;

            StartRun();
        }



        private void StartRun()
        {

            AppName = GetAppName(RunningPage, RunningParms);
            var m = Module.Collection[ModuleName];
            // A null or disabled module entry shows a message and aborts the run.
            if (m == null || !m.IsEnabled) { var lp = new Pop("This module may be close."); return; }
            // Cleared before loading so that a page from an earlier run is not seen while the
            // assemblies load.
            Result = null;
            // Required assemblies are loaded only once per app, and later runs go straight to
            // RunCompleted. Status is set inside the callback, so a second run before the callback
            // fires starts another load.
            if (Status != DllStatus.Loaded)
            {
                var ls = m.NeedDlls;
                new LoadAssembly(ls, (o, e) =>
                {
                    Status = DllStatus.Loaded;
                    RunCompleted();
                });
            }
            else
            {
                RunCompleted();
            }
        }

        /// <summary>
        /// Runs with overrides: an empty page or dll, or null parms, falls back to the start
        /// values. Unlike the parameterless Run, it skips the enabled and registration checks.
        /// </summary>
        public void Run(string startDll, string startPage, object[] parms)
        {
            RunningPage = string.IsNullOrEmpty(startPage) ? StartPage : startPage;
            RunningDll = string.IsNullOrEmpty(startDll) ? StartDll : startDll;
            RunningParms = parms == null ? RunParms : parms;
            StartRun();
        }

        private void RunCompleted()
        {

            // Guarded on the start values while loading the running ones; when either start value
            // is null, Result stays null but Loaded still fires.
            if (StartPage != null && StartDll != null)
            {
                Result = LoadAssembly.Load(RunningDll, RunningPage, RunningParms);
            }
            // Loaded is cleared after one call, so each callback set by the static Run fires at
            // most once.
            if (Loaded != null) { Loaded(this, null); Loaded = null; }
        }

        /// <summary>
        /// 通过名称查找指定的App并运行
        /// </summary>
        /// <param name="name">module的唯一识别名</param>
        /// <param name="todo">完成之后待运行的事件代码</param>
        /// <returns></returns>
        public static AppTool Run(string name, EventHandler todo)
        {
            // An unknown name shows a message and returns null. A known name returns its instance
            // even if that instance's Run stopped early.
            if (Collection.ContainsKey(name))
            {
                var a = Collection[name];
                a.Loaded = todo;
                a.Run();
                return a;
            }
            else
            {
                new Pop("No this Module(" + name + ").");
                return null;
            }
        }
        /// <summary>
        /// 是否开放
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool CheckEnable(string name)
        {
            // Null or unregistered names count as not enabled.
            if (name != null)
            {
                if (Collection.ContainsKey(name))
                {
                    return Collection[name].IsEnabled;
                }
                else return false;
            }
            else return false;
        }
        public static void Rmove(string name)
        {

        }
    }
   
}
