namespace Syriren.Collections
{
    /// <summary>
    /// Key kind a collection can be indexed by.
    /// </summary>
    public enum IndexType
    {
        IP,
        ID,
        UIN,
        /// <summary>The account name, which is the member's ID.</summary>
        Account = ID
    }
}
