using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	/// <summary>
	/// Legend box that paints a square colour swatch at the left with the caption beside it,
	/// vertically centred.
	/// </summary>
	public class CurrentStateControl : Control
	{

		public CurrentStateControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle ClientRect;
			Rectangle tmpRectangle;
			ClientRect = ClientRectangle;
			tmpRectangle = new Rectangle(ClientRect.Location, ClientRect.Size);
			// The swatch is 60% of the client height and centred vertically, e.g. height 30 gives
			// an 18 px square at y = 6.
			tmpRectangle.Location = new Point(5, (ClientRect.Height - (int)(ClientRect.Height * 0.6)) / 2);
			tmpRectangle.Size = new Size((int)(ClientRect.Height * 0.6), (int)(ClientRect.Height * 0.6));

			e.Graphics.FillRectangle(new SolidBrush(this.BackColor), ClientRect);
			// The frame is drawn after the background fill, so it stays visible on top of it.
			e.Graphics.DrawRectangle(new Pen(IFrameColor, 2), ClientRect);

			e.Graphics.FillRectangle(new SolidBrush(IStateBoxColor), tmpRectangle);

			StringFormat sf = new StringFormat(StringFormatFlags.LineLimit);
			float sfh = e.Graphics.MeasureString(this.Text, this.Font, this.Width, sf).Height;
			// The text starts 2 px right of the swatch and is centred using its measured height.
			e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), tmpRectangle.X + tmpRectangle.Width + 2, (ClientRect.Height - sfh) / 2, sf);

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

		private Color IStateBoxColor;
		private Color IFrameColor = SystemColors.GrayText;

	}

}
