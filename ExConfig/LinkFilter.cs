/*
 * Base for link-view filters that sort device parts into visible, grayed and invisible sets and
 * then set each part's pbVisible. gInitializeFilter empties the sets, gStoreInvisibleParts records
 * parts already hidden, a subclass gFilter records the processed parts and fills the visible and
 * grayed sets, and gApplyFilter writes the result back for processed parts only. Subclasses put a
 * checkable ListView in poPanel, attach the shared context menu through mBuildMenu and raise
 * Changed when a check changes.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Devices;

namespace ExConfig {

public class LinkFilter {
    public delegate void FilterChanged();
    public event FilterChanged Changed;
    protected String fsText, fsAbbreviation, fsFilterDescription;
    protected System.Windows.Forms.Panel foPanel;
    protected System.Windows.Forms.ListView lvwFilter;
    protected System.Windows.Forms.ContextMenu popMenu;

    protected Quabemex.Components.IconMenuItem miSelectAll;
    protected Quabemex.Components.IconMenuItem miDeselectAll;
    protected Quabemex.Components.IconMenuItem miSelectReverse;

    protected String fsSelectAll = "Select All";
    protected String fsDeselectAll = "Deselect All";
    protected String fsInvertSelection = "Invert Selection";

    /// <summary>
    /// Previously applied filter handed to a subclass constructor; it is kept only when its runtime
    /// type matches, and is then used to pre-check list items.
    /// </summary>
    protected LinkFilter foActualFilter = null;

    protected DevicePartList foGrayedParts = null;
    protected DevicePartList foVisibleParts = null;
    protected DevicePartList foInvisibleParts = null;
    /// <summary>
    /// Every part passed to gFilter; gApplyFilter leaves parts outside this list untouched.
    /// </summary>
    protected DevicePartList foProcessParts = null;

    public LinkFilter() {
        this.foPanel = new System.Windows.Forms.Panel();
        // The delegate is bound to this instance, so the localizer reaches the most-derived
        // mLocalize override.
        Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(this.mLocalize), Briritor.Data.LocalizePriority.lpDependOnIndependent);
        foGrayedParts = new DevicePartList(null);
        foVisibleParts = new DevicePartList(null);
        foInvisibleParts = new DevicePartList(null);
        foProcessParts = new DevicePartList(null);
    }
    public virtual void gUnregisteLocalizer() {
        Briritor.Data.Localizer.gUnregister(new Briritor.Data.Localizer.EventLocalizerMethod(this.mLocalize));
    }
    public String psText { get { return fsText; } set { fsText = value; } }
    public String psFilterDescription { get { return fsFilterDescription; } set { fsFilterDescription = value; } }
    public String psAbbreviation { get { return fsAbbreviation; } set { fsAbbreviation = value; } }
    public System.Windows.Forms.Panel poPanel { get { return foPanel; } }

    public override String ToString() {
        return fsText;
    }
    public virtual bool gbSetFilter() {
        return true;
    }

    protected void mAddProcessParts(IList oList) {
        foProcessParts.AddRange(oList);
    }
    public virtual void gFilter(IList oList) {
    }
    /// <summary>
    /// The invisible loop runs last, so a part listed both as visible and as invisible ends hidden;
    /// grayed parts are shown just like visible ones.
    /// </summary>
    public void gApplyFilter() {
        foreach (DevicePart oPart in foGrayedParts) {
            if (!foProcessParts.Contains(oPart)) continue;
            oPart.pbVisible = true;
        }
        foreach (DevicePart oPart in foVisibleParts) {
            if (!foProcessParts.Contains(oPart)) continue;
            oPart.pbVisible = true;
        }
        foreach (DevicePart oPart in foInvisibleParts) {
            if (!foProcessParts.Contains(oPart)) continue;
            oPart.pbVisible = false;
        }
    }
    /// <summary>
    /// Updates only the caption fields; menu items already built by mBuildMenu keep the text they
    /// were created with.
    /// </summary>
    protected virtual void mLocalize() {
        this.fsSelectAll = Briritor.Data.Localizer.gsText(1, 103, this.fsSelectAll);
        this.fsDeselectAll = Briritor.Data.Localizer.gsText(1, 104, this.fsDeselectAll);
        this.fsInvertSelection = Briritor.Data.Localizer.gsText(1, 105, this.fsInvertSelection);
    }
    public virtual String gsToolTipText() {
        return null;
    }

    protected virtual void mChangedHandler() {
        if (Changed != null)
            Changed();
    }

    /// <summary>
    /// Parts already hidden are remembered so that gFilter skips them. A visible part is hidden
    /// when it was processed, or when nothing has been processed yet; with foProcessParts empty,
    /// every visible part in oList becomes hidden.
    /// </summary>
    public void gStoreInvisibleParts(IList oList) {
        foreach (DevicePart oPart in oList) {
            if (!oPart.pbVisible) foInvisibleParts.Add(oPart);
            else if (foProcessParts.Contains(oPart) || foProcessParts.Count == 0) oPart.pbVisible = false;
        }
    }

    /// <summary>
    /// Grays the part at the other end of each link that touches oPart, unless that part is in the
    /// invisible set; a part reached through two links is added twice.
    /// </summary>
    protected void mGetGrayLinked(DevicePart oPart) {
        DevicePart oLinkedDevice;
        foreach (DeviceLink oLink in Globals.poLinkControler.poList) {
            oLinkedDevice = null;
            if (oLink.poDstPart == oPart) oLinkedDevice = oLink.poSrcPart;
            if (oLink.poSrcPart == oPart) oLinkedDevice = oLink.poDstPart;
            if (oLinkedDevice == null) continue;
            if (!foInvisibleParts.Contains(oLinkedDevice))
                foGrayedParts.Add(oLinkedDevice);
        }
    }

    /// <summary>
    /// Without this the sets only grow, since gFilter, gStoreInvisibleParts and mGetGrayLinked only
    /// add to them.
    /// </summary>
    public void gInitializeFilter() {
        foVisibleParts.Clear();
        foGrayedParts.Clear();
        foInvisibleParts.Clear();
        foProcessParts.Clear();
    }
    /// <summary>
    /// lvwFilter must already exist because the menu is attached to it; subclasses call this at the
    /// end of mDesign.
    /// </summary>
    protected void mBuildMenu() {
        this.popMenu = new System.Windows.Forms.ContextMenu();
        this.miSelectAll = new Quabemex.Components.IconMenuItem(fsSelectAll, new System.EventHandler(this.miSelectAll_OnClink));
        this.miDeselectAll = new Quabemex.Components.IconMenuItem(fsDeselectAll, new System.EventHandler(this.miDeselectAll_OnClink));
        this.miSelectReverse = new Quabemex.Components.IconMenuItem(fsInvertSelection, new System.EventHandler(this.miSelectReverse_OnClink));
        this.popMenu.MenuItems.Add(this.miSelectAll);
        this.popMenu.MenuItems.Add(this.miDeselectAll);
        this.popMenu.MenuItems.Add(this.miSelectReverse);
        this.lvwFilter.ContextMenu = this.popMenu;
    }

    protected void miSelectAll_OnClink(object o, System.EventArgs args) {
        Briritor.Common.Methods.gCheckedChange(this.lvwFilter, true);
    }
    protected void miDeselectAll_OnClink(object o, System.EventArgs args) {
        Briritor.Common.Methods.gCheckedChange(lvwFilter, false);
    }
    protected void miSelectReverse_OnClink(object o, System.EventArgs args) {
        Briritor.Common.Methods.gCheckedReverse(this.lvwFilter);
    }

} // end ExConfig.LinkFilter
}
