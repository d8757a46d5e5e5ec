/*
 * Event data carrying the window style before and after a change, both set by the constructor and
 * both writable afterward.
 */
using System;

namespace Syriren
{
	public class WindowStyleChangedEventArgs : EventArgs
	{
		private WindowStyle oldWindowsStyle;
		private WindowStyle newWindowsStyle;
		public WindowStyle OldWindowsStyle
		{
			get { return oldWindowsStyle; }
			set { oldWindowsStyle = value; }
		}
		public WindowStyle NewWindowsStyle
		{
			get { return newWindowsStyle; }
			set { newWindowsStyle = value; }
		}
		/// <summary>
		/// The old style comes first in the arguments, then the new one.
		/// </summary>
		public WindowStyleChangedEventArgs(WindowStyle OldStyle, WindowStyle NewStyle)
		{
			OldWindowsStyle = OldStyle;
			NewWindowsStyle = NewStyle;
		}

	}
}
