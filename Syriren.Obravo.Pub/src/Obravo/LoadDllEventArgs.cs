using System;
using System.Collections.Generic;

namespace Syriren.Obravo
{
    /// <summary>
    /// The arguments of LoadDllEventHandler: the DLL's name, whether it loaded, and whether it was really downloaded
    /// now rather than found already loaded.
    /// </summary>
    public class LoadDllEventArgs : EventArgs
    {
        public string Name;
        public bool Success;
        public bool isRealLoad;
    }

    /// <summary>
    /// The arguments of LoadDllListEventHandler: whether the whole list loaded, the DLLs really downloaded, and the
    /// last one tried.
    /// </summary>
    public class LoadDllListEventArgs : EventArgs
    {
        public bool Success;
        public List<string> RealLoads = new List<string>();
        public string LastLoadName;
    }
}
