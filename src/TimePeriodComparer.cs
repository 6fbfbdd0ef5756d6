/*
 * Sorts TimePeriodControl objects by their Left coordinate, ascending or, when Descending is set,
 * reversed; other object types fail the cast.
 */
using System.Collections;

namespace TimeChannelViewer {
	internal class TimePeriodComparer: IComparer {
		private bool Descending;

		public TimePeriodComparer(bool Descending) {
			this.Descending=Descending;
		}

		public int Compare(object x,object y) {
			int x1 = ((TimePeriodControl)x).Left; 
			int y1 = ((TimePeriodControl)y).Left;
			
			if (x1<y1) {
				if (Descending) return 1;
				else return -1;
			} else if (x1==y1) {
				// Equal Left values compare as equal in both directions.
				return 0;
			} else {
				if (Descending) return -1;
				else return 1;
			}
		}
	}
}
