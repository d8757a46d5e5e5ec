/*
 * Gives the Pop window a look that fits the ITemplate contract. It points each template slot, such
 * as the header, body, buttons, title and icon, at a named element from the XAML, and its hide,
 * show and close slots at UIHide, UIShow and fadeOut. Page hands a new instance to the Pop it
 * opens for the manager page. The four scale animations drive pop_scale, while the fade-out runs
 * on the whole template.
 */
namespace Syriren.Window
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    public partial class PopTemplateTest : ITemplate
    {
        public PopTemplateTest()
        {
            // Required to initialize variables
            InitializeComponent();
            // Storyboard targets are set in code, after InitializeComponent has created the named
            // elements they refer to.
            Storyboard.SetTarget(this.sxTo0, this.pop_scale);
            Storyboard.SetTarget(this.syTo0, this.pop_scale);
            Storyboard.SetTarget(this.sxTo1, this.pop_scale);
            Storyboard.SetTarget(this.syTo1, this.pop_scale);
            Storyboard.SetTarget(this.fadeOutAnimation, this);

            this.MaskGrid = this.popWinBg;
            this.Container = this.popContent;
            this.Header = this._header;
            this.Body = this.popWin;
            this.MinButton = this._MinButton;
            this.MaxButton = this._MaxButton;
            this.CloseButton = this._CloseButton;
            this.Title = this._title;
            this.UICloseDo = this.fadeOut;
            this.UIHideDo = this.UIHide;
            this.UIShowDo = this.UIShow;
            this.SizeChangeButton = this._sizeChangB;
            this.OkButton = this._OkButton;
            this.CancelButton = this._CancelButton;
            this.ShortcutButton = this._ShortcutButton;
            this.Icon = this._icon;
            this.ActiveHeader = this._activeHeader;
            this.NoActiveheader = this._noActiveHeader;
        }
    }
}
