/*
 * Downloads a list of assembly files one at a time by relative URI, loads each into the
 * application, and then calls the caller's handler. The static DllsGroup table is shared by every
 * loader instance. A file that another instance has already loaded is skipped. A file that another
 * instance is still loading is polled every 200 ms by a timer until its state changes. Control
 * runs from the constructor to CheckDllsLoad, then LoadCheck, LoadStart and OnAssemblyRead, and
 * back to CheckDllsLoad for the next file. The static Load methods create objects from a loaded
 * assembly by type name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Browser;

namespace Syriren
{
    /// <summary>
    ///用于加载dll文件 
    /// </summary>
    public class LoadAssembly
    {
        private Queue<string> Dlls;
        private string CurDll;
        private EventHandler LoadedDo;        
        private DateTime _startT;
        private DateTime _endT;
        /// <summary>
        /// Polling timer used only while another loader holds the current file in the Loading
        /// state; LoadCheck is its tick handler.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Shared across all loaders and keyed by the exact path string, so the same file spelled
        /// differently gets a separate entry and a separate download.
        /// </summary>
        public static Dictionary<string, DllInfo> DllsGroup = new Dictionary<string, DllInfo>();
        public static bool BasicDllsLoaded = false;
        private DllStatus Status;
        public static Application hold;        
        public LoadAssembly(List<string> dllList, EventHandler handler)
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                _timer.Tick += LoadCheck;
            }
            LoadedDo = handler;
            // A null list finishes at once, so the handler runs synchronously inside the
            // constructor.
            if (dllList == null)
            {
                DllsLoaded();
            }
            else
            {
                Dlls = new Queue<string>();
                foreach (string s in dllList)
                {
                    Dlls.Enqueue(s);
                }
                CheckDllsLoad();
                Status = DllStatus.Unload;
                _startT = DateTime.Now;
            }           
        }

        private void CheckDllsLoad()
        {
            if (Dlls.Count > 0)
            {
                CurDll = Dlls.Dequeue();
                Status = DllStatus.Loading;
                // Checks the dequeued file straight away instead of waiting for a timer tick.
                LoadCheck(null, null);
            }
            else
            {
                DllsLoaded();
            }
        }
        /// <summary>
        /// 读取所有dll文件结束
        /// </summary>
        void DllsLoaded()
        {
            CurDll = null;
            Status = DllStatus.Loaded;
            _endT = DateTime.Now;
            // The handler always receives a null sender and null arguments.
            LoadedDo(null, null);
        }

        void LoadCheck(object sender, EventArgs e)
        {
            // Stops the timer first so a tick cannot repeat this check while a download starts or
            // the queue advances; it restarts only when the file is still Loading elsewhere.
            _timer.Stop();
            // Known file: Loaded moves on to the next file, Loading keeps polling, and Unload or
            // Error starts a fresh download.
            if (DllsGroup.ContainsKey(CurDll))
            {               
                if (DllsGroup[CurDll].Status == DllStatus.Loaded)
                {
                    CheckDllsLoad();
                }
                else if (DllsGroup[CurDll].Status == DllStatus.Loading)
                {
                    _timer.Start();
                }
                else
                    LoadStart(null, null);
            }
            else
            {
                // First request anywhere for this file: register it as Unload, then download it.
                AddOneDll(CurDll,DllStatus.Unload);
                LoadStart(null, null);
            }
        }
  
        private void LoadStart(object sender, EventArgs e)
        {
            WebClient DllDownloader = new WebClient();
            DllDownloader.OpenReadCompleted += OnAssemblyRead;
            DllDownloader.OpenReadAsync(new Uri(CurDll, UriKind.Relative));
            // Marked Loading right after the request starts, so other loaders that reach this key
            // poll instead of downloading it a second time.
            DllsGroup[CurDll].Status = DllStatus.Loading;
        }
        /// <summary>
        /// 读取一个dll完成 调用 CheckDllsLoad
        /// </summary>
        public void OnAssemblyRead(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                AssemblyPart part = new AssemblyPart();
                // Reading e.Result rethrows a failed download, so network errors and assembly load
                // errors both end in the catch below.
                Assembly asmDll = part.Load(e.Result);
                DllsGroup[CurDll].Status = DllStatus.Loaded;
                DllsGroup[CurDll].Domain = asmDll;
                Lang.Check(CurDll);
                // Continues the chain with the next queued file.
                CheckDllsLoad();
            }
            catch (Exception)
            {
                if (CurDll != null)
                {
                    string errStr = "Error:" + CurDll;
                    try
                    {
                        new Pop("LoadDllError", PopType.ButtonClose, errStr, 0, null, null);
                    }
                    catch
                    {
                        // The browser alert is the fallback when the popup itself cannot be
                        // created.
                        HtmlPage.Window.Alert(errStr);
                    }
                    // Error status lets a later LoadCheck on this key try the download again.
                    DllsGroup[CurDll].Status = DllStatus.Error;
                }                
            }
        }
        /// <summary>
        /// 把 dll 信息加入 DllsGroup
        /// </summary>
        public static void AddOneDll(string dll, DllStatus status)
        {
            // Duplicate names are ignored, and the existing entry keeps its current status.
            if (!DllsGroup.ContainsKey(dll))
            {
                DllInfo info = new DllInfo
                {
                    Name = dll,
                    Status = status,
                    Domain = null
                };
                DllsGroup.Add(dll, info);
            }
        }
        ////loda 3个参数 决定 类的 构造函数的 响应
        public static object Load(string dllKey, string typeName, object parms)
        {
            try
            {
                // A missing key or an assembly that is not loaded throws here, and the catch turns
                // that into an ErrorPage.
                Assembly asmDll = DllsGroup[dllKey].Domain;
                //获取构造函数参数
                if (parms != null)
                {
                    // An object[] supplies the constructor arguments; any other value except an
                    // empty string becomes a single argument, so "abc" selects a (string)
                    // constructor and new object[]{1, "x"} selects an (int, string) one.
                    object[] cArgs = parms as object[];
                    if (cArgs == null)
                    {
                        if (parms is string && string.IsNullOrEmpty((string)parms))
                        {
                            return asmDll.CreateInstance(typeName);
                        }
                        else
                        {
                            cArgs = new object[] { parms };
                        }
                    }
                    else if (cArgs.Length == 0)
                        return asmDll.CreateInstance(typeName);
                    //获取构造函数类型
                    Type[] cParamsTypes = new Type[cArgs.Length];
                    for (int i = 0; i < cArgs.Length; i++)
                    {
                        // The constructor is picked from each argument's runtime type, so a null
                        // element throws and yields an ErrorPage.
                        cParamsTypes[i] = cArgs[i].GetType();
                    }
                    Type type = asmDll.GetType(typeName);
                    // When no constructor matches the types, c is null and Invoke throws, which
                    // also yields an ErrorPage.
                    ConstructorInfo c = type.GetConstructor(cParamsTypes);
                    return c.Invoke(cArgs);
                }
                return asmDll.CreateInstance(typeName);
            }
            catch (Exception er)
            {                
                // Failures are returned as an ErrorPage object instead of thrown, so callers
                // always get an object back.
                return new ErrorPage(er.ToString());
            }            
        }

        /// <summary>A page of a loaded assembly, made with its parameterless constructor (an ErrorPage on failure).</summary>
        public static UserControl Load(string dllKey, string typeName)
        {
            // The cast gives null when the created object is not a UserControl.
            return Load(dllKey, typeName, null) as UserControl;
        }
    }
    /// <summary>
    /// dll 信息
    /// </summary>
    public class DllInfo
    {
        /// <summary>
        /// dll 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 状态
        /// </summary>
        public DllStatus Status;
        /// <summary>
        /// dll domain
        /// </summary>
        public Assembly Domain;
    }   
}
