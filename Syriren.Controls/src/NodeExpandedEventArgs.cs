/*
 * Event argument classes for tree node expand, collapse and click events. Each wraps the affected
 * TreeViewItem, and the expand and click forms also carry a flag fixed at construction. Every
 * property has a public setter, so handlers can overwrite the values they receive.
 */
using System;
using System.Windows.Controls;

namespace Syriren.Controls
{
    /// <summary>
    /// 在树节点展开后出现
    /// </summary>
    public class NodeExpandedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the expanded item; the same private backing field with a plain getter and setter
        /// repeats in all three classes.
        /// </summary>
        private TreeViewItem _Item;

        /// <summary>
        /// 节点项
        /// </summary>
        public TreeViewItem Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        private bool _IsCreate;

        /// <summary>
        /// 是否创建node
        /// </summary>
        public bool isCreate
        {
            get { return _IsCreate; }
            set { _IsCreate = value; }
        }

        /// <summary>
        /// 节点项
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="IsCreate">是否是创建node</param>
        public NodeExpandedEventArgs(TreeViewItem Item, bool IsCreate)
        {
            // The constructor's IsCreate parameter is stored through the lower-case isCreate
            // property, and Item is kept as given, including null.
            this.Item = Item;
            this.isCreate = IsCreate;
        }
    }

    /// <summary>
    /// 节点收起事件
    /// </summary>
    public class NodeCollapsedEventArgs : EventArgs
    {
        private TreeViewItem _Item;

        /// <summary>
        /// 节点项
        /// </summary>
        public TreeViewItem Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        /// <summary>
        /// 节点收起事件
        /// </summary>
        /// <param name="Item"></param>
        public NodeCollapsedEventArgs(TreeViewItem Item)
        {
            // Only the item is recorded, because the collapse event carries no creation flag.
            this.Item = Item;
        }
    }

    /// <summary>
    /// 节点单击事件
    /// <see cref="ISyrirenFileTree.NodeClick"/>
    /// </summary>
    public class NodeClickEventArgs : EventArgs
    {
        private TreeViewItem _Item;

        /// <summary>
        /// 节点项
        /// </summary>
        public TreeViewItem Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        private bool _CauseCreate;

        /// <summary>
        /// 是否导致创建node项，常用于异步加载node，如果为true，下次按下继续加载
        /// </summary>
        public bool CauseCreate
        {
            get { return _CauseCreate; }
            set { _CauseCreate = value; }
        }

        /// <summary>
        /// 节点单击事件
        /// </summary>
        /// <param name="Item">节点项</param>
        /// <param name="CauseCreate">是否导致创建node项，常用于异步加载node，如果为true，下次按下继续加载</param>
        public NodeClickEventArgs(TreeViewItem Item, bool CauseCreate)
        {
            // Both values are stored without checks, so a null Item reaches handlers unchanged.
            this.Item = Item;
            this.CauseCreate = CauseCreate;
        }
    }
}
