/*
 * Shows a month, a week and a day drop-down list whose entries pair a numeric id with a localized
 * name from DeviceParamMonthWeekDay's static lists. gCreateControls builds all three from a
 * "month.week.day" string and selects the entries with matching ids. gsGetData turns the selection
 * back into that form, and gSetData selects from it again. Each selection change raises the
 * peChanged handler that was set when the combos were built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;
using Microsoft.Win32;
using System.Collections;

namespace Devices
{
	public class DeviceParamMonthWeekDayPanel : System.Windows.Forms.Panel
	{
		public System.Windows.Forms.ComboBox cmbMonth;
		public System.Windows.Forms.ComboBox cmbWeek;
		public System.Windows.Forms.ComboBox cmbDay;
		public EventHandler peChanged;

		public DeviceParamMonthWeekDayPanel()
		{
		}

		/// <summary>
		/// An unselected month or week gives 0 and an unselected day gives -1, for example
		/// "3.2.-1".
		/// </summary>
		public string gsGetData()
		{
			return string.Format("{0}.{1}.{2}", 
				cmbMonth.SelectedIndex != -1 ? ((CMonthWeekDayItem)cmbMonth.SelectedItem).piId : 0,
				cmbWeek.SelectedIndex != -1 ? ((CMonthWeekDayItem)cmbWeek.SelectedItem).piId : 0,
				cmbDay.SelectedIndex != -1 ? ((CMonthWeekDayItem)cmbDay.SelectedItem).piId : -1);

		}
		/// <summary>
		/// Each field is matched against the ids of its combo's entries. A value without exactly
		/// three parts selects the first entry of each list.
		/// </summary>
		public void gSetData(string sText)
		{
			string[] items = sText.Split('.');
			if(items.Length != 3)
			{
				this.cmbMonth.SelectedIndex = 0;
				this.cmbWeek.SelectedIndex = 0;
				this.cmbDay.SelectedIndex = 0;
			}
			else
			{
				mSelectById(this.cmbMonth, Lib.giStrToIntDef(items[0],0));
				mSelectById(this.cmbWeek, Lib.giStrToIntDef(items[1],0));
				mSelectById(this.cmbDay, Lib.giStrToIntDef(items[2],0));
			}
		}
		/// <summary>
		/// The last matching entry wins; with no match the selection is cleared to -1.
		/// </summary>
		private void mSelectById(ComboBox oCombo, int iId)
		{
			int iIndex = -1;
			for(int i=0;i<oCombo.Items.Count;i++)
				if(((CMonthWeekDayItem)oCombo.Items[i]).piId == iId)
					iIndex = i;
			oCombo.SelectedIndex = iIndex;
		}
		private void Changed(object sender, System.EventArgs e)
		{
			if(peChanged != null)
				peChanged(this, e);
		}

		/// <summary>
		/// Items are selected before the handler is attached, so filling raises nothing. The
		/// handler is bound to the peChanged delegate present now, so peChanged has to be set
		/// first, and a later change to it does not reach this combo.
		/// </summary>
		private ComboBox moCreateCombo(string sName, int iLeft, int iWidth, int iTabIndex, bool bForceReadOnly, ArrayList oItems, int iSelectedItem)
		{
			ComboBox oCombo = new ComboBox();
			oCombo.Location = new System.Drawing.Point(iLeft, 0);
			oCombo.Size = new System.Drawing.Size(iWidth,16);
			oCombo.Name = sName;
			oCombo.TabIndex = iTabIndex;
			oCombo.Enabled = ! bForceReadOnly;
			oCombo.DropDownStyle= ComboBoxStyle.DropDownList;
			foreach(CMonthWeekDayItem oItem in oItems)
			{
				oCombo.Items.Add(oItem);
				if(oItem.piId == iSelectedItem)
					oCombo.SelectedIndex = oCombo.Items.Count - 1;
			}
			oCombo.SelectedIndexChanged += new System.EventHandler(peChanged.Invoke);
			this.Controls.Add(oCombo);
			return oCombo;
		}

		/// <summary>
		/// The layout puts the week at x 0, the day at 104 and the month at 208, while the tab
		/// order is month, week, day. A non-empty value without three parts asks for month and week
		/// id 0, which no entry has, so they start unselected while day 0 is selected.
		/// </summary>
		public void gCreateControls(bool bFirst, bool bForceReadOnly, string sValue)
		{
			if(Lib.gbNullOrEmpty(sValue)) sValue = DeviceParamMonthWeekDay.csDefaultValue;
			string[] sItems = sValue.Split('.');
			//Monat
			ArrayList oItems = new ArrayList();
			int iSelectedIndex = 0;
			if(sItems.Length == 3) 
				iSelectedIndex = Lib.giStrToIntDef(sItems[0], 1);
			for(int i=0;i<DeviceParamMonthWeekDay.poMonths.Count;i++)
				oItems.Add(new CMonthWeekDayItem(i+1, DeviceParamMonthWeekDay.poMonths[i].ToString()));
			cmbMonth = moCreateCombo("cmbMonth", 208, 100, 1, bForceReadOnly, oItems, iSelectedIndex);
			//Woche
			oItems.Clear();
			iSelectedIndex = 0;
			if(sItems.Length == 3) 
				iSelectedIndex = Lib.giStrToIntDef(sItems[1], 1);
			for(int i=0;i<DeviceParamMonthWeekDay.poWeeks.Count;i++)
				oItems.Add(new CMonthWeekDayItem(i+1, DeviceParamMonthWeekDay.poWeeks[i].ToString()));
			cmbWeek = moCreateCombo("cmbWeek", 0, 100, 2, bForceReadOnly, oItems, iSelectedIndex);
			//Tag
			//nach erstem Tag
			oItems.Clear();
			iSelectedIndex = 0;
			if(sItems.Length == 3) 
				iSelectedIndex = Lib.giStrToIntDef(sItems[2], 0);
			// With piFirstDay 1 the day list runs ids 1 to 6 and then 0, so the list starts on the
			// localized first day while each id still names the same day.
			for(int i=DeviceParamMonthWeekDay.piFirstDay;i<DeviceParamMonthWeekDay.poDays.Count;i++)
				oItems.Add(new CMonthWeekDayItem(i, DeviceParamMonthWeekDay.poDays[i].ToString()));
			//vor erstem Tag
			for(int i=0;i<DeviceParamMonthWeekDay.piFirstDay;i++)
				oItems.Add(new CMonthWeekDayItem(i, DeviceParamMonthWeekDay.poDays[i].ToString()));
			cmbDay = moCreateCombo("cmbDay", 104, 100, 3, bForceReadOnly, oItems, iSelectedIndex);
		}

		/// <summary>
		/// ToString returns the name, which the combo displays for the entry.
		/// </summary>
		internal class CMonthWeekDayItem
		{
			public int piId;
			public string psText;
			public CMonthWeekDayItem(int i, string s)
			{
				piId = i;
				psText = s;
			}
			public override string ToString()
			{
				return psText;
			}
		}
	}
}
