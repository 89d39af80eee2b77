/*
 * Holds the settings of one key and the value-editing part of its panel. DeviceParamCentralKeyItem
 * keeps the key's data twice over, once as a normal set and once as an "extra" set: action ids and
 * texts for short and long press and release, two values, and a timer base and value. It can copy
 * that data from another item and read or write it as XML. DeviceParamCentralKeyListItem is one
 * named entry built from an XML node, and it can carry a key item as a template.
 * DeviceParamCentralKeyPanel builds the value text boxes, shows them according to foKeyItem's
 * mode, fills them from a chosen template or from foKeyItem, and writes the text back.
 * mCreateValuesControls must run before the other overrides, because they use the controls it
 * creates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Quabemex;
 
namespace Devices.Central
{
// ---------------
// Single KEY Item
// ---------------
public class DeviceParamCentralKeyItem
{
    /// <summary>
    /// The mode decides which value boxes the panel shows: Basic hides both sets, Extended shows
    /// the normal pair at double width, and Extra shows both pairs.
    /// </summary>
    public enum eCentralKeyMode { Basic, Extended, Extra };
    /// <summary>
    /// Left unset, the mode is Basic, because Basic is the first enum member and so the default
    /// value.
    /// </summary>
    public eCentralKeyMode peMode;
 
    /// <summary>
    /// Element and attribute names used by gLoadFromXml and goSaveToXml; the two methods must use
    /// the same names or saved data will not load back.
    /// </summary>
    const string csActionGroup = "actiongroup";
    const string csActions = "actions";
    const string csExtraActions = "extraactions";
    const string csKeyShortPress = "keyshortpress";
    const string csKeyShortRelease = "keyshortrelease";
    const string csKeyLongPress = "keylongpress";
    const string csKeyLongRelease = "keylongrelease";
    public const string csExtendedMode = "extended";
    public const string csExtraMode = "extra";
    /// <summary>
    /// The extra elements reuse the attribute names csValue1, csValue2, csBase and csValue, so only
    /// the element name tells a normal value from an extra one.
    /// </summary>
    const string csValues = "values";
    const string csExtraValues = "extravalues";
    const string csExtraTimer = "extratimer";
    const string csValue1 = "value1";
    const string csValue2 = "value2";
    const string csTimer = "timer";
    const string csBase = "base";
    const string csValue = "value";
 
    /// <summary>
    /// Exactly one of these three flags is true for any value of peMode; the panel reads them to
    /// show, hide and size its boxes.
    /// </summary>
    public bool pbBasicMode { get { return this.peMode == eCentralKeyMode.Basic; } }
    public bool pbExtendedMode { get { return this.peMode == eCentralKeyMode.Extended; } }
    public bool pbExtraMode { get { return this.peMode == eCentralKeyMode.Extra; } }
         
    /// <summary>
    /// These Id/description pairs keep an id that goes to XML and a display text; only the ids are
    /// read and written by the XML methods.
    /// </summary>
    public string psTemplateId;      // Template Id - if template set
    public string psTemplate;        // Template description
     
    public string psActionGroupId;   // ActionGroup 
    public string psActionGroup;     // Group description
     
    public string psKeyShortPressId;   // Key Action Ids
    public string psKeyShortReleaseId;
    public string psKeyLongPressId;
    public string psKeyLongReleaseId;
    public string psKeyShortPress;     // Key Action Descriptions
    public string psKeyShortRelease;
    public string psKeyLongPress;
    public string psKeyLongRelease;
     
    public string psValue1;          // Value 1
    public string psValue2;          // Value 2
     
    public string psTimerBaseId;     // Timer Time Base ID
    public string psTimerBase;       // Timer Time Base
    public string psTimerValue;      // Timer Observation Time
 
    // Extra Mode
    public string psExtraKeyShortPressId;   // Key Action Ids
    public string psExtraKeyShortReleaseId;
    public string psExtraKeyLongPressId;
    public string psExtraKeyLongReleaseId;
    public string psExtraKeyShortPress;     // Key Action Descriptions
    public string psExtraKeyShortRelease;
    public string psExtraKeyLongPress;
    public string psExtraKeyLongRelease;
 
    public string psExtraValue1;          // Value 1
    public string psExtraValue2;          // Value 2
 
    public string psExtraTimerBaseId;     // Timer Time Base ID
    public string psExtraTimerBase;       // Timer Time Base
    public string psExtraTimerValue;      // Timer Observation Time
 
    public string psOwnTemplateId;    // ownTemplate is a derivat from a defined one
     
    /// <summary>
    /// Not read or written by any method of this class.
    /// </summary>
    public bool pbWasOwn = false;     // Set if own information one time was used
     
    // Assign template from another item, and don't care about mode
    public void gCopyTemplate( DeviceParamCentralKeyItem oItem )
    {
        // Copies the action, value and timer fields of both sets, ids and texts alike. It leaves
        // peMode, psTemplateId, psTemplate, psActionGroup and pbWasOwn untouched, so the target
        // keeps its own mode and template link. A null source does nothing.
        if (oItem == null) return;
 
        this.psActionGroupId   = oItem.psActionGroupId;
         
        this.psKeyShortPress   = oItem.psKeyShortPress;
        this.psKeyShortRelease = oItem.psKeyShortRelease;
        this.psKeyLongPress    = oItem.psKeyLongPress;
        this.psKeyLongRelease  = oItem.psKeyLongRelease;
        this.psKeyShortPressId   = oItem.psKeyShortPressId;
        this.psKeyShortReleaseId = oItem.psKeyShortReleaseId;
        this.psKeyLongPressId    = oItem.psKeyLongPressId;
        this.psKeyLongReleaseId  = oItem.psKeyLongReleaseId;
 
        this.psValue1  = oItem.psValue1;
        this.psValue2  = oItem.psValue2;
         
        this.psTimerBase      = oItem.psTimerBase;
        this.psTimerBaseId    = oItem.psTimerBaseId;
        this.psTimerValue     = oItem.psTimerValue;
 
        // Extra Mode
        this.psExtraKeyShortPress   = oItem.psExtraKeyShortPress;
        this.psExtraKeyShortRelease = oItem.psExtraKeyShortRelease;
        this.psExtraKeyLongPress    = oItem.psExtraKeyLongPress;
        this.psExtraKeyLongRelease  = oItem.psExtraKeyLongRelease;
        this.psExtraKeyShortPressId   = oItem.psExtraKeyShortPressId;
        this.psExtraKeyShortReleaseId = oItem.psExtraKeyShortReleaseId;
        this.psExtraKeyLongPressId    = oItem.psExtraKeyLongPressId;
        this.psExtraKeyLongReleaseId  = oItem.psExtraKeyLongReleaseId;
 
        this.psExtraValue1  = oItem.psExtraValue1;
        this.psExtraValue2  = oItem.psExtraValue2;
 
        this.psExtraTimerBase      = oItem.psExtraTimerBase;
        this.psExtraTimerBaseId    = oItem.psExtraTimerBaseId;
        this.psExtraTimerValue     = oItem.psExtraTimerValue;
 
        // Donnot care about mode, templates are of single mode
        this.psOwnTemplateId    = oItem.psOwnTemplateId;
    }
    // Assign AND Template from item
    public void gAssign( DeviceParamCentralKeyItem oItem )
    {
        // Copies the same fields as gCopyTemplate and then also takes over the source's mode and
        // template id, so the result matches the source in all but its descriptions and pbWasOwn.
        if (oItem == null) return;
         
        gCopyTemplate(oItem);
 
        this.peMode = oItem.peMode;
        this.psTemplateId = oItem.psTemplateId;
    }
     
    /// <summary>
    /// Sets only the id and value fields from the child elements of oNode. Mode, template id and
    /// every description field keep the values they had. A null node leaves the whole item
    /// unchanged.
    /// </summary>
    public void gLoadFromXml( XmlNode oNode )
    {
        if (oNode == null) return;
 
        this.psActionGroupId   = Lib.gsXmlNodeAttr( oNode, csActionGroup, "id"  );
 
        // The XmlNode indexer returns the first child element with this name, or null if there is
        // none; the null node is then passed on to Lib.gsXmlAttr as it is.
        XmlNode oNodeActions = oNode[csActions];
         
        this.psKeyShortPressId   = Lib.gsXmlAttr( oNodeActions, csKeyShortPress   );
        this.psKeyShortReleaseId = Lib.gsXmlAttr( oNodeActions, csKeyShortRelease );
        this.psKeyLongPressId    = Lib.gsXmlAttr( oNodeActions, csKeyLongPress    );
        this.psKeyLongReleaseId  = Lib.gsXmlAttr( oNodeActions, csKeyLongRelease  );
 
        // Extra Mode
        XmlNode oNodeExtraActions = oNode[csExtraActions];
        this.psExtraKeyShortPressId   = Lib.gsXmlAttr(oNodeExtraActions, csKeyShortPress);
        this.psExtraKeyShortReleaseId = Lib.gsXmlAttr(oNodeExtraActions, csKeyShortRelease);
        this.psExtraKeyLongPressId    = Lib.gsXmlAttr(oNodeExtraActions, csKeyLongPress);
        this.psExtraKeyLongReleaseId  = Lib.gsXmlAttr(oNodeExtraActions, csKeyLongRelease);
         
        XmlNode oNodeValues = oNode[csValues];
 
        this.psValue1 = Lib.gsXmlAttr(oNodeValues, csValue1);
        this.psValue2 = Lib.gsXmlAttr(oNodeValues, csValue2);
 
        // Extra Mode
        XmlNode oNodeExtraValues = oNode[csExtraValues];
        this.psExtraValue1 = Lib.gsXmlAttr(oNodeExtraValues, csValue1);
        this.psExtraValue2 = Lib.gsXmlAttr(oNodeExtraValues, csValue2);
         
        XmlNode oNodeTimer  = oNode[csTimer];
        this.psTimerBaseId  = Lib.gsXmlAttr( oNodeTimer, csBase );
        this.psTimerValue   = Lib.gsXmlAttr( oNodeTimer, csValue );
 
        // Extra Mode
        XmlNode oNodeExtraTimer = oNode[csExtraTimer];
        this.psExtraTimerBaseId = Lib.gsXmlAttr(oNodeExtraTimer, csBase);
        this.psExtraTimerValue  = Lib.gsXmlAttr(oNodeExtraTimer, csValue);
    }
     
    public XmlNode goSaveToXml( XmlNode oNode, string sRootName )
    {
        // Writes every element of both sets no matter what peMode is, so a Basic item still saves
        // its extended and extra data. The layout is root > actiongroup(id), actions,
        // extraactions, values, extravalues, timer(base, value), extratimer, which is what
        // gLoadFromXml reads back.
        XmlNode oNewNode = Lib.goAppendNewElement( oNode, sRootName);
 
        XmlNode oGroup = Lib.goAppendNewElement( oNewNode, csActionGroup);
        Lib.gSetNodeAttr( oGroup, "id", this.psActionGroupId );
         
        XmlNode oActions = Lib.goAppendNewElement(oNewNode, csActions);
        Lib.gSetNodeAttr(oActions, csKeyShortPress, this.psKeyShortPressId);
        Lib.gSetNodeAttr(oActions, csKeyShortRelease, this.psKeyShortReleaseId);
        Lib.gSetNodeAttr(oActions, csKeyLongPress, this.psKeyLongPressId);
        Lib.gSetNodeAttr(oActions, csKeyLongRelease, this.psKeyLongReleaseId);
 
        // Extra
        XmlNode oExtraActions = Lib.goAppendNewElement(oNewNode, csExtraActions);
        Lib.gSetNodeAttr(oExtraActions, csKeyShortPress, this.psExtraKeyShortPressId);
        Lib.gSetNodeAttr(oExtraActions, csKeyShortRelease, this.psExtraKeyShortReleaseId);
        Lib.gSetNodeAttr(oExtraActions, csKeyLongPress, this.psExtraKeyLongPressId);
        Lib.gSetNodeAttr(oExtraActions, csKeyLongRelease, this.psExtraKeyLongReleaseId);
         
        XmlNode oValues = Lib.goAppendNewElement(oNewNode, csValues);
        Lib.gSetNodeAttr(oValues, csValue1, this.psValue1);
        Lib.gSetNodeAttr(oValues, csValue2, this.psValue2);
 
        // Extra Mode
        XmlNode oExtravalues = Lib.goAppendNewElement(oNewNode, csExtraValues);
        Lib.gSetNodeAttr(oExtravalues, csValue1, this.psExtraValue1);
        Lib.gSetNodeAttr(oExtravalues, csValue2, this.psExtraValue2);
         
        XmlNode oTimeBase = Lib.goAppendNewElement(oNewNode, csTimer);
        Lib.gSetNodeAttr(oTimeBase, csBase, this.psTimerBaseId);
        Lib.gSetNodeAttr(oTimeBase, csValue, this.psTimerValue);
 
        // Extra Mode
        XmlNode oExTimeBase = Lib.goAppendNewElement(oNewNode, csExtraTimer);
        Lib.gSetNodeAttr(oExTimeBase, csBase, this.psExtraTimerBaseId);
        Lib.gSetNodeAttr(oExTimeBase, csValue, this.psExtraTimerValue);
        // Returns the new root element so the caller can add more to it.
        return oNewNode;
    }
     
    // Debugging
    public override string ToString()
    {
        // Lists the template id, the group id, the four normal action ids, the two normal values
        // and the normal timer base and value, comma-separated in that order; the extra set is not
        // part of it.
        return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", 
            this.psTemplateId, 
            this.psActionGroupId,
            this.psKeyShortPressId,
            this.psKeyShortReleaseId,
            this.psKeyLongPressId,
            this.psKeyLongReleaseId,
            this.psValue1,
            this.psValue2,
            this.psTimerBaseId,
            this.psTimerValue );
    }
 
}
 
// ---------------
// Single LIST Item
// ---------------
 
public class DeviceParamCentralKeyListItem
{
    /// <summary>
    /// psId, psName and psData come from the node's "id", "name" and "data" attributes; pbHidden
    /// comes from the "hidden" attribute.
    /// </summary>
    public string psId, psName, psData;
    public bool pbHidden;
    // Template Information
    public CKeyList oActions;
    /// <summary>
    /// When null, choosing this entry in mTemplatesSelectedIndexChanged fills the boxes from the
    /// panel's own foKeyItem instead of a template.
    /// </summary>
    public DeviceParamCentralKeyItem oKeyItem;
 
    public const string csXmlName   = "name";
    public const string csXmlData   = "data";
     
    /// <summary>
    /// With a null node, all fields stay at their defaults: null strings and pbHidden false.
    /// </summary>
    public DeviceParamCentralKeyListItem(XmlNode oNode)
    {
        if (oNode == null) return;
 
        this.psId   = Lib.gsXmlAttr(oNode, "id");
        this.psName = Lib.gsXmlAttr(oNode, DeviceParamCentralKeyListItem.csXmlName);
        this.psData = Lib.gsXmlAttr(oNode, DeviceParamCentralKeyListItem.csXmlData);
 
        this.pbHidden = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "hidden"));
    }
     
    /// <summary>
    /// Replaces the name only when the "name" attribute lookup returns non-null, so a node without
    /// a translation keeps the name already loaded.
    /// </summary>
    public void gLocalizeFromNode( XmlNode oNode )
    {
        string sTemp = Lib.gsXmlAttr( oNode, DeviceParamCentralKeyListItem.csXmlName );
         
        if (sTemp != null) this.psName = sTemp;
    }      
     
    public override string ToString()
    {
        // List and combo boxes show an item by its ToString, so a null name shows as an empty
        // entry, not as text.
        return this.psName ?? "";
    }                           
}
 
// -------------------
// The Key Panel itself
// -------------------
public class DeviceParamCentralKeyPanel : DeviceParamCentralKeyPanelBase
{
    public Label lblValue1;
    public Label lblValue2;
    public TextBox edtValue1;
    public TextBox edtValue2;
 
    public Label lblExtraValue2;
    public TextBox edtExtraValue2;
    public TextBox edtExtraValue1;
    public Label lblExtraValue1;
 
    /// <summary>
    /// oListItem must not be null, because its oKeyItem is read at once. With no template on the
    /// entry, the four boxes go back to the stored values of foKeyItem; with one, they show the
    /// template's values. Setting Text raises TextChanged, which goes to editchanged.
    /// </summary>
    protected override void mTemplatesSelectedIndexChanged(DeviceParamCentralKeyListItem oListItem)
    {
        if (oListItem.oKeyItem == null)
        {
            edtValue1.Text = foKeyItem.psValue1;
            edtValue2.Text = foKeyItem.psValue2;
            edtExtraValue1.Text = foKeyItem.psExtraValue1;
            edtExtraValue2.Text = foKeyItem.psExtraValue2;
        }
        else
        {
            edtValue1.Text = oListItem.oKeyItem.psValue1;
            edtValue2.Text = oListItem.oKeyItem.psValue2;
            edtExtraValue1.Text = oListItem.oKeyItem.psExtraValue1;
            edtExtraValue2.Text = oListItem.oKeyItem.psExtraValue2;
 
        }
    }
    /// <summary>
    /// Writes all four boxes into the item, hidden ones too, so values of the set not in use are
    /// saved as they stand in their boxes.
    /// </summary>
    protected override void mStoreParamValues(DeviceParamCentralKeyItem oItem)
    {
        oItem.psExtraValue1 = edtExtraValue1.Text;
        oItem.psExtraValue2 = edtExtraValue2.Text;
        oItem.psValue1 = edtValue1.Text;
        oItem.psValue2 = edtValue2.Text;
    }
    /// <summary>
    /// Uses ReadOnly, not Enabled, so locked values can still be selected and copied while being
    /// shown as fixed.
    /// </summary>
    protected override void mUpdateEditsAndCombosValues(bool bEnabled)
    {
        edtExtraValue1.ReadOnly = !(bEnabled);
        edtExtraValue2.ReadOnly = !(bEnabled);
        edtValue1.ReadOnly = !bEnabled;
        edtValue2.ReadOnly = !bEnabled;
    }
 
    /// <summary>
    /// Basic mode hides both value boxes, whatever bForceVisible is; in the other modes they follow
    /// bForceVisible. The extra labels and boxes are shown only in Extra mode, and only when
    /// bForceVisible is true.
    /// </summary>
    protected override void mControlsVisible(bool bForceVisible)
    {
        edtValue1.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
        edtValue2.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
 
        if (foKeyItem.pbExtendedMode)
        {
            // In Extended mode the boxes are widened from 88 to 188 pixels and Value 2 moves from
            // 104 to 200. Value 1 then spans 8 to 196 and Value 2 spans 200 to 388, so the two do
            // not overlap. No other mode sets these widths or positions back.
            edtValue1.Width = 188;
            edtValue2.Width = 188;
            edtValue2.Left = 200;
            lblValue2.Left = 200;
        }
 
        lblExtraValue1.Visible = !(foKeyItem.pbExtraMode) ? false : bForceVisible;
        lblExtraValue2.Visible = !(foKeyItem.pbExtraMode) ? false : bForceVisible;
        edtExtraValue1.Visible = !(foKeyItem.pbExtraMode) ? false : bForceVisible;
        edtExtraValue2.Visible = !(foKeyItem.pbExtraMode) ? false : bForceVisible;
 
        // The base class runs after the value controls are set, so any visibility it decides for
        // shared controls is applied last.
        base.mControlsVisible(bForceVisible);
    }
    /// <summary>
    /// Must run before any other override here, because they all use these controls. Every box
    /// sends TextChanged to this.editchanged, not to the eChanged argument.
    /// </summary>
    protected override void mCreateValuesControls(EventHandler eChanged, DeviceParamCentralKeyItem oKeyItem)
    {
        lblValue1 = new System.Windows.Forms.Label();
        lblValue2 = new System.Windows.Forms.Label();
        edtValue1 = new System.Windows.Forms.TextBox();
        edtValue2 = new System.Windows.Forms.TextBox();
        edtExtraValue1 = new System.Windows.Forms.TextBox();
        edtExtraValue2 = new System.Windows.Forms.TextBox();
        lblExtraValue1 = new System.Windows.Forms.Label();
        lblExtraValue2 = new System.Windows.Forms.Label();


        this.lblValue1.AutoSize = true;
        this.lblValue1.FlatStyle = FlatStyle.System;
        this.lblValue1.Location = new System.Drawing.Point(8, 4);
        this.lblValue1.Name = "lblValue1";
        this.lblValue1.Size = new System.Drawing.Size(43, 16);
        // TabIndex 20 to 23 orders the normal label/box pairs and 24 to 27 the extra ones, so Tab
        // goes Value 1, Value 2, extra 1, extra 2.
        this.lblValue1.TabIndex = 20;
        this.lblValue1.Text = "Value 1";
        this.lblValue2.AutoSize = true;
        this.lblValue2.FlatStyle = FlatStyle.System;
        this.lblValue2.Location = new System.Drawing.Point(104, 4);
        this.lblValue2.Name = "lblValue2";
        this.lblValue2.Size = new System.Drawing.Size(43, 16);
        this.lblValue2.TabIndex = 22;
        this.lblValue2.Text = "Value 2";
 
        this.edtValue1.Location = new System.Drawing.Point(8, 20);
        this.edtValue1.Name = "edtValue1";
        this.edtValue1.Size = new System.Drawing.Size(88, 20);
        this.edtValue1.TabIndex = 21;
        this.edtValue1.Text = "";
        this.edtValue1.TextChanged += new System.EventHandler(this.editchanged);
        this.edtValue2.Location = new System.Drawing.Point(104, 20);
        this.edtValue2.Name = "edtValue2";
        this.edtValue2.Size = new System.Drawing.Size(88, 20);
        this.edtValue2.TabIndex = 23;
        this.edtValue2.Text = "";
        this.edtValue2.TextChanged += new System.EventHandler(this.editchanged);
 
        // Extra controls are placed inside pnlValueExtra, so x 0 and 96 count from that panel's
        // left edge, not from the normal pair's.
        this.edtExtraValue2.Location = new System.Drawing.Point(96, 20);
        this.edtExtraValue2.Name = "edtExtraValue2";
        this.edtExtraValue2.Size = new System.Drawing.Size(88, 20);
        this.edtExtraValue2.TabIndex = 27;
        this.edtExtraValue2.Text = "";
        this.edtExtraValue2.TextChanged += new System.EventHandler(this.editchanged);
 
        this.edtExtraValue1.Location = new System.Drawing.Point(0, 20);
        this.edtExtraValue1.Name = "edtExtraValue1";
        this.edtExtraValue1.Size = new System.Drawing.Size(88, 20);
        this.edtExtraValue1.TabIndex = 25;
        this.edtExtraValue1.Text = "";
        this.edtExtraValue1.TextChanged += new System.EventHandler(this.editchanged);
 
        this.lblExtraValue1.AutoSize = true;
        this.lblExtraValue1.FlatStyle = FlatStyle.System;
        this.lblExtraValue1.Location = new System.Drawing.Point(0, 4);
        this.lblExtraValue1.Name = "lblExtraValue1";
        this.lblExtraValue1.Size = new System.Drawing.Size(43, 16);
        this.lblExtraValue1.TabIndex = 24;
        this.lblExtraValue1.Text = "Value 1";
        this.lblExtraValue2.AutoSize = true;
        this.lblExtraValue2.FlatStyle = FlatStyle.System;
        this.lblExtraValue2.Location = new System.Drawing.Point(96, 4);
        this.lblExtraValue2.Name = "lblExtraValue2";
        this.lblExtraValue2.Size = new System.Drawing.Size(43, 16);
        this.lblExtraValue2.TabIndex = 26;
        this.lblExtraValue2.Text = "Value 2";
        // The normal pair goes into pnlValue and the extra pair into pnlValueExtra, so each set
        // can be placed as a block.
        pnlValue.Controls.Add(this.lblValue1);
        pnlValue.Controls.Add(this.lblValue2);
        pnlValue.Controls.Add(this.edtValue1);
        pnlValue.Controls.Add(this.edtValue2);
 
        pnlValueExtra.Controls.Add(this.edtExtraValue2);
        pnlValueExtra.Controls.Add(this.edtExtraValue1);
        pnlValueExtra.Controls.Add(this.lblExtraValue2);
        pnlValueExtra.Controls.Add(this.lblExtraValue1);
 
        // The fixed "Value 1"/"Value 2" texts set above are replaced here by psLabelValue and
        // psLabelValue2; extra labels get the same captions as the normal ones.
        lblValue1.Text = psLabelValue;
        lblValue2.Text = psLabelValue2;
        lblExtraValue2.Text = psLabelValue2;
        lblExtraValue1.Text = psLabelValue;
        // pnlValueExtra starts at 204 and is 196 wide, ending at 400. Its boxes span 0 to 88 and
        // 96 to 184 inside it, which is 204 to 292 and 300 to 388 on the panel.
        pnlValue.Left = 2;
        pnlValueExtra.Left = 204;
        pnlValueExtra.Width = 196;

    }
}
 
}  // Namespace Devices.Central
