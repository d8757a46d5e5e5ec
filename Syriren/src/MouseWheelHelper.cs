/*
 * Routes browser mouse-wheel events to the registered ScrollViewer or DataGrid that the pointer is
 * over. AddClient stores per-element data in a shared dictionary and hooks MouseEnter and
 * MouseLeave, so the static client field tracks the hovered element. The static constructor
 * attaches OnMouseWheel to window and document events. OnMouseWheel reduces the raw delta to its
 * sign and dispatches on the element's exact type. ScrollViewers move by a quarter of their
 * height, and DataGrids scroll by row index through reflection and by setting a scrollbar's value.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Browser;
using System.Windows;
using System.Reflection;
using System.Windows.Controls.Primitives;
namespace Syriren
{
    public class MouseWheelHelper
    {
        /// <summary>
        /// Per-element data; for a DataGrid it also holds the row count, the first ScrollBar in its
        /// visual tree and a reflected method invoked with a row index.
        /// </summary>
        private class ClientInfo
        {
            public bool IsActive { get; set; }
            public FrameworkElement Element { get; set; }
            public int DataGridRows { get; set; }
            public ScrollBar Scroll { get; set; }
            public MethodInfo GetDataGridRow { get; set; }

            public ClientInfo(FrameworkElement Element, int rows)
            {
                this.Element = Element;
                // The type comparison is exact, so a subclass of DataGrid gets no row data or
                // scrollbar here.
                if (Element.GetType() == typeof(DataGrid))
                {
                    this.DataGridRows = rows;
                    if (((DataGrid)Element).ItemsSource != null)
                        this.GetDataGridRow = ((DataGrid)Element as DataGrid).ItemsSource.GetType().GetMethods()[3];
                    this.Scroll = MouseWheelHelper.FindScrollbar(Element as DataGrid);
                }
            }

        }

        /// <summary>
        /// The element under the pointer, or null; all three wheel handlers read this shared field.
        /// </summary>
        private static ClientInfo client = null;
        private static Dictionary<FrameworkElement, ClientInfo> clients = new Dictionary<FrameworkElement, ClientInfo>();

        /// <summary>
        /// Runs once, before the first static member is used, so the browser hooks are attached a
        /// single time for all clients.
        /// </summary>
        static MouseWheelHelper()
        {
            HtmlPage.Window.AttachEvent("DOMMouseScroll", OnMouseWheel);
            HtmlPage.Window.AttachEvent("onmousewheel", OnMouseWheel);
            HtmlPage.Document.AttachEvent("onmousewheel", OnMouseWheel);
        }

        public static void AddClient(FrameworkElement Element, int rows)
        {
            if (Element == null) return;
            // Handlers are attached only on first registration. A repeat call replaces the row
            // count only when rows is positive, so 0 keeps the old count.
            if (!clients.ContainsKey(Element))
            {
                clients.Add(Element, new ClientInfo(Element, rows));
                MouseEventHandler GotFocusHandler = null;
                MouseEventHandler LostFocusHandler = null;
                GotFocusHandler = delegate(object sender, MouseEventArgs e)
                {
                    // If RemoveClient has dropped the element, the handler detaches itself instead
                    // of making the element active again.
                    if (clients.ContainsKey(Element))
                    {
                        client = clients[Element];
                    }
                    else Element.MouseEnter -= GotFocusHandler;
                };
                LostFocusHandler = delegate(object sender, MouseEventArgs e)
                {
                    if (clients.ContainsKey(Element))
                    {
                        client = null;
                    }
                    else Element.MouseLeave -= LostFocusHandler;
                };

                Element.MouseEnter += GotFocusHandler;
                Element.MouseLeave += LostFocusHandler;
            }
            else if (rows > 0) clients[Element].DataGridRows = rows;
            // Registering also makes the element active at once, even when the pointer is not over
            // it.
            client = clients[Element];
        }

        static void OnMouseWheel(object sender, System.Windows.Browser.HtmlEventArgs args)
        {
            if (client == null) return;
            double mouseDelta = 0;
            ScriptObject eventObj = args.EventObject;
            // The detail value is negated and wheelDelta is used as is, so after Math.Sign a value
            // of 1 scrolls up and -1 scrolls down.
            if (eventObj.GetProperty("detail") != null && (double)eventObj.GetProperty("detail") != 0)
            {
                mouseDelta = -(double)eventObj.GetProperty("detail");
            }
            else if (eventObj.GetProperty("wheelDelta") != null)
            {
                mouseDelta = (double)eventObj.GetProperty("wheelDelta");
            }
            mouseDelta = Math.Sign(mouseDelta);
            if (client.Element.GetType()==typeof(ScrollViewer))
            {
                MouseWheelHelper.OnMouseWheelInScrollVeiewer(mouseDelta);
            }
            else if (client.Element.GetType() == typeof(DataGrid))
            {
                MouseWheelHelper.OnMouseWheelInDataGrid(mouseDelta);
            }
        }

        public static void OnMouseWheelInScrollVeiewer(double mouseDelta)
        {
            ScrollViewer scrollViewer = client.Element as ScrollViewer;
            // For example, a height of 400 gives a step of 100, and from offset 50 an upward notch
            // clamps to 0.
            double y = scrollViewer.ActualHeight / 4;

            if (mouseDelta > 0)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - y < 0 ? 0 : scrollViewer.VerticalOffset - y);
            }
            else if (mouseDelta < 0)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + y > scrollViewer.ScrollableHeight ? scrollViewer.ScrollableHeight : scrollViewer.VerticalOffset + y);
            }
        }

        public static void OnMouseWheelInDataGrid(double mouseDelta)
        {
            DataGrid grid = client.Element as DataGrid;
            int rowNum = client.DataGridRows;
            ScrollBar scrollBar = (client.Scroll == null) ? FindScrollbar(grid) : client.Scroll;
            if (scrollBar == null)
                return;

            double rowHeight = Double.IsNaN(grid.RowHeight) ? 25 : grid.RowHeight;
            // Visible rows: a scrollbar height of 250 with rows of 25 gives 10, so step is 10 / 4
            // = 2.
            int vpRow = (int)(scrollBar.ActualHeight / rowHeight);
            if (client.GetDataGridRow == null)
            {
                MethodInfo[] methods = grid.ItemsSource.GetType().GetMethods();
                client.GetDataGridRow = methods[3];
            }

            // Nothing scrolls when every row fits in the viewport.
            if (rowNum < vpRow) return;

            int step = vpRow / 4;
            if (step < 2) step = 2;

            // Caps the value at the last full page: 100 rows of 25 with a grid height of 260 give
            // 2500 - 260 = 2240.
            if (scrollBar.Value >= rowNum * rowHeight - grid.ActualHeight)
                scrollBar.Value = rowNum * rowHeight - grid.ActualHeight;
            int firstRow;
            if (mouseDelta > 0)
            {
                firstRow = (int)(scrollBar.Value / rowHeight);
                if (firstRow > rowNum - 1)
                {
                    firstRow = rowNum - vpRow;
                }
                // Moving up from value 500 gives firstRow 20, so the target is row 18 and the
                // value becomes 450. Targets inside the first page reset it to 0.
                int firstStyledRow = firstRow - step;
                if (firstStyledRow < 1) firstStyledRow = 0;  
                if (firstStyledRow > rowNum - 1) firstStyledRow = rowNum - 1;
                grid.ScrollIntoView(client.GetDataGridRow.Invoke(grid.ItemsSource, new object[]{firstStyledRow}), grid.Columns[0]);

                if (firstStyledRow < vpRow)
                    scrollBar.Value = 0;
                else
                    scrollBar.Value = firstStyledRow * rowHeight;
            }
            else
            {
                // Moving down counts from the bottom visible row: (500 + 260) / 25 truncates to
                // 30. The target is row 32, and the value becomes (32 - 10) * 25 = 550.
                firstRow = (int)((scrollBar.Value + grid.ActualHeight) / rowHeight);
                if (firstRow > rowNum - 1) firstRow = rowNum - 1;

                if (scrollBar.Value == 0) firstRow = vpRow;

                int firstStyledRow = firstRow + step;
                if (firstStyledRow < 1) firstStyledRow = 0;  
                if (firstStyledRow > rowNum - 1) firstStyledRow = rowNum - 1;

                grid.ScrollIntoView(client.GetDataGridRow.Invoke(grid.ItemsSource, new object[] { firstStyledRow }), grid.Columns[0]);

                if ((rowNum - firstStyledRow) < vpRow)
                    scrollBar.Value = rowNum * rowHeight; 
                else
                    scrollBar.Value = (firstStyledRow - vpRow) * rowHeight;
            }
            // The maximum is reset to the total row height after each scroll.
            scrollBar.Maximum = rowNum * rowHeight;
        }

        public static void RemoveClient(FrameworkElement Element)
        {
            if (Element != null)
            {
                // The mouse handlers stay attached and remove themselves the next time they fire.
                if (clients.ContainsKey(Element)) clients.Remove(Element);
            }
        }

        public static ScrollBar FindScrollbar(DataGrid dataGrid)
        {
            return MyVisualTreeHelper.GetFirstElementByType(dataGrid, typeof(ScrollBar)) as ScrollBar;
        }

    }

}
