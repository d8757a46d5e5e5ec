/*
 * Drives a photo viewer in which the thumbnail list lstTB picks the photo that imgCurrent shows,
 * with a position tip and file name beside it. Over the large image a popup arrow replaces the
 * mouse cursor; its direction follows the half under the pointer, and a click steps the selection
 * one photo that way. Each selection change pages the thumbnail strip through the TBScroll
 * animation and refills a URI-keyed bitmap cache with the photos around the current one.
 * ItemsSource must be set before any selection arrives, since the selection handler throws while
 * it is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syriren.Controls.PhotoViewer;
using System.Windows.Media.Imaging;
using Syriren.Resources.Lang;

namespace Syriren.Controls
{
  public partial class SyrirenPhotoViewer : UserControl
  {
    /// <summary>
    /// Page geometry: OneScrollWidth 688 equals OnePageItems 8 times ItemToatalWidth 86, so one
    /// scroll shifts the strip by exactly one page of items.
    /// </summary>
    public const double ThumbnailWidth = 80;
    public const double ItemToatalWidth = 86;
    public const int OnePageItems = 8;
    public const double OneScrollWidth = 688;
    /// <summary>
    /// Number of neighbours kept loaded on each side of the selected photo by PreLoadImage.
    /// </summary>
    public const int LeftImageCacheSize = 5;
    public const int RightImageCacheSize = 5;

    /// <summary>
    /// _mousePop floats _arrow at the pointer position and stands in for the hidden system cursor
    /// over imgCurrent.
    /// </summary>
    private Popup _mousePop = new Popup();
    private Arrow _arrow = new Arrow();

    /// <summary>
    /// Rebuilt on every PreLoadImage call, so it holds only bitmaps near the most recent centre
    /// index.
    /// </summary>
    private Dictionary<Uri, BitmapImage> _cacheBitmap = new Dictionary<Uri, BitmapImage>();

    /// <summary>
    /// Opens or closes the arrow popup and picks its direction. The first photo allows only Right
    /// and the last only Left; in between, the half of imgCurrent under the pointer decides, e.g.
    /// relPos.X 150 on a 400-wide image gives Left.
    /// </summary>
    private void SetMouseIcon(bool show, Point pos, Point relPos)
    {
      _mousePop.IsOpen = show;
      if (show)
      {
        _mousePop.HorizontalOffset = pos.X;
        _mousePop.VerticalOffset = pos.Y;

        if (!_mousePop.IsOpen) _mousePop.IsOpen = true;
        // With a single photo there is nowhere to step, so the arrow is removed and the normal
        // cursor comes back.
        if (lstTB.Items.Count == 1) DetachArrorw();
        else if (lstTB.SelectedIndex == 0) _arrow.Direction = ArrowDirection.Right;
        else if (lstTB.SelectedIndex == lstTB.Items.Count - 1) _arrow.Direction = ArrowDirection.Left;
        else
        {
          if (relPos.X < imgCurrent.ActualWidth / 2) _arrow.Direction = ArrowDirection.Left;
          else _arrow.Direction = ArrowDirection.Right;
        }
      }

    }

    /// <summary>
    /// Hides the system cursor over imgCurrent and subscribes the four mouse handlers; callers pair
    /// it with DetachArrorw so the handlers are not added twice.
    /// </summary>
    private void AttachArrow()
    {
      _mousePop.Child = _arrow;
      imgCurrent.Cursor = Cursors.None;
      imgCurrent.MouseEnter += imgCurrent_MouseEnter;
      imgCurrent.MouseLeave += imgCurrent_MouseLeave;
      imgCurrent.MouseMove += imgCurrent_MouseMove;
      imgCurrent.MouseLeftButtonUp += imgCurrent_MouseLeftButtonUp;
    }

    void DetachArrorw()
    {
      imgCurrent.Cursor = Cursors.Arrow;
      imgCurrent.MouseEnter -= imgCurrent_MouseEnter;
      imgCurrent.MouseLeave -= imgCurrent_MouseLeave;
      imgCurrent.MouseMove -= imgCurrent_MouseMove;
      imgCurrent.MouseLeftButtonUp -= imgCurrent_MouseLeftButtonUp;

      SetMouseIcon(false, new Point(), new Point());
    }

    /// <summary>
    /// Steps the selection one photo in the arrow's direction, clamped at both ends, then refreshes
    /// the arrow because reaching an end can flip it.
    /// </summary>
    void imgCurrent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      int index = lstTB.SelectedIndex;
      int items = lstTB.Items.Count;
      if (index != -1)
      {
        if (_arrow.Direction == ArrowDirection.Left)
        {
          if (index > 0)
            index--;
        }
        else if (_arrow.Direction == ArrowDirection.Right)
        {
          if (index < items - 1)
            index++;
        }
        lstTB.SelectedIndex = index;

        Point pos = e.GetPosition(null);
        Point relP = e.GetPosition(imgCurrent);
        SetMouseIcon(true, pos, relP);
      }
    }

    void imgCurrent_MouseMove(object sender, MouseEventArgs e)
    {
      Point pos = e.GetPosition(null);
      Point relP = e.GetPosition(imgCurrent);
      SetMouseIcon(true, pos, relP);
    }

    void imgCurrent_MouseLeave(object sender, MouseEventArgs e)
    {
      SetMouseIcon(false, new Point(), new Point());
    }

    void imgCurrent_MouseEnter(object sender, MouseEventArgs e)
    {
      Point pos = e.GetPosition(null);
      Point relP = e.GetPosition(imgCurrent);
      SetMouseIcon(true, pos, relP);
    }

    /// <summary>
    /// Raised with the selected item's Name when the download link is clicked; without a selection
    /// nothing is raised.
    /// </summary>
    public event Action<string> Download;
    private void hybDownload_Click(object sender, RoutedEventArgs e)
    {
      if (lstTB.SelectedIndex == -1) return;
      if (Download != null)
        Download(ItemsSource[lstTB.SelectedIndex].Name);
    }

    public SyrirenPhotoViewer()
    {
      // Required to initialize variables
      InitializeComponent();

      // Do not run on design time
      if (DesignerProperties.IsInDesignTool) return;
      // Reached only at run time, so the designer keeps the plain cursor and no mouse handlers.
      AttachArrow();

      this.lstTB.SizeChanged += new SizeChangedEventHandler(lstTB_SizeChanged);
      txtPosTip.Text = string.Empty;
    }

    void lstTB_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // A zero width or height skips the button update.
      if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
      {
        UpdateLeftRightButton();
      }
    }

    public int _thumbnailPage = 0;
    /// <summary>
    /// Zero-based page of the thumbnail strip. The setter ignores negatives and unchanged values,
    /// and it scrolls only when more than one thumbnail width of the strip lies past the page
    /// start. With 20 items the strip is 1720 wide: page 2 starts at 1376 and 1722 - 1376 = 346
    /// exceeds 80, so it scrolls; page 3 starts at 2064 and is refused.
    /// </summary>
    public int ThumbnailPage
    {
      get { return _thumbnailPage; }
      set
      {
        if (value < 0) return;
        if (value == _thumbnailPage) return;

        double per = value * OneScrollWidth;
        if (_TBListTotalWidth + 2 - per > ThumbnailWidth)
        {
          _thumbnailPage = value;
          ((TBScroll.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]).Value = -per;

          // The first key frame of the storyboard's first animation was just set to -per, so Begin
          // animates the strip to that offset.
          TBScroll.Begin();
        }
        // Runs even when the page is refused, so the buttons still match the current page.
        UpdateLeftRightButton();
      }
    }

    /// <summary>
    /// Updates the tip, the name and the large image for the new selection, reusing a cached bitmap
    /// when one exists. An uncached bitmap delays PreLoadImage until its download reaches 100 while
    /// that index is still selected.
    /// </summary>
    void lstTB_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (lstTB == null)
      {
        throw new InvalidOperationException();
      }

      if (ItemsSource == null) throw new InvalidOperationException();
      int index = lstTB.SelectedIndex;
      if (index == -1)
      {
        txtPosTip.Text = string.Empty;
        txtFileName.Text = string.Empty;
        imgCurrent.Source = null;
      }
      else
      {
        txtPosTip.Text = string.Format(Strings.oneOfTwoImage, index + 1, lstTB.Items.Count);
        txtFileName.Text = ItemsSource[index].Name;

        BitmapImage image;
        Uri uri = ItemsSource[index].Photo;
        if (_cacheBitmap.ContainsKey(uri))
        {
          image = _cacheBitmap[uri];
          PreLoadImage(index);
        }
        else
        {
          image = new BitmapImage(uri);
          EventHandler<DownloadProgressEventArgs> hold = null;
          hold = delegate(object sender1, DownloadProgressEventArgs e1)
          {
            if (e1.Progress == 100 && lstTB.SelectedIndex == index)
            {
              image.DownloadProgress -= hold;
              PreLoadImage(index);
            }
          };
          image.DownloadProgress += hold;
        }

        imgCurrent.Source = image;
        // The full-size bitmap also fills in a missing thumbnail.
        if (ItemsSource[index].Thumbnail == null) ItemsSource[index].Thumbnail = image;
      }

      // Brings the selected thumbnail's page into view, e.g. index 17 gives page 2, and index -1
      // gives page 0.
      ThumbnailPage = index / OnePageItems;
    }

    /// <summary>
    /// Loads the photos within five places on each side of centerIndex, reusing cached bitmaps,
    /// then replaces the cache with exactly those neighbours; the centre photo itself is skipped.
    /// For centerIndex 3 of 20 items the range is 0 to 8, leaving out 3.
    /// </summary>
    private void PreLoadImage(int centerIndex)
    {
      int index_i;
      int index = centerIndex;
      int i_start = Math.Max(0, index - LeftImageCacheSize);
      int i_end = Math.Min(this.ItemsSource.Count - 1, index + RightImageCacheSize);
      List<KeyValuePair<Uri, BitmapImage>> tbBIS = new List<KeyValuePair<Uri, BitmapImage>>();
      for (index_i = i_start; index_i <= i_end; index_i++)
      {
        Uri uri2 = ItemsSource[index_i].Photo;
        if (index_i == index) continue;
        BitmapImage imageBi;
        if (_cacheBitmap.ContainsKey(uri2))
        {
          imageBi = _cacheBitmap[uri2];
          tbBIS.Add(new KeyValuePair<Uri, BitmapImage>(uri2, imageBi));
        }
        else
        {
          imageBi = new BitmapImage();
          // None instead of the default delayed creation makes the bitmap start loading as soon as
          // UriSource is set, even though it is not displayed.
          imageBi.CreateOptions = BitmapCreateOptions.None;
          imageBi.UriSource = uri2;
          tbBIS.Add(new KeyValuePair<Uri, BitmapImage>(uri2, imageBi));
        }
        if (ItemsSource[index_i].Thumbnail == null) ItemsSource[index_i].Thumbnail = imageBi;
      }
      _cacheBitmap.Clear();
      foreach (var kp in tbBIS)
      {
        _cacheBitmap[kp.Key] = kp.Value;
      }
    }

    /// <summary>
    /// Set from the item count in the ItemsSource setter; ThumbnailPage uses it to bound scrolling.
    /// </summary>
    double _TBListTotalWidth = 0;


    /// <summary>
    /// The left button shows past page 0. The right button shows when more than one thumbnail width
    /// of the list lies beyond the current page, e.g. an ActualWidth of 1720 on page 0 leaves 1032.
    /// </summary>
    private void UpdateLeftRightButton()
    {
      btnLeft.Visibility = ThumbnailPage > 0 ?
          Visibility.Visible : Visibility.Collapsed;
      double per = (ThumbnailPage + 1) * OneScrollWidth;
      bool rightVisible = lstTB.ActualWidth - per > ThumbnailWidth;
      btnRight.Visibility = rightVisible ?
          Visibility.Visible : Visibility.Collapsed;
    }

    private void btnLeft_Click(object sender, RoutedEventArgs e)
    {
      ThumbnailPage--;
    }

    private void btnRight_Click(object sender, RoutedEventArgs e)
    {
      ThumbnailPage++;
    }

    /// <summary>
    /// Set-only shortcut to the thumbnail list's selection.
    /// </summary>
    public int SelectIndex
    {
      set
      {
        lstTB.SelectedIndex = value;
      }
    }

    private IList<PhotoItem> _itemsSource;

    public IList<PhotoItem> ItemsSource
    {
      get { return _itemsSource; }
      // Also binds the list and recomputes the strip width. Detaching before attaching keeps
      // exactly one subscription per mouse handler when the source is replaced.
      set
      {
        _itemsSource = value;
        lstTB.ItemsSource = value;
        _TBListTotalWidth = value.Count * ItemToatalWidth;
        if (!DesignerProperties.IsInDesignTool)
        {
          DetachArrorw();
          AttachArrow();
        }
      }
    }

    /// <summary>
    /// Removes only the arrow cursor and its handlers; items and selection stay.
    /// </summary>
    public void Clear()
    {
      DetachArrorw();
    }
  }
}
