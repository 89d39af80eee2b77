using System;
using System.Xml;
using System.Windows.Forms;

using Quabemex;
using Quabemex.Components;

namespace Devices
{
	/** Specifies parameter Devices.DeviceParamTimeHMS which represents time in the form [hh]:[mm]:[ss],[f].
	 */
	public class DeviceParamTimeHMS : DeviceParamMaskedTime
	{
		/* Extra node for serialization and reading. */
		private const string csDVCParamExtraString = "extratimehms";
		// Supported masks
		private const string csMask1 = "##:##,#";
		private const string csMask2 = "##:##";
		private const string csMask3 = "##,#";
		private const string csMask4 = "#:##:##,#";


        /** Returns list of supported masks. Should be overriden in derived class,
         * otherwise returns empty list.
         */
        protected override void mSetSupportedMasks()
        {
            foSupportedMasks.Add(csMask1);
            foSupportedMasks.Add(csMask2);
            foSupportedMasks.Add(csMask3);
            foSupportedMasks.Add(csMask4);
        }

        /** Load parameter from 'dvc' node of XML sheet 'dvc'
		 * @param oPartNode Original part node.
		 * @param bLocalizeOnly Pass true. Loads only data which can be localized.
		 */
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
            mLoadFromDvcXml(oPartNode, bLocalizeOnly, csDVCParamExtraString);
		}


        /** Convert input time string to number according given mask. Should be overriden in derived class,
         * otherwise returns zero number.
		 * @param sTime Time string.
		 * @param sMask Time mask.
		 * @param iNumber Out parameter, holds time represnted by number
		 * @return True if mask is supported
         */
		protected override bool mbTimeToNumber(string sTime, string sMask, out int iNumber)
        {
			iNumber = 0;
			switch (sMask)
			{
				case csMask1:
					{
						// Positions assume the full mask layout "##:##,#": minutes at 0, seconds
						// at 3, tenth at 6. Shorter text throws from Substring.
						int iM = Lib.giStrToIntDef(sTime.Substring(0, 2), -1);
						if (iM > 59 || iM == -1)
							return false;
						int iS = Lib.giStrToIntDef(sTime.Substring(3, 2), -1);
						if (iS > 59 || iS == -1)
							return false;
						int iF = Lib.giStrToIntDef(sTime.Substring(6, 1), -1);
						if (iF == -1)
							return false;
						// 60*10 converts minutes to tenths.
						iNumber = iM*60*10 + iS*10 + iF;
						break;
					}
				case csMask2:
					{
						int iM = Lib.giStrToIntDef(sTime.Substring(0, 2), -1);
						if (iM > 59 || iM == -1)
							return false;
						int iS = Lib.giStrToIntDef(sTime.Substring(3, 2), -1);
						if (iS > 59 || iS == -1)
							return false;
						iNumber = iM*60*10 + iS*10;
						break;
					}
				case csMask3:
					{
						int iM = Lib.giStrToIntDef(sTime.Substring(0, 2), -1);
						if (iM > 59 || iM == -1)
							return false;
						int iS = Lib.giStrToIntDef(sTime.Substring(3, 1), -1);
						if (iS == -1)
							return false;
						iNumber = iM*10 + iS;
						break;
					}
				case csMask4:
					{
						// Hours take a single digit, so a value above 9 hours cannot be entered.
						int iH = Lib.giStrToIntDef(sTime.Substring(0, 1), -1);
						if (iH == -1)
							return false;
						int iM = Lib.giStrToIntDef(sTime.Substring(2, 2), -1);
						if (iM > 59 || iM == -1)
							return false;
						int iS = Lib.giStrToIntDef(sTime.Substring(5, 2), -1);
						if (iS > 59 || iS == -1)
							return false;
						int iF = Lib.giStrToIntDef(sTime.Substring(8, 1), -1);
						if (iF == -1)
							return false;
						iNumber = iH*60*60*10 + iM*60*10 + iS*10 + iF;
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

			// Tenths are converted through a DateTime, so anything of 24 hours or more wraps
			// around; mask1 and mask2 also drop hours.
			DateTime oDateTime = new DateTime().AddMilliseconds(iNumber*100);
			int iH = oDateTime.Hour;
			int iM = oDateTime.Minute;
			int iS = oDateTime.Second;
			int iF = oDateTime.Millisecond / 100;
			string sM = iM > 9 ? "{0}" : "0{0}";
			string sS = iS > 9 ? "{1}" : "0{1}";
			string sF = "{2}";
			switch (sMask)
			{
				case csMask1:
					sStr = String.Format(sM + ":" + sS + "," + sF, iM, iS, iF);
					break;
				case csMask2:
					// This mask has no tenth digit, so the tenths are dropped when the value is
					// shown.
					sStr = String.Format(sM + ":" + sS, iM, iS);
					break;
				case csMask3:
					{
						string sMS = iS > 9 ? "{0},{1}" : "0{0},{1}";
						sStr = String.Format(sMS, iS, iF);
						break;
					}
				case csMask4:
					{
						string sH = "{0}";
						sM = iM > 9 ? "{1}" : "0{1}";
						sS = iS > 9 ? "{2}" : "0{2}";
						sF = "{3}";
						sStr = String.Format(sH + ":" + sM + ":" + sS + "," + sF, iH, iM, iS, iF);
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
			// "##" becomes "59" before single "#" becomes "9", so the paired digits keep their 59
			// upper bound. For example "##:##,#" becomes "59:59,9".
			string sMask = sOriginalMask.Replace("##", "59");
			sMask = sMask.Replace("#", "9");
			return sMask;
		}
	}
} 
