using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quabemex
{
	/// <summary>
	/// Dialog for selecting days of the year on a calendar.
	/// </summary>
	public class DaySelectorForm : System.Windows.Forms.Form
	{
		#region Formcontrols

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.MonthCalendar mcCalendar;
		private System.Windows.Forms.ContextMenu popCalendar;
		private System.Windows.Forms.MenuItem miSelectMonth;
		private System.Windows.Forms.MenuItem miDeselectMonth;
		private System.Windows.Forms.MenuItem miInvertMonth;
		private System.Windows.Forms.MenuItem miSelectYear;
		private System.Windows.Forms.MenuItem miDeselectYear;
		private System.Windows.Forms.MenuItem miInvertYear;
		#endregion

		#region Constructors and destructor

		public DaySelectorForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates popCalendar.
			mBuildMenu();
			
			foItems = new ArrayList();

			// create the comparer
			foComparer = new DSIComparer();
			
			Icon = Devices.IconManagers.oSmall.poProperties;

			Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize), Briritor.Data.LocalizePriority.lpDependOnIndependent);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.mcCalendar = new System.Windows.Forms.MonthCalendar();
			this.popCalendar = new System.Windows.Forms.ContextMenu();
			this.pnlMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(562, 447);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Location = new System.Drawing.Point(482, 447);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.mcCalendar);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(642, 440);
			this.pnlMain.TabIndex = 2;
			// 
			// mcCalendar
			// 
			this.mcCalendar.CalendarDimensions = new System.Drawing.Size(4, 3);
			this.mcCalendar.ContextMenu = this.popCalendar;
			this.mcCalendar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mcCalendar.Location = new System.Drawing.Point(0, 0);
			this.mcCalendar.MaxSelectionCount = 1;
			this.mcCalendar.Name = "mcCalendar";
			this.mcCalendar.ScrollChange = 12;
			this.mcCalendar.ShowToday = false;
			this.mcCalendar.ShowTodayCircle = false;
			this.mcCalendar.TabIndex = 0;
			this.mcCalendar.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.mcCalendar_DateSelected);
			// 
			// DaySelectorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(642, 476);
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DaySelectorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closed += new System.EventHandler(this.DaySelectorForm_Closed);
			this.pnlMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Variables

		protected string fsBadDate = "Entered date is incorrect.";
		protected string fsDateAlreadyExist = "Date already entered.";

		#region foItems

		protected ArrayList foItems = null;

		#endregion

		#endregion // Variables

		#region Properties

		public ArrayList poItems
		{
			get
			{
				return foItems;
			}
			set
			{
				foItems = value;
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Bolds each item's day and month in every year. poItems is not filled here; OK
		/// rebuilds it from the bolded dates.
		/// </summary>
		public void gPassData(ArrayList oItems) 
		{
			// add bolded dates
			foreach(DaySelectorItem oItem in oItems)
				mcCalendar.AddAnnuallyBoldedDate(oItem.poDate);
		}
			
		/// <summary>
		/// Check if the list already contains date with given values
		/// </summary>
		/// <returns>true if date is in list</returns>
		private bool mbContainsDate(DateTime oDate) 
		{
			foreach(DaySelectorItem oItem in foItems) 
			{
				if (oItem.poDate.Day != oDate.Day) 
					continue;
				
				if (oItem.poDate.Month != oDate.Month) 
					continue;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds poItems from the calendar's annually bolded dates. Each date is moved to the
		/// current year, except 29 February when the current year has none, which keeps its own
		/// year. Day-and-month duplicates are skipped. Sorting works because the other items
		/// then share one year.
		/// </summary>
		private void mBoldedToDSI() 
		{
			foreach(DateTime oDate in mcCalendar.AnnuallyBoldedDates)
			{
				if (mbContainsDate(oDate)) 
					continue;

				// if this date is not in the list, add it
				DaySelectorItem oItem = new DaySelectorItem();
				oItem.poDate = new System.DateTime(oDate.Day <= System.DateTime.DaysInMonth(System.DateTime.Now.Year, oDate.Month) ? System.DateTime.Now.Year : oDate.Year, oDate.Month, oDate.Day);
				foItems.Add(oItem);	
				
			}
			foItems.Sort(foComparer);
		}

		/// <summary>
		/// Matches day and month only, so year and time of day do not count.
		/// </summary>
		private bool mbBoldedDate(System.DateTime[] aoDates, System.DateTime oDate)
		{
			foreach(DateTime oItem in aoDates)
				if (oItem.Month == oDate.Month && oItem.Day == oDate.Day)
					return true;
			
			return false;
		}
		
		private void mSwitchSelected() 
		{
			// MaxSelectionCount is 1, so SelectionEnd is the single clicked day.
			if (mbBoldedDate(mcCalendar.AnnuallyBoldedDates, mcCalendar.SelectionEnd))
			{
				// item with this date is bolded, remove it
				mcCalendar.RemoveAnnuallyBoldedDate(mcCalendar.SelectionEnd);
			}
			else
			{
				// add new date
				mcCalendar.AddAnnuallyBoldedDate(mcCalendar.SelectionEnd);
			}
		}
		
		private void mBuildMenu()
		{
			miSelectMonth	= new MenuItem("Select month", new System.EventHandler(mSelectMonth_OnClick));
			miDeselectMonth	= new MenuItem("Deselect month", new System.EventHandler(mDeselectMonth_OnClick));
			miInvertMonth	= new MenuItem("Invert month", new System.EventHandler(mInvertMonth_OnClick));
			miSelectYear	= new MenuItem("Select year", new System.EventHandler(mSelectYear_OnClick));
			miDeselectYear	= new MenuItem("Deselect year", new System.EventHandler(mDeselectYear_OnClick));
			miInvertYear	= new MenuItem("Invert year", new System.EventHandler(mInvertYear_OnClick));

			popCalendar.MenuItems.Add(miSelectMonth);
			popCalendar.MenuItems.Add(miDeselectMonth);
			popCalendar.MenuItems.Add(miInvertMonth);
			popCalendar.MenuItems.Add(new MenuItem("-"));
			popCalendar.MenuItems.Add(miSelectYear);
			popCalendar.MenuItems.Add(miDeselectYear);
			popCalendar.MenuItems.Add(miInvertYear);
		}

		/// <summary>
		/// Applies the operation to the half-open range [oStart, oEnd) around SelectionStart. For
		/// example, 15 March gives 1 March up to 1 April, which is 31 days.
		/// </summary>
		private void mCalendarOperation(eCalendarOperationsType eType, eCalendarOperationsInterval eInterval)
		{
			// gets selection start
			System.DateTime oCurrentDate = mcCalendar.SelectionStart;
			// These are defaults only. For any other interval oStart equals oEnd, so the loop does
			// nothing.
			System.DateTime oStart = System.DateTime.Now;
			System.DateTime oEnd = System.DateTime.Now;

			switch(eInterval)
			{
				case eCalendarOperationsInterval.coiMonth:
					oStart = new DateTime(oCurrentDate.Year, oCurrentDate.Month, 1);
					oEnd = oStart.AddMonths(1);
					break;
				case eCalendarOperationsInterval.coiYear:
					oStart = new DateTime(oCurrentDate.Year, 1, 1);
					oEnd = oStart.AddYears(1);
					break;
			}
		
			/// ... iterate through all interval dates
			for(System.DateTime oCurrent = oStart; oCurrent < oEnd; oCurrent = oCurrent.AddDays(1))
			{
				switch(eType)
				{
					case eCalendarOperationsType.cotSelectAll:
					{
						/// ... mark all interval dates for bolding
						mcCalendar.AddAnnuallyBoldedDate(oCurrent);
						break;
					}
					case eCalendarOperationsType.cotDeselectAll:
					{
						/// ... mark all interval dates for unbolding
						mcCalendar.RemoveAnnuallyBoldedDate(oCurrent);
						break;
					}
					case eCalendarOperationsType.cotInvertSelection:
					{
						/// ... date is previously bolded -> unbold it
						if (mbBoldedDate(mcCalendar.AnnuallyBoldedDates, oCurrent))
						{
							// item with this date is bolded, remove it
							mcCalendar.RemoveAnnuallyBoldedDate(oCurrent);
						}
						else
						{
							// add new date
							mcCalendar.AddAnnuallyBoldedDate(oCurrent);
						}
						break;
					}
					default:
					{
						break;
					}
				}
			}
			/// ... apply bold changes
			mcCalendar.UpdateBoldedDates();
		}

		private void mLocalize()
		{
			Briritor.Data.Localizer.gLocalize(137, 101, this);
			Briritor.Data.Localizer.gLocalize(1, 102, btnCancel);
		}
		
		#region Events handler

		private void btnOk_Click(object sender, System.EventArgs e) 
		{ 
			// Runs before DialogResult is set, so poItems is complete when ShowDialog returns.
			mBoldedToDSI();

			DialogResult = DialogResult.OK; 
		}
		private void btnCancel_Click(object sender, System.EventArgs e) 
		{ 
			DialogResult = DialogResult.Cancel; 
		}
		private void mSelectMonth_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotSelectAll, eCalendarOperationsInterval.coiMonth);
		}
		private void mDeselectMonth_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotDeselectAll, eCalendarOperationsInterval.coiMonth);
		}
		private void mInvertMonth_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotInvertSelection, eCalendarOperationsInterval.coiMonth);
		}
		private void mSelectYear_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotSelectAll, eCalendarOperationsInterval.coiYear);
		}
		private void mDeselectYear_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotDeselectAll, eCalendarOperationsInterval.coiYear);
		}
		private void mInvertYear_OnClick(Object o, EventArgs args) 
		{
			mCalendarOperation(eCalendarOperationsType.cotInvertSelection, eCalendarOperationsInterval.coiYear);
		}
		#endregion // Events handler

		#endregion

		private DSIComparer foComparer;

		private void DaySelectorForm_Closed(object sender, System.EventArgs e)
		{
			// Pairs with the registration in the constructor. It runs when the dialog closes.
			Briritor.Data.Localizer.gUnregister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize));
		}

		private void mcCalendar_DateSelected(object sender, DateRangeEventArgs e)
		{
			// Each click toggles bold on the clicked day.
			mSwitchSelected();

			// switch min and max date and back, this is the way how to refresh 
			// the bolded dates

			DateTime oSaveMin = mcCalendar.MinDate;
			DateTime oSaveMax = mcCalendar.MaxDate;
			
			// the current range contains from its start to its end one month. 
			// the case that this is February with 28 days and the last Sunday was the 29th of January
			// this results in a range from january 29 to march 3. This is caused in class month calendar
			// this has nothing to do with having selected a date, as this first and last items from this range 
			// are just ignored for displaying. we only hopw to have all dates that will be shown as bolded.

			mcCalendar.MinDate = mcCalendar.GetDisplayRange(true).Start;
			mcCalendar.MaxDate = mcCalendar.GetDisplayRange(true).End;
			mcCalendar.UpdateBoldedDates();

			mcCalendar.MinDate = oSaveMin;  
			mcCalendar.MaxDate = oSaveMax;  
		}
	}
}
