using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the DayTypeEnabledChange event.
	/// </summary>
	public delegate void DayTypeEnabledChangeEventHandler(object sender, DayTypeEnabledChangeEventArgs e);
}
