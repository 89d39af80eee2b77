/*
 * Models one project device: it loads the device definition from a DVC XML document, saves and
 * restores per-project state in project XML, draws the device and its parts, and tracks flags for
 * pending updates. gLoadFromDvcXml loads a definition once. It first passes the application
 * version check, then keeps the raw XML, then fills parameters, parameter groups, parts, icons and
 * menus through mLoadFromDvcNode. The same routine runs again in localize-only mode to overwrite
 * just the texts. gAssign copies a loaded instance into another, and gLoadFromProjectXml layers
 * saved project values on top of that. Subclasses plug in through the virtual hooks, which by
 * default return true or do nothing, and through the driver-section and parameter-fill callbacks.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using Briritor;
using Briritor.Data;
using Quabemex;

#endregion

namespace Devices
{
    /// <summary>
    /// Implements IParamList. Instances start with fresh part, parameter, group and event
    /// containers from mInit, and become real devices only after a DVC load or a gAssign from a
    /// loaded instance.
    /// </summary>
    public class Device : IParamList
    {
        #region VIRTUAL STUFF

        #region Draw

        /// <summary>
        /// Draws the caption and description text first and then lets the part draw itself at the
        /// same point, so the part image is painted over anything the text overlaps.
        /// </summary>
        public virtual void gDraw(System.Drawing.Graphics g, System.Drawing.Point pRealPosition, DevicePart oPart)
        {
            gDrawDescription(g, pRealPosition, oPart);
            oPart.gDraw(g, pRealPosition);
        }

        /// <summary>
        /// Draws the large icon chosen by fiIconLargeIndex at its natural size, with its top-left
        /// corner at the given point; mLoadIcons or gReduceToUnknown set the index.
        /// </summary>
        public virtual void gDrawDevice(Graphics g, Point pRealPosition)
        {
            var oImg = IconManagers.oDeviceLarge[fiIconLargeIndex];
            g.DrawImageUnscaled(oImg, pRealPosition.X, pRealPosition.Y);
        }

        #endregion


        #region Menu

        /// <summary>
        /// Base version returns true for every item; subclasses override it to act on their own
        /// device-menu entries.
        /// </summary>
        public virtual bool gbDoMenuDeviceItem(string sItem)
        {
            return true;
        }

        /// <summary>
        /// Returns null while the menu list is still null, which it is from mInit until a full DVC
        /// load creates the list. Otherwise it searches the whole menu tree, submenus included.
        /// </summary>
        public virtual DeviceMenuItem goGetDeviceMenuItem(string sItem)
        {
            if (poMenuDeviceItems == null) return null;
            return moFindMenuItem(poMenuDeviceItems, sItem);
        }


        /// <summary>
        /// Base version returns true for every item; overrides handle the common-menu entries.
        /// </summary>
        public virtual bool gbDoMenuCommonItem(string sItem)
        {
            return true;
        }

        /// <summary>
        /// Same lookup as goGetDeviceMenuItem, but over the common menu tree.
        /// </summary>
        public virtual DeviceMenuItem goGetCommonMenuItem(string sItem)
        {
            if (poMenuCommonItems == null) return null;
            return moFindMenuItem(poMenuCommonItems, sItem);
        }

        #endregion

        /// <summary>
        /// Copies definition data from oDev into this instance. With bLocalizeOnly set, identity,
        /// version, security, producer and flag fields are kept and only the texts, icons,
        /// parameters, parts and menus are refreshed. A null source leaves the instance untouched.
        /// </summary>
        public virtual void gAssign(Device oDev, bool bLocalizeOnly)
        {
            if (oDev == null) return;

            if (!bLocalizeOnly)
            {
                // This block is skipped on a localize-only pass, so the name, flags and other
                // per-instance settings survive relocalization.
                foDvcVersion = oDev.poDvcVersion;
                // On a full assign the parts are emptied so that the foDeviceParts.gAssign below
                // rebuilds them from the source alone, with no parts left over from before.
                foDeviceParts.Clear();
                psName = oDev.psName;
                foSecurity.gAssign(oDev.prSecurity);
                fbNETChanged = oDev.pbNETChanged;
                fbIgnore = oDev.pbIgnore;
                fbMultiLevelLinkSupport = oDev.pbMultiLevelLinkSupport;
                fsApplicationVersion = oDev.psApplicationVersion;
                fsFirmwareVersion = oDev.psFirmwareVersion;
                foModuleLimits = oDev.poModuleLimits;
                fsProducer = oDev.psProducer;
                fsProducerId = oDev.psProducerId;
                fbDiagnostic = oDev.pbDiagnostic;
                fbEnableInsideLink = oDev.pbEnableInsideLink;
                fbReplaceable = oDev.pbReplaceable;
                fsDeviceSystem = oDev.psDeviceSystem;
                fiFlags = oDev.piFlags;
                feDeleteTerm = oDev.peDeleteTerm;
                fbUnknownDevice = oDev.pbUnknownDevice;
                fbPrimary = oDev.pbPrimary;
                fbPrimarySupport = oDev.pbPrimarySupport;
            }

            // Shared parameters are cleared here because foUsedParams.gAssign below receives this
            // list and fills it again while it copies the used parameters.
            foSharedParams.Clear();
            // This is a reference assignment, so both devices now hold the same events object.
            foEvents = oDev.poEvents;
            fiIconLargeIndex = oDev.piIconLargeIndex;
            fiIconSmallIndex = oDev.piIconSmallIndex;
            fsHtmlFileDir = oDev.psHtmlFileDir;
            fsHtmlFile = oDev.psHtmlFile;
            fsDeviceDescription = oDev.psDescription;
            // Parameter groups are assigned before the driver section, the parts and the used
            // parameters, so that the later steps see the groups of the source.
            foDeviceParamGroups.gAssign(oDev.poDeviceParamGroups, bLocalizeOnly);
            mAssignDriverSection(oDev, bLocalizeOnly);
            foDeviceParts.gAssign(oDev.poDeviceParts, bLocalizeOnly);
            foUsedParams.gAssign(oDev.poUsedParams, bLocalizeOnly, foSharedParams);
            fsDeviceType = oDev.psDeviceType;
            fsDeviceName = oDev.psDeviceName;
            // The menu lists are ArrayList references, so this instance shares the source's menu
            // trees rather than holding copies.
            foMenuDeviceItems = oDev.foMenuDeviceItems;
            foMenuCommonItems = oDev.foMenuCommonItems;
            fbWWWServer = oDev.pbWWWServer;
            // Runs last because dependency-based enabling needs both the device parameters and the
            // part parameters already in place.
            mEnableParams();
        }

        /// <summary>
        /// Base version allows every insertion by returning true; overrides can return false for a
        /// module.
        /// </summary>
        public virtual bool gbModuleBeforeInsert(DevicePart oPart)
        {
            return true;
        }

        /// <summary>
        /// Base version returns true for every module deletion.
        /// </summary>
        public virtual bool gbModuleBeforeDelete(DevicePart oPart)
        {
            return true;
        }

        public virtual void gModuleAfterDelete(DevicePart oModule)
        {
        }

        public virtual void gModuleAfterInsert(DevicePart oModule)
        {
        }

        /// <summary>
        /// Empty hook for subclasses to register parameters.
        /// </summary>
        public virtual void gRegisterParameter()
        {
        }

        public virtual void gDevicePrototypeRegistered()
        {
        }

        public virtual void gAllProtypesRegistered()
        {
        }


        /// <summary>
        /// Sets the link-changed flag only when this device is the source or the destination of the
        /// link. Links between other devices leave the flags alone.
        /// </summary>
        public virtual void gLinkAfterInsert(DeviceLink oLink)
        {
            if (this == oLink.poSrc || this == oLink.poDst)
                gSetFlags(ciFlagLinkChanged);
        }

        /// <summary>
        /// Mirrors gLinkAfterInsert: only a deleted link that touches this device marks it changed.
        /// </summary>
        public virtual void gLinkAfterDelete(DeviceLink oLink)
        {
            if (this == oLink.poSrc || this == oLink.poDst)
                gSetFlags(ciFlagLinkChanged);
        }

        public virtual void gPartNameChanged(DevicePart oPart, string sNewName)
        {
        }

        /// <summary>
        /// Only programmable parameters mark the device as needing an update. oPart is not used
        /// here and is null when gParametersChanged calls this for device-level parameters.
        /// </summary>
        public virtual void gParameterChanged(DevicePart oPart, DeviceParam oParam)
        {
            if (oParam.pbProgrammable) gSetFlags(ciFlagParameterChanged);
        }

        public virtual bool gbLinkBeforeInsert(DeviceLink oLink)
        {
            return true;
        }

        public virtual bool gbLinkBeforeDelete(DeviceLink oLink)
        {
            return true;
        }

        /// <summary>
        /// Base version returns true. gbCheckInvokeEvent reaches it only for events that poEvents
        /// reports through gbCheckEvent.
        /// </summary>
        public virtual bool gbDoEvent(DeviceEvent eEvent, DeviceEventType eEventType)
        {
            return true;
        }

        #region XMLStuff

        /// <summary>
        /// Called from gAssign so that a subclass can copy its own driver-section data.
        /// </summary>
        protected virtual void mAssignDriverSection(Device oDevice, bool bLocaliseOnly)
        {
        }

        /// <summary>
        /// Called first in mLoadFromDvcNode with the driversection node, which may be null, so
        /// driver data is in place before parameters and parts load.
        /// </summary>
        protected virtual void mLoadFromDvcDriverSection(XmlNode oDriverSection, bool bLocaliseOnly)
        {
        }

        /// <summary>
        /// Called at the end of gLoadFromProjectXml with the data element, after the base fields,
        /// parts, parameters and multi-address are restored.
        /// </summary>
        public virtual void gLoadDeviceDataFromProjectXml(XmlNode oDataNode)
        {
        }

        /// <summary>
        /// Called last in gSaveToProjectXml with the data element, so subclass data sits next to
        /// the location and multi-address entries.
        /// </summary>
        public virtual void gSaveDeviceDataToProjectXml(XmlNode oDataNode)
        {
        }

        #endregion

        #region Driver

        /// <summary>
        /// Target of the pevParameterFill delegate hooked up on each used parameter during a full
        /// DVC load; gFillParametersFromDriver invokes it.
        /// </summary>
        protected virtual void mParameterFill(DeviceParam oParam)
        {
        }

        #endregion

        #region Init/Done

        /// <summary>
        /// Factory for parts, so that subclasses can return their own DevicePart type.
        /// </summary>
        public virtual DevicePart goCreateDevicePart()
        {
            return new DevicePart(this);
        }

        /// <summary>
        /// Base version returns false and opens no editor.
        /// </summary>
        public virtual bool gbEdit(CDeviceEditorCfg oCfg)
        {
            return false;
        }

        #endregion

        #region Load/Save

        /// <summary>
        /// Only records whether this instance is a prototype; pbIsPrototype exposes the value.
        /// </summary>
        public virtual void gInit(bool bIsPrototype)
        {
            fbIsPrototype = bIsPrototype;
        }

        /// <summary>
        /// Matches each of this device's parts to the prototype part with the same psId and applies
        /// that part's function dependency. A null prototype leaves the parts unchanged.
        /// </summary>
        public virtual void gApplyFunctionDependency(Device oDevPrototype)
        {
            if (oDevPrototype == null) return;
            foreach (DevicePart oPart in poDeviceParts) oPart.gApplyFunctionDependency(oDevPrototype.poDeviceParts[oPart.psId]);
        }

        public virtual void gDone()
        {
        }

        #endregion

        #endregion

        #region PRIVATE STUFF

        /// <summary>
        /// Depth-first search by sId that returns the first match. An item with a matching id is
        /// returned before its own subitems are searched. Returns null when nothing matches.
        /// </summary>
        private DeviceMenuItem moFindMenuItem(ArrayList oMenuList, string sMenu)
        {
            foreach (DeviceMenuItem oMenuItem in oMenuList)
                if (oMenuItem.sId == sMenu) return oMenuItem;
                else if (oMenuItem.oSubItems != null)
                {
                    DeviceMenuItem oRet = moFindMenuItem(oMenuItem.oSubItems, sMenu);
                    if (oRet != null) return oRet;
                }

            return null;
        }


        /// <summary>
        /// Fills oMenuList from the children of oMenuNode. On a full load the list is cleared and
        /// rebuilt, with separators, items and submenus. In localize-only mode the list is kept and
        /// existing items are found by id, and only their names and icons are replaced.
        /// </summary>
        protected void mLoadMenuFromDvc(XmlNode oMenuNode, ArrayList oMenuList, bool bLocalizeOnly, Version oVersion)
        {
            // Clearing happens before the null check, so a missing menu node on a full load still
            // leaves an empty list.
            if (!bLocalizeOnly) oMenuList.Clear();
            if (oMenuNode == null) return;
            foreach (XmlNode oNode in oMenuNode)
                if (oNode.Name == csDVCMenuSeparator) // __SEPARATOR__
                {
                    // Separators carry no text, so the localize pass skips them.
                    if (!bLocalizeOnly)
                    {
                        DeviceMenuItem oSeparator = new DeviceMenuItem();
                        oSeparator.bSeparator = true;
                        oMenuList.Add(oSeparator);
                    }
                }
                else if (oNode.Name == csDVCMenuItem ||
                         oNode.Name == csDVCMenuSubMenu)
                {
                    // Entries without a usable id are skipped entirely, so they never appear and
                    // can't be localized.
                    string sId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, "id")); // id 
                    if (sId == null) continue;
                    string sName = Lib.gsXmlNodeAttr(oNode, "name", csGenericValue); // name
                    // if name==not localized then dont add this menu item
                    if (sName == null) continue;
                    string sIco = Lib.gsXmlNodeAttr(oNode, "icon", csGenericValue); // icon
                    // The projectsave flag is read on every pass but stored only on items created
                    // during a full load.
                    bool bSave = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oNode, csDVCMenuItemSave, csGenericValue)); // projectsave

                    DeviceMenuItem oNewItem;
                    if (bLocalizeOnly)
                    {
                        // In localize mode an id that was never loaded yields null, and the entry
                        // is skipped at the check below.
                        oNewItem = moFindMenuItem(oMenuList, sId);
                    }
                    else
                    {
                        oNewItem = new DeviceMenuItem();
                        oNewItem.sId = sId;
                        oNewItem.bSave = bSave;
                    }

                    if (oNewItem == null) continue;
                    if (sIco != null)
                    {
                        // Icon names resolve against the IMG folder under the executable path; a
                        // missing file leaves the icon unchanged.
                        sIco = CInstallationDir.psExePath + "IMG\\" + sIco;
                        if (File.Exists(sIco))
                            try
                            {
                                // A file that fails to load as an icon is ignored, so the item
                                // simply keeps the icon it had before.
                                oNewItem.oIcon = new Icon(sIco);
                            }
                            catch
                            {
                            }
                    }

                    oNewItem.sName = sName;
                    // Only a full load adds items; a localize pass edits the item found above in
                    // place.
                    if (!bLocalizeOnly) oMenuList.Add(oNewItem);
                    if (oNode.Name == csDVCMenuSubMenu)
                    {
                        // In localize mode the existing subitem list is reused, so the recursion
                        // updates the entries already in it.
                        if (!bLocalizeOnly)
                            oNewItem.oSubItems = new ArrayList();
                        // Recursion passes the submenu's own list, so ids are looked up only
                        // within that submenu.
                        mLoadMenuFromDvc(oNode, oNewItem.oSubItems, bLocalizeOnly, oVersion);
                    }
                }
        }


        /// <summary>
        /// Reapplies texts from the registered instance of this device's kind. If DeviceDefs
        /// returns null, gAssign returns at once and nothing changes.
        /// </summary>
        public void gLocalizeFromTemplate()
        {
            Device oDev = DeviceDefs.goInstanceOf(this);
            gAssign(oDev, true);
        }

        /// <summary>
        /// Lets the device-level and then each part's used parameters enable or disable themselves
        /// according to their dependencies.
        /// </summary>
        protected void mEnableParams()
        {
            poUsedParams.gEnableParamsByDependency();
            foreach (DevicePart oPart in foDeviceParts.poPartsList)
                oPart.poUsedParams.gEnableParamsByDependency();
        }


        /// <summary>
        /// Applies every "language" child of the "languages" element whose id equals
        /// Localizer.psActualLanguage. A node with another name, one without an id, or an empty
        /// matching language is skipped. Each match is passed to mLoadFromDvcNode in localize-only
        /// mode.
        /// </summary>
        public void mLocalizeLng(XmlNode oLngsRoot, Version oVersion)
        {
            if (oLngsRoot == null) return;
            if (oLngsRoot.Name != csDVCLangRoot) return;
            foreach (XmlNode oNode in oLngsRoot)
            {
                if (oNode.Name != csDVCLangItem) continue;
                if (oNode.Attributes[csDVCLangItemID] == null) continue;
                if (oNode.Attributes[csDVCLangItemID].Value == Localizer.psActualLanguage)
                {
                    if (oNode.ChildNodes.Count == 0) continue;
                    mLoadFromDvcNode(oNode, true, oVersion);
                }
            }
        }

        /// <summary>
        /// Parses fsDvcXmlString again, so gLoadFromDvcXml must have stored it first. The base
        /// texts are applied, then the current language's overrides are laid on top. Setting
        /// XmlResolver to null keeps the parser from fetching any external resources the stored XML
        /// refers to.
        /// </summary>
        public void gLocalize()
        {
            XmlDocument oXml = new XmlDocument();
            oXml.XmlResolver = null;
            XmlNode oRootNode = null;
            oXml.LoadXml(fsDvcXmlString);
            oRootNode = oXml.DocumentElement;
            // Base texts go first so that language-specific entries applied by mLocalizeLng win.
            mLoadFromDvcNode(oRootNode, true, poDvcVersion);
            XmlNode oLangsRoot = oXml.DocumentElement[csDVCLangRoot];
            mLocalizeLng(oLangsRoot, poDvcVersion);
        }

        #endregion

        #region PUBLIC STUFF

        #region Utilities

        /// <summary>
        /// Exact, case-sensitive match against "AC" and "DC"; anything else, null included, becomes
        /// ptUnknown.
        /// </summary>
        public static PowerType gePowerFromString(string sPower)
        {
            if (sPower == csPowerAC) return PowerType.ptAC;
            if (sPower == csPowerDC) return PowerType.ptDC;
            return PowerType.ptUnknown;
        }

        /// <summary>
        /// Inverse of gePowerFromString; ptUnknown maps to null.
        /// </summary>
        public static string gsPowerToString(PowerType eType)
        {
            if (eType == PowerType.ptAC) return csPowerAC;
            if (eType == PowerType.ptDC) return csPowerDC;
            return null;
        }

        /// <summary>
        /// Anything other than the two known strings, null and "" included, resets to dtDefault.
        /// </summary>
        public void gDeleteTermFromString(string s)
        {
            switch (s)
            {
                case csDeleteTermLast:
                    feDeleteTerm = DeleteTerm.dtLast;
                    return;
                case csDeleteTermNever:
                    feDeleteTerm = DeleteTerm.dtNever;
                    return;
            }

            feDeleteTerm = DeleteTerm.dtDefault;
        }

        /// <summary>
        /// Forwards the controller to every part so that each updates its active parameters.
        /// </summary>
        public void gActiveParamUpdate(LinkControler oControler)
        {
            foreach (DevicePart oPart in poDeviceParts.poPartsList)
                oPart.gActiveUpdate(oControler);
        }

        /// <summary>
        /// dtDefault becomes "", and gDeleteTermFromString turns "" back into dtDefault, so a save
        /// and reload round-trips all three values.
        /// </summary>
        public string gsDeleteTermToString()
        {
            switch (feDeleteTerm)
            {
                case DeleteTerm.dtLast:
                    return csDeleteTermLast;
                case DeleteTerm.dtNever:
                    return csDeleteTermNever;
            }

            return "";
        }

        /// <summary>
        /// The text is laid out with iCenterX, iCenterY as the top-left corner of its box. Top text
        /// wraps at the application's part wrap width, other text at 1000 px. Top text is then
        /// moved up by its measured height plus 6, so it sits above the point. For example, a 14 px
        /// high caption at y 100 is drawn from y 80.
        /// </summary>
        protected void mDrawText(Graphics g, Font oFont, Brush oBrush, int iCenterX, int iCenterY, string sText,
            bool bTopText)
        {
            int iWidth = 1000;
            if (bTopText) iWidth = CApplication.poApp.piPartWrapText;
            SizeF oSizeF = g.MeasureString(sText, oFont, iWidth, StringFormat.GenericTypographic);
            int iHeightF = (int) oSizeF.Height;
            if (bTopText)
                iCenterY -= Convert.ToInt32(oSizeF.Height) + 6;

            Rectangle oRect = new Rectangle(iCenterX, iCenterY, iWidth, iHeightF);
            g.DrawString(sText, oFont, oBrush, oRect);
        }

        /// <summary>
        /// Draws a bold caption above the point and a smaller multi-line description 48 px below
        /// it. Which lines appear depends on the application's peDrawText bits.
        /// </summary>
        public virtual void gDrawDescription(Graphics g, Point p, DevicePart oPart)
        {
            Font oFont = new Font(FontFamily.GenericSansSerif, 7.0f);
            Font oFontBold = new Font(new Font(FontFamily.GenericSansSerif, 8.0f), FontStyle.Bold);
            int iTransparency = CApplication.poApp.piDrawTransparency;
            bool bDrawTransparent = CApplication.poApp.pbDrawTransparent;
            bool bShowTypeName = (CApplication.poApp.peDrawText & eDrawText.dwtTypeName) == eDrawText.dwtTypeName;
            bool bShowPartName = (CApplication.poApp.peDrawText & eDrawText.dwtPartName) == eDrawText.dwtPartName;
            bool bShowPartLocation =
                (CApplication.poApp.peDrawText & eDrawText.dwtPartLocation) == eDrawText.dwtPartLocation;

            Brush oBrush = Brushes.Black;
            // Greyed parts are drawn with a translucent brush. When transparent drawing is off, 45
            // percent is forced, so alpha becomes 255 * 0.45 = 114.75, cast to 114.
            if (oPart.pbGreyed)
            {
                if (!bDrawTransparent) iTransparency = 45;
                float alpha = 255f * (iTransparency / 100f);
                Color oColor = Color.FromArgb((int) alpha, Color.Black);
                oBrush = new SolidBrush(oColor);
            }


            string sShowName = psName;
            // A module part shows its own name in the caption, while any other part shows the
            // device name.
            if (oPart.gbIsModule())
                sShowName = oPart.psName;
            mDrawText(g, oFontBold, oBrush, p.X, p.Y, sShowName, true);

            string sDescriptionText = string.Empty;
            if (bShowTypeName)
                sDescriptionText += fsDeviceName;
            // Modules show the name of their generic type from GenericPackDefs, while other parts
            // show their part name.
            if (bShowPartName)
                if (oPart.gbIsModule())
                    sDescriptionText +=
                        $"\r\n{GenericPackDefs.poGenericTypes.goFindById(oPart.psGenericType).psName}";
                else
                    sDescriptionText += $"\r\n{oPart.psName}";
            if (bShowPartLocation)
                sDescriptionText += $"\r\n{oPart.psLogicalLocationText}";
            // Trim removes the leading line break that remains when the type name line is turned
            // off, and the trailing blanks when no line is enabled.
            sDescriptionText = sDescriptionText.Trim();
            mDrawText(g, oFont, oBrush, p.X, p.Y + 48, sDescriptionText, false);
        }

        /// <summary>
        /// Returns true without calling gbDoEvent when no events object exists or when poEvents
        /// does not report this event through gbCheckEvent. Otherwise the result of gbDoEvent
        /// decides.
        /// </summary>
        public bool gbCheckInvokeEvent(DeviceEvent eEvent, DeviceEventType eEventType)
        {
            if (poEvents == null) return true;
            if (!poEvents.gbCheckEvent(eEvent, eEventType)) return true;
            return gbDoEvent(eEvent, eEventType);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set only from the DVC html node or from gAssign; it has no setter.
        /// </summary>
        public string psHtmlFileDir
        {
            get { return fsHtmlFileDir; }
        }

        public bool pbPrimarySupport
        {
            get { return fbPrimarySupport; }
        }

        public bool pbPrimary
        {
            get { return fbPrimary; }
            set { fbPrimary = value; }
        }

        /// <summary>
        /// Version the definition was loaded with; null after gReduceToUnknown.
        /// </summary>
        public System.Version poDvcVersion
        {
            get { return foDvcVersion; }
        }

        public bool pbDiagnostic
        {
            get { return fbDiagnostic; }
        }

        /// <summary>
        /// A mains powered device keeps its receiver on, so it can be reached at any time.
        /// </summary>
        public bool pbAlwaysListen
        {
            get { return pePowerSource == PowerType.ptAC; }
        }

        /// <summary>
        /// When a device that a diagnostic view still names was taken out of the project.
        /// </summary>
        public DateTime pdtDeleted
        {
            get { return fdtDeleted; }
            set { fdtDeleted = value; }
        }

        public bool pbEnableInsideLink
        {
            get { return fbEnableInsideLink; }
        }

        public bool pbIsPrototype
        {
            get { return fbIsPrototype; }
        }

        public string psProducer
        {
            get { return fsProducer; }
            set { fsProducer = value; }
        }

        public string psProducerId
        {
            get { return fsProducerId; }
            set { fsProducerId = value; }
        }

        public DeviceEvents poEvents
        {
            get { return foEvents; }
        }

        public CDeviceInfo poDeviceInfo
        {
            get { return foDeviceInfo; }
            set { foDeviceInfo = value; }
        }

        public TypeDeviceSecurity prSecurity
        {
            get { return foSecurity; }
            set { foSecurity = value; }
        }

        public bool pbMultiLevelLinkSupport
        {
            get { return fbMultiLevelLinkSupport; }
            set { fbMultiLevelLinkSupport = value; }
        }

        public string psApplicationVersion
        {
            get { return fsApplicationVersion; }
            set { fsApplicationVersion = value; }
        }

        public string psFirmwareVersion
        {
            get { return fsFirmwareVersion; }
            set { fsFirmwareVersion = value; }
        }

        public bool pbUnknownDevice
        {
            get { return fbUnknownDevice; }
            set { fbUnknownDevice = value; }
        }

        public DeviceMultiAddress poMultiAddress
        {
            get { return foMultiAddress; }
        }

        public bool pbHandlerPerform
        {
            get { return fbHandlerPerform; }
            set { fbHandlerPerform = value; }
        }

        public bool pbHandlerExecuted
        {
            get { return fbHandlerExecuted; }
            set { fbHandlerExecuted = value; }
        }

        public bool pbNETChanged
        {
            get { return fbNETChanged; }
            set { fbNETChanged = value; }
        }

        public bool pbIgnore
        {
            get { return fbIgnore; }
            set { fbIgnore = value; }
        }

        /// <summary>
        /// Once pbIgnore is true and any flag is already set, every write is dropped, clearing
        /// included. For example, with flags 0x0002 and pbIgnore set, gClearFlags(0x0002) leaves
        /// the value at 0x0002. A device with no flags can still receive its first value.
        /// </summary>
        public int piFlags
        {
            get { return fiFlags; }
            set
            {
                if (pbIgnore && fiFlags != 0) return;
                fiFlags = value;
            }
        }

        public DeleteTerm peDeleteTerm
        {
            get { return feDeleteTerm; }
            set { feDeleteTerm = value; }
        }

        public string psDeviceName
        {
            get { return fsDeviceName; }
            set { fsDeviceName = value; }
        }

        public DeviceModuleLimitList poModuleLimits
        {
            get { return foModuleLimits; }
        }

        public string psHtmlFile
        {
            get { return fsHtmlFile; }
        }

        public string psTag
        {
            get { return fsTag; }
            set { fsTag = value; }
        }

        public PowerType pePowerSource
        {
            get { return fePowerSource; }
            set { fePowerSource = value; }
        }

        public string psNetwork
        {
            get { return fsNetwork; }
            set { fsNetwork = value; }
        }

        public string psDvcXmlString
        {
            get { return fsDvcXmlString; }
        }

        /// <summary>
        /// Builds the full path from the executable path, the HTM folder, the directory and the
        /// file name plus ".html". Returns null unless both the directory and the file name are
        /// set.
        /// </summary>
        public string psHtmlFileName
        {
            get
            {
                if (fsHtmlFileDir == null || fsHtmlFile == null) return null;
                return string.Format("{0}{1}{2}\\{3}.html", CInstallationDir.psExePath, "HTM\\", fsHtmlFileDir,
                    fsHtmlFile);
            }
        }

        public int piIconLargeIndex
        {
            get { return fiIconLargeIndex; }
        }

        public int piIconSmallIndex
        {
            get { return fiIconSmallIndex; }
        }

        public int piScanOrder
        {
            get { return fiScanOrder; }
            set { fiScanOrder = value; }
        }

        public int piDiagIndex
        {
            get { return fiDiagIndex; }
            set { fiDiagIndex = value; }
        }

        public string psDeviceAddress
        {
            get { return fsDeviceAddress; }
            set { fsDeviceAddress = value; }
        }

        public string psName
        {
            get { return fsName; }
            set { fsName = value; }
        }

        public DevicePartList poDeviceParts
        {
            get { return foDeviceParts; }
        }

        public DeviceParamList poDeviceParams
        {
            get { return foDeviceParams; }
        }

        public DeviceParamGroupList poDeviceParamGroups
        {
            get { return foDeviceParamGroups; }
        }

        public DeviceParamList poUsedParams
        {
            get { return foUsedParams; }
        }

        public string psManufacturer
        {
            get { return fsManufacturer; }
            set { fsManufacturer = value; }
        }

        public string psLocationText
        {
            get { return fsLocationText; }
            set { fsLocationText = value; }
        }

        public string psLocation
        {
            get { return fsLocation; }
            set { fsLocation = value; }
        }

        /// <summary>
        /// Setting the Guid also refreshes the cached string form that psGuid returns.
        /// </summary>
        public Guid pGuid
        {
            get { return fGuid; }
            set
            {
                fGuid = value;
                fsGuid = fGuid.ToString();
            }
        }

        /// <summary>
        /// Fills the cache lazily if it is still null; mInit already fills it through the pGuid
        /// setter.
        /// </summary>
        public string psGuid
        {
            get
            {
                if (fsGuid == null) fsGuid = fGuid.ToString();
                return fsGuid;
            }
        }

        public string psDescription
        {
            get { return fsDeviceDescription; }
            set { fsDeviceDescription = value; }
        }

        /// <summary>
        /// Null until a full DVC load replaces it with a new list; gAssign may also make it the
        /// same list object as another device's.
        /// </summary>
        public ArrayList poMenuDeviceItems
        {
            get { return foMenuDeviceItems; }
        }

        public ArrayList poMenuCommonItems
        {
            get { return foMenuCommonItems; }
        }

        public string psDeviceSystem
        {
            get { return fsDeviceSystem; }
            set { fsDeviceSystem = value; }
        }

        public bool pbReplaceable
        {
            get { return fbReplaceable; }
            set { fbReplaceable = value; }
        }

        public int piProgramOrder
        {
            get { return fiProgramOrder; }
            set { fiProgramOrder = value; }
        }

        public bool pbWWWServer
        {
            get { return fbWWWServer; }
        }

        public string psDeviceType
        {
            get { return fsDeviceType; }
            set { fsDeviceType = value; }
        }

        public DeviceParamList poSharedParams
        {
            get { return foSharedParams; }
        }

        #endregion

        #region Load/Save

        /// <summary>
        /// Writes a device element into oRootNode with the identity, order, version, security,
        /// flags, tag, network, system, power and primary attributes. It then adds child elements
        /// for device info, data (location), parts and parameters. Multi-address data and subclass
        /// data go into the data element last.
        /// </summary>
        public virtual void gSaveToProjectXml(XmlNode oRootNode)
        {
            XmlDocument oXmlDoc = oRootNode.OwnerDocument;
            XmlNode oDevice = oXmlDoc.CreateElement(csDeviceXml);
            Lib.gSetNodeAttr(oDevice, csDeviceXmlType, psDeviceType);
            Lib.gSetNodeAttr(oDevice, csDeviceXmlName, psName);
            Lib.gSetNodeAttr(oDevice, csDeviceXmlGuid, pGuid.ToString());
            Lib.gSetNodeAttr(oDevice, csDeviceXmlAddress, psDeviceAddress);
            // Both orders are written as decimal integers, which gLoadFromProjectXml parses back
            // with a default of 0.
            Lib.gSetNodeAttr(oDevice, csDeviceXmlScanOrder, piScanOrder.ToString());
            Lib.gSetNodeAttr(oDevice, csDeviceXmlProgramOrder, piProgramOrder.ToString());
            Lib.gSetNodeAttr(oDevice, csDeviceMultiLevelLinkSupport, Lib.gsBoolToString(pbMultiLevelLinkSupport));
            Lib.gSetNodeAttr(oDevice, csDeviceXmlProducerId, psProducerId);
            Lib.gSetNodeAttr(oDevice, csDeviceApplicationVersion, psApplicationVersion);
            Lib.gSetNodeAttr(oDevice, csDeviceFirmwareVersion, psFirmwareVersion);
            foSecurity.gSaveToXml(oDevice);

            Lib.gSetNodeAttr(oDevice, csDeviceXmlFlags, piFlags.ToString());
            Lib.gSetNodeAttr(oDevice, csDeviceXmlDeleteTerm, gsDeleteTermToString());
            Lib.gSetNodeAttr(oDevice, csDeviceXmlNetChanged, Lib.gsBoolToString(pbNETChanged));
            Lib.gSetNodeAttr(oDevice, csDeviceXmlIgnore, Lib.gsBoolToString(pbIgnore));
            Lib.gSetNodeAttr(oDevice, csDeviceXmlTag, psTag);
            // Network and system are written only when set; the load side reads them back as null
            // when absent.
            if (psNetwork != null)
                Lib.gSetNodeAttr(oDevice, csDeviceXmlNetwork, psNetwork.ToString());

            if (psDeviceSystem != null) // Note: Do not Save for catalogue devices etc.
                Lib.gSetNodeAttr(oDevice, csDeviceXmlSystem, psDeviceSystem);

            Lib.gSetNodeAttr(oDevice, csDeviceXmlPower, gsPowerToString(pePowerSource));
            Lib.gSetNodeAttr(oDevice, csDeviceXmlPrimary, Lib.gsBoolToString(pbPrimary));
            // The deviceinfo element is always created, even when no device info object exists,
            // and is left empty in that case.
            XmlNode oDevInfoNode = Lib.goAppendNewElement(oDevice, csDeviceXmlDeviceInfo);
            if (poDeviceInfo != null)
                poDeviceInfo.gSaveToXml(oDevInfoNode);
            XmlNode oDataNode = oDevice.AppendChild(oXmlDoc.CreateElement(csDeviceXmlData));
            XmlNode oNewNode = oDataNode.AppendChild(oXmlDoc.CreateElement(csDeviceXmlLocationXMLNode));
            oNewNode.InnerText = psLocation;
            XmlElement oPartsNode = (XmlElement) oDevice.AppendChild(oXmlDoc.CreateElement(csDeviceParts));
            foreach (DevicePart oPart in foDeviceParts.poPartsList)
                oPart.gSaveToProjectXml(oPartsNode);


            // The device element is attached to the root while the parameters, multi-address and
            // subclass data are still to come; they are added through the same node references.
            oRootNode.AppendChild(oDevice);

            XmlNode oParamsNode = oXmlDoc.CreateElement(csDVCDeviceParams);
            oDevice.AppendChild(oParamsNode);
            poUsedParams.gSaveToProjectXml(oParamsNode);

            poMultiAddress.gSaveToXml(oDataNode);

            gSaveDeviceDataToProjectXml(oDataNode);
        }

        /// <summary>
        /// Restores project state onto a device whose definition is already loaded. Parts are
        /// matched by id against existing parts, so the DVC load must have created them first.
        /// After the parameters, multi-address and subclass data load, dependencies are
        /// recalculated and the prototype's function dependencies are applied.
        /// </summary>
        public virtual void gLoadFromProjectXml(XmlNode oRootNode)
        {
            XmlNode oDataNode = oRootNode[csDeviceXmlData];
            // Location, name and address are reset to null first, so a missing element or
            // attribute clears any earlier value instead of keeping it.
            psLocation = null;
            if (oDataNode != null)
            {
                XmlNode oLocNode = oDataNode[csDeviceXmlLocationXMLNode];
                if (oLocNode != null)
                    psLocation = oLocNode.InnerText;
            }


            XmlAttribute oAttr = oRootNode.Attributes[csDeviceXmlName];
            psName = null;
            if (oAttr != null) psName = oAttr.Value;
            oAttr = oRootNode.Attributes[csDeviceXmlGuid];
            // A guid attribute that is not a valid Guid string makes the Guid constructor throw,
            // and the load stops there.
            if (oAttr != null)
                pGuid = new Guid(oAttr.Value);
            oAttr = oRootNode.Attributes[csDeviceXmlAddress];
            psDeviceAddress = null;
            if (oAttr != null) psDeviceAddress = oAttr.Value;
            piScanOrder = Lib.giStrToIntDef(Lib.gsXmlAttr(oRootNode, csDeviceXmlScanOrder), 0);
            // piFlags goes through the property setter, so pbIgnore as it stands at this moment
            // decides whether the value is taken.
            piFlags = Lib.giStrToIntDef(Lib.gsXmlAttr(oRootNode, csDeviceXmlFlags), 0);
            gDeleteTermFromString(Lib.gsXmlAttr(oRootNode, csDeviceXmlDeleteTerm));
            pbNETChanged = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csDeviceXmlNetChanged));
            pbIgnore = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csDeviceXmlIgnore));
            piProgramOrder = Lib.giStrToIntDef(Lib.gsXmlAttr(oRootNode, csDeviceXmlProgramOrder), 0);
            pbMultiLevelLinkSupport = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csDeviceMultiLevelLinkSupport));
            psApplicationVersion = Lib.gsXmlAttr(oRootNode, csDeviceApplicationVersion);
            psFirmwareVersion = Lib.gsXmlAttr(oRootNode, csDeviceFirmwareVersion);
            foSecurity.gLoadFromXml(oRootNode);
            psNetwork = Lib.gsXmlAttr(oRootNode, csDeviceXmlNetwork);
            psDeviceSystem = Lib.gsXmlAttr(oRootNode, csDeviceXmlSystem);
            pbPrimary = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csDeviceXmlPrimary));
            psProducerId = Lib.gsXmlAttr(oRootNode, csDeviceXmlProducerId);
            // The producer name is looked up from the system and producer id; when the lookup
            // returns null the unknown producer text is used.
            Producer oProducer = ProducersDefs.goProducer(psDeviceSystem, psProducerId);
            if (oProducer != null) psProducer = oProducer.psName;
            else psProducer = ProducersDefs.psUnknown;

            string sPower = Lib.gsXmlAttr(oRootNode, csDeviceXmlPower);
            // Power is only overwritten when the attribute exists; otherwise the current power
            // source stays.
            if (sPower != null) pePowerSource = gePowerFromString(sPower);
            fsTag = Lib.gsXmlAttr(oRootNode, csDeviceXmlTag);

            if (poDeviceInfo != null)
            {
                XmlNode oDvcInfoNode = oRootNode[csDeviceXmlDeviceInfo];
                poDeviceInfo.gLoadFromXml(oDvcInfoNode);
            }


            XmlNode oPartsNode = oRootNode["parts"];
            if (oPartsNode != null)
                foreach (XmlNode oNode in oPartsNode.ChildNodes)
                {
                    string sId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, "partid"));
                    // A part entry without a partid attribute aborts the whole load.
                    if (sId == null) throw new Exception("Invalid part Id ");
                    DevicePart oPart = foDeviceParts[sId];
                    // Saved parts that this definition does not know are skipped silently.
                    if (oPart == null)
                    {
                        continue;
                    }

                    oPart.gLoadFromProjectXml(oNode);
                }

            poUsedParams.gLoadFromProjectXml(oRootNode[csDVCDeviceParams]);


            poMultiAddress.gLoadFromXml(oDataNode["multiaddress"]);

            gLoadDeviceDataFromProjectXml(oDataNode);

            // gSetDependency may change pbActiveChanged, so the value read from the project is
            // saved and put back for each part.
            foreach (DevicePart oPart in poDeviceParts.poPartsList)
            {
                bool bChanged = oPart.pbActiveChanged;
                oPart.gSetDependency();
                oPart.pbActiveChanged = bChanged;
            }

            mEnableParams();

            // Runs last, so function dependencies from the registered prototype override what the
            // project file set.
            gApplyFunctionDependency(DeviceDefs.goInstanceOf(this));
        }

        /// <summary>
        /// Loads a device definition from a DVC document. It throws ExceptionDevice unless an
        /// appcheck entry accepts the running application version. If the document has no device
        /// element, it returns after storing the XML and loads nothing else.
        /// </summary>
        public void gLoadFromDvcXml(XmlDocument oDoc, Version oVersion)
        {
            foDvcVersion = oVersion;
            // Icons start at -1 so that mLoadIcons can tell which icons the DVC left unset and
            // fill them from its fallbacks.
            fiIconLargeIndex = -1;
            fiIconSmallIndex = -1;

            XmlNode oAppChecksNode = oDoc.DocumentElement[csDVCAppChecks];
            if (!mbCheckAppVersion(oAppChecksNode))
                throw new ExceptionDevice(Localizer.gsText(1000, 238,
                    "The DVC file is not designed for this application version!"));
            // The raw DVC is kept so that gLocalize can later reparse it without the file.
            fsDvcXmlString = oDoc.OuterXml;
            XmlAttribute oAttr;
            XmlNode oDevNode = oDoc.DocumentElement[csDVCDeviceRoot];
            if (oDevNode == null) return;
            if (oDevNode[csDVCDeviceType] != null)
            {
                oAttr = oDevNode[csDVCDeviceType].Attributes[csGenericValue];
                if (oAttr != null) fsDeviceType = oAttr.Value;
            }

            // The name defaults to the device type and is replaced only when a name value is
            // present, which also becomes psDeviceName.
            psName = fsDeviceType;
            if (oDevNode[csDVCDeviceName] != null)
            {
                oAttr = oDevNode[csDVCDeviceName].Attributes[csGenericValue];
                if (oAttr != null)
                {
                    psName = oAttr.Value;
                    fsDeviceName = oAttr.Value;
                }
            }

            foSecurity.gLoadFromDvcXml(oDevNode["security"], oVersion);
            foModuleLimits.gLoadFromDvc(oDevNode["modulelimits"], oVersion);
            // Full load first, then the current language's texts from the languages element, which
            // overwrite the base texts.
            mLoadFromDvcNode(oDoc.DocumentElement, false, oVersion);
            mLocalizeLng(oDoc.DocumentElement[csDVCLangRoot], oVersion);
        }

        /// <summary>
        /// Registers the large and small icons with their icon managers and stores the returned
        /// indexes. A missing small icon reuses the large icon file in the small manager. Any index
        /// still at -1 afterwards takes that manager's default device icon.
        /// </summary>
        protected void mLoadIcons(XmlNode oIconNode, XmlNode oSmallIconNode)
        {
            XmlAttribute oAttr = null;
            string sIco = null;
            if (oIconNode != null)
            {
                oAttr = oIconNode.Attributes[csGenericValue];
                if (oAttr != null)
                {
                    sIco = CInstallationDir.gsBuildIcoPath(oAttr.Value, "ico");
                    fiIconLargeIndex = IconManagers.oDeviceLarge.giCheckAddIcon(sIco);
                }
            }

            if (oSmallIconNode != null)
            {
                oAttr = oSmallIconNode.Attributes[csGenericValue];
                if (oAttr != null)
                {
                    string sSmalIco = CInstallationDir.gsBuildIcoPath(oAttr.Value, "ico");
                    fiIconSmallIndex = IconManagers.oSmall.giCheckAddIcon(sSmalIco);
                }
            }

            // Example: a DVC with only an icon entry fills fiIconLargeIndex, leaves the small
            // index at -1, and so the same file is registered as the small icon.
            if (fiIconSmallIndex == -1)
                if (sIco != null) fiIconSmallIndex = IconManagers.oSmall.giCheckAddIcon(sIco);
            if (fiIconLargeIndex == -1)
                fiIconLargeIndex = IconManagers.oDeviceLarge.iDefaultDeviceIconIndex;
            if (fiIconSmallIndex == -1) fiIconSmallIndex = IconManagers.oSmall.iDefaultDeviceIconIndex;
        }

        /// <summary>
        /// Returns true on the first appcheck entry whose comparison holds against the running
        /// version with its revision set to 0. A missing node, an empty node, or no passing check
        /// returns false. A missing compare, major or minor attribute, or an unknown operator,
        /// throws ExceptionDevice.
        /// </summary>
        private bool mbCheckAppVersion(XmlNode oAppChecksNode)
        {
            if (oAppChecksNode == null) return false;
            if (oAppChecksNode.ChildNodes.Count == 0) return false;
            Version oActVer = CApplication.poApp.poAppVersion;
            // Revision is dropped so that only major, minor and build take part in the comparison.
            Version oActualVersion = new Version(oActVer.Major, oActVer.Minor, oActVer.Build, 0);
            foreach (XmlNode oNode in oAppChecksNode)
            {
                if (oNode.Name != "appcheck") continue;
                string sCmp = Lib.gsXmlAttr(oNode, "compare");
                if (sCmp == null)
                    throw new ExceptionDevice(string.Format("Element 'appcheck': attr [{0}] not found!", "compare"));
                string sMajor = Lib.gsXmlAttr(oNode, "major");
                if (sMajor == null)
                    throw new ExceptionDevice(string.Format("Element 'appcheck': attr [{0}] not found!", "major"));
                string sMinor = Lib.gsXmlAttr(oNode, "minor");
                if (sMinor == null) throw new ExceptionDevice(string.Format("Element 'appcheck': attr [{0}] not found!", "minor"));
                string sBuild = Lib.gsXmlAttr(oNode, "build");

                int iMajor = Lib.giStrToIntDef(sMajor, 9999);
                int iMinor = Lib.giStrToIntDef(sMinor, 9999);
                int iBuild = Lib.giStrToIntDef(sBuild, 0);
                Version oNewVer = new Version(iMajor, iMinor, iBuild, 0);
                int iResult = oActualVersion.CompareTo(oNewVer);

                // The operator is trimmed but matched exactly. A check that does not hold moves on
                // to the next entry instead of failing.
                switch (sCmp.Trim())
                {
                    case ">":
                        if (iResult > 0) return true;
                        break;
                    case "<":
                        if (iResult < 0) return true;
                        break;
                    case "=":
                        if (iResult == 0) return true;
                        break;
                    case ">=":
                        if (iResult >= 0) return true;
                        break;
                    case "<=":
                        if (iResult <= 0) return true;
                        break;
                    default:
                        throw new ExceptionDevice(string.Format("Invalid operator: [{0}]", sCmp));
                }
            }

            return false;
        }

        /// <summary>
        /// Shared by the full load and the localize passes. With bLocaliseOnly set, existing
        /// containers are updated in place and structural settings such as server, replaceable,
        /// diagnostic, system and the parameter-fill hooks are left alone. Driver data loads before
        /// parameters, groups, device settings, used parameters, parts and menus.
        /// </summary>
        protected virtual void mLoadFromDvcNode(XmlNode oRootNode, bool bLocaliseOnly, Version oVersion)
        {
            XmlNode oDevNode = oRootNode["device"];
            XmlNode oParamsNode = oRootNode[csDVCDeviceParams];
            XmlNode oDriverNode = oRootNode[csDVCDriverSection];
            mLoadFromDvcDriverSection(oDriverNode, bLocaliseOnly);
            if (oParamsNode != null)
            {
                foDeviceParams.gLoadFromDvcXml(oParamsNode, bLocaliseOnly, oVersion);
                // After a localize pass over the device parameters, the used parameters take over
                // the new texts from them.
                if (bLocaliseOnly)
                    foUsedParams.gAssign(foDeviceParams, true, foUsedParams);
            }

            foDeviceParamGroups.gLoadFromDvcXml(oRootNode["parametergroups"], bLocaliseOnly, oVersion, true);

            if (oDevNode != null)
            {
                // HTML
                if (oDevNode[csDVCDeviceHtmlNode] != null)
                {
                    XmlAttribute oAttr = oDevNode[csDVCDeviceHtmlNode].Attributes[csDVCDeviceHtmlDir];
                    if (oAttr != null)
                        fsHtmlFileDir = oAttr.Value;
                    oAttr = oDevNode[csDVCDeviceHtmlNode].Attributes[csDVCDeviceHtmlFile];

                    if (oAttr != null)
                        fsHtmlFile = oAttr.Value;
                }

                // A directory with no file name falls back to index.html, so psHtmlFileName gives
                // <exe>HTM\<dir>\index.html once ".html" is appended.
                if (fsHtmlFileDir != null && fsHtmlFile == null) fsHtmlFile = Path.GetFileNameWithoutExtension(csDefaultHtmlFile);

                // A name value in the device element overrides psDeviceName, whether or not this
                // is a localize pass.
                string sDevName = Lib.gsXmlNodeAttr(oDevNode, "name", csGenericValue);
                if (sDevName != null)
                    fsDeviceName = sDevName;

                mLoadIcons(oDevNode["icon"], oDevNode[csDVCDeviceSmallIco]);

                XmlNode oDescriptionNode = oDevNode[csDVCDeviceDescription];
                if (oDescriptionNode != null)
                {
                    XmlAttribute oAttr = oDescriptionNode.Attributes[csGenericValue];
                    if (oAttr != null)
                        fsDeviceDescription = oAttr.Value;
                }
            }

            // USED PARAMS
            XmlNode oUsedParamsNode = null;
            if (oDevNode != null) oUsedParamsNode = oDevNode[csDVCDeviceUsedParams];

            // Used parameters are built from the device parameters and groups loaded above, so
            // this must come after them; the usedparameters node may be null.
            foUsedParams.gCreateFromUsedParams(foDeviceParams, foDeviceParamGroups, oUsedParamsNode, this, null,
                bLocaliseOnly);
            if (!bLocaliseOnly)
            {
                fbWWWServer = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oDevNode, csDVCDeviceWWWServer, csGenericValue));
                fbReplaceable = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oDevNode, csDVCDeviceReplaceable, csGenericValue));
                fbDiagnostic = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oDevNode, csDVCDiagnostic, csGenericValue));
                fbEnableInsideLink =
                    Lib.gbStringToBool(Lib.gsXmlNodeAttr(oDevNode, csDVCEnableInsideLink, csGenericValue));
                fsDeviceSystem = Lib.gsXmlNodeAttr(oDevNode, csDeviceXmlSystem, csGenericValue);
                fbPrimarySupport =
                    Lib.gbStringToBool(Lib.gsXmlNodeAttr(oDevNode, csDeviceXmlPrimarySupport, csGenericValue));
                // Each used parameter gets mParameterFill as its fill callback, so
                // gFillParametersFromDriver reaches the subclass driver.
                foreach (DeviceParam oParam in foUsedParams.Values)
                    oParam.pevParameterFill = mParameterFill;
            }

            XmlNode oPartsNode = null, oMenuNode = null, oDevCommonMenuNode = null;
            if (oDevNode != null)
            {
                oPartsNode = oDevNode["parts"];
                oMenuNode = oDevNode[csDVCDeviceMenu];
                oDevCommonMenuNode = oDevNode[csDVCCommonMenu];
            }

            // Parts load after the used parameters; a null parts node is passed through unchanged.
            foDeviceParts.gLoadFromDvcXml(oPartsNode, bLocaliseOnly, oVersion);

            if (!bLocaliseOnly)
            {
                // A full load starts fresh menu lists, so any device that shared the old lists
                // through gAssign keeps the old ones.
                foMenuCommonItems = new ArrayList();
                foMenuDeviceItems = new ArrayList();
            }

            mLoadMenuFromDvc(oMenuNode, foMenuDeviceItems, bLocaliseOnly, oVersion);
            mLoadMenuFromDvc(oDevCommonMenuNode, foMenuCommonItems, bLocaliseOnly, oVersion);
        }

        /// <summary>
        /// Calls the fill callback for each used parameter that is marked pbDriverFill and has a
        /// callback set; all others are left as they are.
        /// </summary>
        public void gFillParametersFromDriver()
        {
            foreach (DeviceParam oParam in foUsedParams.Values)
            {
                if (!oParam.pbDriverFill) continue;
                if (oParam.pevParameterFill == null) continue;
                oParam.pevParameterFill(oParam);
            }
        }

        #endregion

        /// <summary>
        /// True as soon as any part reports pbLinkChanged.
        /// </summary>
        public bool gbLinkChanged()
        {
            foreach (DevicePart oPart in poDeviceParts.poPartsList)
                if (oPart.pbLinkChanged) return true;
            return false;
        }

        /// <summary>
        /// Calls gChange on every used parameter of the device and of each part, and reports each
        /// one to gParameterChanged with a null part for device-level parameters. Any programmable
        /// one therefore sets the parameter-changed flag.
        /// </summary>
        public void gParametersChanged()
        {
            foreach (DeviceParam oParam in poUsedParams)
            {
                oParam.gChange();
                gParameterChanged(null, oParam);
            }

            foreach (DevicePart oPart in poDeviceParts.poPartsList)
            foreach (DeviceParam oParam in oPart.poUsedParams)
            {
                oParam.gChange();
                gParameterChanged(oPart, oParam);
            }

            #endregion
        }

        #region Statuses

        /// <summary>
        /// Text and small icon index that poStatus returns for display.
        /// </summary>
        public struct TypeDeviceStatus
        {
            public string sText;
            public int iIcon;
        }

        /// <summary>
        /// ORs the bits in through piFlags, so pbIgnore may block it. Example: flags 0x0001 plus
        /// ciFlagLinkChanged gives 0x0003.
        /// </summary>
        public void gSetFlags(int iFlags)
        {
            piFlags |= iFlags;
        }

        public void gClearFlags(int iFlags)
        {
            // Clears only the given bits; also subject to the pbIgnore rule of piFlags.
            piFlags &= ~iFlags;
        }

        public bool gbCheckFlags(int iFlags)
        {
            // True if any of the given bits is set, not only if all of them are.
            return (piFlags & iFlags) != 0;
        }

        /// <summary>
        /// Registered from the static constructor. It replaces the two status texts with localized
        /// ones and passes the current text as the default.
        /// </summary>
        static void mLocalize()
        {
            fsStatusNo = Localizer.gsText(108, 503, fsStatusNo);
            fsStatusYes = Localizer.gsText(108, 502, fsStatusYes);
        }

        public virtual TypeDeviceStatus poStatus
        {
            get
            {
                TypeDeviceStatus oStatus;
                // Any flag at all, the user bits from ciFlagUser up included, reports the "yes"
                // status and its icon.
                if (piFlags == 0)
                {
                    oStatus.sText = fsStatusNo;
                    oStatus.iIcon = IconManagers.oSmall.iSmallProgramNo;
                }
                else
                {
                    oStatus.sText = fsStatusYes;
                    oStatus.iIcon = IconManagers.oSmall.iSmallProgramYes;
                }

                return oStatus;
            }
        }

        public virtual bool pbUpdateNeeded
        {
            get { return !(piFlags == 0); }
        }

        /// <summary>
        /// Turns the device into an unknown placeholder by dropping parts, parameters, events,
        /// type, versions, producer, DVC version, power and HTML file, and by resetting both icons
        /// to the defaults. Name, Guid, address and location are kept.
        /// </summary>
        public virtual void gReduceToUnknown()
        {
            poDeviceParts.Clear();
            poUsedParams.Clear();
            poSharedParams.Clear();
            poEvents.Clear();
            fbWWWServer = false;
            pbUnknownDevice = true;
            psDeviceType = null;
            psDeviceName = null;
            psFirmwareVersion = null;
            psApplicationVersion = null;
            psProducerId = null;
            psProducer = null;
            fiIconLargeIndex = IconManagers.oDeviceLarge.iDefaultDeviceIconIndex;
            fiIconSmallIndex = IconManagers.oSmall.iDefaultDeviceIconIndex;
            foDvcVersion = null;
            pePowerSource = PowerType.ptUnknown;
            fsHtmlFile = null;
        }

        #endregion

        #region Flags

        /// <summary>
        /// Bit flags combined in piFlags; bits from 0x0100 upward are for users.
        /// </summary>
        public const int ciFlagParameterChanged = 0x0001;
        public const int ciFlagLinkChanged = 0x0002;
        public const int ciFlagFeedbackChanged = 0x0004;
        public const int ciFlagUser = 0x0100;

        #endregion

        #region Internal CONSTS

        public const string csQueryProjectName = "projectname";
        public const string csQuertProjectFileName = "projectfilename";
        public const string csGenericValue = "value";
        public const string csDeviceApplicationVersion = "applicationversion";
        public const string csDeviceFirmwareVersion = "firmwareversion";
        public const string csDeviceXmlType = "type";
        public const string csDeviceXmlName = "name";
        public const string csDeviceXmlOwner = "owner";
        public const string csDeviceXmlData = "data";
        public const string csDeviceXmlDeviceInfo = "deviceinfo";
        public const string csDeviceXmlSystem = "system";
        public const string csDeviceXmlPrimarySupport = "primarysupport";
        public const string csDeviceXmlPrimary = "primary";
        public const string csDeviceXmlAddress = "address";
        public const string csDeviceXmlProducerId = "producer";
        public const string csDeviceXmlScanOrder = "scanorder";
        public const string csDeviceXmlProgramOrder = "programorder";
        public const string csDeviceXmlNetwork = "network";
        public const string csDeviceXmlPower = "power";
        public const string csDeviceXmlTag = "tag";
        public const string csDeviceXmlNetChanged = "netchanged";
        public const string csDeviceXmlIgnore = "ignore";
        public const string csDeviceXmlFlags = "flags";
        public const string csDeviceXmlDeleteTerm = "deleteterm";
        public const string csDeviceMultiLevelLink = "multilevellink";

        public const string csDeviceMultiLevelLinkSupport = "multilevellinksupport";

        public const string csDeviceXmlIndex = "index";
        public const string csDeviceXml = "device";
        public const string csDeviceParts = "parts";
        public const string csDeviceXmlLocationXMLNode = "location";
        public const string csDeviceXmlGuid = "guid";

        public const string csDVCDeviceRoot = "device";
        public const string csDVCDriverSection = "driversection";

        public const string csDVCDeviceName = "name";
        public const string csDVCDeviceType = "type";

        public const string csDVCDeviceParts = "parts";

        public const string csDVCDeviceParams = "parameters";
        public const string csDVCDeviceUsedParams = "usedparameters";
        public const string csDVCDeviceHtmlNode = "html";
        public const string csDVCDeviceHtmlDir = "directory";
        public const string csDVCDeviceHtmlFile = "file";                   

        public const string csDVCLangRoot = "languages";
        public const string csDVCLangItem = "language";
        public const string csDVCLangItemID = "id";

        public const string csDVCDriver = "driver";
        public const string csDVCDriverClass = "class";
        public const string csDVCDriverLibrary = "library";
        public const string csDVCDeviceIco = "icon";
        public const string csDVCDeviceSmallIco = "smallicon";
        public const string csDVCDeviceWWWServer = "wwwserver";
        public const string csDVCDeviceReplaceable = "replaceable";
        public const string csDVCDevicePartsIco = "icon";
        public const string csDVCDeviceDescription = "description";
        public const string csDVCDeviceMenu = "devicemenu";
        public const string csDVCCommonMenu = "commonmenu";
        public const string csDVCMenuItem = "menuitem";
        public const string csDVCMenuSubMenu = "menupopup";
        public const string csDVCMenuSeparator = "menuseparator";
        public const string csDVCMenuItemId = "id";
        public const string csDVCMenuItemName = "name";
        public const string csDVCMenuItemIcon = "icon";
        public const string csDVCMenuItemSave = "projectsave";
        public const string csDVCMenuItemParent = "parent";
        public const string csDVCDiagnostic = "diagnostic";

        public const string csDVCWakeUpSupport = "wakeupsupport";
        public const string csDVCEnableInsideLink = "enableinsidelink";

        public const string csDVCAppChecks = "appchecks";

        public const string csSerialKey = "serial";
        public const string csDefaultHtmlFile = "index.html";

        public const string csPowerAC = "AC";
        public const string csPowerDC = "DC";

        public const string csDeleteTermNever = "never";
        public const string csDeleteTermLast = "last";

        /// <summary>
        /// Template for string.Format with placeholders 0 to 11 for type, name, system, address,
        /// guid, power, scan order, tag, index, location, delete term and flags.
        /// </summary>
        protected const string csDeviceHandlerXml =
            "<device><type value=\"{0}\" />\r\n                <name value =\"{1}\" />\r\n                <system value =\"{2}\" />\r\n                <address value=\"{3}\" />\r\n                <guid value=\"{4}\" />\r\n                <power value=\"{5}\" />\r\n                <scanorder value=\"{6}\" />\r\n                <tag value=\"{7}\" />\r\n                <index value=\"{8}\" />\r\n                <location>{9}</location>\r\n                <deleteterm value=\"{10}\" />\r\n                <flags value=\"{11}\" />\r\n                </device>";

        #endregion


        #region INTERNAL APIs

        /// <summary>
        /// Every new instance goes through mInit, so all containers exist before any load or
        /// assign.
        /// </summary>
        public Device()
        {
            mInit();
        }

        /// <summary>
        /// Creates empty containers and a new random Guid. Name and device name start as the
        /// runtime class name. The menu lists stay null until a DVC load creates them.
        /// </summary>
        protected void mInit()
        {
            foEvents = new DeviceEvents();
            fbIsPrototype = false;
            psName = GetType().Name;
            fsDeviceName = GetType().Name;
            pGuid = Guid.NewGuid();
            foDeviceParts = new DevicePartList(this);
            foDeviceParams = new DeviceParamList(this);
            foDeviceParamGroups = new DeviceParamGroupList();
            foUsedParams = new DeviceParamList(this);
            foMenuDeviceItems = null;
            foMenuCommonItems = null;
            foMultiAddress = new DeviceMultiAddress();
            fbNETChanged = false;
            fbUnknownDevice = false;
            foSecurity = new TypeDeviceSecurity();
            foSharedParams = new DeviceParamList(this);
            foModuleLimits = new DeviceModuleLimitList();
            fbIgnore = false;
        }

        /// <summary>
        /// Registers mLocalize with the Localizer once per type, so the status texts follow the
        /// current language.
        /// </summary>
        static Device()
        {
            Localizer.gRegister(mLocalize, LocalizePriority.lpIndependent);
        }

        protected string fsHtmlFileDir = null; // html soubor
        protected string fsHtmlFile = null; // html soubor
        protected string fsName;
        protected string fsLocation = "";
        protected string fsLocationText = "";
        protected string fsDeviceName;
        protected string fsDeviceType;
        protected string fsDeviceSystem;
        protected string fsDeviceAddress;
        protected bool fbIsPrototype;
        protected int fiScanOrder;
        protected int fiDiagIndex;
        protected string fsManufacturer;

        protected string fsDeviceDescription;
        protected string fsProducer;
        protected string fsProducerId;
        protected bool fbDiagnostic;
        /// <summary>
        /// Stays DateTime.MinValue until pdtDeleted is assigned.
        /// </summary>
        private DateTime fdtDeleted = DateTime.MinValue;
        protected bool fbEnableInsideLink;

        protected bool fbReplaceable;

        /// <summary>
        /// Starts at 0; a DVC load resets both indexes to -1 and mLoadIcons then resolves them to
        /// real or default indexes.
        /// </summary>
        protected int fiIconLargeIndex = 0;
        protected int fiIconSmallIndex = 0;
        protected bool fbWWWServer = false;
        protected TypeDeviceSecurity foSecurity;
        protected System.Version foDvcVersion;
        protected bool fbPrimarySupport;
        protected bool fbPrimary;
        protected CDeviceInfo foDeviceInfo;
        protected Guid fGuid;
        protected string fsGuid = null; // cachovane guid
        protected DevicePartList foDeviceParts;
        protected DeviceParamList foDeviceParams;
        protected DeviceParamGroupList foDeviceParamGroups;
        protected DeviceParamList foUsedParams;

        protected PowerType fePowerSource;

        protected string fsNetwork;
        protected string fsTag;

        /// <summary>
        /// Holds the raw DVC XML stored by gLoadFromDvcXml; gLocalize parses it again.
        /// </summary>
        protected string fsDvcXmlString = null;
        protected bool fbHandlerPerform;
        protected bool fbHandlerExecuted;
        protected bool fbIgnore = false;
        protected int fiProgramOrder;
        protected ArrayList foMenuDeviceItems;
        protected ArrayList foMenuCommonItems;


        protected DeviceMultiAddress foMultiAddress;

        protected bool fbNETChanged;
        /// <summary>
        /// Read and written through piFlags, whose setter follows the pbIgnore rule.
        /// </summary>
        protected int fiFlags;
        protected DeleteTerm feDeleteTerm;
        protected bool fbUnknownDevice;
        protected bool fbWWWClientChanged = false;
        protected DeviceEvents foEvents;

        protected bool fbMultiLevelLinkSupport;
        /// <summary>
        /// Filled by foUsedParams.gAssign during gAssign and emptied first on each assign.
        /// </summary>
        protected DeviceParamList foSharedParams;

        protected string fsApplicationVersion;
        protected string fsFirmwareVersion;
        protected DeviceModuleLimitList foModuleLimits;

        #region Statuses Stuff

        /// <summary>
        /// Default status texts, replaced by localized ones when mLocalize runs.
        /// </summary>
        protected static string fsStatusNo = "no";

        protected static string fsStatusYes = "yes";

        #endregion

        #endregion
    }
}
