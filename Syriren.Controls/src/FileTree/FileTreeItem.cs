/*
 * Tree item that takes over the Up and Down arrow keys and left mouse presses. OnKeyDown sends
 * those two keys to FileTreeItem_KeyDown, which asks FindNearbyFileTreeItem for the neighbouring
 * item and focuses it; other keys keep the base handling. The walk reads sibling positions through
 * the container generator that GetGenerator picks for a TreeViewItem or TreeView parent. It climbs
 * to ancestors when a level has no neighbour and skips DummyItem instances.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;

namespace Syriren.Controls.FileTree
{
    public class FileTreeItem : TreeViewItem
    {
        public SyrirenFileTree ParentFileTree
        {
            get;
            private set;
        }
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown;
        public FileTreeItem(SyrirenFileTree tree)
        {
            Debug.Assert(tree != null);
            this.ParentFileTree = tree;

        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down: //如果是往下按方向键，继续寻找树的下一个节点（此节点可能在子节点里）
                case Key.Up: //如果是往上按方向键，继续寻找树的上一个节点（此节点可能在父节点里）
                    FileTreeItem_KeyDown(this, e);
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Base OnMouseLeftButtonDown is not called, so the press reaches only this event's
            // subscribers; with no subscribers it is dropped.
            if (MouseLeftButtonDown != null)
                MouseLeftButtonDown(this, e);
        }

        /// <summary>
        /// Returns the item shown after (next) or before the given one, or null at the edge.
        /// Example, moving down from C, where C is the last child of expanded B, B is the last
        /// child of top-level A, and A has a sibling D: neither C nor B has a later sibling, so the
        /// walk climbs to A and returns D.
        /// </summary>
        private TreeViewItem FindNearbyFileTreeItem(TreeViewItem now, bool next)
        {
            ItemsControl parent = now.Parent as ItemsControl;
            TreeViewItem nowItem = null;

            if (next && now.IsExpanded && now.Items.Count > 0)   //如果展开，下一个节点直接取第一个子节点
            {
                nowItem = now.Items[0] as TreeViewItem;
            }
            else
            {
                // The walk includes the TreeView itself, so a top-level node looks at the TreeView's
                // own items; it stops above the first ancestor that is not a TreeViewItem.
                for (; parent != null; parent = parent is TreeViewItem ? parent.Parent as ItemsControl : null)
                {
                    int idx = GetGenerator(parent).IndexFromContainer(now);
                    if (next && idx < parent.Items.Count - 1)
                    {
                        nowItem = GetGenerator(parent).ContainerFromIndex(++idx) as TreeViewItem;
                    }
                    else if (!next && idx > 0)
                    {
                        nowItem = GetGenerator(parent).ContainerFromIndex(--idx) as TreeViewItem;
                    }
                    if (nowItem != null)
                    {
                        break;
                    }
                    else if(!next)
                    {
                        // Moving up with no earlier sibling lands on the parent itself; at top
                        // level the parent is the TreeView, which casts to null.
                        return parent as TreeViewItem;
                    }
                    now = parent as TreeViewItem;
                }
                if (!next && nowItem != null)
                {
                    // Moving up onto a sibling descends to its deepest visible last descendant; in
                    // the example above, moving up from D onto expanded A returns C.
                    for (; nowItem.IsExpanded && nowItem.Items.Count > 0; nowItem = nowItem.Items[nowItem.Items.Count - 1] as TreeViewItem);
                }
            }
            // Recursing from the dummy keeps moving in the same direction until it reaches a real
            // item or null.
            if (nowItem is DummyItem)
                return FindNearbyFileTreeItem(nowItem, next);//dummy， 继续获取下一个元素
            else
                return nowItem;
        }
        private void FileTreeItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TreeViewItem now = sender as TreeViewItem;
            TreeViewItem nowItem = null;

            switch (e.Key)
            {
                case Key.Down: //如果是往下按方向键，继续寻找树的下一个节点（此节点可能在子节点里）
                    nowItem = FindNearbyFileTreeItem(now, true);
                    break;
                case Key.Up: //如果是往上按方向键，继续寻找树的上一个节点（此节点可能在父节点里）
                    nowItem = FindNearbyFileTreeItem(now, false);
                    break;
                default:
                    break;
            }

            if (nowItem != null)
            {
                nowItem.Focus();
            }
            // The key is marked handled even when no item was found, so the TreeView's own
            // arrow-key handling does not run.
            e.Handled = true;

        }
        /// <summary>
        /// Returns null for any ItemsControl other than a TreeViewItem or TreeView.
        /// </summary>
        private ItemContainerGenerator GetGenerator(ItemsControl control)
        {
            TreeViewItem tv = control as TreeViewItem;
            if (tv != null)
            {
                return tv.ItemContainerGenerator;
            }
            else
            {
                TreeView tree = control as TreeView;
                if (tree != null)
                {
                    return tree.ItemContainerGenerator;
                }
                else
                {
                    return null;
                }
            }

        }
    }
}
