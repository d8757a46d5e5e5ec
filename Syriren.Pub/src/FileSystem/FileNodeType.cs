namespace Syriren.FileSystem
{
    /// <summary>
    /// Where a file node comes from; DummyFile is a member separate from the local and V2V kinds.
    /// </summary>
    public enum FileNodeType
    {
        LocalFile,
        V2VFile,
        DummyFile,
        /// <summary>A root that another machine offers (a network resource).</summary>
        FileNodePeer,
        /// <summary>A file or folder below a root, read like a local one.</summary>
        FileNodeFile = LocalFile
    };
}
