/*
 * Filters parts by whether their owning device's name contains a typed text, or, when built with
 * bNotContained, whether it does not. The text box is prefilled from a previous filter of the same
 * type. gbSetFilter copies its text into fsSearchText, and gFilter compares that text
 * case-insensitively against each part's device name.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Devices;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Summary description for LinkFilterText.
	/// </summary>
  public class LinkFilterText : LinkFilter
  {
    private System.Windows.Forms.Label   lblSearchText;
    private System.Windows.Forms.TextBox edtSearchText;
    protected string                     fsSearchText;
    private bool                         fbNotContained;

    public LinkFilterText(LinkFilter oFilter, bool bNotContained)
    {
      if ( (oFilter != null) && (oFilter.GetType() == GetType()) )
        foActualFilter = oFilter;

	    fbNotContained = bNotContained;

      mDesign();
      mFill();
    }
    
    protected override void mLocalize()
    {
      base.mLocalize();

      fsText              = Briritor.Data.Localizer.gsText(133, 801, fsText);
      fsAbbreviation      = Briritor.Data.Localizer.gsText(133, 802, fsAbbreviation);
      fsFilterDescription = Briritor.Data.Localizer.gsText(133, 803, fsFilterDescription); 
    }
 
    private void mDesign()
    {
      foPanel.Controls.Clear();

      lblSearchText = new Label();
      edtSearchText = new TextBox();
      edtSearchText.TextChanged += new EventHandler(mTextChanged);

      lblSearchText.Text    = Briritor.Data.Localizer.gsText(133, 1401, "Search text:");
      lblSearchText.AutoSize = true;
      edtSearchText.Width    = 420;
      edtSearchText.Text     = "";
      
      lblSearchText.Location = new Point(4, 4);
      // The text box sits directly under the label, offset by the label's height plus 4 pixels.
      edtSearchText.Location = new Point(4, lblSearchText.Height + 4);
      
      foPanel.Controls.Add(lblSearchText);
      foPanel.Controls.Add(edtSearchText);
    }

    private void mTextChanged(Object o, EventArgs arg){mChangedHandler();}
    
    private void mFill()
    {
      if (foActualFilter == null)
        return;
      
      edtSearchText.Text = ((LinkFilterText)foActualFilter).fsSearchText;
    }

    public override bool gbSetFilter()
    {
      // An empty box rejects the filter and leaves fsSearchText unchanged; text is stored
      // untrimmed, so surrounding spaces take part in the match.
      if (edtSearchText.Text == "")
        return false;

      fsSearchText = edtSearchText.Text;
      return true;
    }

    public override void gFilter(IList oList)
    {
      mAddProcessParts(oList);

	  Device device;
      // Both the name and the search text are lowered before IndexOf, so for search "pump" and
      // device "Main PUMP 2" the index is 5: the part is shown in contains mode and left out in
      // not-contained mode.
      foreach (DevicePart part in oList)
      {
		  if (foInvisibleParts.Contains(part))
			  continue;

		  device = part.poOwner;
		  if (fbNotContained)
		  {
			  //nicht enthaltend filtern
			  if (device.psName.ToLower().IndexOf(fsSearchText.ToLower()) == -1)
			  {
				  foVisibleParts.Add(part);
                  mGetGrayLinked(part);
			  }
		  }
		  else
		  {
			  //enthaltend filtern
			  if (device.psName.ToLower().IndexOf(fsSearchText.ToLower()) > -1)
			  {
				  foVisibleParts.Add(part);
                  mGetGrayLinked(part);
			  }
		  }
      }
    }   

    public override string gsToolTipText()
    {
        // Stays null until gbSetFilter has stored a search text.
        if (fsSearchText == null)
          return null; 
        else
         return fsSearchText.Trim();
    }
  }
}
