/*
 * Hosts the port-mapping options page. It fetches the port map as JSON, keeps the parsed result in
 * portMap, and shows it through three child views placed in the tabs of tab3. Each child receives
 * this control in its constructor, then reads portMap or fills the shared rulesSet and rulesUse
 * collections. Page_Loaded loads the data and shows the first tab. Changing tabs makes the
 * matching child rebuild its grid from the current portMap, and the children call Page_Loaded
 * again after a successful save.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Json;
using Syriren.Data;
using System.Windows.Browser;
using System;
using System.Collections.ObjectModel;

namespace Syriren.Options {
    public partial class PortMap : UserControl {
        /// <summary>
        /// Parsed JSON object with the keys rulesSet, rulesUse and sessions; null until Page_Loaded
        /// runs, and replaced whole on each reload.
        /// </summary>
        public JsonValue portMap;
        public ObservableCollection<Rule> rulesSet = new ObservableCollection<Rule>();
        public ObservableCollection<Rule> rulesUse = new ObservableCollection<Rule>();
        public List<Session> sessions = new List<Session>();

        RulesSet d_rulesSet;
        RulesUse d_rulesUse;
        Sessions d_session;

        public PortMap() {
            InitializeComponent();

            // Makes this object reachable from the hosting page's script under the name Options,
            // which exposes the Call method.
            HtmlPage.RegisterScriptableObject("Options", this);

            this.d_rulesSet = new RulesSet(this);
            this.d_rulesUse = new RulesUse(this);
            this.d_session = new Sessions(this);

            (tab3.Items[0] as TabItem).Content = this.d_rulesSet;
            (tab3.Items[1] as TabItem).Content = this.d_rulesUse;
            (tab3.Items[2] as TabItem).Content = this.d_session;

            Loaded += new RoutedEventHandler(Page_Loaded);
        }

        public void Page_Loaded(object sender, System.EventArgs e) {

            try {
                Packet p = new Packet(this, PacketType.AjaxFunction, false, "GetPortMap", null, null);
                portMap = JsonValue.Parse(p.result.ToString());
            } catch {
                // Any failure in fetching or parsing falls back to an object whose three keys hold
                // empty arrays, so the tab handlers can still index portMap.
                string s = "{\"rulesSet\":[],\"rulesUse\":[],\"sessions\":[]}";
                portMap = JsonValue.Parse(s);
            }
            
            // Setting SelectedIndex to 0 raises SelectionChanged, which fills the rules view; when
            // tab 0 is already selected no event fires, so the view is filled directly.
            if (tab3.SelectedIndex != 0)
                tab3.SelectedIndex = 0;
            else
                this.d_rulesSet.SetContent(portMap["rulesSet"]);
            
        }

        protected override Size MeasureOverride(Size availableSize) {
            return base.MeasureOverride(availableSize);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            HtmlPage.Window.Alert("sd");
        }

        [ScriptableMember]
        public void Call(object data) {
            HtmlPage.Window.Alert(data.ToString());
        }

        private void tab3_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (tab3 == null) return;
            switch (tab3.SelectedIndex) {
                case 0:
                    this.d_rulesSet.SetContent(portMap["rulesSet"]);
                    break;
                case 1:
                    this.d_rulesUse.SetContent(portMap["rulesUse"]);
                    break;
                case 2:
                    this.d_session.SetContent();
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Reloads through Page_Loaded, which ignores both of its arguments.
            this.Page_Loaded(this, null);
        }

    }

    public class Rule {
        public string localIp { get; set; }
        public int localPort { get; set; }
        public string remoteIp { get; set; }
        public int remotePort { get; set; }
    }

    public class Connection {
        public string clientIp { get; set; }
        public int clientPort { get; set; }
        public string remoteIp { get; set; }
        public int remotePort { get; set; }
        public string localSrvIp { get; set; }
        public int localSrvPort { get; set; }
        public string localCltIp { get; set; }
        public int localCltPort { get; set; }
    }

    public class Session {
        public Rule rule { get; set; }
        public List<Connection> connections { get; set; }
    }
}
