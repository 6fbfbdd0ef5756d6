/*
 * Owner-drawn tab control plus an icon store. IconCollection keeps icons in an ArrayList, and its
 * indexer returns null and ignores writes past the end. The TabControl subclass fills and frames
 * the page area in its own back colour. It then draws each tab header as a framed rectangle with
 * an optional icon and centred text, joins the selected tab to its page, and marks focus. Alt
 * mnemonics in tab texts select pages.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	public class IconList
	{
		public IconCollection Icons = new IconCollection();
		public void Clear()
		{
			Icons.Clear();
		}
	}
	
	public class IconCollection
	{
		private ArrayList Icons = new ArrayList();
		
		public void Add(Icon Icon)
		{
			Icons.Add(Icon);
		}
	
		public Icon this[int index]
		{
			get
			{
				// With 3 icons, index 3 or above reads as null, and a write there is dropped.
				if (Icons.Count > index)
					return (Icon)Icons[index];
				else
					return null;
			}
			set
			{
				if (Icons.Count > index)
					Icons[index] = value;
			}
		}
		
		public void Clear()
		{
			Icons.Clear();
		}
		
		public int Count { get { return Icons.Count; } }

		public IEnumerator GetEnumerator()
		{
			return Icons.GetEnumerator();
		}
	}

	public class TabControl : System.Windows.Forms.TabControl
	{
		private Color IBackColor;
		private Color IFrameColor = Common.DefaultFrameColor;
		public IconList IconList;
		
		public TabControl()
		{
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer,
				true);
		}
		
		/// <summary>
		/// Selects the first page whose text carries the mnemonic, such as "&amp;Week" with Alt+W,
		/// and returns true; false lets other controls handle the key.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode) 
		{  
			for(int i = 0; i < this.TabCount; i++)
			{  
				if(Control.IsMnemonic(charCode, this.TabPages[i].Text))
				{
					this.SelectedTab = this.TabPages[i];
					return true;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Hides the base BackColor. While it is empty, OnPaint copies the parent's colour into it
		/// before the visibility check and keeps it, so Parent must be set when painting.
		/// </summary>
		public new Color BackColor 
		{
			get { return this.IBackColor;}
			set
			{
				this.IBackColor = value;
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
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle pagesRect = this.ClientRectangle;
			Rectangle tabsRect = this.DisplayRectangle;
			int borderWidth = SystemInformation.Border3DSize.Width;
			Brush b;
			if (IBackColor.IsEmpty)
				IBackColor = this.Parent.BackColor;
			if (!this.Visible)
				return;
			
			Pen pen = new Pen(IFrameColor);
			// DisplayRectangle is the page area; inflating it by the 3D border width covers the
			// page border, and the selected page gets the same colour so its surface matches.
			tabsRect.Inflate(borderWidth, borderWidth);
			if (null != this.SelectedTab)
				this.SelectedTab.BackColor = IBackColor;
			using (SolidBrush fill = new SolidBrush(IBackColor)) e.Graphics.FillRectangle(fill, tabsRect);
			e.Graphics.DrawRectangle(pen, tabsRect);
			pen.Dispose();
			// The clip keeps the page width but spans the full client height, so tab headers above
			// the page area are still drawn.
			Rectangle clipRect = new Rectangle(tabsRect.Left, pagesRect.Top, tabsRect.Width, pagesRect.Height);
			e.Graphics.SetClip(clipRect);

			//Draw section
			for (int i=0;i<this.TabCount;i++)
			{
				Rectangle tabRect = this.GetTabRect(i);
				RectangleF tabTextArea = this.GetTabRect(i);
				Point[] pts = new Point[5];
				pts[0] = new Point(tabRect.Left, tabRect.Bottom);
				pts[1] = new Point(tabRect.Left, tabRect.Top );
				pts[2] = new Point(tabRect.Right, tabRect.Top);
				pts[3] = new Point(tabRect.Right, tabRect.Bottom);
				pts[4] = new Point(tabRect.Left, tabRect.Bottom);
					
				b = new SolidBrush(IBackColor);
				e.Graphics.FillPolygon(b, pts);
				using (Pen frame = new Pen(IFrameColor)) e.Graphics.DrawPolygon(frame, pts);
				b.Dispose();

				// Two lines in the back colour over the tab's bottom edge erase the frame there,
				// so the selected tab opens into the page.
				if (this.SelectedIndex == i)
				{
					Pen p2 = new Pen(IBackColor);
					e.Graphics.DrawLine(p2, tabRect.Left + 1, tabRect.Bottom, tabRect.Right - 1, tabRect.Bottom);
					e.Graphics.DrawLine(p2, tabRect.Left + 1, tabRect.Bottom + 1, tabRect.Right - 1, tabRect.Bottom + 1);
					p2.Dispose();
				}

				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				b = new SolidBrush(this.TabPages[i].ForeColor);
				// The icon comes from IconList at the page's ImageIndex, while the text shift uses
				// the width of the base ImageList image at that index plus 7; both lists need that
				// index.
				if (this.TabPages[i].ImageIndex != -1)
				{
					e.Graphics.DrawIcon(this.IconList.Icons[this.TabPages[i].ImageIndex], (int)tabTextArea.Left + 7, (int)tabTextArea.Top + 3);
					borderWidth = ImageList.Images[this.TabPages[i].ImageIndex].Width + 7;
					RectangleF tabTextAreaAfterIcon = new RectangleF(tabTextArea.X + borderWidth, tabTextArea.Y, tabTextArea.Width - borderWidth, tabTextArea.Height);
					e.Graphics.DrawString(this.TabPages[i].Text, this.TabPages[i].Font, b, tabTextAreaAfterIcon, sf);
				}
				else 
				{
					e.Graphics.DrawString(this.TabPages[i].Text, this.TabPages[i].Font, b, tabTextArea, sf);
				}
				b.Dispose();
				sf.Dispose();
			}

			// The focus rectangle sits 2 pixels inside the selected tab.
			if (this.Focused)
			{
				Rectangle r = this.GetTabRect(this.SelectedIndex);
				r.Inflate(-2,-2);
				System.Windows.Forms.ControlPaint.DrawFocusRectangle(
					e.Graphics, r, Color.White, Color.Black);
			}
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Fills with the parent's colour so areas outside the tabs and pages blend with the
			// parent.
			using (SolidBrush b = new SolidBrush(this.Parent.BackColor)) e.Graphics.FillRectangle(b, e.ClipRectangle);
		}
	}
}
