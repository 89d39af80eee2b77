using System;
using System.Xml;
using System.Windows.Forms;

using Quabemex;
using Quabemex.Components;

namespace Devices
{
	/** Specifies parameter Devices.DeviceParamTimeSec which represents time in the form [m]:[ss].
	 */
	public class DeviceParamTimeSec : DeviceParamMaskedTime
	{
		/* Extra node for serialization and reading. */
		private const string csDVCParamExtraString = "extratimesec";
		// Supported masks
		private const string csMask1 = "#:##";
		private const string csMask2 = "##";

		
        // Returns list of supported masks
        protected override void mSetSupportedMasks()
        {
            foSupportedMasks.Add(csMask1);
            foSupportedMasks.Add(csMask2);
        }

        /** Load parameter from 'dvc' node of XML sheet 'dvc'
		 * @param oPartNode Original part node.
		 * @param bLocalizeOnly Pass true. Loads only data which can be localized.
		 */
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
            mLoadFromDvcXml(oPartNode, bLocalizeOnly, csDVCParamExtraString);
        }

        // Convert input time string to number according given mask.
		protected override bool mbTimeToNumber(string sTime, string sMask, out int iNumber)
        {
			iNumber = 0;
			// Select appropriate coding according actual mask
			switch (sMask)
			{
				case csMask1:
				{
					// Unparsable digits count as 0 rather than failing, so blank mask positions
					// read as zero.
					int iM = Lib.giStrToIntDef(sTime.Substring(0, 1), 0);
					int iS = Lib.giStrToIntDef(sTime.Substring(2, 2), 0);
					if (iS > 59)
						return false;
					iNumber = iM * 60 + iS;
					break;
				}
				case csMask2:
				{
					int iS = Lib.giStrToIntDef(sTime, 0);
					if (iS > 59)
						return false;
					iNumber = iS;
					break;
				}
			}
			return true;
        }
        
		/** Converts time represented by number to string according specified mask. Should be overriden in derived class,
         * otherwise returns empty time string.
		 * @param iNumber Time as number
		 * @param sMask Masks to be used
         */
        protected override string msNumberToTime(int iNumber, string sMask)
        {
			string sStr = null;

			DateTime oDateTime = new DateTime().AddSeconds(iNumber);
			int iM = oDateTime.Minute;
			int iS = oDateTime.Second;
			switch (sMask)
			{
				case csMask1:
				{
					string sMS = iS > 9 ? "{0}:{1}" : "{0}:0{1}";
					sStr = String.Format(sMS, iM, iS);
					break;
				}
				case csMask2:
				{
					sStr = String.Format("{0}", iS);
					break;
				}
			}

            return sStr;
		}

		/** Checks whether existing value of this parameter is valid 
		 * @oControl Control with the value to check.
		 * @return True if value of this parameter (in the given control) is valid.
		 */
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			int iTime;
			if (!mbTimeToNumber(oControl.Text, fsActualMask, out iTime))
			{
				mMsgNotValidField(psName);
				return false;
			}
			// Values are capped at 255 regardless of min and max; 255 is shown as "4:15".
			if (iTime > 255)
			{
				Briritor.Data.Messages.MsgWarning(String.Format(DeviceParamMaskedTime.fsMsgOutOfRangeValue, psName, msNumberToTime(fiMin, fsActualMask), msNumberToTime(255, fsActualMask)));
				return false;
			}
			if (iTime < fiMin || iTime > fiMax)
			{
				Briritor.Data.Messages.MsgWarning(String.Format(DeviceParamMaskedTime.fsMsgOutOfRangeValue, psName, msNumberToTime(fiMin, fsActualMask), msNumberToTime(fiMax, fsActualMask)));
				return false;
			}
			return true;
		}
		
        /** Convert original mask (specified in DVC) to mask which can be used in the control. Should be overriden in derived class,
         * otherwise returns null.
		 * @param sOriginalMask Origional mask
         */
        protected override string msConvertMask(string sOriginalMask)
        {
			// '#' can be shown in the mask, but '0' will be set implicitly
			string sMask = sOriginalMask.Replace("#:", "4:");
			sMask = sMask.Replace(csMask2, "59");
			return sMask;
		}
	}
} 
