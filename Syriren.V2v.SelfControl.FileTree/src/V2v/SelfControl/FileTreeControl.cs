using Syriren.Controls;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// The file tree the V2v modules create (030 Page: new FileTree(rootName, DataHandler)): the one tree of the program,
    /// SyrirenFileTree, over a DataHandler. 027's IFileTree, FileTreeItem and event types are the older copy of 005's
    /// and stay out of the build.
    /// </summary>
    public class FileTree : SyrirenFileTree
    {
        public FileTree(string rootName, DataHandler dataHandler)
            : base(rootName, dataHandler)
        {
        }
    }
}
