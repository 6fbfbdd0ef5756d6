/*
 * Checks the rules the demo's behaviour rests on, directly against TimePeriodTime, DayTypeControl,
 * the schedule and Common. Most tests use a bare default viewer from Host instead of the demo
 * window. Private methods such as GetTime, GridDeltaAlign and NotInConflict are called through
 * Ui.Call. The pixel values all follow one scale: x = 120 is 00:00, with 24 px per hour and 2 px
 * per five minutes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TimeChannelViewer.Tests
{
	/// <summary>
	/// The rules the jobs rest on: times, the pixel grid, overlaps, limits, vetoes, the mode box
	/// and the colour helpers.
	/// </summary>
	public class RuleTests
	{
		/// <summary>A shown viewer with its defaults: two schedules of seven plans, two states.</summary>
		static Form Host(out TimeScheduleControl s)
		{
			// The form is sized so the whole viewer fits, and it is shown and pumped briefly so
			// that it is laid out before any key or mouse event arrives.
			Form f = new Form();
			f.ClientSize = new Size(780, 560);
			TimeChannelViewerControl v = new TimeChannelViewerControl();
			v.Size = new Size(770, 560);
			f.Controls.Add(v);
			f.Show();
			Ui.Pump(50);
			s = v.TimeSchedules[0];
			return f;
		}

		[Fact]
		public void TimePeriodTime_ParsesCarriesClampsAndMarksTheDayEnds()
		{
			TimePeriodTime t = new TimePeriodTime("07:30");
			Assert.Equal(7, t.Hour);
			Assert.Equal(30, t.Minute);
			// Minutes above 59 are not a valid time.
			Assert.ThrowsAny<FormatException>(() => new TimePeriodTime("13:80"));

			TimePeriodTime end = new TimePeriodTime("24:00");
			Assert.Equal(24, end.Hour);
			// 24:00 prints in the short time format the same as midnight. IsEnd makes 00:00 read
			// 24:00, and IsStart makes 24:00 read 00:00.
			Assert.Equal(new DateTime(2005, 1, 1).ToString("t"), end.ToString("t", null));
			end.IsEnd();
			Assert.Equal("24:00", end.ToString());
			end.IsStart();
			Assert.Equal("00:00", end.ToString());
			TimePeriodTime midnight = new TimePeriodTime("00:00");
			midnight.IsStart();
			Assert.Equal("00:00", midnight.ToString());
			midnight.IsEnd();
			Assert.Equal("24:00", midnight.ToString());

			// AddMinutes carries into the hour and clamps to the day: 07:30 + 95 is 09:05, 23:50 +
			// 20 gives 24:00, and 00:05 - 10 gives 00:00.
			t.AddMinutes(95);
			Assert.Equal("09:05", t.ToString());
			t.AddMinutes(-70);
			Assert.Equal("07:55", t.ToString());
			TimePeriodTime late = new TimePeriodTime("23:50");
			late.AddMinutes(20);
			Assert.Equal("24:00", late.ToString());
			TimePeriodTime early = new TimePeriodTime("00:05");
			early.AddMinutes(-10);
			Assert.Equal("00:00", early.ToString());
		}

		[Fact]
		public void DayPlan_TurnsPixelsIntoTimesAndSnapsToTheGridStep()
		{
			DayTypeControl plan = new DayTypeControl(4);
			// x = 120 is 00:00 and each hour is 24 px. So 150 is 30 px on, 01:15; 408 is 12 hours
			// on; and 696 is 24:00.
			Assert.Equal("00:00", Ui.Call(plan, "GetTime", 120));
			Assert.Equal("01:15", Ui.Call(plan, "GetTime", 150));
			Assert.Equal("12:00", Ui.Call(plan, "GetTime", 408));
			Assert.Equal("24:00", Ui.Call(plan, "GetTime", 696));

			// Five minutes are two pixels; deltas round towards no movement.
			Assert.Equal(6, Ui.Call(plan, "GridDeltaAlign", 7, null));
			Assert.Equal(-6, Ui.Call(plan, "GridDeltaAlign", -7, null));
			plan.GridStepSize = Common.GridStepType.Hour;
			Assert.Equal(24, Ui.Call(plan, "GridDeltaAlign", 47, null));
			Assert.Equal(0, Ui.Call(plan, "GridDeltaAlign", 23, null));

			// A period off the grid is snapped down onto it.
			TimePeriodControl tp = plan.TimePeriods[0];
			// Left 150 is 01:15. Snapping moves it down to 144, which is 01:00 in hour steps.
			tp.Left = 150;
			Ui.Call(plan, "GridDeltaAlign", 0, tp);
			Assert.Equal(144, tp.Left);
		}

		[Fact]
		public void DayPlan_RefusesOverlapsAndCountsItsLimit()
		{
			TimeScheduleControl s;
			using (Host(out s))
			{
				DayTypeControl plan = s.DayTypes[0];
				TimePeriodControl a = Ui.Put(plan, 0, "08:00", "10:00");
				TimePeriodControl b = Ui.Put(plan, 1, "12:00", "14:00");
				// Read as a left pixel and a width: 384 + 48 is 11:00 - 13:00 and crosses b, and
				// 300 + 500 crosses both periods. 360 + 48 is 10:00 - 12:00 and only touches the
				// ends of a and b, and 456 + 24 is 14:00 - 15:00, after b.
				Assert.False((bool)Ui.Call(plan, "NotInConflict", a, 408 - 24, 48));
				Assert.False((bool)Ui.Call(plan, "NotInConflict", null, 300, 500));
				Assert.True((bool)Ui.Call(plan, "NotInConflict", a, 360, 48));
				Assert.True((bool)Ui.Call(plan, "NotInConflict", null, 456, 24));

				// A selected period may take its own span but not another's; the dry run changes
				// nothing.
				a.Selected = true;
				// With true the call only checks: it reports success, but a stays at 08:00 -
				// 10:00. 09:00 - 13:00 would cross b, so the real call fails and a is not changed.
				Assert.True(plan.SetNewTimeForSelectedPeriods("09:00", "11:00", true));
				Assert.Equal("08:00", a.Start);
				Assert.False(plan.SetNewTimeForSelectedPeriods("09:00", "13:00", false));
				Assert.Equal("10:00", a.End);

				bool told = false;
				var texts = Ui.Answer(DialogResult.OK, delegate
				{
					// 13:00 - 15:00 crosses b, so the overlap box comes up and no period is made.
					Assert.False(plan.MakeNewTimePeriod("13:00", "15:00", 1, ref told, false));
				});
				Assert.Contains(Common.GetString(306), texts);
				// The true flag again only checks, so the count stays at 2. Two real calls fill
				// the plan to 4, and the next call brings up the limit box formatted with 4 and
				// leaves told set.
				Assert.True(plan.MakeNewTimePeriod("15:00", "16:00", 1, ref told, true));
				Assert.Equal(2, plan.NumberOfTimePeriods());
				Assert.True(plan.MakeNewTimePeriod("15:00", "16:00", 1, ref told, false));
				Assert.True(plan.MakeNewTimePeriod("17:00", "18:00", 1, ref told, false));
				Assert.Equal(4, plan.NumberOfTimePeriods());
				texts = Ui.Answer(DialogResult.OK, delegate
				{
					Assert.False(plan.MakeNewTimePeriod("20:00", "21:00", 1, ref told, false));
				});
				Assert.Contains(string.Format(Common.GetString(304), 4), texts);
				Assert.True(told);
			}
		}

		[Fact]
		public void DayPlan_DrawsOnlyPastOneGridStepInsideTheGrid()
		{
			TimeScheduleControl s;
			using (Host(out s))
			{
				DayTypeControl plan = s.DayTypes[2];
				// A 2 px move, exactly one step, and a move back do not start drawing. Nor does
				// 700, which lies past 24:00 at x = 696. Only after coming back inside, at 290, is
				// a period made on release.
				Ui.Mouse(plan, "Down", 300, 20);
				Ui.Mouse(plan, "Move", 302, 20);
				Ui.Mouse(plan, "Move", 298, 20);
				Assert.Equal(0, plan.NumberOfTimePeriods());
				Ui.Mouse(plan, "Move", 700, 20);
				Assert.Equal(0, plan.NumberOfTimePeriods());
				Ui.Mouse(plan, "Move", 290, 20);
				Ui.Mouse(plan, "Up", 290, 20);
				Assert.Equal(1, plan.NumberOfTimePeriods());
			}
		}

		[Fact]
		public void Schedule_MovesAllSelectedPeriodsOrNone()
		{
			TimeScheduleControl s;
			using (Host(out s))
			{
				TimePeriodControl a = Ui.Put(s.DayTypes[0], 0, "08:00", "10:00");
				TimePeriodControl b = Ui.Put(s.DayTypes[1], 0, "08:00", "10:00");
				Ui.Put(s.DayTypes[1], 1, "10:00", "12:00");
				Ui.Select(a);
				Ui.Holding("ctrl", delegate { Ui.Select(b); });
				Assert.True(a.Selected && b.Selected);

				// b's plan holds 10:00 - 12:00 right after b, so any move to the right would
				// overlap there. Neither a nor b moves, by key or by drag. A move to the left has
				// room in both plans and moves them together.
				Ui.Key(a, Keys.Right);
				Assert.Equal("08:00", a.Start);
				Assert.Equal("08:00", b.Start);
				Ui.Mouse(a, "Down", 24, 5);
				Ui.Mouse(a, "Move", 60, 5);
				Ui.Mouse(a, "Up", 60, 5);
				Assert.Equal("08:00", a.Start);
				Assert.Equal("08:00", b.Start);

				Ui.Key(a, Keys.Left);
				Assert.Equal("07:55", a.Start);
				Assert.Equal("07:55", b.Start);
			}
		}

		[Fact]
		public void Schedule_HostVetoStopsDrawingMovingAndRestating()
		{
			TimeScheduleControl s;
			using (Host(out s))
			{
				// The viewer sits three parents above the schedule.
				TimeChannelViewerControl v = (TimeChannelViewerControl)s.Parent.Parent.Parent;
				TimePeriodControl tp = Ui.Put(s.DayTypes[0], 0, "08:00", "10:00");
				Ui.Select(tp);
				StateCheckBoxControl[] states = Ui.Get<StateCheckBoxControl[]>(s, "IStates");
				// While the host cancels every ScheduleChange, moving by key, deleting through the
				// state 0 button, typing new times, drawing and grouping all leave the schedule as
				// it was.
				v.ScheduleChange += delegate(object o, TimeChannelViewerScheduleChangeEventArgs e) { e.Cancel = true; };

				Ui.Key(tp, Keys.Right);
				Assert.Equal("08:00", tp.Start);
				Ui.Answer(DialogResult.Yes, delegate { Ui.Click(states[0]); });
				Assert.True(tp.Visible);
				Ui.Get<TextBox>(s, "IStart").Text = "11:00";
				TextBox end = Ui.Get<TextBox>(s, "IEnd");
				Ui.Enter(end, "12:00");
				Assert.Equal("08:00", tp.Start);

				DayTypeControl plan = s.DayTypes[3];
				Ui.Mouse(plan, "Down", 300, 20);
				Ui.Mouse(plan, "Move", 310, 20);
				Ui.Mouse(plan, "Move", 350, 20);
				Ui.Mouse(plan, "Up", 350, 20);
				Assert.Equal(0, plan.NumberOfTimePeriods());
				Ui.Get<MenuItem>(s, "IMenuGroup").PerformClick();
				Assert.Equal(0, s.DayTypes[0].GroupNo);
			}
		}

		[Fact]
		public void PeriodBoxesAndStateButtons_SumUpTheSelection()
		{
			TimeScheduleControl s;
			using (Host(out s))
			{
				StateCheckBoxControl[] states = Ui.Get<StateCheckBoxControl[]>(s, "IStates");
				TimePeriodControl a = Ui.Put(s.DayTypes[4], 0, "08:00", "10:00");
				TimePeriodControl b = Ui.Put(s.DayTypes[5], 0, "09:00", "10:00");
				Ui.Select(a);
				Ui.Holding("ctrl", delegate { Ui.Select(b); });
				// The starts differ, so the start box shows "...". The shared end appears in the
				// short time format, and the shared state 1 is checked.
				Assert.Equal("...", Ui.Get<TextBox>(s, "IStart").Text);
				Assert.Equal(new TimePeriodTime("10:00").ToString("t", null), Ui.Get<TextBox>(s, "IEnd").Text);
				Assert.True(states[1].Checked);

				// Typing over the dots moves both to one time.
				TextBox end = Ui.Get<TextBox>(s, "IEnd");
				Ui.Get<TextBox>(s, "IStart").Text = "06:00";
				Ui.Enter(end, "07:00");
				Assert.Equal("06:00", a.Start);
				Assert.Equal("06:00", b.Start);
			}
		}

		[Fact]
		public void ModeBox_MapsItsItemsToModeAndState()
		{
			TimeChannelViewerControl v = new TimeChannelViewerControl();
			ComboBox box = Ui.Get<ComboBox>(v, "IManAutoMode");
			// A fresh viewer's box holds 5 items. Item 3 is mode 2 with state 0 and item 2 is mode
			// 1 with state 1; setting mode 2 from code selects item 4.
			Assert.Equal(5, box.Items.Count);
			box.SelectedIndex = 3;
			Assert.Equal(2, v.Mode);
			Assert.Equal(0, v.State);
			box.SelectedIndex = 2;
			Assert.Equal(1, v.Mode);
			Assert.Equal(1, v.State);

			v.Mode = 2;
			Assert.Equal(4, box.SelectedIndex);
			v.Mode = 0;
			Assert.Equal(0, box.SelectedIndex);

			// Only the automatic and manual items: the third mode has no item to show.
			v.ShowManualModes = 3;
			// With fewer items shown, the indexes shift: mode 1 is item 2 of three.
			Assert.Equal(3, box.Items.Count);
			v.Mode = 1;
			Assert.Equal(2, box.SelectedIndex);
			v.ShowManualModes = 1;
			Assert.Single(box.Items);

			// The automatic and third-mode items only.
			v.ShowManualModes = 5;
			// In this set, mode 2 is item 2, and item 1 also maps to mode 2 with state 0.
			v.Mode = 2;
			Assert.Equal(2, box.SelectedIndex);
			box.SelectedIndex = 1;
			Assert.Equal(2, v.Mode);
			Assert.Equal(0, v.State);
		}

		[Fact]
		public void Colours_GreyAndBrightenStateColours()
		{
			// GetGrayedOutColor gives these fixed tones for red and white. GetGrayedOutColor2
			// gives a grey with equal channels.
			Assert.Equal(Color.FromArgb(232, 113, 107), Common.GetGrayedOutColor(Color.Red));
			Assert.Equal(Color.FromArgb(232, 240, 234), Common.GetGrayedOutColor(Color.White));
			Color grey = Common.GetGrayedOutColor2(Color.Red);
			Assert.True(grey.R == grey.G && grey.G == grey.B);

			// The brightening cases fit HSL lightness times 1.6, capped at white. Green at
			// lightness 0.25 goes to 0.4, which is 204; grey 100 becomes 160; a light red at 0.75
			// exceeds 1 and turns white; black stays black.
			Assert.Equal(Color.FromArgb(0, 204, 0), Common.GetBrightColor(Color.FromArgb(0, 128, 0)));
			Assert.Equal(Color.FromArgb(255, 255, 255), Common.GetBrightColor(Color.FromArgb(255, 128, 128)));
			Assert.Equal(Color.FromArgb(160, 160, 160), Common.GetBrightColor(Color.FromArgb(100, 100, 100)));
			Assert.Equal(Color.FromArgb(0, 0, 0), Common.GetBrightColor(Color.Black));
			// With saturation 0, HSLtoRGB gives a grey of lightness × 255, so 127.5 is cut to 127.
			// Hue 0 at full saturation and half lightness is pure red.
			Assert.Equal(Color.FromArgb(127, 127, 127), Common.HSLtoRGB(0.5, 0, 0.5));
			Assert.Equal(Color.FromArgb(255, 0, 0), Common.HSLtoRGB(0, 1, 0.5));
		}
	}
}
