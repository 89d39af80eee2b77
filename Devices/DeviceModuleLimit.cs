/*
 * Loads per-module-type link limits from a modulelimits XML node into a SortedList keyed by the
 * generictype attribute. Each modulelimit child with a type becomes one DeviceModuleLimitItem, and
 * lookups by type return the item or null. Children without a type are skipped, and each count is
 * read with int.MaxValue passed as its default.
 */
using System;
using System.Xml;
using System.Collections;


namespace Devices
{

	//==============================================================================================
	//==============================================================================================	

	public class DeviceModuleLimitItem
	{
		public string	sModuleType			= null;
		/// <summary>
		/// These are 0 on construction; gLoadFromDvc overwrites all three counts.
		/// </summary>
		public int 		iLinkCount			= 0;
		public int		iInLinkCount		= 0;
		public int 		iOutLinkCount		= 0;

		public DeviceModuleLimitItem() 
		{
		}
	}

	//==============================================================================================
	//==============================================================================================	

	public class DeviceModuleLimitList : SortedList
	{
		const string csDvcGenericType		= "generictype";
		const string csDvcLinkCount			= "linkcount";
		const string csDvcInLinkCount		= "inlinkcount";
		const string csDvcOutLinkCount		= "outlinkcount";

		public const string csDvcModuleLimits		= "modulelimits";
		const string csDvcModuleLimit		= "modulelimit";

		public DeviceModuleLimitList() {}

		//----------------------------------------------------------------------------------------------

		public DeviceModuleLimitItem goGetLimits( string sModuleType )
		{
			// Returns null for an unknown type, because the SortedList indexer does so for a
			// missing key.
			return (DeviceModuleLimitItem) this[ sModuleType ];
		}

		//----------------------------------------------------------------------------------------------

		public void gAddLimit( DeviceModuleLimitItem oItem ) => Add( oItem.sModuleType, oItem );


		//----------------------------------------------------------------------------------------------

		public void gLoadFromDvc( XmlNode oLimitsNode, Version oVersion )
		{
			if ( oLimitsNode == null ) return;
			foreach ( XmlNode oNode in oLimitsNode.ChildNodes ) 
			{
				if ( oNode.Name != csDvcModuleLimit ) continue;

				DeviceModuleLimitItem oItem	= new DeviceModuleLimitItem();

				oItem.sModuleType	= Quabemex.Lib.gsXmlAttr( oNode, csDvcGenericType );
				if ( oItem.sModuleType == null ) 
				{
					// Entries without a generictype cannot be keyed, so they are dropped without
					// an error.
					continue;
				}
				oItem.iInLinkCount	= Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csDvcInLinkCount ), int.MaxValue );
				oItem.iOutLinkCount	= Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csDvcOutLinkCount ), int.MaxValue );
				oItem.iLinkCount	= Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csDvcLinkCount ), int.MaxValue );
				// A second modulelimit with the same generictype makes SortedList.Add throw
				// ArgumentException and stops the load.
				gAddLimit( oItem );
			}
		}
	}
}
