using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChannelViewerModeChange event.
	/// </summary>
	public delegate void TimeChannelViewerModeChangeEventHandler(object sender, TimeChannelViewerModeChangeEventArgs e);
}
