using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

using Quabemex;
using Quabemex.Components;

namespace Devices
{
	/** Specifies parameter Devices.DeviceParamMaskedTime which represents time in many various masks. Length of resulted field is
	 * also variable and depends on selected mask.
	 */
	public class DeviceParamMaskedTime : DeviceParam
	{
		protected const string csMask = "mask";
		protected const string csMaxValue = "max";
		protected const string csMinValue = "min";

		/** Mask shown in the control. */
		protected string fsActualMask;
		/** Minimum supported value. */
		protected int fiMin;
		/** Maximum supported value. */
		protected int fiMax;
		/** List of masks which are supported by this parameter type. */
		protected ArrayList foSupportedMasks;

		protected static string fsMsgMaskNotSupported;
		protected static string fsMsgOutOfRangeValue;

		//##############################################################################
		// Public properties
		//##############################################################################
		/** Actually shown mask. */
		public string psActualMask
		{
			get
			{
				return fsActualMask;
			}
		}

		/** Minimum supported value. */
		public int piMin
		{
			get
			{
				return fiMin;
			}
		}

		/** Maximum supported value. */
		public int piMax
		{
			get
			{
				return fiMax;
			}
		}

		/** List of masks which are supported by this parameter type. */
		public ArrayList poSupportedMasks
		{
			get
			{
				return foSupportedMasks;
			}
		}
		
		//##############################################################################
		// Methods
		//##############################################################################

        static DeviceParamMaskedTime()
		{
            fsMsgOutOfRangeValue = "Value in field [{0}] is out of parameter range [{1}-{2}]!";
            fsMsgMaskNotSupported = "Mask [{0}] is not supported by parameter of [{1}] type!";

			// Registered once per type in the static constructor, so the shared message texts
			// follow the active language.
			Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(DeviceParamMaskedTime.mLocalize), Briritor.Data.LocalizePriority.lpIndependent);
		}

		// Localizes texts
		private static void mLocalize()
		{
			DeviceParamMaskedTime.fsMsgOutOfRangeValue = Briritor.Data.Localizer.gsText(1000, 188, DeviceParamMaskedTime.fsMsgOutOfRangeValue);
			DeviceParamMaskedTime.fsMsgMaskNotSupported = Briritor.Data.Localizer.gsText(1000, 189, DeviceParamMaskedTime.fsMsgMaskNotSupported);
		}

		/** Constructor. Prepares internal objects. */
		public DeviceParamMaskedTime()
		{
			foSupportedMasks = new ArrayList();
			mSetSupportedMasks();
        }


        /** Returns list of supported masks. Should be overriden in derived class,
         * otherwise returns empty list.
         */
        protected virtual void mSetSupportedMasks()
        {
        }

        /** Convert input time string to number according given mask. Should be overriden in derived class,
         * otherwise returns zero number.
		 * @param sTime Time string.
		 * @param sMask Time mask.
		 * @param iNumber Out parameter, holds time represnted by number
		 * @return True if mask is supported
         */
        protected virtual bool mbTimeToNumber(string sTime, string sMask, out int iNumber)
        {
			iNumber = 0;
            return true;
        }
        
		/** Converts time represented by number to string according specified mask. Should be overriden in derived class,
         * otherwise returns null.
		 * @param iNumber Time as number
		 * @param sMask Masks to be used
         */
        protected virtual string msNumberToTime(int iNumber, string sMask)
        {
            return null;
        }

        /** Convert original mask (specified in DVC) to mask which can be used in the control. Should be overriden in derived class,
         * otherwise returns null.
		 * @param sOriginalMask Origional mask
         */
        protected virtual string msConvertMask(string sOriginalMask)
        {
            return null;
        }
        
		/** Checks whether mask is among supported masks */
        protected bool mbIsMaskSupported(string sMask)
        {
            foreach (string sStr in foSupportedMasks)
                if (sStr == sMask)
                    return true;
            return false;
		}

		/** Load parameter from 'dvc' node of XML sheet 'dvc', Devices.DeviceParamTime format
		 * @param oPartNode Original part node.
		 * @param sExtra Type dependent name of the node with extra data.
		 */
        protected void mLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly, string sExtra)
		{
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			if (!bLocalizeOnly)
			{
				// A full load resets the range to 0..int.MaxValue, so missing min or max
				// attributes leave that bound open.
				fiMin = 0;
				fiMax = int.MaxValue;
			}
            XmlNode oNode = oPartNode[sExtra];
            if (oNode == null)
                return;
            string sMask = Lib.gsXmlNodeAttr(oNode, DeviceParamMaskedTime.csMask, "value");
            // A localize-only pass changes the mask only when the node gives one; a full load sets
            // it even to null.
            if (bLocalizeOnly)
            {
                if (sMask != null)
                    fsActualMask = sMask;
            }
			else
				fsActualMask = sMask;
			// The mask is checked before defaults are read, so an unsupported mask stops the load
			// with an error.
			if (!mbIsMaskSupported(fsActualMask))
				throw new ExceptionParam(String.Format(DeviceParamMaskedTime.fsMsgMaskNotSupported, fsActualMask, this.GetType().ToString()));
            mLoadDefault(oNode, bLocalizeOnly);
            if (bLocalizeOnly)
                return;
            string sMax = Lib.gsXmlNodeAttr(oNode, DeviceParamMaskedTime.csMaxValue, "value");
            fiMax = Lib.giStrToIntDef(sMax, fiMax);
            string sMin = Lib.gsXmlNodeAttr(oNode, DeviceParamMaskedTime.csMinValue, "value");
            fiMin = Lib.giStrToIntDef(sMin, fiMin);
		}
		
		/** Now create Windows control.
		 * @param eChanged Event which should be fired after value of this parameter is changed.
		 * @param bForceReadOnly Allows disabling the control.
		 */
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			MaskedEdit oMsk = new MaskedEdit();
			oMsk.Width = 200;
			oMsk.Height = 23;
			// The control is read-only when either the parameter or the caller asks for it.
			oMsk.ReadOnly = fbReadOnly ? true : bForceReadOnly;
			oMsk.InputMask = msConvertMask(fsActualMask);
			if (foValue != null)
				oMsk.Text = msNumberToTime((int)foValue, fsActualMask);
			oMsk.TextChanged += new EventHandler(eChanged);
			return oMsk;
		}

		/** Assigns passed parameter to this one (checks if assigned parameter is DeviceParamMaskedTime)
		 * @oParam Parameter to be checked.
		 * @bLocalizeOnly If true application data are copied.
		 */
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if (oParam is DeviceParamMaskedTime)
			{
				DeviceParamMaskedTime oMaskedParam = (DeviceParamMaskedTime)oParam;
				this.fiMin = oMaskedParam.piMin;
				this.fiMax = oMaskedParam.piMax;
				this.fsActualMask = oMaskedParam.psActualMask;
				this.foSupportedMasks = oMaskedParam.poSupportedMasks;
			}
		}

		/** Load parameter from 'value' node of XML sheet 'dat'
		 * @param oXmlNode Node with initial parameter setting.
		 */
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
            string sReadedValue = Lib.gsXmlAttr(oXmlNode, "value");
            // Missing, non-numeric or negative values leave the current value unchanged.
            int iValue = Lib.giStrToIntDef(sReadedValue, -1);
			if (iValue < 0)
				return;
			foValue = iValue;
		}

		/** Clears all entered data of this parameter (value, min, max, ...) 
		 */
		public override void gClear()
		{
		}

		/** Sets value of this parameter according to the given control. 
		 * @param oControl Control from which value (of this parameter) is loaded.
		 */
		public override void gSetValue(Control oControl)
		{
			int iTime;
			// Text the mask cannot convert leaves the stored value unchanged.
			if (!mbTimeToNumber(oControl.Text, fsActualMask, out iTime))
				return;
			foValue = iTime;
		}
	}
} 
