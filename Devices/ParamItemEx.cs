/*
 * A text, data and id triple; ToString yields sText and gCopyFrom overwrites all three fields.
 */
namespace Devices
{
	// one item of list
	public class ParamItemEx
	{
		public string sText;
		public string sData;
		public string sId;

		public override string ToString()
		{
			return this.sText;
		}

		public void gCopyFrom(ParamItemEx pi)
		{
			this.sText = pi.sText;
			this.sData = pi.sData;
			this.sId = pi.sId;
		}
	};
}
