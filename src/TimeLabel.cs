using System;
using System.Windows.Forms;
using System.Drawing;

namespace TimeChannelViewer
{
	/// <summary>
	/// Клас для підпису у часовій шкалі. Переорінтований метод малювання для підпису у три рядки
	/// </summary>
	public class TimeLabel:Label
	{
		public TimeLabel()
		{

		}
		/// <summary>
		/// Переорінтований метод малювання для підпису у три рядки
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Split keeps a trailing '\r' from "\r\n" line endings in each piece, so captions are
			// expected to use bare '\n'.
			string[] items=this.Text.Split(new char[]{'\n'});
				// GetUpperBound(0) >= 2 means at least three pieces; captions with fewer than
				// three lines are not drawn at all, and pieces beyond the third are ignored.
				if(items.GetUpperBound(0)>=2)
				{
					using(StringFormat style=new StringFormat())
					using(SolidBrush b=new SolidBrush(this.ForeColor))
					{
						style.Alignment=StringAlignment.Center;
						// The three lines are centred on x = 43 at y = 5, 20 and 37, so the layout
						// assumes a label about 86 pixels wide.
						e.Graphics.DrawString(items[0],this.Font,b,43,5,style);
						e.Graphics.DrawString(items[1],this.Font,b,43,20,style);
						e.Graphics.DrawString(items[2],this.Font,b, 43 ,37,style);
					}
				}

		}
	}
	/// <summary>
	/// Доступ до заголовків всіх стани
	/// </summary>
	public class StateTitle
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		internal StateTitle(StateCheckBoxControl[] obj)
		{
			this.ObjRef=obj;
		}
		public string this[int index]
		{
			get
			{
				string back=null;
				// Out-of-range indexes return null instead of throwing; callers must handle a null
				// title.
				if (index>=this.ObjRef.GetLowerBound(0)&& index<=this.ObjRef.GetUpperBound(0))
				{
						back=this.ObjRef[index].Text;
				}
				return back;
			}
			set
			{
				// Assigning to an index outside the array is silently ignored.
				if (index>=this.ObjRef.GetLowerBound(0)&& index<=this.ObjRef.GetUpperBound(0))
				{
					this.ObjRef[index].Text=value;
				}
			}
		}
		StateCheckBoxControl[] ObjRef;
	}

	/// <summary>
	/// Доступ до кольорів видимих областей_чек боксів
	/// </summary>
	public class StateColor
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		internal StateColor(StateCheckBoxControl[] StateControls)
		{
			this.StateControls = StateControls;
		}
		public System.Drawing.Color this[int index]
		{
			get
			{
				// An out-of-range index yields opaque black, which cannot be told apart from a
				// state whose colour really is black.
				Color back=Color.FromArgb(0,0,0);
				if (index>=this.StateControls.GetLowerBound(0)&& index<=this.StateControls.GetUpperBound(0))
				{
					back=this.StateControls[index].BackColor;
				}
				return back;
			}
			set
			{
				if (index>=this.StateControls.GetLowerBound(0)&& index<=this.StateControls.GetUpperBound(0))
				{
					this.StateControls[index].BackColor=value;
				}
			}
		}

		StateCheckBoxControl[] StateControls;
	}

	/// <summary>
	/// Доступ до підказок всіх станів
	/// </summary>
	public class StateToolTip
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		internal StateToolTip(StateCheckBoxControl[] StateControls)
		{
			this.StateControls=StateControls;
		}
		public string this[int index]
		{
			// The indexer is write-only; out-of-range writes are dropped without error.
			set
			{
				if (index>=this.StateControls.GetLowerBound(0)&& index<=this.StateControls.GetUpperBound(0))
				{
					this.StateControls[index].ToolTip=value;
				}
			}
		}
		
		StateCheckBoxControl[] StateControls;
	}
	/// <summary>
	/// Доступ до типів днів
	/// </summary>
	public class DayTypes
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		internal DayTypes(DayTypeControl[] obj)
		{
			this.ObjRef=obj;
		}
		public DayTypeControl this[int index]
		{
			get
			{
				DayTypeControl back=null;
				// Returns null for an index outside the array, so callers must check before using
				// the control.
				if (index >=this.ObjRef.GetLowerBound(0)&& index<=this.ObjRef.GetUpperBound(0))
					back=this.ObjRef[index];
				return back;
			}
		}
		DayTypeControl[] ObjRef;
	}
	/// <summary>
	/// Параметри події TimeScheduleEnabledChange
	/// </summary>
	public class TimeScheduleEnabledChangeEventArgs
		:EventArgs
	{
		public TimeScheduleEnabledChangeEventArgs(System.Collections.ArrayList Index, bool ChangeToEnabled)
		{
			this.Index = Index;
			this.ChangeToEnabled = ChangeToEnabled;
		}
		/// <summary>
		/// Відміна розкладу
		/// </summary>
		public bool Cancel;
		/// <summary>
		/// Індекси розкладу
		/// </summary>
		public System.Collections.ArrayList Index;
		/// <summary>
		/// Нове значення
		/// </summary>
		public bool ChangeToEnabled;
	}
	/// <summary>
	/// Параметри події TimeScheduleEnabledChanged
	/// </summary>
	public class TimeScheduleEnabledChangedEventArgs
		:EventArgs
	{
		public TimeScheduleEnabledChangedEventArgs(System.Collections.ArrayList Index)
		{
			this.Index = Index;
		}
		public System.Collections.ArrayList Index;
	}

	/// <summary>
	/// Параметри події TimeScheduleChange
	/// </summary>
	public class TimeScheduleChangeEventArgs
		:EventArgs
	{
		public TimeScheduleChangeEventArgs()
		{
		}

		/// <summary>
		/// Відміна змін
		/// </summary>
		public bool Cancel;
	}
}
