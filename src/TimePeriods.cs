/*
 * Indexed read-only view over a TimePeriodControl array whose reference is kept, not copied.
 */
namespace TimeChannelViewer {
	public class TimePeriods {
		private TimePeriodControl[] ObjRef;

		internal TimePeriods(TimePeriodControl[] obj) {
			ObjRef = obj;
		}

		public TimePeriodControl this[int index] {
			get{
				TimePeriodControl item = null;
				// An index outside the bounds returns null instead of throwing.
				if (index>=ObjRef.GetLowerBound(0) && index<=ObjRef.GetUpperBound(0)) item = ObjRef[index];
				return item;
			}
		}
	}
}
