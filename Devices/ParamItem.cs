/*
 * Holds one list entry as public fields; ToString returns sText for display, and gCopyFrom
 * overwrites all six fields from another item, throwing on null.
 */
namespace Devices
{
	// one item of list
	public class ParamItem
	{
		public string sText;
		public string sData;
		public string sMark;
		public bool bSelected;
		public int iValue;
		public int iIconIndex = -1;

		public override string ToString()
		{
			return this.sText;
		}

		public void gCopyFrom(ParamItem pi)
		{
			this.sText = pi.sText;
			this.sData = pi.sData;
			this.bSelected = pi.bSelected;
			this.iValue = pi.iValue;
			this.iIconIndex = pi.iIconIndex;
			this.sMark = pi.sMark;
		}
	};
}
