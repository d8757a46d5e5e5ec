using System.Windows.Controls;

namespace Syriren.Manage.MemberList
{
    public class DragElementWrapper : ContentControl, IDragElement
    {
        public System.Windows.FrameworkElement DragCopy
        {
            get
            {
                // Tag must be a Member; any other Tag makes the cast yield null and this getter
                // throws NullReferenceException.
                return new TextBlock() { Text = (Tag as Member).ID };
            }
        }

        public void OnDragStart(DragStartEventArgs e)
        {
            
        }

        public void OnDragFinished(DragDropEventArgs e)
        {
        }
    }
}
