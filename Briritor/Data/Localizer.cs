/*
 * Loads a base text catalogue from catalog.sys and a list of language files, then lays the chosen
 * language's translations over that catalogue. It also lets forms and classes register methods
 * that re-read their texts when the language changes. All state is held in static fields, so the
 * calls have an order: gbInit loads the catalogues, scans the LNG folder and registers this
 * class's own strings; gPrepareLanguage overlays one language file; gDoLocalize reruns the
 * registered methods in three priority passes. Texts are looked up by catalogue id and item id
 * through gsText, where a translation wins over the base text and "" means not found. The
 * remaining types are the catalogue and item records, the language record, the date and number
 * format strings, and the install-folder paths.
 */
using Briritor;
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Briritor.Data
{
	public class Localizer
	{
		/// <summary>
		/// Code returned by gsGetSystemLanguage when no loaded language matches the system
		/// language; nothing here requires a file with this code to exist.
		/// </summary>
		private const string csDefaultLanguage = "en";
		private const string csLangFileCatalogID = "id";
		private const string csLangFileItemText = "text";
		private const string csLangFileItemID = "id";
		private const string csLangFileHeader = "language";
		private const string csLangFileLanguageID = "id";
		private const string csLangFileLanguageName = "name";
		private const string csCatalogFileCatalogID = "id";
		private const string csCatalogFileItemID = "id";
		private const string csCatalogFileItemText = "text";
		private const string csCatalogNodeName = "catalog";
		private const string csAttrHelpFile = "helpfile";
		private const string csNodeReport = "report";
		private const string csNodeTip = "tip";
		private const string csAttrReportDir = "directory";
		private const string csAttrReportFile = "file";
		private const string csAttrTipDir = "directory";
		private const string csAttrTipFile = "file";
		private const string csNodeFormat = "format";
		private const string csAttrDate = "date";
		private const string csAttrTime = "time";
		private const string csAttrDateTime = "datetime";
		private const string csAttrNumber = "number";
		private const string csAttrCurrency = "number";
		public const string csDskLngSection = "language";
		public const string csDskLngActualLng = "userselected";

		/// <summary>
		/// Null until gPrepareLanguage succeeds; goSelectedCulture falls back to the current
		/// culture while it is null.
		/// </summary>
		private static string fsActualLanguage;
		/// <summary>
		/// English message formats used until LocalizeLocalizer replaces them with catalogue texts;
		/// {0} takes a path.
		/// </summary>
		private static string fsDirectoryNotFound = "Directory [{0}] was not found.";
		private static string fsCatalogFileNotFound = "Catalog file [{0}] was not found.";
		private static string fsMsgOverwriteLangFile = "Language file [{0}] already exists. Do you want to overwrite it?";
		private static string fsMsgInvalidLangFile = "File [{0}] is not valid language file.";
		private static string fsMsgFileNotExist = "File [{0}] was not found.";
		private static string fsMsgFileWriteError = "Error during copying file [{0}].";

		private static string fsHelpFile;
		/// <summary>
		/// Set from the report node of the active language file as "directory\file".
		/// </summary>
		private static string fsReportFile = null;
		private static string fsTipFile = null;

		/// <summary>
		/// Filled by mGetLanguages and gsTryAddLanguage; stays null when gbInit cannot load the
		/// catalogue.
		/// </summary>
		private static ArrayList foLanguages;
		private static Format foFormat = null;
		/// <summary>
		/// Base catalogues keyed by catalogue id, each holding its items keyed by item id.
		/// </summary>
		private static SortedList foLocalizeCatalogs;
		/// <summary>
		/// Entries keep their registration order, and gDoLocalize calls them in that order within
		/// each priority.
		/// </summary>
		private static ArrayList foMethodList;	//seznam metod pro lokalizaci zaregistrovane v tomto objektu

		//property pro pristup do seznamu jazyku
		public static ArrayList poLanguages 
		{
			get { return foLanguages; }
		}

		//Vraci defaultni jazyk
		public static string psDefaultLanguage 
		{
			get { return csDefaultLanguage; }
		}

		//vraci aktivni na aktualne zvoleny jazyk
		public static string psActualLanguage 
		{
			get { return fsActualLanguage; }
		}

		public static string psHelpFile
		{
			get { return fsHelpFile; }
			set { fsHelpFile = value; }
		}

		public static string psReportFile 
		{
			get { return fsReportFile; }
			set { fsReportFile = value; }
		}

		public static string psTipFile 
		{
			get { return fsTipFile; }
			set { fsTipFile = value; }
		}

		public static Format poFormat 
		{
			get 
			{
				// Created on first read, so mReadFormat can set values through this property
				// without a separate setup step.
				if (foFormat == null) foFormat = new Format();
				return foFormat;
			}
		}
	
		
		/// <summary>
		/// Signature of a registered localizing method: no arguments, and it reads its texts
		/// through gsText.
		/// </summary>
		public delegate void EventLocalizerMethod();

		/// <summary>
		/// Items of catalogue 1 (general) for the buttons that many dialogs share.
		/// </summary>
		public enum EnumCommonButtons
		{
			btnClose = 106,
			btnHelp = 107
		}

		/// <summary>
		/// Items of catalogue 1 about the application itself.
		/// </summary>
		public enum EnumExConfigApp
		{
			eaExConfigApp = 501
		}


		/// <summary>
		/// Metoda pro registraci local. metoda pro jeji volani pri zmene jazyka.
		/// Metoda se prida do seznamu metod pro lokalizaci ke spolecnymu volani. 
		/// </summary>
		/// <param name="pMethod">metoda ve formatu void name()</param>
		/// <param name="ePriority">zavislost mezi metodami na ostatni. lpDependOnIndependent pokud metoda je zavisla pouze
		/// na externich udajich nastavenych v procedure Load()</param>
		public static void gRegister(EventLocalizerMethod pMethod, LocalizePriority ePriority)
		{
			//poprve zavola metodu pro preklad do nastaveneho jazyka
			pMethod();
			//registace metody pro pouziti pri zmene jazyka
			if (foMethodList == null) 
				foMethodList = new ArrayList();
			// The method has already run once at this point, so it must be callable as soon as the
			// catalogues exist; registering the same delegate twice stores it twice, and
			// gDoLocalize then calls it twice.
			CLocalizeMethod oLocalizeMethod = new CLocalizeMethod(ePriority, pMethod);
			foMethodList.Add(oLocalizeMethod);
		}

		/// <summary>
		/// Removes the registrations of the method (same target and method), so a closed form is
		/// no longer called on a language change.
		/// </summary>
		public static void gUnregister(EventLocalizerMethod pMethod)
		{
			if (foMethodList == null) return;
			// Walks backward so that RemoveAt does not shift entries that have not been visited
			// yet.
			for (int i = foMethodList.Count - 1; i >= 0; i--)
				if (((CLocalizeMethod)foMethodList[i]).poMethod == pMethod)
					foMethodList.RemoveAt(i);
		}

		//nacte katalog pro lokalizaci z xml souboru a seznam jazyku
		public static bool gbInit()
		{
			// A fresh list on each call drops catalogues from an earlier call, but foLanguages is
			// not cleared, so a second call would add every language again.
			foLocalizeCatalogs = new SortedList();
			// Malformed XML or a repeated id in catalog.sys throws instead of returning false;
			// false means only that the file is missing.
			bool bResult = mbFillLocalizeCatalogs();
			//pokud se nepodari nacist katalog nebude uspesna ani inicilizace
			if (bResult) 
			{
				mGetLanguages();									//nacteni jazyku
				// Registered last so that its gsText calls find the catalogues just loaded.
				gRegister(new EventLocalizerMethod(LocalizeLocalizer), LocalizePriority.lpIndependent);			//prelozeni stringu teto tridy
			}
			return bResult;
		}

		//metoda pro lokalizaci. lokalizuji se vsechny zaregistrovane formulare v aktivnim jazyce 
		//a to tak po radu tj napred lokalizuji metody ktere nejsou na nicem zavisle.
		public static void gDoLocalize()
		{
			// Three passes over the same list, one per priority: every lpIndependent method runs
			// before any lpDependOnIndependent one, and those run before lpDependOnDependent. This
			// needs at least one earlier gRegister, because foMethodList is null before that. A
			// method that registers or unregisters while these loops run changes the list during
			// enumeration, and the ArrayList enumerator then throws InvalidOperationException.
			foreach(CLocalizeMethod oLMethod in foMethodList)
				if (oLMethod.pePriority == LocalizePriority.lpIndependent)
				{
					EventLocalizerMethod pMethod = oLMethod.poMethod;
					pMethod();
				}

			foreach(CLocalizeMethod oLMethod in foMethodList)
				if (oLMethod.pePriority == LocalizePriority.lpDependOnIndependent)
				{
					EventLocalizerMethod pMethod = oLMethod.poMethod;
					pMethod();
				}

			foreach(CLocalizeMethod oLMethod in foMethodList)
				if (oLMethod.pePriority == LocalizePriority.lpDependOnDependent)
				{
					EventLocalizerMethod pMethod = oLMethod.poMethod;
					pMethod();
				}
		}


#region Interfacni metody

		/// <summary>
		/// Precondition: gbInit has loaded the catalogues, since mrGetData reads
		/// foLocalizeCatalogs. Returns "" for an unknown catalogue or item.
		/// </summary>
		public static string gsText(int iCatalog, int iItem)
		{
			return mrGetData(iCatalog, iItem).sText;
		}

		/// <summary>
		/// Example: gsText(1, 106, "Close") returns the catalogue text when item 106 of catalogue 1
		/// has one, and "Close" when the catalogue or the item is missing.
		/// </summary>
		public static string gsText(int iCatalog, int iItem, string sDefault)
		{
			string s = mrGetData(iCatalog, iItem).sText;
			if (s == "") return sDefault;
			return s;
		}


		/// <summary>
		/// Sets the text of a control, menu item, list view column or list view item. When the
		/// catalogue has no text for the id, the text it has stays.
		/// </summary>
		public static void gLocalize(int iCatalog, int iItem, object oObject)
		{
			// Types are checked in this order; an object of any other type is left unchanged.
			if (oObject is Control)
				((Control)oObject).Text = gsText(iCatalog, iItem, ((Control)oObject).Text);
			else if (oObject is MenuItem)
				((MenuItem)oObject).Text = gsText(iCatalog, iItem, ((MenuItem)oObject).Text);
			else if (oObject is ColumnHeader)
				((ColumnHeader)oObject).Text = gsText(iCatalog, iItem, ((ColumnHeader)oObject).Text);
			else if (oObject is ListViewItem)
				((ListViewItem)oObject).Text = gsText(iCatalog, iItem, ((ListViewItem)oObject).Text);
		}

		/// <summary>
		/// The culture of the selected language, or the current culture when none is selected or
		/// its code names no culture.
		/// </summary>
		public static CultureInfo goSelectedCulture()
		{
			if (fsActualLanguage == null) return CultureInfo.CurrentCulture;
			try
			{
				return new CultureInfo(fsActualLanguage);
			}
			catch (ArgumentException)
			{
				return CultureInfo.CurrentCulture;
			}
		}

		public static void gPrepareLanguage(string sLanguage)
		{
			// A null code is not caught here but matches no loaded code, so it also does nothing.
			// The first language with a matching code wins, and an unknown code leaves the current
			// language as it was.
			if (sLanguage == "") return; 
			if (foLanguages == null) return;
			foreach(Language oLanguage in foLanguages)
				if (oLanguage.psLanguageCode == sLanguage)
				{
					gPrepareLanguage(oLanguage);
					break;
				}
		}

		public static void gPrepareLanguage(Language oLanguage)
		{
			string sFile = oLanguage.psLanguageFile;
			// Translations are cleared and reloaded before fsActualLanguage changes, so if the
			// file fails to load, the code still names the previous language while its
			// translations are already gone. Registered methods are not rerun here; gDoLocalize
			// does that.
			mTranslateLocalizeCatalog(sFile);
			fsActualLanguage = oLanguage.psLanguageCode;
		
		}

#endregion Interfacni metody

		private static LocData mrGetData(int iCatalog, int iItem)
		{
			// Starts as "", which every miss returns; the overload of gsText with a default treats
			// "" as not found.
			LocData rData = new LocData("");
			
			if (!foLocalizeCatalogs.ContainsKey(iCatalog)) return rData;
			LocCatalog catalog = (LocCatalog) foLocalizeCatalogs[iCatalog];
			if (!catalog.gbItemExist(iItem)) return rData;
			LocCatalogItem mItem = catalog.grGetItem(iItem);
			// A translated text wins, and an item without one falls back to its base text.
			// Example: base "Close" with translation "" gives "Close".
			if (mItem.sTransText != "")
				rData.sText = mItem.sTransText;
			else
				rData.sText = mItem.sItemText;
			return rData;
		}


		private static void mGetLanguages()
		{
			// The list is created even when the folder is missing, so later code finds an empty
			// list instead of null; it is not cleared, so each call appends.
			if (foLanguages == null)
				foLanguages = new ArrayList();

			// CInstallationDir folder constants end with a backslash, so plain concatenation gives
			// psExePath + "LNG\".
			if (!System.IO.Directory.Exists(CInstallationDir.psExePath + CInstallationDir.csLanguagesDir))
			{
				MessageBox.Show(null, String.Format(fsDirectoryNotFound, CInstallationDir.psExePath + CInstallationDir.csLanguagesDir), msGetDialogTitle(),   MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			string[] sArray = Directory.GetFiles(CInstallationDir.psExePath + CInstallationDir.csLanguagesDir);
			string sExtension = "." + CInstallationDir.csLanguageFileExt;
			foreach (string sFileName in sArray)
			{
				// Matches ".lng" in any letter case, e.g. "DE.LNG"; other files are skipped
				// without a message.
				if (Path.GetExtension(sFileName).ToLower() != sExtension)
				{
					continue;
				}

				// No copying here; each invalid file shows one warning and is left out of the
				// list.
				gsTryAddLanguage(sFileName, false);
				
			}
		}

		private static void mInvalidFile(string sFile)
		{
			Messages.MsgWarning(null, string.Format(fsMsgInvalidLangFile, sFile));
		}

		//kontroluje zda soubor je mozne pridat do seznamu jazyku (nebo prip. prekopirovat z jineho adresare
		//error navraci null
		public static string gsTryAddLanguage(string sLangFile, bool bCopyFile)
		{
			// Returns the language id on success, and null after a warning on any failure.
			if (!System.IO.File.Exists(sLangFile))
			{
				Messages.MsgWarning(null, string.Format(fsMsgFileNotExist, sLangFile));
				return null;
			}


			XmlDocument oDoc = new XmlDocument();
			// With no resolver, the parser fetches no external DTDs or entities.
			oDoc.XmlResolver = null;
			string sData;
			try
			{
				// Any failure, whether in gsLoad or in the XML parse, is reported as an invalid
				// language file.
				sData = ZipHandler.gsLoad(sLangFile);
				oDoc.LoadXml(sData);
			}
			catch 
			{
				mInvalidFile(sLangFile);
				return null;
			}

			XmlElement oElement = oDoc.DocumentElement;
			// The header must be a direct child of the root element and carry both an id and a
			// name attribute.
			XmlNode oNodeProlog = oElement[csLangFileHeader];
			if (oNodeProlog == null)
			{
				mInvalidFile(sLangFile);
				return null;
			}
			string sLngID   = Lib.gsXmlAttr(oNodeProlog, csLangFileLanguageID);
			string sLngName = Lib.gsXmlAttr(oNodeProlog, csLangFileLanguageName);
			if (sLngID == null || sLngName == null)
			{
				mInvalidFile(sLangFile);
				return null;
			}
			if (bCopyFile)
			{
				string sDirectory = System.IO.Path.GetDirectoryName(sLangFile) + "\\";
				// An exact, case-sensitive string comparison with the languages folder. A file
				// already there is used in place; any other file is copied in under the same file
				// name.
				if (sDirectory != CInstallationDir.psExePath + CInstallationDir.csLanguagesDir)
				{
					string sSrc = sLangFile;
					sLangFile = CInstallationDir.psExePath + CInstallationDir.csLanguagesDir + System.IO.Path.GetFileName(sLangFile);
					if (System.IO.File.Exists(sLangFile))
					{
						// Answering No returns null, so the language is not added and the existing
						// file stays as it is.
						if (!Messages.MsgYN(null, String.Format(fsMsgOverwriteLangFile, sLangFile)))
								return null;
					}
                
					try
					{
						// Overwrite is allowed because the user has already agreed, or because no
						// file existed.
						System.IO.File.Copy(sSrc, sLangFile, true);
					}
					catch
					{
						Messages.MsgWarning( null, string.Format(fsMsgFileWriteError, sLangFile));
						return null;
					}
				}
			}
			
			// When a copy was made, the entry points at the copied path. A language whose id is
			// already in the list is added again, not merged.
			foLanguages.Add(new Language(sLngID, sLngName, sLangFile));
			return sLngID;
		}
      
		//nacteni prekladoveho catalogu katalogu. Tento katalog obsahuje seznam textu (typu string)ktere se 
		//spolu s jejich ID budou v aplikaci prekladat
		private static bool mbFillLocalizeCatalogs()
		{
			// The only case that returns false; parse errors in the file throw instead.
			if (!System.IO.File.Exists(CInstallationDir.psExePath + CInstallationDir.csSystemDir + CInstallationDir.csCatalogFile))
			{
				MessageBox.Show(null, string.Format("File [{0}] doesn't exist.",  (CInstallationDir.psExePath + CInstallationDir.csSystemDir + CInstallationDir.csCatalogFile)),
					msGetDialogTitle(),   MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			string sFile = ZipHandler.gsLoad(CInstallationDir.psExePath + CInstallationDir.csSystemDir + CInstallationDir.csCatalogFile);

			XmlDocument oDoc = new XmlDocument();
			oDoc.XmlResolver = null;
			oDoc.LoadXml(sFile);
			XmlElement oElement = oDoc.DocumentElement;
			LocCatalog oCatalog;
			LocCatalogItem mItem;
            // Every child of the root counts as a catalogue, whatever its element name. Children
            // for which gsXmlAttr gives no id are skipped, and so are ids that giStrToIntDef turns
            // into 0.
            foreach(XmlNode oCatNode in oElement.ChildNodes)
			{
				string st = Lib.gsXmlAttr(oCatNode, csCatalogFileCatalogID);
				if (st == null) continue;
				int i = Lib.giStrToIntDef(st, 0);
				if (i == 0) continue;
				oCatalog = new LocCatalog(i);
				foreach(XmlNode oItemNode in oCatNode.ChildNodes)
				{
					string sId = Lib.gsXmlAttr(oItemNode, csCatalogFileItemID);
					if (sId == null) continue;
					string sText = Lib.gsXmlAttr(oItemNode, csCatalogFileItemText);
					if (sText == null) continue;
					// Blank texts are skipped, so those items do not exist and gsText returns ""
					// for them.
					if (sText.Trim() == "") continue;
					// Turns the four characters \r\n written in the attribute into a real line
					// break, so "Line1\r\nLine2" becomes two lines.
					sText = sText.Replace("\\r\\n", "\r\n");
					// A non-numeric item id throws here, and a repeated item id throws
					// ExceptionLocalizerEx from gAddItem. A repeated catalogue id throws from
					// SortedList.Add.
					int iId = System.Convert.ToInt32(sId);  
					// The translation slot starts empty; mTranslateLocalizeCatalog fills it.
					mItem = new LocCatalogItem(iId, sText, "");
					oCatalog.gAddItem(iId, mItem);

				}
				foLocalizeCatalogs.Add(i, oCatalog);
			}
			return true;
		}

		// ------------ mTranslateLocalizeCatalog -----------
		//Provede prelozeni katalogu do zvoleneho jazyka. Katalog je ulozen v souboru sFile
		private static void mTranslateLocalizeCatalog(string sFile)
		{
			//odstraneni stareho prekladu
			foreach(LocCatalog oCat in foLocalizeCatalogs.Values)
				oCat.gClearTranslates();
			// The previous language's translations were cleared just above, so items this file
			// lacks fall back to their base text instead of keeping old translations.
			string sData = ZipHandler.gsLoad(sFile);
			XmlDocument oDoc = new XmlDocument();
			oDoc.XmlResolver = null;
			oDoc.LoadXml(sData);
			XmlElement oElement = oDoc.DocumentElement;
			XmlNode oNodeProlog = null;
			XmlNode oNodeReport = null;
			XmlNode oNodeFormat = null;
			XmlNode oNodeTip = null;

			oNodeProlog = oElement[csLangFileHeader];
			oNodeReport = oElement[csNodeReport];
			oNodeFormat = oElement[csNodeFormat];
			oNodeTip    = oElement[csNodeTip];
			// A missing format node keeps the previous Format values, and missing attributes fall
			// back to the Format defaults.
			mReadFormat(oNodeFormat);
			fsHelpFile = Lib.gsXmlAttr(oNodeProlog, csAttrHelpFile);
			psReportFile = string.Format("{0}\\{1}", Lib.gsXmlAttr(oNodeReport, csAttrReportDir), Lib.gsXmlAttr(oNodeReport, csAttrReportFile));
			// Without a tip node psTipFile keeps its previous value, while the help and report
			// files are overwritten every time.
			if(oNodeTip != null)
			{
			    psTipFile = string.Format("{0}\\{1}", Lib.gsXmlAttr(oNodeTip, csAttrTipDir), Lib.gsXmlAttr(oNodeTip, csAttrTipFile));
			}
			//nacteni katalogu
			LocCatalog oCatalog;
			LocCatalogItem mItem;
			// Only children named catalog are read, and only catalogues and items that already
			// exist in the base catalogue get a translation, so a language file cannot add ids. A
			// non-numeric catalogue or item id throws FormatException from Convert.ToInt32.
			foreach(XmlNode oCatNode in oElement.ChildNodes)
			{
				if (oCatNode.Name != csCatalogNodeName) continue;
				XmlAttribute oIDCat = oCatNode.Attributes[csLangFileCatalogID];
				if (oIDCat == null) continue;
				int iIDCat = System.Convert.ToInt32(oIDCat.Value);
				if (!foLocalizeCatalogs.ContainsKey(iIDCat)) continue;
				oCatalog = (LocCatalog) foLocalizeCatalogs[iIDCat];
				foreach(XmlNode oNode in oCatNode.ChildNodes)
				{
					// Text and comment nodes have no attribute collection and are skipped here.
					if (oNode.Attributes == null) continue;
					XmlAttribute oId   = oNode.Attributes[csLangFileItemID];
					if (oId == null) continue;
					XmlAttribute oAttr = oNode.Attributes[csLangFileItemText];
					if (oAttr == null) continue;
					if (oAttr.Value == "") continue;
					int iID = System.Convert.ToInt32(oId.Value);
					if (!oCatalog.gbItemExist(iID)) continue;
					mItem    = oCatalog.grGetItem(iID);
					// Unlike the base text, the translation is trimmed. An attribute of only
					// spaces passes the empty check above and becomes "", so the base text is
					// shown for it.
					string sText = oAttr.Value.Trim();
					sText = sText.Replace("\\r\\n", "\r\n");
					mItem.sTransText = sText;
					// grGetItem returns a copy of the struct, so the changed copy is written back
					// by removing the old entry and adding the new one.
					oCatalog.gRemoveItem(mItem.iItemID);
					oCatalog.gAddItem(mItem.iItemID, mItem);
				}

				foLocalizeCatalogs[oCatalog.iCatalogID] = oCatalog;
			}
		}


		

		private static void mReadFormat(XmlNode oNodeFormat)
		{
			if (oNodeFormat == null) return;
			poFormat.psDate		= Lib.gsXmlAttr(oNodeFormat, csAttrDate);
			poFormat.psTime  	= Lib.gsXmlAttr(oNodeFormat, csAttrTime);
			poFormat.psDateTime = Lib.gsXmlAttr(oNodeFormat, csAttrDateTime);
			poFormat.psNumber   = Lib.gsXmlAttr(oNodeFormat, csAttrNumber);
			poFormat.psCurrency = Lib.gsXmlAttr(oNodeFormat, csAttrCurrency);
		}


		private static string msGetDialogTitle()
		{
		// The application's product name, used as the title of the message boxes shown directly
		// from this class.
		return Application.ProductName;
		}

		//Vraci jazyk systemu pokud je nastaveny v dostupnych jazycich, jinak default lng
		public static string gsGetSystemLanguage()
		{
			// Example: culture de-AT gives "de", which is returned only if a loaded language has
			// exactly that id; otherwise "en" is returned, whether or not an en file was loaded.
			// Needs foLanguages, which gbInit creates.
			string sSystemLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			foreach(Language oLanguage in foLanguages)
				if (oLanguage.psLanguageCode == sSystemLanguage)
					return oLanguage.psLanguageCode;
			return csDefaultLanguage;
		}


		/// <summary>
		/// Catalogue 1000 and the item ids used here (117, 118, 146, 103) must exist in
		/// catalog.sys, otherwise these messages become "". fsMsgOverwriteLangFile and
		/// fsMsgFileWriteError are never translated.
		/// </summary>
		private static void LocalizeLocalizer()
		{
			fsDirectoryNotFound = gsText(1000, 117);
			fsCatalogFileNotFound = gsText(1000, 118);
			fsMsgInvalidLangFile = gsText(1000, 146);
			fsMsgFileNotExist    = gsText(1000, 103);
		}

	}


	//Struktura pro ulozeni jedne polozky budouciho prekladoveho katalogu
	public struct LocCatalogItem
	{
		/// <summary>
		/// The item's id, also used as its key in LocCatalog.
		/// </summary>
		public int iItemID;
		public string sItemText;
		/// <summary>
		/// Translated text, or "" when the active language has none for this item.
		/// </summary>
		public string sTransText;

		public LocCatalogItem(int iItem, string sText, string sTransText)
		{
			iItemID = iItem;
			sItemText = sText;
			this.sTransText = sTransText;
		}

	}

	//Trida pro ulozeni budouciho prekladoveho katalogu
	public class LocCatalog
	{

		/// <summary>
		/// Key of this catalogue in Localizer's catalogue list.
		/// </summary>
		public int iCatalogID;
		/// <summary>
		/// Boxed LocCatalogItem values keyed by item id; since they are structs, values read from
		/// here are copies.
		/// </summary>
		private SortedList oItems;

		private string fsMsgCatalogDuplicatedValue = "Duplicated catalog item [{0}]";

		public LocCatalog(int iCatalog)
		{
			oItems = new SortedList();
			iCatalogID = iCatalog;
		}

		/// <summary>
		/// A repeated id throws ExceptionLocalizerEx so that each key maps to one item; callers
		/// that update an item remove it first.
		/// </summary>
		public void gAddItem(int iItemID, LocCatalogItem rItem)
		{
			if (oItems.ContainsKey(iItemID))
				throw new ExceptionLocalizerEx(string.Format(fsMsgCatalogDuplicatedValue, iItemID));
			oItems.Add(iItemID, rItem);
		}


		public void gRemoveItem(int iItemID)
		{
			oItems.Remove(iItemID);
		}

		public bool gbItemExist(int iItemID)
		{
			return oItems.ContainsKey(iItemID);
		}

		/// <summary>
		/// Precondition: gbItemExist is true, because a missing key yields null, which cannot be
		/// unboxed into the struct.
		/// </summary>
		public LocCatalogItem grGetItem(int iItemID)
		{
			return (LocCatalogItem) oItems[iItemID];
		}

		public void gClearTranslates()
		{
			LocCatalogItem rItem;
			// Writing back under an existing key replaces the value without moving it, so the
			// index loop visits each item once.
			for(int i = 0; i < oItems.Count; i++)
			{
				rItem = (LocCatalogItem) oItems.GetByIndex(i);
				rItem.sTransText = "";
				oItems[rItem.iItemID] = rItem;
			}
		}

	}

	/// <summary>
	/// Result of a lookup; sText is "" when nothing is found.
	/// </summary>
	public struct LocData
	{
		public string sText;
		public LocData(string sText)
		{
			this.sText = sText;
		}
	}

	//Trida obsahuje informace o jednom jazyku. Jsou to ID, jmeno a nazev souboru
	//s prekladem textu
	public class Language
	{
		private string fsLanguageCode;
		private string fsLanguageName;
		private string fsLanguageFile;

		public Language(string sCode, string sName, string sFile)
		{
			fsLanguageCode = sCode;
			fsLanguageName = sName;
			fsLanguageFile = sFile;
		}

		/// <summary>
		/// Example: name English with code en gives "English [en]".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} [{1}]", fsLanguageName, fsLanguageCode);
		}

		public string psLanguageCode
		{
			get { return fsLanguageCode; }
		}

		public string psLanguageName
		{
			get { return fsLanguageName; }
		}

		public string psLanguageFile
		{
			get { return fsLanguageFile; }
		}
	}

	//Tato trida slouzi k ukladani jednoho udaje do interniho katalogu
	//ukladame zde pouze odskok na metodu ktera se ma pri zmene
	//jazyka zavolat a priznak priority. Na zaklade priority
	//se do interniho seznamu pridavaji preklady popisku p
	public class CLocalizeMethod
	{
		/// <summary>
		/// Selects the pass in which gDoLocalize calls the method.
		/// </summary>
		LocalizePriority fePriority;
		Localizer.EventLocalizerMethod foMethod;

		public CLocalizeMethod(LocalizePriority ePriority, Localizer.EventLocalizerMethod oMethod)
		{
			fePriority = ePriority;
			foMethod   = oMethod;
		}

		public Localizer.EventLocalizerMethod poMethod
		{
			get { return foMethod; }
		}

		public LocalizePriority pePriority
		{
			get {return fePriority;}
		}
	}

	public class CFileInfo
	{
		private string fsDirectory;
		private string fsFileName;

		public CFileInfo()
		{
		}

		public string psDirectory
		{
			get {return fsDirectory;}
			set {fsDirectory = value;}
		}

		public string psFileName
		{
			get {return fsFileName;}
			set {fsFileName = value;}
		}

	}

	public class Format
	{
		/// <summary>
		/// Standard .NET format strings; number and currency default to "", which also stays when a
		/// language file gives none.
		/// </summary>
		private const string csDefaultTime = "g";
		private const string csDefaultDate = "d";
		private const string csDefaultDateTime = "t";
		private const string csDefaultNumber = "";
		private const string csDefaultCurrency = "";
		private string fsTime;
		private string fsDate;
		private string fsDateTime;
		private string fsNumber;
		private string fsCurrency;

		public Format()
		{
			fsTime  = csDefaultTime;
			fsDate  = csDefaultDate;
			fsDateTime = csDefaultDateTime;
			fsNumber = csDefaultNumber;
			fsCurrency = csDefaultCurrency;
		}

		public string psTime
		{
			get { return fsTime;}
			set {fsTime  = msCheckValue(value, csDefaultTime);}
		}
		public string psDate
		{
			get { return fsDate;}
			set {fsDate  = msCheckValue(value, csDefaultDate);}
		}
		public string psDateTime
		{
			get { return fsDateTime;}
			set {fsDateTime = msCheckValue(value, csDefaultDateTime);}
		}
		public string psNumber
		{
			get { return fsNumber;}
			set {fsNumber = msCheckValue(value, csDefaultNumber);}
		}
		public string psCurrency
		{
			get { return fsCurrency;}
			set {fsCurrency = msCheckValue(value, csDefaultCurrency);}
		}
		/// <summary>
		/// Null or "" gives the default, so psTime, psDate and psDateTime are never empty.
		/// </summary>
		private string msCheckValue(string sValue, string sDefault)
		{
			if (sValue == null || sValue == "")
				return sDefault;
			return sValue;
		}



	}

	public class CInstallationDir
	{
		public const string csDesktopDir = "DSK\\";
		public const string csDevicesDir = "DVC\\";
		public const string csHTMDir = "HTM\\";
		public const string csImagesDir = "IMG\\";
		public const string csLanguagesDir = "LNG\\";
		public const string csProjectDir = "PRJ\\";
		public const string csSystemDir = "SYS\\";
		public const string csTemplateDir = "TPL\\";
		public const string csReportDir = "RPT\\";
		public const string csHistoryDir = "HST\\";
		public const string csHelpDir = "HLP\\";
		public const string csIncDir = "INC\\";
		public const string csMHDir = "m@h\\";
		public const string csParDir = "PAR\\";
		public const string csDirDAF = "DAF\\";
		public const string csProjectBackupDir = "BAK\\";

        public const string csProfileRoot = "ExConfig\\";

		public const string csChmFileNameDefault = "ExConfig.chm";

        public const string csLanguageFileExt = "lng";
		public const string csDefaultIconExt = "ico";
		public const string csDeviceFileExt = "dvc";	
		public const string csParamDefs = "par";

		public const string csCatalogFile = "catalog.sys";
		public const string csDiagnosticSysFile = "diagnose.sys";
		/// <summary>
		/// Relative to psExePath, so the full path is psExePath + csAccessFileName.
		/// </summary>
		public const string csAccessFileName = csSystemDir + "access.sys";
		public const string csSystemFile = "system.sys";
		public const string csSystemFileLogo = "login.png";
		public const string csSystemFileToolbar = "toolbar.png";
		public const string csSystemFileIcon = "icon.ico";
		public const string csSystemFileSplash = "splash.png";
		public const string csSystemFileSystemCfg = "system.cfg";

		private static string fsExePath;
		private static string fsBinPath;
		/// <summary>
		/// With a debugger attached, data is taken from the working directory, otherwise from the
		/// executable's folder; psBinPath is always the executable's folder. Both paths end with a
		/// backslash.
		/// </summary>
		static CInstallationDir()
		{
			if(Debugger.IsAttached)
				fsExePath = System.Environment.CurrentDirectory + "\\";
			else
				fsExePath = System.Windows.Forms.Application.StartupPath + "\\";

			fsBinPath = System.Windows.Forms.Application.StartupPath + "\\";
		}

		public static string psExePath
		{
			get { return fsExePath; }
		}

		public static string psBinPath
		{
			get {return fsBinPath;}
		}

		//Uzivatelsky profil (nebo Documents and Settings)
		public static string psUserProfileRoot
		{
			get
			{
				// The folder is created under the local application data folder by whichever read
				// first finds it missing.
				string sResult =System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
				sResult += csProfileRoot;
				if (!System.IO.Directory.Exists(sResult))
					System.IO.Directory.CreateDirectory(sResult); 
				return sResult;
			}
		}

		/// <summary>
		/// Example: "gear" with "ico" gives psExePath + "IMG\gear.ico", while "gear.png" keeps its
		/// own extension. A dot anywhere counts, so "a.b" gets no extension added. Null returns
		/// null.
		/// </summary>
		public static string gsBuildIcoPath(string sFileName, string sDefaultExt)
		{
			const string csIconPath1 = "{0}{1}{2}";
			const string csIconPath2 = "{0}{1}{2}.{3}";
			if (sFileName == null) return null;
			string sFormat = csIconPath1;
			if (sFileName.IndexOf(".") == -1)
				sFormat = csIconPath2;
			string sResult;
			if (sFormat == csIconPath1)  //soubor je se suffixem
				sResult = string.Format(sFormat, fsExePath, csImagesDir, sFileName);
			else
				sResult = string.Format(sFormat, fsExePath, csImagesDir, sFileName, sDefaultExt);
 
			return sResult;
		}

		//navraci cestu k souboru s definici systemu
		public static string psSystemFilePath
		{
			get 
			{
				// Example: psExePath + "SYS\system.sys".
				return string.Format("{0}{1}{2}", fsExePath, csSystemDir, csSystemFile);
			}
		}




	}
}
