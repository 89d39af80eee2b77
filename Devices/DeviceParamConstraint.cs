/*
 * Holds a hidden parameter that checks two other parameters of the same owner against each other
 * and has no control or value of its own. Its condition and warning message come from the device
 * XML, while the names of the two parameters come from the parameters list read with the defaults.
 * gbCheckHidden looks both up in the owner's used parameters and, for the one condition it knows,
 * warns and reports the first parameter when the check fails.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	/// <summary>
	/// Hidden parameter that compares two other parameters.
	/// Summary description for DeviceParamConstraint.
	/// </summary>
	public class DeviceParamConstraint : DeviceParam
	{
		#region fields
		protected const string csDVCParamExtraConstraint = "extraconstraint";

		private string fsParam1;
		private string fsParam2;
    private string fsCondition;
		private string fsMessage;
		
		#endregion

		#region public
		public DeviceParamConstraint()
		{
			this.pbHidden = true;
		}

		/// <summary>
		/// The getter always returns true and the setter stores true whatever is assigned, so this
		/// parameter is never shown.
		/// </summary>
		public override bool pbHidden
		{
			get { return true; }
			set { base.fbHidden = true; }
		}

		/// <summary>
		/// Finds a parameter by name among the used parameters of the owner, which may be a
		/// DevicePart or a Device; any other owner gives null.
		/// </summary>
		private DeviceParam moGetParam(string sName)
		{
			if( poOwner is DevicePart )
				return (poOwner as DevicePart).poUsedParams[sName];
			else if( poOwner is Device )
				return (poOwner as Device).poUsedParams[sName];
			else
				return null;
		}

		public override void gLoadFromDvcXml(XmlNode oNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oNode, bLocalizeOnly);

			if( bLocalizeOnly )
				return;

			XmlNode oDataNode = oNode[csDVCParamExtraConstraint];
			if( oDataNode == null )
				return;

      // <condition id="p1_smaller_p2" message="..." />
			XmlNode oConditionNode = oDataNode["condition"];
      if( oConditionNode == null ) return;

      this.fsCondition = Lib.gsXmlAttr(oConditionNode, "id");
      this.fsMessage = Lib.gsXmlAttr(oConditionNode, "message");
		}

		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign (oParam, bLocalizeOnly);
			// A localize-only assign stops after the base copy; only a full assign copies the
			// names, condition and message.
			if( bLocalizeOnly )
				return;

			if( oParam is DeviceParamConstraint ) {
				DeviceParamConstraint oConstraint = (oParam as DeviceParamConstraint);
				fsParam1 = oConstraint.fsParam1;
				fsParam2 = oConstraint.fsParam2;
        this.fsCondition = oConstraint.fsCondition;
        this.fsMessage = oConstraint.fsMessage;
			}
		}

		public override void gClear()
		{
			foValue = foDefault;
		}

		/// <summary>
		/// The check passes when either parameter is disabled or has no value, or when the
		/// condition id is not p1_smaller_p2. Under that condition it fails when giCompare returns
		/// zero or less, after showing the message with {p1} and {p2} replaced by the two values:
		/// "{p1} must exceed {p2}" with values 5 and 3 becomes "5 must exceed 3".
		/// </summary>
		public override bool gbCheckHidden(out DeviceParam oParamFailed)
		{
			oParamFailed = null;
			DeviceParam p1 = moGetParam(fsParam1);
			DeviceParam p2 = moGetParam(fsParam2);

			if( !p1.pbEnabled || !p2.pbEnabled )
				return true;

			if( p1.poValue == null || p2.poValue == null )
				return true;

      if (this.fsCondition == "p1_smaller_p2") {
				int iCmp = p1.giCompare(p2);
				if( iCmp <= 0 ) 
				{
					Messages.MsgWarning( fsMessage.Replace("{p1}", p1.poValue.ToString()).Replace("{p2}", p2.poValue.ToString()) );

					oParamFailed = p1;
					return false;
				}
			}

			return true;
		}

		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			return null;
		}

		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

		public override void gSetValue(Control oControl)
		{
			// A constraint holds no value, so any control input is discarded.
			foValue = null;
		}

		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

		/// <summary>
		/// Reads the parameter names only while loading defaults. Each parameter entry needs index
		/// 1 or 2 and a name the owner knows, else ExceptionParam is thrown. A later entry with the
		/// same index replaces the earlier name, and both names must be set once the list ends.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if( !bLoadingDefault )
				return;

			// <parameters> <parameter id="Parameter 1" index="1" /><parameter id="Parameter 2" index="2" /></parameters>
			if( oXmlNode == null ) return;
			XmlNode oNodeParams = oXmlNode["parameters"];
			if( oNodeParams == null ) return;
			string sParamName, sIndex;
			DeviceParam oParam;
			foreach( XmlNode oNode in oNodeParams ) {
				if( oNode.Name != "parameter" )
					continue;

				sParamName = Lib.gsXmlAttr(oNode, "id");
				sIndex = Lib.gsXmlAttr(oNode, "index");
				if( sIndex != "1" && sIndex != "2" )
					throw( new ExceptionParam(String.Format("Parameter [{0}]: invalid index [{1}]", psId, sIndex)) );

				oParam = moGetParam(sParamName);
				if( oParam == null )
					throw( new ExceptionParam(String.Format("Parameter [{0}]: invalid parameter [{1}]", psId, sParamName)) );

				if( sIndex == "1" ) 
					fsParam1 = sParamName;
				else
					fsParam2 = sParamName;
			}

			if( fsParam1 == null || fsParam2 == null )
				throw( new ExceptionParam(String.Format("Parameter [{0}]: required two params", psId)) );
		}

		#endregion
		protected override string msValueToString(object o)
		{
			return null;
		}
	}
}
