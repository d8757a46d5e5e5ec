namespace Syriren.FileSystem
{
    /// <summary>
    /// Where a file node comes from; DummyFile is a member separate from the local and V2V kinds.
    /// </summary>
    public enum FileNodeType
    {
        LocalFile,
        V2VFile,
        DummyFile
    };
}
