/*
 * Filter variant that reuses the function-list filter base and only swaps in its own localized
 * caption, abbreviation and description texts; its tooltip lists the checked device functions one
 * per line.
 */
using System;
using System.Windows.Forms;
using Devices;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Summary description for LinkFilterFunctionIn.
	/// </summary>
	public class LinkFilterFunctionIn : LinkFilterFunction
	{

    public LinkFilterFunctionIn(LinkFilter oFilter) : base(oFilter, true, false) {}

    protected override void mLocalize()
    {
      base.mLocalize();

      fsText              = Briritor.Data.Localizer.gsText(133, 501, fsText);
      fsAbbreviation      = Briritor.Data.Localizer.gsText(133, 502, fsAbbreviation);
      fsFilterDescription = Briritor.Data.Localizer.gsText(133, 503, fsFilterDescription); 
    }

    public override string gsToolTipText()
    {
      string s = null;
      // Each name is followed by CRLF; with no checked functions s stays null and null is
      // returned, otherwise Trim drops the trailing line break.
      foreach (DeviceFunction f in foCheckedFunctions)
        s = s + f.ToString() + "\r\n";

      if (s == null)
        return null; 
      else
        return s.Trim();
    }
  }
}
