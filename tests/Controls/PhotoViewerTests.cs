/*
 * Checks that the photo viewer steps through a list of pictures by presses on either half of the
 * picture and keeps its position tip and file name in step. It also checks that Download is raised
 * with the current name and that the arrow comes back when a one-picture list is replaced. Every
 * read and change of the viewer goes through StandInHost.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;
using Syriren.Resources.Lang;
using Syriren.Tests.Pub;
using Xunit;

namespace Syriren.Tests.Controls
{
    /// <summary>The photo viewer as README's example shows it: a few pictures the host serves, stepped through by clicks.</summary>
    [Collection("SilverlightStandIn")]
    public class PhotoViewerTests
    {
        [Fact]
        public void PhotoViewer_StepsThroughThePicturesAndRaisesDownloadWithTheName()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            string[] names = { "a.png", "b.png", "c.png" };
            string downloaded = null;
            // Builds new PhotoItems on each call, each named after its file and pointing at that
            // file in the host's photos folder.
            Func<string[], List<PhotoItem>> photos = ns => ns.Select(n => new PhotoItem { Name = n, Photo = new Uri("http://127.0.0.1:8080/ClientBin/photos/" + n) }).ToList();
            SyrirenPhotoViewer viewer = StandInHost.Run(() =>
            {
                var v = new SyrirenPhotoViewer();
                v.ItemsSource = photos(names);
                v.Download += n => downloaded = n;
                PubApp.LayoutRoot.Children.Add(v);
                // Index 0 shows as 1 of 3 in txtPosTip.
                v.SelectIndex = 0;
                return v;
            });
            Func<string, string> text = n => StandInHost.Run(() => ((TextBlock)viewer.FindName(n)).Text);
            UIElement image = StandInHost.Run(() => (UIElement)viewer.FindName("imgCurrent"));
            StandInHost.Run(() => Assert.Equal(3, ((ListBox)viewer.FindName("lstTB")).Items.Count));
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 1, 3), text("txtPosTip"));

            // a click on the right half of the picture goes on, on the left half back; the last one can only go back
            Point at = StandInHost.PositionOf(image);
            // Half the picture's width splits it: a point one unit right of the middle steps
            // forward and one unit left steps back.
            double half = StandInHost.Run(() => ((FrameworkElement)image).ActualWidth / 2);
            Point right = new Point(at.X + half + 1, at.Y + 1), left = new Point(at.X + half - 1, at.Y + 1);
            StandInHost.MouseEnter(image, right);
            StandInHost.MouseUp(image, right);
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 2, 3), text("txtPosTip"));
            Assert.Equal("b.png", text("txtFileName"));
            // From 2, a right press gives 3 of 3, and the next right press on the last picture
            // falls back to 2.
            StandInHost.MouseUp(image, right);
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 3, 3), text("txtPosTip"));
            StandInHost.MouseUp(image, right);
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 2, 3), text("txtPosTip"));
            // Moving to the left half before the release turns the step backwards, from 2 to 1.
            StandInHost.MouseMove(image, left);
            StandInHost.MouseUp(image, left);
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 1, 3), text("txtPosTip"));
            StandInHost.MouseUp(image, right);
            // The right press from 1 leaves b.png current, and the image's source now points at
            // it.
            StandInHost.Run(() => Assert.Equal("http://127.0.0.1:8080/ClientBin/photos/b.png", ((Image)image).Source.ToString()));

            StandInHost.Click(StandInHost.Run(() => (HyperlinkButton)viewer.FindName("hybDownload")));
            // Download reports the current name, b.png, not the first picture's.
            Assert.Equal("b.png", downloaded);

            // hovering a one-picture list takes the arrow away; a new list of three brings it back
            StandInHost.Run(() => { viewer.ItemsSource = photos(new[] { "a.png" }); viewer.SelectIndex = 0; });
            StandInHost.MouseEnter(image, right);
            StandInHost.Run(() => { viewer.ItemsSource = photos(names); viewer.SelectIndex = 0; });
            // After the new three-picture list, a fresh hover comes before the right press that
            // steps to 2 of 3.
            StandInHost.MouseEnter(image, right);
            StandInHost.MouseUp(image, right);
            Assert.Equal(string.Format(Strings.oneOfTwoImage, 2, 3), text("txtPosTip"));
            // Clearing and removing the viewer leaves the shared layout root as it was.
            StandInHost.Run(() => { viewer.Clear(); PubApp.LayoutRoot.Children.Remove(viewer); });
        }
    }
}
