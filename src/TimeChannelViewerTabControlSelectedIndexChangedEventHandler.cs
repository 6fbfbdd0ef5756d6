using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChannelViewerTabControlSelectedIndexChanged event.
	/// </summary>
	public delegate void TimeChannelViewerTabControlSelectedIndexChangedEventHandler(object sender, TimeChannelViewerTabControlSelectedIndexChangedEventArgs e);
}
