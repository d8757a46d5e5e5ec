/*
 * Negative sentinel constants for window size and placement; Max and Center both equal -1.
 */
namespace Syriren.Window
{
	public class WindowPosition
	{
		public const double Max = -1;
		public const double Auto = -2;
		public const double Center = -1;
		public const double Right = -3;
		public const double Bottom = -4;
	}
}
