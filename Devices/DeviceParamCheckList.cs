/*
 * Implements a device parameter whose value is the set of checked entries in a list of items keyed
 * by integer id. The items come from the "extrachecklist" part of the device XML. The selection is
 * read from and written to value XML as "items" children that carry only the checked ids. A
 * checkbox ListView is built for editing, and its check states reach the items only when gSetValue
 * copies them back using the id stored in each row's Tag. Backup and restore keep deep copies of
 * the items in the base class's backup slots.
 */
using System;
using System.Collections;
using System.Xml;

using System.Windows.Forms;

using Briritor.Data;
using Quabemex;

namespace Devices
{
	public class DeviceParamCheckList : DeviceParam
	{
		#region Types

		// device part:
		protected const string csDVCParamExtraCheckList= "extrachecklist";

		//  xml node names:
		protected const string csXmlParamItems= "items";
		protected const string csXmlParamItem= "item";
		#endregion

		#region Constructor / Destructor



		/// <summary>
		/// Pixel height given to each row when the list view is sized to its item count.
		/// </summary>
		protected const int ciItemHeight= 17;
		protected EventHandler feChanged;
		/// <summary>
		/// Guards meItemCheckEventHandler against re-entry, because assigning Checked inside an
		/// ItemCheck handler raises ItemCheck again.
		/// </summary>
		protected bool fbSettingChecked= false;
		
		
		public DeviceParamCheckList()
		{
			// The value is a SortedList keyed by item id, so every loop over foItems.Values runs
			// in ascending id order.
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
		protected override int miGetParamValueCount()
		{
			int iCount= 0;
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.bSelected)
					iCount++;
			return iCount;
		}
		/// <summary>
		/// Joins the selected ids in ascending order, each followed by a comma: with ids 2 and 5
		/// selected the result is "2,5,", and with none selected it is "".
		/// </summary>
		protected override string msGetValue()
		{
			string sOut= "";
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.bSelected)
					sOut+= oItem.iValue + ",";
			return sOut;
		}
		/// <summary>
		/// Same format as msGetValue, but it reads the root backup, so gBackup(true) must have run
		/// first.
		/// </summary>
		protected override string msGetBackupValue()
		{
			string sOut= "";
			SortedList oValue= foBackupRoot as SortedList;
			foreach(ParamItem oItem in oValue.Values)
				if(oItem.bSelected)
					sOut+= oItem.iValue + ",";
			return sOut;
		}
		/// <summary>
		/// iIndex counts only selected items, in id order. With items 1, 3 and 4, where 3 and 4 are
		/// selected, index 1 yields item 4. An index past the last selected item returns an empty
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
		/// Items whose id is missing or not an integer, and items with no name, are skipped. A
		/// localize-only load renames existing ids and adds nothing. A full load adds new items,
		/// and a repeated id makes SortedList.Add throw. Defaults are read from the same node
		/// afterwards.
		/// </summary>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			XmlNode oItemNode= oPartNode[csDVCParamExtraCheckList];
			if(oItemNode==null)
				return;
			XmlNode oItemsNode= oItemNode[csXmlParamItems];
			if(oItemsNode!=null)
			{
				foreach(XmlNode oNode in oItemsNode)
				{
					if(oNode.Name!=csXmlParamItem)
						continue;
					// id:
					string sName= null;
					sName= Lib.gsXmlAttr(oNode, "id");
					int iId= Lib.giStrToIntDef(sName, -1);
					if(iId==-1)
						continue;

					// display id:
					sName= Lib.gsXmlAttr(oNode, "name");
					if(sName==null)
						continue;
					if(bLocalizeOnly)
					{
						if(foItems.ContainsKey(iId))
							((ParamItem)foItems[iId]).sText= sName;
					}
					else
					{
						ParamItem oParamItem= new ParamItem();
						oParamItem.iValue= iId;
						oParamItem.sText= sName;
						oParamItem.sData= Lib.gsXmlAttr(oNode, "data");
						foItems.Add(iId, oParamItem);
					}
				}
			}
			mLoadDefault(oItemNode, bLocalizeOnly);
		}
		public System.Collections.SortedList poItems
		{
			get{ return foItems;}
		}

		/// <summary>
		/// A full assign replaces the list with deep copies of the source items. A localize-only
		/// assign copies each source item onto the local item with the same id, so it relies on
		/// both lists holding the same ids.
		/// </summary>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamCheckList)
			{
				if(!bLocalizeOnly)
				{
					foValue= new SortedList();
					foreach(ParamItem oSrc in ((DeviceParamCheckList)oParam).foItems.Values)
					{
						ParamItem oNew= new ParamItem();
						oNew.gCopyFrom(oSrc);
						((SortedList)foValue).Add(oNew.iValue, oNew);
					}
				}
				else
					//localize only:
				{
					SortedList oDest= (SortedList)foValue;
					foreach(ParamItem oSrc in ((DeviceParamCheckList)oParam).foItems.Values)
					{
						ParamItem oDestItem= (ParamItem)oDest[oSrc.iValue];
						oDestItem.gCopyFrom(oSrc);
					}
				}
			}
		}
		/// <summary>
		/// Resets each item that has a default entry by copying the default onto it. Items with no
		/// default keep their state, and with no defaults nothing changes.
		/// </summary>
		public override void gClear()
		{
			SortedList oDefaults= foDefault as SortedList;
			if(oDefaults==null)
				return;
			foreach(ParamItem oDefault in oDefaults.Values)
			{
				ParamItem oItem= (ParamItem)foItems[oDefault.iValue];
				oItem.gCopyFrom(oDefault);
			}
		}
		#endregion Load/Write

		#region Tab Methods
		/// <summary>
		/// Height is 17 pixels per item, so 4 items give 68. An empty list gets 23. Each row's Tag
		/// holds the item id for gSetValue. feChanged is overwritten on each call, so the handler
		/// from the most recently created control is the one that gets raised.
		/// </summary>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			ListView oListView= new ListView();

			oListView.FullRowSelect= true;
			oListView.Width = 200;
			oListView.Height= ciItemHeight * foItems.Count;
			if(oListView.Height==0)
				oListView.Height= 23;
			oListView.CheckBoxes= true;
			oListView.View = View.List;

			foreach(ParamItem oI in foItems.Values)
			{
				ListViewItem oItem = new ListViewItem(oI.sText);
				oItem.Tag= oI.iValue;
				oItem.Checked = oI.bSelected;
				oListView.Items.Add(oItem);

			}
			oListView.Enabled= !fbReadOnly && !bForceReadOnly;
			feChanged= eChanged;
			oListView.ItemCheck  += new ItemCheckEventHandler(meItemCheckEventHandler);

			return oListView;
		}
		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			return (oControl as ListView).CheckedItems.Count==0;
		}
		/// <summary>
		/// When read-only, the pending change is cancelled by restoring CurrentValue. Otherwise
		/// Checked is set explicitly and feChanged fires only when the state really differs. The
		/// guard stops the re-raised event from repeating this work.
		/// </summary>
		protected void meItemCheckEventHandler(object sender, ItemCheckEventArgs e)
		{
			if(fbSettingChecked)
				return;
			fbSettingChecked= true;
			try
			{
				if(fbReadOnly)
				{
					e.NewValue= e.CurrentValue;
					return;
				}
				ListViewItem oItem= (sender as ListView).Items[e.Index];
				if(oItem.Checked!= (e.NewValue==CheckState.Checked))
				{
					oItem.Checked= (e.NewValue==CheckState.Checked);
					if(feChanged!=null)
						feChanged(sender, null);
				}
			}
			finally
			{
				fbSettingChecked= false;
			}
		}
		protected void mClear()
		{
			foreach(ParamItem oItem in foItems.Values)
				oItem.bSelected=false;
		}
		#endregion Tab Methods

		#region Write/Load Values
		/// <summary>
		/// The selection is cleared first, so only the listed ids end up checked. Default XML names
		/// ids with the "id" attribute and saved values use "value". Ids that are not in foItems
		/// are skipped, because the SortedList indexer returns null for a missing key.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			XmlNode oValue= oXmlNode[csXmlParamItems];
			if(oValue==null)
				return;
			mClear();
			string sId= bLoadingDefault ?"id":"value";
			foreach(XmlNode oItem in oValue)
			{
				int id= Lib.giStrToIntDef(Lib.gsXmlAttr(oItem, sId), -1);
				if(id==-1)
					continue;
				ParamItem oParamItem= (ParamItem)foItems[id];
				if(oParamItem==null)
					continue;
				oParamItem.bSelected= true;

			}
		}
		/// <summary>
		/// Writes only selected items, each as an item element with a "value" attribute, which
		/// gValueFromXml reads back when not loading defaults.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oValue= Lib.goAppendNewElement(oNode, csXmlParamItems);
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.bSelected)
					Lib.gSetNodeAttr(Lib.goAppendNewElement(oValue, csXmlParamItem), "value", oItem.iValue.ToString());
		}
		/// <summary>
		/// Compares string forms, so both 5 and "5" match item 5. The result is whether that item
		/// is selected, and false for null or an unknown id.
		/// </summary>
		public override bool gbCheckValue(object oValue)
		{
			if(oValue==null)
				return false;
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.iValue.ToString()!=oValue.ToString())
					continue;
				else
					return oItem.bSelected;
			return false;
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}
		/// <summary>
		/// Tag holds the boxed id set in goCreateControl, so it works as the SortedList key.
		/// </summary>
		public override void gSetValue(Control oControl)
		{
			ListView oListView= oControl as ListView;
			foreach(ListViewItem oListViewItem in oListView.Items)
				((ParamItem)foItems[oListViewItem.Tag]).bSelected= oListViewItem.Checked;
		}
		#endregion Write/Load Values

		#region Backup / Restore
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
		/// Re-adds copies rather than the backup objects, so later edits leave the backup
		/// untouched.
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
		#endregion Abstracts
	}
}
