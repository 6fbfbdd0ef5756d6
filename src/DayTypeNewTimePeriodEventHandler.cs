using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the DayTypeNewTimePeriod event.
	/// </summary>
	public delegate void DayTypeNewTimePeriodEventHandler(object sender, DayTypeNewTimePeriodEventArgs e);
}
