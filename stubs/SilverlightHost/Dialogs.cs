// Host stand-in: the user's answers to the browser's dialogs, given ahead of them by commands: `answer ok|cancel` for
// the next message box (OK when none is given) and `pick <path>` for the next file picker (Cancel when none is given).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SilverlightHost
{
    internal sealed class Dialogs
    {
        private readonly Host _host;
        private readonly Queue<MessageBoxResult> _answers = new Queue<MessageBoxResult>();
        private readonly Queue<string> _picks = new Queue<string>();

        public Dialogs(Host host)
        {
            _host = host;
            MessageBox.Handler = Answer;
            OpenFileDialog.Handler = Pick;
        }

        public void AddAnswer(string answer)
        {
            MessageBoxResult r;
            switch ((answer ?? "").ToLowerInvariant())
            {
                case "ok": r = MessageBoxResult.OK; break;
                case "cancel": r = MessageBoxResult.Cancel; break;
                default: throw new System.ArgumentException("usage: answer ok|cancel");
            }
            lock (_answers) _answers.Enqueue(r);
        }

        public void AddPick(string path)
        {
            lock (_picks) _picks.Enqueue(path);
        }

        private MessageBoxResult Answer(string text, string caption, MessageBoxButton button)
        {
            MessageBoxResult r = MessageBoxResult.OK;
            lock (_answers) if (_answers.Count > 0) r = _answers.Dequeue();
            if (button == MessageBoxButton.OK) r = MessageBoxResult.OK;
            _host.Print("[MessageBox] " + caption + ": " + text + " -> " + r);
            return r;
        }

        private string[] Pick(OpenFileDialog dialog)
        {
            string path = null;
            lock (_picks) if (_picks.Count > 0) path = _picks.Dequeue();
            _host.Print("[OpenFileDialog] " + (path ?? "cancelled"));
            return path == null ? null : new[] { path };
        }
    }
}
