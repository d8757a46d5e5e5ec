/*
 * Submits an XPS file to the local default print queue, naming the job after the file name without
 * its directory, and reports success through a static flag that the caller reads after joining the
 * thread. A PrintJobException is written to the console and leaves the flag untouched, as does a
 * non-string argument.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;

namespace GardeRio
{
    public class XPSPrinter
    {
        public static bool IsPrintSuccess;

        public static void PrintXPS(Object Arg)
        {
            if (Arg is string)
            {
                PrintServer printServer = new LocalPrintServer();
                PrintQueue printQueue = LocalPrintServer.GetDefaultPrintQueue();

                string jobname = Path.GetFileName((string)Arg);

                try
                {
                    printQueue.AddJob(jobname, (string)Arg, false);
                }
                catch (PrintJobException ex)
                {
                    System.Console.Write((ex.InnerException ?? ex).Message);
                    return;
                }

				IsPrintSuccess = true;
            }
        }
    }
}
