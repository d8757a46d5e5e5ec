/*
 * Enumerates three index kinds, numbered from zero: IP, ID and UIN.
 */
namespace Syriren.Obravo.Collections
{
    public enum IndexType
    {
        IP = 0,
        ID,
        UIN
    }
}
