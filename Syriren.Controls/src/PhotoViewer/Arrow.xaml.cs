/*
 * Arrow graphic whose Direction setter turns the rotation transform trans: Right sets the angle to
 * 0 and Left sets it to 180 degrees, so one drawing serves both ways.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Syriren.Controls.PhotoViewer
{
  public partial class Arrow : UserControl
  {

    private ArrowDirection _direction;

    public ArrowDirection Direction
    {
      get
      {
        return _direction;
      }
      set
      {
        _direction = value;

        if (value == ArrowDirection.Right)
        {
          trans.Angle = 0;
        }
        else if (value == ArrowDirection.Left)
        {
          trans.Angle = 180;
        }
      }
    }

    public Arrow()
    {
      InitializeComponent();
    }
  }
}
