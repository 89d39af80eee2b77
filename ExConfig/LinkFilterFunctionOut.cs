/*
 * Gives a LinkFilterFunction its localized texts and a tooltip that lists each checked device
 * function on its own line.
 */
using System;
using Devices;
using Briritor.Data;

namespace ExConfig
{
  public class LinkFilterFunctionOut : LinkFilterFunction
  {
    #region constructors

    public LinkFilterFunctionOut(LinkFilter oFilter)
      : base(oFilter, false, true)
		{
		}

    #endregion constructors
	
    #region methods

    protected override void mLocalize()
    {
      base.mLocalize();

      fsText = Localizer.gsText(133, 601, fsText);
      fsAbbreviation = Localizer.gsText(133, 602, fsAbbreviation);
      fsFilterDescription = Localizer.gsText(133, 603, fsFilterDescription);
    }

    public override string gsToolTipText()
    {
      string sText = null;
      bool bEmpty = true;
      foreach (DeviceFunction oFunction in foCheckedFunctions)
      {
          sText += oFunction.ToString() +"\r\n";
          bEmpty = false;
      }
      // bEmpty stays true only when there are no checked functions, so the method returns null and
      // never trims a null string; for functions A and B, "A\r\nB\r\n" is trimmed to "A\r\nB".
      if (bEmpty)
        return null;
      else
        return sText.Trim();
    }

    #endregion methods
  }
}
