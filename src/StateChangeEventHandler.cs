using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the StateChange event.
	/// </summary>
	public delegate void StateChangeEventHandler(object sender, StateChangeEventArgs e);
}
