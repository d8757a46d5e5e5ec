/*
 * Holds the debug flag and chooses the window style, then marks initialisation as done and reports
 * it to the root Page. The constructor does all of this synchronously through LoadingModules.
 * ReadConfigure is a second path that does the same once a packet for configure.xml arrives.
 */
namespace Syriren
{
    using System;
    using System.Windows;
    using Syriren.Data;
    using Syriren.Desktop;

    public class Settings
    {
        public bool Debug = true;
        public bool XMLLoaded = false;
        public static WindowStyle WinStyle;

        public Settings(bool debug)
        {
            this.Debug = debug;
            // WinStyle is static, so the most recently constructed Settings decides it for all
            // code: StackingWindow in debug, Window otherwise.
            Settings.WinStyle = this.Debug ? WindowStyle.StackingWindow : WindowStyle.Window;
            this.LoadingModules();
        }

        void LoadingModules()
        {
            new Syriren.Module(ModuleName.TopMenu, null, this.Debug);
            new Syriren.Module(ModuleName.TaskColumn, null, this.Debug);
            // XMLLoaded must be set before the call, because CheckInitSuccess ignores settings
            // where it is false. The root visual must be a Page at this point.
            this.XMLLoaded = true;
            (Application.Current.RootVisual as Page).CheckInitSuccess(this);
        }

        void ReadConfigure(object sender, EventArgs e)
        {
            Packet packet = sender as Packet;
            // Only the configure.xml packet counts; if the sender is not a Packet, packet is null.
            if (packet.function == "configure.xml")
            {
                string xmlStr = packet.result.ToString();
                this.XMLLoaded = true;
                (Application.Current.RootVisual as Page).CheckInitSuccess(this);
            }
        }

        public void MakeXML()
        {
        }
    }
}
