using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the DayTypeTimePeriodClick event.
	/// </summary>
	public delegate void DayTypeTimePeriodClickEventHandler(object sender, DayTypeTimePeriodClickEventArgs e);
}
