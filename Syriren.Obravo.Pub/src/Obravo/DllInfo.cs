using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Syriren.Obravo
{
    /// <summary>
    /// The DLLs loaded so far, by assembly name, as Tools.ErrorToText reads them: a view over the module loader's
    /// LoadAssembly.DllsGroup (020), whose keys are the downloaded file names.
    /// </summary>
    public static class DllInfo
    {
        public static Dictionary<string, Assembly> DllLoaded
        {
            get
            {
                return LoadAssembly.DllsGroup.Values
                    .Where(d => d.Status == DllStatus.Loaded && d.Domain != null)
                    .GroupBy(d => d.Domain.GetName().Name)
                    .ToDictionary(g => g.Key, g => g.First().Domain);
            }
        }
    }
}
