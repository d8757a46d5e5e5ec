/*
 * Event data carrying the Pop an event concerns, settable after construction.
 */
using System;
namespace Syriren.Window
{
	public class PopEventArgs : EventArgs
	{
		private Pop pop;
		public Pop Pop
		{
			get { return pop; }
			set { pop = value; }
		}
		public PopEventArgs(Pop p)
		{
			Pop = p;
		}
	}
}
