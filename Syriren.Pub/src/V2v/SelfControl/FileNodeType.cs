/*
 * Tells whether a file node is local, remote (V2V) or a placeholder.
 */
using System.Windows;

namespace Syriren.V2v.SelfControl
{
    public enum FileNodeType
    {
        LocalFile,
        V2VFile,
        DummyFile
    }
}
