/*
 * Holds a yearly recurring day as a "month.week.day" string, defaulting to "1.1.0"; the panel
 * lists months with ids 1 to 12, weeks 1 to 5 and days 0 to 6. The names of months, weeks and days
 * and the first day of the week live in static lists shared by every instance. mLocalize refills
 * them from the language node when the localizer runs it, and DeviceParamMonthWeekDayPanel builds
 * its three combos from them. The value reaches XML as a value attribute and reaches the panel as
 * the same dotted string.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using Briritor;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	public class DeviceParamMonthWeekDay: DeviceParam
	{
		internal const string csDefaultValue = "1.1.0";

		private const string csXmlValue = "value";

		/// <summary>
		/// Id of the day that heads the panel's day list, 0 to 6 after localization.
		/// </summary>
		private static int fiFirstDay = 0;
		private static ArrayList foMonths = new ArrayList();
		private static ArrayList foDays = new ArrayList();
		private static ArrayList foWeeks = new ArrayList();

		public DeviceParamMonthWeekDay()
		{
			foValue = csDefaultValue;
		}

		public override Control goCreateControl(System.EventHandler eChanged, bool bForceReadOnly)
		{
			DeviceParamMonthWeekDayPanel oControl = new DeviceParamMonthWeekDayPanel();
			oControl.Width = 200;
			oControl.peChanged = eChanged;
			// peChanged has to be set before gCreateControls, because moCreateCombo binds each
			// combo to that delegate and cannot do so while it is null. The width ends at 312
			// because the last combo spans x 208 to 308.
			oControl.gCreateControls(true, fbReadOnly || bForceReadOnly, (string)foValue);
			oControl.Height = 24;
			oControl.Width = 312;
			return oControl;
		}

		internal static ArrayList poMonths{get{return foMonths;}}
		internal static ArrayList poWeeks{get{return foWeeks;}}
		internal static ArrayList poDays{get{return foDays;}}
		internal static int piFirstDay{get{return fiFirstDay;}}

		public override void gRegisterLocalization()
		{
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpIndependent);
		}
		/// <summary>
		/// Leaves the lists unchanged when the language has no node. A first day above 6 falls back
		/// to 0, and missing names get a placeholder text, so a run leaves 7 days, 5 weeks and 12
		/// months.
		/// </summary>
		private void mLocalize()
		{
			XmlNode oParamNode = moGetLngNode(Localizer.psActualLanguage);
			if(oParamNode == null)
				return;
			fiFirstDay=Lib.giStrToIntDef(Lib.gsXmlNodeAttrList(oParamNode, "id", "firstday", csXmlValue, "0"),0);
			if(fiFirstDay > 6)
				fiFirstDay = 0;
			foDays.Clear();
			foMonths.Clear();
			foWeeks.Clear();
			for(int i=0;i<7;i++)
				foDays.Add(Lib.gsXmlNodeAttrList(oParamNode, "id", "day_"+i.ToString(), csXmlValue, "tmp_Day"+i.ToString()));
			for(int i=1;i<6;i++)
				foWeeks.Add(Lib.gsXmlNodeAttrList(oParamNode, "id", "week_"+i.ToString(), csXmlValue, "tmp_Week"+i.ToString()));
			for(int i=1;i<13;i++)
				foMonths.Add(Lib.gsXmlNodeAttrList(oParamNode, "id", "month_"+i.ToString(), csXmlValue, "tmp_Month"+i.ToString()));
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}
		public override void gClear()
		{
			foValue = csDefaultValue;
		}
		public override void gSetValue(Control oControl)
		{
			DeviceParamMonthWeekDayPanel oTime = (DeviceParamMonthWeekDayPanel)oControl;
			foValue  = oTime.gsGetData();
		}
		protected void mLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly, string sExtra)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
		}
		/// <summary>
		/// Month and week ids are their list position plus one, so "3.2.5" selects index 2 of the
		/// months and index 1 of the weeks. The day list is rotated by piFirstDay, so the day is
		/// found by id, and an unknown day id selects the first entry.
		/// </summary>
		public override bool gbSetValueToControl(Control oControl, object oValue)
		{
			string[] sItems = oValue.ToString().Split('.');
			if(sItems.Length != 3) 
				return false;
			DeviceParamMonthWeekDayPanel oTime = (DeviceParamMonthWeekDayPanel)oControl;
			if(oTime == null)
				return false;
			oTime.cmbMonth.SelectedIndex = Lib.giStrToIntDef(sItems[0],0) - 1;
			oTime.cmbWeek.SelectedIndex = Lib.giStrToIntDef(sItems[1],0) - 1;
			int iIndex = Lib.giStrToIntDef(sItems[2],0);
			foreach(DeviceParamMonthWeekDayPanel.CMonthWeekDayItem oItem in oTime.cmbDay.Items)
				if(oItem.piId == iIndex)
				{
					oTime.cmbDay.SelectedItem = oItem;
					break;
				}
			if(oTime.cmbDay.SelectedIndex == -1)
				oTime.cmbDay.SelectedIndex = 0;
			return true;
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			// A localize-only assign keeps this parameter's own value and default.
			if(oParam is DeviceParamMonthWeekDay && ! bLocalizeOnly)
			{
				foValue = ((DeviceParamMonthWeekDay)oParam).poValue;
				foDefault = ((DeviceParamMonthWeekDay)oParam).poDefault;
			}
		}

		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			XmlNode oNode = oPartNode["extramonthweekday"];
			if(oNode==null)
				return;
			mLoadDefault(oNode, bLocalizeOnly);
		}

		/// <summary>
		/// A missing or empty attribute gives "1.1.0"; loading the default also sets foDefault to
		/// the same string.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			string sValue = Lib.gsXmlAttr(oXmlNode, csXmlValue);
			if(Lib.gbNullOrEmpty(sValue)) sValue = csDefaultValue;
			foValue = sValue;
			if(bLoadingDefault) foDefault = sValue;
		}
		protected override string msValueToString(object oValue)
		{
			if(oValue == null)
				return csDefaultValue;
			return  oValue.ToString();
		}
		public override string ToString()
		{
			if(foValue == null)
				return csDefaultValue;
			return foValue.ToString();
		}
		/// <summary>
		/// The value is an immutable string, so keeping the reference is enough to restore it
		/// later.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			if(bRoot)
				foBackupRoot= foValue;
			else
				foBackup= foValue;
		}
		public override void gRestore(bool bRoot)
		{
			if(bRoot)
				foValue= foBackupRoot;
			else
				foValue= foBackup;
		}
		protected override string msGetDisplayValue()
		{
			return ToString();
		}
	}
}
