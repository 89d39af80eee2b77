/*
 * Keeps a device's parts in an ArrayList and finds them by ID with a linear scan, so the first
 * match wins. Loading from device XML either rebuilds the list or, in localize-only mode, updates
 * only parts that already exist; gAssign copies another list in the same two ways. New parts come
 * from the owning Device, so loading, assigning and creation need an owner, which the
 * parameterless constructor leaves null. Two helpers number an ID or name template until the
 * result is unused.
 */
using System;
using System.Collections;
using System.Xml;

namespace Devices
{
	/// <summary>
	/// Description of DevicePartList.
	/// </summary>
	public class DevicePartList : ArrayList
	{
		//---------- local members ----------
		
		protected Device foOwner;

		// messages
		protected string fsMsgPartAlreadyExist = "Part [id={0}] already exists.";

		//---------- construction etc. ----------
		
		public DevicePartList()
		{
			foOwner = null;
		}
		
		public DevicePartList( Device oOwner )
		{
			foOwner = oOwner;
		}
		
		//---------- interface base ----------
		
		/// <summary>
		/// Returns part with required ID
		/// </summary>
		public DevicePart this[string sId]
		{
			get 
			{ 
				// IDs are compared by string equality; null comes back when none matches, which
				// the loading code uses to detect new or missing parts.
				foreach( DevicePart oPart in this )
				{
					if( oPart.psId == sId )
						return oPart;
				}
				return null;
			} 
		}
		
		/// <summary>
		/// index accessor
		/// </summary>
		public DevicePart this[int iIndex]
		{
			get{ return (DevicePart)base[iIndex]; }
		}
		
		/// <summary>
		/// Parts list
		/// </summary>
		public ICollection poPartsList
		{
			get{ return this; }
		}
		
		//---------- interface implementation ----------
		
		public int	giAddPart( DevicePart oPart )
		{
			return Add( oPart );
		}

		public void gSetDependency()
		{
			foreach( DevicePart oPart in poPartsList )
				oPart.gSetDependency();
		}
		
		public DevicePart	goPartByIndex( int iIndex )
		{
			return this[	iIndex	];
		}
		
		public int giPartIndex( DevicePart oPart )
		{
			return IndexOf( oPart );
		}
		
		public bool gbPartExist( string sId )
		{
			foreach( DevicePart oPart in this )
				if( oPart.psId == sId ) 
					return true;

			return false;
		}

		public bool gbPartExist( DevicePart oPart )
		{
			return Contains( oPart );
		}
		
		/// <summary>
		/// Loads data from Device XML.
		/// </summary>
		public void gLoadFromDvcXml( XmlNode oRoot, bool bLocalizeOnly, Version oVersion )
		{
			// reassign used parameters of all parts
			foreach( DevicePart e in poPartsList )
				e.poUsedParams.gAssign( foOwner.poDeviceParams , bLocalizeOnly , foOwner.poSharedParams );
		
			// Only a full load clears the list; localize-only keeps existing parts and updates
			// them in place. The used-parameter reassignment above runs first, over the parts
			// present before clearing.
			if( !bLocalizeOnly )
				Clear();	// destroy list if shared data should be loaded

			if( oRoot == null )
				return;

			// iterate through part
			foreach( XmlNode oPartNode in oRoot.ChildNodes )
			{
				if( oPartNode.Name != "part" )
					continue;

				// get ID
				string sPartId = Quabemex.Lib.gsConvertId( Quabemex.Lib.gsXmlAttr( oPartNode, "id" ) );
				if( sPartId == null )
					continue;

				// A part still carrying the idcount attribute stops the whole load with an
				// exception.
				if( Quabemex.Lib.gsXmlAttr( oPartNode, "idcount" ) != null )
					throw new ExceptionParam( string.Format( "Obsolete parameter atribute [idcount] - [part = {0}]!",
						sPartId ) );

				// instantiate and setop Device part
				DevicePart oPart = null;
				string sPartIdRead = sPartId;

				// if already exists
				if( bLocalizeOnly )
				{
					oPart = this[ sPartId ];
					if( oPart != null )
						oPart.gLoadFromDvcXml( oPartNode , bLocalizeOnly , oVersion );
				}
				else
				{
					// In a full load a repeated part ID throws instead of adding a second part.
					if( this[ sPartId ] != null )
						throw new Exception( string.Format( fsMsgPartAlreadyExist , sPartId ) );

					oPart		= foOwner.goCreateDevicePart();
					// The ID is set and the part added before the part loads its own data.
					oPart.psId	= sPartIdRead;
					giAddPart( oPart );
					oPart.gLoadFromDvcXml( oPartNode , false , oVersion );
				}
			} // end of Part nodes
		}
		
		public void gAssign( DevicePartList oParts, bool bLocalizeOnly )
		{
			DevicePart oDevicePart;
			foreach( DevicePart oPart in oParts.poPartsList )
			{
				if( bLocalizeOnly )
					oDevicePart = this[ oPart.psId ];
				else
				{
					// create and add
					oDevicePart = foOwner.goCreateDevicePart();
					giAddPart( oDevicePart );
				}

				// If a source part has no counterpart here in localize-only mode, the method
				// returns, so the remaining source parts are not assigned.
				if( oDevicePart == null )
					return;

				oDevicePart.gAssign( oPart , bLocalizeOnly );
			}
		}

		public void gGeneratePartId( DevicePart oPart )
		{
			int iNumber = 0;
			string sTemplate	= oPart.psId;
			string sId = null;
			while( true )
			{
				// The current ID acts as a format template with the counter as argument 0; e.g.
				// template "relay{0}" with relay0 and relay1 taken yields relay2.
				sId = string.Format( sTemplate , iNumber );
				if( !gbPartExist( sId ) )
				{
					oPart.psId = sId;
					break;
				}
				iNumber++;
			}
		}

		// project partnames

		public bool	gbPartNameExist( string sName )
		{
			foreach( DevicePart oPart in this )
				if( sName == oPart.psName ) 
					return true;

			return false;
		}

		public void gGeneratePartName( DevicePart oPart )
		{
			// Names are numbered from 1: with template "Part {0}" and "Part 1" taken, the part is
			// renamed "Part 2".
			int iNumber = 1;
			string sTemplate	= oPart.psName;
			string sName		= null;
			while( true )
			{
				sName = string.Format( sTemplate , iNumber );
				if( !gbPartNameExist( sName ) )
				{
					oPart.psName = sName;
					break;
				}
				iNumber++;
			}
		}
	}
}
