/*
 * Contract for logging a text description tagged with a LogType value.
 */
namespace Syriren.Log
{
   
    public interface IPageLogable
    {
        void Log(string desc, LogType type);
    }
}
