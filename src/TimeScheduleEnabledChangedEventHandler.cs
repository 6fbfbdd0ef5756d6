using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeScheduleEnabledChanged event.
	/// </summary>
	public delegate void TimeScheduleEnabledChangedEventHandler(object sender, TimeScheduleEnabledChangedEventArgs e);
}
