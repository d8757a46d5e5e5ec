namespace Syriren.V2v.SelfControl
{
	using System;

	/// <summary>
	/// 节点收缩事件的参数类
	/// </summary>
	public class NodeCollapsedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// 节点收缩事件的委托
	/// </summary>
	public delegate void NodeCollapsedEventHandler(object sender, NodeCollapsedEventArgs e);
}
