/*
 * Lists the rules from portMap's rulesUse array when the second tab is selected. Each JSON entry
 * becomes a Rule in the parent's rulesUse collection, and the grid is bound to that collection.
 */
using System.Windows.Controls;
using System.Json;

namespace Syriren.Options {
    public partial class RulesUse : UserControl {
        PortMap parentPage;
        public RulesUse(PortMap p) {
            parentPage = p;
            InitializeComponent();
        }

        public void SetContent(JsonValue jv) {
            parentPage.rulesUse.Clear();
            // An empty array leaves the shared collection cleared without rebinding the grid.
            if (jv.Count == 0) return;
            for (int i = 0; i < jv.Count; ++i) {
                parentPage.rulesUse.Add(new Rule {
                        localIp = (string)jv[i]["localIp"],
                        localPort = (int)jv[i]["localPort"],
                        remoteIp = (string)jv[i]["remoteIp"],
                        remotePort = (int)jv[i]["remotePort"]
                });
            }
            rules.ItemsSource = parentPage.rulesUse;
        }

        /// <summary>
        /// Renames the four Rule columns and cancels the column for any other property.
        /// </summary>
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
    }
}
