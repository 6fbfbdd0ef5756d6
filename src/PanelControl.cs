/*
 * Panel that can show an icon at IconLocation. The icon is drawn only when IconVisible is true and
 * an icon has been set. It is drawn before base.OnPaint, so Paint handlers draw on top of it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class PanelControl : Panel
	{

		public PanelControl()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Both conditions must hold: the flag alone, or the icon alone, draws nothing.
			if (IIconVisible && IIcon != null)
			{
				e.Graphics.DrawIcon(IIcon, IIconLocation.X, IIconLocation.Y);
			}
			base.OnPaint(e);
		}

		public Icon Icon
		{

			set
			{
				IIcon = value;
			}

		}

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

		public bool IconVisible
		{

			get
			{
				return IIconVisible;
			}

			set
			{
				IIconVisible = value;
			}

		}

		//background icon of the panel

		private Icon IIcon;

		private Point IIconLocation;
		private bool IIconVisible;
	}

}
