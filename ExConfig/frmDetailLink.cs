/*
 * Shows and edits links between device parts (sensors, actions and modules) as a diagram filtered
 * by the selection in a topology tree. A selection arrives through gDeviceListUpdated or
 * gUpdateViewInLinkMode, which set foRelated and call mFillGraphFromList. That method builds the
 * part set in fixed steps (reset, topology, fixed filter, linked neighbours), gives each part a
 * stored or new position from a GraphPosItem, and hands sensors, actions and modules to the
 * diagram control. Diagram events return to handlers that check access rights, confirm with the
 * user, change the global link controller, update diagnostics and mark the project changed. Link
 * style is read from the active desktop when the form is built and written back on Dispose.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Devices;
using Briritor.Diagram;
using Briritor.Data;

namespace ExConfig
{
	/// <summary>
	/// The owner view and the topology tree are given to the constructor; the tree's selected node
	/// decides both what the diagram shows and where a module from the toolbar is inserted.
	/// </summary>
	public class frmDetailLink : System.Windows.Forms.Form
	{
        /// <summary>
        /// Section and key names in the active desktop; mSaveDesktop writes and mLoadDesktop reads
        /// under the same names, so a renamed key makes the next load fall back to the
        /// DiagramOptions defaults.
        /// </summary>
        private const string csLinkStyleSection = "diagramlinkstyle";
        private const string csStartLinkColorKey = "startlinkcolor";
        private const string csEndLinkColorKey = "endlinkcolor";
        private const string csStartLinkColorKeyFBlocks = "startlinkcolorfblocks";
        private const string csEndLinkColorKeyFBlocks = "endlinkcolorfblocks";
        private const string csGreyedDeviceAsTransparent = "greyeddeviceastransparent";
        private const string csGreyedDeviceTransparency = "greyeddevicetransparency";
        private const string csDrawText = "drawtext";
        private const string csLinkWidth = "linkwidth";
        private const string csShowFunctionNameAboveLink = "showfunctionnameabovelink";
        
        /// <summary>
        /// Part list for the current selection, replaced whenever the selection changes.
        /// </summary>
        private DevicePartList foSelectedParts;
        /// <summary>
        /// After link or part edits the owner's part list and device list are refreshed through
        /// gRefreshParts and gRefreshDeviceList.
        /// </summary>
        private frmDeviceViews fofrmDeviceViews;			// declaration of the owner.
        private Briritor.Diagram.DeviceDiagramControl ddcLink;
        private TreeView foTopologyTree;
        /// <summary>
        /// Tag of the selected tree node: null stands for the whole topology, a TopologyItem for
        /// that item and the items below it, and a DevicePart for that single part. It drives
        /// mApplyTopology and the choice of position store.
        /// </summary>
        private object foRelated = null;
        /// <summary>
        /// Position store for the current view: the global entry of the selected TopologyItem (or
        /// of null), or for a DevicePart selection a new GraphPosItem(true) that is never added to
        /// Globals.poGraphPos.
        /// </summary>
        private GraphPosItem foGraphPos;
        /// <summary>
        /// English defaults of the user messages; gLocalize swaps them for localized text, and the
        /// {0} and {1} placeholders are filled by string.Format in the handlers below.
        /// </summary>
        private string fsMsgDeleteLink = "Do you really want to delete this link?";
				
        public Panel pnlContainer;
        private Panel pnlDiagram;
        private Panel pnlFblocks;
        private Panel pnlToolbox;
        private ToolBar tlbFblocks;
        private ToolBarButton toolBarButton1;
        private CheckBox chbShowFixed;

        public string sMsgDeleteModule = "Do you really want to delete this module?";
        private string fsMsgDeleteAllLinks = "Do you really want to delete all {0} links?";
        private string fsMsgNoFblocks = "There are no available module for type [{0}]!";
        private string fsMsgNeedSelectTopologyContainer = "To inserting module is necessary select a node in tree and selected node must be device container ({0}).";
        public string sMsgAllLinksRemoved = "All links will be removed, do you want to continue?";
        private string fsMaxModuleInLinkCount = "Max input link count [{0}] for all modules [{1}] exceeded!";
        private string fsMaxModuleOutLinkCount = "Max output link count [{0}] for all modules [{1}] exceeded!";
        private string fsMaxModuleLinkCount = "Max of link count [{0}] for all modules [{1}] exceeded!";
        private string fsMsgLinkingPartOfSameDevice = "Linking parts of same device is not allowed in DVC!";
        private string fsMsgSourceDeviceNotSupportMultilink = "Source device does not support multilink feature!";
        private string fsMsgIncorrectConnection = "Incorrect connection";
        private string fsMsgAlreadyConfiguredSrcPart = "The channel is already linked with the function '{0}' and this function is not supported for this link!";
        private string fsMsgControlTip = "In this mode you can use CTRL + left mouse button to free icons movement.\r\nWould you like to show this tip next time?";

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first, because mInitializeContainer adds the diagram to
		/// pnlDiagram and reads chbShowFixed, and mLoadDesktop passes the link style to the diagram
		/// that mInitializeContainer creates.
		/// </summary>
		public frmDetailLink(frmDeviceViews ofrmDeviceViews, TreeView oTopologyTree)
		{
			InitializeComponent();

            fofrmDeviceViews = ofrmDeviceViews;
            foTopologyTree = oTopologyTree;
            mInitializeContainer();
            mLoadDesktop();
		}

        /// <summary>
        /// Shows the Ctrl-drag tip while the option is on. Answering No turns the option off and
        /// saves it to the active desktop, so the tip is not asked again; answering Yes leaves it
        /// on.
        /// </summary>
        public void gCheckShowInfo()
        {
            if (Globals.poOptions.pbShowInfoWhenEnteringLinkMode)
            {
                if (!Messages.MsgYN(CApplication.poApp.poDialogOwner, fsMsgControlTip))
                {
                    Globals.poOptions.pbShowInfoWhenEnteringLinkMode = false;
                    Globals.poOptions.gSaveDesktop(Globals.goDesktops.poActive);
                }
            }
        }

        private void mLoadFilter()
        {
        }

        /// <summary>
        /// Registers the diagram control and this form with the global rights manager.
        /// </summary>
        public void gAddRight()
        {
            Globals.poRightManager.gAddItem(ddcLink, 110, 501, this);
        }

        protected override void Dispose( bool disposing )
		{
            // The link style is written before the disposing check, so it is saved on both dispose
            // paths.
            mSaveDesktop();
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Registered with the Localizer in mInitializeContainer. Each message is replaced by its
        /// localized text, with the current English string passed as fallback.
        /// </summary>
        public void gLocalize()
        {
            fsMsgDeleteLink = Localizer.gsText(1000, 125, fsMsgDeleteLink);
            fsMsgDeleteAllLinks = Localizer.gsText(1000, 126, fsMsgDeleteAllLinks);
            fsMsgNoFblocks = Localizer.gsText(1000, 130, fsMsgNoFblocks);
            sMsgDeleteModule = Localizer.gsText(1000, 134, sMsgDeleteModule);
            sMsgAllLinksRemoved = Localizer.gsText(1000, 216);           
            fsMsgLinkingPartOfSameDevice = Localizer.gsText(1000, 207, fsMsgLinkingPartOfSameDevice);
            fsMsgSourceDeviceNotSupportMultilink = Localizer.gsText(1000, 212, fsMsgSourceDeviceNotSupportMultilink);
            fsMsgIncorrectConnection = Localizer.gsText(1000, 224, fsMsgIncorrectConnection);
            fsMsgAlreadyConfiguredSrcPart = Localizer.gsText(1000, 235, fsMsgAlreadyConfiguredSrcPart);
            fsMsgControlTip = Localizer.gsText(1000, 239, fsMsgControlTip);
            // The checkbox text can change length here, which is why mUpdateCheckboxWidths runs
            // again at the end.
            Localizer.gLocalize(110, 404, chbShowFixed);
            fsMsgNeedSelectTopologyContainer = Localizer.gsText(1000, 137, fsMsgNeedSelectTopologyContainer);           
            ddcLink.gLocalize();
            mUpdateToolBarHints();
            mUpdateCheckboxWidths();
        }

        /// <summary>
        /// Creates the diagram control, connects every diagram event to a handler of this form,
        /// sets the menu icons and docks the control into pnlDiagram.
        /// </summary>
        private void mInitializeContainer()
        {
            ddcLink = new DeviceDiagramControl();
            ddcLink.BackColor = Color.White;
            ddcLink.Dock = System.Windows.Forms.DockStyle.Fill;
            ddcLink.pevOnDeviceLinked += new Briritor.Diagram.DeviceDiagramControl.EventDeviceLinked(this.ddcLink_OnDeviceLinked);
            ddcLink.pevOnShowProps += new Briritor.Diagram.DeviceDiagramControl.EventShowProps(this.ddcLink_OnShowProps);
            ddcLink.pevOnRemoveLink += new Briritor.Diagram.DeviceDiagramControl.EventRemoveLink(this.ddcLink_OnRemoveLink);
            ddcLink.pevOnRemoveAllLinks += new Briritor.Diagram.DeviceDiagramControl.EventRemoveAllLinks(this.ddcLink_OnRemoveAllLinks);
            ddcLink.DoubleClick += new System.EventHandler(this.ddcLink_DoubleClick);
            ddcLink.pevOnPartPositionChanged += new Briritor.Diagram.DeviceDiagramControl.EventPartPositionChanged(this.ddcLink_PartPositionChanged);
            ddcLink.pevOnPartFixedViewChanged += new Briritor.Diagram.DeviceDiagramControl.EventPartFixedViewChanged(ddcLink_pevOnPartFixedViewChanged);
            ddcLink.pevOnDisplayFixedChanged += new Briritor.Diagram.DeviceDiagramControl.EventDisplayFixedChanged(ddcLink_pevOnDisplayFixedChanged);
            ddcLink.pevOnGetPartList += new Briritor.Diagram.DeviceDiagramControl.EventGetPartList(ddcLink_pevOnGetPartList);
            ddcLink.miProperties.Icon = Globals.poIcons.poIconProperties;
            ddcLink.miRemoveLink.Icon = Globals.poIcons.poIconDelete;
            ddcLink.miRemoveAllLinks.Icon = Globals.poIcons.poIconDelete;
            ddcLink.miRemoveModule.Icon = Globals.poIcons.poIconDelete;
            // The diagram's show-fixed flag starts equal to the checkbox, so the control and the
            // mApplyFixed filter agree before the first fill.
            ddcLink.pbShowFixed = chbShowFixed.Checked;

            ddcLink.pevOnRemoveModule += new DeviceDiagramControl.EventRemoveModule(ddcLink_OnRemoveModule);

            pnlDiagram.Controls.Add(ddcLink);
            Localizer.gRegister(new Localizer.EventLocalizerMethod(gLocalize), LocalizePriority.lpDependOnIndependent);
        }

        /// <summary>
        /// Passes the colours, width and function-name flag straight to the diagram control.
        /// </summary>
        public void gSetLinkStyle(Color oStartColor, Color oEndColor, Color oStartColorFBlocks, Color oEndColorFBlocks, 
            float fLinkWidth, bool bShowFunction)
        {
            ddcLink.gSetLinkStyle(oStartColor, oEndColor, oStartColorFBlocks, oEndColorFBlocks, fLinkWidth, bShowFunction);
        }

        /// <summary>
        /// Copies the static DiagramOptions values into the active desktop and saves it. The link
        /// width goes in as the enum name so mLoadDesktop can turn it back with Enum.Parse.
        /// </summary>
        private void mSaveDesktop()
        {
            Desktop oDesktop = Globals.goDesktops.poActive;
            
            oDesktop.gWriteInteger(csLinkStyleSection, csStartLinkColorKey, DiagramOptions.piStartBrushColor);
            oDesktop.gWriteInteger(csLinkStyleSection, csEndLinkColorKey, DiagramOptions.piEndBrushColor);
            oDesktop.gWriteInteger(csLinkStyleSection, csStartLinkColorKeyFBlocks, DiagramOptions.piStartBrushColorFBlocks);
            oDesktop.gWriteInteger(csLinkStyleSection, csEndLinkColorKeyFBlocks, DiagramOptions.piEndBrushColorFBlocks);
            oDesktop.gWriteInteger(csLinkStyleSection, csGreyedDeviceTransparency, DiagramOptions.piGreydDeviceTransparency);
            oDesktop.gWriteBoolean(csLinkStyleSection, csGreyedDeviceAsTransparent, DiagramOptions.pbGrayedDeviceAsTransparent);
            oDesktop.gWriteInteger(csLinkStyleSection, csDrawText, (int)DiagramOptions.peDrawText);
            oDesktop.gWriteString(csLinkStyleSection, csLinkWidth, DiagramOptions.peLinkWidth.ToString());
            oDesktop.gWriteBoolean(csLinkStyleSection, csShowFunctionNameAboveLink, DiagramOptions.pbShowFunctionNameAboveLink);
            oDesktop.gSave();
        }

        /// <summary>
        /// Every value is read with the matching DiagramOptions constant as default, copied into
        /// the static DiagramOptions fields and then applied to the diagram.
        /// </summary>
        private void mLoadDesktop()
        {
            Desktop oDesktop = Globals.goDesktops.poActive;

            // Colours are stored as ARGB integers and rebuilt with Color.FromArgb below.
            int iStartBrushColor = oDesktop.giReadInteger(csLinkStyleSection, csStartLinkColorKey, DiagramOptions.ciLinksSensorsActuatorsStartColor);
            int iEndBrushColor = oDesktop.giReadInteger(csLinkStyleSection, csEndLinkColorKey, DiagramOptions.ciLinksSensorsActuatorsEndColor);
            int iStartBrushColorFBlocks = oDesktop.giReadInteger(csLinkStyleSection, csStartLinkColorKeyFBlocks, DiagramOptions.ciLinksFBLocksStartColor);
            int iEndBrushColorFBlocks = oDesktop.giReadInteger(csLinkStyleSection, csEndLinkColorKeyFBlocks, DiagramOptions.ciLinksFBLocksEndColor);
            bool bAsTranspartent = oDesktop.gbReadBoolean(csLinkStyleSection, csGreyedDeviceAsTransparent, DiagramOptions.cbGrayedDeviceAsTransparent);
            int iTransparency = oDesktop.giReadInteger(csLinkStyleSection, csGreyedDeviceTransparency, DiagramOptions.ciGrayedDeviceTransparency);
            // The stored integer is cast to eDrawText without a range check; with no key the
            // default is dwtPartLocation.
            DiagramOptions.peDrawText = (eDrawText)oDesktop.giReadInteger(csLinkStyleSection, csDrawText, (int)eDrawText.dwtPartLocation);
            // A null default tells a missing key apart from a stored width name.
            string sLinkWidth = oDesktop.gsReadString(csLinkStyleSection, csLinkWidth, null);
            bool bShowFunctionNameAboveLink = oDesktop.gbReadBoolean(csLinkStyleSection, csShowFunctionNameAboveLink, DiagramOptions.cbShowFunctionNameAboveLink);

            DiagramOptions.piStartBrushColor = iStartBrushColor;
            DiagramOptions.piEndBrushColor = iEndBrushColor;
            DiagramOptions.piStartBrushColorFBlocks = iStartBrushColorFBlocks;
            DiagramOptions.piEndBrushColorFBlocks = iEndBrushColorFBlocks;
            DiagramOptions.piGreydDeviceTransparency = iTransparency;
            DiagramOptions.pbGrayedDeviceAsTransparent = bAsTranspartent;
            DiagramOptions.pbShowFunctionNameAboveLink = bShowFunctionNameAboveLink;
            // With no stored width the constant default is used; otherwise the name is parsed, and
            // Enum.Parse throws ArgumentException for a name that is not a member of
            // EnumLinkWidth.
            if (sLinkWidth == null)
                DiagramOptions.peLinkWidth = DiagramOptions.ceLinkWidth;
            else
                DiagramOptions.peLinkWidth = (ZWV.frmZwvOption.EnumLinkWidth)Enum.Parse(typeof(ZWV.frmZwvOption.EnumLinkWidth), sLinkWidth);

            // Turns the width enum into the float pen width the diagram draws with.
            float fLinkWidth = ZWV.frmZwvOption.CLinkWidthItem.gfGetRealWidth(DiagramOptions.peLinkWidth);
            gSetLinkStyle(Color.FromArgb(iStartBrushColor), Color.FromArgb(iEndBrushColor), Color.FromArgb(iStartBrushColorFBlocks),
                Color.FromArgb(iEndBrushColorFBlocks), fLinkWidth, bShowFunctionNameAboveLink);

        }

        /// <summary>
        /// Empties the three part lists and repaints. The links stay in the link controller; only
        /// the parts are no longer drawn.
        /// </summary>
        public void gClearDiagram()
        {
            ddcLink.poSensors.Clear();
            ddcLink.poActions.Clear();
            ddcLink.poModules.Clear();
            ddcLink.Invalidate();
        }

        /// <summary>
        /// True rebuilds the shown part set from the current selection; false leaves the parts and
        /// only sends the link style through the desktop and back to the diagram.
        /// </summary>
        public void gRefreshDiagram(bool bRefill)
        {
            if (bRefill)
                mFillGraphFromList();
            else
            {
                // After the options dialog: the link style it set is kept and drawn.
                mSaveDesktop();
                mLoadDesktop();
            }
        }

        /// <summary>
        /// Builds one toolbar button for each distinct module generic type found in the device
        /// definitions, then places the Show fixed checkbox right after the toolbar.
        /// </summary>
        public void gUpdateAvailableModules()
        {
            // Clears every button, including the one created by the designer, before the list is
            // rebuilt.
            tlbFblocks.Buttons.Clear();

            DevicePartList oModules = new DevicePartList();
            foreach (Device oDevice in Globals.poDevices)
            {
                // Types come from the definition of each device, not from the device itself;
                // devices with no definition add nothing.
                Device oDeviceDef = DeviceDefs.goInstanceOf(oDevice);
                if (oDeviceDef == null)
                    continue;

                foreach (DevicePart oPart in oDeviceDef.poDeviceParts.poPartsList)
                {
                    if (!oPart.gbIsModule())
                        continue;

                    // A part with no generic type cannot be a button, because the generic type is
                    // the button's Tag and the key used when inserting.
                    if (oPart.psGenericType == null)
                        continue;

                    string sGenericType = oPart.psGenericType;
                    bool bExistedType = false;
                    // Linear search for duplicates: the first part of each generic type is kept,
                    // so its icon becomes the button's image.
                    foreach (DevicePart oModule in oModules)
                        if (oModule.psGenericType == sGenericType)
                        {
                            bExistedType = true;
                            break;
                        }

                    if (!bExistedType)
                        oModules.giAddPart(oPart);
                }
            }

            tlbFblocks.ImageList = IconManagers.oSmall.poImageList;
            // The toolbar is hidden when no device defines a module type.
            tlbFblocks.Visible = oModules.Count > 0;

            foreach (DevicePart oModule in oModules)
            {
                ToolBarButton oToolBarBtn = new System.Windows.Forms.ToolBarButton();
                oToolBarBtn.ToolTipText = GenericPackDefs.poGenericTypes.goFindById(oModule.psGenericType).psName;
                oToolBarBtn.ImageIndex = oModule.piIconSmallIndex;
                oToolBarBtn.Tag = oModule.psGenericType;
                tlbFblocks.Buttons.Add(oToolBarBtn);
            }

            int iToobarFullWidth = 0;
            if (tlbFblocks.Buttons.Count > 0)
            {
                // A separator follows the type buttons only when there is at least one; its Tag is
                // not a string, so mUpdateToolBarHints skips it.
                ToolBarButton oBtn = new System.Windows.Forms.ToolBarButton();
                oBtn.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
                tlbFblocks.Buttons.Add(oBtn);

                // 24 pixels per button plus 8 for the separator. Example: three types give 3 * 24
                // + 8 = 80, so the toolbar is 81 wide and the checkbox starts at 81; with no types
                // both are 1.
                iToobarFullWidth = oModules.Count * 24 + 8;
            }

            tlbFblocks.Width = iToobarFullWidth + 1;
            chbShowFixed.Left = iToobarFullWidth + 1;
            mUpdateCheckboxWidths();
            mUpdateToolBarHints();
        }

        /// <summary>
        /// Sizes the checkbox to its text in the current font, plus 10 pixels for the box itself.
        /// The Graphics object is disposed by the using block.
        /// </summary>
        private void mUpdateCheckboxWidths()
        {
            using (Graphics oGrp = this.CreateGraphics())
            {
                SizeF oSize = oGrp.MeasureString(chbShowFixed.Text, chbShowFixed.Font);
                chbShowFixed.Width = (int)oSize.Width + 10;
            }
        }

        /// <summary>
        /// Adds a toggle button whose Tag is the integer column, so mUpdateToolBarHints does not
        /// give it a tooltip.
        /// </summary>
        private void mAddBtnColumn(int iColumn, bool bPushed, int iImageIndex)
        {
            ToolBarButton oToolBarBtn = new System.Windows.Forms.ToolBarButton();
            oToolBarBtn.Tag = iColumn;
            oToolBarBtn.Pushed = bPushed;
            oToolBarBtn.ImageIndex = iImageIndex;
            oToolBarBtn.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            tlbFblocks.Buttons.Add(oToolBarBtn);
        }

		#region Designer code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.pnlDiagram = new System.Windows.Forms.Panel();
            this.pnlFblocks = new System.Windows.Forms.Panel();
            this.pnlToolbox = new System.Windows.Forms.Panel();
            this.tlbFblocks = new System.Windows.Forms.ToolBar();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.chbShowFixed = new System.Windows.Forms.CheckBox();
            this.pnlContainer.SuspendLayout();
            this.pnlFblocks.SuspendLayout();
            this.pnlToolbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.SystemColors.Control;
            this.pnlContainer.Controls.Add(this.pnlDiagram);
            this.pnlContainer.Controls.Add(this.pnlFblocks);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(664, 397);
            this.pnlContainer.TabIndex = 0;
            // 
            // pnlDiagram
            // 
            this.pnlDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDiagram.Location = new System.Drawing.Point(0, 30);
            this.pnlDiagram.Name = "pnlDiagram";
            this.pnlDiagram.Size = new System.Drawing.Size(664, 367);
            this.pnlDiagram.TabIndex = 3;
            // 
            // pnlFblocks
            // 
            this.pnlFblocks.Controls.Add(this.pnlToolbox);
            this.pnlFblocks.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFblocks.Location = new System.Drawing.Point(0, 0);
            this.pnlFblocks.Name = "pnlFblocks";
            this.pnlFblocks.Size = new System.Drawing.Size(664, 30);
            this.pnlFblocks.TabIndex = 2;
            // 
            // pnlToolbox
            // 
            this.pnlToolbox.Controls.Add(this.tlbFblocks);
            this.pnlToolbox.Controls.Add(this.chbShowFixed);
            this.pnlToolbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlToolbox.Location = new System.Drawing.Point(0, 0);
            this.pnlToolbox.Name = "pnlToolbox";
            this.pnlToolbox.Size = new System.Drawing.Size(664, 30);
            this.pnlToolbox.TabIndex = 3;
            // 
            // tlbFblocks
            // 
            this.tlbFblocks.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tlbFblocks.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.tlbFblocks.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton1});
            this.tlbFblocks.ButtonSize = new System.Drawing.Size(16, 16);
            this.tlbFblocks.Dock = System.Windows.Forms.DockStyle.None;
            this.tlbFblocks.DropDownArrows = true;
            this.tlbFblocks.Location = new System.Drawing.Point(0, 2);
            this.tlbFblocks.Name = "tlbFblocks";
            this.tlbFblocks.ShowToolTips = true;
            this.tlbFblocks.Size = new System.Drawing.Size(313, 28);
            this.tlbFblocks.TabIndex = 1;
            this.tlbFblocks.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbFblocks_ButtonClick);
            // 
            // chbShowFixed
            // 
            this.chbShowFixed.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbShowFixed.Location = new System.Drawing.Point(544, 4);
            this.chbShowFixed.Name = "chbShowFixed";
            this.chbShowFixed.Size = new System.Drawing.Size(88, 24);
            this.chbShowFixed.TabIndex = 2;
            this.chbShowFixed.Text = "Show fixed";
            this.chbShowFixed.CheckedChanged += new System.EventHandler(this.chbShowFixed_CheckedChanged);
            // 
            // frmDetailLink
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(664, 397);
            this.Controls.Add(this.pnlContainer);
            this.Name = "frmDetailLink";
            this.Closed += new System.EventHandler(this.frmDetailLink_Closed);
            this.pnlContainer.ResumeLayout(false);
            this.pnlFblocks.ResumeLayout(false);
            this.pnlToolbox.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Copies the current diagram position of each visible part into foGraphPos, creating an
        /// entry for a part seen for the first time. Hidden parts are skipped, so their earlier
        /// stored positions stay as they are.
        /// </summary>
        private void mStoreListPosition(DevicePartList oList)
        {
            CPartPosition oPartPos;
            foreach (DevicePart oPart in oList)
            {
                if (!oPart.pbVisible)
                    continue;

                oPartPos = foGraphPos.goGetPartPosition(oPart);
                if (oPartPos == null)
                {
                    oPartPos = new CPartPosition();
                    oPartPos.poPart = oPart;
                    foGraphPos.gAddPartPosition(oPartPos);
                }

                oPartPos.piX = oPart.pDiaPos.X;
                oPartPos.piY = oPart.pDiaPos.Y;
            }
        }

        /// <summary>
        /// A position store that is not kept globally is not updated, and false tells the caller
        /// not to mark the project changed; otherwise all three lists are stored and true is
        /// returned.
        /// </summary>
        private bool mbPartPositionChanged()
        {
            if (foGraphPos.pbVirtualItem)
                return false;

            mStoreListPosition(ddcLink.poActions);
            mStoreListPosition(ddcLink.poSensors);
            mStoreListPosition(ddcLink.poModules);

            return true;
        }

        /// <summary>
        /// Puts a part in the shown set, marking it visible and setting its greyed flag; greyed is
        /// used for parts that appear only because of a link.
        /// </summary>
        private void mAddPart(ArrayList oPartList, DevicePart oPart, bool bGrey)
        {
            oPart.pbGreyed = bGrey;
            oPart.pbVisible = true;
            oPartList.Add(oPart);
        }

        /// <summary>
        /// Clears the greyed flag on every part of every device, so greying from the previous fill
        /// does not carry over. It must come first, because mApplyLink skips links whose ends are
        /// greyed.
        /// </summary>
        private void mApplyReset()
        {
            foreach (Device oDevice in Globals.poDevices)
                foreach (DevicePart oPart in oDevice.poDeviceParts)
                    oPart.pbGreyed = false;
        }

        /// <summary>
        /// Adds the parts that belong to the selection. A selected DevicePart is added alone,
        /// without the active and alive checks. Otherwise parts whose logical location is in the
        /// topology list are added when they are active and, for modules, alive. The diagram also
        /// calls this through pevOnGetPartList.
        /// </summary>
        private void mApplyTopology(ArrayList oPartList)
        {
            if (foRelated is DevicePart)
            {
                mAddPart(oPartList, foRelated as DevicePart, false);
                return;
            }

            ArrayList oTopologyItems = new ArrayList();

            // With no selection the list comes from the topology root.
            if (foRelated == null)
                Globals.poTopology.gGetTopologyList(oTopologyItems, null, true);
            else
            {
                TopologyItem oRelated = foRelated as TopologyItem;
                // The item's own guid goes in first, so parts placed directly on the selected item
                // are found together with the entries gGetTopologyList adds for its items.
                oTopologyItems.Add(oRelated.psGuid);
                Globals.poTopology.gGetTopologyList(oTopologyItems, oRelated.poItems, true);
            }

            foreach (Device oDevice in Globals.poDevices)
                foreach (DevicePart oPart in oDevice.poDeviceParts)
                {
                    // A part with no logical location is not placed in the topology and is not
                    // shown in a topology view.
                    if (oPart.psLogicalLocation == null)
                        continue;

                    if (!oPart.pbActive)
                        continue;

                    if (oPart.gbIsModule())
                        if (!oPart.gbIsAliveModule())
                            continue;

                    if (oTopologyItems.Contains(oPart.psLogicalLocation))
                        mAddPart(oPartList, oPart, false);
                }
        }

        /// <summary>
        /// Adds, in one pass over all links, the part at the other end of each link that touches
        /// the shown set, greyed. With bOnlyFixed, a neighbour that is not in fixed view is greyed
        /// but not added.
        /// </summary>
        private void mApplyLink(ArrayList oPartList, bool bOnlyFixed)
        {
            DevicePart oSrcPart;
            DevicePart oDstPart;
            foreach (DeviceLink oLink in Globals.poLinkControler.poList)
            {
                oSrcPart = oLink.poSrcPart;
                oDstPart = oLink.poDstPart;

                // Neighbours are added greyed, so links that start from them are skipped here; the
                // diagram therefore reaches one link away. Example: with A shown and links A to B
                // and B to C, B is added greyed and C is not added, whatever the link order.
                if (oSrcPart.pbGreyed || oDstPart.pbGreyed)
                    continue;

                if (oPartList.Contains(oSrcPart))
                {
                    // Both ends can already be in the set, so the destination is checked for
                    // membership before it is added.
                    if ((bOnlyFixed) && (!oDstPart.pbFixedView))
                        oDstPart.pbGreyed = true;
                    else if (!oPartList.Contains(oDstPart))
                        mAddPart(oPartList, oDstPart, true);
                }
                else if (oPartList.Contains(oDstPart))
                {
                    // This branch runs only when the source is not in the set, so adding it cannot
                    // create a duplicate.
                    if ((bOnlyFixed) && (!oSrcPart.pbFixedView))
                        oSrcPart.pbGreyed = true;
                    else
                        mAddPart(oPartList, oSrcPart, true);
                }
            }
        }

        /// <summary>
        /// When Show fixed is checked, removes from the set each active part not in fixed view.
        /// Inactive parts and modules that are not alive are left as they are.
        /// </summary>
        private void mApplyFixed(ArrayList oPartList)
        {
            if (!chbShowFixed.Checked)
                return;

            foreach (Device oDevice in Globals.poDevices)
                foreach (DevicePart oPart in oDevice.poDeviceParts)
                {
                    if (!oPart.pbActive)
                        continue;

                    if (oPart.gbIsModule())
                        if (!oPart.gbIsAliveModule())
                            continue;

                    if ((!oPart.pbFixedView) && oPartList.Contains(oPart))
                        oPartList.Remove(oPart);                    
                }
        }

        private void mFillGraphFromList()
        {
            ArrayList oPartList = new ArrayList();

            // The order matters: the reset must come before mApplyLink, which reads the greyed
            // flags, and the fixed filter runs before neighbours are added, so mApplyLink's
            // bOnlyFixed handles linked neighbours instead of removing them.
            mApplyReset();
            mApplyTopology(oPartList);
            mApplyFixed(oPartList);
            mApplyLink(oPartList, chbShowFixed.Checked);

            foreach (DeviceLink oLink in Globals.poLinkControler.poList)
            {
                // A link is hidden when either end is hidden.
                oLink.pbVisible = oLink.poDstPart.pbVisible && oLink.poSrcPart.pbVisible;

                if (!oLink.pbVisible)
                    continue;

                // mAddPart sets pbVisible but nothing here clears it, so membership in the new set
                // is what limits the links to the parts now shown.
                oLink.pbVisible = oPartList.Contains(oLink.poDstPart) && oPartList.Contains(oLink.poSrcPart);
            }

            foGraphPos = null;
            // A topology node or the whole topology uses its entry in Globals.poGraphPos, created
            // and added on first use so that positions persist for that node; a single-part
            // selection gets a new item that is not kept.
            if ((foRelated is TopologyItem) | (foRelated == null))
            {                
                TopologyItem oTopoItem = foRelated as TopologyItem;
                foGraphPos = Globals.poGraphPos.goGraphPosItemByTopology(oTopoItem);
                if (foGraphPos == null)
                {
                    foGraphPos = new GraphPosItem(foRelated as TopologyItem);
                    Globals.poGraphPos.giAdd(foGraphPos);
                }
            }
            else
                foGraphPos = new GraphPosItem(true);                

            ddcLink.poLinkControler = Globals.poLinkControler;
            DevicePartList oSensors = new DevicePartList();
            DevicePartList oActions = new DevicePartList();
            DevicePartList oModules = new DevicePartList();

            CPartPosition oPartPos;
            foreach (DevicePart oPart in oPartList)
            {
                // A part with no stored position is registered with gAddNewPart and given (-1,
                // -1); a known part gets its stored X and Y.
                oPartPos = foGraphPos.goGetPartPosition(oPart);
                if (oPartPos == null)
                {
                    foGraphPos.gAddNewPart(oPart);
                    oPart.pDiaPos = new Point(-1, -1);
                }
                else
                    oPart.pDiaPos = new Point(oPartPos.piX, oPartPos.piY);

                // Parts of any other kind are not put into the diagram.
                switch (oPart.peKind)
                {
                    case PartKinds.pkSensor:
                        oSensors.Add(oPart);
                        break;
                    case PartKinds.pkAction:
                        oActions.Add(oPart);
                        break;
                    case PartKinds.pkModule:
                        oModules.Add(oPart);
                        break;
                }
            }

            ddcLink.poSensors = oSensors;
            ddcLink.poActions = oActions;
            ddcLink.poModules = oModules;

            // New parts are arranged before gDiagramUpdated runs.
            ddcLink.gArrangeNewParts();
            ddcLink.gDiagramUpdated();
        }

        /// <summary>
        /// Entry point for a new selection from the owner: keeps the parts and the related object,
        /// sets the caption and rebuilds the diagram.
        /// </summary>
        public void gDeviceListUpdated(DevicePartList oSelectedDevList, string sText, object oRelatedObject)
        {
            foSelectedParts = oSelectedDevList;
            foRelated = oRelatedObject;
            
            ddcLink.psLocation = sText;
            mFillGraphFromList();
        }

        /// <summary>
        /// Shows a warning box through the application.
        /// </summary>
        protected void mMsgWarning(string sMessage)
        {
            CApplication.poApp.geMessageBox(EnumMessageBox.mgbWarning, sMessage);
        }

        /// <summary>
        /// Changes only the caption and redraws, without rebuilding the part set.
        /// </summary>
        public void gLocationUpdated(string sText)
        {
            ddcLink.psLocation = sText;
            ddcLink.gDiagramUpdated();
        }

        public void frmDetailLink_Closed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// bSrc selects whether the new link counts as an output or an input of the module. Links
        /// are counted per owner device and generic type, so all modules of the same type on one
        /// device share the limit. Both sides are counted, so iInLinks + iOutLinks is the total.
        /// Example: iOutLinkCount 4 with 4 existing outputs gives 4 &lt; 5, so the link is
        /// rejected.
        /// </summary>
        private bool mbCheckModuleLimit(DevicePart oModule, bool bSrc)
        {
            // Limits are found on the owner device by the module's generic type; a type with no
            // limit entry accepts any link.
            DeviceModuleLimitItem oLimit = oModule.poOwner.poModuleLimits.goGetLimits(oModule.psGenericType);

            if (oLimit == null)
                return true;

            int iInLinks = 0;
            int iOutLinks = 0;

            foreach (DeviceLink oLink in Globals.poLinkControler.poList)
            {
                if ((oLink.poSrcPart.poOwner == oModule.poOwner) && (oLink.poSrcPart.psGenericType == oModule.psGenericType))
                    iOutLinks++;
                if ((oLink.poDstPart.poOwner == oModule.poOwner) && (oLink.poDstPart.psGenericType == oModule.psGenericType))
                    iInLinks++;
            }

            // The name for the message comes from the device definition; the loop does not stop at
            // the first match, so the last part of that type gives the name.
            Device oDeviceDef = DeviceDefs.goInstanceOf(oModule.poOwner);
            string sModuleName = null;
            foreach (DevicePart oPart in oDeviceDef.poDeviceParts.poPartsList)
                if (oPart.psGenericType == oModule.psGenericType)
                    sModuleName = oPart.psName;

            if (bSrc)
            {
                if (oLimit.iOutLinkCount < (iOutLinks + 1))
                {
                    Messages.MsgWarning(string.Format(fsMaxModuleOutLinkCount, oLimit.iOutLinkCount, sModuleName));
                    return false;
                }
            }
            else if (oLimit.iInLinkCount < (iInLinks + 1))
            {
                Messages.MsgWarning(string.Format(fsMaxModuleInLinkCount, oLimit.iInLinkCount, sModuleName));
                return false;
            }

            // The total limit is checked after the direction limit. Example: in 5, out 5, total 6,
            // with 3 inputs and 3 outputs; a new output passes 5 < 4 (false) but fails 6 < 7.
            if (oLimit.iLinkCount < (iInLinks + iOutLinks + 1))
            {
                Messages.MsgWarning(string.Format(fsMaxModuleLinkCount, oLimit.iLinkCount, sModuleName));
                return false;
            }
           
            return true;
        }

        /// <summary>
        /// Finds the first existing link that starts at the source part and takes its function id.
        /// The destination must accept that function and pass the generic rules, else a warning
        /// names the function and false is returned; a source with no link passes.
        /// </summary>
        private bool mbCheckForLinkedSrc(DevicePart oSrcPart, DevicePart oDstPart)
        {
            int iLinkCount = 0;
            string sLinkedFuncId = null;
            foreach (DeviceLink oLink in Globals.poLinkControler.poList)
                if (oLink.poSrcPart == oSrcPart)
                {
                    iLinkCount++;
                    sLinkedFuncId = oLink.poFunction.psId;
                    break;
                }

            if (iLinkCount > 0)
            {
                bool bOk = oDstPart.poInFunctions.gbFunctionExist(sLinkedFuncId);

                if (bOk)
                    bOk = frmEditLink.gbCheckGenericRules(sLinkedFuncId, oSrcPart, oDstPart);

                if (!bOk)
                {
                    string sMessage = string.Format(fsMsgAlreadyConfiguredSrcPart, FunctionDefs.goFindById(sLinkedFuncId).psName);
                    CApplication.poApp.geMessageBox(EnumMessageBox.mgbWarning, sMessage);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when the user draws a link. Checks in order: insert right, duplicate, same device,
        /// multi-level support, function of the source's existing link, module limits, number of
        /// available functions, then the edit dialog; any failure ends without changes.
        /// </summary>
        public void ddcLink_OnDeviceLinked(Device oSrc, Device oDst, DevicePart oSrcPart, DevicePart oDstPart)
        {
            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacLinkInsert))
                return;    

            // A link that already exists is ignored without a message.
            if (Globals.poLinkControler.gbLinkExist(oSrc, oDst, oSrcPart.psId, oDstPart.psId))
                return;    
    
            // A link inside one device is allowed only when the device enables it; the multi-level
            // check applies only between two devices, for a multi-level destination and a sensor
            // source.
            if (oSrc == oDst)
            {
                if (!oSrc.pbEnableInsideLink)
                {
                    Messages.MsgWarning(fsMsgLinkingPartOfSameDevice);
                    return;
                }
            }        
            else if (oDstPart.pbMultiLevelLink)
                if (oSrcPart.gbIsSensor())
                    if (!oSrc.pbMultiLevelLinkSupport)
                    {
                        Messages.MsgWarning(fsMsgSourceDeviceNotSupportMultilink);
                        return;
                    }

            // A free output, or the option that allows changing the function, skips the check
            // against the source's existing link.
            if (!oSrcPart.pbFreeOutput && !Globals.poOptions.pbAllowFunctionChangeLink)
            {
                if (!mbCheckForLinkedSrc(oSrcPart, oDstPart))
                    return;
            }

            DeviceLink oLink = new DeviceLink();
            oLink.poSrc = oSrc;
            oLink.poDst = oDst;
            oLink.psSrcPartId = oSrcPart.psId;
            oLink.psDstPartId = oDstPart.psId;
               
            // The module limits are checked inside the using block, so the dialog is disposed on
            // each early return.
            using (frmEditLink ofrmEdit = new frmEditLink())
            {
                if (oSrcPart.gbIsModule())
                    if (!mbCheckModuleLimit(oSrcPart, true))
                        return;

				if (oDstPart.gbIsModule())
                    if (!mbCheckModuleLimit(oDstPart, false))
                        return;

                ofrmEdit.gPassData(oLink);
                
                // When no function fits the two parts, the link is reported as incorrect and the
                // dialog is not opened.
                if (ofrmEdit.giFunctionsCount() == 0)
                {
                    Messages.MsgWarning(fsMsgIncorrectConnection);
                    return;
				}

                // On cancel nothing is flagged and the project is not marked changed.
                if (!ofrmEdit.gbShowDialog())
                    return;
                
                // After acceptance both parts are flagged as changed, diagnostics are rebuilt from
                // the full link list, the owner's parts are refreshed and the project is marked
                // changed.
                oSrcPart.pbLinkChanged = true;
                oDstPart.pbLinkChanged = true;
                Devices.Diagnostic.DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);
                fofrmDeviceViews.gRefreshParts();
                CApplication.poApp.gProjectChanged();
            }
        }

        /// <summary>
        /// Removes a module after the delete right, the owner's veto and a confirmation; its links
        /// and its tree node go, an event is raised, the module is reset and the view is rebuilt
        /// for the selected node.
        /// </summary>
        public void ddcLink_OnRemoveModule(DevicePart oModule)
        {
            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDeviceModuleDelete))
                return;    

            if (oModule.gbIsModule())
            {
                if (!oModule.poOwner.gbModuleBeforeDelete(oModule))
                    return;

                if (!Messages.MsgYN(sMsgDeleteModule))
                    return;

                oModule.poOwner.gModuleAfterDelete(oModule);
                Globals.poLinkControler.gRemoveLinkByPart(oModule);
                Devices.Diagnostic.DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);

                // The node of the module's logical location is searched below the root's children;
                // the child whose Tag is the module is removed.
                TreeNode oFndtNode = TreeViewUtils.goGetTopoNodeByGuidStr(foTopologyTree.Nodes[0].Nodes, oModule.psLogicalLocation);
                if (oFndtNode != null)
                {
                    foreach (TreeNode oCapableNode in oFndtNode.Nodes)
                        if (oCapableNode.Tag == oModule)
                        {
                            oCapableNode.Remove();
                            break;
                        }
                }

                // The topology change event is raised only when a listener is subscribed to the
                // application event.
                if (CApplication.pbAppEventSubscribed)
                {
                    // The module's logical location is read here, before gResetModule runs.
                    CAppEventTopologyChange oChange = new CAppEventTopologyChange(EnumTopologyAction.atcPartMove, null, oModule, oModule.psLogicalLocation);
                    CApplication.pevOnAppEvent(oChange);
                }

                oModule.gResetModule();                

                CApplication.poApp.gProjectChanged();
                gUpdateViewInLinkMode(foTopologyTree.SelectedNode);                
            }
        }

        /// <summary>
        /// Sets tooltips from the generic type names; only buttons whose Tag is a string are
        /// changed.
        /// </summary>
        private void mUpdateToolBarHints()
        {
            foreach (ToolBarButton btn in tlbFblocks.Buttons)
                if (btn.Tag is string)
                    btn.ToolTipText = GenericPackDefs.poGenericTypes.goFindById((string)btn.Tag).psName;
        }

        /// <summary>
        /// Rebuilds the part list from the node, shows it in the owner's part list view, takes the
        /// node's Tag as the new filter and its text as the caption, then refills the diagram.
        /// </summary>
        public void gUpdateViewInLinkMode(TreeNode oSelectedNode)
        {
            foSelectedParts = new DevicePartList();
            TreeViewUtils.gGetPartList(foSelectedParts, oSelectedNode);
            fofrmDeviceViews.gDisplayPartsFromList(fofrmDeviceViews.lvwDeviceParts, foSelectedParts);

            foRelated = oSelectedNode.Tag;            
            ddcLink.psLocation = oSelectedNode.Text;
            mFillGraphFromList();
        }

        /// <summary>
        /// A null link is ignored. The destination device may veto first, then the source device,
        /// then the user must confirm; after removal diagnostics, the diagram and the owner's parts
        /// are refreshed.
        /// </summary>
        public void ddcLink_OnRemoveLink(DeviceLink oLink)
        {
            if (oLink == null)
                return;

            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacLinkDelete))
                return;               

            if (!oLink.poDst.gbLinkBeforeDelete(oLink))
                return;

            if (!oLink.poSrc.gbLinkBeforeDelete(oLink))
                return;

            if (!Messages.MsgYN(fsMsgDeleteLink))
                return;

            Globals.poLinkControler.gRemoveLink(oLink);
            Devices.Diagnostic.DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);
            mFillGraphFromList();
            fofrmDeviceViews.gRefreshParts();
            CApplication.poApp.gProjectChanged();

        }

        public void ddcLink_OnRemoveAllLinks(DevicePart oPart)
        {
            if (oPart == null)
                return;

            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacLinkDelete))
                return;               

            // Outgoing and incoming counts are added for the message. Example: 2 out and 1 in show
            // "all 3 links".
            int iLinkCount = Globals.poLinkControler.giOutPartLinkCount(oPart);
            iLinkCount += Globals.poLinkControler.giInPartLinkCount(oPart);

            if (!Messages.MsgYN(string.Format(fsMsgDeleteAllLinks, iLinkCount)))
                return;

            Globals.poLinkControler.gRemoveLinkByPart(oPart);
            Devices.Diagnostic.DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);
            mFillGraphFromList();
            fofrmDeviceViews.gRefreshParts();
            CApplication.poApp.gProjectChanged();
        }

        /// <summary>
        /// While Show fixed is checked, moved positions are not written to foGraphPos and the
        /// project is not marked changed.
        /// </summary>
        public void ddcLink_PartPositionChanged()
        {
            if (!chbShowFixed.Checked)
            {
                if (mbPartPositionChanged())
                    CApplication.poApp.gProjectChanged();
            }
        }

        /// <summary>
        /// Without the update right no dialog is shown at all; the project is marked changed only
        /// when the dialog returns true.
        /// </summary>
        public void gDisplayDeviceLinkProperties(DeviceLink oLink, bool bReadOnly)
        {
            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacLinkUpdate))
                return;               

            using (frmEditLink ofrmLink = new frmEditLink())
            {
                ofrmLink.gPassData(oLink);
                if (ofrmLink.gbShowDialog())
                    CApplication.poApp.gProjectChanged();
            }
        }


        /// <summary>
        /// Opens the device editor, read-only without the update right; on acceptance the captions
        /// in the main tree and the device list are refreshed.
        /// </summary>
        public void gDisplayDeviceProperties(Device oDevice, DevicePart oPart)
        {
            bool bReadOnly = !CApplication.poApp.gbActionAccess(EnumActionAccess.aacDeviceUpdate);
            if (oDevice.gbEdit(new CDeviceEditorCfg(bReadOnly, false)))
            {
                TreeViewUtils.gRefreshDevicePartsCaptions(fofrmDeviceViews.poMainTreeView.Nodes[0]);
                fofrmDeviceViews.gRefreshDeviceList();       
                CApplication.poApp.gProjectChanged();
            }
        }

        public void gDisplayPartProperties(DevicePart oPart)
        {
            // Modules keep the module right; actions use the actuator right and sensors the sensor
            // right. Without it the editor opens read-only.
            EnumActionAccess eAccess = EnumActionAccess.aacDeviceModuleUpdate;
            switch (oPart.peKind)
            {                
                case PartKinds.pkAction:
                    eAccess = EnumActionAccess.aacDeviceActuatorUpdate;
                    break;
                case PartKinds.pkSensor:
                    eAccess = EnumActionAccess.aacDeviceSensorUpdate;
                    break;
            }

            bool bReadOnly = !CApplication.poApp.gbActionAccess(eAccess);

            if (oPart.gbEdit(new CDevicePartEditorCfg(bReadOnly, false)))
            {
                fofrmDeviceViews.gRefreshDeviceList();
                CApplication.poApp.gProjectChanged();

            }
        }

        /// <summary>
        /// Chooses the editor by the type of the clicked object; other objects are ignored.
        /// </summary>
        public void ddcLink_OnShowProps(object oObject)
        {
            if (oObject is DeviceLink)
                gDisplayDeviceLinkProperties(oObject as DeviceLink, true);
            else if (oObject is DevicePart)
                gDisplayPartProperties(oObject as DevicePart);
        }

        /// <summary>
        /// The selected link is checked first, then action, sensor and function block; the first
        /// one that is not null is edited. After editing a link the diagram is redrawn.
        /// </summary>
        public void ddcLink_DoubleClick(object sender, System.EventArgs e)
        {
            DeviceLink oDeviceLink = ddcLink.poSelectedLink;
            if (oDeviceLink != null)
            {
                gDisplayDeviceLinkProperties(oDeviceLink, true);
                ddcLink.Invalidate();
                return;
            }
            DevicePart oPart = null;
            oPart = ddcLink.poSelectedAction;
            if (oPart != null)
                gDisplayPartProperties(oPart);
            else
            {
                oPart = ddcLink.poSelectedSensor;
                if (oPart != null)
                    gDisplayPartProperties(oPart);
                else
                {
                    oPart = ddcLink.poSelectedFblock;
                    if (oPart != null)
                        gDisplayPartProperties(oPart);
                }
            }           
        }

        /// <summary>
        /// Returns the first module part of the type, across devices in order, that has no module
        /// data yet, or null when none is free.
        /// </summary>
        private DevicePart moGetAvailableModule(string sGenericType)
        {
            foreach (Device oDevice in Globals.poDevices)
                foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
                {
                    if (!oPart.gbIsModule())
                        continue;

                    if (oPart.poModuleData != null)
                        continue;

                    if (oPart.psGenericType == sGenericType)
                        return oPart;
                }

            return null;
        }

        /// <summary>
        /// Inserts a free module of the type under the tree node: needs the insert right, a free
        /// part and the owner's consent, then opens the editor; only an accepted edit changes the
        /// tree and the project.
        /// </summary>
        private bool mbCreateNewModule(string sModuleType, TreeNode oNode)
        {
            if (sModuleType == null) return false;
            if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDeviceModuleInsert)) return false;

            DevicePart oPart = moGetAvailableModule(sModuleType);
            if (oPart == null)
            {
                // The message uses the type's name when it is known and the raw type id otherwise.
                CGenericType oGenericType = GenericPackDefs.poGenericTypes.goFindById(sModuleType);
                string sTypeName = sModuleType;
                if (oGenericType != null)
                    sTypeName = oGenericType.psName;

                Messages.MsgWarning(string.Format(fsMsgNoFblocks, sTypeName));
                return false;
            }

            if (!oPart.poOwner.gbModuleBeforeInsert(oPart))
                return false;

            oPart.poUsedParams.gClearValues();

            if (oPart.gbEdit(new CDevicePartEditorCfg(false, true)))
            {
                TreeViewUtils.goCreatePartNode(foTopologyTree, oNode, oPart, true);
                if (CApplication.pbAppEventSubscribed)
                {
                    CAppEventTopologyChange oChange = new CAppEventTopologyChange(EnumTopologyAction.atcPartMove, oPart.psLogicalLocation, oPart, null);
                    CApplication.pevOnAppEvent(oChange);
                }
                oPart.poOwner.gModuleAfterInsert(oPart);
                // The view is rebuilt after gModuleAfterInsert, so the new module is in the
                // diagram lists before gEnsureVisible looks for it.
                gUpdateViewInLinkMode(foTopologyTree.SelectedNode);
                CApplication.poApp.gProjectChanged();

                ddcLink.gEnsureVisible(oPart);
                return true;
            }
            else
                return false;


        }

        /// <summary>
        /// A module can be inserted only when the selected node's Tag is a TopologyItem that is a
        /// device container; otherwise the warning lists the container types.
        /// </summary>
        private void tlbFblocks_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            TreeNode oNode = foTopologyTree.SelectedNode;
            if (oNode == null || !(oNode.Tag is TopologyItem) || !(oNode.Tag as TopologyItem).pbIsDeviceContainer)
            {
                string sDeviceContainerTypes = TopologyDef.gsGetDeviceContainerTypes();
                Messages.MsgWarning(string.Format(fsMsgNeedSelectTopologyContainer, sDeviceContainerTypes));
                return;
            }

            string sModuleType = (string)e.Button.Tag;

            mbCreateNewModule(sModuleType, oNode);

        }

        public void gResetLayout()
        {

        }

        /// <summary>
        /// The fixed-view flag decides what mApplyFixed and mApplyLink keep, so the diagram is
        /// rebuilt and the owner's parts are refreshed.
        /// </summary>
        private void ddcLink_pevOnPartFixedViewChanged(DevicePart oPart)
        {
            CApplication.poApp.gProjectChanged();
            mFillGraphFromList();
            fofrmDeviceViews.gRefreshParts();
        }

        /// <summary>
        /// Keeps the diagram's flag equal to the checkbox and rebuilds with the new filter.
        /// </summary>
        private void chbShowFixed_CheckedChanged(object sender, System.EventArgs e)
        {
            ddcLink.pbShowFixed = chbShowFixed.Checked;
            mFillGraphFromList();
        }

        private void ddcLink_pevOnDisplayFixedChanged(bool bNewValue)
        {
            // Setting Checked raises CheckedChanged only when the value changes, which then
            // rebuilds the diagram.
            chbShowFixed.Checked = bNewValue;
        }

        /// <summary>
        /// Only the topology step runs, so the list has no fixed filter and no greyed neighbours;
        /// bForAutoArrange is not used.
        /// </summary>
        private void ddcLink_pevOnGetPartList(ArrayList oPartList, bool bForAutoArrange)
        {
            mApplyTopology(oPartList);
        }
    }
}
