/*
 * Holds ZWV-wide settings: compile-time defaults as cb constants, a lazily created shared instance
 * holding the per-user options, a static device-handler slot, and static shortcuts to application
 * and diagnostic objects. Options live in a Desktop under the "options" section. gLoadDesktop
 * reads them with the cb constants as defaults, and two save methods each write a different
 * subset. The network id is instead kept in the project XML through gLoadFromProject and
 * gSaveIntoProject. The static poDeviceHandler supplies the system that CZWVMethods filters
 * devices by.
 */
using Devices;
using Briritor.Data;
using Quabemex;
using ZWrapperLib;
using System.Xml;

namespace ZWV
{
	#region CZWVGlobals
	public class CZWVGlobals
	{
		public const bool cbGeneralAllowFunctionChangeInLink = false;
		public const bool cbGeneralStepByStepScan = true;
		public const bool cbGeneralCreateParamLog = false;
		public const bool cbGeneralAutoRediscovery = true;
		public const bool cbGeneralDisplayFunctionsInPartEdt = false;
		
		public const bool cbGeneralExpandTreeAfterProjectOpen = true;
		public const bool cbGeneralShowDeviceTooltip = false;					
		public const bool cbGeneralStartMaximized = true;
		public const bool cbGeneralAutoDeviceLock = true;
		
		#region singleton
		/// <summary>
		/// Created on the first read of poInstance and reused afterwards.
		/// </summary>
		private static CZWVGlobals foInstance = null;
		public static CZWVGlobals poInstance
		{
			get
			{
				if (foInstance == null) foInstance = new CZWVGlobals();
				return foInstance;
			}
		}
		/// <summary>
		/// Stays null until assigned; CZWVMethods reads its psSystem during every list fill.
		/// </summary>
		private static CZWaveCommonHandler foDeviceHandler = null;
		#endregion //singleton
		public static CZWaveCommonHandler poDeviceHandler
		{
			get	{	return foDeviceHandler;	}
			set	{	foDeviceHandler = value;}
		}
		#region Members
		/// <summary>
		/// Initial values equal the matching cb constants, so an instance that has never loaded a
		/// Desktop already holds the defaults.
		/// </summary>
		private bool fbStepByStepScan = true;
		private bool fbCreateParamLog = false;
		private bool fbAutoRediscovery = true;
		
		private bool fbDisplayFunctionsInPartEdt = false;
		private Devices.Diagnostic.DiagnosticOptions foDiagnosticOptions = null;

		private bool fbAutoLockDevice = true;
		#endregion //Members
		/// <summary>
		/// Creating the diagnostic options here keeps poDiagnosticOptions non-null for the save and
		/// load methods.
		/// </summary>
		public CZWVGlobals()
		{
			foDiagnosticOptions = new Devices.Diagnostic.DiagnosticOptions();			
		}
		#region Props
			private bool fbConnected = false;
			private string fsNetworkId = null;

			public string psNetworkId
			{
				get { return fsNetworkId; }
				set { fsNetworkId = value; }
			}


		
			public bool pbXConnected
			{
				get { return fbConnected; }
				set { fbConnected = value; }
			}

			public bool pbAutoLockDevice
			{
				get { return fbAutoLockDevice; }
				set { fbAutoLockDevice = value; }
			}


			public bool pbAutoRediscovery
		{
			get { return fbAutoRediscovery ; }
			set { fbAutoRediscovery = value; }
		}
		
		public bool pbStepByStepScan
		{
			get { return fbStepByStepScan ; }
			set { fbStepByStepScan = value; }
		}
		
		public bool pbCreateParamLog
		{
			get { return fbCreateParamLog; }
			set { fbCreateParamLog = value; }
		}
		
		
		public bool pbDisplayFunctionsInPartEdt
		{
			get { return fbDisplayFunctionsInPartEdt ; }
			set { fbDisplayFunctionsInPartEdt = value; }
		}
		public Devices.Diagnostic.DiagnosticOptions poDiagnosticOptions
		{
			get
			{
				return foDiagnosticOptions;
			}
		}
		#endregion //Props
		#region Methods
		
		#region Desktop Adv
		private const string csSectionOptions = "options";
		private const string csKeyStepByStepScan = "stepbystepscan";
		private const string csKeyAutoRediscovery = "autorediscovery";
		private const string csKeyDisplayFunctionsInPartEdt = "displayfunctionsinpartedt";
		/// <summary>
		/// Writes step-by-step scan, auto-rediscovery and function display, then the diagnostic
		/// options' own Adv settings; auto-lock and param-log are not written here.
		/// </summary>
		public void gSaveDesktopAdv(Desktop oDesktop)
		{
			oDesktop.gWriteBoolean(csSectionOptions, csKeyStepByStepScan, fbStepByStepScan);
			oDesktop.gWriteBoolean(csSectionOptions, csKeyAutoRediscovery, fbAutoRediscovery);
			oDesktop.gWriteBoolean(csSectionOptions, csKeyDisplayFunctionsInPartEdt, fbDisplayFunctionsInPartEdt);
			poDiagnosticOptions.gSaveDesktopAdv(oDesktop);
		}
		/// <summary>
		/// Each read passes the matching cb constant as the fallback value. fbCreateParamLog is
		/// neither loaded nor saved by these methods.
		/// </summary>
		public void gLoadDesktop(Desktop oDesktop)
		{
			fbStepByStepScan = oDesktop.gbReadBoolean(csSectionOptions, csKeyStepByStepScan, cbGeneralStepByStepScan);
			fbAutoRediscovery = oDesktop.gbReadBoolean(csSectionOptions, csKeyAutoRediscovery, cbGeneralAutoRediscovery);
			fbDisplayFunctionsInPartEdt = oDesktop.gbReadBoolean(csSectionOptions, csKeyDisplayFunctionsInPartEdt, cbGeneralDisplayFunctionsInPartEdt);
			// The auto-lock key is written only by gSaveDesktop, so a round trip of every option
			// needs both save methods.
			fbAutoLockDevice = oDesktop.gbReadBoolean(csSectionOptions, csAutoLockDevice, cbGeneralAutoDeviceLock);
			foDiagnosticOptions.gLoadDesktop(oDesktop);
		}
		#endregion //Desktop Adv

		#region disconnect

		private const string csDisconnectTime = "disconnecttime";
		private const string csDisconnectAutomatically = "autodisconnect";
		private const string csRepeatDisconnectTime = "repeatdisconnecttime";
		#region Repeat reconnection
		private const string csRepeatDisconnectByTime = "repeatdisconnectbytime";
		private const string csRepeatDisconnectPercent = "repeatdisconnectpercent";
		private const string csRepeatDisconnectByPercent = "repeatdisconnectbypercent";
		#endregion //Repeat reconnection		
		
		#endregion //disconnect		
		#region autolock
		private const string csAutoLockDevice = "autolockdevice";
		#endregion //autolock
		
		private const string csAdvancedOptionVisible = "advanced";
		/// <summary>
		///  Saves current settings into the Desktop but without the network connection related settings (stepbystep scan ..)
		/// </summary>
		public void gSaveDesktop(Desktop oDesktop)
		{
			// Uses the diagnostic options' gSaveDesktop, not gSaveDesktopAdv, so each save method
			// writes its own diagnostic subset.
			foDiagnosticOptions.gSaveDesktop(oDesktop);
			oDesktop.gWriteBoolean(csSectionOptions, csAutoLockDevice, fbAutoLockDevice);
		}
		#endregion //Methods
		#region gets
		/// <summary>
		/// These getters hold no state and read through CApplication.poApp on every call, so they
		/// always reflect the current application objects.
		/// </summary>
		public static Desktop poActiveDesktop
		{
			get { return CApplication.poApp.poActiveDesktop; }
		}

		public static System.Windows.Forms.IWin32Window poDialogOwner
		{
			get { return CApplication.poApp.poDialogOwner; }
		}

		public static LinkControler poLinkControler
		{
			get { return CApplication.poApp.poLinkControler; }
		}

		public static DiagDevices poDiagDevices
		{
			get { return Devices.Diagnostic.DiagnosticData.poDiagDevices; }
		}

		public static Devices.Diagnostic.DiagMatrix poDiagMatrix
		{
			get { return Devices.Diagnostic.DiagnosticData.poDiagMatrix; }
		}
		#endregion //gets

		#region Project load and save
		public const string csProjNetworkNode = "network";

		public const string csProjectElement = "zwvdata";
		/// <summary>
		/// A null node returns at once and leaves psNetworkId unchanged. Otherwise the network id
		/// is taken from the "network" attribute of the first "zwvdata" child.
		/// </summary>
		public void gLoadFromProject(XmlNode oNode) 
		{
			if (oNode == null) return;
			XmlNode oNetworkNode = oNode[csProjectElement];
			psNetworkId = Lib.gsXmlAttr(oNetworkNode, csProjNetworkNode); 			
			
		}
		
		/// <summary>
		/// Appends a new zwvdata element on every call. Saving twice into the same node gives two
		/// elements, and gLoadFromProject reads only the first.
		/// </summary>
		public void gSaveIntoProject(XmlNode oNode) 
		{
			XmlNode oDataNode = Lib.goAppendNewElement(oNode, csProjectElement);
			Lib.gSetNodeAttr(oDataNode, csProjNetworkNode, psNetworkId);
		}
		#endregion //Project load and save
		/// <summary>
		/// Clears only the shared diagnostic matrix and device data; options and the network id
		/// keep their values.
		/// </summary>
		public void gReset() 
		{
			poDiagMatrix.gClear();
			poDiagDevices.gClear();
		}
	}
	#endregion //CZWVGlobals

	#region AutoDisconnectReason
	/// <summary>
	/// Names the two causes an automatic disconnect can report: low battery or inactivity.
	/// </summary>
	public enum AutoDisconnectReason
	{
		adrLowBattery,
		adrInactivity
	}
	#endregion //AutoDisconnectReason
}//namespace
