/*
 * Checks WrapBox as a user drives it: the items it shows for a bound collection, how clicks change
 * SelectedItems under each selection mode, and that a double click raises ItemDoubleClick. Shown
 * reads the element at an index from the inner ListBox named lbItems. Every read or write of
 * control state goes through StandInHost.Run on the UI thread.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syriren.Controls;
using Syriren.Tests.Pub;
using Xunit;

namespace Syriren.Tests.Controls
{
    /// <summary>The WrapBox as 026's peer picker fills it (ItemsSource, SelectedItems, ItemDoubleClick), clicked by a user.</summary>
    [Collection("SilverlightStandIn")]
    public class WrapBoxTests
    {
        private static UIElement Shown(WrapBox box, int index)
        {
            // Items are cast to UIElement, so the box is expected to fill lbItems with item
            // containers, not the raw strings.
            return StandInHost.Run(() => (UIElement)((ListBox)box.FindName("lbItems")).Items[index]);
        }

        [Fact]
        public void WrapBox_ShowsItemsAndReportsSingleAndExtendedSelections()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            ObservableCollection<string> peers = new ObservableCollection<string> { "alice", "bob", "carol" };
            bool doubleClicked = false;
            WrapBox box = StandInHost.Run(() =>
            {
                var b = new WrapBox { ItemsSource = peers };
                b.ItemDoubleClick += (s, e) => doubleClicked = e.Item.DataContext.Equals("carol");
                PubApp.LayoutRoot.Children.Add(b);
                return b;
            });
            StandInHost.Run(() =>
            {
                ListBox list = (ListBox)box.FindName("lbItems");
                // Each ListBoxItem's first child is a TextBlock, whose texts must match the source
                // collection in order.
                Assert.Equal(peers, list.Items.Cast<ListBoxItem>().Select(i => ((TextBlock)StandInHost.ChildrenOf(i)[0]).Text));
            });

            // A plain click replaces the selection: clicking alice and then bob leaves only bob.
            StandInHost.MouseDown(Shown(box, 0), new Point(), 1);
            StandInHost.MouseDown(Shown(box, 1), new Point(), 1);
            Assert.Equal(new object[] { "bob" }, StandInHost.Run(() => box.SelectedItems.Cast<object>().ToArray()));

            // The modifier is set before and cleared after one click, so Control applies to that
            // click only. With it, carol is added beside bob.
            StandInHost.Run(() => Keyboard.Modifiers = ModifierKeys.Control);
            StandInHost.MouseDown(Shown(box, 2), new Point(), 1);
            StandInHost.Run(() => Keyboard.Modifiers = ModifierKeys.None);
            Assert.Equal(new object[] { "bob", "carol" }, StandInHost.Run(() => box.SelectedItems.Cast<object>().ToArray()));

            // In Single mode the Control modifier has no effect, and the click on alice replaces
            // the whole selection.
            StandInHost.Run(() => box.SelectionMode = WrapBoxSelectionMode.Single);
            StandInHost.Run(() => Keyboard.Modifiers = ModifierKeys.Control);
            StandInHost.MouseDown(Shown(box, 0), new Point(), 1);
            StandInHost.Run(() => Keyboard.Modifiers = ModifierKeys.None);
            Assert.Equal(new object[] { "alice" }, StandInHost.Run(() => box.SelectedItems.Cast<object>().ToArray()));

            // A click count of 2 raises ItemDoubleClick. The handler's Equals check is true only
            // for carol's DataContext.
            StandInHost.MouseDown(Shown(box, 2), new Point(), 2);
            Assert.True(doubleClicked);
            StandInHost.Run(() => PubApp.LayoutRoot.Children.Remove(box));
        }
    }
}
