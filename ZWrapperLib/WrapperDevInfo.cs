using System;

namespace ZWrapperLib
{
	/// <summary>
	/// Type for Version Information about library.
	/// </summary>
	public enum TypeLibrary 
	{
		ZW_LIB_UNKNOWN              =   255,
		ZW_LIB_CONTROLLER_BRIDGE    =   7,
		ZW_LIB_SLAVE_ROUTING        =   6,
		ZW_LIB_INSTALLER            =   5,
		ZW_LIB_SLAVE                =   4,
		ZW_LIB_SLAVE_ENHANCED       =   3,
		ZW_LIB_CONTROLLER           =   2,
		ZW_LIB_CONTROLLER_STATIC    =   1,
		ZW_LIB_NO                   =   0
	}

	/// <summary>
	/// Internal type for Version Information.
	/// </summary>
	public struct TypeVersionInfo 
	{
		public TypeLibrary eLibrary;
		public string sVersion;
	}

	/// <summary>
	/// Internal type for LinkDestination.
	/// </summary>
	public struct TypeLinkDestination 
	{
		public byte byNodeID;
		public int iInstance;
	}

	/// <summary>
	/// Internal type for LinkGroup.
	/// </summary>
	public struct TypeLinkGroup 
	{
		public int iGroupID;
		public int iDestinations;
		public TypeLinkDestination[] arDestinations;
	}

	/// <summary>
	/// Internal type for HWParameterPack.
	/// </summary>
	public struct TypeHWParameterPack 
	{
		public int iParameter;
		public byte byValue;
	}

	/// <summary>
	/// Internal type for VirtualNode.
	/// </summary>
	public struct TypeVirtualNode 
	{
		public byte byNodeID;
		public byte byDeviceType;
	}

	/// <summary>
	/// Internal type for CommandClass.
	/// </summary>
	public struct TypeCommandClass 
	{
		public byte byClass;
		public byte byVersion;
	}

	/// <summary>
	/// Device Information.
	/// </summary>
	public class WrapperDeviceInfo
	{
		public byte byDeviceType = 0;
		public bool bACPowered = false;
		public bool bIsSlave = false;
		public UInt16 wManufacturerID = 0;
		public UInt16 wProductTypeID = 0;
		public UInt16 wProductID = 0;
		public byte byAppVersion = 0;
		public byte byAppRevision = 0;
		/// <summary>
		/// Starts as ZW_LIB_NO (0) stored as a byte, so reading it back needs a cast to
		/// TypeLibrary; ZW_LIB_UNKNOWN fits because it is 255.
		/// </summary>
		public byte byZWLibType = (byte)TypeLibrary.ZW_LIB_NO;
		public byte byZWVersion = 0;
		public byte byZWRevision = 0;
		public byte byNumberOfGroups = 0;
		public UInt32 dwWakeUpInterval = 0;
		public byte byWakeUpAssoc = 0;
		public byte byNumberOfInstances = 0;
		public byte byClassBasic = 0;
		public byte byClassGeneric = 0;
		public byte byClassSpecific = 0;
		public TypeCommandClass[] arCommandClass;
		public byte[] abyUnionMask;
		public string[] asGroupName;

		/// <summary>Constructor.</summary>
		public WrapperDeviceInfo()
		{
			// Four mask bytes, all zero after construction; Initialize does not change a byte
			// array, since new already zeroes it.
			abyUnionMask = new byte[4];
			abyUnionMask.Initialize();
			// The array holds 64 entries, all null until filled; it is sized by
			// giGetGroupNameCount so a change of that count resizes every new instance.
			asGroupName = new string[giGetGroupNameCount()];
		}

		/// <summary>Get count of HWParameter.</summary>
		public static int giGetParamCount()
		{
			return 5505;
		}

		/// <summary>Get count of group name.</summary>
		public static int giGetGroupNameCount()
		{
			return 64;
		}
		
		/// <summary> Get size of group name.</summary>
		public static int giGetGroupNameSize()
		{
			// Derived from the group name count: 64 * 3 / 4 gives 48, with integer division
			// dropping any remainder.
			return giGetGroupNameCount() * 3 / 4;
		}
	}
}
