/*
 * Holds one gallery entry: a thumbnail bitmap, the full photo's URI and a display name. Setting
 * Thumbnail or Photo raises PropertyChanged with that property's name so bound views refresh,
 * while setting Name raises no notification.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System;

namespace Syriren.Controls
{
  public class PhotoItem : INotifyPropertyChanged
  {
    private BitmapImage _thumbnail;

    public BitmapImage Thumbnail
    {
      get
      {
        return _thumbnail;
      }
      set
      {
        _thumbnail = value;
        // The null check is needed because the event has no handlers until something subscribes.
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
      }
    }

    private Uri _photo;

    public Uri Photo
    {
      get
      {
        return _photo;
      }
      set
      {
        _photo = value;
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Photo"));
      }
    }

    private string _name;

    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
