using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeScheduleChange event.
	/// </summary>
	public delegate void TimeScheduleChangeEventHandler(object sender, TimeScheduleChangeEventArgs e);
}
