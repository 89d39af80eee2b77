/*
 * Holds a device parameter whose value is a choice from a keyed list plus a free text, along with
 * the group box that edits it. DeviceParamComboEdit loads its item list and captions from the
 * device XML. It keeps the chosen key and text in a CParamComboEditItem, and writes them to and
 * reads them from stored XML as an item element. goCreateControl builds a
 * DeviceParamComboEditPanel, and gSetValue later pulls the chosen key and text back out of that
 * panel. The panel enables its text box only while the chosen item has empty data, and gsGetData
 * and ToString apply the same test to decide whether the typed text counts.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	#region CComboEditItem
	/// <summary>
	/// Value object of the parameter: the chosen item key and the free text typed for it.
	/// </summary>
	public class CParamComboEditItem
	{
		public int iValue;
		public string sDirectText;
		/// <summary>
		/// Copies both fields from oItem; a null oItem leaves this item unchanged, which is what
		/// gRestore gets when the chosen backup slot was never filled.
		/// </summary>
		public void gAssign(CParamComboEditItem oItem)
		{
			if( oItem != null ) {
				iValue = oItem.iValue;
				sDirectText = oItem.sDirectText;
			}
		}
	}
	#endregion

	#region DeviceParamComboEdit

	/// <summary>
	/// Summary description for DeviceParamComboEdit.
	/// </summary>
	public class DeviceParamComboEdit : DeviceParam
	{
		#region fields
		private const string csDVCParamComboEdit = "extracomboedit";
		private const string csXmlParamItem = "item";
		private const string csXmlParamItems = "items";
		private const string csXmlValueSelected = "selected";
		private const string csXmlValue = "value";
		private const string csXmlDirectText = "directtext";
		private const string csXmlCaptionCombo = "captioncombo";
		private const string csXmlCaptionEdit = "captionedit";

		/// <summary>
		/// Items keyed by their integer id, each a ParamItem; the sorted order of the keys is the
		/// order shown in the combo box.
		/// </summary>
		protected SortedList foItems;
		protected string fsComboLabel;
		protected string fsEditLabel;
		#endregion

		#region public
		public DeviceParamComboEdit()
		{
			this.foItems = new SortedList();
			this.foValue = new CParamComboEditItem();
		}

		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			// Width is set before gCreateControls because the combo and text box are sized to
			// Width minus 10, and the child controls exist only after that call, so filling and
			// labelling must follow it. peChanged is assigned after filling, so the selection made
			// while filling raises no change callback.
			DeviceParamComboEditPanel oPanel = new DeviceParamComboEditPanel();
			oPanel.Width = 200;
			oPanel.gCreateControls(true, fbReadOnly ? true : bForceReadOnly);
			oPanel.Height = 98;
			oPanel.gFillComboBox(foItems, this.poParamComboEditItem.iValue, this.poParamComboEditItem.sDirectText);
			oPanel.peChanged = eChanged;
			oPanel.gSetComboLabel(fsComboLabel);
			oPanel.gSetEditLabel(fsEditLabel);

			return oPanel;
		}

		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

		public CParamComboEditItem poParamComboEditItem
		{
			get { return (CParamComboEditItem)foValue;
			}
		}
		/// <summary>
		/// Resets to key 0 when any item exists, else -1; the 0 is an item key, not an index, so it
		/// matches a shown item only when an item with id 0 was loaded.
		/// </summary>
		public override void gClear()
		{
			poParamComboEditItem.iValue = -1;
			if( this.foItems.Count > 0 )
				poParamComboEditItem.iValue = 0;
			poParamComboEditItem.sDirectText = "";
  		}

		public override void gSetValue(Control oControl)
		{
			DeviceParamComboEditPanel oPanel = (DeviceParamComboEditPanel)oControl;
		  // Writes the panel's chosen key and text straight into the current value object.
		  oPanel.gGetData(out poParamComboEditItem.iValue, out poParamComboEditItem.sDirectText);
		}

    /// <summary>
    /// With bLocalizeOnly it only replaces captions that are present, and the text of items already
    /// held whose new name is non-empty. Otherwise captions are taken as read, even if null, and
    /// each item is added, so a repeated id makes SortedList.Add throw. Items whose id is not a
    /// number or is -1, or that have no name attribute, are skipped in both cases.
    /// </summary>
    public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
    {
      base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			// Xml layout: <extracomboedit> <captioncombo value="Caption for the combo box"/> <captionedit id="Caption for the Text input"/> <items> <item id="#" name="" /> ... </items> </extracomboedit>
      XmlNode oDataNode = oPartNode[csDVCParamComboEdit];
      if( oDataNode == null )
				return;

      XmlNode oEditNode = oDataNode[csXmlCaptionEdit];
      // The edit caption is read from the id attribute while the combo caption is read from the
      // value attribute.
      string sEditCaption = Lib.gsXmlAttr(oEditNode, "id");
      XmlNode oComboNode = oDataNode[csXmlCaptionCombo];
      string sComboCaption = Lib.gsXmlAttr(oComboNode, csXmlValue);

			if( bLocalizeOnly ) {
				this.fsComboLabel = (sComboCaption == null) ? this.fsComboLabel : sComboCaption;
				this.fsEditLabel = (sEditCaption == null) ? this.fsEditLabel : sEditCaption;
			} else {
				this.fsComboLabel = sComboCaption;
				this.fsEditLabel = sEditCaption;
			}

      XmlNode oExtraNodeParamItems = oDataNode[csXmlParamItems];
      if( oExtraNodeParamItems != null ) {
        foreach( XmlNode oExtraChildNode in oExtraNodeParamItems ) {
          if ( oExtraChildNode.Name != csXmlParamItem ) continue;
            
          // get text for label	      
          string sName = null;
          sName = Lib.gsXmlAttr(oExtraChildNode, "id");
          int iId = Lib.giStrToIntDef(sName, -1);
          if (iId == -1) {
            continue;
          }

          // value
          sName = Lib.gsXmlAttr(oExtraChildNode, "name");
          if (sName == null) {
            continue;
          }

          if( bLocalizeOnly ) {
						if( this.foItems.ContainsKey(iId) && sName != "" )
							((ParamItem)foItems[iId]).sText = sName;
					} else {
						// add to collection
						ParamItem oItem = new ParamItem();
						oItem.iValue = iId;
						oItem.sText = sName;
						// Items with empty data are the ones for which the panel enables the free
						// text box.
						oItem.sData = Lib.gsXmlAttr(oExtraChildNode, "data");

						foItems.Add(iId, oItem);
					}
				}
			}
			// Reached only when the extracomboedit node exists, after the items are known.
			mLoadDefault(oDataNode, bLocalizeOnly);
		}

		/// <summary>
		/// Copies value, default and captions from another combo edit parameter; the item list is
		/// shared by reference, not copied, so changes made to its items through one parameter are
		/// seen by the other.
		/// </summary>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign (oParam, bLocalizeOnly);
			if( oParam is DeviceParamComboEdit ) {
				DeviceParamComboEdit oCombo = (DeviceParamComboEdit)oParam;
				foValue = new CParamComboEditItem();
				this.poParamComboEditItem.gAssign(oCombo.poParamComboEditItem);
				foItems = oCombo.foItems;

				this.foDefault = new CParamComboEditItem();
				((CParamComboEditItem)foDefault).gAssign((CParamComboEditItem)oParam.poDefault);

				this.fsComboLabel = oCombo.fsComboLabel;
				this.fsEditLabel = oCombo.fsEditLabel;
			}
		}

		/// <summary>
		/// Saves a fresh copy of the current value into the root slot or the ordinary slot, so
		/// later edits to the value do not reach the backup.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			CParamComboEditItem oBackup;

			if( bRoot ) {
				this.foBackupRoot = new CParamComboEditItem();
				oBackup = (CParamComboEditItem)this.foBackupRoot;
			}
			else {
				this.foBackup = new CParamComboEditItem();
				oBackup = (CParamComboEditItem)this.foBackup;
			}
			oBackup.gAssign(this.poParamComboEditItem);
		}

		public override void gRestore(bool bRoot)
		{
			CParamComboEditItem oBackup;
			if( bRoot )
				oBackup = (CParamComboEditItem)this.foBackupRoot;
			else
				oBackup = (CParamComboEditItem)this.foBackup;
			// Copies the saved fields back into the existing value object rather than replacing
			// it.
			this.poParamComboEditItem.gAssign(oBackup);
		}

		/// <summary>
		/// When loading a default, reads id and directtext from the node itself; otherwise reads
		/// the item child that gValueToXml writes. For example &lt;item selected="3"
		/// value="abc"/&gt; gives key 3 and text abc; a missing or non-numeric key becomes 0, and a
		/// missing node leaves the value unchanged.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if( bLoadingDefault ) {
				// <default id="1" directtext="" />
				if( oXmlNode == null ) return;
				this.poParamComboEditItem.iValue = Lib.giStrToIntDef(Lib.gsXmlAttr(oXmlNode, "id"), 0);
				this.poParamComboEditItem.sDirectText = Lib.gsXmlAttr(oXmlNode, csXmlDirectText);
			}
			else {
				XmlNode oNode = oXmlNode[csXmlParamItem];
				if( oNode == null ) return;
				this.poParamComboEditItem.iValue = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlValueSelected), 0);
				this.poParamComboEditItem.sDirectText = Lib.gsXmlAttr(oNode, csXmlValue);
			}
		}

		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oNodeSel = Lib.goAppendNewElement( oNode, csXmlParamItem );
			Lib.gSetNodeAttr(oNodeSel, csXmlValueSelected, this.poParamComboEditItem.iValue);
			Lib.gSetNodeAttr(oNodeSel, csXmlValue, this.poParamComboEditItem.sDirectText);
		}

		/// <summary>
		/// Returns the chosen item's data, or the typed text when that data is empty. The
		/// SortedList indexer gives null for an unknown key, so a key not in the list yields an
		/// empty string.
		/// </summary>
		public string gsGetData()
		{
			CParamComboEditItem oSelected = (CParamComboEditItem)foValue;
			if( oSelected == null ) return "";

			ParamItem oItem = (ParamItem)foItems[oSelected.iValue];
			if( oItem == null ) return "";
			if( oItem.sData == "" ) return oSelected.sDirectText;
			return oItem.sData;
		}

		/// <summary>
		/// An item with empty data shows its text followed by the typed text in brackets, so item
		/// text Other with typed text abc gives "Other [abc]"; any other item shows only its text.
		/// </summary>
		public override string ToString()
		{
			CParamComboEditItem oSelected = (CParamComboEditItem)foValue;
			if( oSelected == null ) return "";
			ParamItem oItem = (ParamItem)foItems[oSelected.iValue];
			if( oItem == null ) return "";
			string sText = "";
			if( oItem.sData == "" )
				sText = String.Format("{0} [{1}]", oItem.sText, oSelected.sDirectText);
			else
				sText = oItem.sText;
			return sText;
		}
		#endregion
	}
	#endregion

	#region DeviceParamComboEditPanel
	/// <summary>
	/// Group box with a label and drop-down list of items above a label and text box for free text;
	/// it reports each change through peChanged.
	/// </summary>
	public class DeviceParamComboEditPanel : GroupBox
	{
		private ComboBox cmbCommand;
		private TextBox edtDirectCommand;
		private Label lblCommand;
		private Label lblDirectCommand;

		/// <summary>
		/// Callback raised with the panel as sender whenever the selection or the text changes.
		/// </summary>
		public EventHandler peChanged;
		/// <summary>
		/// Default label texts, kept when gSetComboLabel or gSetEditLabel receive null or empty
		/// text.
		/// </summary>
		private string fsStoredText = "Know POP3 server";
		private string fsDirectText = "Other";

		public DeviceParamComboEditPanel()
		{
			Localizer.gRegister(new Localizer.EventLocalizerMethod( mLocalize ), LocalizePriority.lpDependOnIndependent);
		}
		
		/// <summary>
		/// Adds the items in key order and selects the one whose key equals iSelected; if none
		/// matches, nothing is selected and the text box stays disabled. Setting SelectedIndex
		/// raises the selection handler, which enables the text box for an item with empty data.
		/// </summary>
		public void gFillComboBox(SortedList oList, int iSelected, string sDirectCommand)
		{
			this.edtDirectCommand.Text = sDirectCommand;
			this.cmbCommand.Items.Clear();
			this.edtDirectCommand.Enabled = false;
			int iNewIndex;

			foreach( ParamItem oItem in oList.Values ) {
				iNewIndex = this.cmbCommand.Items.Add(oItem);
				if( oItem.iValue == iSelected )
					this.cmbCommand.SelectedIndex = iNewIndex;
			}
		}

		private void cmbCommand_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Changed(sender, e);

			this.edtDirectCommand.Enabled = false;

			// Each selection change first disables the text box; it is enabled again only for an
			// item whose data is empty.
			if( this.cmbCommand.SelectedIndex == -1 ) 
				return;
			ParamItem oItem = (ParamItem)this.cmbCommand.Items[this.cmbCommand.SelectedIndex];
			if ( oItem == null )
				return;

			if( oItem.sData == "" )
				this.edtDirectCommand.Enabled = true;
		}

    /// <summary>
    /// Gives key 0 and empty text when nothing is selected; otherwise the selected key and the text
    /// box content, even while the box is disabled.
    /// </summary>
    public void gGetData(out int iValue, out string sDirectCmd)
		{
			iValue = 0;
			sDirectCmd = "";

			if( this.cmbCommand.SelectedIndex == -1 ) 
				return;
			ParamItem oItem = (ParamItem)this.cmbCommand.Items[this.cmbCommand.SelectedIndex];
			if ( oItem == null )
				return;

			iValue = oItem.iValue;
			sDirectCmd = this.edtDirectCommand.Text;
		}

		private void edtDirectCommand_TextChanged(object sender, System.EventArgs e)
		{
			this.Changed(sender, e);
		}

		private void Changed(object sender, EventArgs e)
		{
			if( peChanged != null )
				peChanged(this, e);
		}

		/// <summary>
		/// Must run after Width is set and before any other panel method that touches the child
		/// controls. bForceReadOnly disables the combo and makes the text box read-only.
		/// </summary>
		public void gCreateControls(bool bFirst, bool bForceReadOnly)
		{
			this.cmbCommand = new ComboBox();
			this.edtDirectCommand = new TextBox();
			this.lblCommand = new Label();
			this.lblDirectCommand = new Label();
			this.SuspendLayout();
			// 
			// cmbDevice
			// 
			this.cmbCommand.Location = new System.Drawing.Point(4, 24);
			this.cmbCommand.Name = "cmbDevice";
			this.cmbCommand.Size = new System.Drawing.Size(this.Width-10, 21);
			this.cmbCommand.TabIndex = 1;
			this.cmbCommand.SelectedIndexChanged += new System.EventHandler(this.cmbCommand_SelectedIndexChanged);
			// DropDownList allows only listed items, so SelectedIndex is either -1 or a valid
			// index.
			this.cmbCommand.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCommand.Enabled = !bForceReadOnly;
			// 
			// lblDevice
			//
			lblCommand.AutoSize = true;
			this.lblCommand.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblCommand.Location = new System.Drawing.Point(4, 8);
			this.lblCommand.Name = "lblCommand";
			this.lblCommand.Size = new System.Drawing.Size(56, 16);
			this.lblCommand.TabIndex = 0;
			this.lblCommand.Text = fsStoredText;
			// 
			// lblDirect
			// 
			lblDirectCommand.AutoSize = true;
			this.lblDirectCommand.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblDirectCommand.Location = new System.Drawing.Point(4, 50);
			this.lblDirectCommand.Name = "lblDirectCommand";
			this.lblDirectCommand.Size = new System.Drawing.Size(87, 16);
			this.lblDirectCommand.TabIndex = 2;
			this.lblDirectCommand.Text = fsDirectText;
			// 
			// edtDirect
			//
			this.edtDirectCommand.Location = new System.Drawing.Point(4, 66);
			this.edtDirectCommand.Name = "edtDirectCommand";
			this.edtDirectCommand.Size = new System.Drawing.Size(this.Width-10, 20);
			this.edtDirectCommand.TabIndex = 3;
			this.edtDirectCommand.Text = "";
			this.edtDirectCommand.TextChanged += new System.EventHandler(this.edtDirectCommand_TextChanged);
			this.edtDirectCommand.ReadOnly = bForceReadOnly;
			// 
			// myGroup
			// 
			this.Controls.Add(this.edtDirectCommand);
			this.Controls.Add(this.cmbCommand); 
			this.Controls.Add(this.lblDirectCommand); 
			this.Controls.Add(this.lblCommand); 
			this.ResumeLayout(false);
		}

		private void mLocalize()
		{
		}

		public void gSetComboLabel(string sText)
		{
      // keep the default label if the desired label is empty or not available
      if (sText == null || sText == "")
        return;
			this.lblCommand.Text = sText;
		}

		public void gSetEditLabel(string sText)
		{
      // keep the default label if the desired label is empty or not available
      if (sText == null || sText == "")
        return;
			this.lblDirectCommand.Text = sText;
		}
	}
	#endregion
}
