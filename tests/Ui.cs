using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace TimeChannelViewer.Tests
{
	/// <summary>
	/// Reaches the demo's private parts and answers its message boxes, as a user would.
	/// </summary>
	static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args.Length)
						return m.Invoke(o, args);
			throw new MissingMethodException(o.GetType().Name, name);
		}

		public static void Pump(int ms)
		{
			Stopwatch sw = Stopwatch.StartNew();
			do { Application.DoEvents(); Thread.Sleep(10); } while (sw.ElapsedMilliseconds < ms);
		}

		/// <summary>Opens the demo window and waits for the control to appear.</summary>
		public static TestForm Demo()
		{
			TestForm f = new TestForm();
			f.Show();
			f.Activate();
			for (int i = 0; i < 300 && !Viewer(f).Visible; i++) Pump(10);
			return f;
		}

		public static TimeChannelViewerControl Viewer(TestForm f)
		{
			return Get<TimeChannelViewerControl>(f, "timeChannelViewerControl1");
		}

		/// <summary>Shows schedule i as a click on its tab does.</summary>
		public static TimeScheduleControl Tab(TestForm f, int i)
		{
			Get<TabControl>(Viewer(f), "TabControl").SelectedIndex = i;
			Pump(50);
			return Viewer(f).TimeSchedules[i];
		}

		/// <summary>
		/// Runs the action and answers each modal box it shows; returns the texts the boxes held.
		/// </summary>
		public static List<string> Answer(DialogResult answer, Action action)
		{
			List<string> texts = new List<string>();
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form box in Application.OpenForms)
					if (box.Modal && box.Visible)
					{
						for (Type ty = box.GetType(); ty != typeof(Form); ty = ty.BaseType)
							foreach (FieldInfo fi in ty.GetFields(All | BindingFlags.DeclaredOnly))
								if (fi.FieldType == typeof(string) && fi.GetValue(box) != null)
									texts.Add((string)fi.GetValue(box));
						box.DialogResult = answer;
						return;
					}
			};
			t.Start();
			try { action(); } finally { t.Stop(); t.Dispose(); }
			return texts;
		}

		/// <summary>Holds a modifier key down on the X display while the action runs.</summary>
		public static void Holding(string key, Action action)
		{
			Process.Start("xdotool", "keydown " + key).WaitForExit();
			Pump(100);
			try { action(); }
			finally { Process.Start("xdotool", "keyup " + key).WaitForExit(); Pump(100); }
		}

		public static void Mouse(Control c, string what, int x, int y)
		{
			Call(c, "OnMouse" + what, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		/// <summary>Presses and releases the mouse on a period, as a click does.</summary>
		public static void Select(TimePeriodControl tp)
		{
			Mouse(tp, "Down", 5, 5);
			Mouse(tp, "Up", 5, 5);
		}

		/// <summary>Gives a plan's period slot its times and state, as a host does.</summary>
		public static TimePeriodControl Put(DayTypeControl plan, int slot, string start, string end, int state = 1)
		{
			TimePeriodControl tp = plan.TimePeriods[slot];
			tp.Start = start;
			tp.End = end;
			tp.State = state;
			return tp;
		}

		public static void Click(Control c)
		{
			Call(c, "OnClick", EventArgs.Empty);
		}

		/// <summary>Types the text into the box and presses Enter.</summary>
		public static void Enter(TextBox box, string text)
		{
			box.Text = text;
			Call(box, "OnKeyPress", new KeyPressEventArgs('\r'));
		}

		public static bool Key(Control c, Keys keys)
		{
			Message m = Message.Create(c.Handle, 0x100, IntPtr.Zero, IntPtr.Zero);
			return (bool)Call(c, "ProcessCmdKey", m, keys);
		}
	}
}
