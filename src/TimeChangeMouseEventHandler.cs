using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChangeMouse event.
	/// </summary>
	public delegate void TimeChangeMouseEventHandler(object sender, TimeChangeMouseEventArgs e);
}
