// Silverlight stand-in: the browser's file picker (System.Windows.Controls.OpenFileDialog). Not Silverlight's code:
// the host stand-in answers it (Handler: the files the user picks, none for Cancel); without a handler it is cancelled.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Controls
{
    public sealed class OpenFileDialog
    {
        /// <summary>The host stand-in's answer to ShowDialog: the chosen paths, or null/empty for Cancel.</summary>
        public static Func<OpenFileDialog, string[]> Handler;

        private FileInfo[] _files = new FileInfo[0];

        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public bool Multiselect { get; set; }

        public FileInfo File { get { return _files.Length > 0 ? _files[0] : null; } }
        public IEnumerable<FileInfo> Files { get { return _files; } }

        public bool? ShowDialog()
        {
            Func<OpenFileDialog, string[]> h = Handler;
            string[] chosen = h == null ? null : h(this);
            if (chosen == null || chosen.Length == 0) return false;
            if (!Multiselect && chosen.Length > 1) chosen = new[] { chosen[0] };
            _files = Array.ConvertAll(chosen, p => new FileInfo(p));
            return true;
        }
    }
}
