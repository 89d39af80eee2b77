/*
 * Holds a two-level choice, a master entry and a detail entry, as a CParamMasterDetailItem of two
 * ids, and connects it to device XML and to a DeviceParamMasterDetailPanel. gLoadFromDvcXml fills
 * two SortedLists keyed by id from item nodes, and a detail belongs to a master when their
 * semicolon-separated sLink lists share an entry. goCreateControl builds the panel from these
 * lists and the current ids. The panel reports selections back through gParameterControlChanged,
 * and gSetValue reads both ids from it. gValueToXml and gValueFromXml store the ids as the master
 * and detail attributes of an item element.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Briritor;
using Quabemex;

namespace Devices
{
	public class DeviceParamMasterDetail: DeviceParam
	{
		private const string csDVCParamMasterDetail = "extramasterdetail";
		private const string csXmlParamItem = "item";
		private const string csXmlParamItems = "items";
		private const string csXmlValue = "value";
		private const string csXmlCaptionMaster = "masterlabel";
		private const string csXmlCaptionDetail = "detaillabel";

		/// <summary>
		/// Master items keyed by sId, each a ParamItemEx2 whose sLink holds the semicolon-separated
		/// link keys that select its details.
		/// </summary>
		protected SortedList foMasters;
		/// <summary>
		/// Detail items keyed by sId; a detail is offered for a master when one of its sLink keys
		/// is also in the master's sLink.
		/// </summary>
		protected SortedList foDetails;
		protected string fsMasterLabel;
		protected string fsDetailLabel;

		public DeviceParamMasterDetail()
		{
			foMasters = new SortedList();
			foDetails = new SortedList();
			// The members below cast foValue to CParamMasterDetailItem, so it has to hold one.
			foValue = new CParamMasterDetailItem();
		}

		public override Control goCreateControl(System.EventHandler eChanged, bool bForceReadOnly)
		{
			DeviceParamMasterDetailPanel oControl = new DeviceParamMasterDetailPanel();
			oControl.Width = 412; //400 wegen lbl links und rechts etwas mehr
			// The combos exist only after gCreateControls, and the master combo has to be filled
			// before the detail one, because gFillComboDetail reads the master's selection.
			oControl.gCreateControls(true, fbReadOnly || bForceReadOnly, this);
			oControl.Height = 52;
			oControl.gFillComboBoxMaster(foMasters, poParamMasterDetailItem.sMasterId, foDetails);
			oControl.gFillComboDetail(poParamMasterDetailItem.sDetailId);
			// peChanged is set only after filling, so the selections made while filling do not
			// raise eChanged.
			oControl.peChanged = eChanged;
			oControl.gSetMasterLabel(fsMasterLabel);
			oControl.gSetDetailLabel(fsDetailLabel);
			return oControl;
		}

		/// <summary>
		/// Returns an empty list for an unknown master id. For a master with sLink "a;b", a detail
		/// with sLink "b;c" is returned because "b" is in both; a detail is added once for each of
		/// its links that matches.
		/// </summary>
		public ArrayList goGetDetailsForMaster(string sMasterId)
		{
			ArrayList oRes = new ArrayList();
			// Master vorhanden
			if(! foMasters.ContainsKey(sMasterId))
				return oRes;
			ParamItemEx2 oMaster = (ParamItemEx2)foMasters[sMasterId];
			string[] sMasters = oMaster.sLink.Split(';');
			// for each Detaileintrag
			foreach(ParamItemEx2 oDetail in foDetails.Values)
			{
				string[] sDetailLinks = oDetail.sLink.Split(';');
				foreach(string sLink in sDetailLinks)
					if(Array.IndexOf(sMasters, sLink)>=0)
						oRes.Add(oDetail);
			}
			return oRes;
		}

		public override bool gbCheckValue(System.Windows.Forms.Control oControl, ref Control oFocusedControl)
		{
			return true;
		}
		public override void gClear()
		{
			foValue = new CParamMasterDetailItem();
			if(foDefault!=null)
				((CParamMasterDetailItem)foValue).gAssign((CParamMasterDetailItem)foDefault);
		}
		/// <summary>
		/// Pairs with mrGetParamValue: index 1 is the detail, the other index is the master.
		/// </summary>
		protected override int miGetParamValueCount()
		{
			return 2;
		}
		/// <summary>
		/// Any index other than 1 gives the master. An empty id gives an empty TypeParamValue; a
		/// non-empty id is looked up in the lists, so it has to be a key loaded from the device
		/// XML.
		/// </summary>
		protected override TypeParamValue mrGetParamValue(int iIndex)
		{
			TypeParamValue oRes = new TypeParamValue();
			ParamItemEx2 oItem;
			if(iIndex==1)
			{
				if(Lib.gbNullOrEmpty(poParamMasterDetailItem.sDetailId))
					return oRes;
				oItem = (ParamItemEx2)foDetails[poParamMasterDetailItem.sDetailId];
				oRes.oData = oItem.sData;
				oRes.oValue = oItem.sText;
			}
			else
			{
				if(Lib.gbNullOrEmpty(poParamMasterDetailItem.sMasterId))
					return oRes;
				oItem = (ParamItemEx2)foMasters[poParamMasterDetailItem.sMasterId];
				oRes.oData = oItem.sData;
				oRes.oValue = oItem.sText;
			}
			return oRes;
		}
		internal void gParameterControlChanged(Control oControl, object oValue)
		{
			mParameterControlChanged(oControl, oValue);
		}
		/// <summary>
		/// Keeps the value in step with the rendered panel: oValue is the chosen detail, null after a
		/// master change. Selections made while goCreateControl fills the panel are not taken, as the
		/// panel is not poControl yet.
		/// </summary>
		private void mParameterControlChanged(Control oControl, object oValue)
		{
			if(oControl != foControl)
				return;
			// gSetValue reads both combos. The next line then replaces the detail id with the item
			// passed in, so after a master change (oValue null) the id is empty even though the
			// detail combo still shows the old entry.
			gSetValue(oControl);
			poParamMasterDetailItem.sDetailId = oValue == null ? "" : ((ParamItemEx2)oValue).sId;
		}
		public override void gSetValue(Control oControl)
		{
			DeviceParamMasterDetailPanel oCombo = (DeviceParamMasterDetailPanel)oControl;
			string sMasterId;
			string sDetailId;
			oCombo.gGetData(out sMasterId, out sDetailId);
			poParamMasterDetailItem.sMasterId = sMasterId;
			poParamMasterDetailItem.sDetailId = sDetailId;
		}
		/// <summary>
		/// Items without an id or name attribute are skipped. A localize-only pass just renames
		/// items that already exist, and only when the new name is non-empty.
		/// </summary>
		private void mLoadList(XmlNode oRoot, SortedList oList, bool bLocalizeOnly)
		{
			foreach(XmlNode oNode in oRoot)
				if(oNode.Name == csXmlParamItem)
				{
					string sId = Lib.gsXmlAttr(oNode, "id");
					if(sId == null) continue;
					string sName = Lib.gsXmlAttr(oNode, "name");
					if(sName == null) continue;
					if(bLocalizeOnly)
					{
						if(oList.ContainsKey(sId) && sName!="")
							((ParamItemEx2)oList[sId]).sText = sName;
					}
					else
					{
						ParamItemEx2 oItem = new ParamItemEx2();
						oItem.sId = sId;
						oItem.sText = sName;
						oItem.sData = Lib.gsXmlAttr(oNode, "data");
						oItem.sLink = Lib.gsXmlAttr(oNode, "link");
						// A repeated id makes SortedList.Add throw an ArgumentException.
						oList.Add(sId, oItem);
					}
				}
		}

		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			XmlNode oParamMasterDetail = oPartNode[csDVCParamMasterDetail];
			if(oParamMasterDetail == null)
				return;
			// Label
			XmlNode oNode = oParamMasterDetail[csXmlCaptionMaster];
			string sMasterLabel = Lib.gsXmlAttr(oNode, csXmlValue);
			oNode = oParamMasterDetail[csXmlCaptionDetail];
			string sDetailLabel = Lib.gsXmlAttr(oNode, csXmlValue);
			// A localize-only pass keeps the earlier label when the language gives none. A full
			// load takes the value even when it is null.
			if(bLocalizeOnly)
			{
				fsMasterLabel = sMasterLabel == null ? fsMasterLabel : sMasterLabel;
				fsDetailLabel = sDetailLabel == null ? fsDetailLabel : sDetailLabel;
			}
			else
			{
				fsMasterLabel = sMasterLabel;
				fsDetailLabel = sDetailLabel;
			}

			// DetailItems
			oNode = oParamMasterDetail["detailitems"];
			if(oNode!=null)
				mLoadList(oNode, foDetails, bLocalizeOnly);

			// MasterItems
			oNode = oParamMasterDetail["masteritems"];
			if(oNode!=null)
				mLoadList(oNode, foMasters, bLocalizeOnly);

			// default
			mLoadDefault(oParamMasterDetail, bLocalizeOnly);
		}
		public CParamMasterDetailItem poParamMasterDetailItem
		{
			get { return (CParamMasterDetailItem)foValue;}
		}

		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamMasterDetail)
			{
				DeviceParamMasterDetail oCombo = (DeviceParamMasterDetail)oParam;
				foValue = oCombo.poValue;
				// The item lists are shared with oParam rather than rebuilt, so renaming items
				// through either parameter changes both.
				foMasters = oCombo.foMasters;
				foDetails = oCombo.foDetails;
				// On a full assign the value restarts from oParam's default, or empty ids when it
				// has none. On a localize-only assign it stays the value taken from oParam above.
				if(! bLocalizeOnly)
				{
					CParamMasterDetailItem oParamMasterDetailItem = new CParamMasterDetailItem();
					if(oCombo.poDefault != null)
						oParamMasterDetailItem.gAssign((CParamMasterDetailItem)oCombo.poDefault);
					foValue = oParamMasterDetailItem;
				}
				fsDetailLabel = oCombo.fsDetailLabel;
				fsMasterLabel = oCombo.fsMasterLabel;
			}
		}

		/// <summary>
		/// bRoot chooses which of the two backup slots receives a fresh item filled from the
		/// current value.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			CParamMasterDetailItem oBuMasterDetailItem;
			if(bRoot)
			{
				foBackupRoot = new CParamMasterDetailItem();
				oBuMasterDetailItem = (CParamMasterDetailItem)foBackupRoot ;
			}
			else
			{
				foBackup = new CParamMasterDetailItem();
				oBuMasterDetailItem = (CParamMasterDetailItem)foBackup;
			}
			oBuMasterDetailItem.gAssign(poParamMasterDetailItem);
		}
		/// <summary>
		/// Assigns into the existing value object instead of replacing foValue, and expects gBackup
		/// with the same bRoot to have run first.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			CParamMasterDetailItem oBuMasterDetailItem;
			if(bRoot)
				oBuMasterDetailItem = (CParamMasterDetailItem)foBackupRoot;
			else
				oBuMasterDetailItem = (CParamMasterDetailItem)foBackup;
			poParamMasterDetailItem.gAssign(oBuMasterDetailItem);
		}

		/// <summary>
		/// A default node carries master and detail attributes itself, while a stored value has
		/// them on a child item element, the layout gValueToXml writes.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if(bLoadingDefault)
			{
				// DefaultValue
				if(oXmlNode == null)
					return;
				poParamMasterDetailItem.sMasterId = Lib.gsXmlAttr(oXmlNode, "master");
				poParamMasterDetailItem.sDetailId = Lib.gsXmlAttr(oXmlNode, "detail");
			}
			else
			{
				XmlNode oItem = oXmlNode[csXmlParamItem];
				if(oItem == null)
					return;
				poParamMasterDetailItem.sMasterId = Lib.gsXmlAttr(oItem, "master");
				poParamMasterDetailItem.sDetailId = Lib.gsXmlAttr(oItem, "detail");
			}
		}

		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oItemsNode = Lib.goAppendNewElement(oNode, csXmlParamItem);
			Lib.gSetNodeAttr(oItemsNode, "master", poParamMasterDetailItem.sMasterId);
			Lib.gSetNodeAttr(oItemsNode, "detail", poParamMasterDetailItem.sDetailId);
		}
		/// <summary>
		/// The display value is therefore always empty for this parameter.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		protected override string msGetDisplayValue()
		{
			return ToString();
		}
	}
}
