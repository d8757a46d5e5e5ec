// Stand-in for System.Printing for GardeRio, not the real print system.
namespace System.Printing
{
    public class PrintJobException : Exception
    {
        public PrintJobException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
