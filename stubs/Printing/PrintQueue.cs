// Stand-in for System.Printing for GardeRio, not the real print system.
using System.IO;

namespace System.Printing
{
    /// <summary>
    /// A print queue whose jobs are files copied into a spool folder: the folder named by the
    /// environment variable SYRIREN_PRINT_SPOOL, or else &lt;temp&gt;/SyrirenPrinting/spool.
    /// </summary>
    public class PrintQueue
    {
        public const string SpoolVariable = "SYRIREN_PRINT_SPOOL";

        public static string SpoolFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(SpoolVariable);
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Path.GetTempPath(), "SyrirenPrinting", "spool")
                    : folder;
            }
        }

        /// <summary>Spools the document as a job named jobName; fastCopy is accepted and not used.</summary>
        public void AddJob(string jobName, string documentPath, bool fastCopy)
        {
            try
            {
                string folder = SpoolFolder;
                Directory.CreateDirectory(folder);
                File.Copy(documentPath, Path.Combine(folder, Path.GetFileName(jobName)), true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                throw new PrintJobException("The print job " + jobName + " could not be added.", ex);
            }
        }
    }
}
