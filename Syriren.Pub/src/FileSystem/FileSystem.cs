/*
 * Defines two FileNode subclasses whose parameterless constructors pass a fixed name, path and
 * flag set to the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.FileSystem
{
    public class TestFile1: FileNode
    {
        /// <summary>
        /// The bitwise OR combines two FileFlag values, so this node carries both DIRECTORY and
        /// DRIVE at once.
        /// </summary>
        public TestFile1() : base("Local Drive C", "c:\\", FileFlag.DIRECTORY | FileFlag.DRIVE) { }

    }
    public class TestFile2 : FileNode
    {
        public TestFile2() : base("readme.txt", "c:\\readme.txt", FileFlag.DIRECTORY) { }

    }
}
