/*
 * Builds each templated control on the UI thread through StandInHost.Run, adds it to
 * PubApp.LayoutRoot, then finds named parts inside its applied template. PopOf finds the control's
 * Popup in its first visual child. Each test drives input through StandInHost, such as mouse
 * enter, resize or direct calls, and counts the control's events through closures. It removes its
 * controls from LayoutRoot at the end, so the next test in the shared collection starts from the
 * same root.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Syriren.Controls;
using Syriren.Tests.Pub;
using Xunit;

namespace Syriren.Tests.Controls
{
    /// <summary>The controls whose look is their default template (Syriren.Controls themes/generic.xaml).</summary>
    [Collection("SilverlightStandIn")]
    public class TemplatedControlTests
    {
        /// <summary>
        /// Searches the template root, the control's first visual child, for the first Popup by
        /// type. If that gives null, it falls back to the part named PopParent, whose cast throws
        /// if that part is not a Popup. The control must already have its template, or
        /// ChildrenOf(c)[0] has nothing to return.
        /// </summary>
        private static Popup PopOf(Control c)
        {
            return StandInHost.Run(() => MyVisualTreeHelper.GetFirstElementByType((FrameworkElement)StandInHost.ChildrenOf(c)[0], typeof(Popup)) as Popup
                ?? (Popup)((FrameworkElement)StandInHost.ChildrenOf(c)[0]).FindName("PopParent"));
        }

        [Fact]
        public void MouseOverPop_OpensOverItsOwnerAndClosesWhenTheHostResizes()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            // The handlers run on the UI thread, but the counters are read on the test thread, so
            // the exact-count asserts expect each input call to have run the handlers before it
            // returns.
            int opened = 0, closed = 0;
            Button owner = null;
            TextBlock tip = null;
            MouseOverPop pop = StandInHost.Run(() =>
            {
                owner = new Button { Content = "owner" };
                tip = new TextBlock { Text = "tip" };
                var p = new MouseOverPop { Content = tip };
                p.Opened += (s, e) => opened++;
                p.Closed += (s, e) => closed++;
                // Attach ties the pop to owner, so the mouse enter below goes to owner, not to the
                // pop itself.
                p.Attach(owner);
                PubApp.LayoutRoot.Children.Add(owner);
                PubApp.LayoutRoot.Children.Add(p);
                return p;
            });
            StandInHost.Drain();
            Popup popup = PopOf(pop);
            StandInHost.MouseEnter(owner, new Point());
            // The second enter on an already open pop must not raise Opened again, so opened stays
            // at 1.
            StandInHost.MouseEnter(owner, new Point());
            Assert.Equal(1, opened);
            // Read inside Run because the Popup and the TextBlock belong to the UI thread.
            StandInHost.Run(() => { Assert.True(popup.IsOpen); Assert.True(StandInHost.IsLive(tip)); });
            // Resizing the host content must close the open pop, and raise Closed exactly once.
            StandInHost.ResizeContent(800, 600);
            Assert.Equal(1, closed);
            StandInHost.Run(() => Assert.False(popup.IsOpen));
            StandInHost.Run(() => { PubApp.LayoutRoot.Children.Remove(owner); PubApp.LayoutRoot.Children.Remove(pop); });
        }

        [Fact]
        public void MineVan_ExpandsAfterItsDelayAndCollapses()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            int expanded = 0, collapsed = 0;
            MineVan van = StandInHost.Run(() =>
            {
                // Content is the face that gets hovered, and PopContent is what the popup shows
                // once expanded.
                var v = new MineVan { Content = new TextBlock { Text = "face" }, PopContent = new TextBlock { Text = "more" } };
                v.Expanded += (s, e) => expanded++;
                v.Collapsed += (s, e) => collapsed++;
                PubApp.LayoutRoot.Children.Add(v);
                return v;
            });
            StandInHost.Drain();
            Popup popup = PopOf(van);
            // The hover target is the template's ContentParent part, not the van itself.
            UIElement face = StandInHost.Run(() => (UIElement)((FrameworkElement)StandInHost.ChildrenOf(van)[0]).FindName("ContentParent"));
            StandInHost.MouseEnter(face, new Point());
            // Expansion waits for a delay, so expanded is still 0 right after the enter. WaitFor
            // then polls popup.IsOpen before the counter is checked again.
            Assert.Equal(0, expanded);
            Assert.True(PubApp.WaitFor(() => popup.IsOpen), "the pop did not open after the delay");
            Assert.Equal(1, expanded);
            // Collapse and Expand called directly take no delay: Collapsed fires at once, and the
            // later Expand brings expanded to 2 without waiting.
            StandInHost.Run(() => van.Collapse());
            Assert.Equal(1, collapsed);
            StandInHost.Run(() => { Assert.False(popup.IsOpen); van.Expand(); });
            Assert.Equal(2, expanded);
            StandInHost.Run(() => PubApp.LayoutRoot.Children.Remove(van));
        }

        [Fact]
        public void SyrirenComboBox_ShowsItsContent()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            SyrirenComboBox box = StandInHost.Run(() =>
            {
                var b = new SyrirenComboBox { Content = "chosen" };
                PubApp.LayoutRoot.Children.Add(b);
                return b;
            });
            StandInHost.Run(() =>
            {
                // MyContentPresenter is the template part that shows Content. It must follow
                // box.Content when it changes, not keep the value it had when the template was
                // applied.
                ContentPresenter cp = (ContentPresenter)((FrameworkElement)StandInHost.ChildrenOf(box)[0]).FindName("MyContentPresenter");
                Assert.Equal("chosen", cp.Content);
                box.Content = "other";
                Assert.Equal("other", cp.Content);
                PubApp.LayoutRoot.Children.Remove(box);
            });
        }
    }
}
