using System;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventHandler to the TimeChangeKeyboard event.
	/// </summary>
	public delegate void TimeChangeKeyboardEventHandler(object sender, TimeChangeKeyboardEventArgs e);
}
