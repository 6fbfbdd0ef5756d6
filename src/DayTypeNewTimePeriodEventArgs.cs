/*
 * Event data pairing a TimePeriodControl with the mouse event given to the constructor; the
 * constructor leaves State at zero.
 */
using System.Windows.Forms;

namespace TimeChannelViewer {
	public class DayTypeNewTimePeriodEventArgs: System.EventArgs{
		public int State;
		public TimePeriodControl TimePeriodControl;
		public MouseEventArgs MouseEventArgs;

		public DayTypeNewTimePeriodEventArgs(TimePeriodControl TimePeriodControl,MouseEventArgs MouseEventArgs): base() {
			this.MouseEventArgs = MouseEventArgs;
			this.TimePeriodControl = TimePeriodControl;
		}
	}
}
