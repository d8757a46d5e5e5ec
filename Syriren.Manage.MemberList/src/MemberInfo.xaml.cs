/*
 * Shows a member panel that can either size itself to its content or grow in from zero size
 * through the FakeIn storyboard. A caller passes the target height to SetFakeInOnLoaded before the
 * control loads, and the Loaded handler starts the storyboard once. When the storyboard completes,
 * an earlier SetAutoHeight call is repeated, so the panel goes back to content-driven height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Manage.MemberList
{
    public partial class MemberInfo : UserControl
    {
        public MemberInfo()
        {
            InitializeComponent();

            this.FakeIn.Completed+=new EventHandler(FakeIn_Completed);
        }

        /// <summary>
        /// Set only by SetAutoHeight; FakeIn_Completed reads it to decide whether to size the panel
        /// to its content again.
        /// </summary>
        bool _autoHeight;
        /// <summary>
        /// Disables vertical scrolling and clears the fixed heights on the control and its root. It
        /// then measures with unbounded space and returns the height the content wants.
        /// </summary>
        public  double SetAutoHeight()
        {
            _autoHeight = true;
            this.scroll.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;

            this.ClearValue(Grid.HeightProperty);
            this.LayoutRoot.ClearValue(Grid.HeightProperty);
            this.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            return this.DesiredSize.Height;
        }
        public void SetFakeInOnLoaded(double height)
        {
            // Collapses the panel to zero size so the storyboard grows it from nothing.
            this.Height = this.Width = 0d;

            // Removing the handler before adding it keeps a single subscription when this method
            // is called more than once.
            this.Loaded -= MemberInfo_Loaded;
            this.Loaded += MemberInfo_Loaded;

            string ms = @"设置上拉动画.(Debug.Assert)";
            System.Diagnostics.Debug.Assert(this.FakeIn.Children.Count == 3,ms);
            System.Diagnostics.Debug.Assert(this.FakeIn.Children[1] is DoubleAnimationUsingKeyFrames, ms);
            System.Diagnostics.Debug.Assert((this.FakeIn.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames.Count == 2, ms);

            (this.FakeIn.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = height;

        }

        void MemberInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the storyboard starts only on the first load after setup.
            this.Loaded -= MemberInfo_Loaded;

           
            this.FakeIn.Begin();
        }

        void FakeIn_Completed(object sender, EventArgs e)
        {
            if (_autoHeight)
            {
                this.SetAutoHeight();
            }
        }
    }
}
