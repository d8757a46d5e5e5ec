namespace Syriren.V2v.SelfControl
{
	using System;

	/// <summary>
	/// 节点展开事件的参数类
	/// </summary>
	public class NodeExpandedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// 节点展开事件的委托
	/// </summary>
	public delegate void NodeExpandedEventHandler(object sender, NodeExpandedEventArgs e);
}
