/*
 * Lets the user pick device functions in a checkbox list and then shows the parts joined by links
 * of those functions. The constructor builds the list and, when handed a filter of exactly this
 * type, restores its checked functions. gbSetFilter then captures the checked rows once, and
 * gFilter uses that capture to mark the source and destination parts of matching links visible.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Devices;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Summary description for LinkFilterLink.
	/// </summary>
	public class LinkFilterLink : LinkFilter
	{
    private DeviceFunctionList  foCheckedFunctions;

    public LinkFilterLink(LinkFilter oFilter)
    {
      // Only a filter of the very same type is kept as previous state, since mFill casts it to
      // LinkFilterLink to read its checked functions.
      if ( (oFilter != null) && (oFilter.GetType() == GetType()) )
        foActualFilter = oFilter;

      mDesign();
      mFill();
    }

    protected override void mLocalize()
    {
      base.mLocalize();

      fsText              = Briritor.Data.Localizer.gsText(133, 701, fsText);
      fsAbbreviation      = Briritor.Data.Localizer.gsText(133, 702, fsAbbreviation);
      fsFilterDescription = Briritor.Data.Localizer.gsText(133, 703, fsFilterDescription); 
    }

    protected virtual void mDesign()
    {
      foPanel.Controls.Clear();

      lvwFilter             = new ListView();
      lvwFilter.FullRowSelect = true;
      lvwFilter.CheckBoxes  = true;
      lvwFilter.View        = View.Details;

      ColumnHeader col      = new ColumnHeader();
      // A width of -2 asks the ListView to auto-size this single, untitled column.
      col.Width             = -2;
      col.Text              = "";

      lvwFilter.Columns.Add(col);
      lvwFilter.ItemCheck  += new ItemCheckEventHandler(mItemCheckChange);
      foPanel.Controls.Add(lvwFilter);

      lvwFilter.Dock        = DockStyle.Fill;

      mBuildMenu();
    }

    protected virtual void mFill()
    {
      lvwFilter.BeginUpdate();
      try
      {
        ListViewItem item;
        // Every known function gets a row whose Tag holds the function object, which gbSetFilter
        // reads back; rows stay unchecked when there is no previous filter.
        foreach (DeviceFunction function in FunctionDefs.poFunctions)
        {
          item = new ListViewItem(function.ToString());
          item.Tag = function;
          lvwFilter.Items.Add(item);
          if (foActualFilter == null)
            continue;

          item.Checked = ((LinkFilterLink)foActualFilter).foCheckedFunctions.Contains(function);
        }
      }
      finally
      {
        lvwFilter.EndUpdate();
      }
    }

    public override bool gbSetFilter()
    {
      bool b = false;

      // Once captured, the checked set is not rebuilt and later calls return false; the first call
      // returns true only if at least one row was checked.
      if (foCheckedFunctions != null)
        return b;

      foCheckedFunctions = new DeviceFunctionList();
      foreach (ListViewItem item in lvwFilter.Items)
        if (item.Checked)
        {
          foCheckedFunctions.Add((DeviceFunction)item.Tag);
          b = true;
        }

      return b;
    }

    public override void gFilter(IList oList)
    {
      mAddProcessParts(oList);

      DevicePart part;

      // Expects gbSetFilter to have filled foCheckedFunctions; for each link whose function is in
      // that set, each endpoint not in foInvisibleParts is made visible and passed to
      // mGetGrayLinked.
      foreach (DeviceLink link in Globals.poLinkControler.poList)
        if (foCheckedFunctions.Contains(link.poFunction))
        {
          //Source Part
          part = link.poSrcPart;
          if (!foInvisibleParts.Contains(part))
          {
            foVisibleParts.Add(part);
            mGetGrayLinked(part);
          }

          //Destination Part
          part = link.poDstPart;
          if (!foInvisibleParts.Contains(part))
          {
            foVisibleParts.Add(part);
            mGetGrayLinked(part);
          }
        }
    } 

    public override string gsToolTipText()
    {
      string s = null;
      foreach (DeviceFunction f in foCheckedFunctions)
        s = s + f.ToString() + "\r\n";

      if (s == null)
        return null; 
      else
        return s.Trim();
    }

    private void mItemCheckChange(Object o, ItemCheckEventArgs arg){mChangedHandler();}
  }
}
