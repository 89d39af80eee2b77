/*
 * Shows a devices list above a tabbed area that holds a parts list and an embedded web browser for
 * a device's information page, all within one form. Changing the device selection restarts a short
 * timer. When the timer fires, it fills the parts list from the selected devices and points the
 * browser at the first device's HTML file. Column widths, view modes and the splitter height are
 * read from the active desktop settings at construction and written back when the form closes or
 * the splitter moves. Both context menus are built in code, and each time the devices menu opens
 * it gets extra items from the clicked device's own menu entries. The form also acts as the
 * browser's UI handler through IDocHostUIHandler, which suppresses the browser's own context menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Briritor.Common;
using Briritor.Data;

using Quabemex;
using Devices;


namespace ExConfig

{
   /// <summary>
   /// Summary description for FrmViews.
   /// </summary>

   public class frmDeviceViews : System.Windows.Forms.Form, IDocHostUIHandler, ITest
   {
      /// <summary>
      /// Section and key names under which the devices list stores its column widths and view mode
      /// in the desktop settings. The view mode key holds the View enum name as text, and every
      /// other key holds a width in pixels.
      /// </summary>
      const string csSectionLvwDevices = "lvwdevices";
		const string csKeyLvwDeviceNameWidth = "namewidth";
		const string csKeyLvwDeviceTypeWidth = "typewidth";
		const string csKeyLvwDeviceSecurityWidth = "securitywidth";
		const string csKeyLvwDeviceLocationWidth = "locationwidth";
		const string csKeyLvwDeviceAddressWidth = "addresswidth";
		const string csKeyLvwDeviceScanOrder = "scanorderwidth";
		const string csKeyLvwDevicePower = "powerwidth";
		const string csKeyLvwDeviceLinkChanged = "linkchangedwidth";
		const string csKeyLvwDeviceProgramOrder = "programorderwidth";
		const string csKeyLvwDeviceViewMode = "viewmode";

		/// <summary>
		/// Keys for the parts list. They live in their own section, so names such as "typewidth"
		/// and "viewmode" can repeat those of the devices section without clashing.
		/// </summary>
		const string csSectionLvwDeviceParts = "lvwdeviceparts";
		const string csKeyLvwDevicePartsPart = "partwidth";
		const string csKeyLvwDevicePartsDevice = "devicewidth";
		const string csKeyLvwDevicePartsType = "typewidth";
		const string csKeyLvwDevicePartsKind = "kindwidth";
		const string csKeyLvwDevicePartsLocation = "locationwidth";
		const string csKeyLvwDevicePartsLinked = "linkedwidth";
		const string csKeyLvwDevicePartsFixed = "fixedwidth";
		const string csKeyLvwDevicePartsViewMode = "viewmode";

		/// <summary>
		/// The layout section holds the devices panel height that mSaveLayout writes. The public
		/// keys can be read from outside this class under the same section.
		/// </summary>
		public const string csSectionDeviceViewLayout = "deviceviewlayout";
		const string csKeyPanelDevicesHeight = "paneldevicesheight";
		public const string csKeyFormHeight = "formheight";
		public const string csKeyFormHeightLinkMode = "formheightlinkmode";
		public const string csKeySelectedTab = "selectedtab";

		/// <summary>
		/// Page loaded when there is no file to show or the requested file does not exist.
		/// </summary>
		const string csWebBlank = "about:blank";

		/// <summary>
		/// Devices panel height restored by gResetLayout. It equals the height the designer gives
		/// pnlDevices.
		/// </summary>
		const int ciDefaultDevicesHeight = 128;

		/// <summary>
		/// Device column widths restored by gResetLayout. Where the designer sets a width, these
		/// values match it. The designer sets no width for Changed and Program Order, which leaves
		/// them at the ColumnHeader default of 60, the same value used here.
		/// </summary>
		const int ciDefaultColDeviceNameWidth = 117;
		const int ciDefaultColDeviceTypeWidth = 111;
		const int ciDefaultColSecurityWidth = 100;
		const int ciDefaultColDeviceLocationWidth = 96;
		const int ciDefaultColPartsWidth = 97;
		const int ciDefaultColAddressWidth = 62;
		const int ciDefaultColScanOrderWidth = 128;
		const int ciDefaultColPowerWidth = 86;
		const int ciDefaultColLinkChangedWidth = 60;
		const int ciDefaultColProgramOrderWidth = 60;

		/// <summary>
		/// Part column widths restored by gResetLayout. They match the designer widths of the Part,
		/// Device, Type, Kind, Location and Linked columns.
		/// </summary>
		const int ciDefaultColDevicePartsPart = 123;
		const int ciDefaultColDevicePartsDevice = 99;
		const int ciDefaultColDevicePartsType = 112;
		const int ciDefaultColDevicePartsKind = 98;
		const int ciDefaultColDevicePartsLocation = 125;
		const int ciDefaultColDevicePartsLinked = 90;
		const int ciDefaultColDevicePartsFixed = 90;

      #region static functions
      /// <summary>
      /// Function is used to build a menu of passed MenuEntry collection.
      /// </summary>
      /// <param name="oParentItems">Item to which the menu is going to be add</param>
      /// <param name="oDeviceMenuItemList">Menu entry collection</param>
      /// <param name="oDev">Device with menu entry collection</param>
      /// <param name="OnClick">Click function of menu</param>
      public static void gBuildMenu(Menu.MenuItemCollection oParentItems,
                                    ArrayList oDeviceMenuItemList,
                                    Device oDev,
                                    System.EventHandler OnClick)
      {
         // Walks the entry list recursively, turning each DeviceMenuItem into an IconMenuItem
         // whose Tag is that entry, so a click handler can get back to it. Separator entries
         // become "-" items and are not linked to the device and have no click handler.
         foreach (DeviceMenuItem oMenu in oDeviceMenuItemList)
         {
            Quabemex.Components.IconMenuItem oItem;

            if (oMenu.bSeparator)
            {
               oItem = new Quabemex.Components.IconMenuItem("-", null);
               oItem.Tag = oMenu;
               oParentItems.Add(oItem);
            }
            else
            {
               // The handler is wrapped in a new delegate that invokes OnClick, so the clicked
               // IconMenuItem arrives as the sender.
               oItem = new Quabemex.Components.IconMenuItem(
                                                            oMenu.sName,
                                                            new System.EventHandler(OnClick.Invoke),
                                                            oMenu.oIcon);
               // The entry object itself is written here. If several devices share the same entry
               // list, building the menu for one device rebinds those entries to it.
               // mDeviceMenuExtension_Click reads oTag to find the device to act on.
               oMenu.oTag = oDev;
               oItem.Tag = oMenu;
               oParentItems.Add(oItem);

               // Sub-entries are built into the new item's own collection, so any depth of nesting
               // is reproduced with the same device and handler.
               if (oMenu.oSubItems != null) gBuildMenu(oItem.MenuItems,
                                                       oMenu.oSubItems,
                                                       oDev,
                                                       OnClick);
            }
         }
      }
      #endregion
		
      #region Variables
      #region Private
      
      /// <summary>
      /// Topology tree of the main form, set by gPassMainForm and set back to null on close. The
      /// popup, properties, remove and location handlers all use it, so gPassMainForm must run
      /// before those menus are used.
      /// </summary>
      TreeView foMainTopologyTree;

   		/// <summary>
   		/// Main form reference. mLocalize checks it for null before reading its link view mode.
   		/// </summary>
   		frmMain foMainForm;
		
		/// <summary>
		/// Backing fields for the two height properties. This class only stores them.
		/// </summary>
		int fiHeightInDeviceMode;
		int fiHeightInLinkMode;
		
		/// <summary>
		/// Message and cell texts. mLocalize replaces fsMsgDeleteSelectedFBlock, fsLinked and
		/// fsFixedYes with localized text, using the current value as fallback.
		/// fsMsgNotDeviceContainer keeps this English text.
		/// </summary>
		string fsMsgNotDeviceContainer = "Selected node is not device container!";
		string fsMsgDeleteSelectedFBlock = "Delete selected Modules and their links?";
		string fsLinked = "linked";
		string fsFixedYes = "fixed";
		
		/// <summary>
      /// List of DeviceParts for views
      /// </summary>
      DevicePartList foDevicePartList = null;
      
      /// <summary>
      /// fsHtmlCache holds the file name most recently requested for the info page, even while the
      /// info tab is hidden. fsDisplayedHtml holds the name last passed to the browser. When the
      /// two match, mDisplayHtmlFromCache skips navigating again.
      /// </summary>
      string fsHtmlCache = null;
      string fsDisplayedHtml = null;
      #endregion

      #region Private - on purpose Controls.
      /// <summary>
      /// Splitter between the devices panel and the tab area. Moving it or double-clicking it saves
      /// the panel height.
      /// </summary>
      public Splitter splDeviceDevicePart;

      ColumnHeader colPart;
      ColumnHeader colAddress;
      ColumnHeader colScanOrder;
      ColumnHeader colKind;
      ColumnHeader colLinked;
      ColumnHeader colPower;
      ColumnHeader colLinkChanged;
      ColumnHeader colProgramOrder;

      /// <summary>
      /// Delay timer for refreshing the parts list. It runs at the designer default interval and
      /// switches itself off on each tick, so it acts as a single shot that is restarted on every
      /// selection change.
      /// </summary>
      System.Windows.Forms.Timer tmrDisplayParts;

      /// <summary>
      /// tbcPages holds the parts tab and the device info tab. The info tab hosts pnlBrowser.
      /// </summary>
      TabPage tabDeviceParts;
      public TabControl tbcPages;
      TabPage tabDeviceInfo;

      /// <summary>
      /// Host panel for the browser control. The browser is created and docked into it only the
      /// first time a page is displayed.
      /// </summary>
      Panel pnlBrowser;

      ColumnHeader colSecurity;

      private ColumnHeader colFixed;

      /// <summary>
      /// Enclosing control for displayed device infos.
      /// </summary>
      AxSHDocVw.AxWebBrowser WebBrowser;

      /// <summary>
      /// Parts list. gDockToTabControl and gUndockFromTabControl move it between tabDeviceParts and
      /// pnlPartAndChecks.
      /// </summary>
      public ListView lvwDeviceParts;

      public Panel pnlContainer;
      #endregion

      #region Public - on purpos Controls
      private System.Windows.Forms.ColumnHeader colType;
      private System.Windows.Forms.ColumnHeader colLocation;

      private System.ComponentModel.IContainer components;

      private System.Windows.Forms.Panel pnlDevicesHeader;
      private System.Windows.Forms.Label lblDevices;

      public System.Windows.Forms.Panel pnlDevices;
      public System.Windows.Forms.Panel pnlPartAndChecks;
      private System.Windows.Forms.ColumnHeader colDevice;
      private System.Windows.Forms.ContextMenu popDeviceParts;
      private System.Windows.Forms.ColumnHeader colDeviceName;
      private System.Windows.Forms.ColumnHeader colDeviceType;
      private System.Windows.Forms.ColumnHeader colDeviceLocation;

      /// <summary>
      /// Devices list. Each item's Tag holds a Device, and the timer, popup, drag and property
      /// handlers read it from there.
      /// </summary>
      public ListView lvwDevices;

      public System.Windows.Forms.ToolTip tlpDevices;
      public System.Windows.Forms.ToolTip tlpDeviceParts;

      #region Menu items
      /// <summary>
      /// Items of the devices context menu. They are created in mBuildMenu and have no Tag.
      /// mAddCustomDeviceMenu depends on that to tell them apart from the per-device items it adds.
      /// </summary>
      Quabemex.Components.IconMenuItem miDeviceProperties;
      Quabemex.Components.IconMenuItem miDeviceView;
      Quabemex.Components.IconMenuItem miDeviceIconsMode;
      Quabemex.Components.IconMenuItem miDeviceDetailMode;
      Quabemex.Components.IconMenuItem miDeviceSorting;
      Quabemex.Components.IconMenuItem miDeviceSearching;
      Quabemex.Components.IconMenuItem miDeviceSearch;
      Quabemex.Components.IconMenuItem miDeviceSearchNext;
      Quabemex.Components.IconMenuItem miDeviceSearchPrevious;
      Quabemex.Components.IconMenuItem miSelectDeviceAll;
      Quabemex.Components.IconMenuItem miDeselectDeviceAll;
      Quabemex.Components.IconMenuItem miReverseDeviceSelection;
      Quabemex.Components.IconMenuItem miDeviceSetOrder;
      Quabemex.Components.IconMenuItem miDeviceProgramSelected;
      Quabemex.Components.IconMenuItem miDeviceRediscoverySelected;


      Quabemex.Components.IconMenuItem miSelectPartAll;
      Quabemex.Components.IconMenuItem miDeselectPartAll;
      Quabemex.Components.IconMenuItem miReversePartSelection;
      #endregion

      private System.Windows.Forms.ContextMenu popDevices;
      #endregion

      #region Menu items
      /// <summary>
      /// Items of the parts context menu, created and assembled in mBuildMenu.
      /// </summary>
      Quabemex.Components.IconMenuItem miPartsIconsMode;
      Quabemex.Components.IconMenuItem miPartsDetailMode;
      Quabemex.Components.IconMenuItem miPartsProperties;
      Quabemex.Components.IconMenuItem miPartsView;
      Quabemex.Components.IconMenuItem miPartsSorting;
      Quabemex.Components.IconMenuItem miPartsLocation;
      Quabemex.Components.IconMenuItem miPartsLocationSelect;
      Quabemex.Components.IconMenuItem miPartsLocationPosition;
      Quabemex.Components.IconMenuItem miPartsSearching;
      Quabemex.Components.IconMenuItem miPartsSearch;
      Quabemex.Components.IconMenuItem miPartsSearchNext;
      Quabemex.Components.IconMenuItem miPartsSearchPrevious;
      Quabemex.Components.IconMenuItem miModuleRemove;
      Quabemex.Components.IconMenuItem miPartsFixedToggle;
      #endregion

      #endregion

      #region Properties
      /// <summary>
      /// Tree Device independend
      /// </summary>
      public TreeView poMainTreeView
      {
         // Returns the tree passed in through gPassMainForm, or null before that call and after
         // the form has closed.
         get{ return foMainTopologyTree; }
      }

		/// <summary>
		/// Height kept for device mode. This class only stores it.
		/// </summary>
		public int piHeightInDeviceMode
		{
			get {return fiHeightInDeviceMode; }
			set {fiHeightInDeviceMode = value;}
		}

		/// <summary>
		/// Height kept for link mode. This class only stores it.
		/// </summary>
		public int piHeightInLinkMode
		{
			get {return fiHeightInLinkMode; }
			set {fiHeightInLinkMode = value;}
		}
      #endregion

      #region interface
      /// <summary>
      /// Set reference among both Form.
      /// </summary> 
		public void gPassMainForm(frmMain oFrm)
		{
         // Both references are cleared again by mDeinitializeContainer when the form closes.
         foMainTopologyTree = oFrm.treeData;
			foMainForm = oFrm;
		}
      #endregion

      #region Form
      /// <summary>
      /// InitializeComponent must run first, because mInitializeContainer uses the designer-created
      /// lists, columns, context menus and tab control.
      /// </summary>
      public frmDeviceViews()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         // Sets up sorters, image lists, menus, the saved layout, localization and tooltips.
         mInitializeContainer();
 
      }
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         // Only components is disposed here. The timer was created inside that container, so it is
         // released with it.
         if( disposing )
         {
            if(components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region implementation of Methods
      private void miSelectPartsAll_Click(object sender, System.EventArgs e)
      {
         // Selects every part row. Passing false to the same helper deselects every row.
         Methods.gSelectedChange(lvwDeviceParts, true);
      }

      private void miDeselectPartsAll_Click(object sender, System.EventArgs e)
      {
         Methods.gSelectedChange(lvwDeviceParts, false);
      }

      private void miReversePartsSelection_Click(object sender, System.EventArgs e)
      {
         Methods.gSelectedReverse(lvwDeviceParts);
      }

      private void miSelectDeviceAll_Click(object sender, System.EventArgs e)
      {
         Methods.gSelectedChange(lvwDevices, true);
      }

      #region implementation in User control 
      /// <summary>
      /// Shows the tab control and puts the parts list back into the parts tab, filling it.
      /// Removing a control that is not a child of pnlPartAndChecks changes nothing, so this is
      /// harmless when the list is already in the tab.
      /// </summary>
      public void gDockToTabControl()
      {
         tbcPages.Visible = true;
         
         pnlPartAndChecks.Controls.Remove(lvwDeviceParts);
         tabDeviceParts.Controls.Add(lvwDeviceParts);
         lvwDeviceParts.Dock = DockStyle.Fill;
      }

      /// <summary>
      /// Hides the tab control and places the parts list directly in pnlPartAndChecks. While
      /// tbcPages is hidden, switching tabs does not load any info page, because
      /// tbcPages_SelectedIndexChanged requires it to be visible.
      /// </summary>
      public void gUndockFromTabControl()
      {
         tbcPages.Visible = false;
         
         pnlPartAndChecks.Controls.Add(lvwDeviceParts);
         tabDeviceParts.Controls.Remove(lvwDeviceParts);
         lvwDeviceParts.Dock = DockStyle.Fill;
      }
      #endregion

      private void miDeselectDeviceAll_Click(object sender, System.EventArgs e)
      {
         Methods.gSelectedChange(lvwDevices, false);
      }

      private void miReverseDeviceSelection_Click(object sender, System.EventArgs e)
      {
         Methods.gSelectedReverse(lvwDevices);
      }
      #endregion

      #region Initialisation
      private void mInitializeContainer()
      {
         // Both lists need a CColumnSorter, because the ColumnClick handlers cast
         // ListViewItemSorter to that type and read its column list.
         lvwDeviceParts.ListViewItemSorter = new CColumnSorter();
         lvwDevices.ListViewItemSorter = new CColumnSorter();

         // The parts list uses the general large icon list, while the devices list uses the
         // device-specific one. Both share the same small icon list, so an item's ImageIndex must
         // be chosen to match the current View.
         lvwDeviceParts.LargeImageList = IconManagers.oLarge.poImageList;
         lvwDeviceParts.SmallImageList = IconManagers.oSmall.poImageList;

         lvwDevices.LargeImageList = IconManagers.oDeviceLarge.poImageList;
         lvwDevices.SmallImageList = IconManagers.oSmall.poImageList;

         ListViewUt.gSetListViewSubIconMode(lvwDeviceParts);
         ListViewUt.gSetListViewSubIconMode(lvwDevices);

         // Menus must exist before mLoadDesktop, which sets the Checked state of the view-mode
         // items built here.
         mBuildMenu();

         // Restores widths, view modes and panel height from the active desktop.
         mLoadDesktop();

         // Registers mLocalize with the localizer. mLocalize works even before gPassMainForm,
         // because it falls back to gRefreshDeviceList when foMainForm is null.
         Localizer.gRegister(
                             new Briritor.Data.Localizer.EventLocalizerMethod(
                                                    mLocalize),
                                                    LocalizePriority.lpDependOnIndependent);

         // Creates the tooltips used by mSetTooltip. The double-click and Enter-key handlers clear
         // them before opening an editor.
         tlpDevices = new ToolTip();
         tlpDeviceParts = new ToolTip();

         // Starts on the parts tab, so no page is loaded until the info tab is chosen.
         tbcPages.SelectedIndex = 0;
      }

      /// <summary>
      /// Runs from the Closed event. The layout is saved first, and then the main form and tree
      /// references are dropped.
      /// </summary>
      private void mDeinitializeContainer()
      {
         mSaveDesktop();
         
         foMainForm = null;
         foMainTopologyTree = null;
      }
      #endregion

      #region implementation of Methods
      /// <summary>
      /// Function fill list view with passed device list.
      /// </summary>
      public void gDisplayDeviceFromList(ListView oView, DeviceList oList)
      {
         // Collects the devices currently selected in the view, skipping rows whose Tag is not a
         // Device, so the refill can pass them on and restore the selection.
         DeviceList oSelectedDevices = new DeviceList(false);

         foreach (ListViewItem oLVI in oView.Items)
         {
            if (!oLVI.Selected)
            {
               continue;
            }

            if (!(oLVI.Tag is Device))
            {
               continue;
            }

            oSelectedDevices.giAddDevice(oLVI.Tag as Device);
         }

         // The view is refilled from oList by Methods.gFillDeviceListView, with the previously
         // selected devices handed over. The remaining flags are passed as they stand.
         Methods.gFillDeviceListView(oView, oList, oSelectedDevices,
                                     true, null, false, false);
      }

      #region Display HTML

      /// <summary>
      /// Runs each time the browser finishes loading a document, including about:blank. It
      /// registers this form as the document's UI handler, so the IDocHostUIHandler members below
      /// apply to every page shown.
      /// </summary>
      private void WebBrowser_DocumentComplete(object sender,
              AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
      {
         object objDoc = null;

         objDoc = WebBrowser.Document;

         ICustomDoc iCustomDoc = objDoc as ICustomDoc;

         iCustomDoc.SetUIHandler(this);
      }

      /// <summary>
      /// Large icon view uses the device's large image index. Details view uses the small one.
      /// </summary>
      private int miDeviceIconIndex(Device oDev)
      {
         if (lvwDevices.View == View.LargeIcon) return oDev.piIconLargeIndex;
         else return oDev.piIconSmallIndex;
      }

      /// <summary>
      /// Same choice as miDeviceIconIndex, for parts and based on the parts list's View.
      /// </summary>
      private int miDevicePartIconIndex(DevicePart oPart)
      {
         if (lvwDeviceParts.View == View.LargeIcon) return oPart.piIconLargeIndex;
         else return oPart.piIconSmallIndex;
      }


      /// <summary>
      /// Reassigns every row's image after a view change, because the index into the large list and
      /// the index into the small list differ. Every Tag is cast to DevicePart, so only part rows
      /// may be in this list.
      /// </summary>
      private void mUpdatePartIcons()
      {
         for (int i = 0; i < lvwDeviceParts.Items.Count; i++)
         {
            DevicePart oPart = (DevicePart)lvwDeviceParts.Items[i].Tag;
            lvwDeviceParts.Items[i].ImageIndex = miDevicePartIconIndex(oPart);
         }
      }

      /// <summary>
      /// Same as mUpdatePartIcons for the devices list. Every Tag must be a Device.
      /// </summary>
      private void mUpdateDeviceIcons()
      {
         for (int i = 0; i < lvwDevices.Items.Count; i++)
         {
            Device oDev = (Device)lvwDevices.Items[i].Tag;
            lvwDevices.Items[i].ImageIndex = miDeviceIconIndex(oDev);
         }
      }

      /// <summary>
      /// Builds one row whose sub-items follow the designer's column order: Part, Linked, Fixed,
      /// Kind, Device, Location, Type. The Device column shows the owner's psName and the Type
      /// column shows the owner's psDeviceName. Reordering the columns requires reordering these
      /// Add calls.
      /// </summary>
      public ListViewItem goAddDevicePartToListView(ListView oView, DevicePart oPart)
      {
         ListViewItem oLVI = new ListViewItem();

         oLVI.Text = oPart.psName;
         oLVI.Tag = oPart;

         // The link state is asked once. It decides both the Linked text and the link icon added
         // below.
         bool bLinked = Globals.poLinkControler.gbPartIsLinked(oPart);

         if (bLinked) oLVI.SubItems.Add(fsLinked);
         else oLVI.SubItems.Add("");

         if (oPart.pbFixedView) oLVI.SubItems.Add(fsFixedYes);
         else oLVI.SubItems.Add("");

         oLVI.SubItems.Add(PartKind.gsKindToLocalizedText(oPart.peKind));
         oLVI.SubItems.Add(oPart.poOwner.psName);
         oLVI.SubItems.Add(oPart.psLogicalLocationText);
         oLVI.SubItems.Add(oPart.poOwner.psDeviceName);

         oLVI.ImageIndex = miDevicePartIconIndex(oPart);

         oView.Items.Add(oLVI);

         // Index 1 is the Linked column. The icon is set only after the row has been added to the
         // view.
         if (bLinked) Quabemex.ListViewUt.gSetSubItemImage(
                                          oLVI, 1,
                                          IconManagers.oSmall.iSmallLinkIconIndex);

         // The row is returned so display methods can select it and read its Index.
         return oLVI;
      }

      #region SaveDesktop
      /// <summary>
      /// Writes only the devices panel height. The caller opens and closes the desktop update
      /// around the write.
      /// </summary>
      private void mSaveLayout(Desktop oDesktop)
      {
         oDesktop.gWriteInteger(csSectionDeviceViewLayout,
                                   csKeyPanelDevicesHeight,
                                   this.pnlDevices.Height);

      }

      /// <summary>
      /// Writes every column width plus each list's View as its enum name, such as "Details" or
      /// "LargeIcon", which mSetListViewMode parses back on load.
      /// </summary>
      private void mSaveDesktop()
      {
         Desktop oDesktop = Globals.goDesktops.poActive;
         // The update bracket is closed in finally, so a failing write still ends the batch on the
         // active desktop.
         oDesktop.gBeginUpdate();

         try
         {
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceNameWidth, colDeviceName.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceTypeWidth, colDeviceType.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceSecurityWidth, colSecurity.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceLocationWidth, colDeviceLocation.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceAddressWidth, colAddress.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceScanOrder, colScanOrder.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDevicePower, colPower.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceLinkChanged, colLinkChanged.Width);
            oDesktop.gWriteInteger(csSectionLvwDevices, csKeyLvwDeviceProgramOrder, colProgramOrder.Width);
            oDesktop.gWriteString(csSectionLvwDevices, csKeyLvwDeviceViewMode, this.lvwDevices.View.ToString());

            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsPart, colPart.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsDevice, colDevice.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsType, colType.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsKind, colKind.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsLocation, colLocation.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsLinked, this.colLinked.Width);
            oDesktop.gWriteInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsFixed, this.colFixed.Width);
            oDesktop.gWriteString(csSectionLvwDeviceParts, csKeyLvwDevicePartsViewMode, this.lvwDeviceParts.View.ToString());

            // The panel height goes into the same batch as the widths.
            mSaveLayout(oDesktop);
         }
         finally
         {
            oDesktop.gEndUpdate();
         }
      }
      #endregion

      #region LoadDesktop
      /// <summary>
      /// Each read falls back to the width the column already has, which is its designer width at
      /// construction. A missing key therefore keeps the designer layout.
      /// </summary>
      private void mLoadDesktop()
      {
         Desktop oDesktop = Globals.goDesktops.poActive;

         colDeviceName.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceNameWidth, colDeviceName.Width);
         
         colDeviceType.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceTypeWidth, colDeviceType.Width);
         colSecurity.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceSecurityWidth, colSecurity.Width);
         colDeviceLocation.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceLocationWidth, colDeviceLocation.Width);
         colAddress.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceAddressWidth, colAddress.Width);
         colScanOrder.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceScanOrder, colScanOrder.Width);
         colPower.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDevicePower, colPower.Width);
         colLinkChanged.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceLinkChanged, colLinkChanged.Width);
         colProgramOrder.Width = oDesktop.giReadInteger(csSectionLvwDevices, csKeyLvwDeviceProgramOrder, colProgramOrder.Width);
         // A missing view mode reads as an empty string, which mSetListViewMode turns into
         // Details.
         mSetListViewMode(lvwDevices, oDesktop.gsReadString(csSectionLvwDevices, csKeyLvwDeviceViewMode, ""));

         colPart.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsPart, colPart.Width);
         colDevice.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsDevice, colDevice.Width);
         colType.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsType, colType.Width);
         colKind.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsKind, colKind.Width);
         colLocation.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsLocation, colLocation.Width);
         colLinked.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsLinked, colLinked.Width);
         colFixed.Width = oDesktop.giReadInteger(csSectionLvwDeviceParts, csKeyLvwDevicePartsFixed, colFixed.Width);
         mSetListViewMode(lvwDeviceParts, oDesktop.gsReadString(csSectionLvwDeviceParts, csKeyLvwDevicePartsViewMode, ""));

         // Reads back the panel height that mSaveLayout writes.
         pnlDevices.Height = oDesktop.giReadInteger(csSectionDeviceViewLayout, csKeyPanelDevicesHeight, pnlDevices.Height);

         // Rows already in the lists are given the image index that matches the restored views.
         mUpdateDeviceIcons();
         mUpdatePartIcons();

         // The check marks follow the restored views. In Details view only "Details" is checked,
         // and in LargeIcon view only "Icon View" is checked.
         miPartsDetailMode.Checked = (lvwDeviceParts.View == View.Details);
         miPartsIconsMode.Checked = (lvwDeviceParts.View == View.LargeIcon);

         miDeviceDetailMode.Checked = (lvwDevices.View == View.Details);
         miDeviceIconsMode.Checked = (lvwDevices.View == View.LargeIcon);
      }

      /// <summary>
      /// Only "Details" and "LargeIcon" are recognized, and matching is exact and case-sensitive.
      /// Any other text, including "", "List" or "SmallIcon", gives Details.
      /// </summary>
      private void mSetListViewMode(ListView oListView, string sMode)
      {
         switch (sMode)
         {
            case ("Details"):
               oListView.View = View.Details;
               break;
            case ("LargeIcon"):
               oListView.View = View.LargeIcon;
               break;
            default:
               oListView.View = View.Details;
               break;
         }
      }

      /// <summary>
      /// Restores the default column widths, view modes and panel height.
      /// </summary>
      public void gResetLayout()
      {
         // Sets device widths from the default constants and switches the devices list to Details.
         colDeviceName.Width = ciDefaultColDeviceNameWidth;
         colDeviceType.Width = ciDefaultColDeviceTypeWidth;
         colSecurity.Width = ciDefaultColSecurityWidth;
         colDeviceLocation.Width = ciDefaultColDeviceLocationWidth;
         colAddress.Width = ciDefaultColAddressWidth;
         colScanOrder.Width = ciDefaultColScanOrderWidth;
         colPower.Width = ciDefaultColPowerWidth;
         colLinkChanged.Width = ciDefaultColLinkChangedWidth;
         colProgramOrder.Width = ciDefaultColProgramOrderWidth;
         lvwDevices.View = View.Details;

         // Sets part widths from the default constants and switches the parts list to Details.
         colPart.Width = ciDefaultColDevicePartsPart;
         colDevice.Width = ciDefaultColDevicePartsDevice;
         colType.Width = ciDefaultColDevicePartsType;
         colKind.Width = ciDefaultColDevicePartsKind;
         colLocation.Width = ciDefaultColDevicePartsLocation;
         colLinked.Width = ciDefaultColDevicePartsLinked;
         colFixed.Width = ciDefaultColDevicePartsFixed;
         lvwDeviceParts.View = View.Details;

         // The splitter follows the panel because the panel is docked to the top.
         pnlDevices.Height = ciDefaultDevicesHeight;

         // Changing back to the parts tab raises tbcPages_SelectedIndexChanged, which loads
         // nothing because the info tab is no longer selected.
         tbcPages.SelectedIndex = 0;

         // Both lists are in Details view here, so only the Details items end up checked.
         miPartsDetailMode.Checked = (lvwDeviceParts.View == View.Details);
         miPartsIconsMode.Checked = (lvwDeviceParts.View == View.LargeIcon);

         miDeviceDetailMode.Checked = (lvwDevices.View == View.Details);
         miDeviceIconsMode.Checked = (lvwDevices.View == View.LargeIcon);
      }
      #endregion
      #endregion
      #endregion

      #region Menus
      /// <summary>
      /// Creates every static menu item first and then assembles both context menus. The order of
      /// the Add calls is the order shown. The English captions are replaced by mLocalize.
      /// </summary>
      private void mBuildMenu()
      {
         #region Creation
         
         #region Parts
         // The parts and devices menus each have their own Sort, Search, Select All and view items
         // with the same captions and shortcuts. Each set lives in a different context menu and is
         // wired to that menu's list.
         miPartsSorting = new Quabemex.Components.IconMenuItem(
                                 "Sort...", new System.EventHandler(miPartsSort_Click),
                                 Globals.poIcons.poIconSort
                                 );

         miPartsView = new Quabemex.Components.IconMenuItem("View", null);

         miPartsIconsMode = new Quabemex.Components.IconMenuItem("Icon View",
                              new System.EventHandler(miPartsIconsMode_Click));

         miPartsDetailMode = new Quabemex.Components.IconMenuItem("Details",
                              new System.EventHandler(miPartsDetailsMode_Click));

         miPartsProperties = new Quabemex.Components.IconMenuItem("Properties",
                                       new System.EventHandler(miPartsProperties_Click),
                                       Globals.poIcons.poIconProperties
                                       );

			// The default item is the one the double-click and Enter handlers also open.
			miPartsProperties.DefaultItem = true;

         // Shown only when a selected part is a module. popDeviceParts_Popup decides its
         // visibility.
         miModuleRemove = new Quabemex.Components.IconMenuItem("Remove Module",
                              new System.EventHandler(miFBlockRemove_Click),
                              Globals.poIcons.poIconDelete
                              );

         miPartsLocation = new Quabemex.Components.IconMenuItem("Location", null);

         miPartsLocationSelect = new Quabemex.Components.IconMenuItem("Selected Logical View",
                                    new System.EventHandler(miPartsSelected_Click)
                                    );

         miPartsLocationPosition = new Quabemex.Components.IconMenuItem("Position...",
                                    new System.EventHandler(miPartsPosition_Click)
                                    );

         // Parent of the Search, Search next and Search previous items. It also carries the search
         // handler itself.
         miPartsSearching = new Quabemex.Components.IconMenuItem("Search",
                              new System.EventHandler(miPartsSearching_Click),
                                    Globals.poIcons.poIconFind);

         miPartsSearch = new Quabemex.Components.IconMenuItem("Search...",
                              new System.EventHandler(miPartsSearching_Click),
                                    Globals.poIcons.poIconFind, null,
                                    Shortcut.CtrlF);
         miPartsSearchNext = new Quabemex.Components.IconMenuItem("Search next",
                                    new System.EventHandler(miPartsSearchingNext_Click),
                                    Globals.poIcons.poIconFindNext, null,
                                    Shortcut.F3);

         miPartsSearchPrevious = new Quabemex.Components.IconMenuItem("Search previous",
                                          new System.EventHandler(miPartsSearchingPrevious_Click),
                                          Globals.poIcons.poIconFindPrev, null,
                                          Shortcut.ShiftF3);

         miSelectPartAll = new Quabemex.Components.IconMenuItem("Select All",
                                    new System.EventHandler(miSelectPartsAll_Click),
                                    null, null, Shortcut.CtrlA);

         miDeselectPartAll = new Quabemex.Components.IconMenuItem("Deselect All",
                                    new System.EventHandler(miDeselectPartsAll_Click),
                                    null, null);

         miReversePartSelection = new Quabemex.Components.IconMenuItem("Reverse Selection",
                                    new System.EventHandler(miReversePartsSelection_Click),
                                    null, null);
         #endregion

         #region Devices
         miSelectDeviceAll = new Quabemex.Components.IconMenuItem("Select All",
                                    new System.EventHandler(miSelectDeviceAll_Click),
                                    null, null, Shortcut.CtrlA);

         miDeselectDeviceAll = new Quabemex.Components.IconMenuItem("Deselect All",
                                    new System.EventHandler(miDeselectDeviceAll_Click),
                                    null, null);

         miReverseDeviceSelection = new Quabemex.Components.IconMenuItem("Reverse Selection",
                                    new System.EventHandler(miReverseDeviceSelection_Click),
                                    null, null);

         miDeviceSorting = new Quabemex.Components.IconMenuItem(
                              "Sort...", new System.EventHandler(miDeviceSort_Click),
                              Globals.poIcons.poIconSort
                              );

         miDeviceDetailMode = new Quabemex.Components.IconMenuItem(
                                              "Details",
                                              new System.EventHandler(miDeviceDetailMode_Click)
                                                               );

         miDeviceIconsMode = new Quabemex.Components.IconMenuItem(
                                              "Icon View",
                                              new System.EventHandler(miDeviceIconsMode_Click)
                                                                );
         miDeviceProperties = new Quabemex.Components.IconMenuItem(
                              "Properties", new System.EventHandler(miDeviceProperties_Click),
                              Globals.poIcons.poIconProperties);
			miDeviceProperties.DefaultItem = true;

         miDeviceView = new Quabemex.Components.IconMenuItem("View", null);

         miDeviceSearching = new Quabemex.Components.IconMenuItem(
                              "Search", new System.EventHandler(miDeviceSearching_Click),
                              Globals.poIcons.poIconFind
                                                               );

         miDeviceSearch = new Quabemex.Components.IconMenuItem("Search...",
                                    new System.EventHandler(miDeviceSearching_Click),
                                    Globals.poIcons.poIconFind, null,
                                    Shortcut.CtrlF);
         miDeviceSearchNext = new Quabemex.Components.IconMenuItem("Search next",
                                    new System.EventHandler(miDeviceSearchingNext_Click),
                                    Globals.poIcons.poIconFindNext, null,
                                    Shortcut.F3);

         miDeviceSearchPrevious = new Quabemex.Components.IconMenuItem("Search previous",
                                          new System.EventHandler(miDeviceSearchingPrevious_Click),
                                          Globals.poIcons.poIconFindPrev, null,
                                          Shortcut.ShiftF3);

         miDeviceSetOrder = new Quabemex.Components.IconMenuItem("Set Order...",
                              new System.EventHandler(miDeviceSetOrder_Click));

         miDeviceProgramSelected = new Quabemex.Components.IconMenuItem("Program selection",
                                    new System.EventHandler(miDeviceProgramSelected_Click),
                                    Globals.poIcons.poIconDeviceProgram);

         miDeviceRediscoverySelected = new Quabemex.Components.IconMenuItem("Rediscovery selection",
                                          new System.EventHandler(miDeviceRediscoverySelected_Click),
                                          Globals.poIcons.poIconRediscovery);

			// Toggles the fixed-view flag of a single selected part.
			miPartsFixedToggle = new Quabemex.Components.IconMenuItem("Toggle fixed",
				new System.EventHandler(this.miPartsFixedToggle_Click));
         #endregion
         #endregion

         #region Construction

         #region Devices search
         // Builds the search submenu for devices.
         miDeviceSearching.MenuItems.Add(miDeviceSearch);
         miDeviceSearching.MenuItems.Add(miDeviceSearchNext);
         miDeviceSearching.MenuItems.Add(miDeviceSearchPrevious);
         #endregion

         #region Parts
         miPartsSearching.MenuItems.Add(miPartsSearch);
         miPartsSearching.MenuItems.Add(miPartsSearchNext);
         miPartsSearching.MenuItems.Add(miPartsSearchPrevious);

         // View submenu for the parts list, with Icon View followed by Details.
         miPartsView.MenuItems.Add(miPartsIconsMode);
         miPartsView.MenuItems.Add(miPartsDetailMode);

         // Properties comes first in the parts menu.
         popDeviceParts.MenuItems.Add(miPartsProperties);
         popDeviceParts.MenuItems.Add(miModuleRemove);

         popDeviceParts.MenuItems.Add(miPartsLocation);
         miPartsLocation.MenuItems.Add(miPartsLocationSelect);
         miPartsLocation.MenuItems.Add(miPartsLocationPosition);

         // Separators created here have a null Tag, like every static item, so
         // mAddCustomDeviceMenu leaves them in place.
         popDeviceParts.MenuItems.Add(
                        new Quabemex.Components.IconMenuItem("-",null));
        
         popDeviceParts.MenuItems.Add(miSelectPartAll);
         popDeviceParts.MenuItems.Add(miDeselectPartAll);

         popDeviceParts.MenuItems.Add(miReversePartSelection);

         popDeviceParts.MenuItems.Add(new Quabemex.Components.IconMenuItem("-",null));

			popDeviceParts.MenuItems.Add(miPartsFixedToggle);

			popDeviceParts.MenuItems.Add(new Quabemex.Components.IconMenuItem("-",null));

         popDeviceParts.MenuItems.Add(miPartsView);
         popDeviceParts.MenuItems.Add(miPartsSorting);
         popDeviceParts.MenuItems.Add(miPartsSearching);
         #endregion

         #region Devices
         
         // View submenu for the devices list.
         miDeviceView.MenuItems.Add(miDeviceIconsMode);
         miDeviceView.MenuItems.Add(miDeviceDetailMode);

         popDevices.MenuItems.Add(miDeviceProperties);

         // Static separator with a null Tag, so mAddCustomDeviceMenu keeps it.
         popDevices.MenuItems.Add(
                           new Quabemex.Components.IconMenuItem("-",null));

         popDevices.MenuItems.Add(miSelectDeviceAll);
         popDevices.MenuItems.Add(miDeselectDeviceAll);

         popDevices.MenuItems.Add(miReverseDeviceSelection);

         popDevices.MenuItems.Add(new Quabemex.Components.IconMenuItem("-",null));

         popDevices.MenuItems.Add(miDeviceView);
         popDevices.MenuItems.Add(miDeviceSorting);
         popDevices.MenuItems.Add(miDeviceSearching);

         popDevices.MenuItems.Add(new Quabemex.Components.IconMenuItem("-",null));

         // The device-specific items from mAddCustomDeviceMenu are added after these three, at the
         // end of the menu.
         popDevices.MenuItems.Add(miDeviceSetOrder);
         popDevices.MenuItems.Add(miDeviceProgramSelected);
         popDevices.MenuItems.Add(miDeviceRediscoverySelected);

         #endregion
         #endregion
      }

      /// <summary>
      /// With zero or one row selected, every row in the view is changed. With two or more
      /// selected, only the selected rows change. For example, with 5 rows and 1 selected, all 5
      /// are set.
      /// </summary>
      private void mDoMassFixed(ListView oView, bool bNewState, bool bToogle)
      {
         //Check if should change all parts actually selected
         bool bAllParts = false;

         if (oView.SelectedItems.Count <= 1)
         {
            bAllParts = true;
         }

         foreach (ListViewItem oListView in oView.Items)
         {
            if (!bAllParts && (oListView.Selected == false)) { continue; }

            DevicePart oPart = oListView.Tag as DevicePart;

            // In toggle mode each part's flag is flipped independently and bNewState is not used.
            if (bToogle) { oPart.pbFixedView = !oPart.pbFixedView; }
            else
            {
               oPart.pbFixedView = bNewState;
            }
         }

         // The link diagram and the parts list are redrawn so the new state shows in the Fixed
         // column, and then the project is marked changed.
         CApplication.poApp.gRefreshLinkDiagram();
			gRefreshParts();
			
         CApplication.poApp.gProjectChanged();
      }

		/// <summary>
		/// The popup enables this item only when exactly one part is selected. With more than one,
		/// the handler returns without changes. With none, the loop changes nothing, but the
		/// refresh and the changed mark still run.
		/// </summary>
		private void miPartsFixedToggle_Click(object sender, System.EventArgs e)
		{
			//Toggle only a single selected part
			if (lvwDeviceParts.SelectedItems.Count > 1) { return; }

			foreach (ListViewItem oListView in lvwDeviceParts.SelectedItems)
			{
				DevicePart oPart = oListView.Tag as DevicePart;

				oPart.pbFixedView = !oPart.pbFixedView;
			}

			CApplication.poApp.gRefreshLinkDiagram();
			gRefreshParts();
			
			CApplication.poApp.gProjectChanged();
		}

      /// <summary>
      /// Sets every affected part to fixed. The affected rows are chosen by mDoMassFixed.
      /// </summary>
      private void miPartsMassFixedAll_Click(object sender, System.EventArgs e)
      {
			mDoMassFixed(lvwDeviceParts, true, false);
      }

      /// <summary>
      /// Sets every affected part to not fixed.
      /// </summary>
      private void miPartsMassUnfixedAll_Click(object sender, System.EventArgs e)
      {
			mDoMassFixed(lvwDeviceParts, false, false);
      }

      /// <summary>
      /// Flips each affected part's flag. The false passed as state is ignored in toggle mode.
      /// </summary>
      private void miPartsMassInvertFixed_Click(object sender, System.EventArgs e)
      {
			mDoMassFixed(lvwDeviceParts, false, true);
      }

      /// <summary>
      /// Runs on every devices popup. It first removes whatever an earlier call added, and then
      /// adds the current device's own entries at the end of the menu.
      /// </summary>
      private void mAddCustomDeviceMenu(Device oDev)
      {
         // Walks backwards, so removing an item does not shift the indices still to be visited.
         for (int i = popDevices.MenuItems.Count - 1; i >= 0; i--)
         {
            if (! (popDevices.MenuItems[i] is Quabemex.Components.IconMenuItem)) { continue; }

            Quabemex.Components.IconMenuItem oMenuItem = popDevices.MenuItems[i] as Quabemex.Components.IconMenuItem;

            // Only items with a Tag are removed. These are the -1 separator and the
            // DeviceMenuItem-tagged items from gBuildMenu. Static items have a null Tag. Nested
            // entries leave with their top-level parent.
            if (oMenuItem.Tag == null) { continue; }

            popDevices.MenuItems.Remove(oMenuItem);
         }

         // Cleanup runs before these checks, so stale entries also disappear when no device or an
         // unknown device is clicked.
         if (oDev == null) return;
         if (oDev.pbUnknownDevice) return;

         if (oDev.poMenuDeviceItems != null)
         {
            // The separator is added only when there is at least one entry. It is tagged -1 so the
            // next call removes it.
            if (oDev.poMenuDeviceItems.Count > 0)
            {
               Quabemex.Components.IconMenuItem oItem;
               oItem = new Quabemex.Components.IconMenuItem("-", null);
               oItem.Tag = -1;
               popDevices.MenuItems.Add(oItem);
            }

            gBuildMenu(popDevices.MenuItems,
               oDev.poMenuDeviceItems,
               oDev,
               new System.EventHandler(mDeviceMenuExtension_Click));
         }
      }

      /// <summary>
      /// Function try to find New MenuItems based on specific Key.
      /// In case not find return null.
      /// </summary>
      /// <param name="miRoot">Collection to be analyze</param>
      /// <param name="sKey">Searching Key</param>
      /// <returns>MenuItems Collection in MenuItem with passed Key.</returns>
      public static Menu.MenuItemCollection goFindMenuItem(
                                    Menu.MenuItemCollection miRoot,
                                    string sKey)
      {
         // Searches depth first and returns the sub-collection of the first item whose
         // DeviceMenuItem id equals sKey, using an exact case-sensitive string comparison. Returns
         // null when there is no match or the root is null.
         if (miRoot == null) return null;

         // The foreach casts every item to IconMenuItem, so the collection may contain only such
         // items.
         foreach (Quabemex.Components.IconMenuItem iItem in miRoot)
         {
            if (iItem.Tag == null) { continue; }
            if (!(iItem.Tag is DeviceMenuItem)) { continue; }

            if(((DeviceMenuItem)iItem.Tag).sId == sKey)
            {
               return iItem.MenuItems;
            }

            // Searches the children before moving on to the next sibling.
            Menu.MenuItemCollection mColl = goFindMenuItem(iItem.MenuItems, sKey);

            if (mColl != null) return mColl;
         }
         return null;
      }

		/// <summary>
		/// Pushes localized texts into the tab, label, columns and menu items, and then refreshes
		/// the views so cell texts built from the localized strings are redrawn.
		/// </summary>
		void mLocalize()
		{
		
         Localizer.gLocalize(107, 101, this.tabDeviceInfo);
			Localizer.gLocalize(108, 101, this.lblDevices);
			Localizer.gLocalize(108, 102, this.colDeviceName);
			Localizer.gLocalize(108, 103, this.colDeviceType);
			Localizer.gLocalize(108, 104, this.colDeviceLocation);
			Localizer.gLocalize(108, 106, this.colAddress);
			Localizer.gLocalize(108, 107, this.colScanOrder);
			Localizer.gLocalize(108, 108, this.colPower);
			Localizer.gLocalize(108, 109, this.colLinkChanged);
			Localizer.gLocalize(108, 110, this.colProgramOrder);
			Localizer.gLocalize(108, 111, this.colSecurity);
			Localizer.gLocalize(108, 203, this.miDeviceIconsMode);
			Localizer.gLocalize(108, 204, this.miDeviceDetailMode);
			Localizer.gLocalize(108, 201, this.miDeviceProperties);
			Localizer.gLocalize(108, 202, this.miDeviceView);
			Localizer.gLocalize(108, 205, this.miDeviceSetOrder);
			// The device and part Sort and Search items use the same text pairs, so both menus
			// show identical captions.
			Localizer.gLocalize(1, 305, this.miDeviceSorting);
			Localizer.gLocalize(1, 301, this.miDeviceSearching);
			Localizer.gLocalize(1, 302, this.miDeviceSearch);
			Localizer.gLocalize(1, 304, this.miDeviceSearchPrevious);
			Localizer.gLocalize(1, 303, this.miDeviceSearchNext);
			Localizer.gLocalize(108, 206, this.miModuleRemove);

			Localizer.gLocalize(108, 207, this.miDeviceProgramSelected);
			Localizer.gLocalize(108, 208, this.miDeviceRediscoverySelected);

			
			Localizer.gLocalize(108, 301, this.tabDeviceParts);
			Localizer.gLocalize(108, 302, this.colPart);
			Localizer.gLocalize(108, 303, this.colDevice);
			Localizer.gLocalize(108, 304, this.colType);
			Localizer.gLocalize(108, 305, this.colKind);
			Localizer.gLocalize(108, 306, this.colLocation);
			Localizer.gLocalize(108, 307, this.colLinked);
			Localizer.gLocalize(108, 308, this.colFixed);
			Localizer.gLocalize(108, 406, this.miPartsIconsMode);
			Localizer.gLocalize(108, 407, this.miPartsDetailMode);
			Localizer.gLocalize(108, 401, this.miPartsProperties);
			Localizer.gLocalize(108, 402, this.miPartsLocation);
			Localizer.gLocalize(108, 403, this.miPartsLocationSelect);
			Localizer.gLocalize(108, 404, this.miPartsLocationPosition);
			Localizer.gLocalize(108, 405, this.miPartsView);
			Localizer.gLocalize(1, 305, this.miPartsSorting);
			Localizer.gLocalize(1, 301, this.miPartsSearching);
			Localizer.gLocalize(1, 302, this.miPartsSearch);
			Localizer.gLocalize(1, 303, this.miPartsSearchNext);
			Localizer.gLocalize(1, 304, this.miPartsSearchPrevious);

			Localizer.gLocalize(1, 103, this.miSelectDeviceAll);
			Localizer.gLocalize(1, 104, this.miDeselectDeviceAll);
			Localizer.gLocalize(1, 105, this.miReverseDeviceSelection);

			Localizer.gLocalize(1, 103, this.miSelectPartAll);
			Localizer.gLocalize(1, 104, this.miDeselectPartAll);
			Localizer.gLocalize(1, 105, this.miReversePartSelection);

			Localizer.gLocalize(108, 412, this.miPartsFixedToggle);
			
			// Each current value is passed as the fallback. If the localizer has no entry, the
			// existing text stays.
			fsLinked = Localizer.gsText(108, 501, fsLinked);
			fsFixedYes = Localizer.gsText(108, 309, fsFixedYes);

         // The localized confirmation text is used by miFBlockRemove_Click.
         fsMsgDeleteSelectedFBlock = Localizer.gsText(1000, 185, fsMsgDeleteSelectedFBlock);

         //Refresh LargeIcon
         if (foMainForm != null && foMainForm.pbLinkViewMode)
         {
            gRefreshParts();
            //Clearing parts info fields
            gUpdateDeviceInfo(null);
         }
         else gRefreshDeviceList();

      
		}

		/// <summary>
		/// Registers both lists with the right manager, each with its own text pair.
		/// </summary>
		public void gAddRight()
		{
			Globals.poRightManager.gAddItem(this.lvwDevices, 108, 601, this);
			Globals.poRightManager.gAddItem(this.lvwDeviceParts, 108, 602, this);
		}
		#region Implementation of Recquests
      /// <summary>
      /// Creates the ActiveX browser on first use. Its properties are set between BeginInit and
      /// EndInit, and ContainingControl is set before it is added to pnlBrowser. Docking to fill is
      /// applied once it is in the panel.
      /// </summary>
      private void mCreateBrowser()
      {
         this.WebBrowser = new AxSHDocVw.AxWebBrowser();

         ((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).BeginInit();
         this.WebBrowser.ContainingControl = this;
         this.WebBrowser.Enabled = true;
         this.WebBrowser.Location = new System.Drawing.Point(0, 0);
         this.WebBrowser.Size = new System.Drawing.Size(100, 100);

         ((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).EndInit();

         this.pnlBrowser.Controls.Add(this.WebBrowser);

         this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;

         // Hooks the handler that installs this form as the document UI handler after each load.
         this.WebBrowser.DocumentComplete += new
            AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(WebBrowser_DocumentComplete);
      }

      /// <summary>
      /// Displays the information page of the passed device.
      /// </summary>
      public void gUpdateDeviceInfo(Device oDev)
      {
         // With no device and no browser only the pending page name is dropped. Returning here
         // keeps gDisplayHtml(null) from creating the browser just to show a blank page.
         if ((oDev == null) && (WebBrowser == null)) { fsHtmlCache = null; return; }

         // A null device navigates to about:blank. Otherwise the device's HTML file name is passed
         // on, and it is loaded only if the info tab is showing.
         if (oDev == null) gDisplayHtml(null);
         else           gDisplayHtml(oDev.psHtmlFileName);
      }

      /// <summary>
      /// Does nothing when the browser has never been created. Otherwise it drops the requested
      /// file name and loads about:blank. fsDisplayedHtml keeps its old value.
      /// </summary>
      private void mClearHtml()
      {
         if (this.WebBrowser == null) return;

         fsHtmlCache = null;

         // Navigate takes the flags, target frame, post data and headers as ref object arguments.
         // Zero and empty strings are passed for them.
         object vDummy = 0;
         object sDummy = String.Empty;

         this.WebBrowser.Navigate(csWebBlank, ref vDummy, ref sDummy, ref sDummy, ref sDummy);
      }

      /// <summary>
      /// Returns early only when the requested name is non-null and equals the one already
      /// displayed. A null request navigates to about:blank every time.
      /// </summary>
      private void mDisplayHtmlFromCache()
      {
         if ((fsHtmlCache == fsDisplayedHtml) &&
             (fsHtmlCache != null)) return;

         // The wait cursor is restored in finally, even if creating the browser or navigating
         // throws.
         Cursor.Current = Cursors.WaitCursor;
         try
         {
            object vEmpty = 0;
            object sEmpty = String.Empty;

            String sUrl = null;

            if (fsHtmlCache != null &&
                (File.Exists(fsHtmlCache)))
               sUrl = "file://" + fsHtmlCache;

            // The browser is created here at the latest, the first time any page is displayed.
            if (WebBrowser == null)
                   mCreateBrowser();

            if (sUrl == null) { sUrl = csWebBlank; }

            WebBrowser.Navigate(sUrl, ref vEmpty, ref sEmpty, ref sEmpty, ref sEmpty);

            // The requested name is recorded even when about:blank was shown because the file was
            // missing, so a repeated request for that same name does not navigate again.
            fsDisplayedHtml = fsHtmlCache;
         }
         finally
         {
            Cursor.Current = Cursors.Default;
         }
      }

      /// <summary>
      /// Always records the request, and loads it only while the info tab is selected. Otherwise
      /// tbcPages_SelectedIndexChanged loads it when the user switches to that tab.
      /// </summary>
      public void  gDisplayHtml(string sHtmlFilename)
      {
         fsHtmlCache = sHtmlFilename;

         if (!(this.tbcPages.SelectedTab == this.tabDeviceInfo)) return;

         mDisplayHtmlFromCache();
      }

      private void tbcPages_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         // The tab control must also be visible. In undocked mode the info page is not loaded.
         if ((this.tbcPages.SelectedTab == this.tabDeviceInfo) && this.tbcPages.Visible)
            mDisplayHtmlFromCache();
      }

      /// <summary>
      /// Auxiliary macro click function, which is used as event handler of macro menu entry
      /// 
      /// In case of extension found on parent, do:
      /// Set last clicked menu entry with OnClick
      /// 
      /// Again, in case of device with new certain extension is adding, Device know last clicked menu entry
      /// Based on this device can execute right sequece of instruction, which is defined in xml
      /// </summary>
      private void mDeviceMenuExtension_Click(object sender, System.EventArgs e)
      {
         // Only IconMenuItem senders are handled. Their Tag is the DeviceMenuItem and its oTag is
         // the device, both set by gBuildMenu.
         if (!(sender is Quabemex.Components.IconMenuItem)) return;

         DeviceMenuItem oMenu = (sender as Quabemex.Components.IconMenuItem).Tag as DeviceMenuItem;
         Device oDev = oMenu.oTag as Device;

         if (oDev == null) return;

        
         // When the entry asks for it, the project is saved before the device runs the entry. The
         // results of both calls are ignored.
         if (oMenu.bSave) { CApplication.poApp.gbSave(null); }

         oDev.gbDoMenuDeviceItem(oMenu.sId);
      }
      #endregion 
      #region Menu Base Events
      #region Part Menu Events

      #region View of Part node
      /// <summary>
      /// Switches the parts list to large icons, moves the check mark and then reassigns the image
      /// indices, because large and small lists number icons differently.
      /// </summary>
      private void miPartsIconsMode_Click(object sender, System.EventArgs e)
      {
         lvwDeviceParts.View = View.LargeIcon;
         miPartsDetailMode.Checked = false;
         miPartsIconsMode.Checked = true;
         mUpdatePartIcons();
      }

      /// <summary>
      /// Same pattern for the devices list in Details view.
      /// </summary>
      private void miDeviceDetailMode_Click(object sender, System.EventArgs e)
      {
         lvwDevices.View = View.Details;
         miDeviceDetailMode.Checked = true;
         miDeviceIconsMode.Checked = false;
         mUpdateDeviceIcons();
      }

      /// <summary>
      /// Same pattern for the devices list in large icon view.
      /// </summary>
      private void miDeviceIconsMode_Click(object sender, System.EventArgs e)
      {
         lvwDevices.View = View.LargeIcon;
         miDeviceDetailMode.Checked = false;
         miDeviceIconsMode.Checked = true;
         mUpdateDeviceIcons();
      }

      /// <summary>
      /// Parts list back to Details, with the check mark moved and the icons reassigned.
      /// </summary>
      private void miPartsDetailsMode_Click(object sender, System.EventArgs e)
      {
         lvwDeviceParts.View = View.Details;
         miPartsDetailMode.Checked = true;
         miPartsIconsMode.Checked = false;
         mUpdatePartIcons();
      }
      #endregion

      /// <summary>
      /// Edits one device. The first selected device is used, unless several are selected and an
      /// item has focus, in which case the focused device is edited.
      /// </summary>
      private void miDeviceProperties_Click(object sender, System.EventArgs e)
      {
         if (lvwDevices.SelectedItems.Count == 0) return;

         Device oDev = lvwDevices.SelectedItems[0].Tag as Device;
         // Without the device-update right, the editor is opened in view mode.
         bool bViewMode = !mbCheckActionAccess(EnumActionAccess.aacDeviceUpdate);

         if (lvwDevices.SelectedItems.Count > 1 && lvwDevices.FocusedItem != null)
         {
            oDev = lvwDevices.FocusedItem.Tag as Device;
         }
         
         // Refreshes only when the editor returns true. It refreshes part captions in the whole
         // topology tree from its first root node, resyncs that tree with the edited device,
         // refills the lists and marks the project changed.
         if (oDev.gbEdit(new CDeviceEditorCfg(bViewMode, false)))
         {
            TreeViewUtils.gRefreshDevicePartsCaptions(foMainTopologyTree.Nodes[0]);
            TreeViewUtils.gResyncTreeWithDevice(foMainTopologyTree.Nodes[0], oDev);

            gRefreshDeviceList();
            CApplication.poApp.gProjectChanged();
         }
      }
      #region ColumnClick
      /// <summary>
      /// Clicking the column that is already the first sort column reverses its order. Clicking any
      /// other column replaces the sort with that single column.
      /// </summary>
      private void lvwDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
      {
         if (((lvwDevices.ListViewItemSorter as CColumnSorter)
                                            .poColumns.Count > 0) &&
             (((lvwDevices.ListViewItemSorter as CColumnSorter)
                                            .poColumns[0] as ColumnData)
                                            .piIndex == e.Column))
         {
            ((lvwDevices.ListViewItemSorter as CColumnSorter)
               .poColumns[0] as ColumnData).gReverseSorting();
            // Re-sorts with the reversed direction.
            lvwDevices.Sort();
         }
         else
         {
            ColumnData oColData = new ColumnData(lvwDevices.Columns[e.Column].Text,
                                                  e.Column, true);

            //If adress -> as number
            if ((e.Column == lvwDevices.Columns.IndexOf(colAddress)) ||
                (e.Column == lvwDevices.Columns.IndexOf(colScanOrder)) ||
                (e.Column == lvwDevices.Columns.IndexOf(colProgramOrder)))
            {
               // Address, Scan Order and Program Order compare as numbers, so "10" sorts after "9"
               // instead of before "2". The columns are found with IndexOf, so the check still
               // works if their positions change.
               oColData.gSortAsNumber();
            }
            
            (lvwDevices.ListViewItemSorter as CColumnSorter).poColumns.Clear();
            (lvwDevices.ListViewItemSorter as CColumnSorter).poColumns.Add(oColData);
            // Applies the new single-column sort.
            lvwDevices.Sort();
         }
      }
      #endregion

      #region OnPopup
      /// <summary>
      /// The screen mouse position is converted to list coordinates. A right-click on the column
      /// header, within the top 15 pixels, hides every item, so an empty menu shows.
      /// </summary>
      private void popDevices_Popup(object sender, System.EventArgs e)
      {
         Point oMousePoint = new System.Drawing.Point(Control.MousePosition.X,
                                                      Control.MousePosition.Y);
         oMousePoint = lvwDevices.PointToClient(oMousePoint);

         bool bEnabled = !(oMousePoint.Y <= 15); //Collumn Header high

         for(int i = 0; i < popDevices.MenuItems.Count ; i++)
         {
            popDevices.MenuItems[i].Visible = bEnabled;
         }

         if (!bEnabled) return;

         Device oDev = null;

         
         #region Selection enable
         // Properties, Program and Rediscovery need at least one selected device.
         bool bEnableItemSel = (lvwDevices.SelectedItems.Count > 0);

         miDeviceProperties.Enabled = bEnableItemSel;
         miDeviceProgramSelected.Enabled = bEnableItemSel;
         miDeviceRediscoverySelected.Enabled = bEnableItemSel;
         #endregion

         // Search, Sort, Set Order and the selection commands need at least one row in the list.
         bEnableItemSel = !(lvwDevices.Items.Count == 0);

         miDeviceSearching.Enabled = bEnableItemSel;
         miDeviceSorting.Enabled = bEnableItemSel;
         miDeviceSetOrder.Enabled = bEnableItemSel;

         miSelectDeviceAll.Enabled = bEnableItemSel;
         miReverseDeviceSelection.Enabled = bEnableItemSel;
         miDeselectDeviceAll.Enabled = bEnableItemSel;

         // The first selected device supplies the custom entries. With nothing selected, null is
         // passed and only the old entries are removed.
         if (lvwDevices.SelectedItems.Count > 0)
            oDev = lvwDevices.SelectedItems[0].Tag as Device;

         mAddCustomDeviceMenu(oDev); //+ Options
      }

      /// <summary>
      /// Same header test as the devices popup, followed by enabling based on rows, the selection
      /// and the tree's selected node.
      /// </summary>
      private void popDeviceParts_Popup(object sender, System.EventArgs e)
      {
         Point oMousePoint = new System.Drawing.Point(Control.MousePosition.X,
                                                      Control.MousePosition.Y);
         oMousePoint = lvwDeviceParts.PointToClient(oMousePoint);

         bool bEnabled = !(oMousePoint.Y <= 15); //Collumn Header high

         for(int i = 0; i < popDeviceParts.MenuItems.Count ; i++)
         {
            popDeviceParts.MenuItems[i].Visible = bEnabled;
         }

         if (!bEnabled) return;

         #region Selection enable
         bool bEnableItemSel = !(lvwDeviceParts.Items.Count == 0);

         miPartsSearching.Enabled = bEnableItemSel;
         miPartsSorting.Enabled = bEnableItemSel;

         // Properties and Location need at least one selected part.
         miPartsProperties.Enabled = bEnableItemSel && 
                     lvwDeviceParts.SelectedItems.Count > 0;
         miPartsLocation.Enabled = bEnableItemSel && 
                     lvwDeviceParts.SelectedItems.Count > 0;

         // The toggle is enabled only when exactly one part is selected, and its check mark then
         // shows that part's fixed state. Otherwise it is shown unchecked.
         bool bNotOnePartSelected = !(lvwDeviceParts.SelectedItems.Count == 1);

			miPartsFixedToggle.Enabled = !bNotOnePartSelected;
			miPartsFixedToggle.Checked = false;

			if (!bNotOnePartSelected)
			{
				DevicePart oPart = lvwDeviceParts.SelectedItems[0].Tag as DevicePart;
				miPartsFixedToggle.Checked = oPart.pbFixedView;
			}

         miSelectPartAll.Enabled = bEnableItemSel;
         miReversePartSelection.Enabled = bEnableItemSel;
         miDeselectPartAll.Enabled = bEnableItemSel;

         // Remove Module is enabled and shown only if at least one selected part is a module. Rows
         // whose Tag is not a DevicePart are ignored.
         bool bEnabledItemSelModules = false;
         
         foreach(ListViewItem oLvi in lvwDeviceParts.SelectedItems)
         {
            if (!(oLvi.Tag is DevicePart)) { continue; }

            if (((DevicePart)oLvi.Tag).gbIsModule())
            {
               bEnabledItemSelModules = true;
               break;
            }
         }

         miModuleRemove.Enabled = bEnabledItemSelModules;
         miModuleRemove.Visible = bEnabledItemSelModules;
         #endregion

         #region miLocSelectnode
         // Resolves the tree's selected node to its first device container. The Selected Logical
         // View item is shown only when one is found, and its caption then names that container's
         // text.
         TreeNode oFromNode = null;
         
         if (foMainTopologyTree.SelectedNode != null)
            oFromNode = TreeViewUtils.goGetFirstDeviceContainer(foMainTopologyTree.SelectedNode);

         miPartsLocationSelect.Visible = !(oFromNode == null);
         // With no tree selection the item is hidden, and its caption is set back to the localized
         // default.
         if (foMainTopologyTree.SelectedNode == null)
            miPartsLocationSelect.Text = Briritor.Data.Localizer.gsText(108, 403,
                                                                      "Selected node");
         else if(oFromNode != null)
         miPartsLocationSelect.Text =  string.Format("-> [{0}]", oFromNode.Text);
         
         miPartsLocationSelect.OwnerDraw = false;
         miPartsLocationSelect.OwnerDraw = true;
         #endregion
      }
      #endregion

      #region Others
      
      /// <summary>
      /// The tooltip is cleared before the modal editor opens.
      /// </summary>
      private void lvwDevices_DoubleClick(object sender, System.EventArgs e)
      {
         tlpDevices.RemoveAll();
         miDeviceProperties_Click(sender, e);
      }

      /// <summary>
      /// Same as the device double-click, opening part properties.
      /// </summary>
      private void lvwDeviceParts_DoubleClick(object sender, System.EventArgs e)
      {
         tlpDeviceParts.RemoveAll();
         miPartsProperties_Click(sender, e);
      }

      #region ColumnClick - DevicePart
      /// <summary>
      /// Same toggle-or-replace sorting as the devices list, but every part column compares as
      /// text.
      /// </summary>
      private void lvwDeviceParts_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
      {
         if (((lvwDeviceParts.ListViewItemSorter as CColumnSorter)
                                          .poColumns.Count > 0) &&
               (((lvwDeviceParts.ListViewItemSorter as CColumnSorter)
                                 .poColumns[0] as ColumnData)
                                 .piIndex == e.Column))
         {
            ((lvwDeviceParts.ListViewItemSorter as CColumnSorter)
               .poColumns[0] as ColumnData).gReverseSorting();
            lvwDeviceParts.Sort();
         }
         else
         {
            ColumnData oColData = new ColumnData(
                                          lvwDeviceParts.Columns[e.Column].Text,
                                          e.Column, true);

            (lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns.Clear();
            (lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns.Add(oColData);
            lvwDeviceParts.Sort();
         }
      }
      #endregion

      #region miPartDelete
      /// <summary>
      /// Handler of ContextMenu of Parts. 
      /// </summary>
      private void miFBlockRemove_Click(object sender, EventArgs e)
      {
         // Needs the module-delete right and a yes answer. Selected parts that are not modules are
         // skipped.
         if (!CApplication.poApp.gbActionAccess(
                                                EnumActionAccess.aacDeviceModuleDelete))
            return;

         if (!Briritor.Data.Messages.MsgYN(fsMsgDeleteSelectedFBlock)) return;

         DevicePartList oRemovedParts = new DevicePartList();

         foreach(ListViewItem oLvi in lvwDeviceParts.SelectedItems)
         {
            DevicePart oModule = (DevicePart)oLvi.Tag;

            if (!oModule.gbIsModule()) { continue; }

            oRemovedParts.Add(oModule);
            
            //Send to tree inform about removing of FBlock with old one location
            if (CApplication.pbAppEventSubscribed)
            {
               // The topology event is built before the location is cleared, so it carries the
               // module's old location.
               CAppEventTopologyChange oChange =
                  new CAppEventTopologyChange(EnumTopologyAction.atcPartMove,
                                              null, oModule, oModule.psLogicalLocation);
               CApplication.pevOnAppEvent(oChange);
            }

            //Remove all links with local module
            Globals.poLinkControler.gRemoveLinkByPart(oModule);
            
            //Remove module properties
            oModule.psLogicalLocationText = null;
            // Clearing poModuleData matters for display. Every display method skips modules
            // without module data, so the removed modules drop out of the list on gRefreshParts.
            oModule.psLogicalLocation = null;
            oModule.poModuleData = null;
				// The module instance number and the used parameter values are reset as well.
				oModule.piModuleInstance = 0;

				oModule.poUsedParams.gClearValues();
         }

         //Cascade removing from treeview
         TreeViewUtils.gRemovePartsByList(foMainTopologyTree.Nodes[0], oRemovedParts);

         // The tree nodes of all removed modules are removed first, in one pass over the tree from
         // its first root node. The list is then refreshed and the project marked changed.
         gRefreshParts();
         CApplication.poApp.gProjectChanged();
      }
      #endregion

      /// <summary>
      /// Forwards the right check to the application.
      /// </summary>
      bool mbCheckActionAccess(EnumActionAccess eAction)
      {
         return CApplication.poApp.gbActionAccess(eAction);
      }

      #region miPartsProperties
      /// <summary>
      /// Handle if part shuold be activated - just in DeviceViews.
      /// </summary>
      private void miPartsProperties_Click(object sender, System.EventArgs e)
      {
         // Edits the first selected part, or the focused part when more than one is selected and
         // an item has focus, the same way as device properties.
         if (lvwDeviceParts.SelectedItems.Count == 0) return;

         DevicePart oPart = lvwDeviceParts.SelectedItems[0].Tag as DevicePart;
         bool bAccess = false;

         if (lvwDeviceParts.SelectedItems.Count > 1 && lvwDeviceParts.FocusedItem != null)
         {
            oPart = lvwDeviceParts.FocusedItem.Tag as DevicePart;
         }

         // Access is looked up for the kind of the part to be edited. Any kind other than these
         // three leaves bAccess false, so its editor always opens read-only.
         switch (oPart.peKind)
         {
            case (PartKinds.pkModule):
               {
                  bAccess = mbCheckActionAccess(EnumActionAccess.aacDeviceModuleUpdate);
                  break;
               }
            case (PartKinds.pkSensor):
               {
                  bAccess = mbCheckActionAccess(EnumActionAccess.aacDeviceSensorUpdate);
                  break;
               }
            case (PartKinds.pkAction):
               {
                  bAccess = mbCheckActionAccess(EnumActionAccess.aacDeviceActuatorUpdate);
                  break;
               }
         }

         // The editor is read-only without the right for the part's kind. On success the lists and
         // the tree captions are refreshed and the project is marked changed.
         if (oPart.gbEdit(new CDevicePartEditorCfg(!bAccess, false)))
         {
            gRefreshDeviceList();

            TreeViewUtils.gRefreshDevicePartsCaptions(foMainTopologyTree.Nodes[0]);
            CApplication.poApp.gProjectChanged();
         }
      }
      #endregion

      #region miPartsSelected
      /// <summary>
      /// Handling of changing part position, based on selected treenode.
      /// Used function it TreeViewUtils.goMovePartInTree.
      /// </summary>
      private void miPartsSelected_Click(object sender, System.EventArgs e)
      {
         // Moves the selected parts to the device container found from the tree's selected node.
         // Nothing happens without a part selection, a tree selection or a container.
         if (lvwDeviceParts.SelectedItems.Count == 0) return;

         if (foMainTopologyTree.SelectedNode == null) return;

         TreeNode oDevNode = TreeViewUtils.goGetFirstDeviceContainer(foMainTopologyTree.SelectedNode);

         if (oDevNode == null) return;

         TopologyItem oTopology = oDevNode.Tag as TopologyItem;
         // The location text is taken from the selected node itself, which may be below the
         // container whose guid becomes the new location.
         string sNewText = foMainTopologyTree.SelectedNode.Text;


         // The selected parts are copied into a list before the loop changes any locations.
         DevicePartList aoParts = new DevicePartList();

         for (int i = 0; i < lvwDeviceParts.SelectedItems.Count; i++)
            aoParts.giAddPart((lvwDeviceParts.SelectedItems[i]).Tag as DevicePart);

         for (int i = 0; i < aoParts.Count; i++)
         {
            DevicePart oPart = aoParts[i];

            //Do nothing, if no access to move logic location, i.e. FBlock, dedicated pane and chanel
            if (!mbCheckPartAccessPlace(oPart)) { continue; }

            // The text is assigned before the same-location check, so a part already in this
            // container still gets the new text.
            oPart.psLogicalLocationText = sNewText;
            string s = oPart.psLogicalLocation;

            if (s == oTopology.psGuid) { continue; }

            oPart.psLogicalLocation = oTopology.psGuid;
            // The old guid is passed so the tree can move the part's node from its previous
            // location to the new one.
            TreeViewUtils.goMovePartInTree(foMainTopologyTree, s,
                                           oPart.psLogicalLocation, oPart);
         }

         CApplication.poApp.gProjectChanged();

         gRefreshParts();
      }
      #endregion
      #endregion

      #region Devices
      /// <summary>
      /// The sort dialog receives the Address, Program Order and Scan Order columns. These are the
      /// same three columns that lvwDevices_ColumnClick sorts as numbers.
      /// </summary>
      private void miDeviceSort_Click(object sender, System.EventArgs e)
      {
         ArrayList alColNoText = new ArrayList();

         alColNoText.Add(colAddress );
         alColNoText.Add(colProgramOrder );
         alColNoText.Add(colScanOrder);

         using (frmListViewSorter oFrmSort = new frmListViewSorter(lvwDevices, alColNoText))
         {
            oFrmSort.Icon = Globals.poIcons.poIconSort;
            oFrmSort.gbShowDialog();
         }
      }

      /// <summary>
      /// The list is refilled and the project marked changed only when the dialog returns true.
      /// </summary>
      private void miDeviceSetOrder_Click(object sender, System.EventArgs e)
      {
         using (frmEditDeviceOrder oFrmOrder = new frmEditDeviceOrder())
         {
            oFrmOrder.Icon = Globals.poIcons.poIconOptions;
            if (!oFrmOrder.gbShowDialog()) return;

            gRefreshDeviceList();

            CApplication.poApp.gProjectChanged();
         }
      }

      /// <summary>
      /// Collects the selected rows whose Tag is a Device and hands them to the main form for
      /// programming.
      /// </summary>
      private void miDeviceProgramSelected_Click(object sender, System.EventArgs e)
      {
         if (lvwDevices.SelectedItems.Count == 0) return;

         DeviceList oDevices = new DeviceList(false);

         foreach (ListViewItem oLvi in lvwDevices.SelectedItems)
         {
            if (oLvi.Tag is Device) oDevices.Add((Device)oLvi.Tag);
         }

         MainApp.oMain.gProgramDevices(oDevices);
      }

      /// <summary>
      /// Same collection as program selection, handed to the main form for rediscovery.
      /// </summary>
      private void miDeviceRediscoverySelected_Click(object sender, System.EventArgs e)
      {
         if (lvwDevices.SelectedItems.Count == 0) return;

         DeviceList oDevices = new DeviceList(false);

         foreach (ListViewItem oLvi in lvwDevices.SelectedItems)
         {
            if (oLvi.Tag is Device) oDevices.Add((Device)oLvi.Tag);
         }

         MainApp.oMain.gRediscoveryDevices(oDevices);
      }
      #endregion

      #region Parts methods
      /// <summary>
      /// The sort dialog for parts gets no number columns.
      /// </summary>
      private void miPartsSort_Click(object sender, System.EventArgs e)
      {
         using (frmListViewSorter oFrmSort = new frmListViewSorter(lvwDeviceParts, null))
         {
            oFrmSort.Icon = Globals.poIcons.poIconSort;
            oFrmSort.gbShowDialog();
         }
      }

      #endregion

      #region Location selection per node.
      /// <summary>
      /// Lets the user pick a topology node for all selected parts. The dialog is prepared with the
      /// first selected part.
      /// </summary>
      private void miPartsPosition_Click(object sender, System.EventArgs e)
      {
         if (lvwDeviceParts.SelectedItems.Count == 0) return;

         DevicePartList oParts = new DevicePartList();

         for (int i = 0; i < lvwDeviceParts.SelectedItems.Count; i++)
            oParts.giAddPart((lvwDeviceParts.SelectedItems[i]).Tag as DevicePart);

         using (frmSelectTopologyNode oDlgSelectNode = new frmSelectTopologyNode())
         {
            oDlgSelectNode.gPrepareForm(oParts[0]);

            if (!oDlgSelectNode.gbShowDialog()) return;

            // A target that is not a device container triggers a warning, and no part is changed.
            if (!oDlgSelectNode.poTargetTopology.pbIsDeviceContainer)
            {
               Briritor.Data.Messages.MsgWarning(fsMsgNotDeviceContainer);
               return;
            }
            string sNewText = oDlgSelectNode.psTargetNodeText;
            string sNewTop = oDlgSelectNode.poTargetTopology.psGuid;

            for (int i = 0; i < oParts.Count; i++)
            {
               DevicePart oPart = oParts[i];

               //Do nothing, if no access to move logic location, i.e. FBlock, dedicated pane and chanel
               if (!mbCheckPartAccessPlace(oPart)) { continue; }

               //no need to go in case of going to the same location.
               if (oPart.psLogicalLocation != sNewTop)
               {
                  // Text and guid change only when the part is not already at the target. The old
                  // guid is kept so the tree node can be moved.
                  oPart.psLogicalLocationText = sNewText;

                  //Old position
                  string s = oPart.psLogicalLocation;

                  //New position
                  oPart.psLogicalLocation = sNewTop;

                  TreeViewUtils.goMovePartInTree(foMainTopologyTree, s, sNewTop, oPart);
               }
            }

            // The parts list and the main form's detail view are refreshed, and the project is
            // marked changed. This happens even if every part was skipped for lack of rights.
            gRefreshParts();
            MainApp.oMain.gUpdateDetailOfSelectedNode();

            CApplication.poApp.gProjectChanged();
         }
      }
      #endregion

      /// <summary>
      /// Drags the selected devices as one DeviceList with the Move effect. Rows without a Device
      /// tag are left out.
      /// </summary>
      private void lvwDevices_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
      {
         DeviceList oDevs = new DeviceList(false);
         Device oDev = null;

         foreach (ListViewItem oLVI in lvwDevices.SelectedItems)
         {
            oDev = oLVI.Tag as Device;

            if (oDev == null) { continue; }

            oDevs.Add(oDev);
         }

         lvwDevices.DoDragDrop(oDevs, DragDropEffects.Move);
      }

      #region DeviceParts

      /// <summary>
      /// Drags the selected parts as a DevicePartList. The tags are added without a type check.
      /// </summary>
      private void lvwDeviceParts_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
      {
         if (lvwDeviceParts.SelectedItems.Count == 0) return;
         DevicePartList oParts = new DevicePartList();

         foreach(ListViewItem oItem in lvwDeviceParts.SelectedItems)
         {
            oParts.Add(oItem.Tag);
         }

         lvwDeviceParts.DoDragDrop(oParts, DragDropEffects.Move);
      }
      #endregion

      /// <summary>
      /// Switching Enabled off and on restarts the interval. A burst of selection events, such as
      /// one per row in a shift-click range, produces a single refresh tick.
      /// </summary>
      private void lvwDevices_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         tmrDisplayParts.Enabled = false;
         tmrDisplayParts.Enabled = true;
      }

      /// <summary>
      /// Moving a part to another location needs the place right for its kind. Kinds other than
      /// module, sensor and action are always allowed.
      /// </summary>
      private bool mbCheckPartAccessPlace(DevicePart oPart)
      {
         switch (oPart.peKind)
         {
            case (PartKinds.pkModule):
               {
                  return mbCheckActionAccess(EnumActionAccess.aacDeviceModulePlace);
               }
            case (PartKinds.pkSensor):
               {
                  return mbCheckActionAccess(EnumActionAccess.aacDeviceSensorPlace);
               }
            case (PartKinds.pkAction):
               {
                  return mbCheckActionAccess(EnumActionAccess.aacDeviceActuatorPlace);
               }
            default: return true;
         }
      }

		/// <summary>
		/// Restarts the timer when focus enters the list. The tick calls mDisplayParts, which also
		/// puts the parts list back into selected-devices mode after a passed list was shown.
		/// </summary>
		private void lvwDevices_Enter(object sender, System.EventArgs e)
		{
			lvwDevices_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Public handler for the Closed event. It saves the layout and drops the main form
		/// references.
		/// </summary>
		public void frmDeviceViews_Closed(object sender, System.EventArgs e)
		{
			mDeinitializeContainer();
		}
  
   #region MouseMove 

		/// <summary>
		/// Updates the tooltip on every mouse move over the list.
		/// </summary>
		private void lvwDevices_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSetTooltip(tlpDevices, lvwDevices, e);
		}

		private void lvwDeviceParts_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSetTooltip(tlpDeviceParts, lvwDeviceParts, e);
		}
      #endregion
      #endregion
      #region Splitter
		/// <summary>
		/// Gives both panels equal height, and then saves the new devices panel height in its own
		/// desktop update.
		/// </summary>
		private void splDeviceDevicePart_DoubleClick(object sender, System.EventArgs e)
		{
			Methods.gSetEqualControlsHeight(pnlDevices,
                                         pnlPartAndChecks);
			
			Desktop oDesktop = Globals.goDesktops.poActive;
			oDesktop.gBeginUpdate();

			try
			{
            mSaveLayout(oDesktop);
			}
			finally
			{
				oDesktop.gEndUpdate();
			}
		}

		/// <summary>
		/// Saves the panel height each time the splitter is moved, inside its own update bracket.
		/// </summary>
		private void splDeviceDevicePart_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			Desktop oDesktop = Globals.goDesktops.poActive;
			oDesktop.gBeginUpdate();

			try
			{
            mSaveLayout(oDesktop);
			}
			finally
			{
				oDesktop.gEndUpdate();
			}
		}
      #endregion

      /// <summary>
      /// Timer event
      /// </summary>
      private void tmrDisplayParts_Tick(object sender, System.EventArgs e)
      {
         // Turned off first, so each selection change produces exactly one refresh.
         tmrDisplayParts.Enabled = false;

         MainApp.oMain.Cursor = Cursors.WaitCursor;
         try
         {
            // With no selected device, the parts list is emptied and the info page cleared.
            if (lvwDevices.SelectedItems.Count == 0)
            {
               lvwDeviceParts.Items.Clear();
               gUpdateDeviceInfo(null);
               return;
            }

            // The info page follows the first selected device only. The parts list shows the parts
            // of every selected device.
            Device oDev = lvwDevices.SelectedItems[0].Tag as Device;

            gUpdateDeviceInfo(oDev);

            mDisplayParts(lvwDeviceParts);
         }
         finally
         {
            // The cursor is set on the main form and restored in finally.
            MainApp.oMain.Cursor = Cursors.Default;
         }
      }

      #region Search and Search repeat

      /// <summary>
      /// Opens the search dialog on the parts list.
      /// </summary>
      private void miPartsSearching_Click(object sender, System.EventArgs e)
      {
         using (frmListViewSearch oFrmSearch = new frmListViewSearch(lvwDeviceParts))
         {
            oFrmSearch.Icon = Globals.poIcons.poIconFind;
            oFrmSearch.gbShowDialog();
         }
      }

      private void miPartsSearchingNext_Click(object sender, System.EventArgs e)
      {
         // When the list has nothing to repeat, the search dialog opens instead. Otherwise
         // gbSearch runs forward on the parts list.
         if (!frmListViewSearch.gbCanSearch(lvwDeviceParts))
         {
            miPartsSearching_Click(null, null);
            return;
         }

         frmListViewSearch.gbSearch("", lvwDeviceParts, null,
                                    SearchDirection.sdForward, false);
      }

      /// <summary>
      /// Same as search next, but backward.
      /// </summary>
      private void miPartsSearchingPrevious_Click(object sender, System.EventArgs e)
      {
         if (!frmListViewSearch.gbCanSearch(lvwDeviceParts))
         {
            miPartsSearching_Click(null, null);
            return;
         }

         frmListViewSearch.gbSearch("", lvwDeviceParts, null,
                                    SearchDirection.sdBackward, false);
      }

      /// <summary>
      /// Opens the search dialog on the devices list.
      /// </summary>
      private void miDeviceSearching_Click(object sender, System.EventArgs e)
      {
         using (frmListViewSearch oFrmSearch = new frmListViewSearch(lvwDevices))
         {
            oFrmSearch.Icon = Globals.poIcons.poIconFind;
            oFrmSearch.gbShowDialog();
         }
      }

      /// <summary>
      /// Repeats on the devices list forward, or opens the dialog when there is nothing to repeat.
      /// </summary>
      private void miDeviceSearchingNext_Click(object sender, System.EventArgs e)
      {
         if (!frmListViewSearch.gbCanSearch(lvwDevices))
         {
            miDeviceSearching_Click(null, null);
            return;
         }

         frmListViewSearch.gbSearch("", lvwDevices, null,
                                    SearchDirection.sdForward, false);
      }

      /// <summary>
      /// Repeats on the devices list backward, or opens the dialog when there is nothing to repeat.
      /// </summary>
      private void miDeviceSearchingPrevious_Click(object sender, System.EventArgs e)
      {
         if (!frmListViewSearch.gbCanSearch(lvwDevices))
         {
            miDeviceSearching_Click(null, null);
            return;
         }

         frmListViewSearch.gbSearch("", lvwDevices, null,
                                    SearchDirection.sdBackward, false);
      }
      #endregion

      /// <summary>
      /// Enter opens device properties. The Apps key or Shift+F10 opens the context menu.
      /// </summary>
      private void lvwDevices_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         //Handle enter (propertes)
         if (e.KeyCode == Keys.Return)
         {
            tlpDevices.RemoveAll();
            miDeviceProperties_Click(sender, e);
         }

         //Handle context menu as on Windows apps keyboard
         if ((e.KeyCode == Keys.Apps) ||
             (e.KeyCode == Keys.F10 && e.Shift))
         {
            Point oPoint;

            if (lvwDevices.SelectedItems.Count > 0)
            {
               // The menu appears just below the first selected row, at x = 10.
               oPoint = new Point(10, lvwDevices.SelectedItems[0].Bounds.Bottom);
            }
            else oPoint = new Point(10, 30);  //30 header + 10 margin

            // Show raises popDevices_Popup, whose header test uses the current mouse position, not
            // this point.
            lvwDevices.ContextMenu.Show(lvwDevices, oPoint);
         }
      }

      /// <summary>
      /// Same keyboard handling for the parts list.
      /// </summary>
      private void lvwDeviceParts_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         //Handle enter (propertes)
         if (e.KeyCode == Keys.Return)
         {
            tlpDeviceParts.RemoveAll();
            miPartsProperties_Click(sender, e);
         }

         //Handle context menu as on Windows apps keyboard
         if ((e.KeyCode == Keys.Apps) ||
             (e.KeyCode == Keys.F10 && e.Shift))
         {
            Point oPoint;

            if (lvwDeviceParts.SelectedItems.Count > 0)
            {
               oPoint = new Point(10, lvwDeviceParts.SelectedItems[0].Bounds.Bottom);
            }
            else oPoint = new Point(10, 30);  //30 header + 10 margin

            // As with devices, the popup handler checks the mouse position rather than this point.
            lvwDeviceParts.ContextMenu.Show(lvwDeviceParts, oPoint);
         }
      }
      #endregion

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      /// 
      private void InitializeComponent()
      {
			this.components = new System.ComponentModel.Container();
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.pnlPartAndChecks = new System.Windows.Forms.Panel();
			this.tbcPages = new System.Windows.Forms.TabControl();
			this.tabDeviceParts = new System.Windows.Forms.TabPage();
			this.lvwDeviceParts = new System.Windows.Forms.ListView();
			this.colPart = new System.Windows.Forms.ColumnHeader();
			this.colLinked = new System.Windows.Forms.ColumnHeader();
			this.colDevice = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colKind = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.popDeviceParts = new System.Windows.Forms.ContextMenu();
			this.tabDeviceInfo = new System.Windows.Forms.TabPage();
			this.pnlBrowser = new System.Windows.Forms.Panel();
			this.splDeviceDevicePart = new System.Windows.Forms.Splitter();
			this.pnlDevices = new System.Windows.Forms.Panel();
			this.lvwDevices = new System.Windows.Forms.ListView();
			this.colDeviceName = new System.Windows.Forms.ColumnHeader();
			this.colPower = new System.Windows.Forms.ColumnHeader();
			this.colSecurity = new System.Windows.Forms.ColumnHeader();
			this.colLinkChanged = new System.Windows.Forms.ColumnHeader();
			this.colDeviceType = new System.Windows.Forms.ColumnHeader();
			this.colDeviceLocation = new System.Windows.Forms.ColumnHeader();
			this.colAddress = new System.Windows.Forms.ColumnHeader();
			this.colScanOrder = new System.Windows.Forms.ColumnHeader();
			this.colProgramOrder = new System.Windows.Forms.ColumnHeader();
			this.popDevices = new System.Windows.Forms.ContextMenu();
			this.pnlDevicesHeader = new System.Windows.Forms.Panel();
			this.lblDevices = new System.Windows.Forms.Label();
			this.tmrDisplayParts = new System.Windows.Forms.Timer(this.components);
			this.colFixed = new System.Windows.Forms.ColumnHeader();
			this.pnlContainer.SuspendLayout();
			this.pnlPartAndChecks.SuspendLayout();
			this.tbcPages.SuspendLayout();
			this.tabDeviceParts.SuspendLayout();
			this.tabDeviceInfo.SuspendLayout();
			this.pnlDevices.SuspendLayout();
			this.pnlDevicesHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.pnlPartAndChecks,
																					   this.splDeviceDevicePart,
																					   this.pnlDevices});
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(760, 422);
			this.pnlContainer.TabIndex = 5;
			// 
			// pnlPartAndChecks
			// 
			this.pnlPartAndChecks.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.tbcPages});
			this.pnlPartAndChecks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPartAndChecks.Location = new System.Drawing.Point(0, 138);
			this.pnlPartAndChecks.Name = "pnlPartAndChecks";
			this.pnlPartAndChecks.Size = new System.Drawing.Size(760, 284);
			this.pnlPartAndChecks.TabIndex = 8;
			// 
			// tbcPages
			// 
			this.tbcPages.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.tabDeviceParts,
																				  this.tabDeviceInfo});
			this.tbcPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcPages.Location = new System.Drawing.Point(0, 0);
			this.tbcPages.Name = "tbcPages";
			this.tbcPages.SelectedIndex = 0;
			this.tbcPages.Size = new System.Drawing.Size(760, 284);
			this.tbcPages.TabIndex = 8;
			this.tbcPages.SelectedIndexChanged += new System.EventHandler(this.tbcPages_SelectedIndexChanged);
			// 
			// tabDeviceParts
			// 
			this.tabDeviceParts.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.lvwDeviceParts});
			this.tabDeviceParts.Location = new System.Drawing.Point(4, 22);
			this.tabDeviceParts.Name = "tabDeviceParts";
			this.tabDeviceParts.Size = new System.Drawing.Size(752, 258);
			this.tabDeviceParts.TabIndex = 0;
			this.tabDeviceParts.Text = "DeviceParts";
			// 
			// lvwDeviceParts
			// 
			this.lvwDeviceParts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.colPart,
																							 this.colLinked,
																							 this.colFixed,
																							 this.colKind,
																							 this.colDevice,
																							 this.colLocation,
																							 this.colType});
			this.lvwDeviceParts.ContextMenu = this.popDeviceParts;
			this.lvwDeviceParts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwDeviceParts.FullRowSelect = true;
			this.lvwDeviceParts.HideSelection = false;
			this.lvwDeviceParts.Location = new System.Drawing.Point(0, 0);
			this.lvwDeviceParts.Name = "lvwDeviceParts";
			this.lvwDeviceParts.Size = new System.Drawing.Size(752, 258);
			this.lvwDeviceParts.TabIndex = 2;
			this.lvwDeviceParts.View = System.Windows.Forms.View.Details;
			this.lvwDeviceParts.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwDeviceParts_KeyDown);
			this.lvwDeviceParts.DoubleClick += new System.EventHandler(this.lvwDeviceParts_DoubleClick);
			this.lvwDeviceParts.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwDeviceParts_ColumnClick);
			this.lvwDeviceParts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvwDeviceParts_MouseMove);
			this.lvwDeviceParts.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvwDeviceParts_ItemDrag);
			// 
			// colPart
			// 
			this.colPart.Text = "Part";
			this.colPart.Width = 123;
			// 
			// colLinked
			// 
			this.colLinked.Text = "Linked";
			this.colLinked.Width = 90;
			// 
			// colDevice
			// 
			this.colDevice.Text = "Device";
			this.colDevice.Width = 99;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 112;
			// 
			// colKind
			// 
			this.colKind.Text = "Kind";
			this.colKind.Width = 98;
			// 
			// colLocation
			// 
			this.colLocation.Text = "Location";
			this.colLocation.Width = 125;
			// 
			// popDeviceParts
			// 
			this.popDeviceParts.Popup += new System.EventHandler(this.popDeviceParts_Popup);
			// 
			// tabDeviceInfo
			// 
			this.tabDeviceInfo.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.pnlBrowser});
			this.tabDeviceInfo.Location = new System.Drawing.Point(4, 22);
			this.tabDeviceInfo.Name = "tabDeviceInfo";
			this.tabDeviceInfo.Size = new System.Drawing.Size(752, 258);
			this.tabDeviceInfo.TabIndex = 1;
			this.tabDeviceInfo.Text = "DeviceInfo";
			// 
			// pnlBrowser
			// 
			this.pnlBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBrowser.Location = new System.Drawing.Point(0, 0);
			this.pnlBrowser.Name = "pnlBrowser";
			this.pnlBrowser.Size = new System.Drawing.Size(752, 258);
			this.pnlBrowser.TabIndex = 0;
			// 
			// splDeviceDevicePart
			// 
			this.splDeviceDevicePart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splDeviceDevicePart.Dock = System.Windows.Forms.DockStyle.Top;
			this.splDeviceDevicePart.Location = new System.Drawing.Point(0, 128);
			this.splDeviceDevicePart.Name = "splDeviceDevicePart";
			this.splDeviceDevicePart.Size = new System.Drawing.Size(760, 10);
			this.splDeviceDevicePart.TabIndex = 7;
			this.splDeviceDevicePart.TabStop = false;
			this.splDeviceDevicePart.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splDeviceDevicePart_SplitterMoved);
			this.splDeviceDevicePart.DoubleClick += new System.EventHandler(this.splDeviceDevicePart_DoubleClick);
			// 
			// pnlDevices
			// 
			this.pnlDevices.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvwDevices,
																					this.pnlDevicesHeader});
			this.pnlDevices.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlDevices.Location = new System.Drawing.Point(0, 0);
			this.pnlDevices.Name = "pnlDevices";
			this.pnlDevices.Size = new System.Drawing.Size(760, 128);
			this.pnlDevices.TabIndex = 4;
			// 
			// lvwDevices
			// 
			this.lvwDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.colDeviceName,
																						 this.colPower,
																						 this.colSecurity,
																						 this.colLinkChanged,
																						 this.colDeviceType,
																						 this.colDeviceLocation,
																						 this.colAddress,
																						 this.colScanOrder,
																						 this.colProgramOrder});
			this.lvwDevices.ContextMenu = this.popDevices;
			this.lvwDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwDevices.FullRowSelect = true;
			this.lvwDevices.HideSelection = false;
			this.lvwDevices.Location = new System.Drawing.Point(0, 16);
			this.lvwDevices.Name = "lvwDevices";
			this.lvwDevices.Size = new System.Drawing.Size(760, 112);
			this.lvwDevices.TabIndex = 1;
			this.lvwDevices.View = System.Windows.Forms.View.Details;
			this.lvwDevices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwDevices_KeyDown);
			this.lvwDevices.DoubleClick += new System.EventHandler(this.lvwDevices_DoubleClick);
			this.lvwDevices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwDevices_ColumnClick);
			this.lvwDevices.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvwDevices_MouseMove);
			this.lvwDevices.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvwDevices_ItemDrag);
			this.lvwDevices.Enter += new System.EventHandler(this.lvwDevices_Enter);
			this.lvwDevices.SelectedIndexChanged += new System.EventHandler(this.lvwDevices_SelectedIndexChanged);
			// 
			// colDeviceName
			// 
			this.colDeviceName.Text = "Device Name";
			this.colDeviceName.Width = 117;
			// 
			// colPower
			// 
			this.colPower.Text = "Powered";
			this.colPower.Width = 86;
			// 
			// colSecurity
			// 
			this.colSecurity.Text = "Security";
			this.colSecurity.Width = 100;
			// 
			// colLinkChanged
			// 
			this.colLinkChanged.Text = "Changed";
			// 
			// colDeviceType
			// 
			this.colDeviceType.Text = "Device Type";
			this.colDeviceType.Width = 111;
			// 
			// colDeviceLocation
			// 
			this.colDeviceLocation.Text = "Device Location";
			this.colDeviceLocation.Width = 96;
			// 
			// colAddress
			// 
			this.colAddress.Text = "Address";
			this.colAddress.Width = 62;
			// 
			// colScanOrder
			// 
			this.colScanOrder.Text = "Scan Order";
			this.colScanOrder.Width = 128;
			// 
			// colProgramOrder
			// 
			this.colProgramOrder.Text = "Program Order";
			this.popDevices.Popup += new System.EventHandler(this.popDevices_Popup);
			// 
			// pnlDevicesHeader
			// 
			this.pnlDevicesHeader.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.lblDevices});
			this.pnlDevicesHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlDevicesHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlDevicesHeader.Name = "pnlDevicesHeader";
			this.pnlDevicesHeader.Size = new System.Drawing.Size(760, 16);
			this.pnlDevicesHeader.TabIndex = 0;
			// 
			// lblDevices
			// 
			this.lblDevices.AutoSize = true;
			this.lblDevices.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblDevices.Location = new System.Drawing.Point(0, 0);
			this.lblDevices.Name = "lblDevices";
			this.lblDevices.Size = new System.Drawing.Size(45, 16);
			this.lblDevices.TabIndex = 0;
			this.lblDevices.Text = "Devices";
			// 
			// tmrDisplayParts
			// 
			this.tmrDisplayParts.Tick += new System.EventHandler(this.tmrDisplayParts_Tick);
			// 
			// colFixed
			// 
			this.colFixed.Text = "Fixed";
			// 
			// frmDeviceViews
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(760, 422);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		 this.pnlContainer});
			this.KeyPreview = true;
			this.Name = "frmDeviceViews";
			this.Text = "frmDeviceViews";
			this.Closed += new System.EventHandler(this.frmDeviceViews_Closed);
			this.pnlContainer.ResumeLayout(false);
			this.pnlPartAndChecks.ResumeLayout(false);
			this.tbcPages.ResumeLayout(false);
			this.tabDeviceParts.ResumeLayout(false);
			this.tabDeviceInfo.ResumeLayout(false);
			this.pnlDevices.ResumeLayout(false);
			this.pnlDevicesHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
      #endregion

		#region Tooltip

		/// <summary>
		/// Turns the tooltip off when the option is disabled. Otherwise it shows the description of
		/// the device under the cursor, and for a part row it shows the description of the part's
		/// owner.
		/// </summary>
		private void mSetTooltip(ToolTip oToolTip, ListView oListView,
                               System.Windows.Forms.MouseEventArgs e)
		{
			if (Globals.poOptions.pbShowDeviceTooltip == false)
			{
				oToolTip.Active = false;
			}
			else
			{
				oToolTip.Active = true;

            // With no row under the cursor, or a row without a Tag, the tooltip text is emptied.
            ListViewItem oItem = oListView.GetItemAt(e.X, e.Y);
            if (oItem == null)
            {
               oToolTip.SetToolTip(oListView, String.Empty);
               return;
            }
            if (oItem.Tag == null)
            {
               oToolTip.SetToolTip(oListView, String.Empty);
               return;
            }
               
            //Description should be only for devices, but device part can have own caption, which should be also
            //,as it is not device specific caption but part specific caption/
            Device oDev;
            if (oItem.Tag is DevicePart)
            {
               DevicePart oPart = oItem.Tag as DevicePart;
               oDev = oPart.poOwner;
            }
            else oDev = oItem.Tag as Device;

				// Runs on every mouse move and sets the text even when the same row is still under
				// the cursor.
				oToolTip.SetToolTip(oListView, oDev.psDescription);

			}
		}

		#endregion

		#endregion
		#endregion

      #region Display methods
      /// <summary>
      /// Display the items of the passed device list. Clears the
      /// list view first, if the device list is empty nothing will be displayed.
      /// </summary>
      /// <param name="oView">List view to fill.</param>
      /// <param name="oParts">device list to display.</param>
      public void gDisplayPartsFromList(ListView oView,
                                        DevicePartList oParts)
      {
         // Remembers the passed list in foDevicePartList, so gRefreshParts shows this list again
         // instead of the selected devices' parts.
         int iSelIndex = -1;

         foDevicePartList = oParts;
         oView.BeginUpdate();

         DevicePart oSelectedDeviceParts = null;
         
         // The first selected part is remembered by reference, so the same part can be reselected
         // after the refill.
         if (oView.SelectedItems.Count > 0)
            oSelectedDeviceParts = oView.SelectedItems[0].Tag as DevicePart;

         try
         {
            oView.Items.Clear();
            // A null list leaves the view empty and sets foDevicePartList to null, which puts
            // gRefreshParts back into selected-devices mode. EndUpdate still runs from finally.
            if (oParts == null) return;

            foreach (DevicePart oPart in oParts)
            {
               // Modules without module data are not listed. Inactive parts are not filtered here,
               // unlike in mDisplayParts.
               if (oPart.gbIsModule() && oPart.poModuleData == null) continue;

               ListViewItem oLVI = goAddDevicePartToListView(oView, oPart);
               if (oPart == oSelectedDeviceParts)
               {
                  oLVI.Selected = true;
                  iSelIndex = oLVI.Index;
               }
            }
         }
         finally
         {
            oView.EndUpdate();
         }
         // Scrolls to the reselected part once updating has ended.
         if (iSelIndex > -1) oView.EnsureVisible(iSelIndex);
      }

      /// <summary>
      /// Display the parts of devices, which are currently selected in lvwDevices. Clears the
      /// part view list first.
      /// </summary>
      private void mDisplayParts(ListView oView)
      {
         // Clearing the list reference keeps gRefreshParts in selected-devices mode.
         foDevicePartList = null;
         int iSelIndex = -1;

         DevicePart oSelectedDeviceParts = null;

         if (oView.SelectedItems.Count > 0)
            oSelectedDeviceParts = oView.SelectedItems[0].Tag as DevicePart;

         oView.BeginUpdate();
         try
         {
            // Rows are added device by device, in the order of the device selection.
            oView.Items.Clear();

            foreach (ListViewItem oLvi in lvwDevices.SelectedItems)
            {
               Device oDev = oLvi.Tag as Device;
               // A selected row without a Device tag ends the fill. The rows added so far stay,
               // and no scroll to the selection happens.
               if (oDev == null) return;

               foreach (DevicePart oPart in oDev.poDeviceParts.poPartsList)
               {
                  // Modules without module data and inactive parts are left out.
                  if (oPart.gbIsModule() && oPart.poModuleData == null) continue;

                  if (!oPart.pbActive) { continue; }

                  ListViewItem oLVI = goAddDevicePartToListView(oView, oPart);
                  if (oPart == oSelectedDeviceParts)
                  {
                     oLVI.Selected = true;
                     iSelIndex = oLVI.Index;
                  }
               }
            }
         }
         finally
         {
            oView.EndUpdate();
         }
         // Brings the reselected part into view.
         if (iSelIndex > -1) oView.EnsureVisible(iSelIndex);
      }

      /// <summary>
      /// Display the parts of the passed device. Clears the
      /// part list first.
      /// Selects also the device, so the device could be selected there.
      /// </summary>
      /// <param name="oView">List view to fill.</param>
      /// <param name="oDev">device to show.</param>
      public void gDisplayParts(ListView oView, Device oDev)
      {
         // Selects only the passed device's row, and with null deselects all rows. Each change
         // raises lvwDevices_SelectedIndexChanged, so the timer later refills the parts list from
         // the selection again.
         foreach (ListViewItem oLVI in lvwDevices.Items)
         {
            oLVI.Selected = (oLVI.Tag == oDev);
         }

         foDevicePartList = null;
         DevicePart oSelectedDeviceParts = null;

         if (oView.SelectedItems.Count > 0)
            oSelectedDeviceParts = oView.SelectedItems[0].Tag as DevicePart;
			
         oView.BeginUpdate();
         try
         {
            oView.Items.Clear();

            // A null device leaves the parts list empty.
            if (oDev == null) return;

            foreach (DevicePart oPart in oDev.poDeviceParts.poPartsList)
            {
               if (oPart.gbIsModule() && oPart.poModuleData == null) continue;

               if (!oPart.pbActive) { continue; }

               ListViewItem oLVI = goAddDevicePartToListView(oView, oPart);

               // The previously selected part is reselected without scrolling to it.
               if (oPart == oSelectedDeviceParts) oLVI.Selected = true;
            }
         }
         finally
         {
            oView.EndUpdate();
         }
      }
      #endregion

      #region Refreshing
      /// <summary>
      /// Refills the device list and the part list.
      /// </summary>
      public void gRefreshDeviceList()
      {
         // Refills devices from the global list while keeping the selection. It then refreshes
         // parts in the current mode and clears the info page rather than reloading it.
         gDisplayDeviceFromList(lvwDevices, Globals.poDevices);
         gRefreshParts();
         gUpdateDeviceInfo(null);
      }

      /// <summary>
      /// Refills the part list, either from the current part list or
      /// from the selected devices.
      /// </summary>
      public void gRefreshParts()
      {
         // With no stored list, the parts of the selected devices are shown. Otherwise the stored
         // list is shown again.
         if (foDevicePartList == null) mDisplayParts(lvwDeviceParts);
         else gDisplayPartsFromList(lvwDeviceParts, foDevicePartList);
      }

      #region Obsolete - old display system
      /// <summary>
      /// Clears the DevicePartList, reset the list view content and 
      /// set a flag to display the parts of the selected devices.
      /// </summary>
      public void gClearPartList()
      {
         // Only acts when a passed list is being shown. It then switches back to the selected
         // devices' parts.
         if (foDevicePartList != null)
            {
                foDevicePartList = null;
                gRefreshParts();
            }
      }
      #endregion
      /// <summary>
      /// Empty the lists and the device info page.
      /// </summary>
      public void gClear()
      {
         // Empties both lists without raising a refresh. The info page is cleared only if the
         // browser already exists.
         foDevicePartList = null;

         lvwDeviceParts.Items.Clear();
         lvwDevices.Items.Clear();
         mClearHtml();
      }
      #endregion

      #region impl: ITest

      /// <summary>
      /// Empty ITest member.
      /// </summary>
      public void DisplayDialog()
      {
      }

      #endregion
      #region Implementation of IDocHostUIHandler
      /// <summary>
      /// Returning 0 (S_OK) tells MSHTML the context menu was handled, so the browser shows none of
      /// its own on the info page.
      /// </summary>
      public uint ShowContextMenu(uint dwID, ref tagPOINT ppt,
         [MarshalAs(UnmanagedType.IUnknown)]  object pcmdtReserved,
         [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved)
      {
         return 0;
      }

      /// <summary>
      /// Host callbacks that take no action.
      /// </summary>
      public void GetHostInfo(ref DOCHOSTUIINFO pInfo) {}

      public void ShowUI(uint dwID,
                  [MarshalAs(UnmanagedType.Interface)] IntPtr pActiveObject,
                  [MarshalAs(UnmanagedType.Interface)] IntPtr pCommandTarget,
                  [MarshalAs(UnmanagedType.Interface)] IntPtr pFrame,
                  [MarshalAs(UnmanagedType.Interface)] IntPtr pDoc)
      {}

      public void HideUI() {}
      public void UpdateUI() {}
      public void EnableModeless(int fEnable) {}
      public void OnDocWindowActivate(int fActivate) {}
      public void OnFrameWindowActivate(int fActivate) {}

      public void ResizeBorder(ref tagRECT prcBorder,
         [MarshalAs(UnmanagedType.Interface)] IntPtr pUIWindow, int fRameWindow) {}
      public void TranslateAccelerator(ref tagMSG lpmsg,
                                       ref Guid pguidCmdGroup, uint nCmdID) {}
      public void GetOptionKeyPath(ref string pchKey, uint dw) {}

      public void GetDropTarget(
         [MarshalAs(UnmanagedType.Interface)] IntPtr pDropTarget,
         [MarshalAs(UnmanagedType.Interface)] ref IntPtr ppDropTarget) {}

      /// <summary>
      /// Gives page script this form as window.external.
      /// </summary>
      public void GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch)
      {
         ppDispatch = this;
      }

      public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut) {}

      public void FilterDataObject(IDataObject pDO,
                                   ref IDataObject ppDORet) {}
      #endregion
   }
}
