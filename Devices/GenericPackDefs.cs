/*
 * Loads the generic pack: a static list of generic types, a list of generic rules that tie device
 * functions to those types, and two error message texts. gLoad reads types before rules because
 * each rule resolves its type ids through foGenericTypes and its function id through FunctionDefs,
 * so the function pack has to be loaded first. The pack's XML text is kept for gLocalize, which
 * refreshes type names and the messages.
 */
using System;
using System.Xml;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Is a container for generic type and generic rule metatags.
	/// </summary>
	public class GenericPackDefs
	{
		#region PRIVATE CONSTANTS

		private const string csRootNode = "genericpack";
		private const string csLanguage = "language";
		private const string csLanguages = "languages";
		private const string csAttrId = "id";
		private const string csAttrName = "name";
		#endregion

		#region PUBLIC CONSTANTS
		public const string csFileName = "generic.sys";
		#endregion

		private static CGenericTypesList foGenericTypes;
		private static CGenericRuleList foRuleList;

		private static string fsGenericPack;

		#region Localization
		public static string sMsgUnknownGenericType;
		public static string sMsgUnknownFunction;
		#endregion

		static GenericPackDefs()
		{
			foGenericTypes = new CGenericTypesList();
			// The rule list is given the same types list that gLoad later fills.
			foRuleList = new CGenericRuleList(foGenericTypes);
			// Default texts, used in rule-loading errors until gLocalize passes them through
			// Localizer.gsText.
			sMsgUnknownGenericType = "Unknown generic type [{0}]!";
			sMsgUnknownFunction = "Unknown function [{0}]!";

			Localizer.gRegister(new Localizer.EventLocalizerMethod(gLocalize), LocalizePriority.lpIndependent); 
		}

		/// <summary>
		/// The list of the generic types.
		/// </summary>
		/// <value> A <see cref="CGenericTypesList" />.</value>
		public static CGenericTypesList poGenericTypes 
		{
			get {return(foGenericTypes);}
		}
		public static CGenericRuleList poGenericRules
		{
			get {return(foRuleList);}
		}

		/// <summary>
		/// Loads the generic pack. 
		/// </summary>
		/// <param name="sFileName">The file name with the generic pack definition.</param>
		public static void gLoad(string sFileName)
		{
			try
			{
				XmlDocument oDoc = CXMLPreprocessor.goGetXml(sFileName, CInstallationDir.psExePath + "PRJ\\", false);
				// A different root element turns the load into a silent no-op.
				if (oDoc.DocumentElement.Name!=csRootNode) return;

				Version oVersion = Lib.goGetVersion(oDoc.DocumentElement);

				fsGenericPack = oDoc.OuterXml;

				XmlNode oNode = oDoc.DocumentElement;
				XmlNode oNodeGenericTypes = oNode["generictypes"];
				XmlNode oNodeGenericRules = oNode["genericrules"];
				foGenericTypes.gLoadFromXml(oNodeGenericTypes, false, oVersion);
				foRuleList.gLoadFromXml(oNodeGenericRules, oVersion, foGenericTypes);
				// Runs after loading so names from the language section replace the ones just
				// read.
				gLocalize();
			}
			catch (Exception ex)
			{
				throw (new Exception(Messages.MsgErrorLoadingFileText(sFileName, ex.Message)));
			}

		}

		private static void mLocalizeAll()
		{
			if (fsGenericPack==null)
				return;

			XmlDocument oDoc = new XmlDocument();
			oDoc.LoadXml(fsGenericPack);
			
			Version oVersion = Lib.goGetVersion(oDoc.DocumentElement);

			XmlNode oNodeLanguages = oDoc.DocumentElement[csLanguages];

			// load generic types
			XmlNode oNode = oDoc.DocumentElement["generictypes"];
			// Localize-only mode changes the names of types already loaded, matched by id; unknown
			// ids are skipped and a missing name attribute keeps the old name. The root section is
			// applied first so the matching language section can override it.
			foGenericTypes.gLoadFromXml(oNode, true, oVersion);

			// load languages
			foreach (XmlNode oNodeLan in oNodeLanguages)
				if (oNodeLan.Name == csLanguage)
				{
					if (Lib.gsXmlAttr(oNodeLan, csAttrId) != Localizer.psActualLanguage)
						continue;

					XmlNode oNodeGenericTypes = oNodeLan["generictypes"];
					foGenericTypes.gLoadFromXml(oNodeGenericTypes, true, oVersion);
				}
		}

		#region Public methods
		/// <summary>
		/// Localizes all metatags.
		/// </summary>
		public static void gLocalize()
		{
			mLocalizeAll();

			// localize other messages
			sMsgUnknownGenericType = Localizer.gsText(1000, 199, sMsgUnknownGenericType);
			sMsgUnknownFunction = Localizer.gsText(1000, 200, sMsgUnknownFunction);
		}
		#endregion
	}
}
