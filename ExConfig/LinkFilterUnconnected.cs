/*
 * Shows only the parts that appear as neither source nor destination of any link in the global
 * link list; it has no settings, so its panel stays empty and its tooltip is just the localized
 * description.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Devices;
using Quabemex;
 
namespace ExConfig
{
	/// <summary>
	/// Summary description for LinkFilterUnconnected.
	/// </summary>
	public class LinkFilterUnconnected : LinkFilter
	{
    public LinkFilterUnconnected(LinkFilter oFilter)
    {
      if ( (oFilter != null) && (oFilter.GetType() == GetType()) )
        foActualFilter = oFilter;

      mDesign();
    }

    protected override void mLocalize()
    {
      base.mLocalize();

      fsText              = Briritor.Data.Localizer.gsText(133, 1201, fsText);
      fsAbbreviation      = Briritor.Data.Localizer.gsText(133, 1202, fsAbbreviation);
      fsFilterDescription = Briritor.Data.Localizer.gsText(133, 1203, fsFilterDescription); 
    }

    private void mDesign()
    {
      foPanel.Controls.Clear();
    }

    public override string gsToolTipText()
    {
      if (fsFilterDescription == null)
        return null; 
      
      return fsFilterDescription.Trim();
    }
 
    public override void gFilter(IList oList)
    {
      mAddProcessParts(oList);

      foreach(DevicePart part in oList)
      {
        if (foInvisibleParts.Contains(part))
          continue;

        bool bfound = false;
        // Scans the links for each part and stops at the first one touching it; unconnected parts
        // have no linked parts, so mGetGrayLinked is not called here.
        foreach (DeviceLink link in Globals.poLinkControler.poList)
          if (part == link.poSrcPart || part == link.poDstPart)
          {
            bfound = true;
            break;
          }
        
        if (!bfound)
          foVisibleParts.Add(part);
      }
    }
  }
}
