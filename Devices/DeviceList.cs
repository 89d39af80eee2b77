using System;
using System.Xml;
using System.Collections;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// List of devices
	/// </summary>
	public class DeviceList : ArrayList
	{
		#region class' variables
		/// <summary>
		/// Xml nazev rootu celeho xml seznamu
		/// </summary>
		public const string csDevicesRoot = "devices";

		/// <summary>
		/// Nazev radoveho XML elementu jednoho zarizeni
		/// </summary>
		private const string csDvcRoot = "dvc";
		#endregion
		
		#region constructor
		public DeviceList(bool bRegisterByTemplate)
		{
			// Registered with After priority, so template localization runs after the earlier
			// localizers.
			if(bRegisterByTemplate)
				Localizer.gRegister(new Localizer.EventLocalizerMethod(this.gLocalizeFromTemplate), LocalizePriority.lpDependOnDependent);
		}
		#endregion
		
		#region member functions & properties

		/// <summary>
		/// Device accesor by index
		/// </summary>
		public Device this[int index]
		{
			get {return (Device)base[index];}
			set {base[index] = value;}
		}

		/// <summary>
		/// Changed flag
		/// </summary>
		public bool pbChanged
		{
			get { return fbChanged; }
			set { fbChanged = value; }
		}
		private bool fbChanged;

		public int giAddDevice(Device oDevice)
		{
			return Add(oDevice);
		}

		/// <summary>
		/// Ujisteni, ze se odebira v poradku...
		/// </summary>
		/// <param name="oDevice"></param>
		public void gRemoveDevice(Device oDevice)
		{
			// gDone runs before removal so the device can release its resources while it is still
			// in the list.
			oDevice.gDone(); // musi se urcite...
			Remove(oDevice);
		}

		/// <summary>
		/// Clear with remove...
		/// </summary>
		public void gClear()
		{
			// Always removes index 0 through gRemoveDevice, so every device gets gDone; a foreach
			// would fail when the list changes.
			while (Count>0)
				gRemoveDevice(this[0]);
		}
		#endregion

		/// <summary>
		/// Najde device podle guid
		/// </summary>
		/// <param name="sGuid"></param>
		/// <returns></returns>
		public Device goFindDeviceByGuid(string sGuid)
		{
			foreach(Device dev in this)
			{
				if(dev.psGuid==sGuid)
					return dev;
			}

			return null;
		}
		
		#region Messages and for localize
		/// <summary>
		/// Must messages due to local device problems
		/// </summary>
		public static string gsMsgDeviceTypeUnknown = "Unknown device [{0} - {1}]!";

		/// <summary>
		/// Localize election...
		/// </summary>
		public void gLocalize()
		{
			gsMsgDeviceTypeUnknown = Localizer.gsText(1000, 115, gsMsgDeviceTypeUnknown);
			gsMsgErrorLoading = Localizer.gsText(1000, 140, gsMsgErrorLoading);
			fsMsgElementNotFound = Localizer.gsText(1000, 141, fsMsgElementNotFound);
			fsMsgUnknownClass = Localizer.gsText(1000, 148, fsMsgUnknownClass);
			fsMsgDeviceTypeAlreadyExists = Localizer.gsText(1000, 149, fsMsgDeviceTypeAlreadyExists);

			foreach(Device dev in this)
			{
				dev.gLocalize();
			}
		}

		/// <summary>
		/// Proveri, jestli je v nearu aspon jeden WWW server, pokud ne, povoli skupinu IO ADDRESS pro CONNECT
		/// </summary>
		/// <returns></returns>
		public bool gbWWWServerExists()
		{
			foreach(Device dev in this)
			{
				if(dev.pbWWWServer)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Must localize...
		/// </summary>
		public void gLocalizeFromTemplate()
		{
			foreach(Device dev in this)
			{
				dev.gLocalizeFromTemplate();
			}
		}
		#endregion


		#region Create by DVC XML
		// messages..
		/// <summary>
		/// Message - element not found
		/// </summary>
		private static string fsMsgElementNotFound = "Element [{0}] not found, current parent node [{1}].";

		/// <summary>
		/// Chybove hlaseni od unkonwn className...
		/// </summary>
		private static string fsMsgUnknownClass="Unknown class [{0}]";

		/// <summary>
		/// Chyba pri loadingu DVC souboru
		/// </summary>
		public static string gsMsgErrorLoading="Error loading DVC file [{0}].\r\n{1}\r\nDevice will not be available.";

		/// <summary>
		/// Already exists device with this type string...
		/// </summary>
		private static string fsMsgDeviceTypeAlreadyExists = "Device type [{0}] already exists.";

		/// <summary>
		/// Create device and assign it to DEVICE list
		/// </summary>
		/// <param name="oXml">XML doc in mem</param>
		/// <param name="sFileName">Name of DVC file</param>
		/// <param name="sErrors">String to be filled with error messages</param>
		/// <returns></returns>
		public Device goCreateByDVC(System.Xml.XmlDocument oXml, string sFileName, ref string sErrors)
		{
			if(oXml == null)
				return null;

			string sDeviceClass = null, sDeviceType = null, sDeviceDLL = null;
			XmlNode oDevice = null;
			System.Version oSourceDeviceVersion = null;

			try
			{
				// The first block only reads the type, class and library; any failure here is
				// reported against the file and yields null.
				if (oXml.DocumentElement.Name != csDvcRoot)		// kontrola root elementu
					throw new Exception(string.Format(fsMsgElementNotFound, csDvcRoot, "/"));

				oSourceDeviceVersion = Quabemex.Lib.goGetVersion(oXml.DocumentElement);
				
				// device (VEP)
				oDevice = oXml.DocumentElement["device"];
				if (oDevice == null)
					throw new Exception(string.Format(fsMsgElementNotFound, "device", "/"));

				// type
				sDeviceType = Quabemex.Lib.gsXmlNodeAttr(oDevice, "type", "value");
				if (sDeviceType == null)
					throw new Exception(string.Format(fsMsgElementNotFound, "type", oDevice.Name));

				// driver
				XmlNode oDriverNode = oDevice["driver"];
				if (oDriverNode != null)
				{
					sDeviceClass = Quabemex.Lib.gsXmlAttr(oDriverNode, "class");
					sDeviceDLL = Quabemex.Lib.gsXmlAttr(oDriverNode, "library");
				}
			} 
			catch(Exception e)
			{
				sErrors+=string.Format(DeviceList.gsMsgErrorLoading, sFileName, e.Message+e.InnerException);
				return null;
			}
		
			try
			{
				
				// check, jestli neni device registrovany..
				if(DeviceDefs.goDeviceByTypeString(sDeviceType)!=null)
					throw new Exception(string.Format(fsMsgDeviceTypeAlreadyExists, sDeviceType));

				// vytvoreni device
				System.Type typeofClass;

				Device oCreatedDevice = null;
				// With no driver class the application's default device is created; a class with
				// no library is resolved by Type.GetType.
				if(sDeviceClass == null)
					oCreatedDevice = CApplication.poApp.poDeviceHandler.goCreateDevice();
				else
					if (sDeviceDLL == null)
					{
						typeofClass = System.Type.GetType(sDeviceClass);
						// A class that is not found or does not derive from Device is reported as
						// unknown instead of failing on the cast.
						if (typeofClass == null || !typeof(Device).IsAssignableFrom(typeofClass))
							throw new Exception(String.Format(fsMsgUnknownClass, sDeviceClass));

						oCreatedDevice = (Device)Activator.CreateInstance(typeofClass);
					}
					else
					{
						// The library path is resolved under the bin folder first, and a path
						// outside it throws before the assembly is loaded.
						string sAssemblyLocation = msGetLibraryLocation(sDeviceDLL);

						Assembly oAssembly = Assembly.LoadFrom(sAssemblyLocation);
						typeofClass = oAssembly.GetType(sDeviceClass);

						if (typeofClass == null || !typeof(Device).IsAssignableFrom(typeofClass))
							throw new Exception(String.Format(fsMsgUnknownClass, sDeviceClass));

						oCreatedDevice = (Device)Activator.CreateInstance(typeofClass);
					}

				if (oCreatedDevice == null)
					return null;

				// Device init
				oCreatedDevice.gInit(true);

				// Register parameters
				oCreatedDevice.gRegisterParameter();

				// Set device from xml
				oCreatedDevice.gLoadFromDvcXml(oXml, oSourceDeviceVersion);
				
				CApplication.poApp.poDeviceHandler.gAddDVC(oCreatedDevice.psDvcXmlString);							
				return oCreatedDevice;
			}
			catch(Exception e)
			{
				sErrors+=string.Format(DeviceList.gsMsgErrorLoading, sFileName, e.Message+e.InnerException);
				// Device exceptions carry messages meant for the user; other exceptions also get a
				// stack trace added.
				if (!(e is ExceptionDevice))	// if not device exception, show call back trace...
					sErrors += "\r\nCallstack:\r\n" + new StackTrace(e).ToString();
					
				return null;
			}
		}

		/// <summary>
		/// Full path of driver library, which must lie inside the bin folder
		/// </summary>
		/// <param name="sLibrary"></param>
		/// <returns></returns>
		private static string msGetLibraryLocation(string sLibrary)
		{
			string sBinPath = CInstallationDir.psBinPath;
			// The base is normalized to a full path ending in a separator, so a sibling folder
			// whose name starts the same way cannot pass the prefix check.
			string sBase = System.IO.Path.GetFullPath(string.IsNullOrEmpty(sBinPath) ? "." : sBinPath);
			if (!sBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				sBase += System.IO.Path.DirectorySeparatorChar;

			// GetFullPath resolves any .. segments before the prefix check; the comparison ignores
			// case, as Windows paths do.
			string sLocation = System.IO.Path.GetFullPath(sBinPath + sLibrary);
			if (!sLocation.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
				throw new Exception(String.Format("Library [{0}] is not located in [{1}].", sLibrary, sBase));

			return sLocation;
		}
		#endregion

		#region Save to project xml
		/// <summary>
		/// Ulozi kolekci zarizeni do projektu
		/// </summary>
		/// <param name="oRootNode"></param>
		public void gSaveToProjectXml(XmlNode oRootNode)
		{
			foreach(Device oDev in this)
			{
				oDev.gSaveToProjectXml(oRootNode);
			}
		}

		/// <summary>
		/// Create unknown device
		/// </summary>
		/// <returns></returns>
		public static Device goCreateUnknownDevice()
		{
			Device oCreatedDevice = CApplication.poApp.poDeviceHandler.goCreateDevice();
			oCreatedDevice.gInit(false);
			oCreatedDevice.pbUnknownDevice=true;
			return oCreatedDevice;
		}

		/// <summary>
		/// Virtual generator for error message unknown device...
		/// </summary>
		/// <param name="sDeviceType"></param>
		/// <param name="sName"></param>
		/// <returns></returns>
		public string gsGetUnknownDeviceMsg(string sDeviceType, string sName)
		{
			return string.Format(DeviceList.gsMsgDeviceTypeUnknown, sDeviceType, sName)+"\r\n";
		}

		/// <summary>
		/// Load list of devices from project XML
		/// </summary>
		/// <param name="oNode"></param>
		/// <param name="oConversionList"></param>
		/// <param name="sErrors"></param>
		public void gLoadFromProjectXml(XmlNode oNode, ArrayList oConversionList, ref string sErrors, System.Version oVersion)
		{
			// The list is cleared without gDone, so devices still in it are dropped without being
			// finished.
			Clear();	// pokud skript neprisel na konec....
			foreach(XmlNode oChildNode in oNode.ChildNodes)
			{
				string sName = Quabemex.Lib.gsNullStrToStr(Quabemex.Lib.gsXmlAttr(oChildNode,"name"));
				// Throws NullReferenceException when a child node has no type attribute.
				string sDeviceType = oChildNode.Attributes["type"].Value;
				Device oDeviceProto = DeviceDefs.goDeviceByTypeString(sDeviceType);

				#region Conversion
				Device oOldDevice = null;
				IDeviceConvertor oDevConversion = null;

				// conversion...
				if(oDeviceProto==null)
				{
					oDevConversion = DeviceDefs.goFindDeviceConvertor(sDeviceType);
					if(oDevConversion != null)	// can be removed...
					{
						oDeviceProto = oDevConversion.goGetNewPrototype(sDeviceType);
						oOldDevice = oDevConversion.goGetOldDevice(sDeviceType);
					}

					// only for unknown devices
					if(oDeviceProto == null || oOldDevice == null)
					{
						string sIgnored = Quabemex.Lib.gsXmlAttr(oChildNode,"ignore");
						if (sIgnored != "1")
							sErrors+=gsGetUnknownDeviceMsg(sDeviceType, sName);
						oDeviceProto = null;
					}
				}
				#endregion

				#region Creation
				/////////////////////// create device
				Device oDevice = null;
				if(oDeviceProto == null)
					oDevice = goCreateUnknownDevice();
				else
				{
					// A new instance of the prototype's runtime type gets its definition by assign
					// before the project data is loaded over it.
					oDevice = (Device)Activator.CreateInstance(oDeviceProto.GetType());
					oDevice.gInit(false);
					
					// assign prototype...
					oDevice.gAssign(oDeviceProto, false);

					// conversion
					if(oDevConversion != null)
					{
						CDeviceConvertionInfo oInfo = new CDeviceConvertionInfo();
						oInfo.poNewDevice = oDevice;
						oInfo.poDeviceConvertor = oDevConversion;
						oInfo.poOldDevice = oOldDevice;
						// The same project node is loaded into the old device and into an
						// unknown-device stand-by, so a later conversion can fall back on either.
						oInfo.poOldDevice.gLoadFromProjectXml(oChildNode);	// tady se nacita...
						oInfo.poUnknownDevice = goCreateUnknownDevice();
						oInfo.poUnknownDevice.gLoadFromProjectXml(oChildNode);
						oInfo.poUnknownDevice.psDeviceType = sDeviceType;
						oInfo.poUnknownDevice.psDeviceName = sDeviceType;
						oInfo.poUnknownDevice.psName = sName;
						oConversionList.Add(oInfo);
					}

					// no unknown flag...
					oDevice.pbUnknownDevice = false;
				}

				// load from XML - first name etc..
				oDevice.gLoadFromProjectXml(oChildNode);
				
				// ensure name for unknown device
				if(oDeviceProto == null)
				{
					oDevice.psDeviceType = sDeviceType;
					oDevice.psDeviceName = sDeviceType;
					oDevice.psName = sName;
				}

				// add to list, later must see if conversion has to be done...
				this.giAddDevice(oDevice);
				#endregion
			}

		}
		#endregion

		#region check
		/// <summary>
		/// Check name of device...
		/// </summary>
		/// <param name="sName"></param>
		/// <param name="oEditDevice"></param>
		/// <returns></returns>
		public bool gbIsDeviceNameUnique(string sName, Device oEditDevice)
		{
			// Comparison ignores case through ToLower; the edited device is skipped, so keeping
			// its own name is allowed.
			sName = sName.ToLower();
			foreach(Device oDev in this)
			{
				if(oEditDevice == oDev)
					continue;

				if(oDev.psName.ToLower()==sName)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Device part name check for uniqueness
		/// </summary>
		/// <param name="sName"></param>
		/// <param name="oPart"></param>
		/// <returns></returns>
		public bool gbIsDevicePartNameUnique(string sName, DevicePart oPart)
		{
			sName = sName.ToLower();

			foreach (Device oDev in this)
			{
				foreach (DevicePart oDevPart in oDev.poDeviceParts.poPartsList)
				{
					// Only module parts that have module data take part; other parts may share
					// names.
					if (!oDevPart.gbIsModule())				// only change for PART MODULES
						continue;
					if (oDevPart.poModuleData == null)		// only those which have module data
						continue;
					if (oDevPart == oPart)					// skip self
						continue;
					if (oDevPart.psName.ToLower() == sName)	// compare name in lower cases
						return false;
				}
			}

			return true;
		}
		#endregion

		/// <summary>
		/// Finds device my system and adress
		/// </summary>
		/// <param name="sSystem"></param>
		/// <param name="sAddress"></param>
		/// <returns></returns>
		public Device goDeviceByAddress(string sSystem, string sAddress)
		{
			foreach (Device oDev in this)
			{
				if (oDev.psDeviceSystem == sSystem && oDev.psDeviceAddress == sAddress)
					return oDev;
			}
			return null;
		}

		/// <summary>
		/// Get max programmation order for project
		/// </summary>
		/// <returns></returns>
		public int giGetMaxProgramOrder()
		{
			// Starts at zero, so an empty list or one with only non-positive orders returns 0.
			int iMax = 0;
			foreach (Device oDev in this)
				if (oDev.piProgramOrder > iMax)
					iMax = oDev.piProgramOrder;

			return iMax;

		}
	}
}
