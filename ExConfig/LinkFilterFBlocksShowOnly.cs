/*
 * Works the other way round from LinkFilterFBlocks: only modules whose generic type is checked
 * become visible, and parts linked to them are grayed; every other part goes into neither set.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Devices;

namespace ExConfig {
public class LinkFilterFBlocksShowOnly : LinkFilterFBlocks {
    public LinkFilterFBlocksShowOnly(LinkFilter oFilter)
        : base(oFilter) {
    }
    protected override void mLocalize() {
        base.mLocalize();
        this.fsText = Briritor.Data.Localizer.gsText(133, 1301, this.fsText);
        this.fsAbbreviation = Briritor.Data.Localizer.gsText(133, 1302, this.fsAbbreviation);
        this.fsFilterDescription = Briritor.Data.Localizer.gsText(133, 1303, this.fsFilterDescription);
    }
    public override void gFilter(IList oList) {
        base.mAddProcessParts(oList);
        foreach (DevicePart oPart in oList) {
            if (foInvisibleParts.Contains(oPart)) continue;
            // Non-module parts never pass this test.
            if (oPart.gbIsModule() && mbCheckChecked(oPart)) {
                foVisibleParts.Add(oPart);
                mGetGrayLinked(oPart);
            }
        }
    }
}
}
