/*
 * Shows a master and detail view of portMap's sessions array. The upper grid lists the rule of
 * each session, and selecting a row fills the lower grid with that session's connections. Both
 * handlers read parentPage.portMap directly rather than the parent's collections, so they reflect
 * whatever the last Page_Loaded stored. A selected row index doubles as the index into the
 * sessions array, which holds because SetContent adds one row per entry in array order.
 */
using System.Windows;
using System.Windows.Controls;
using Syriren.Data;
using System.Json;
using System.Collections.ObjectModel;
using Syriren.Options.Lang;

namespace Syriren.Options {
    public partial class Sessions : UserControl {
        private PortMap parentPage;

        public Sessions(PortMap p) {
            parentPage = p;
            InitializeComponent();
        }

        public void SetContent() {
            // A new collection is built on every call instead of reusing one on the parent, so
            // rebinding always replaces the previous rows; an empty sessions array yields an empty
            // grid.
            ObservableCollection<Rule> rules = new ObservableCollection<Rule>();
            JsonValue jv = parentPage.portMap["sessions"];
            for (int i = 0; i < jv.Count; ++i) {
                JsonValue sv = jv[i]["rule"];
                rules.Add(
                    new Rule {
                        localIp = (string)sv["localIp"],
                        localPort = (int)sv["localPort"],
                        remoteIp = (string)sv["remoteIp"],
                        remotePort = (int)sv["remotePort"]
                    });
            }
            this.rules.ItemsSource = rules;
        }

        private void rules_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            JsonValue jv = parentPage.portMap["sessions"];
            int index = this.rules.SelectedIndex;
            // SelectedIndex is -1 when no row is selected, for example after ItemsSource is
            // replaced; the connection grid then keeps its previous rows.
            if (index < 0)
                return;
            ObservableCollection<Connection> cons = new ObservableCollection<Connection>();
            // For example, selecting the second row reads sessions[1].connections and makes one
            // Connection per entry.
            JsonValue cjv = jv[index]["connections"];
            for (int i = 0; i < cjv.Count; ++i) {
                cons.Add(
                    new Connection {
                        clientIp = (string)cjv[i]["clientIp"],
                        clientPort = (int)cjv[i]["clientPort"],
                        localSrvIp = (string)cjv[i]["localSrvIp"],
                        localSrvPort = (int)cjv[i]["localSrvPort"],
                        localCltIp = (string)cjv[i]["localCltIp"],
                        localCltPort = (int)cjv[i]["localCltPort"],
                        remoteIp = (string)cjv[i]["remoteIp"],
                        remotePort = (int)cjv[i]["remotePort"]
                    });
            }
            this.Connections.ItemsSource = cons;
        }

        private void rules_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            switch (e.PropertyName) {
                case "localIp":
                    e.Column.Header = "IP";
                    break;
                case "localPort":
                    e.Column.Header = "Port";
                    break;
                case "remoteIp":
                    e.Column.Header = "Mapped IP";
                    break;
                case "remotePort":
                    e.Column.Header = "Mapped Port";
                    break;
                default:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// All eight Connection properties get short headers, and the Srv. and Clt. prefixes tell
        /// the local server and client pairs apart.
        /// </summary>
        private void Connections_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            switch (e.PropertyName) {
                case "clientIp":
                    e.Column.Header = "IP";
                    break;
                case "clientPort":
                    e.Column.Header = "Port";
                    break;
                case "remoteIp":
                    e.Column.Header = "Mapped IP";
                    break;
                case "remotePort":
                    e.Column.Header = "Mapped Port";
                    break;

                case "localSrvIp":
                    e.Column.Header = "Srv. IP";
                    break;
                case "localSrvPort":
                    e.Column.Header = "Srv. Port";
                    break;
                case "localCltIp":
                    e.Column.Header = "Clt. IP";
                    break;
                case "localCltPort":
                    e.Column.Header = "Clt. Port";
                    break;
                default:
                    e.Cancel = true;
                    break;
            }
        }

    }
}
