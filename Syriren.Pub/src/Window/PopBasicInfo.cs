using System.Windows.Media;
using System.ComponentModel;

namespace Syriren.Window
{
    /// <summary>
    /// Only Color raises PropertyChanged. The other members change without notice, so listeners
    /// must re-read them.
    /// </summary>
    public class PopBasicInfo : INotifyPropertyChanged
    {
        public PopBasicInfo()
        {
        }

        public string Title { get; set; }

        public ImageSource Icon { get; set; }

        public string Name { get; set; }

        public string Tag;

        /// <summary>
        /// The status of the window.
        /// </summary>
        public WindowStatus Status;

        private SolidColorBrush _color;

        /// <summary>
        /// Color of the window's border. It triggers event when the color of the border is changed.
        /// </summary>
        public SolidColorBrush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // The event is null while nobody has subscribed, and raising it then would throw.
                // It is raised on every assignment, even when the same brush is set again.
                if (PropertyChanged != null)
                {
                    // This string must match the property name, or listeners checking for "Color"
                    // stop reacting after a rename.
                    PropertyChanged(this, new PropertyChangedEventArgs("Color"));
                }
            }
        }

        /// <summary>
        /// Width in dips, default to value <c>-1</c>.
        /// </summary>
        public double Width = -1;

        /// <summary>
        /// Height in dips, default to value <c>-1</c>.
        /// </summary>
        public double Height = -1;

        /// <summary>
        /// Horizontal distance between left hand side of application border and left hand side of
        /// main application window in dips.
        /// </summary>
        public double Left = -1;

        /// <summary>
        /// Vertical distance between top of application border and top hand side of
        /// main application window in dips.
        /// </summary>
        public double Top = -1;

        /// <summary>
        /// Event is triggered when the object of PopBasicInfo is modified 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
