/*
 * Static helpers shared across the viewer: HSL-based colour variants, a yes/no prompt, a period
 * tooltip, theme detection and localized text. Outside Mono, LoadLibs binds a native text export.
 * GetString uses that export whenever the library handle is set, and otherwise reads the
 * assembly's string resources. LoadLibs must therefore run before GetString for the native path to
 * be used, and UnloadLibs releases the handle afterwards.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using System.Drawing;
using CalendarViewer;

namespace TimeChannelViewer
{
	public class Common
	{
		public static Color DefaultFrameColor = SystemColors.ActiveBorder;
		public static Color DefaultDayTypeFrameDisabledColor = SystemColors.Control;
		public const int WM_THEMECHANGED = 0x031A;
		
		public enum TimeChangeType
		{
			Start = 0,
			Stop = 1,
			Move = 2,
			MoveLeft = 3,
			MoveRight = 4
		}
		
		public enum GridStepType
		{
			FiveMinutes = 2,
			TenMinutes = 4,
			FifteenMinutes = 6,
			HalfHour = 12,
			Hour = 24
		}

		public static DialogResult YesNoMessage(string Message, MessageBoxDefaultButton MessageBoxDefaultButton)
		{
			return MessageBox.Show(
				Message,
				"Time Channel Viewer",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				MessageBoxDefaultButton
				);
		}

		public const string ConflictingPeriodText = "...";
		public static Color FrameColor = Color.FromArgb(127, 157, 185);
		public static Color FillColor = Color.FromArgb(234, 240, 232);
		public const string EndOfDay = "24:00";

		public static Color DayTypeFrameDisabledColor = Color.FromArgb(189, 207, 214);
		public static bool IsRunningOnMono()
		{
			return (Type.GetType("Mono.Runtime") != null);
		}
	
		/// <summary>
		/// The Mono check runs first and &amp;&amp; short-circuits, so the UxTheme import is never
		/// called under Mono.
		/// </summary>
		public static bool IsThemed()
		{
			return (!IsRunningOnMono() && IsAppThemed());
		}
	
		static IntPtr PtrEXOGlib;
		static EXOmsgTaskGetClientMsg GetMsgDelegate;
		
		[DllImport("UxTheme", CharSet=CharSet.Auto)]
		public static extern bool IsAppThemed();

		[DllImport("kernel32.dll")]
		static extern IntPtr LoadLibrary(string dllToLoad);

		[DllImport("kernel32.dll")]
		static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

		[DllImport("kernel32.dll")]
		static extern bool FreeLibrary(IntPtr hModule);

		public static void LoadLibs()
		{
			if (!IsRunningOnMono())
			{
				// If the DLL cannot be loaded, the handle stays zero and GetString falls back to
				// the embedded resources.
				PtrEXOGlib = LoadLibrary("EXOGLib.DLL");
				if (PtrEXOGlib != IntPtr.Zero)
				{
					IntPtr GetMsgPtr = GetProcAddress(PtrEXOGlib, "EXOmsgTaskGetClientMsg");
					if (GetMsgPtr != IntPtr.Zero)
					{
						GetMsgDelegate = (EXOmsgTaskGetClientMsg)Marshal.GetDelegateForFunctionPointer(GetMsgPtr, typeof(EXOmsgTaskGetClientMsg));
					}
				}
			}
		}

		public static void UnloadLibs()
		{
			if (!IsRunningOnMono())
			{
				FreeLibrary(PtrEXOGlib);
			}
		}
	
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		delegate string EXOmsgTaskGetClientMsg(
			int TheClient,
			string MsgFile,
			int MsgCode,
			int InFlags,
			int OutFlags
			);

		public static string LanguageFile = "Prod:\\Texts\\Time Channel Viewer.";
		
		/// <summary>
		/// Appended to LanguageFile; a culture whose three-letter Windows name is ENU yields
		/// "Prod:\Texts\Time Channel Viewer.ENU".
		/// </summary>
		public static string LanguageExt = CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;

		static ResourceManager StringResources =
			new ResourceManager("TimeChannelViewer.Strings", Assembly.GetExecutingAssembly());

		public static string GetString(Int32 Index)
		{
			string res;
			// The same Index serves as the native message code and, in the fallback, as the
			// resource key: 42 becomes key "42" for the current culture, and ResourceManager
			// returns null for an absent key.
			if (PtrEXOGlib != IntPtr.Zero)
			{
				res =  GetMsgDelegate(
					0,
					LanguageFile + LanguageExt,
					Index,
					0,
					0
					);
			}
		  else
		  {
				res =  StringResources.GetString(Index.ToString(), CultureInfo.CurrentCulture);
			}
			return res;
		}

		public static Color GetBrightColor(Color Color)
		{
			// Hue is scaled from degrees to the 0–1 range HSLtoRGB expects, and lightness is
			// raised by 60%, so 0.5 becomes 0.8; channels pushed past 255 by lightness above 1 are
			// capped in HSLtoRGB.
			double H = Color.GetHue() / 360.0;
			double S = Color.GetSaturation();
			double L = Color.GetBrightness();
			L = L * 1.6;
			return HSLtoRGB(H, S, L);
		}

		public static Color GetGrayedOutColor(Color Color)
		{
			// Halves each channel and adds a fixed offset, pulling the colour toward light grey:
			// black gives (105, 113, 107) and white gives (232, 240, 234), since 255 / 2 is 127 in
			// integer division.
			int Rr = (Color.R / 2) + 105;
			int Gr = (Color.G / 2) + 113;
			int Br = (Color.B / 2) + 107;
			if (Rr > 255)
				Rr = 255;
			if (Gr > 255)
				Gr = 255;
			if (Br > 255)
				Br = 255;
			return Color.FromArgb(Rr, Gr, Br);
		}

		public static Color GetGrayedOutColor2(Color Color)
		{
			double H = Color.GetHue() / 360.0;
			double S = Color.GetSaturation();
			// The measured saturation is overwritten with almost none, so the colour keeps only its
			// lightness.
			S = 0.001;
			double L = Color.GetBrightness();
			return HSLtoRGB(H, S, L);
		}

		/// <summary>
		/// Shows start and end in the culture's short time pattern, 15 pixels right of the cursor
		/// in tpc's coordinates, for 2000 ms.
		/// </summary>
		public static void ShowToolTip(TimePeriodControl tpc, ToolTip tt)
		{
			Point p = tpc.PointToClient(Control.MousePosition);
			p.X = p.X+15;
			string tstart = (new TimePeriodTime(tpc.Start)).ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);
			string tstop = (new TimePeriodTime(tpc.End)).ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);
			tt.Show(tstart + " - " + tstop, tpc, p, 2000);
		}

		// Converts an HLS color value into an RGB color value
		public static Color HSLtoRGB(Double H, Double S, Double L)
		{
			// H, S and L are fractions in 0–1. With L at 0 the result is black; with S exactly 0
			// it is grey at L × 255, truncated, so L = 0.5 gives 127.
			Int32 R = 0;
			Int32 G = 0; 
			Int32 B = 0;
			Double temp1;
			Double temp2;
			if (L == 0)
			{
				R = 0;
				G = 0;
				B = 0;
			}
			else if (S == 0)
			{
				R = (Int32)(L * 255.0);
				G = R;
				B = R;
			}
			else 
			{
				// Each channel takes the hue shifted by +1/3, 0 and −1/3, wrapped into 0–1, and is
				// interpolated between temp1 and temp2. For pure red (H = 0, S = 1, L = 0.5),
				// temp2 = 1 and temp1 = 0, so R (hue 1/3) gives 1 → 255, G (hue 0) gives 0, and B
				// (hue 2/3) gives 0.
				temp2 = (L <= 0.5 ? (L * (1.0 + S)) : ((L + S) - L * S));
				temp1 = 2.0 * L - temp2;
				double[] H_Components = {H + (1.0/3.0), H, H - (1.0/3.0)};
				double[] C = {0.0, 0.0, 0.0};
				for (Int32 I = 0; I < 3; I++)
				{
					if (H_Components[I] < 0) 
						H_Components[I] = H_Components[I] + 1.0;
					if (H_Components[I] > 1) 
						H_Components[I] = H_Components[I] - 1.0;
					if ((6.0 * H_Components[I]) < 1) 
						C[I] = temp1 + (temp2 - temp1) * H_Components[I] * 6.0;
					else if ((2.0 * H_Components[I]) < 1) 
						C[I] = temp2;
					else if ((3.0 * H_Components[I]) < 2) 
						C[I] = temp1 + (temp2 - temp1) * ((2.0 / 3.0) - H_Components[I]) * 6.0;
					else 
						C[I] = temp1;
				}

				R = (Int32)(C[0] * 255.0);
				G = (Int32)(C[1] * 255.0);
				B = (Int32)(C[2] * 255.0);
			}
			if (R > 255)
				R = 255;
			if (G > 255)
				G = 255;
			if (B > 255)
				B = 255;
			return Color.FromArgb(R, G, B);
		}
	}
}
