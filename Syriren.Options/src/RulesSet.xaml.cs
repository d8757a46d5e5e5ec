/*
 * Shows the rules from portMap's rulesSet array in a grid and lets the user delete the selected
 * rules or add one. Both edits build a new JSON array from parentPage.portMap and send the whole
 * array as a string to the page script function SetPortMap. When that returns true, they call the
 * parent's Page_Loaded so the data is fetched again and the grid is rebuilt. The grid rows are
 * Rule objects kept in the parent's rulesSet collection, in the same order as the JSON array.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Browser;
using System.Json;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System;
using Syriren.Options.Lang;
using Microsoft.Windows.Controls;

namespace Syriren.Options {
    public partial class RulesSet : UserControl {
        private PortMap parentPage;
        /// <summary>
        /// Addresses offered in the lip drop-down; a remote IP equal to any of them is refused when
        /// adding a rule.
        /// </summary>
        private List<string> myIps = new List<string>{"127.0.0.1", "2.0.0.0", "0.0.0.0"};

        public RulesSet(PortMap p) {
            this.parentPage = p;
            this.InitializeComponent();
            lip.ItemsSource = myIps;
            // The filter accepts every item, so the whole list is shown whatever has been typed.
            lip.ItemFilter = delegate(string search, object item) {
                string str = item as string;
                return true;
            };
        }

        public void SetContent(JsonValue jv) {
            parentPage.rulesSet.Clear();
            // On an empty array the collection is left cleared and the grid is not rebound.
            if (jv.Count == 0) return;
            for (int i = 0; i < jv.Count; ++i) {
                parentPage.rulesSet.Add(new Rule {
                    localIp = (string)jv[i]["localIp"],
                    localPort = (int)jv[i]["localPort"],
                    remoteIp = (string)jv[i]["remoteIp"],
                    remotePort = (int)jv[i]["remotePort"]
                });
            }
            rules.ItemsSource = parentPage.rulesSet;
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Works on a copy of the parsed portMap array, so the in-memory rules only change
            // through a reload after the page reports success.
            JsonArray ja = new JsonArray((IEnumerable<JsonValue>)(this.parentPage.portMap["rulesSet"] as JsonArray));
            int selectCount = this.rules.SelectedItems.Count;
            JsonValue[] tar = new JsonValue[selectCount];
            for (int i = 0; i < selectCount; ++i) {
                // A grid position equals the JSON array position because SetContent added the
                // rules in array order.
                int index = this.parentPage.rulesSet.IndexOf(rules.SelectedItems[i] as Rule);
                tar[i] = ja[index];
            }
            // Targets are gathered before any removal so the indexes stay valid. With rules A, B
            // and C, and A and C selected, indexes 0 and 2 are read first; removing A inside the
            // first loop would leave two entries, and index 2 would then fail.
            for (int i = 0; i < selectCount; ++i) {
                ja.Remove(tar[i]);
            }
            object ret = HtmlPage.Window.Invoke("SetPortMap", ja.ToString());
            // The script's return value is cast to bool, and only true triggers the reload.
            if ((bool)ret) {
                this.parentPage.Page_Loaded(null, null);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            bool error=false;
            string lip = this.lip.Text;
            // Both ports are parsed even if one fails, so a single error message covers all bad
            // fields; for example, lport 80 with rport abc sets error.
            int lport = 0, rport = 0;
            try {
                lport = int.Parse(this.lport.Text);
            } catch {
                error = true;
            }
            string rip = this.rip.Text;
            try {
                rport = int.Parse(this.rport.Text);
            } catch {
                error = true;
            }
            if (string.IsNullOrEmpty(lip) || string.IsNullOrEmpty(rip))
                error = true;
            if (error)
                new Pop("ruleAddError", 1, Strings.error_format, 0, null, null);
            else {
                if (myIps.IndexOf(rip) != -1) {
                    new Pop("remoteIperrer", 1, Strings.error_ip, 0, null, null);
                    return;
                }
                JsonArray ja = new JsonArray((IEnumerable<JsonValue>)(this.parentPage.portMap["rulesSet"] as JsonArray));
                // The new rule is appended to a copy of the in-memory array and the whole array is
                // sent as a JSON string.
                ja.Add(new JsonObject {
                    new KeyValuePair<string,JsonValue>("localIp", lip),
                    new KeyValuePair<string,JsonValue>("localPort", lport),
                    new KeyValuePair<string,JsonValue>("remoteIp", rip),
                    new KeyValuePair<string,JsonValue>("remotePort", rport),
                });
                object ret = HtmlPage.Window.Invoke("SetPortMap", ja.ToString());
                if ((bool)ret) {
                    this.parentPage.Page_Loaded(null, null);
                }
            }
        }

        private void TextBlock_GotFocus(object sender, RoutedEventArgs e) {
            TextBox tb = sender as TextBox;
            tb.Text = "";
        }

        private void lip_GotFocus(object sender, RoutedEventArgs e) {
            lip.IsDropDownOpen = true;
        }
        /// <summary>
        /// Only the four Rule properties get columns, each with a display header; any other
        /// property is cancelled.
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
