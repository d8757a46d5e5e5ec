using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Media.Animation;
using Microsoft.Windows.Controls;
using System.Windows.Threading;

namespace Syriren.V2v.SelfControl
{
    public partial class FileViewer : UserControl, IMouseWheelClient, IFileViewer
    {
        #region 变量
        #region 加快CPU运算的变量
        /// <summary>
        /// A key typed within this many milliseconds of the last one extends the type-ahead search.
        /// A longer gap starts a new search.
        /// </summary>
        const double KeySearchDelayMS = 1000;
        /// <summary>
        /// How long the pointer must stay on one item before ItemMouseHover is raised.
        /// </summary>
        const double HoverEventDelayMS = 200;
        #endregion
        #region 其他变量
        DoubleClickHelper doubleClickHelper = new DoubleClickHelper();
        DragSelectManager dragSelectManager = new DragSelectManager();

        List<ListBoxItem> _selectedItems = new List<ListBoxItem>();
        int _cols = 1;
        Microsoft.Windows.Controls.WrapPanel _wrapPanel;
        /// <summary>
        /// 被暂时框选中的对象
        /// </summary>
        List<int> _sIndex = new List<int>();
        /// <summary>
        /// Cell indexes covered by the previous drag rectangle. Both lists stay sorted ascending,
        /// which BinarySearch relies on.
        /// </summary>
        List<int> _lastSIndex = new List<int>();
        #region 键盘输入查找用
        DateTime _lastKeyTime = DateTime.Now;
        string _inputStr = string.Empty;
        #endregion 键盘输入查找用

        #region 悬停时间控制
        DispatcherTimer _hoverTimer = new DispatcherTimer();
        #endregion
        #endregion

        #endregion

        #region 构造函数
        public FileViewer()
        {
            InitializeComponent();
            lbFile.ClearValue(WidthProperty);
            lbFile.Items.Clear();

            dragSelectManager.SelectedRectChanged += new EventHandler<SelectedRectChangedEventArgs>(dragSelectManager_SelectedRectChanged);

            // Registers for wheel events so that OnMouseWheel can mark them handled during a drag
            // selection.
            MouseWheelHelper.AddClient<FileViewer>(this);

            // 悬停时间设置
            _hoverTimer.Interval = TimeSpan.FromMilliseconds(HoverEventDelayMS);
            _hoverTimer.Tick += new EventHandler(_hoverTimer_Tick);
        }
        #endregion

        #region 时间处理
        /// <summary>
        /// The timer is stopped before the event is raised, so a pointer that stays put fires the
        /// event only once.
        /// </summary>
        void _hoverTimer_Tick(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            if (_hoverItem != null)
            {
                OnItemMouseHover(new ItemMouseHoverEventArgs(_hoverItem));
            }
        }
        #endregion

        #region 子控件相关
        /// <summary>
        /// 设置最小尺寸
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A stretched side takes the offered size, or 300 when that size is infinite. A side
            // that is not stretched is capped at 300.
            Size size = new Size(availableSize.Width, availableSize.Height);
            if (this.HorizontalAlignment == System.Windows.HorizontalAlignment.Stretch)
            {
                if (Double.IsInfinity(size.Width))
                    size.Width = 300;
            }
            else
            {
                size.Width = Math.Min(availableSize.Width, 300);
            }

            if (this.VerticalAlignment == System.Windows.VerticalAlignment.Stretch)
            {
                if (Double.IsInfinity(size.Height))
                    size.Height = 300;
            }
            else
            {
                size.Height = Math.Min(availableSize.Height, 300);
            }

            lbFile.Width = size.Width; lbFile.Height = size.Height;
            lbFile.Measure(size);
            return size;
        }
        #endregion

        #region 现象及其事件的处理
        /// <summary>
        /// Maps the drag rectangle onto grid cells, where index = row * _cols + col. Example: with
        /// 100x100 items, _cols 4 and a rectangle at x 150, y 50, width 120, height 100, the rows
        /// are 0..1 and the columns 1..2, giving indexes 1, 2, 5 and 6.
        /// </summary>
        void dragSelectManager_SelectedRectChanged(object sender, SelectedRectChangedEventArgs e)
        {
            if (_wrapPanel != null)
            {
                int row1 = (int)(e.NewValue.Y / _wrapPanel.ItemHeight);
                int row2 = (int)((e.NewValue.Y + e.NewValue.Height) / _wrapPanel.ItemHeight);
                int col1 = (int)(e.NewValue.X / _wrapPanel.ItemWidth);
                int col2 = (int)((e.NewValue.X + e.NewValue.Width) / _wrapPanel.ItemWidth);
                // Clamped so that a rectangle reaching past the right edge does not wrap into the
                // next row.
                col2 = Math.Min(col2, _cols - 1);
                int i, j, rend, k; ;//j代表着起始位置，rend着结束位置
                for (i = row1; i <= row2; i++)
                {
                    // Rows and columns are visited in increasing order, so _sIndex is filled
                    // ascending and stays valid for BinarySearch.
                    j = i * _cols + col1;
                    rend = j + col2 - col1;
                    for (k = j; k <= rend; k++)
                    {
                        // Past the last item, the rest of this row is skipped.
                        if (k < lbFile.Items.Count)
                        {
                            // Cells that were already inside the rectangle on the last pass are
                            // not toggled again, so each item flips at most once while it stays
                            // covered.
                            if (_sIndex.BinarySearch(k) < 0)
                            {
                                _sIndex.Add(k);
                                // 只添加选中的,没选中的在lastIndex里,不触及到
                                if (_lastSIndex.BinarySearch(k) < 0)
                                    ToggleSelection(lbFile.Items[k] as ListBoxItem);
                            }
                        }
                        else break;
                    }
                }
                //恢复上次被暂时框选中的对象原来的状态
                List<int> temp;
                // Cells that have left the rectangle are toggled back, restoring the state they
                // had before the drag, including items kept under Ctrl.
                foreach (int index in _lastSIndex)
                {
                    k = index;
                    if (k < lbFile.Items.Count && _sIndex.BinarySearch(k) < 0)
                    {
                        ToggleSelection(lbFile.Items[k] as ListBoxItem);
                    }
                }

                // The two lists are swapped instead of reallocated. The new _sIndex is emptied for
                // the next pass.
                temp = _lastSIndex;
                _lastSIndex = _sIndex;
                //每次执行完调用本函数后应清空
                _sIndex = temp;
                _sIndex.Clear();
            }

        }
        /// <summary>
        /// Clears every tracked selection, then selects item. A null item only clears. Selection is
        /// kept in Tag and in the MySelected and MyUnselected visual states.
        /// </summary>
        private void SelectOneItem(ListBoxItem item)
        {
            foreach (ListBoxItem i in _selectedItems)
            {
                i.Tag = SelectionState.Unselected;
                VisualStateManager.GoToState(i, "MyUnselected", true);
            }
            _selectedItems.Clear();
            if (item != null)
            {
                item.Tag = SelectionState.Selected;
                _selectedItems.Add(item);

                VisualStateManager.GoToState(item, "MySelected", true);
            }
        }

        private void ToggleSelection(ListBoxItem item)
        {
            if (item == null)
                throw new ArgumentException("item not set");
            // An item that was never touched has a null Tag and counts as unselected.
            if (item.Tag == null || (SelectionState)(item.Tag) == SelectionState.Unselected)
            {
                item.Tag = SelectionState.Selected;
                _selectedItems.Add(item);
                VisualStateManager.GoToState(item, "MySelected", true);
            }
            else
            {
                item.Tag = SelectionState.Unselected;
                _selectedItems.Remove(item);
                VisualStateManager.GoToState(item, "MyUnselected", true);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public void SelectAll()
        {
            // Cleared first so that items already selected are not listed twice.
            _selectedItems.Clear();
            foreach (ListBoxItem i in lbFile.Items)
            {
                i.Tag = SelectionState.Selected;
                _selectedItems.Add(i);
                VisualStateManager.GoToState(i, "MySelected", true);
            }
        }

        public void UnSelectAll()
        {
            _selectedItems.Clear();
            foreach (ListBoxItem i in lbFile.Items)
            {
                i.Tag = SelectionState.Unselected;
                VisualStateManager.GoToState(i, "MyUnselected", true);
            }
        }

        #region IMouseWheelClient Members

        public void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel events are marked handled while a drag selection is in progress.
            if (dragSelectManager.IsBusy)
                e.Handled = true;
        }
        #endregion

        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;

            // Restarting the timer means only the last item entered can fire, and only after a
            // full delay.
            _hoverTimer.Stop();
            _hoverItem = item;
            _hoverTimer.Start();
        }

        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            ListBoxItem item = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            _hoverTimer.Stop();
            _hoverItem = null;
        }

        // 每个ListBoxItem的左键按下事件
        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            doubleClickHelper.CheckMouseDown(e);
            // Even click counts from the helper are treated as a double click. The press still
            // goes on to the selection handling below.
            if (doubleClickHelper.ClickCount % 2 == 0)
            {
                FileSystem.FileNode file = item.Content as FileSystem.FileNode;
                if (file != null)
                {
                    OnItemDoubleClick(new ItemDoubleClickEventArgs(file.Info.Path, file.IsDirectory));
                }
            }

            // In Extended mode, pressing on an item also starts a drag selection. Other modes
            // select just that item.
            if (SelectionMode == FileViewerSelectionMode.Extended)
                HandleContainerButtonDown(e);
            else
                HandleItemButtonDown(item, e);
        }
        // 容器的左键按下事件
        private void WrapPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectionMode == FileViewerSelectionMode.Extended)
                HandleContainerButtonDown(e);
        }

        private void WrapPanel_MouseMove(object sender, MouseEventArgs e)
        {
            dragSelectManager.HandleMouseMove(e);
        }

        private void WrapPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragSelectManager.HandleMouseUp(e);
        }



        private void WrapPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _wrapPanel = sender as Microsoft.Windows.Controls.WrapPanel;
            // Only whole columns count, so a width of 430 with ItemWidth 100 gives 4. The panel is
            // captured here, so drag selection and arrow keys do nothing before its first size
            // change.
            _cols = (int)(e.NewSize.Width / _wrapPanel.ItemWidth);
        }

        /// <summary>
        /// 对象按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WrapPanel_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Shift:
                case Key.Ctrl:
                case Key.Alt:
                    break;
                case Key.Enter:
                    // Enter opens an item only when exactly one item is selected.
                    if (_selectedItems.Count == 1)
                    {
                        FileSystem.FileNode f = _selectedItems[0].Content as FileSystem.FileNode;
                        OnItemDoubleClick(new ItemDoubleClickEventArgs(f.Info.Path, f.IsDirectory));
                    }
                    break;
                case Key.Back:
                    break;
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    HandleKeyMove(e);
                    break;
                default:
                    HandleKeySearch(e);
                    break;
            }
        }

        private void HandleKeyMove(KeyEventArgs e)
        {
            // Arrow keys act only when exactly one item is selected.
            if (_selectedItems.Count == 1 && _wrapPanel != null)
            {
                ListBoxItem current = _selectedItems[0];
                int index = -1;
                switch (e.Key)
                {
                    case Key.Up:
                        // Syncs the ListBox index with the tracked selection so that the move
                        // starts from it.
                        lbFile.SelectedItem = current;//每次按键,焦点在当前这个上
                        // Up in the first row and Down in the last row stay put. Example with
                        // _cols 4: from index 6, Up gives 2, and Down gives 10 if it exists, else
                        // 6.
                        index = lbFile.SelectedIndex - _cols;
                        if (index < 0) index = lbFile.SelectedIndex;
                        break;
                    case Key.Down:
                        lbFile.SelectedItem = current;
                        index = lbFile.SelectedIndex + _cols;
                        if (index >= lbFile.Items.Count) index = lbFile.SelectedIndex;
                        break;
                    case Key.Left:
                        lbFile.SelectedItem = current;
                        index = lbFile.SelectedIndex - 1;
                        break;
                    case Key.Right:
                        lbFile.SelectedItem = current;
                        index = lbFile.SelectedIndex + 1;
                        break;
                }
                  // Left from the first item and Right from the last are clamped here.
                  if (index < 0) index = 0;
                  if (index >= lbFile.Items.Count) index = lbFile.Items.Count - 1;
                SelectOneItem(lbFile.Items[index] as ListBoxItem);
                lbFile.SelectedIndex = index;
                e.Handled = true;
            }
        }

        private void HandleKeySearch(KeyEventArgs e)
        {
            if (lbFile.Items.Count == 0) return;
            ListBoxItem current = null;
            if (_selectedItems.Count > 0) current = _selectedItems[0];

            string key = e.Key.ToString().ToUpper();

            // Maps key names to characters: "D7" to "7", "NUMPAD3" to "3" and "SPACE" to a space.
            if (key.Length == 2 && key.Substring(0, 1) == "D")
                key = key.Substring(1, 1);
            else if (key.Length == 7 && key.Substring(0, 6) == "NUMPAD")
                key = key.Substring(6, 1);
            else if (key == "SPACE")
                key = " ";

            Regex r = new Regex("^[ A-Z0-9]$");


            if (r.IsMatch(key))
            {
                string matchkey = key;
                bool same = true;
                // Example: "A" then "A" within the delay cycles through names starting with A. "A"
                // then "B" searches for "AB" from the current item.
                if ((DateTime.Now - _lastKeyTime).TotalMilliseconds > KeySearchDelayMS)
                {
                    _inputStr = key;
                }
                else
                {
                    // same stays true only when every earlier typed character equals this key. In
                    // that case the single key is searched from the next item.
                    foreach (char c in _inputStr)
                    {
                        if (c.ToString() != key) same = false;
                    }
                    if (!same) matchkey = _inputStr + key;
                    _inputStr += key;
                }

                _lastKeyTime = DateTime.Now;
                e.Handled = true;

                lbFile.SelectedItem = current;
                // With a repeated key and nothing selected, SelectedIndex is -1, so the search
                // starts at item 0.
                int start = same ? lbFile.SelectedIndex + 1 : lbFile.SelectedIndex;

                //顺序依次查找

                for (int i = start, j = 0; j < lbFile.Items.Count; i++, j++)
                {
                    // Wraps around so that the whole list is checked once, beginning at start.
                    i %= lbFile.Items.Count;
                    FileSystem.FileNode file = (lbFile.Items[i] as ListBoxItem).Content as FileSystem.FileNode;
                    if (file.Name.ToUpper().StartsWith(matchkey))
                    {
                        SelectOneItem(lbFile.Items[i] as ListBoxItem);
                        //直接改lbFile.SelectedIndex时,也会触发selectedchanged事件
                        lbFile.SelectedItem = lbFile.Items[i] as ListBoxItem;
                        return;
                    }
                }
                //仍找不到,放弃本次搜索                
                SelectOneItem(current);//恢复
                lbFile.SelectedItem = current;//恢复
                // Dropping the typed text makes the next key begin a new search.
                _inputStr = string.Empty;
                return;
            }
        }

        public FileSystem.FileNode CurrentFolder
        {
            // Never returns null. With no folder set, a new empty FileSystem.FileNode is returned on every
            // call.
            get { if (_currentFolder != null) return _currentFolder; else return new FileSystem.FileNode(); }
            set { _currentFolder = value; }
        }

        private FileSystem.FileNode _currentFolder = null;

        #endregion
        #region 文件显示相关
        public void FillListBox(List<FileSystem.FileNode> fileList, FileSystem.FileNode parentPath, string selectPath)
        {
            _selectedItems.Clear();
            lbFile.Items.Clear();
            CurrentFolder = parentPath;
            if (fileList != null)
            {
                foreach (FileSystem.FileNode f in fileList)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = f;
                    item.Style = SFileViewerItem;// 加上item的style
                    lbFile.Items.Add(item);
                    // A match sets only the ListBox selection. It is not added to _selectedItems,
                    // so SelectedFile stays null until an item is selected.
                    if (f.Info.Path == selectPath)
                        lbFile.SelectedItem = item;
                }
                // Raised only when fileList is not null, even though the items are cleared either
                // way.
                OnFolderChanged(new ParentFolderChangedEventArgs(CurrentFolder));
            }
        }

        //panel的左键事件被处理的结果
        private void HandleContainerButtonDown(MouseButtonEventArgs e)
        {
            // Holding Ctrl keeps the current selection, so the drag toggles items against it.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                UnSelectAll();
            }
            _sIndex.Clear();
            _lastSIndex.Clear();
            dragSelectManager.HandleMouseDown(e, _wrapPanel);
            dragSelectManager.HandleMouseMove(e);
        }

        // ListBoxItem的左键事件被处理的结果
        private void HandleItemButtonDown(ListBoxItem item, MouseButtonEventArgs e)
        {
            if (item != null)
            {
                lbFile.SelectedItem = item;
                SelectOneItem(item);
            }
        }

        // 悬停属性
        // action:弹出气泡
        // property:绑定内容
        private ListBoxItem _hoverItem = null;
        private void ItemGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid g = sender as Grid;
            ToolTip tip = new ToolTip();
            Binding binding = new Binding("ToolTip");
            // The source is the Grid's Tag, and the tooltip shows that object's ToolTip property,
            // updated one way.
            binding.Source = g.Tag;
            binding.Mode = BindingMode.OneWay;
            tip.SetBinding(ToolTip.ContentProperty, binding);
            ToolTipService.SetToolTip(g, tip);
        }
        #endregion

        public FileViewerSelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        public event ParentFolderChangedEventHandler FolderChanged;
        /// <summary>
        /// 当ParentPath改变时
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFolderChanged(ParentFolderChangedEventArgs e)
        {
            if (FolderChanged != null)
                FolderChanged(this, e);
        }

        public event ItemDoubleClickEventHandler ItemDoubleClick;

        protected virtual void OnItemDoubleClick(ItemDoubleClickEventArgs e)
        {
            if (ItemDoubleClick != null)
                ItemDoubleClick(this, e);
        }

        public event EventHandler<ItemMouseHoverEventArgs> ItemMouseHover;

        protected virtual void OnItemMouseHover(ItemMouseHoverEventArgs e)
        {
            if (ItemMouseHover != null)
                ItemMouseHover(this, e);
        }

        /// <summary>
        /// 得到选中对象
        /// </summary>
        public FileSystem.FileNode SelectedFile
        {
            get
            {
                // With several items selected, this returns the first one added, not the first in
                // list order.
                if (_selectedItems.Count > 0)
                    return _selectedItems[0].Content as FileSystem.FileNode;
                else return null;
            }
        }

        public List<FileSystem.FileNode> SelectedFiles
        {
            get
            {
                List<FileSystem.FileNode> list = new List<FileSystem.FileNode>();
                foreach (var s in _selectedItems)
                {
                    list.Add(s.Content as FileSystem.FileNode);
                }
                return list;
            }
        }

        /// <summary>
        /// Extended mode, which allows drag selection, is the default.
        /// </summary>
        private FileViewerSelectionMode selectionMode = FileViewerSelectionMode.Extended;
    }
}
