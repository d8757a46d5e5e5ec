/*
 * Holds a changed file's string, which only the constructor can set.
 */
namespace Syriren.Jalleza.SelfControl
{
	public class FileChangedEventArgs
	{
		public string File { get; private set; }

		public FileChangedEventArgs(string value)
		{
			File = value;
		}
	}
}
