// Stand-in for the calendar component (namespace CalendarViewer), which no package registry
// serves: a dialog with a month calendar and a clock, holding only what the demo window calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalendarViewer
{
	/// <summary>
	/// Month calendar whose today follows CurrentTime, with the time of CurrentTime below it.
	/// </summary>
	public class CalendarViewerControl : UserControl
	{
		private MonthCalendar ICalendar = new MonthCalendar();
		private Label ITime = new Label();
		private DateTime ICurrentTime;

		public CalendarViewerControl()
		{
			ICalendar.Font = new Font("Microsoft Sans Serif", 8);
			ICalendar.Location = new Point(10, 10);
			Controls.Add(ICalendar);
			ITime.Location = new Point(10, ICalendar.Bottom + 10);
			ITime.Width = ICalendar.Width;
			ITime.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(ITime);
			Size = new Size(ICalendar.Right + 10, ITime.Bottom + 10);
			CurrentTime = DateTime.Now;
		}

		public Color PanelBackColor
		{
			get { return BackColor; }
			set { BackColor = value; }
		}

		public DateTime CurrentTime
		{
			get { return ICurrentTime; }
			set
			{
				ICurrentTime = value;
				ICalendar.TodayDate = value.Date;
				ITime.Text = value.ToLongTimeString();
			}
		}
	}

	/// <summary>
	/// Dialog holding the calendar; closing it only hides it, so Show opens it again.
	/// </summary>
	public class CalendarViewerDialog : Form
	{
		public readonly CalendarViewerControl CalendarViewerControl = new CalendarViewerControl();

		public CalendarViewerDialog()
		{
			Text = "Calendar";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = CalendarViewerControl.Size;
			Controls.Add(CalendarViewerControl);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
