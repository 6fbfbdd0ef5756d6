/*
 * Draws its own label: a square swatch in StateBoxColor beside the text, inside a frame in
 * FrameColor. Changing either color stores it and invalidates the control, so the next OnPaint
 * uses the new value.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class CurrentStateControl : Control
	{

		public CurrentStateControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle ClientRect;
			Rectangle SwatchRect;
			ClientRect = ClientRectangle;
			SwatchRect = new Rectangle(ClientRect.Location, ClientRect.Size);
			// The swatch side is 60% of the client height, and the swatch sits 5 pixels from the
			// left, centered vertically. For a 30-pixel-high control it is 18 pixels square at (5,
			// 6).
			SwatchRect.Location = new Point(5, (ClientRect.Height - (int)(ClientRect.Height * 0.6)) / 2);
			SwatchRect.Size = new Size((int)(ClientRect.Height * 0.6), (int)(ClientRect.Height * 0.6));

			using (SolidBrush b = new SolidBrush(this.BackColor)) e.Graphics.FillRectangle(b, ClientRect);
			using (Pen p = new Pen(IFrameColor, 2)) e.Graphics.DrawRectangle(p, ClientRect);

			using (SolidBrush b = new SolidBrush(IStateBoxColor)) e.Graphics.FillRectangle(b, SwatchRect);

			using (StringFormat sf = new StringFormat(StringFormatFlags.LineLimit))
			using (SolidBrush b = new SolidBrush(this.ForeColor))
			{
				float TextHeight = e.Graphics.MeasureString(this.Text, this.Font, this.Width, sf).Height;
				// The text starts 2 pixels right of the swatch and is centered vertically by its
				// measured height, wrapping at the control width.
				e.Graphics.DrawString(this.Text, this.Font, b, SwatchRect.X + SwatchRect.Width + 2, (ClientRect.Height - TextHeight) / 2, sf);
			}

		}

		public Color StateBoxColor
		{

			get
			{
				return IStateBoxColor;
			}

			set
			{
				IStateBoxColor = value;
				Invalidate();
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
				Invalidate();
			}

		}

		private Color IStateBoxColor;
		private Color IFrameColor = SystemColors.GrayText;

	}

}
