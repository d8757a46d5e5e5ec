/*
 * Shows a list of file transfers bound to FileTransInfo items, with per-item links to open the
 * containing folder, pause or resume, and stop. Each action calls the V2v engine or local apps and
 * treats a zero result as success, and some specific nonzero codes get their own handling.
 * Completed or stopped items are removed from the bound list. A value converter turns a Member
 * into its short display name for a tree and, as a side effect, writes the member's long name into
 * the FileNode passed as the converter parameter.
 */
namespace Syriren.V2v.AccessPeer
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Syriren.Domain.Coree;
    using Syriren.Domain.V2v2;
    using Syriren.V2v.Resources;
    using System.Windows.Data;
    using System.Collections.Generic;
    using Syriren.FileSystem;
    using System.Globalization;
    using Syriren.Log;
    using System.Linq;

    public partial class RecvStatus : UserControl
    {
        /// <summary>
        /// Static, so every RecvStatus reads the brush taken from the resources of the most
        /// recently constructed instance.
        /// </summary>
        internal static Brush PBDefBorderBrush { get; set; }

        public IList ItemsSource
        {
            // Returns null when the list's source is not an IList, and Remove calls on it will
            // then throw.
            get { return this.lbRecvFilelist.ItemsSource as IList; }
            set { this.lbRecvFilelist.ItemsSource = value; }
        }

        Self V2vEngine
        {
            get { return Page.Current.V2vEngine; }
        }

        public RecvStatus()
        {
            this.InitializeComponent();
            PBDefBorderBrush = this.Resources["PBDefBorderBrush"] as Brush;
            MouseWheelHelper.AddClient(this.lbRecvFilelist);

            this.lbRecvFilelist.ItemsSource = null;
            // Clears the locally set Width so the list's width comes from styles and layout
            // instead.
            this.lbRecvFilelist.ClearValue(WidthProperty);
        }

        private void hybOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                FileTransInfo info = fe.DataContext as FileTransInfo;
                // Only paths containing a backslash are passed to Explorer.
                if (info != null && info.Path.Contains('\\'))
                {
                    uint ret = uint.MaxValue;
                    string path = info.Path;
                    ret = Page.Current.AccountController.LocalApps.SelectFileInExplorer(path);

                    Tools.NotifyFail(ret);
                    // Any nonzero result shows the failure box as well as the NotifyFail call; the
                    // message is bound to one key.
                    if (ret != 0)
                    {
                        MsgBox.Show(string.Format(Strings.openFolderFail, path), 
                            typeLog: LogType.Log, delay: 2000, bind: "RecvStatusBrowse");
                    }
                }
            }
        }

        private void hybPauseResume_Click(object sender, RoutedEventArgs e)
        {
            FileTransInfo info = (sender as Image).DataContext as FileTransInfo;
            if (info != null)
            {
                // Items marked with an error are ignored, and IsPaused changes only after the
                // engine reports zero.
                if (!info.HasError)
                {
                    uint ret;
                    if (info.IsPaused)
                    {
                        ret = this.V2vEngine.Resume(info.SessionIndex);
                        if (ret == 0)
                            info.IsPaused = false;
                        else if (ret == 0xfe000008)
                        {
                            MsgBox.Show(Strings.resumeFileFTip1, typeLog: LogType.Warning, 
                                delay: 4000);
                        }
                        else
                            MsgBox.Error(Strings.resumeFileF);
                    }
                    else
                    {
                        ret = this.V2vEngine.Pause(info.SessionIndex);
                        if (ret == 0)
                            info.IsPaused = true;
                        else
                            MsgBox.Error(Strings.pauseFileF);
                    }
                }
            }
        }

        private void hybStop_Click(object sender, MouseButtonEventArgs e)
        {
            FileTransInfo info = (sender as Image).DataContext as FileTransInfo;
            if (info != null)
            {
                // A completed item is removed from the list without calling the engine.
                if (info.IsCompleted)
                {
                    this.ItemsSource.Remove(info);
                }
                else
                {
                    uint ret = this.V2vEngine.Stop(info.SessionIndex, info.PeerPath);
                    Tools.NotifyFail(ret);
                    if (ret == 0)
                    {
                        // The stop is marked as an error and completed before removal so anything
                        // else holding the item sees the final state.
                        info.HasError = true;
                        info.IsCompleted = true;
                        this.ItemsSource.Remove(info);
                    }
                    else if (ret == 0xfe000016)
                    {
                        this.ItemsSource.Remove(info);
                    }
                    else
                        MsgBox.Error(Strings.stopFileF);
                }
            }
        }

        public void RemoveItem(FileTransInfo info)
        {
            if (info != null)
            {
                // Failures here, including a null ItemsSource, are logged as warnings rather than
                // passed to the caller.
                try
                {
                    this.ItemsSource.Remove(info);
                }
                catch
                {
                    LogHelper.Log(string.Format("RecvStatus RemoveItem Fail: {0}", info.Path), LogType.Warning);
                }
            }
        }
    }

    /// <summary>
    /// 根成员转名字/用于Tree的显示
    /// </summary>
    class RootMemberToNameConverter :IValueConverter
    {
        public RootMemberToNameConverter()
        {
        }

        /// <summary>
        /// The parameter must be a FileNode; its Name gets the long name while the binding shows
        /// the short name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var member = value as Member;
            var name = Tools.GetMemberName(member);
            (parameter as FileNode).Name = Tools.GetMemberLongName3(member);
            return name;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding must be one-way, because converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
