/*
 * Button that paints itself: it clears to the parent's background, draws a one-pixel border,
 * centers the optional icon and adds a focus rectangle when focused. With FlatStyle.Flat the whole
 * border uses FrameColor. Otherwise the top and left edges are light and the bottom and right
 * edges darker, which gives a raised look.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class NavigationButtonControl : Button
	{

		public NavigationButtonControl()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle ClientRect;
			ClientRect = ClientRectangle;

			// Top-left edges: DrawLines joins these points, so the line runs down the left side,
			// back up it, then across the top.
			Point[] FirstPoint = {
				new Point(ClientRect.X, ClientRect.Y),
				new Point(ClientRect.X, ClientRect.Y + ClientRect.Height),
				new Point(ClientRect.X, ClientRect.Y),
				new Point(ClientRect.X + ClientRect.Width, ClientRect.Y)
			};
			// Bottom-right edges, inset by one pixel so they stay inside the client area: along
			// the bottom, up the right side, then back down it.
			Point[] SecondPoint = {
				new Point(ClientRect.X, ClientRect.Y + ClientRect.Height - 1),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y + ClientRect.Height - 1),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y),
				new Point(ClientRect.X + ClientRect.Width - 1, ClientRect.Y + ClientRect.Height - 1)
			};

			using (SolidBrush b = new SolidBrush(this.Parent.BackColor)) e.Graphics.FillRectangle(b, ClientRect);

			if (this.FlatStyle == FlatStyle.Flat)
			{
				using (Pen p = new Pen(IFrameColor))
				{
					e.Graphics.DrawLines(p, FirstPoint);
					e.Graphics.DrawLines(p, SecondPoint);
				}
			}
			else
			{
				//draw the shadows
				using (Pen p = new Pen(SystemColors.ControlLightLight)) e.Graphics.DrawLines(p, FirstPoint);
				//draw the shadows
				using (Pen p = new Pen(SystemColors.ActiveBorder)) e.Graphics.DrawLines(p, SecondPoint);
			}

			if (IIcon != null)
			{
				// The icon is centered. For a 24-pixel button and a 16-pixel icon it is drawn at
				// offset 4 on each axis.
				e.Graphics.DrawIcon(IIcon, (this.Width - IIcon.Width) / 2, (this.Height - IIcon.Height) / 2);
			}

			//Draw the focus rectangle
			if (this.Focused)
			{
				// The rectangle shrinks by 2 pixels on each side, so the focus cue sits inside the
				// border lines.
				ClientRect.Inflate(-2, -2);
				ControlPaint.DrawFocusRectangle(e.Graphics, ClientRect);
			}

		}

		public Icon Icon
		{

			get
			{
				return IIcon;
			}

			set
			{
				IIcon = value;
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

		private Icon IIcon;

		private Color IFrameColor = Common.DefaultFrameColor;
	}

}
