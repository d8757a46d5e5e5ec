/*
 * A List of FileNode with no members of its own.
 */
using System.Collections.Generic;
using Syriren.FileSystem;

namespace Syriren.FileSystem
{
    public class TestData : List<FileNode>
    {

    }
}
