using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.SelfControl
{
    /// <summary>What V2vCallBack hands each engine callback to, on the UI thread.</summary>
    public interface IV2VCBObserver
    {
        void onSocketClose(string host);
        /// <summary>Progress of each transfer, keyed by its file path.</summary>
        void onTransferProgress(Dictionary<string, PROGRESS_CONTENT> progress);
        void onRecvFile(RECV_FILE_CALLBACK recvFile);
        void onTransferError(TRANS_FILE_ERROR transFileError);
        void onSendCompleted(SEND_FILE_COMPLETE sendCompleted);
    }
}
