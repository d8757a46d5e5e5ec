// Stand-in for System.Printing for GardeRio, not the real print system.
namespace System.Printing
{
    public class PrintServer
    {
    }

    public class LocalPrintServer : PrintServer
    {
        public LocalPrintServer()
        {
        }

        /// <summary>The one queue of this stand-in: it spools into <see cref="PrintQueue.SpoolFolder"/>.</summary>
        public static PrintQueue GetDefaultPrintQueue()
        {
            return new PrintQueue();
        }
    }
}
