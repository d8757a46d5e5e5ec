/*
 * Declares five window sizing options, numbered 0 to 4 in declaration order.
 */
using System.Windows;

namespace Syriren.Window
{
    public enum WindowSize
    {
        Auto,
        Max,
        Auto_Min,
        Max_Min,
        Stable
    };
}
