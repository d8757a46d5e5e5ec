/*
 * Exposes each Self call as a BackgroundWorker DoWork handler so the blocking service calls run
 * off the UI thread, and carries callbacks from the worker to the UI. A caller passes the matching
 * parameter object from Params as the argument. It then reads the same object, with ret and any
 * outputs filled in, from RunWorkerCompleted. recvCallbacks is the one long-running handler: it
 * loops forever, moving callbacks from Api.getCallback into the shared callbacksData queue and
 * reporting progress so the UI thread can drain it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Syriren.Domain.V2v;
using Syriren.Domain.V2v.Tcp;
using Syriren.Net;

namespace Syriren.V2v.SelfControl
{
    //线程 包装
    public static class SelfWrapper
    {
        /// <summary>
        /// Filled by recvCallbacks on the worker thread and drained by V2vCallBack.recvOne on the
        /// UI thread; both sides lock it.
        /// </summary>
        public static Queue<CallbackData> callbacksData;

        static SelfWrapper()
        {
            // Created once, before any handler or the callback receiver can touch it, so both
            // sides lock the same object.
            callbacksData = new Queue<CallbackData>();
        }


        #region Self::3方法
        /// <summary>
        /// Each handler runs as DoWork: it takes its parameter object from e.Argument, writes the
        /// service return code into ret, and hands the same object back as e.Result. A null or
        /// wrong-typed argument fails at the first field access.
        /// </summary>
        public static void init(object sender, DoWorkEventArgs e)
        {
            // The argument must be an InitParam. Self.init needs no prior connection, and every
            // other handler here depends on it having succeeded.
            InitParam v = e.Argument as InitParam;
            // fromIp and outSessIndex are filled by reference, so the caller reads them from the
            // returned object.
            v.ret = Self.init(v.mySyrirenIp, v.host, v.port, v.sessIndex, ref v.fromIp, ref v.outSessIndex);
            e.Result = v;
        }

        public static void getAutoSendPeers(object sender, DoWorkEventArgs e)
        {
            // This handler never reads e.Argument; it always makes a new parameter object, because
            // the value only comes back from the service.
            AutoSendPeersParam v = new AutoSendPeersParam();
            // value is left null on failure, because Self writes it only on success.
            v.ret = Self.getAutoSendPeers(ref v.value);
            e.Result = v;
        }

        public static void setAutoSendPeers(object sender, DoWorkEventArgs e)
        {
            AutoSendPeersParam v = e.Argument as AutoSendPeersParam;

            // A null value makes Self throw while building its List, so the worker completes with
            // an Error instead of a ret.
            v.ret = Self.setAutoSendPeers(v.value);
            e.Result = v;

        }

        public static void getDefaultSavePath(object sender, DoWorkEventArgs e)
        {
            DefaultSavePathParam v = e.Argument as DefaultSavePathParam;

            // value is both the input and the output slot: on failure it keeps what the caller put
            // in.
            v.ret = Self.getDefaultSavePath(ref v.value);
            e.Result = v;
        }

        public static void setDefaultSavePath(object sender, DoWorkEventArgs e)
        {
            DefaultSavePathParam v = e.Argument as DefaultSavePathParam;

            v.ret = Self.setDefaultSavePath(v.value);
            e.Result =v;
        }

        public static void getTrackerIp(object sender, DoWorkEventArgs e)
        {
            TrackerIpParam v = e.Argument as TrackerIpParam;

            // Both tracker handlers always set ret to V2V_ERROR_NOT_SUPPORT and leave value alone.
            v.ret = Self.getTrackerIp(ref v.value);
            e.Result = v ;
        }

        public static void setTrackerIp(object sender, DoWorkEventArgs e)
        {
            TrackerIpParam v = e.Argument as TrackerIpParam;

            v.ret = Self.setTrackerIp(v.value);
            e.Result = v;
        }




        public static void getIsNotifyRecvAuto(object sender, DoWorkEventArgs e)
        {
            IsNotifyRecvAutoParam v = e.Argument as IsNotifyRecvAutoParam;

            v.ret = Self.getIsNotifyRecvAuto(ref v.value);
            e.Result = v;
        }

        public static void setIsNotifyRecvAuto(object sender, DoWorkEventArgs e)
        {
            IsNotifyRecvAutoParam v = e.Argument as IsNotifyRecvAutoParam;

            v.ret = Self.setIsNotifyRecvAuto(v.value);
            e.Result = v;
        }
        #endregion


        #region Self：：1方法

        public static void getRecvAuto(object sender, DoWorkEventArgs e)
        {
            // The receive-auto pair takes EnableRecvAutoParam, not the IsNotifyRecvAutoParam used
            // by the notify pair above.
            EnableRecvAutoParam v = e.Argument as EnableRecvAutoParam;

            v.ret = Self.getRecvAuto(ref v.value);
            e.Result = v;
        }

        public static void setRecvAuto(object sender, DoWorkEventArgs e)
        {
            EnableRecvAutoParam v = e.Argument as EnableRecvAutoParam;

            v.ret =Self.setRecvAuto(v.value);
            e.Result = v;
        }


        public static void setRecvAutoPasswd(object sender, DoWorkEventArgs e)
        {
            RecvAutoPasswdParam v = e.Argument as RecvAutoPasswdParam;

            v.ret = Self.setRecvAutoPasswd(v.value);
            e.Result =v;
        }

        public static void setPrivatePasswd(object sender, DoWorkEventArgs e)
        {
            PrivatePasswdParam v = e.Argument as PrivatePasswdParam;

            // This password goes to the share interface as the vfolders' download password, not to
            // the engine.
            v.ret = Self.setPrivatePasswd(v.value);
            e.Result = v ;
        }

        public static void sharePublic(object sender, DoWorkEventArgs e)
        {
            ShareParam v = e.Argument as ShareParam;

            // The share, remove and browse handlers always come back with V2V_ERROR_NOT_SUPPORT;
            // BrowserParam.value is returned as the caller set it.
            v.ret = Self.sharePublic(v.value);
            e.Result = v;
        }

        public static void removePublic(object sender, DoWorkEventArgs e)
        {
            RemoveParam v = e.Argument as RemoveParam;

            v.ret = Self.removePublic(v.value);
            e.Result = v;
        }

        public static void browserPublic(object sender, DoWorkEventArgs e)
        {
            BrowserParam v = e.Argument as BrowserParam;

            v.ret = Self.browserPublic(v.folder, ref v.value);
            e.Result = v;
        }

        public static void sharePrivate(object sender, DoWorkEventArgs e)
        {
            ShareParam v = e.Argument as ShareParam;

            v.ret = Self.sharePrivate(v.value);
            e.Result = v;
        }

        public static void removePrivate(object sender, DoWorkEventArgs e)
        {
            RemoveParam v = e.Argument as RemoveParam;

            v.ret = Self.removePrivate(v.value);
            e.Result = v;
        }

        public static void browserPrivate(object sender, DoWorkEventArgs e)
        {
            BrowserParam v = e.Argument as BrowserParam;

            v.ret = Self.browserPrivate(v.folder, ref v.value);
            e.Result = v;
        }





        public static void enumFolder(object sender, DoWorkEventArgs e)
        {
            EnumFolderParam v = e.Argument as EnumFolderParam;

            // enumFolder likewise always answers not supported.
            v.ret = Self.enumFolder(v.folder, ref v.value);
            e.Result = v;
        }



        public static void clearTransfer(object sender, DoWorkEventArgs e)
        {
            StringParam v = e.Argument as StringParam;

            // The three transfer handlers pass the string straight to Transfers, which answers
            // without a Link check.
            v.ret = Self.clearTransfer(v.value);
            e.Result = v;
        }

        public static void pauseTransfer(object sender, DoWorkEventArgs e)
        {
            StringParam v = e.Argument as StringParam;

            v.ret = Self.pauseTransfer(v.value);
            e.Result = v;
        }

        public static void resumeTransfer(object sender, DoWorkEventArgs e)
        {
            StringParam v = e.Argument as StringParam;

            v.ret = Self.resumeTransfer(v.value);
            e.Result = v;
        }


        public static void getAllFinished(object sender, DoWorkEventArgs e)
        {
            GetAllFinishedParam v = e.Argument as GetAllFinishedParam;
            // ShortPage passes a fresh GetAllFinishedParam each time, so value is null unless ret
            // is 0.
            v.ret = Self.getAllFinished(ref v.value);
            e.Result = v;
        }
        #endregion

        #region 以下为未使用
        public static void enumNetResource(object sender, DoWorkEventArgs e)
        {
            EnumNetResourceParam v = e.Argument as EnumNetResourceParam;
            // These network-resource and OS-type handlers follow the same pattern through
            // IControl, answering CONNECTION_BROKEN before init.
            v.ret = Self.enumNetResource(ref v.Resources);
            e.Result = v;
           
        }

        public static void mapNetResourceToDirive(object sender, DoWorkEventArgs e)
        {
            MapNetResourceToDiriverParam v = e.Argument as MapNetResourceToDiriverParam;
            v.ret = Self.mapNetResourceToDiriver(v.DriveName, v.RemoteResourceName, v.Comment, v.UserName, v.Password);
            e.Result = v;

        }

        public static void unmapNetResource(object sender, DoWorkEventArgs e)
        {
            UnmapNetResourceParam v = e.Argument as UnmapNetResourceParam;
            v.ret = Self.unmapNetResource(v.Resource, v.Force);
            e.Result = v;

        }

        public static void getOsType(object sender, DoWorkEventArgs e)
        {
            GetOsTypeParam v = e.Argument as GetOsTypeParam;
            v.ret = Self.getOsType(ref v.osType);
            e.Result = v;
        }


        public static void getServiceLogonUser(object sender, DoWorkEventArgs e)
        {
            GetServiceLogonUserParam v = e.Argument as GetServiceLogonUserParam;
            // Always answers not supported; User stays as passed.
            v.ret = Self.getServiceLogonUser(ref v.User);
            e.Result = v;
        }
        #endregion



        public static void send(object sender, DoWorkEventArgs e)
        {
            SendFileParam v = e.Argument as SendFileParam;
            // Sending and accepting also go through the worker; accept looks up the pending offer
            // by the peer's address, port and file name in recvFile.
            v.ret = Self.send(v.sendFile);
            e.Result = v;
        }

        public static void accept(object sender, DoWorkEventArgs e)
        {
            AcceptFileParam v = e.Argument as AcceptFileParam;
            v.ret = Self.accept(v.recvFile);
            e.Result = v;
        }


        public static bool canAdministrator()
        {
             // Not a DoWork handler: it runs on the caller's thread and only reads Link's engine
             // state.
             return Self.canAdministrator();
        }


        /// <summary>
        /// Never returns, so RunWorkerCompleted only fires if the loop throws. The worker must have
        /// WorkerReportsProgress set, or ReportProgress throws.
        /// </summary>
        public static void recvCallbacks(object sender, DoWorkEventArgs e)
        {
            // sender must be the BackgroundWorker that runs this handler; any other caller leaves
            // bw null.
            BackgroundWorker bw = sender as BackgroundWorker;
            // Starts null and is filled by getCallback through ref. The loop then reads its Count,
            // so a null left there would throw.
            Queue<CallbackData> tmpCallBackData = null;
            while (true)
            {
                // getCallback may block or return empty; the loop relies on it to pace itself,
                // because nothing else in the loop waits.
                Syriren.Domain.V2v.Tcp.Api.getCallback(ref tmpCallBackData);
                // The count is taken once before the loop, so the number of items moved is fixed
                // at the start.
                lock (callbacksData)
                {
                    for (int i = tmpCallBackData.Count, j = 0; j < i; ++j)
                    {
                        // Items keep the order getCallback produced them in.
                        callbacksData.Enqueue(tmpCallBackData.Dequeue());
                    }
                }
                // Each progress report tells the UI thread to drain callbacksData; reports and
                // drains need not pair one to one.
                bw.ReportProgress(1);
            }
        }
        
    }
}
