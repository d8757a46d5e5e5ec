// Host stand-in: the console program that plays the browser, the Silverlight plug-in and the hosting web page.
// Not a browser and not Silverlight: see Host.cs. Reads a user's actions, one command a line, on standard input.
using System;
using System.IO;

namespace SilverlightHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions options;
            try { options = HostOptions.Parse(args); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(HostOptions.Usage);
                return 2;
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // As in the Silverlight plug-in, a failed Debug.Assert only tells an attached debugger; the program goes on.
            System.Diagnostics.Trace.Listeners.Clear();
            Host host = new Host(options, Console.Out);
            try { host.Start(); }
            catch (Exception)
            {
                host.Stop();
                return 1;
            }
            Console.Out.WriteLine("host: ready; type help for the commands");
            Console.Out.Flush();
            string line;
            while (!host.Stopped && (line = Console.In.ReadLine()) != null)
            {
                host.Command(line);
            }
            host.Stop();
            return 0;
        }
    }
}
