/*
 * Models one part of a device, such as a sensor, an actuator or a module. It is filled from a
 * device-definition XML node, keeps per-project values, and draws itself on a diagram.
 * gLoadFromDvcXml reads the definition: kind, link limits, hardware strings, generic type,
 * in/out/local function lists, function dependency tables, used parameters and details; in
 * localize-only mode it refreshes only names, icons, parameters and details. gAssign copies
 * definition data from a prototype part, and gApplyFunctionDependency prunes function lists using
 * the dependency tables held by that prototype. gLoadFromProjectXml and gSaveToProjectXml
 * round-trip location, order, fixed view, module identity, parameter values, local-function
 * parameters and details under a "part" element. gDraw, gDrawTransparent and geCheckHit render and
 * hit-test a 48x48 icon box plus a 12-pixel fixed-view checkbox.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Briritor.Data;

using Quabemex;

/* 
** Legt die Standard Knoten von der Sensoren und Aktoren fest.
*/

namespace Devices
{
  /// <summary>
  /// The owner Device is used for name-change notification, shared parameters and every dependency
  /// check.
  /// </summary>
  public class DevicePart : IParamList
  {
    /*
    ** Events
    */
    public delegate void EventPartChanged(object sender, EventArgs e);
    /// <summary>
    /// Raised only through gInvokeDetailActivateChanged, which hands the affected detail to
    /// subscribers.
    /// </summary>
    public delegate void EventDetailActivateChanged(DevicePartDetail oDetail);

    /// <summary>
    /// Raised by gPartChanged with a new empty EventArgs and this part as sender.
    /// </summary>
    public event EventPartChanged pevPartChanged;
    public event EventDetailActivateChanged pevDetailActivateChanged;
    
    /*
    ** Bereich fuer jede statische Daten : nur einlesen
    */
    protected const int ciCheckBoxSize = 12;
    /// <summary>
    /// The checkbox sits at fDiaPos shifted by these offsets. For a part at (100,50), the 12x12 box
    /// spans (90,40) to (102,52), so it overlaps the icon's top-left corner by 2 pixels.
    /// </summary>
    protected const int ciCheckBoxRelPosX = -10;
    protected const int ciCheckBoxRelPosY = -10;
    protected const string csTagIdCounter = "{idcounter}";
    /// <summary>
    /// Element names in the device-definition XML; most values are read from the "value" attribute
    /// (csGenericValue) of these child elements.
    /// </summary>
    protected const string csDvcElementName = "name";
    protected const string csDvcElementKind = "kind";
    protected const string csDvcElementIcon = "icon";
    protected const string csDvcElementSmallIcon = "smallicon";
    protected const string csDvcElementLinkCount = "linkcount";
    protected const string csDvcElementInLinkCount = "inlinkcount";
    protected const string csDvcElementOutLinkCount = "outlinkcount";
    protected const string csDvcElementFreeOutput = "freeoutput";
    protected const string csDvcElementHwPart = "hwpart";
    protected const string csDvcElementHwReport = "hwreport";
    protected const string csDvcElementHwInstance = "hwinstance";
	protected const string csXmlElementActiveChanged = "activechanged";
    protected const string csDvcElementInFunction = "infunctions";
    protected const string csDvcElementOutFunction = "outfunctions";
    protected const string csDvcElementLocalFunction = "localfunctions";
    protected const string csDvcElementFunction = "function";
    protected const string csDvcElementFunctionId = "id";
    public const string csDvcPartId = "id";
    protected const string csDvcPartGenericType = "generictype";
    protected const string csDvcPartUsedParam = "usedparameters";
    protected const string csDvcPartParamId = "id";
    /*
    ** Element aus der part.xml Datei 
    */
    public const string csPartXml = "part";
    /// <summary>
    /// Attribute names on the project "part" element, written by gSaveToProjectXml and read back by
    /// gLoadFromProjectXml.
    /// </summary>
    protected const string csPartXmlLocation = "location";
    protected const string csPartXmlLocationOrder = "locationorder";
    protected const string csPartXmlFixedView = "fixedview";
    public const string csPartXmlId = "partid";
    protected const string csPartXmlName = "name";
    protected const string csXmlLinkChanged = "linkchanged";
    protected const string csPartModuleInstance = "moduleinstance";
    protected const string csXmlLocalFuncs = "localfunctions";
    protected const string csXmlLocalFunc = "function";
    protected const string csXmlLocalId = "id";
    public const string csXmlNodeDetails = "partdetails";
    /*
    ** Konstanten fuer Diagramm
    */
    public const int ciMaxWidth = 48;
    public const int ciMaxHeight = 48;
    /// <summary>
    /// -1 means no icon registered; mLoadIcons replaces a remaining -1 with the icon manager's
    /// default part icon index.
    /// </summary>
    protected int fiIconLargeIndex = -1;
    protected int fiIconSmallIndex = -1;
    
    public const string csGenericValue = "value";
    /// <summary>
    /// fbActiveChanged is set by the pbActive setter only on a real change, and is stored in the
    /// project as "activechanged".
    /// </summary>
    protected bool fbActive = false;
    protected bool fbActiveChanged = false;
    protected bool fbGreyed;
    protected bool fbVisible;
    protected Point fDiaPos;
    protected string fsGenericType;
    protected bool fbFreeOutput = false;
    /// <summary>
    /// For modules a non-null value marks the module as alive, which gbIsAliveModule tests and
    /// mbSaveEnabled requires; project loading stores the boxed int 1 when a module name is read.
    /// </summary>
    protected object foModuleData;   // Zeiger auf Modul-Daten, kann hier beliebig sein

    protected string fsId;
    protected string fsName;
    /// <summary>
    /// Null when unset; the psLogicalLocation setter turns an empty string into null.
    /// </summary>
    protected string fsLogicalLocation;  // Zusatz im Controllerangabe
    protected string fsLogicalLocationText;  // Angezeigt 
    protected PartKinds fePartKind;
    protected DeviceFunctionList foInFunction;
    protected DeviceFunctionList foOutFunction;
    protected DeviceFunctionList foLocalFunction;

    /// <summary>
    /// Link limits are set to Int32.MaxValue when the definition gives no count.
    /// </summary>
    protected int fiMaxLinkCount;
    protected int fiMaxInLinkCount;
    protected int fiMaxOutLinkCount;
    protected bool fbLinkChanged;      // Der Linkwert wurde Manuell gesetzt

    protected bool fbFixedView;        // darf nicht bewegt werden
    /// <summary>
    /// Tables map a function id to its DependencyFunction. They are filled only by a full
    /// gLoadFromDvcXml and stay null when no function has a "dependencies" child. Other parts
    /// consume them through gApplyFunctionDependency.
    /// </summary>
    private System.Collections.SortedList foInFunctionDependency = null;
    private System.Collections.SortedList foOutFunctionDependency = null;
    private System.Collections.SortedList foLocalFunctionDependency = null;
    
    protected Device foOwner;
    protected DeviceParamList foUsedParams;
    protected DependencyPart foDependencyPart;
    /// <summary>
    /// Placeholders: {0} function id, {1} part name, {2} part id. mLocalize, registered in the
    /// static constructor, replaces this text with the localized one.
    /// </summary>
    protected static string fsMsgUknownFunction = "Found undefined function [{0}] in part [id={2} - {1}], .";
    /// <summary>
    /// -1 means no order set; project loading also falls back to -1 when the attribute is missing
    /// or not numeric.
    /// </summary>
    protected int fiLocationOrder = -1;
    protected static string fsElementNotFound = "For element [{0}] attribute [{1}] not found.";

    /*
    ** hardware spezifisch
    */
    protected string fsHWPart;
    protected string fsHWReport;
    protected string fsHWInstance;
    protected uint fiModuleInstance;
    protected int fiWwwLinkCount;
    /*
    ** Joker Parameter
    */
    protected SharedParamList foSharedParams;
    /*
    **
    */
    protected DevicePartDetailList foDetails;
    /*
    ** properties 
    */
    public int piMaxLinkCount { get { return fiMaxLinkCount; } }
    public DevicePartDetailList poDetails { get { return foDetails; } }
    public uint piModuleInstance { get { return fiModuleInstance; } set { fiModuleInstance = value; } }
    public int piWwwLinkCount { get { return fiWwwLinkCount; } set { fiWwwLinkCount = value; } }
    public SharedParamList poSharedParams { get { return foSharedParams; } }
    public bool pbLinkChanged { get { return fbLinkChanged; } set { fbLinkChanged = value; } }
    public bool pbFixedView { get { return fbFixedView; } set { fbFixedView = value; } }
    public bool pbFreeOutput { get { return fbFreeOutput; } set { fbFreeOutput = value; } }
    public virtual bool pbWWWSupport { get { return false; } }  // wegen Link-Änderung, ob der Controller WWW unterstützt
    public virtual bool pbFeedbackSupport { get { return false; } }    // Funktion-Callbacks werden untersützt (auch via www)
    public virtual bool pbMultiLevelLink { get { return false; } }    // ein Aktor kann umgelinkt werden  
    
    /// <summary>
    /// Assigning the current value again leaves pbActiveChanged untouched; any real change sets it
    /// to true, and it is never reset here.
    /// </summary>
    public bool pbActive
    {
      get { return fbActive; }
      set
      {
        if (fbActive != value)
        {
          fbActive = value;
          pbActiveChanged = true;
        }
      }
    }

    public bool pbActiveChanged { get { return fbActiveChanged; } set { fbActiveChanged = value; } }
    public int piMaxInLinkCount { get { return fiMaxInLinkCount; } }
    public string psHWPart { get { return fsHWPart; } set { fsHWPart = value; } }
    public string psHWInstance { get { return fsHWInstance; } set { fsHWInstance = value; } }
    public string psHWReport { get { return fsHWReport; } set { fsHWReport = value; } }
    public DependencyPart poDependencyPart { get { return foDependencyPart; } }
    public int piMaxOutLinkCount { get { return fiMaxOutLinkCount; } }
    /// <summary>
    /// Returns null for non-module parts even if a value was stored, so only modules can appear
    /// alive.
    /// </summary>
    public object poModuleData
    {
      get
      {
        if (gbIsModule())  return foModuleData;
        else              return null;
      }
      set { foModuleData = value; }
    }
    public DeviceParamList poUsedParams { get { return foUsedParams; } }
    /// <summary>
    /// The owner is told before fsName changes, so it can still read the old name from this part
    /// alongside the new value; a null owner is skipped.
    /// </summary>
    public string psName
    {
      get { return fsName; }
      set
      {
        if (foOwner != null) foOwner.gPartNameChanged(this, value);
        fsName = value;
      }
    }

    public DeviceFunctionList poInFunctions { get { return foInFunction; } }
    public DeviceFunctionList poLocalFunctions { get { return foLocalFunction; } }
    public DeviceFunctionList poOutFunctions { get { return foOutFunction; } }
    /// <summary>
    /// An empty string shows a message box and is stored as null, so callers only ever see null or
    /// a non-empty location.
    /// </summary>
    public string psLogicalLocation
    {
      get { return fsLogicalLocation; }
      set
      {
        if (value == "")
        {
          Briritor.Data.Messages.MsgOK(CApplication.poApp.poDialogOwner, "Empty string in location (using null)!");
          fsLogicalLocation = null;
        }
        else
          fsLogicalLocation = value; 
      }
    }

    public string psLogicalLocationText { get { return fsLogicalLocationText; } set { fsLogicalLocationText = value; } }
    public Device poOwner { get { return foOwner; } }
    public string psGenericType { get { return fsGenericType; } }
    public int piIconLargeIndex { get { return fiIconLargeIndex; } }
    public int piIconSmallIndex { get { return fiIconSmallIndex; } }
    public bool pbGreyed { get { return fbGreyed; } set { fbGreyed = value; } }
    public string psId { get { return fsId; } set { fsId = value; } }
    public bool pbVisible { get { return fbVisible; } set { fbVisible = value; } }
    public PartKinds peKind { get { return fePartKind; } set { fePartKind = value; } }
    public Point pDiaPos { get { return fDiaPos; } set { fDiaPos = value; } }
    /// <summary>
    /// Centre of the 48x48 box: a part at (100,50) yields (124,74).
    /// </summary>
    public Point pDiaConnPosMiddle
    {
      get
      {
        Point p = new Point(fDiaPos.X, fDiaPos.Y);
        p.Offset(ciMaxWidth / 2, ciMaxHeight / 2);
        return p;
      }
    }
    public int piLocationOrder { get { return fiLocationOrder; } set { fiLocationOrder = value; } }

    /// <summary>
    /// All lists start empty; definition loading or gAssign fills them later.
    /// </summary>
    public DevicePart(Device oOwner)
    {
      foInFunction = new DeviceFunctionList();
      foOutFunction = new DeviceFunctionList();
      foLocalFunction = new DeviceFunctionList();

      foOwner = oOwner;
      foUsedParams = new DeviceParamList(this);
      foDependencyPart = new DependencyPart(this);
      foSharedParams = new SharedParamList();
      foDetails = new DevicePartDetailList(this);
    }

    /// <summary>
    /// Registers mLocalize once per application so the static message text follows the current
    /// language.
    /// </summary>
    static DevicePart()
    {
      Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), default(LocalizePriority));
    }
    /*
    ** funktionen 
    */
    public override String ToString() { return fsName; }

    public void gInvokeDetailActivateChanged(DevicePartDetail oDetail)
    {
      if (pevDetailActivateChanged != null) pevDetailActivateChanged(oDetail);
    }

    /*
    ** XML Project 
    */
    public virtual void gLoadFromProjectXml(XmlNode oRootNode)
    {
      // Restores only per-project state; definition data such as kind and functions must already
      // be loaded, since module handling and local-function lookup depend on them.
      XmlNode oNode;
      XmlAttribute oAttr;
      string sFuncId;
      DeviceFunction oFunc;

      // Cleared first so a missing or empty attribute leaves no location. Empty strings are
      // skipped here, so the setter's empty-string message is not shown.
      psLogicalLocation = null;
      oAttr = oRootNode.Attributes[csPartXmlLocation];
      if (oAttr != null)
        if (oAttr.Value != "") psLogicalLocation = oAttr.Value;

      this.fbLinkChanged = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csXmlLinkChanged));
      this.fbActiveChanged = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csXmlElementActiveChanged));
      // A missing or non-numeric order falls back to -1.
      this.fiLocationOrder = Lib.giStrToIntDef(Lib.gsXmlAttr(oRootNode, csPartXmlLocationOrder), -1);
      this.fbFixedView = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csPartXmlFixedView));

      // Modul Instanz laden, normalerweise wird es von hardware.xml eingelesen, aber so sind doppelte ohne das es auffällt
      piModuleInstance = 0;
      if (gbIsModule())
      {
        oAttr = oRootNode.Attributes[csPartXmlName];
        if (oAttr != null && oAttr.Value != null)
        {
          psName      = oAttr.Value;
          // Marks the module as alive so that poModuleData returns non-null and mbSaveEnabled lets
          // it be saved.
          foModuleData = 1;                         // kennung gelesen
        }
        piModuleInstance = (uint)Lib.giStrToIntDef(Lib.gsXmlAttr(oRootNode, csPartModuleInstance), 0);
        fsHWInstance     = Lib.gsXmlAttr(oRootNode, csDvcElementHwInstance);
      }
      poUsedParams.gLoadFromProjectXml(oRootNode["parameters"]);

      // Only local functions already present in this part receive values. Entries with another
      // element name, without an id, or with an id not found in the list are skipped.
      if (poLocalFunctions.Count > 0)
      {
        oNode = oRootNode[csXmlLocalFuncs];
        if (oNode == null) return;
        foreach (XmlNode oChild in oNode)
        {
          if (oChild.Name != csXmlLocalFunc) continue;
          sFuncId = Lib.gsXmlAttr(oChild, csXmlLocalId);
          if (sFuncId == null) continue;
          oFunc = poLocalFunctions.goFindById(sFuncId);
          if (oFunc == null) continue;
          oFunc.poUsedParams.gLoadFromProjectXml(oChild["parameters"]);
        }
      }
      // Each existing detail picks its own data out of the shared details node, then its active
      // state is re-evaluated against the owner device.
      XmlNode oDetailRoot = oRootNode[DevicePartDetailList.csXmlProjectPartDetails];
      if (oDetailRoot != null)
      {
        foreach (DevicePartDetail oP in foDetails)
        {
          oP.gLoadFromXmlProject(oDetailRoot);
          oP.pbActive = oP.poDependency.gbCheckEnabled(poOwner);
        }
      }
    }

    /// <summary>
    /// Re-evaluates the details only; the part's own active flag is handled by gSetDependency.
    /// </summary>
    public void gCheckDependency()
    {
      foreach (DevicePartDetail oD in foDetails) oD.pbActive = oD.poDependency.gbCheckEnabled(poOwner);
    }

    /// <summary>
    /// A parameter bound with fbShow to in-function "X" becomes active only if some link has this
    /// owner as destination device, this part's id as destination part and "X" as its function.
    /// Out-function binding checks the source side the same way. Parameters not bound with fbShow
    /// are always active, and an fbShow parameter naming neither function stays inactive.
    /// </summary>
    public void gActiveUpdate(LinkControler oControler)
    {
      foreach (DeviceParam oP in poUsedParams)
      {
        oP.pbActive = true;
        if (oP.peFunctionBind != DeviceParamFunctionBind.fbShow) continue;  // wenn nicht besonders, immer aktiv
        oP.pbActive = false;     // erstmal inaktiv setzten
        if (oP.psInFunction != null)
        {
          foreach (DeviceLink oL in oControler.poList)
          {
            if (oL.poDst != poOwner)   continue;
            if (oL.psDstPartId != psId) continue;
            if (oL.poFunction.psId != oP.psInFunction) continue;
            oP.pbActive = true; // aktiv weil infunktion die ein Jump macht, ist angeschlossen
            break;
          }
        }
        else if (oP.psOutFunction != null)
        {
          foreach (DeviceLink oL in oControler.poList)
          {
            if (oL.poSrc != poOwner) continue;
            if (oL.psSrcPartId != psId) continue;
            if (oL.poFunction.psId != oP.psOutFunction) continue;
            oP.pbActive = true; // aktiv weil infunktion die ein Jump macht, ist angeschlossen
            break;
          }
        }
      }
    }

    /// <summary>
    /// A module is saved only when alive. Any other part is saved when it has a location or at
    /// least one used parameter; with neither, nothing would be worth storing.
    /// </summary>
    protected virtual bool mbSaveEnabled()
    {
      if (gbIsModule())
      {
        if (poModuleData == null) return false;
      }
      else
        if (psLogicalLocation == null && poUsedParams.Count == 0) return false;
      return true;
    }

    public virtual void gSaveToProjectXml(XmlNode oRootNode)
    {
      // Parts without project data write no element at all, so gLoadFromProjectXml is never called
      // for them.
      if (!mbSaveEnabled()) return;

      XmlDocument oDoc = oRootNode.OwnerDocument;
      XmlNode oNode = oDoc.CreateElement(DevicePart.csPartXml);
      Lib.gSetNodeAttr(oNode, csPartXmlId, psId);
      Lib.gSetNodeAttr(oNode, csPartXmlLocation, psLogicalLocation);
      Lib.gSetNodeAttr(oNode, csPartXmlLocationOrder, piLocationOrder);
      Lib.gSetNodeAttr(oNode, csPartXmlFixedView, Lib.gsBoolToString(pbFixedView));
      // Name, instance and hardware instance are written for modules only, matching what
      // gLoadFromProjectXml reads; hwinstance is omitted when null.
      if (gbIsModule())
      {
        Lib.gSetNodeAttr(oNode, csPartXmlName, psName);
        Lib.gSetNodeAttr(oNode, csPartModuleInstance, piModuleInstance.ToString());
        if (fsHWInstance != null)
          Lib.gSetNodeAttr(oNode, csDvcElementHwInstance, fsHWInstance);
      }
      Lib.gSetNodeAttr(oNode, csXmlLinkChanged, Lib.gsBoolToString(fbLinkChanged));
      Lib.gSetNodeAttr(oNode, csXmlElementActiveChanged, Lib.gsBoolToString(fbActiveChanged));
      // The part element is attached before its children are added; the children are appended to
      // it afterwards.
      oRootNode.AppendChild(oNode);

      XmlNode o = oDoc.CreateElement("parameters");
      oNode.AppendChild(o);
      poUsedParams.gSaveToProjectXml(o);

      XmlNode oParent;
      XmlNode oNext;
      XmlNode oChild;
      // Each local function gets its own function element carrying its id and a parameters child,
      // the layout gLoadFromProjectXml looks up by id.
      if (poLocalFunctions.Count > 0)
      {
        oParent = Lib.goAppendNewElement(oNode, csXmlLocalFuncs);
        foreach (DeviceFunction oF in poLocalFunctions)
        {
          oNext = Lib.goAppendNewElement(oParent, csXmlLocalFunc);
          Lib.gSetNodeAttr(oNext, csXmlLocalId, oF.psId);
          oChild = Lib.goAppendNewElement(oNext, "parameters");
          oF.poUsedParams.gSaveToProjectXml(oChild);
        }
      }
      // The details container is always written, even when empty, and each detail writes into its
      // own child element.
      XmlNode oDetailRoot = oDoc.CreateElement(DevicePartDetailList.csXmlProjectPartDetails);
      oNode.AppendChild(oDetailRoot);
      foreach (DevicePartDetail oD in foDetails)
      {
        XmlNode oDNode = oDoc.CreateElement(DevicePartDetail.csXmlProjectDetail);
        oDetailRoot.AppendChild(oDNode);
        oD.gSaveToProjectXml(oDNode);
      }
    }

    public bool gbIsSensor()
    {
      return (peKind == PartKinds.pkSensor);
    }

    /// <summary>
    /// Evaluates the part dependency without changing any state; gSetDependency stores the result
    /// in pbActive.
    /// </summary>
    public bool gbTestDependency()
    {
      return foDependencyPart.gbCheckEnabled(poOwner);
    }

    public void gSetDependency()
    {
      // Goes through the pbActive setter, so a changed result also sets pbActiveChanged.
      pbActive = foDependencyPart.gbCheckEnabled(poOwner);
    }

    public bool gbIsModule() { return peKind == PartKinds.pkModule; }

    /// <summary>
    /// True only for modules whose module data is set, for example after a project load read a
    /// module name.
    /// </summary>
    public bool gbIsAliveModule() { return gbIsModule() && poModuleData != null; }

    public bool gbIsActuator()
    {
      return (peKind == PartKinds.pkAction);
    }

    /// <summary>
    /// Copies from a prototype part. With bLocalizeOnly, only icons, id, name, parameters, details
    /// and local-function names and parameters are refreshed. Otherwise the definition data and
    /// function lists are copied as well, and the prototype's DependencyPart object is taken over
    /// by reference, replacing the one created in the constructor.
    /// </summary>
    public virtual void gAssign(DevicePart oPart, bool bLocalizeOnly)
    {
      fiIconLargeIndex  = oPart.piIconLargeIndex;
      fiIconSmallIndex  = oPart.piIconSmallIndex;
      fsId              = oPart.psId;

      // A module keeps the name it has once module data is set; otherwise the prototype's name is
      // taken.
      if (!gbIsModule()) psName = oPart.psName; else { if (this.foModuleData==null) psName = oPart.psName; }
      // Parameters are matched against the owner's shared parameters, so the owner must be set.
      foUsedParams.gAssign(oPart.poUsedParams, bLocalizeOnly, poOwner.poSharedParams);
      foDetails.gAssign(oPart.poDetails, bLocalizeOnly);
      if (bLocalizeOnly)
      {
        DeviceFunction oF;
        foreach(DeviceFunction oFunc in foLocalFunction)
        {
          // Names and parameter defaults come from the global function definitions, not from the
          // prototype's own local functions.
          oF = FunctionDefs.goFindById(oFunc.psId);
          oFunc.psName = oF.psName;
          oFunc.poUsedParams.gAssign(oF.poUsedParams, true, null);
        }
      }

      if (bLocalizeOnly) return;

      fsGenericType    = oPart.psGenericType;
      fePartKind       = oPart.peKind;
      fbFreeOutput     = oPart.pbFreeOutput;
      fiMaxLinkCount   = oPart.piMaxLinkCount;
      fiMaxInLinkCount = oPart.piMaxInLinkCount;
      fiMaxOutLinkCount = oPart.piMaxOutLinkCount;
      fsHWPart         = oPart.psHWPart;
      fsHWInstance     = oPart.psHWInstance;
      fsHWReport       = oPart.psHWReport;
      foInFunction.gAssign(oPart.poInFunctions, false, this);
      foOutFunction.gAssign(oPart.poOutFunctions, false, this);
      // Local functions are copied with the localizing flag set, unlike the in/out lists.
      foLocalFunction.gAssign(oPart.poLocalFunctions, true, this);    // nochmal Lokalisieren
      foDependencyPart = oPart.poDependencyPart;
      // After copying, the local functions are rebound to this part's own shared parameter list.
      foreach (DeviceFunction oF in foLocalFunction) oF.gReplaceSharedParams(foSharedParams);
    }

    /// <summary>
    /// The checkbox is tested first because it overlaps the icon's corner. The box edges are
    /// inclusive (0 to 48 px). For a part at (100,50): (95,45) hits the checkbox, (110,60) returns
    /// hpRight because X &lt; 124, (130,60) returns hpLeft, and (160,60) is not hit.
    /// </summary>
    public virtual eHitPos geCheckHit(Point p)
    {
      Rectangle oRect = new Rectangle(fDiaPos.X + ciCheckBoxRelPosX, fDiaPos.Y + ciCheckBoxRelPosY, ciCheckBoxSize, ciCheckBoxSize);
      if (oRect.Contains(p)) return eHitPos.hpCheckBox;
      if (p.Y < fDiaPos.Y || p.Y > fDiaPos.Y + ciMaxHeight) return eHitPos.hpNotHit;
      if (p.X < fDiaPos.X || p.X > fDiaPos.X + ciMaxWidth)
        return eHitPos.hpNotHit;
      if (p.X < fDiaPos.X + ciMaxWidth / 2) return eHitPos.hpRight; else return eHitPos.hpLeft;
    }

    /// <summary>
    /// Icon file names come from the "value" attribute and are turned into ".ico" paths;
    /// giCheckAddIcon returns the image list index. A missing small icon falls back to the large
    /// file, and any index still -1 falls back to the default part icon. Indices set earlier are
    /// kept when a node is absent.
    /// </summary>
    private void mLoadIcons(XmlNode oIcoNode , XmlNode oSmallIconNode)
    {
      XmlAttribute oAttr      = null;
      string       sLargePath = null;
      string       sSmallPath = null;
      string       sName ;

      if (oIcoNode != null)
      {
        oAttr = oIcoNode.Attributes[csGenericValue];
        if (oAttr != null)
        {
          sName     = oAttr.Value;
          sLargePath = CInstallationDir.gsBuildIcoPath(sName, "ico");
          fiIconLargeIndex = IconManagers.oLarge.giCheckAddIcon(sLargePath);
        }
      }
      if (oSmallIconNode != null)
      {
        oAttr = oSmallIconNode.Attributes[csGenericValue];
        if (oAttr != null)
        {
          sName = oAttr.Value;
          sSmallPath = CInstallationDir.gsBuildIcoPath(sName, "ico");
          fiIconSmallIndex = IconManagers.oSmall.giCheckAddIcon(sSmallPath);
        }
      }
      if (fiIconSmallIndex == -1 && sLargePath != null) fiIconSmallIndex = IconManagers.oSmall.giCheckAddIcon(sLargePath);
      if (fiIconLargeIndex == -1) fiIconLargeIndex = IconManagers.oLarge.iDefaultPartIconIndex;
      if (fiIconSmallIndex == -1) fiIconSmallIndex = IconManagers.oSmall.iDefaultPartIconIndex;
    }

    /// <summary>
    /// Throws ExceptionDevice whose text is the formatted not-found message followed by the node's
    /// XML on a new line.
    /// </summary>
    protected void mThrowExceptionAttrNotFound(string sElement, string sAttr, XmlNode oNode)
    {
      throw new ExceptionDevice(string.Format(fsElementNotFound, csDvcElementFunction, csDvcElementFunctionId)  + "\r\n" + oNode.OuterXml);
    }

    /// <summary>
    /// The list is always cleared first, so a missing node leaves it empty. Every function element
    /// needs an id that exists in FunctionDefs; otherwise loading stops with an exception.
    /// </summary>
    protected void mLoadFunctions(XmlNode oFuncNode, DeviceFunctionList oList, bool bUseDefs)
    {
      string sId;
      DeviceFunction oF;

      oList.Clear();
      if (oFuncNode == null) return;
      foreach (XmlNode oNode in oFuncNode.ChildNodes)
      {
        if (oNode.Name != csDvcElementFunction) continue;
        sId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, csDvcElementFunctionId));
        if(sId == null) mThrowExceptionAttrNotFound(csDvcElementFunction, csDvcElementFunctionId, oNode);
        oF = FunctionDefs.goFindById(sId);
        if (oF != null)
        {
          // With bUseDefs the shared definition object itself is listed. Otherwise a deep clone
          // owned by this part is listed, so its parameters can differ per part.
          if (bUseDefs) oList.Add(oF);                  // direkt eintrage, danger er wird überschrieben 
          else oList.Add(oF.gDeepClone(this));           // neuer knoten wird gebaut
        }
        else
          throw new ExceptionFunction(string.Format(fsMsgUknownFunction, sId, psName, psId));
      }
    }

    /// <summary>
    /// Removes from oList every function whose dependency is not enabled for the owner device; a
    /// null table leaves the list unchanged.
    /// </summary>
    private void mApplyFunctionListDependency(DeviceFunctionList oList, System.Collections.SortedList oDependencyList)
    {
      if (oDependencyList == null) return;

      DependencyFunction oDependency;
      foreach (string sId in oDependencyList.Keys)
      {
        oDependency = (DependencyFunction)oDependencyList[sId];
        if (!oDependency.gbCheckEnabled(this.poOwner))
        {
          oList.Remove(oList.goFindById(sId));
        }
      }
    }

    /*
    ** Lokalisiert die Funktionen der Eingabe und Ausgabe
    */
    public void gApplyFunctionDependency(DevicePart oPrototypePart)
    {
      // Uses the prototype's tables because only a fully loaded definition part builds them.
      mApplyFunctionListDependency(foInFunction, oPrototypePart.foInFunctionDependency);
      mApplyFunctionListDependency(foOutFunction, oPrototypePart.foOutFunctionDependency);
      mApplyFunctionListDependency(foLocalFunction, oPrototypePart.foLocalFunctionDependency);
    }
    /// <summary>
    /// The table is created lazily, so it stays null when no function has dependencies.
    /// SortedList.Add throws on a duplicate id.
    /// </summary>
    private void mLoadFunctionDependency(XmlNode oParentNode, ref System.Collections.SortedList oDependencyList)
    {
      if (oParentNode == null) return;

      XmlNode oDependencyNode;
      DependencyFunction oDependency;
      foreach (XmlNode oNode in oParentNode)
      {
        if (oNode.Name != csDvcElementFunction) continue;
        oDependencyNode = oNode["dependencies"];
        if (oDependencyNode == null) continue;
        oDependency = new DependencyFunction(this);
        if (oDependencyList == null) oDependencyList = new System.Collections.SortedList();
        oDependency.gLoadFromDvc(oDependencyNode, poOwner, psId);
        oDependencyList.Add( Lib.gsXmlAttr(oNode, "id"), oDependency);
      }
      return;
    }

    /// <summary>
    /// Full mode reads the complete definition and throws on an unknown generic type or function.
    /// Localize mode assumes a full load already happened and only refreshes texts, icons,
    /// parameters and details.
    /// </summary>
    public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly, System.Version oVersion)
    {
      XmlNode       oNode;
      XmlAttribute  oAttr;
      string        sName;

      // Name ueberschreiben (wenn vorhanden)
      oNode = oPartNode[csDvcElementName];
      // The name is read from the "value" attribute of the name element.
      sName = Lib.gsXmlNodeAttr(oPartNode, csDvcElementName, csGenericValue);

      // In localize mode a missing name keeps the current one, and a module that already has
      // module data keeps its own name. Full mode takes the value even when it is null.
      if (bLocalizeOnly)
      {
        if (sName != null)
          if (!gbIsModule()) psName = sName; else { if (this.foModuleData == null) psName = sName; }
      }
      else
        psName = sName;

      // Icons laden
      mLoadIcons(oPartNode[csDvcElementIcon], oPartNode[csDvcElementSmallIcon]);

      if (bLocalizeOnly)
      {
        // Parameters are first re-taken from the owner's device parameters and then rebuilt from
        // the usedparameters node below.
        foUsedParams.gAssign(foOwner.poDeviceParams, true, foOwner.poSharedParams);
        DeviceFunction oStdFunc;
        foreach (DeviceFunction oD in foLocalFunction)
        {
          // Lokal-Funktion bleiben local und werden als Standardfunktion initialisiert
          oStdFunc = FunctionDefs.goFindById(oD.psId);
          if (oStdFunc == null) continue;
          oD.gAssign(oStdFunc, bLocalizeOnly);
        }
        foUsedParams.gCreateFromUsedParams(foOwner.poDeviceParams, foOwner.poDeviceParamGroups, oPartNode[csDvcPartUsedParam], foOwner, psId, bLocalizeOnly);
        mLoadDetails(oPartNode[csXmlNodeDetails], bLocalizeOnly);
      }
      else
      {
        oAttr = oPartNode.Attributes[csDvcElementKind];
        if (oAttr != null) fePartKind = PartKind.geTextToKind(oAttr.Value);
        // Unlimited unless the definition gives a count; Convert.ToInt32 throws on a non-numeric
        // value.
        fiMaxLinkCount = Int32.MaxValue;
        fiMaxInLinkCount = Int32.MaxValue;
        fiMaxOutLinkCount = Int32.MaxValue;
        string sHw;
        string sValue = null;

        sValue = Lib.gsXmlNodeAttr( oPartNode, DevicePart.csDvcElementLinkCount, csGenericValue );
        if (sValue != null) fiMaxLinkCount = Convert.ToInt32(sValue);
        fbFreeOutput = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oPartNode, csDvcElementFreeOutput, csGenericValue));
        // Hardware strings are overwritten only when present, so values already set are kept
        // otherwise.
        sHw = Lib.gsXmlNodeAttr(oPartNode, csDvcElementHwPart, csGenericValue);
        if (sHw != null) fsHWPart = sHw;
        sHw = Lib.gsXmlNodeAttr(oPartNode, csDvcElementHwInstance, csGenericValue);
        if (sHw != null) fsHWInstance = sHw;
        sHw = Lib.gsXmlNodeAttr(oPartNode, csDvcElementHwReport, csGenericValue);
        if (sHw != null) fsHWReport = sHw;
        sValue = Lib.gsXmlNodeAttr(oPartNode, DevicePart.csDvcElementInLinkCount, csGenericValue);
        if (sValue != null) fiMaxInLinkCount = Convert.ToInt32(sValue);
        sValue = Lib.gsXmlNodeAttr(oPartNode, DevicePart.csDvcElementOutLinkCount, csGenericValue);
        if (sValue != null) fiMaxOutLinkCount = Convert.ToInt32(sValue);
        // generischer typ eintragen
        this.fsGenericType = Lib.gsXmlAttr(oPartNode, DevicePart.csDvcPartGenericType);
        // The generic type is mandatory and must be known to GenericPackDefs.
        if (fsGenericType == null || GenericPackDefs.poGenericTypes.goFindById(fsGenericType) == null)
          throw new ExceptionDevice(string.Format(GenericPackDefs.sMsgUnknownGenericType, this.fsGenericType));

        // In/out functions share the global definitions, while local functions are cloned per
        // part.
        mLoadFunctions(oPartNode[csDvcElementOutFunction], foOutFunction, true);
        mLoadFunctions(oPartNode[csDvcElementInFunction], foInFunction, true);
        mLoadFunctions(oPartNode[csDvcElementLocalFunction], foLocalFunction, false);

        mLoadFunctionDependency(oPartNode[csDvcElementInFunction], ref foInFunctionDependency);
        mLoadFunctionDependency(oPartNode[csDvcElementOutFunction], ref foOutFunctionDependency);
        mLoadFunctionDependency(oPartNode[csDvcElementLocalFunction], ref foLocalFunctionDependency);
        
        // Local functions are bound to this part's shared parameters before the used parameters
        // are created.
        foreach (DeviceFunction oFunction in foLocalFunction) oFunction.gReplaceSharedParams(foSharedParams);
        foUsedParams.gCreateFromUsedParams(foOwner.poDeviceParams, foOwner.poDeviceParamGroups, oPartNode[csDvcPartUsedParam], foOwner, psId, bLocalizeOnly);
        foDependencyPart.gLoadFromDvc(oPartNode["dependencies"], poOwner, psId);
        // The part dependency is evaluated once here; later changes require calling gSetDependency
        // again.
        gSetDependency();       // one time dependency
        mLoadDetails(oPartNode[DevicePart.csXmlNodeDetails], bLocalizeOnly);   // werte mitübergeben

      }
    }

    /// <summary>
    /// Each child becomes a detail only if gbSetData accepts it. Its in/out functions are appended
    /// to the part's lists unless already contained, so functions that only details bring in still
    /// appear in poInFunctions and poOutFunctions.
    /// </summary>
    protected virtual void mLoadDetails(XmlNode oNode, bool bLocalizeOnly)
    {
      if (oNode == null) return;
      DevicePartDetail oD;

      foreach (XmlNode oChild in oNode.ChildNodes)
      {
        oD = new DevicePartDetail(this);
        if (oD.gbSetData(oChild, this))
        {
          foDetails.Add(oD);
          if (oD.poInFunction != null) 
            if(!foInFunction.Contains(oD.poInFunction)) foInFunction.Add(oD.poInFunction);
          if (oD.poOutFunction != null) 
            if(!foOutFunction.Contains(oD.poOutFunction))foOutFunction.Add(oD.poOutFunction);
        }
      }
    }

    private void mDrawFixedViewCheckBox(Graphics g, Point pDrawPos)
    {
      ButtonState m = ButtonState.Checked;
      // The box is drawn checked while the part is fixed in the view.
      if (!pbFixedView) m = ButtonState.Normal;
      ControlPaint.DrawCheckBox(g, new Rectangle(new Point(pDrawPos.X + ciCheckBoxRelPosX, pDrawPos.Y + ciCheckBoxRelPosY),
        new Size(ciCheckBoxSize, ciCheckBoxSize)), m);
    }

    /// <summary>
    /// Greyed parts are drawn semi-transparent or disabled. Otherwise, when the application
    /// supplies a background colour for this kind, pure white pixels are remapped to it; the colour
    /// starts as red and the call may change it through ref. The checkbox is drawn in every case.
    /// </summary>
    public void gDraw(Graphics g, Point pDrawPos)
    {
      if (pbGreyed)
      {
        gDrawTransparent(g, pDrawPos);
      }
      else
      {
        Image oIcon = IconManagers.oLarge[fiIconLargeIndex];
        Color o = Color.Red;
        if (CApplication.poApp.gbDrawPartBackground(peKind, ref o))
        {
          ImageAttributes oIcoAttr = new ImageAttributes();
          ColorMap[] oColorCount = new ColorMap[1];
          oColorCount[0] = new ColorMap();
          oColorCount[0].OldColor = Color.FromArgb(255, 255, 255);
          oColorCount[0].NewColor = o;
          oIcoAttr.SetRemapTable(oColorCount);
          Rectangle oRect = new Rectangle(pDrawPos.X, pDrawPos.Y, oIcon.Width, oIcon.Height);
          g.DrawImage(oIcon, oRect, 0, 0, oIcon.Width, oIcon.Height, GraphicsUnit.Pixel, oIcoAttr);
        }
        else
          g.DrawImageUnscaled(oIcon, pDrawPos.X, pDrawPos.Y);
      }
      mDrawFixedViewCheckBox(g, pDrawPos);
    }

    /// <summary>
    /// Without transparency enabled the icon is drawn disabled in gray. Otherwise its alpha is
    /// scaled by piDrawTransparency percent: a value of 40 gives f = 0.4, so each pixel keeps 40%
    /// of its opacity.
    /// </summary>
    public void gDrawTransparent(Graphics g, Point pDrawPos)
    {
      Image oIcon = IconManagers.oLarge[fiIconLargeIndex];
      int iTransparency = CApplication.poApp.piDrawTransparency;

      if (!CApplication.poApp.pbDrawTransparent)
        ControlPaint.DrawImageDisabled(g, oIcon, pDrawPos.X, pDrawPos.Y, Color.Gray);
      else
      {
        float f = (float)(iTransparency) / 100;

        ImageAttributes oIcoAttr = new ImageAttributes();
        ColorMatrix oColorMatrix = new ColorMatrix(new float[][] {
            new float[] { 1, 0, 0, 0, 0 },
            new float[] { 0, 1, 0, 0, 0 },
            new float[] { 0, 0, 1, 0, 0 },
            new float[] { 0, 0, 0, f, 0 },
            new float[] { 0, 0, 0, 0, 1 } });
        oIcoAttr.SetColorMatrix(oColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        Rectangle oRect = new Rectangle(pDrawPos.X, pDrawPos.Y, oIcon.Width, oIcon.Height);
        g.DrawImage(oIcon, oRect, 0, 0, oIcon.Width, oIcon.Height, GraphicsUnit.Pixel, oIcoAttr);
      }
    }

    /// <summary>
    /// The current text is passed as the fallback for the localized lookup.
    /// </summary>
    private static void mLocalize() { fsMsgUknownFunction = Localizer.gsText(1000, 144, fsMsgUknownFunction); }

    public void gPartChanged()
    {
      if (pevPartChanged != null) pevPartChanged(this, new EventArgs());
    }

    /// <summary>
    /// Only modules are reset. Clearing module data makes the module not alive, so it is no longer
    /// saved; setting the location to null does not trigger the empty-string message.
    /// </summary>
    public void gResetModule()
    {
      if (!gbIsModule()) return;
      psLogicalLocationText = null;
      psLogicalLocation = null;
      poModuleData = null;
      piModuleInstance = 0;
      poUsedParams.gClearValues();
      // Removes any handler on pevBeforeCreateControl so acknowledgement messages are no longer
      // raised for these parameters.
      foreach (DeviceParam oP in poUsedParams) oP.pevBeforeCreateControl = null;      // ack messages dürfen künftig nicht mehr auglösen
    }

    /// <summary>
    /// The base part has no editor and reports no change; derived parts may override this.
    /// </summary>
    public virtual bool gbEdit(CDevicePartEditorCfg oCfg)
    {
      return false;
    }
  }
}
