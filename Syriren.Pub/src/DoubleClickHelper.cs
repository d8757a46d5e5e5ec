/*
 * Counts consecutive mouse presses: CheckMouseDown must be called on every button-down, and
 * ClickCount then holds how many presses in a row each came within 500 ms and under 3 pixels of
 * the previous one.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Syriren
{
    public class DoubleClickHelper
    {
        private const double SequentialClickThresholdInMilliseconds = 500;
        private const double SequentialClickThresholdInPixelsSquared = 9;

        public int ClickCount { get; private set; }

        private DateTime LastClickTime { get; set; }

        private Point LastClickPosition { get; set; }

        public void CheckMouseDown(MouseButtonEventArgs e)
        {
            DateTime clickTime = DateTime.UtcNow;
            Point clickPosition = e.GetPosition(null);

            double timeDelta = (clickTime - LastClickTime).TotalMilliseconds;
            Point positionDelta = LastClickPosition;
            double xDelta = clickPosition.X - positionDelta.X;
            double yDelta = clickPosition.Y - positionDelta.Y;
            double distanceDelta = (xDelta * xDelta) + (yDelta * yDelta);

            // Both limits are strict and distance is compared squared, so a press 300 ms later, 2
            // px right and 2 px down (4 + 4 = 8 < 9) raises the count; the first press compares
            // against the default time and resets to 1.
            if (timeDelta < SequentialClickThresholdInMilliseconds && distanceDelta < SequentialClickThresholdInPixelsSquared)
            {
                ClickCount += 1;
            }
            else
            {
                ClickCount = 1;
            }

            LastClickTime = clickTime;
            LastClickPosition = clickPosition;
        }
    }
}
