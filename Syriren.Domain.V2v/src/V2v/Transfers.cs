using System;
using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v
{
    /// <summary>The older API's calls on a transfer named by its file, over the engine's transfer list.</summary>
    internal static class Transfers
    {
        /// <summary>Runs action on each transfer of that file; V2V_ERROR_INDEX_NOT_EXIST when there is none.</summary>
        public static uint ForFile(string file, Func<IControl, TRANS_SESSION_INDEX, uint> action)
        {
            IControl control = Link.Get<IControl>();
            if (control == null) return CONSTS.V2V_ERROR_CONNECTION_BROKEN;
            Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress;
            uint ret = control.GetAllTransfering(out progress);
            if (ret != ERROR.None) return ret;
            bool found = false;
            foreach (TRANS_SESSION_INDEX index in progress.Keys)
            {
                if (index.filePath != file) continue;
                found = true;
                ret = action(control, index);
                if (ret != ERROR.None) return ret;
            }
            return found ? ERROR.None : CONSTS.V2V_ERROR_INDEX_NOT_EXIST;
        }

        public static uint Clear(string file) { return ForFile(file, (c, i) => c.Stop(i, "")); }
        public static uint Pause(string file) { return ForFile(file, (c, i) => c.Pause(i)); }
        public static uint Resume(string file) { return ForFile(file, (c, i) => c.Resume(i)); }

        /// <summary>
        /// Whether the file is still on its way, and each peer's result so far (peer IP -> error code, 0 when
        /// it arrived), from the finished transfers of that file.
        /// </summary>
        public static uint Query(string file, ref bool transferingOrCompleted, ref Dictionary<uint, uint> completedCodes)
        {
            IControl control = Link.Get<IControl>();
            if (control == null) return CONSTS.V2V_ERROR_CONNECTION_BROKEN;
            Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress;
            uint ret = control.GetAllTransfering(out progress);
            if (ret != ERROR.None) return ret;
            transferingOrCompleted = false;
            foreach (TRANS_SESSION_INDEX index in progress.Keys)
                if (index.filePath == file) transferingOrCompleted = true;
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> finished;
            ret = control.GetAllFinished(false, out finished);
            if (ret != ERROR.None) return ret;
            completedCodes = new Dictionary<uint, uint>();
            foreach (KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> f in finished)
            {
                if (f.Key.filePath != file || f.Value == null || f.Value.Length == 0) continue;
                completedCodes[f.Key.peerIp] = f.Value[f.Value.Length - 1].errCode;
            }
            return ERROR.None;
        }
    }
}
