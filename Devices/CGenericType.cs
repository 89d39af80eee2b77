using System;
using System.Xml;
using Quabemex;

namespace Devices
{
	/// <summary>
	/// A generic type: id, display name and a fixed-menu flag, loaded from one generictype element.
	/// </summary>
	public class CGenericType
	{
		#region PUBLIC CONSTANT
		public const string csAttrId="id";
		#endregion

		#region PRIVATE CONSTANTS
		private const string csAttrName="name";
		private const string csAttrFixedMenu = "fixedmenu";
		#endregion

		#region PRIVATE DATA
		private string fsId;
		private string fsName;
		private bool   fbFixedMenu;
		#endregion

		#region CONSTRUCTOR
		public CGenericType()
		{

		}
		#endregion

		#region PUBLIC PROPERTIES
		/// <summary>
		/// The generic type id.
		/// </summary>
		public string psId
		{
			get 
			{ return fsId; } 
			set 
			{ fsId = value; }
		}

		/// <summary>
		/// The generi type name.
		/// </summary>
		public string psName
		{
			get 
			{ return fsName; } 
			set 
			{ fsName = value; }
		}

		/// <summary>
		/// The generi type fixed status.
		/// </summary>
		public bool pbFixedMenu
		{
			get 
			{ return fbFixedMenu; } 
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Loads whole generic type from specified XML element. If bLocalizeOnly is true,
		/// only names are loaded for already loaded properties groups.
		/// </summary>
		/// <param name="oRootNode">The XML root element with the device definition.</param>
		/// <param name="bLocalizeOnly">If localize only, only names are loaded.</param>
		/// <param name="oVersion">The genericpack version.</param>
		public void gLoadFromXml(XmlNode oRootNode, bool bLocalizeOnly, Version oVersion)
		{
			string sId = Lib.gsXmlAttr(oRootNode, csAttrId);
			string sName = Lib.gsXmlAttr(oRootNode, csAttrName);
			// A full load sets all three fields, even to null; a localizing load changes only the
			// name and only when the element carries one.
			if (!bLocalizeOnly)
			{
				fsId = sId;
				fsName = sName;
				// The fixed-menu flag is only read on a full load; localizing never changes it.
				fbFixedMenu = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csAttrFixedMenu));
			}
			else
			{
				if (sName!=null)
					fsName = sName;
			}

		}
		#endregion

	}
}
