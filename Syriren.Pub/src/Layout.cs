/*
 * Holds a scroll area size shared by the whole app; each change asks the root visual to remeasure
 * so layout picks up the new size.
 */
using System.Windows;

namespace Syriren
{
    public class Layout
    {
        static double _globalScrollWidth;
        static double _globalScrollHeight;

        public static double GlobalScrollWidth
        {
            get { return Layout._globalScrollWidth; }
            set
            {
                Layout._globalScrollWidth = value;
                if (Application.Current.RootVisual != null)
                    Application.Current.RootVisual.InvalidateMeasure();
            }
        }

        public static double GlobalScrollHeight
        {
            get {
                return Layout._globalScrollHeight; 
            }
            set
            {
                Layout._globalScrollHeight = value;
                if (Application.Current.RootVisual != null)
                    Application.Current.RootVisual.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Restores the size to 600 by 450 and remeasures; the null check skips invalidation before
        /// the root visual exists.
        /// </summary>
        public static void ResetScrollSize()
        {
            Layout._globalScrollWidth = 600;
            Layout._globalScrollHeight = 450;
            if(Application.Current.RootVisual != null)
                Application.Current.RootVisual.InvalidateMeasure();
        }
    }
}
