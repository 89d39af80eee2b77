/*
 * Holds per-device security settings and multi-address entries and moves them to and from XML.
 * TypeDeviceSecurity first learns from the device-description node whether locking is supported,
 * which needs all three of address, lockvalue and unlockvalue. After that, gLoadFromXml reads the
 * project's security attribute only when locking is supported, and gSaveToXml writes the state
 * back. DeviceMultiAddress is an ArrayList of DeviceMultiAddressItem structs read from, and
 * written as, address children of a multiaddress element. The static constructor registers
 * mLocalize so the state names returned by ToString can be replaced with localized text.
 */
using System;
using System.Xml;
using System.Collections;
using Briritor.Data;

namespace Devices
{
	//==============================================================================================
	//==============================================================================================

	public struct DeviceMultiAddressItem
	{
		private const string csValue	= "value";
		private const string csType		= "type";

		/// <summary>
		/// Both attributes are read with 0 passed as the default.
		/// </summary>
		public int	iValue;
		public int	iType;

		/// <summary>
		/// Because this is a struct, the call must be made on the stored variable.
		/// DeviceMultiAddress loads each item before Add, since Add boxes a copy.
		/// </summary>
		public void gLoadFromXml( XmlNode oNode)
		{
			iValue	=  Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csValue ), 0 );
			iType	=  Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oNode, csType  ), 0 );
		}

		public void gSaveToXml( XmlNode oRootNode )
		{
			Quabemex.Lib.gSetNodeAttr( oRootNode, csValue, iValue );
			Quabemex.Lib.gSetNodeAttr( oRootNode, csType,  iType  );
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class TypeDeviceSecurity
	{
		/// <summary>
		/// ssUnsupported is 0, ssLocked is 2 and ssUnlocked is 3, so the value 1 has no name. For
		/// it, ToString and gSaveToXml throw and piImageIndex returns -1.
		/// </summary>
		public enum eState {ssUnsupported, ssLocked = 2, ssUnlocked};

		public const	string	csSecurity				= "security";
		private const	string	csAddress				= "address";
		private const	string	csLockValue				= "lockvalue";
		private const	string	csUnlockValue			= "unlockvalue";
		
		private const string	csProjectUnsupported	= "unsupported";
		private const string	csProjectLocked			= "locked";
		private const string	csProjectUnlocked		= "unlocked";

		static private string	fsStateUnsupported		= "Unsupported";
		static private string	fsStateLocked			= "Locked";
		static private string	fsStateUnlocked			= "Unlocked";

		static TypeDeviceSecurity()
		{
			// Registers mLocalize with the localizer at the lpDependOnIndependent priority, before
			// any instance is used.
			Briritor.Data.Localizer.gRegister( new Briritor.Data.Localizer.EventLocalizerMethod( mLocalize ), Briritor.Data.LocalizePriority.lpDependOnIndependent );
		}

		private eState	feState = eState.ssUnsupported;
		public eState	peState { get => feState; set => feState = value; }

		//----------------------------------------------------------------------------------------------

		public  string	psAddress;
		public  string	psLockValue;
		public  string	psUnlockValue;

		//----------------------------------------------------------------------------------------------

		public void gLoadFromDvcXml( XmlNode oNode, Version oVersion )
		{
			// The state is reset first, so a null node leaves the device unsupported while keeping
			// any address strings loaded earlier.
			peState			= eState.ssUnsupported;
			if ( oNode == null ) return; 

			psAddress		= Quabemex.Lib.gsXmlAttr( oNode, csAddress );
			psLockValue		= Quabemex.Lib.gsXmlAttr( oNode, csLockValue );
			psUnlockValue	= Quabemex.Lib.gsXmlAttr( oNode, csUnlockValue );
			
			// All three attributes are required; a device that supports locking starts out
			// unlocked.
			if ( ( psAddress == null ) || ( psLockValue == null ) || ( psUnlockValue == null ) ) peState = eState.ssUnsupported;
				else peState = eState.ssUnlocked;
		}

		//----------------------------------------------------------------------------------------------

		public void gLoadFromXml( XmlNode oNode )
		{
			// Project data cannot turn on support that the description lacks, although a project
			// value of unsupported can still turn it off.
			if ( peState == eState.ssUnsupported ) return;
			string sValue = Quabemex.Lib.gsXmlAttr( oNode, csSecurity );
			// A missing or unknown value falls back to unlocked.
			if ( sValue == null ) peState = eState.ssUnlocked; else
				switch ( sValue )
				{
					case csProjectLocked:	peState = eState.ssLocked;		break;
					case csProjectUnlocked:	peState = eState.ssUnlocked;	break;
					case csProjectUnsupported:peState = eState.ssUnsupported;break;
					default: 
						peState = eState.ssUnlocked;
					break;
				}
		}

		//----------------------------------------------------------------------------------------------

		public void gSaveToXml( XmlNode oNode )
		{
			// Always writes the attribute, including unsupported, which gLoadFromXml reads back as
			// unsupported.
			switch ( peState )
			{
				case eState.ssLocked:		Quabemex.Lib.gSetNodeAttr( oNode, csSecurity, csProjectLocked );	break;
				case eState.ssUnlocked:		Quabemex.Lib.gSetNodeAttr( oNode, csSecurity, csProjectUnlocked );	break;
				case eState.ssUnsupported:	Quabemex.Lib.gSetNodeAttr( oNode, csSecurity, csProjectUnsupported );	break;
				default: throw new System.Exception( "Unknown state of security" );
			}
		}

		//----------------------------------------------------------------------------------------------

		public void gAssign( TypeDeviceSecurity rSecurity )
		{
			// Copies the state and the three strings; strings are immutable, so the two objects
			// stay independent.
			peState			= rSecurity.peState; 
			psAddress		= rSecurity.psAddress;			
			psLockValue		= rSecurity.psLockValue;		
			psUnlockValue	= rSecurity.psUnlockValue;			
		}

		//----------------------------------------------------------------------------------------------
		
		public override string ToString()
		{
			switch ( peState )
			{
				case eState.ssUnsupported:	return fsStateUnsupported;
				case eState.ssLocked:		return fsStateLocked;
				case eState.ssUnlocked:		return fsStateUnlocked;
				default: throw new Exception( "Unknown state of security" );
			}
		}

		//----------------------------------------------------------------------------------------------
		
		public int piImageIndex 
		{
			get
			{
				switch ( peState )
				{
					// Takes the index from the shared small icon set; a state outside the named
					// ones gives -1.
					case eState.ssUnsupported:	return IconManagers.oSmall.iSmallUnsupported;
					case eState.ssLocked:		return IconManagers.oSmall.iSmallLocked;
					case eState.ssUnlocked:		return IconManagers.oSmall.iSmallUnlocked;
				}
				return -1;
			}
		}

		//--------------------------------------------------------------------------------------------
		// Localization

		static private void mLocalize()

		{
			// Replaces the static names used by ToString, passing each current name as the last
			// argument.
			fsStateUnsupported	= Briritor.Data.Localizer.gsText( 601, 101, fsStateUnsupported );
			fsStateLocked		= Briritor.Data.Localizer.gsText( 601, 102, fsStateLocked );
			fsStateUnlocked		= Briritor.Data.Localizer.gsText( 601, 103, fsStateUnlocked );
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class DeviceMultiAddress : ArrayList
	{
		public const string csMultiAdress	= "multiaddress";
		private const string csAddress		= "address";

		public DeviceMultiAddress(): base() {}

		//----------------------------------------------------------------------------------------------

		public void gLoadFromXml( XmlNode oRootNode )
		{
			// Appends to the existing items without clearing them, and reads only children named
			// address.
			if ( oRootNode == null ) return;
			foreach ( XmlNode oNode in oRootNode.ChildNodes ) 
			{
				if ( oNode.Name != csAddress ) continue;
				DeviceMultiAddressItem oItem = new DeviceMultiAddressItem();
				oItem.gLoadFromXml ( oNode );
				Add( oItem );
			}
		}

		//--------------------------------------------------------------------------------------------------
		
		public void 	gSaveToXml		( XmlNode oRootNode )

		{
			// Always creates a new multiaddress element, even when the list is empty, and then one
			// address child for each item.
			XmlNode oNode = Quabemex.Lib.goAppendNewElement( oRootNode, csMultiAdress );
			foreach ( DeviceMultiAddressItem oItem in this ) oItem.gSaveToXml ( Quabemex.Lib.goAppendNewElement( oNode, csAddress ) );
		}

	} // class DeviceMultiAddress  
}
