/*
 * A tree item that moves selection with Up and Down in visible order, walking parent containers
 * and skipping DummyItem placeholders; its left-click handling only raises its own event.
 */
namespace Syriren.V2v.SelfControl
{
	using Microsoft.Windows.Controls;
	using System;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// TreeView 子项目，增加了对上下键的处理
	/// </summary>
	public class FileTreeItem : TreeViewItem
	{
		/// <summary>
		/// The owning tree is set once in the constructor and receives the new selection from key
		/// handling.
		/// </summary>
		private FileTree fileTree;

		public FileTreeItem(FileTree tree)
		{
			Debug.Assert(tree != null);
			ParentFileTree = tree;
		}

		/// <summary>
		/// 处理键盘消息(键盘上、下)，代替keyDown事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Only Up and Down are taken over; every other key keeps the default TreeViewItem
			// handling.
			switch (e.Key)
			{
				case Key.Up:
				case Key.Down:
					FileTreeItem_KeyDown(this, e);
					break;
				default:
					base.OnKeyDown(e);
					break;
			}
		}

		private EventHandler<MouseButtonEventArgs> eventLeftDown;

		/// <summary>
		/// The base handler is not called, so only subscribers to MouseLeftButtonDown react to the
		/// click.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (eventLeftDown != null)
				eventLeftDown(this, e);
		}

		/// <summary>
		/// 定义左键鼠标单击事件
		/// </summary>

		public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown
		{
			// Synchronized locks the instance while handlers are added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { eventLeftDown += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { eventLeftDown -= value; }
		}

		public FileTree ParentFileTree
		{
			get { return this.fileTree; }
			private set { this.fileTree = value; }
		}

		/// <summary>
		/// 在树视图形中查找附近节点。
		/// </summary>
		/// <param name="now">当前节点</param>
		/// <param name="next">指定是查找下一个，还是上一个</param>
		/// <returns>如果找到，则返回附近节点，如果找不到返回 null</returns>
		private TreeViewItem FindNearbyFileTreeItem(TreeViewItem now, bool next)
		{
			ItemsControl upper = now.Parent as ItemsControl;       // 记录上级
			TreeViewItem nearby = null;

			// Moving down from an expanded folder with children lands on its first child.
			if (next && now.IsExpanded && now.Items.Count > 0)
			{
				// 如果是向下搜索，且当前节点已展开且有子节点，那么下一个项目就是该项目的子节点中的第一项
				nearby = now.Items[0] as TreeViewItem;
			}
			else
			{
				while (upper != null)
				{
					// A null container sends the walk one level up: moving down from a folder's
					// last child climbs to that folder and tries the folder's next sibling.
					int index = GetGenerator(upper).IndexFromContainer(now);

					if (next)
					{
						nearby = GetGenerator(upper).ContainerFromIndex(++index) as TreeViewItem;
					}
					else
					{
						nearby = GetGenerator(upper).ContainerFromIndex(--index) as TreeViewItem;
					}


					if (nearby != null) // 找到了则退出循环
						break;

					// Moving up from a first child selects its parent.
					if (!next)  // 如果是向上搜索，且上级节点的前一个节点为空，则找到的下一个节点为上级节点
						return upper as TreeViewItem;

					// When the parent is the TreeView itself rather than an item, the walk ends
					// with null.
					now = upper as TreeViewItem;
					if (now == null)
						break;
					upper = now.Parent as ItemsControl;
				}

				// 查找结束，如果是向上搜索且找到了下一个节点且该节点已展开，则最后一个可见节点为该节点下的最后子节点
				if (!next && nearby != null)
				{
					// Moving up onto an expanded sibling goes to its deepest last visible
					// descendant.
					while (nearby.IsExpanded && nearby.Items.Count > 0)
					{
						nearby = nearby.Items[nearby.Items.Count - 1] as TreeViewItem;
					}
				}
			}

			// 如果找到的节点是一个 DummyItem，则继续查找下一个
			if (nearby is DummyItem)
				return FindNearbyFileTreeItem(nearby, next);
			else
				return nearby;
		}

		/// <summary>
		/// 处理上下键按下的消息
		/// </summary>
		private void FileTreeItem_KeyDown(object sender, KeyEventArgs e)
		{
			TreeViewItem item = sender as TreeViewItem;
			TreeViewItem nearby = null;

			switch (e.Key)
			{
				case Key.Down:
					nearby = FindNearbyFileTreeItem(item, true);
					break;
				case Key.Up:
					nearby = FindNearbyFileTreeItem(item, false);
					break;
			}

			// With no neighbour the key is still marked handled, so Up on the top item does
			// nothing.
			if (nearby != null)
			{
				ParentFileTree.SelectedItem = nearby;
				nearby.Focus();
			}

			// 处理完成，标志为已处理，表示接下来不再处理该消息
			e.Handled = true;
		}

		/// <summary>
		/// Only TreeView and TreeViewItem parents yield a generator here; other ItemsControl types
		/// give null.
		/// </summary>
		private ItemContainerGenerator GetGenerator(ItemsControl control)
		{
			TreeViewItem item = control as TreeViewItem;
			if (item != null)
			{
				return item.ItemContainerGenerator;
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
