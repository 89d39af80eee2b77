/*
 * Lists each available device and shows parts whose owning device, mapped through
 * DeviceDefs.goInstanceOf, is checked; parts linked to a shown part are grayed. Like the other
 * list filters, it pre-checks entries from an earlier filter of the same runtime type, commits the
 * checks in gbSetFilter and raises Changed on each ItemCheck.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Devices;

namespace ExConfig {
public class LinkFilterType : LinkFilter {
    /// <summary>
    /// Null until gbSetFilter runs or the property is set; gFilter and gsToolTipText read it.
    /// </summary>
    private DeviceList foCheckedDevices;
    public LinkFilterType(LinkFilter oFilter) {
        if (oFilter != null)
            if (oFilter.GetType() == GetType())
                foActualFilter = oFilter;
        this.mDesign();
        this.mFill();
    }
    /// <summary>
    /// Setting this replaces the selection without changing the checks shown in the list.
    /// </summary>
    public DeviceList poCheckedDevices {
	get { return foCheckedDevices; }
	set { foCheckedDevices = value; }
    }
    protected override void mLocalize() {
        base.mLocalize();
        this.fsText = Briritor.Data.Localizer.gsText(133, 301, this.fsText);
        this.fsAbbreviation = Briritor.Data.Localizer.gsText(133, 302, this.fsAbbreviation);
        this.fsFilterDescription = Briritor.Data.Localizer.gsText(133, 303, this.fsFilterDescription);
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
            // The item text is psDeviceName and the Tag holds the Device, which gbSetFilter reads
            // back.
            foreach (Device oDevice in DeviceDefs.poAvailableDevices) {
                oItem = new ListViewItem(oDevice.psDeviceName);
                oItem.Tag = oDevice;
                this.lvwFilter.Items.Add(oItem);
                if (foActualFilter != null)
                    oItem.Checked = ((foActualFilter as LinkFilterType).foCheckedDevices).Contains(oDevice);
            }
        }
        finally {
            this.lvwFilter.EndUpdate();
        }
    }
    public override bool gbSetFilter() {
        bool bOK = false;
        foCheckedDevices = new DeviceList(false);
        foreach (ListViewItem oItem in this.lvwFilter.Items) {
            if (oItem.Checked) {
                foCheckedDevices.Add((Device)oItem.Tag);
                bOK = true;
            }
        }
        return bOK;
    }

    public override void gFilter(IList oList) {
        base.mAddProcessParts(oList);
        foreach(DevicePart oPart in oList) {
            if (foInvisibleParts.Contains(oPart)) continue;
            // The owner is looked up only after DeviceDefs.goInstanceOf maps it, not as it stands.
            if (foCheckedDevices.Contains (DeviceDefs.goInstanceOf(oPart.poOwner))) {
                foVisibleParts.Add(oPart);
                mGetGrayLinked(oPart);
            }
        }
    }
    /// <summary>
    /// Lists the psName of each checked device, one per line; returns null when none is checked.
    /// </summary>
    public override String gsToolTipText() {
        String s = null;
        foreach (Device oDevice in foCheckedDevices)
            s = s + oDevice.psName + "\r\n";
        if (s == null)
            return null;
        return s.Trim();
    }
    private void mItemCheckChange(object o, ItemCheckEventArgs arg) {
        mChangedHandler();
    }
}
}
