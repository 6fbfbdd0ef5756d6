/*
 * Time of day from 00:00 to 24:00 held as Hour and Minute. The Common.EndOfDay text maps to 24:00.
 * Parsing and formatting go through DateTime.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TimeChannelViewer
{
	/// <summary>
	/// Eine Zeit für das Zeitprogramm, z.B. 00:00, 15:15, 24:00 ...
	/// </summary>
	/// <remarks></remarks>
	public class TimePeriodTime
	{

		public TimePeriodTime(string Time)
		{
			if (Time == Common.EndOfDay)
			{
				Hour = 24;
				Minute = 0;
			}
			else
			{
				// Other text is parsed as a time on a fixed date, so text DateTime.Parse rejects
				// throws.
				DateTime d = DateTime.Parse("2005-01-01 " + Time);
				Hour = d.Hour;
				Minute = d.Minute;
			}
		}

		public void IsStart()
		{
			if (Hour == 24 && Minute == 0)
			{
				Hour = 0;
			}
		}

		public void IsEnd()
		{
			if (Hour == 0 && Minute == 0)
			{
				Hour = 24;
			}
		}

		/// <summary>
		/// DateTime cannot hold 24:00, so that time is formatted as 00:00.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			if (Hour == 24 && Minute == 0)
			{
				DateTime d = DateTime.Parse("2005-01-01 " + "00:00:00");
				return d.ToString(format, provider);
			}
			else
			{
				return DateTime.Parse("2005-01-01 " + string.Format("{0:00}:{1:00}", Hour, Minute) + ":00").ToString(format, provider);
			}
		}

		public override string ToString()
		{
			return string.Format("{0:00}:{1:00}", Hour, Minute);
		}

		public void AddMinutes(int value)
		{
			Minute += value;
			// 23:50 plus 20 carries to 24:10 and is clamped to 24:00. 00:10 minus 20 becomes -1:50
			// and is clamped to 00:00.
			while (Minute >= 60)
			{
				Minute -= 60;
				Hour += 1;
			}

			while (Minute < 0)
			{
				Minute += 60;
				Hour -= 1;
			}

			if (Hour >= 24)
			{
				if (Minute >= 0)
				{
					Hour = 24;
					Minute = 0;
				}
			}

			if (Hour < 0)
			{
				Hour = 0;
				Minute = 0;
			}
		}

		public int Hour, Minute;
	}

}
