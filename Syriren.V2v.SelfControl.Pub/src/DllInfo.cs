using System.Collections.Generic;

namespace Syriren.V2v.SelfControl
{
    /// <summary>Which DLLs DllHelper has loaded, and which one load (by its ID) is fetching now.</summary>
    public static class DllInfo
    {
        private static readonly List<string> _loaded = new List<string>();
        private static readonly Dictionary<string, int> _loading = new Dictionary<string, int>();

        public static bool IsLoaded(string path) { return _loaded.Contains(path); }
        public static bool IsLoading(string path) { return _loading.ContainsKey(path); }
        public static int QueryLoadingID(string path) { int id; return _loading.TryGetValue(path, out id) ? id : -1; }
        public static void LoadingDll(string path, int loadingID) { _loading[path] = loadingID; }
        public static void cancelDllLoading(string path) { _loading.Remove(path); }

        public static void LoadedDll(string path)
        {
            _loading.Remove(path);
            if (!_loaded.Contains(path)) _loaded.Add(path);
        }
    }

    public class LoadDllEventArgs : System.EventArgs
    {
        public string Name;
        public bool Success;
        /// <summary>False when the DLL was there already (or loaded by another request).</summary>
        public bool isRealLoad;
    }

    public class LoadDllListEventArgs : System.EventArgs
    {
        public bool Success;
        /// <summary>The DLLs this list fetched itself.</summary>
        public List<string> RealLoads = new List<string>();
        public string LastLoadName;
    }
}
