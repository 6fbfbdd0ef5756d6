using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChannelViewerEnabledChanged event.
	/// </summary>
	public delegate void TimeChannelViewerEnabledChangedEventHandler(object sender, TimeChannelViewerEnabledChangedEventArgs e);
}
