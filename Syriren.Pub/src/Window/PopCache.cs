/*
 * Data holders for cached window state: a static map from ulong to CacheInfo, each holding
 * ShortcutInfo and PopInfo entries keyed by string. It also defines fixed key strings and a
 * PopInfo record of size and position.
 */
using System.Collections.Generic;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Syriren.Log;
namespace Syriren.Window
{
	public class CacheInfo
	{
		/// <summary>
		/// This map is static, so one instance is shared by all code.
		/// </summary>
		public static Dictionary<ulong, CacheInfo> Cache = new Dictionary<ulong, CacheInfo>();
		public Dictionary<string, ShortcutInfo> Shortcuts = new Dictionary<string, ShortcutInfo>();
		public Dictionary<string, PopInfo> Pops = new Dictionary<string, PopInfo>();
	}

	public class CacheDB
	{
		public static string Shortcuts="Shortcuts";
		public static string ShortcutsOrder = "ShortcutsOrder";
		public static string Pops="Pops";
		public static string Modules="Modules";
	}

	public class PopInfo
	{
		/// <summary>
		/// Every dimension starts at WindowPosition.Max, which is -1, the same value as
		/// WindowPosition.Center.
		/// </summary>
		public double Width = WindowPosition.Max;
		public double Height = WindowPosition.Max;
		public double Left = WindowPosition.Max;
		public double Top = WindowPosition.Max;

		public WindowSize Size;
	}
}
