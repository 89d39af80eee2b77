/*
 * Registers parameter prototypes from .par files in the PAR folder under the executable path.
 * gRegister reads each file through ZipHandler into an XML string and passes it to mParseParFile.
 * That method loads the named library from the bin path, creates the named class as a DeviceParam
 * and registers it with CApplication under its id. Errors are gathered per file into the caller's
 * string instead of stopping the scan.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	public class CParamRegister
	{
		private static string fsMsgUnknownClass = "Unknown class [{0}]";

		public CParamRegister()
		{
		}

		/// <summary>
		/// Returns true when any language element's parametertypes list has a parametertype with
		/// the given id; language elements without parametertypes are skipped.
		/// </summary>
		private static bool mbLocalizableGui(XmlDocument oDoc, string sParamId)
		{
			XmlNode oNodeLanguages = oDoc.DocumentElement["languages"];
			foreach (XmlNode oNodeLan in oNodeLanguages)
				if ( oNodeLan.Name == "language")
				{
					XmlNode oNodeParams = oNodeLan["parametertypes"];
					if (oNodeParams==null)
						continue;
					foreach (XmlNode oNodeParam in oNodeParams)
						if (oNodeParam.Name == "parametertype")
						{
							string sLocalId = Lib.gsXmlAttr(oNodeParam, "id");
							if (sLocalId == sParamId)
								return true;
						}
				}
			return false;
		}

		private static void mParseParFile(string sParXml)
		{
			XmlDocument oXmlDoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities that the document
			// references.
			oXmlDoc.XmlResolver = null;
			oXmlDoc.LoadXml(sParXml);

			XmlNode oParamTypes = oXmlDoc.DocumentElement["parametertypes"];

			// iterate through registered parameters
			foreach (XmlNode oParam in oParamTypes.ChildNodes)
			{
				string sLibrary = Lib.gsXmlAttr(oParam, "library");
				string sClass = Lib.gsXmlAttr(oParam, "class");
				string sId = Lib.gsXmlAttr(oParam, "id");

				string sFullLib = CInstallationDir.psBinPath + sLibrary;

				// load library
				Assembly oLib = Assembly.LoadFrom(sFullLib);
				Type[] oTypes = oLib.GetTypes();

				Type oType = null;
				// find class in the library
				foreach (Type o in oTypes)
					if (o.Name == sClass)
					{	
						oType = o;
						break;
					}
				if (oType==null)
					throw (new Exception(string.Format(fsMsgUnknownClass, sClass)));

				// create new instance of the Param type
				DeviceParam oParamType = (DeviceParam)Activator.CreateInstance(oType);
				// it may be null if it comes from the kernel library
				if (oParamType==null)
					continue;
				
				// set up some values
				oParamType.pbPrototype = true;
				oParamType.psRegisterType = sId;

				// Only parameters that have localized texts in this file keep a reference to the
				// whole document.
				if (mbLocalizableGui(oXmlDoc, sId))
					oParamType.poPrototypeDOM = oXmlDoc;

				CApplication.gAddParameterPrototype (sId, oParamType);
			}
		}

		public static void gRegister(ref string sErrors) 
		{
			string sFilenameFilter = "*.par";
			string sExtension = ".par";
			string sPath = CInstallationDir.psExePath +"PAR\\";
            if (!Directory.Exists(sPath))
                return;

			string[] oFiles = Directory.GetFiles(sPath , sFilenameFilter);
			foreach (string oFile in oFiles)
			{
				// Checked again because a three-letter wildcard extension in Directory.GetFiles
				// also matches longer extensions that begin with it, such as .parx.
				if (Path.GetExtension(oFile).ToLower()!=sExtension)
					continue;

				try
				{
					string sParFile = ZipHandler.gsLoad(oFile);
					if (sParFile == null)
						continue;
					mParseParFile(sParFile);
				}
				catch (Exception ex)
				{
					sErrors += string.Format(Localizer.gsText(1000,228)+"\r\n",oFile, ex.Message + ex.InnerException);
				}
			}
		}
	}
}
