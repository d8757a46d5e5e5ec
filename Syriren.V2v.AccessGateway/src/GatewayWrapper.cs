/*
 * Runs gateway calls as BackgroundWorker DoWork handlers. Each handler takes its parameter object
 * from e.Argument, stores the call's return code in ret, and passes the same object back through
 * e.Result to the completion handler. recvCallbacks never returns: it pulls batches of callback
 * data, moves them into the shared callbacksData queue under a lock, then calls ReportProgress so
 * the UI side can drain the queue. Its worker must have progress reporting enabled, or
 * ReportProgress throws.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Browser;
using Syriren.Domain.V2v;
using Syriren.Net;

namespace Syriren.V2v.AccessGateway
{ 
    public static class GatewayWrapper
    {
        /// <summary>
        /// Shared queue filled by the callback worker thread and drained by the page on the UI
        /// thread; both sides lock it.
        /// </summary>
        public static Queue<CallbackData> callbacksData = new Queue<CallbackData>();

        public static void init(object sender, DoWorkEventArgs e)
        {
            var p = e.Argument as InitParam;
            p.ret = Syriren.Domain.V2v.Gateway.init(p.host, p.port, p.sessIndex, ref p.fromIp, ref p.outSessIndex);
            e.Result = p;
        }

        public static void getAutoSendPeers(object sender, DoWorkEventArgs e)
        {
            // Takes no argument; it builds its own result object, and the gateway fills value by
            // ref.
            var p = new AutoSendPeersParam();
            p.ret = Syriren.Domain.V2v.Gateway.getAutoSendPeers(ref p.value);
            e.Result = p;
        }

        public static void uploadFile(object sender, DoWorkEventArgs e)
        {
            var param = e.Argument as UploadFileParam;
            // If the argument is not an UploadFileParam, e.Result is never set, so the completion
            // handler gets a null Result.
            if (null == param) return;
            // Zero uploaded bytes and no data means the upload is starting: the auto-send file is
            // reset, and a name comes back in retName instead of data being sent.
            if (0 == param.alreadyUploadedBytes && null == param.data)
            {
                param.ret = Syriren.Domain.V2v.Gateway.resetAutoSendFile(param.task, ref param.retName);
            }
            else
            {
                // Data is sent only when the earlier step returned 0 and coverFlag is not 1;
                // otherwise ret and the other fields come back unchanged.
                if ((0 == param.ret) && (1 != param.task.coverFlag))
                {
                    param.ret = Syriren.Domain.V2v.Gateway.uploadFileData(param.data, ref param.failedIps);
                }
            }
            e.Result = param;
        }

        public static void clearTransfer(object sender, DoWorkEventArgs e)
        {
            var p = e.Argument as StringParam;
            p.ret = Syriren.Domain.V2v.Gateway.clearTransfer(p.value);
            e.Result = p;
        }

        public static void pauseTransfer(object sender, DoWorkEventArgs e)
        {
            var p = e.Argument as StringParam;
            p.ret = Syriren.Domain.V2v.Gateway.pauseTransfer(p.value);
            e.Result = p;
        }

        public static void resumeTransfer(object sender, DoWorkEventArgs e)
        {
            var p = e.Argument as StringParam;
            p.ret = Syriren.Domain.V2v.Gateway.resumeTransfer(p.value);
            e.Result = p;
        }

        public static void queryTransferResult(object sender, DoWorkEventArgs e)
        {
            var p = e.Argument as queryTransferResultParam;
            p.ret = Syriren.Domain.V2v.Gateway.queryTransferResult(p.file, ref p.TransferingOrCompleted, ref p.CompletedCodes);
            e.Result = p;
        }

        public static void recvCallbacks(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            Queue<CallbackData> cba = null;
            while (true)
            {
                Syriren.Domain.V2v.Tcp.Api.getCallback(ref cba);
                // Count is read once before the loop because each Dequeue shrinks cba.
                int count = cba.Count;
                lock (callbacksData)
                {
                    for (int i = 0; i < count; i++)
                    {
                        callbacksData.Enqueue(cba.Dequeue());
                    }
                }
                // Fires after every batch, even an empty one, so the progress handler must cope
                // with an empty queue.
                worker.ReportProgress(1);
            }
        }
    }
}
