using System;
using System.Collections;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class CGenericTypesList : ArrayList
	{
		#region PUBLIC CONSTANT
		public const string csGenericTypes = "generictypes";
		#endregion

		#region PRIVATE CONSTANT
		private const string csGenericType = "generictype";

		#endregion
		#region CONSTRUCTOR
		public CGenericTypesList()
		{
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Returns generic type by its id.
		/// </summary>
		/// <param name="sId">The generic type id.</param>
		/// <returns>A <see cref="CGenericType" /> or null if not found.</returns>
		public CGenericType goFindById(string sId)
		{
			foreach (CGenericType o in this)
				if ( o.psId == sId )
					return o;
			
			return null;
		}

		/// <summary>
		/// Loads all generic types from specified XML element.
		/// </summary>
		/// <param name="oRootNode">The element containing all generic types.</param>
		/// <param name="bLocalizeOnly">If localize only, only names are loaded.</param>
		/// <param name="oVersion">The genericpack version.</param>
		public void gLoadFromXml(XmlNode oRootNode, bool bLocalizeOnly, Version oVersion)
		{
			if (oRootNode == null)
				return;

			// Only generictype elements are read; others are skipped.
			foreach(XmlNode oNode in oRootNode)
				if (oNode.Name == csGenericType)
				{
					CGenericType oGType;
					// When localizing, types are matched by id and unknown ids are skipped;
					// nothing is ever added.
					if (bLocalizeOnly)
					{
						string sGTypeId = Lib.gsXmlAttr(oNode, CGenericType.csAttrId);
						oGType = goFindById(sGTypeId);
						if (oGType==null)
							continue;
					}
					else
					{
						// A full load appends without checking for an existing id, so loading
						// twice duplicates types and goFindById returns the first.
						oGType = new CGenericType();
						Add(oGType);
					}
					oGType.gLoadFromXml(oNode, bLocalizeOnly, oVersion);;
				}
		}
		#endregion
	}
}
