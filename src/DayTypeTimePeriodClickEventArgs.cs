/*
 * Event data carrying one TimePeriodControl, set by the constructor and kept in a writable public
 * field.
 */
using System.Windows.Forms;

namespace TimeChannelViewer {
	public class DayTypeTimePeriodClickEventArgs: System.EventArgs{
		public TimePeriodControl TimePeriodControl;
		public DayTypeTimePeriodClickEventArgs(TimePeriodControl TimePeriodControl): base() {
			this.TimePeriodControl = TimePeriodControl;
		}
	}
}
