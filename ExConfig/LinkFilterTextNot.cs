/*
 * Gives a LinkFilterText, built with the flag true, its localized texts and a tooltip taken from
 * its search text.
 */
using System;
using Devices;
using Briritor.Data;

namespace ExConfig
{
	public class LinkFilterTextNot : LinkFilterText
	{
		#region constructors

		public LinkFilterTextNot(LinkFilter oFilter)
			: base(oFilter, true)
		{
		}

		#endregion constructors
	
		#region methods


    protected override void mLocalize()
    {
      base.mLocalize();

      fsText = Localizer.gsText(133, 901, fsText);
      fsAbbreviation = Localizer.gsText(133, 902, fsAbbreviation);
      fsFilterDescription = Localizer.gsText(133, 903, fsFilterDescription);
    }

    public override string gsToolTipText()
    {
      // With no search text there is no tooltip; otherwise the surrounding whitespace is removed,
      // so " abc " shows as "abc".
      if (fsSearchText == null)
        return null;
      else
        return fsSearchText.Trim();
		}

    #endregion methods
	}
}
