/*
 * Displays a set of days of the year, given as day and month, in a four-column list and lets the
 * user change them in DaySelectorForm. gAddItems writes each DaySelectorItem's "d.m." text into
 * the grid row by row, and moGetDSIItems later parses that text back into items, so the list view
 * text is the only store of the selection. The Edit button hands the parsed items to the dialog
 * and, on OK, replaces the grid with the dialog's items. peChanged is raised after each add, clear
 * and accepted edit. DaySelectorItem converts between a date and its text, and DSIComparer orders
 * items by full date.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Quabemex;
using Devices;

namespace Quabemex
{
	/// <summary>
	/// Panel showing selected days with a button to edit them.
	/// </summary>
	public class DaySelectorControl : System.Windows.Forms.Panel
	{

		#region Constructors and destructor

		public DaySelectorControl()
		{
			// The list gets Width - 80 of these 404 pixels and the button sits at Width - 78, so
			// this size must be set before both.
			Size = new Size(404,150);

			ColumnHeader oHK1 = new ColumnHeader();
			oHK1.Width = ciColumnWidth;
			ColumnHeader oHK2 = new ColumnHeader();
			oHK2.Width = ciColumnWidth;
			ColumnHeader oHK3 = new ColumnHeader();
			oHK3.Width = ciColumnWidth;
			ColumnHeader oHK4 = new ColumnHeader();
			oHK4.Width = ciColumnWidth;
			
			foListView = new ListView();
			foListView.Parent = this;
			foListView.Location = new Point(3, 3);
			foListView.Size = new Size(Width - 80, Height);
			foListView.FullRowSelect = true;
			foListView.HeaderStyle = ColumnHeaderStyle.None;
			foListView.MultiSelect = false;
			foListView.View = View.Details;
			foListView.Dock = DockStyle.Left;
			foListView.Columns.AddRange(new ColumnHeader[] {oHK1, oHK2, oHK3, oHK4});

			foButtonEdit = new Button();
			foButtonEdit.Text = "Edit...";
			foButtonEdit.Location = new Point(Width - 78, 3);
			foButtonEdit.Size = new Size(75, 23);
			foButtonEdit.Parent = this;
			foButtonEdit.FlatStyle = FlatStyle.System;
			foButtonEdit.Click += new System.EventHandler(mbtnEdit_Click);

			BorderStyle = BorderStyle.FixedSingle;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Add items to the control
		/// </summary>
		public void gAddItems(ArrayList oItems)
		{
			ListViewItem oListItem = null;			
			
			int i = 0;
			foreach(DaySelectorItem oItem in oItems)
			{
				if (oListItem == null) oListItem = new ListViewItem();

				// With four columns, item i goes to column i % 4. For example, six items give row
				// one with items 0 to 3, added at i = 3, and row two with items 4 and 5, added
				// after the loop as a partial row.
				if ((i % foListView.Columns.Count) == 0) oListItem.Text = oItem.ToString();
				else oListItem.SubItems.Add(oItem.ToString());

				if ((i != 0) && ((i % foListView.Columns.Count) == (foListView.Columns.Count-1)))
				{
					foListView.Items.Add(oListItem);
					oListItem = null;
				}
				i++;
			}
			if (oListItem != null) foListView.Items.Add(oListItem);
			// fiCount counts items, not rows, and adds to any earlier count; gClear and
			// mUpdateDates reset it.
			fiCount += i;
			mDoChanged();
		}

		/// <summary>
		/// Clear all items that have been added
		/// </summary>
		public void gClear()
		{
			foListView.Items.Clear();
			fiCount = 0;
			mDoChanged();
		}

		#region giCount
		public int giCount()
		{
			return fiCount;
		}
		#endregion
		
		#region mDoChanged
		protected void mDoChanged()
		{
			if(this.peChanged != null)
				peChanged(this, new EventArgs());
		}
		#endregion ///:~

		protected void mbtnEdit_Click(object sender, EventArgs e)
		{
			// load the form
			using (DaySelectorForm oForm = new DaySelectorForm())
			{
				// The dialog receives items rebuilt from the grid text, not the objects originally
				// passed to gAddItems.
				ArrayList oItems = moGetDSIItems();
				oForm.gPassData(oItems);
			
				if (oForm.ShowDialog() != DialogResult.OK)
					return;

				mUpdateDates(oForm.poItems);
			}
		}

		private void mUpdateDates(ArrayList oItems)
		{
			foListView.BeginUpdate();
			try
			{
				foListView.Items.Clear();
				fiCount = 0;
				gAddItems(oItems);
			}
			finally
			{
				foListView.EndUpdate();
			}
			// peChanged fires twice for one edit: once inside gAddItems and once here after
			// EndUpdate.
			mDoChanged();
		}

		private ArrayList moGetDSIItems()
		{
			ArrayList oSelected = new ArrayList();
			
			int iSub;
			foreach (ListViewItem oListItem in foListView.Items)
			{
				
				for(iSub = 0; iSub < oListItem.SubItems.Count; iSub++)
				{
					string sData = oListItem.SubItems[iSub].Text;
					if (sData == "")
						continue;

					DaySelectorItem oItem = new DaySelectorItem();
					int iDay = 0;
					int iMonth = 0;
					// Cells that do not parse are dropped without notice; each kept cell gets its
					// year from giYearFor.
					if (oItem.gbConvertString(sData, ref iDay, ref iMonth))
					{
						oItem.poDate = new System.DateTime(DaySelectorItem.giYearFor(iDay, iMonth), iMonth, iDay);
						oSelected.Add(oItem);
					}
				}				
			}
			return oSelected;
		}
		
		#endregion // Methods
		
		#region Properties

		public ArrayList poItems
		{
			get
			{
				// Parses the grid on every read, so each call returns a new list.
				return moGetDSIItems();
			}
		}

		#region peChanged
		/// <summary>
		/// A plain delegate property, not an event: assigning replaces any handler already set.
		/// </summary>
		public EventHandler peChanged
		{
			get
			{
				return feChanged;
			}
			set
			{
				feChanged = value;
			}
		}
		#endregion

		#endregion // Properties
		
		#region Variables

		private const int ciColumnWidth = 45;

		#region foListView
		protected ListView foListView;
		#endregion

		#region foButtonEdit
		protected Button foButtonEdit;
		#endregion

		#region feChanged
		protected EventHandler feChanged;
		#endregion

		#region fiCount
		protected int fiCount;
		#endregion
		#endregion // Variables
	}

	/// <summary>
	/// Implements one day in the cycle
	/// </summary>
	public class DaySelectorItem 
	{
		#region Properties

		public System.DateTime poDate
		{
			get
			{
				return foDate;
			}		
			set
			{
				foDate = value;
			}		
		}


		#endregion // Properties

		#region Constructors and destructor

		/// <summary>
		/// Default ctor
		/// </summary>
		public DaySelectorItem() 
		{
		}

		/// <summary>
		/// Copy cotr
		/// </summary>
		public DaySelectorItem(DaySelectorItem oItem)
		{
			foDate = oItem.poDate;
		}

		#endregion

		#region Variables

		#region foDate
		private System.DateTime foDate;
		#endregion

		#endregion // Variables

		#region Methods

		/// <summary>
		/// Return textual representation of the item
		/// </summary>
		/// <returns>textual representation</returns>
		public override string ToString() 
		{
			// Day and month without padding, e.g. 5 March gives "5.3.", the form gbConvertString
			// reads back.
			return string.Format("{0}.{1}.", foDate.Day, foDate.Month);
		}

		/// <summary>
		/// Check whether passed string is convertible to this time item
		/// </summary>
		/// <param name="sDate">test string</param>
		/// <returns>true if sDate is convertible</returns>
		public bool gbValidateString (string sDate)
		{
			int iDay = 0;
			int iMonth = 0;
			return gbConvertString(sDate, ref iDay, ref iMonth);
		}

		/// <summary>
		/// Takes the date from the ToString form "d.m.", in the current year as the control does,
		/// or for 29 February in a common year the next leap year.
		/// </summary>
		/// <returns>false if sDate is not convertible</returns>
		public bool gbFromString (string sDate)
		{
			int iDay = 0;
			int iMonth = 0;
			if (!gbConvertString(sDate, ref iDay, ref iMonth))
				return false;
			foDate = new System.DateTime(giYearFor(iDay, iMonth), iMonth, iDay);
			return true;
		}

		/// <summary>
		/// The current year, or for 29 February in a common year the next leap year.
		/// </summary>
		public static int giYearFor(int iDay, int iMonth)
		{
			// Moves forward a year at a time until the day fits. For example, 29 February asked in
			// 2025 tries 2025, 2026 and 2027, all with 28 days, and returns 2028.
			int iYear = System.DateTime.Now.Year;
			while (iDay > System.DateTime.DaysInMonth(iYear, iMonth)) iYear++;
			return iYear;
		}

		public bool gbConvertString (string sDate, ref int iDay, ref int iMonth)
		{
			iDay = 0; 
			iMonth = 0;
			
			int iIndex = sDate.IndexOf(".");
			if (iIndex < 0)
				return false;

			string sDay = sDate.Substring(0, iIndex);
			if (sDay == "")
				return false;
			
			iDay = Lib.giStrToIntDef(sDay, 0);
			if (iDay == 0) return false;

			if (sDate.Length - iIndex - 2 < 0)
				return false;
			// Takes the text after the first dot minus its last character, the closing dot of the
			// ToString form: "12.10." gives index 2, length 6 - 2 - 2 = 2, month "10"; "5." fails
			// the length check above.
			string sMonth = sDate.Substring(iIndex + 1, sDate.Length - iIndex - 2);
			if (sMonth == "")
				return false;
			
			iMonth = Lib.giStrToIntDef(sMonth, 0);
			if ((iMonth < 1) || (iMonth > 12)) return false;

			// validate if that day can occur in given month
			int iDays = Lib.giGetNumberOfDays(iMonth, true);
			// The day must not exceed the count Lib.giGetNumberOfDays gives for the month; the
			// year is chosen later by giYearFor.
			if (iDay > iDays) return false;

			return true;
		}

		#endregion

	}

	#region DescriptionComparer
	public class DSIComparer : IComparer 
	{
		int IComparer.Compare( object x, object y ) 
		{
			DaySelectorItem oTemp1 = (DaySelectorItem)x;
			DaySelectorItem oTemp2 = (DaySelectorItem)y; 
			// Compares whole dates, year included, so a 29 February moved to a later leap year
			// sorts after all current-year days.
			return oTemp1.poDate.CompareTo(oTemp2.poDate);
		}
	}
	#endregion

}
