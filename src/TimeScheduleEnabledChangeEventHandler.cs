using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeScheduleEnabledChange event.
	/// </summary>
	public delegate void TimeScheduleEnabledChangeEventHandler(object sender, TimeScheduleEnabledChangeEventArgs e);
}
