using System;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	/// <summary>
	/// The TimeChannelViewerControl allowes the user to edit a TimeChannelViewer.
	/// Use the TimeSchedules property to set or retrieve time schedule information.
	/// </summary>
	/// <example> This sample creates a TimeChannelViewerControl and adds it to the control collection of the form.
	/// <code>
	///		public const int ctTimeSchedulesMaxNoOfTimePeriods = 8;
	///		public const int ctTimeSchedulesNoOfStates = 2;
	/// 
	///		TimeChannelViewerControl ctTimeSchedules1;
	/// 
	///		this.ctTimeSchedules1 = new TimeChannelViewerControl();
	///		this.ctTimeSchedules1.Location = new System.Drawing.Point(5, 10);
	///		this.ctTimeSchedules1.MaxNoOfTimePeriods = ctTimeSchedulesMaxNoOfTimePeriods;
	///		this.ctTimeSchedules1.NoOfSchedules = 1;
	///		this.ctTimeSchedules1.NoOfStates = ctTimeSchedulesNoOfStates;
	///		this.ctTimeSchedules1.Size = new System.Drawing.Size(840, 588);
	///		this.ctTimeSchedules1.Title = "Name";
	///		this.ctTimeSchedules1.EnableManAutoSelect = true;
	///		string[] lTitle1 = {"Normal", "Reduced"};
	///		this.ctTimeSchedules1.TimeSchedules.StateTitle = lTitle1;
	/// </code>
	/// </example>
	public class TimeChannelViewerControl : Control
	{
		private	const	int	TopGroupBoxesHeight = 80;
		private	const	int	IMargin = 10;

		public	TimeSchedules	TimeSchedules;

		#region EventHandlerChange event

		private TimeChannelViewerEnabledChangeEventHandler IEnabledChange;
	
		/// <summary>
		/// Required to handle EnabledChange.
		/// </summary>
		/// <param name="e">
		///		e.Index
		///		e.Cancel
		///	</param>
		/// <example>
		/// <code>
		///		ctTimeSchedules1.EnabledChange +=new TimeChannelViewer.TimeChannelViewerEnabledChangeEventHandler(ctTimeSchedules_EnabledChange);
		///		private void ctTimeSchedules_EnabledChange(object sender, TimeChannelViewer.TimeChannelViewerEnabledChangeEventArgs e)
		///		{   
		///		}
		/// </code>
		/// </example>  
		[
		Category("Action"),
		Description("Occurs when the status of a day type is about to change from enabled to disabled or vice versa.")
		]
		public event TimeChannelViewerEnabledChangeEventHandler EnabledChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.IEnabledChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.IEnabledChange -= value; }
		}
		#endregion

		#region EventHandlerChanged event
		private TimeChannelViewerEnabledChangedEventHandler IEnabledChanged;
	
		/// <summary>
		/// Required to handle EnabledChanged.
		/// </summary>
		/// <param name="e">
		///		e.Index
		///	</param>
		/// <example>
		/// <code>
		///		ctTimeSchedules1.EnabledChanged +=new TimeChannelViewer.TimeChannelViewerEnabledChangedEventHandler(ctTimeSchedules_EnabledChanged);
		///		private void ctTimeSchedules_EnabledChanged(object sender, TimeChannelViewer.TimeChannelViewerEnabledChangedEventArgs e)
		///		{   
		///		}
		/// </code>
		/// </example>  
		[
		Category("Action"),
		Description("Occurs when the status of a day type has changed from enabled to disabled or vice versa.")
		]
		public new event TimeChannelViewerEnabledChangedEventHandler EnabledChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.IEnabledChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.IEnabledChanged -= value; }
		}
		#endregion

		#region EventHandlerModeChange event
		private TimeChannelViewerModeChangeEventHandler IModeChange;
	
		/// <summary>
		/// Required to handle ModeChange.
		/// </summary>
		/// <example>
		/// <code>
		///		ctTimeSchedules1.ModeChange +=new TimeChannelViewer.TimeChannelViewerModeChangeEventHandler(ctTimeSchedules_ModeChange);
		///		private void ctTimeSchedules_ModeChange(object sender, TimeChannelViewer.TimeChannelViewerModeChangeEventArgs e)
		///		{   
		///		}
		/// </code>
		/// </example>  
		[
		Category("Action"),
		Description("Occurs when the status of the Man/Auto-section is about to change.")
		]
		public event TimeChannelViewerModeChangeEventHandler ModeChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.IModeChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.IModeChange -= value; }
		}
		#endregion

		#region EventHandlerScheduleChange event
		private TimeChannelViewerScheduleChangeEventHandler IScheduleChange;
	
		/// <summary>
		/// Required to handle ScheduleChange.
		/// </summary>
		/// <example>
		/// <code>
		///		ctTimeSchedules1.ScheduleChange +=new TimeChannelViewer.TimeChannelViewerScheduleChangeEventHandler(ctTimeSchedules_ScheduleChange);
		///		private void ctTimeSchedules_ScheduleChange(object sender, TimeChannelViewer.TimeChannelViewerScheduleChangeEventArgs e)
		///		{   
		///		}
		/// </code>
		/// </example>  
		[
		Category("Action"),
		Description("Occurs when the status of a schedule is about to change.")
		]
		public event TimeChannelViewerScheduleChangeEventHandler ScheduleChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.IScheduleChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.IScheduleChange -= value; }
		}
		#endregion

		#region EventHandlerTimeScheduleTabPageSelectionChange event
		private TimeChannelViewerTabControlSelectedIndexChangedEventHandler ITabControlSelectedIndexChanged;
	
		/// <summary>
		/// Required to handle TabControlSelectedIndexChanged.
		/// </summary>
		/// <example>
		/// <code>
		///		ctTimeSchedules1.TabControlSelectedIndexChanged +=new TimeChannelViewer.TimeChannelViewerTabControlSelectedIndexChangedEventHandler(ctTimeSchedules_TabControlSelectedIndexChanged);
		///		private void ctTimeSchedules_TabControlSelectedIndexChanged(object sender, TimeChannelViewer.TimeChannelViewerTabControlSelectedIndexChangedEventArgs e)
		///		{   
		///		}
		/// </code>
		/// </example>  
		[
		Category("Action"),
		Description("Occurs when a new tab is selected.")
		]
		public event TimeChannelViewerTabControlSelectedIndexChangedEventHandler TabControlSelectedIndexChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.ITabControlSelectedIndexChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.ITabControlSelectedIndexChanged -= value; }
		}
		#endregion

		/// <summary>
		///  Creates an empty TimeChannelViewer control. 
		/// </summary>
		public TimeChannelViewerControl()
		{
			// This must be created before the layout below, which sets its size and position and
			// adds it to the current-state group box.
			ICurrentState = new CurrentStateControl();

			GroupBox_TimeChannel = new GroupBoxControl();
			GroupBox_TimeChannel.Left = 2;
			GroupBox_TimeChannel.Height = TopGroupBoxesHeight;
			GroupBox_TimeChannel.Width = 340;
			GroupBox_TimeChannel.IconLocation = new Point(15,23);
			GroupBox_TimeChannel.Icon = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TimeChannelViewer.icons.TimeChannelViewer.ico"));
			Controls.Add(GroupBox_TimeChannel);

			GroupBox_CurrentStates = new GroupBoxControl();
			// The three top boxes are placed left to right with IMargin between them, so every
			// later Left depends on the box before it.
			GroupBox_CurrentStates.Left = GroupBox_TimeChannel.Right+IMargin;
			GroupBox_CurrentStates.Height = TopGroupBoxesHeight;
			GroupBox_CurrentStates.Width = 300;
			Controls.Add(GroupBox_CurrentStates);

			GroupBox_CurrentTime = new GroupBoxControl();
			GroupBox_CurrentTime.Left = GroupBox_CurrentStates.Right+IMargin;
			GroupBox_CurrentTime.Height = TopGroupBoxesHeight;
			GroupBox_CurrentTime.Width = 100;
			Controls.Add(GroupBox_CurrentTime);

			TabControlImageList = new ImageList();

			TabControlIconList = new IconList();

			TabControl = new TabControl();
			TabControl.Top = GroupBox_TimeChannel.Bottom+IMargin;
			TabControl.Height = 400;
			// Der TimeChannel hat nach der rechten Seite eine
			// minimale Größe verloren, welche zu 3 hinzu gefügt werden
            // muß , um die 100% Breite einhalten zu können
			TabControl.Width = GroupBox_CurrentTime.Right - GroupBox_TimeChannel.Left + 3; 
			TabControl.SelectedIndexChanged += new EventHandler(TabControl_SelectedIndexChangedHandler);
			TabControl.BackColor = Color.White;
			TabControl.ImageList = TabControlImageList;
			TabControl.IconList = TabControlIconList;
			TabControl.ShowToolTips = true;
			TabControl.Font = IFont;
			Controls.Add(TabControl);

			ITitle.Size = new System.Drawing.Size(270,20);
			ITitle.Location = new System.Drawing.Point(60,IMargin);
			ITitle.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold);
			GroupBox_TimeChannel.Controls.Add(ITitle);
			
			IDescription.Size = new System.Drawing.Size(270,45);
			IDescription.Location = new System.Drawing.Point(60,ITitle.Bottom);
			IDescription.Font = IFont;
			GroupBox_TimeChannel.Controls.Add(IDescription);
			
			ICurrentStateLabel.Size = new System.Drawing.Size(105,15);
			ICurrentStateLabel.Location = new System.Drawing.Point(IMargin,25);
			ICurrentStateLabel.Font = IFont;
			GroupBox_CurrentStates.Controls.Add(ICurrentStateLabel);

			ICurrentState.Size = new System.Drawing.Size(175,20);
			ICurrentState.Location = new System.Drawing.Point(ICurrentStateLabel.Right,ICurrentStateLabel.Top-3);
			ICurrentState.StateBoxColor = Color.Blue;
			ICurrentState.Enabled = false;
			ICurrentState.TabStop = false;
			ICurrentState.Font = IFont;
			GroupBox_CurrentStates.Controls.Add(ICurrentState);

			IManAutoModeLabel.Size = new System.Drawing.Size(105,15);
			IManAutoModeLabel.Location = new System.Drawing.Point(IMargin,ICurrentState.Bottom+IMargin);
			IManAutoModeLabel.Font = IFont;
			GroupBox_CurrentStates.Controls.Add(IManAutoModeLabel);

			IManAutoMode.Size = new System.Drawing.Size(175,15);
			IManAutoMode.Location = new System.Drawing.Point(ICurrentStateLabel.Right,IManAutoModeLabel.Top-3);
			IManAutoMode.DropDownStyle = ComboBoxStyle.DropDownList;
			IManAutoMode.Font = IFont;
			IManAutoMode.SelectedIndexChanged += new EventHandler(ManAutoMode_SelectedIndexChangedHandler);
			GroupBox_CurrentStates.Controls.Add(IManAutoMode);

			ICurrentTimeLabel.Size = new System.Drawing.Size(90,60);
			ICurrentTimeLabel.Location = new System.Drawing.Point(5,15);
			ICurrentTimeLabel.Font = IFont;
			ICurrentTimeLabel.TextAlign = ContentAlignment.MiddleCenter;
			// This is set through the property so the label text is filled in right away.
			CurrentTime = DateTime.Now;
			GroupBox_CurrentTime.Controls.Add(ICurrentTimeLabel);

			// Libraries must be loaded before UpdateLanguage and UpdateComboBoxManAuto, which read
			// their strings through Common.GetString.
			Common.LoadLibs();

			UpdateLanguage();
			// Schedules must exist before UpdateComboBoxManAuto, which reads the state titles from
			// ITimeSchedules[0].
			UpdateSchedules();
			UpdateComboBoxManAuto();
		}

		/// <summary>
		/// The day plans were not drawn correctly when the dialog started for the 1st time. The cause of this
		/// problem was that the first day plan (holiday) was disabled which caused the program to jump into
		/// TimeScheduleControl.Draw() duing the initialization. Since Draw() is based on correct drawing coordinates
		/// drawing is aborted. Selecting a valid day plan causes Draw() to be called again. But this means that Draw() is not
		/// called from OnPaint() since the day plan was already selected and drawing was not triggered.
		/// The following method OnVisibleChanged() causes the day plan (monday) to be selcted and Draw() to be called.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			// This runs on every visibility change and needs schedule 0 to exist; the constructor
			// always creates at least one schedule through UpdateSchedules.
			ITimeSchedules[0].SelectADayType();
			base.OnVisibleChanged (e);
		}


		/// <summary>
		/// Clean up the unsafe handles
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			// Libraries loaded in the constructor by Common.LoadLibs are released here, so each
			// control instance makes one load and one unload call.
			Common.UnloadLibs();
			base.Dispose( disposing );
			if (disposing)
			{
				IToolTip.Dispose();
				ITitle.Font.Dispose();
				IFont.Dispose();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// 30 leaves room below the top boxes, and each schedule is made 25 smaller than the
			// tab control to fit inside the tab strip.
			TabControl.Height = Height-TopGroupBoxesHeight-30;
			for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
			{
				ITimeSchedules[i].Height = TabControl.Height-25;
				ITimeSchedules[i].Width = GroupBox_CurrentTime.Right - GroupBox_TimeChannel.Left;
			}
			base.OnResize(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
		}
		
		/// <summary>
		/// Raises the EnabledChange event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnEnabledChange(TimeChannelViewerEnabledChangeEventArgs e)
		{
			if(IEnabledChange != null)
				IEnabledChange(this,e);
		}

		/// <summary>
		/// Raises the EnabledChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnEnabledChanged(TimeChannelViewerEnabledChangedEventArgs e)
		{
			if(IEnabledChanged != null)
				IEnabledChanged(this,e);
		}

		/// <summary>
		/// Raises the ModeChange event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnModeChange(TimeChannelViewerModeChangeEventArgs e)
		{
			if(IModeChange != null)
				IModeChange(this,e);
		}

		/// <summary>
		/// Raises the ScheduleChange event.
		/// </summary>
		/// <param name="e"></param>
		protected void OnScheduleChange(TimeChannelViewerScheduleChangeEventArgs e)
		{
			if(IScheduleChange != null)
				IScheduleChange(this,e);
		}

		/// <summary>
		/// Raises the TabControlSelectedIndexChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected void OnTabControlSelectedIndexChanged(TimeChannelViewerTabControlSelectedIndexChangedEventArgs e)
		{
			if (ITabControlSelectedIndexChanged != null)
				ITabControlSelectedIndexChanged(this,e);
		}

		private ImageList TabControlImageList;

		private IconList TabControlIconList;

		private	TabControl TabControl;

		private System.Windows.Forms.Label ICurrentStateLabel = new System.Windows.Forms.Label();
		private CurrentStateControl ICurrentState;

		private System.Windows.Forms.Label IManAutoModeLabel = new System.Windows.Forms.Label();
		private System.Windows.Forms.ComboBox IManAutoMode = new System.Windows.Forms.ComboBox();

		private TimeLabel ICurrentTimeLabel = new TimeLabel();
		private DateTime ICurrentTime;
		
		private	GroupBoxControl GroupBox_TimeChannel;
		private System.Windows.Forms.Label ITitle = new System.Windows.Forms.Label();
		private System.Windows.Forms.Label	IDescription = new System.Windows.Forms.Label();

		private	GroupBoxControl GroupBox_CurrentStates;

		private	GroupBoxControl GroupBox_CurrentTime;

		private	TimeScheduleControl[] ITimeSchedules;

		private int	IShowManualModes = 7;
		private int	IMode;
		private int	IState;

		private bool IShowDisableDayPlan = true;
		private bool IShowGroupDayPlan = true;

		private int	INoOfSchedules = 2;
		private int	INoOfStates = 2;
		private int	IMaxNoOfTimePeriods = 4;
		private Common.GridStepType IGridStepSize = Common.GridStepType.FiveMinutes;
		private Color	IPanelBackColor;
		private Color	IFrameColor = Common.DefaultFrameColor;
		private Color	IDayTypeFrameDisabledColor = Common.DefaultDayTypeFrameDisabledColor;
				
		private ToolTip	IToolTip = new ToolTip();
		private Font IFont = new Font("Microsoft Sans Serif",8, FontStyle.Regular);

		#region Control Properties
		/// <summary>
		/// Sets the number of shedules.
		/// </summary>
		[
		Description("Sets the number of shedules."),
		Category("Layout")
		]
		public int	NoOfSchedules
		{
			get
			{
				return INoOfSchedules;
			}
			set
			{
				// Zero and negative values are ignored without any error; a valid value rebuilds
				// all tabs.
				if (value > 0)
				{
					INoOfSchedules = value;
					UpdateSchedules();
				}
			}
		}

		/// <summary>
		/// Sets the number of states.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the number of states.")
		]
		public int	NoOfStates
		{
			get
			{
				return INoOfStates;
			}
			set
			{
				if (value > 0)
				{
					INoOfStates = value;
					for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
						ITimeSchedules[i].NoOfStates = value;
					UpdateComboBoxManAuto();
				}
			}
		}

		/// <summary> 
		/// Sets the number of day types.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the number of day types.")
		]
		public int MaxNoOfTimePeriods
		{
			get
			{
				return IMaxNoOfTimePeriods;
			}
			set
			{
				if (value > 0)
				{
					IMaxNoOfTimePeriods = value;
					for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
						ITimeSchedules[i].MaxNoOfTimePeriods = value;
				}
			}
		}

		/// <summary>
		/// Sets minimum resolution of the graphical time values/grid.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets minimum resolution of grid.")
		]
		public Common.GridStepType GridStepSize
		{
			get	{ return IGridStepSize; }
			set
			{ 
				IGridStepSize = value;
				for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
					ITimeSchedules[i].GridStepSize = value;
			}
		}

		/// <summary>
		/// Sets the title.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the title.")
		]
		public String Title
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

		public ContentAlignment TitleTextAlign
		{
			get
			{
				return ITitle.TextAlign;
			}
			set
			{ 
				ITitle.TextAlign = value;
			}
		}

		/// <summary>
		/// Sets the description.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the description.")
		]
		public String Description
		{
			get
			{
				return IDescription.Text;
			}
			set
			{
				IDescription.Text = value;
			}
		}

		/// <summary>
		/// Sets the mode.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the mode.")
		]
		public int Mode
		{
			get
			{
				return IMode;
			}
			set
			{
				// Only 0, 1 and 2 are accepted; anything else is ignored without any error.
				if (0 <= value && value <= 2)
				{
					IMode = value;
					UpdateComboBoxManAuto();
				}
			}
		}

		/// <summary>
		/// Sets the state.
		/// </summary>
		[
		Category("Layout"),
		Description("Sets the state.")
		]
		public int State
		{
			get
			{
				return IState;
			}
			set
			{
				// The state must be below NoOfStates. Setting State here does not raise
				// ModeChange; only changes made by the user in the combo box raise it.
				if (0 <= value && value < INoOfStates)
				{
					IState = value;
					UpdateComboBoxManAuto();
					// The ampersand is removed so a mnemonic marker is not shown in the state
					// text.
					ICurrentState.Text = ITimeSchedules[0].StateTitle[IState].Replace("&","");
					ICurrentState.StateBoxColor = ITimeSchedules[0].StateColor[IState];
				}
			}
		}

		public DateTime CurrentTime
		{
			get
			{
				return ICurrentTime;
			}
			set
			{
				ICurrentTime = value;
				// This is built from the current culture's short time, day name and short date,
				// one per line.
				ICurrentTimeLabel.Text = ICurrentTime.ToShortTimeString()+"\n"+
					CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(ICurrentTime.DayOfWeek)+"\n"+ICurrentTime.ToShortDateString();
			}
		}

		/// <summary>
		/// Determines if the user can select Man/Auto mode.
		/// </summary>
		[
		Category("Layout"),
		Description("Determines if the user can select Man/Auto mode.")
		]
		public bool EnableManAutoSelect
		{
			get	{ return IManAutoMode.Enabled; }
			set	{ IManAutoMode.Enabled = value; }
		}

		[Category("Layout"),Description("")] 
		public int ShowManualModes
		{
			get
			{
				return IShowManualModes;
			}
			set
			{
				IShowManualModes = value;
				UpdateComboBoxManAuto();
			}
		}

		[
		Category("Layout"),Description("")]
		public bool ShowDisableDayPlan 
		{
			get	{ return IShowDisableDayPlan; }
			set
			{ 
				IShowDisableDayPlan = value; 
				for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
					ITimeSchedules[i].ShowDisableDayPlan = value;
			}

		}

		[
		Category("Layout"),
		Description("")]
		public bool ShowGroupDayPlan 
		{
			get { return IShowGroupDayPlan; }
			set { 
				IShowGroupDayPlan = value;
				for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
					ITimeSchedules[i].ShowGroupDayPlan = value;
			}
		}

		/// <summary>
		/// Determines the icon displayed next to the title/description.
		/// </summary>
		[Category("Layout"),Description("Determines the icon displayed next to the title/description.")]
		public Icon Icon
		{
			set
			{
				GroupBox_TimeChannel.Icon = value;
				GroupBox_TimeChannel.Refresh();
			}
		}

		public Color PanelBackColor
		{
			get { return IPanelBackColor; }
			set
			{
				IPanelBackColor = value; 
					TabControl.BackColor = IPanelBackColor;
					GroupBox_TimeChannel.BackColor = IPanelBackColor;
					GroupBox_CurrentStates.BackColor = IPanelBackColor;
					GroupBox_CurrentTime.BackColor = IPanelBackColor;
			}
		}

		public Color FrameColor
		{
			get { return IFrameColor; }
			set
			{ 
				IFrameColor = value;
					TabControl.FrameColor = IFrameColor;
					ICurrentState.FrameColor = IFrameColor;
					GroupBox_TimeChannel.FrameColor = IFrameColor;
					GroupBox_CurrentStates.FrameColor = IFrameColor;
					GroupBox_CurrentTime.FrameColor = IFrameColor;
					for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
						ITimeSchedules[i].FrameColor = IFrameColor;
			}
		}

		/// <summary>
		/// Sets the language file.
		/// </summary>
		[	
		Category("Layout"),
		Description("Sets the language file."),
		DefaultValue("")
		]
		public String	Language
		{
			set
			{
				// The language extension is held in Common, so changing it affects every control
				// that reads Common.LanguageExt.
				Common.LanguageExt=value;
				UpdateLanguage();
				UpdateComboBoxManAuto();
				for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
					ITimeSchedules[i].UpdateLanguage();
			}
			get
			{
				return Common.LanguageExt;
			}
		}

		/// <summary>
		/// Returns true if the frame color is set.
		///</summary>
		public bool ShouldSerializeFrameColor()
		{
			// The designer stores FrameColor only when it is not Color.Empty.
			return (this.IFrameColor != System.Drawing.Color.Empty);
		}

		/// <summary>
		/// Sets the frame color back to the default.
		///</summary>
		public void ResetFrameColor()
		{
			// Reset changes only the field; schedules and frames keep the color they were given
			// last.
			this.IFrameColor = Common.DefaultFrameColor;
		}

		public Color DayTypeFrameDisabledColor
		{
			get { return IDayTypeFrameDisabledColor; }
			set
			{ 
				IDayTypeFrameDisabledColor = value;
				for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
					ITimeSchedules[i].DayTypeFrameDisabledColor = IDayTypeFrameDisabledColor;
			}
		}

		/// <summary>
		/// Returns true if the frame color of disabled day types is set.
		///</summary>
		public bool ShouldSerializeDayTypeFrameDisabledColor()
		{
			return (this.IDayTypeFrameDisabledColor != System.Drawing.Color.Empty);
		}

		/// <summary>
		/// Sets the frame color of disabled day types back to the default.
		///</summary>
		public void ResetDayTypeFrameDisabledColor()
		{
			this.IDayTypeFrameDisabledColor = Common.DefaultDayTypeFrameDisabledColor;
		}


		#endregion

		/// <summary>
		/// Sets the ToolTip of the current state label.
		/// </summary>
		public String LabelCurrentStateToolTip
		{
			set	{ IToolTip.SetToolTip(ICurrentStateLabel,value); }
		}

		public String LabelManAutoModeToolTip
		{
			set	{ IToolTip.SetToolTip(IManAutoModeLabel,value); }
		}

		public String LabelCurrentTimeToolTip
		{
			set	{ IToolTip.SetToolTip(ICurrentTimeLabel,value); }
		}

		#region Private Methods
		/// <summary>
		/// Updates the time schedule tree.
		/// </summary>
		private void	UpdateSchedules()
		{
			// On first use the array is created with all entries null, so the removal loop below
			// does nothing and every control is built new.
			if (ITimeSchedules == null)
				ITimeSchedules = new TimeScheduleControl[NoOfSchedules];

			TimeScheduleControl[]	lTempSchedule;
			int	i;

			// Tab pages are removed from the highest index down, so RemoveAt(i) never shifts a
			// page that has not been handled yet.
			for (i=ITimeSchedules.GetUpperBound(0); i>=0; i--)
				if (ITimeSchedules[i] != null)
				{ 
					TabControl.TabPages[i].Controls.Remove(ITimeSchedules[i]);
					TabControl.TabPages.RemoveAt(i);
				}

			// This builds a new array of the same type with NoOfSchedules entries. Existing
			// controls are kept up to the shorter length; extra ones and their tab pages are
			// disposed when shrinking, and new slots stay null until the loop below fills them.
			for (i=NoOfSchedules; i<=ITimeSchedules.GetUpperBound(0); i++)
			{
				ITimeSchedules[i].TabPageRef.Dispose();
				ITimeSchedules[i].Dispose();
			}
			Type lType = ITimeSchedules.GetType();
			Object[] lOArray = {NoOfSchedules};
			lTempSchedule = (TimeScheduleControl[])Activator.CreateInstance(lType,lOArray);
			Array.Copy(ITimeSchedules,lTempSchedule,Math.Min(ITimeSchedules.Length, lTempSchedule.Length));
			ITimeSchedules = lTempSchedule;

			// The public TimeSchedules wrapper is rebuilt on every call, so a reference taken
			// before NoOfSchedules changes still points at the old array.
			TimeSchedules = new TimeSchedules(ITimeSchedules);

			for (i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
			{
				// A kept schedule gets its own page back, with its title, tooltip and icon.
				TabControl.TabPages.Add(ITimeSchedules[i] == null ? new TabPage("") : ITimeSchedules[i].TabPageRef);
				// Event handlers are attached only to newly created controls, so a kept control is
				// not subscribed twice.
				if (ITimeSchedules[i] == null)
				{
					ITimeSchedules[i] = new TimeScheduleControl();
					ITimeSchedules[i].IconChanged += new EventHandler(UpdateScheduleIcons);
					ITimeSchedules[i].DayPlanEnabledChange += new TimeScheduleEnabledChangeEventHandler(TimeSchedule_DayType_EnabledChangeHandler);
					ITimeSchedules[i].DayPlanEnabledChanged += new TimeScheduleEnabledChangedEventHandler(TimeSchedule_DayType_EnabledChangedHandler);
					ITimeSchedules[i].ScheduleChange += new TimeScheduleChangeEventHandler(TimeSchedule_DayType_ChangeHandler);
					ITimeSchedules[i].NoOfStates = INoOfStates;
					ITimeSchedules[i].MaxNoOfTimePeriods = IMaxNoOfTimePeriods;
					ITimeSchedules[i].GridStepSize = IGridStepSize;
					ITimeSchedules[i].ShowDisableDayPlan = IShowDisableDayPlan;
					ITimeSchedules[i].ShowGroupDayPlan = IShowGroupDayPlan;
					ITimeSchedules[i].DayTypeFrameDisabledColor = IDayTypeFrameDisabledColor;
				}
				ITimeSchedules[i].FrameColor = IFrameColor;
				ITimeSchedules[i].TabPageRef = TabControl.TabPages[i];
				TabControl.TabPages[i].Controls.Add(ITimeSchedules[i]);
				TabControl.TabPages[i].Font = IFont;
			}
			// Resize is called directly so the new schedule controls get their size right away.
			OnResize(new System.EventArgs());
		}

		/// <summary>
		/// Updates the time schedule icons.
		/// </summary>
		private void UpdateScheduleIcons(object sender, EventArgs e)
		{
			// Both icon lists are rebuilt from scratch, and only schedules that have an icon take
			// a slot. For example, if only schedules 0 and 2 have icons, tab 2 gets image index 1.
			TabControlImageList.Images.Clear();
			TabControlIconList.Clear();
			int iIcon = 0;
			for (int i=0; i<=ITimeSchedules.GetUpperBound(0); i++)
			{
				if (ITimeSchedules[i].Icon != null)
				{
					TabControlImageList.Images.Add(new Icon(ITimeSchedules[i].Icon,16,16));
					TabControlIconList.Icons.Add(new Icon(ITimeSchedules[i].Icon,16,16));
					TabControl.TabPages[i].ImageIndex = iIcon;
					iIcon ++;
				}
				else
					TabControl.TabPages[i].ImageIndex = -1;
			}
		}

		/// <summary>
		/// Update the man/auto combo box.
		/// </summary>
		private void UpdateComboBoxManAuto()
		{
			// Clearing and re-adding items can raise SelectedIndexChanged, which runs the mode
			// handler and may raise ModeChange before the index is restored below.
			IManAutoMode.Items.Clear();

			// ShowManualModes is a bit mask: bit 1 adds the single automatic item, bit 2 adds one
			// manual item per state, bit 4 adds one item per state for mode 2. The default 7 shows
			// all three.
			if ((IShowManualModes & 1) == 1)
				IManAutoMode.Items.Add(Common.GetString(601));
			if ((IShowManualModes & 2) == 2)
				for (int i=0; i<INoOfStates; i++)
					IManAutoMode.Items.Add(Common.GetString(602)+" - "+ITimeSchedules[0].StateTitle[i].Replace("&",""));
			if ((IShowManualModes & 4) == 4)
				for (int i=0; i<INoOfStates; i++)
					IManAutoMode.Items.Add(Common.GetString(603)+" - "+ITimeSchedules[0].StateTitle[i].Replace("&",""));

			UpdateComboBoxManAutoIndex();
		}

		private void UpdateComboBoxManAutoIndex()
		{
			// The indexes follow the items that ShowManualModes shows: mode 1 at i+lManual and
			// mode 2 at i+lThird, e.g. the full list with NoOfStates 2, mode 2 and state 1 gives
			// index 4.
			int lManual = IShowManualModes & 1;
			int lThird = lManual + ((IShowManualModes & 2) == 2 ? INoOfStates : 0);
			if ((IMode == 0) && (lManual == 1))
				IManAutoMode.SelectedIndex = 0;
			// If no matching item is found, such as a mode whose bit is off in ShowManualModes,
			// the selected index is left as it was.
			for (int i=0; i<INoOfStates; i++)
			{
				if ((IMode == 1) && (IState == i) &&
 					((IShowManualModes & 2) == 2))
				{
					IManAutoMode.SelectedIndex = i+lManual;
					return;
				}
				else if ((IMode == 2) && (IState == i) &&
					((IShowManualModes & 4) == 4))
				{
					IManAutoMode.SelectedIndex = i+lThird;
					return;
				}
			}
		}

		/// <summary>
		/// Updates the texts of the group boxes and labels.
		/// </summary>
		private void UpdateLanguage()
		{
			GroupBox_TimeChannel.Text = Common.GetString(0);
			GroupBox_CurrentStates.Text = Common.GetString(1);
			GroupBox_CurrentTime.Text = Common.GetString(2);
			ICurrentStateLabel.Text = Common.GetString(501);
			IManAutoModeLabel.Text = Common.GetString(502);

		}
		#endregion

		#region Events

		/// <summary>
		/// TabControl event handler.
		/// </summary>
		private void TabControl_SelectedIndexChangedHandler(object sender, System.EventArgs e)
		{
			OnTabControlSelectedIndexChanged(new TimeChannelViewerTabControlSelectedIndexChangedEventArgs(TabControl.SelectedIndex));
			// The first child of each tab page is the schedule control added by UpdateSchedules.
			// Unselecting first makes sure the schedule on the newly shown tab selects and draws a
			// day type.
			if ((TabControl.SelectedTab != null) && (TabControl.SelectedTab.Controls.Count > 0))
			{
				TimeScheduleControl	lcTimeSchedule = (TimeScheduleControl)TabControl.SelectedTab.Controls[0];
				lcTimeSchedule.UnselectAllDayTypes();
				lcTimeSchedule.SelectADayType();
			}
		}

		/// <summary>
		/// Man-/AutoMode event handler.
		/// </summary>
		private void ManAutoMode_SelectedIndexChangedHandler(object sender, System.EventArgs e)
		{
			int	lOldMode = IMode;
			int	lOldState = IState;
			int lManual = IShowManualModes & 1;
			int lThird = lManual + ((IShowManualModes & 2) == 2 ? INoOfStates : 0);
			// The list is laid out as [Auto][Manual x NoOfStates][third mode x NoOfStates], each
			// part only where ShowManualModes shows it. With all three and NoOfStates = 2, index 0
			// gives mode 0, indexes 1..2 give mode 1 with state 0..1, and indexes 3..4 give mode 2
			// with state 0..1.
			if (IManAutoMode.SelectedIndex < lManual)
				IMode = 0;
			else if (IManAutoMode.SelectedIndex < lThird)
			{
				IMode = 1;
				IState = IManAutoMode.SelectedIndex-lManual;
			}
			else
			{
				IMode = 2;
				IState = IManAutoMode.SelectedIndex-lThird;
			}
			TimeChannelViewerModeChangeEventArgs	lModeChange = new TimeChannelViewerModeChangeEventArgs();
			OnModeChange(lModeChange);
			if(lModeChange.Cancel)
			{
				//change back
				IMode = lOldMode;
				IState = lOldState;
				UpdateComboBoxManAutoIndex();
				return;
			}
			// Reached only when not cancelled; State is read from schedule 0, so schedule 0's
			// StateTitle and StateColor must have at least NoOfStates entries.
			ICurrentState.Text = ITimeSchedules[0].StateTitle[IState].Replace("&","");
			ICurrentState.StateBoxColor = ITimeSchedules[0].StateColor[IState];
			ICurrentState.Refresh();
		}

		/// <summary>
		/// TimeSchedule_DayType_EnabledChange event handler.
		/// </summary>
		private void TimeSchedule_DayType_EnabledChangeHandler(object sender, TimeScheduleEnabledChangeEventArgs e)
		{
			// The schedule's position in ITimeSchedules is given together with the day index;
			// IndexOf returns -1 for a sender that is not in the current array.
			TimeChannelViewerEnabledChangeEventArgs	lEnabledChange = new TimeChannelViewerEnabledChangeEventArgs(Array.IndexOf(ITimeSchedules, sender), e.Index);
			OnEnabledChange(lEnabledChange);
			// A Cancel set by a handler of this control is passed back so the schedule control can
			// undo the change.
			e.Cancel = lEnabledChange.Cancel;
		}

		/// <summary>
		/// TimeSchedule_DayType_EnabledChanged event handler.
		/// </summary>
		private void TimeSchedule_DayType_EnabledChangedHandler(object sender, TimeScheduleEnabledChangedEventArgs e)
		{
			TimeChannelViewerEnabledChangedEventArgs	lEnabledChanged = new TimeChannelViewerEnabledChangedEventArgs(Array.IndexOf(ITimeSchedules, sender), e.Index);
			OnEnabledChanged(lEnabledChanged);
		}

		/// <summary>
		/// TimeSchedule_DayType_Change event handler.
		/// </summary>
		private void TimeSchedule_DayType_ChangeHandler(object sender, TimeScheduleChangeEventArgs e)
		{
			// The outer event carries no schedule index, only the Cancel flag.
			TimeChannelViewerScheduleChangeEventArgs	lDayTypeChange = new TimeChannelViewerScheduleChangeEventArgs();
			OnScheduleChange(lDayTypeChange);
			// Cancellation is passed on, but no details of the change reach the outer handlers.
			e.Cancel = lDayTypeChange.Cancel;
		}
		#endregion
	}


}
