/*
 * A bare TreeViewItem type; arrow-key navigation in FileTreeItem skips over its instances.
 */
using System.Windows.Controls;

namespace Syriren.Controls.FileTree
{
    public class DummyItem : TreeViewItem
    {
        public DummyItem()
            : base()
        {

        }
    }
}
