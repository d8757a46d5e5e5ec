/*
 * Combines a text box with a popup data grid for picking members. Grid selections are written into
 * the text as IDs separated by semicolons. Reading SelectedMembers or SelectedMember uses the grid
 * selection when there is one, and otherwise parses that text against ItemsSource. IsPopOpen opens
 * and closes the popup, and closing it after a user-driven change raises OnSelected through the
 * dispatcher. ArrangePopup places the grid below or above the control depending on the room
 * available, and it stretches outCanvas over the host so that a click outside the grid closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Syriren.Manage.MemberList
{
    public partial class PeerPicker : UserControl, IPeerPicker, IDisposable
    {
        /// <summary>
        /// ArrangePopup compares the free space below and above against this cap to choose where
        /// the grid opens and how tall it may grow.
        /// </summary>
        public const double DefaultPopupMaxHeight = 400d;//如果高度不够，那么就上错。

        /// <summary>
        /// Raised through RaiseOnSelected in two cases: when the popup closes after a user-driven
        /// selection change, or when Enter is pressed and the text resolves to a member.
        /// </summary>
        public event EventHandler OnSelected;

        #region ///////选点方法////////
        public void FocusText()
        {
            this.txtPeer.Focus();
        }
        /// <summary>
        /// Without a grid selection, all whitespace is removed from the text, the text is split on
        /// ';', and every ItemsSource member whose ID matches a piece is kept, ignoring case under
        /// the current culture. For example, "a1; B2;" becomes the pieces a1, B2 and an empty
        /// piece. The result follows ItemsSource order, and any exception during filtering yields
        /// an empty list.
        /// </summary>
        public List<Member> SelectedMembers
        {
            get
            {
                List<Member> selected = new List<Member>();

                if (this.dataGrid.SelectedItems.Count > 0)
                {
                    foreach (Member m in this.dataGrid.SelectedItems)
                    {
                        selected.Add(m);
                    }
                }
                else
                {
                    string str = this.txtPeer.Text;
                    if (str != null)
                    {
                        Regex r = new Regex("\\s");
                        var split = r.Replace(str, "").Split(';');
                        try
                        {
                            selected = this.ItemsSource.Where(m => split.Contains(m.ID, StringComparer.CurrentCultureIgnoreCase)).ToList();
                        }
                        catch { selected.Clear(); }
                    }
                }

                return selected;
            }
        }

        /// <summary>
        /// Returns the grid's selected item if there is one. Otherwise it returns the first
        /// ItemsSource member matching a typed ID, parsed as in SelectedMembers. When nothing
        /// matches, First throws and the catch returns null.
        /// </summary>
        public Member SelectedMember
        {
            get
            {
                if (this.dataGrid.SelectedItem != null)
                {
                    return this.dataGrid.SelectedItem as Member;
                }

                string str = this.txtPeer.Text.Trim();
                if (str != null)
                {
                    Regex r = new Regex("\\s");
                    var split = r.Replace(str, "").Split(';');
                    try
                    {
                        return this.ItemsSource.Where(m => split.Contains(m.ID, StringComparer.CurrentCultureIgnoreCase)).First();
                    }
                    catch { return null; }
                }

                return null;
            }
        }
        public string Text
        {
            get
            {
                return this.txtPeer.Text;
            }
            set
            {
                this.txtPeer.Text = value;
            }
        }
        /// <summary>
        /// ArrangePopup measures the control's vertical position and the available height against
        /// this element; when it is null, the height comes from the application root visual.
        /// </summary>
        FrameworkElement _positionParent;
        public FrameworkElement PositionParent
        {
            get
            {
                return _positionParent;
            }
            set
            {
                _positionParent = value;
            }
        }
        /// <summary>
        /// Starts as true so that the constructor's assignment of false gets past the equality
        /// guard and really closes the popup.
        /// </summary>
        bool _isPopOpen = true;
        public bool IsPopOpen
        {
            get
            {
                return _isPopOpen;
            }
            set
            {
                // The equality guard means that setting the same value again neither clears the
                // selection nor raises OnSelected again.
                if (_isPopOpen == value) return;
                _isPopOpen = value;
                if (_isPopOpen)
                {
                    // Opening clears the grid selection without marking it dirty, positions the
                    // grid, opens the popup and moves focus to the grid.
                    ClearSelectionInternal();
                    ArrangePopup();
                    this.popParent.IsOpen = true;
                    this.dataGrid.Focus();
                }
                else
                {
                    this.popParent.IsOpen = false;
                    // Closing raises OnSelected only if the user changed the selection since the
                    // last raise, and it resets the flag for the next round.
                    if (_dirty)
                    {
                        _dirty = false;
                        RaiseOnSelected(EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Captured once at construction. It is used for the size checks in ArrangePopup and for
        /// the Resized subscription.
        /// </summary>
        Content _host = Application.Current.Host.Content;
        /// <summary>
        /// Runs ArrangePopup on every arrange pass, so the grid's placement follows any move or
        /// resize of the control.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangePopup();
            return base.ArrangeOverride(finalSize);
        }

        private void ArrangePopup()
        {
            // Until the host and the control both have nonzero size, the space calculation below
            // would be meaningless, so placement is skipped.
            if (_host.ActualWidth == 0 || _host.ActualHeight == 0) return;//!!!很重要。
            if (this.ActualWidth == 0 || this.ActualHeight == 0) return;
            // Each pass first resets the grid to the defaults: width matching the layout root, no
            // vertical offset, and height capped at DefaultPopupMaxHeight.
            this.dataGrid.Width = this.LayoutRoot.ActualWidth;
            this.dataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            (this.dataGrid.RenderTransform as TranslateTransform).Y = 0;
            this.dataGrid.MaxHeight = DefaultPopupMaxHeight;


            //2.进行推算 渲染高度。
            var trans = this.cvParent.TransformToVisual(this.PositionParent);
            // loc is the top of cvParent in PositionParent coordinates, and spaceBelow is the root
            // height remaining under that point.
            var loc = trans.Transform(new Point(0d, 0d)).Y;
            var root = this.PositionParent == null ? Application.Current.RootVisual as FrameworkElement : this.PositionParent;
            var spaceBelow = root.ActualHeight - loc;

            // If at least 400 fits below, the grid stays below. If not, and less than 400 also
            // fits above, the larger side wins. For example, with root 600, loc 350 and control
            // height 30, spaceBelow is 250 and spaceAbove is 320, so MaxHeight becomes 320 and Y
            // becomes -350. If the space above is at least 400, the grid is shifted up by the
            // control height plus its own rendered height.
            if (spaceBelow < DefaultPopupMaxHeight)
            {
                var spaceAbove = loc - this.ActualHeight;
                if (spaceAbove < DefaultPopupMaxHeight)
                {
                    if (spaceBelow > spaceAbove)
                    {
                        this.dataGrid.MaxHeight = spaceBelow;
                    }
                    else
                    {
                        this.dataGrid.MaxHeight = spaceAbove;
                        (this.dataGrid.RenderTransform as TranslateTransform).Y = -(this.ActualHeight + spaceAbove);
                    }
                }
                else
                {
                    (this.dataGrid.RenderTransform as TranslateTransform).Y = -(this.ActualHeight + dataGrid.ActualHeight);
                }
            }

            //3.可见性增强。
            this.outCanvas.Width = Application.Current.Host.Content.ActualWidth;
            // outCanvas is sized to the host content. Its transform is cvParent's transform to the
            // root after Tools.InvertMatrix rewrites the matrix. Its mouse-down handler closes the
            // popup.
            this.outCanvas.Height = Application.Current.Host.Content.ActualHeight;

            var transfromParent = this.cvParent.TransformToVisual(null) as MatrixTransform;
            var mtx = transfromParent.Matrix;
            Tools.InvertMatrix(mtx, out mtx);

            transfromParent.Matrix = mtx;
            this.outCanvas.RenderTransform = transfromParent;
        }


        PeerPickerSelectionMode  _selectionMode;
        /// <summary>
        /// Copied onto the grid's selection mode. Any other value only fails a debug assertion: the
        /// field is still stored, but the grid keeps its previous mode.
        /// </summary>
        public PeerPickerSelectionMode  SelectionMode
        {
            get
            {
                return _selectionMode;
            }
            set
            {
                if (_selectionMode == value) return;
                _selectionMode = value;
                if (_selectionMode == PeerPickerSelectionMode.Single)
                {
                    this.dataGrid.SelectionMode = DataGridSelectionMode.Single;
                }
                else if (_selectionMode == PeerPickerSelectionMode.Extended)
                {
                    this.dataGrid.SelectionMode = DataGridSelectionMode.Extended;
                }
                else
                {
                    Debug.Assert(false, "bad SelectionMode");
                }
            }
        }

        IEnumerable<Member> _itemsSource;
        /// <summary>
        /// Falls back to User.Current.Peers whenever the field is null, including after null is
        /// assigned. Only the text lookups use this collection; the grid is bound to
        /// User.Current.SortedMembers in the constructor.
        /// </summary>
        public IEnumerable<Member> ItemsSource
        {
            get
            {
                if (_itemsSource == null)
                {
                    _itemsSource = User.Current.Peers;
                }

                return _itemsSource;
            }

            set
            {
                _itemsSource = value;
            }
        }


        DoubleClickHelper _doubleClickHelper = new DoubleClickHelper();
        public PeerPicker()
        {
            InitializeComponent();
            // In the design tool, everything after InitializeComponent is skipped, including the
            // data binding and the event hookups.
            if (DesignerProperties.IsInDesignTool) return;

            // Closes the popup through the property setter, which works because _isPopOpen starts
            // as true.
            this.IsPopOpen = false;
            this.dataGrid.MaxHeight = DefaultPopupMaxHeight;
            dataGrid.ItemsSource = User.Current.SortedMembers;
            MouseWheelHelper.AddClient(this.dataGrid);

            this.dataGrid.SelectionChanged += new SelectionChangedEventHandler(dataGrid_SelectionChanged);

            this.Loaded += new RoutedEventHandler(PeerPicker_Loaded);


        }

        void PeerPicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove-then-add keeps a single Resized subscription if the control is loaded more
            // than once.
            this._host.Resized -= Host_Resized;
            this._host.Resized += Host_Resized;
        }

        void Host_Resized(object sender, EventArgs e)
        {
            // Any resize of the host closes the popup, and this raises OnSelected if a user change
            // is still pending.
            this.IsPopOpen = false;
        }

        /// <summary>
        /// Set when ClearSelectionInternal clears the grid, so that the SelectionChanged event this
        /// causes neither marks the picker dirty nor rewrites the text.
        /// </summary>
        bool _ignoreNextDGSChange = false;

        /// <summary>
        /// True after a user-driven selection change. Closing the popup reads it and resets it.
        /// </summary>
        bool _dirty = false;
        void ClearSelectionInternal()
        {
            if (this.dataGrid.SelectedItem != null)
            {
                _ignoreNextDGSChange = true;
                this.dataGrid.SelectedItem = null;
            }
        }
        void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ignoreNextDGSChange) {
                _ignoreNextDGSChange = false;
                return;
            }

            // Each user change rewrites the text from the whole grid selection. In single mode,
            // picking an item closes the popup at once, which raises OnSelected.
            if (!_dirty) _dirty = true;
            SyncSelectedMembers();
            if (this.SelectionMode == PeerPickerSelectionMode.Single)
            {
                if (this.dataGrid.SelectedItem != null)
                {
                    this.IsPopOpen = false;
                }
            }
        }

        /// <summary>
        /// Produces each ID followed by ';', for example members a1 and b2 give "a1;b2;". An empty
        /// selection gives an empty text.
        /// </summary>
        private void SyncSelectedMembers()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Member m in this.dataGrid.SelectedItems)
            {
                sb.Append(m.ID).Append(";");
            }
            this.txtPeer.Text = sb.ToString();
        }


        #endregion

        #region ////////Event Handler//////////////
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.IsPopOpen = !this.IsPopOpen;
        }

        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column.Header.ToString() == "IP")
            {
                e.Column.DisplayIndex = 1;
            }
            else
            {
                if (e.Column.Header.ToString() == "Alias")
                {
                    
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }

            e.Column.CellStyle = this.Resources["DataGridCell"] as Style;
        }

        /// <summary>
        /// Enter raises OnSelected without closing the popup, and only when SelectedMember resolves
        /// to a member.
        /// </summary>
        private void txtPeer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.SelectedMember != null)
                {
                    RaiseOnSelected(EventArgs.Empty);
                }
            }
        }





        /// <summary>
        /// The raise is posted to the dispatcher, so handlers run after the current input or
        /// property change has finished. The null check happens when the posted call runs.
        /// </summary>
        void RaiseOnSelected(EventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (OnSelected != null) OnSelected(this, e);
            });
        }

        private void Root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _doubleClickHelper.CheckMouseDown(e);
            // Handles the event and closes the popup whenever the helper's click count is even.
            if (_doubleClickHelper.ClickCount % 2 == 0)
            {
                e.Handled = true;
                IsPopOpen = false;
            }

        }
        #endregion

        #region ////////Dispose/////////
        /// <summary>
        /// Detaches the host Resized handler and swallows any error. A later Loaded event would
        /// attach it again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this._host.Resized -= Host_Resized;
            }
            catch { }
        }
        #endregion

        private void outCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the full-host canvas outside the grid closes the popup.
            IsPopOpen = false;

        }

        private void ColumnHeadersPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

    }
}
