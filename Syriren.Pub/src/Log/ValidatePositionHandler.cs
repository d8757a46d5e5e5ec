/*
 * Declares a delegate that takes two translation offsets and returns a bool result.
 */
namespace Syriren.Log
{
    public delegate bool ValidatePositionHandler(double TransX, double TransY);
}
