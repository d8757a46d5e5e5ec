// Silverlight stand-in: System.Windows.Controls.Primitives.DragCompletedEventArgs (a Thumb's DragCompleted, e.g. the
// thumb inside a Slider's template). Not Silverlight's code: the stand-in has no templates, so only code raises it.
namespace System.Windows.Controls.Primitives
{
    public sealed class DragCompletedEventArgs : RoutedEventArgs
    {
        public DragCompletedEventArgs(double horizontalChange, double verticalChange, bool canceled)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Canceled = canceled;
        }

        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public bool Canceled { get; private set; }
    }

    public delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);
}
