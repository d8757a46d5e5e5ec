/*
 * Fills the ITemplate slots with the named parts of the popup layout, so shared window code
 * reaches the header, body, mask, buttons and storyboards through the base class. The close slot
 * receives the UIHide storyboard, and the hide slot receives fadeOut.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Window {
	public partial class PopTemplate :ITemplate	{
		public PopTemplate()
		{
			this.InitializeComponent();
			this.Container = popContent;
            this.Header = _header;
            this.MaskGrid = _mask;
            this.Body = popWin;
            this.MinButton = _MinButton;
            this.MaxButton = _MaxButton;
            this.CloseButton = _CloseButton;
            this.OkButton = _buttonOk;
            this.CancelButton = _buttonCancel;
            this.ShortcutButton = _ShortcutButton;
            this.Title = _title;
            this.UICloseDo = UIHide;
            this.UIHideDo = fadeOut;
            this.UIShowDo = UIShow;
            this.SizeChangeButton = _sizeChangeB;
            this.Icon = _icon;
            this.ActiveHeader = _activeHeader;
            this.NoActiveheader = _noActiveHeader;
		}		
	}
}
