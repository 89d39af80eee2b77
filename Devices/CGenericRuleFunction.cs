/*
 * Groups the generic rules that belong to one DeviceFunction. The list holds CGenericRule entries,
 * and each gLoadFromXml call appends one rule parsed from the given element.
 */
using System;
using System.Collections;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class CGenericRuleFunction : ArrayList
	{
		#region PROTECTED DATA
		protected DeviceFunction foFunction;
		#endregion

		#region CONSTRUCTOR
		public CGenericRuleFunction()
		{
		}
		#endregion

		#region PUBLIC PROPERTIES
		public CGenericRule this[int iIndex]
		{
			get {return (CGenericRule)base[iIndex];}
		}

		public DeviceFunction poFunction 
		{
			get {return foFunction;}
			set {foFunction = value;}
		}
		#endregion
	
		#region PUBLIC METHODS
		public void gLoadFromXml(XmlNode oRootNode, Version oVersion, CGenericTypesList oExistingTypes)
		{
			// A null element adds nothing; otherwise exactly one rule is added per call.
			if( oRootNode == null)
				return;

			CGenericRule oRule = new CGenericRule();
			oRule.gLoadFromXml(oRootNode, oVersion, oExistingTypes);
			Add(oRule);
		}
		#endregion
	}
}
