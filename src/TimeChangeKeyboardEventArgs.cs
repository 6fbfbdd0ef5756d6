/*
 * Hands a key combination to TimeChangeKeyboard handlers. Delta keeps its default of zero unless a
 * handler sets it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class TimeChangeKeyboardEventArgs : EventArgs
	{

		public TimeChangeKeyboardEventArgs(Keys KeyData)
		{
			this.KeyData = KeyData;
		}

		public Keys KeyData;
		public int Delta;
	}

}
