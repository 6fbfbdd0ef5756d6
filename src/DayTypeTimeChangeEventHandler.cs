using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the DayTypeTimeChange event.
	/// </summary>
	public delegate void DayTypeTimeChangeEventHandler(object sender, DayTypeTimeChangeEventArgs e);
}
