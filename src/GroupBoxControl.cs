/*
 * Group box that paints itself with double buffering: it fills the client area with BackColor,
 * draws a 2-pixel frame in FrameColor, then draws an optional icon at IconLocation, with no
 * caption text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class GroupBoxControl : GroupBox
	{
		public GroupBoxControl()
		{
			// User painting with double buffering replaces the standard group box drawing.
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer,
				true);
		}
		
		private Color IFrameColor = Common.DefaultFrameColor;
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
		
		/// <summary>
		/// Write-only; leaving it null skips the icon in OnPaint.
		/// </summary>
		private Icon IIcon;
		public Icon Icon
		{
			set
			{
				IIcon = value;
			}
		}
		
		private Point IIconLocation;
		public Point IconLocation
		{
			get
			{
				return IIconLocation;
			}
			set
			{
				IIconLocation = value;
			}
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = this.ClientRectangle;
			
			using (SolidBrush b = new SolidBrush(this.BackColor)) e.Graphics.FillRectangle(b, r);
			using (Pen p = new Pen(IFrameColor, 2)) e.Graphics.DrawRectangle(p, r);

			if (IIcon != null)
			{
				e.Graphics.DrawIcon(IIcon, IIconLocation.X, IIconLocation.Y);
			}
		}
	}
}
