/*
 * Handles a time parameter whose only accepted mask is "##:##:##", converting between "hh:mm:ss"
 * text and a whole number of seconds. mbTimeToNumber parses the text by fixed character positions
 * and msNumberToTime formats a count back. gbCheckValue uses both: it parses the entered text,
 * checks it against fiMin..fiMax, and shows those limits in time form when the value is out of
 * range.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Briritor;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	public class DeviceParamTimeSec32: DeviceParamTimeSec
	{
		private const string csDVCParamExtraString="extratimesec32";
		private const string csMask1="##:##:##";
		public DeviceParamTimeSec32():base()
		{
		}
		protected override void mSetSupportedMasks()
		{
			// Only one mask is registered, so fsActualMask is expected to be csMask1 in both
			// converters.
			foSupportedMasks.Add(csMask1);
		}
		/// <summary>
		/// Any other mask falls through the switch, returning true with iNumber 0.
		/// </summary>
		protected override bool mbTimeToNumber(string sTime, string sMask, out int iNumber)
		{
			iNumber=0;
			int iHour;
			int iMin;
			int iSec;
			switch(sMask)
			{
				case csMask1:
				{
					// Fields are cut at fixed offsets 0, 3 and 6, with 0 passed as the fallback
					// for each part. Hours have no upper limit. Example: "01:30:05" gives 1*3600 +
					// 30*60 + 5 = 5405.
					iHour=Lib.giStrToIntDef(sTime.Substring(0,2),0);
					iMin=Lib.giStrToIntDef(sTime.Substring(3,2),0);
					iSec=Lib.giStrToIntDef(sTime.Substring(6,2),0);
					// Seconds or minutes above 59 reject the whole text, so "00:75:00" fails
					// rather than rolling over into hours.
					if(iSec>59) return false;
					if(iMin>59) return false;//minutes>59
					iNumber=iHour*60*60+iMin*60+iSec;
					break;
				}
			}
			return true;
		}
		protected override string msNumberToTime(int iNumber, string sMask)
		{
			string sRV=null;
			DateTime oTime;
			// Hours are counted in full, not wrapped at 24: 90000 seconds shows as "25:00:00".
			// A negative count throws.
			oTime=new DateTime();
			oTime=oTime.AddSeconds(iNumber);
			int iHour=(int)(oTime.Ticks/TimeSpan.TicksPerHour);
			int iMin=oTime.Minute;
			int iSec=oTime.Second;

			switch(sMask)
			{
				case csMask1:
				{
					// Each part gets a leading "0" below 10, and the pieces build a second format
					// string that is then filled. Example: 5405 gives hour 1, minute 30, second 5,
					// built as "0{0}:{1}:0{2}", which renders as "01:30:05".
					string sH=iHour<10? "0{0}" : "{0}";
					string sM=iMin<10? "0{1}" : "{1}";
					string sS=iSec<10? "0{2}" : "{2}";

					string sFormat=string.Format("{0}:{1}:{2}",sH,sM,sS);
					sRV=string.Format(sFormat,iHour,iMin,iSec);
					break;
				}
			}
			return sRV;
		}
		public override bool gbCheckValue(System.Windows.Forms.Control oControl, ref System.Windows.Forms.Control oFocusedControl)
		{
			int i;
			bool bRV=this.mbTimeToNumber(oControl.Text,this.fsActualMask,out i);
			if(!bRV) {this.mMsgNotValidField(this.psName); return false;}
			// Limits are converted back to time text, so the warning shows values such as
			// "00:00:00" and "99:59:59" rather than raw seconds.
			if(i<this.fiMin || i>this.fiMax)
			{
				Briritor.Data.Messages.MsgWarning(string.Format(fsMsgOutOfRangeValue,psName,msNumberToTime(fiMin,fsActualMask),msNumberToTime(fiMax,fsActualMask)));
				return false;
			}
			return true;
		}

		protected override string msConvertMask(string sOriginalMask)
		{
			// Every "##:##:##" in the mask becomes "99:59:59". Any other mask text is returned
			// unchanged.
			string sRV=sOriginalMask.Replace(csMask1,"99:59:59");
			return sRV;
		}
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			// Passes this type's own extra-node name, so device XML for this parameter is read
			// from "extratimesec32".
			this.mLoadFromDvcXml(oPartNode,bLocalizeOnly,csDVCParamExtraString);

		}
	}
}
