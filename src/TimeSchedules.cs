/*
 * Read-only indexer over a TimeScheduleControl array. An index outside the array's bounds returns
 * null instead of throwing.
 */
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class TimeSchedules
	{

		internal TimeSchedules(TimeScheduleControl[] obj)
		{
			ObjRef = obj;
		}

		public TimeScheduleControl this[int index]
		{
			get
			{
				TimeScheduleControl item = null;
				if (index >= ObjRef.GetLowerBound(0) && index <= ObjRef.GetUpperBound(0))
				{
					item = ObjRef[index];
				}
				return item;
			}
		}

		private TimeScheduleControl[] ObjRef;

	}

}
