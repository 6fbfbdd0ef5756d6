/*
 * Carries a proposed state and color to StateChange handlers, which may alter either or set
 * Cancel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class StateChangeEventArgs : EventArgs
	{

		public StateChangeEventArgs(int State, Color Color)
		{
			this.State = State;
			this.Color = Color;
		}

		public int State;
		public Color Color;
		public bool Cancel;

	}

}
