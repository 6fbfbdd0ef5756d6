/*
 * Draws one day as a 24-hour bar of 12-pixel half-hour cells above a tick ruler, and manages a
 * fixed pool of TimePeriodControl slots placed on that bar, where a hidden slot is a free slot. A
 * drag reported through MouseDownHandler, MouseMoveHandler and MouseUpHandler turns a free slot
 * into a new period and then resizes it. The SetNewTimeForSelectedPeriods methods move or resize
 * the selected periods instead. Both paths run through TimeChangeHandler or SetTime, which snap
 * deltas to the grid step, clamp them against the bar edges and neighbouring periods, and turn
 * pixel positions back into clock strings with GetTime. Most changes first raise the cancellable
 * TimeChange event, and events from the child periods are re-raised as this control's own events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.ComponentModel;

namespace TimeChannelViewer
{
    /// <summary>
    /// Lays out in pixels: the title label sits left of GridStartPos, the ruler bitmap and the
    /// period bar run from GridStartPos to GridEndPos, and a non-empty Heading adds a band on top.
    /// The shared gesture state (IMouseDown, IMouseDownPos, INewCreated, TimePeriod_NewRef) expects
    /// MouseDownHandler first, then any number of MouseMoveHandler calls, then MouseUpHandler or
    /// CancelMouseMove.
    /// </summary>
    public class DayTypeControl : Control
    {
        /// <summary>
        /// One half-hour cell is 12 pixels, so the 48 cells of a day span 576 pixels and one pixel
        /// stands for 2.5 minutes of clock time.
        /// </summary>
        public const int GridHalfHourWidth = 12;
        public const int GridHourWidth = 24;
        /// <summary>
        /// Left edge of the time grid; GetTime measures every pixel position from here.
        /// </summary>
        public const int GridStartPos = 120;
        /// <summary>
        /// Evaluates to 120 + 24 * 24 = 696, the pixel of 24:00; the move and stop helpers clamp
        /// periods so their right edge never passes it.
        /// </summary>
        public const int GridEndPos = GridStartPos + GridHourWidth * 24; // 701 - 5
        public const int LabelOffsetPos = 20;
        private const int RulerHeight = 10;
        /// <summary>
        /// Together with RulerHeight this gives the 25-pixel height of a control without a heading.
        /// </summary>
        private const int TimePeriodHeight = 15;
        /// <summary>
        /// Y of the heading rule lines drawn by OnPaint, and also the height given to IHeading.
        /// </summary>
        private const int HeadingTopPadSize = 15;

        /// <summary>
        /// Wrapper around the slot array, re-created by UpdateTimePeriods each time the array is
        /// rebuilt, so read it again after MaxNoOfTimePeriods changes instead of keeping an older
        /// reference.
        /// </summary>
        public TimePeriods TimePeriods;
        /// <summary>
        /// Slot filled by the current drag in MouseMoveHandler; it is meaningful only while
        /// INewCreated is true.
        /// </summary>
        private TimePeriodControl TimePeriod_NewRef;
        /// <summary>
        /// Fixed-size pool of period slots, all of them children of this control. A slot whose
        /// Visible is false is free and is what MouseMoveHandler and MakeNewTimePeriod reuse. After
        /// UpdateTimePeriods its length equals IMaxNoOfTimePeriods, and SetTime re-sorts it and
        /// renumbers TabIndex after every applied change.
        /// </summary>
        private TimePeriodControl[] ITimePeriods;
        private PictureBox IRuler = new PictureBox();
        /// <summary>
        /// Holds only the heading text. This class never adds it to Controls, so OnPaint draws the
        /// text and its rule lines itself.
        /// </summary>
        private Label IHeading = new Label();
        private LabelControl ITitle = new LabelControl();
        private ToolTip IToolTip = new ToolTip();
        /// <summary>
        /// The constructor argument replaces this default before UpdateTimePeriods allocates the
        /// slots.
        /// </summary>
        private int IMaxNoOfTimePeriods = 4;
        /// <summary>
        /// Cast to int and used as a pixel count by GridDeltaAlign, by the drag threshold in
        /// MouseMoveHandler and as the minimum width in TimeChangeHandler.
        /// </summary>
        private Common.GridStepType IGridStepSize = Common.GridStepType.FiveMinutes;
        private Color IFrameColor = Common.DefaultFrameColor;
        private Color IFrameDisabledColor = Common.DefaultDayTypeFrameDisabledColor;
        /// <summary>
        /// True from MouseDownHandler until MouseUpHandler, CancelMouseMove or a failed creation.
        /// MouseMoveHandler does nothing while it is false, and other DayTypeControls read it
        /// through their source_dtc argument.
        /// </summary>
        private bool IMouseDown = false;
        private bool ISelected = false;
        /// <summary>
        /// Backs the Enabled property that hides the base one; this class never changes base
        /// Control.Enabled.
        /// </summary>
        private bool IEnabled = true;
        /// <summary>
        /// Set once a drag has turned a free slot into a period. While it is set, further moves
        /// resize that period and OnClick raises no Click. MouseDownHandler and MouseUpHandler
        /// clear it.
        /// </summary>
        private bool INewCreated = false;
        private bool IAllowGroup = true;
        private int IGroupNo = 0;
        /// <summary>
        /// X of the press in this control's client coordinates. It is used for the drag threshold
        /// and to check that the press is not inside an existing period.
        /// </summary>
        private int IMouseDownPos = 0;
        private Color ITimeBarColor;
        /// <summary>
        /// The Enabled setter ignores every change unless this is true, so by default the control
        /// stays enabled.
        /// </summary>
        private bool IAllowDisable = false;
        /// <summary>
        /// Read from an embedded manifest resource when the control is built; OnPaint draws it left
        /// of the bar when ShowArrow is true.
        /// </summary>
        private Icon IArrow = new Icon(System.Reflection.Assembly.GetExecutingAssembly().
         GetManifestResourceStream("TimeChannelViewer.icons.ArrowRight.ico"));
        private bool IShowArrow = false;
        private Font IFont = new System.Drawing.Font("Microsoft Sans Serif", 8.0F,
         System.Drawing.FontStyle.Regular);

        // Time changed inside any TimePeriodControl
        public event StateChangeEventHandler TimePeriod_StateChange;
        /// <summary>
        /// Forwarded with the originating period as sender, not this control.
        /// </summary>
        public event TimeChangeMouseEventHandler TimePeriod_TimeChangeMouse;
        public event TimeChangeKeyboardEventHandler TimePeriod_TimeChangeKeyboard;

        // Utility events for TimePeriodControl
        public event DayTypeTimePeriodClickEventHandler TimePeriod_Click;
        /// <summary>
        /// Forwarded with the focused period as sender.
        /// </summary>
        public event EventHandler TimePeriod_GotFocus;
        /// <summary>
        /// Raised with this control as sender and the period inside the args, and only when focus
        /// arrives while no press recorded by MouseDownHandler is active.
        /// </summary>
        public event DayTypeTimePeriodClickEventHandler TimePeriod_GotFocusClick;
        public event KeyEventHandler TimePeriod_KeyUp;
        public event MouseEventHandler TimePeriod_MouseDown;

        // Utility events for DayTypeControl
        public new event EventHandler Click;
        /// <summary>
        /// Raised by MouseMoveHandler for the slot it is about to fill. Handlers set State, and
        /// leaving it at 0 refuses the new period.
        /// </summary>
        public event DayTypeNewTimePeriodEventHandler NewTimePeriod;
        /// <summary>
        /// Raised at most once per gesture, the first time a period is offered, because the
        /// caller's NewTime flag guards it.
        /// </summary>
        public event System.EventHandler NewTimePeriodUnselect;
        /// <summary>
        /// Raised from ProcessCmdKey for Down, whether pressed alone or with Shift or Control.
        /// </summary>
        public event EventHandler SelectNext;
        public event EventHandler SelectPrevious;
        /// <summary>
        /// Raised by the Enabled setter before the change is applied; setting Cancel leaves the
        /// state as it is.
        /// </summary>
        public event DayTypeEnabledChangeEventHandler EnabledChange;
        /// <summary>
        /// Raised before every time change and every new period; setting Cancel in a handler stops
        /// that change.
        /// </summary>
        public event DayTypeTimeChangeEventHandler TimeChange;

        /// <summary>
        /// Builds in a fixed order: size first, then title and ruler, and the slot pool last.
        /// Assigning Size triggers OnResize before ITimePeriods exists, which is why OnResize
        /// null-checks the array.
        /// </summary>
        public DayTypeControl(int MaxNoOfTimePeriods)
        {
            // Set parameters
            IMaxNoOfTimePeriods = MaxNoOfTimePeriods;

            // Basic control properies
            Size = new Size(GridEndPos, TimePeriodHeight + RulerHeight);

            // TimeBarHeading
            IHeading.Top = 2;
            IHeading.Left = GridStartPos;
            IHeading.Height = HeadingTopPadSize;

            // TimeBarTitle
            ITitle.Left = LabelOffsetPos;
            ITitle.Width = 95;
            // The control was just sized to 25 pixels high, so the title is 22 pixels tall.
            ITitle.Height = ClientRectangle.Height - 3;
            ITitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            ITitle.Font = IFont;
            // The title, the ruler and the control itself all feed ClickHandler, so a click
            // anywhere outside a period raises this control's Click.
            ITitle.Click += new EventHandler(ClickHandler);
            // Title presses and releases go to base OnMouseDown and OnMouseUp with the title's own
            // args, so their X and Y are relative to the title, not to this control.
            ITitle.MouseDown += new MouseEventHandler(ITitleMouseDownHandler);
            ITitle.MouseUp += new MouseEventHandler(ITitleMouseUpHandler);
            Controls.Add(ITitle);

            // Ruler table
            Bitmap b = MakeRulerBitmap(IFrameColor);
            // Placing the ruler at GridStartPos lines tick 0 up with the bar's left edge.
            IRuler.Left = GridStartPos;
            IRuler.Image = b;
            IRuler.Size = b.Size;
            IRuler.Click += new EventHandler(ClickHandler);
            // As with the title, base mouse events from the ruler carry coordinates relative to
            // the ruler.
            IRuler.MouseDown += new MouseEventHandler(IRulerMouseDownHandler);
            IRuler.MouseUp += new MouseEventHandler(IRulerMouseUpHandler);
            Controls.Add(IRuler);

            // TimeBar
            base.Click += new EventHandler(ClickHandler);
            // Lets Space act as a click; see KeyDownHandler.
            KeyDown += new KeyEventHandler(KeyDownHandler);

            // Runs after IFrameColor and IRuler are set, because each new slot takes the frame
            // color and is placed one pixel below IRuler.Bottom.
            UpdateTimePeriods();
        }

        // Draws the gray-colored boundary around the time bar
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Background rectangle
            Rectangle backgroundrect = new Rectangle(GridStartPos, IRuler.Bottom, GridHalfHourWidth * 48 - 1, TimePeriodHeight - 1);

            // Faster recognition of current color
            Color SelectedColor = (IEnabled) ? IFrameColor : IFrameDisabledColor;

            // Background fill
            if (Enabled)
            {
                // Fills 575 by 14 pixels from GridStartPos, just below the ruler. Inside this
                // class Enabled resolves to the hiding property, so this test follows IEnabled
                // just like SelectedColor above.
                using (SolidBrush b = new SolidBrush(ITimeBarColor)) e.Graphics.FillRectangle(b, backgroundrect);
            }
            else
            {
                // A disabled bar is filled with the color that Common.GetGrayedOutColor returns
                // for TimeBarColor.
                using (SolidBrush b = new SolidBrush(Common.GetGrayedOutColor(ITimeBarColor))) e.Graphics.FillRectangle(b, backgroundrect);
            }

            // Day boundary + middle separator
            using (Pen p = new Pen(SelectedColor, 1)) e.Graphics.DrawRectangle(p, backgroundrect);

            // Draws the arrow before the DayTypeTimePeriods
            if(IShowArrow)
            {
                // The arrow is a 16 by 16 icon at the far left, starting 4 pixels above the
                // ruler's bottom edge.
                Rectangle arrowrect = new Rectangle(0, IRuler.Bottom - 4, 16, 16);
                e.Graphics.DrawIcon(IArrow, arrowrect);
            }

            // Heading - if need will put some content into the heading
            if (IHeading.Text.Length > 0)
            {
                // Drawn only for a non-empty Heading, which is also the case where OnResize
                // reserves the extra 25 pixels at the top.
                using (StringFormat drawFormat = new StringFormat(StringFormatFlags.LineLimit))
                using (Pen p = new Pen(IFrameColor))
                using (SolidBrush b = new SolidBrush(ForeColor))
                {
                    // Heading - left of title
                    e.Graphics.DrawLine(p, 0, HeadingTopPadSize, 110, HeadingTopPadSize);

                    // Headnig - general
                    e.Graphics.DrawString(IHeading.Text, this.Font, b,
                     117, RulerHeight - 3, drawFormat);

                    // Heading right from title
                    float X = GridStartPos + e.Graphics.MeasureString(IHeading.Text, this.Font).Width + 2; 
                    // The right-hand rule starts after the measured width of the heading text,
                    // counted from GridStartPos, and runs to GridEndPos, so the rule and the text
                    // do not overlap.
                    e.Graphics.DrawLine(p, X, HeadingTopPadSize, GridEndPos, HeadingTopPadSize);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        // Handles when the user resizes a time bar
        protected override void OnResize(EventArgs e)
        {
            // Heading extra height offset
            int ExtraOffsetPosForHeading = 0;

            // Minimum width of time bar
            Width = 701;

            // With a heading, the ruler, the title and all slots shift down by 25 pixels (ruler
            // plus bar), and the height below becomes 50 instead of 25.
            if (IHeading.Text.Length > 0)
            {
                ExtraOffsetPosForHeading = TimePeriodHeight + RulerHeight;
            }

            // Correct the time bar heading for new control height
            ITitle.Top = 3 + ExtraOffsetPosForHeading;
            IRuler.Top = ExtraOffsetPosForHeading;

            // Resize the time bars duration
            if (ITimePeriods != null)
            {
                // ITimePeriods is still null when the constructor assigns Size, hence the check.
                // Each slot sits one pixel below the ruler, overlapping its bottom tick row.
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    ITimePeriods[x].Top = IRuler.Bottom + 1; // Let the GridStep overlap
                }
            }

            // Increase height to make space for heading
            Height = TimePeriodHeight + RulerHeight + ExtraOffsetPosForHeading;

            base.OnResize(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        // Handles extraordinary keys that shouldn't be processed as native controls
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Plain Down never reaches base, so KeyDown subscribers never see it.
            if (e.KeyData != Keys.Down)
            {
                base.OnKeyDown(e);
            }
        }

        // Handles procesing of certain keys
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Shift with an arrow raises the selection event and consumes the key. Control with an
            // arrow raises it and still passes the key to base. A plain arrow raises it and
            // consumes the key. Every other key goes to base unchanged.
            switch (keyData)
            {
                case Keys.Down | Keys.Shift:
                    SelectNext?.Invoke(this, new EventArgs());
                    break;
                case Keys.Up | Keys.Shift:
                    SelectPrevious?.Invoke(this, new EventArgs());
                    break;
                case Keys.Down | Keys.Control:
                    SelectNext?.Invoke(this, new EventArgs());
                    return base.ProcessCmdKey(ref msg, keyData);
                case Keys.Up | Keys.Control:
                    SelectPrevious?.Invoke(this, new EventArgs());
                    return base.ProcessCmdKey(ref msg, keyData);
                case Keys.Down:
                    SelectNext?.Invoke(this, new EventArgs());
                    return true;
                case Keys.Up:
                    SelectPrevious?.Invoke(this, new EventArgs());
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
            return true;
        }

        // Gives a graphical indication that the control is focused
        protected override void OnGotFocus(EventArgs e)
        {
            // Sets the title's Focused flag and repaints it at once, so the focus mark appears
            // without waiting for the next paint.
            ITitle.Focused = true;
            ITitle.Refresh();

            base.OnGotFocus(e);
        }

        // Removes the given indication that the control is focused
        protected override void OnLostFocus(EventArgs e)
        {
            ITitle.Focused = false;
            ITitle.Refresh();

            base.OnLostFocus(e);
        }

        // Invoke the event TimeChange
        protected void OnTimeChange(DayTypeTimeChangeEventArgs e)
        {
            // Callers pass a fresh args object and read Cancel afterwards, so any handler can veto
            // by setting it.
            if (TimeChange != null)
            {
                TimeChange(this, e);
            }
        }

        // Invoke the event EnabledChange
        protected virtual void OnEnabledChange(DayTypeEnabledChangeEventArgs e)
        {
            if (EnabledChange != null)
            {
                EnabledChange(this, e);
            }
        }

        // Handles OnClick events for the time period
        protected virtual void OnTimePeriodClick(object sender, EventArgs e)
        {
            if (TimePeriod_Click != null)
            {
                // Casts sender to TimePeriodControl, so this may only be attached to period
                // events, as UpdateTimePeriods does.
                TimePeriod_Click(this, new DayTypeTimePeriodClickEventArgs((TimePeriodControl) sender));
            }
        }

        // Handles the time period TimeChangeMouse event
        protected virtual void OnTimePeriodTimeChangeMouse(object sender, TimeChangeMouseEventArgs e)
        {
            if (TimePeriod_TimeChangeMouse != null)
            {
                TimePeriod_TimeChangeMouse(sender, e);
            }
        }

        // Handles the time period TimeChangeKeyboard event
        protected virtual void OnTimePeriodTimeChangeKeyboard(object sender, TimeChangeKeyboardEventArgs e)
        {
            if (TimePeriod_TimeChangeKeyboard != null)
            {
                TimePeriod_TimeChangeKeyboard(sender, e);
            }
        }

        // Invoke the event TimePeriod_StateChange
        protected virtual void OnTimePeriodStateChange(StateChangeEventArgs e)
        {
            if (TimePeriod_StateChange != null)
            {
                // Unlike the mouse and keyboard time events, this one is re-raised with this
                // control as sender.
                TimePeriod_StateChange(this, e);
            }
        }

        // Invoke new time period event
        protected virtual void OnNewTimePeriod(DayTypeNewTimePeriodEventArgs e)
        {
            if (NewTimePeriod != null)
            {
                NewTimePeriod(this, e);
            }
        }

        // Invoke the event no new time period
        protected virtual void OnNewTimePeriodUnselect(System.EventArgs e)
        {
            if (NewTimePeriodUnselect != null)
            {
                NewTimePeriodUnselect(this, e);
            }
        }

        // Handles the time period state change event
        private void StateChangeHandler(object sender, StateChangeEventArgs e)
        {
            OnTimePeriodStateChange(e);
        }

        // Handles the time period click event
        private void TimePeriodClickHandler(object sender, EventArgs e)
        {
            OnTimePeriodClick(sender, e);
        }

        // Handles the OnKeyUp events for the time period
        private void TimePeriodKeyUpHandler(object sender, KeyEventArgs e)
        {
            if (TimePeriod_KeyUp != null)
            {
                TimePeriod_KeyUp(sender, e);
            }
        }

        // Handles the OnMouseDown events for the time period
        private void TimePeriodMouseDownHandler(object sender, MouseEventArgs e)
        {
            OnTimePeriodMouseDown(sender, e);
        }

        // Handles the OnMouseDown events for the time period
        protected virtual void OnTimePeriodMouseDown(object sender, MouseEventArgs e)
        {
            if(TimePeriod_MouseDown != null)
            {
                TimePeriod_MouseDown(sender, e);
            }
        }

        // Handles the time period get focus event
        private void TimePeriodGotFocusHandler(object sender, EventArgs e)
        {
            OnTimePeriodGotFocus(sender, e);
        }

        // Handles the time period get focus event with user intent
        private void TimePeriodGotFocusClickHandler(object sender, EventArgs e)
        {
            // IMouseDown is true only while a press recorded by MouseDownHandler is active, so
            // focus gained during that press is not reported as a click-focus.
            if (IMouseDown == false)
            {
                OnTimePeriodGotFocusClick(sender, e);
            }
        }

        // Handle utility function and raise TimePeriod_GotFocus event
        protected virtual void OnTimePeriodGotFocus(object sender, EventArgs e)
        {
            if (TimePeriod_GotFocus != null)
            {
                TimePeriod_GotFocus(sender, new EventArgs());
            }
        }

        protected virtual void OnTimePeriodGotFocusClick(object sender, EventArgs e)
        {
            if (TimePeriod_GotFocusClick != null)
            {
                TimePeriod_GotFocusClick(this, new DayTypeTimePeriodClickEventArgs((TimePeriodControl) sender)); 
            }
        }

        // Handles the OnMouseDown events for the time ruler
        private void IRulerMouseDownHandler(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        // Handles the OnMouseUp events for the time ruler
        private void IRulerMouseUpHandler(object sender, MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        // Handles the OnMouseDown events for the title label
        private void ITitleMouseDownHandler(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        // Handles the OnMouseUp events for the title label
        private void ITitleMouseUpHandler(object sender, MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        // Invoke the OnClick event
        protected virtual void OnClick(object sender, EventArgs e)
        {
            // Click is held back while INewCreated is set, so a press that created a period by
            // dragging is not also reported as a click on the day.
            if (Click != null && INewCreated == false)
            {
                Click(sender, e);
            }
        }

        // Handles the event when the main control is being clicked
        public  void MouseDownHandler(MouseEventArgs e)
        {
            // Starts a gesture: records the press position and arms MouseMoveHandler. INewCreated
            // is cleared so that the next drag may create a new period.
            IMouseDownPos = e.X;
            IMouseDown = true;
            INewCreated = false;
        }

        // Handles the event when the mouse button is released
        public void MouseUpHandler(MouseEventArgs e)
        {
            IMouseDown = false;
            INewCreated = false;
            // Clearing MouseDownProperty on every slot makes SetTime refuse further changes until
            // a new press sets it again.
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                ITimePeriods[x].MouseDownProperty = false;
            }
        }

        public  void CancelMouseMove()
        {
            // Stops MouseMoveHandler on this control and also on every control that passes this
            // one as its source_dtc. INewCreated is left as it is.
            IMouseDown = false;
        }

        // Handles the event when the control is clicked and we want to move it
        public  bool MouseMoveHandler(MouseEventArgs e, DayTypeControl source_dtc, ref bool NewTime, ref bool Canceled)
        {
            // Returns INewCreated, that is, whether this control holds a period created by the
            // current drag. The caller keeps NewTime for the whole gesture so the unselect event
            // and the limit message each occur once. Canceled reports a TimeChange veto or a
            // source control that is no longer pressed.
            if (IMouseDown)
            {
                // Creation starts only once the pointer is more than one grid step away from the
                // press, lies strictly inside the grid, and nothing has been created yet in this
                // gesture.
                if ((e.X - IMouseDownPos > (int) IGridStepSize  ||
                    IMouseDownPos - e.X > (int) IGridStepSize) &&
                    !INewCreated  && e.X < GridEndPos && e.X > GridStartPos)
                {
                    DayTypeTimeChangeEventArgs DtcEarg = new DayTypeTimeChangeEventArgs();
                    OnTimeChange(DtcEarg);
                    // source_dtc may be another DayTypeControl; its private IMouseDown is readable
                    // because it is the same class, and a false value there aborts creation here.
                    if (DtcEarg.Cancel || source_dtc.IMouseDown == false)
                    {
                        Canceled = true;
                        return false;
                    }
                    for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                    {
                        // Takes the first free slot, provided the press point is not inside a
                        // visible period. With width 0, NotInConflict fails only when
                        // IMouseDownPos lies in [Left, Right) of another period.
                        if ((!ITimePeriods[x].Visible) &&
                            NotInConflict(ITimePeriods[x], IMouseDownPos, 0))
                        {
                            DayTypeNewTimePeriodEventArgs DntpEarg = new DayTypeNewTimePeriodEventArgs(ITimePeriods[x], e);
                            OnNewTimePeriod(DntpEarg);
                            if(!NewTime)
                            {
                                OnNewTimePeriodUnselect(new System.EventArgs());
                                NewTime = true;
                            }
                            // A handler that leaves State at 0 refuses the slot. It stays hidden
                            // and INewCreated stays false. NewTime was already set just above, so
                            // the block below shows no message but clears IMouseDown, which ends
                            // the drag.
                            if (DntpEarg.State == 0)
                            {
                                break;
                            }
                            // Snaps the pointer to the half-hour cell under it, then to the grid
                            // step. For example, e.X 170 gives (50 / 12) * 12 = 48, so Left
                            // becomes 168 when the step divides 48. GridDeltaAlign also snaps the
                            // slot's old Left, which is overwritten here anyway.
                            ITimePeriods[x].Left = GridDeltaAlign(((e.X - GridStartPos)/GridHalfHourWidth)*GridHalfHourWidth, ITimePeriods[x]) + GridStartPos;
                            // Sets the width to one cell and the mode to Stop, so the moves that
                            // follow drag the new period's end.
                            SetCommonProperties(ITimePeriods[x]);
                            ITimePeriods[x].Selected = true;
                            ITimePeriods[x].State = DntpEarg.State;
                            ITimePeriods[x].Visible = true;
                            ITimePeriods[x].MouseDownProperty = true;
                            TimePeriod_NewRef = ITimePeriods[x];
                            INewCreated = true;
                            break;
                        }
                    }
                    // No slot was taken, either because every slot is visible or because the press
                    // lies inside a period. The message from Common.GetString, formatted with the
                    // slot count, is shown once per gesture, and the drag ends.
                    if (!INewCreated)
                    {
                        if(!NewTime)
                        {
                            MessageBox.Show(String.Format(Common.GetString(304), IMaxNoOfTimePeriods));
                            NewTime = true;
                        }
                        IMouseDown = false;
                    }
                }
                if (INewCreated == true)
                {
                    // Every move, including the one that created it, resizes the new period. X is
                    // made relative to its Left, which TimeChangeHandler treats as the new width
                    // in Stop mode. The period is both source and target, and TestMode is false,
                    // so the change applies at once.
                    TimeChangeMouseEventArgs TcmEarg = new TimeChangeMouseEventArgs(new MouseEventArgs(MouseButtons.None, 0, e.X - TimePeriod_NewRef.Left, e.Y, 0), TimePeriod_NewRef.TimeChangeMode);
                    TimeChangeHandler(TimePeriod_NewRef, TimePeriod_NewRef, ref TcmEarg, false); // No arguments are changed
                    if (source_dtc == this)
                    {
                        // Only the control where the drag started shows the tooltip.
                        Common.ShowToolTip(TimePeriod_NewRef, IToolTip);
                    }
                    Refresh();
                }
            }
            return INewCreated;
        }

        // Moves the selected upper - direction coded into most significant bit
        // left-right direction is coded into next bit
        private bool TimeChangeHandler(TimePeriodControl SourceTimePeriodControl, TimePeriodControl TimePeriodControl, ref TimeChangeMouseEventArgs e, bool TestMode)
        {
            // Turns the pointer X into a grid-aligned delta according to the mode and lets SetTime
            // apply it, returning SetTime's result. In Start and Stop modes the aligned X itself
            // is the delta, and the helpers write clamped values back as e.X = delta. In move mode
            // the delta is X minus the source's MouseDownPos.
            int delta;
            bool retvalue = true;
            switch (TimePeriodControl.TimeChangeMode)
            {
                    // Handle edge conditions
                case Common.TimeChangeType.Start:
                    delta = GridDeltaAlign(e.X, SourceTimePeriodControl);
                    // The start was dragged to or past the end. The delta becomes the width minus
                    // one step, leaving one step of width, and both periods switch to Stop so
                    // further motion drives the end. For width 48 and step s, the start moves
                    // right by 48 - s.
                    if (delta >= TimePeriodControl.Width)
                    {
                        delta = TimePeriodControl.Width - (int) GridStepSize;
                        retvalue = SetTime(TimePeriodControl, ref delta, SourceTimePeriodControl, ref e, TimePeriodControl.TimeChangeMode, TestMode);
                        TimePeriodControl.TimeChangeMode = Common.TimeChangeType.Stop;
                        SourceTimePeriodControl.TimeChangeMode = Common.TimeChangeType.Stop;
                    }
                    else
                    {
                        retvalue = SetTime(TimePeriodControl, ref delta, SourceTimePeriodControl, ref e, TimePeriodControl.TimeChangeMode, TestMode);
                    }
                    break;
                case Common.TimeChangeType.Stop:
                    delta = GridDeltaAlign(e.X, SourceTimePeriodControl);
                    // The end was dragged to or before the start. The width is held at one step,
                    // and both periods switch to Start so the drag carries on with the left edge.
                    if (delta < (int) GridStepSize)
                    {
                        delta = (int) GridStepSize; // Set to same as GridStepSize
                        retvalue = SetTime(TimePeriodControl, ref delta, SourceTimePeriodControl, ref e, TimePeriodControl.TimeChangeMode, TestMode);
                        TimePeriodControl.TimeChangeMode=Common.TimeChangeType.Start;
                        SourceTimePeriodControl.TimeChangeMode = Common.TimeChangeType.Start;
                    }
                    else
                    {
                        retvalue = SetTime(TimePeriodControl, ref delta, SourceTimePeriodControl, ref e, TimePeriodControl.TimeChangeMode, TestMode);
                    }
                    break;
                default:
                    // In move mode the source's Left is snapped by GridDeltaAlign before SetTime
                    // shifts the whole period.
                    delta = GridDeltaAlign(e.X-SourceTimePeriodControl.MouseDownPos, SourceTimePeriodControl);
                    retvalue = SetTime(TimePeriodControl, ref delta, SourceTimePeriodControl, ref e, TimePeriodControl.TimeChangeMode, TestMode);
                    break;
            }
            return retvalue;
        }

        // Check no time bar overlaps others
        private bool TimeMoveAlignWithAdjacent(TimePeriodControl tpc, ref int delta, TimePeriodControl SourceTimePeriodControl, ref TimeChangeMouseEventArgs e)
        {
            // Builds FreeAreas as blocks of occupied space that tpc cannot enter. Visible periods
            // other than tpc are merged while the gap before the next one is narrower than
            // tpc.Width. A block begins at GridStartPos when the first gap is too narrow. The walk
            // expects ITP to come out of the comparer in left-to-right order.
            int a, b;
            TimePeriodControl TempTpc;
            ArrayList FreeAreas = new ArrayList();
            TimePeriodControl[] ITP = (TimePeriodControl[]) ITimePeriods.Clone();
            Array.Sort(ITP, new TimePeriodComparer(false));
            a = GridStartPos;
            b = a;

            for (int x = 0; x <= ITP.GetUpperBound(0); x++)
            {
                // tpc is excluded by comparing edges, not by reference, so any other period that
                // shares its Left or its Right is skipped too.
                if (ITP[x].Left != tpc.Left && ITP[x].Right != tpc.Right && ITP[x].Visible)
                {
                    // Example with tpc width 24: a period [144,168) follows a gap of 24 and starts
                    // a block. The next one at [180,240) follows a gap of 12, so b grows to 240,
                    // and [144,240) becomes one block that tpc cannot drop into.
                    if ((ITP[x].Left - b) >= tpc.Width) // Free area is positiv and larger than width
                    {
                        if (a != b)
                        {
                            TempTpc = new TimePeriodControl();
                            TempTpc.Left = a;
                            TempTpc.Width = b - a;
                            FreeAreas.Add(TempTpc);
                        }
                        a = ITP[x].Left;
                        b = ITP[x].Right;
                    }
                    else
                    {
                        b = ITP[x].Right;
                    }
                }
            }

            if (a != b)
            {
                // A tail gap narrower than tpc extends the last block to GridEndPos.
                if ((GridEndPos - b) < tpc.Width)
                {
                    b = GridEndPos;
                }
                TempTpc = new TimePeriodControl();
                TempTpc.Left = a;
                TempTpc.Width = b - a;
                FreeAreas.Add(TempTpc);
            }

            // Stop movement to the border of the control
            if (tpc.Left + delta < GridStartPos)
            {
                // Edge clamps change delta and e.X together, keeping X equal to MouseDownPos plus
                // delta so the pointer offset matches the clamped move.
                delta = GridStartPos - tpc.Left;
                e.X = delta + SourceTimePeriodControl.MouseDownPos;
            }
            if (tpc.Right + delta > GridEndPos)
            {
                delta = GridEndPos - tpc.Right;
                e.X = delta + SourceTimePeriodControl.MouseDownPos;
            }

            for (int x = 0; x <= FreeAreas.Count-1; x++)
            {
                TempTpc = (TimePeriodControl)FreeAreas[x];
                // Moving right into a block puts tpc's right edge against the block's left edge;
                // moving left into a block puts its left edge against the block's right edge.
                if ((tpc.Right + delta > TempTpc.Left) && (tpc.Right + delta <= TempTpc.Right) &&
                    e.TimeChangeMode == Common.TimeChangeType.MoveRight)
                {
                    delta = TempTpc.Left - tpc.Right;
                    e.X = delta + SourceTimePeriodControl.MouseDownPos;
                }
                if ((tpc.Left + delta < TempTpc.Right) && (tpc.Left + delta >= TempTpc.Left) &&
                    e.TimeChangeMode == Common.TimeChangeType.MoveLeft)
                {
                    delta = TempTpc.Right - tpc.Left;
                    e.X = delta + SourceTimePeriodControl.MouseDownPos;
                }
                // Any overlap left after snapping rejects the move: tpc covering a block, sitting
                // inside one, or straddling either edge.
                if ((tpc.Left + delta <= TempTpc.Left && tpc.Right + delta >= TempTpc.Right) ||
                    (tpc.Left + delta >= TempTpc.Left && tpc.Right + delta <= TempTpc.Right) ||
                    (tpc.Right + delta > TempTpc.Left && tpc.Right + delta <= TempTpc.Right) ||
                    (tpc.Left + delta < TempTpc.Right && tpc.Left + delta >= TempTpc.Left))
                {
                    return false;
                }
            }
            return true;
        }

        // Check no time bar overlaps others
        private bool TimeStopChangeAlignWithAdjacent(TimePeriodControl tpc, ref int delta, ref TimeChangeMouseEventArgs e)
        {
            // delta is the new width here. The end is clamped to GridEndPos, then to the Left of
            // any visible period that starts after tpc.Left and would be crossed. Covering a whole
            // period rejects. Example: tpc Left 168, another Left 216, delta 72; 240 > 216, so
            // delta becomes 48.
            if (tpc.Left + delta > GridEndPos)
            {
                delta = GridEndPos - tpc.Left;
                e.X = delta;
            }
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x] != tpc && ITimePeriods[x].Visible)
                {
                    if ((tpc.Left + delta > ITimePeriods[x].Left) && (tpc.Left < ITimePeriods[x].Left))
                    {
                        delta = ITimePeriods[x].Left - tpc.Left;
                        e.X = delta;
                    }
                    else if (tpc.Left <= ITimePeriods[x].Left && tpc.Left + delta >= ITimePeriods[x].Right)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Check no time bar overlaps others
        private bool TimeStartChangeAlignWithAdjacent(TimePeriodControl tpc, ref int delta, ref TimeChangeMouseEventArgs e)
        {
            // delta shifts the left edge while the right edge stays put. It is clamped to
            // GridStartPos, then to the Right of a period ending at or before tpc.Left when the
            // new edge would cross it. Example: tpc Left 240, another Right 216, delta -48; 192 <
            // 216, so delta becomes -24.
            if (tpc.Left + delta < GridStartPos)
            {
                delta = GridStartPos - tpc.Left;
                e.X = delta;
            }
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x] != tpc && ITimePeriods[x].Visible)
                {
                    if ((tpc.Left + delta < ITimePeriods[x].Right) && (tpc.Left >= ITimePeriods[x].Right))
                    {
                        delta = ITimePeriods[x].Right - tpc.Left;
                        e.X = delta;
                    }
                    else if (tpc.Left + delta <= ITimePeriods[x].Left && tpc.Left >= ITimePeriods[x].Right)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Timer mode is Left, Right or Move the time bar
        private bool SetTime(TimePeriodControl tpc, ref int delta, TimePeriodControl SourceTimePeriodControl, ref TimeChangeMouseEventArgs e, Common.TimeChangeType mode, bool TestMode)
        {
            // Applies a delta in one mode. It raises TimeChange (a veto returns false), requires
            // the source's MouseDownProperty, and returns false for a zero delta. The mode's
            // helper clamps delta and e.X by ref; n is the new Left and dtmp the new width.
            bool status = true;
            int n, dtmp;

            DayTypeTimeChangeEventArgs DtcEarg = new DayTypeTimeChangeEventArgs();
            OnTimeChange(DtcEarg);
            // The keyboard path sets MouseDownProperty on its sender just so this check passes.
            if (DtcEarg.Cancel || !SourceTimePeriodControl.MouseDownProperty)
            {
                return false;
            }
            if (delta == 0)
            {
                return false;
            }
            switch (mode)
            {
                // Example: Left 168, width 48, delta -24 give n 144 and dtmp 72, so Start becomes
                // GetTime(144) = "01:00" and End becomes GetTime(216) = "04:00".
                case Common.TimeChangeType.Start:
                    status = TimeStartChangeAlignWithAdjacent(tpc, ref delta, ref e);
                    n = tpc.Left + delta;
                    dtmp = tpc.Width - delta;
                    break;
                case Common.TimeChangeType.Stop:
                    status = TimeStopChangeAlignWithAdjacent(tpc, ref delta, ref e);
                    n = tpc.Left;
                    dtmp = delta;
                    break;
                default:
                    // A move keeps the width and shifts only the left edge.
                    status = TimeMoveAlignWithAdjacent(tpc, ref delta, SourceTimePeriodControl, ref e);
                    n = tpc.Left + delta;
                    dtmp = tpc.Width;
                    break;
            }

            // In test mode nothing is written, but the helpers have still adjusted delta and e,
            // and GridDeltaAlign may already have snapped the source's Left.
            if (status && !TestMode)
            {
                tpc.Start = GetTime(n);
                tpc.End = GetTime(n + dtmp);
                tpc.SetNewBounds();
                // Re-sorting after every applied change keeps the array order and TabIndex in line
                // with the periods' new positions.
                SortTimePeriodsAndTabIndex();
            }
            return status;
        }

        // Public events
        public void ClickHandler(object sender, EventArgs e)
        {
            OnClick(this, e);
        }

        // Set selected time by using mouse handler
        public bool SetNewTimeForSelectedPeriodsMouse(object sender, ref TimeChangeMouseEventArgs e, bool TestMode)
        {
            // Applies one pointer gesture to every selected period in comparer order, with the
            // flag true for MoveRight and Stop. Each change is applied before the next period is
            // checked, so the order decides which period meets an obstacle first. Processing stops
            // at the first refusal, and periods already changed keep their new times.
            TimePeriodControl TPB = (TimePeriodControl) sender;
            TimePeriodControl[] ITP = (TimePeriodControl[]) ITimePeriods.Clone();
            Array.Sort(ITP, new TimePeriodComparer(((e.TimeChangeMode == Common.TimeChangeType.MoveRight) || (e.TimeChangeMode == Common.TimeChangeType.Stop))));
            for (int x = 0; x <= ITP.GetUpperBound(0); x++)
            {
                if (ITP[x].Selected)
                {
                    // Every selected period takes the sender's mode and they all share e, so an X
                    // clamped for one period is what the next one sees.
                    ITP[x].TimeChangeMode = e.TimeChangeMode;
                    if (!TimeChangeHandler(TPB, ITP[x], ref e, TestMode))
                    {
                        return false;
                    }
                }
            }
            // Repaints the bar 1 pixel inside OnPaint's frame (574 by 13) with the background
            // color, covering whatever moved periods left behind.
            Rectangle r = new Rectangle(GridStartPos + 1, IRuler.Bottom + 1, GridHalfHourWidth * 48 - 2, TimePeriodHeight - 2);
            if(!TestMode)
            {
                ITitle.Refresh();
                using (Graphics g = CreateGraphics()) using (SolidBrush b = new SolidBrush(ITimeBarColor)) g.FillRectangle(b, r);
            }
            return true;
        }

        // Set selected time by using keyboard handler
        public bool SetNewTimeForSelectedPeriodsKeyboard(object sender, ref TimeChangeKeyboardEventArgs e, Common.TimeChangeType TimeChangeType, bool TestMode)
        {
            // Works like the mouse version, but the delta comes from e.Delta, passed by ref to
            // every selected period, so a clamp applied to one shrinks the step for those that
            // follow. MouseDownProperty is set on the sender so SetTime's press check passes, and
            // it is cleared again at the end.
            TimePeriodControl TPB = (TimePeriodControl) sender;
            TimePeriodControl[] ITP = (TimePeriodControl[]) ITimePeriods.Clone();
            // The comparer flag is true only for the Right key.
            Array.Sort(ITP, new TimePeriodComparer((e.KeyData == Keys.Right)));
            // A placeholder pointer argument for SetTime's helpers; the X values they write into
            // it are not used afterwards.
            TimeChangeMouseEventArgs TcmEarg = new TimeChangeMouseEventArgs(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), TimeChangeType);
            TPB.MouseDownProperty = true;
            for (int x = 0; x <= ITP.GetUpperBound(0); x++)
            {
                if (ITP[x].Selected)
                {
                    if (!SetTime(ITP[x], ref e.Delta, TPB, ref TcmEarg, TimeChangeType, TestMode))
                    {
                        return false;
                    }
                }
            }
            TPB.MouseDownProperty = false;
            Rectangle r = new Rectangle(GridStartPos + 1, IRuler.Bottom + 1, GridHalfHourWidth * 48 - 2, TimePeriodHeight - 2);
            if(!TestMode)
            {
                ITitle.Refresh();
                using (Graphics g = CreateGraphics()) using (SolidBrush b = new SolidBrush(ITimeBarColor)) g.FillRectangle(b, r);
            }
            return true;
        }

        // Sets a new start and end time for all selected periods
        public bool SetNewTimeForSelectedPeriods(string Start, string End, bool TestMode)
        {
            // A scratch control supplies the Left and Width that the Start and End strings give.
            // Every selected period is checked first and only then written, so one conflict leaves
            // all periods unchanged.
            TimePeriodControl All = new TimePeriodControl();
            All.Start = Start;
            All.End = End;
            for (int x=0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].Selected && !NotInConflict(ITimePeriods[x], All.Left, All.Width))
                {
                    return false;
                }
            }
            for (int x=0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                // Periods changed here are not re-sorted, unlike those changed through SetTime.
                if (ITimePeriods[x].Selected && !TestMode)
                {
                    ITimePeriods[x].Start = Start;
                    ITimePeriods[x].End = End;
                    ITimePeriods[x].SetNewBounds();
                }
            }
            return true;
        }

        // Makes a new timp period from a specified start, end, and state
        public bool MakeNewTimePeriod(string Start, string End, int State, ref bool NewTime,  bool TestMode)
        {
            // Fills the first free slot with Start, End and State, then selects and focuses it.
            // The checks run in order: TimeChange veto, disabled day (message once per NewTime),
            // overlap with visible periods (message every time), and a free slot being left
            // (message once per NewTime). TestMode reports the outcome without changing any slot.
            TimePeriodControl test = new TimePeriodControl();
            test.Start = Start;
            test.End = End;
            DayTypeTimeChangeEventArgs DtcEarg = new DayTypeTimeChangeEventArgs();
            OnTimeChange(DtcEarg);
            if (DtcEarg.Cancel)
            {
                return false;
            }
            if (!IEnabled)
            {
                if(!NewTime)
                {
                    MessageBox.Show(Common.GetString(305));
                    NewTime = true;
                }
                return false;
            }
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                // The overlap test runs through a free slot because NotInConflict skips the slot
                // it is given, and free slots are hidden anyway. With no free slot the test is
                // skipped and the limit message follows.
                if (!ITimePeriods[x].Visible && !NotInConflict(ITimePeriods[x], test.Left, test.Width))
                {
                    MessageBox.Show(Common.GetString(306));
                    return false;
                }
            }
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (!ITimePeriods[x].Visible)
                {
                    if (!TestMode)
                    {
                        // SetCommonProperties runs before the times are assigned, so the slot
                        // takes its top position and Stop mode as a freshly created period would.
                        SetCommonProperties(ITimePeriods[x]);
                        ITimePeriods[x].Start = Start;
                        ITimePeriods[x].End = End;
                        ITimePeriods[x].State = State;
                        ITimePeriods[x].Visible = true;
                        ITimePeriods[x].Selected = true;
                        ITimePeriods[x].Focus();
                    }
                    return true;
                }
            }
            if(!NewTime)
            {
                MessageBox.Show(String.Format(Common.GetString(304), IMaxNoOfTimePeriods));
                NewTime = true;
            }
            return false;
        }

        public void UnSelectAllTimePeriods()
        {
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].Selected)
                {
                    ITimePeriods[x].Selected = false;
                }
            }
        }

        public bool HasSelected()
        {
            bool HasSelected = false;
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].Selected)
                {
                    HasSelected = true;
                    break;
                }
            }
            return HasSelected;
        }

        /// <summary>
        /// Returns the first selected slot in array order, which after any SetTime call is the
        /// comparer's order, or null when nothing is selected.
        /// </summary>
        public TimePeriodControl GetFirstSelected()
        {
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].Selected)
                {
                    return ITimePeriods[x];
                }
            }
            return null;
        }

        // Selects all blocks between the last currently selected time segment and the most rightmost mouse clicked time segment
        public void SelectTimePeriods(TimePeriodControl tpc, bool ShiftSelect)
        {
            // With ShiftSelect, the first and last selected periods in array order give
            // LeftmostPos and RightmostPos; both default to tpc.Left when nothing is selected, so
            // no range is added. The clicked period and any with identical Start and End are
            // selected, then enabled periods strictly between tpc and the far selected end.
            // Without shift, only periods matching tpc's times stay selected.
            bool Leftmostselected = false;
            int LeftmostPos = tpc.Left;
            int RightmostPos = tpc.Left;
            if (ShiftSelect)
            {
                for(int x=0; x<=ITimePeriods.GetUpperBound(0);x++)
                {
                    if(ITimePeriods[x].Selected)
                    {
                        if(Leftmostselected==false)
                        {
                            LeftmostPos = ITimePeriods[x].Left;
                            Leftmostselected = true;
                        }
                        // Keeps the Left of the last selected slot in array order, which is the
                        // rightmost one only when the array is ordered by position.
                        RightmostPos = ITimePeriods[x].Left;
                    }
                }
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    if (ITimePeriods[x].Start == tpc.Start &&
                        ITimePeriods[x].End == tpc.End &&
                        ITimePeriods[x].Enabled)
                    {
                        ITimePeriods[x].Selected = true;
                    }
                }
                // RightmostPos is tested first, so when selections exist on both sides of tpc only
                // the range to its right is filled.
                if (RightmostPos > tpc.Left)
                {
                    for (int x = ITimePeriods.GetUpperBound(0); x >= 0; x--)
                    {
                        if ((ITimePeriods[x].Left > tpc.Left) &&
                            (ITimePeriods[x].Left < RightmostPos) &&
                            ITimePeriods[x].Enabled)
                        {
                            ITimePeriods[x].Selected = true;
                        }
                    }
                }
                else if (LeftmostPos < tpc.Left)
                {
                    for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                    {
                        if ((ITimePeriods[x].Left < tpc.Left) &&
                            (ITimePeriods[x].Left > LeftmostPos) &&
                            ITimePeriods[x].Enabled)
                        {
                            ITimePeriods[x].Selected = true;
                        }
                    }
                }
            }
            else
            {
                // Every slot with tpc's exact times that is enabled becomes selected, and all
                // others lose their selection, including disabled matches.
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    if (ITimePeriods[x].Start == tpc.Start &&
                        ITimePeriods[x].End == tpc.End &&
                        ITimePeriods[x].Enabled)
                    {
                        ITimePeriods[x].Selected = true;
                    }
                    else
                    {
                        if (ITimePeriods[x].Selected)
                        {
                            ITimePeriods[x].Selected = false;
                        }
                    }
                }
            }
        }

        // Focus a created time bar
        public void FocusLastCreatedTimePeriod()
        {
            // TimePeriod_NewRef is set only where INewCreated becomes true, so the guard keeps an
            // unset reference from being focused.
            if(INewCreated)
            {
                TimePeriod_NewRef.Focus();
            }
        }

        // Put focus in a selected timebar
        public bool FocusFirstTimePeriod()
        {
            // Focuses the first selected slot in array order and reports whether one was found.
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if(ITimePeriods[x].Selected)
                {
                    ITimePeriods[x].Focus();
                    return true;
                }
            }
            return false;
        }

        public ArrayList GetSelected()
        {
            ArrayList SelectedPeriods = new ArrayList();
            // Keeps array order, which follows the comparer after any SetTime change.
            for(int x=0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if(ITimePeriods[x].Selected)
                {
                    SelectedPeriods.Add(ITimePeriods[x]);
                }
            }
            return SelectedPeriods;
        }

        // Resets the state of all TimePeriods
        public void ClearTimePeriods()
        {
            // Only State is reset; visibility, selection and times are untouched, so the periods
            // stay on the bar. Zero is the value MouseMoveHandler treats as a refusal from
            // NewTimePeriod handlers.
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].State != 0)
                {
                    ITimePeriods[x].State = 0;
                }
            }
        }

        // Number of time periods of the current day type control
        public int NumberOfTimePeriods()
        {
            // Counts the visible slots, that is the periods in use, not the slot capacity.
            int NumberOfTimePeriods = 0;
            for(int x=0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x].Visible)
                {
                    NumberOfTimePeriods++;
                }
            }
            return NumberOfTimePeriods;
        }

        // Sets the common layout properties of a timebar
        private void SetCommonProperties(TimePeriodControl TPB)
        {
            // Top matches OnResize's placement, the width is one half-hour cell, and Stop mode
            // makes a fresh period's first drag move its end.
            TPB.Top = IRuler.Bottom + 1; // Let the GridStep overlap
            TPB.Width = GridHalfHourWidth;
            TPB.Height = TimePeriodHeight - 2;
            TPB.TimeChangeMode = Common.TimeChangeType.Stop;
        }

        // Aligns a DeltaX in a grid to match the ruler steps set in IGridStepSize
        private int GridDeltaAlign(int DeltaX, TimePeriodControl TPB)
        {
            // As a side effect, also snaps TPB's own Left down to the grid: with a 2-pixel step,
            // Left 125 has offset 5 and becomes 124. The return value relies on integer division,
            // which truncates toward zero, so with a 2-pixel step 7 gives 6 and -7 gives -6.
            if (TPB != null)
            {
                int TPBLeft = TPB.Left - GridStartPos;
                if (TPBLeft % (int) IGridStepSize > 0)
                {
                    TPB.Left = (TPBLeft / (int) IGridStepSize)*(int) IGridStepSize + GridStartPos;
                }
            }
            return (DeltaX / (int) IGridStepSize) * (int) IGridStepSize;
        }

        // Sorts start and end of the timeperiods
        private void SortTimePeriodsAndTabIndex()
        {
            // Array order and TabIndex both follow the comparer, so keyboard focus order matches
            // the sorted slots.
            Array.Sort(ITimePeriods, new TimePeriodComparer(false));
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                ITimePeriods[x].TabIndex = x;
            }
        }

        // Overlapping indicator
        private bool NotInConflict(TimePeriodControl tpb, int left, int width)
        {
            // Returns false when [left, left + width) overlaps any other visible period. With
            // another period at [200,250): left 180 and width 30 overlap, left 250 does not, and
            // left 240 does. A width of 0 conflicts only when left lies inside another period.
            bool retval = true;
            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                if (ITimePeriods[x] != tpb && ITimePeriods[x].Visible)
                {
                    if (left < ITimePeriods[x].Left) // Beyond left border
                    {
                        if ((left + width) > ITimePeriods[x].Left)
                        {
                            retval = false;
                        }
                    }
                    else if (left < ITimePeriods[x].Right) // Beyond right border
                    {
                        retval = false;
                    }
                }
            }
            return retval;
        }

        // Returns a string representation of the clock time based on a pixel position
        private string GetTime(int StartPos)
        {
            // Example: 150 gives delta 30, hour 1 and minutes 60 * 6 / 24 = 15, so "01:15".
            // Minutes truncate, so 121 gives "00:02". At 696 the hour is 24, equal to
            // GridHourWidth, and with 0 minutes Common.EndOfDay is returned instead.
            int delta = StartPos - GridStartPos;
            int hour = delta / GridHourWidth;
            int min = 60 * (delta - GridHourWidth * hour) / GridHourWidth;
            if (hour == GridHourWidth && min == 0) return (Common.EndOfDay);
            return (String.Format("{0:00}:{1:00}", hour, min));
        }

        // Draws the rulerbar which devides clock hours into halfhour bars
        private Bitmap MakeRulerBitmap(Color Color)
        {
            // Draws 48 ticks at x = 0, 12, ..., 564 on a 576 by 10 bitmap. Even ticks (whole
            // hours) run from y 3 to 9, and odd ticks (half hours) run from y 6 to 9. Pixels not
            // set keep the new bitmap's initial value.
            Bitmap Map = new Bitmap(GridHalfHourWidth * 48, RulerHeight);
            for (int x = 0; x < 48; x ++)
            {
                if (x % 2 == 0)
                {
                    for (int y = 3; y < RulerHeight; y++)
                    {
                        Map.SetPixel(x * GridHalfHourWidth, y, Color);
                    }
                }
                else
                {
                    for (int y = 6; y < RulerHeight; y++)
                    {
                        Map.SetPixel(x * GridHalfHourWidth, y, Color);
                    }
                }
            }
            return Map;
        }

        // Resets TimePeriods
        private void UpdateTimePeriods()
        {
            // Resizes the slot pool to IMaxNoOfTimePeriods, keeping existing slots up to the new
            // length. Every child that is not a slot, the title or the ruler is removed and
            // disposed, which drops slots cut off by shrinking. Each empty entry then gets a fresh
            // hidden TimePeriodControl wired to this control's handlers and added as a child; with
            // an unchanged count all slots are kept.
            ArrayList Remove = new ArrayList();
            if (ITimePeriods == null)
            {
                ITimePeriods = new TimePeriodControl[IMaxNoOfTimePeriods];
            }
            // Creates an array of the same element type with the new length; the copy below keeps
            // the first min(old, new) slots.
            TimePeriodControl[] NewArray = (TimePeriodControl[])Activator.CreateInstance(ITimePeriods.GetType(), new Object[] {IMaxNoOfTimePeriods});
            Array.Copy(ITimePeriods, NewArray, Math.Min(ITimePeriods.Length, NewArray.Length));
            ITimePeriods = NewArray;
            TimePeriods = new TimePeriods(ITimePeriods);
            // Children to drop are gathered first and removed in a second loop, because removing
            // from Controls while enumerating it would change the collection during the loop.
            foreach (Control C in Controls)
            {
                bool Keep = false;
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    if (ITimePeriods[x] == C || ITitle == C || IRuler == C)
                    {
                        Keep = true;
                    }
                }
                if (!Keep)
                {
                    Remove.Add(C);
                }
            }

            foreach (Control C in Remove)
            {
                Controls.Remove(C);
                C.Dispose();
            }

            for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
            {
                // Only empty entries get a new control, so slots kept from before retain their
                // handlers and state.
                if (ITimePeriods[x] == null) // Must be initialized when everything is set - no new time bar button
                {
                    ITimePeriods[x] = new TimePeriodControl();
                    SetCommonProperties(ITimePeriods[x]);
                    ITimePeriods[x].TimeChangeMouse += new TimeChangeMouseEventHandler(OnTimePeriodTimeChangeMouse);
                    ITimePeriods[x].TimeChangeKeyboard += new TimeChangeKeyboardEventHandler(OnTimePeriodTimeChangeKeyboard);
                    ITimePeriods[x].StateChange += new StateChangeEventHandler(StateChangeHandler);
                    ITimePeriods[x].Click += new EventHandler(TimePeriodClickHandler);
                    ITimePeriods[x].KeyUp += new KeyEventHandler(TimePeriodKeyUpHandler);
                    ITimePeriods[x].GotFocus += new EventHandler(TimePeriodGotFocusHandler);
                    ITimePeriods[x].GotFocusClick += new EventHandler(TimePeriodGotFocusClickHandler);
                    ITimePeriods[x].MouseDown += new MouseEventHandler(TimePeriodMouseDownHandler);
                    ITimePeriods[x].FrameColor = IFrameColor;
                    // A hidden slot counts as free for MouseMoveHandler, MakeNewTimePeriod and
                    // NumberOfTimePeriods.
                    ITimePeriods[x].Visible = false; // Shads a disabled bar being added to a day type control
                }
                // Kept slots are already children; this check stops them from being added twice.
                if (!Controls.Contains(ITimePeriods[x]))
                {
                    Controls.Add(ITimePeriods[x]);
                }
            }
        }

        // Key handler when the control gets focus
        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            // Space raises Click through OnClick, so it too is held back while INewCreated is set.
            if(e.KeyCode==Keys.Space)
            {
                OnClick(this, e);
            }
        }

        // Assigning constants
        public bool Selected
        {
            get
            {
                return ISelected;
            }
            set
            {
                ISelected = value;
                // A selected day shows its title in the system highlight colors.
                if (ISelected)
                {
                    ITitle.BackColor = SystemColors.Highlight;
                    ITitle.ForeColor = SystemColors.HighlightText;
                }
                else
                {
                    ITitle.BackColor = Color.Empty;
                    // Parent must be set when deselecting, since the title takes the parent's
                    // ForeColor.
                    ITitle.ForeColor = Parent.ForeColor;
                }
            }
        }

        public string Heading
        {
            get
            {
                return IHeading.Text;
            }
            set
            {
                IHeading.Text = value;
                // Assigning this size triggers OnResize, which sets the height to 50 for non-empty
                // text and to 25 for empty text and sets the width to 701.
                Size = new Size(GridEndPos, 45);
            }
        }

        public string Title
        {
            get
            {
                return ITitle.Text;
            }
            set
            {
                ITitle.Text = value;
            }
        }

        // Handles Enabled event and disables all timebars - buttons aswell... 
        public new bool Enabled
        {
            get
            {
                return IEnabled;
            }
            set
            {
                DayTypeEnabledChangeEventArgs DecEarg = new DayTypeEnabledChangeEventArgs();
                OnEnabledChange(DecEarg);
                // A veto and AllowDisable being false both leave everything unchanged. Setting the
                // current value again still rebuilds the ruler and clears every selection.
                if (!DecEarg.Cancel && IAllowDisable)
                {
                    IEnabled = value;
                    if (IEnabled == true)
                    {
                        IRuler.Image = MakeRulerBitmap(IFrameColor);
                    }
                    else
                    {
                        IRuler.Image = MakeRulerBitmap(IFrameDisabledColor);
                    }
                    // With an unchanged count this keeps all slots and only makes sure the pool
                    // and its children are in place before the loop.
                    UpdateTimePeriods();
                    for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                    {
                        // Every slot, free or used, takes the new value and loses its selection.
                        ITimePeriods[x].Enabled = value;
                        ITimePeriods[x].Selected = false;
                    }
                }
            }
        }

        public bool AllowDisable
        {
            get
            {
                return IAllowDisable;
            }
            set
            {
                IAllowDisable = value;
            }
        }

        public bool AllowGroup
        {
            get
            {
                return IAllowGroup;
            }
            set
            {
                IAllowGroup = value;
            }
        }

            // Organizes how many groups there are in the DayType control
        public int GroupNo
        {
            get
            {
                return IGroupNo;
            }
            set
            {
                IGroupNo = value;
                // Repaints so OnPaint runs with the new value.
                Refresh();
            }
        }

        [Category("Layout"), Description("Sets the number of time periods.")]
        public int MaxNoOfTimePeriods
        {
            get
            {
                return IMaxNoOfTimePeriods;
            }
            set
            {
                // Zero and negative values are ignored. A smaller value disposes the slots beyond
                // it, including visible periods.
                if (value > 0)
                {
                    IMaxNoOfTimePeriods = value;
                    UpdateTimePeriods();
                }
            }
        }

        public Common.GridStepType GridStepSize
        {
            get
            {
                return IGridStepSize;
            }
            set
            {
                // Used by the next alignment; existing periods are not re-snapped.
                IGridStepSize = value;
            }
        }

        public bool ShowArrow
        {
            get
            {
                return IShowArrow;
            }
            set
            {
                // The setter does not repaint; OnPaint reads the value on the next repaint.
                IShowArrow = value;
            }
        }

        // Color defining
        public Color TimeBarColor
        {
            get
            {
                return ITimeBarColor;
            }
            set
            {
                // Read by OnPaint and by the repaint after grouped changes; the setter itself does
                // not repaint.
                ITimeBarColor = value;
            }
        }

        public Color FrameColor
        {
            get
            {
                return IFrameColor;
            }
            set
            {
                // The ruler is rebuilt in the enabled or disabled color as IEnabled dictates, and
                // every slot, free or used, receives the new frame color.
                IFrameColor = value;
                if (IEnabled == true)
                {
                    IRuler.Image = MakeRulerBitmap(IFrameColor);
                }
                else
                {
                    IRuler.Image = MakeRulerBitmap(IFrameDisabledColor);
                }
                IRuler.Refresh();
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    ITimePeriods[x].FrameColor = IFrameColor;
                }
            }
        }

        public Color FrameDisabledColor
        {
            get
            {
                return IFrameDisabledColor;
            }
            set
            {
                // The ruler is rebuilt in whichever color matches IEnabled, and every slot
                // receives the new disabled color.
                IFrameDisabledColor = value;
                if (IEnabled == true)
                {
                    IRuler.Image = MakeRulerBitmap(IFrameColor);
                }
                else
                {
                    IRuler.Image = MakeRulerBitmap(IFrameDisabledColor);
                }
                for (int x = 0; x <= ITimePeriods.GetUpperBound(0); x++)
                {
                    ITimePeriods[x].FrameDisabledColor = IFrameDisabledColor;
                }
            }
        }

        public StringAlignment TitleAlignment
        {
            get
            {
                return ITitle.Alignment;
            }
            set
            {
                ITitle.Alignment = value;
            }
        }

        // Set a ToolTip for this control
        public string ToolTip
        {
            set
            {
                // Sets the text on both this control and its title; the property has no getter.
                IToolTip.SetToolTip(this, value);
                ITitle.ToolTip = value;
            }
        }
    }
}
