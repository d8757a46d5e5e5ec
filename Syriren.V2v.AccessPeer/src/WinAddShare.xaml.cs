/*
 * Window that hosts a SyrirenOpenFileDialog able to pick files or folders. Callers set the hint
 * through the write-only Text property and read the selection through Dialog. Enter and Escape
 * forward to the dialog's Ok and Cancel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syriren.Controls;

namespace Syriren.V2v.AccessPeer
{
    public partial class WinAddShare : SyrirenChildWindow
	{
		public string Text
		{
			set
			{
				txtTip.Text = value;
			}
		}
		SyrirenOpenFileDialog _dialog;
		public SyrirenOpenFileDialog Dialog
		{
			get
			{
				return _dialog;
			}
		}
		public WinAddShare()
        {
            InitializeComponent();
			_dialog = new SyrirenOpenFileDialog();
			_dialog.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.SelectFileAndFolder;
			// Closing the dialog by any path also closes this window.
			_dialog.Close += (e, v) =>
			{
				Close();
			};
			bdDialog.Child = _dialog;
        }
		private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				_dialog.Ok();
			}
			else if (e.Key == Key.Escape)
			{
				_dialog.Cancel();
			}

		}
    }
}
