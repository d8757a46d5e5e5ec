/*
 * Renders one top-level menu whose header text and drop-down items come from the owning TopMenu's
 * menuList entry for its name. Hovering the header shows the item canvas and darkens the border,
 * and leaving hides it again. Whenever its border resizes, the control records itself in
 * TopMenu.menusWidth at its key position. Once every menu has reported, the left margins are
 * recomputed so the zero-width entries line up side by side. Picking an item sends its text to
 * Page.MenuDo on the root visual and closes the drop-down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;

namespace Syriren.Desktop
{
    public partial class MenuControl : UserControl
    {
        private TopMenu topMenu;
        private string name;
        /// <summary>
        /// Fully opaque border brushes: Bisque marks the idle state and DarkRed the hovered state.
        /// </summary>
        SolidColorBrush Bisque = new SolidColorBrush() { Color = new Color() { A = 0xFF, B = 0xC4, G = 0xE4, R = 0xFF } };
        SolidColorBrush DarkRed = new SolidColorBrush() { Color = new Color() { A = 0xFF, B = 0x00, G = 0x00, R = 0x8B } };
        public MenuControl(TopMenu menu, string n)
        {
            topMenu = menu;
            name = n;
            // Required to initialize variables
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MenuControl_Loaded);
        }
        private void MenuControl_Loaded(object sender, EventArgs e)
        {
            menuName.Text = name;
            // The item list is looked up by this menu's name, so name must be a key of menuList,
            // which TopMenu ensures by building each control from its own keys.
            menus.ItemsSource = topMenu.menuList[name];
            menusCanvas.Visibility = Visibility.Collapsed;
            menuBorder.BorderBrush = Bisque;
            menuBorder.SizeChanged += new SizeChangedEventHandler(menuBorder_SizeChanged);
        }

        private void menuBorder_SizeChanged(object sender, EventArgs e)
        {
            // Index is the menu's position among menuList keys. A later resize overwrites the
            // entry already stored at that index.
            topMenu.menusWidth[topMenu.menuList.Keys.ToList().IndexOf(name)] = this;
            // Layout waits until every menu has an entry, because reading an index that has not
            // been filled yet would throw.
            if (topMenu.menusWidth.Count == topMenu.menuList.Count)
            {
                double width = 0;
                for (int i = 0; i < topMenu.menuList.Count; i++)
                {
                    // The horizontal panel already adds up the margins of the zero-width menus, so
                    // each margin is the previous menu's width: with widths 40 and 50 the margins
                    // are 0, 40, 50.
                    topMenu.menusWidth[i].Margin = new Thickness(width, 0, 0, 0);
                    width = topMenu.menusWidth[i].menuBorder.ActualWidth;
                }
            }
        }
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            menusCanvas.Visibility = Visibility.Visible;
            menuBorder.BorderBrush = DarkRed;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            menusCanvas.Visibility = Visibility.Collapsed;
            menuBorder.BorderBrush = Bisque;
        }

        private void menus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises this event and leaves SelectedIndex at -1, so
            // nothing is dispatched then.
            if (menus.SelectedIndex == -1) return;
            Page p = Application.Current.RootVisual as Page;
            p.MenuDo(menus.SelectedItem.ToString());
            // Reuses the leave handler to collapse the list and restore the idle border after a
            // pick.
            Button_MouseLeave(null, null);
        }
    }
}
