/*
 * Shows a list of history records in a data grid, with the selected record's details in a data
 * form bound to the same list. Mouse moves, clicks on the row images and the Enter and Delete keys
 * each find the relevant HistoryInfo records. Hovered or selected records get their IsMouseOver
 * flag set. Clear actions pass records to the DelHistoryItem delegate, and browse actions open the
 * record's path in the file explorer. Column and field generation handlers keep only listed
 * properties and give them localized headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Syriren.Log;

namespace Syriren.V2v.AccessPeer
{
    public partial class History : UserControl
    {
        /// <summary>
        /// The record whose IsMouseOver flag is currently set; kept so the next update can clear
        /// it, leaving at most one record flagged at a time.
        /// </summary>
        private HistoryInfo _lastInfo = null;

        /// <summary>
        /// Setting assigns the same list to both the grid and the form so they share items; the
        /// getter reads the grid's source and yields null if it is not an IList.
        /// </summary>
        public IList ItemsSource
        {
            get { return dgHistory.ItemsSource as IList; }
            set
            {
                this.dgHistory.ItemsSource = value;
                this.dfmHistory.ItemsSource = value;
            }
        }

        /// <summary>
        /// Called with each record the user asks to delete; when null, clear clicks and the Delete
        /// key do nothing.
        /// </summary>
        DelHistoryItemHandler _DelHistoryItem;
        public DelHistoryItemHandler DelHistoryItem { get { return _DelHistoryItem; } set { _DelHistoryItem = value; } }

        public History()
        {
            // Required to initialize variables
            InitializeComponent();

            if (!DesignerProperties.IsInDesignTool)
            {
                dfmHistory.CommandButtonsVisibility = DataFormCommandButtonsVisibility.None;
                MouseWheelHelper.AddClient(dgHistory);
            }
        }

        private void imgClear_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = null;
            try
            {
                // First throws when no DataGridRow lies under the pointer, which the catch below
                // turns into a null row and a log entry.
                row = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), dgHistory)
                    .Where(item => item is DataGridRow)
                    .First() as DataGridRow;
            }
            catch
            {
                row = null;
                LogHelper.Log("can't find DataGridRow", LogType.ERROR);
            }
            if (row != null)
            {
                // info is null if the row's DataContext is not a HistoryInfo, and the delegate is
                // then still called with null.
                HistoryInfo info = row.DataContext as HistoryInfo;
                if (_DelHistoryItem != null)
                    _DelHistoryItem(info);
            }
        }

        private void imgBrowse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = null;
            try
            {
                row = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), dgHistory)
                    .Where(item => item is DataGridRow)
                    .First() as DataGridRow;
            }
            catch
            {
                row = null;
                LogHelper.Log("can't find DataGridRow", LogType.ERROR);
            }
            if (row != null)
            {
                HistoryInfo info = row.DataContext as HistoryInfo;
                Browse(info);
            }
        }

        private void Browse(HistoryInfo info)
        {
            if (info != null)
            {
                // Only paths containing a backslash are opened; any other path is ignored without
                // a message.
                if (info.Path.Contains('\\'))
                {
                    uint retval = uint.MaxValue;
                    string path = info.Path;
                    retval = SyrirenProxy.Login.AccountController.LocalApps.SelectFileInExplorer(path);
                    Tools.NotifyFail(retval);
                    // A non-zero result from the explorer call is treated as failure and reported
                    // with the path.
                    if (retval != 0)
                    {
                        MsgBox.Error(String.Format(Syriren.V2v.Resources.Strings.openFolderFail, path), "HistoryBrowse");
                    }
                }
            }
        }

       
        /// <summary>
        /// Only the five listed properties get columns; Type is replaced by a fixed, non-resizable
        /// template column taken from the control's resources.
        /// </summary>
        private void dgHistory_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Type":
                    e.Column.Width = new DataGridLength(60);
                    var templateCol = new DataGridTemplateColumn();
                    templateCol.CellTemplate = Resources["TypeTemplate"] as DataTemplate;
                    templateCol.Header = string.Empty;
                    e.Column = templateCol;
                    e.Column.CanUserResize = false;
                    break;
                case "Name":
                    e.Column.Header = Syriren.V2v.Resources.Strings.name;
                    break;
                case "PeerIp":
                    e.Column.Header = Syriren.V2v.Resources.Strings.peer;
                    break;
                case "State":
                    e.Column.Header = Syriren.V2v.Resources.Strings.status;
                    break;
                case "StopTime":
                    e.Column.Width = new DataGridLength(150);
                    e.Column.Header = Syriren.V2v.Resources.Strings.stopTime;
                    break;
                default:
                    // Any property not listed gets no column.
                    e.Cancel = true;
                    break;
            }
        }
        
        /// <summary>
        /// Uses the first DataGridRow found under the pointer; when there is none, row stays null
        /// and the hover flag is cleared.
        /// </summary>
        void target_MouseMove(object sender, MouseEventArgs e)
        {
            DataGridRow row = null;
            IEnumerable<UIElement> targets = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), dgHistory);
            foreach (UIElement item in targets)
            {
                if (item is DataGridRow)
                {
                    row = item as DataGridRow;
                    break;
                }
            }
            UpdateButtonState(row, true);
        }


        /// <summary>
        /// Maps a row to its record; a null row, or a DataContext that is not a HistoryInfo, clears
        /// the flag without setting a new one.
        /// </summary>
        private void UpdateButtonState(DataGridRow row, bool visible)
        {
            if (row == null)
                InternalUpdateButtonState(null, visible);
            else
            {
                HistoryInfo info = row.DataContext as HistoryInfo;
                InternalUpdateButtonState(info, visible);
            }
        }

        /// <summary>
        /// Always clears the previous flag before setting the new one. For example, moving from
        /// record A to record B sets A false, sets B true and stores B; moving off all rows sets A
        /// false and stores null.
        /// </summary>
        private void InternalUpdateButtonState(HistoryInfo info, bool visible)
        {
            if (_lastInfo != null)
                _lastInfo.IsMouseOver = false;
            _lastInfo = null;

            if (info == null)
                return;

            if (info != null)
            {
                info.IsMouseOver = visible;
                _lastInfo = info;
            }
        }

        /// <summary>
        /// Handle the event raised by parent control
        /// </summary>
        public void HandleParentMouseMove(MouseEventArgs e)
        {
            // The sender is not used by the handler, so null is passed and only the event's
            // position matters.
            target_MouseMove(null, e);
        }
        
        private void dgHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the detail form on the selected record and marks that record as hovered,
            // replacing the flag set by mouse movement.
            dfmHistory.CurrentItem = dgHistory.SelectedItem;
            var item = dgHistory.SelectedItem as HistoryInfo;
            InternalUpdateButtonState(item, true);
        }

        /// <summary>
        /// Same whitelist idea as the grid, but with more fields; Type is hidden, and Path is shown
        /// in a wrapping text box.
        /// </summary>
        private void dfmHistory_AutoGeneratingField(object sender, DataFormAutoGeneratingFieldEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Type":
                    e.Cancel = true;
                    break;
                case "Name":
                    e.Field.Label = Syriren.V2v.Resources.Strings.name;
                    break;
                case "SelfIp":
                    e.Field.Label = Syriren.V2v.Resources.Strings.selfP;
                    break;
                case "PeerIp":
                    e.Field.Label = Syriren.V2v.Resources.Strings.peer;
                    break;
                case "State":
                    e.Field.Label = Syriren.V2v.Resources.Strings.status;
                    break;
                case "Size":
                    e.Field.Label = Syriren.V2v.Resources.Strings.size;
                    break;
                case "StartTime":
                    e.Field.Label = Syriren.V2v.Resources.Strings.startTime;
                    break;
                case "StopTime":
                    e.Field.Label = Syriren.V2v.Resources.Strings.stopTime;
                    break;
                case "CompletedSize":
                    e.Field.Label = Syriren.V2v.Resources.Strings.completedSize;
                    break;
                case "Path":
                    e.Field.Label = Syriren.V2v.Resources.Strings.path;
                      (e.Field.Content as TextBox).TextWrapping = TextWrapping.Wrap;
                    break;
                default:
                        e.Cancel = true;
                    break;
            }
        }
        
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Marked handled up front; only the default branch gives unhandled keys back.
            e.Handled = true;
            HistoryInfo info;
            switch (e.Key)
            {
                case Key.Enter:
                    // The break leaves after the first selected item, so Enter browses just one
                    // record.
                    foreach (var item in dgHistory.SelectedItems)
                    {
                        info = (HistoryInfo)item;
                        Browse(info);
                        break;
                    }
                    break;
                case Key.Delete:
                    // The selection is copied first so the delete loop does not enumerate
                    // SelectedItems, which can change if the delegate removes items.
                    List<HistoryInfo> infos = new List<HistoryInfo>();
                    foreach (var item in dgHistory.SelectedItems)
                    {
                        info = (HistoryInfo)item;
                        infos.Add(info);
                    }
                    foreach (HistoryInfo item in infos)
                    {
                        info = item;
                        if (_DelHistoryItem != null)
                            _DelHistoryItem(info);
                    }
                    break;
                default:
                    e.Handled = false;
                    break;

            }
        }
    }
}
