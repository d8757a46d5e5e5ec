/*
 * Which way the viewer's arrow points and steps the selection.
 */
namespace Syriren.Controls.PhotoViewer
{
  public enum ArrowDirection : int
  {
    Left,
    Right
  }
}
