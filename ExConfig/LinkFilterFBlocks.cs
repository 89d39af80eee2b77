/*
 * Lists one entry per function-block generic type found among the configured devices; checking a
 * type hides module parts of that type, while modules of unchecked types and all non-module parts
 * stay visible. The constructor builds the list and menu, collects the types with mGetFBlocks and
 * fills the items, pre-checking those chosen in an earlier filter of the same type. gbSetFilter
 * turns the checks into foCheckedFblocks, which gFilter and the tooltip then read.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Devices;

namespace ExConfig {
public class LinkFilterFBlocks : LinkFilter {
    /// <summary>
    /// One representative part per generic type, in discovery order.
    /// </summary>
    protected DevicePartList foFblocks;
    protected DevicePartList foCheckedFblocks;
    /// <summary>
    /// GetType returns the runtime type, so a LinkFilterFBlocksShowOnly is only seeded from another
    /// ShowOnly filter, never from a plain LinkFilterFBlocks.
    /// </summary>
    public LinkFilterFBlocks(LinkFilter oFilter) {
        if (oFilter != null)
            if (oFilter.GetType() == GetType())
                foActualFilter = oFilter;
        foFblocks = new DevicePartList();
        this.mDesign();
        this.mFill();
    }
    protected override void mLocalize() {
        base.mLocalize();
        this.fsText = Briritor.Data.Localizer.gsText(133, 1001, this.fsText);
        this.fsAbbreviation = Briritor.Data.Localizer.gsText(133, 1002, this.fsAbbreviation);
        this.fsFilterDescription = Briritor.Data.Localizer.gsText(133, 1003, this.fsFilterDescription);
    }
    private void mDesign() {
        this.foPanel.Controls.Clear();
        this.lvwFilter = new System.Windows.Forms.ListView();
        this.lvwFilter.FullRowSelect = true;
        this.lvwFilter.CheckBoxes = true;
        this.lvwFilter.View = System.Windows.Forms.View.Details;
        System.Windows.Forms.ColumnHeader oColumnHeader;
        oColumnHeader = new System.Windows.Forms.ColumnHeader();
        // -2 is the WinForms auto-size value for a column width.
        oColumnHeader.Width = -2;
        oColumnHeader.Text = "";
        this.lvwFilter.Columns.Add(oColumnHeader);
        this.lvwFilter.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mItemCheckChange);
        this.foPanel.Controls.Add(this.lvwFilter);
        this.lvwFilter.Dock = System.Windows.Forms.DockStyle.Fill;
        base.mBuildMenu();
    }

    private void mFill() {
        this.mGetFBlocks();

        this.lvwFilter.BeginUpdate();
        try {
            String oTypeName;
            ListViewItem oItem;
            foreach (DevicePart oType in foFblocks) {
                oTypeName = GenericPackDefs.poGenericTypes.goFindById(oType.psGenericType).psName;
                oItem = new ListViewItem(oTypeName);
                oItem.Tag = oType;
                this.lvwFilter.Items.Add(oItem);
                if (foActualFilter != null)
                    oItem.Checked = ((foActualFilter as LinkFilterFBlocks).foCheckedFblocks).Contains(oType);
            }
        }
        finally {
            this.lvwFilter.EndUpdate();
        }
    }

    /// <summary>
    /// Adds no grayed parts. Example: with type A checked, a module of type A stays out of
    /// foVisibleParts, while a module of type B and any non-module part are added.
    /// </summary>
    public override void gFilter(IList oList) {
        base.mAddProcessParts(oList);
        foreach (DevicePart oPart in oList) {
            if (foInvisibleParts.Contains(oPart)) continue;
            if (!oPart.gbIsModule()) foVisibleParts.Add(oPart);
            else {
                if (!this.mbCheckChecked(oPart)) foVisibleParts.Add(oPart);
            }
        }
    }
    /// <summary>
    /// Matches on generic type, not on the object, so any module of a checked type counts.
    /// </summary>
    protected bool mbCheckChecked(DevicePart oPart) {
        foreach (DevicePart oFB in foCheckedFblocks)
            if (oFB.psGenericType == oPart.psGenericType) return true;
        return false;
    }
    public override string gsToolTipText() {
        String s = "";
        if (foCheckedFblocks == null)
            return s;
        String sText;
        foreach (DevicePart oPart in foCheckedFblocks) {
            sText = GenericPackDefs.poGenericTypes.goFindById(oPart.psGenericType).psName;
            s += String.Format("{0}\r\n", sText);
        }
        // Trim drops the trailing line break, so checked types A and B give "A\r\nB".
        return s.Trim();
    }

    /// <summary>
    /// Removes duplicates with a linear scan over foFblocks, keeping the first part seen for each
    /// generic type; devices with no instance and modules without a generic type are skipped.
    /// </summary>
    protected void mGetFBlocks() {
        Device oDevice;
        foreach (Device oDev in Globals.poDevices) {
            oDevice = DeviceDefs.goInstanceOf(oDev);
            if (oDevice == null) continue;
            foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList) {
                if (oPart.gbIsModule()) {    // get fblocks
                    if (oPart.psGenericType == null)
			continue;
                    String sGeType = oPart.psGenericType;

                    bool bFound = false;
                    foreach (DevicePart oType in foFblocks)
                        if (oType.psGenericType == sGeType) {
                            bFound = true;
                            break;
                        }
                    if (!bFound)
                        foFblocks.giAddPart(oPart);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilt from scratch on each call, so unchecking an item removes its type; returns false if
    /// no item is checked.
    /// </summary>
    public override bool gbSetFilter() {
        bool bOK = false;
        foCheckedFblocks = new DevicePartList();
        foreach (ListViewItem oItem in lvwFilter.Items) {
            if (oItem.Checked) {
                foCheckedFblocks.Add((DevicePart)oItem.Tag);
                bOK = true;
            }
        }
        return bOK;
    }
    /// <summary>
    /// ItemCheck fires before the item's Checked state changes, so a listener that reads the list
    /// sees the old state.
    /// </summary>
    private void mItemCheckChange(object o, ItemCheckEventArgs arg) {
        mChangedHandler();
    }
}
}
