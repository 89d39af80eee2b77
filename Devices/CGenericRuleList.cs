/*
 * Collects generic rules grouped by device function. Each genericrule child element is matched by
 * its function attribute to a function from FunctionDefs, then added to that function's
 * CGenericRuleFunction group, which is created on first use.
 */
using System;
using System.Collections;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class CGenericRuleList : ArrayList
	{
		#region PUBLIC CONSTANT
		public const string csGenericRules = "genericrules";
		public const string csGenericRule = "genericrule";
		#endregion

		#region PROTECTED DATA
		private CGenericTypesList foExistingGenericTypes;
		#endregion

		#region CONSTRUCTOR
		public CGenericRuleList(CGenericTypesList oExistingGenericTypes)
		{
			foExistingGenericTypes = oExistingGenericTypes;
		}
		#endregion

		#region PUBLIC METHODS
		public CGenericRuleFunction this[int iIndex]
		{
			get {return (CGenericRuleFunction) base[iIndex];}
		}

		public CGenericRuleFunction goFindByFunctionId(string sFuncId)
		{
			// Linear search comparing function ids; returns the first match, or null if none
			// matches.
			foreach (CGenericRuleFunction o in this)
				if ( o.poFunction.psId == sFuncId )
					return o;
			
			return null;
		}

		public void gLoadFromXml(XmlNode oRootNode,  Version oVersion,  CGenericTypesList oExistingTypes)
		{
			if (oRootNode == null)
				return;

			foreach(XmlNode oNode in oRootNode)
				if (oNode.Name == csGenericRule)
				{
					string sFunctionId = Lib.gsXmlAttr(oNode, CGenericRule.csFunction);
					DeviceFunction oFunc = FunctionDefs.goFindById(sFunctionId);
					// An id unknown to FunctionDefs stops the whole load, so the function pack
					// must already be loaded when this runs.
					if (oFunc == null)
						throw (new Exception(string.Format(GenericPackDefs.sMsgUnknownFunction, sFunctionId)));

					// Reusing an existing group means two genericrule elements with function F1
					// yield one group holding two rules.
					CGenericRuleFunction oRuleFunction = goFindByFunctionId(oFunc.psId);
					if (oRuleFunction==null)
					{
						oRuleFunction = new CGenericRuleFunction();
						oRuleFunction.poFunction = oFunc;
						Add(oRuleFunction);
					}

					oRuleFunction.gLoadFromXml(oNode, oVersion, oExistingTypes);
				}
		}
		#endregion
	}
}
