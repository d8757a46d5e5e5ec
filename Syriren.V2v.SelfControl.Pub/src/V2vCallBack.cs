/*
 * Runs a background worker that receives callbacks and passes them, on the UI thread, to an
 * observer. startRecv attaches SelfWrapper.recvCallbacks as the worker body, recvOne as the
 * progress handler and completedAll as the completion handler, then starts the worker. recvOne
 * drains the shared SelfWrapper.callbacksData queue, locked on the queue itself, and sends each
 * entry to an observer method chosen by its type code. completedAll detaches all three handlers
 * and clears the started flag, so startRecv can start a new run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using Syriren.Domain.V2v.Tcp;
using Syriren.Net;
using Syriren.Domain.V2v;
using System.Windows.Browser;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.SelfControl
{
    public class V2vCallBack
    {
        /// <summary>
        /// Guards against a second RunWorkerAsync while the worker is busy, which BackgroundWorker
        /// rejects with InvalidOperationException.
        /// </summary>
        bool started;
        BackgroundWorker bwCB;
        private DoWorkEventHandler currentDoWorkEventHandlerCB;
        private ProgressChangedEventHandler currentProgressCB;
        private RunWorkerCompletedEventHandler currentRunWorkerCompletedEventHandlerCB;

        IV2VCBObserver observer;
        public V2vCallBack(IV2VCBObserver observer)
        {
            this.observer = observer;
            started = false;
            bwCB = new BackgroundWorker();
            // recvOne only runs through ProgressChanged, and with this false ReportProgress throws
            // InvalidOperationException.
            bwCB.WorkerReportsProgress = true;
        }
        public void startRecv()
        {
            // Only one receive worker runs at a time; a second call does nothing until
            // completedAll clears the flag.
            if (started) return;
            // The handlers are kept in fields so completedAll removes exactly the delegates added
            // here.
            currentDoWorkEventHandlerCB = new DoWorkEventHandler(SelfWrapper.recvCallbacks);
            currentRunWorkerCompletedEventHandlerCB = new RunWorkerCompletedEventHandler(completedAll);
            currentProgressCB = new ProgressChangedEventHandler(recvOne);
            bwCB.DoWork += currentDoWorkEventHandlerCB;
            bwCB.RunWorkerCompleted += currentRunWorkerCompletedEventHandlerCB;
            bwCB.ProgressChanged += currentProgressCB;

            bwCB.RunWorkerAsync();
            started = true;
        }

        public void completedAll(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching here keeps handlers from piling up. Without it, each restart would add
            // another subscription, and every report would be dispatched once per run so far.
            bwCB.DoWork -= currentDoWorkEventHandlerCB;
            bwCB.RunWorkerCompleted -= currentRunWorkerCompletedEventHandlerCB;
            bwCB.ProgressChanged -= currentProgressCB;
            started = false;
        }
        /// <summary>
        /// Runs on the UI thread through ProgressChanged. It takes a snapshot of the shared queue
        /// first, so callbacks enqueued during dispatch wait for the next report.
        /// </summary>
        public void recvOne(object sender, ProgressChangedEventArgs e)
        {
            Queue<CallbackData> tmpQueue = new Queue<CallbackData>();
            int count = 0;
            // Other code that touches callbacksData must lock this same object. Only the move
            // happens under the lock, so observers run while the lock is released.
            lock (SelfWrapper.callbacksData)
            {
                count = SelfWrapper.callbacksData.Count;
                for (int i = 0; i < count; ++i)
                {
                    tmpQueue.Enqueue(SelfWrapper.callbacksData.Dequeue());
                }
            }
            if (tmpQueue == null || tmpQueue.Count == 0)
                return;
            count = tmpQueue.Count;
            for (int i = 0; i < count; ++i)
            {
                CallbackData callbackData = tmpQueue.Dequeue();
                ushort cbType = callbackData.Type;
                object param = callbackData.Data;

                // Callback type codes start at 0x6001: 0x6001 is socket close and 0x6002 is
                // progress. Code 0x6006 and unknown codes are dropped.
                switch (cbType - 0x6001)
                {

                    case 0:
                        {
                            // Each cast uses as, so a payload of another type reaches the observer
                            // as null.
                            observer.onSocketClose(param as string);
                            break;
                        }
                    case 1:
                        {
                            Dictionary<string, PROGRESS_CONTENT> argv = param as Dictionary<string, PROGRESS_CONTENT>;
                            observer.onTransferProgress(argv);
                        }
                        break;

                    // For example, 0x6003 minus 0x6001 is 2, so it goes to onRecvFile; 0x6004 goes
                    // to onTransferError and 0x6005 to onSendCompleted.
                    case 2:
                        {
                            RECV_FILE_CALLBACK argv = param as RECV_FILE_CALLBACK;
                            observer.onRecvFile(argv);
                        }
                        break;
                    case 3:
                        {
                            TRANS_FILE_ERROR argv = param as TRANS_FILE_ERROR;
                            observer.onTransferError(argv);
                        }
                        break;
                    case 4:
                        {
                            SEND_FILE_COMPLETE argv = param as SEND_FILE_COMPLETE;
                            observer.onSendCompleted(argv);
                        }
                        break;
                    case 5:
                        break;
                }
            }
        }

    }
}
