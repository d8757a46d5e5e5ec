using System.Windows;
using System.ComponentModel;

namespace Syriren
{
    /// <summary>
    /// Runs work in a background thread
    /// </summary>
    public class ApiHelper
    {
        /// <summary>
        /// Process the data in a background thread
        /// </summary>
        public static void DoWork(DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted)
        {
            // Passing null as the argument makes the overload call RunWorkerAsync without a
            // parameter.
            DoWork(null, doWork, workCompleted);
        }

        /// <summary>
        /// Process the data in a background thread
        /// </summary>
        public static void DoWork(object arg, DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted)
        {
            BackgroundWorker bw = new BackgroundWorker();
            DoWorkEventHandler doWorkHandler = doWork;

            RunWorkerCompletedEventHandler runWorkCompleteHandler = workCompleted;
            // The worker was just created, so this check is always true.
            if (!bw.IsBusy)
            {
                doWorkHandler = doWork;
                // The wrapper detaches both handlers before calling the caller's completion
                // handler, so the worker holds no references afterwards.
                runWorkCompleteHandler = (sender, e) =>
                {
                    bw.DoWork -= doWorkHandler;
                    bw.RunWorkerCompleted -= runWorkCompleteHandler;
                    workCompleted(sender, e);
                };
                bw.DoWork += doWorkHandler;
                bw.RunWorkerCompleted += runWorkCompleteHandler;
                // A null arg and no arg are treated the same, so DoWork always sees e.Argument as
                // null in that case.
                if (arg == null) bw.RunWorkerAsync();
                else bw.RunWorkerAsync(arg);
            }
        }
    }
}
