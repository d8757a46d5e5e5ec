namespace Syriren
{
    using System.Windows;

    /// <summary>
    /// The start of the desktop: the UI language first (Lang, then the language module), then the desktop page,
    /// in desktop mode (top menu, task manager, windows) when the host's init parameter debug is true.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string debug;
            bool isDebug = e.InitParams.TryGetValue("debug", out debug) && debug == "true";
            Lang.Get(true);
            Syriren.Windows.Api.ModuleLanguage((s, a) =>
            {
                this.RootVisual = new Syriren.Desktop.Page() { Debug = isDebug };
            });
        }
    }
}
