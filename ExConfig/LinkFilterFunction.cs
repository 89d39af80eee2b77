/*
 * Lists every defined device function and shows parts that carry a checked function in their input
 * list, their output list or both, as chosen by the two constructor flags; parts linked to a shown
 * part are grayed. Building the list, pre-checking items from an earlier filter of the same
 * runtime type and committing the checks in gbSetFilter follow the same pattern as the other list
 * filters.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Devices;

namespace ExConfig {
public class LinkFilterFunction : LinkFilter {
    protected DeviceFunctionList foCheckedFunctions;
    /// <summary>
    /// When true, each part's poInFunctions is searched; fbOutFunctions does the same for
    /// poOutFunctions.
    /// </summary>
    private bool fbInFunctions;
    private bool fbOutFunctions;
    public LinkFilterFunction(LinkFilter oFilter, bool bInFunctions, bool bOutFunctions) {
        if (oFilter != null)
            if (oFilter.GetType() == GetType())
                foActualFilter = oFilter;
        fbInFunctions = bInFunctions;
        fbOutFunctions = bOutFunctions;
        this.mDesign();
        this.mFill();
    }
    public DeviceFunctionList poCheckedFunctions {
        get { return foCheckedFunctions; }
    }
    protected override void mLocalize() {
        base.mLocalize();
        this.fsText = Briritor.Data.Localizer.gsText(133, 401, this.fsText);
        this.fsAbbreviation = Briritor.Data.Localizer.gsText(133, 402, this.fsAbbreviation);
        this.fsFilterDescription = Briritor.Data.Localizer.gsText(133, 403, this.fsFilterDescription);
    }
    private void mDesign() {
        this.foPanel.Controls.Clear();
        this.lvwFilter = new System.Windows.Forms.ListView();
        this.lvwFilter.FullRowSelect = true;
        this.lvwFilter.CheckBoxes = true;
        this.lvwFilter.View = System.Windows.Forms.View.Details;
        System.Windows.Forms.ColumnHeader oColumnHeader;
        oColumnHeader = new System.Windows.Forms.ColumnHeader();
        oColumnHeader.Width = -2;
        oColumnHeader.Text = "";

        this.lvwFilter.Columns.Add(oColumnHeader);
        this.lvwFilter.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mItemCheckChange);
        this.foPanel.Controls.Add(this.lvwFilter);
        this.lvwFilter.Dock = DockStyle.Fill;
        base.mBuildMenu();
    }

    private void mFill() {
        this.lvwFilter.BeginUpdate();
        try {
            ListViewItem oItem;
            foreach (DeviceFunction oFunction in FunctionDefs.poFunctions) {
                oItem = new ListViewItem(oFunction.ToString());
                oItem.Tag = oFunction;
                this.lvwFilter.Items.Add(oItem);
                if (foActualFilter != null)
                    oItem.Checked = ((foActualFilter as LinkFilterFunction).foCheckedFunctions).Contains(oFunction);
            }
        }
        finally {
            this.lvwFilter.EndUpdate();
        }
    }
    /// <summary>
    /// Returns false when nothing is checked; the checked list is recreated on each call.
    /// </summary>
    public override bool gbSetFilter() {
        bool bOK = false;
        foCheckedFunctions = new DeviceFunctionList();
        foreach (ListViewItem oItem in lvwFilter.Items) {
            if (oItem.Checked) {
                foCheckedFunctions.Add((DeviceFunction)oItem.Tag);
                bOK = true;
            }
        }
        return bOK;
    }

    /// <summary>
    /// The break after the first match means a part is added, and its neighbours grayed, only once,
    /// however many checked functions it carries. Example: with only F checked and the filter built
    /// with (true, false), a part that has F only among its out functions is not shown.
    /// </summary>
    public override void gFilter(IList oList) {
        base.mAddProcessParts(oList);
        foreach (DevicePart oPart in oList) {
            if (foInvisibleParts.Contains(oPart)) continue;
            foreach (DeviceFunction oFunction in foCheckedFunctions) {
                if (fbInFunctions && oPart.poInFunctions.Contains(oFunction)) {
                    this.foVisibleParts.Add(oPart);
                    mGetGrayLinked(oPart);
                    break;
                }
                if (fbOutFunctions && oPart.poOutFunctions.Contains(oFunction)) {
                    this.foVisibleParts.Add(oPart);
                    mGetGrayLinked(oPart);
                    break;
                }
            }
        }
    }    
    /// <summary>
    /// Starts at null so an empty selection yields null; C# treats null as empty when concatenating
    /// strings, so the first name starts the text. Trim removes the final line break.
    /// </summary>
    public override string gsToolTipText() {
        String s = null;
        foreach (DeviceFunction oFunc in foCheckedFunctions)
            s = s + oFunc.ToString() + "\r\n";
        if (s == null)
            return null;
        return s.Trim();
    }
    private void mItemCheckChange(object o, ItemCheckEventArgs arg) {
        mChangedHandler();
    }
}
}
