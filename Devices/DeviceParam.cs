using System;
using System.Xml;
using System.Windows.Forms;

namespace Devices
{
	/// <summary>
	/// Parameter exception
	/// </summary>
	public class ExceptionParam : ExceptionDevice
	{
		public ExceptionParam(string sMessage)
			: base(sMessage)
		{
		}
	};

	/// <summary>
	/// Virtual device parameter
	/// </summary>
	public class DeviceParam
	{
		#region DVC identifiers and variables

		/// <summary>
		/// identifier of parameter in DVC file
		/// </summary>
		public const string csDVCParam = "parameter";

		/// <summary>
		/// Attribute of parameter in DVC file - internal id of device
		/// </summary>
		public const string csDVCParamId = "id";

		/// <summary>
		/// attribute - param type (control)
		/// </summary>
		public const string csDVCParamType = "type";

		/// <summary>
		/// If true parameter is not editable
		/// </summary>
		public const string csDVCParamReadOnly = "readonly";

		/// <summary>
		/// Default position of parameter
		/// </summary>
		public const string csDVCParamDefault = "default";

		/// <summary>
		/// Parameter get value from device
		/// </summary>
		public const string csDVCParamDriverFill = "driverfill";

		/// <summary>
		/// Item identifier
		/// </summary>
		public const string csDVCParamItem = "item";

		// EX

		/// <summary>
		/// Attribute of Parameter name
		/// </summary>
		public const string csDVCParamName = "name";

		/// <summary>
		/// Attribute of item identifier
		/// </summary>
		public const string csDVCParamItemID = "id";

		/// <summary>
		/// Attribute of item NAME
		/// </summary>
		public const string csDVCParamItemName = "name";

		/// <summary>
		/// Attribute of item data
		/// </summary>
		public const string csDVCParamItemData = "data";

		/// <summary>
		/// Display icon for item
		/// </summary>
		public const string csDVCParamItemIcon = "icon";

		/// <summary>
		/// Mark for panels
		/// </summary>
		public const string csDVCParamItemMark = "mark";

		/// <summary>
		/// Item is selected
		/// </summary>
		public const string csDVCParamItemSelected = "selected";

		/// <summary>
		/// Attribute of selected value
		/// </summary>
		public const string csDVCParamValue = "value";

		/// <summary>
		/// Identifier of value for driver
		/// </summary>
		public const string csDVCParamHwParameter = "hwparameter";

		/// <summary>
		/// hwset param attribute
		/// </summary>
		public const string csDVCParamHwSet = "hwset";

		/// <summary>
		/// Hidden parameter
		/// </summary>
		public const string csDVCParamHidden = "hidden";

		/// <summary>
		/// Shared parameter
		/// </summary>
		public const string csDVCParamShared = "shared";

		/// <summary>
		/// Attribute of value
		/// </summary>
		public const string csDVCValue = "value";


		/// <summary>
		/// Is param required? = can be empty
		/// </summary>
		public const string csDVCParamRequired = "required";

		/// <summary>
		/// Force X for display
		/// </summary>
		public const string csDVCParamForceX = "forcex";


		/// <summary>
		/// Force width of control
		/// </summary>
		public const string csDVCParamForceWidth = "forcewidth";
		

		/// <summary>
		/// Show parameter on link
		/// </summary>
		public const string csDVCParamShowOnLink = "showonlink";



		/// <summary>
		/// Force height of control
		/// </summary>
		public const string csDVCParamForceHeight = "forceheight";

		/// <summary>
		/// Name of parameter which is used from part
		/// </summary>
		public const string csDVCParamUsedName = "name";

		/// <summary>
		/// Parameter is dependent from Link
		/// </summary>
		public const string csDVCParamLinkDependent = "linkdependent";

		/// <summary>
		/// Hide this parameter if its control is disabled
		/// </summary>
		public const string csDVCParamHideDisabled = "hidedisabled";

		/// <summary>
		/// Text of hint - useful for simple device
		/// </summary>
		public const string csDVCParamHintText = "hinttext";
				
		/// <summary>
		/// HTML file which will be shown for parameter help
		/// </summary>
		public const string csDVCParamHintFile = "hintfile";

		/// <summary>
		/// Hint text attribute
		/// </summary>
		public const string csDVCHintTextAttr = "text";

		/// <summary>
		/// Hint file attribute
		/// </summary>
		public const string csDVCHintFileAttr = "file";

		/// <summary>
		/// Hint mark
		/// </summary>
		public const string csDVCHintMarkAttr = "mark";

		/// <summary>
		/// default control width for parameter
		/// </summary>
		public const int ciDefControlWidth = 200;

		/// <summary>
		/// default control width for parameter
		/// </summary>
		public const int ciDefDoubleControlWidth = 404;

		/// <summary>
		/// default control height for parameter
		/// </summary>
		public const int ciDefControlHeight = 23;
		#endregion


		#region NEW API
		/// <summary>
		/// Forced read only
		/// </summary>
		protected bool fbForceReadOnly = false;

		/// <summary>
		/// Programmable param?
		/// </summary>
		protected bool fbProgrammable = false;

		/// <summary>
		/// DVC - used parameters
		/// </summary>
		public const string csDVCParamUsed = "usedparameters";

		/// <summary>
		/// dvc - parameter programmable will be registered in export
		/// </summary>
		public const string csDVCParamProgrammable = "programmable";

		// in/out functions
		/// <summary>
		/// DVC - function element
		/// </summary>
		public const string csDVCParamFunction = "function";

		/// <summary>
		/// Attribute of function identifier
		/// </summary>
		public const string csDvcParamFuncId = "id";

		/// <summary>
		/// Attribute of function direction
		/// </summary>
		public const string csDVCParamFuncDirection = "direction";

		/// <summary>
		/// Direction in
		/// </summary>
		public const string csDVCFuncDirIn = "in";

		/// <summary>
		/// Direction out
		/// </summary>
		public const string csDVCFuncDirOut = "out";

		/// <summary>
		/// Attribute of function bind
		/// </summary>
		public const string csDVCParamFuncBind = "bind";

		/// <summary>
		/// This is common way how to load commond param data...
		/// </summary>
		protected const string csXmlParamChanged = "paramchanged";

		// parameter has been changed by user but dvc xml has not been applied yet (eg because of "show" attributes
		protected bool  fbChanged = false;

		/// <summary>
		/// Set nowhere in the code shown; both it and fbChanged start false for a new parameter.
		/// </summary>
		protected bool fbLoadedDvcChanges = false;

		// type of param used in dvc for binding or full qualification
		protected string fsRegisteredType;

		/// <summary>
		/// If parameter was loaded from device...
		/// </summary>
		protected bool fbDriverFill = false;
		
		/// <summary>
		/// parameter identifier =UNIQUE
		/// </summary>
		protected string fsId;

		/// <summary>
		/// Is parameter destination read only, can not be changed in GUI
		/// </summary>
		protected bool fbReadOnly;

		/// <summary>
		/// Is parameter required?
		/// </summary>
		protected bool fbRequired;

		/// <summary>
		/// hidden parameter - not shown in GUI but is in XML?
		/// </summary>
		protected bool fbHidden = false;

		/// <summary>
		/// shared - thru editor
		/// </summary>
		protected bool fbShared = false;

		/// <summary>
		/// Will parameter shown for link device?
		/// </summary>
		protected bool fbLinkDependent;

		/// <summary>
		/// Force x position of control in GUI for param
		/// </summary>
		protected int fiForceX = 0;

		/// <summary>
		/// Force width of control
		/// </summary>
		protected int fiForceWidth = 0;

		/// <summary>
		/// Force height of control
		/// </summary>
		protected int fiForceHeight = 0;

		/// <summary>
		/// Show parameter only at link detail
		/// </summary>
		protected bool fbShowOnLink = false;

		// HElp names
		/// <summary>
		/// Help file in Help dir
		/// </summary>
		protected string fsHintFile;

		/// <summary>
		/// In help file - in panel mark
		/// </summary>
		protected string fsHintMark;

		/// <summary>
		/// Help text for simple device
		/// </summary>
		protected string fsHintText;

		/// <summary>
		/// Function for in values
		/// </summary>
		protected string fsInFunction;
		
		/// <summary>
		/// Function for out values
		/// </summary>
		protected string fsOutFunction;

		/// <summary>
		/// mode of function bind
		/// </summary>
		protected DeviceParamFunctionBind feFunctionBind;

		/// <summary>
		/// for fix and relocate attribute showonlink should be used...
		/// </summary>
		protected bool fbLinkedWithBindFunction;

		// new for proc handler

		/// <summary>
		/// Nazev parametru - PRO GUI
		/// </summary>
		private string fsName;

		/// <summary>
		/// Owner - in runtime environment or owner (only for the same DVC xml file????)
		/// </summary>
		protected IParamList foOwner;

		/// <summary>
		/// Original owner of parameter, needed for HWStore
		/// </summary>
		protected IParamList foOriginOwner;

		/// <summary>
		/// Parameter can be prototype without stores..., just to copy it into other xml
		/// </summary>
		public bool pbPrototype
		{
			get { return fbPrototype; }
			set { fbPrototype = value; }
		}
		protected bool fbPrototype = false;

		/// <summary>
		/// prototype from other scheme/dom???
		/// </summary>
		public XmlDocument poPrototypeDOM
		{
			get { return foPrototypeDOM; }
			set { foPrototypeDOM = value; }
		}
		protected XmlDocument foPrototypeDOM = null;

		/// <summary>
		/// Mapping of this parameter in device parameters (maybe, used) to HWpar
		/// </summary>
		protected string fsHWParameter;

		protected HwSet feHWSet;

		/// <summary>
		/// Hodnota parametru v metode default
		/// </summary>
		protected object foDefault;

		/// <summary>
		/// Hodnota paramatru v metode value
		/// </summary>
		protected object foValue;

		/// <summary>
		/// Group of parameter 
		/// </summary>
		protected DeviceParamGroup foParamGroup;

		/// <summary>
		/// foBackupRoot serves gBackup() and gRestore() with no argument; foBackup is only touched
		/// when bRoot is false.
		/// </summary>
		protected object foBackup, foBackupRoot;

		/// <summary>
		/// Dependency object
		/// </summary>
		protected DependencyParameter foDependency;

		/// <summary>
		/// FLAG, if parameter is enabled - zavisle na DEP
		/// </summary>
		protected bool fbEnabled;

		/// <summary>
		/// Hide parameter when it is disabled...
		/// </summary>
		protected bool fbHideDisabled;

		/// <summary>
		/// Seznamy store
		/// </summary>
		protected DetailStores foDetailStores;

		/// <summary>
		/// Can be parameter not active?
		/// </summary>
		protected bool fbActive;

		/// <summary>
		/// Runtime control
		/// </summary>
		protected System.Windows.Forms.Control foControl;

		/// <summary>
		/// List of params which has to be defined to enable this param
		/// </summary>
		protected CDependentParamList foDependentParamList;

		/// <summary>
		/// vraci list
		/// </summary>
		public CDependentParamList poDependentParamList
		{
			get { return foDependentParamList; }
		}

		/// <summary>
		/// Overwrite name of parameter at runtime
		/// </summary>
		public virtual string psName
		{
			get { return fsName; }
			set { fsName = value; }
		}
		#endregion

		public delegate void EventBeforeCreateControl(DeviceParam oSender);
		public EventBeforeCreateControl pevBeforeCreateControl;

		#region Constructor
		/// <summary>
		/// Base constructor
		/// </summary>
		public DeviceParam()
		{
			this.fbRequired    = false;
			this.fiForceX      = 0;
			this.foDetailStores  = new DetailStores();
			this.foDependentParamList = new CDependentParamList();
			this.fbActive      = true;
			this.fbShared      = false;
			// Function bind starts as fbNormal, so a parameter whose definition gives no bind mode
			// behaves normally.
			this.peFunctionBind = DeviceParamFunctionBind.fbNormal;
		}
		#endregion

		#region DeviceParam
		/// <summary>
		/// registration...
		/// </summary>
		public string psRegisterType
		{
			get { return fsRegisteredType; }
			set { fsRegisteredType = value; }
		}
		
		/// <summary>
		/// Owner
		/// </summary>
		public IParamList poOwner
		{
			get { return foOwner; }
			set { foOwner = value; }
		}

		/// <summary>
		/// owner
		/// </summary>
		public IParamList poOriginOwner
		{
			get { return foOriginOwner; }
			set { foOriginOwner = value; }
		}
		
		/// <summary>
		/// bind mode
		/// </summary>
		public DeviceParamFunctionBind peFunctionBind
		{
			get { return feFunctionBind; }
			set { feFunctionBind = value; }
		}

		/// <summary>
		/// Parameter has been linked by link menu and link menu shown the parameter...
		/// </summary>
		public bool pbLinkedWithBindFunction
		{	
			get { return fbLinkedWithBindFunction; }
			set { fbLinkedWithBindFunction = value; }
		}

		/// <summary>
		/// Can be value moved from device to device in parts?
		/// </summary>
		public bool pbShared
		{
			get { return fbShared; }
			set { fbShared = value; }
		}
		
		/// <summary>
		/// Validity of mapping in store ...
		/// </summary>
		public int piParamValueCount
		{
			get { return miGetParamValueCount(); }
		}

		/// <summary>
		/// List of para
		/// </summary>
		public DetailStores poDetailStores
		{
			get { return this.foDetailStores; }
		}

		/// <summary>
		/// Acces to value from detail - according actual value od device
		/// </summary>
		public TypeParamValue prParamValue(int iIndex)
		{
			return mrGetParamValue(iIndex);
		}
	
		/// <summary>
		/// Flag, if parameter is enabled.
		/// </summary>
		public bool pbEnabled
		{
			get { return this.fbEnabled; }
			set { this.fbEnabled = value; }
		}

		/// <summary>
		/// Hide parameter when it is disabled...
		/// </summary>
		public bool pbHideDisabled
		{
			get { return this.fbHideDisabled; }
			set { this.fbHideDisabled = value; }
		}
		
		/// <summary>
		/// Parameter si active - store see this
		/// </summary>
		public bool pbActive
		{
			get { return this.fbActive; }
			set { this.fbActive = value; }
		}

		/// <summary>
		/// HW parameter of parameter - if not NULL then the same name/type as source
		/// </summary>
		public string psHWParameter
		{
			get { return this.fsHWParameter; }
			set { this.fsHWParameter = value; }
		}

		/// <summary>
		/// HW Set
		/// </summary>
		public HwSet peHWSet
		{
			get { return this.feHWSet; }
			set { this.feHWSet = value; }
		}
		#endregion

		#region rw attributes
		/// <summary>
		/// Default hodnota parametru v metode DEFAULT
		/// </summary>
		public object poDefault
		{
			get { return this.foDefault; }
			set { this.foDefault = value; }
		}

		protected virtual string msGetValue()
		{
			// Callers must check foValue for null first; psValue does that before calling here.
			return this.foValue.ToString();
		}
		protected virtual string msGetBackupValue()
		{
			// Same precondition as msGetValue: psBackupValue checks foBackupRoot for null before
			// calling here.
			return this.foBackupRoot.ToString();
		}
		
		/// <summary>
		/// Hodnota parametru v metode Value
		/// </summary>
		public string psValue
		{
			get
			{
				if (this.foValue == null)
					return null;

				return this.msGetValue();
			}
			set { this.mStringToValue(value); }
		}
		/// <summary>
		/// Hodnota parametru v metode Value
		/// </summary>
		public string psBackupValue
		{
			get
			{
				if (this.foBackupRoot == null)
					return null;

				return this.msGetBackupValue();
			}
		}

		/// <summary>
		/// Value as a list shows it
		/// </summary>
		public string psDisplayValue
		{
			get { return this.msGetDisplayValue(); }
		}
		protected virtual string msGetDisplayValue()
		{
			return this.ToString();
		}

		/// <summary>
		/// If parameter was changed and dvcscript has not been applied...
		/// </summary>
		public bool pbChanged
		{
			get { return fbChanged; }
		}

		/// <summary>
		/// If driver has been used to fill param with default values...
		/// </summary>
		public bool pbDriverFill
		{
			get { return fbDriverFill; }
			set { fbDriverFill = value; }
		}

		/// <summary>
		/// RAW data
		/// </summary>
		public object poValue
		{
			get {return this.foValue;}
			set {this.foValue = value;}
		}
		
		/// <summary>
		/// 9.6.2004 - grupa parametru
		/// </summary>
		public DeviceParamGroup poParamGroup
		{
			get { return this.foParamGroup; }
			set { this.foParamGroup = value; }
		}


		/// <summary>
		/// Parameter se musi definovat
		/// </summary>
		public bool pbRequired
		{
			get { return this.fbRequired; }
			set { this.fbRequired = value; }
		}

		/// <summary>
		/// Forcex - urceni polohy parametru v GUI
		/// </summary>
		public int piForceX
		{
			get { return this.fiForceX; }
			set { this.fiForceX = value; }
		}
		
		/// <summary>
		/// Sirka parametru v GUI
		/// </summary>
		public int piForceWidth
		{
			get { return this.fiForceWidth; }
			set { this.fiForceWidth = value; }
		}

		/// <summary>
		/// Parameter is editable only at main link device...
		/// </summary>
		public bool pbShowOnLink
		{
			get { return fbShowOnLink; }
			set { fbShowOnLink = value; }
		}

		/// <summary>
		/// Vyska parametru v GUI
		/// </summary>
		public int piForceHeight
		{
			get { return this.fiForceHeight; }
			set { this.fiForceHeight = value; }
		}

		/// <summary>
		/// Hidden parameter???? = skript assignuje mu hodnotu, ale ten se nezobrazi - stejne se to jmenuje PARAM
		/// </summary>
		public virtual bool pbHidden
		{
			get { return this.fbHidden; }
			set { this.fbHidden = value; }
		}

		/// <summary>
		/// Nazev HELP souboru
		/// </summary>
		public string psHintFile
		{
			get { return fsHintFile; }
			set { fsHintFile = value; }
		}

		/// <summary>
		/// Nazev textu Hintu
		/// </summary>
		public string psHintText
		{
			get { return fsHintText; }
			set { fsHintText = value; }
		}

		/// <summary>
		/// In file with helps = tag HELP - only for HTML panel mark...
		/// </summary>
		public string psHintMark
		{
			get { return fsHintMark; }
			set { fsHintMark = value; }
		}

		/// <summary>
		/// If param has active help...
		/// </summary>
		public bool pbHintAvailable
		{
			// Help counts as available when either a hint file or a hint text is set; the mark
			// alone does not count.
			get { return fsHintFile != null || fsHintText != null; }
		}
		
		/// <summary>
		/// Programovatelny parametr
		/// </summary>
		public bool pbProgrammable
		{
			get { return fbProgrammable; }
			set { fbProgrammable = value; }
		}

		/// <summary>
		/// Dependent from link - will be shown only at link 
		/// </summary>
		public bool pbLinkDependent
		{
			get { return fbLinkDependent; }
			set { fbLinkDependent = value; }
		}

		/// <summary>
		/// Id parametru
		/// </summary>
		public string psId
		{
			get { return this.fsId; }
			set { this.fsId = value; }
		}

		/// <summary>
		/// Vstupni funkce
		/// </summary>
		public string psInFunction
		{
			get { return this.fsInFunction; }
			set { this.fsInFunction = value; }
		}

		/// <summary>
		/// Vvystupni funkce
		/// </summary>
		public string psOutFunction
		{
			get { return this.fsOutFunction; }
			set { this.fsOutFunction = value; }
		}

		/// <summary>
		/// Urcuje, zda je parametr read only
		/// </summary>
		public bool pbReadOnly
		{
			get { return this.fbReadOnly; }
			set { this.fbReadOnly = value; }
		}
		
		/// <summary>
		/// vynuceny read only
		/// </summary>
		public bool pbForceReadOnly
		{
			get { return this.fbForceReadOnly; }
			set { this.fbForceReadOnly = value; }
		}

		/// <summary>
		/// Vraci, ci poUsedParam je prirazen na nejakem portu
		/// </summary>
		public DependencyParameter poDependency
		{
			get { return this.foDependency; }
			set { this.foDependency = value; }
		}
		
		/// <summary>
		/// Control
		/// </summary>
		public System.Windows.Forms.Control poControl
		{
			get { return this.foControl; }
			set { this.foControl = value; }
		}
		#endregion

		#region GET Param values
		/// <summary>
		/// Vrati pocet navazujych hodntot
		/// </summary>
		/// <returns></returns>
		protected virtual int miGetParamValueCount()
		{
			// A store list without per-value stores reports its item count; otherwise one value is
			// assumed.
			if (this.foDetailStores.gbIsParamLess())
			{
				DetailStore oDet=this.foDetailStores.goGetParamLess();
				return oDet.Count;
			}
			return 1;
		}
		#endregion

		#region Help
		/// <summary>
		/// Virtualni funkce, ktera posila dodatecna data mark pro HTML help
		/// </summary>
		/// <param name="sMark"></param>
		public virtual void gProcessHelpMark(ref string sMark)
		{
			// nic...
		}
		#endregion
		
		#region func param bind		
		/// <summary>
		/// Vraci param bind enum...
		/// </summary>
		/// <param name="sString"></param>
		/// <returns></returns>
		public static DeviceParamFunctionBind geFuncParamFromString(string sString)
		{
			// Matching is exact and case-sensitive; any other string, null included, throws
			// ExceptionParam.
			switch(sString)
			{
				case "show":  return DeviceParamFunctionBind.fbShow;
				case "fix":   return DeviceParamFunctionBind.fbFix;
				case "relocate" : return DeviceParamFunctionBind.fbRelocate;
			}
			throw new ExceptionParam(string.Format("Unknown parameter [{0}] for functionbind!", sString));
		}
		#endregion

		#region param localization
		/// <summary>
		/// Load Localization data from prototype object - language conversion
		/// </summary>
		protected XmlNode moGetLngNode(string sLng)
		{
			// With no prototype document there is no localization source, so null is returned.
			if(foPrototypeDOM==null)
				return null;

			// vyber language
			XmlNode oLangs=foPrototypeDOM.DocumentElement["languages"];
			// Throws NullReferenceException when the prototype document has no languages element.
			foreach(XmlNode oNode in oLangs)
			{
				if(oNode.Name!="language")
					continue;
				
				if(Quabemex.Lib.gsXmlAttr(oNode,"id")!=sLng)
					continue;

				// localization node
				XmlNode oLngNode=oNode["parametertypes"];
				if(oLngNode==null)
					continue;
				
				// now search for THIS parameter...
				foreach(XmlNode oParam in oLngNode)
				{
					if(oParam.Name!="parametertype")
						continue;
					string sPType=Quabemex.Lib.gsXmlAttr(oParam,"id");
					// The first parametertype whose id equals the registered type wins; later
					// duplicates are ignored.
					if(sPType==this.psRegisterType)
						return oParam;
				}
			}
			return null;	
		}

		/// <summary>
		/// Register localization mechanism
		/// </summary>
		public virtual void gRegisterLocalization()
		{
		}
		#endregion

		#region MSG Functions
		/// <summary>
		/// Shows message about not valid field
		/// </summary>
		/// <param name="sMsg"></param>
		protected void mMsgNotValidField(string sMsg)
		{
			CApplication.poApp.geMessageBox(EnumMessageBox.mgbNotValidField, sMsg);
		}

		/// <summary>
		/// Virtual in case the GUI is destroyed, static link to params on form cā be ..
		/// </summary>
		public virtual void gDestroyControls()
		{
			foControl = null;
		}
		#endregion
		
		#region Dependency
		/// <summary>
		/// Apply dependency
		/// </summary>
		protected void mApplyDependency()
		{
			// Enabled state is recomputed from the dependency against the current owner;
			// poDependency must not be null here.
			this.pbEnabled=poDependency.gbCheckEnabled(this.poOwner);
		}

		/// <summary>
		/// Apply dependency for param with/without link...
		/// </summary>
		/// <param name="oParam"></param>
		public void gApplyDependencyAction(DeviceParam oParam, DependencyAction eAction)
		{
			// Order matters: Backup saves the value before walking dependents, and Restore walks
			// dependents before restoring this value and re-evaluating enablement.
			switch(eAction)
			{
				case DependencyAction.Apply:
					this.mApplyDependency();
					oParam.gApplyDependencies(eAction);
					break;
				case DependencyAction.Restore:
					oParam.gApplyDependencies(eAction);
					oParam.gRestore();
					this.mApplyDependency();
					break;
				case DependencyAction.Backup:
					oParam.gBackup();
					oParam.gApplyDependencies(eAction);
					break;
			}
		}

		/// <summary>
		/// Aply dependency
		/// </summary>
		protected void gApplyDependencies(DependencyAction eAction)
		{
			// A parameter with no dependents returns at once and does not touch its owner.
			if( foDependentParamList.Count==0 ) 
				return;

			object oOwner = poOwner;
			// Dependents are looked up on the owning device, so a part first climbs to its device.
			if(poOwner is DevicePart)
				oOwner=(poOwner as DevicePart).poOwner ;
			Device oDev=oOwner as Device;

			DeviceParam oParam;

			foreach(CDependentParamListItem oItem in foDependentParamList)
			{
				oParam=null;
				// A part id selects that part's used parameters; with no part id the device's own
				// list is searched.
				if(oItem.psPartId != null)
					oParam=oDev.poDeviceParts[oItem.psPartId].poUsedParams[oItem.psParamId];
				else
					oParam=oDev.poUsedParams[oItem.psParamId];

				// change param
				oParam.gApplyDependencyAction(oParam,eAction);
			}
		
		}
		#endregion	

		#region VIRTUAL ENVIRONGEMNT
		/// <summary>
		/// Get param value for param, based on state of device..
		/// </summary>
		/// <returns></returns>
		protected virtual TypeParamValue mrGetParamValue(int iIndex)
		{
			// Starts with the raw value as both data and value, plus the parameter's own hardware
			// mapping; later steps only override these.
			TypeParamValue ret;
			
			ret=new TypeParamValue();

			// global setup
			object oValue=this.poValue;
			ret.oData=oValue;
			ret.oValue=oValue;
			ret.sHwParameter=this.psHWParameter;
			ret.eHwSet=this.peHWSet;
			
			if(oValue==null)
				return ret;
			
			// A store keyed by the value's text is used first; the parameter-less store is the
			// fallback only when one exists.
			DetailStore oStore = foDetailStores[oValue.ToString()];
			if(oStore==null && !foDetailStores.gbIsParamLess())
				return ret;
			
			if(oStore==null)
				oStore=foDetailStores.goGetParamLess();
			if(oStore==null)
				return ret;
			
			// test on values - pokud ano, pridej informace o zarizeni...
			DetailStoreItem oItem = oStore.goGetItem(iIndex);
			// An index past the store's items leaves the parameter-level mapping unchanged.
			if(oItem==null)
				return ret;

			// kompletacni informace..
			ret.eHwSet=oItem.eHwSet;
			ret.sHwParameter=oItem.sHwParameter;

			// data pro send
			if(oItem.sData != "{value}")
				ret.oData=oItem.sData;

			return ret;	
		}

		/// <summary>
		/// Return true if value passed is valid for this parameter - must return true in case of displayed except - emunum asi NE teds
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		public virtual bool gbCheckValue(object oValue)
		{
			// Reference comparison, so equal but distinct boxed or string values do not match
			// unless a subclass overrides this.
			return (oValue == this.foValue);
		}

		/// <summary>
		/// Vraci, jestli je nutne vkladat label
		/// </summary>
		/// <returns></returns>
		public virtual bool gbNeedLabel()
		{
			return true;
		}

		/// <summary>
		/// Vraci, jestli parametr je z hlediska GUI Geniecardu - STATIC
		/// </summary>
		/// <returns></returns>
		public virtual bool gbWww()
		{
			return false;
		}
		
		/// <summary>
		/// Panel TCPIPan
		/// </summary>
		/// <returns></returns>
		public virtual bool gbWwwEnabled()
		{
			return false;
		}
		
		/// <summary>
		/// Vraci, true pokud je parametr UNIKATNI - tj. napr HTTP otevrena = jen jeden porut!
		/// </summary>
		/// <returns></returns>
		public virtual bool gbIsUnique()
		{
			return false;
		}
				
		public virtual bool gbSharedOnTarget(){
			return false;
		}
		
		/// <summary>
		/// Pokud parametr chce vkladat do seznamu used params nejake prvky, udela to v teto metode
		/// </summary>
		/// <param name="oParent"></param>
		public virtual void gUsedParamsCustomData(XmlNode oParent)
		{
			return;	
		}
				
		/// <summary>
		/// TADY se load default polozky hodnoty
		/// </summary>
		/// <param name="oParentDefaultNode"></param>
		/// <param name="bLocalizeOnly"></param>
		public void gLoadDefault(XmlNode oParentDefaultNode, bool bLocalizeOnly)
		{
			this.mLoadDefault(oParentDefaultNode, bLocalizeOnly);
		}
		protected virtual void mLoadDefault(XmlNode oExtraNode, bool bLocalizeOnly)
		{
			if (oExtraNode==null)		
				return;
			XmlNode oNode = oExtraNode[DeviceParam.csDVCParamDefault];
			if (oNode==null)				
				return;

			// A full load makes the default equal to the loaded value.
			if (!bLocalizeOnly)
			{
				gValueFromXml(oNode, true);
				this.foDefault = this.foValue;
			}
			else
			{
				// When only localizing, an existing default is kept if the value loader does not
				// set one.
				object oOldDefault = this.foDefault;
				gValueFromXml(oNode, true);
				if (this.foDefault == null)
					this.foDefault = oOldDefault;
			}
		}

		#region Backup & Restore
		/// <summary>
		/// Backup
		/// </summary>
		public void gBackup()
		{
			this.gBackup(true);
		}

		public virtual void gBackup(bool bRoot)
		{
			// Backup stores a reference to the value, so a later in-place change to that object
			// also changes the backup.
			if (bRoot)
				this.foBackupRoot = this.foValue;
			else
				this.foBackup = this.foValue;
		}

		public virtual void gRestore(bool bRoot)
		{
			if (bRoot)
				foValue = this.foBackupRoot;
			else
				foValue = this.foBackup;
		}
		

		/// <summary>
		/// Restore ROOT
		/// </summary>
		public void gRestore()
		{
			this.gRestore(true);
		}
		#endregion

		/// <summary>
		/// Vyvolano v pripade uspesneho GetValue...
		/// </summary>
		public virtual void gChange(){
		    this.fbChanged = true; 
        }

		/// <summary>
		/// Changed reset...
		/// </summary>
		public virtual void gResetChanged(){
		    this.fbChanged = false; 
        }

		/// <summary>
		/// Nuluje parametr
		/// </summary>
		public virtual void gClear()
		{
		}
	
		public virtual void gEmpty(){
			this.poValue = null;
		}

		/// <summary>
		/// Volano pri assign na control hodnot parametru
		/// </summary>
		/// <param name="bFinal"></param>
		public virtual void gValuesSet(bool bFinal)
		{
			return;
		}	

		/// <summary>
		/// Chack hidden, if it not false than when call hidden check of deviceparam list, than return false and
		/// not check other hidden params.
		/// </summary>
		/// <param name="oParamFailed"></param>
		/// <returns></returns>
		public virtual bool gbCheckHidden(out DeviceParam oParamFailed)
		{
			oParamFailed=null;
			return true;
		}
		#endregion

		#region Compare for params is needed for LKB comparison...
		/// <summary>
		/// Porovna dva parametry a vrati hodnotu <0, 0 nebo >0
		/// </summary>
		/// <param name="oParam"></param>
		/// <returns></returns>
		public virtual int giCompare(DeviceParam oParam)
		{
			throw new ExceptionParam(string.Format("Generic compare is not implemented, params [{0}], [{1}]", oParam.psId, this.psId));
		}
		#endregion

		#region Reference	
		/// <summary>
		/// Vraci string k vypsani
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (this.foValue!=null)
				return this.foValue.ToString();

			return string.Empty;
		}
		#endregion
	
		#region load from dvc xml
		/// <summary>
		/// A full load needs a name element, or ExceptionParam is thrown; the id is converted
		/// before it is stored.
		/// </summary>
		public virtual void gLoadFromDvcXml(System.Xml.XmlNode oParamNode, bool bLocalizeOnly) {
			
			if (!bLocalizeOnly) {
				XmlAttribute oAttr = oParamNode.Attributes[csDVCParamId];
				if (oAttr != null)
					this.fsId = Quabemex.Lib.gsConvertId(oAttr.Value);

				// name of parameter
				psName = Quabemex.Lib.gsXmlNodeAttr(oParamNode, DeviceParam.csDVCParamName, "value");
				if (psName == null)
					throw new ExceptionParam(string.Format(DeviceParamList.psMsgMissingRequiredElement, DeviceParam.csDVCParamName, fsId));

				XmlNode oNode = oParamNode[DeviceParam.csDVCParamHintFile];
				if (oNode != null) {
					fsHintFile = Quabemex.Lib.gsXmlAttr(oNode, DeviceParam.csDVCHintFileAttr);
					fsHintMark = Quabemex.Lib.gsXmlAttr(oNode, DeviceParam.csDVCHintMarkAttr);
				}

				fsHintText = Quabemex.Lib.gsXmlNodeAttr(oParamNode, DeviceParam.csDVCParamHintText, DeviceParam.csDVCHintTextAttr);

				fbLinkDependent = Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oParamNode, DeviceParam.csDVCParamLinkDependent));
				fbHidden = Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oParamNode, DeviceParam.csDVCParamHidden));
				this.fbReadOnly = Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oParamNode, DeviceParam.csDVCParamReadOnly));
				this.fbHideDisabled = Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oParamNode, DeviceParam.csDVCParamHideDisabled));
				fbDriverFill = Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oParamNode, DeviceParam.csDVCParamDriverFill));
			}
			else {	// bez Id nakonec...

				// A localize-only load changes name and hints only where the node supplies them,
				// and leaves the id and flags alone.
				string sNewName = Quabemex.Lib.gsXmlNodeAttr(oParamNode, DeviceParam.csDVCParamName, "value");
				if (sNewName != null)	// nemusi dojit ke zmene...
					psName = sNewName;

				// only HINT....
				XmlNode oNode = oParamNode[DeviceParam.csDVCParamHintFile];
				if (oNode != null) {
					sNewName = Quabemex.Lib.gsXmlAttr(oNode, DeviceParam.csDVCHintFileAttr);
					if (sNewName != null)
						fsHintFile = sNewName;
					sNewName = Quabemex.Lib.gsXmlAttr(oNode, DeviceParam.csDVCHintMarkAttr);
					if (sNewName != null)
						fsHintMark = sNewName;
				}

				sNewName = Quabemex.Lib.gsXmlNodeAttr(oParamNode, DeviceParam.csDVCParamHintText, DeviceParam.csDVCHintTextAttr);
				if (sNewName != null)
					fsHintText = sNewName;
			}
		}
		#endregion

		#region copy from
		/// <summary>
		/// Copy from
		/// </summary>
		/// <param name="oParam"></param>
		public virtual void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			if(oParam==null)
				return;

			// Name, default and hints are copied in both modes, so localization may replace them.
			this.psName=oParam.psName;
			this.foDefault=oParam.foDefault;
			fsHintFile=oParam.psHintFile;
			fsHintMark=oParam.psHintMark;
			fsHintText=oParam.psHintText;

			// localization simulate
			if(bLocalizeOnly)
				return;

			this.foDependentParamList.gAssign(oParam.poDependentParamList);
			this.fsRegisteredType=oParam.psRegisterType;
			fbHideDisabled=oParam.pbHideDisabled;
			this.fbReadOnly=oParam.pbReadOnly;
			this.fbLinkDependent=oParam.pbLinkDependent;
			this.fiForceX=oParam.piForceX;
			this.fiForceWidth=oParam.piForceWidth;
			this.fiForceHeight = oParam.piForceHeight;
			this.fbShowOnLink=oParam.pbShowOnLink;
			this.fsId=oParam.psId;
			this.fbRequired=oParam.pbRequired;
			this.fbProgrammable=oParam.pbProgrammable;
			this.fbDriverFill=oParam.pbDriverFill;
			this.fbHidden=oParam.pbHidden;	
			// The value is reset to the default copied above, not to the source's current value.
			this.foValue=this.foDefault;
			this.foParamGroup=oParam.poParamGroup;
			this.fsHWParameter=oParam.psHWParameter;
			this.feHWSet=oParam.peHWSet;
			this.pevParameterFill=oParam.pevParameterFill;
			this.foDependency=oParam.poDependency;
			this.fsInFunction=oParam.psInFunction;
			this.fsOutFunction=oParam.psOutFunction;
			this.feFunctionBind=oParam.peFunctionBind;
			this.fbShared=oParam.pbShared;
			this.foDetailStores.gAssign(oParam.poDetailStores);
		}
		#endregion

		#region create control
		/// <summary>
		/// Vytvori control pro paramater...
		/// </summary>
		/// <returns></returns>
		public virtual System.Windows.Forms.Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			return null;
		}

		/// <summary>
		/// Invoke needed action to work...
		/// </summary>
		public void gCheckInvokeBeforeCreateControl()
		{
			if(this.pevBeforeCreateControl!=null)
				this.pevBeforeCreateControl(this);
		}

		/// <summary>
		/// Nastavi hodnotu do control
		/// </summary>
		/// <param name="oValue"></param>
		/// <param name="oControl"></param>
		public virtual bool gbSetValueToControl(Control oControl, object oValue)
		{
			return false;
		}

		/// <summary>
		/// Reads the value back from the control that goCreateControl made
		/// </summary>
		public virtual void gSetValue(Control oControl)
		{
			mStringToValue(oControl.Text);
		}

		/// <summary>
		/// Called once the control has been placed on its owner
		/// </summary>
		public virtual void gParamRendered(Control oControl)
		{
		}

		/// <summary>
		/// Check for value
		/// </summary>
		/// <returns>Vraci false, pokud je hodnota v controlu invalid..., focusedcontrol vraci control</returns>
		public virtual bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;
		}

		/// <summary>
		/// Empty control, if not true, control is not supported....
		/// </summary>
		/// <param name="oControl"></param>
		/// <param name="oFocusedControl"></param>
		/// <returns></returns>
		public virtual bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			return false;
		}
		#endregion

		#region Load from DOC XML
		/// <summary>
		/// Loaduje z xml konkretni typ
		/// </summary>
		/// <param name="oNode"></param>
		/// <param name="bLoadingDefault"></param>
		public virtual void gValueFromXml(XmlNode oNode, bool bLoadingDefault)
		{
			mStringToValue( Quabemex.Lib.gsXmlAttr(oNode,"value") );
		}

		/// <summary>
		/// Nacte parametr changed, ktery je final...
		/// </summary>
		/// <param name="oNode"></param>
		public void gLoadCommonFromXml(XmlNode oNode )
		{
			fbChanged=Quabemex.Lib.gbStringToBool(Quabemex.Lib.gsXmlAttr(oNode,csXmlParamChanged));
		}
		#endregion

		#region xml save/ load
		/// <summary>
		/// Ulozi do souboru
		/// </summary>
		public void gSaveCommonToXml(XmlNode oNode ){
			// The changed attribute is written only when it is set; on load a missing attribute is
			// read back as false.
			if(this.fbChanged)
				Quabemex.Lib.gSetNodeAttr(oNode, DeviceParam.csXmlParamChanged, Quabemex.Lib.gsBoolToString(fbChanged));
		}
		/// <summary>
		/// Ulozi hodnotu parametru do xml
		/// </summary>
		/// <param name="oNode"></param>
		public virtual void gValueToXml(System.Xml.XmlNode oNode)
		{
			if (this.foValue != null)
				Quabemex.Lib.gSetNodeAttr(oNode,"value",msValueToString(this.foValue));
		}
		protected virtual string msValueToString(object oValue)
		{
			// Throws for a null value; gValueToXml checks foValue for null before calling here.
			return oValue.ToString();
		}
		protected virtual void mStringToValue(string s)
		{
			this.foValue = s;
		}
		#endregion

		#region Events
		public delegate void EventParameterFill(DeviceParam oSender);
		public EventParameterFill pevParameterFill;
		#endregion
	}
}
