using System;
using System.Windows.Forms;
using System.Xml;

using Briritor.Data;
using Quabemex;

namespace Devices
{
	#region  DeviceParamFloat
	/// <summary>
	/// Class DeviceParamFloat storages parameter float values.
	/// </summary>
	public class DeviceParamFloat  : DeviceParam
	{
		#region Consts
		protected const string csMin = "min";
		protected const string csMax = "max";
		protected const string csDecimal = "decimal";
		protected const string csDVCParamExtraFloat = "extrafloat";
		#endregion

		#region Vars
		protected double fdMin;
		protected double fdMax;
		protected int   fiMaxDecimalPlaces;

		protected static string fsMsgOutOfRangeValue;
		protected static string fsMsgDecimalPlacesExcess;
		#endregion

		#region Constructor (none)
		public DeviceParamFloat() : base()
		{
		}
		#endregion

		#region Localization
		static DeviceParamFloat() 
		{
			fsMsgOutOfRangeValue = "Value in field [{0}] is out of parameter range [{1}-{2}]!";
			fsMsgDecimalPlacesExcess = "Value in field [{0}] exceeded decimal places limit [{1}]!";
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
		}
		private static void mLocalize()
		{
			fsMsgOutOfRangeValue = Localizer.gsText(1000, 188, fsMsgOutOfRangeValue);
			fsMsgDecimalPlacesExcess = Localizer.gsText(1000, 221, fsMsgDecimalPlacesExcess);
		}
		#endregion Localization

		#region Protected
		/// <summary>
		/// Operating method: convert string [sValue] to float.
		/// </summary>
		/// <param name="sValue"></param>
		protected override void mStringToValue(string sValue)
		{
			foValue = Lib.gdStrToFloatDef(sValue, 0.0d);
		}
		#endregion

		#region  Virtual abstract functions

		/// <summary>
		/// Class method for loading part of dvc xml describing this parameter.
		/// gLoadFromDvcXml    Virtual
		/// </summary>
		/// <param name="oPartNode"></param>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			//In order to disable possible mistakes while programming devices configurator 
			//(forgotten specification in xml upper-lower range limits certain the largest probable range
			if(!bLocalizeOnly) 
			{
				// Without limits in the file, the range is that of Int32, with five decimals, so a
				// value is always checked. A localize pass keeps the loaded limits.
				fdMax = Int32.MaxValue; 
				fdMin = Int32.MinValue;
				fiMaxDecimalPlaces = 5;
			}
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			XmlNode oNode = oPartNode[csDVCParamExtraFloat];//<extrafloat>
			if(oNode == null) return;
			// Defaults load before the limits; the limits do not clip the default.
			mLoadDefault(oNode, bLocalizeOnly);

			string sValue;
			sValue = Lib.gsXmlNodeAttr(oNode, csMin, "value");
			// Each limit keeps its earlier value when its element is missing or cannot be parsed.
			fdMin = Lib.gdStrToFloatDef(sValue, fdMin);
			sValue = Lib.gsXmlNodeAttr(oNode, csMax, "value");
			fdMax = Lib.gdStrToFloatDef(sValue, fdMax);

			// Max. decimal places from element decimal
			sValue = Lib.gsXmlNodeAttr(oNode, csDecimal, "value");
			fiMaxDecimalPlaces = Lib.giStrToIntDef(sValue, fiMaxDecimalPlaces);
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamFloat) 
			{
				DeviceParamFloat oSource = (DeviceParamFloat)oParam;
				fdMax = oSource.fdMax;
				fdMin = oSource.fdMin;
				fiMaxDecimalPlaces = oSource.fiMaxDecimalPlaces;
			}
		}
		#endregion

		#region  Virtual


		/// <summary>
		/// Default [value] setter.
		/// </summary>
		public override void gClear()
		{
			foValue = foDefault;
		}

		/// <summary>
		/// Compare method.
		/// </summary>
		/// <param name="oParam">Class DeviceParam instance for compare to this.</param>
		/// <returns>0 if equal, 1 if oParam > this, else -1.</returns>
		public override int giCompare(DeviceParam oParam)
		{
			object oValue = oParam.poValue;
			// A null value on the other parameter throws a NullReferenceException here, not
			// ExceptionParam.
			if(!(oValue is double))
				throw new ExceptionParam(string.Format("Float param: attempt of compare unsupported param type [{0}], param [{1}]",
					oValue.GetType().ToString(), oParam.psId));
			double dV = (double)oValue;
			if(dV == (double)poValue) return 0;
			else if(dV > (double)poValue) return 1;
			else return -1;
		}

		/// <summary>
		/// Create TextBox control.
		/// </summary>
		/// <param name="eChanged">Event invoked from control on changed.</param>
		/// <returns>Control with parameter.</returns>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
		    TextBox oTxtBox = new TextBox();
			oTxtBox.Width = 200;
			oTxtBox.Height = 23;
			oTxtBox.ReadOnly = fbReadOnly? true : bForceReadOnly;
			if(foValue != null) oTxtBox.Text = foValue.ToString();
			oTxtBox.TextChanged += new EventHandler(eChanged);
			return oTxtBox;
		}

		/// <summary>
		/// Check if parameter value are valid.
		/// </summary>
		/// <param name="oControl">Control to check float value.</param>
		/// <returns>True if parameter value is valid, else false.</returns>
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			string sBuf = ((oControl as TextBox).Text).Trim(); 
			// An empty field is only accepted when the parameter is optional; a required empty
			// field goes on to parse and fails there.
			if(sBuf == "" && !fbRequired) return true;
			double dValue;
			try
			{
				// Parsing uses the current culture, so the decimal separator follows the user's
				// settings.
				dValue = Convert.ToDouble(sBuf);
			} 
			catch
			{
				mMsgNotValidField(psName);
				if(oControl.CanFocus) oControl.Focus();
				return false;
			}
			// Bounds are inclusive; for min 0 and max 10, both 0 and 10 pass.
			if(dValue < fdMin || dValue > fdMax) 
			{
				Messages.MsgWarning(string.Format(fsMsgOutOfRangeValue, psName, fdMin, fdMax));
				return false;
			}
			// The entered value must fit the allowed decimal places
			double dFormattedValue = Math.Round(dValue, fiMaxDecimalPlaces);
			if(!dValue.Equals(dFormattedValue))
			{
				Messages.MsgWarning(string.Format(fsMsgDecimalPlacesExcess, psName, fiMaxDecimalPlaces));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Set parameter value.
		/// </summary>
		/// <param name="oControl">Control to check float value.</param>
		public override void gSetValue(Control oControl)
		{
			string sBuf = ((oControl as TextBox).Text).Trim();
			double dValue=0;
			// Cleared first, so an empty or unparsable entry leaves the value null.
			foValue = null;
			if(sBuf == "")
			{
			}
			else
			{
				try
				{
					dValue = Convert.ToDouble(sBuf);
				}
				catch 
				{
					return;
				}    
				foValue = dValue;
			}
		}
		/// <summary>
		/// Check if control is empty.
		/// </summary>
		/// <param name="oControl">Check emptyness of this control.</param>
		/// <returns>True-Control is empty else false</returns>
		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			string sBuf = ((oControl as TextBox).Text).Trim(); 
			return sBuf == "";
		}
		/// <summary>
		/// Convert float value to string representation.
		/// </summary>
		/// <returns>Float parameter value string representation.</returns>
		protected override string msValueToString(object o)
		{
			// The argument is ignored; the current value is formatted and must be a double.
			return Lib.gsDoubleToStr((double)foValue);
		}

		#endregion

	}
	#endregion
}
