/*
 * Stores, per topology entry, the screen positions of device parts and persists them to and from
 * project XML. GraphPosItem holds one optional TopologyItem plus a list of CPartPosition entries,
 * and GraphPos is a typed ArrayList of such items. On load, GraphPos clears itself and builds one
 * GraphPosItem per "item" child, resolving topology and device GUIDs through Globals. It keeps
 * only items that load successfully and hold at least one part. On save it writes one "item"
 * element per non-empty entry, so empty items never reach the file.
 */
using System;
using System.Collections;
using Devices;
using System.Xml;
using Quabemex;

namespace ExConfig
{
	public class GraphPosItem
	{
		protected ArrayList foPartPositions;
		public ArrayList poPartsPositions { get { return foPartPositions; } }
		protected TopologyItem foTopology;
		public TopologyItem poTopology { get { return foTopology; } }
		private bool fbVirtualItem;
		public bool pbVirtualItem { get { return fbVirtualItem; } }
		/// <summary>
		/// Creates an item with no topology; only this constructor can mark the item as virtual.
		/// </summary>
		public GraphPosItem( bool bVirtual )
		{
			foTopology = null;
			foPartPositions = new ArrayList();
			fbVirtualItem = bVirtual;
		}
		/// <summary>
		/// Binds the item to a topology and leaves pbVirtualItem false. GraphPos loading passes
		/// null here and lets gbLoadFromProjectXml set the topology afterwards.
		/// </summary>
		public GraphPosItem( TopologyItem oTopology ) 
		{
			foTopology = oTopology;
			foPartPositions = new ArrayList();
			fbVirtualItem = false;
		}
		private const string csXmlProjectRelated = "related";
		private const string csXmlProjectParts = "parts";
		private const string csXmlProjectDevice = "device";
		private const string csXmlProjectDeviceGuid = "guid";
		private const string csXmlProjectPart = "part";
		private const string csXmlProjectPartX = "x";
		private const string csXmlProjectPartY = "y";
		private const string csXmlValue = "value";
		/// <summary>
		/// Writes one "device" element per stored position, in list order, carrying the owner
		/// device GUID, the part id and the x/y values as attributes.
		/// </summary>
		private void mSaveList( XmlNode oRoot )
		{
			foreach( CPartPosition oCurrentPartPos in foPartPositions ) 
			{          
				XmlNode oNodeActual = Quabemex.Lib.goAppendNewElement( oRoot, csXmlProjectDevice );

				Quabemex.Lib.gSetNodeAttr( oNodeActual, csXmlProjectDeviceGuid, oCurrentPartPos.poPart.poOwner.pGuid.ToString() );
				Quabemex.Lib.gSetNodeAttr( oNodeActual, csXmlProjectPart, oCurrentPartPos.poPart.psId );
				Quabemex.Lib.gSetNodeAttr( oNodeActual, csXmlProjectPartX, oCurrentPartPos.piX );
				Quabemex.Lib.gSetNodeAttr( oNodeActual, csXmlProjectPartY, oCurrentPartPos.piY );
			}
		}
		/// <summary>
		/// Appends two sibling elements under oRootNode: "related", with the topology GUID in
		/// "value" only when a topology is set, and "parts", holding the position list.
		/// gbLoadFromProjectXml reads them back by these names.
		/// </summary>
		public void gSaveToProjectXml( XmlNode oRootNode )
		{
			XmlNode oNodeActual = Quabemex.Lib.goAppendNewElement( oRootNode, csXmlProjectRelated );

			// Save Topology info
			if( foTopology != null )
				Quabemex.Lib.gSetNodeAttr( oNodeActual, csXmlValue, foTopology.psGuid );

			// Save Parts position list
			oNodeActual = Quabemex.Lib.goAppendNewElement( oRootNode, csXmlProjectParts );

			this.mSaveList( oNodeActual );
		}

		public bool gbEmpty()
		{
			return ( this.poPartsPositions.Count == 0 );
		}
		public void gAddPartPosition( CPartPosition oPartPos )
		{
			this.foPartPositions.Add( oPartPos );
		}
		/// <summary>
		/// Linear search by reference: returns the first position whose part is the same DevicePart
		/// object, or null when none matches.
		/// </summary>
		public CPartPosition goGetPartPosition( DevicePart oPart )
		{
			foreach( CPartPosition oPartPos in this.foPartPositions )
				if( oPartPos.poPart == oPart )
					return oPartPos;
			return null;
		}
		public bool gbPartExist( DevicePart oPart )
		{
			return ( this.goGetPartPosition( oPart ) != null);
		}
		/// <summary>
		/// Skips an entry silently when its GUID attribute is absent, its device or part cannot be
		/// found, or its part id is null. Missing or non-numeric x/y values are read with -1 passed
		/// as the default. A part already in the list is not added again, so among duplicate
		/// entries the first one wins.
		/// </summary>
		private void mLoadList( XmlNode oRoot ) 
		{
			if( oRoot == null )
				return;         

			string sGuid = null;
			Device oDevice;
			string sPartName;
			int iX;
			int iY;
			DevicePart oPart;
			foreach( XmlNode oNode in oRoot.ChildNodes )
			{
				sGuid = Quabemex.Lib.gsXmlAttr( oNode, csXmlProjectDeviceGuid );
				if( sGuid == null )
					continue;
				oDevice = Globals.poDevices.goFindDeviceByGuid( sGuid );
				if( oDevice == null )
					continue;

				// The stored part id goes through gsConvertId before it is used as the key into
				// the device's part collection.
				sPartName = Quabemex.Lib.gsConvertId( Quabemex.Lib.gsXmlAttr( oNode, csXmlProjectPart ) );
				if( sPartName == null )
					continue;                

				iX = Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csXmlProjectPartX ), -1 );
				iY = Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csXmlProjectPartY ), -1 );
				oPart = oDevice.poDeviceParts[ sPartName ];
				if( oPart == null )
					continue;

				if( !this.gbPartExist( oPart ) )
					this.mAddPart( oPart, iX, iY );
			}
		}
		private void mAddPart( DevicePart oPart, int iX, int iY )
		{
			CPartPosition oPartPos = new CPartPosition();
			oPartPos.poPart = oPart;
			oPartPos.piX = iX;
			oPartPos.piY = iY;
			foPartPositions.Add( oPartPos );
		}
		public void gAddNewPart( DevicePart oNewPart )
		{
			// New parts start at position 0,0.
			mAddPart( oNewPart, 0, 0 );
		}
		public bool gbLoadFromProjectXml( XmlNode oRootNode )
		{
			XmlNode oNode = null;

			// Load Topology info
			XmlAttribute oAttrValue = null;
			oNode = oRootNode[ csXmlProjectRelated ];
			// Topology is reset first. A missing "related" element, a missing "value" attribute or
			// an empty GUID all leave the item without a topology and still count as success.
			foTopology = null;
			if( oNode != null )
			{
				oAttrValue = oNode.Attributes[ csXmlValue ];
				if( oAttrValue != null )
				{
					string sGuid = oAttrValue.Value;
					if( sGuid != "" )
					{
						foTopology = Globals.poTopology.goGetTopologyByGuid( sGuid );
						// A non-empty GUID that matches no topology fails the whole item before
						// its parts are read, and GraphPos then discards it.
						if( foTopology == null )
							return false;
					}
				}
			}

			// Load Parts position list
			oNode = oRootNode[ csXmlProjectParts ];
			if( oNode != null )
				this.mLoadList( oNode );
			
			return true;
		}
	}

	public class GraphPos : ArrayList
	{
		public new GraphPosItem this[ int index ]
		{
			get { return (GraphPosItem)base[ index ]; }
			set { base[ index ] = value; }
		}
		public GraphPos()
		{
		}
		public GraphPosItem goGraphPosItemByTopology( TopologyItem oTopology )
		{
			foreach( GraphPosItem oGraphPosItem in this )
				if( oGraphPosItem.poTopology == oTopology )
					return oGraphPosItem;
			return null;
		}
		public int giAdd( GraphPosItem o )
		{
			return base.Add( o );
		}
		public   const string csXmlProjectPositions = "positions";
		private   const string csXmlProjectPositionItem   = "item";
		public void gLoadFromProjectXml( XmlNode oRootNode, Version oVersion ) 
		{
			// Clearing first makes loading replace the existing entries rather than merge into
			// them.
			this.Clear();

			for( int i = 0; i < oRootNode.ChildNodes.Count; i++ )
			{
				// Only child elements named "item" are read; any other children are ignored.
				if( oRootNode.ChildNodes[ i ].Name == csXmlProjectPositionItem )
				{
					GraphPosItem oGraphPosItem = new GraphPosItem( null );
					if( oGraphPosItem.gbLoadFromProjectXml( oRootNode.ChildNodes[ i ] ) )
					{
						if( !oGraphPosItem.gbEmpty() )
							giAdd( oGraphPosItem );
						else
							oGraphPosItem = null;
					}
					else
						oGraphPosItem = null;
				}
			}
		}
		public void gSaveToProjectXml( XmlNode oRootNode )
		{
			XmlNode oItemNode;
			foreach( GraphPosItem oItem in this )
			{
				// Items without parts are not written to the file.
				if( oItem.gbEmpty() )
					continue;
				oItemNode = oRootNode.OwnerDocument.CreateElement( csXmlProjectPositionItem );                
				oRootNode.AppendChild( oItemNode );

				oItem.gSaveToProjectXml( oItemNode );
			}
		}
	}
}
