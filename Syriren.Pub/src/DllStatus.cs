/*
 * Four load states: not loaded, loading, loaded, and failed.
 */
using System.Windows.Controls;
using System.Windows;

namespace Syriren
{
    public enum DllStatus
    {
        /// <summary>
        /// 未下载
        /// </summary>
        Unload,
        Loading,
        Loaded,
        Error
    }

}
