/*
 * Runs a file-transfer panel that talks to a V2V service on the loopback host: it sends a chosen
 * file to a peer, answers incoming file offers, and reads and sets the auto-receive switch, its
 * notify flag and its password. Most requests run on one shared BackgroundWorker. Each of those
 * starters returns at once if that worker is busy, stores its DoWork and completion handlers in
 * two fields, and its completion handler detaches them again before reading the result, where a
 * ret of 0 means success. Setup happens in a fixed order: Init runs first, and only when it
 * succeeds does the page start the receive callback, load the auto-receive settings, fill the
 * receiver list and build the file tree. Incoming offers and progress arrive through the
 * IV2VCBObserver methods, and filelist keeps the accepted files for the progress display.
 */
using Microsoft.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Syriren.Net;
using Syriren.V2v.SelfControl;
using Syriren.Controls;
using Syriren.Domain.V2v.Tcp;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.SendRecvFile
{
    public partial class Page : UserControl, IV2VCBObserver
    {
        /// <summary>
        /// Shared by every request except the receiver list and accept answers, so only one of
        /// those requests can run at a time.
        /// </summary>
        BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Hold the handlers attached to bw for the request in flight, so its completion handler
        /// can detach exactly those; the next request overwrites them.
        /// </summary>
        DoWorkEventHandler curDoWorkEventHandler;
        RunWorkerCompletedEventHandler curRunWorkerCompletedEventHandler;
        DataHandler _dataHandler = new DataHandler();
        /// <summary>
        /// Created only after init succeeds and null until then, which bFilePath_Click checks.
        /// </summary>
        FileTree ftv;
        FileViewer lbFile;
        V2vCallBack callback;
        /// <summary>
        /// Bound to lbFileList; an ObservableCollection, so files added by onRecvFile show up
        /// without a manual refresh.
        /// </summary>
        ObservableCollection<FileTransInfo> filelist = new ObservableCollection<FileTransInfo>();
        public Page()
        {
            InitializeComponent();

            // The file viewer is built in code and placed in pFileViewer; it and the tree are
            // shown and hidden together.
            lbFile = new FileViewer();
            this.pFileViewer.Children.Add(lbFile);

            lbDestList.Visibility = Visibility.Collapsed;
            lbFile.Visibility = Visibility.Collapsed;
            bToggleSendFile.IsChecked = true;
            // Each call flips the visibility of the element after the given button in its
            // StackPanel, so these two sections start in the opposite of their XAML state.
            this.ToggleNextElement(bToggleFileList, null);
            this.ToggleNextElement(bToggleOption, null);
            callback = new V2vCallBack(this);
            this.lbFileList.ItemsSource = filelist;
            // Init must come after callback exists, because InitCompleted starts receiving through
            // it.
            Init();
        }

        /// <summary>
        /// Both pickers end the same way: double-clicking a file copies its path into tbFile and
        /// hides the tree and the viewer, while double-clicking a folder changes nothing here.
        /// </summary>
        void RegisterFileTreeEvent()
        {
            ftv.NodeDoubleClick += new NodeClickEventHandler((object sender, NodeClickEventArgs e) =>
            {
                FileSystem.FileNode curFolder = e.Item.Header as FileSystem.FileNode;
                if (!curFolder.IsDirectory)
                {
                    tbFile.Text = curFolder.Info.Path;
                    ftv.Visibility = Visibility.Collapsed;
                    lbFile.Visibility = Visibility.Collapsed;
                }
            });
            lbFile.ItemDoubleClick += new ItemDoubleClickEventHandler((object sender, ItemDoubleClickEventArgs e) =>
            {
                if (!e.isFolder)
                {
                    tbFile.Text = e.Path;
                    ftv.Visibility = Visibility.Collapsed;
                    lbFile.Visibility = Visibility.Collapsed;
                }
            });
        }

        void Init()
        {
            if (bw.IsBusy) return;
            // Unlike the other starters, this adds to the handler fields instead of replacing
            // them; in the constructor call the fields are still null, so the result is just these
            // handlers.
            this.curDoWorkEventHandler += SelfWrapper.init;
            this.curRunWorkerCompletedEventHandler += InitCompleted;

            InitParam param = new InitParam();
            ushort port = Syriren.Data.Ajax.GetV2vPort(this);
            // A port of 0 from GetV2vPort falls back to the built-in V2V TCP port, and any other
            // value is used as is.
            param.port = port == 0 ? CONSTS.V2V_TCP_INT_PORT : port;
            // The service is reached on the loopback address, so it must run on the same machine.
            param.host = "127.0.0.1";

            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void InitCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching first leaves bw clean for the requests started below, which attach their
            // own handlers.
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            InitParam param = e.Result as InitParam;
            // On failure nothing else is set up, so ftv stays null, the file picker button does
            // nothing and Debug_Click would throw.
            if (param.ret == 0)
            {
                tbTip.Text = "初始化成功";
                callback.startRecv();
                // GetRecvAuto uses bw and chains GetIsNotifyRecvAuto from its own completion;
                // GetDestList uses a separate worker, so a busy bw does not turn it away.
                GetRecvAuto();
                GetDestList();
               
                ftv = new FileTree("文件系统", _dataHandler);
                pFileTree.Content = ftv;
                // Starts hidden; bFilePath_Click shows it together with the viewer.
                ftv.Visibility = Visibility.Collapsed; 
                RegisterFileTreeEvent();
            }
        }

        /// <summary>The receivers offered in lbDestList ("IP(id)"): the auto-send peers, on a worker of their own.</summary>
        void GetDestList()
        {
            BackgroundWorker peers = new BackgroundWorker();
            peers.DoWork += SelfWrapper.getAutoSendPeers;
            peers.RunWorkerCompleted += (sender, e) =>
            {
                AutoSendPeersParam param = e.Result as AutoSendPeersParam;
                // A failed or empty answer leaves the list as it was.
                if (param == null || param.ret != 0 || param.value == null) return;
                // Items are shown as IP(id); bSendFile_Click cuts the text from '(' on before
                // parsing the IP.
                lbDestList.Items.Clear();
                foreach (AUTO_SENDING_PEER peer in param.value)
                    lbDestList.Items.Add(new ListBoxItem { Content = string.Format("{0}({1})", IPAddress.toString(peer.ip), peer.id) });
            };
            peers.RunWorkerAsync();
        }

        private void bFilePath_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until init has succeeded and built the tree.
            if (ftv == null) return;
            if (ftv.Visibility == Visibility.Visible)
            {
                ftv.Visibility = Visibility.Collapsed;
                lbFile.Visibility = Visibility.Collapsed;
            }
            else
            {
                ftv.Visibility = Visibility.Visible;
                lbFile.Visibility = Visibility.Visible;

            }
        }

        private void bSetLocalPs_Click(object sender, RoutedEventArgs e)
        {
            // Checked here as well as in SetRecvAutoPasswd; while bw is busy the click sends
            // nothing.
            if (bw.IsBusy) return;

            SetRecvAutoPasswd(tbPasswd.Text);
        }

        private void bDestList_Click(object sender, RoutedEventArgs e)
        {
            if (lbDestList.Visibility == Visibility.Collapsed)
                lbDestList.Visibility = Visibility.Visible;
            else
                lbDestList.Visibility = Visibility.Collapsed;
        }

        private void bSendFile_Click(object sender, RoutedEventArgs e)
        {
            if (tbFile.Text == "" || tbDest.Text == "")
            {
                MessageBox.Show("缺少必要的参数, 请正确填写接收者和待发文件", "提示", MessageBoxButton.OK);
                return;
            }

            string strDestIp = tbDest.Text;
            // Entries picked from lbDestList look like IP(id), and only the text before the first
            // '(' is the address; text typed without '(' is used whole.
            if (strDestIp.IndexOf('(') != -1)
                strDestIp = strDestIp.Substring(0, strDestIp.IndexOf('('));

            UInt32 destIp = 0;
            try
            {
                // Any exception from parsing is reported as an invalid address and stops the send.
                destIp = IPAddress.fromString(strDestIp);
            }
            catch
            {
                MessageBox.Show("接收方的IP地址无效", "错误", MessageBoxButton.OK);
                return;
            }

            string file = tbFile.Text;

            SendFile(file, destIp);
        }

        private void cbAutoRecv_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                // If bw is busy the request is dropped, while the checkbox keeps the state the
                // user clicked; the notify checkbox below behaves the same way.
                if (cb.IsChecked == true)
                {
                    SetRecvAuto(true);
                }
                else
                {
                    SetRecvAuto(false);
                }
            }
        }

        private void cbAutoRecvNotify_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                if (cb.IsChecked == true)
                {
                    SetIsNotifyRecvAuto(true);
                }
                else
                {
                    SetIsNotifyRecvAuto(false);
                }
            }
        }

        private void lbDestList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb != null)
            {
                // The chosen item's text, in the IP(id) form, goes straight into tbDest, and the
                // list is then hidden.
                ListBoxItem curItem = lb.SelectedItem as ListBoxItem;
                if (curItem != null)
                {
                    string itemText = curItem.Content.ToString();
                    tbDest.Text = itemText;
                    lb.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Toggles only the first element after sender in its parent StackPanel, between Visible
        /// and Collapsed; a sender with no StackPanel parent or no later sibling changes nothing.
        /// </summary>
        private void ToggleNextElement(object sender, RoutedEventArgs e)
        {
            FrameworkElement curelement = sender as FrameworkElement;
            if (curelement != null)
            {
                StackPanel curParent = curelement.Parent as StackPanel;
                if (curParent != null)
                {
                    bool foundcur = false;
                    foreach (UIElement element in curParent.Children)
                    {
                        if (element == curelement)
                        {
                            foundcur = true;
                        }
                        else
                        {
                            if (foundcur)
                            {
                                if (element.Visibility == System.Windows.Visibility.Visible)
                                    element.Visibility = System.Windows.Visibility.Collapsed;
                                else
                                    element.Visibility = System.Windows.Visibility.Visible;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Socket close, transfer errors and send completion are ignored here; only progress
        /// reports and incoming offers update the page.
        /// </summary>
        public void onSocketClose(string host)
        {
        }

        public void onTransferProgress(Dictionary<string, PROGRESS_CONTENT> Progress)
        {
            // Each key is a file path and each prog a percentage string, so "42.5%" becomes 42.5;
            // a value that does not parse skips that path.
            foreach (string path in Progress.Keys)
            {
                PROGRESS_CONTENT info = Progress[path];
                string s = info.prog;
                s = s.Replace("%", "");
                double progress;
                if (double.TryParse(s, out progress))
                {
                    // Every list entry with the same path is updated, and paths with no entry are
                    // ignored.
                    foreach (FileTransInfo item in filelist)
                    {
                        if (item.path == path)
                        {
                            item.progress = progress;
                            item.size = Syriren.Tools.ByteSizeToString(info.totSize);
                        }
                    }
                }
            }
        }

        public void onRecvFile(RECV_FILE_CALLBACK recvFile)
        {
            //接收任意文件的时候弹出对话框
            string msg = string.Format("{0} 向你发送文件 {1}, 是否要接收?", IPAddress.toString(recvFile.peerIp), recvFile.fileName);
            // The prompt blocks until the user answers, and either answer is sent back through
            // AcceptFile.
            MessageBoxResult result = MessageBox.Show(msg, "接受文件", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                AcceptFile(recvFile, true);
                // An entry is added only if no entry already has this file name as its path, so a
                // repeated offer is not listed twice.
                bool isExist = false;
                foreach (FileTransInfo item in filelist)
                {
                    if (item.path == recvFile.fileName)
                        isExist = true;
                }
                if (!isExist)
                    filelist.Add(new FileTransInfo(recvFile));
            }
            else
            {
                AcceptFile(recvFile, false);
            }
        }

        public void onTransferError(TRANS_FILE_ERROR TransFileError)
        {
        }

        public void onSendCompleted(SEND_FILE_COMPLETE SendCompleted)
        {
        }


        void SendFile(string file, UInt32 destIp)
        {
            // While another bw request runs, the send is skipped without any message.
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.send;
            this.curRunWorkerCompletedEventHandler = SendFileCompleted;

            SendFileParam param = new SendFileParam();
            param.sendFile = new SEND_FILE(file, destIp);
            // The password typed for the peer travels with the request.
            param.sendFile.destRecvPasswd = tbPeerPd.Text;
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void SendFileCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            SendFileParam param = e.Result as SendFileParam;
            if (param.ret == 0)
            {
                tbTip.Text = "发送成功";
            }
            else
            {
                tbTip.Text = "发送失败";
            }
        }

        /// <summary>Answers on a worker of its own, so that an answer is never dropped while another request runs.</summary>
        void AcceptFile(RECV_FILE_CALLBACK file, bool isAccepted)
        {
            BackgroundWorker accept = new BackgroundWorker();

            // The answer repeats the file name and the peer's IP and port from the offer, and
            // isAllow carries the user's choice.
            AcceptFileParam param = new AcceptFileParam();
            param.recvFile = new RECV_FILE();
            param.recvFile.file = file.fileName;
            param.recvFile.isAllow = isAccepted;
            param.recvFile.srcIp = file.peerIp;
            param.recvFile.srcPort = file.peerPort;
            accept.DoWork += SelfWrapper.accept;
            accept.RunWorkerCompleted += AcceptFileCompleted;
            accept.RunWorkerAsync(param);
        }

        void AcceptFileCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Nothing is detached here, because the worker created in AcceptFile is used only
            // once.
            AcceptFileParam param = e.Result as AcceptFileParam;
            if (param.ret == 0)
            {
                tbTip.Text = string.Format("接收或拒收文件 {0} 成功", param.recvFile.file);
                }
            else
            {
                tbTip.Text = string.Format("接收或拒收文件 {0} 失败", param.recvFile.file);
            }
        }


        void GetRecvAuto()
        {
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.getRecvAuto;
            this.curRunWorkerCompletedEventHandler = GetRecvAutoCompleted;

            EnableRecvAutoParam param = new EnableRecvAutoParam();
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void GetRecvAutoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            EnableRecvAutoParam param = e.Result as EnableRecvAutoParam;
            // On failure the checkbox and tip stay unchanged and the notify setting is not read.
            if (param.ret == 0)
            {
                tbTip.Text = "获取自动接收配置成功";
                this.cbAutoRecv.IsChecked = param.value;
                // Chained here, so the notify flag is read after the auto-receive flag.
                GetIsNotifyRecvAuto();
            }
        }

        /// <summary>
        /// Sends the text of tbPasswd as the auto-receive password, with the same busy check and
        /// handler swap as the other bw requests.
        /// </summary>
        void SetRecvAutoPasswd(string passwd)
        {
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.setRecvAutoPasswd;
            this.curRunWorkerCompletedEventHandler = SetRecvAutoPasswdCompleted;

            RecvAutoPasswdParam param = new RecvAutoPasswdParam();
            param.value = passwd;
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void SetRecvAutoPasswdCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            RecvAutoPasswdParam param = e.Result as RecvAutoPasswdParam;
            if (param.ret == 0)
            {
                tbTip.Text = "配置自动接收密码成功";
            }
            else
            {
                tbTip.Text = "配置自动接收密码失败";
            }
        }

        void SetRecvAuto(bool auto)
        {
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.setRecvAuto;
            this.curRunWorkerCompletedEventHandler = SetRecvAutoCompleted;

            EnableRecvAutoParam param = new EnableRecvAutoParam();
            param.value = auto;
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void SetRecvAutoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            EnableRecvAutoParam param = e.Result as EnableRecvAutoParam;
            if (param.ret == 0)
            {
                tbTip.Text = "配置自动接收成功";
            }
            else
            {
                tbTip.Text = "配置自动接收失败";
            }
        }

        /// <summary>
        /// In this page it is started only from GetRecvAutoCompleted.
        /// </summary>
        void GetIsNotifyRecvAuto()
        {
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.getIsNotifyRecvAuto;
            this.curRunWorkerCompletedEventHandler = GetIsNotifyRecvAutoCompleted;

            IsNotifyRecvAutoParam param = new IsNotifyRecvAutoParam();
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void GetIsNotifyRecvAutoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            IsNotifyRecvAutoParam param = e.Result as IsNotifyRecvAutoParam;
            if (param.ret == 0)
            {
                tbTip.Text = "获取接收通知配置成功";
                // Only a true value is written, so a false answer leaves cbAutoRecvNotify as it
                // is.
                if (param.value)
                {
                    this.cbAutoRecvNotify.IsChecked = param.value;
                }
            }
            else
            {
                tbTip.Text = "获取接收通知配置失败";
            }
        }

        void SetIsNotifyRecvAuto(bool notify)
        {
            if (bw.IsBusy) return;
            this.curDoWorkEventHandler = SelfWrapper.setIsNotifyRecvAuto;
            this.curRunWorkerCompletedEventHandler = SetIsNotifyRecvAutoCompleted;

            IsNotifyRecvAutoParam param = new IsNotifyRecvAutoParam();
            param.value = notify;
            bw.DoWork += curDoWorkEventHandler;
            bw.RunWorkerCompleted += curRunWorkerCompletedEventHandler;
            bw.RunWorkerAsync(param);
        }

        void SetIsNotifyRecvAutoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bw.DoWork -= curDoWorkEventHandler;
            bw.RunWorkerCompleted -= curRunWorkerCompletedEventHandler;

            IsNotifyRecvAutoParam param = e.Result as IsNotifyRecvAutoParam;
            if (param.ret == 0)
            {
                tbTip.Text = "配置接收通知成功";
            }
            else
            {
                tbTip.Text = "配置接收通知失败";
            }
        }

        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            // Moves the tree to the parent of the folder the viewer is showing.
            ftv.GoParent(lbFile.CurrentFolder.Info.Path);
        }
    }

}
