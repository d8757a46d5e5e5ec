using System;
using System.Windows;

namespace Syriren
{
    /// <summary>
    /// Carries the selection rectangle before and after a change; Rect is a value type, so both are
    /// copies.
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
