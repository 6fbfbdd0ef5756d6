using System;
using System.Windows.Forms;
using System.Collections;
using CalendarViewer;

namespace TimeChannelViewer
{
	/// <summary>
	/// EventArgs für Before Day Plan Type Enabled Change
	/// </summary>
	/// <remarks></remarks>
	public class TimeChannelViewerEnabledChangeEventArgs : EventArgs
	{

		/// <summary>
		/// The DayTypeIndex argument is stored as DayPlanIndex.
		/// </summary>
		public TimeChannelViewerEnabledChangeEventArgs(int TimeScheduleIndex, ArrayList DayTypeIndex)
		{
			this.TimeScheduleIndex = TimeScheduleIndex;
			this.DayPlanIndex = DayTypeIndex;
		}

		/// <summary>
		/// A handler sets this to true to stop the enabled change.
		/// </summary>
		public bool Cancel;
		public int TimeScheduleIndex;
		public ArrayList DayPlanIndex;

	}

	/// <summary>
	/// EventArgs für After Day Plan Type Enabled Change
	/// </summary>
	/// <remarks></remarks>
	public class TimeChannelViewerEnabledChangedEventArgs : EventArgs
	{

		/// <summary>
		/// Sent after the change, so there is nothing to cancel.
		/// </summary>
		public TimeChannelViewerEnabledChangedEventArgs(int TimeScheduleIndex, ArrayList DayTypeIndex)
		{
			this.TimeScheduleIndex = TimeScheduleIndex;
			this.DayPlanIndex = DayTypeIndex;
		}

		public int TimeScheduleIndex;
		public ArrayList DayPlanIndex;

	}

	/// <summary>
	/// EventArgs für Before View Change
	/// </summary>
	/// <remarks></remarks>
	public class TimeChannelViewerModeChangeEventArgs : EventArgs
	{

		public TimeChannelViewerModeChangeEventArgs()
		{
		}

		/// <summary>
		/// A handler sets this to true to keep the current view.
		/// </summary>
		public bool Cancel;
	}

	/// <summary>
	/// EventArgs für Before Schedule Change
	/// </summary>
	/// <remarks></remarks>
	public class TimeChannelViewerScheduleChangeEventArgs : EventArgs
	{

		public TimeChannelViewerScheduleChangeEventArgs()
		{
		}

		/// <summary>
		/// A handler sets this to true to reject the schedule change.
		/// </summary>
		public bool Cancel;
	}


	/// <summary>
	/// EventArgs für TimeChannelViewerTabControl.SelectedIndexChanged
	/// </summary>
	/// <remarks></remarks>
	public class TimeChannelViewerTabControlSelectedIndexChangedEventArgs : EventArgs
	{

		public TimeChannelViewerTabControlSelectedIndexChangedEventArgs(int TimeScheduleIndex)
		{
			this.TimeScheduleIndex = TimeScheduleIndex;
		}

		public int TimeScheduleIndex;
	}
}
