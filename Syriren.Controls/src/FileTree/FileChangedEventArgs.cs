/*
 * Carries a file string, set once when the event argument is constructed.
 */
namespace Syriren.Controls.FileTree
{
    public class FileChangedEventArgs
    {
        #region Properties

        /// <summary>
        /// The private setter means only the constructor assigns it.
        /// </summary>
        public string File { get; private set; }
        #endregion

        #region Constructors

        public FileChangedEventArgs(string value)
        {
            File = value;
        }

        #endregion
    }
}
