/*
 * Carries the newly selected file node to selection handlers; NewValue stays publicly settable.
 */
namespace Syriren.V2v.SelfControl
{
	using System;

	/// <summary>
	/// 文件树选择变化事件参数
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		private FileNode _newValue;

		public FileNode NewValue
		{
			get { return _newValue; }
			set { _newValue = value; }
		}

		public SelectionChangedEventArgs(FileNode value)
		{
			NewValue = value;
		}
	}
}
