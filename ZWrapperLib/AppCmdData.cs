namespace ZWrapperLib
{
	/// <summary>
	/// Internal type that allow to call/control call to DLL.
	/// </summary>
	public enum TypeApplicationCommand 
	{
		ZW_APPCMD_WAIT_FOR_PRIMARY				= 20,
		ZW_APPCMD_CONTROLLER_MAKE_PRIMARY		= 19,
		ZW_APPCMD_NETWORK_COMPARE				= 18,
		ZW_APPCMD_REDISCOVER_DEVICE				= 17,
		ZW_APPCMD_SECURE_DEVICE					= 16,
		ZW_APPCMD_IDENTIFY_NODE					= 15,
		ZW_APPCMD_MEASURE_LINK					= 14,
		ZW_APPCMD_ROUTING_TABLE					= 13,
		ZW_APPCMD_PRIMARY_SHIFT					= 12,
		ZW_APPCMD_GET_DEVICE_INFO				= 11,
		ZW_APPCMD_REMOVE_NODE					= 10,
		ZW_APPCMD_WAKE_UP						= 9,
		ZW_APPCMD_UPDATE_DEVICE					= 8,
		ZW_APPCMD_ADD_DEVICE					= 7,
		ZW_APPCMD_GET_CONTROLLER_INFO			= 6,
		ZW_APPCMD_GET_CONTROLLER_INFORMATION	= 5,
		ZW_APPCMD_RECEIVE_PRIMARY_INFO			= 4,
		ZW_APPCMD_RECEIVE_PRIMARY				= 3,
		ZW_APPCMD_GET_CONTROLLER_ADDRESS		= 2,
		ZW_APPCMD_LOAD_DEFAULT					= 1,
		ZW_APPCMD_QUIT							= 0
	}

	#region AppCmdData Classes

	/// <summary>
	/// Data that allow to call/control call to DLL. This data is pass to AppCmdRequest.
	/// </summary>
	public class AppCmdData 
	{
		#region Public Properties
		/// <summary>
		/// Selects the command; a receiver has to cast the object to the subclass matching this
		/// value to read its fields.
		/// </summary>
		public TypeApplicationCommand	peAppCmd;
		/// <summary>
		/// Overwritten with the outcome just before the result event fires; it stays false when no
		/// result handler is registered.
		/// </summary>
		public bool						pbResult = false;
		/// <summary>
		/// When false, the main loop never calls the process handler for this command, so it stays
		/// current until a result or abort clears it.
		/// </summary>
		public bool						pbInProcessCall;
		/// <summary>
		/// Set by the process handler; false after a process call makes the main loop abort the
		/// command and report a failed result.
		/// </summary>
		public bool						pbInProcessResult;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdData( TypeApplicationCommand eAppCmd )
		{
			peAppCmd		= eAppCmd;
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for Quit request.
	/// </summary>
	public class AppCmdDataQuit : AppCmdData
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataQuit(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for LoadDefault request. 
	/// </summary>
	public class AppCmdDataLoadDefault : AppCmdData
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataLoadDefault(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for GetControllerAddress request, contentions are HomeID and NodeID. 
	/// </summary>
	public class AppCmdDataGetControllerAddress : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		public int				iHomeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructors
		/// <summary>
		///  Constructor.
		/// </summary>
		public AppCmdDataGetControllerAddress(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for GetControllerInformation request, contentions are HomeID, NodeID and IsPrimary flag. 
	/// </summary>
	public class AppCmdDataGetControllerInformation : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		public int				iHomeID = 0;
		public bool				bIsPrimary = false;
		#endregion Public Properties
	
		#region Constructors / Destructors
		/// <summary>
		///  Constructor.
		/// </summary>
		public AppCmdDataGetControllerInformation(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for GetControllerInfo request, contention are all info for PC program,
	/// dongle and Z-Wave net. 
	/// </summary>
	public class AppCmdDataGetControllerInfo : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		public int				iHomeID = 0;
		public bool				bIsPrimary = false;
		public bool				bIsBriritorDongle = false;
		public int				iBriritorMajor = 0;
		public int				iBriritorMinor = 0;
		public int				iDongleZWMajor = 0;
		public int				iDongleZWMinor = 0;
		public int				iPCMajor = 0;
		public int				iPCMinor = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataGetControllerInfo(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data of ReceivePrimary, contentions are NodeID (the primary controller). 
	/// </summary>
	public class AppCmdDataReceivePrimary : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataReceivePrimary(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data product to get information about node. 
	/// </summary>
	public class AppCmdDataGetDeviceInfo : AppCmdData
	{
		#region Public Properties
		public byte					byNodeID = 0;
		public byte					byFirmwareVersion = 0;
		public byte					byFirmwareRevision = 0;
		public bool					bIncomplete;
		public bool					bMultiInstanceAssociation;
		/// <summary>
		/// Null until filled; the subclasses for add device, receive primary info and wait for
		/// primary inherit this and the other device fields.
		/// </summary>
		public WrapperDeviceInfo	oDeviceInfo = null;
		public int					iVirtualCount;
		/// <summary>
		/// Its length is not tied to iVirtualCount by this class, so the two must be kept
		/// consistent by whoever fills them.
		/// </summary>
		public TypeVirtualNode[]	arVirtualNodes;
		#endregion Public Properties

		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataGetDeviceInfo(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for ReceivePrimaryInfo request.
	/// </summary>
	public class AppCmdDataReceivePrimaryInfo : AppCmdDataGetDeviceInfo
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataReceivePrimaryInfo(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for AddToNet request, contentions are same as AppCmdDataGetDeviceInfo. 
	/// </summary>
	public class AppCmdDataAddDevice : AppCmdDataGetDeviceInfo
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataAddDevice(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for UpdateDevice request. 
	/// </summary>
	public class AppCmdDataUpdateDevice : AppCmdData
	{
		#region Public Properties
		public byte					byNodeID = 0;
		public bool					bLearnMode;
		public bool					bWakeUpUpdate;
		public WrapperDeviceInfo	oDeviceInfo;
		public int					iGroups;
		/// <summary>
		/// As with the virtual nodes, iGroups and the array length are separate values that the
		/// filler must keep in step.
		/// </summary>
		public TypeLinkGroup[]		arGroups;
		/// <summary>
		/// Untyped list; the element type is not fixed here.
		/// </summary>
		public System.Collections.ArrayList arParameters;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataUpdateDevice(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data structure for a wakeup request.
	/// </summary>
	public class AppCmdDataWakeUp : AppCmdData
	{
		#region Public Properties
		/// <summary>
		/// Number of the node which we want to wake up.
		/// </summary>
		public byte					byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataWakeUp(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data structure for identify node.
	/// </summary>
	public class AppCmdDataIdentifyNode : AppCmdData
	{
		#region Public Properties
		/// <summary>
		/// Node which should be identify.
		/// </summary>
		public byte					byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataIdentifyNode(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data structure for remove node.
	/// </summary>
	public class AppCmdDataRemoveNode : AppCmdData
	{
		#region Public Properties
		public byte					byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataRemoveNode(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for PrimaryShift request, contention is the nodeID of the future primary. 
	/// </summary>
	public class AppCmdDataPrimaryShift : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataPrimaryShift(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data product to read routing table from node. 
	/// </summary>
	public class AppCmdDataRoutingTable : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		/// <summary>
		/// Null until filled.
		/// </summary>
		public byte[]			abyRoutingMask;
		#endregion Public Properties

		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataRoutingTable(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data product to measure link quality. 
	/// </summary>
	public class AppCmdDataMeasureLink : AppCmdData
	{
		#region Public Properties
		public byte				byNodeSrcID = 0;
		public byte				byNodeDstID = 0;
		/// <summary>
		/// iTestFrameCountSuccess is meant to be compared against this count, so both should come
		/// from the same test run.
		/// </summary>
		public int				iTestFrameCount = 0;
		public int				iTestFrameCountSuccess = 0;
		public int				iStepCount = 0;
		public int				iFirstPowerLevel = 0;
		public int				iPowerLevel = 0;
		public bool				bWakeUp = false;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataMeasureLink(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data structure for a secure device request.
	/// </summary>
	public class AppCmdDataSecureDevice : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		public byte				byMode = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataSecureDevice(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data structure for a rediscover node request.
	/// </summary>
	public class AppCmdDataRediscoverDevice : AppCmdData
	{
		#region Public Properties
		public byte				byNodeID = 0;
		#endregion Public Properties
	
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataRediscoverDevice(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Class for network compare.
	/// </summary>
	public class AppCmdDataNetworkCompare : AppCmdData
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataNetworkCompare(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Class for making primary controller.
	/// </summary>
	public class AppCmdDataControllerMakePrimary : AppCmdData
	{
		#region Public Properties
		public int				iHomeID = 0;
		#endregion Public Properties

		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AppCmdDataControllerMakePrimary(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}

	/// <summary>
	/// Data for WaitForPrimary request. 
	/// </summary>
	public class AppCmdDataWaitForPrimary : AppCmdDataAddDevice
	{
		#region Constructors / Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public AppCmdDataWaitForPrimary(TypeApplicationCommand eAppCmd) : base(eAppCmd)
		{
		}
		#endregion Constructors / Destructor
	}
	#endregion AppCmdData Classes
}
