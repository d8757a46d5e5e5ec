/*
 * Hosts the control panel for standalone use: it opens a log popup, makes its root the host for
 * popup windows, and registers itself as the login proxy. Once loaded it runs the login page; when
 * authentication passes it keeps the core engine and shows the settings Page in a draggable popup
 * that closes with the page.
 */
#region using...

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Controls;
using Syriren.Domain.Coree;
using Syriren.Manage.Login;
using Syriren.Options.ControlPanel;
using Syriren.Window;
using Syriren.Log;

#endregion

namespace Syriren.Options.ControlPanel
{
	public partial class TestPage : UserControl, ILoginProxy
	{
		private LogPop _logWin;
		private Page _realPage;

		private ICoreEngine _coreEngine;
		public TestPage()
		{
			InitializeComponent();

			_logWin = new LogPop(LayoutRoot, 250, double.NaN);
			_logWin.IsOpen = true;
			// The control panel's window shows over this page, as the desktop's windows do over its own.
			Window.Pop.SetPopsWin(LayoutRoot);
			this.Loaded += new RoutedEventHandler(TestPage_Loaded);

            SyrirenProxy.Login = this;

		}

		void TestPage_Loaded(object sender, RoutedEventArgs e)
		{
			LoginPage lp = new LoginPage();
			lp.AuthPassed += new EventHandler<AuthPassedEventArgs>(lp_AuthPassed);
			lp.ConnectToCoreEngine(null);
		}

		private void lp_AuthPassed(object sender, AuthPassedEventArgs e)
		{
			_coreEngine = e.CoreEngine;

			_realPage = new Page();
			Window.Pop win = new Window.Pop(_realPage);
			win.SetType(PopType.Drag);
			// The lambda ties the window's lifetime to the page's Close event, so the page can
			// dismiss its own popup.
			_realPage.Close += (d, args) => win.Close();
			win.Show();

		}

		#region ILoginProxy Members


		public object GetAccountController()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns null until authentication has passed and lp_AuthPassed has stored the engine.
		/// </summary>
		public object GetCoreEngine()
		{
			return _coreEngine;
		}

		public event EventHandler OnConnectionClosed;

		public event EventHandler OnLogOut;

		public event EventHandler DetectBlock;

		public event EventHandler OnlineSuccess;

		public void LogOut()
		{
			throw new NotImplementedException();
		}

		public Domain.Coree.IPrivateAccountController AccountController
		{
			get { throw new NotImplementedException(); }
		}

		public ICoreEngine CoreEngine
		{
			get { return _coreEngine; }
		}

		public string ID
		{
			get { throw new NotImplementedException(); }
		}

		#endregion





	}
}
