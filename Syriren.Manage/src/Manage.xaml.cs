using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syriren.Data;
using System.Collections.ObjectModel;

namespace Syriren.Manage
{
    public partial class Manage : UserControl
    {
        public ObservableCollection<Peer> peers;
        public Manage()
        {
            // Marks the user Online before any child control reads the state.
            Cache.myInfo.state = UserStatus.Manage;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Manage_Loaded);

        }


        /// <summary>
        /// Assumes the current user's peer and group are already cached; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private void Manage_Loaded(object sender, RoutedEventArgs e)
        {
            Group g = Cache.Groups[Cache.Peers[Cache.myInfo.uin].guin];
            peers = new ObservableCollection<Peer>();
            for (var i = 0; i < g.Members.Count; i++)
            {
                // Members are fetched one at a time in list order, so the list matches g.Members
                // (by position: the collection's own int indexer looks a member up by uin).
                Peer p = Syriren.Data.Ajax.GetPeerInfo(this, ((ObservableCollection<Member>)g.Members)[i].Uin, false);
                peers.Add(p);
            }
            membersList.ItemsSource = peers;
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (membersList.SelectedItem == null) return;
            // A click with nothing selected returns early, before the cast to Peer.
            Pop p = new Pop("ShowPeerInfo", (membersList.SelectedItem as Peer).id);
        }
    }
}
