using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChannelViewerScheduleChange event.
	/// </summary>
	public delegate void TimeChannelViewerScheduleChangeEventHandler(object sender, TimeChannelViewerScheduleChangeEventArgs e);
}
