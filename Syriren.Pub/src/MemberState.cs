/*
 * Declares two byte-backed enums; MemberType uses the explicit values 2 and 4 rather than
 * numbering from zero.
 */
namespace Syriren
{
    public enum MemberState : byte
    {
        Activity,
        Fallow,
        Deleted
    }

    public enum MemberType : byte
    {
        Normal = 2,
        Gateway = 4
    }
}
