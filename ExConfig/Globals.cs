using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using Quabemex;
using Briritor.Data;
using Devices;

namespace ExConfig
{
	public class Globals
	{
	#region properties

	/// <summary>
	/// mbLoadSystemConfig keeps this value when the config has no lock element and replaces it
	/// otherwise.
	/// </summary>
	static string fsLock = "__ExConfig__";

	static Desktops foDesktops = null;
	public static Desktops goDesktops
		{
		get {
			if (foDesktops == null)
				foDesktops = new Desktops();
			return foDesktops;
			}
		}

	static Devices.LinkControler foLinkControler = null;
	public static Devices.LinkControler poLinkControler
		{
		get {
			if (foLinkControler == null)
				foLinkControler = new Devices.LinkControler();
			return foLinkControler;
			}
		}

	static Devices.Topology foTopology = null;
	public static Devices.Topology poTopology
		{
		get {
			if (foTopology == null)
				foTopology = new Devices.Topology();
			return foTopology;
			}
		}

	static Icons foIcons = null;
	public static Icons poIcons
		{
		get {
			if (foIcons == null)
				foIcons = new Icons();
			return foIcons;
			}
		}

	static Options foOptions = null;
	public static Options poOptions	{
		get {
			if (foOptions == null)
				{
				foOptions = new Options();
				// Goes through goDesktops, so the first read of poOptions also creates Desktops.
				// The desktop is loaded only once, when Options is created.
				foOptions.gLoadDesktop(Globals.goDesktops.poActive);
				}
			return foOptions;
			}
		}

	static GraphPos foGraphPos = null;
	public static GraphPos poGraphPos 
		{
		get {
			if (foGraphPos == null) 
				foGraphPos = new GraphPos();
			return foGraphPos;
			}	
		}
	
	static Devices.DeviceList foDevices = null;
	public static Devices.DeviceList poDevices	
		{
		get {
			if (foDevices == null)
				foDevices = new Devices.DeviceList(true);
			return foDevices;
			}
		}

	static CProject foProject = null;
	public static CProject poProject
		{
		get {
			if (foProject == null)
				foProject = new CProject();
			return foProject;
			}
		}

	static RightManager foRightManager = null;
	public static RightManager poRightManager
		{
		get {
			if (foRightManager == null)
				{
				foRightManager = new Briritor.Data.RightManager();
				}
			return foRightManager;
			}
		}

	static Devices.CDeviceHandler foDeviceHandler = null;
	public static Devices.CDeviceHandler poDeviceHandler
		{
		get {
			if (foDeviceHandler == null)
				{
				// The demo or real choice is fixed at first access. A later change to pbDemoMode
				// only takes effect if the setter assigns a new handler.
				if (poOptions.pbDemoMode)
					foDeviceHandler = new Devices.CZWaveDemoHandler();
				else
					foDeviceHandler = new  Devices.CZWaveHandler();
				// Only handlers created here are loaded. A handler assigned through the setter is
				// stored as given.
				mLoadHandler(foDeviceHandler);
				}
		return foDeviceHandler;
		}
		set {foDeviceHandler = value;}
		}

	/// <summary>
	/// The handler's texts and its section come from SYS\zwv.hnr, the way CHandlerList.gLoadFromXml
	/// loads a handler; frmMain.gInit then calls its gbInit.
	/// </summary>
	static void mLoadHandler(Devices.CDeviceHandler oHandler)
		{
		string sFile = CInstallationDir.psExePath + @"SYS\zwv.hnr";
		XmlDocument oDoc = CXMLPreprocessor.goGetXml(sFile, CInstallationDir.psExePath + @"PRJ\", false);
		CLocalizerEx oLocalizer = new CLocalizerEx();
		// The localizer is attached to the handler before gScanXml fills it from the document. The
		// handler then loads from that same document using its own assembly.
		oHandler.gSetLocalizerEx(oLocalizer);
		oLocalizer.gScanXml(oDoc.DocumentElement, sFile);
		oHandler.gbLoadFromXml(Assembly.GetAssembly(oHandler.GetType()), oDoc);
		Localizer.gRegister(new Localizer.EventLocalizerMethod(oHandler.gLocalize), LocalizePriority.lpDependOnIndependent);
		}

	/// <summary>
	/// These branding fields stay null, or Color's default, until gbInit has processed the system
	/// file.
	/// </summary>
	static Image foSplashImage = null;
	public static Image poSplashImage
		{
		get {return foSplashImage;}
		}

	static Icon foMainIcon = null;
	public static Icon poMainIcon
		{
		get {return foMainIcon;}
		}

	static Color foToolbarColor;
	public static Color poToolbarColor
		{
		get {return foToolbarColor;}
		}

	static Image foLogoImage;
	public static Image poLogoImage
		{
		get {return foLogoImage;}
		}

	static Image foToolbarImage;
	public static Image poToolbarImage
		{
		get {return foToolbarImage;}
		}

	#region Copyright
	static string fsCopyright;
	static string fsWww;
	static string fsBrand;

	public static string psLock
		{
		get { return fsLock; }
		}

	public static string psWww
		{
		get {return fsWww;}
		}

	public static string psBrand
		{
		get {return fsBrand;}
		}

	public static string psCopyright
		{
		get
			{
			return fsCopyright;
			}
		}
#endregion

	#endregion

	#region load settings from System File

	#region Images
	/// <summary>
	/// Extracts one zip entry into memory and decodes it as an image. Any failure, including a
	/// missing entry, becomes a warning and a null return instead of an exception. The stream is
	/// not disposed, and Image.FromStream needs its stream open for the image's lifetime.
	/// </summary>
	static Image moGetSystemImage(string sImage)
		{
		try
			{
			MemoryStream ms;
			if (!ZipHandler.gbLoadSingleFileFromZip(CInstallationDir.psSystemFilePath, sImage, out ms))
				throw new Exception("Unable unpack " + sImage);
			// Rewinds so decoding starts at the first byte of the extracted data.
			ms.Position = 0;
			Image oImage = Image.FromStream(ms);
			return oImage;
			}
		catch(Exception e)
			{
			mWarning(e.Message);
			return null;
			}
		}

	/// <summary>
	/// Same pattern as moGetSystemImage, but decodes an Icon. Returns null after a warning on
	/// failure.
	/// </summary>
	static Icon moGetSystemIcon(string sImage)
		{
		try
			{
			MemoryStream ms;
			if (!ZipHandler.gbLoadSingleFileFromZip(CInstallationDir.psSystemFilePath, sImage, out ms))
				throw new Exception("Unable unpack " + sImage);
			ms.Position = 0;
			Icon oIcon = new Icon(ms);
			return oIcon;
			}
		catch(Exception e)
			{
			mWarning(e.Message);
			return null;
			}
		}
#endregion

	static void mWarning(string sMessage)
	{
		Briritor.Data.Messages.MsgWarning(null, sMessage);
	}

	static void mSystemElementNotFound(string sElement)
	{
		mWarning(String.Format("{0}: element {1} not found", CInstallationDir.csSystemFileSystemCfg, sElement));
	}

	/// <summary>
	/// Reads the named child's value attribute. If it is absent and sDefault is given, sDefault is
	/// returned. With a null default it warns and returns null, so a null default marks a required
	/// element.
	/// </summary>
	static string msLoadSystemConfigValue(XmlNode oParentNode, string sNodeName, string sDefault)
	{
		string sValue = Quabemex.Lib.gsXmlNodeAttr(oParentNode, sNodeName, "value");
		if (sValue == null)
			{
			if (sDefault != null)
				return sDefault;
			mSystemElementNotFound(sNodeName);
			}

		return sValue;
	}

	static bool mbLoadSystemConfig()
	{
		MemoryStream ms;
		if (!ZipHandler.gbLoadSingleFileFromZip(CInstallationDir.psSystemFilePath, CInstallationDir.csSystemFileSystemCfg, out ms))
			{
			mWarning(String.Format("Unable unpack: [{0}] from [{1}]", CInstallationDir.csSystemFileSystemCfg, CInstallationDir.csSystemFile));
			return false;
			}

		try
			{
			string sConfig = null;
			using(StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8))
				{
				sConfig = sr.ReadToEnd();
				}

			XmlDocument oXmlDoc = new XmlDocument();
			oXmlDoc.LoadXml(sConfig);

			XmlNode oXmlNode = oXmlDoc.DocumentElement["system"];
			if (oXmlNode == null)
				{
				mSystemElementNotFound("system");
				return false;
				}

			fsCopyright = msLoadSystemConfigValue(oXmlNode, "copyright", null);
			fsLock = msLoadSystemConfigValue(oXmlNode, "lock", fsLock);
			fsWww = msLoadSystemConfigValue(oXmlNode, "www", null);
			fsBrand = msLoadSystemConfigValue(oXmlNode, "brand", null);

			string sColor = msLoadSystemConfigValue(oXmlNode, "toolbarcolor", null);
			// Color.FromArgb reads the int as a packed ARGB value, and 0 is the default passed to
			// giHexToIntDef. A missing toolbarcolor only warns and does not change the return
			// value.
			foToolbarColor = Color.FromArgb(Lib.giHexToIntDef(sColor, 0));

			return (fsCopyright != null && fsWww != null && fsBrand != null);
			}
		catch(Exception e)
			{
			mWarning(e.Message);
			return false;
			}
	}


	/// <summary>
	/// The zip is rejected before any extraction if listing fails or any entry is unencrypted. All
	/// four pictures are attempted and the config is loaded even after a failure, so each problem
	/// raises its own warning. The result is false if any picture is null or the config load
	/// failed.
	/// </summary>
	static bool mbProcessSystemFile()
	{
		ZipItemList olist;
		if (!ZipHandler.gbGetZipFileList(CInstallationDir.psSystemFilePath, out olist, true))
			return false;	

		foreach(ZipItem o in olist)
			if (!o.bEncypted)
				return false;	// system file must be encrypted otherwise is not valid

		foLogoImage = moGetSystemImage(CInstallationDir.csSystemFileLogo);
		foSplashImage = moGetSystemImage(CInstallationDir.csSystemFileSplash);
		foToolbarImage = moGetSystemImage(CInstallationDir.csSystemFileToolbar);
		foMainIcon = moGetSystemIcon(CInstallationDir.csSystemFileIcon);

		bool bResult = mbLoadSystemConfig();

		if (foMainIcon == null || foSplashImage == null ||
			foLogoImage == null || foToolbarImage == null)
			return false;

		return bResult;
	}
	#endregion

	#region version
	public static System.Version poAppVersion
		{
		get {return Assembly.GetExecutingAssembly().GetName().Version;}
		}

	public static string psAppVersion
		{
		get {return Lib.gsFormatVersion(poAppVersion);}
		}

	public static string psViewAppVersion
		{
		// Prefixes the formatted version with the localized application name from catalog 1.
		get {return String.Format("{0} {1}", Localizer.gsText(1, (int)Localizer.EnumExConfigApp.eaExConfigApp), psAppVersion);}
		}
	#endregion

		/// <summary>
		/// Adds a warning naming the system file path. The caller decides what to do with false.
		/// </summary>
		public static bool gbInit()
		{
			bool bResult = true;

			if (!mbProcessSystemFile())
			{
				mWarning(String.Format("Unable to load system file [{0}]. Application terminated.", Briritor.Data.CInstallationDir.psSystemFilePath));
				bResult = false;
			}

			return bResult;
		}
}
}
