/*
 * Converts between seconds counted from BaseTime (the start of 1970, read as UTC) and local
 * DateTime values or display strings. It also turns size or speed text such as "1.5MB" or "2kb/s"
 * into byte counts by powers of 1024. DllHelper downloads assemblies by relative path with
 * WebClient, loads them through AssemblyPart, and records progress in DllInfo under a numeric
 * loading ID. RequireDll claims a whole list under one ID, then LoadDllList loads the entries one
 * at a time, with each completion callback starting the next. A request that finds a path already
 * claimed under another ID waits on the FirstLoadCompleted event instead of downloading it again.
 */
using System;
using System.Net;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Syriren.V2v.SelfControl
{
    public static class UtilClass
    {
        /// <summary>
        /// Its Kind is Unspecified, so ToLocalTime applied to sums built on it treats them as UTC.
        /// </summary>
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
        //为了避免传TimeInterval为负，用1970作为基准点
        public readonly static long UnitScale = 10000000;
        //scale for .NET tick
        public static string v2vTimeToString(uint tSeconds)
        {
            // A uint times a long is computed as a long, so the whole uint range fits; e.g. 3600
            // gives 36,000,000,000 ticks, which is 01:00:00 on BaseTime's day before local
            // conversion.
            DateTime time = BaseTime + new TimeSpan(tSeconds * UnitScale);
            time = time.ToLocalTime();

            // ToLongTimeString uses the current culture and drops the date part.
            return time.ToLongTimeString();
        }
        public static string v2vTimeToString(int tSeconds)
        {
            // Negative input yields null instead of being cast to a huge uint.
            if (tSeconds < 0)
                return null;
            else
                return v2vTimeToString((uint)tSeconds);
        }

        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            return (BaseTime + new TimeSpan(tSeconds * UnitScale)).ToLocalTime();
        }
        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            // Negative input yields default(DateTime), which equals DateTime.MinValue, instead of
            // a converted time.
            if (tSeconds < 0)
                return new DateTime();
            else
                return v2vTimeToSysTime((uint)tSeconds);
        }

        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            // ToUniversalTime treats Local and Unspecified kinds as local time; anything earlier
            // than BaseTime gives -1.
            if (sysTime.ToUniversalTime() < BaseTime) return -1;
            // Fractional seconds are truncated, so 2.9 seconds after BaseTime gives 2.
            int val = (int)(sysTime.ToUniversalTime() - BaseTime).TotalSeconds;
            if (val < 0)
                return -1;
            else
                return val;
        }

        public static string intervalToString(uint tSeconds)
        {
            //V2V 的文档里面0xffffffff表示没有剩余时间，从界面上考虑， tSeconds >= 24*3600 都写"99:99:99"
            if (tSeconds >= 24 * 3600) return "99:99:99";
            // Below one day and in whole seconds, TimeSpan prints hh:mm:ss; e.g. 3725 gives
            // "01:02:05".
            string string_time = (new TimeSpan(tSeconds * UnitScale)).ToString();
            if (string_time.IndexOf('.') != -1)
            {
                string_time = string_time.Substring(0, string_time.LastIndexOf('.'));
            }
            return string_time;
        }

        public static double StrSize2Byte(string size)
        {
            // Lowercasing lets "MB" match the lowercase units in the pattern; a null argument
            // throws here.
            size = size.ToLower();
            double bytes;
            // The number must be followed directly by the unit, and the first match anywhere in
            // the text is used: "10 mb" gives 0, while "1,5mb" is read as 5 MB.
            Regex regex = new Regex("(\\d+(?:[.]\\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
            Match match = regex.Match(size);
            if (match.Success)
            {
                string number = match.Groups[1].ToString();
                string unit = match.Groups[2].ToString();
                // InvariantCulture keeps '.' as the decimal point whatever the user's locale.
                double value = double.Parse(number, CultureInfo.InvariantCulture);
                double power = 0;
                switch (unit)
                {
                    case "b":
                        power = 0;
                        break;
                    case "kb":
                        power = 1;
                        break;
                    case "mb":
                        power = 2;
                        break;
                    case "gb":
                        power = 3;
                        break;
                    case "tb":
                        power = 4;
                        break;
                    default:
                        throw new ArgumentException("strSize2Byte : Unit Error");
                }
                // E.g. "1.5mb" gives 1.5 × 1024² = 1,572,864.
                bytes = value * Math.Pow(1024, power);
            }
            else
            {
                // Text with no number-unit pair yields 0 rather than an error.
                bytes = 0;
            }
            return bytes;
        }

        public static double strSpeed2Byte(string speed)
        {
            speed = speed.ToLower();
            double bytes;
            // Same as StrSize2Byte, except that "/s" must follow the unit: "2kb/s" gives 2048,
            // while "2kb" gives 0.
            Regex regex = new Regex("(\\d+(?:[.]\\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))[/]s");
            Match match = regex.Match(speed);
            if (match.Success)
            {
                string number = match.Groups[1].ToString();
                string unit = match.Groups[2].ToString();
                double value = double.Parse(number, CultureInfo.InvariantCulture);
                double power = 0;
                switch (unit)
                {
                    case "b":
                        power = 0;
                        break;
                    case "kb":
                        power = 1;
                        break;
                    case "mb":
                        power = 2;
                        break;
                    case "gb":
                        power = 3;
                        break;
                    case "tb":
                        power = 4;
                        break;
                    default:
                        throw new Exception("strSpeed2Byte : Unit Error");
                }
                bytes = value * Math.Pow(1024, power);
            }
            else
            {
                bytes = 0;
            }
            return bytes;
        }
    }

    /// <summary>
    /// Dynamically loads required silverlight dll files.
    /// </summary>
    public static class DllHelper
    {
        /// <summary>
        /// 一次装载的ID
        /// </summary>
        static int _loadingID = 0;
        /// <summary>
        /// 产生一个新的一次装载ID
        /// </summary>
        private static int NewLoadingID
        {
            // Post-increment returns the current value, so the first caller gets 0 and the next
            // gets 1; each top-level request gets its own ID.
            get { return _loadingID++; }
        }

        /// <summary>
        /// 当装载dll成功(或装载过程完成)时发生的事件。
        /// </summary>
        public delegate void LoadDllEventHandler(object sender, LoadDllEventArgs e);
        /// <summary>
        /// 当装载dll成功(或装载过程完成)时发生的事件。
        /// </summary>
        private static event LoadDllEventHandler FirstLoadCompleted;

        /// <summary>
        /// 装载Dll
        /// </summary>
        /// <param name="path">dll的路径</param>
        /// <param name="callback">装载完成触发的回调函数</param>
        /// <param name="loadingID">一次装载的ID</param>
        private static void LoadDll(string path, LoadDllEventHandler callback, int loadingID)
        {
            LoadDllEventArgs Arg = new LoadDllEventArgs();
            Arg.Name = path;

            // A null or empty path reports success with isRealLoad false, so list loading simply
            // moves on to the next entry.
            if (path == null || path == "")
            {//传入错误的路径
                Arg.Success = true;
                Arg.isRealLoad = false;
                if (callback != null) callback(null, Arg);
            }
            else if (DllInfo.IsLoaded(path))
            {//之前已经装载过了
                Arg.Success = true;
                Arg.isRealLoad = false;
                if (callback != null) callback(null, Arg);
            }
            else if ((DllInfo.IsLoading(path)) && (loadingID != DllInfo.QueryLoadingID(path)))
            {//Dll正在加载
                // hold starts as null so the anonymous method can refer to itself and unsubscribe
                // once its own path's completion arrives; events for other paths are ignored.
                LoadDllEventHandler hold = null;
                hold = new LoadDllEventHandler(delegate(object sender, LoadDllEventArgs e)
                {
                    if (e.Name == path)
                    {//记得释放回调
                        FirstLoadCompleted -= hold;
                        e.isRealLoad = false;
                        if (callback != null) callback(null, e);
                    }
                });
                // Nothing is downloaded here; the request that owns the path's loading ID raises
                // FirstLoadCompleted when it ends, and this handler then forwards the result.
                FirstLoadCompleted += hold;
            }
            else
            {
                // This branch runs when the path is neither loaded nor claimed, or is claimed
                // under this same loadingID, as RequireDll does for its whole list.
                WebClient wc = new WebClient();
                wc.OpenReadCompleted += (sender, e) =>
                {
                    if (e.Error == null && !e.Cancelled)
                    {
                        if (e.Result != null)
                        {
                            AssemblyPart dll = new AssemblyPart();
                            dll.Load(e.Result);
                            DllInfo.LoadedDll(path);

                            Arg.isRealLoad = true;
                            Arg.Success = true;
                        }
                    }
                    else
                    {
                        Arg.isRealLoad = false;//装载出现错误
                        Arg.Success = false;
                    }
                    // On failure, cancelDllLoading is called for the path before waiters and the
                    // caller are notified.
                    if (!Arg.Success) DllInfo.cancelDllLoading(path);//载入出错
                    // FirstLoadCompleted is raised on success and on failure, so a waiting
                    // handler is always called once the shared load ends.
                    if (FirstLoadCompleted != null)
                        FirstLoadCompleted(null, Arg);
                    if (callback != null) callback(null, Arg);
                };
                // The path is claimed before the async read starts, so a LoadDll for it under
                // another ID in the meantime takes the waiting branch.
                DllInfo.LoadingDll(path, loadingID);
                wc.OpenReadAsync(new Uri(path, UriKind.Relative));//装载dll
            }
        }

        /// <summary>
        /// 装载Dll
        /// </summary>
        /// <param name="path">dll的路径</param>
        /// <param name="callback">装载完成触发的回调函数</param>
        public static void LoadDll(string path, LoadDllEventHandler callback)
        {
            LoadDll(path, callback, NewLoadingID);
        }

        /// <summary>
        /// 装载Dll输出回调接口。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void LoadDllListEventHandler(object sender, LoadDllListEventArgs e);
        /// <summary>
        /// 装载dll， 如果某个dll出错， 只要装载出错的dll之前装载的dll不被释放都啥事没有。
        /// </summary>
        /// <param name="DllList"></param>
        /// <param name="callback"></param>
        public static void RequireDll(string[] DllList, LoadDllListEventHandler callback)
        {
            LoadDllListEventArgs Arg = new LoadDllListEventArgs();
            // One ID covers the whole list, so each entry's own LoadDll call downloads instead of
            // waiting on the claim made just below.
            int loadingID = NewLoadingID;
            if (DllList == null || DllList.Length == 0)
            {//为空
                Arg.Success = true;
                if (callback != null) callback(null, Arg);
            }
            else
            {
                for (int i = 0; i < DllList.Length; ++i)
                {
                    // Claiming every entry up front makes other requests for any of them wait,
                    // even for entries the sequence has not reached yet.
                    DllInfo.LoadingDll(DllList[i], loadingID);
                }

                LoadDllListEventHandler hold = new LoadDllListEventHandler(delegate(object sender, LoadDllListEventArgs e)
                {
                    for (int i = 0; i < DllList.Length; ++i)
                    {
                        // pending is read before cancelDllLoading runs for the same path; after a
                        // failure, waiters on entries still claimed by this request get a failure
                        // event, because no download of those entries will raise one.
                        bool pending = !e.Success && DllInfo.IsLoading(DllList[i]) && DllInfo.QueryLoadingID(DllList[i]) == loadingID;
                        DllInfo.cancelDllLoading(DllList[i]);
                        if (pending && FirstLoadCompleted != null)
                        {
                            LoadDllEventArgs failArg = new LoadDllEventArgs();
                            failArg.Name = DllList[i];
                            failArg.Success = false;
                            failArg.isRealLoad = false;
                            FirstLoadCompleted(null, failArg);
                        }
                    }
                    // The caller is notified only after every entry has been passed to
                    // cancelDllLoading.
                    if (callback != null) callback(sender, e);
                });
                // Starts at position 0 with no previous result; hold runs once, when the list
                // finishes or stops early.
                LoadDllList(DllList, 0, hold, null, Arg, loadingID);
            }
        }
        /// <summary>
        /// 装载dll，
        /// 如果某个dll出错， 只要装载出错的dll之前装载的dll不被释放都啥事没有
        /// </summary>
        /// <param name="DllList">所有需要装载的dll的列表</param>
        /// <param name="pos">当前状态</param>
        /// <param name="callback">准备完成后调用的回调函数</param>
        /// <param name="LastLoadArg"></param>
        /// <param name="Arg"></param>
        /// <param name="loadingID"></param>
        private static void LoadDllList(string[] DllList, int pos, LoadDllListEventHandler callback, LoadDllEventArgs LastLoadArg, LoadDllListEventArgs Arg, int loadingID)
        {
            if (DllList == null || DllList.Length == 0)
            {//不用装载
                Arg.Success = true;
                if (callback != null) callback(null, Arg);
            }
            else
            {
                // Example: for [a, b, c] with a already loaded, b downloaded and c failing,
                // RealLoads ends as [b], Success is false and LastLoadName is c.
                if (LastLoadArg != null)
                {
                    if (LastLoadArg.Success && LastLoadArg.isRealLoad)
                    { Arg.RealLoads.Add(LastLoadArg.Name); }
                }

                if ((LastLoadArg != null && !LastLoadArg.Success) || pos == DllList.Length)
                {//装载失败，装载完成
                    // LastLoadArg is not null here, because an empty list was handled above, so
                    // pos reaches DllList.Length only through a completion callback.
                    Arg.Success = LastLoadArg.Success;
                    if (callback != null) callback(null, Arg);
                }
                else
                {
                    // Each completion re-enters with the next position and that entry's result, so
                    // entries load strictly one after another.
                    LoadDllEventHandler hold = new LoadDllEventHandler(delegate(object sender, LoadDllEventArgs e)//当前装载的dll完成后， 又去触发装载直到结束
                    {
                        LoadDllList(DllList, ++pos, callback, e, Arg, loadingID);
                    });
                    // LastLoadName is set before the load starts, so after a failure it names the
                    // entry that failed.
                    Arg.LastLoadName = DllList[pos];
                    LoadDll(DllList[pos], hold, loadingID);
                }
            }
        }
    }
}
