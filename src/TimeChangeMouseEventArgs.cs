/*
 * Copies button, clicks, position and wheel delta from a mouse event and tags them with the
 * time-change mode.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class TimeChangeMouseEventArgs : EventArgs
	{

		public TimeChangeMouseEventArgs(MouseEventArgs MouseEventArgs, Common.TimeChangeType TimeChangeMode)
		{
			// A null mouse event leaves those fields at their defaults and keeps only the mode.
			if (MouseEventArgs != null)
			{
				Button = MouseEventArgs.Button;
				Clicks = MouseEventArgs.Clicks;
				X = MouseEventArgs.X;
				Y = MouseEventArgs.Y;
				Delta = MouseEventArgs.Delta;
			}
			this.TimeChangeMode = TimeChangeMode;

		}

		public MouseButtons Button;
		public int Clicks;
		public int X;
		public int Y;
		public int Delta;
		public Common.TimeChangeType TimeChangeMode;
	}

}
