/*
 * Label that draws its own text, cutting it to fit the width with an ellipsis and placing it by
 * the Alignment property. When the Focused field is true, it also draws a focus rectangle.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TimeChannelViewer {
	public class LabelControl: Label {
		private ToolTip IToolTip = new ToolTip();
		private StringAlignment IAlignment = StringAlignment.Far;
		/// <summary>
		/// Hides Control.Focused with a plain field, so the focus rectangle follows whatever
		/// outside code sets here, not real input focus.
		/// </summary>
		public new bool Focused = false;

		public LabelControl(): base() {
			// UserPaint makes OnPaint draw everything; double buffering avoids flicker on repaint.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);
		}

		protected override void OnPaint(PaintEventArgs e) {
			int x = 0;
			Rectangle rect = ClientRectangle;
			StringFormat StringFormat = new StringFormat(StringFormatFlags.LineLimit);
			StringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			StringFormat.Alignment = IAlignment;
			string S;

			S = Text;
			SizeF text_size = e.Graphics.MeasureString(S,Font);
			if (text_size.Width>Width) {
				// Drops one character at a time until text plus "..." fits; text that never fits
				// ends as just "...".
				while (S.Length>0 && e.Graphics.MeasureString(S+"...",Font).Width>Width) {
					S = S.Substring(0,S.Length-1);
				}
				S = S+"...";
			}

			switch(StringFormat.Alignment) {
			case StringAlignment.Far:
				// With Far alignment the drawing point is where the text ends, so the text stays 4
				// pixels inside the right edge.
				x = rect.X+rect.Width-4;
				break;
			case StringAlignment.Near:
				x = rect.X;
				break;
			case StringAlignment.Center:
				x = rect.X+rect.Width/2;
				break;
			}

			using (SolidBrush b = new SolidBrush(ForeColor)) e.Graphics.DrawString(S,Font,b,x,5,StringFormat);
			StringFormat.Dispose();

			// Показываем активность контрола
			if (Focused) {
				ControlPaint.DrawFocusRectangle(e.Graphics,rect,Color.White,Color.Black);
			}
		}

		public string ToolTip {
			set {
				IToolTip.SetToolTip(this,value);
			}
		}

		public StringAlignment Alignment {
			get{return IAlignment;}
			set{IAlignment = value;}
		}
	}
}
