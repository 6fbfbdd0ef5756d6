/*
 * Hosts a time-schedule editor as a Windows Forms control: a scrolling column of DayTypeControl
 * rows, one per day plan, sits above a strip with start and end time boxes, a row of state buttons
 * and calendar, apply and undo buttons. Mouse, keyboard, focus and time-period events from the
 * rows all run through handlers here, which keep selection consistent across rows, including rows
 * that share a GroupNo, and then refresh the time boxes through UpdatePeriod and the state buttons
 * through UpdateStateSelections. Grouping, time-box entry, state assignment and row time changes
 * first raise ScheduleChange, and a subscriber that sets Cancel stops the change. Shared fields
 * such as FocusLock, the range anchor IShiftKeyDownDTC and IPreferedState tie the handlers
 * together, and UpdateStates has to run before UpdateDayTypes because each row's bar color is read
 * from state button 0.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace TimeChannelViewer {
    public class TimeScheduleControl : Control {
        #region Constants
        /// <summary>
        /// Height of Panel_Controls, the strip under the rows; OnResize subtracts it from the
        /// control's height when it sizes the rows' group box above the strip.
        /// </summary>
        private const int TopGroupBoxesHeight = 80;
        /// <summary>
        /// Spacing in pixels shared by the outer margin, the gap between state buttons and the
        /// vertical spacing inside Panel_Controls.
        /// </summary>
        private const int IMargin = 10;
        #endregion

        #region Private Member Variables
        /// <summary>
        /// Default row titles, filled from Common.GetString(100 + i) for i from 0 to 8; rows past
        /// index 8 get no title from here, because UpdateDayTypes and UpdateLanguage both check the
        /// upper bound first.
        /// </summary>
        private string[] Defaults_DayTypeTitle = new string[9];
        /// <summary>
        /// Default state button captions from Common.GetString(200 + i); when there are more than
        /// four states, the extra buttons get no caption from here.
        /// </summary>
        private string[] Defaults_StateTitle = new string[4];
        /// <summary>
        /// Default back colors for state buttons 0 to 3. Button 0's color also becomes every row's
        /// TimeBarColor in UpdateDayTypes, and buttons past index 3 keep their own default back
        /// color.
        /// </summary>
        private readonly Color[] Defaults_StateColor = new Color[] { Color.White, Color.FromArgb(128, 192, 128), Color.FromArgb(128, 128, 255), Color.FromArgb(255, 128, 128) };

        /// <summary>
        /// Scrolling panel that holds the DayTypeControl rows inside GroupBox_DayTypePanel; after
        /// each UpdateDayTypes its children are exactly the entries of IDayTypes.
        /// </summary>
        private Panel Panel_DayTypes;
        /// <summary>
        /// Lower strip with the time boxes, state buttons and action buttons; each resize moves it
        /// under the rows' group box.
        /// </summary>
        private PanelControl Panel_Controls = new PanelControl();
        private GroupBoxControl IDivider;
        private GroupBoxControl GroupBox_DayTypePanel;

        /// <summary>
        /// Index of the state that new time periods get, and the button shown checked when nothing
        /// is selected. Clicking any state button other than 0 makes that button's index the
        /// preferred state.
        /// </summary>
        private int IPreferedState = 1;
        /// <summary>
        /// The day-type menu is refilled on every ShowPopUpMenu call, while the time-period menu
        /// keeps the fixed Delete and Edit items added in the constructor.
        /// </summary>
        private ContextMenu IDayTypeContextMenu = new ContextMenu();
        private ContextMenu ITimePeriodContextMenu = new ContextMenu();
        private MenuItem IMenuGroup;
        private MenuItem IMenuUnGroup;
        private MenuItem IMenuEnable;
        private MenuItem IMenuDisable;
        private MenuItem IMenuNewTimePeriod;
        private MenuItem IMenuDelete;
        private MenuItem IMenuEdit;
        /// <summary>
        /// Null until the constructor's UpdateDayTypes runs, and from then on its length is
        /// NoOfDayPlans. Most handlers index it without a null check, so none of them may run
        /// before construction has finished.
        /// </summary>
        private DayTypeControl[] IDayTypes = null;
        /// <summary>
        /// Rebuilt by UpdateStates. Index 0 is the button that the Delete key and the Delete menu
        /// item are routed to, and the StateTitle, StateColor and StateToolTip accessors are
        /// recreated around each new array.
        /// </summary>
        private StateCheckBoxControl[] IStates = null;
        private Label[] ITimeLabels = new Label[24];
        private Label IPeriod = new Label();
        private TextBox IStart = new TextBox();
        private TextBox IEnd = new TextBox();
        private Button ICalendar = new Button();
        private Button IApply = new Button();
        private Button IUndo = new Button();
        private NavigationButtonControl IPrevious;
        private NavigationButtonControl INext;
        private System.Windows.Forms.ToolTip IToolTip = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// The arrow icons for the navigation buttons and the calendar icon are read from this
        /// assembly's embedded resources when the control is created.
        /// </summary>
        private Icon IIconLeft = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TimeChannelViewer.icons.ArrowLeft.ico"));
        private Icon IIconRight = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TimeChannelViewer.icons.ArrowRight.ico"));
        private Icon ICalendarIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TimeChannelViewer.icons.HolidayCalendar.ico"));

        /// <summary>
        /// Only stores the flag; the arrow buttons are added to Controls when ShowNavigationButtons
        /// is set to true.
        /// </summary>
        private bool IShowNavigationButtons;
        /// <summary>
        /// Both flags are read by ShowPopUpMenu each time the day-type menu is built, so a change
        /// applies to the next menu with no other step.
        /// </summary>
        private bool IShowDisableDayPlan = true;
        private bool IShowGroupDayPlan = true;
        /// <summary>
        /// Anchor row for Shift range selection. A plain click, a right-click, Up or Down without
        /// Shift, and Tab all set it, and DayType_SelectRange reads it.
        /// </summary>
        private DayTypeControl IShiftKeyDownDTC;
        /// <summary>
        /// The row or period that most recently got focus; State_ClickHandler focuses it again
        /// after changing states, so keyboard focus goes back to where the user was.
        /// </summary>
        private Control ILastFocusedControl;

        private Icon IIcon;
        private Font IFont = new Font("Microsoft Sans Serif", 8);
        /// <summary>
        /// Starting counts are 7 rows, 4 periods per row and 2 state buttons; they change through
        /// NoOfDayPlans, MaxNoOfTimePeriods and NoOfStates.
        /// </summary>
        private int INoOfDayTypes = 7;
        private int IMaxNoOfTimePeriods = 4;
        private int INoOfStates = 2;
        private Color IFrameColor = Common.DefaultFrameColor;
        private Color IDayTypeFrameDisabledColor = Common.DefaultDayTypeFrameDisabledColor;
        private StringAlignment IDayTypeTitleAlignment = StringAlignment.Far;
        /// <summary>
        /// Grid step that the GridStepSize property passes to the existing rows and that arrow keys
        /// use as the size of one step when moving or resizing a period.
        /// </summary>
        private Common.GridStepType IGridStepSize = Common.GridStepType.FiveMinutes;

        /// <summary>
        /// While this is true, DayType_GotFocusHandler neither clears the period selection nor
        /// reselects rows. It is set around the focus changes caused by a right-click and by state
        /// assignment, so those changes keep the current selection.
        /// </summary>
        private bool FocusLock = false;
        /// <summary>
        /// Backing field for TabPageRef; Title reads and writes this page's text, so it must be set
        /// before Title is used.
        /// </summary>
        private TabPage ITabPageRef = null;
        #endregion

        #region Public Member Variables
        /// <summary>
        /// Public accessors that UpdateDayTypes and UpdateStates create around the current arrays.
        /// They are replaced whenever the row or button count changes, so a reference taken earlier
        /// is no longer the one this control uses.
        /// </summary>
        public DayTypes DayTypes;
        public StateTitle StateTitle;
        public StateColor StateColor;
        public StateToolTip StateToolTip;
        #endregion

        #region Construction
        public TimeScheduleControl() {
            // Tab skips the control itself and goes to its rows, boxes and buttons.
            TabStop = false;
            // Day types controls
            for (int i = 0; i <= Defaults_DayTypeTitle.GetUpperBound(0); i++) {
                // Titles are loaded here so that UpdateDayTypes has them when it creates the rows;
                // UpdateLanguage loads them again later.
                Defaults_DayTypeTitle[i] = Common.GetString(100 + i);
            }
            for (int i = 0; i <= Defaults_StateTitle.GetUpperBound(0); i++) {
                Defaults_StateTitle[i] = Common.GetString(200 + i);
            }
            GroupBox_DayTypePanel = new GroupBoxControl();

            IDivider = new GroupBoxControl();
            // A group box one pixel high serves as a horizontal rule between the time boxes and
            // the buttons; OnResize sets its width.
            IDivider.Height = 1;

            // The previous and next buttons are built here but are added to Controls only when
            // ShowNavigationButtons is set to true.
            IPrevious = new NavigationButtonControl();
            IPrevious.Icon = IIconLeft;
            IPrevious.Left = IMargin;
            IPrevious.Top = IMargin;
            IPrevious.Width = 30;
            IPrevious.Height = 20;
            IPrevious.Font = IFont;
            IPrevious.Click += new EventHandler(NavigatePrevious_ClickHandler);

            INext = new NavigationButtonControl();
            INext.Icon = IIconRight;
            // The next button sits 5 pixels right of the previous one and copies its size, so
            // changing IPrevious here moves and resizes both.
            INext.Left = IPrevious.Right + 5;
            INext.Top = IPrevious.Top;
            INext.Width = IPrevious.Width;
            INext.Height = IPrevious.Height;
            INext.Font = IFont;
            INext.Click += new EventHandler(NavigateNext_ClickHandler);

            for (int i = 0; i <= ITimeLabels.GetUpperBound(0); i++) {
                ITimeLabels[i] = new Label();
                // Formats hour i of a fixed day with the current culture's short time pattern "t".
                // The full text becomes the tooltip and the label keeps only the first two
                // characters, so with an HH:mm pattern hour 9 gives the tooltip 09:00 and the
                // label 09.
                ITimeLabels[i].Text = DateTime.Parse("2005-01-01 " + string.Format("{0:00}", i) + ":00:00").ToString("t");
                IToolTip.SetToolTip(ITimeLabels[i], ITimeLabels[i].Text);
                ITimeLabels[i].Text = ITimeLabels[i].Text.Substring(0, 2);
                ITimeLabels[i].Font = IFont;
                ITimeLabels[i].AutoSize = true;
                // Each label starts 135 pixels in, plus i grid hours, less 7 pixels; the 135
                // offset and DayTypeControl.GridHourWidth tie the header to the rows' grid, so
                // changing either one shifts the labels against the rows.
                ITimeLabels[i].Left = 135 + i * DayTypeControl.GridHourWidth - 7;
                ITimeLabels[i].Top = 20;
                Controls.Add(ITimeLabels[i]);
            }

            GroupBox_DayTypePanel.Left = IMargin;
            // Starts just under the hour labels; OnResize recomputes its height from the control's
            // height.
            GroupBox_DayTypePanel.Top = ITimeLabels[0].Bottom;
            GroupBox_DayTypePanel.Height = 280;
            GroupBox_DayTypePanel.Width = 736;
            Controls.Add(GroupBox_DayTypePanel);

            Panel_DayTypes = new System.Windows.Forms.Panel();
            // Two pixels narrower than the group box and offset by one, so the box's one-pixel
            // frame stays visible around the scrolling area.
            Panel_DayTypes.Width = 734;
            Panel_DayTypes.Left = 1;
            Panel_DayTypes.Top = 1;
            Panel_DayTypes.AutoScroll = true;
            GroupBox_DayTypePanel.Controls.Add(Panel_DayTypes);

            Panel_Controls.Left = IMargin;
            // Only a starting position; once the control is sized, OnResize moves the strip below
            // the group box.
            Panel_Controls.Top = Panel_DayTypes.Bottom;
            Panel_Controls.Height = TopGroupBoxesHeight;
            Panel_Controls.Width = 736;
            // The strip takes the 16 by 16 image of the calendar icon as its own icon, drawn left
            // of the calendar button.
            Panel_Controls.Icon = new Icon(this.ICalendarIcon, 16, 16);
            Panel_Controls.IconVisible = true;
            Controls.Add(Panel_Controls);

            // Menu items start with empty text, and UpdateLanguage sets their captions at the end
            // of the constructor.
            IMenuGroup = new MenuItem("", new EventHandler(Command_GroupHandler));
            IMenuUnGroup = new MenuItem("", new EventHandler(Command_UnGroupHandler));
            IMenuEnable = new MenuItem("", new EventHandler(Command_EnableHandler));
            IMenuDisable = new MenuItem("", new EventHandler(Command_DisableHandler));
            IMenuNewTimePeriod = new MenuItem("", new EventHandler(Command_NewTimePeriodHandler));
            IMenuDelete = new MenuItem("", new EventHandler(Command_DeleteHandler));
            IMenuEdit = new MenuItem("", new EventHandler(Command_EditHandler));

            // The time-period menu holds only Delete and Edit, while ShowPopUpMenu assembles the
            // day-type menu each time it is used.
            ITimePeriodContextMenu.MenuItems.Add(IMenuDelete);
            ITimePeriodContextMenu.MenuItems.Add(IMenuEdit);

            IPeriod.Top = 12;
            IPeriod.Width = 40;
            Panel_Controls.Controls.Add(IPeriod);
            IStart.Top = IMargin;
            IStart.Left = IPeriod.Right + 5;
            IStart.Width = 60;
            IStart.TextAlign = HorizontalAlignment.Center;
            // Both boxes share one KeyPress handler, which tells them apart by sender; the sender
            // decides whether start or end is adjusted when the entered times conflict.
            IStart.KeyPress += new KeyPressEventHandler(Command_SetTime_KeyPressHandler);
            Panel_Controls.Controls.Add(IStart);
            IEnd.Top = IMargin;
            IEnd.Left = IStart.Right + 5;
            IEnd.Width = 60;
            IEnd.TextAlign = HorizontalAlignment.Center;
            IEnd.KeyPress += new KeyPressEventHandler(Command_SetTime_KeyPressHandler);
            Panel_Controls.Controls.Add(IEnd);

            IDivider.Top = IStart.Bottom + IMargin;
            Panel_Controls.Controls.Add(IDivider);

            // The strip's icon is drawn at the left edge on the same line as the calendar, apply
            // and undo buttons, each IMargin below the divider.
            Panel_Controls.IconLocation = new Point(0, IDivider.Bottom + IMargin);

            ICalendar.Top = IDivider.Bottom + IMargin;
            ICalendar.Width = 120;
            ICalendar.Left = 15 + 10;
            ICalendar.FlatStyle = FlatStyle.System;
            ICalendar.Font = IFont;
            ICalendar.Click += new EventHandler(Calendar_ClickHandler);
            Panel_Controls.Controls.Add(ICalendar);

            IApply.Top = IDivider.Bottom + IMargin;
            IApply.Left = 525;
            IApply.Width = 100;
            IApply.FlatStyle = FlatStyle.System;
            IApply.Font = IFont;
            IApply.Click += new EventHandler(Apply_ClickHandler);
            Panel_Controls.Controls.Add(IApply);

            IUndo.Top = IDivider.Bottom + IMargin;
            IUndo.Left = IApply.Right + IMargin;
            IUndo.Width = 100;
            IUndo.FlatStyle = FlatStyle.System;
            IUndo.Font = IFont;
            IUndo.Click += new EventHandler(Undo_ClickHandler);
            Panel_Controls.Controls.Add(IUndo);

            // State buttons
            UpdateStates();

            // DayTypes panel definition
            UpdateDayTypes();

            // Runs last because it writes captions into both the state buttons and the rows, which
            // the two calls above create; UpdateStates must come before UpdateDayTypes because
            // rows take their TimeBarColor from state button 0.
            UpdateLanguage();
        }
        #endregion

        #region OnEvents
        protected override void OnResize(EventArgs e) {
            // The rows' box fills the height left above the fixed strip, less 5 pixels; for
            // example, a 400-pixel control with the box at top 33 gives 400 - 80 - 33 - 5 = 282.
            GroupBox_DayTypePanel.Height = Height - Panel_Controls.Height - GroupBox_DayTypePanel.Top - 5;
            // The inner scrolling panel keeps one pixel clear inside the box frame.
            Panel_DayTypes.Height = GroupBox_DayTypePanel.Height - 2;
            Panel_Controls.Top = GroupBox_DayTypePanel.Bottom;
            IDivider.Width = 736;
        }

        protected virtual void OnStateChange(StateChangeEventArgs e) {
            // A state index past the last button is refused: Cancel is set and the method returns
            // before subscribers see the event or a color is assigned.
            if (e.State > IStates.GetUpperBound(0)) {
                e.Cancel = true;
                return;
            }
            if (StateChange != null) {
                StateChange(this, e);
            }
            // The color is looked up after the subscribers have run, so it follows e.State as it
            // stands when the StateChange handlers return.
            e.Color = this.StateColor[e.State];
        }

        protected virtual void OnCalendarClick(EventArgs e) {
            if (CalendarClick != null) CalendarClick(this, e);
        }

        protected virtual void OnApplyClick(EventArgs e) {
            if (ApplyClick != null) ApplyClick(this, e);
        }

        protected virtual void OnUndoClick(EventArgs e) {
            if (UndoClick != null) UndoClick(this, e);
        }

        protected virtual void OnNavigateNextClick(EventArgs e) {
            // A row is reselected and the control redrawn only when navigation has a subscriber;
            // with none, the arrow buttons, Page Up and Page Down have no effect.
            if (NavigateNextClick != null) {
                NavigateNextClick(this, e);
                SelectADayType();
                Refresh();
            }
        }

        protected virtual void OnNavigatePreviousClick(EventArgs e) {
            if (NavigatePreviousClick != null) {
                NavigatePreviousClick(this, e);
                SelectADayType();
                Refresh();
            }
        }

        /// <summary>
        /// OnIconChanged
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnIconChanged(EventArgs e) {
            if (IconChanged != null) IconChanged(this, e);
        }

        /// <summary>
        /// OnEnabledChange
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnEnabledChange(TimeScheduleEnabledChangeEventArgs e) {
            if (DayPlanEnabledChange != null) DayPlanEnabledChange(this, e);
        }

        /// <summary>
        /// OnEnabledChanged
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnEnabledChanged(TimeScheduleEnabledChangedEventArgs e) {
            if (DayPlanEnabledChanged != null) DayPlanEnabledChanged(this, e);
        }

        /// <summary>
        /// OnScheduleChange
        /// </summary>
        /// <param name="e"></param>
        protected void OnScheduleChange(TimeScheduleChangeEventArgs e) {
            if (ScheduleChange != null) ScheduleChange(this, e);
        }
        #endregion

        #region OnCommands
        /// <summary>
        /// ProcessCmdKey
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Page Down (Keys.Next) and Page Up (Keys.Prior) act as the next and previous buttons
            // anywhere inside the control. Only the bare keys match, so with Shift or Control held
            // they go to the base handling.
            switch (keyData) {
                case Keys.Next:
                    OnNavigateNextClick(new EventArgs());
                    return true;
                case Keys.Prior:
                    OnNavigatePreviousClick(new EventArgs());
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Command_GroupHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_GroupHandler(object sender, EventArgs e) {
            // Collects the group numbers already used by any row before a new one is chosen; 0
            // means ungrouped and is not stored.
            Hashtable ht = new Hashtable();
            TimeScheduleChangeEventArgs ev = new TimeScheduleChangeEventArgs();
            // A ScheduleChange subscriber can cancel grouping before any GroupNo changes.
            OnScheduleChange(ev);
            if (!ev.Cancel) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo != 0 && !ht.Contains(IDayTypes[i].GroupNo)) {
                        ht.Add(IDayTypes[i].GroupNo, 0);
                    }
                }

                // Picks the smallest number from 1 to 1000 that is not in use and gives it to
                // every selected row; with groups 1 and 3 in use, the selected rows get 2. If all
                // 1000 numbers are taken, no row changes.
                for (int i = 1; i <= 1000; i++) {
                    if (!ht.Contains(i)) {
                        for (int j = 0; j <= IDayTypes.GetUpperBound(0); j++) {
                            if (IDayTypes[j].Selected) {
                                IDayTypes[j].GroupNo = i;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Command_UnGroupHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_UnGroupHandler(object sender, EventArgs e) {
            TimeScheduleChangeEventArgs ev = new TimeScheduleChangeEventArgs();
            OnScheduleChange(ev);
            if (!ev.Cancel) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].Selected) {
                        // GroupNo 0 is the ungrouped value that every group-aware handler in this
                        // class tests for.
                        IDayTypes[i].GroupNo = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Command_EnableHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_EnableHandler(object sender, EventArgs e) {
            // Indices of the selected rows, passed to both the cancelable DayPlanEnabledChange and
            // the DayPlanEnabledChanged that follows; with rows 0 and 2 selected the list is [0,
            // 2].
            ArrayList al = new ArrayList();
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (IDayTypes[i].Selected) al.Add(i);
            }
            TimeScheduleEnabledChangeEventArgs ev = new TimeScheduleEnabledChangeEventArgs(al, true);
            // Raised before any row changes so that subscribers can cancel; DayPlanEnabledChanged
            // is raised only after the rows have been enabled and redrawn.
            OnEnabledChange(ev);
            if (!ev.Cancel) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].Selected) {
                        IDayTypes[i].Enabled = true;
                        IDayTypes[i].Refresh();
                    }
                }
                TimeScheduleEnabledChangedEventArgs ev2 = new TimeScheduleEnabledChangedEventArgs(al);
                OnEnabledChanged(ev2);
            }
        }

        /// <summary>
        /// Command_DisableHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_DisableHandler(object sender, EventArgs e) {
            // Same flow as Command_EnableHandler with false: the cancelable notice comes first,
            // then the rows are disabled and redrawn, then the after-event is raised with the same
            // index list.
            ArrayList al = new ArrayList();
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (IDayTypes[i].Selected) al.Add(i);
            }
            TimeScheduleEnabledChangeEventArgs ev = new TimeScheduleEnabledChangeEventArgs(al, false);
            OnEnabledChange(ev);
            if (!ev.Cancel) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].Selected) {
                        IDayTypes[i].Enabled = false;
                        IDayTypes[i].Refresh();
                    }
                }
                TimeScheduleEnabledChangedEventArgs ev2 = new TimeScheduleEnabledChangedEventArgs(al);
                OnEnabledChanged(ev2);
            }
        }

        /// <summary>
        /// Command_NewTimePeriodHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_NewTimePeriodHandler(object sender, EventArgs e) {
            // Clearing the period selection sends the next Enter in the time boxes to the create
            // branch of Command_SetTime_ClickHandler instead of the branch that moves selected
            // periods.
            UnselectAllTimePeriods();
            IStart.Focus();
        }

        /// <summary>
        /// Command_DeleteHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_DeleteHandler(object sender, EventArgs e) {
            // Delete goes through state button 0, so it takes the same confirmation,
            // ScheduleChange and refocus steps as clicking that button.
            State_ClickHandler(IStates[0], new EventArgs());
        }

        /// <summary>
        /// Command_EditHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_EditHandler(object sender, EventArgs e) {
            // Edit keeps the current period selection, so times typed and confirmed with Enter
            // move the selected periods.
            IStart.Focus();
        }

        /// <summary>
        /// Command_SetTime_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_SetTime_ClickHandler(object sender, EventArgs e) {
            bool errorOccured = true;
            ArrayList al = new ArrayList();
            try {
                TimePeriodTime start;
                TimePeriodTime end;

                // Both texts are parsed first; a parse failure, or any other exception in this
                // method, ends in the catch and shows the message from Common.GetString(303).
                start = new TimePeriodTime(IStart.Text);
                start.IsStart();
                end = new TimePeriodTime(IEnd.Text);
                end.IsEnd();

                // Because parsing runs first, this early return is reached only if TimePeriodTime
                // accepted both empty texts.
                if (IStart.Text == "" && IEnd.Text == "") {
                    // Special case to clear Start and End time textboxes
                    return;
                }

                // Times are compared as minutes since midnight, and the box that was just
                // confirmed wins. Entering start 10:00 while end is 09:00 (600 > 540) copies start
                // into end and calls AddMinutes(60) on end. Entering end 09:00 under a 10:00 start
                // copies end into start and calls AddMinutes(-60). Any other sender leaves both
                // times as typed.
                if (start.Hour * 60 + start.Minute > end.Hour * 60 + end.Minute) {
                    // Start time is after end time
                    if (sender == IStart) {
                        end.Hour = start.Hour; end.Minute = start.Minute; end.AddMinutes(60);
                    } else if (sender == IEnd) {
                        start.Hour = end.Hour; start.Minute = end.Minute; start.AddMinutes(-60);
                    }
                } else if ((end.Hour * 60 + end.Minute) - (start.Hour * 60 + start.Minute) < 5) {
                    // Time period is shorter than 5 minutes
                    if (sender == IStart) {
                        // A period shorter than 5 minutes is widened the same way with 5 instead
                        // of 60; start 08:00 with end 08:03, confirmed in the start box, copies
                        // 08:00 into end and then calls AddMinutes(5).
                        end.Hour = start.Hour; end.Minute = start.Minute; end.AddMinutes(5);
                    } else if (sender == IEnd) {
                        start.Hour = end.Hour; start.Minute = end.Minute; start.AddMinutes(-5);
                    }
                }

                // If periods are selected, the entered times move them; otherwise a new period in
                // the preferred state is made in every selected row.
                if (HasSelected()) {
                    // Move existing selected TimePeriods
                    for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                        // Every row is called with true first. The first false result shows the
                        // message from Common.GetString(306) and returns, so the second loop,
                        // which passes false, runs only after every row has returned true.
                        if (!IDayTypes[i].SetNewTimeForSelectedPeriods(start.ToString(), end.ToString(), true)) {
                            MessageBox.Show(Common.GetString(306));
                            return;
                        }
                    }
                    for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                        IDayTypes[i].SetNewTimeForSelectedPeriods(start.ToString(), end.ToString(), false);
                    }
                } else {
                    // Make a new TimePeriod
                    for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                        // The selected rows are gathered once so that both passes below visit the
                        // same rows in the same order.
                        if (IDayTypes[i].Selected) al.Add(IDayTypes[i]);
                    }
                    errorOccured = false;
                    foreach (DayTypeControl dtc in al) {
                        // Same two-pass pattern: a false result in the true pass returns before
                        // the false pass starts, and a false result in the false pass stops the
                        // remaining rows.
                        if (!dtc.MakeNewTimePeriod(start.ToString(), end.ToString(), IPreferedState, ref errorOccured, true)) {
                            return;
                        }
                    }

                    foreach (DayTypeControl dtc in al) {
                        if (!dtc.MakeNewTimePeriod(start.ToString(), end.ToString(), IPreferedState, ref errorOccured, false)) {
                            break;
                        }
                    }
                }
            } catch {
                MessageBox.Show(Common.GetString(303));
            }
        }

        /// <summary>
        /// Command_SetTime_KeyPressHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_SetTime_KeyPressHandler(object sender, KeyPressEventArgs e) {
            // Enter applies the boxes only if ScheduleChange was not cancelled. Focus then goes to
            // the first period of the first row whose FocusFirstTimePeriod returns true, and
            // Handled keeps the key from reaching the text box.
            if (e.KeyChar == (char)Keys.Enter) {
                TimeScheduleChangeEventArgs ev = new TimeScheduleChangeEventArgs();
                OnScheduleChange(ev);
                if (!ev.Cancel) {
                    Command_SetTime_ClickHandler(sender, new EventArgs());
                    for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                        if (IDayTypes[i].FocusFirstTimePeriod()) break;
                    }
                    e.Handled = true;
                    return;
                }
            } else if (e.KeyChar == (char)Keys.Escape) {
                // Escape refills both boxes from the current selection and drops whatever was
                // typed.
                UpdatePeriod();
                return;
            }
        }
        #endregion

        #region Control
        /// <summary>
        /// Calendar_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Calendar_ClickHandler(object sender, EventArgs e) {
            OnCalendarClick(e);
        }

        /// <summary>
        /// Apply_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Apply_ClickHandler(object sender, EventArgs e) {
            OnApplyClick(e);
        }

        /// <summary>
        /// Undo_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Undo_ClickHandler(object sender, EventArgs e) {
            OnUndoClick(e);
        }

        private void NavigateNext_ClickHandler(object sender, System.EventArgs e) {
            OnNavigateNextClick(e);
        }

        private void NavigatePrevious_ClickHandler(object sender, System.EventArgs e) {
            OnNavigatePreviousClick(e);
        }
        #endregion

        #region DayTypes
        /// <summary>
        /// DayType_TimePeriod_TimeChangeMouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_TimeChangeMouseHandler(object sender, TimeChangeMouseEventArgs e) {
            // Check starts true and is ANDed with each row's result in the true pass, stopping at
            // the first row that returns false. Only when all rows return true are they called
            // again with false, after which the time boxes are refreshed.
            bool Check = true;
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                Check &= IDayTypes[i].SetNewTimeForSelectedPeriodsMouse(sender, ref e, true);
                if (!Check) break;
            }
            if (Check) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].SetNewTimeForSelectedPeriodsMouse(sender, ref e, false);
                }
                UpdatePeriod();
            }
        }

        /// <summary>
        /// DayType_TimePeriod_TimeChangeKeyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_TimeChangeKeyboardHandler(object sender, TimeChangeKeyboardEventArgs e) {
            TimePeriodControl tpc = null;
            Common.TimeChangeType type = Common.TimeChangeType.Move;
            bool Check = true;

            // Only the first selected period found, scanning rows from the top, supplies the width
            // that Shift+arrow resizing uses.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                tpc = IDayTypes[i].GetFirstSelected();
                if (tpc != null) break;
            }
            // With no selected period the key is ignored.
            if (tpc == null) return;

            switch (e.KeyData) {

                // Shift+Left sets Delta to the period's width minus one grid step, which is a new
                // width rather than an offset, with change type Stop; a width of 60 with a step
                // that casts to 5 gives 55.
                case Keys.Left | Keys.Shift:
                    e.Delta = tpc.Width - (int)GridStepSize;
                    type = Common.TimeChangeType.Stop;
                    break;

                case Keys.Right | Keys.Shift:
                    e.Delta = tpc.Width + (int)GridStepSize;
                    type = Common.TimeChangeType.Stop;
                    break;

                // Control with an arrow sets Delta to one step with type Start, and a plain arrow
                // sets it to one step with MoveLeft or MoveRight.
                case Keys.Left | Keys.Control:
                    e.Delta = -(int)GridStepSize;
                    type = Common.TimeChangeType.Start;
                    break;

                case Keys.Right | Keys.Control:
                    e.Delta = (int)GridStepSize;
                    type = Common.TimeChangeType.Start;
                    break;

                case Keys.Left:
                    e.Delta = -(int)GridStepSize;
                    type = Common.TimeChangeType.MoveLeft;
                    break;

                case Keys.Right:
                    e.Delta = (int)GridStepSize;
                    type = Common.TimeChangeType.MoveRight;
                    break;

                // Up, with or without modifiers, leaves Delta as it came in and the type at Move,
                // and so does any key not listed here.
                case Keys.Up:
                    break;

                case Keys.Up | Keys.Shift:
                    break;

                case Keys.Up | Keys.Control:
                    break;
            }

            // Same true-then-false pass over all rows as in the mouse handler, using the type
            // chosen above.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                Check &= IDayTypes[i].SetNewTimeForSelectedPeriodsKeyboard(sender, ref e, type, true);
                if (!Check) break;
            }
            if (Check) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].SetNewTimeForSelectedPeriodsKeyboard(sender, ref e, type, false);
                }
                UpdatePeriod();
            }
        }

        /// <summary>
        /// DayType_TimePeriod_StateChangeHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_StateChangeHandler(object sender, StateChangeEventArgs e) {
            this.OnStateChange(e);
        }

        /// <summary>
        /// DayType_TimePeriod_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_ClickHandler(object sender, DayTypeTimePeriodClickEventArgs e) {
            // sender is the row that raised the click; AnchorDtc starts as that row and is
            // replaced only in the ungrouped Shift case.
            DayTypeControl dtc = (DayTypeControl)sender;
            DayTypeControl AnchorDtc = (DayTypeControl)sender;
            TimePeriodControl tpc = e.TimePeriodControl;
            // Clicking a period clears row-level selection in every row before the period
            // selection is set.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].Selected = false;
            }
            switch (Control.ModifierKeys) {
                case Keys.None:
                    // A plain click checks the button of the clicked period's state and replaces
                    // the period selection: in a grouped row, every row of the group selects
                    // against the clicked period; otherwise only the clicked row does.
                    for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                        IStates[i].Checked = false;
                    }
                    if (tpc.State < IStates.GetUpperBound(0)) {
                        IStates[tpc.State].Checked = true;
                    }
                    if (dtc.GroupNo != 0) {
                        for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                            if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                                IDayTypes[i].SelectTimePeriods(tpc, false);
                            } else {
                                IDayTypes[i].UnSelectAllTimePeriods();
                            }
                        }
                    } else {
                        for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                            if (IDayTypes[i] != dtc) IDayTypes[i].UnSelectAllTimePeriods();
                        }
                        dtc.SelectTimePeriods(tpc, false);
                    }
                    break;
                // Shift in a grouped row adds the selection across the whole group. In an
                // ungrouped row the anchor is the first row from the top that has a selection, and
                // every row between the anchor and the clicked row selects too: anchor row 1 and
                // clicked row 4 select rows 1 to 4, and anchor 4 with clicked row 1 walks from 4
                // down to 1.
                case Keys.Shift:
                    if (dtc.GroupNo != 0) {
                        for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                            if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                                IDayTypes[i].SelectTimePeriods(tpc, true);
                            }
                        }
                    } else {
                        // When no row has a selection, the loop ends with the last row as the
                        // anchor.
                        for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                            AnchorDtc = IDayTypes[i];
                            if (AnchorDtc.HasSelected()) break;
                        }
                        if (Array.IndexOf(IDayTypes, AnchorDtc) > Array.IndexOf(IDayTypes, dtc)) {
                            for (int i = Array.IndexOf(IDayTypes, AnchorDtc); i >= Array.IndexOf(IDayTypes, dtc); i--) {
                                IDayTypes[i].SelectTimePeriods(tpc, true);
                            }
                        } else {
                            for (int i = Array.IndexOf(IDayTypes, AnchorDtc); i <= Array.IndexOf(IDayTypes, dtc); i++) {
                                IDayTypes[i].SelectTimePeriods(tpc, true);
                            }
                        }
                    }
                    break;

                // Control toggles only the clicked period, with no group expansion.
                case Keys.Control:
                    tpc.Selected = !tpc.Selected;
                    break;
            }
            // Both the time boxes and the state buttons are refreshed from the resulting
            // selection.
            UpdatePeriod();
            UpdateStateSelections();
        }

        /// <summary>
        /// DayType_TimePeriod_GotFocusHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_GotFocusHandler(object sender, System.EventArgs e) {
            this.ILastFocusedControl = (Control)sender;
        }

        /// <summary>
        /// DayType_TimePeriod_GotFocusClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// Call when user has walked instead of clicked a timeperiod to focus it
        /// </remarks>

        private void DayType_TimePeriod_GotFocusClickHandler(object sender, DayTypeTimePeriodClickEventArgs e) {
            // Gives the same selection as a plain click in DayType_TimePeriod_ClickHandler,
            // without looking at modifier keys.
            DayTypeControl dtc = (DayTypeControl)sender;
            TimePeriodControl tpc = e.TimePeriodControl;
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].Selected = false;
            }
            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                IStates[i].Checked = false;
            }
            if (tpc.State < IStates.GetUpperBound(0)) {
                IStates[tpc.State].Checked = true;
            }
            if (dtc.GroupNo != 0) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                        IDayTypes[i].SelectTimePeriods(tpc, false);
                    } else {
                        IDayTypes[i].UnSelectAllTimePeriods();
                    }
                }
            } else {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i] != dtc) IDayTypes[i].UnSelectAllTimePeriods();
                }
                dtc.SelectTimePeriods(tpc, false);
            }
            UpdatePeriod();
            UpdateStateSelections();
        }

        /// <summary>
        /// DayType_TimePeriod_KeyUpHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_KeyUpHandler(object sender, KeyEventArgs e) {
            // Apps opens the time-period menu at the mouse position, Escape clears the period
            // selection, and Delete goes through state button 0 like the Delete menu item.
            TimePeriodControl tpc = (TimePeriodControl)sender;
            switch (e.KeyCode) {
                case Keys.Apps:
                    ShowPopUpMenu(tpc);
                    break;
                case Keys.Escape:
                    UnselectAllTimePeriods();
                    break;
                case Keys.Delete:
                    State_ClickHandler(IStates[0], new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// DayType_TimePeriod_MouseDownHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimePeriod_MouseDownHandler(object sender, MouseEventArgs e) {
            TimePeriodControl tpc = (TimePeriodControl)sender;
            if (e.Button == MouseButtons.Right) {
                ShowPopUpMenu(tpc);
            }
        }

        /// <summary>
        /// DayType_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_ClickHandler(object sender, System.EventArgs e) {
            // Focus is set first, so DayType_GotFocusHandler can select the row unless Control is
            // held; the modifier switch below then decides the final selection.
            DayTypeControl dtc = (DayTypeControl)sender;
            dtc.Focus();
            switch (Control.ModifierKeys) {
                // A plain click selects the row and its group and makes the row the Shift anchor;
                // Shift selects from the anchor to the focused row; Control toggles this row
                // alone.
                case Keys.None:
                    DayType_ClickHandler_UpdateSelectedDayTypes(dtc);
                    IShiftKeyDownDTC = dtc;
                    break;
                case Keys.Shift:
                    DayType_SelectRange(dtc);
                    break;
                case Keys.Control:
                    dtc.Selected = !dtc.Selected;
                    break;
            }
            UpdatePeriod();
            UpdateStateSelections();
        }

        /// <summary>
        /// DayType_ClickHandler_UpdateSelectedDayTypes
        /// </summary>
        /// <param name="dtc"></param>
        private void DayType_ClickHandler_UpdateSelectedDayTypes(DayTypeControl dtc) {
            // For a grouped row, selects every row with the same GroupNo and deselects the rest;
            // an ungrouped row ends up as the only selected row.
            if (dtc.GroupNo != 0) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                        IDayTypes[i].Selected = true;
                    } else {
                        IDayTypes[i].Selected = false;
                    }
                }
            } else {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].Selected = false;
                }
                dtc.Selected = true;
            }
        }

        /// <summary>
        /// DayType_NewTimePeriodHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_NewTimePeriodHandler(object sender, DayTypeNewTimePeriodEventArgs e) {
            // A row asking for the state of a new period receives the preferred state through the
            // event args, and the state buttons are then resynced.
            e.State = IPreferedState;
            UpdateStateSelections();
        }

        /// <summary>
        /// DayType_NewTimePeriodUnselectHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_NewTimePeriodUnselectHandler(object sender, System.EventArgs e) {
            UnselectAllTimePeriods();
        }

        /// <summary>
        /// DayType_KeyUpHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_KeyUpHandler(object sender, KeyEventArgs e) {
            // Up and Down without Shift make this row the anchor, so a later Shift range starts
            // here; Tab always makes it the anchor.
            DayTypeControl dtc = (DayTypeControl)sender;
            switch (e.KeyCode) {
                case Keys.Apps:
                    ShowPopUpMenu(dtc);
                    break;
                case Keys.Escape:
                    UnselectAllTimePeriods();
                    break;
                case Keys.Delete:
                    State_ClickHandler(IStates[0], new EventArgs());
                    break;
                case Keys.Down:
                    if (Control.ModifierKeys != Keys.Shift) {
                        IShiftKeyDownDTC = dtc;
                    }
                    break;
                case Keys.Up:
                    if (Control.ModifierKeys != Keys.Shift) {
                        IShiftKeyDownDTC = dtc;
                    }
                    break;
                case Keys.Tab:
                    IShiftKeyDownDTC = dtc;
                    break;
            }
        }

        /// <summary>
        /// DayType_MouseDownHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_MouseDownHandler(object sender, MouseEventArgs e) {
            // Any press on a row first clears the period selection in every row.
            DayTypeControl dtc = (DayTypeControl)sender;

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].UnSelectAllTimePeriods();
            }
            if (e.Button == MouseButtons.Right) {
                // FocusLock keeps DayType_GotFocusHandler from resetting the selection when Focus
                // is called. A right-click on an already selected row keeps a multi-row selection
                // so the menu acts on all of it, while a right-click on an unselected row selects
                // that row and its group.
                FocusLock = true;
                dtc.Focus();
                if (!dtc.Selected) {
                    DayType_ClickHandler_UpdateSelectedDayTypes(dtc);
                }
                FocusLock = false;
                IShiftKeyDownDTC = dtc;
                UpdatePeriod();
                UpdateStateSelections();
                ShowPopUpMenu(dtc);
                return;
            }

            // A left press goes to every row of the group, so dragging out a period in one grouped
            // row does the same in all of them; an ungrouped row gets the press alone.
            dtc.Focus();
            if (dtc.GroupNo != 0) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                        IDayTypes[i].MouseDownHandler(e);
                    }
                }
            } else {
                dtc.MouseDownHandler(e);
            }
        }

        /// <summary>
        /// DayType_MouseUpHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_MouseUpHandler(object sender, MouseEventArgs e) {
            DayTypeControl dtc = (DayTypeControl)sender;
            // Focus moves to the period that the sender row created last, before the release is
            // passed to its group.
            dtc.FocusLastCreatedTimePeriod();
            if (dtc.GroupNo != 0) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                        IDayTypes[i].MouseUpHandler(e);
                    }
                }
            } else {
                dtc.MouseUpHandler(e);
            }
        }

        /// <summary>
        /// DayType_MouseMoveHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_MouseMoveHandler(object sender, MouseEventArgs e) {
            // BreakOut lets a row end the move at once. Proceed holds the result of the last
            // enabled row called, and only a true value clears row selection and refreshes the
            // time boxes.
            bool BreakOut = false;
            bool UnselectRest = false;
            bool Proceed = false;
            DayTypeControl dtc = (DayTypeControl)sender;
            if (dtc.GroupNo != 0) {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i].GroupNo == dtc.GroupNo) {
                        if (IDayTypes[i].Enabled) {
                            Proceed = IDayTypes[i].MouseMoveHandler(e, dtc, ref UnselectRest, ref BreakOut);
                            if (BreakOut) return;
                        }
                    }
                }
            } else {
                // Disabled rows ignore mouse moves, both inside a group and alone.
                if (dtc.Enabled) {
                    Proceed = dtc.MouseMoveHandler(e, dtc, ref UnselectRest, ref BreakOut);
                }
            }
            if (Proceed) {
                UnselectAllDayTypes();
                UpdatePeriod();
            }
        }

        /// <summary>
        /// DayType_GotFocusHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_GotFocusHandler(object sender, System.EventArgs e) {
            DayTypeControl dtc = (DayTypeControl)sender;
            // Recorded even under FocusLock, so State_ClickHandler can return focus here.
            this.ILastFocusedControl = (System.Windows.Forms.Control)sender;
            if (!FocusLock) {
                UnselectAllTimePeriods();
                // With Control held, the row selection is left for DayType_ClickHandler to toggle.
                if (Control.ModifierKeys != Keys.Control) {
                    DayType_ClickHandler_UpdateSelectedDayTypes(dtc);
                }
            }
        }

        /// <summary>
        /// DayType_LostFocusHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_LostFocusHandler(object sender, System.EventArgs e) {
            // When any row loses focus, pending mouse moves are cancelled in every row.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].CancelMouseMove();
            }
        }

        /// <summary>
        /// DayType_TimeChangeHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_TimeChangeHandler(object sender, DayTypeTimeChangeEventArgs e) {
            // A row's time change is cancelled whenever a ScheduleChange subscriber cancels.
            TimeScheduleChangeEventArgs ev = new TimeScheduleChangeEventArgs();
            OnScheduleChange(ev);
            e.Cancel = ev.Cancel;
        }

        /// <summary>
        /// DayType_SelectNext
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_SelectNext(object sender, System.EventArgs e) {
            DayTypeControl dtc = (DayTypeControl)sender;
            // Moves focus to the next tab stop among the panel's rows without wrapping past the
            // end. sender is the row being left, but DayType_SelectRange reads the newly focused
            // row, so Shift extends the range to that row.
            Panel_DayTypes.SelectNextControl(dtc, true, true, false, false);
            if (Control.ModifierKeys == Keys.Shift) {
                DayType_SelectRange(dtc);
            }
        }

        /// <summary>
        /// DayType_SelectPrevious
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayType_SelectPrevious(object sender, System.EventArgs e) {
            DayTypeControl dtc = (DayTypeControl)sender;
            Panel_DayTypes.SelectNextControl(dtc, false, true, false, false);
            if (Control.ModifierKeys == Keys.Shift) {
                DayType_SelectRange(dtc);
            }
        }

        /// <summary>
        /// DayType_SelectRange
        /// </summary>
        /// <param name="dtc"></param>
        private void DayType_SelectRange(DayTypeControl dtc) {
            int FocusedIndex, StartIndex;
            // When no anchor has been set yet, the given row is the anchor.
            if (IShiftKeyDownDTC == null) {
                StartIndex = Array.IndexOf(IDayTypes, dtc);
            } else {
                StartIndex = Array.IndexOf(IDayTypes, IShiftKeyDownDTC);
            }
            // If no row has focus, FocusedIndex ends at IDayTypes.Length, and the range then runs
            // from the anchor to the last row.
            FocusedIndex = 0;
            for (; FocusedIndex <= IDayTypes.GetUpperBound(0); FocusedIndex++) {
                if (IDayTypes[FocusedIndex].Focused) break;
            }
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                // Selects the inclusive range between the anchor and the focused row, in either
                // direction, and deselects every other row; anchor 2 with focus 5, or anchor 5
                // with focus 2, both select rows 2 to 5.
                if ((FocusedIndex > StartIndex && i >= StartIndex && i <= FocusedIndex) ||
                    (FocusedIndex < StartIndex && i <= StartIndex && i >= FocusedIndex) ||
                    (FocusedIndex == StartIndex && i == StartIndex)) {
                    IDayTypes[i].Selected = true;
                } else {
                    IDayTypes[i].Selected = false;
                }
            }
        }

        private void DayType_Resize(object sender, System.EventArgs e) {
            // Any row resize reflows every row, because each row's Top is the previous row's
            // Bottom.
            UpdateDayTypes();
        }
        #endregion

        #region Methods
        /// <summary>
        /// UpdateDayTypes
        /// </summary>
        private void UpdateDayTypes() {
            ArrayList al = new ArrayList();
            DayTypeControl[] NewIDayTypes;
            int Top = 5;

            if (IDayTypes == null) {
                IDayTypes = new DayTypeControl[this.INoOfDayTypes];
            }

            // Create new array
            Type ArrayType = IDayTypes.GetType();

            // Builds a new array of length NoOfDayPlans and copies the existing rows across by
            // index; growing keeps every row and adds null slots, and shrinking drops the rows at
            // the end.
            NewIDayTypes = (DayTypeControl[])Activator.CreateInstance(ArrayType, this.INoOfDayTypes);

            // Copy pointers
            Array.Copy(IDayTypes, NewIDayTypes, Math.Min(IDayTypes.Length, NewIDayTypes.Length));
            IDayTypes = NewIDayTypes;

            // Make new DayType's
            this.DayTypes = new DayTypes(IDayTypes);

            // Clear unused
            foreach (Control c in Panel_DayTypes.Controls) {
                // Panel children that are no longer in the array, such as rows dropped by
                // shrinking, are collected here and removed and disposed after the loop, so the
                // collection being walked does not change during the walk.
                bool found = false;
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (IDayTypes[i] == c) {
                        found = true;
                    }
                }
                if (!found) {
                    al.Add(c);
                }
            }

            // Delete all DayTypes not in this.IDayTypes pointer array
            foreach (Control c in al) {
                Panel_DayTypes.Controls.Remove(c);
                c.Dispose();
            }

            // The scroll position is reset so that Top and Bottom below are in unscrolled panel
            // coordinates.
            Panel_DayTypes.AutoScrollPosition = new Point(0, 0);
            {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    if (i > 0) {
                        // Rows are stacked with no gap, the first one 5 pixels down.
                        Top = IDayTypes[i - 1].Bottom;
                    }
                    // Only null slots get a new control and event wiring, so rows kept from before
                    // are not subscribed twice.
                    if (IDayTypes[i] == null) {
                        IDayTypes[i] = new DayTypeControl(IMaxNoOfTimePeriods);
                        if (i <= Defaults_DayTypeTitle.GetUpperBound(0)) {
                            IDayTypes[i].Title = Defaults_DayTypeTitle[i];
                        }
                        // Puts the arrow on today's row among the first seven, with row 0 for
                        // Monday: DayOfWeek is 0 on Sunday and 1 on Monday, so (i + 1) % 7 maps
                        // row 0 to 1 and row 6 to 0. Rows from index 7 on never get the arrow
                        // here.
                        IDayTypes[i].ShowArrow = (i < 7 && (i + 1) % 7 == (int)DateTime.Now.DayOfWeek);
                        IDayTypes[i].Left = 5;
                        IDayTypes[i].TimePeriod_TimeChangeMouse += new TimeChangeMouseEventHandler(DayType_TimePeriod_TimeChangeMouseHandler);
                        IDayTypes[i].TimePeriod_TimeChangeKeyboard += new TimeChangeKeyboardEventHandler(DayType_TimePeriod_TimeChangeKeyboardHandler);
                        IDayTypes[i].TimePeriod_StateChange += new StateChangeEventHandler(DayType_TimePeriod_StateChangeHandler);
                        IDayTypes[i].NewTimePeriod += new DayTypeNewTimePeriodEventHandler(DayType_NewTimePeriodHandler);
                        IDayTypes[i].NewTimePeriodUnselect += new EventHandler(DayType_NewTimePeriodUnselectHandler);
                        IDayTypes[i].TimePeriod_Click += new DayTypeTimePeriodClickEventHandler(DayType_TimePeriod_ClickHandler);
                        IDayTypes[i].TimePeriod_GotFocus += new EventHandler(DayType_TimePeriod_GotFocusHandler);
                        IDayTypes[i].TimePeriod_GotFocusClick += new DayTypeTimePeriodClickEventHandler(DayType_TimePeriod_GotFocusClickHandler);
                        IDayTypes[i].TimePeriod_KeyUp += new KeyEventHandler(DayType_TimePeriod_KeyUpHandler);
                        IDayTypes[i].TimePeriod_MouseDown += new MouseEventHandler(DayType_TimePeriod_MouseDownHandler);
                        IDayTypes[i].Click += new EventHandler(DayType_ClickHandler);
                        IDayTypes[i].KeyUp += new KeyEventHandler(DayType_KeyUpHandler);
                        IDayTypes[i].MouseDown += new MouseEventHandler(DayType_MouseDownHandler);
                        IDayTypes[i].MouseUp += new MouseEventHandler(DayType_MouseUpHandler);
                        IDayTypes[i].MouseMove += new MouseEventHandler(DayType_MouseMoveHandler);
                        IDayTypes[i].SelectNext += new EventHandler(DayType_SelectNext);
                        IDayTypes[i].SelectPrevious += new EventHandler(DayType_SelectPrevious);
                        IDayTypes[i].Resize += new EventHandler(DayType_Resize);
                        IDayTypes[i].GotFocus += new EventHandler(DayType_GotFocusHandler);
                        IDayTypes[i].LostFocus += new EventHandler(DayType_LostFocusHandler);
                        IDayTypes[i].TimeChange += new DayTypeTimeChangeEventHandler(DayType_TimeChangeHandler);
                    }
                    // These appearance values are applied to every row, new or kept, so this
                    // method also refreshes the rows after a color or alignment change.
                    IDayTypes[i].FrameColor = IFrameColor;
                    // Reads state button 0, so IStates must already exist when this runs.
                    IDayTypes[i].TimeBarColor = IStates[0].BackColor;
                    IDayTypes[i].FrameDisabledColor = IDayTypeFrameDisabledColor;
                    IDayTypes[i].Top = Top;
                    IDayTypes[i].TitleAlignment = IDayTypeTitleAlignment;
                    if (!Panel_DayTypes.Controls.Contains(IDayTypes[i])) {
                        Panel_DayTypes.Controls.Add(IDayTypes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateStates
        /// </summary>
        private void UpdateStates() {
            // Left edge of the first state button inside Panel_Controls; each later button starts
            // at the previous button's right edge plus IMargin.
            int Left = 210;
            if (IStates != null) {
                for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                    // The old buttons are taken off the strip and disposed before the array is
                    // replaced.
                    Panel_Controls.Controls.Remove(IStates[i]);
                    IStates[i].Dispose();
                }
            }

            IStates = new StateCheckBoxControl[INoOfStates];
            // A preferred state past the new buttons falls back to state 1.
            if (IPreferedState >= INoOfStates) IPreferedState = 1;

            this.StateTitle = new StateTitle(IStates);
            this.StateColor = new StateColor(IStates);
            this.StateToolTip = new StateToolTip(IStates);

            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                IStates[i] = new StateCheckBoxControl();
                IStates[i].Top = IMargin;
                IStates[i].Appearance = Appearance.Button;
                IStates[i].FrameColor = IFrameColor;
                if (i > 0) {
                    Left = IStates[i - 1].Right + IMargin;
                } else {
                    // Only button 0 gets the flat style.
                    IStates[0].FlatStyle = FlatStyle.Flat;
                }
                IStates[i].Left = Left;
                // All state buttons share the tab index just after the end box.
                IStates[i].TabIndex = IEnd.TabIndex + 1;
                IStates[i].Click += new EventHandler(State_ClickHandler);
                // The preferred state's button starts out checked.
                if (i == IPreferedState) {
                    IStates[i].Checked = true;
                }
                if (i <= Defaults_StateTitle.GetUpperBound(0)) {
                    IStates[i].Text = Defaults_StateTitle[i];
                }
                if (i <= Defaults_StateColor.GetUpperBound(0)) {
                    IStates[i].BackColor = Defaults_StateColor[i];
                }
                // A color change on any button runs UpdateDayTypes, which refreshes every row's
                // TimeBarColor from button 0.
                IStates[i].BackColorChanged += new EventHandler(State_BackColorChangedHandler);
                Panel_Controls.Controls.Add(IStates[i]);
            }
        }

        /// <summary>
        /// State_ClickHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void State_ClickHandler(object sender, EventArgs e) {
            StateCheckBoxControl ci = (StateCheckBoxControl)sender;
            // The clicked button's index is the state number that the selected periods receive.
            int State = Array.IndexOf(IStates, ci);
            ArrayList SelectedPeriods = new ArrayList();

            // Button 0 never becomes the preferred state, so new periods are never created in
            // state 0.
            if (State != 0) IPreferedState = State;

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                SelectedPeriods.AddRange(IDayTypes[i].GetSelected());
            }
            // Button 0 asks for confirmation only when HasSelected reports a selection; answering
            // No returns before any event is raised or anything changes.
            if (State == 0 && (HasSelected() && Common.YesNoMessage(Common.GetString(301), System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.No)) {
                return;
            }
            TimeScheduleChangeEventArgs ev = new TimeScheduleChangeEventArgs();
            // ScheduleChange is raised only when periods are selected; with none selected, nothing
            // can cancel, and only the buttons and the preferred state change.
            if (SelectedPeriods.Count > 0) {
                OnScheduleChange(ev);
            }
            if (ev.Cancel) {
                return;
            }
            // A nonzero state checks the clicked button alone, while button 0 leaves the checks as
            // they are.
            if (State != 0) {
                for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                    IStates[i].Checked = false;
                }
                ci.Checked = true;
            }

            // lock focus here so the timeperiods won't
            // cause all day types to be unselected again.
            FocusLock = true;

            foreach (TimePeriodControl tpc in SelectedPeriods) {
                tpc.State = State;
            }
            FocusLock = false;
            // After FocusLock is released, focus returns to the last row or period that had it.
            if (ILastFocusedControl != null) {
                ILastFocusedControl.Focus();
            }
            UpdatePeriod();
        }

        /// <summary>
        /// State_BackColorChangedHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void State_BackColorChangedHandler(object sender, EventArgs e) {
            UpdateDayTypes();
        }

        /// <summary>
        /// ShowPopUpMenu
        /// </summary>
        /// <param name="dtc"></param>
        private void ShowPopUpMenu(DayTypeControl dtc) {
            int SelectedCount = 0;
            int DisabledCount = 0;
            bool AllowAdd = true;
            
            // The menu is rebuilt each time so that the group and enable sections follow the
            // current ShowGroupDayPlan and ShowDisableDayPlan.
            this.IDayTypeContextMenu.MenuItems.Clear();

            if (this.IShowGroupDayPlan) {
                this.IDayTypeContextMenu.MenuItems.Add(IMenuGroup);
                this.IDayTypeContextMenu.MenuItems.Add(IMenuUnGroup);
                this.IDayTypeContextMenu.MenuItems.Add("-");
            }

            if (this.IShowDisableDayPlan) {
                this.IDayTypeContextMenu.MenuItems.Add(IMenuEnable);
                this.IDayTypeContextMenu.MenuItems.Add(IMenuDisable);
                this.IDayTypeContextMenu.MenuItems.Add("-");
            }

            this.IDayTypeContextMenu.MenuItems.Add(IMenuNewTimePeriod);

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (IDayTypes[i].Selected) SelectedCount++;
            }

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (IDayTypes[i].Selected && !IDayTypes[i].Enabled) DisabledCount++;
            }

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                // Adding a period is blocked when any selected row already holds its
                // MaxNoOfTimePeriods or when every selected row is disabled; three selected rows
                // that are all disabled give 3 < 3, which is false.
                if (IDayTypes[i].Selected && IDayTypes[i].NumberOfTimePeriods() == IDayTypes[i].MaxNoOfTimePeriods) AllowAdd = false;
            }
            AllowAdd &= DisabledCount < SelectedCount;

            // Group and ungroup need at least two selected rows, disable needs at least one
            // enabled selected row, and enable needs at least one disabled selected row; the allow
            // flags come from the row the menu was opened on.
            IMenuGroup.Enabled = (SelectedCount > 1 && dtc.AllowGroup);
            IMenuUnGroup.Enabled = (SelectedCount > 1 && dtc.AllowGroup);
            IMenuDisable.Enabled = (DisabledCount < SelectedCount && dtc.AllowDisable);
            IMenuEnable.Enabled = (DisabledCount > 0 && dtc.AllowDisable);
            IMenuNewTimePeriod.Enabled = AllowAdd;
            // The menu opens at the current mouse position, converted into the row's coordinates.
            this.IDayTypeContextMenu.Show(dtc, dtc.PointToClient(System.Windows.Forms.Control.MousePosition));
        }

        /// <summary>
        /// ShowPopUpMenu
        /// </summary>
        /// <param name="tpc"></param>
        private void ShowPopUpMenu(TimePeriodControl tpc) {
            this.ITimePeriodContextMenu.Show(tpc, tpc.PointToClient(System.Windows.Forms.Control.MousePosition));
        }

        /// <summary>
        /// UnselectAllDayTypes
        /// </summary>
        public void UnselectAllDayTypes() {
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].Selected = false;
            }
        }

        /// <summary>
        /// UnselectAllTimePeriods
        /// </summary>
        private void UnselectAllTimePeriods() {
            // The time boxes are then refreshed from the cleared selection.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].UnSelectAllTimePeriods();
            }

            UpdatePeriod();
        }

        /// <summary>
        /// UpdateLanguage
        /// </summary>
        public void UpdateLanguage() {
            // Captions come from Common.GetString by fixed numbers, and the defaults are reloaded
            // before they are applied, so each call picks up whatever GetString returns at that
            // moment. This overwrites text set through MenuTextEnableDayPlan or
            // MenuTextDisableDayPlan, and the titles of rows 0 to 8.
            this.IPeriod.Text = Common.GetString(4);
            this.ICalendar.Text = Common.GetString(400);
            this.IApply.Text = Common.GetString(401);
            this.IUndo.Text = Common.GetString(402);
            this.IMenuGroup.Text = Common.GetString(701);
            this.IMenuUnGroup.Text = Common.GetString(702);
            this.IMenuEnable.Text = Common.GetString(703);
            this.IMenuDisable.Text = Common.GetString(704);
            this.IMenuNewTimePeriod.Text = Common.GetString(705);
            this.IMenuDelete.Text = Common.GetString(706);
            this.IMenuEdit.Text = Common.GetString(707);

            for (int i = 0; i <= Defaults_DayTypeTitle.GetUpperBound(0); i++) {
                Defaults_DayTypeTitle[i] = Common.GetString(100 + i);
            }

            for (int i = 0; i <= Defaults_StateTitle.GetUpperBound(0); i++) {
                Defaults_StateTitle[i] = Common.GetString(200 + i);
            }

            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                if (i <= Defaults_StateTitle.GetUpperBound(0)) {
                    IStates[i].Text = Defaults_StateTitle[i];
                }
            }

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (i <= Defaults_DayTypeTitle.GetUpperBound(0)) {
                    IDayTypes[i].Title = Defaults_DayTypeTitle[i];
                }
            }
        }

        /// <summary>
        /// UpdatePeriod
        /// </summary>
        private void UpdatePeriod() {
            ArrayList al = new ArrayList();
            string start = null;
            string end = null;

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                al.AddRange(IDayTypes[i].GetSelected());
            }

            // With no period selected, both boxes are emptied.
            if (al.Count == 0) {
                IStart.Text = "";
                IEnd.Text = "";
                return;
            }

            // Start and end strings are compared across all selected periods, and a side that
            // differs anywhere becomes Common.ConflictingPeriodText; periods 08:00 to 12:00 and
            // 08:00 to 16:00 show the formatted start and the conflict text for the end.
            for (int i = 0; i <= al.Count - 1; i++) {
                TimePeriodControl tpc = (TimePeriodControl)al[i];
                if (start == null) {
                    start = tpc.Start;
                } else {
                    if (start != tpc.Start) {
                        start = Common.ConflictingPeriodText;
                    }
                }
                if (end == null) {
                    end = tpc.End;
                } else {
                    if (end != tpc.End) {
                        end = Common.ConflictingPeriodText;
                    }
                }
            }

            if (start == Common.ConflictingPeriodText) {
                IStart.Text = start;
            } else {
                // A start on which all periods agree is parsed again and shown in the current
                // culture's short time pattern.
                IStart.Text = new TimePeriodTime(start).ToString("t", DateTimeFormatInfo.CurrentInfo);
            }

            if (end == Common.ConflictingPeriodText) {
                IEnd.Text = end;
            } else {
                IEnd.Text = new TimePeriodTime(end).ToString("t", DateTimeFormatInfo.CurrentInfo);
            }

            IStart.Refresh();
            IEnd.Refresh();
        }

        /// <summary>
        /// UpdateStateSelections
        /// </summary>
        private void UpdateStateSelections() {
            TimePeriodControl tpc;
            ArrayList al = new ArrayList();
            // State 0 also means "not set yet", so a period in state 0 never causes a mismatch:
            // states [0, 2] check button 2, [1, 2] return with every button unchecked, and all
            // zeros check button 0.
            int state = 0;

            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                al.AddRange(IDayTypes[i].GetSelected());
            }

            if (al.Count == 0) {
                for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                    IStates[i].Checked = false;
                }
                // With nothing selected, only the preferred state's button is shown checked.
                if (IPreferedState <= IStates.GetUpperBound(0)) {
                    IStates[IPreferedState].Checked = true;
                }
                return;
            }

            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                IStates[i].Checked = false;
            }

            for (int i = 0; i <= al.Count - 1; i++) {
                tpc = (TimePeriodControl)al[i];
                if (state == 0) {
                    state = tpc.State;
                } else {
                    if (state != tpc.State) {
                        return;
                    }
                }
            }

            if (state <= IStates.GetUpperBound(0)) {
                IStates[state].Checked = true;
            }
        }

        /// <summary>
        /// GetCurrentState
        /// </summary>
        /// <returns></returns>
        public int GetCurrentState() {
            // Returns the highest checked index, or 1 when no button is checked.
            int Res = 1;
            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                if (IStates[i].Checked) {
                    Res = i;
                }
            }
            return Res;
        }

        /// <summary>
        /// GetCurrentStateColor
        /// </summary>
        /// <returns></returns>
        public Color GetCurrentStateColor() {
            // Black when no button is checked, otherwise the color of the last checked button.
            Color Res = System.Drawing.Color.FromArgb(0, 0, 0);
            for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                if (IStates[i].Checked) {
                    Res = IStates[i].BackColor;
                }
            }
            return Res;
        }

        /// <summary>
        /// HasSelected
        /// </summary>
        /// <returns></returns>
        public bool HasSelected() {
            bool Res = false;
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                Res |= IDayTypes[i].HasSelected();
            }
            return Res;
        }

        public void SelectADayType() {
            // Selects the arrowed row by calling its ClickHandler directly, and falls back to the
            // first row when no row has the arrow; navigation calls this after the page changes.
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                if (IDayTypes[i].ShowArrow) {
                    IDayTypes[i].ClickHandler(this, new System.EventArgs());
                    return;
                }
            }
            IDayTypes[0].ClickHandler(this, new System.EventArgs());
        }

        /// <summary>
        /// ClearTimePeriods
        /// </summary>
        public void ClearTimePeriods() {
            for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                IDayTypes[i].ClearTimePeriods();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// NoOfDayPlans
        /// </summary>
        [Description("Sets the number of day plans.")]
        [Category("Layout")]
        public int NoOfDayPlans {
            get {
                return INoOfDayTypes;
            }
            set {
                // Values of 0 or less are ignored; a valid value rebuilds the rows and keeps the
                // existing ones up to the new count.
                if (value > 0) {
                    this.INoOfDayTypes = value;
                    UpdateDayTypes();
                }
            }
        }

        /// <summary>
        /// MaxNoOfTimePeriods
        /// </summary>
        [Description("Sets the number of day types.")]
        [Category("Layout")]
        public int MaxNoOfTimePeriods {
            get {
                return IMaxNoOfTimePeriods;
            }
            set {
                // Passed to the existing rows; rows created later get the value through the
                // DayTypeControl constructor in UpdateDayTypes.
                if (value > 0) {
                    this.IMaxNoOfTimePeriods = value;
                    for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                        IDayTypes[i].MaxNoOfTimePeriods = value;
                    }
                }
            }
        }

        /// <summary>
        /// GridStepSize
        /// </summary>
        [Category("Layout")]
        [Description("Sets minimum resolution of grid.")]
        public Common.GridStepType GridStepSize {
            get {
                return (IGridStepSize);
            }
            set {
                // Stored and passed to the rows that exist at the time of the call.
                IGridStepSize = value;
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].GridStepSize = value;
                }
            }
        }

        /// <summary>
        /// NoOfStates
        /// </summary>
        [Description("Sets the number of states.")]
        [Category("Layout")]
        public int NoOfStates {
            get {
                return INoOfStates;
            }
            set {
                // Values of 0 or less are ignored; a valid value replaces every state button, so
                // captions and colors go back to the defaults and the accessors are recreated.
                if (value > 0) {
                    this.INoOfStates = value;
                    UpdateStates();
                }
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        [Description("Sets the tab title.")]
        [Category("Layout")]
        public string Title {
            get {
                // Reads and writes the text of TabPageRef, so TabPageRef must be set first or a
                // NullReferenceException is thrown.
                return (this.TabPageRef.Text);
            }
            set {
                this.TabPageRef.Text = value;
            }
        }

        /// <summary>
        /// TabPageRef
        /// </summary>
        public TabPage TabPageRef {
            get {
                return (this.ITabPageRef);
            }
            set {
                this.ITabPageRef = value;
            }
        }

        /// <summary>
        /// CurrentDayPlan
        /// </summary>
        public int CurrentDayPlan {
            // Moves the arrow to row value and clears it on every other row; a value outside the
            // row range leaves no row with an arrow.
            set {
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    this.IDayTypes[i].ShowArrow = (i == value);
                    this.IDayTypes[i].Refresh();
                }
            }
        }

        /// <summary>
        /// ShowNavigationButtons
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public bool ShowNavigationButtons {
            get {
                return (this.IShowNavigationButtons);
            }
            set {
                this.IShowNavigationButtons = value;
                // Each button is added once, the first time the value is true; setting false only
                // stores the flag.
                if (this.IShowNavigationButtons && !Controls.Contains(INext)) {
                    Controls.Add(INext);
                }
                if (this.IShowNavigationButtons && !Controls.Contains(IPrevious)) {
                    Controls.Add(IPrevious);
                }
            }
        }

        /// <summary>
        /// ShowHolidayCalendarButton
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public bool ShowHolidayCalendarButton {
            get {
                return (this.ICalendar.Visible);
            }
            set {
                // Shows or hides the calendar button and the strip's icon together.
                this.ICalendar.Visible = value;
                this.Panel_Controls.IconVisible = value;
            }
        }

        /// <summary>
        /// ShowDisableDayPlan
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public bool ShowDisableDayPlan {
            get {
                return (IShowDisableDayPlan);
            }
            set {
                IShowDisableDayPlan = value;
            }
        }

        /// <summary>
        /// ShowGroupDayPlan
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public bool ShowGroupDayPlan {
            get {
                return (IShowGroupDayPlan);
            }
            set {
                IShowGroupDayPlan = value;
            }
        }

        /// <summary>
        /// ButtonApplyEnabled
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public bool ButtonApplyEnabled {
            get {
                return (this.IApply.Enabled);
            }
            set {
                this.IApply.Enabled = value;
            }
        }

        /// <summary>
        /// ButtonUndoEnabled
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public bool ButtonUndoEnabled {
            get {
                return (this.IUndo.Enabled);
            }
            set {
                this.IUndo.Enabled = value;
            }
        }

        /// <summary>
        /// FrameColor
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public Color FrameColor {
            get {
                return (IFrameColor);
            }
            set {
                // Passed to the rows' group box, the divider, every row and every state button;
                // rows and buttons built later read IFrameColor when they are created.
                IFrameColor = value;
                this.GroupBox_DayTypePanel.FrameColor = IFrameColor;
                this.IDivider.FrameColor = IFrameColor;
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].FrameColor = IFrameColor;
                }
                for (int i = 0; i <= IStates.GetUpperBound(0); i++) {
                    IStates[i].FrameColor = IFrameColor;
                }
            }
        }

        /// <summary>
        /// DayTypeFrameDisabledColor
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public Color DayTypeFrameDisabledColor {
            get {
                return (IDayTypeFrameDisabledColor);
            }
            set {
                IDayTypeFrameDisabledColor = value;
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].FrameDisabledColor = value;
                }
            }
        }

        /// <summary>
        /// Icon
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public Icon Icon {
            get {
                return (this.IIcon);
            }
            set {
                // IconChanged fires only when a different Icon reference is assigned.
                if (this.IIcon != value) {
                    this.IIcon = value;
                    OnIconChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// DayPlanTitleAlignment
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public StringAlignment DayPlanTitleAlignment {
            get {
                return IDayTypeTitleAlignment;
            }
            set {
                IDayTypeTitleAlignment = value;
                for (int i = 0; i <= IDayTypes.GetUpperBound(0); i++) {
                    IDayTypes[i].TitleAlignment = value;
                }
            }
        }

        /// <summary>
        /// MenuTextDisableDayPlan
        /// </summary>
        [Category("Layout")]
        [Description("")]
        public string MenuTextDisableDayPlan {
            get {
                return (this.IMenuDisable.Text);
            }
            set {
                this.IMenuDisable.Text = value;
            }
        }

        /// <summary>
        /// MenuTextEnableDayPlan
        /// </summary>
        [Description("")]
        [Category("Layout")]
        public string MenuTextEnableDayPlan {
            get {
                return (this.IMenuEnable.Text);
            }
            set {
                this.IMenuEnable.Text = value;
            }
        }

        /// <summary>
        /// ToolTip
        /// </summary>
        public string ToolTip {
            // Writes the tooltip of the parent tab page, so the control must sit directly on a
            // TabPage; any other parent makes the cast throw, and with no parent the assignment
            // throws a NullReferenceException.
            set {
                ((TabPage)Parent).ToolTipText = value;
            }
        }

        /// <summary>
        /// ButtonNextToolTip
        /// </summary>
        public string ButtonNextToolTip {
            set {
                // All three button tooltips go through the one shared ToolTip component.
                this.IToolTip.SetToolTip(this.INext, value);
            }
        }

        /// <summary>
        /// ButtonPreviousToolTip
        /// </summary>
        public string ButtonPreviousToolTip {
            set {
                this.IToolTip.SetToolTip(this.IPrevious, value);
            }
        }

        /// <summary>
        /// ButtonCalendarToolTip
        /// </summary>
        public string ButtonCalendarToolTip {
            set {
                this.IToolTip.SetToolTip(this.ICalendar, value);
            }
        }
        #endregion

        #region Events
        public event System.EventHandler CalendarClick;
        public event System.EventHandler ApplyClick;
        public event System.EventHandler UndoClick;
        /// <summary>
        /// Carries period state changes from the rows, after OnStateChange has refused indices past
        /// the last button.
        /// </summary>
        public event StateChangeEventHandler StateChange;
        public event System.EventHandler NavigateNextClick;
        public event System.EventHandler NavigatePreviousClick;
        public event System.EventHandler IconChanged;
        /// <summary>
        /// DayPlanEnabledChange can be cancelled and is raised before any row is enabled or
        /// disabled; DayPlanEnabledChanged follows only when it was not cancelled.
        /// </summary>
        public event TimeScheduleEnabledChangeEventHandler DayPlanEnabledChange;
        public event TimeScheduleEnabledChangedEventHandler DayPlanEnabledChanged;
        /// <summary>
        /// Raised before grouping, ungrouping, time-box entry, state assignment and row time
        /// changes; setting Cancel in a handler stops the change.
        /// </summary>
        public event TimeScheduleChangeEventHandler ScheduleChange;
        #endregion
    }
}
