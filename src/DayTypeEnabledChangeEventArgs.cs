/*
 * Event data holding only a Cancel flag that handlers can set.
 */
namespace TimeChannelViewer {
	public class DayTypeEnabledChangeEventArgs: System.EventArgs {
		public bool  Cancel;

		public DayTypeEnabledChangeEventArgs(): base() {
		}
	}
}
