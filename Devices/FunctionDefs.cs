/*
 * Loads the function pack into static lists of parameter groups, parameters and device functions,
 * and keeps the pack's XML text so names can be applied again later. gLoad fills the lists in
 * dependency order and then calls gLocalize, which the static constructor also registers with
 * Localizer. Localization parses the stored text again: it applies the base names first, then the
 * overrides from the language element matching Localizer.psActualLanguage. Other code finds
 * functions by id through goFindById.
 */
using System;
using System.Xml;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Container for function metatags.
	/// </summary>
	public class FunctionDefs
	{
		#region PRIVATE CONSTANTS

		private const string csRootNode = "functionpack";
		private const string csFunctions   = "functions";
		private const string csFunction   = "function";
		private const string csParameter   = "parameter";
		private const string csParameters   = "parameters";

		private const string csUsedParam  = "usedparameters";
		private const string csLanguage  = "language";
		private const string csLanguages  = "languages";

		private const string csAttrId = "id";
		private const string csAttrName = "name";
		private const string csAttrDefScript = "defscript";
		private const string csAttrDefValue = "defvalue";
		
		#endregion

		#region PUBLIC CONSTANTS
		/// <summary>
		/// The name of the function pack.
		/// </summary>
		public const string csFunctionFileName = "function.sys";
		#endregion
		
		private static DeviceFunctionList foFunctions;
		private static DeviceParamList    foParams;
		private static DeviceParamGroupList foParamGroups;

		/// <summary>
		/// Serialized copy of the loaded pack; while it is null, localization does nothing.
		/// </summary>
		private static string fsFunctionSys;

		static FunctionDefs()
		{
			foFunctions = new DeviceFunctionList();
			foParams = new DeviceParamList(null);
			foParamGroups = new DeviceParamGroupList();
			Localizer.gRegister(new Localizer.EventLocalizerMethod(gLocalize), LocalizePriority.lpIndependent); 
		}

		/// <summary>
		/// The list of the functions.
		/// </summary>
		/// <value>A <see cref="DeviceFunctionList" /> class.</value>
		public static DeviceFunctionList poFunctions 
		{
			get {return(foFunctions);}
		}

		/// <summary>
		/// Loads the function pack. 
		/// </summary>
		/// <param name="sFileName">The function pack file name.</param>
		public static void gLoad(string sFileName)
		{
			try
			{
				XmlDocument oDoc = CXMLPreprocessor.goGetXml(sFileName, CInstallationDir.psExePath + "PRJ\\", false);
				// A document whose root is not functionpack is ignored without error, and the
				// lists stay as they were.
				if (oDoc.DocumentElement.Name!=csRootNode) return;

				Version oVersion = Lib.goGetVersion(oDoc.DocumentElement);

				// Stored before parsing so mLocalizeAll can later read the same content again.
				fsFunctionSys = oDoc.OuterXml;

				XmlNode oNode = oDoc.DocumentElement;
				// Groups and parameters are loaded before functions because each function's used
				// parameters are built from foParams and foParamGroups.
				XmlNode oNodeGroups = oNode["parametergroups"];
				if (oNodeGroups!=null)
					foParamGroups.gLoadFromDvcXml(oNodeGroups, false, oVersion, true);
				XmlNode oNodeParams = oNode[csParameters];
				if (oNodeParams!=null)
					foParams.gLoadFromDvcXml(oNodeParams, false, oVersion);
				XmlNode oNodeFunctions = oNode[csFunctions];
				if (oNodeFunctions==null) return;
				
				foreach(XmlNode oNodeFunc in oNodeFunctions.ChildNodes)
					if (oNodeFunc.Name == csFunction)
					{
						// Functions without an id, and (below) those without a name, are skipped
						// rather than reported.
						string sId = Lib.gsConvertId(Lib.gsXmlAttr(oNodeFunc, csAttrId));
						if (sId==null)
							continue;

						DeviceFunction oFunc = new DeviceFunction(null);
						oFunc.psId = sId;
						oFunc.psName = Lib.gsXmlAttr(oNodeFunc, csAttrName);

						oFunc.psHwInstance = Lib.gsXmlNodeAttr(oNodeFunc, "hwinstance", "value");

						if (oFunc.psName ==null)
							continue;
						oFunc.poUsedParams.gCreateFromUsedParams(foParams, foParamGroups, oNodeFunc[csUsedParam], null, null, false);
						XmlNode oNodeSize = oNodeFunc["size"];
						oFunc.psSize = Lib.gsXmlAttr(oNodeSize, "value");
						foFunctions.Add(oFunc);
					}
	
				gLocalize();
		}
		catch (Exception ex)
		{
			// Any failure during loading is rethrown as a new exception whose text combines the
			// file name and the original message.
			throw (new Exception(Messages.MsgErrorLoadingFileText(sFileName, ex.Message)));
		}

		}

		private static void mLocalizeAll()
		{
			if (fsFunctionSys==null)
				return;

			XmlDocument oDoc = new XmlDocument();
			// Parsed from the stored text with a plain XmlDocument, so the preprocessor used in
			// gLoad is not applied a second time.
			oDoc.LoadXml(fsFunctionSys);
			
			Version oVersion = Lib.goGetVersion(oDoc.DocumentElement);

			// Base names from the root sections are applied first, so the language section, read
			// last, overrides them.
			foParams.gLoadFromDvcXml(oDoc.DocumentElement[csParameters], true, oVersion);
			mLocalizeFunctionText(oDoc.DocumentElement[csFunctions]);
			mLocalizeFunctions(oDoc.DocumentElement[csLanguages], oVersion);
		}

		private static void mLocalizeFunctionText(XmlNode oRootNode)
		{
			// Every child node is visited, not only function elements; nodes whose converted id is
			// null, or that match no loaded function, are skipped.
			foreach (XmlNode oNode in oRootNode)
			{
				string sId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, csAttrId));
				if (sId == null)
					continue;
				DeviceFunction oFunc = foFunctions.goFindById(sId);
				if (oFunc == null)
					continue;

				// Used parameters are reassigned from foParams, whose names were just refreshed,
				// before the function name is replaced; a missing name attribute keeps the current
				// name.
				oFunc.poUsedParams.gAssign(foParams, true, null);
				string sName = Lib.gsXmlAttr(oNode, csAttrName);
				if (sName != null)	
					oFunc.psName = sName;

			}
		}
		private static void mLocalizeFunctions(XmlNode oRootNode, Version oVersion)
		{
			if (oRootNode == null)
				return;
			foreach (XmlNode oNode in oRootNode)
				if (oNode.Name == csLanguage)
				{
					// Only the language whose id equals Localizer.psActualLanguage is applied; all
					// other languages are skipped.
					if (Lib.gsXmlAttr(oNode, csAttrId) != Localizer.psActualLanguage)
						continue;


					foParams.gLoadFromDvcXml(oNode[csParameters], true, oVersion);

					XmlNode oNodeFunctions = oNode[csFunctions];
					if (oNodeFunctions != null)
						mLocalizeFunctionText(oNodeFunctions);
				}
		}

		#region Public methods
		
		/// <summary>
		/// Returns the function by its id.
		/// </summary>
		/// <param name="sId">The function id</param>
		/// <returns>A <see cref="DeviceFunction" />, null otherwise.</returns>
		public static DeviceFunction goFindById(string sId)
		{
			return (foFunctions.goFindById(sId));
		}

		/// <summary>
		/// Localizes all metatags.
		/// </summary>
		public static void gLocalize()
		{
			mLocalizeAll();
		}
		#endregion

	}
}
