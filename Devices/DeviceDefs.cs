/*
 * Keeps one shared table of device prototypes built from .dvc files, plus a table of convertors
 * keyed by device type. gLoad scans a folder. For each .dvc file it reads either a zipped cache or
 * the preprocessed XML, then builds a prototype through the shared DeviceList and registers it.
 * After a fresh parse it writes the cache. Once every file has been tried, each prototype in the
 * list is told that all prototypes are registered. Lookups walk the same list, and the static
 * constructor hooks gLocalize into the localizer.
 */
using System;
using System.IO;
using Briritor.Data;
using System.Collections;

namespace Devices {
	public class CDeviceConvertionInfo {
		public Device	 				poNewDevice;
		public Device					poOldDevice;
		public IDeviceConvertor	poDeviceConvertor;
		public Device					poUnknownDevice;
		public object					poTag;
	}

	public class DeviceDefs {
    private static DeviceList foList = new DeviceList(false);
		/// <summary>
		/// SortedList.Add throws ArgumentException for a device type that is already registered.
		/// The indexer lookup returns null for an unknown type.
		/// </summary>
		private static SortedList foDeviceConvertor = new SortedList();
    
		static DeviceDefs() {
			Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(gLocalize), LocalizePriority.lpDependOnIndependent);
		}

		public static void gAddDeviceConvertor(string sDeviceType, IDeviceConvertor oDeviceConvertor) {
			foDeviceConvertor.Add(sDeviceType,oDeviceConvertor);
		}

		public static IDeviceConvertor goFindDeviceConvertor(string sDeviceType) {
			return (IDeviceConvertor)foDeviceConvertor[sDeviceType];
		}

		public static void gLoad(string sText, IUpdateStartupInfo oOutput, string sPathDVC, ref string sErrors) {
			string sFiletype;
			string sExtension;
			sFiletype = @"*.dvc";
			sExtension = @".dvc";
			if(!Directory.Exists(sPathDVC)) return;
			string[] sFiles = Directory.GetFiles(sPathDVC, sFiletype);
			int iCounter=1;
			foreach(string sFile in sFiles) {

				// The "*.dvc" search pattern can also match longer extensions such as ".dvcx", so
				// this exact, case-insensitive check skips them.
				if(Path.GetExtension(sFile).ToLower()!=sExtension) continue;

				try {
					string sCacheFile = sFile + ".cache";
					string sLoadText = sText + " (" + iCounter + "/" + sFiles.Length + "): " + Path.GetFileName(sFile) + " ";

					// The cache is used only when it is strictly newer than the .dvc file, so
					// editing the .dvc makes the next load parse it again.
					bool bUseCache = System.IO.File.Exists(sFile) && System.IO.File.Exists(sCacheFile) && (System.IO.File.GetLastWriteTime(sCacheFile) > System.IO.File.GetLastWriteTime(sFile));

					System.Xml.XmlDocument oTargetObj = null;

					Device oDevice = null;
					try {						
							
						oOutput.gUpdateStartUpInfo(sLoadText + ".");
						
						if(bUseCache) {
							oTargetObj = new System.Xml.XmlDocument();
							
							oTargetObj.LoadXml(Briritor.Data.ZipHandler.gsLoadZipFile(sCacheFile));
						}
						else oTargetObj = CXMLPreprocessor.goGetXml(sFile, CInstallationDir.psExePath + "PRJ\\", false);

						oOutput.gUpdateStartUpInfo(sLoadText + "..");

						// A null result is not an error here: the device is then neither
						// registered nor cached.
						oDevice = foList.goCreateByDVC(oTargetObj, sFile, ref sErrors);
					}
					catch {
						// A broken cache falls back to parsing the .dvc file, which then rewrites
						// the cache. A failed parse of the real file is rethrown and
						// reported below.
						if(bUseCache) {
							bUseCache = false;
							oTargetObj = CXMLPreprocessor.goGetXml(sFile, CInstallationDir.psExePath + "PRJ\\", false);
							oDevice = foList.goCreateByDVC(oTargetObj, sFile, ref sErrors);
						}
						else throw;
					}

					oOutput.gUpdateStartUpInfo(sLoadText + "...");

					if(oDevice!=null) {
						foList.giAddDevice(oDevice);
						oDevice.gDevicePrototypeRegistered();

						if(!bUseCache) {
							try {
								// A failure to write the cache is ignored; the device is already
								// registered.
								Briritor.Data.ZipHandler.gSave(oTargetObj.DocumentElement.OuterXml, sCacheFile);

							}
							catch {
							}
						}
					}
					else if(bUseCache) bUseCache = false;
				}
				catch(Exception e) {
					// Each failing file adds one message and loading goes on. The counter below
					// still advances, so the progress text stays in step with sFiles.Length.
					sErrors += string.Format(DeviceList.gsMsgErrorLoading , sFile, e.Message+e.InnerException);
        }

				iCounter++;
			}

			// This runs over the whole static list, including prototypes from any earlier gLoad
			// call.
			foreach(Device oDev in foList) oDev.gAllProtypesRegistered();
		}

		/// <summary>
		/// Matches on the exact, case-sensitive type string and returns the first prototype found,
		/// or null.
		/// </summary>
		public static Device goInstanceOf(Device oDev) {
			foreach(Device oItem in foList) {
				if(oItem.psDeviceType == oDev.psDeviceType) return oItem;
			}
			return null;
		}

		/// <summary>
		/// Same lookup as goInstanceOf, but case-insensitive, taking a type name instead of a
		/// device.
		/// </summary>
		public static Device goDeviceByTypeString(string sDeviceTypeName) {
			sDeviceTypeName = sDeviceTypeName.ToLower();
			foreach(Device oDevice in foList)
				if(oDevice.psDeviceType.ToLower() == sDeviceTypeName)
					return oDevice;

			return null;
		}

		public static DeviceList poAvailableDevices { get { return foList; } }

		#region Message Definition

		public static void gLocalize() {
			foList.gLocalize();
		}

		#endregion
	}
}
