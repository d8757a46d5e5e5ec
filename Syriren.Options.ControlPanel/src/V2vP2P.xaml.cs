/*
 * Code-behind for a user control that only builds its XAML content; unlike the setting panels
 * above, it implements no load or save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;
using System.Windows.Controls.Primitives;
using Syriren.Domain.V2v2;

namespace Syriren.Options.ControlPanel
{
    public partial class V2vP2P : UserControl
    {
        public V2vP2P()
        {
            InitializeComponent();
        }
    }
}
