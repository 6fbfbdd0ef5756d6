/*
 * Event data holding only a Cancel flag that handlers can set.
 */
namespace TimeChannelViewer {
	public class DayTypeTimeChangeEventArgs: System.EventArgs {
		public bool Cancel;

		public DayTypeTimeChangeEventArgs(): base() {
		}
	}
}
