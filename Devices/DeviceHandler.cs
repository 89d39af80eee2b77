/*
 * Provides the base pieces for device-system handlers. MeasureData is a value record of one
 * measurement request. CHandlerData carries settings from the controller. CDeviceHandler is the
 * abstract base that each handler derives from: most operations are virtual hooks with do-nothing
 * or "true" defaults, public delegate fields let callers receive events, and protected fields hold
 * connection, mode and activity state. gbLoadFromXml reads the handler's .hnr document (system
 * key, action icons, languages) before calling the derived section loader, and gLocalize later
 * uses the stored languages node. CDeviceInfo is a base for per-device extra data with empty load
 * and save hooks.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Briritor.Data;
using System.Xml;

namespace Devices {
	public struct MeasureData {
		public int	iTrace;
		public int	iTraceFrom;
		public int	iTraceInto;
		public int	iSectorFrom;
		public int	iSectorInto;
		public int	iTestFrameCount;
		public int	iTestFrameCountSuccess;
		public int	iStepCount;
		public int	iFirstPowerLevel;

		/// <summary>
		/// The struct holds only ints, so this boxed copy is the same as a plain assignment.
		/// </summary>
		public MeasureData gClone() { return (MeasureData)this.MemberwiseClone(); }

		/// <summary>
		/// Only the sectors are swapped; the trace fields stay as they are. Example: sector from 2
		/// into 5 becomes from 5 into 2.
		/// </summary>
		public void gSwapDirection() {
			int iSwapVar = this.iSectorFrom;
			this.iSectorFrom = this.iSectorInto;
			this.iSectorInto = iSwapVar;
		}

	}

	public class CHandlerData {
		public string psNetwork;
		public bool pbAutoLock;
		public bool pbRoutingTable;
		public bool pbSelection;
	}

	public abstract class CDeviceHandler : IDisposable {		
		public enum HandlerInfoType {hitInfo, hitError, hitWarning};
		public enum HandlerNotificationType {hntShow, hntHide};
		/// <summary>
		/// Callback signatures that use out parameters let the receiver cancel or supply data, such
		/// as the found device or the next measurement request.
		/// </summary>
		public delegate void EventHandlerFound(string sDevice, out bool bCancel, out Device oDevice);
		public delegate void EventHandlerInformation(string sInformation, HandlerInfoType hit);
		public delegate void EventHandlerRoutingTable(bool[][] abRoutingTable);
		public delegate void EventHandlerMeasureRequest(out MeasureData rMeasure, out bool bCancel);
		public delegate void EventHandlerMeasureResult(MeasureData rMeasure, int iResult);
		public delegate void EventHandlerConnected(bool bConnected, string sInformation);
		public delegate void EventHandlerNotification(HandlerNotificationType eType, string sNotification);
		public delegate void EventHandlerIdle();
		public delegate void EventHandlerTimeEstimation(string sTime); 
		public delegate void EventHandlerPercentEstimation(int iPercent);
		public delegate void EventHandlerAbortControl(bool bEnabled);

		protected CHandlerData moHandlerData;		//handler data used from controller

		/// <summary>
		/// Each callback is a single public delegate field and stays null until a caller assigns
		/// it.
		/// </summary>
		public EventHandlerFound				pevFound;
		public EventHandlerInformation		pevInformation;
		public EventHandlerRoutingTable		pevRoutingTable;
		public EventHandlerMeasureRequest	pevMeasureRequest;
		public EventHandlerMeasureResult pevMeasureResult;
		public EventHandlerConnected			pevConnected;
		public EventHandlerNotification		pevNotification;
		public EventHandlerIdle					pevIdle;
		public EventHandlerTimeEstimation	pevTimeEstimation;
		public EventHandlerPercentEstimation pevPercentEstimation;
		public EventHandlerAbortControl		pevAbortControl;

		protected bool fbConnected = false;
		protected HandlerMode feMode = HandlerMode.hmNone;
		protected bool fbResult;
		/// <summary>
		/// Stays at MinValue until the first connect records the time.
		/// </summary>
		protected System.DateTime fdtLastActivity = DateTime.MinValue;
		protected string fsConfigurationFile;
    private bool fbBusy;
		protected string fsSystem;
		protected CLocalizerEx foLocalizerEx;
		private XmlNode foLanguages;
		private SortedList foActionIcons = new SortedList();

		//constructor
		public CDeviceHandler() {
			moHandlerData = new CHandlerData();
		}

		public virtual bool gbInit() { return true; }

		public virtual bool pbFailed { get { return false; } }

		/// <summary>
		/// Derived handlers that override this must set fdtLastActivity themselves if they skip the
		/// base call.
		/// </summary>
		public virtual bool gbConnect() { 
			fdtLastActivity = DateTime.Now;
      return true; 
    }

		public virtual bool gbDisconnect() { 
			return true; 
		}

		public virtual void gClear() {
		}

		public CHandlerData poHandlerData { get { return moHandlerData; } }

		public HandlerMode peMode { get { return feMode; } set { feMode = value; } }

		public string psConfigurationFile {
			get{ return fsConfigurationFile; }
			set { fsConfigurationFile = value; }
		}

    public bool pbBusy { get{ return fbBusy; } set { fbBusy = value; } }

		public bool pbResult { get { return fbResult; } }

		public bool pbConnected { get { return fbConnected; } set { fbConnected = value; } }

		public System.DateTime pdtLastActivity { get { return fdtLastActivity; } }

		public virtual void gDone() { }

		public virtual void gScan() { }

		public virtual void gRediscovery() { }

		public virtual void gProcessConfiguration(string sConfiguration) { }

		public virtual void gMeasureRoutingTable(bool bRoutingTable) { }

		public virtual void gMeasure() { }

		public virtual void gMeasureDC(int iDCDevice, int[] aiACDevices, MeasureData rData, ref int[] aiSignals, ref int iProcessed) { }

		public virtual void gUpdate() { }

		public virtual void gAddDVC(string sDVC) { }

		public virtual void gInitFounded(Device oDevice) { }

		public virtual void gAddDevice(Device oDevice) {}

		/// <summary>
		/// The base delete only reports failure through pbResult.
		/// </summary>
		public virtual void gDelete() { fbResult = false; }

		public virtual void gAddLink(string sSrcDevGuid, string sSrcPartId, string sDstDevGuid, string sDstPartId, string sFunctionId) { }

		public virtual void gSecurity(bool bLock) { }

		public virtual bool gbAbortAllowed() { return true; }

		public virtual void gAbort() { }

		public abstract Device goCreateDevice();

		/// <summary>
		/// The handler's key and the name of its section in a project's handlers element.
		/// </summary>
		public string psSystem { get { return fsSystem; } }

		public CLocalizerEx poLocalizerEx { get { return foLocalizerEx; } }

		public void gSetLocalizerEx(CLocalizerEx oLocalizerEx) { foLocalizerEx = oLocalizerEx; }

		public virtual bool pbSimulatorSupport { get { return false; } }

		/// <summary>
		/// Together with pbSimulatorSupport this defaults to "no simulator"; derived handlers
		/// override both.
		/// </summary>
		public virtual CDeviceHandler goCreateSimulator() { return null; }

		/// <summary>
		/// Reads the handler element of a .hnr document: the system, the icons of the actions (from
		/// the handler's assembly), and the handler's own section through mLoadHandlerSection.
		/// </summary>
		public virtual bool gbLoadFromXml(Assembly oAssembly, XmlDocument oDoc) {
			// Attributes are read from the handler element and the languages node is kept for
			// gLocalize. Each action's icon is built from a manifest resource stream of the given
			// assembly.
			XmlNode oHandler = oDoc.DocumentElement["handler"];
			fsSystem = Quabemex.Lib.gsXmlNodeAttr(oHandler, "system", "value");
			foLanguages = oDoc.DocumentElement["languages"];
			// Assigning through the SortedList indexer means a repeated action id keeps the last
			// icon.
			foreach (XmlNode oNode in oHandler.SelectNodes("actions/action"))
				foActionIcons[Quabemex.Lib.gsXmlAttr(oNode, "id")] = new Icon(oAssembly.GetManifestResourceStream(Quabemex.Lib.gsXmlAttr(oNode, "icon")));
			// The derived hook runs after the common fields are set, so it can rely on fsSystem.
			mLoadHandlerSection(oHandler);
			return true;
		}

		protected virtual void mLoadHandlerSection(XmlNode oHandlerSection) { }

		/// <summary>
		/// The icon of an action that the .hnr lists, or null.
		/// </summary>
		public Icon goGetHandlerActionIcon(string sAction) { return (Icon)foActionIcons[sAction]; }

		/// <summary>
		/// Applies the .hnr's translations for the actual language, then the handler's own texts.
		/// </summary>
		public void gLocalize() {
			// The translation step is skipped when no localizer has been set, but mLocalize always
			// runs.
			if (foLocalizerEx != null) foLocalizerEx.gLocalize(foLanguages, Localizer.psActualLanguage);
			mLocalize();
		}

		protected virtual void mLocalize() { }

		public virtual bool gbAddOnProject(EnumAddOnOps eOps, object[] oParams) { return true; }

		public virtual bool gbAddOnOption(EnumAddOnOps eOps, object[] oParams) { return true; }

		public virtual bool gbCheckProjectOverwrite(XmlNode oDocumentElement, string sFile) { return true; }

		public virtual void gGenerateDemo() { }

		public virtual bool gbResetLayouts() { return true; }

		public virtual bool gbUpdateSelection(string sMode, object oSelected) { return true; }

		public virtual bool gbActivateMode(string sMode, bool bShow) { return true; }

		public virtual bool gbDoAction(string sAction) { return true; }

		public virtual void gLoadFromProject(XmlNode oProjectNode, XmlNode oHandlerNode, Version oVersion) { }

		public virtual void gSaveIntoProject(XmlNode oHandlerNode) { }

    public void Dispose() {
    }

		#region Send XML helpers

		/// <summary>
		/// Format template for one device element. Placeholders 0 to 6 fill attribute values, and 7
		/// is appended as raw inner XML after them.
		/// </summary>
		protected const string csDeviceXml = "<device><type value=\"{0}\" /><system value =\"{1}\" /><address value=\"{2}\" /><network value=\"{3}\" /><power value=\"{4}\" /><flags value=\"{5}\" /><deleteterm value=\"{6}\" />{7}</device>";

		#endregion
	}

	/// <summary>
	/// Base for per-device extra information. The load and save hooks do nothing, and poProperty
	/// returns null for every name until overridden.
	/// </summary>
	public class CDeviceInfo {
		/// <summary>
		/// Name of the property that tells whether a battery device works as a slave.
		/// </summary>
		public const string csPropIsSlave = "IsSlave";

		protected Device foDevice;
		private System.Collections.ArrayList foProperties;
		
		public System.Collections.ArrayList poProperties;

		public CDeviceInfo(Device oDevice){
			foDevice = oDevice;
			foProperties = new System.Collections.ArrayList();
		}

		public virtual void gSaveToXml(XmlNode oDeviceInfoNode) { }

		public virtual void gLoadFromXml(XmlNode oDeviceInfoNode) { }
		
		public virtual object poProperty(string sName) { return null; }		
	}

}
