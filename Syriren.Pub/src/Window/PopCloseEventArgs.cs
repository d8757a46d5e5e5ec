/*
 * Event data with a Handled flag, false by default, that handlers can set.
 */
using System;
namespace Syriren.Window
{
	public class PopCloseEventArgs : EventArgs
	{
		private bool handled = false;
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
		public PopCloseEventArgs()
		{

		}

	}
}
