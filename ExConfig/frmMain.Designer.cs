using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Devices;
using Devices.Diagnostic;
using Quabemex;
using Quabemex.Components;

namespace ExConfig
{
	public partial class frmMain : Quabemex.frmBasic, IApplication
	{
		#region Controls
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.TreeView treeData;
		private System.Windows.Forms.ListView lvNavigator;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.ToolBarButton btnToolNew;
		private System.Windows.Forms.ToolBarButton btnToolOpen;
		private System.Windows.Forms.ToolBarButton btnToolSave;
		private System.Windows.Forms.ToolBarButton btnToolSep1;
		private System.Windows.Forms.ToolBarButton btnToolScan;
		private System.Windows.Forms.ToolBarButton btnToolProgram;
		private System.Windows.Forms.ToolBarButton btnToolDeleteDevice;
		private System.Windows.Forms.ToolBarButton btnToolRediscovery;
		private System.Windows.Forms.ToolBarButton btnToolSep2;
		private System.Windows.Forms.ToolBarButton btnToolConnect;
		private System.Windows.Forms.ToolBarButton btnToolDisconnect;
		private System.Windows.Forms.ToolBarButton btnToolSecurity;
		private System.Windows.Forms.ToolBarButton btnToolSep3;
		private System.Windows.Forms.ToolBarButton btnToolReport;
		private System.Windows.Forms.ToolBarButton btnToolReportArchive;
		private System.Windows.Forms.Panel pnlLogo;
		private System.Windows.Forms.PictureBox imgLogo;
		private System.Windows.Forms.Panel pnlNavigator;
		private System.Windows.Forms.Panel pnlTree;
		private System.Windows.Forms.Splitter splTreeTabControl;
		private System.Windows.Forms.Panel pnlContainers;
		private System.Windows.Forms.Panel pnlDeviceViews;
		private System.Windows.Forms.StatusBar sbMain;
		private System.Windows.Forms.StatusBarPanel sbpUser;
		private System.Windows.Forms.StatusBarPanel sbpMode;
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.ContextMenu popTree;
		private System.Windows.Forms.ContextMenu popSecurityButton;

		private Quabemex.Components.IconMenuItem miMainProject;
		private Quabemex.Components.IconMenuItem miProjectNew;
		private Quabemex.Components.IconMenuItem miProjectOpen;
		private Quabemex.Components.IconMenuItem miProjectSave;
		private Quabemex.Components.IconMenuItem miProjectSaveAs;
		private Quabemex.Components.IconMenuItem miProjectProperties;
		private Quabemex.Components.IconMenuItem miProjectReport;
		private Quabemex.Components.IconMenuItem miProjectReportCreate;
		private Quabemex.Components.IconMenuItem miProjectReportOpen;
		private Quabemex.Components.IconMenuItem miProjectExit;

		private Quabemex.Components.IconMenuItem miMainTopology;
		private Quabemex.Components.IconMenuItem miTopologyInsertItem;
		private Quabemex.Components.IconMenuItem miTopologyEditItem;
		private Quabemex.Components.IconMenuItem miTopologyDeleteItem;
		private Quabemex.Components.IconMenuItem miTopologyExpandAllItem;
		private Quabemex.Components.IconMenuItem miTopologyCollapseAllItem;
		private Quabemex.Components.IconMenuItem miTopologyOpenTopologyTplItem;
		private Quabemex.Components.IconMenuItem miTopologySaveAsTopologyTplItem;

		private Quabemex.Components.IconMenuItem miMainDevice;
		private Quabemex.Components.IconMenuItem miDeviceProperties;
		private Quabemex.Components.IconMenuItem miDeviceRemove;

		private Quabemex.Components.IconMenuItem miMainView;
		private Quabemex.Components.IconMenuItem miViewActualMode;
		private Quabemex.Components.IconMenuItem miViewActualModeDevice;
		private Quabemex.Components.IconMenuItem miViewActualModeLinks;
		private Quabemex.Components.IconMenuItem miViewActualModeUsers;
		private Quabemex.Components.IconMenuItem miViewActualModeDiagnostic;
		private Quabemex.Components.IconMenuItem miViewActualModeGlobalLog;
		private Quabemex.Components.IconMenuItem miViewShowModeList;
		private Quabemex.Components.IconMenuItem miViewShowTopologyTree;
		private Quabemex.Components.IconMenuItem miViewResetLayouts;

		private Quabemex.Components.IconMenuItem miMainTools;
		private Quabemex.Components.IconMenuItem miToolsOption;
		private Quabemex.Components.IconMenuItem miToolsScan;
		private Quabemex.Components.IconMenuItem miToolsProgram;
		private Quabemex.Components.IconMenuItem miToolsRemoveDevice;
		private Quabemex.Components.IconMenuItem miToolsRediscovery;
		private Quabemex.Components.IconMenuItem miToolsConnect;
		private Quabemex.Components.IconMenuItem miToolsDisconnect;
		private Quabemex.Components.IconMenuItem miToolsSecurity;
		private Quabemex.Components.IconMenuItem miToolsSecurityLock;
		private Quabemex.Components.IconMenuItem miToolsSecurityUnlock;

		private Quabemex.Components.IconMenuItem miMainHelp;
		private Quabemex.Components.IconMenuItem miHelpAbout;
		private Quabemex.Components.IconMenuItem miHelpHelp;
		private Quabemex.Components.IconMenuItem miHelpTips;

		private Quabemex.Components.IconMenuItem miTreeAddItem;
		private Quabemex.Components.IconMenuItem miTreeEditItem;
		private Quabemex.Components.IconMenuItem miTreeDeleteItem;
		private Quabemex.Components.IconMenuItem miTreeExpandAllItem;
		private Quabemex.Components.IconMenuItem miTreeCollapseAllItem;
		private Quabemex.Components.IconMenuItem miTreeOpenTopologyTplItem;
		private Quabemex.Components.IconMenuItem miTreeSaveAsTopologyTplItem;
		private Quabemex.Components.IconMenuItem miTreeDeviceProperties;
		private Quabemex.Components.IconMenuItem miTreeDeviceRemove;
		private Quabemex.Components.IconMenuItem miTreePartProperties;
		private Quabemex.Components.IconMenuItem miTreePartRemove;
		private Quabemex.Components.IconMenuItem miTreeModuleRemove;
		private Quabemex.Components.IconMenuItem miTreePartsFixedToggle;

		private Quabemex.Components.IconMenuItem miSecurityButtonLock;
		private Quabemex.Components.IconMenuItem miSecurityButtonUnlock;

		private ListViewItem lviDevices;
		private ListViewItem lviLinks;
		private ListViewItem lviUsers;
		private ListViewItem lviDiagnostic;
		private ListViewItem lviGlobalLog;
		#endregion

		#region Fields
		private frmDeviceViews fofrmDeviceViews;
		private frmDetailLink fofrmDetailLink;
		private frmDetailUser fofrmDetailUser;
		private frmDetailDiagnostic fofrmDetailDiagnostic;
		private frmDetailGlobalLog fofrmDetailGlobalLog;

		private const string csDSKProject = "project";
		private const string csDSKProjectLast = "last";
		private const string csDSKView = "mainview";
		private const string csDSKShowModeList = "showmodelist";
		private const string csDSKShowTree = "showtree";
		private const string csDSKUser = "user";
		private const string csRepOutFileName = "Report_{0}.htm";
		private const string csProjectVersion = "version";
		private const string csProjectFileExt = "prj";

		private int fiSelectedPage = 101;
		private int fiLockIconIndex;
		private int fiUnlockIconIndex;
		private bool fbTopologyTreeChanged = false;
		private bool fbAutoDisconnecting = false;
		private bool fbDisableAutosaveForThisProject = false;
		private DateTime dtLastProjectSave = DateTime.Now;
		private IWwwServer foWwwServer = null;
		private DeviceList foDeletedDevices = new DeviceList(false);
		private IWin32Window foDialogOwner = null;

		private string fsErrorMessages = "";
		private string fsAppName = "ExConfig";
		private string fsDemoMode = "Demo mode";
		private string fsFullMode = "Full mode";
		private string fsLoggedUser = "User: {0}";
		private string fsProjectFilter = "Project (*.prj)|*.prj";
		private string fsTemplateFilter = "Template (*.tpl)|*.tpl";
		private string fsReportFilter = "Report (*.htm)|*.htm";
		private string fsReportExt = ".htm";
		private string fsErrorDuringSave = "Error while saving [{0}].\r\n{1}";
		private string fsMsgAutoSaveFound = "An autosaved project was found. Open it?";
		private string fsMsgBadProjectFile = "The project file [{0}] is not valid.\r\n{1}";
		private string fsMsgConnectApplication = "Connect to the network?";
		private string fsMsgDeviceCantBeDeleted = "The device [{0}] cannot be deleted.";
		private string fsMsgDeviceChangedReallyDisconnect = "Some devices have changes that are not programmed. Disconnect anyway?";
		private string fsMsgDeviceChangeSecurityNotAllowed = "The security of this device cannot be changed.";
		private string fsMsgDeviceDeletedLast = "The device [{0}] can only be deleted as the last device.";
		private string fsMsgDeviceDeleteNotAllowed = "The device cannot be deleted.";
		private string fsMsgDeviceDoesntSupportSecurity = "A selected device does not support security.";
		private string fsMsgDeviceLinked = "The device is linked.";
		private string fsMsgDeviceLock = "Lock these devices?";
		private string fsMsgDeviceProgramNotAllowed = "There are no devices to program.";
		private string fsMsgDeviceScanNotAllowed = "The topology has no node that can hold devices.";
		private string fsMsgDeviceUnlock = "Unlock these devices?";
		private string fsMsgDisconnectApplication = "Disconnect from the network?";
		private string fsMsgDisconnectFailed = "Disconnecting failed. Continue?";
		private string fsMsgErrorDownloadProject = "The project could not be downloaded.";
		private string fsMsgFileExist = "The file [{0}] exists. Overwrite it?";
		private string fsMsgFileNotExist = "File doesn't exist [{0}].";
		private string fsMsgLoggedAsAdminNoAccess = "Logged in as admin: no access.";
		private string fsMsgNewProjectConnect = "Disconnect before you open or create a project.";
		private string fsMsgNotAllItemsPlaced = "Only {0} of {1} items were placed.";
		private string fsMsgPlacePartsOfSelectedDevicesIntoTopology = "Place all parts of the selected devices into [{0}]?";
		private string fsMsgProjectChanged = "The project has changed. Save it?";
		private string fsMsgProjectDemoInReal = "A demo project cannot be opened in full mode.";
		private string fsMsgProjectSavingError = "The project [{0}] could not be saved.\r\n{1}";
		private string fsMsgSomeDevicePlaced = "Devices are placed in the topology. Replace the topology?";
		private string fsMsgTemporaryDisableAutosave = "Autosave is disabled for this project.";
		private string fsMsgTopologyOverwrite = "Replace the topology?";
		private string fsNoDeviceSelected = "No device is selected.";
		private string fsNoTopologyChildNode = "No item can be inserted under [{0}].";
		private string fsStoredProject = "Stored project";
		private string fsToolTipDeviceDelete = "Delete device";
		#endregion

		public frmMain()
		{
			InitializeComponent();
			CApplication.poApp = this;
			foDialogOwner = this;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.treeData = new System.Windows.Forms.TreeView();
			this.lvNavigator = new System.Windows.Forms.ListView();
			this.toolbar = new System.Windows.Forms.ToolBar();
			this.btnToolNew = new System.Windows.Forms.ToolBarButton();
			this.btnToolOpen = new System.Windows.Forms.ToolBarButton();
			this.btnToolSave = new System.Windows.Forms.ToolBarButton();
			this.btnToolSep1 = new System.Windows.Forms.ToolBarButton();
			this.btnToolScan = new System.Windows.Forms.ToolBarButton();
			this.btnToolProgram = new System.Windows.Forms.ToolBarButton();
			this.btnToolDeleteDevice = new System.Windows.Forms.ToolBarButton();
			this.btnToolRediscovery = new System.Windows.Forms.ToolBarButton();
			this.btnToolSep2 = new System.Windows.Forms.ToolBarButton();
			this.btnToolConnect = new System.Windows.Forms.ToolBarButton();
			this.btnToolDisconnect = new System.Windows.Forms.ToolBarButton();
			this.btnToolSecurity = new System.Windows.Forms.ToolBarButton();
			this.btnToolSep3 = new System.Windows.Forms.ToolBarButton();
			this.btnToolReport = new System.Windows.Forms.ToolBarButton();
			this.btnToolReportArchive = new System.Windows.Forms.ToolBarButton();
			this.pnlLogo = new System.Windows.Forms.Panel();
			this.imgLogo = new System.Windows.Forms.PictureBox();
			this.pnlNavigator = new System.Windows.Forms.Panel();
			this.pnlTree = new System.Windows.Forms.Panel();
			this.splTreeTabControl = new System.Windows.Forms.Splitter();
			this.pnlContainers = new System.Windows.Forms.Panel();
			this.pnlDeviceViews = new System.Windows.Forms.Panel();
			this.sbMain = new System.Windows.Forms.StatusBar();
			this.sbpUser = new System.Windows.Forms.StatusBarPanel();
			this.sbpMode = new System.Windows.Forms.StatusBarPanel();
			this.popSecurityButton = new System.Windows.Forms.ContextMenu();

			this.miProjectNew = new IconMenuItem("&New...", new EventHandler(this.miProjectNew_Click), Globals.poIcons.poIconInsert);
			this.miProjectOpen = new IconMenuItem("&Open...", new EventHandler(this.miProjectOpen_Click), Globals.poIcons.poIconEdit);
			this.miProjectSave = new IconMenuItem("&Save", new EventHandler(this.miProjectSave_Click), Globals.poIcons.poIconSave);
			this.miProjectSaveAs = new IconMenuItem("Save &As...", new EventHandler(this.miProjectSaveAs_Click));
			this.miProjectProperties = new IconMenuItem("&Properties...", new EventHandler(this.miProjectProperites_Click), Globals.poIcons.poIconProperties);
			this.miProjectReportCreate = new IconMenuItem("&Create...", new EventHandler(this.mDoCreateReport), Globals.poIcons.poIconReportCreate);
			this.miProjectReportOpen = new IconMenuItem("&Open...", new EventHandler(this.mDoOpenReport), Globals.poIcons.poIconReportOpen);
			this.miProjectReport = new IconMenuItem("&Report", null);
			this.miProjectReport.MenuItems.AddRange(new MenuItem[] { this.miProjectReportCreate, this.miProjectReportOpen });
			this.miProjectExit = new IconMenuItem("E&xit", new EventHandler(this.miProjectExit_Click));
			this.miMainProject = new IconMenuItem("&Project", null);
			this.miMainProject.MenuItems.AddRange(new MenuItem[] {
				this.miProjectNew, this.miProjectOpen, this.miProjectSave, this.miProjectSaveAs, new IconMenuItem("-", null),
				this.miProjectProperties, this.miProjectReport, new IconMenuItem("-", null), this.miProjectExit });
			this.miMainProject.Popup += new EventHandler(this.miMainMenuProject_Popup);

			this.miTopologyInsertItem = new IconMenuItem("&Insert...", new EventHandler(this.miTreeAddItem_Click), Globals.poIcons.poIconInsert);
			this.miTopologyEditItem = new IconMenuItem("&Edit...", new EventHandler(this.miTreeEditItem_Click), Globals.poIcons.poIconEdit);
			this.miTopologyDeleteItem = new IconMenuItem("&Delete", new EventHandler(this.miTreeDeleteItemMainMenu_Click), Globals.poIcons.poIconDelete);
			this.miTopologyExpandAllItem = new IconMenuItem("E&xpand all", new EventHandler(this.miTreeExpand_Click), Globals.poIcons.poIconExpandAll);
			this.miTopologyCollapseAllItem = new IconMenuItem("&Collapse all", new EventHandler(this.miTreeCollapse_Click), Globals.poIcons.poIconCollapseAll);
			this.miTopologyOpenTopologyTplItem = new IconMenuItem("&Open template...", new EventHandler(this.miTreeOpenTpl_Click));
			this.miTopologySaveAsTopologyTplItem = new IconMenuItem("&Save as template...", new EventHandler(this.miTreeSaveTpl_Click));
			this.miMainTopology = new IconMenuItem("&Topology", null);
			this.miMainTopology.MenuItems.AddRange(new MenuItem[] {
				this.miTopologyInsertItem, this.miTopologyEditItem, this.miTopologyDeleteItem, new IconMenuItem("-", null),
				this.miTopologyExpandAllItem, this.miTopologyCollapseAllItem, new IconMenuItem("-", null),
				this.miTopologyOpenTopologyTplItem, this.miTopologySaveAsTopologyTplItem });
			this.miMainTopology.Popup += new EventHandler(this.miMainMenuDeviceTopology_Popup);

			this.miDeviceProperties = new IconMenuItem("&Properties...", new EventHandler(this.miTreeMenuDeviceProperties_Click), Globals.poIcons.poIconProperties);
			this.miDeviceRemove = new IconMenuItem("&Remove", new EventHandler(this.miTreeMenuRemoveDevice_Click), Globals.poIcons.poIconDelete);
			this.miMainDevice = new IconMenuItem("&Device", null);
			this.miMainDevice.MenuItems.AddRange(new MenuItem[] { this.miDeviceProperties, this.miDeviceRemove });
			this.miMainDevice.Popup += new EventHandler(this.miMainMenuDeviceTopology_Popup);

			this.miViewActualModeDevice = new IconMenuItem("&Devices", new EventHandler(this.miViewActualModeDevice_Click));
			this.miViewActualModeLinks = new IconMenuItem("&Links", new EventHandler(this.miViewActualModeLinks_Click));
			this.miViewActualModeUsers = new IconMenuItem("&Users", new EventHandler(this.miViewActualModeUsers_Click));
			this.miViewActualModeDiagnostic = new IconMenuItem("D&iagnostic", new EventHandler(this.miViewActualModeDiagnostic_Click));
			this.miViewActualModeGlobalLog = new IconMenuItem("L&og", new EventHandler(this.miViewActualModeGlobalLog_Click));
			this.miViewActualMode = new IconMenuItem("&Page", null);
			this.miViewActualMode.MenuItems.AddRange(new MenuItem[] {
				this.miViewActualModeDevice, this.miViewActualModeLinks, this.miViewActualModeUsers,
				this.miViewActualModeDiagnostic, this.miViewActualModeGlobalLog });
			this.miViewShowModeList = new IconMenuItem("&Navigator", new EventHandler(this.miViewShowModeList_Click));
			this.miViewShowModeList.Checked = true;
			this.miViewShowTopologyTree = new IconMenuItem("&Topology tree", new EventHandler(this.miViewShowTopologyTree_Click));
			this.miViewShowTopologyTree.Checked = true;
			this.miViewResetLayouts = new IconMenuItem("&Reset layouts", new EventHandler(this.miToolsResetLayouts_Click), Globals.poIcons.poIconView);
			this.miMainView = new IconMenuItem("&View", null);
			this.miMainView.MenuItems.AddRange(new MenuItem[] {
				this.miViewActualMode, new IconMenuItem("-", null), this.miViewShowModeList, this.miViewShowTopologyTree,
				new IconMenuItem("-", null), this.miViewResetLayouts });

			this.miToolsOption = new IconMenuItem("&Options...", new EventHandler(this.miToolsOption_Click), Globals.poIcons.poIconOptions);
			this.miToolsScan = new IconMenuItem("&Scan devices...", new EventHandler(this.miToolsScanDevices_Click), Globals.poIcons.poIconDeviceScan);
			this.miToolsProgram = new IconMenuItem("&Program devices...", new EventHandler(this.miToolsProgramDevices_Click), Globals.poIcons.poIconDeviceProgram);
			this.miToolsRemoveDevice = new IconMenuItem("&Delete devices...", new EventHandler(this.miToolsDeleteDevice_Click), Globals.poIcons.poIconDelete);
			this.miToolsRediscovery = new IconMenuItem("&Rediscovery...", new EventHandler(this.mDoRediscovery), Globals.poIcons.poIconRediscovery);
			this.miToolsConnect = new IconMenuItem("&Connect", new EventHandler(this.miToolsConnect_Click), Globals.poIcons.poIconConnect);
			this.miToolsDisconnect = new IconMenuItem("D&isconnect", new EventHandler(this.miToolsDisconnect_Click), Globals.poIcons.poIconDisconnect);
			this.miToolsSecurityLock = new IconMenuItem("&Lock", new EventHandler(this.miToolsSecurityLock_Click), IconManagers.oSmall.poLock);
			this.miToolsSecurityUnlock = new IconMenuItem("&Unlock", new EventHandler(this.miToolsSecurityUnlock_Click), IconManagers.oSmall.poUnlock);
			this.miToolsSecurity = new IconMenuItem("S&ecurity", null);
			this.miToolsSecurity.MenuItems.AddRange(new MenuItem[] { this.miToolsSecurityLock, this.miToolsSecurityUnlock });
			this.miMainTools = new IconMenuItem("T&ools", null);
			this.miMainTools.MenuItems.AddRange(new MenuItem[] {
				this.miToolsOption, new IconMenuItem("-", null), this.miToolsScan, this.miToolsProgram, this.miToolsRemoveDevice,
				this.miToolsRediscovery, new IconMenuItem("-", null), this.miToolsConnect, this.miToolsDisconnect, this.miToolsSecurity });

			this.miHelpAbout = new IconMenuItem("&About...", new EventHandler(this.miHelpAbout_Click), Globals.poIcons.poIconInformation);
			this.miHelpHelp = new IconMenuItem("&Help", new EventHandler(this.miHelpHelp_Click), IconManagers.oSmall.poHelp);
			this.miHelpTips = new IconMenuItem("&Tips...", new EventHandler(this.miHelpTips_Click));
			this.miMainHelp = new IconMenuItem("&Help", null);
			this.miMainHelp.MenuItems.AddRange(new MenuItem[] { this.miHelpHelp, this.miHelpTips, new IconMenuItem("-", null), this.miHelpAbout });

			this.mnuMain = new System.Windows.Forms.MainMenu(this.components);
			this.mnuMain.MenuItems.AddRange(new MenuItem[] {
				this.miMainProject, this.miMainTopology, this.miMainDevice, this.miMainView, this.miMainTools, this.miMainHelp });

			this.miTreeAddItem = new IconMenuItem("&Insert...", new EventHandler(this.miTreeAddItem_Click), Globals.poIcons.poIconInsert);
			this.miTreeEditItem = new IconMenuItem("&Edit...", new EventHandler(this.miTreeEditItem_Click), Globals.poIcons.poIconEdit);
			this.miTreeEditItem.DefaultItem = true;
			this.miTreeDeleteItem = new IconMenuItem("&Delete", new EventHandler(this.miTreeDeleteItem_Click), Globals.poIcons.poIconDelete);
			this.miTreeExpandAllItem = new IconMenuItem("E&xpand all", new EventHandler(this.miTreeExpand_Click), Globals.poIcons.poIconExpandAll);
			this.miTreeCollapseAllItem = new IconMenuItem("&Collapse all", new EventHandler(this.miTreeCollapse_Click), Globals.poIcons.poIconCollapseAll);
			this.miTreeOpenTopologyTplItem = new IconMenuItem("&Open template...", new EventHandler(this.miTreeOpenTpl_Click));
			this.miTreeSaveAsTopologyTplItem = new IconMenuItem("&Save as template...", new EventHandler(this.miTreeSaveTpl_Click));
			this.miTreeDeviceProperties = new IconMenuItem("Device &properties...", new EventHandler(this.miTreeMenuDeviceProperties_Click), Globals.poIcons.poIconProperties);
			this.miTreeDeviceProperties.DefaultItem = true;
			this.miTreeDeviceRemove = new IconMenuItem("&Remove device", new EventHandler(this.miTreeMenuRemoveDevice_Click), Globals.poIcons.poIconDelete);
			this.miTreePartProperties = new IconMenuItem("Part p&roperties...", new EventHandler(this.miTreeMenuPartProperties_Click), Globals.poIcons.poIconProperties);
			this.miTreePartProperties.DefaultItem = true;
			this.miTreePartRemove = new IconMenuItem("Remove &part", new EventHandler(this.miTreeMenuRemovePart_Click), Globals.poIcons.poIconDelete);
			this.miTreeModuleRemove = new IconMenuItem("Remove &module", new EventHandler(this.miTreeMenuModuleRemove_Click), Globals.poIcons.poIconDelete);
			this.miTreePartsFixedToggle = new IconMenuItem("&Fixed", new EventHandler(this.miTreePartsFixedToggle_Click));
			this.popTree = new System.Windows.Forms.ContextMenu(new MenuItem[] {
				this.miTreeAddItem, this.miTreeEditItem, this.miTreeDeleteItem, new IconMenuItem("-", null),
				this.miTreeExpandAllItem, this.miTreeCollapseAllItem, new IconMenuItem("-", null),
				this.miTreeOpenTopologyTplItem, this.miTreeSaveAsTopologyTplItem, new IconMenuItem("-", null),
				this.miTreeDeviceProperties, this.miTreeDeviceRemove, this.miTreePartProperties, this.miTreePartRemove,
				this.miTreeModuleRemove, this.miTreePartsFixedToggle });

			this.pnlLogo.SuspendLayout();
			this.pnlNavigator.SuspendLayout();
			this.pnlTree.SuspendLayout();
			this.pnlContainers.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.btnToolSep1.Style = ToolBarButtonStyle.Separator;
			this.btnToolSep2.Style = ToolBarButtonStyle.Separator;
			this.btnToolSep3.Style = ToolBarButtonStyle.Separator;
			this.btnToolSecurity.Style = ToolBarButtonStyle.DropDownButton;
			this.btnToolSecurity.DropDownMenu = this.popSecurityButton;
			this.toolbar.Appearance = ToolBarAppearance.Flat;
			this.toolbar.Buttons.AddRange(new ToolBarButton[] {
				this.btnToolNew, this.btnToolOpen, this.btnToolSave, this.btnToolSep1,
				this.btnToolScan, this.btnToolProgram, this.btnToolDeleteDevice, this.btnToolRediscovery, this.btnToolSep2,
				this.btnToolConnect, this.btnToolDisconnect, this.btnToolSecurity, this.btnToolSep3,
				this.btnToolReport, this.btnToolReportArchive });
			this.toolbar.Dock = DockStyle.Top;
			this.toolbar.DropDownArrows = true;
			this.toolbar.ShowToolTips = true;
			this.toolbar.Name = "toolbar";
			this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			// 
			// imgLogo
			// 
			this.imgLogo.Dock = DockStyle.Right;
			this.imgLogo.SizeMode = PictureBoxSizeMode.CenterImage;
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.Size = new Size(120, 40);
			// 
			// pnlLogo
			// 
			this.pnlLogo.Controls.Add(this.toolbar);
			this.pnlLogo.Controls.Add(this.imgLogo);
			this.pnlLogo.Dock = DockStyle.Top;
			this.pnlLogo.Name = "pnlLogo";
			this.pnlLogo.Size = new Size(900, 40);
			// 
			// lvNavigator
			// 
			this.lvNavigator.Dock = DockStyle.Fill;
			this.lvNavigator.HideSelection = false;
			this.lvNavigator.MultiSelect = false;
			this.lvNavigator.View = View.List;
			this.lvNavigator.Name = "lvNavigator";
			this.lvNavigator.SelectedIndexChanged += new EventHandler(this.lvNavigator_SelectedIndexChanged);
			// 
			// pnlNavigator
			// 
			this.pnlNavigator.Controls.Add(this.lvNavigator);
			this.pnlNavigator.Dock = DockStyle.Left;
			this.pnlNavigator.Name = "pnlNavigator";
			this.pnlNavigator.Size = new Size(100, 500);
			// 
			// treeData
			// 
			this.treeData.AllowDrop = true;
			this.treeData.ContextMenu = this.popTree;
			this.treeData.Dock = DockStyle.Fill;
			this.treeData.HideSelection = false;
			this.treeData.Name = "treeData";
			this.treeData.AfterSelect += new TreeViewEventHandler(this.treeData_AfterSelect);
			this.treeData.ItemDrag += new ItemDragEventHandler(this.treeData_ItemDrag);
			this.treeData.DragOver += new DragEventHandler(this.treeData_DragOver);
			this.treeData.DragDrop += new DragEventHandler(this.treeData_DragDrop);
			this.treeData.DoubleClick += new EventHandler(this.treeData_DoubleClick);
			// 
			// pnlTree
			// 
			this.pnlTree.Controls.Add(this.treeData);
			this.pnlTree.Dock = DockStyle.Left;
			this.pnlTree.Name = "pnlTree";
			this.pnlTree.Size = new Size(220, 500);
			// 
			// splTreeTabControl
			// 
			this.splTreeTabControl.Dock = DockStyle.Left;
			this.splTreeTabControl.Name = "splTreeTabControl";
			this.splTreeTabControl.Size = new Size(4, 500);
			// 
			// pnlDeviceViews
			// 
			this.pnlDeviceViews.Dock = DockStyle.Fill;
			this.pnlDeviceViews.Name = "pnlDeviceViews";
			this.pnlDeviceViews.Size = new Size(200, 200);
			// 
			// pnlContainers
			// 
			this.pnlContainers.Controls.Add(this.pnlDeviceViews);
			this.pnlContainers.Dock = DockStyle.Fill;
			this.pnlContainers.Name = "pnlContainers";
			// 
			// sbMain
			// 
			this.sbpUser.AutoSize = StatusBarPanelAutoSize.Spring;
			this.sbpMode.AutoSize = StatusBarPanelAutoSize.Contents;
			this.sbMain.Panels.AddRange(new StatusBarPanel[] { this.sbpUser, this.sbpMode });
			this.sbMain.ShowPanels = true;
			this.sbMain.Name = "sbMain";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(900, 600);
			this.Controls.AddRange(new Control[] {
				this.pnlContainers, this.splTreeTabControl, this.pnlTree, this.pnlNavigator, this.pnlLogo, this.sbMain });
			// The tree's keys are taken in the form's preview, before Mono's TreeView moves the
			// selection on Up and Down; treeData_KeyDown acts only while the tree has the focus.
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(this.treeData_KeyDown);
			this.Menu = this.mnuMain;
			this.Name = "frmMain";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ExConfig";
			this.Load += new EventHandler(this.frmMain_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Closed += new EventHandler(this.frmMain_Closed);
			this.pnlLogo.ResumeLayout(false);
			this.pnlNavigator.ResumeLayout(false);
			this.pnlTree.ResumeLayout(false);
			this.pnlContainers.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region Start
		/// <summary>
		/// Loads the definition packs (parameter types first, since functions and devices create
		/// parameters of those types), builds the detail pages, navigator and menus, then
		/// localizes. Load errors are collected in fsErrorMessages and shown by frmMain_Load.
		/// </summary>
		public void gInit(frmSplash oSplash)
		{
			Globals.poOptions.pbDemoModeBoot = Globals.poOptions.pbDemoMode;
			string sSysDir = CInstallationDir.psExePath + CInstallationDir.csSystemDir;

			oSplash.gUpdateStartUpInfo(CInstallationDir.csParDir);
			CParamRegister.gRegister(ref fsErrorMessages);
			mLoadDefinitions(oSplash, FunctionDefs.gLoad, sSysDir + FunctionDefs.csFunctionFileName);
			mLoadDefinitions(oSplash, GenericPackDefs.gLoad, sSysDir + GenericPackDefs.csFileName);
			mLoadDefinitions(oSplash, ProducersDefs.gLoad, sSysDir + ProducersDefs.csProducerFileName);
			DeviceDefs.gLoad(CInstallationDir.csDevicesDir, oSplash, CInstallationDir.psExePath + CInstallationDir.csDevicesDir, ref fsErrorMessages);

			Globals.poDeviceHandler.gbInit();
			Globals.poDeviceHandler.pevConnected += new CDeviceHandler.EventHandlerConnected(mSwitchConnectedStatus);

			treeData.ImageList = IconManagers.oSmall.poImageList;
			mCreateDetails();
			// Docked before the detail pages, so in link mode it keeps its place below the diagram.
			pnlDeviceViews.SendToBack();
			mBuildNavigator();
			mPrepareToolBar();
			btnToolConnect.ImageIndex = Globals.poIcons.giIconConnect;
			btnToolDisconnect.ImageIndex = Globals.poIcons.giIconDisconnect;
			mBuildSecurityButtonMenu();
			mAppendDeviceMenuToMainMenu(miMainTools);

			Desktop oDesktop = Globals.goDesktops.poActive;
			miViewShowModeList.Checked = oDesktop.gbReadBoolean(csDSKView, csDSKShowModeList, true);
			miViewShowTopologyTree.Checked = oDesktop.gbReadBoolean(csDSKView, csDSKShowTree, true);
			pnlNavigator.Visible = miViewShowModeList.Checked;
			if (Globals.poOptions.pbStartMaximized)
				WindowState = FormWindowState.Maximized;

			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalizeDepended), LocalizePriority.lpDependOnDependent);
			mSelectPageInNavigator();
		}

		private void mLoadDefinitions(IUpdateStartupInfo oOutput, Action<string> oLoad, string sFileName)
		{
			oOutput.gUpdateStartUpInfo(Path.GetFileName(sFileName));
			try
			{
				oLoad(sFileName);
			}
			catch (Exception oEx)
			{
				fsErrorMessages += oEx.Message + "\r\n";
			}
		}

		public frmDetailDiagnostic pofrmDetailDiagnostic
		{
			get { return fofrmDetailDiagnostic; }
		}
		#endregion

		#region Events of the controls
		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == btnToolNew) miProjectNew_Click(sender, e);
			else if (e.Button == btnToolOpen) miProjectOpen_Click(sender, e);
			else if (e.Button == btnToolSave) miProjectSave_Click(sender, e);
			else if (e.Button == btnToolScan) miToolsScanDevices_Click(sender, e);
			else if (e.Button == btnToolProgram) miToolsProgramDevices_Click(sender, e);
			else if (e.Button == btnToolDeleteDevice) miToolsDeleteDevice_Click(sender, e);
			else if (e.Button == btnToolRediscovery) mDoRediscovery(sender, e);
			else if (e.Button == btnToolConnect) miToolsConnect_Click(sender, e);
			else if (e.Button == btnToolDisconnect) miToolsDisconnect_Click(sender, e);
			else if (e.Button == btnToolReport) mDoCreateReport(sender, e);
			else if (e.Button == btnToolReportArchive) mDoOpenReport(sender, e);
			// The security button repeats the action its icon shows: unlock once an unlock was
			// done, lock otherwise.
			else if (e.Button == btnToolSecurity && btnToolSecurity.Tag is bool && !(bool)btnToolSecurity.Tag) miSecurityButtonUnlock_Click(sender, e);
			else if (e.Button == btnToolSecurity) miSecurityButtonLock_Click(sender, e);
		}

		private void lvNavigator_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lvNavigator.SelectedItems.Count == 0 || (int)lvNavigator.SelectedItems[0].Tag == fiSelectedPage)
				return;
			fiSelectedPage = (int)lvNavigator.SelectedItems[0].Tag;
			mSelectPageInNavigator();
		}

		private void lvwDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool bSelected = fofrmDeviceViews.lvwDevices.SelectedItems.Count > 0;
			btnToolDeleteDevice.Enabled = bSelected;
			btnToolSecurity.Enabled = bSelected;
		}

		/// <summary>
		/// The project root (null Tag) is never dragged; the drop handler would move it like a
		/// device node.
		/// </summary>
		private void treeData_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if ((e.Item as TreeNode).Tag != null)
				treeData.DoDragDrop(e.Item, DragDropEffects.Move);
		}

		private void treeData_DragOver(object sender, DragEventArgs e)
		{
			Point oPoint = treeData.PointToClient(new Point(e.X, e.Y));
			e.Effect = treeData.GetNodeAt(oPoint) == null ? DragDropEffects.None : DragDropEffects.Move;
		}

		private void treeData_DoubleClick(object sender, EventArgs e)
		{
			mDoDefaultTreeAction(sender);
		}

		/// <summary>
		/// Shows the tree menu items that fit the selected node and updates the detail page. Also
		/// called with null arguments.
		/// </summary>
		private void treeData_AfterSelect(object sender, TreeViewEventArgs e)
		{
			object oTag = treeData.SelectedNode == null ? null : treeData.SelectedNode.Tag;
			bool bPart = oTag is DevicePart;
			bool bModule = bPart && (oTag as DevicePart).gbIsModule();
			miTreeAddItem.Visible = oTag == null || oTag is TopologyItem;
			miTreeEditItem.Visible = oTag is TopologyItem;
			miTreeDeleteItem.Visible = oTag is TopologyItem;
			miTreeDeviceProperties.Visible = oTag is Device;
			miTreeDeviceRemove.Visible = oTag is Device;
			miTreePartProperties.Visible = bPart;
			miTreePartsFixedToggle.Visible = bPart;
			miTreePartRemove.Visible = bPart && !bModule;
			miTreeModuleRemove.Visible = bModule;
			mUpdateDetailOfSelectedNode();
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = !mbProjectClose(true, true);
		}

		private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			mUpdateBatteryStatus();
		}
		#endregion

		#region Pages and views
		/// <summary>
		/// Shows the page fiSelectedPage: 101 devices, 102 links (the device views stay below the
		/// diagram), 103 users, 104 diagnostic, 105 log. The tree shows on 101 and 102 only.
		/// </summary>
		private void mSelectPageInNavigator()
		{
			foreach (ListViewItem oItem in lvNavigator.Items)
				oItem.Selected = (int)oItem.Tag == fiSelectedPage;
			bool bLinks = fiSelectedPage == 102;
			pnlDeviceViews.Dock = bLinks ? DockStyle.Bottom : DockStyle.Fill;
			pnlDeviceViews.Visible = bLinks || fiSelectedPage == 101;
			if (bLinks)
			{
				fofrmDeviceViews.gUndockFromTabControl();
				// Below the diagram the lists take the lower half, not the height the last page left them.
				pnlDeviceViews.Height = pnlContainers.ClientSize.Height / 2;
			}
			else
				fofrmDeviceViews.gDockToTabControl();
			fofrmDetailLink.pnlContainer.Visible = bLinks;
			fofrmDetailUser.pnlContainer.Visible = fiSelectedPage == 103;
			fofrmDetailDiagnostic.pnlContainer.Visible = fiSelectedPage == 104;
			fofrmDetailGlobalLog.pnlContainer.Visible = fiSelectedPage == 105;
			pnlTree.Visible = (bLinks || fiSelectedPage == 101) && miViewShowTopologyTree.Checked;
			splTreeTabControl.Visible = pnlTree.Visible;
			if (bLinks)
			{
				fofrmDetailLink.gCheckShowInfo();
				mUpdateDetailOfSelectedNode();
			}
		}

		public void gUpdateDetailOfSelectedNode()
		{
			mUpdateDetailOfSelectedNode();
		}

		private void mUpdateDetailOfSelectedNode()
		{
			TreeNode oNode = treeData.SelectedNode;
			if (oNode == null)
				return;
			if (fiSelectedPage == 102)
				fofrmDetailLink.gUpdateViewInLinkMode(oNode);
			else if (oNode.Tag is Device)
				fofrmDeviceViews.gDisplayParts(fofrmDeviceViews.lvwDeviceParts, oNode.Tag as Device);
			else if (oNode.Tag is DevicePart)
				fofrmDeviceViews.gDisplayParts(fofrmDeviceViews.lvwDeviceParts, (oNode.Tag as DevicePart).poOwner);
		}

		private void mSaveDesktop()
		{
			Desktop oDesktop = Globals.goDesktops.poActive;
			oDesktop.gWriteBoolean(csDSKView, csDSKShowModeList, miViewShowModeList.Checked);
			oDesktop.gWriteBoolean(csDSKView, csDSKShowTree, miViewShowTopologyTree.Checked);
		}

		private void mResetLayouts()
		{
			fofrmDeviceViews.gResetLayout();
			fofrmDetailLink.gResetLayout();
			fofrmDetailUser.gResetLayout();
			fofrmDetailDiagnostic.gResetLayout();
			fofrmDetailGlobalLog.gResetLayout();
		}

		private void mUpdateProjectInfo()
		{
			Text = string.Format("{0} - {1}", fsAppName, Globals.poProject.psName);
			if (treeData.Nodes.Count > 0)
				treeData.Nodes[0].Text = Globals.poProject.psName;
		}

		private void mSetApplicationMode(bool bDemoMode)
		{
			sbpMode.Text = bDemoMode ? fsDemoMode : fsFullMode;
		}

		private void mUpdateBatteryStatus()
		{
			sbpMode.ToolTipText = Battery.GetPowerLineStatus() == Battery.ACLineStatus.Battery ? Battery.GetBatteryLifePercentage() + " %" : "";
		}

		/// <summary>
		/// Handler of CDeviceHandler.pevConnected: connect and disconnect are offered by state.
		/// </summary>
		private void mSwitchConnectedStatus(bool bConnected, string sInformation)
		{
			btnToolConnect.Enabled = !bConnected;
			miToolsConnect.Enabled = !bConnected;
			btnToolDisconnect.Enabled = bConnected;
			miToolsDisconnect.Enabled = bConnected;
		}
		#endregion

		#region Project
		private void mProjectChanged()
		{
			fbTopologyTreeChanged = true;
			btnToolSave.Enabled = true;
		}

		/// <summary>
		/// True when the user cancels, or answers Yes and the save fails; No discards the changes.
		/// </summary>
		private bool mbAbortDueChangedProject()
		{
			if (!mbProjectChanged())
				return false;
			DialogResult eResult = Messages.MsgYNCancel(this, fsMsgProjectChanged);
			if (eResult == DialogResult.Cancel)
				return true;
			return eResult == DialogResult.Yes && !mbProjectSave(false, null);
		}

		/// <summary>
		/// Listeners of CApplication.pevOnAppEvent may cancel the action.
		/// </summary>
		private bool mbCheckInvokeProjectAction(EnumProjectAction eAction, string sName, string sFileName, string sVersion, string sToolVersion, object oCaller)
		{
			if (!CApplication.pbAppEventSubscribed)
				return true;
			CAppEventProject oEvent = new CAppEventProject(eAction, sName, sFileName, sVersion, sToolVersion, oCaller);
			CApplication.pevOnAppEvent(oEvent);
			return !oEvent.pbCancel;
		}

		private void mCheckInvokeTopologyChanged(EnumTopologyAction eAction, string sTopology, DevicePart oPart, string sTopologySrc)
		{
			if (CApplication.pbAppEventSubscribed)
				CApplication.pevOnAppEvent(new CAppEventTopologyChange(eAction, sTopology, oPart, sTopologySrc));
		}

		private bool mbProjectSaveAs(object oCaller)
		{
			using (SaveFileDialog oDialog = new SaveFileDialog())
			{
				oDialog.InitialDirectory = CInstallationDir.psExePath + CInstallationDir.csProjectDir;
				oDialog.Filter = fsProjectFilter;
				oDialog.DefaultExt = csProjectFileExt;
				oDialog.FileName = Globals.poProject.psName;
				if (oDialog.ShowDialog(this) != DialogResult.OK)
					return false;
				// A project bound to another network is never overwritten.
				if (File.Exists(oDialog.FileName) && !Globals.poProject.gbAllowRewriteProject(oDialog.FileName))
					return false;
				return mbProjectSaveCursor(oDialog.FileName, oCaller);
			}
		}

		/// <summary>
		/// Writes the project file: properties, topology, devices, links, diagram positions,
		/// diagnostic views and the handler's data, zipped. Throws on failure.
		/// </summary>
		private void mProjectSave(string sFileName, object oCaller)
		{
			CProject oProject = Globals.poProject;
			if (!mbCheckInvokeProjectAction(EnumProjectAction.apjProjectBeforeSave, oProject.psName, sFileName, oProject.psVersion, oProject.psToolVersion, oCaller))
				return;
			oProject.psVersion = msPrjVersionString();
			oProject.psToolVersion = msToolVersionString();
			oProject.pdtModifiedDateTime = DateTime.Now;
			oProject.psModifiedLogin = UserInformation.psLogin;
			oProject.psModifiedSurname = UserInformation.psSurname;
			oProject.psModifiedFirstname = UserInformation.psFirstName;

			XmlDocument oDoc = new XmlDocument();
			XmlNode oRoot = Lib.goAppendNewElement(oDoc, CProject.csProjectFileRoot);
			Lib.gSetNodeAttr(oRoot, csProjectVersion, oProject.psVersion);
			oProject.gSaveToXMLProject(Lib.goAppendNewElement(oRoot, CProject.csXmlPropertiesNode));
			XmlDocument oTopology = new XmlDocument();
			oTopology.LoadXml(Globals.poTopology.gsGetXml());
			oRoot.AppendChild(oDoc.ImportNode(oTopology.DocumentElement, true));
			Globals.poDevices.gSaveToProjectXml(Lib.goAppendNewElement(oRoot, DeviceList.csDevicesRoot));
			Globals.poLinkControler.gSaveToProjectXml(Lib.goAppendNewElement(oRoot, LinkControler.csLinksRoot));
			Globals.poGraphPos.gSaveToProjectXml(Lib.goAppendNewElement(oRoot, GraphPos.csXmlProjectPositions));
			fofrmDetailDiagnostic.gSaveToProjectXml(Lib.goAppendNewElement(oRoot, frmDetailDiagnostic.csXmlProjectDiagnostic));
			XmlNode oHandlers = Lib.goAppendNewElement(oRoot, CHandlerList.csHandlers);
			Globals.poDeviceHandler.gSaveIntoProject(Lib.goAppendNewElement(oHandlers, Globals.poDeviceHandler.psSystem));
			ZipHandler.gSave(oDoc.OuterXml, sFileName);

			oProject.psFileName = sFileName;
			Globals.goDesktops.poActive.gWriteString(csDSKProject, csDSKProjectLast, sFileName);
			mResetChanges();
			mUpdateProjectInfo();
			mbCheckInvokeProjectAction(EnumProjectAction.apjProjectAfterSave, oProject.psName, sFileName, oProject.psVersion, oProject.psToolVersion, oCaller);
		}

		/// <summary>
		/// Reads a project written by mProjectSave. Problems go to fsErrorMessages; on failure the
		/// project is left new and empty.
		/// </summary>
		private bool mbProjectLoadFromFile(string sFileName, object oCaller)
		{
			if (File.Exists(sFileName))
				return mbProjectLoad(null, sFileName, oCaller);
			fsErrorMessages += string.Format(fsMsgFileNotExist, sFileName) + "\r\n";
			return false;
		}

		/// <summary>
		/// Reads the project from sProjectData, or from the file when sProjectData is null.
		/// </summary>
		private bool mbProjectLoad(string sProjectData, string sFileName, object oCaller)
		{
			try
			{
				XmlDocument oDoc = new XmlDocument();
				oDoc.XmlResolver = null;
				oDoc.LoadXml(sProjectData ?? ZipHandler.gsLoad(sFileName));
				XmlElement oRoot = oDoc.DocumentElement;
				if (oRoot.Name != CProject.csProjectFileRoot)
					throw new Exception(oRoot.Name);
				Version oVersion = Lib.goGetVersion(oRoot);
				string sName = Globals.poProject.gsGetProjectName(oRoot);
				if (!mbCheckInvokeProjectAction(EnumProjectAction.apjProjectBeforeOpen, sName, sFileName, oVersion.ToString(), null, oCaller))
					return false;

				mClearProject();
				Globals.poProject.gLoadFromXMLProject(oRoot[CProject.csXmlPropertiesNode], oVersion, Globals.poOptions.pbDemoModeBoot);
				Globals.poTopology.gLoadFromProjectXml(oRoot[Topology.csXmlTopologyRoot], oVersion);
				Globals.poDevices.gLoadFromProjectXml(oRoot[DeviceList.csDevicesRoot], new ArrayList(), ref fsErrorMessages, oVersion);
				Globals.poLinkControler.gLoadFromProjectXml(oRoot[LinkControler.csLinksRoot], Globals.poDevices, oVersion);
				Globals.poGraphPos.gLoadFromProjectXml(oRoot[GraphPos.csXmlProjectPositions], oVersion);
				fofrmDetailDiagnostic.gLoadFromProjectXml(oRoot[frmDetailDiagnostic.csXmlProjectDiagnostic], oVersion);
				XmlNode oHandlers = oRoot[CHandlerList.csHandlers];
				Globals.poDeviceHandler.gLoadFromProject(oRoot, oHandlers == null ? null : oHandlers[Globals.poDeviceHandler.psSystem], oVersion);
				DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);
				Globals.poProject.psFileName = sFileName;

				mCreateTopologyTree();
				mBindDeviceAndPartsToTopologyTree();
				if (Globals.poOptions.pbExpandTopologyAfterOpen)
					treeData.ExpandAll();
				treeData.SelectedNode = moGetRootLogicalNode();
				fofrmDeviceViews.gRefreshDeviceList();
				fofrmDetailLink.gUpdateAvailableModules();
				Globals.goDesktops.poActive.gWriteString(csDSKProject, csDSKProjectLast, sFileName);
				mResetChanges();
				mUpdateProjectInfo();
				mbCheckInvokeProjectAction(EnumProjectAction.apjProjectAfterOpen, Globals.poProject.psName, sFileName, Globals.poProject.psVersion, Globals.poProject.psToolVersion, oCaller);
				return true;
			}
			catch (ExceptionDemoProjectInRealMode)
			{
				fsErrorMessages += fsMsgProjectDemoInReal + "\r\n";
			}
			catch (Exception oEx)
			{
				fsErrorMessages += string.Format(fsMsgBadProjectFile, sFileName, oEx.Message) + "\r\n";
			}
			mbProjectNew(false);
			return false;
		}

		private void mSaveTopologyTpl(string sFileName)
		{
			Globals.poTopology.gSaveAsTemplate(sFileName);
		}

		/// <summary>
		/// A loaded template replaces the topology, so no device or part keeps a location.
		/// </summary>
		private void mClearDeviceLocations()
		{
			foreach (Device oDevice in Globals.poDevices)
			{
				oDevice.psLocation = null;
				oDevice.psLocationText = null;
				foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
				{
					oPart.psLogicalLocation = null;
					oPart.psLogicalLocationText = null;
				}
			}
		}
		#endregion

		#region Devices
		private void mResetHandlerTokens()
		{
			foreach (Device oDevice in Globals.poDevices)
				oDevice.pbHandlerPerform = false;
		}

		/// <summary>
		/// Handler of frmHandler.pevOnDeviceAdded: the device and its placed parts join the tree.
		/// </summary>
		private void mDoOnDeviceAdded(Device oDevice)
		{
			TreeNode oRoot = moGetRootLogicalNode();
			TreeNode oNode = TreeViewUtils.goGetTopoNodeByGuidStr(oRoot.Nodes, oDevice.psLocation);
			if (oNode != null)
				mAddDeviceToTopology(oNode, oDevice, false);
			TreeViewUtils.gResyncTreeWithDevice(oRoot, oDevice);
			// As the Z-Wave handler's own form does: the device joins the diagnostic matrix, which
			// links are counted in, and the module toolbar.
			if (oDevice.psDeviceSystem == Globals.poDeviceHandler.psSystem)
				CZWaveCommonHandler.gAddDeviceToDiagnostic(oDevice);
			gUpdateAvailableModules();
			if (Globals.poOptions.pbDemoModeBoot)
				gSetProjectToDemo();
			mProjectChanged();
		}

		private void mAddDeviceToTopology(TreeNode oNode, Device oDevice, bool bSelect)
		{
			TreeNode oDeviceNode = new TreeNode(oDevice.psName);
			oDeviceNode.Tag = oDevice;
			TreeViewUtils.gSetNodeIconIndex(oDeviceNode, oDevice.piIconSmallIndex);
			oNode.Nodes.Add(oDeviceNode);
			oDevice.psLocationText = oNode.Text;
			if (bSelect)
				treeData.SelectedNode = oDeviceNode;
		}
		#endregion

		#region IApplication
		public bool gbSave(object oCaller)
		{
			return mbProjectSave(false, oCaller);
		}

		public void gProjectChanged()
		{
			mProjectChanged();
		}

		public void gRefreshDeviceList()
		{
			fofrmDeviceViews.gRefreshDeviceList();
		}

		public void gRefreshLinkDiagram()
		{
			fofrmDetailLink.gRefreshDiagram(true);
		}

		public void gHtmlHelpContext(string sUrl, int iContextId)
		{
			Help.ShowHelp(this, sUrl, HelpNavigator.TopicId, iContextId.ToString());
		}

		public EnumMessageResult geMessageBox(EnumMessageBox eMsgBox, IWin32Window oOwner, string sMsg)
		{
			switch (eMsgBox)
			{
				case EnumMessageBox.mgbInformation:
					Messages.MsgInfo(oOwner, sMsg);
					return EnumMessageResult.mgrOK;
				case EnumMessageBox.mgbEmptyField:
					Messages.gMsgEmptyField(oOwner, sMsg);
					return EnumMessageResult.mgrOK;
				case EnumMessageBox.mgbNotValidField:
					Messages.gMsgNotValidField(oOwner, sMsg);
					return EnumMessageResult.mgrOK;
				case EnumMessageBox.mgbDemoMode:
					Messages.gMsgNotInDemoMode(oOwner);
					return EnumMessageResult.mgrOK;
				case EnumMessageBox.mgbQuestionYesNo:
					return Messages.MsgYN(oOwner, sMsg) ? EnumMessageResult.mgrYes : EnumMessageResult.mgrNo;
				case EnumMessageBox.mgbQuestionYesNoCancel:
					DialogResult eResult = Messages.MsgYNCancel(oOwner, sMsg);
					return eResult == DialogResult.Yes ? EnumMessageResult.mgrYes : eResult == DialogResult.No ? EnumMessageResult.mgrNo : EnumMessageResult.mgrCancel;
				default:
					Messages.MsgWarning(oOwner, sMsg);
					return EnumMessageResult.mgrOK;
			}
		}

		public EnumMessageResult geMessageBox(EnumMessageBox eMsgBox, string sMsg)
		{
			return geMessageBox(eMsgBox, poDialogOwner, sMsg);
		}

		public void gProgramDevices(DeviceList oDeviceList)
		{
			mDoProgramDevices(oDeviceList);
		}

		public void gRediscoveryDevices(DeviceList oDeviceList)
		{
			mDoRediscoveryDevices(oDeviceList);
		}

		/// <summary>
		/// Drops the device with its links, tree nodes and diagnostic view entries.
		/// </summary>
		public bool gbRemoveDevice(Device oDev)
		{
			Globals.poLinkControler.gRemoveLinkByDevice(oDev);
			TreeViewUtils.gRemoveDeviceWithParts(moGetRootLogicalNode(), oDev);
			fofrmDetailDiagnostic.gRemoveDevice(oDev);
			Globals.poDevices.gRemoveDevice(oDev);
			mProjectChanged();
			return true;
		}

		public bool gbMakeAsUnknown(Device oDev)
		{
			oDev.pbUnknownDevice = true;
			fofrmDeviceViews.gRefreshDeviceList();
			mProjectChanged();
			return true;
		}

		public void gSaveUserDesktop(string sKey, string sValue)
		{
			Globals.goDesktops.poActive.gWriteString(csDSKUser, sKey, sValue);
		}

		public string gsLoadUserDesktop(string sKey, string sDefault)
		{
			return Globals.goDesktops.poActive.gsReadString(csDSKUser, sKey, sDefault);
		}

		/// <summary>
		/// Only the administrator adds and deletes users (frmDetailUser shows those buttons to the
		/// administrator alone); every other action is open to each user.
		/// </summary>
		public bool gbActionAccess(EnumActionAccess eAction)
		{
			if (eAction == EnumActionAccess.aacUserInsert || eAction == EnumActionAccess.aacUserDelete)
				return UserInformation.pbAdmin;
			return true;
		}

		public bool gbProjectOpen(string sProjectData, string sProjectName, object oCaller)
		{
			if (!mbProjectClose(true, false))
				return false;
			bool bOpen = mbProjectLoad(sProjectData, null, oCaller);
			mCheckErrorMessages(sProjectName);
			return bOpen;
		}

		public bool gbProjectOpen(string sFullFileName, object oCaller)
		{
			if (!mbProjectClose(true, false))
				return false;
			bool bOpen = mbProjectLoadFromFile(sFullFileName, oCaller);
			mCheckErrorMessages(sFullFileName);
			return bOpen;
		}

		public bool gbDrawPartBackground(PartKinds ePartKind, ref Color oColor)
		{
			Options oOptions = Globals.poOptions;
			if (ePartKind == PartKinds.pkSensor && oOptions.pbBackgroundSensor)
				oColor = Color.FromArgb(oOptions.piBackgroundSensor);
			else if (ePartKind == PartKinds.pkAction && oOptions.pbBackgroundActor)
				oColor = Color.FromArgb(oOptions.piBackgroundActor);
			else if (ePartKind == PartKinds.pkModule && oOptions.pbBackgroundModule)
				oColor = Color.FromArgb(oOptions.piBackgroundModule);
			else
				return false;
			return true;
		}

		public ArrayList goGetTopologyParts(string sGuid)
		{
			ArrayList oList = new ArrayList();
			Device oDevice = Globals.poDevices.goFindDeviceByGuid(sGuid);
			if (oDevice != null)
				foreach (DevicePart oPart in oDevice.poDeviceParts.poPartsList)
					if (oPart.psLogicalLocation != null)
						oList.Add(oPart);
			return oList;
		}

		public DeviceList goDevices()
		{
			return Globals.poDevices;
		}

		/// <summary>
		/// The devices of one system; a null system gives all.
		/// </summary>
		public DeviceList goDevices(string sSystem)
		{
			if (sSystem == null)
				return Globals.poDevices;
			DeviceList oList = new DeviceList(false);
			foreach (Device oDevice in Globals.poDevices)
				if (oDevice.psDeviceSystem == sSystem)
					oList.giAddDevice(oDevice);
			return oList;
		}

		public bool gbProjectSave(object oCaller)
		{
			return mbProjectSave(false, oCaller);
		}

		public bool gbRemoveDevice(Device oDev, bool bKeepInProject)
		{
			if (bKeepInProject)
				foDeletedDevices.giAddDevice(oDev);
			return gbRemoveDevice(oDev);
		}

		public void gAddDevice(Device oDevice)
		{
			Globals.poDevices.giAddDevice(oDevice);
			mDoOnDeviceAdded(oDevice);
		}

		public void gSetProjectToDemo()
		{
			Globals.poProject.pbDemoProject = Globals.poOptions.pbDemoModeBoot;
		}

		public void gUpdateAvailableModules()
		{
			fofrmDetailLink.gUpdateAvailableModules();
		}

		public void gUpdateSelectedNodeDetail()
		{
			mUpdateDetailOfSelectedNode();
		}

		public void gBindDeviceToTopologyTree(Device oDevice)
		{
			mDoOnDeviceAdded(oDevice);
		}

		public void gRemoveDeviceFromMainTree(Device oDevice)
		{
			TreeViewUtils.gRemoveDeviceWithParts(moGetRootLogicalNode(), oDevice);
		}

		public bool gbActivateMode(string sSystem, string sMode)
		{
			return sSystem == Globals.poDeviceHandler.psSystem && Globals.poDeviceHandler.gbActivateMode(sMode, true);
		}

		/// <summary>
		/// The handler's connect and disconnect actions are the toolbar's and the Tools menu's.
		/// </summary>
		public void gSetHandlerActionEnabled(string sSystem, string sAction, bool bEnabled)
		{
			if (sAction == CZWaveCommonHandler.csActConnect)
				mSwitchConnectedStatus(!bEnabled, null);
			else if (sAction == CZWaveCommonHandler.csActDisconnect)
				mSwitchConnectedStatus(bEnabled, null);
		}

		public StatusBarPanel goCreateStatusBarPanel(int iWidth)
		{
			StatusBarPanel oPanel = new StatusBarPanel();
			oPanel.Width = iWidth;
			sbMain.Panels.Add(oPanel);
			return oPanel;
		}

		public void gAddNavigatorDragDrop(DragEventHandler pDragOver, DragEventHandler pDragDrop)
		{
			lvNavigator.AllowDrop = true;
			lvNavigator.DragOver += pDragOver;
			lvNavigator.DragDrop += pDragDrop;
		}

		public void gLog(string sText, EnumLogType eType)
		{
			fofrmDetailGlobalLog.gAppendText(sText, eType == EnumLogType.lgtError ? CDeviceHandler.HandlerInfoType.hitError : CDeviceHandler.HandlerInfoType.hitInfo);
		}

		public void gIdle()
		{
			Application.DoEvents();
		}

		public DeviceList poDeletedDevices { get { return foDeletedDevices; } }
		public Control poControl { get { return pnlContainers; } }
		public TreeView poTopologyTree { get { return treeData; } }
		public bool pbTopologyVisible { get { return pnlTree.Visible; } set { pnlTree.Visible = value; splTreeTabControl.Visible = value; } }
		public bool pbShowDeviceTooltip { get { return Globals.poOptions.pbShowDeviceTooltip; } }
		public bool pbIsAdmin { get { return UserInformation.pbAdmin; } }
		public bool pbAdvancedOptions { get { return Globals.poOptions.pbAdvancedOption; } }
		public Topology poTopology { get { return Globals.poTopology; } }
		public CDeviceHandler poDeviceHandler { get { return Globals.poDeviceHandler; } }
		public DeviceList poDevices { get { return Globals.poDevices; } }
		public LinkControler poLinkControler { get { return Globals.poLinkControler; } }
		public IWwwServer poWwwServer { get { return foWwwServer; } set { foWwwServer = value; } }
		public string psProjectName { get { return Globals.poProject.psName; } }
		public string psProjectFileName { get { return Path.GetFileNameWithoutExtension(Globals.poProject.psFileName); } }
		public string psBrand { get { return Globals.psBrand; } }
		public bool pbProjectDemoMode { get { return Globals.poProject.pbDemoProject; } }
		public bool pbCreateParamLog { get { return Globals.poOptions.pbCreateParamLog; } }
		public bool pbAutoRediscovery { get { return Globals.poOptions.pbAutoRediscovery; } }
		public bool pbDrawTransparent { get { return DiagramOptions.pbGrayedDeviceAsTransparent; } }
		public int piDrawTransparency { get { return DiagramOptions.piGreydDeviceTransparency; } }
		public int piPartWrapText { get { return Globals.poOptions.piPartWrapTextPixels; } }
		public eDrawText peDrawText { get { return DiagramOptions.peDrawText; } }
		public bool pbDemoModeBoot { get { return Globals.poOptions.pbDemoModeBoot; } }
		public Briritor.Data.CInstaller poInstaller { get { return Globals.poProject.poInstaller; } }
		public IWin32Window poDialogOwner { get { return foDialogOwner; } set { foDialogOwner = value; } }
		public RightManager poRightManager { get { return Globals.poRightManager; } }
		public Desktop poActiveDesktop { get { return Globals.goDesktops.poActive; } }
		public bool pbDisplayFunctionsInPartEdt { get { return Globals.poOptions.pbDisplayFunctionsInPartEdt; } }
		#endregion
	}
}
