/*
 * Check box drawn as a framed button: a swatch filled with BackColor, then its text to the right.
 * The frame is flat in FrameColor, sunken when Checked and raised otherwise. OnClick raises only
 * handlers added through this class's own Click event. The ToolTip setter attaches text through a
 * private ToolTip instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class StateCheckBoxControl : CheckBox
	{

		public StateCheckBoxControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// base.OnClick is not called, so handlers attached to the base Click event are not invoked
		/// from here.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (IClick != null)
			{
				IClick(this, new EventArgs());
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle ClientRect;
			Rectangle SwatchRect;
			ClientRect = ClientRectangle;
			// Same swatch geometry as CurrentStateControl: 60% of the height, 5 pixels from the
			// left, vertically centered.
			SwatchRect = ClientRect;
			SwatchRect.Location = new Point(5, (ClientRect.Height - (int)(ClientRect.Height * 0.6)) / 2);
			SwatchRect.Size = new Size((int)(ClientRect.Height * 0.6), (int)(ClientRect.Height * 0.6));

			Point[] FirstPoint = {
				new Point(ClientRect.X, ClientRect.Y),
				new Point(ClientRect.X, ClientRect.Y + ClientRect.Height),
				new Point(ClientRect.X, ClientRect.Y),
				new Point(ClientRect.X + ClientRect.Width, ClientRect.Y)
			};
			Point[] SecondPoint = {
				new Point(ClientRect.X, ClientRect.Y + ClientRect.Height - 1),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y + ClientRect.Height - 1),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y + ClientRect.Height - 1)
			};

			// Without a parent the background fill is skipped.
			if (this.Parent != null)
			{
				using (SolidBrush b = new SolidBrush(this.Parent.BackColor)) e.Graphics.FillRectangle(b, ClientRect);
			}

			if (this.FlatStyle == FlatStyle.Flat)
			{
				using (Pen p = new Pen(IFrameColor))
				{
					e.Graphics.DrawLines(p, FirstPoint);
					e.Graphics.DrawLines(p, SecondPoint);
				}
			}
			else if (this.Checked)
			{
				// Checked swaps the bevel colors: dark top-left and light bottom-right edges make
				// the control look pressed in.
				using (Pen p = new Pen(SystemColors.ActiveBorder)) e.Graphics.DrawLines(p, FirstPoint);
				//draw the shadows
				using (Pen p = new Pen(SystemColors.ControlLightLight)) e.Graphics.DrawLines(p, SecondPoint);
			}
			else
			{
				//draw the shadows
				using (Pen p = new Pen(SystemColors.ControlLightLight)) e.Graphics.DrawLines(p, FirstPoint);
				//draw the shadows
				using (Pen p = new Pen(SystemColors.ActiveBorder)) e.Graphics.DrawLines(p, SecondPoint);
			}
			//Draw the focus rectangle
			if (this.Focused)
			{
				ClientRect.Inflate(-2, -2);
				ControlPaint.DrawFocusRectangle(e.Graphics, ClientRect);
			}
			// Only the swatch takes BackColor; the rest of the control shows the parent's
			// background.
			using (SolidBrush b = new SolidBrush(this.BackColor)) e.Graphics.FillRectangle(b, SwatchRect);

			using (StringFormat sf = new StringFormat(StringFormatFlags.LineLimit))
			using (SolidBrush b = new SolidBrush(this.ForeColor))
			{
				// HotkeyPrefix.Show underlines the character after an ampersand instead of
				// printing the ampersand. The text is drawn at a fixed y of 5, not centered.
				sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				e.Graphics.DrawString(this.Text, this.Font, b, SwatchRect.X + SwatchRect.Width + 2, 5, sf);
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
				IFrameColor = value;
			}

		}

		public string ToolTip
		{

			set
			{
				IToolTip.SetToolTip(this, value);
			}

		}

		/// <summary>
		/// The new keyword hides the base Click, so code holding a CheckBox-typed reference
		/// subscribes to the base event, which OnClick does not raise.
		/// </summary>
		public new event EventHandler Click
		{
			add
			{
				IClick += value;
			}
			remove
			{
				IClick -= value;
			}
		}

		private EventHandler IClick;

		private Color IFrameColor = Common.DefaultFrameColor;
		private ToolTip IToolTip = new ToolTip();

	}

}
