/*
 * A demo window that hosts a TimeChannelViewerControl and a shared CalendarViewerDialog and fills
 * them with sample schedules. The constructor hides the viewer, and a one-shot timer shows it a
 * second later. The Load handler applies colors, sets up three schedules and wires the viewer's
 * events, and a second timer pushes the current time into both controls every second. Schedule 0
 * holds one day plan per day of a month, rebuilt by UpdateSpecialDays whenever its Previous or
 * Next button moves the month. WndProc reapplies the colors when the system theme changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;

namespace TimeChannelViewer
{
	public class TestForm : System.Windows.Forms.Form
	{
		private TimeChannelViewerControl timeChannelViewerControl1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// One dialog shared by the whole form; its CalendarViewerControl gets its colors and time
		/// together with the main viewer, and Calendar_ClickHandler shows it from schedules 0 and
		/// 1.
		/// </summary>
		CalendarViewer.CalendarViewerDialog cvd = new CalendarViewer.CalendarViewerDialog();
		/// <summary>
		/// Today's date with the time part dropped, used as the month cursor for schedule 0. Only
		/// Year and Month are read later, so the day drift from AddMonths does not matter: the 31st
		/// plus one month gives the 28th or 29th, and that day carries on into later months.
		/// </summary>
		DateTime IDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		/// <summary>
		/// One-shot delay timer: it fires once after 1000 ms and ShowViewer then stops it.
		/// </summary>
		System.Windows.Forms.Timer IShowTimer = new Timer();

		public TestForm()
		{
			InitializeComponent();
			// The viewer stays hidden until the first tick of IShowTimer.
			timeChannelViewerControl1.Visible=false;
			IShowTimer.Interval=1000;
			IShowTimer.Tick+=new EventHandler(ShowViewer);
			IShowTimer.Start();
		}

		/// <summary>
		/// Stopping the timer on its first tick means the viewer is shown once and the handler does
		/// not run again.
		/// </summary>
		private void ShowViewer(object sender, System.EventArgs e)
		{
			timeChannelViewerControl1.Visible=true;
			IShowTimer.Stop();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is disposed only when it is not null.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.timeChannelViewerControl1 = new TimeChannelViewer.TimeChannelViewerControl();
			this.SuspendLayout();
			// 
			// timeChannelViewerControl1
			// 
			this.timeChannelViewerControl1.CurrentTime = new System.DateTime(2006, 10, 30, 13, 44, 30, 796);
			this.timeChannelViewerControl1.DayTypeFrameDisabledColor = System.Drawing.SystemColors.ActiveBorder;
			this.timeChannelViewerControl1.Description = "";
			this.timeChannelViewerControl1.EnableManAutoSelect = true;
			this.timeChannelViewerControl1.FrameColor = System.Drawing.SystemColors.ActiveBorder;
			this.timeChannelViewerControl1.GridStepSize = TimeChannelViewer.Common.GridStepType.FiveMinutes;
			this.timeChannelViewerControl1.Location = new System.Drawing.Point(8, 8);
			this.timeChannelViewerControl1.MaxNoOfTimePeriods = 4;
			this.timeChannelViewerControl1.Mode = 0;
			this.timeChannelViewerControl1.Name = "timeChannelViewerControl1";
			this.timeChannelViewerControl1.NoOfSchedules = 2;
			this.timeChannelViewerControl1.NoOfStates = 2;
			this.timeChannelViewerControl1.PanelBackColor = System.Drawing.Color.Empty;
			this.timeChannelViewerControl1.ShowDisableDayPlan = true;
			this.timeChannelViewerControl1.ShowGroupDayPlan = true;
			this.timeChannelViewerControl1.ShowManualModes = ((byte)(7));
			this.timeChannelViewerControl1.Size = new System.Drawing.Size(770, 560);
			this.timeChannelViewerControl1.State = 0;
			this.timeChannelViewerControl1.TabIndex = 0;
			this.timeChannelViewerControl1.Title = "";
			this.timeChannelViewerControl1.TitleTextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// TestForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(780, 563);
			this.Controls.Add(this.timeChannelViewerControl1);
			this.MaximumSize = new System.Drawing.Size(788, 590);
			this.MinimumSize = new System.Drawing.Size(788, 590);
			this.Name = "TestForm";
			this.Text = "TestForm";
			this.Load += new System.EventHandler(this.TestForm_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread, which is why Main is
		/// marked STAThread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new TestForm());
		}

		protected override void OnResize(EventArgs e)
		{
			// Only the height follows the client area; the width keeps its designer value.
			timeChannelViewerControl1.Height=ClientSize.Height;
		}

		protected override void OnStyleChanged(EventArgs e)
		{
			base.OnStyleChanged (e);
		}

		protected override void WndProc(ref Message m) 
		{
			// The base handler runs first, so the theme change is fully processed before the
			// colors are read again.
			base.WndProc (ref m);

			switch(m.Msg)
			{
				case Common.WM_THEMECHANGED:
					SetTimeChannelViewerColors();
					break;
			}
		}

		/// <summary>
		/// Picks one of two palettes depending on whether visual styles are active, and always
		/// updates the viewer and the calendar dialog together so they match.
		/// </summary>
		private void SetTimeChannelViewerColors()
		{
			if(Common.IsThemed())
			{
				timeChannelViewerControl1.ForeColor						 =Color.Black;
				timeChannelViewerControl1.PanelBackColor			 =Common.FillColor;
				timeChannelViewerControl1.FrameColor					 =Common.FrameColor;
				timeChannelViewerControl1.DayTypeFrameDisabledColor=Common.DayTypeFrameDisabledColor;
				cvd.CalendarViewerControl.ForeColor					     =Color.Black;
				cvd.CalendarViewerControl.PanelBackColor		 =Common.FillColor;
			}
			else
			{
				timeChannelViewerControl1.ForeColor						 =SystemColors.ControlText;
				timeChannelViewerControl1.PanelBackColor			 =Color.Empty;
				timeChannelViewerControl1.FrameColor					 =Common.DefaultFrameColor;
				timeChannelViewerControl1.DayTypeFrameDisabledColor=Common.DefaultDayTypeFrameDisabledColor;
				cvd.CalendarViewerControl.ForeColor					     =SystemColors.ControlText;
				cvd.CalendarViewerControl.PanelBackColor		 =Color.Empty;
			}
		}

		private void Previous_ClickHandler(object sender, EventArgs e)
		{
			// Moves schedule 0 back by one month and rebuilds all of its day plans.
			UpdateSpecialDays(-1);
		}
		
		private void Next_ClickHandler(object sender, EventArgs e)
		{
			// Moves schedule 0 forward by one month and rebuilds all of its day plans.
			UpdateSpecialDays(1);
		}

		private void Calendar_ClickHandler(object sender, System.EventArgs e)
		{
			cvd.Show();
		}

		/// <summary>
		/// Collects the affected day plan indexes into a space-separated list; indexes 2 and 5 give
		/// "2 5 ". Answering Yes sets Cancel, which blocks the change.
		/// </summary>
		private void TimeChannelViewer_EnabledChangeHandler(object sender, TimeChannelViewerEnabledChangeEventArgs e)
		{
			String s="";

			foreach(int i in e.DayPlanIndex)
			{
				s=s+i.ToString()+" ";
			}

			if(Common.YesNoMessage("Block EnabledChange event for the following DayPlans:"+s+"?", MessageBoxDefaultButton.Button1)==DialogResult.Yes)
			{
				e.Cancel = true;
			}
		}

		private void TimeChannelViewer_EnabledChangedHandler(object sender, TimeChannelViewerEnabledChangedEventArgs e)
		{
		}

		private void TimeChannelViewer_ModeChangeHandler(object sender, TimeChannelViewerModeChangeEventArgs e)
		{
		}

		private void TimeChannelViewer_ScheduleChangeHandler(object sender, TimeChannelViewerScheduleChangeEventArgs e)
		{
		}

		private void TimeChannelViewer_SelectedIndexChangedHandler(object sender, TimeChannelViewerTabControlSelectedIndexChangedEventArgs e)
		{
		}

		private void UpdateTime(object sender, System.EventArgs e)
		{
			// Called every second by the timer started in TestForm_Load, so both controls show the
			// same clock.
			timeChannelViewerControl1.CurrentTime=DateTime.Now;
			cvd.CalendarViewerControl.CurrentTime=DateTime.Now;
		}

		/// <summary>
		/// Shifts IDate by offset months and rebuilds schedule 0 with one day plan per day; offset
		/// 0 rebuilds the current month in place.
		/// </summary>
		private void UpdateSpecialDays(int offset)
		{
			Calendar calendar=new GregorianCalendar();

			IDate=IDate.AddMonths(offset);
			int DaysInMonth=calendar.GetDaysInMonth(IDate.Year, IDate.Month);

			// The day plan count is set before the loop indexes DayTypes, so indexes 0 to
			// DaysInMonth-1 exist; for example, 28 in a non-leap February and 31 in July.
			timeChannelViewerControl1.TimeSchedules[0].NoOfDayPlans=DaysInMonth;
			// Cleared to -1 so that no day is marked current unless the shown month is today's
			// month.
			timeChannelViewerControl1.TimeSchedules[0].CurrentDayPlan=-1;
			// The last month's periods are cleared before the loop sets this month's.
			timeChannelViewerControl1.TimeSchedules[0].ClearTimePeriods();

			// i is the 1-based day of the month, and day plan i-1 belongs to it.
			for(int i=1; i<=DaysInMonth; i++)
			{
				// The title is the year, the zero-padded month and the zero-padded day, joined by
				// hyphens.
				timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].Title=IDate.Year.ToString()+"-"+string.Format("{0:00}", IDate.Month)+"-"+string.Format("{0:00}", i);
				timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].MaxNoOfTimePeriods=1;
				// Every calendar day plan starts disabled and allows one period.
				timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].Enabled=false;

				if(IDate.Month==DateTime.Now.Month && IDate.Year==DateTime.Now.Year)
				{
					if(i==DateTime.Now.Day)
					{
						timeChannelViewerControl1.TimeSchedules[0].CurrentDayPlan=i-1;
					}
				}

				// A day gets the 10:00 to 21:00 period in state 1 if the day or the month is odd,
				// and 06:00 to 19:00 in state 2 only when both are even. In month 4, day 3 gets
				// 10:00 to 21:00 and day 4 gets 06:00 to 19:00; in month 3, every day gets 10:00
				// to 21:00.
				if(i%2>0 || IDate.Month%2>0)
				{
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].Start="10:00";
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].End="21:00";
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].State=1;
				}
				else
				{
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].Start="06:00";
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].End="19:00";
					timeChannelViewerControl1.TimeSchedules[0].DayTypes[i-1].TimePeriods[0].State=2;
				}
			}
		}

		/// <summary>
		/// The values set here at load time replace the designer values, for example 3 schedules
		/// instead of 2 and 4 states instead of 2.
		/// </summary>
		private void TestForm_Load(object sender, System.EventArgs e)
		{
			this.Text="Time Channel Viewer Component - Demo";

			// The form icon comes from an embedded manifest resource, not from a file.
			Icon=new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TimeChannelViewer.icons.TimeChannelViewer.ico"));

			// This timer ticks every 1000 ms and calls UpdateTime; it is not stopped in the shown
			// code.
			System.Windows.Forms.Timer MyTimer=new System.Windows.Forms.Timer();
			MyTimer.Interval=1000;
			MyTimer.Tick+=new EventHandler(UpdateTime);
			MyTimer.Start();

			// The colors are set once at load time; later theme changes reach
			// SetTimeChannelViewerColors through WndProc.
			SetTimeChannelViewerColors();

			timeChannelViewerControl1.Title="Room System Heat Control";
			timeChannelViewerControl1.Description="This is a description of Room System Heat Control. This is a description of Room System Heat Control. This is a description of Room System Heat Control.";
			timeChannelViewerControl1.ShowManualModes=(byte)0x7;
			// NoOfSchedules is set to 3 before TimeSchedules[2] is used further down.
			timeChannelViewerControl1.NoOfSchedules=3;
			timeChannelViewerControl1.NoOfStates=4;
			timeChannelViewerControl1.MaxNoOfTimePeriods=4;
			timeChannelViewerControl1.Mode=0x02;
			timeChannelViewerControl1.State=0x02;
			timeChannelViewerControl1.GridStepSize=Common.GridStepType.FiveMinutes;

			timeChannelViewerControl1.EnabledChange+=new TimeChannelViewerEnabledChangeEventHandler(TimeChannelViewer_EnabledChangeHandler);
			timeChannelViewerControl1.EnabledChanged+=new TimeChannelViewerEnabledChangedEventHandler(TimeChannelViewer_EnabledChangedHandler);
			timeChannelViewerControl1.ModeChange+=new TimeChannelViewerModeChangeEventHandler(TimeChannelViewer_ModeChangeHandler);
			timeChannelViewerControl1.ScheduleChange+=new TimeChannelViewerScheduleChangeEventHandler(TimeChannelViewer_ScheduleChangeHandler);
			timeChannelViewerControl1.TabControlSelectedIndexChanged+=new TimeChannelViewerTabControlSelectedIndexChangedEventHandler(TimeChannelViewer_SelectedIndexChangedHandler);

			timeChannelViewerControl1.LabelCurrentStateToolTip="The current state";
			timeChannelViewerControl1.LabelManAutoModeToolTip="Select a manual mode";
			timeChannelViewerControl1.LabelCurrentTimeToolTip="This could be the local time read from a DUC, but it's not.";

			timeChannelViewerControl1.TimeSchedules[0].StateColor[0]=Color.LightSalmon;
			timeChannelViewerControl1.TimeSchedules[0].Title="Kal&ender";
			timeChannelViewerControl1.TimeSchedules[0].ShowNavigationButtons=true;
			timeChannelViewerControl1.TimeSchedules[0].ShowGroupDayPlan=false;
			timeChannelViewerControl1.TimeSchedules[0].ButtonPreviousToolTip="Show dates in previous month";
			timeChannelViewerControl1.TimeSchedules[0].ButtonNextToolTip="Show dates in next month";
			timeChannelViewerControl1.TimeSchedules[0].ButtonCalendarToolTip="Opens the calendar component";
			timeChannelViewerControl1.TimeSchedules[0].StateToolTip[0]="Erases timeperiod";
			timeChannelViewerControl1.TimeSchedules[0].ShowDisableDayPlan=false;
			timeChannelViewerControl1.TimeSchedules[0].DayPlanTitleAlignment=StringAlignment.Near;
			timeChannelViewerControl1.TimeSchedules[0].NavigatePreviousClick+=new EventHandler(Previous_ClickHandler);
			timeChannelViewerControl1.TimeSchedules[0].NavigateNextClick+=new EventHandler(Next_ClickHandler);
			timeChannelViewerControl1.TimeSchedules[0].CalendarClick+=new EventHandler(Calendar_ClickHandler);
			// The icon is loaded from a relative file path; on failure only the message is printed
			// to debug output, and loading continues.
			try
			{
				timeChannelViewerControl1.TimeSchedules[0].Icon=new Icon("TabCalendar.ico");
			}
			catch(Exception exc)
			{
				Debug.Print(exc.Message);
			}

			// Runs after schedule 0's buttons and handlers are set, and builds the current month.
			UpdateSpecialDays(0);

			timeChannelViewerControl1.TimeSchedules[1].Title="Sta&ndardschema";
			timeChannelViewerControl1.TimeSchedules[1].ToolTip="This is a test";
			// Nine day plans are set before DayTypes[7] is indexed below.
			timeChannelViewerControl1.TimeSchedules[1].NoOfDayPlans=9;
			timeChannelViewerControl1.TimeSchedules[1].MenuTextDisableDayPlan="DisableText2";
			timeChannelViewerControl1.TimeSchedules[1].MenuTextEnableDayPlan="EnableText2";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].Heading=Common.GetString(801);
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].ToolTip="testing test";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].AllowGroup=false;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[7].Heading=Common.GetString(802);
	
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].TimePeriods[0].Start="09:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].TimePeriods[0].End="13:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].TimePeriods[0].State=0x01;

			timeChannelViewerControl1.TimeSchedules[1].DayTypes[1].TimePeriods[0].Start="09:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[1].TimePeriods[0].End="13:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[1].TimePeriods[0].State=0x01;

			timeChannelViewerControl1.TimeSchedules[1].DayTypes[2].TimePeriods[0].Start="09:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[2].TimePeriods[0].End="13:80";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[2].TimePeriods[0].State=0x01;

			timeChannelViewerControl1.TimeSchedules[1].DayTypes[3].TimePeriods[0].Start="09:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[3].TimePeriods[0].End="13:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[3].TimePeriods[0].State=0x01;

			timeChannelViewerControl1.TimeSchedules[1].DayTypes[4].TimePeriods[0].Start="09:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[4].TimePeriods[0].End="24:00";
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[4].TimePeriods[0].State=0x04;

			// The first five day plans share group 1.
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].GroupNo=1;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[1].GroupNo=1;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[2].GroupNo=1;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[3].GroupNo=1;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[4].GroupNo=1;

			timeChannelViewerControl1.TimeSchedules[1].DayTypes[0].AllowDisable=true;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[1].AllowDisable=true;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[2].AllowDisable=true;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[3].AllowDisable=true;
			timeChannelViewerControl1.TimeSchedules[1].DayTypes[4].AllowDisable=true;

			timeChannelViewerControl1.TimeSchedules[1].CalendarClick+=new EventHandler(Calendar_ClickHandler);
			try
			{
				timeChannelViewerControl1.TimeSchedules[1].Icon=new Icon("TabStandardSchedule.ico");
			}
			catch(Exception exc)
			{
				Debug.Print(exc.Message);
			}

			// The third schedule keeps its default day plans but hides the holiday calendar button
			// and disables Apply and Undo.
			timeChannelViewerControl1.TimeSchedules[2].Title="Test";
			timeChannelViewerControl1.TimeSchedules[2].NoOfDayPlans=9;
			timeChannelViewerControl1.TimeSchedules[2].ShowHolidayCalendarButton=false;
			timeChannelViewerControl1.TimeSchedules[2].ButtonApplyEnabled=false;
			timeChannelViewerControl1.TimeSchedules[2].ButtonUndoEnabled=false;

			try
			{
				timeChannelViewerControl1.TimeSchedules[2].Icon=new Icon("TabStandardSchedule.ico");
			}
			catch(Exception exc)
			{
				Debug.Print(exc.Message);
			}
		}
	}
}
