/*
 * Declares five size modes, numbered 0 to 4 in declaration order.
 */
namespace Syriren
{
    public enum SizeType
    {
        Max,
        Min,
        Auto,
        Message,
        Manual
    }
}
