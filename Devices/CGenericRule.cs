/*
 * Builds one generic rule from an XML element by resolving its source, target1 and target2
 * attributes to generic types already held in a CGenericTypesList. The three resolved types are
 * kept in protected fields and exposed as read-write properties, and loading throws as soon as any
 * of the three ids has no match.
 */
using System;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class CGenericRule
	{
		#region PUBLIC CONSTANT
		public const string csFunction = "function";
		#endregion

		#region PROTECTED CONSTANTS
		protected const string csSource = "source";
		protected const string csTarget1 = "target1";
		protected const string csTarget2 = "target2";
		#endregion

		#region PROTECTED DATA
		protected CGenericType foSource;
		protected CGenericType foTarget1;
		protected CGenericType foTarget2;
		#endregion

		#region CONSTRUCTOR
		public CGenericRule()
		{
		}
		#endregion

		#region PUBLIC PROPERTIES
		public CGenericType poSource
		{
			get {return foSource;}
			set {foSource = value;}
		}

		public CGenericType poTarget1
		{
			get {return foTarget1;}
			set {foTarget1 = value;}
		}

		public CGenericType poTarget2
		{
			get {return foTarget2;}
			set {foTarget2 = value;}
		}
		#endregion

		#region PUBLIC METHODS
		public void gLoadFromXml(XmlNode oRootNode, Version oVersion, CGenericTypesList oExistingTypes)
		{
			string sSource = Lib.gsXmlAttr(oRootNode, csSource);
			string sTarget1 = Lib.gsXmlAttr(oRootNode, csTarget1);
			string sTarget2 = Lib.gsXmlAttr(oRootNode, csTarget2);
			// All three lookups run before any check, so when an exception is thrown below, the
			// fields already hold whatever was found, nulls included.
			foSource = oExistingTypes.goFindById(sSource);
			foTarget1 = oExistingTypes.goFindById(sTarget1);
			foTarget2 = oExistingTypes.goFindById(sTarget2);

			// Each message names the failing attribute: an unmatched source id X formats
			// GenericPackDefs.sMsgUnknownGenericType with "source=X".
			if (foSource == null)
				throw (new Exception(string.Format(GenericPackDefs.sMsgUnknownGenericType, "source=" + sSource)));
			if (foTarget1 == null )
				throw (new Exception(string.Format(GenericPackDefs.sMsgUnknownGenericType,"target1=" + sTarget1)));
			if (foTarget2 == null)
				throw (new Exception(string.Format(GenericPackDefs.sMsgUnknownGenericType,"target2=" + sTarget2)));
		}
		#endregion

	}
}
