/*
 * Block on a day grid for one time period, positioned and sized from its Start and End times. A
 * press within 10 pixels of an edge, or in the middle, sets TimeChangeMode. While the button stays
 * down, each move raises TimeChangeMouse. Arrow keys raise TimeChangeKeyboard. Setting State
 * raises StateChange first, then applies the possibly changed state and color, and a state of 0
 * hides and clears the period. The control's own Enabled flag drives painting and the cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class TimePeriodControl : Control
	{

		public TimePeriodControl()
		{
			// ShowAlways keeps the tooltip working when the form is inactive; ReshowDelay waits
			// 1000 ms between tooltips.
			IToolTip.ShowAlways = true;
			IToolTip.ReshowDelay = 1000;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Dragging needs the button held and a modifier state that is not exactly Control
			// alone or Shift alone. A combination such as Control+Shift does not stop the drag.
			if (IMouseDown && Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift)
			{
				// A middle-area drag tracks its direction from the press point. With a press at
				// 30, e.X 40 gives MoveRight and e.X 20 gives MoveLeft; an equal X keeps the
				// previous mode. Start and Stop modes are never changed here.
				if (TimeChangeMode == Common.TimeChangeType.MoveRight || TimeChangeMode == Common.TimeChangeType.MoveLeft)
				{
					if (e.X > MouseDownPos)
					{
						TimeChangeMode = Common.TimeChangeType.MoveRight;
					}
					else if (e.X < MouseDownPos)
					{
						TimeChangeMode = Common.TimeChangeType.MoveLeft;
					}
				}
				OnTimeChangeMouse(new TimeChangeMouseEventArgs(e, TimeChangeMode));
				Common.ShowToolTip(this, IToolTip);
			}
			else if (Enabled == false)
			{
				this.Cursor = Cursors.Default;
			}
			else if (Width - e.X > ResizeAreaWidth && e.X > ResizeAreaWidth)
			{
				this.Cursor = ICursor;
			}
			else
			{
				this.Cursor = Cursors.SizeWE;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The press zone sets the mode. For Width 100, X 9 gives Start, X 91 gives Stop, and X
			// 10 or 90 gives MoveRight, because the comparisons are strict. Only a middle press
			// saves MouseDownPos.
			if (e.X < ResizeAreaWidth)
			{
				TimeChangeMode = Common.TimeChangeType.Start;
			}
			else if (Width - e.X < ResizeAreaWidth)
			{
				TimeChangeMode = Common.TimeChangeType.Stop;
			}
			else
			{
				TimeChangeMode = Common.TimeChangeType.MoveRight;
				MouseDownPos = e.X;
			}
			// IMouseDown is set before Focus(), so OnGotFocus sees it and skips GotFocusClick when
			// focus comes from the mouse.
			IMouseDown = true;
			// base.OnClick is called directly because this class's OnClick is empty. It runs only
			// when the period is not already selected, or when Control is held.
			if (!Selected || Control.ModifierKeys == Keys.Control)
			{
				base.OnClick(e);
			}
			Focus();
			Refresh();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			IMouseDown = false;
		}

		protected override void OnMouseHover(EventArgs e)
		{
			Common.ShowToolTip(this, IToolTip);
			base.OnMouseHover(e);
		}

		/// <summary>
		/// Empty, so the normal click after mouse-up raises nothing. Clicks come from OnMouseDown
		/// and the Space key instead.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Space raises Click through base.OnClick, bypassing the empty override.
			if (e.KeyCode == Keys.Space)
			{
				base.OnClick(e);
			}
			base.OnKeyUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
			// Focus gained without a mouse press, for example by Tab, raises GotFocusClick.
			if (!IMouseDown)
			{
				OnGotFocusClick(e);
			}
		}

		protected void OnGotFocusClick(EventArgs e)
		{
			if (IGotFocusClick != null)
			{
				IGotFocusClick(this, e);
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			// Clearing the flag on focus loss ends any drag, so later moves stop raising
			// TimeChangeMouse.
			IMouseDown = false;
			base.OnLostFocus(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Refresh();
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle ClientRect = ClientRectangle;
			Brush BackBrush;
			Color FrameStyle = IEnabled ? IFrameColor : IFrameDisabledColor;


			// When disabled, the background is grayed and FrameDisabledColor is used. When enabled
			// and selected, it is a checkerboard of BackColor and
			// Common.GetBrightColor(BackColor). Otherwise it is plain BackColor.
			if (!IEnabled)
			{
				BackBrush = new SolidBrush(Common.GetGrayedOutColor(BackColor));
			}
			else
			{
				if (ISelected)
				{
					BackBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Common.GetBrightColor(BackColor), BackColor);
				}
				else
				{
					BackBrush = new SolidBrush(BackColor);
				}
			}

			e.Graphics.FillRectangle(BackBrush, ClientRect);
			// BackBrush is not in a using block, so it is disposed here by hand.
			BackBrush.Dispose();

			// Only the left and right edges get a line. The right line is at Width - 1 so it stays
			// inside the client area.
			Point[] LeftBorder = {
				new Point(0, 0),
				new Point(0, ClientRect.Height)
			};

			Point[] RightBorder = {
				new Point(ClientRect.Width - 1, 0),
				new Point(ClientRect.Width - 1, ClientRect.Height)
			};

			using (Pen p = new Pen(FrameStyle, 1))
			{
				e.Graphics.DrawLines(p, LeftBorder);
				e.Graphics.DrawLines(p, RightBorder);
			}

			if (Focused == true)
			{
				ControlPaint.DrawFocusRectangle(e.Graphics, ClientRect, Color.White, Color.Black);
			}
		}

		protected virtual void OnStateChange(StateChangeEventArgs e)
		{
			if (IStateChange != null)
			{
				IStateChange(this, e);
			}
		}

		protected virtual void OnTimeChangeMouse(TimeChangeMouseEventArgs e)
		{
			if (ITimeChangeMouse != null)
			{
				ITimeChangeMouse(this, e);
			}
		}

		protected virtual void OnTimeChangeKeyboard(TimeChangeKeyboardEventArgs e)
		{
			if (ITimeChangeKeyboard != null)
			{
				ITimeChangeKeyboard(this, e);
			}
		}

		/// <summary>
		/// Runs before normal key handling. Returning true consumes the key so it goes no further.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{

			switch (msg.Msg)
			{
				// Left and Right, plain or with Shift or Control, raise TimeChangeKeyboard with
				// the full key data and are consumed. Up variants, all other keys and
				// WM_SYSKEYDOWN fall through to base processing.
				case WM_KEYDOWN:
					switch (keyData)
					{
						case Keys.Up:
						case Keys.Up | Keys.Shift:
						case Keys.Up | Keys.Control:
							break;
						case Keys.Left | Keys.Shift:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
						case Keys.Right | Keys.Shift:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
						case Keys.Left | Keys.Control:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
						case Keys.Right | Keys.Control:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
						case Keys.Left:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
						case Keys.Right:
							OnTimeChangeKeyboard(new TimeChangeKeyboardEventArgs(keyData));
							return true;
					}
					break;
				case WM_SYSKEYDOWN:
					break;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Turns Start and End into pixels using DayTypeControl's grid start and hour width. Start
		/// 24:00 counts as 00:00 and End 00:00 as 24:00. With an hour width of 40, 06:30 to 08:15
		/// gives x = grid start + 240 + 20, and width = 80 + (int)(-15/60f*40) = 70.
		/// </summary>
		public void SetNewBounds()
		{
			int x;
			int width;

			TimePeriodTime StartTime = new TimePeriodTime(IStart);
			StartTime.IsStart();
			TimePeriodTime EndTime = new TimePeriodTime(IEnd);
			EndTime.IsEnd();

			x = DayTypeControl.GridStartPos + (StartTime.Hour * DayTypeControl.GridHourWidth) + (int)((StartTime.Minute / 60f) * DayTypeControl.GridHourWidth);
			width = ((EndTime.Hour - StartTime.Hour) * DayTypeControl.GridHourWidth) + (int)(((EndTime.Minute - StartTime.Minute) / 60f) * DayTypeControl.GridHourWidth);

			SetBounds(x, this.Top, width, this.Height);
		}

		//Start der Zeitperiode
		public string Start
		{
			get
			{
				return IStart;
			}

			set
			{
				// Parsing first makes unparsable text throw, and the empty catch keeps the old
				// value. The conflict marker and the empty string are ignored. An exception from
				// SetNewBounds is swallowed too, after IStart has already changed.
				try
				{
					TimePeriodTime TestTime = new TimePeriodTime(value);
					TestTime.AddMinutes(0);
					if (value == Common.ConflictingPeriodText || value == "")
					{
						return;
					}
					IStart = value;
					SetNewBounds();
				}
				catch
				{
				}
			}

		}

		//Ende der Zeitperiode
		public string End
		{

			get
			{
				return IEnd;
			}

			set
			{
				// Same rules as Start: the value is validated by parsing, ignored when empty or
				// the conflict marker, then the bounds are recomputed.
				try
				{
					TimePeriodTime TestTime = new TimePeriodTime(value);
					TestTime.AddMinutes(0);
					if (value == Common.ConflictingPeriodText || value == "")
					{
						return;
					}
					IEnd = value;
					SetNewBounds();
				}
				catch
				{
				}
			}

		}


		//der Wert der Zeitperiode
		public int State
		{

			get
			{
				return IState;
			}

			// Handlers get the proposed state and the current BackColor; if they do not cancel,
			// their values are applied. State 0 hides the control and nulls Start, End and the
			// selection without calling SetNewBounds. Any other state shows it.
			set
			{
				StateChangeEventArgs e = new StateChangeEventArgs(value, BackColor);
				OnStateChange(e);
				if (e.Cancel == false)
				{
					IState = e.State;
					this.BackColor = e.Color;
					if (IState == 0)
					{
						this.Visible = false;
						IStart = null;
						ISelected = false;
						IEnd = null;
					}
					else
					{
						this.Visible = true;
					}
				}
			}

		}

		//Die Zeitperiode ist ausgewählt
		public bool Selected
		{

			get
			{
				return ISelected;

			}
			set
			{
				// Refresh repaints at once, so the checkerboard appears or disappears immediately.
				ISelected = value;
				Refresh();
			}
		}

		//Rahmenfarbe (normal)
		public Color FrameColor
		{

			get
			{
				return IFrameColor;
			}
			set
			{
				IFrameColor = value;
			}
		}

		//Rahmenfarbe (bei Disabled)
		public Color FrameDisabledColor
		{

			get
			{
				return IFrameDisabledColor;
			}
			set
			{
				IFrameDisabledColor = value;
			}
		}

		/// <summary>
		/// Exposes the flag that gates TimeChangeMouse in OnMouseMove.
		/// </summary>
		public bool MouseDownProperty
		{

			get
			{
				return IMouseDown;
			}

			set
			{
				IMouseDown = value;
			}
		}

		/// <summary>
		/// Hides Control.Enabled. Setting it does not change the base control or repaint; it is
		/// read by OnPaint and by the cursor choice in OnMouseMove.
		/// </summary>
		public new bool Enabled
		{

			get
			{
				return IEnabled;
			}

			set
			{
				IEnabled = value;
			}
		}

		/// <summary>
		/// Public, so handlers can read or change the drag mode, and OnMouseMove reads it back on
		/// the next move.
		/// </summary>
		public Common.TimeChangeType TimeChangeMode;
		/// <summary>
		/// X where a middle-area press began, the reference point for MoveRight and MoveLeft.
		/// </summary>
		public int MouseDownPos;

		public event TimeChangeMouseEventHandler TimeChangeMouse
		{
			add
			{
				ITimeChangeMouse += value;
			}
			remove
			{
				ITimeChangeMouse -= value;
			}
		}

		private TimeChangeMouseEventHandler ITimeChangeMouse;
		public event TimeChangeKeyboardEventHandler TimeChangeKeyboard
		{
			add
			{
				ITimeChangeKeyboard += value;
			}
			remove
			{
				ITimeChangeKeyboard -= value;
			}
		}

		private TimeChangeKeyboardEventHandler ITimeChangeKeyboard;
		public event StateChangeEventHandler StateChange
		{
			add
			{
				IStateChange += value;
			}
			remove
			{
				IStateChange -= value;
			}
		}


		private StateChangeEventHandler IStateChange;

		public event EventHandler GotFocusClick
		{
			add
			{
				IGotFocusClick += value;
			}
			remove
			{
				IGotFocusClick -= value;
			}
		}

		private EventHandler IGotFocusClick;

		private ToolTip IToolTip = new ToolTip();
		private bool IEnabled = true;
		private Cursor ICursor = Cursors.NoMoveHoriz;

		//Zeitperiode schraffiert
		private bool ISelected;
		private Color IFrameColor = Common.DefaultFrameColor;
		private Color IFrameDisabledColor = Common.DefaultDayTypeFrameDisabledColor;

		//Maus gedrückt
		private bool IMouseDown;

		/// <summary>
		/// Width in pixels of the resize zone at each edge.
		/// </summary>
		private const int ResizeAreaWidth = 10;
		/// <summary>
		/// Windows key-down and system key-down (Alt) message numbers, compared against msg.Msg.
		/// </summary>
		private const int WM_KEYDOWN = 0x100;
		private const int WM_SYSKEYDOWN = 0x104;

		//Zeitperiode
		private string IStart;
		private string IEnd;
		private int IState;
	}

}
