using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChannelViewerEnabledChange event.
	/// </summary>
	public delegate void TimeChannelViewerEnabledChangeEventHandler(object sender, TimeChannelViewerEnabledChangeEventArgs e);
}
