/*
 * Prints the XPS file named by the first argument through XPSPrinter on a dedicated STA thread and
 * waits for it to finish. If printing succeeded, it deletes the file and returns 0; a missing
 * argument or a failed print returns 1 and keeps the file.
 */
using System;
using System.Printing;
using System.IO;
using System.Threading;

namespace GardeRio
{
    public class Program
    {
        [MTAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Write("GardeRio.exe xpsfilepath\n");
                return 1;
            }

            // Reset first, because the worker only ever sets this flag to true.
            XPSPrinter.IsPrintSuccess = false;

            Thread printThread = new Thread(XPSPrinter.PrintXPS);
            printThread.SetApartmentState(ApartmentState.STA);
            printThread.Start(args[0]);
            printThread.Join();

            if (XPSPrinter.IsPrintSuccess)
            {
                Console.Write("SYRIREN Print Success\n");
                System.IO.File.Delete(args[0]);
                return 0;
            }
            else
            {
                Console.Write("SYRIREN Print Failed\n");
                return 1;
            }
        }
    }
}
