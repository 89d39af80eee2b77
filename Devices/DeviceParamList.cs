/*
 * Holds a device's parameters as an ArrayList of DeviceParam objects and carries them from XML
 * definitions to a WinForms editing panel and back. gLoadFromDvcXml builds prototypes by their
 * type attribute, and gCreateFromUsedParams or gAssign copies prototypes into a concrete list,
 * binding functions, groups, dependencies and shared instances. gRenderToControl keeps its render
 * settings in fields and then either renders straight into a panel or, when a group list is known,
 * splits the panel into a group tree and a parameter area that is rebuilt on each tree selection.
 * Every value control is tagged with its DeviceParam, and so is its help button, which is why the
 * loops that read, check, store or arrange values skip help buttons by name. Tree selection first
 * validates and stores the current group, and fbDisableTreeEvents stops that path while code
 * changes the tree itself.
 */
using System;
using System.Collections;
using System.Xml;
using Briritor.Data;
using Quabemex;

namespace Devices
{
	/// <summary>
	/// Lookups by id are linear and return the first match. Add puts a per-type uniqueness rule on
	/// top of the plain ArrayList storage.
	/// </summary>
	public class DeviceParamList : ArrayList 
	{
        /// <summary>
        /// Layout constants shared by rendering and arranging: left edge, top margin, and the
        /// square help button size, which is also how far a label is shifted right when a help
        /// button precedes it.
        /// </summary>
        public const int ciMinX = 0;
        private const int ciMinY = 5;
        protected const int ciHintButtonSize = 18;

        public const string csXmlProjectParams = "parameters";

		# region " Consts "

        protected const string csDVCParamExtraList = "extralist";
        /// <summary>
        /// Help buttons carry the same DeviceParam tag as the value control, so mbIsHelpButton
        /// tells them apart only by this name prefix; renaming a help button would make value loops
        /// treat it as an editor.
        /// </summary>
        protected const string csHelpButtonPrefix = "__btnHelp";
        /// <summary>
        /// User desktop key under which the tree panel width is saved after successful checks or
        /// restores, and read back with a default of 100 when the tree is built.
        /// </summary>
        protected const string csGroupParamTreeWidthKey = "groupparamtreewidth";

		#endregion
				
		# region " Private fields "
		
        /// <summary>
        /// Message templates are static fields rather than constants because mLocalize overwrites
        /// several of them with localized text once at type initialization.
        /// </summary>
        protected static string fsMsgUsingUnknownParam = "In section [usedparameters] found undefined parameter [id = {0}].";
        protected static string fsMsgUnknowParamType = "Unknown parameter type [{0}]!";
		protected static string fsMsgParamNotUnique = "Parameter [{0}] is not unique, previous id is [{1}].";
        protected static string fsMsgFuncParameterIsNotAllowed = "Function [{0}] is not allowed for parameter [{1}], direction [{2}]!";
        protected static string fsMsgParameterAlreadyExists = "Parameter [{0}] in usedparameters already exists .";
        protected static string fsMsgUnknownGroup = "Unknown group [{0}] for parameter [{1}]!";
        protected static string fsMsgSharedParamCantBeBinded = "Parameter [{0}] is marked as shared and can't be binded with function!";
        protected static string fsMsgMissingRequiredElement = "Missing required element [{0}] in parameter [{1}] definition.";
        protected static string fsMsgHelpFileNotSupported = "Help file [{0}] is not supported!";
        protected static string fsMsgParameterDefined = "Parameter [{0}] already defined.";
        /// <summary>
        /// Caption of the tree node that collects parameters without a group; that node's Tag is
        /// null.
        /// </summary>
        protected static string fsUnAssigned = "Unassigned";

        /// <summary>
        /// Render settings below are stored by gRenderToControl and reused whenever a tree
        /// selection renders another group, so they must be set before any tree event fires.
        /// </summary>
        private EventHandler feChanged;
		private bool fbForceReadOnly;
        private bool fbLinked;
        private IParamList foOwner;
        /// <summary>
        /// A non-null group list switches the class into tree mode (mbIsTree); gAssign and
        /// gCreateFromUsedParams set it.
        /// </summary>
        private DeviceParamGroupList foGroups = null;
        private System.Windows.Forms.Panel foParamsPanel;
        private System.Windows.Forms.Panel foGroupTreePanel;
        /// <summary>
        /// Group whose parameters currently fill the panel; tree_BeforeSelect ignores reselection
        /// of this group.
        /// </summary>
        private DeviceParamGroup foSelectedGroup;
        /// <summary>
        /// Set while code changes tree nodes or selection so BeforeSelect and AfterSelect neither
        /// validate nor re-render.
        /// </summary>
        private bool fbDisableTreeEvents = false;
        private string fsInFunction;
        private string fsOutFunction;
        private object foRenderObject;
        private System.Windows.Forms.TreeView foTree = null;
        /// <summary>
        /// Groups that have at least one parameter matching the current in/out function pair; tree
        /// nodes are shown only for these and their ancestors.
        /// </summary>
        private ArrayList foUsedGroups;
        /// <summary>
        /// True when a non-hidden parameter has no group, which adds the Unassigned node in front
        /// of the group nodes.
        /// </summary>
        private bool fbExistUnassigned;

		#endregion
			

		#region " Contructors "

		/// <summary>
		/// The owner is given to every parameter this list creates as its poOwner.
		/// </summary>
		public DeviceParamList (IParamList oOwner)
		{
			this.foOwner = oOwner;
		}
		
		/// <summary>
		/// Registers mLocalize once per type so the message templates are localized before
		/// instances report errors.
		/// </summary>
		static DeviceParamList()
		{
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpIndependent);
		}
		
		#endregion

        #region " Properties "

        public static string psMsgUnknowParamType { get { return fsMsgUnknowParamType; } }
        public System.Windows.Forms.Panel poParamsPanel { get { return foParamsPanel; } set { foParamsPanel = value; } }
        public object poRenderObject { get { return foRenderObject; } }

        public static string psMsgMissingRequiredElement { get { return fsMsgMissingRequiredElement; } }
        #endregion
		
		#region " Private methods "

		/// <summary>
		/// Compares psId with ordinal, case-sensitive string equality and returns null when no
		/// parameter has the id, so callers test for null instead of catching.
		/// </summary>
		public DeviceParam this[string sIndex]
		{
			get
			{
				foreach ( DeviceParam oParam in this )
					if ( oParam.psId == sIndex ) return oParam;
				
				return null;
			}
		}

		/// <summary>
		/// Casts the stored item; an index outside 0..Count-1 throws the usual ArrayList range
		/// exception.
		/// </summary>
		public DeviceParam goGetByIndex(int iIndex)
		{
			return (DeviceParam) base[iIndex];
		}

        /// <summary>
        /// Walks by index so an item can be replaced in place; each parameter marked
        /// shared-on-target is swapped for the instance the shared list returns for this function,
        /// keeping the same position.
        /// </summary>
        public void gReplaceSharedParams(SharedParamList oSharedParams, DeviceFunction oFunc)
        {
            for (int ii = 0; ii < Count; ii++)
            {
                DeviceParam oParam = goGetByIndex(ii);
                if (oParam.gbSharedOnTarget())
                    gSetByIndex(ii, oSharedParams.goReplaceParamWithShared(oFunc, oParam));
            }
        }
        /// <summary>
        /// Writes through to the ArrayList indexer, so no uniqueness check is done here, unlike
        /// Add.
        /// </summary>
        public void gSetByIndex(int iIndex, DeviceParam oParam)
        {
            base[iIndex] = oParam;
        }
		
        /// <summary>
        /// Builds "name=value" pairs joined by sSeparator, skipping parameters with a null value
        /// and, unless bWwwServer, www parameters. Example: A=1, B with null value, C=3 and
        /// separator ";" give "A=1;C=3".
        /// </summary>
        public string gsToString(bool bWwwServer, string sSeparator)
        {
            string sResult = "";
            foreach (DeviceParam oParam in this)
            {
                if (!bWwwServer && oParam.gbWww())
                    continue;

                if (oParam.poValue == null) continue;

                // The separator goes in only before the second and later pairs; since each pair
                // has at least "=", an emitted pair always makes sResult non-empty.
                if (sResult != "") sResult += sSeparator;
                sResult += string.Format("{0}={1}", oParam.psName, oParam.ToString());
            }
            return sResult;
        }

        /// <summary>
        /// Hides ArrayList.Add with new, so the check runs only when called through a
        /// DeviceParamList reference. A parameter reporting gbIsUnique may not join a list that
        /// already holds an item of the same runtime type; the message shows the type name and the
        /// earlier item's id.
        /// </summary>
        public new void Add(DeviceParam oParam)
		{
            if (oParam.gbIsUnique())
                foreach (DeviceParam oNextParam in this)
                    if (oNextParam.GetType() == oParam.GetType())
                        throw new ExceptionParam(string.Format(fsMsgParamNotUnique, oParam.GetType().ToString(), oNextParam.psId));

            base.Add(oParam);
		}

		/// <summary>
		/// Returns the list itself, not a copy, so changing the list while enumerating Values
		/// throws as any ArrayList enumeration does.
		/// </summary>
		public System.Collections.IEnumerable Values {
			get{return this;}
		}


        /// <summary>
        /// If bLocalize is true don't delete parameters and don't check if parameter defined also in prototype.
        /// We need only change parameter name.
        /// </summary>
        public void gAssign(DeviceParamList oParams, bool bLocalizeOnly, DeviceParamList oSharedParams)
        {
            // A full assign rebuilds the list from the prototypes; localize-only keeps the current
            // instances and only updates the ones whose id also exists in oParams.
            if (!bLocalizeOnly) this.Clear();
            // The group list is shared by reference with the source list, which also turns on tree
            // mode when the source has groups.
            foGroups = oParams.foGroups;

            DeviceParam oParam;

            foreach (DeviceParam oPrototype in oParams.Values)
            {
                oParam = null;
                
                if (!bLocalizeOnly)
                {
                    // A shared prototype reuses the instance already in oSharedParams with the
                    // same id, so several lists end up holding the same object.
                    if (oPrototype.pbShared)
                        oParam = oSharedParams[oPrototype.psId];

                    if (oParam == null)
                    {
                        // parameter doesn't exist => create it
                        oParam = (DeviceParam)System.Activator.CreateInstance(oPrototype.GetType());

                        // add new instance to the shared parameter list
                        if (oSharedParams != null && oPrototype.pbShared)
                            oSharedParams.Add(oParam);

                        oParam.poOwner = foOwner;
                    }
                }
                else
                    oParam = this[oPrototype.psId];

                if (oParam == null) continue;


                oParam.gAssign(oPrototype, bLocalizeOnly);
                // Going through Add applies the uniqueness rule to every copied parameter.
                if (!bLocalizeOnly) this.Add(oParam);
            }
        }
        /// <summary>
        /// Needs poParamsPanel to be set. Applies dependency rules only to parameters that have a
        /// rendered control and are not hidden, then re-lays out the panel because the rules can
        /// change visibility and enabling.
        /// </summary>
        public void gEnableParamsByDependencyControl()
        {
            DeviceParam oParam;
            foreach (System.Windows.Forms.Control oControl in poParamsPanel.Controls)
            {
                if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                oParam = oControl.Tag as DeviceParam;
                if (oParam.pbHidden) continue;
                oParam.gApplyDependencyAction(oParam, DependencyAction.Apply);
            }
            gArrangeControls();
        }

        /// <summary>
        /// Lays out controls in their Controls order, which gRenderParamToControl creates as:
        /// optional help button, untagged label, tagged value control. The most recent label and
        /// button are remembered and belong to the next tagged control.
        /// </summary>
        public void gArrangeControls()
        {

            poParamsPanel.SuspendLayout();
            try
            {
                System.Windows.Forms.Label oLastLabel = null;
                System.Windows.Forms.Button oLastButton = null;
                // AutoScrollPosition.Y is zero or negative, so adding it places controls in the
                // panel's scrolled coordinates and keeps the layout right after the user has
                // scrolled.
                System.Drawing.Point p = new System.Drawing.Point(ciMinX, ciMinY + poParamsPanel.AutoScrollPosition.Y);
                System.Drawing.Point pNextLabel = p;
                // Lowest Y reached by the layout so far; a side-by-side parameter that ends higher
                // than this must not pull the next row up into the taller column.
                int iNextVertical = poParamsPanel.AutoScrollPosition.Y;
                DeviceParam oParam;

                // visible  and enabled are changed in gEnableParamsByDependencies    
                // compute visible
                bool bVisible;
                foreach (System.Windows.Forms.Control oControl in poParamsPanel.Controls)
                {
                    // Labels are the only untagged labels in the panel, which is how they are
                    // recognized here.
                    if (oControl is System.Windows.Forms.Label &&
                        !(oControl.Tag is DeviceParam))
                    {
                        oLastLabel = (System.Windows.Forms.Label)oControl;
                        continue;
                    }

                    if (mbIsHelpButton(oControl))
                    {
                        oLastButton = (System.Windows.Forms.Button)oControl;
                        continue;
                    }

                    if (!(oControl.Tag is DeviceParam))
                        continue;

                    oParam = oControl.Tag as DeviceParam;
                    // Enabled is copied even for hidden parameters, before they are skipped below.
                    oControl.Enabled = oParam.pbEnabled;
                    bVisible = true;

                    // Hidden parameters keep their position and do not move p.
                    if (oParam.pbHidden)
                        continue;
                    if (oParam.pbHideDisabled && !oParam.pbEnabled)
                        bVisible = false;
                    // The remembered help button is shown or hidden only when its Tag is this
                    // parameter, so a button belonging to a parameter without a label is not
                    // touched.
                    if (oLastButton != null && oLastButton.Tag == oParam)
                        oLastButton.Visible = bVisible;
                    oControl.Visible = bVisible;
                    // Relies on a label having been rendered just before any control whose
                    // parameter needs one.
                    if (oParam.gbNeedLabel())
                        oLastLabel.Visible = bVisible;
                    if (!bVisible)
                        continue;

                    // arrange control
                    if (oParam.piForceX > 0)
                        p = new System.Drawing.Point(oParam.piForceX, pNextLabel.Y);
                    else
                        p = new System.Drawing.Point(ciMinX, p.Y);
                    pNextLabel = p;
                    if (oParam.gbNeedLabel())
                    {
                        // With a hint button the button sits 2 px above the label row at X, the
                        // label moves right by 18 and back down 2, then X returns for the control.
                        // Example: p=(0,5) gives button (0,3), label (18,5), control (0,21).
                        if (oParam.pbHintAvailable)
                        {
                            p.Offset(0, -2);
                            oLastButton.Location = p;
                            p.Offset(ciHintButtonSize, 2);
                        }
                        oLastLabel.Location = p;
                        if (oParam.pbHintAvailable)
                            p.Offset(-ciHintButtonSize, 0);
                        p.Offset(0, 16);
                    }

                    oControl.Location = p;
                    // Example: a control at (0,21) with height 40 leaves p.Y=69. A forced-X
                    // neighbor at (150,21) with height 20 would end at 49, which is less than 69,
                    // so the next row starts at (0,69) instead.
                    if (p.Y + oControl.Height + 8 < iNextVertical)
                        p = new System.Drawing.Point(ciMinX, iNextVertical);
                    else
                        p.Offset(0, oControl.Height + 8);
                    iNextVertical = p.Y;
                }
            }
            finally { poParamsPanel.ResumeLayout(true); }
        }

        /// <summary>
        /// Rebuilds the tree only when some group's enabled state changed. The previously selected
        /// group is kept by reference through the rebuild, and events are off so the rebuild
        /// neither validates nor re-renders the panel.
        /// </summary>
        private void mUpdateTree()
        {
            if (foTree == null || !mbIsTree()) return;

            bool bHasChanged = false;
            foreach (DeviceParamGroup oGrp in foGroups)
                if (oGrp.pbEnabledChanged)
                {
                    bHasChanged = true;
                    break;
                }
            if (!bHasChanged) return;

            System.Windows.Forms.TreeNode oSelectedNode = foTree.SelectedNode;
            foTree.Nodes.Clear();

            // The Unassigned node has a null Tag, so it maps to a null group just like having no
            // selection.
            DeviceParamGroup oSelectedGroup = oSelectedNode != null ? (DeviceParamGroup)oSelectedNode.Tag : null;
            fbDisableTreeEvents = true;
            try
            {
                mCreateTreeInternal(oSelectedGroup);

                // When the old group is no longer shown, the first node becomes selected, but with
                // events off the panel content is not changed here.
                if (foTree.SelectedNode == null && foTree.Nodes.Count > 0)
                    foTree.SelectedNode = foTree.Nodes[0];

                // clear modified flags
                foreach (DeviceParamGroup oGrp in foGroups)
                    oGrp.pbEnabledChanged = false;
            }
            finally { fbDisableTreeEvents = false; }
        }

        /// <summary>
        /// Called after the user changes a control. Refreshes the tree first, then writes preset
        /// values into every rendered control whose parameter depends on the sender's parameter. A
        /// sender without a DeviceParam tag is passed on as null.
        /// </summary>
        public void gHandleItemsByDependency(System.Windows.Forms.Control sender, Device oDevice)
		{
            mUpdateTree();
            
            DeviceParam oSender = null;
            if (sender.Tag is DeviceParam) oSender = (DeviceParam) sender.Tag;
			object oPresetGroup;
			
			foreach ( System.Windows.Forms.Control oControl in poParamsPanel.Controls )
			{
				if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;
				// Parameters without dependency entries cannot be affected and are skipped before
				// the more costly dependency test.
				if (oParam.poDependency.Count == 0) continue;
				if (!oParam.poDependency.gbIsDepended(oSender, oDevice)) continue;

				oPresetGroup = oParam.poDependency.goGetPresetObject(oDevice);
				// A null preset means the dependency gives no value for the device's current
				// state, so the control is left as it is.
				if (oPresetGroup == null) continue;

				oParam.gbSetValueToControl(oControl, oPresetGroup);				
			}
		}

        /// <summary>
        /// Applies dependency rules to every parameter in the list, whether or not it is rendered,
        /// and touches no controls.
        /// </summary>
        public void gEnableParamsByDependency()
		{
            foreach (DeviceParam oPrototype in this)
                oPrototype.gApplyDependencyAction(oPrototype, DependencyAction.Apply);
        }

        /// <summary>
        /// Completes a parameter from its usedparameters node. bLoadAttr is false for an already
        /// existing shared instance, so only the function element is processed then. The function
        /// binding is read before dependencies because the relocate check below depends on it.
        /// </summary>
        public void gLoadParamFromUsedparam(Device oDevice, DeviceParamGroupList oGroups, DeviceParam oParam, XmlNode oNode, string sPartId, bool bLoadAttr, bool bShared)
        {
            string s;
            if (bLoadAttr)
            {
                // These attributes are set from the node every time; hidden, hidedisabled and
                // readonly further down keep the prototype's value when the attribute is absent.
                oParam.pbRequired = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "required"));
                oParam.pbProgrammable = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "programmable"));
                oParam.piForceX = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "forcex"), 0);
                oParam.piForceWidth = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "forcewidth"), 0);
                oParam.piForceHeight = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "forceheight"), 0);
                s = Lib.gsXmlAttr(oNode, "showonlink");
                // Any showonlink attribute, even one with a false value, is rejected unless this
                // list belongs to a DevicePart.
                if (s != null && !(foOwner is DevicePart))
                    throw new ExceptionDevice(string.Format("Param [{0}]: Attribute 'showonlink' is only allowed for DeviceParts", oParam.psId));
                oParam.pbShowOnLink = Lib.gbStringToBool(s);
                oParam.psHWParameter = Lib.gsXmlAttr(oNode, "hwparameter");
                oParam.peHWSet = DetailStoreItem.geHwSetFromString(Lib.gsXmlAttr(oNode, "hwset"));
                s = Lib.gsXmlAttr(oNode, "hidden");
                if (s != null) oParam.pbHidden = Lib.gbStringToBool(s);
                s = Lib.gsXmlAttr(oNode, "hidedisabled");
                if (s != null) oParam.pbHideDisabled = Lib.gbStringToBool(s);
                s = Lib.gsXmlAttr(oNode, "readonly");
                if (s != null) oParam.pbReadOnly = Lib.gbStringToBool(s);

                oParam.pbShared = bShared;
                // When the node gives a name, it replaces the name copied from the prototype.
                string sName = Lib.gsXmlNodeAttr(oNode, "name", "value");
                if (sName != null)
                    oParam.psName = sName;
            }

            // Function
            XmlNode oFunc = oNode["function"];
            // Function binding is processed only when a device is given, because the function
            // lists come from the device part found by sPartId.
            if (oFunc != null && oDevice != null)
            {
                string sFunction = Lib.gsConvertId(Lib.gsXmlAttr(oFunc, "id"));
                if (sFunction != null)
                {
                    // Shared parameters are reused across functions, so binding one to a function
                    // is rejected.
                    if (bShared)
                        throw new ExceptionParam(string.Format(fsMsgSharedParamCantBeBinded, oParam.psName));
                    DevicePart oPart = oDevice.poDeviceParts[sPartId];
                    string sDir = Lib.gsXmlAttr(oFunc, "direction");
                    // Only "out" selects the out-function list; any other or missing direction is
                    // treated as an in-function. In both cases the function must exist on the
                    // part.
                    if (sDir == "out")
                    {
                        if (!oPart.poOutFunctions.gbFunctionExist(sFunction))
                            throw new ExceptionParam(string.Format(fsMsgFuncParameterIsNotAllowed, sFunction, oParam.psName, sDir));
                        oParam.psOutFunction = sFunction;
                    }
                    else
                    {
                        if (!oPart.poInFunctions.gbFunctionExist(sFunction))
                            throw new ExceptionParam(string.Format(fsMsgFuncParameterIsNotAllowed, sFunction, oParam.psName, sDir));
                        oParam.psInFunction = sFunction;
                    }
                    oParam.peFunctionBind = DeviceParam.geFuncParamFromString(Lib.gsXmlAttr(oFunc, "bind"));
                    // showonlink and a function binding exclude each other.
                    if (oParam.pbShowOnLink)
                        throw new ExceptionDevice(string.Format("Param [{0}]: Attribute 'showonlink' is only allowed for params without function definition", oParam.psId));
                }
            }

            if (bLoadAttr)
            {
                // DetailStore list
                oParam.poDetailStores.gLoadFromXml(oNode["detailstores"], oParam.psHWParameter, oParam.psId);

                // Parameter Group
                string sGroup = Lib.gsConvertId(Lib.gsXmlAttr(oNode, "parametergroup"));
                // A named group must exist in oGroups; unknown names throw instead of leaving the
                // parameter ungrouped.
                if (sGroup != null)
                {
                    DeviceParamGroup oGrp = oGroups.goGetItem(sGroup);
                    if (oGrp == null)
                        throw new ExceptionParam(string.Format(fsMsgUnknownGroup, sGroup, oParam.psName));
                    oParam.poParamGroup = oGrp;
                }

                // Dependency
                oParam.poDependency = new DependencyParameter(oParam);
                oParam.poDependency.gLoadFromDvc( oNode["dependencies"], oDevice, sPartId );
                // A relocated parameter is moved to another list, so dependencies on it are
                // rejected.
                if (oParam.peFunctionBind == DeviceParamFunctionBind.fbRelocate &&
                    oParam.poDependency.Count > 0)
                    throw new ExceptionDependency(string.Format("Parameter [{0}] is defined as relocated. Dependency is not allowed for this type of parameter!", oParam.psId));

                // default value
                XmlNode oDefaultNode = oNode["default"];
                // The default is loaded only when the node has a default element; otherwise the
                // prototype's default stays.
                if (oDefaultNode != null)
                    oParam.gLoadDefault(oNode, false);

                // custom data
                oParam.gUsedParamsCustomData(oNode["customdata"]);
            }
        }

        /// <summary>
        /// Builds this list from a usedparameters section: each parameter element must name an
        /// existing prototype, shared ones are taken from or added to the device's shared list, and
        /// in localize-only mode only defaults and names of existing entries change. The group list
        /// is set even when oRoot is null.
        /// </summary>
        public void gCreateFromUsedParams(DeviceParamList oPrototypes, DeviceParamGroupList oGroups, XmlNode oRoot, Device oDevice, string sCurrentPartId, bool bLocaliseOnly)
        {
            foGroups = oGroups;

            if (!bLocaliseOnly) this.Clear();
            if (oRoot == null) return;

            foreach (XmlNode oNode in oRoot.ChildNodes)
            {
                // Elements other than parameter, and parameters without a usable id, are ignored
                // rather than reported.
                if (oNode.Name != "parameter") continue;

                XmlAttribute oId = oNode.Attributes["id"];
                if (oId == null) continue;

                string sParamId = Lib.gsConvertId(oId.Value);
                if (sParamId == null) continue;

                DeviceParam oParam = null;
                
                if (bLocaliseOnly)
                {
                    // desed default values from the vmhf file in the usedparams
                    // WorkaroundDefaultStoreTheWay: We don't want to localize the default
                    // values in the usedparams because this are defaultvalues from the library ent file.
                    // We already have done the localisation with the vmhf defauls.
                    // but we want to localize the description of a parameter which has a static 
                    // default value.
                    XmlNode oDefault = oNode["default"];
                    // Localize-only never creates parameters; ids that are not already in the list
                    // are skipped.
                    oParam = this[sParamId];
                    if (oParam == null) continue;
                    if (oDefault != null)
                        oParam.gLoadDefault(oNode, true);

                    // substitute text for "name"
                    string sParamNameId = Lib.gsXmlNodeAttr(oNode, "name", "value");
                    if (sParamNameId != null)
                        oParam.psName = sParamNameId;
                }
				else
				{
					// An id may appear only once in usedparameters.
					if (this[sParamId] != null) throw new ExceptionParam(string.Format(fsMsgParameterAlreadyExists, sParamId));

					// find proto type
					DeviceParam oConstParam = oPrototypes[sParamId];
					// Every used id must be defined in the prototypes.
					if (oConstParam == null) throw new ExceptionParam(string.Format(fsMsgUsingUnknownParam, sParamId));

                    bool bShared = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "shared"));

                    // Create new param item. If the param is shared and already exist use it.
					// else create new one
                    bool bNeedAssign = true;
                    if (bShared)
                    {
                        // The first list that uses a shared id creates and registers the instance;
                        // later lists reuse it without copying from the prototype and without
                        // reloading its attributes.
                        oParam = oDevice.poSharedParams[sParamId];
                        if (oParam == null)
                        {
                            oParam = (DeviceParam)System.Activator.CreateInstance(oConstParam.GetType());
                            oParam.poOwner = foOwner;
                            oDevice.poSharedParams.Add(oParam);
                        }
                        else
                            bNeedAssign = false; // parameter exist => don't need assign with prototype
                    }
                    else
                        oParam = (DeviceParam)System.Activator.CreateInstance(oConstParam.GetType());

					// The same instance can end up in this list and in the device's shared list at
					// once.
					if (oParam == null) continue;
                    oParam.poOwner = foOwner;

					// copy from prototype
                    if (bNeedAssign)
                        oParam.gAssign(oConstParam, false);

                    gLoadParamFromUsedparam(oDevice, oGroups, oParam, oNode, sCurrentPartId, bNeedAssign, bShared);

					// Add applies the per-type uniqueness rule to the finished parameter.
					this.Add(oParam);
				}
			}
		}

		/// <summary>
		/// Loads prototype definitions. Each parameter element's type attribute selects the class
		/// through CApplication.goCreateParameter; elements without a type or with a type that
		/// yields null are skipped silently. Localize-only updates existing entries by id.
		/// </summary>
		public void gLoadFromDvcXml( XmlNode oRoot, bool bLocalizeOnly, Version oVersion )
		{
            if (!bLocalizeOnly) this.Clear();
			if (oRoot == null) return;

			DeviceParam oParam;
			
			foreach (XmlNode oNode in oRoot.ChildNodes)
			{
				if (oNode.Name != "parameter") continue;
				oParam = null;

				string sParamId = Lib.gsConvertId(Lib.gsXmlAttr(oNode,"id"));
				if (sParamId == null) continue;
				if (!bLocalizeOnly)
				{
                    // Duplicate ids in the definition throw on the second occurrence.
                    if (this[sParamId] != null) throw new ExceptionParam(string.Format(fsMsgParameterDefined, sParamId));

					XmlAttribute oType = oNode.Attributes["type"];
					if (oType == null) continue;
					
					string sType = oType.Value;
                    oParam = CApplication.goCreateParameter(sType);
					if (oParam == null) continue;
					oParam.poOwner = foOwner;
				}
				else
				{
					oParam = this[sParamId];
					if (oParam == null) continue;
				}

				oParam.gLoadFromDvcXml( oNode, bLocalizeOnly );
				// A parameter is kept only if loading gave it both an id and a name; otherwise it
				// is dropped without an error.
				if (!bLocalizeOnly && oParam.psId != null && oParam.psName != null)
					this.Add(oParam);
			}
		}

		#endregion
	
		#region " Internal Functions "
		
		/// <summary>
		/// Empty change handler used when a control is created only to read a value, so no change
		/// logic runs.
		/// </summary>
		private void mFakeHandler(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// In flat mode only the rendered controls are checked. In tree mode parameters of other
		/// groups have no control, so each required, active, enabled parameter gets a temporary
		/// read-only control to test for emptiness, and the first empty one has its group rendered
		/// and its control focused.
		/// </summary>
		public bool gbCheckEnteredParams(out System.Windows.Forms.Control oFocusControl)
		{
			if (!mbIsTree())
				return mbCheckEnteredParams(poParamsPanel, out oFocusControl, true);
			if (!mbCheckEnteredParams(poParamsPanel, out oFocusControl, true))
				return false;

			// check not visible and require params
			foreach (DeviceParam oParam in this)
			{
				if (!oParam.pbRequired) continue;
				if (!oParam.pbActive) continue;
				if (!oParam.pbEnabled) continue;

				// param should be visible => read value
				System.Windows.Forms.Control oControl = oParam.goCreateControl(new EventHandler(mFakeHandler), true);
				
				if (oParam.gbEmptyControl(oControl, ref oFocusControl))
				{
					// After rendering the parameter's group, the fresh panel is searched for the
					// control tagged with this parameter; if none is found the loop goes on to the
					// next parameter.
					oFocusControl = null;
					mRenderGroupFromTree(oParam.poParamGroup);
					foreach (System.Windows.Forms.Control oControlFocus in poParamsPanel.Controls)
						if (oControlFocus.Tag == oParam)
						{
                            Messages.MsgEmptyField(oParam.psName);
							oFocusControl = oControlFocus;
							return false;
						}
				}
			}
			// The tree width is saved only after every check passed.
			if (foGroupTreePanel != null)
				CApplication.poApp.gSaveUserDesktop(csGroupParamTreeWidthKey, foGroupTreePanel.Width.ToString());

			return true;
		}

        /// <summary>
        /// Finds the value control tagged with a parameter by reference, skipping help buttons, or
        /// returns null.
        /// </summary>
        private System.Windows.Forms.Control moGetControl(System.Windows.Forms.Control oOwner, DeviceParam oParamFailed)
        {
            foreach (System.Windows.Forms.Control oControl in oOwner.Controls)
            {
                if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;
                if (oParam == oParamFailed) return oControl;
            }
            return null;
        }

		/// <summary>
		/// Checks rendered controls in order and stops at the first failure with oFocusControl on
		/// the offending control; gbEmptyControl and gbCheckValue may redirect it by ref. With
		/// bCheckRequire, required values must be non-empty and hidden parameters are checked too;
		/// without it only values are validated.
		/// </summary>
		private bool mbCheckEnteredParams(System.Windows.Forms.Control oOwner, out System.Windows.Forms.Control oFocusControl, bool bCheckRequire)
		{
			foreach (System.Windows.Forms.Control oControl in oOwner.Controls)
			{
				if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;
                oFocusControl = oControl;
                // A control is skipped only when both the parameter and the control are disabled;
                // if either is enabled it is checked.
                if (!oParam.pbEnabled && !oControl.Enabled)
					continue;

                if (oParam.pbRequired)
                {
                    if (bCheckRequire && oParam.gbEmptyControl(oControl, ref oFocusControl))
                    {
                        Messages.MsgEmptyField(oParam.psName);
                        return false;
                    }
                }

                // Reset before the value check because the emptiness check may have redirected the
                // focus target.
                oFocusControl = oControl;
                if (!oParam.gbCheckValue(oControl, ref oFocusControl))
                    return false;
			}
			
			// if we want full check otherwise we talk about test routine
			if (bCheckRequire)
			{
				// check not visible params
                foreach (DeviceParam oParam in this)
				{
					// Hidden parameters have no control, so they are checked through
					// gbCheckHidden, which names the parameter that caused the failure.
					if (!oParam.pbHidden) continue;

                    // param hidden => read value
                    DeviceParam oParamFailed;
					// A hidden parameter can fail through another parameter it checks. The failing
					// parameter is focused in the current view if it is there; otherwise the entered
					// values are stored and its group is selected in the tree and rendered, before
					// the control is searched again.
					if (!oParam.gbCheckHidden(out oParamFailed))
					{
                        // check if failed param is on the current group
                        oFocusControl = moGetControl(oOwner, oParamFailed);
                        if (oFocusControl != null)
                            return false;
						// When the failing parameter belongs to another group, the current group's
						// entries are stored without notifications first, then its node is
						// selected with events off and its group is rendered by hand, so
						// BeforeSelect does not validate again.
						if (mbIsTree() && foTree != null)
						{
                            foreach (System.Windows.Forms.TreeNode oNode in foTree.Nodes)
                                if (oNode.Tag == oParamFailed.poParamGroup)
                                {
                                    mStoreEnteredParams(oOwner, true, foRenderObject);
                                    fbDisableTreeEvents = true;
                                    try { foTree.SelectedNode = oNode; }
                                    finally { fbDisableTreeEvents = false; }
                                    mRenderGroupFromTree(oParamFailed.poParamGroup);
                                    break;
                                }
						}
                        // Searches the newly rendered panel; oFocusControl stays null when the
                        // failing parameter has no control there.
                        oFocusControl = moGetControl(poParamsPanel, oParamFailed);
						return false;
					}
				}
			}
			// Success leaves nothing to focus.
			oFocusControl = null;
			return true;
		}

        /// <summary>
        /// Marks every rendered parameter changed and tells the right owner. A Device gets a null
        /// part, a DevicePart's owner gets that part, and for a DeviceLink only parameters owned by
        /// a DevicePart are reported, to that part's owner.
        /// </summary>
        public void gChangeFromControl(object oRenderedObject)
		{
			// collect params from control to param list
			foreach (System.Windows.Forms.Control oControl in poParamsPanel.Controls)
			{
				if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;
				oParam.gChange();
				if (oRenderedObject is Device) 
					((Device)oRenderedObject).gParameterChanged(null, oParam);
                if (oRenderedObject is DevicePart)
                    ((DevicePart)oRenderedObject).poOwner.gParameterChanged((DevicePart)oRenderedObject, oParam);
                if (oRenderedObject is DeviceLink && oParam.poOwner is DevicePart)
                {
                    DevicePart oDevicePart = (DevicePart)oParam.poOwner;
                    oDevicePart.poOwner.gParameterChanged(oDevicePart, oParam);
                }
			}
		}

		public void gStoreEnteredParams(bool bNotInvokeChanged, object oRenderedObject)
		{
			mStoreEnteredParams(poParamsPanel, bNotInvokeChanged, oRenderedObject);
		}

		/// <summary>
		/// Copies each rendered control's value into its parameter, then marks values set;
		/// bNotInvokeChanged true makes that step non-final and stops before any change
		/// notification.
		/// </summary>
		private void mStoreEnteredParams(System.Windows.Forms.Control oOwner, bool bNotInvokeChanged, object oRenderedObject)
		{
			foreach (System.Windows.Forms.Control oControl in oOwner.Controls)
			{
                if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;

                string sPrevious = oParam.ToString();

                oParam.gSetValue(oControl);
			}
			// A final set happens only when notifications follow.
			mValuesSet(!bNotInvokeChanged);

			if (bNotInvokeChanged) return;
			// initialize item changed event

            // collect param from control
            // and also all not visible but backuped params
            ArrayList oChangedParams = new ArrayList();
            foreach (System.Windows.Forms.Control oControl in oOwner.Controls)
			{
                if (!(oControl.Tag is DeviceParam)) continue;
                if (mbIsHelpButton(oControl)) continue;
                DeviceParam oParam = oControl.Tag as DeviceParam;
                oChangedParams.Add(oParam);
            }
            foreach (DeviceParam oParam in this)
                if (oChangedParams.IndexOf(oParam) < 0)
                    oChangedParams.Add(oParam);

            foreach (DeviceParam oParam in oChangedParams)
            {
                // A parameter counts as changed when its value text differs from the backup text
                // by ordinal string comparison.
                if (oParam.psValue != oParam.psBackupValue)
                {
                    oParam.gChange();
                    if (oRenderedObject is Device)
                        ((Device)oRenderedObject).gParameterChanged(null, oParam);
                    if (oRenderedObject is DevicePart)
                        ((DevicePart)oRenderedObject).poOwner.gParameterChanged((DevicePart)oRenderedObject, oParam);
                    if (oRenderedObject is DeviceLink)
                    {
                        if (oParam.poOwner is DevicePart)
                        {
                            DevicePart oDevicePart = (DevicePart)oParam.poOwner;
                            oDevicePart.poOwner.gParameterChanged(oDevicePart, oParam);
                        }
                        if (oParam.poOwner is DeviceFunction)
                        {
                            // For a link, a function-owned www parameter is also reported to the
                            // owner of the link's destination part.
                            if (oParam.gbWww())
                            {
                                DeviceLink oLink = oRenderedObject as DeviceLink;
                                DevicePart oPart = oLink.poDstPart;
                                oPart.poOwner.gParameterChanged(oPart, oParam);
                            }
                            // A moved parameter is also reported to the owner of the part it
                            // originally came from, found through poOriginOwner.
                            if (oParam.peFunctionBind == DeviceParamFunctionBind.fbMoved)
                            {
                                IParamList oParamList = oParam.poOriginOwner;
                                if (oParamList is DevicePart)
                                {
                                    DevicePart oOriginPart = oParamList as DevicePart;
                                    oOriginPart.poOwner.gParameterChanged(oOriginPart, oParam);
                                }
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Passes the final flag on to every parameter in the list, rendered or not.
		/// </summary>
		protected void mValuesSet(bool bFinal)
		{
			foreach (DeviceParam oParam in this)
				oParam.gValuesSet(bFinal);
		}

        /// <summary>
        /// Clears every value and marks the values set as non-final.
        /// </summary>
        public void gClearValues()
		{
			foreach (DeviceParam oParam in this)
				oParam.gClear();
			mValuesSet(false);
		}

        /// <summary>
        /// True as soon as one parameter is active, enabled, programmable and changed; false for an
        /// empty list.
        /// </summary>
        public bool gbProgrammableParamChanged()
        {
            // detect if one of the programmable parameters changed
            bool bParamsChanged = false;
            foreach (DeviceParam oParam in this.Values)
                if (oParam.pbActive && 
                    oParam.pbEnabled && 
                    oParam.pbProgrammable && 
                    oParam.pbChanged)
                {
                    bParamsChanged = true;
                    break;
                }
            return bParamsChanged;
        }

        /// <summary>
        /// Backs values up through the dependency Backup action, so the values must already have
        /// been stored from the controls, as the comment inside says.
        /// </summary>
        public void gBackupValues()
		{
            // enable/disable, attention backup expects control has been stored!
			foreach (DeviceParam oParam in Values)
                oParam.gApplyDependencyAction(oParam, DependencyAction.Backup);
			
			mValuesSet(false);
		}

        private void mBackupValuesGroup(DeviceParamGroup oGrp)
        {
            // Backup if it has been changed (for test routine)
            foreach (DeviceParam oParam in Values)
                if (oParam.poParamGroup == oGrp)
                    oParam.gBackup(false);
            
            mValuesSet(false);
        }

        private void mRestoreValuesGroup(DeviceParamGroup oGrp)
        {
            foreach (DeviceParam oParam in Values)
                if (oParam.poParamGroup == oGrp)
                    oParam.gRestore(false);

            mValuesSet(false);
        }

        /// <summary>
        /// Restores values through the dependency Restore action; in tree mode the current tree
        /// panel width is saved as well.
        /// </summary>
        public void gRestoreValues()
		{
            // enable/disable
            foreach (DeviceParam oParam in Values)
                oParam.gApplyDependencyAction(oParam, DependencyAction.Restore);

			mValuesSet(false);
			if (mbIsTree() && foGroupTreePanel != null)
				CApplication.poApp.gSaveUserDesktop(csGroupParamTreeWidthKey, foGroupTreePanel.Width.ToString());
		}

		#endregion

		#region " Public "

        /// <summary>
        /// Writes one parameter element per parameter with a non-null value: the id attribute
        /// first, then common data and the value.
        /// </summary>
        public void gSaveToProjectXml(XmlNode oRootNode)
        {
            XmlNode oNode;

            // parameter
            foreach (DeviceParam oParam in Values)
            {
                if (oParam.poValue == null) continue;
                oNode = Lib.goAppendNewElement(oRootNode, "parameter");
                oRootNode.AppendChild(oNode);

                Lib.gSetNodeAttr(oNode, "id", oParam.psId);
                oParam.gSaveCommonToXml(oNode);
                oParam.gValueToXml(oNode);
            }
        }

        /// <summary>
        /// Only parameters already in the list are updated; unknown ids and elements without an id
        /// are ignored, so loading older project data does not fail.
        /// </summary>
        public void gLoadFromProjectXml(XmlNode oRootNode)
        {
            if (oRootNode == null) return;

            XmlAttribute oAtt;
            string sId;
            DeviceParam oParam;
            foreach (XmlNode oNode in oRootNode.ChildNodes)
            {
                if (oNode.Name != "parameter") continue;
                oAtt = oNode.Attributes["id"];
                if (oAtt == null) continue;

                sId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, "id"));
                if (sId == null) continue;

                oParam = this[sId];
                if (oParam == null) continue;

                // load and update rendered control (if exist)
                oParam.gLoadCommonFromXml(oNode);
                // Passing false here presumably differs from a localize-only load; the rendered
                // control is refreshed by the parameter if one exists, as the comment above says.
                oParam.gValueFromXml(oNode, false);
            }
        }

        /// <summary>
        /// Counts parameters that are not hidden.
        /// </summary>
        public int giGetVisibleCount()
        {
            int iVisibleCount = 0;
            foreach (DeviceParam oParam in this)
                if (!oParam.pbHidden) iVisibleCount++;

            return iVisibleCount;
        }

        /// <summary>
        /// Fills oList with distinct groups, compared by reference, in order of first use. A
        /// parameter counts when it has a group, passes the www filter, which admits www parameters
        /// only when a www server device exists, and has exactly the current in and out functions;
        /// null matches null.
        /// </summary>
        private void mGetUsedGroupList(ArrayList oList)
        {
            oList.Clear();
            bool bWwwServerExist = CApplication.poApp.poDevices.gbWWWServerExists();
            foreach (DeviceParam oParam in Values)
            {
                if (oParam.poParamGroup == null) continue;

                if (!bWwwServerExist && oParam.gbWww()) continue;

                if (oParam.psInFunction != fsInFunction ||
                    oParam.psOutFunction != fsOutFunction ) continue;

                bool bFound = false;
                foreach (DeviceParamGroup oGrp in oList)
                    if (oParam.poParamGroup == oGrp)
                    {
                        bFound = true;
                        break;
                    }

                if (!bFound) oList.Add(oParam.poParamGroup);
            }
        }

        /// <summary>
        /// A group counts as used when it or any descendant is in the used list, so ancestors of
        /// used groups stay in the tree even without parameters of their own.
        /// </summary>
        private bool mbCheckGroup(DeviceParamGroup oGrp, ArrayList oUsedGrp)
        {
            if (oUsedGrp.IndexOf(oGrp) >= 0) return true;
            foreach (DeviceParamGroup oNext in oGrp.poChildNodes)
                if (mbCheckGroup(oNext, oUsedGrp))
                    return true;
            return false;
        }

        /// <summary>
        /// Builds nodes recursively. Disabled groups are left out together with their whole
        /// subtree, and unused ones are skipped. The node for oSelectedGroup is selected right
        /// after it is added, because only then does it have a TreeView.
        /// </summary>
        private void mCreateTree(System.Windows.Forms.TreeNodeCollection oNodes, 
            DeviceParamGroupList oList, ArrayList oUsedGrp, DeviceParamGroup oSelectedGroup)
        {
            System.Windows.Forms.TreeNode oNode;
            foreach (DeviceParamGroup oGrp in oList)
            {
                if (!oGrp.pbEnabled) continue;
                if (!mbCheckGroup(oGrp, oUsedGrp)) continue;

                oNode = new System.Windows.Forms.TreeNode(oGrp.psName);
                oNode.Tag = oGrp;
                oNodes.Add(oNode);

                if (oGrp == oSelectedGroup)
                    oNode.TreeView.SelectedNode = oNode;

                mCreateTree(oNode.Nodes, oGrp.poChildNodes, oUsedGrp, oSelectedGroup);
            }
        }

        /// <summary>
        /// Before leaving the current group the entered values are validated. The selection is
        /// cancelled and the offending control focused when they fail; on success the values are
        /// stored without change notifications. Nothing is checked while events are disabled, while
        /// the panel is empty, which is the case on the first selection, or when the same group is
        /// selected again.
        /// </summary>
        private void tree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            if (fbDisableTreeEvents) return;
            if (poParamsPanel.Controls.Count == 0) return;

            if (e.Node.Tag == foSelectedGroup) return;
            System.Windows.Forms.Control oFocusControl = null;
            // Cancel is set first so that any failing path keeps the old selection; only the
            // success branch clears it.
            e.Cancel = true;
            if (!mbCheckEnteredParams(poParamsPanel, out oFocusControl, true))
            {
                if (oFocusControl != null && oFocusControl.CanFocus)
                    oFocusControl.Focus();
            }
            else
            {
                e.Cancel = false;
                mStoreEnteredParams(poParamsPanel, true, foRenderObject);
            }
        }

        /// <summary>
        /// The Unassigned node's Tag is null, so rendering a null group shows only ungrouped
        /// parameters.
        /// </summary>
        private void tree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (fbDisableTreeEvents) return;

            DeviceParamGroup oGrp = (DeviceParamGroup)e.Node.Tag;
            mRenderGroupFromTree(oGrp);
        }

        /// <summary>
        /// Replaces the panel content with the parameters of oGrp, using the settings remembered by
        /// gRenderToControl and including shared-on-target parameters, then applies dependencies
        /// and arranges the controls.
        /// </summary>
        private void mRenderGroupFromTree(DeviceParamGroup oGrp)
        {
            foSelectedGroup = oGrp;
            poParamsPanel.Controls.Clear();
            System.Drawing.Point p = new System.Drawing.Point(ciMinX, ciMinY);
            mRenderToControl(poParamsPanel, oGrp, ref p, fsInFunction, fsOutFunction, foRenderObject, true);

            gEnableParamsByDependencyControl();
        }

        /// <summary>
        /// Computes the used groups first. When there are none it returns before changing anything,
        /// foTree stays null and the caller renders flat. Otherwise oControl is split into a tree
        /// panel, a splitter and a scrollable parameter panel.
        /// </summary>
        private void mRenderGroupsLikeTree(System.Windows.Forms.Panel oControl)
        {
            foUsedGroups = new ArrayList();
            mGetUsedGroupList(foUsedGroups);
            if (foUsedGroups.Count == 0) return;

            System.Windows.Forms.Panel oParamsPanel = new System.Windows.Forms.Panel();
            System.Windows.Forms.Panel oGroupTreePanel = new System.Windows.Forms.Panel();
            foTree = new System.Windows.Forms.TreeView();
            System.Windows.Forms.Splitter oSpl = new System.Windows.Forms.Splitter();
            oControl.SuspendLayout();
            // WinForms docks controls starting with the one added last, so the tree panel takes
            // the left edge, the splitter sits to its right and the parameter panel fills the
            // rest.
            oControl.Controls.Add(oParamsPanel);
            oControl.Controls.Add(oSpl);
            oControl.Controls.Add(oGroupTreePanel);

            oParamsPanel.AutoScroll = true;
            oParamsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            oParamsPanel.Location = new System.Drawing.Point(105, 0);
            oParamsPanel.Name = "oParamPanel";
            oParamsPanel.Size = new System.Drawing.Size(oControl.ClientSize.Width - 100 - 5, 344);
            oParamsPanel.TabIndex = 0;

            string sTreeWidth = CApplication.poApp.gsLoadUserDesktop(csGroupParamTreeWidthKey, null);
            // A missing or non-numeric saved width falls back to 100.
            int iTreeWidth = Lib.giStrToIntDef(sTreeWidth, 100);

            oGroupTreePanel.Location = new System.Drawing.Point(0, 0);
            oGroupTreePanel.Dock = System.Windows.Forms.DockStyle.Left;
            oGroupTreePanel.Name = "pnlTree";
            oGroupTreePanel.Size = new System.Drawing.Size(iTreeWidth, 398);
            oGroupTreePanel.TabIndex = 1;
            foGroupTreePanel = oGroupTreePanel;

            oSpl.Dock = System.Windows.Forms.DockStyle.Left;
            oSpl.Location = new System.Drawing.Point(100, 0);
            oSpl.Name = "oSpl";
            oSpl.Size = new System.Drawing.Size(5, 344);
            oSpl.TabIndex = 2;
            oSpl.TabStop = false;

            oGroupTreePanel.Controls.Add(foTree);

            foTree.Dock = System.Windows.Forms.DockStyle.Fill;
            foTree.FullRowSelect = true;
            foTree.HideSelection = false;
            foTree.Size = new System.Drawing.Size(100, 344);

            oParamsPanel.AutoScroll = true;
            oParamsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            oParamsPanel.Location = new System.Drawing.Point(105, 0);
            oParamsPanel.Name = "oParamPanel";
            oParamsPanel.TabIndex = 0;
            // From here on poParamsPanel is the inner right-hand panel, so all later rendering,
            // checks and stores act on it rather than on the outer control.
            poParamsPanel = oParamsPanel;
            oControl.ResumeLayout(true);

            // Workaround: To be able to disable the button always create the
            // not assigned group (group is null) (even if a parameter is not assigned)
            fbExistUnassigned = false;
            foreach (DeviceParam oParam in this)
            {
                if (oParam.pbHidden)
                    continue;
                if (oParam.poParamGroup == null)
                {
                    fbExistUnassigned = true;
                    break;
                }
            }

            // The tree is built before the selection handlers are attached, so selecting during
            // the build neither validates nor renders.
            mCreateTreeInternal(null);
            foSelectedGroup = null;
            
            foTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            foTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);

            // clear modified flags
            foreach (DeviceParamGroup oGrp in foGroups)
                oGrp.pbEnabledChanged = false;
        }

        /// <summary>
        /// Adds the Unassigned node first when ungrouped visible parameters exist, then the group
        /// nodes filtered by the used groups.
        /// </summary>
        private void mCreateTreeInternal(DeviceParamGroup oSelectedGroup)
        {
            if (fbExistUnassigned)
            {
                System.Windows.Forms.TreeNode oNode = new System.Windows.Forms.TreeNode(fsUnAssigned);
                oNode.Tag = null;
                foTree.Nodes.Add(oNode);
            }

            mCreateTree(foTree.Nodes, foGroups, foUsedGroups, oSelectedGroup);
        }

        /// <summary>
        /// Tree mode depends only on a group list being known, not on a tree control existing.
        /// </summary>
        private bool mbIsTree()
        {
            return foGroups != null;
        }

        /// <summary>
        /// With a current group the caller's control is used as it is. Without one, oControl must
        /// be a Panel because it is cast; it becomes poParamsPanel and is split into a tree layout
        /// in tree mode. The result is the panel to render into.
        /// </summary>
        private System.Windows.Forms.Control moRenderGroups(System.Windows.Forms.Control oControl, DeviceParamGroup oCurrentGroup, ref System.Drawing.Point p)
        {
            if (oCurrentGroup != null) return oControl;

            poParamsPanel = (System.Windows.Forms.Panel)oControl;
            if (mbIsTree())
            {
                mRenderGroupsLikeTree(poParamsPanel);
            }
            return poParamsPanel;
        }

        /// <summary>
        /// Renders every active parameter that passes the shared-on-target and relocate filters,
        /// using the change handler, read-only and link flags stored in fields rather than
        /// arguments, then arranges the panel. Layout is suspended for the whole batch and resumed
        /// even on exceptions.
        /// </summary>
        public void mRenderToControl(System.Windows.Forms.Control oOwner, DeviceParamGroup oCurrentGroup, ref System.Drawing.Point p, string sInFunction, string sOutFunction, object oRenderObject, bool bRenderSharedOnTarget)
        {
            System.Drawing.Point pLastLabel = p;
            oOwner.SuspendLayout();
            try
            {
                foreach (DeviceParam oParam in this.Values)
                {
                    if (!oParam.pbActive) continue;

                    if (oParam.gbSharedOnTarget() && !bRenderSharedOnTarget) continue;

                    // Don't render parameters which must be moved to another parameter list
                    // and the function is defined
                    if ((oParam.psInFunction != null || oParam.psOutFunction != null) &&
                        oParam.peFunctionBind == DeviceParamFunctionBind.fbRelocate)
                        continue;

                    // Further filtering by hidden state, group, function pair and link state
                    // happens inside gRenderParamToControl.
                    this.gRenderParamToControl(oParam, oOwner, oCurrentGroup, feChanged, fbForceReadOnly, fbLinked, ref p, ref pLastLabel, sInFunction, sOutFunction, null);
                }
                gArrangeControls();
            }
            finally { oOwner.ResumeLayout(true); }
        }

		/// <summary>
		/// Renders one parameter into oOwner: its help button and label (when it needs one), then its
		/// control tagged with the parameter, in the order gArrangeControls expects. Hidden
		/// parameters, parameters of another tree group or of another in/out function pair, and
		/// link-dependent parameters of an unlinked device are left out. sText replaces the label text.
		/// </summary>
		public void gRenderParamToControl(DeviceParam oParam, System.Windows.Forms.Control oOwner, DeviceParamGroup oCurrentGroup, EventHandler eChanged, bool bForceReadOnly, bool bLinked, ref System.Drawing.Point p, ref System.Drawing.Point pLastLabel, string sInFunction, string sOutFunction, string sText)
		{
			// In tree mode the group must match by reference; a null current group renders only
			// parameters without a group.
			if (oParam.pbHidden || (foTree != null && oParam.poParamGroup != oCurrentGroup)) return;
			if (oParam.psInFunction != sInFunction || oParam.psOutFunction != sOutFunction) return;
			if (oParam.pbLinkDependent && !bLinked) return;

			// Gives the parameter its chance to run its pre-creation step before the control is
			// built.
			oParam.gCheckInvokeBeforeCreateControl();
			System.Windows.Forms.Control oControl = oParam.goCreateControl(eChanged, bForceReadOnly || oParam.pbForceReadOnly);
			// A parameter without a control adds nothing to the panel and leaves p unchanged.
			if (oControl == null) return;

			// Records where this parameter starts before p moves down past the label and control.
			pLastLabel = p;
			if (oParam.gbNeedLabel())
			{
				if (oParam.pbHintAvailable)
				{
					System.Windows.Forms.Button oBtn = new System.Windows.Forms.Button();
					// The name prefix is what mbIsHelpButton checks, and the Tag lets the click
					// handler find the parameter.
					oBtn.Name = csHelpButtonPrefix + oParam.psId;
					oBtn.Tag = oParam;
					oBtn.Text = "?";
					oBtn.Size = new System.Drawing.Size(ciHintButtonSize, ciHintButtonSize);
					oBtn.Click += new EventHandler(mBtnHelp_Click);
					oOwner.Controls.Add(oBtn);
				}
				System.Windows.Forms.Label oLabel = new System.Windows.Forms.Label();
				oLabel.AutoSize = true;
				oLabel.Text = sText != null ? sText : oParam.psName;
				oLabel.Location = p;
				oOwner.Controls.Add(oLabel);
				// 16 px is the label row height; gArrangeControls uses the same step.
				p.Offset(0, 16);
			}
			oControl.Tag = oParam;
			oControl.Location = p;
			// The parameter keeps a reference to its own control in addition to the control's Tag.
			oParam.poControl = oControl;
			oOwner.Controls.Add(oControl);
			oParam.gParamRendered(oControl);
			// Moves down by the control height plus an 8 px gap, the same spacing gArrangeControls
			// uses.
			p.Offset(0, oControl.Height + 8);
		}

        /// <summary>
        /// Stores the render settings, clears any old tree and lets moRenderGroups prepare the
        /// panel. When a tree with nodes was built, selecting its first node renders it:
        /// BeforeSelect returns at once on the still-empty panel and AfterSelect renders that
        /// group. Otherwise the parameters are rendered directly.
        /// </summary>
        public void gRenderToControl(System.Windows.Forms.Control oControl, DeviceParamGroup oCurrentGroup, EventHandler eChanged, bool bForceReadOnly, bool bLinked, ref System.Drawing.Point p, string sInFunction, string sOutFunction, object oRenderObject)
        {
            feChanged = eChanged;
            fbForceReadOnly = bForceReadOnly;
            fbLinked = bLinked;
            fsInFunction = sInFunction;
            fsOutFunction = sOutFunction;
            foRenderObject = oRenderObject;
            foTree = null;

            // first handle appearance
            System.Windows.Forms.Control oParamPanel = moRenderGroups(oControl, oCurrentGroup, ref p);


            if (foTree != null && foTree.Nodes.Count > 0)
                foTree.SelectedNode = foTree.Nodes[0];
            else
                mRenderToControl(oParamPanel, oCurrentGroup, ref p, sInFunction, sOutFunction, oRenderObject, true);
        }

        /// <summary>
        /// Recognizes a help button only by being a Button whose name has the help prefix.
        /// </summary>
        private bool mbIsHelpButton(System.Windows.Forms.Control oControl)
        {
            if (!(oControl is System.Windows.Forms.Button)) return false;
            System.Windows.Forms.Button oTmpBtn = (System.Windows.Forms.Button)oControl;
            return oTmpBtn.Name.StartsWith(csHelpButtonPrefix);
        }

		/// <summary>
		/// Starts at the top-left margin and passes null for both functions, so only parameters
		/// with no in or out function are shown.
		/// </summary>
		public void gRenderToControl(System.Windows.Forms.Control oControl, DeviceParamGroup oCurrentGroup, EventHandler eChanged, bool bForceReadOnly, bool bLinked, object oRenderObject)
		{
			System.Drawing.Point p = new System.Drawing.Point(ciMinX, ciMinY);
			gRenderToControl(oControl, oCurrentGroup, eChanged, bForceReadOnly, bLinked, ref p, null, null, oRenderObject);
		}

		/// <summary>
		/// Runs once through the localizer registration and replaces each listed message with
		/// Localizer.gsText for its id pair, passing the current English text along.
		/// </summary>
		private static void mLocalize()
		{
			fsMsgUnknowParamType = Localizer.gsText(1000, 143, fsMsgUnknowParamType);
			fsMsgUsingUnknownParam = Localizer.gsText( 1000, 142, fsMsgUsingUnknownParam );
            fsMsgSharedParamCantBeBinded = Localizer.gsText(1000, 186, fsMsgSharedParamCantBeBinded);
            fsMsgMissingRequiredElement = Localizer.gsText(1000, 204, fsMsgMissingRequiredElement);
            fsMsgParameterDefined = Localizer.gsText(1000, 208, fsMsgParameterDefined);
            fsUnAssigned = Localizer.gsText(1003, 601, fsUnAssigned);
		}

        /// <summary>
        /// With an anchor, a small temporary HTML page is written that redirects to the file at
        /// that anchor, and the page is opened; without one the file is opened directly. Any
        /// failure is shown as a warning instead of being thrown.
        /// </summary>
        private void mStartHtmlWithAnchor(string sRealFileName, string sAnchor)
        {
            // create a temp file
            string sTempName = System.IO.Path.GetTempFileName() + ".html";
            try
            {
                try
                {
                    System.Diagnostics.Process oProc = new System.Diagnostics.Process();
                    if (sAnchor != null)
                    {
                        System.IO.FileStream oFile = new System.IO.FileStream(sTempName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        System.IO.StreamWriter oWriter = new System.IO.StreamWriter(oFile);
                        oWriter.Write(String.Format("<html><meta http-equiv=\"Refresh\" content=\"0;url=file:///{0}#{1}\"></head><body><a href=\"{0}#{1}\">{1}</a></body>", sRealFileName, sAnchor));
                        oWriter.Close();
                        oFile.Close();
                        oProc.StartInfo.FileName = sTempName;
                    }
                    else
                        oProc.StartInfo.FileName = sRealFileName;
                    oProc.Start();
                }
                finally
                {
                    if (sAnchor != null)
                    {
                        try
                        {
                            // The two-second wait gives the started viewer time to read the
                            // redirect page before it is deleted. It blocks the calling thread,
                            // and errors during deletion are ignored.
                            System.Threading.Thread.Sleep(2000);
                            if (System.IO.File.Exists(sTempName)) System.IO.File.Delete(sTempName);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception oException)
            { Messages.MsgWarning(oException.Message); }
        }

		/// <summary>
		/// Opens help for the parameter tagged on the clicked button. Plain hint text is shown in a
		/// message box after help mark processing. A hint file is opened by its lower-cased
		/// extension: HTML from the HTM folder at the anchor, CHM from the HLP folder at a topic
		/// number. Any other extension gets a warning.
		/// </summary>
		protected void mBtnHelp_Click(object sender, EventArgs e) 
		{ 
			if (!( sender is System.Windows.Forms.Button ) ) return;
			DeviceParam oParam = (DeviceParam)((System.Windows.Forms.Button)sender).Tag;
			if (!oParam.pbHintAvailable) return;

			if (oParam.psHintFile == null)
			{
				string sHint = oParam.psHintText;
				oParam.gProcessHelpMark(ref sHint);
				System.Windows.Forms.MessageBox.Show(null, sHint, oParam.psName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
			}
			else
			{
				string sParamHintMark = oParam.psHintMark;
				oParam.gProcessHelpMark(ref sParamHintMark);

				switch (System.IO.Path.GetExtension(oParam.psHintFile).ToLower())
				{
                    case ".htm":
                    case ".html":
                        {
						    string sHtmFile = CInstallationDir.psExePath + @"HTM\" + oParam.psHintFile;
						    // A missing help file is reported and nothing is opened.
						    if (!System.IO.File.Exists(sHtmFile))
						    {
                                Messages.MsgFileNotExist(sHtmFile);
							    return;
						    }
                            mStartHtmlWithAnchor(sHtmFile, sParamHintMark);
                            break;
					    }
					case ".chm":
						{
						    string sChmFile = CInstallationDir.psExePath + @"HLP\" + oParam.psHintFile;
						    if (!System.IO.File.Exists(sChmFile))
						    {
                                Messages.MsgFileNotExist(sChmFile);
							    return;
						    }
						    // The hint mark is read as hexadecimal, and a mark that cannot be
						    // parsed gives topic 0.
						    int iHintTopic = Lib.giHexToIntDef(sParamHintMark, 0);
						    CApplication.poApp.gHtmlHelpContext(sChmFile, iHintTopic);
						    break;
					    }
					default:
						Messages.MsgWarning(String.Format(fsMsgHelpFileNotSupported, oParam.psHintFile));
						break;

				}
			}
		}

		/// <summary>
		/// Asks every parameter to destroy its controls; the panel and tree fields stay as they
		/// are.
		/// </summary>
		public void gDestroyControls()
		{
			foreach (DeviceParam oParam in this.Values)
				oParam.gDestroyControls();
		}
		#endregion
    }
}
