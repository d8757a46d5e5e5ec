/*
 * Shows a templated popup while the pointer is over an attached owner element, and closes it once
 * the pointer is over neither the owner nor this control. Attach hooks the owner's MouseEnter to
 * open the popup. The template's back canvas is stretched over the whole host content and watches
 * mouse moves to decide when to close. A static reference to the last opened instance lets opening
 * one popup close the previous one, and resizing the host also closes it. Opening and closing do
 * nothing until OnApplyTemplate has found the "PopParent" popup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Syriren.Controls
{
  public class MouseOverPop : ContentControl
  {
    public UIElement Owner { get { return _owner; } }
    public event EventHandler Opened;
    public event EventHandler Closed;
    
    public MouseOverPop()
    {
      DefaultStyleKey = typeof(MouseOverPop);
      // _content is set only in this handler, so ElementPopParent_Opened needs Loaded to have run
      // first.
      Loaded += new System.Windows.RoutedEventHandler(MouseOverPop_Loaded);
      
      // Pop up window for design time
      if (System.ComponentModel.DesignerProperties.IsInDesignTool)
      {
        if (_lastOpened != null && _lastOpened.ElementPopParent != null)
          _lastOpened.ElementPopParent.IsOpen = true;
      }


    }

    void MouseOverPop_Loaded(object sender, RoutedEventArgs e)
    {
      _content = Application.Current.Host.Content;
      _content.Resized += new EventHandler(RootContent_Resized);
    }

    void RootContent_Resized(object sender, EventArgs e)
    {
      CloseAndRaiseEvent();
    }
      
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Overlay back
      this.ElementPopParent = this.GetTemplateChild("PopParent") as Popup;
      // A missing template part leaves its field null, so the guarded open, close and hit-test
      // steps are skipped.
      if (this.ElementPopParent != null)
      {
        this.ElementPopParent.Opened += new EventHandler(ElementPopParent_Opened);
      }

      // Close when mouse moves over the back
      this.ElementBackCanvas = this.GetTemplateChild("BackCanvas") as Canvas;
      if (this.ElementBackCanvas != null)
      {
        this.ElementBackCanvas.MouseMove += new MouseEventHandler(ElementBackCanvas_MouseMove);
      }


    }

    void ElementBackCanvas_MouseMove(object sender, MouseEventArgs e)
    {
      // All elements under the pointer are collected, not just the topmost, so the owner and this
      // control are found even beneath the back canvas.
      var listOfElements = System.Windows.Media.VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), Application.Current.RootVisual).ToList();
      foreach (UIElement ue in listOfElements)
      {
        if (ue == this || ue == _owner)
        {
          // the mouse is still over me or the owner, so stay open.
          return;
        }
      }
      CloseAndRaiseEvent();
    }

    void ElementPopParent_Opened(object sender, EventArgs e)
    {
      // TransformToVisual(null) maps this control's coordinates to the root. Its inverse, used as
      // the canvas render transform, moves the canvas back to the root origin so it covers the
      // entire host.
      MatrixTransform transform = this.TransformToVisual(null) as MatrixTransform;
      Matrix matrix = transform.Matrix;
      Matrix newOne;
      InvertMatrix(matrix, out newOne);
      transform.Matrix = newOne;

      ElementBackCanvas.Width = _content.ActualWidth;
      ElementBackCanvas.Height = _content.ActualHeight;
      ElementBackCanvas.RenderTransform = transform;
    }

    bool InvertMatrix(Matrix matrix, out Matrix newOne)
    {
      newOne = new Matrix();
      // Example: scale 2 with offset (10,20) gives determinant 4, M11 = M22 = 0.5, OffsetX = -5
      // and OffsetY = -10, so point (30,40) maps back to (10,10).
      double determinant = matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21;
      if (determinant == 0)
        return false;
      newOne.M11 = matrix.M22 / determinant;
      newOne.M12 = -1 * matrix.M12 / determinant;
      newOne.M21 = -1 * matrix.M21 / determinant;
      newOne.M22 = matrix.M11 / determinant;
      newOne.OffsetX = (matrix.OffsetY * matrix.M21 - matrix.OffsetX * matrix.M22) / determinant;
      newOne.OffsetY = (matrix.OffsetX * matrix.M12 - matrix.OffsetY * matrix.M11) / determinant;

      matrix = newOne;

      return true;
    }

    public void Attach(UIElement ue)
    {
      _owner = ue;

      ue.MouseEnter += new MouseEventHandler(ue_MouseEnter);
    }


    void ue_MouseEnter(object sender, MouseEventArgs e)
    {
      OpenAndRaiseEvent();
    }
    public void OpenAndRaiseEvent()
    {
      // _lastOpened is static and shared by every instance, which keeps only one popup open.
      // Closing the other one here raises its Closed event.
      if (_lastOpened != null && _lastOpened != this && _lastOpened.ElementPopParent != null && _lastOpened.ElementPopParent.IsOpen)
      {
        _lastOpened.CloseAndRaiseEvent();
      }

      // Opened fires only when the popup goes from closed to open, so repeated MouseEnter events
      // raise it once.
      if (this.ElementPopParent != null && this.ElementPopParent.IsOpen == false)
      {
        _lastOpened = this;
        this.ElementPopParent.IsOpen = true;

        if (Opened != null)
          Opened(this, EventArgs.Empty);

      }
    }


    public void CloseAndRaiseEvent()
    {
      // Closed likewise fires only on a real open-to-closed change.
      if (this.ElementPopParent != null && this.ElementPopParent.IsOpen)
      {
        this.ElementPopParent.IsOpen = false;

        if (Closed != null)
          Closed(this, EventArgs.Empty);
      }
    }

    private Popup ElementPopParent;
    private Canvas ElementBackCanvas;

    UIElement _owner = null;
    private static MouseOverPop _lastOpened;
    System.Windows.Interop.Content _content;
  }
}
