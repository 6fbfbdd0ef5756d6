/*
 * Drives the demo window, a TestForm holding a TimeChannelViewerControl in its field
 * timeChannelViewerControl1, through the handlers of its own controls. Ui reaches private fields
 * and methods by reflection, answers modal boxes and holds modifier keys. Each test opens its own
 * window with Ui.Demo, which waits for the viewer to turn visible, and disposes the window at the
 * end. Pixel positions follow the scale RuleTests fixes: x = 120 is 00:00 and each hour is 24 px,
 * so 168 is 02:00 and 216 is 04:00. Message boxes are recognised by their Common.GetString text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CalendarViewer;
using Xunit;

namespace TimeChannelViewer.Tests
{
	/// <summary>
	/// One test for each job of the demo window, driven through its own controls and handlers.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Returns the first visible period of the plan with exactly these start and end strings,
		/// or null. The walk stops at the first null slot of TimePeriods, so only the slots before
		/// it are searched.
		/// </summary>
		static TimePeriodControl Visible(DayTypeControl plan, string start, string end)
		{
			for (int i = 0; plan.TimePeriods[i] != null; i++)
				if (plan.TimePeriods[i].Visible && plan.TimePeriods[i].Start == start && plan.TimePeriods[i].End == end)
					return plan.TimePeriods[i];
			return null;
		}

		/// <summary>The demo's rule: even days of even months 06:00 - 19:00, all others 10:00 - 21:00.</summary>
		static void AssertDemoPeriods(TimeScheduleControl s, DateTime month)
		{
			// DayTypes is zero-based, so plan i - 1 holds day i of the month.
			for (int i = 1; i <= s.NoOfDayPlans; i++)
			{
				// Only an even day in an even month expects 06:00 - 19:00. In April, day 2 expects
				// 06:00 - 19:00 and day 3 expects 10:00 - 21:00; in May every day expects 10:00 -
				// 21:00.
				bool odd = i % 2 > 0 || month.Month % 2 > 0;
				Assert.NotNull(Visible(s.DayTypes[i - 1], odd ? "10:00" : "06:00", odd ? "21:00" : "19:00"));
			}
		}

		[Fact]
		public void Start_OpensTheBoxesClockAndTabs()
		{
			using (TestForm f = new TestForm())
			{
				f.Show();
				TimeChannelViewerControl v = Ui.Viewer(f);
				// The viewer is still hidden right after Show and is visible after about 1.3 s of
				// pumped messages, so the pump has to come before the remaining checks.
				Assert.False(v.Visible);
				Ui.Pump(1300);
				Assert.True(v.Visible);
				Assert.Equal("Time Channel Viewer Component - Demo", f.Text);
				Assert.Equal("Room System Heat Control", v.Title);
				Assert.Equal(Common.GetString(0), Ui.Get<GroupBoxControl>(v, "GroupBox_TimeChannel").Text);
				CurrentStateControl state = Ui.Get<CurrentStateControl>(v, "ICurrentState");
				Assert.Equal("Reduced", state.Text);
				// The state box takes the colour schedule 0 gives state 2, the state shown as
				// Reduced.
				Assert.Equal(v.TimeSchedules[0].StateColor[2], state.StateBoxColor);
				Assert.Equal("Temporary - Reduced", Ui.Get<ComboBox>(v, "IManAutoMode").Text);
				// The clock has to be within five seconds of now, which leaves room for the wait
				// above.
				Assert.InRange((DateTime.Now - v.CurrentTime).TotalSeconds, 0, 5);
				System.Windows.Forms.TabControl tabs = Ui.Get<TabControl>(v, "TabControl");
				Assert.Equal(3, tabs.TabCount);
				Assert.Equal("Kal&ender", tabs.TabPages[0].Text);
				Assert.Equal("Sta&ndardschema", tabs.TabPages[1].Text);
				Assert.Equal("Test", tabs.TabPages[2].Text);
				// Every tab page has an image.
				foreach (TabPage page in tabs.TabPages)
					Assert.NotEqual(-1, page.ImageIndex);
			}
		}

		[Fact]
		public void CalendarTab_ShowsOnePlanPerDayAndPagesByMonth()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Viewer(f).TimeSchedules[0];
				DateTime now = DateTime.Now;
				// Schedule 0 is the calendar. It has one plan per day of the shown month, each
				// titled with its date, and only today's plan shows the arrow.
				Assert.Equal(DateTime.DaysInMonth(now.Year, now.Month), s.NoOfDayPlans);
				for (int i = 0; i < s.NoOfDayPlans; i++)
				{
					Assert.Equal(new DateTime(now.Year, now.Month, i + 1).ToString("yyyy-MM-dd"), s.DayTypes[i].Title);
					Assert.Equal(i == now.Day - 1, s.DayTypes[i].ShowArrow);
				}
				AssertDemoPeriods(s, now);

				Ui.Get<NavigationButtonControl>(s, "INext").PerformClick();
				// Counting from the 1st gives the first day of next month, which is the title the
				// first plan must carry.
				DateTime next = new DateTime(now.Year, now.Month, 1).AddMonths(1);
				Assert.Equal(DateTime.DaysInMonth(next.Year, next.Month), s.NoOfDayPlans);
				Assert.Equal(next.ToString("yyyy-MM-dd"), s.DayTypes[0].Title);
				for (int i = 0; i < s.NoOfDayPlans; i++)
					Assert.False(s.DayTypes[i].ShowArrow);
				AssertDemoPeriods(s, next);

				// Page Up returns to this month and reports the key as handled. The previous
				// button then goes to last month, and Page Down comes back, where today's plan has
				// the arrow again.
				Assert.True(Ui.Key(s, Keys.Prior));
				Assert.Equal(now.ToString("yyyy-MM-01"), s.DayTypes[0].Title);
				Ui.Get<NavigationButtonControl>(s, "IPrevious").PerformClick();
				// AddMonths keeps the month right even on a 31st, and the format replaces the day
				// with 01.
				Assert.Equal(now.AddMonths(-1).ToString("yyyy-MM-01"), s.DayTypes[0].Title);
				Assert.True(Ui.Key(s, Keys.Next));
				Assert.True(s.DayTypes[now.Day - 1].ShowArrow);

				// The same month a year on has no today.
				for (int i = 0; i < 12; i++)
					Ui.Get<NavigationButtonControl>(s, "INext").PerformClick();
				for (int i = 0; i < s.NoOfDayPlans; i++)
					Assert.False(s.DayTypes[i].ShowArrow);
			}
		}

		[Fact]
		public void HolidayCalendarButton_OpensTheDialogAgainAndAgain()
		{
			using (TestForm f = Ui.Demo())
			{
				Button button = Ui.Get<Button>(Ui.Viewer(f).TimeSchedules[0], "ICalendar");
				CalendarViewerDialog cvd = Ui.Get<CalendarViewerDialog>(f, "cvd");
				try
				{
					// The ICalendar button shows the form's cvd dialog.
					button.PerformClick();
					Assert.True(cvd.Visible);
					// Close called from code counts as a user close, which the dialog cancels and
					// turns into Hide. The dialog therefore stays undisposed and opens again on
					// the next click.
					cvd.Close();
					Assert.False(cvd.Visible);
					Assert.False(cvd.IsDisposed);
					button.PerformClick();
					Assert.True(cvd.Visible);
					// A clock set far into the past reads the current time again after a little
					// over a second while the dialog is shown.
					cvd.CalendarViewerControl.CurrentTime = new DateTime(2000, 1, 1);
					Ui.Pump(1100);
					Assert.InRange((DateTime.Now - cvd.CalendarViewerControl.CurrentTime).TotalSeconds, 0, 5);
				}
				finally
				{
					// Hiding leaves the dialog alive, so the test disposes it itself, even when an
					// assert fails.
					cvd.Dispose();
				}
			}
		}

		[Fact]
		public void Dragging_DrawsAPeriodInThePlanAndItsGroup()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 1);
				// Saturday is in no group: 02:00 to 04:00 in the preferred state.
				DayTypeControl sat = s.DayTypes[5];
				// The press is at 168 (02:00). A 3 px move goes past the one-step threshold of 2
				// px that starts drawing, and the release at 216 ends the period at 04:00.
				Ui.Mouse(sat, "Down", 168, 20);
				Ui.Mouse(sat, "Move", 171, 20);
				Ui.Mouse(sat, "Move", 216, 20);
				Ui.Mouse(sat, "Up", 216, 20);
				TimePeriodControl drawn = Visible(sat, "02:00", "04:00");
				Assert.NotNull(drawn);
				Assert.Equal(1, drawn.State);
				Assert.Equal(s.StateColor[1], drawn.BackColor);

				// Tuesday is grouped with Monday to Friday: each of them gets the period.
				DayTypeControl tue = s.DayTypes[1];
				Ui.Mouse(tue, "Down", 168, 20);
				Ui.Mouse(tue, "Move", 171, 20);
				Ui.Mouse(tue, "Move", 216, 20);
				Ui.Mouse(tue, "Up", 216, 20);
				for (int i = 0; i <= 4; i++)
					Assert.NotNull(Visible(s.DayTypes[i], "02:00", "04:00"));
				// Sunday, plan 6, is outside the group and stays without the period.
				Assert.Null(Visible(s.DayTypes[6], "02:00", "04:00"));

				// A drag towards a period ends at its start.
				DayTypeControl sun = s.DayTypes[6];
				// Sunday gets 06:00 - 08:00. The drag starts at 04:00 (x = 216) and heads for
				// 10:00 (x = 360), but it is cut at 06:00.
				Ui.Put(sun, 0, "06:00", "08:00");
				Ui.Mouse(sun, "Down", 216, 20);
				Ui.Mouse(sun, "Move", 219, 20);
				Ui.Mouse(sun, "Move", 360, 20);
				Ui.Mouse(sun, "Up", 360, 20);
				Assert.NotNull(Visible(sun, "04:00", "06:00"));

				// A full plan says so and takes nothing.
				DayTypeControl holiday = s.DayTypes[7];
				// The plan has room for a single period and that slot is taken. The drag from
				// 15:00 (x = 480) must therefore bring up the limit box formatted with 1, which
				// Ui.Answer closes with OK, and nothing is added.
				holiday.MaxNoOfTimePeriods = 1;
				Ui.Put(holiday, 0, "06:00", "08:00");
				var texts = Ui.Answer(DialogResult.OK, delegate
				{
					Ui.Mouse(holiday, "Down", 480, 20);
					Ui.Mouse(holiday, "Move", 483, 20);
					Ui.Mouse(holiday, "Move", 520, 20);
					Ui.Mouse(holiday, "Up", 520, 20);
				});
				Assert.Contains(string.Format(Common.GetString(304), 1), texts);
				Assert.Equal(1, holiday.NumberOfTimePeriods());
			}
		}

		[Fact]
		public void DraggingAPeriod_MovesAndResizesItOnTheGridClearOfOthers()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 2);
				DayTypeControl plan = s.DayTypes[0];
				TimePeriodControl tp = Ui.Put(plan, 0, "08:00", "10:00");
				TimePeriodControl next = Ui.Put(plan, 1, "12:00", "14:00");

				// These positions are inside the period, which is 48 px wide for its two hours, so
				// 24 is its middle and a press there grabs the whole period. A move of 25 px snaps
				// to 24 px, one hour, giving 09:00 - 11:00, and the start box follows during the
				// drag.
				Ui.Mouse(tp, "Down", 24, 5);
				Ui.Mouse(tp, "Move", 49, 5);
				Assert.Equal("09:00", tp.Start);
				Assert.Equal("11:00", tp.End);
				Assert.Equal("09:00", Ui.Get<TextBox>(s, "IStart").Text);
				Ui.Mouse(tp, "Move", 72, 5);
				// The move totals two hours, giving 10:00 - 12:00. This touches the next period at
				// 12:00, which is allowed.
				Ui.Mouse(tp, "Up", 72, 5);
				Assert.Equal("10:00", tp.Start);
				Assert.Equal("12:00", tp.End);

				// A press 2 px inside the left edge changes the start alone. At x = -7 the start
				// moves 15 minutes earlier; at -1000 it stops at 00:00 and the end does not move.
				Ui.Mouse(tp, "Down", 2, 5);
				Ui.Mouse(tp, "Move", -7, 5);
				Assert.Equal("09:45", tp.Start);
				Ui.Mouse(tp, "Move", -1000, 5);
				Ui.Mouse(tp, "Up", -1000, 5);
				Assert.Equal("00:00", tp.Start);
				Assert.Equal("12:00", tp.End);

				// Near the right edge only the end moves: 7 px past the edge gives 15 minutes
				// (14:15), and a far drag stops at 24:00.
				Ui.Mouse(next, "Down", next.Width - 2, 5);
				Ui.Mouse(next, "Move", next.Width + 7, 5);
				Assert.Equal("14:15", next.End);
				Ui.Mouse(next, "Move", 2000, 5);
				Ui.Mouse(next, "Up", 2000, 5);
				Assert.Equal("12:00", next.Start);
				Assert.Equal("24:00", next.End);
			}
		}

		[Fact]
		public void Keys_MoveAndResizeTheSelectedPeriodByOneStep()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 2);
				TimePeriodControl tp = Ui.Put(s.DayTypes[1], 0, "08:00", "10:00");
				// A press and release in the middle selects the period, and the keys act on the
				// selected period.
				Ui.Mouse(tp, "Down", 24, 5);
				Ui.Mouse(tp, "Up", 24, 5);
				Assert.True(tp.Selected);

				// An arrow key moves the whole period by five minutes, Shift with an arrow moves
				// only the end, and Control with an arrow moves only the start. Traced: 08:00 -
				// 10:00, then Right gives 08:05 - 10:05, Shift+Right 10:10, Control+Left 08:00,
				// Left 07:55 - 10:05, and Shift+Left then Control+Right give 08:00 - 10:00 again.
				Assert.True(Ui.Key(tp, Keys.Right));
				Assert.Equal("08:05", tp.Start);
				Assert.Equal("10:05", tp.End);
				Ui.Key(tp, Keys.Shift | Keys.Right);
				Assert.Equal("10:10", tp.End);
				Ui.Key(tp, Keys.Control | Keys.Left);
				Assert.Equal("08:00", tp.Start);
				Ui.Key(tp, Keys.Left);
				Assert.Equal("07:55", tp.Start);
				Assert.Equal("10:05", tp.End);
				Ui.Key(tp, Keys.Shift | Keys.Left);
				Ui.Key(tp, Keys.Control | Keys.Right);
				Assert.Equal("08:00", tp.Start);
				Assert.Equal("10:00", tp.End);
			}
		}

		[Fact]
		public void PeriodBoxes_CreateMoveMendAndRefuse()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 2);
				TextBox start = Ui.Get<TextBox>(s, "IStart");
				TextBox end = Ui.Get<TextBox>(s, "IEnd");
				DayTypeControl p3 = s.DayTypes[3], p4 = s.DayTypes[4];

				// With no period selected, Enter makes one in each selected plan.
				p3.ClickHandler(p3, EventArgs.Empty);
				// Holding Control on the X display adds plan 4 to the selection instead of
				// replacing plan 3.
				Ui.Holding("ctrl", delegate { p4.ClickHandler(p4, EventArgs.Empty); });
				Assert.True(p3.Selected && p4.Selected);
				start.Text = "06:00";
				// Enter in the end box applies both boxes. The new periods take state 1.
				Ui.Enter(end, "07:00");
				TimePeriodControl a = Visible(p3, "06:00", "07:00");
				TimePeriodControl b = Visible(p4, "06:00", "07:00");
				Assert.NotNull(a);
				Assert.NotNull(b);
				Assert.Equal(1, a.State);

				// With periods selected, Enter moves them.
				Ui.Select(a);
				Ui.Holding("ctrl", delegate { Ui.Select(b); });
				Assert.True(a.Selected && b.Selected);
				start.Text = "07:00";
				Ui.Enter(end, "08:00");
				Assert.Equal("07:00", a.Start);
				Assert.Equal("08:00", b.End);

				// All or none: one plan that would overlap refuses the move for both.
				Ui.Put(p4, 1, "10:00", "12:00");
				Ui.Select(a);
				Ui.Holding("ctrl", delegate { Ui.Select(b); });
				start.Text = "09:00";
				var texts = Ui.Answer(DialogResult.OK, delegate { Ui.Enter(end, "11:00"); });
				Assert.Contains(Common.GetString(306), texts);
				Assert.Equal("07:00", a.Start);
				Assert.Equal("07:00", b.Start);

				// A start after the end is mended from the box just typed.
				Ui.Select(a);
				// The typed box wins and the other end is moved so that a keeps its length of one
				// hour. Start 09:00 after the end 08:00 gives 09:00 - 10:00; then end 08:00 before
				// the start 09:00 gives 07:00 - 08:00.
				end.Text = "08:00";
				Ui.Enter(start, "09:00");
				Assert.Equal("09:00", a.Start);
				Assert.Equal("10:00", a.End);
				start.Text = "09:00";
				Ui.Enter(end, "08:00");
				Assert.Equal("07:00", a.Start);
				Assert.Equal("08:00", a.End);

				// A time that cannot be parsed brings up the GetString(303) box and leaves a
				// unchanged.
				texts = Ui.Answer(DialogResult.OK, delegate { Ui.Enter(start, "25:99"); });
				Assert.Contains(Common.GetString(303), texts);
				Assert.Equal("07:00", a.Start);

				start.Text = "xx";
				// Escape, char 27, throws the typed text away and refills the box with a's start
				// in the short time format.
				Ui.Call(start, "OnKeyPress", new KeyPressEventArgs((char)27));
				Assert.Equal(new TimePeriodTime("07:00").ToString("t", null), start.Text);
			}
		}

		[Fact]
		public void StateButtons_RecolourOrDeleteTheSelectedPeriods()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 2);
				DayTypeControl plan = s.DayTypes[5];
				StateCheckBoxControl[] states = Ui.Get<StateCheckBoxControl[]>(s, "IStates");
				TimePeriodControl tp = Ui.Put(plan, 0, "08:00", "10:00");
				Ui.Select(tp);

				// With the period selected, a state button restates the period, recolours it and
				// becomes checked itself.
				Ui.Click(states[2]);
				Assert.Equal(2, tp.State);
				Assert.Equal(s.StateColor[2], tp.BackColor);
				Assert.True(states[2].Checked);

				// The state 0 button deletes, but only after a yes/no box. No keeps the period;
				// Yes hides it and sets its state to 0.
				var texts = Ui.Answer(DialogResult.No, delegate { Ui.Click(states[0]); });
				Assert.Contains(Common.GetString(301), texts);
				Assert.True(tp.Visible);
				Ui.Answer(DialogResult.Yes, delegate { Ui.Click(states[0]); });
				Assert.False(tp.Visible);
				Assert.Equal(0, tp.State);

				tp = Ui.Put(plan, 1, "12:00", "13:00");
				Ui.Select(tp);
				// The Delete key and the menu's delete item ask the same question before deleting.
				texts = Ui.Answer(DialogResult.Yes, delegate { Ui.Call(tp, "OnKeyUp", new KeyEventArgs(Keys.Delete)); });
				Assert.Contains(Common.GetString(301), texts);
				Assert.False(tp.Visible);

				tp = Ui.Put(plan, 2, "14:00", "15:00");
				Ui.Select(tp);
				Ui.Answer(DialogResult.Yes, delegate { Ui.Get<MenuItem>(s, "IMenuDelete").PerformClick(); });
				Assert.False(tp.Visible);

				tp = Ui.Put(plan, 3, "16:00", "17:00");
				// State 4 is refused, and the period keeps state 1.
				tp.State = 4;
				Assert.Equal(1, tp.State);

				// The host takes away the preferred state's button and that of a period's state.
				TimePeriodControl high = Ui.Put(plan, 0, "18:00", "19:00", 3);
				// With no period selected, clicking state 3 makes state 3 the preferred state.
				// Dropping NoOfStates to 2 removes that button, so IStates is read again. A click
				// on the plan then shows state 1 checked, and selecting the state 3 period checks
				// no button.
				Ui.Click(states[3]);
				s.NoOfStates = 2;
				states = Ui.Get<StateCheckBoxControl[]>(s, "IStates");
				Ui.Click(plan);
				Assert.True(states[1].Checked);
				Ui.Select(high);
				Assert.True(high.Selected);
				Assert.False(states[0].Checked || states[1].Checked);
			}
		}

		[Fact]
		public void Selecting_PlansAndPeriodsWithClickShiftCtrlAndArrows()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeScheduleControl s = Ui.Tab(f, 1);
				// Lists the indexes of the selected plans as one string, for example "01234".
				Func<string> selected = delegate
				{
					string r = "";
					for (int i = 0; i < s.NoOfDayPlans; i++) if (s.DayTypes[i].Selected) r += i;
					return r;
				};
				DayTypeControl[] p = Ui.Get<DayTypeControl[]>(s, "IDayTypes");

				p[5].ClickHandler(p[5], EventArgs.Empty);
				Assert.Equal("5", selected());
				// Clicking a grouped plan selects its whole group, Monday to Friday.
				p[1].ClickHandler(p[1], EventArgs.Empty);
				Assert.Equal("01234", selected());
				Ui.Holding("ctrl", delegate { p[6].ClickHandler(p[6], EventArgs.Empty); });
				Assert.Equal("012346", selected());
				p[5].ClickHandler(p[5], EventArgs.Empty);
				// Shift extends from the last plain click, plan 5, to plan 8 and drops the earlier
				// selection.
				Ui.Holding("shift", delegate { p[8].ClickHandler(p[8], EventArgs.Empty); });
				Assert.Equal("5678", selected());

				// Down and Up move the selection to the neighbouring plan. The pump lets the
				// change land before the check.
				Assert.True(Ui.Key(p[6], Keys.Down));
				Ui.Pump(50);
				Assert.Equal("7", selected());
				Assert.True(Ui.Key(p[7], Keys.Up));
				Ui.Pump(50);
				Assert.Equal("6", selected());
				// A plan with no schedule around it still reports the key as handled.
				using (DayTypeControl alone = new DayTypeControl(4))
					Assert.True(Ui.Key(alone, Keys.Down));

				// A period of a grouped plan selects its twins in the group.
				TimePeriodControl mon = p[0].TimePeriods[0];
				Ui.Select(mon);
				// The matching periods of Tuesday and Thursday are selected, but Wednesday's is
				// not. Selecting a period also clears the plan selection.
				Assert.True(p[1].TimePeriods[0].Selected && p[3].TimePeriods[0].Selected);
				Assert.False(p[2].TimePeriods[0].Selected);
				Assert.Equal("", selected());

				TimePeriodControl a = Ui.Put(p[5], 0, "01:00", "02:00");
				TimePeriodControl b = Ui.Put(p[5], 1, "03:00", "04:00");
				TimePeriodControl c = Ui.Put(p[5], 2, "05:00", "06:00");
				// Selecting a plain period deselects the grouped one. Shift then selects the range
				// a to c, with b included, and Control toggles b off again.
				Ui.Select(a);
				Assert.False(mon.Selected);
				Ui.Holding("shift", delegate { Ui.Select(c); });
				Assert.True(a.Selected && b.Selected && c.Selected);
				Ui.Holding("ctrl", delegate { Ui.Select(b); });
				Assert.True(a.Selected && !b.Selected && c.Selected);
			}
		}

		[Fact]
		public void PlanMenu_GroupsEnablesAndStartsANewPeriod()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeChannelViewerControl v = Ui.Viewer(f);
				TimeScheduleControl s = Ui.Tab(f, 1);
				DayTypeControl[] p = Ui.Get<DayTypeControl[]>(s, "IDayTypes");

				p[5].ClickHandler(p[5], EventArgs.Empty);
				Ui.Holding("ctrl", delegate { p[6].ClickHandler(p[6], EventArgs.Empty); });
				// Grouping plans 5 and 6 gives both group number 2; ungrouping sets them back to
				// 0.
				Ui.Get<MenuItem>(s, "IMenuGroup").PerformClick();
				Assert.Equal(2, p[5].GroupNo);
				Assert.Equal(2, p[6].GroupNo);
				Ui.Get<MenuItem>(s, "IMenuUnGroup").PerformClick();
				Assert.Equal(0, p[5].GroupNo);
				Assert.Equal(0, p[6].GroupNo);

				ArrayList told = null;
				// told holds the plan indexes that EnabledChanged reports.
				v.EnabledChanged += delegate(object o, TimeChannelViewerEnabledChangedEventArgs e) { told = e.DayPlanIndex; };
				p[1].ClickHandler(p[1], EventArgs.Empty);
				MenuItem disable = Ui.Get<MenuItem>(s, "IMenuDisable");
				// Disabling plan 1 covers its group, plans 0 to 4, and first asks whether to block
				// the event. Yes blocks the whole change: plan 1 stays enabled and no event is
				// raised. No disables plans 0 to 4 with their periods and reports their indexes.
				var texts = Ui.Answer(DialogResult.Yes, delegate { disable.PerformClick(); });
				Assert.Contains("Block EnabledChange event for the following DayPlans:0 1 2 3 4 ?", texts);
				Assert.True(p[1].Enabled);
				Assert.Null(told);
				Ui.Answer(DialogResult.No, delegate { disable.PerformClick(); });
				for (int i = 0; i <= 4; i++)
					Assert.False(p[i].Enabled);
				Assert.False(p[0].TimePeriods[0].Enabled);
				Assert.Equal(new ArrayList { 0, 1, 2, 3, 4 }, told);

				Ui.Get<TextBox>(s, "IStart").Text = "15:00";
				// A disabled plan takes no new period from the boxes: the GetString(305) box comes
				// up and nothing is added.
				texts = Ui.Answer(DialogResult.OK, delegate { Ui.Enter(Ui.Get<TextBox>(s, "IEnd"), "16:00"); });
				Assert.Contains(Common.GetString(305), texts);
				Assert.Null(Visible(p[1], "15:00", "16:00"));

				// Enable asks the same question, and No lets plan 1 be enabled again.
				Ui.Answer(DialogResult.No, delegate { Ui.Get<MenuItem>(s, "IMenuEnable").PerformClick(); });
				Assert.True(p[1].Enabled);

				TimePeriodControl tp = p[5].TimePeriods[0];
				Ui.Put(p[5], 0, "01:00", "02:00");
				Ui.Select(tp);
				// The new period item clears the period selection, empties the start box and gives
				// it the focus.
				Ui.Get<MenuItem>(s, "IMenuNewTimePeriod").PerformClick();
				Assert.False(tp.Selected);
				Assert.Equal("", Ui.Get<TextBox>(s, "IStart").Text);
				Assert.True(Ui.Get<TextBox>(s, "IStart").Focused);
			}
		}

		[Fact]
		public void ModeBox_SetsModeAndStateUnlessTheHostCancels()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeChannelViewerControl v = Ui.Viewer(f);
				ComboBox mode = Ui.Get<ComboBox>(v, "IManAutoMode");
				CurrentStateControl current = Ui.Get<CurrentStateControl>(v, "ICurrentState");
				// The demo's mode box holds 9 items.
				Assert.Equal(9, mode.Items.Count);

				mode.SelectedIndex = 0;
				Assert.Equal(0, v.Mode);
				// Item 2 gives mode 1 with state 1, shown as Comfort. Item 8 gives mode 2 with
				// state 3.
				mode.SelectedIndex = 2;
				Assert.Equal(1, v.Mode);
				Assert.Equal(1, v.State);
				Assert.Equal("Comfort", current.Text);
				Assert.Equal(v.TimeSchedules[0].StateColor[1], current.StateBoxColor);
				mode.SelectedIndex = 8;
				Assert.Equal(2, v.Mode);
				Assert.Equal(3, v.State);
				Assert.Equal("Frost protection", current.Text);

				// When the host cancels ModeChange, the mode, the state, the selected item and the
				// state text all stay as they were.
				v.ModeChange += delegate(object o, TimeChannelViewerModeChangeEventArgs e) { e.Cancel = true; };
				mode.SelectedIndex = 1;
				Assert.Equal(2, v.Mode);
				Assert.Equal(3, v.State);
				Assert.Equal(8, mode.SelectedIndex);
				Assert.Equal("Frost protection", current.Text);
			}
		}

		[Fact]
		public void Tabs_ShowTheirScheduleByClickOrMnemonic()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeChannelViewerControl v = Ui.Viewer(f);
				System.Windows.Forms.TabControl tabs = Ui.Get<TabControl>(v, "TabControl");
				int told = -1;
				v.TabControlSelectedIndexChanged += delegate(object o, TimeChannelViewerTabControlSelectedIndexChangedEventArgs e) { told = e.TimeScheduleIndex; };

				// Selecting a tab raises TabControlSelectedIndexChanged with its index. The page's
				// first control is that schedule, and its first plan is selected.
				tabs.SelectedIndex = 2;
				Assert.Equal(2, told);
				Assert.Same(v.TimeSchedules[2], tabs.SelectedTab.Controls[0]);
				Assert.True(v.TimeSchedules[2].DayTypes[0].Selected);

				// 'n' is the mnemonic of Sta&ndardschema, which is tab 1. 'q' belongs to no tab,
				// so the call returns false.
				Assert.True((bool)Ui.Call(tabs, "ProcessMnemonic", 'n'));
				Assert.Equal(1, told);
				Assert.Same(v.TimeSchedules[1], tabs.SelectedTab.Controls[0]);
				Assert.False((bool)Ui.Call(tabs, "ProcessMnemonic", 'q'));
			}
		}

		[Fact]
		public void HostSettings_RebuildAndReTextTheControl()
		{
			using (TestForm f = Ui.Demo())
			{
				TimeChannelViewerControl v = Ui.Viewer(f);
				// Schedule 2 has state titles up to state 3 and four period slots per plan; the
				// fifth slot is null.
				Assert.Equal("&Frost protection", v.TimeSchedules[2].StateTitle[3]);
				Assert.Null(v.TimeSchedules[2].StateTitle[4]);
				Assert.NotNull(v.TimeSchedules[2].DayTypes[0].TimePeriods[3]);
				Assert.Null(v.TimeSchedules[2].DayTypes[0].TimePeriods[4]);
				Assert.Equal(Color.LightSalmon, v.TimeSchedules[0].DayTypes[0].TimeBarColor);
				Assert.StartsWith("This is a description", v.Description);

				// The demo's "13:80" is no time and leaves the end unset.
				TimePeriodControl wed = v.TimeSchedules[1].DayTypes[2].TimePeriods[0];
				Assert.Equal("09:00", wed.Start);
				Assert.Null(wed.End);
				// A start that is not a time is ignored, and state 0 hides the period.
				wed.Start = "later";
				Assert.Equal("09:00", wed.Start);
				wed.State = 0;
				Assert.False(wed.Visible);

				// Setting Mode and State from code selects item 4 in the box and updates the state
				// text.
				v.Mode = 1;
				v.State = 3;
				Assert.Equal(4, Ui.Get<ComboBox>(v, "IManAutoMode").SelectedIndex);
				Assert.Equal("Frost protection", Ui.Get<CurrentStateControl>(v, "ICurrentState").Text);

				// The grid step set on the viewer reaches the plans of its schedules.
				v.GridStepSize = Common.GridStepType.Hour;
				Assert.Equal(Common.GridStepType.Hour, v.TimeSchedules[1].DayTypes[8].GridStepSize);

				// Switching Language takes the state titles from the string table again and
				// overwrites the title the host set.
				v.TimeSchedules[1].StateTitle[1] = "X";
				v.Language = "ENU";
				Assert.Equal(Common.GetString(201), v.TimeSchedules[1].StateTitle[1]);

				TimeScheduleControl kept = v.TimeSchedules[1];
				// Growing to four schedules keeps the existing schedule objects and their titles.
				// The new schedule gets four states and the viewer's grid step.
				v.NoOfSchedules = 4;
				Assert.Equal(4, Ui.Get<TabControl>(v, "TabControl").TabCount);
				Assert.Same(kept, v.TimeSchedules[1]);
				Assert.Equal("Sta&ndardschema", kept.Title);
				Assert.Equal(4, v.TimeSchedules[3].NoOfStates);
				Assert.Equal(Common.GridStepType.Hour, v.TimeSchedules[3].DayTypes[0].GridStepSize);
			}
		}
	}
}
