using System;
using System.Windows;

namespace Syriren.Jalleza.SelfControl
{
    /// <summary>
    /// Carries the drag-selection rectangle before and after a change. The viewer maps NewValue
    /// onto wrap-panel cells.
    /// </summary>
    public class SelectedRectChangedEventArgs : EventArgs
    {
        private Rect oldValue;
        public Rect OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        private Rect newValue;
        public Rect NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }

        public SelectedRectChangedEventArgs(Rect oldRect, Rect newRect)
        {
            this.OldValue = oldRect;
            this.NewValue = newRect;
        }
    }
}
