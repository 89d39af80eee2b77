/*
 * Implements a device parameter whose item list can itself be edited by the user. Every item's id,
 * name, data and selected flag is stored in value XML rather than in the device definition. When
 * defaults are loaded, a single new list becomes both foDefault and foValue. Editing goes through
 * ParamCheckListExControl, which adds and removes entries directly in the SortedList passed as
 * foItems, while gSetValue copies the check states back. Localized captions for that control are
 * pushed into its static strings by mLocalize once it is registered with Localizer.
 */
using System;
using System.Collections;
using System.Xml;

using System.Windows.Forms;
using System.Drawing;

using Briritor.Data;
using Quabemex;

namespace Devices
{
	public class DeviceParamCheckListEx : DeviceParam
	{
		#region Types

		// device part:
		protected const string csDVCParamExtraCheckListEx= "extrachecklistex";

		//  xml node names:
		protected const string csXmlParamItems= "items";
		protected const string csXmlParamItem= "item";
		#endregion

		#region Constructor / Destructor

		protected EventHandler feChanged;

		
		
		
		public DeviceParamCheckListEx()
		{
			// The value is a SortedList of ParamItem keyed by id, kept in ascending id order.
			foValue= new SortedList();

		}
		#endregion

		#region Get Methods
		protected SortedList foItems
		{
			get
			{
				return foValue as SortedList;
			}
		}
		#endregion

		#region Abstracts
		/// <summary>
		/// Comma-terminated selected ids, in the same format as DeviceParamCheckList, such as
		/// "2,5,".
		/// </summary>
		protected override string msGetValue()
		{
			string sOut= "";
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.bSelected)
					sOut+= oItem.iValue + ",";
			return sOut;
		}
		protected override string msGetBackupValue()
		{
			string sOut= "";
			SortedList oVal= foBackupRoot as SortedList;
			foreach(ParamItem oItem in oVal.Values)
				if(oItem.bSelected)
					sOut+= oItem.iValue + ",";
			return sOut;
		}
		protected override int miGetParamValueCount()
		{
			int iCount= 0;
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.bSelected)
					iCount++;
			return iCount;
		}
		/// <summary>
		/// iIndex counts only selected items in id order. An out-of-range index yields an empty
		/// TypeParamValue.
		/// </summary>
		protected override TypeParamValue mrGetParamValue(int iIndex)
		{
			int iCount= -1;
			ParamItem oItem= null;
			foreach(ParamItem oI in foItems.Values)
			{
				if(!oI.bSelected)
					continue;
				iCount++;
				if(iCount==iIndex)
				{
					oItem= oI;
					break;
				}
			}
			TypeParamValue oParamValue= new TypeParamValue();
			if(oItem==null)
				return oParamValue;
			oParamValue.oData= oItem.sData;
			oParamValue.oValue= oItem.iValue;
			return oParamValue;
		}

		#region Load/Write
		/// <summary>
		/// Unlike DeviceParamCheckList, nothing is read here except the defaults under the
		/// "extrachecklistex" node.
		/// </summary>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			XmlNode oItemNode= oPartNode[csDVCParamExtraCheckListEx];
			if(oItemNode==null)
				return;
			mLoadDefault(oItemNode, bLocalizeOnly);
		}
		public System.Collections.SortedList poItems
		{
			get{ return foItems;}
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(!bLocalizeOnly && oParam is DeviceParamCheckListEx)
			{
				SortedList oVal= foValue as SortedList;
				foValue= new SortedList();
				foreach(ParamItem oItem in (oVal).Values)
				{
					ParamItem oParamItem= new ParamItem();
					oParamItem.gCopyFrom(oItem);
					(foValue as SortedList).Add(oParamItem.iValue, oParamItem);
				}
			}
		}
		public override void gClear()
		{
			foItems.Clear();
			foreach(ParamItem oDefault in ((SortedList)foDefault).Values)
			{
				ParamItem oParamItem= new ParamItem();
				oParamItem.gCopyFrom(oDefault);
				foItems.Add(oParamItem.iValue, oParamItem);
			}
		}



		#endregion Load/Write

		#region Tab Methods
		/// <summary>
		/// Hands the control the live item list, so adds and removes in the control change this
		/// parameter's list at once. A read-only control is disabled and its list greyed.
		/// </summary>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			feChanged= eChanged;
			ParamCheckListExControl oControl=new ParamCheckListExControl(foItems, (SortedList)foDefault, feChanged, this.piForceHeight);
			bool bReadOnly = this.fbReadOnly?true:bForceReadOnly;
			oControl.Enabled= !bReadOnly;
			if(bReadOnly)
				oControl.oListView.BackColor= SystemColors.Control ;
			
			oControl.oListView.ItemCheck  += new ItemCheckEventHandler(meItemCheckEventHandler);
			return oControl;
		
		}
		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			// Points focus at the inner list so a caller can focus it when nothing is checked.
			oFocusedControl= (oControl as ParamCheckListExControl).oListView;
			return (oControl as ParamCheckListExControl).oListView.CheckedItems.Count==0;
		}
		/// <summary>
		/// Cancels check changes when read-only. Otherwise it reports every check change to the
		/// stored handler.
		/// </summary>
		protected void meItemCheckEventHandler(object sender, ItemCheckEventArgs e)
		{
			if(fbReadOnly)
			{
				e.NewValue= e.CurrentValue;
				return;
			}

			feChanged(sender, null);

		}
		protected void mClear()
		{
			foreach(ParamItem oItem in foItems.Values)
				oItem.bSelected= false;
		}
		protected void mClearItems()
		{
			foItems.Clear();
		}
		#endregion Tab Methods

		#region Write/Load Values
		/// <summary>
		/// When loading defaults, a fresh list is installed as both foDefault and foValue.
		/// Otherwise the current list is cleared and refilled. Items lacking an id, name or data
		/// are skipped. An empty "items" node leaves the list empty, and a repeated id makes Add
		/// throw.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			XmlNode oValue= oXmlNode[csXmlParamItems];
			if(oValue==null)
				return;
			SortedList oItems= foItems;
			if(bLoadingDefault)
			{
				oItems= new SortedList();
				this.foDefault= oItems;
				this.foValue= oItems;
			}
			oItems.Clear();

			if(oValue.ChildNodes.Count==0)
				return;

			string sId= bLoadingDefault ?"id":"value";

			foreach(XmlNode oItem in oValue)
			{
				int id= Lib.giStrToIntDef(Lib.gsXmlAttr(oItem, sId), -1);
				if(id==-1)
					continue;

				string sName= Lib.gsXmlAttr(oItem, "name");
				if(sName==null)
					continue;

				string sData= Lib.gsXmlAttr(oItem, "data");
				if(sData==null)
					continue;
				
				bool bSelected= Lib.gbStringToBool(Lib.gsXmlAttr(oItem, "selected"));

				ParamItem oParamItem= new ParamItem();
				oParamItem.sText = sName;
				oParamItem.sData = sData;
				oParamItem.bSelected = bSelected;
				oParamItem.iValue= id;

				oItems.Add(id, oParamItem);
			}
		}
		/// <summary>
		/// Writes every item with its value, data, name and selected flag, so gValueFromXml
		/// (reading "value") can rebuild the whole list.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oValue= Lib.goAppendNewElement(oNode, csXmlParamItems);
			foreach(ParamItem oItem in foItems.Values)
			{
				XmlNode oNew= Lib.goAppendNewElement(oValue, csXmlParamItem);
				Lib.gSetNodeAttr(oNew, "value", oItem.iValue.ToString());
				Lib.gSetNodeAttr(oNew, "data", oItem.sData);
				Lib.gSetNodeAttr(oNew, "name", oItem.sText);
				Lib.gSetNodeAttr(oNew, "selected", Lib.gsBoolToString(oItem.bSelected));
			}
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}
		/// <summary>
		/// Here the Tag holds the ParamItem itself, not its id, so the flag is set on the object
		/// directly.
		/// </summary>
		public override void gSetValue(Control oControl)
		{
			ListView oListView= (oControl as ParamCheckListExControl).oListView;
			foreach(ListViewItem oListViewItem in oListView.Items)
				((ParamItem)oListViewItem.Tag).bSelected= oListViewItem.Checked;
		}

		#endregion Write/Load Values

		#region Backup / Restore
		/// <summary>
		/// Deep-copies the items into the root or the ordinary backup slot, each time in a new
		/// list.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			SortedList oValue;
			if(bRoot)
			{
				foBackupRoot= new SortedList();
				oValue= foBackupRoot as SortedList;
			}
			else
			{
				foBackup= new SortedList();
				oValue= foBackup as SortedList;
			}
			foreach(ParamItem oItem in foItems.Values)
			{
				ParamItem oNew= new ParamItem();
				oNew.gCopyFrom(oItem);
				oValue.Add(oNew.iValue, oNew);
			}
		}
		/// <summary>
		/// Rebuilds the live list from copies of the chosen backup.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			foItems.Clear();
			SortedList oValue;
			if(bRoot)
				oValue= foBackupRoot as SortedList;
			else
				oValue= foBackup as SortedList;
			foreach(ParamItem oItem in oValue.Values)
			{
				ParamItem oNew= new ParamItem();
				oNew.gCopyFrom(oItem);
				foItems.Add(oNew.iValue, oNew);
			}
		}
		#endregion

		public override void gRegisterLocalization()
		{
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
		}

		/// <summary>
		/// Each caption falls back to its English text when the language node has no entry with
		/// that id. The values are static, so they affect controls created afterwards.
		/// </summary>
		private void mLocalize()
		{

			XmlNode oLngNode= moGetLngNode(Localizer.psActualLanguage);
			if(oLngNode==null)
				return;
			//exttab rss
			ParamCheckListExControl.psAddFormCaption = Lib.gsXmlNodeAttrList(oLngNode, "id", "RSSAddDialogCaption", "value","Add RSS feed");
			ParamCheckListExControl.psAddRSSCaption = Lib.gsXmlNodeAttrList(oLngNode,"id","RSSCaption","value","Caption");
			ParamCheckListExControl.psAddRSSAddress = Lib.gsXmlNodeAttrList(oLngNode,"id","RSSAddress","value","Address");
			ParamCheckListExControl.psMsgSetDefault = Lib.gsXmlNodeAttrList(oLngNode,"id","RSSMsgDefault","value","Do you really want to set default values?");
			ParamCheckListExControl.psBtnInsert = Lib.gsXmlNodeAttrList(oLngNode,"id","RSSBtnInsert","value","Insert" );
			ParamCheckListExControl.psBtnDelete = Lib.gsXmlNodeAttrList(oLngNode,"id","RSSBtnDelete","value", "Delete" );
			ParamCheckListExControl.psBtnDefault = Lib.gsXmlNodeAttrList(oLngNode, "id","RSSBtnDefault","value","Default");
		}
		#endregion Abstracts
	}
}
