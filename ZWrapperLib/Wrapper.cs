using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZWrapperLib
{
	#region return type
	/// <summary>
	/// Result type of library initialisation
	/// </summary>
	public enum TypeInitLibrary 
	{
		ZW_INIT_UNKNOWN		= 255,
		ZW_INIT_OK			= 0
	}

	#endregion return type

	/// <summary>
	/// Enumeration of information.
	/// </summary>
	public enum TypeInformation 
	{
		ZW_INFO_WRONG_DEVICE_SELECTED			= 13,
		ZW_INFO_REDISCOVER_STARTED				= 12,
		ZW_INFO_SET_SECURITY_STARTED			= 11,
		ZW_INFO_IDENTIFY_NODE_STARTED			= 10,
		ZW_INFO_MEASURE_LINK_STARTED			= 9,
		ZW_INFO_PRIMARY_SHIFT_STARTED			= 8,
		ZW_INFO_GET_DEVICE_INFO_STARTED			= 7,
		ZW_INFO_REMOVE_NODE_STARTED				= 6,
		ZW_INFO_WAKE_UP_STARTED					= 5,
		ZW_INFO_UPDATE_DEVICE_STARTED			= 4,
		ZW_INFO_ADD_DEVICE_STARTED				= 3,
		ZW_INFO_RECEIVE_PRIMARY_STARTED			= 2,
		ZW_INFO_PROBLEM_COMMUNICATION_DONE		= 1,
		ZW_INFO_PROBLEM_COMMUNICATION_INIT		= 0
	}

	///<summary>Enumeration of program state.</summary>
	public enum TypeZWrapperState 
	{
		ZW_STATE_LOAD_DEFAULT		= 2,
		ZW_STATE_PROGMODE			= 1,
		ZW_STATE_IDLE				= 0
	}


	///<summary>Delegate for information.</summary>
	public delegate void InformationEvent(TypeInformation eInfo, int iCode);
	///<summary>Delegate for application command request.</summary>
	public delegate void AppCmdRequestEvent(out AppCmdData oAppCmdData);
	///<summary>Delegate for application command process.</summary>
	public delegate void AppCmdProcessEvent(AppCmdData oAppCmdData);
	///<summary>Delegate for application command result.</summary>
	public delegate void AppCmdResultEvent(AppCmdData oAppCmdData);
	///<summary>Delegate for dongle connection.</summary>
	public delegate void DongleConnectedEvent();
	///<summary>Delegate for dongle disconnection.</summary>
	public delegate void DongleDisconnectedEvent(int iError);
	///<summary>Delegate for status information from ZWrapper DLL.</summary>
	public delegate void StatusCallbackEvent(int iStatus);
	///<summary>Delegate for timeout.</summary>
	public delegate void TimeoutEvent();
	
	/// <summary>
	/// ZWrapper class.
	/// </summary>
	public partial class ZWrapper
	{
		#region Events
		/// <summary>
		/// Callback event which will be called for make any status information. 
		/// </summary>
		public static event InformationEvent	OnInformation
		{
			add { mpInformation += value; }
			remove { mpInformation -= value; }
		}
		/// <summary>
		/// Callback event that is used to start a new command. 
		/// This function is called every 50 ms. 
		/// Don't run any other CPU wasting operation.
		/// </summary>
		public static event AppCmdRequestEvent	OnAppCmdRequest
		{
			add { mpAppCmdRequest += value; }
			remove { mpAppCmdRequest -= value; }
		}
		/// <summary>
		/// Callback event which is used to process a started command.
		/// This function is called every 50 ms to make calculation about the new command.
		/// </summary>
		public static event AppCmdProcessEvent	OnAppCmdProcess
		{
			add { mpAppCmdProcess += value; }
			remove { mpAppCmdProcess -= value; }
		}
		/// <summary>
		/// Callback event for send result about a query to PC tool.
		/// </summary>
		public static event AppCmdResultEvent	OnAppCmdResult
		{
			add { mpAppCmdResult += value; }
			remove { mpAppCmdResult -= value; }
		}
		/// <summary>
		/// Callback event when a dongle is connect
		/// </summary>
		public static event DongleConnectedEvent	OnDongleConnected
		{
			add { mpDongleConnected += value; }
			remove { mpDongleConnected -= value; }
		}
		/// <summary>
		/// Callback event when a dongle is disconnect
		/// </summary>
		public static event DongleDisconnectedEvent	OnDongleDisconnected
		{
			add { mpDongleDisconnected += value; }
			remove { mpDongleDisconnected -= value; }
		}
		/// <summary>
		/// Callback event when a timeout occur.
		/// </summary>
		public static event TimeoutEvent	OnTimeout
		{
			add { mpTimeout += value; }
			remove { mpTimeout -= value; }
		}
	
		#endregion Events
		
		#region Static and Internal Functions and Variables
		internal static bool						mbInstMgmRunning;
		internal static AppCmdData					moAppCmdData;
		internal static bool						mbCOMFlag;
		internal static TypeZWrapperState			meWrapperState;
		internal static bool						mbFirstCall = false;
		internal static bool						mbSoftDisconnect = false;
		internal static bool						mbTimeoutCheck;
		internal static UInt32						miTimeoutValue;
		internal static UInt32						miTimeoutLimit;
		private static bool							mbRunning;

		// Callback to send status message from Z-Wave to PC
		private static InformationEvent				mpInformation		= null;
		private static AppCmdRequestEvent			mpAppCmdRequest		= null;
		private static AppCmdProcessEvent			mpAppCmdProcess		= null;
		private static AppCmdResultEvent			mpAppCmdResult		= null;
		private static DongleConnectedEvent			mpDongleConnected	= null;
		private static DongleDisconnectedEvent		mpDongleDisconnected = null;
		private static TimeoutEvent					mpTimeout			= null;

		internal static void mSendInformation(TypeInformation eInfo)
		{
			mSendInformationCode(eInfo, 0);
		}

		internal static void mSendInformationCode(TypeInformation eInfo, int iCode)
		{
			if (mpInformation != null) 
			{
				mpInformation(eInfo, iCode);
			}
		}

		internal static void mDoDongleConnected()
		{
			if (mpDongleConnected != null) 
			{
				mpDongleConnected();
			}
		}

		internal static void mDoDongleDisconnected(int iError)
		{
			if (mpDongleDisconnected != null) 
			{
				mpDongleDisconnected(iError);
			}
		}

		internal static void mDoTimeout()
		{
			// Cleared before the handler runs, so a handler may call InitTimeout to arm a new
			// timeout without it being wiped.
			mbTimeoutCheck = false;
			if (mpTimeout != null) 
			{
				mpTimeout();
			}
		}

		internal void mDoAppCmdRequest()
		{
			if (mpAppCmdRequest != null) 
			{
				// The handler sets the current command through the out parameter; with several
				// handlers the last one's value is kept.
				mpAppCmdRequest(out moAppCmdData);
			}
			if (moAppCmdData != null) 
			{
				mDoAppCmd();
			}
		}
		
		internal void mDoAppCmdProcess()
		{
			// A command is only processed when a process handler exists and the command asked for
			// it.
			AppCmdData oAppCmdData = moAppCmdData;
			if (mpAppCmdProcess != null && oAppCmdData != null && oAppCmdData.pbInProcessCall) 
			{
				mpAppCmdProcess(oAppCmdData);
				if (!oAppCmdData.pbInProcessResult) 
				{
					// The native operation is aborted before the failed result is sent, so the
					// result handler sees the command already stopped.
					Module.InstMgm_Abort();
					mDoAppCmdResult(false);
				}
			}
		}
		
		/// <summary>
		/// Marshalled as a one-byte value for native callers.
		/// </summary>
		internal static void mDoAppCmdResult([MarshalAs(UnmanagedType.U1)] Boolean bResult)
		{
			// Guards against a second result for a command that has already been reported or
			// aborted.
			AppCmdData oAppCmdData = moAppCmdData;
			if (oAppCmdData == null) 
			{
				return;
			}
			if (mpAppCmdResult != null) 
			{
				oAppCmdData.pbResult = bResult;
				mpAppCmdResult(oAppCmdData);
			}
			// Clearing the command whether or not a handler listened lets the main loop request
			// the next command.
			moAppCmdData = null;
		}
		
		internal void mAppCmdNetworkCompare()
		{
			mDoAppCmdResult(true);
		}

		#endregion Static and Internal Functions and Variables
		
		#region Events management
		private static Delegate moRemoveEvent(Delegate oEvent)
		{
			Delegate[] alDelegateList=null;

			System.Collections.IEnumerator aiEnumerator = null;
			if (oEvent!=null) 
			{
				alDelegateList		= oEvent.GetInvocationList();		//Get an Array of Delegates for original Handler
				aiEnumerator		= alDelegateList.GetEnumerator();	//Get Enumerator for the Array of Delegates
				while(aiEnumerator.MoveNext()) 
				{
					// Removing each entry of the invocation list leaves null, which the callers
					// cast back to their delegate types.
					oEvent = Delegate.Remove(oEvent, aiEnumerator.Current as Delegate);
				}
			}
			return oEvent;
		}	

		/// <summary>Un-register all callback events. </summary>
		public static void RemoveAllEvents()
		{
			mpInformation = moRemoveEvent(mpInformation) as InformationEvent;
			mpAppCmdRequest = moRemoveEvent(mpAppCmdRequest) as AppCmdRequestEvent;
			mpAppCmdProcess = moRemoveEvent(mpAppCmdProcess) as AppCmdProcessEvent;
			mpAppCmdResult = moRemoveEvent(mpAppCmdResult) as AppCmdResultEvent;
			mpDongleConnected = moRemoveEvent(mpDongleConnected) as DongleConnectedEvent;
			mpDongleDisconnected = moRemoveEvent(mpDongleDisconnected) as DongleDisconnectedEvent;
			mpTimeout = moRemoveEvent(mpTimeout) as TimeoutEvent;
		}
		#endregion Events management

		#region Timeout functions
		/// <summary>Set a timeout value (in msec).</summary>
		public static void InitTimeout(UInt32 iValue)
		{
			miTimeoutValue = iValue;
			// Deadline in ticks of the millisecond counter; InitTimeout(2000) at tick 10000
			// expires at tick 12000 or later.
			miTimeoutLimit = Module.GetTickCount() + iValue;
			mbTimeoutCheck = true;
		}

		/// <summary>Cancel the current timeout counter.</summary>
		public static void DoneTimeout()
		{
			mbTimeoutCheck = false;
		}
		#endregion Timeout functions

		#region Initialisation functions

		private int miDLLInitialize() 
		{
			int iResult=1;

			try 
			{
				iResult = Module.__crt_dll_initialize();
			}
			catch(Exception oEx) 
			{
				System.Console.WriteLine(oEx.Message);
				iResult = 0;
			} 
			return iResult;
		}

		private int miDLLTerminate() 
		{
			int iResult=1;

			try 
			{
				iResult = Module.__crt_dll_terminate();
			}
			catch(Exception oEx) 
			{
				System.Console.WriteLine(oEx.Message);
				iResult = 0;
			} 
			return iResult;
		}
		#endregion Initialisation functions

		#region Constructors / Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ZWrapper() 
		{
			// The runtime initialisation runs only once per process, however many instances are
			// constructed.
			if (!mbFirstCall) 
			{
				mbFirstCall = true;
				miDLLInitialize();
			}
		}
		#endregion Constructors / Destructor
		
		#region Public Functions

		/// <summary>
		/// Initialisation of the Z-Wave interface. This function has to call first.
		/// </summary>
		public TypeInitLibrary ZW_Init(int iPort) 
		{
			int iResult;

			// Set before the port opens so a loop started afterwards runs even if the open failed;
			// the loop then retries the connection.
			mbRunning = true;
			Module.RFSerial_Init();
			if (Module.RFSerial_GetLastError() != 0) 
			{
				iResult = (int)TypeInitLibrary.ZW_INIT_UNKNOWN;
			} 
			else 
			{
				iResult = (int)TypeInitLibrary.ZW_INIT_OK;
			}
			return (TypeInitLibrary)iResult;
		}

		/// <summary>
		/// Close all connections. 
		/// </summary>
		public void ZW_Done()
		{
			Module.RFSerial_Done();
		}

		/// <summary>
		/// This main loop call all events and read all informations. Should called every 50 ms.
		/// </summary>
		public void ZW_Main()
		{
			int iLastError;
			long iWaitShort = 5;
			long iWaitLong = 0;

			// Drops any command left from an earlier loop run before requesting new ones.
			moAppCmdData = null;
			while (mbRunning) 
			{
				Module.RFSerial_Main();
				if (iWaitLong != 0) 
				{	// Wait about communication problem
					// Each pass counts down once; with iWaitShort at 5 a reconnect is tried after
					// five passes, and a failed try restarts the count.
					iWaitLong = iWaitLong - 1;
					if (iWaitLong == 0) 
					{ 	// Wait is done, problem solved?
						Module.RFSerial_Init();
						if (Module.RFSerial_GetLastError() != 0) 
						{ 	// Wait for next try, sleep and retry for a connect
							iWaitLong = iWaitShort;						
						} 
						else 
						{ 	// Communication is in time re-established
							mSendInformation(TypeInformation.ZW_INFO_PROBLEM_COMMUNICATION_DONE);
							mDoDongleConnected();
						}
					}
					// While waiting, no commands are requested or processed and timeouts are not
					// checked.
					continue;
				}
				iLastError = Module.RFSerial_GetLastError();
				if ((iLastError != 0) || mbSoftDisconnect) 
				{	
					// Problem with connection or driver is down
					iWaitLong = iWaitShort;
					Module.RFSerial_Done();
					// A requested soft disconnect closes the link silently; only a real error
					// raises the information and disconnect events.
					if (!mbSoftDisconnect) 
					{
						mSendInformationCode(TypeInformation.ZW_INFO_PROBLEM_COMMUNICATION_INIT, iLastError);
						mDoDongleDisconnected(iLastError);
					}
					// Reset here so the soft disconnect is acted on only once; the wait count then
					// reopens the link.
					mbSoftDisconnect = false;
					Module.Sleep(500);
					continue;
				}
				
				// A new command is requested only when none is running, so only one command is
				// ever in progress at a time.
				if (moAppCmdData == null)
				{
					mDoAppCmdRequest();
				}
				if (moAppCmdData == null) 
				{	// No new command, make a sleep and nice idle
					// Idle sleep when nothing is queued keeps the loop near its 50 ms cadence
					// without busy-waiting.
					Thread.Sleep(50); // Give the system time to update Z-Wave stack
				} 
				else 
				{
					mDoAppCmdProcess();
				}
				// Checked on every active pass after processing, so a timeout may fire in the same
				// pass a command was started.
				if (mbTimeoutCheck && Module.GetTickCount() >= miTimeoutLimit) 
				{
					mDoTimeout();
				}
			}
			moAppCmdData = null;
		}

		/// <summary>
		/// Abort the current command and stop the main loop.
		/// </summary>
		public void ZW_Abort()
		{
			Module.InstMgm_Abort();
			// The loop sees the flag at the start of its next pass and then clears the current
			// command on exit.
			mbRunning = false;
		}

		/// <summary>
		/// Abort the current command.
		/// </summary>
		public void ZW_AbortCommand()
		{
			Module.InstMgm_Abort();
			// The command is dropped without a result event, unlike a failed process step, which
			// reports false.
			moAppCmdData = null;
		}

		/// <summary>
		/// Close a Z-Wave connection. Used from tool to disconnect the Z-Wave connection.
		/// </summary>
		public void ZW_SoftDisconnect()
		{
			// Only a flag; the loop closes the link on its next pass.
			mbSoftDisconnect = true;
		}
		#endregion Public Functions
		
		public byte ZW_GetDeviceType(byte byNodeID) 
		{
			return Module.InstMgm_GetDeviceType(byNodeID);
		}

	}	// END class ZWrapper
}
