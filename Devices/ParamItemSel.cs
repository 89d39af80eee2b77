/*
 * Holds one list entry with a string value; ToString returns sText, and gCopyFrom overwrites all
 * six fields from another item, throwing on null.
 */
namespace Devices
{
	// one item
	public class ParamItemSel
	{
		public string sText;
		public string sData;
		public string sMark;
		public bool bSelected;
		public string sValue;
		public int iIconIndex = -1;

		public override string ToString()
		{
			return this.sText;
		}

		public void gCopyFrom(ParamItemSel pi)
		{
			this.sText = pi.sText;
			this.sData = pi.sData;
			this.bSelected = pi.bSelected;
			this.sValue = pi.sValue;
			this.iIconIndex = pi.iIconIndex;
			this.sMark = pi.sMark;
		}
	};
}
