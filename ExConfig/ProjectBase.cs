/*
 * Keeps application options in a Desktop store and keeps project metadata in project XML. It also
 * holds the diagnostic objects and a part-with-coordinates record. Options.gLoadDesktop fills
 * every persisted option from the "options" section, with a default for each missing key. The
 * values are written back by two methods, gSaveDesktop and gSaveDesktopAdv. CProject keeps the
 * network id, name, description, creator, modifier and an installer. gLoadFromXMLProject fills
 * these from child nodes of the node it is given, and gSaveToXMLProject appends the same layout.
 * Before a file is overwritten, gbAllowRewriteProject compares that file's network id with the
 * network id of Globals.poProject.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Devices;
using Briritor.Data;
using Quabemex;

namespace ExConfig
{
   /// <summary>
   /// Holds the options in memory. Field initializers supply values until gLoadDesktop runs, and
   /// some of them differ from the load defaults. For example, fiRepeatDisconnectTime starts at 2
   /// but becomes 10 after a load that finds no key.
   /// </summary>
   public class Options
   {
      #region Constants
      /// <summary>
      /// Defaults passed to the desktop reader, which are used when a key is absent from the
      /// options section.
      /// </summary>
      public const bool cbGeneralAllowFunctionChangeInLink = false;
      public const bool cbGeneralStepByStepScan = true;
      public const bool cbGeneralCreateParamLog = false;
      public const bool cbGeneralAutoRediscovery = true;
      public const bool cbGeneralDisplayFunctionsInPartEdt = false;
      public const bool cbGeneralExpandTreeAfterProjectOpen = true;
      public const bool cbGeneralShowDeviceTooltip = false;
      public const bool cbGeneralStartMaximized = true;
      public const bool cbGeneralAutoDeviceLock = true;
      public const bool cbGeneralDemoMode = false;
      public const bool cbGeneralDisconnectFromRFIfIdle = true;
      public const int ciGeneralDisconnectFromRFIfIdleMinutes = 10;
      public const bool cbGeneralRepeatDisconnectFromRFIfIdle = true;
      public const int ciGeneralRepeatDisconnectFromRFIfIdleMinutes = 10;
      public const bool cbGeneralRepeatDisconnectAfterBattDec = true;
      public const int ciGeneralRepeatDisconnectAfterBattDecMinutes = 10;
      public const bool cbGeneralSaveProjectEvery = true;
      public const int ciGeneralSaveProjectEveryMinutes = 10;
      public const int ciPartWrapTextPixel = 250;
      public const bool cbShowTipsOnStart = true;
      public const bool cbShowInfoWhenEnteringLinkMode = true;
      /// <summary>
      /// The hex literals are larger than int.MaxValue, so unchecked keeps their bit pattern as a
      /// negative int instead of failing to compile.
      /// </summary>
      public const int ciGeneralModuleBackground = unchecked((int)0xFFF7FAC0);
      public const int ciGeneralSensorBackground = unchecked((int)0xFFFFFFFF);
      public const int ciGeneralActionBackground = unchecked((int)0xFFC6C68C);
      public const bool cbGeneralModuleBackground = true;
      public const bool cbGeneralSensorBackground = true;
      public const bool cbGeneralActionBackground = true;

      /// <summary>
      /// These strings are the stored section and key names, and they must stay exactly as written.
      /// If a key string is changed, values saved earlier are no longer found and the default is
      /// loaded in their place.
      /// </summary>
      private const string csSectionOptions = "options";
      private const string csKeyStepByStepScan = "stepbystepscan";
      private const string csKeyCreateParamLog = "createparamlog";
      private const string csKeyAutoRediscovery = "autorediscovery";
      private const string csKeyDisplayFunctionsInPartEdt = "displayfunctionsinpartedt";
      private const string csKeyAllowFuncChangeLink = "allowfuncchngelink";
      private const string csKeyShowDeviceTooltip = "showdevicetooltip";
      private const string csStartMaximized = "startmaximized";
      private const string csExpandTopologyAfterOpen = "expandtopologyafteropen";
      private const string csSelectedPage = "selectedpage";
      private const string csSelectedPageLink = "selectedpagelink";
      private const string csDemoMode = "demomode";
      private const string csDisconnectTime = "disconnecttime";
      private const string csDisconnectAutomatically = "autodisconnect";
      private const string csRepeatDisconnectTime = "repeatdisconnecttime";
      private const string csRepeatDisconnectByTime = "repeatdisconnectbytime";
      private const string csRepeatDisconnectPercent = "repeatdisconnectpercent";
      private const string csRepeatDisconnectByPercent = "repeatdisconnectbypercent";
      private const string csAutoSaveProject = "autosaveproject";
      private const string csAutoSaveProjectTime = "autosaveprojecttime";
      private const string csAutoLockDevice = "autolockdevice";
      private const string csAdvancedOptionVisible = "advanced";
      private const string csBackgroundSensor = "bgrdsensor";
      private const string csBackgroundModule = "bgrdmodule";
      private const string csBackgroundAction = "bgrdaction";
      private const string csBackgroundSensorEnabled = "bgrdsensorenable";
      private const string csBackgroundModuleEnabled = "bgrdmoduleenable";
      private const string csBackgroundActionEnabled = "bgrdactionenable";
      private const string csPartWrapPixels = "partwrappixels";
      private const string csShowTipsOnStart = "showtipsonstart";
      private const string csShowInfoLinkMode = "showinfolinkmode";


      #endregion

      #region Private Variables
      /// <summary>
      /// Both page strings stay null until gLoadDesktop reads them with an empty-string default.
      /// </summary>
      string fsSelectedPage;
      string fsSelectedPageLink;

      bool fbStepByStepScan = true;
      bool fbCreateParamLog = false;
      bool fbAutoRediscovery = true;
      bool fbDisplayFunctionsInPartEdt = false;
      bool fbAllowFunctionChangeLink = false;
      bool fbShowDeviceTooltip = true;
      bool fbStartMaximized = true;
      bool fbExpandTopologyAfterOpen = true;
      bool fbDemoMode = false;
      /// <summary>
      /// The desktop methods never read or write this flag; only its property changes it.
      /// </summary>
      bool fbDemoModeBoot = false;
      int fiDisconnectTime = 10;
      bool fbDisconnectAutomatically = true;
      int fiRepeatDisconnectTime = 2;
      bool fbRepeatDisconnectByTime = true;
      bool fbShowInfoWhenEnteringLinkMode = true;
      int fiRepeatDisconnectPercent = 5;
      bool fbRepeatDisconnectByPercent = true;
      bool fbAutoSaveProject = true;
      int fiAutoSaveProjectTime = 10;
      bool fbAutoLockDevice = true;
      /// <summary>
      /// Only the property changes this value; the desktop methods never read or write it.
      /// </summary>
      bool fbAdvancedOption = false;

      int fiPartWrapTextPixels = ciPartWrapTextPixel;
      bool fbShowTipsOnStart = cbShowTipsOnStart;

      /// <summary>
      /// The colours are 0 until gLoadDesktop replaces them with the stored values or the colour
      /// constants.
      /// </summary>
      int fiBackgroundModule = 0;
      int fiBackgroundSensor = 0;
      int fiBackgroundActor = 0;
      bool fbBackgroundModule = cbGeneralModuleBackground;
      bool fbBackgroundSensor = cbGeneralSensorBackground;
      bool fbBackgroundActor = cbGeneralActionBackground;
      #endregion

      #region Constructors
      public Options()
      {
      }
      #endregion

      #region Properties

      /// <summary>
      /// The properties below only expose the fields. They do not validate values, and they do not
      /// persist anything until a save method runs.
      /// </summary>
      public bool pbShowTipsOnStart
      {
         get { return fbShowTipsOnStart; }
         set { fbShowTipsOnStart = value; }
      }

      public int piPartWrapTextPixels
      {
         get { return fiPartWrapTextPixels; }
         set { fiPartWrapTextPixels = value; }
      }

      public int piBackgroundModule
      {
         get { return fiBackgroundModule; }
         set { fiBackgroundModule = value; }
      }
      public int piBackgroundActor
      {
         get { return fiBackgroundActor; }
         set { fiBackgroundActor = value; }
      }
      public int piBackgroundSensor
      {
         get { return fiBackgroundSensor; }
         set { fiBackgroundSensor = value; }
      }
      public bool pbBackgroundModule
      {
         get { return fbBackgroundModule; }
         set { fbBackgroundModule = value; }
      }
      public bool pbBackgroundActor
      {
         get { return fbBackgroundActor; }
         set { fbBackgroundActor = value; }
      }
      public bool pbBackgroundSensor
      {
         get { return fbBackgroundSensor; }
         set { fbBackgroundSensor = value; }
      }
      public bool pbAutoRediscovery
      {
         get { return fbAutoRediscovery; }
         set { fbAutoRediscovery = value; }
      }
      public bool pbStepByStepScan
      {
         get { return fbStepByStepScan; }
         set { fbStepByStepScan = value; }
      }
      public bool pbCreateParamLog
      {
         get { return fbCreateParamLog; }
         set { fbCreateParamLog = value; }
      }
      public bool pbDisplayFunctionsInPartEdt
      {
         get { return fbDisplayFunctionsInPartEdt; }
         set { fbDisplayFunctionsInPartEdt = value; }
      }
      public bool pbAutoLockDevice
      {
         get { return fbAutoLockDevice; }
         set { fbAutoLockDevice = value; }
      }
      public string psSelectedPageLink
      {
         get { return fsSelectedPageLink; }
         set { fsSelectedPageLink = value; }
      }
      public string psSelectedPage
      {
         get { return fsSelectedPage; }
         set { fsSelectedPage = value; }
      }
      public bool pbAllowFunctionChangeLink
      {
         get { return fbAllowFunctionChangeLink; }
         set { fbAllowFunctionChangeLink = value; }
      }
      public bool pbDemoMode
      {
         get { return fbDemoMode; }
         set { fbDemoMode = value; }
      }
      public bool pbDemoModeBoot
      {
         get { return fbDemoModeBoot; }
         set { fbDemoModeBoot = value; }
      }
      public bool pbAdvancedOption
      {
         get { return fbAdvancedOption; }
         set { fbAdvancedOption = value; }
      }
      public bool pbStartMaximized
      {
         get { return fbStartMaximized; }
         set { fbStartMaximized = value; }
      }
      public bool pbShowDeviceTooltip
      {
         get { return fbShowDeviceTooltip; }
         set { fbShowDeviceTooltip = value; }
      }
      public bool pbExpandTopologyAfterOpen
      {
         get { return fbExpandTopologyAfterOpen; }
         set { fbExpandTopologyAfterOpen = value; }
      }
      /// <summary>
      /// The diagnostic options are the ones the options dialog sets and saves, CZWVGlobals'.
      /// </summary>
      public Devices.Diagnostic.DiagnosticOptions poDiagnosticOptions
      {
         get { return ZWV.CZWVGlobals.poInstance.poDiagnosticOptions; }
      }
      public int piDisconnectTime
      {
         get { return fiDisconnectTime; }
         set { fiDisconnectTime = value; }
      }
      public bool pbDisconnectAutomatically
      {
         get { return fbDisconnectAutomatically; }
         set { fbDisconnectAutomatically = value; }
      }
      public int piRepeatDisconnectTime
      {
         get { return fiRepeatDisconnectTime; }
         set { fiRepeatDisconnectTime = value; }
      }
      public bool pbRepeatDisconnectByTime
      {
         get { return fbRepeatDisconnectByTime; }
         set { fbRepeatDisconnectByTime = value; }
      }
      public bool pbShowInfoWhenEnteringLinkMode
      {
         get { return fbShowInfoWhenEnteringLinkMode; }
         set { fbShowInfoWhenEnteringLinkMode = value; }
      }
      public int piRepeatDisconnectPercent
      {
         get { return fiRepeatDisconnectPercent; }
         set { fiRepeatDisconnectPercent = value; }
      }
      public bool pbRepeatDisconnectByPercent
      {
         get { return fbRepeatDisconnectByPercent; }
         set { fbRepeatDisconnectByPercent = value; }
      }
      public bool pbAutoSaveProject
      {
         get { return fbAutoSaveProject; }
         set { fbAutoSaveProject = value; }
      }
      public int piAutoSaveProjectTime
      {
         get { return fiAutoSaveProjectTime; }
         set { fiAutoSaveProjectTime = value; }
      }


      #endregion

      #region Menthods
      /// <summary>
      /// Overwrites each persisted field from the options section. Each read passes its own
      /// default, which is used when the key is missing. It leaves fbDemoModeBoot and
      /// fbAdvancedOption as they are. Call it before the save methods, otherwise they write the
      /// initializer values.
      /// </summary>
      public void gLoadDesktop(Desktop oDesktop)
      {
         // These first four keys are read here, but only gSaveDesktopAdv writes them back.
         fbStepByStepScan = oDesktop.gbReadBoolean(csSectionOptions, csKeyStepByStepScan, cbGeneralStepByStepScan);
         fbCreateParamLog = oDesktop.gbReadBoolean(csSectionOptions, csKeyCreateParamLog, cbGeneralCreateParamLog);
         fbAutoRediscovery = oDesktop.gbReadBoolean(csSectionOptions, csKeyAutoRediscovery, cbGeneralAutoRediscovery);
         fbDisplayFunctionsInPartEdt = oDesktop.gbReadBoolean(csSectionOptions, csKeyDisplayFunctionsInPartEdt, cbGeneralDisplayFunctionsInPartEdt);
         fbAllowFunctionChangeLink = oDesktop.gbReadBoolean(csSectionOptions, csKeyAllowFuncChangeLink, cbGeneralAllowFunctionChangeInLink);
         fbShowDeviceTooltip = oDesktop.gbReadBoolean(csSectionOptions, csKeyShowDeviceTooltip, cbGeneralShowDeviceTooltip);
         fbStartMaximized = oDesktop.gbReadBoolean(csSectionOptions, csStartMaximized, cbGeneralStartMaximized);
         fbExpandTopologyAfterOpen = oDesktop.gbReadBoolean(csSectionOptions, csExpandTopologyAfterOpen, cbGeneralExpandTreeAfterProjectOpen);
         fsSelectedPage = oDesktop.gsReadString(csSectionOptions, csSelectedPage, "");
         fsSelectedPageLink = oDesktop.gsReadString(csSectionOptions, csSelectedPageLink, "");
         fbDemoMode = oDesktop.gbReadBoolean(csSectionOptions, csDemoMode, cbGeneralDemoMode);
         fbDisconnectAutomatically = oDesktop.gbReadBoolean(csSectionOptions, csDisconnectAutomatically, cbGeneralDisconnectFromRFIfIdle);
         // When the key is missing, the named constant is used: disconnecttime becomes 10 here,
         // replacing the initializer value of 10 for the same field.
         fiDisconnectTime = oDesktop.giReadInteger(csSectionOptions, csDisconnectTime, ciGeneralDisconnectFromRFIfIdleMinutes);
         fiRepeatDisconnectTime = oDesktop.giReadInteger(csSectionOptions, csRepeatDisconnectTime, ciGeneralRepeatDisconnectFromRFIfIdleMinutes);
         fbRepeatDisconnectByTime = oDesktop.gbReadBoolean(csSectionOptions, csRepeatDisconnectByTime, cbGeneralRepeatDisconnectFromRFIfIdle);
         // These two reads use literal defaults rather than constants. A missing
         // repeatdisconnectpercent therefore gives 10, not the initializer value of 5.
         fiRepeatDisconnectPercent = oDesktop.giReadInteger(csSectionOptions, csRepeatDisconnectPercent, 10);
         fbRepeatDisconnectByPercent = oDesktop.gbReadBoolean(csSectionOptions, csRepeatDisconnectByPercent, true);
         fbAutoSaveProject = oDesktop.gbReadBoolean(csSectionOptions, csAutoSaveProject, cbGeneralSaveProjectEvery);
         fiAutoSaveProjectTime = oDesktop.giReadInteger(csSectionOptions, csAutoSaveProjectTime, ciGeneralSaveProjectEveryMinutes);
         fbAutoLockDevice = oDesktop.gbReadBoolean(csSectionOptions, csAutoLockDevice, cbGeneralAutoDeviceLock);

         //Background colors
         fiBackgroundActor = oDesktop.giReadInteger(csSectionOptions, csBackgroundAction, ciGeneralActionBackground);
         fiBackgroundSensor = oDesktop.giReadInteger(csSectionOptions, csBackgroundSensor, ciGeneralSensorBackground);
         fiBackgroundModule = oDesktop.giReadInteger(csSectionOptions, csBackgroundModule, ciGeneralModuleBackground);
         // The keys and constants named for "action" fill the fields named for "Actor", both here
         // and in the colour read above. Keep the two names paired when changing either one.
         fbBackgroundActor = oDesktop.gbReadBoolean(csSectionOptions, csBackgroundActionEnabled, cbGeneralActionBackground);
         fbBackgroundSensor = oDesktop.gbReadBoolean(csSectionOptions, csBackgroundSensorEnabled, cbGeneralSensorBackground);
         fbBackgroundModule = oDesktop.gbReadBoolean(csSectionOptions, csBackgroundModuleEnabled, cbGeneralModuleBackground);

         // Text in a part is wrapped at this many pixels, 250 when the key is missing.
         fiPartWrapTextPixels = oDesktop.giReadInteger (csSectionOptions, csPartWrapPixels, ciPartWrapTextPixel);
         fbShowTipsOnStart = oDesktop.gbReadBoolean(csSectionOptions, csShowTipsOnStart, cbShowTipsOnStart);
         fbShowInfoWhenEnteringLinkMode = oDesktop.gbReadBoolean(csSectionOptions, csShowInfoLinkMode, cbShowInfoWhenEnteringLinkMode);

      }
      /// <summary>
      /// Writes the everyday options but not the advanced scan keys, nor the auto-lock flag and the
      /// diagnostic options that CZWVGlobals saves, so saving here leaves their stored values untouched.
      /// </summary>
      public void gSaveDesktop(Desktop oDesktop)
      {
         oDesktop.gWriteBoolean(csSectionOptions, csKeyAllowFuncChangeLink, fbAllowFunctionChangeLink);
         oDesktop.gWriteBoolean(csSectionOptions, csKeyShowDeviceTooltip, fbShowDeviceTooltip);
         oDesktop.gWriteBoolean(csSectionOptions, csStartMaximized, fbStartMaximized);
         oDesktop.gWriteBoolean(csSectionOptions, csExpandTopologyAfterOpen, fbExpandTopologyAfterOpen);
         // The selected pages are saved whatever their current value, so a page chosen during the
         // session replaces the stored one.
         oDesktop.gWriteString(csSectionOptions, csSelectedPage, fsSelectedPage);
         oDesktop.gWriteString(csSectionOptions, csSelectedPageLink, fsSelectedPageLink);
         oDesktop.gWriteBoolean(csSectionOptions, csDemoMode, fbDemoMode);
         oDesktop.gWriteInteger(csSectionOptions, csDisconnectTime, fiDisconnectTime);
         oDesktop.gWriteBoolean(csSectionOptions, csDisconnectAutomatically, fbDisconnectAutomatically);
         oDesktop.gWriteInteger(csSectionOptions, csRepeatDisconnectTime, fiRepeatDisconnectTime);
         oDesktop.gWriteBoolean(csSectionOptions, csRepeatDisconnectByTime, fbRepeatDisconnectByTime);
         oDesktop.gWriteInteger(csSectionOptions, csRepeatDisconnectPercent, fiRepeatDisconnectPercent);
         oDesktop.gWriteBoolean(csSectionOptions, csRepeatDisconnectByPercent, fbRepeatDisconnectByPercent);
         // The auto-save minutes and the auto-save flag are written as separate keys, and
         // gLoadDesktop reads each one independently.
         oDesktop.gWriteInteger(csSectionOptions, csAutoSaveProjectTime, fiAutoSaveProjectTime);
         oDesktop.gWriteBoolean(csSectionOptions, csAutoSaveProject, fbAutoSaveProject);

         //Background colors
         oDesktop.gWriteInteger(csSectionOptions, csBackgroundAction, fiBackgroundActor);
         oDesktop.gWriteInteger(csSectionOptions, csBackgroundSensor, fiBackgroundSensor);
         oDesktop.gWriteInteger(csSectionOptions, csBackgroundModule, fiBackgroundModule);
         // The enable flags are stored apart from the colours, so turning a background off keeps
         // its colour for later.
         oDesktop.gWriteBoolean(csSectionOptions, csBackgroundActionEnabled, fbBackgroundActor);
         oDesktop.gWriteBoolean(csSectionOptions, csBackgroundSensorEnabled, fbBackgroundSensor);
         oDesktop.gWriteBoolean(csSectionOptions, csBackgroundModuleEnabled, fbBackgroundModule);

         oDesktop.gWriteInteger(csSectionOptions, csPartWrapPixels, fiPartWrapTextPixels);
         oDesktop.gWriteBoolean(csSectionOptions, csShowTipsOnStart, fbShowTipsOnStart);
         oDesktop.gWriteBoolean(csSectionOptions, csShowInfoLinkMode, fbShowInfoWhenEnteringLinkMode);
      }
      /// <summary>
      /// Writes the four scan and logging keys that gSaveDesktop skips. Together, the two save
      /// methods cover every key gLoadDesktop reads except autolockdevice.
      /// </summary>
      public void gSaveDesktopAdv(Desktop oDesktop)
      {
         oDesktop.gWriteBoolean(csSectionOptions, csKeyStepByStepScan, fbStepByStepScan);
         oDesktop.gWriteBoolean(csSectionOptions, csKeyAutoRediscovery, fbAutoRediscovery);
         oDesktop.gWriteBoolean(csSectionOptions, csKeyCreateParamLog, fbCreateParamLog);
         oDesktop.gWriteBoolean(csSectionOptions, csKeyDisplayFunctionsInPartEdt, fbDisplayFunctionsInPartEdt);
      }

      #endregion
   }

   /// <summary>
   /// Project metadata plus an installer object, serialized into project XML. The constructor
   /// registers mLocalize so that the overwrite warning can be translated.
   /// </summary>
   public class CProject
   {
      #region Constants
      /// <summary>
      /// The public node names describe the file layout that gbAllowRewriteProject walks: the root
      /// "project", then "properties", which holds "projectproperties" and "network".
      /// </summary>
      public const string csProjectFileRoot = "project";
      public const string csXmlPropertiesNode = "properties";
      public const string csXmlProjectNode = "projectproperties";
      const string csXmlCreatedNode = "created";
      public const string csXmlModifiedNode = "modified";
      const string csXmlAuthorNode = "author";
      const string csXmlDateNode = "date";
      const string csXmlNameNode = "name";
      const string csXmlDescriptionNode = "description";

      const string csXmlNetworkNode = "network";
      const string csXmlNetworkIdNode = "id";

      const string csXmlAttrValue = "value";
      const string csXmlAttrSurname = "surname";
      const string csXmlAttrFirstname = "firstname";
      const string csXmlAttrLogin = "login";
      public const string csXmlAttrDateTime = "datetime";
      public const string csXmlAttrDemoProject = "demoproject";
      #endregion
      #region Private Variables

      /// <summary>
      /// Both dates hold DateTime's default until gClear or a load assigns them.
      /// </summary>
      DateTime fdtCreatedDateTime;
      DateTime fdtModifiedDateTime;

      string fsNetworkId = "";
      string fsName = "";
      string fsDescription = "";
      string fsVersion = "";
      string fsToolVersion = "";

      string fsCreatedSurname = "";
      string fsCreatedFirstname = "";
      string fsCreatedLogin = "";

      string fsModifiedSurname = "";
      string fsModifiedFirstname = "";
      string fsModifiedLogin = "";
      /// <summary>
      /// The file name starts as null, and the string fields start as empty text.
      /// </summary>
      string fsFileName = null;
      Briritor.Data.CInstaller foInstaller;
      bool fbDemoProject = false;
      #endregion

      #region Constructors
      /// <summary>
      /// Each instance creates its own installer and registers its localize callback with
      /// Localizer.
      /// </summary>
      public CProject()
      {
         foInstaller = new CInstaller();
         Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
      }
      #endregion

      #region Properties
      public string psNetworkId { get { return fsNetworkId; } set { fsNetworkId = value; } }
      public string psFileName { get { return fsFileName; } set { fsFileName = value; } }
      public string psVersion { get { return fsVersion; } set { fsVersion = value; } }
      public string psToolVersion { get { return fsToolVersion; } set { fsToolVersion = value; } }
      public string psName { get { return fsName; } set { fsName = value; } }
      public string psDescription { get { return fsDescription; } set { fsDescription = value; } }
      public string psCreatedSurname { get { return fsCreatedSurname; } set { fsCreatedSurname = value; } }
      public string psCreatedFirstname { get { return fsCreatedFirstname; } set { fsCreatedFirstname = value; } }
      public string psCreatedLogin { get { return fsCreatedLogin; } set { fsCreatedLogin = value; } }
      /// <summary>
      /// Formatted on every read with Localizer's current date-time format. It has no setter;
      /// assign the raw value through pdtCreatedDateTime.
      /// </summary>
      public string psCreatedDateTime
      {
         get
         {
            string sFormat = Localizer.poFormat.psDateTime;
            return this.fdtCreatedDateTime.ToString(sFormat);
         }
      }
      public string psModifiedSurname { get { return fsModifiedSurname; } set { fsModifiedSurname = value; } }
      public string psModifiedFirstname { get { return fsModifiedFirstname; } set { fsModifiedFirstname = value; } }
      public string psModifiedLogin { get { return fsModifiedLogin; } set { fsModifiedLogin = value; } }
      /// <summary>
      /// Returns "" when the login is blank after trimming. Otherwise it returns "first sur
      /// [login]" with only the ends trimmed. For example, first "A", surname "" and login "u" give
      /// "A  [u]", with the double space kept inside.
      /// </summary>
      public string psModifiedBy
      {
         get
         {
            string s = psModifiedLogin;
            if (s.Trim() != "")
               return String.Format("{0} {1} [{2}]", psModifiedFirstname, psModifiedSurname, s).Trim();
            else
               return "";
         }
      }
      /// <summary>
      /// Same rule as psModifiedBy, applied to the creator fields; a blank login hides the names.
      /// </summary>
      public string psCreatedBy
      {
         get
         {
            string s = psCreatedLogin;
            if (s.Trim() != "")
               return String.Format("{0} {1} [{2}]", psCreatedFirstname, psCreatedSurname, s).Trim();
            else
               return "";
         }
      }
      public string psModifiedDateTime
      {
         get
         {
            string sFormat = Localizer.poFormat.psDateTime;
            return this.fdtModifiedDateTime.ToString(sFormat);
         }
      }
      /// <summary>
      /// These setters exist so that loaders and callers can set the raw dates that the string
      /// properties format.
      /// </summary>
      public DateTime pdtCreatedDateTime
      {
         set { fdtCreatedDateTime = value; }
      }
      public DateTime pdtModifiedDateTime
      {
         set { fdtModifiedDateTime = value; }
      }
      public bool pbDemoProject
      {
         get { return fbDemoProject; }
         set { fbDemoProject = value; }
      }
      public CInstaller poInstaller
      {
         get { return foInstaller; }
         set { foInstaller = value; }
      }
      #endregion

      #region Prozeduren
      /// <summary>
      /// Resets the network id, name, description, installer and both person records, and stamps
      /// both dates with the current time. The version strings, the file name and the demo flag are
      /// left unchanged.
      /// </summary>
      public void gClear()
      {
         fsNetworkId = "";
         fsName = "";
         fsDescription = "";

         foInstaller.gClear();

         fsCreatedLogin = "";
         fsCreatedSurname = "";
         fsCreatedFirstname = "";
         fdtCreatedDateTime = DateTime.Now;

         fsModifiedLogin = "";
         fsModifiedSurname = "";
         fsModifiedFirstname = "";
         fdtModifiedDateTime = DateTime.Now;
      }
      /// <summary>
      /// Reads the value attribute of the "id" child. A null result leaves the current network id
      /// in place.
      /// </summary>
      void mLoadNetProperties(XmlNode oRootNode)
      {
         string s = Lib.gsXmlNodeAttr(oRootNode, csXmlNetworkIdNode, csXmlAttrValue);
         if (s != null) fsNetworkId = s;
      }
      /// <summary>
      /// Parses text shaped as day.month.year followed by a space and hh:mm:ss. The colons are
      /// removed, and the time is cut into two-character pairs. For example, "14:07:09" becomes
      /// "140709", which gives 14, 7 and 9. Each unparsable piece falls back to the default given
      /// for it. Missing parts, a short time or an impossible date raise an exception, and the
      /// catch block then returns the current time.
      /// </summary>
      DateTime mdtParseDateTime(string s)
      {
         try
         {
            string[] astr = s.Split(' ');
            string sDate = astr[0];
            string sTime = astr[1].Replace(":", "");
            string[] asDateItems;
            asDateItems = sDate.Split('.');
            DateTime dt = new DateTime(Lib.giStrToIntDef(asDateItems[2], 2007), Lib.giStrToIntDef(asDateItems[1], 1), Lib.giStrToIntDef(asDateItems[0], 1),
               Lib.giStrToIntDef(sTime.Substring(0, 2), 0),
               Lib.giStrToIntDef(sTime.Substring(2, 2), 0),
               Lib.giStrToIntDef(sTime.Substring(4, 2), 0));
            return dt;
         }
         catch (Exception)
         {
            return DateTime.Now;
         }
      }
      /// <summary>
      /// Versions below 1.1 store no demo flag, so the current mode is used instead. From 1.1 on,
      /// the flag is read, and a demo project opened outside demo mode throws before the name and
      /// the other fields are read.
      /// </summary>
      void mLoadProjectProperties(XmlNode oRootNode, Version oVersion, bool bIsInDemoMode)
      {
         if (oVersion < new Version(1, 1))
         {
            fbDemoProject = bIsInDemoMode;
         }
         else
         {
            fbDemoProject = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oRootNode, csXmlNameNode, csXmlAttrDemoProject));
            if (!bIsInDemoMode && fbDemoProject)
               throw new ExceptionDemoProjectInRealMode("");
         }
         // Each attribute is applied only when it is present, so missing entries keep whatever
         // gClear or an earlier load left.
         string s = Lib.gsXmlNodeAttr(oRootNode, csXmlNameNode, csXmlAttrValue);
         if (s != null) fsName = s;
         // The description is the element's inner text, not an attribute.
         XmlNode oNode = oRootNode[csXmlDescriptionNode];
         if (oNode != null) fsDescription = oNode.InnerText;
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlCreatedNode, csXmlAttrDateTime);
         if (s != null) fdtCreatedDateTime = mdtParseDateTime(s);

         s = Lib.gsXmlNodeAttr(oRootNode, csXmlCreatedNode, csXmlAttrLogin);
         if (s != null) fsCreatedLogin = s;
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlCreatedNode, csXmlAttrSurname);
         if (s != null) fsCreatedSurname = s;
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlCreatedNode, csXmlAttrFirstname);
         if (s != null) fsCreatedFirstname = s;

         s = Lib.gsXmlNodeAttr(oRootNode, csXmlModifiedNode, csXmlAttrDateTime);
         if (s != null) fdtModifiedDateTime = mdtParseDateTime(s);
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlModifiedNode, csXmlAttrLogin);
         if (s != null) fsModifiedLogin = s;
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlModifiedNode, csXmlAttrSurname);
         if (s != null) fsModifiedSurname = s;
         s = Lib.gsXmlNodeAttr(oRootNode, csXmlModifiedNode, csXmlAttrFirstname);
         if (s != null) fsModifiedFirstname = s;
      }
      /// <summary>
      /// Expects the document root. It walks properties and then projectproperties, and returns
      /// null when either node is missing, without changing this instance.
      /// </summary>
      public string gsGetProjectName(XmlNode oRootNode)
      {
         XmlNode oNode = oRootNode[csXmlPropertiesNode];
         if (oNode == null) return null;
         XmlNode oPrjNode = oNode[csXmlProjectNode];
         if (oPrjNode == null) return null;
         string s = Lib.gsXmlNodeAttr(oPrjNode, csXmlNameNode, csXmlAttrValue);
         return s;
      }
      /// <summary>
      /// Here the node passed in must directly contain "network" and "projectproperties", which is
      /// the role of the properties element in the layout that gbAllowRewriteProject reads. The
      /// installer is loaded even when both children are missing.
      /// </summary>
      public void gLoadFromXMLProject(XmlNode oRootNode, Version oVersion, bool bIsInDemoMode)
      {
         XmlNode oNetNode = oRootNode[csXmlNetworkNode];
         if (oNetNode != null) mLoadNetProperties(oNetNode);
         XmlNode oPrjNode = oRootNode[csXmlProjectNode];
         if (oPrjNode != null) mLoadProjectProperties(oPrjNode, oVersion, bIsInDemoMode);
         foInstaller.gLoadFromXml(oRootNode, oVersion);
      }
      /// <summary>
      /// Appends an "id" element that carries the network id in its value attribute, which
      /// mLoadNetProperties reads back.
      /// </summary>
      void mSaveNetProperties(XmlNode oRootNode)
      {
         XmlNode oIdElement = oRootNode.OwnerDocument.CreateElement(csXmlNetworkIdNode);
         XmlAttribute oValAttr = oIdElement.OwnerDocument.CreateAttribute(csXmlAttrValue);
         oValAttr.Value = fsNetworkId;
         oIdElement.Attributes.Append(oValAttr);
         oRootNode.AppendChild(oIdElement);
      }
      /// <summary>
      /// Writes the name, description, creator and modifier. The demo flag goes onto the name
      /// element, and version 1.1 and later loads read it from there.
      /// </summary>
      void mSaveProjectProperties(XmlNode oRootNode)
      {
         XmlNode oNode = Lib.goAppendNewElement(oRootNode, csXmlNameNode);
         Lib.gSetNodeAttr(oNode, csXmlAttrValue, fsName);
         Lib.gSetNodeAttr(oNode, csXmlAttrDemoProject, Lib.gsBoolToString(fbDemoProject));
         XmlNode oNode2 = oRootNode.OwnerDocument.CreateElement(csXmlDescriptionNode);
         oNode2.InnerText = fsDescription;
         oRootNode.AppendChild(oNode2);

         //Erstelldatum
         oNode = Lib.goAppendNewElement(oRootNode, csXmlCreatedNode);
         // mdtParseDateTime reads this text back, so the format from Lib.gsDateTimeToStr must
         // match the day.month.year hh:mm:ss shape it expects.
         Lib.gSetNodeAttr(oNode, csXmlAttrDateTime, Lib.gsDateTimeToStr(fdtCreatedDateTime));
         Lib.gSetNodeAttr(oNode, csXmlAttrLogin, fsCreatedLogin);
         Lib.gSetNodeAttr(oNode, csXmlAttrSurname, fsCreatedSurname);
         Lib.gSetNodeAttr(oNode, csXmlAttrFirstname, fsCreatedFirstname);

         //Aenderungsdatum
         oNode = Lib.goAppendNewElement(oRootNode, csXmlModifiedNode);
         Lib.gSetNodeAttr(oNode, csXmlAttrDateTime, Lib.gsDateTimeToStr(fdtModifiedDateTime));
         Lib.gSetNodeAttr(oNode, csXmlAttrLogin, fsModifiedLogin);
         Lib.gSetNodeAttr(oNode, csXmlAttrSurname, fsModifiedSurname);
         Lib.gSetNodeAttr(oNode, csXmlAttrFirstname, fsModifiedFirstname);
      }
      /// <summary>
      /// Only appends and never removes existing children. Calling it twice on the same node
      /// duplicates the elements, and a load then takes the first match by name.
      /// </summary>
      public void gSaveToXMLProject(XmlNode oRootNode)
      {
         XmlNode oNetNode = oRootNode.OwnerDocument.CreateElement(csXmlNetworkNode);
         oRootNode.AppendChild(oNetNode);
         mSaveNetProperties(oNetNode);

         XmlNode oPrjNode = oRootNode.OwnerDocument.CreateElement(csXmlProjectNode);
         oRootNode.AppendChild(oPrjNode);
         mSaveProjectProperties(oPrjNode);

         foInstaller.gSaveToXml(oRootNode);
      }

      /// <summary>
      /// Returns false, after a warning, only when the target file carries a non-empty network id
      /// that differs from the active project's id. Demo projects, files with another root or no
      /// properties, an empty id, and any exception during reading all return true.
      /// </summary>
      public bool gbAllowRewriteProject(string sFile)
      {
         // The comparison uses the global active project, not this instance.
         string sNetID = Globals.poProject.psNetworkId;
         try
         {
            string sXml = ZipHandler.gsLoad(sFile);
            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(sXml);
            XmlNode oRootNode = oDoc.DocumentElement;
            if (oRootNode == null) return true;
            if (oRootNode.Name != CProject.csProjectFileRoot) return true;
            XmlNode oProperties = oRootNode[CProject.csXmlPropertiesNode];
            if (oProperties == null) return true;
            XmlNode oPrjNode = oProperties[CProject.csXmlProjectNode];
            string s;
            if (oPrjNode != null)
            {
               s = Lib.gsXmlNodeAttr(oPrjNode, csXmlNameNode, csXmlAttrDemoProject);
               // A target file marked as a demo project can be overwritten whatever network id it
               // holds.
               if (Lib.gbStringToBool(s)) return true;
            }
            XmlNode oNetNode = oProperties[csXmlNetworkNode];
            string sReadedID = Lib.gsXmlNodeAttr(oNetNode, csXmlNetworkIdNode, csXmlAttrValue);
            if (Lib.gbNullOrEmpty(sReadedID)) return true;
            if (sReadedID == sNetID) return true;
            // The file path is placed into the localized text at {0}.
            Messages.MsgWarning(CApplication.poApp.poDialogOwner, String.Format(fsMsgProjectOverwriteDiffNetID, sFile));
            return false;
         }
         catch
         {
            return true;
         }
      }
      #region Localizing
      /// <summary>
      /// Replaces the message with the text from Localizer, passing the current text as the
      /// fallback.
      /// </summary>
      private void mLocalize()
      {
         fsMsgProjectOverwriteDiffNetID = Localizer.gsText(1000, 225, fsMsgProjectOverwriteDiffNetID);
      }
      /// <summary>
      /// A static field, so every registered instance rewrites the same shared text.
      /// </summary>
      static string fsMsgProjectOverwriteDiffNetID =
      "The Network ID in the selected goal project '{0}' is different from the network ID of active project. The selected project cannot be overwritten!";
      #endregion

      #endregion
   }

   /// <summary>
   /// Both objects live in static fields. Each new instance replaces them for all instances, and
   /// the properties return null until one is constructed.
   /// </summary>
   public class Diagnostic
   {
      #region Constants
      #endregion

      #region Private Variables
      static DiagDevices foDiagDevices;
      static Devices.Diagnostic.DiagMatrix foDiagMatrix;
      #endregion

      #region Constructors
      public Diagnostic()
      {
         foDiagDevices = new DiagDevices();
         foDiagMatrix = new Devices.Diagnostic.DiagMatrix();
      }
      #endregion

      #region Properties
      public DiagDevices poDiagDevices { get { return foDiagDevices; } }
      public Devices.Diagnostic.DiagMatrix poDiagMatrix { get { return foDiagMatrix; } }
      #endregion
   }
   /// <summary>
   /// Pairs a device part with X and Y coordinates. Y is a public field and X is a property, but
   /// both are read and written in the same way.
   /// </summary>
   public class CPartPosition
   {
      private DevicePart foPart;
      private int fiX;
      public int piY;
      public DevicePart poPart
      { get { return foPart; } set { foPart = value; } }
      public int piX
      { get { return fiX; } set { fiX = value; } }

      public CPartPosition()
      {
      }
   }
}
