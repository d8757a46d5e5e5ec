/*
 * Shows the access gateway in one of two views, chosen by the constructor argument. 0 loads the
 * send-file page from the access gateway assembly; any other value loads the short self-control
 * status page. Either page goes into agContent once its module callback runs. A language box
 * reloads the browser page with the other LANG value. The two tab buttons open the other view as a
 * separate HTML page in a named browser window, while the current view's tab is coloured orange.
 */
namespace Syriren.Window
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class AccessGatewayPage : UserControl
    {
        /// <summary>
        /// 0 means the send view. Loaded treats any other value as the status view, but
        /// statusB_Click treats only 1 as the current view.
        /// </summary>
        private int Type;

        public AccessGatewayPage(int type)
        {
            // Required to initialize variables
            InitializeComponent();
            this.languageSelect.ItemsSource = this.languages;
            this.Type = type;
            this.Loaded += new RoutedEventHandler(AccessGatewayPage_Loaded);
        }

        List<string> languages = new List<string>() {"English", "中文"};
        /// <summary>
        /// Stays false until Loaded has set the initial index, so that this programmatic selection
        /// does not trigger a navigation.
        /// </summary>
        bool languageSelectInit = false;

        void AccessGatewayPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Index 1 is 中文 and index 0 is English, matching the order of the languages list.
            if (Lang.Value == "zh-CN")
                this.languageSelect.SelectedIndex = 1;
            else
                this.languageSelect.SelectedIndex = 0;
            this.languageSelectInit = true;
            if (this.Type == 0)
            {
                this.SendPageLoad();
                this.sendFileB.Foreground = new SolidColorBrush(Colors.Orange);
            }
            else
            {
                this.StatusPageLoad();
                this.statusB.Foreground = new SolidColorBrush(Colors.Orange);
            }
            // Removing a new delegate for the same method and target still unsubscribes, because
            // delegates compare by target and method. As a result this setup runs only on the
            // first Loaded.
            this.Loaded -= new RoutedEventHandler(AccessGatewayPage_Loaded);
        }

        private void SendPageLoad()
        {
            Syriren.Windows.Api.ModuleAgSendFile(true, (e, n) =>
            {
                // The page is added, not swapped in, so anything agContent already holds stays
                // there.
                this.agContent.Children.Add(Syriren.LoadAssembly.Load(CONSTS.DLL_AccessGw, "Syriren.V2v.AccessGateway.Page"));
            });
        }

        private void StatusPageLoad()
        {
            Syriren.Windows.Api.ModuleSelfControl(true, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_SCPageRoot, "Syriren.V2v.SelfControl.ShortPage");
                this.agContent.Children.Add(uc);
            });
        }

        private void LanguageSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The whole URL is upper-cased, so the replacements match the parameter in any case:
            // ...a.html?lang=cn becomes ...A.HTML?LANG=EN. The parameter must come right after the
            // question mark; otherwise the page reloads with the URL unchanged.
            string url = System.Windows.Browser.HtmlPage.Document.DocumentUri.ToString().ToUpper();
            if (this.languageSelect.SelectedItem != null && this.languageSelectInit)
            {
                // Navigation happens only when the chosen index differs from Lang.Value, and
                // Lang.Set is passed false on both branches.
                if (this.languageSelect.SelectedIndex == 0 && Lang.Value == "zh-CN")
                {
                    Lang.Set("en-US", false);
                    System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(url.Replace("?LANG=CN", "?LANG=EN")));
                }
                else if (this.languageSelect.SelectedIndex == 1 && Lang.Value == "en-US")
                {
                    Lang.Set("zh-CN", false);
                    System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(url.Replace("?LANG=EN", "?LANG=CN")));
                }
            }
        }

        private void sendFileB_Click(object sender, RoutedEventArgs e)
        {
            if (this.Type == 0)
                return;
            // Opens index.html in the browser window named sendfile. statusB_Click uses
            // filestatus, so each view keeps its own window.
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(GetV2vLink("index.html")), "sendfile");
        }

        private void statusB_Click(object sender, RoutedEventArgs e)
        {
            if (this.Type == 1)
                return;
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(GetV2vLink("index_status.html")), "filestatus");
        }

        private string GetV2vLink(string page)
        {
            string url = "http://{0}:{1}/syriren/v2v/{2}?lang={3}";
            return string.Format(url, System.Windows.Browser.HtmlPage.Document.DocumentUri.Host, System.Windows.Browser.HtmlPage.Document.DocumentUri.Port, page, Lang.Value == "zh-CN" ? "CN" : "EN");
        }
    }
}
