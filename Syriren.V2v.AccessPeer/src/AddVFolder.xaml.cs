/*
 * Dialog for adding or editing a virtual share folder on the local peer. A null base value means a
 * new share; otherwise the name and access option are prefilled and the OK button shows the submit
 * text. OK validates the inputs, fills Result and closes the window. Cancel or Escape closes it
 * with Result null, so callers read Result after the window closes. Choosing read-write shows the
 * default-folder panel for a new share, or for an existing share only when HasOneOrMoreFolder
 * finds no subfolder in it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Syriren.Controls;
using Syriren.FileSystem;
using System.Linq;
using Syriren.Domain.V2v2;
namespace Syriren.V2v.AccessPeer
{
    public partial class WinAddVFolder : SyrirenChildWindow
	{
		/// <summary>
		/// Null when adding; when set, rbPrivateReadWrite_Checked asks the engine about the
		/// existing share instead of showing the folder panel at once.
		/// </summary>
		AddVFolderResult _baseValue;
		/// <summary>
		/// Non-null only after OK passes its checks; null after Cancel, Escape or a failed check.
		/// </summary>
		public AddVFolderResult Result { get;private set; }
        public WinAddVFolder():this(null)
        {
        }
		public WinAddVFolder(AddVFolderResult baseValue)
        {
            InitializeComponent();
			_baseValue = baseValue;
            Loaded += new RoutedEventHandler(AddShare_Loaded);
			tbErrorName.Visibility = Visibility.Collapsed;
			if (baseValue != null)
			{
				txtName.Text = baseValue.Name;
				// AllowUpload takes precedence over Type: any share that allows upload opens with
				// read-write checked.
				if (baseValue.AllowUpload)
				{
					rbPrivateReadWrite.IsChecked = true;
				}
				else
				{
					rbPrivateReadOnly.IsChecked = baseValue.Type == ShareType.Private;
					rbPublicReadOnly.IsChecked = baseValue.Type == ShareType.Public;
				}
				btnOk.Content = Syriren.V2v.Resources.Strings.submitButton;
			}
			else
			{
				btnOk.Content = Syriren.V2v.Resources.Strings.okButton;
			}
			Title = Syriren.V2v.Resources.Strings.addNewShareFolder;
        }
        void AddShare_Loaded(object sender, RoutedEventArgs e)
        {
			txtName.Focus();
        }
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// Result is assigned before the checks; a failed check resets it to null and leaves
			// the window open.
			Result = new AddVFolderResult();
			// The default folder is required only while its panel is visible; when the panel is
			// hidden the trimmed, possibly empty, text still goes to FirstShare.
			if (spNeedDefFolder.Visibility == Visibility.Visible && string.IsNullOrEmpty(txtDefFolder.Text))
			{
				//提示错误
				MsgBox.Error(Syriren.V2v.Resources.Strings.selectShareFolder);
				Result = null;
				return;
			}
			Result.FirstShare = txtDefFolder.Text.Trim();
			Result.Name = txtName.Text.Trim();
			if (string.IsNullOrEmpty(Result.Name))
			{
				tbErrorName.Visibility = Visibility.Visible;
				Result = null;
				return;
			}
			// Read-write gives AllowUpload true with Private; private read-only gives false with
			// Private; public read-only gives false with Public.
			Result.AllowUpload = rbPrivateReadWrite.IsChecked.Value;
			if (Result.AllowUpload)
				Result.Type = ShareType.Private;
			else
				Result.Type = rbPrivateReadOnly.IsChecked.Value ? ShareType.Private : ShareType.Public;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Result = null;
			Close();
		}

		private void txtName_GotFocus(object sender, RoutedEventArgs e)
		{
			tbErrorName.Visibility = Visibility.Collapsed;
		}
		private void LayoutRoot_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// The handlers ignore sender and arguments, so passing null is enough.
				btnCancel_Click(null, null);
			}
			else if (e.Key == Key.Enter)
			{
				btnOk_Click(null, null);
			}
		}

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new SyrirenOpenFileDialog();
			dlg.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.SelectFolder;
			dlg.OnlyShowFolder = true;
			var win = new SyrirenChildWindow();
			win.Content = dlg;
			win.Width = 500;
			win.Height = 500;
			// Runs on every close of the picker; closing without a selection clears the default
			// folder text.
			win.Closed += (e2, v) =>
			{
				if (dlg.File != null)
				{
					this.txtDefFolder.Text = dlg.File.Info.Path;
				}
				else
				{
					this.txtDefFolder.Text = string.Empty;
				}
			};
			// The dialog's own Close event closes the host window, which then runs the Closed
			// handler above.
			dlg.Close += (ee, vv) =>
				{
					win.Close();
				};
			win.Show();
		}

		void Wait()
		{
			bCover.Visibility = Visibility.Visible;
		}
		void Active()
		{
			bCover.Visibility = Visibility.Collapsed;
		}

		private void rbPrivateReadWrite_Checked(object sender, RoutedEventArgs e)
		{
			if (_baseValue == null)
			{
				spNeedDefFolder.Visibility = Visibility.Visible;
			}
			else
			{
				// The window stays disabled until the asynchronous check calls back, so no input
				// arrives mid-check.
				IsEnabled = false;
				HasOneOrMoreFolder(_baseValue.Name, (has) =>
				{
					IsEnabled = true;
					if (!has)
						spNeedDefFolder.Visibility = Visibility.Visible;
				});
			}
		}
		/// <summary>
		/// Browses the root of the named share and reports whether it has at least one directory.
		/// Any engine error is passed to Tools.NotifyFail, logged and reported as false, so the
		/// caller then shows the folder panel.
		/// </summary>
		public static void HasOneOrMoreFolder(string vFolderName,Action<bool> callback)
		{
			var arg = new PeerBrowserFilesArg(0, vFolderName, string.Empty, string.Empty);
			arg.Completed += (e2, v) =>
			{
				uint err = arg.Error;
				Tools.NotifyFail(err);
				if (err != 0)
				{
					Syriren.Log.LogHelper.Log("BrowserFiles failed", Syriren.Log.LogType.Error);
					callback(false);
					return;
				}
				var list = arg.Files.Values;
				var count = list.Where(item => item.IsDir()).Count();
				callback(count >= 1);
			};
			SyrirenProxy.V2v.Engine.BrowserFilesAsync(arg);
		}

		private void rbPrivateReadWrite_Unchecked(object sender, RoutedEventArgs e)
		{
			spNeedDefFolder.Visibility = Visibility.Collapsed;
		}
	}
}
