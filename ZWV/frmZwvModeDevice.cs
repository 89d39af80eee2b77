/*
 * Shows the devices of the current device system in two lists, active devices and a wastebasket of
 * ignored ones, with the channels (device parts) of the selected devices listed below them. A
 * selection change in either device list restarts tmrDisplayParts, and the tick rebuilds the parts
 * list from the selection of whichever device tab is showing. Callers can also push in a
 * ready-made part list through gDisplayPartsFromList; it is kept in foDevicePartList, and
 * gRefreshParts then rebuilds from that list instead of from the selection. Column widths and the
 * height of the device panel are read from the active Desktop at construction and written back
 * when the form closes or the splitter moves. Both context menus are built in code, and their
 * enabled and visible states are worked out again on every popup, with menu entries supplied by
 * the first selected device appended each time. Menu actions that change data call gProjectChanged
 * and refresh the lists and the topology tree.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Quabemex;
using Quabemex.Components;
using Briritor;
using Briritor.Common;
using Briritor.Data;
using Devices;

namespace ZWV
{
	/// <summary>
	/// Zusammenfassung für frmDeviceViews.
	/// </summary>
	public class frmZwvModeDevice : System.Windows.Forms.Form
	{
		#region Constants
		
		/// <summary>
		/// Section names and key names for the Desktop store, used in pairs with gWriteInteger in
		/// mSaveDesktop and with giReadInteger in mLoadDesktop.
		/// </summary>
		private const string csSectionLvwDevices = "lvwdevices";
		private const string csSectionLvwBasket = "lvwbasket";
		/// <summary>
		/// The device keys are used under both the lvwdevices and the lvwbasket sections, so the
		/// two lists keep separate widths under the same key names.
		/// </summary>
		private const string csKeyLvwDeviceNameWidth = "namewidth";
		private const string csKeyLvwDeviceTypeWidth = "typewidth";
		private const string csKeyLvwDeviceSecurityWidth = "securitywidth";
		private const string csKeyLvwDeviceLocationWidth = "locationwidth";
		private const string csKeyLvwDeviceAddressWidth = "addresswidth";
		private const string csKeyLvwDeviceScanOrder = "scanorderwidth";		
		private const string csKeyLvwDevicePower = "powerwidth";
		private const string csKeyLvwDeviceLinkChanged = "linkchangedwidth";
		private const string csKeyLvwDeviceProgramOrder = "programorderwidth";
		private const string csSectionLvwDeviceParts = "lvwdeviceparts";
		private const string csKeyLvwDevicePartsPart = "partwidth";
		private const string csKeyLvwDevicePartsDevice = "devicewidth";
		/// <summary>
		/// Same key text as csKeyLvwDeviceTypeWidth, but it is written under
		/// csSectionLvwDeviceParts, so the two values do not collide.
		/// </summary>
		private const string csKeyLvwDevicePartsType = "typewidth";
		private const string csKeyLvwDevicePartsKind = "kindwidth";
		private const string csKeyLvwDevicePartsLocation = "locationwidth";
		private const string csKeyLvwDevicePartsLinked = "linkedwidth";
		private const string csKeyLvwDevicePartsFixed = "fixedwidth";
		/// <summary>
		/// Public, unlike the other names, so code outside this class can use the same layout
		/// section.
		/// </summary>
		public const string csSectionDeviceViewLayout = "deviceviewlayout";
		private const string csKeyPanelDevicesHeight = "paneldevicesheight";
		public const string csKeySelectedTab = "selectedtab";
		private const string csWebBlank = "about:blank";
		/// <summary>
		/// The ciDefault values are read only by gResetLayout; most of them equal the widths the
		/// designer sets in InitializeComponent.
		/// </summary>
		private const int ciDefaultDevicesHeight = 128;
		private const int ciDefaultColDeviceNameWidth = 117;
		private const int ciDefaultColDeviceTypeWidth = 111;
		private const int ciDefaultColSecurityWidth = 100;
		private const int ciDefaultColDeviceLocationWidth = 96;
		private const int ciDefaultColPartsWidth = 97;
		private const int ciDefaultColAddressWidth = 62;
		private const int ciDefaultColScanOrderWidth = 128;
		private const int ciDefaultColPowerWidth = 86;
		private const int ciDefaultColLinkChangedWidth = 60;
		private const int ciDefaultColProgramOrderWidth = 60;
		/// <summary>
		/// 117 + 6 = 123, the designer width of colPart.
		/// </summary>
		private const int ciDefaultColDevicePartsPart = 117 + 6;
		private const int ciDefaultColDevicePartsDevice = 99;
		/// <summary>
		/// 111 + 1 = 112, the designer width of colType.
		/// </summary>
		private const int ciDefaultColDevicePartsType = 111 + 1;
		private const int ciDefaultColDevicePartsKind = 98;
		/// <summary>
		/// 96 + 29 = 125, the designer width of colLocation.
		/// </summary>
		private const int ciDefaultColDevicePartsLocation = ciDefaultColDeviceLocationWidth + 29;
		private const int ciDefaultColDevicePartsLinked = 90;
		private const int ciDefaultColDevicePartsFixed = 90;
		#endregion
		#region Component Designer-Variablen
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		
		public System.Windows.Forms.Splitter splDeviceDevicePart;
		private System.Windows.Forms.ColumnHeader colPart;
		private System.Windows.Forms.ColumnHeader colKind;
		private System.Windows.Forms.ColumnHeader colLinked;
		/// <summary>
		/// Used as a debounce: the selection handlers restart it, and its Tick rebuilds the parts
		/// list once and then switches the timer off.
		/// </summary>
		private System.Windows.Forms.Timer tmrDisplayParts;
		private System.Windows.Forms.TabPage tabDeviceParts;
		/// <summary>
		/// Holds only tabDeviceParts; mInitializeContainer and gResetLayout select index 0 of it.
		/// </summary>
		public System.Windows.Forms.TabControl tbcPages;
		public System.Windows.Forms.ListView lvwDevices;
		private System.Windows.Forms.ColumnHeader colDeviceName;
		private System.Windows.Forms.ColumnHeader colPower;
		private System.Windows.Forms.ColumnHeader colSecurity;
		private System.Windows.Forms.ColumnHeader colLinkChanged;
		private System.Windows.Forms.ColumnHeader colDeviceType;
		private System.Windows.Forms.ColumnHeader colDeviceLocation;
		private System.Windows.Forms.ColumnHeader colAddress;
		private System.Windows.Forms.ColumnHeader colScanOrder;
		private System.Windows.Forms.ColumnHeader colProgramOrder;
		private System.Windows.Forms.TabPage tabDevices;
		/// <summary>
		/// Holds tabDevices and tabWasteBasket; moActiveList picks the device list from its
		/// selected tab, and gBasketVisible can leave just one of the two tabs in it.
		/// </summary>
		private System.Windows.Forms.TabControl tbcDevices;
		private System.Windows.Forms.TabPage tabWasteBasket;
		public System.Windows.Forms.ListView lvwBasketDevices;
		private System.Windows.Forms.ColumnHeader colBasketName;
		private System.Windows.Forms.ColumnHeader colBasketPowered;
		private System.Windows.Forms.ColumnHeader colBasketSecurity;
		private System.Windows.Forms.ColumnHeader colBasketChanged;
		private System.Windows.Forms.ColumnHeader colBasketDeviceType;
		private System.Windows.Forms.ColumnHeader colBasketDeviceLoc;
		private System.Windows.Forms.ColumnHeader colBasketAddress;
		private System.Windows.Forms.ColumnHeader colBasketScanOrder;
		private System.Windows.Forms.ColumnHeader colBasketProgramOrder;
		private System.Windows.Forms.ColumnHeader colFixed;
		public System.Windows.Forms.ListView lvwDeviceParts;
		public System.Windows.Forms.Panel pnlContainer;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colLocation;
		/// <summary>
		/// Container of the designer components; the timer is created with it, so Dispose releases
		/// the timer too.
		/// </summary>
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Panel pnlDevices;
		public System.Windows.Forms.Panel pnlPartAndChecks;
		private System.Windows.Forms.ColumnHeader colDevice;
		/// <summary>
		/// Context menu of the parts list; mBuildMenu fills it, and popDeviceParts_Popup sets each
		/// item's state.
		/// </summary>
		private System.Windows.Forms.ContextMenu popDeviceParts;
		/// <summary>
		/// Created in mInitializeContainer rather than by the designer; the mouse-move handlers of
		/// both device lists share this one tooltip.
		/// </summary>
		public ToolTip tlpDevices;
		public ToolTip tlpDeviceParts;
		
		private IconMenuItem miDeviceProperties;
		private IconMenuItem miDeviceSorting;
		private IconMenuItem miDeviceSearching;
		private IconMenuItem miDeviceSearch;
		private IconMenuItem miDeviceSearchNext;
		private IconMenuItem miDeviceSearchPrevious;
		private IconMenuItem miSelectDeviceAll;
		private IconMenuItem miDeselectDeviceAll;
		private IconMenuItem miReverseDeviceSelection;
		private IconMenuItem miDeviceIgnore;
		private IconMenuItem miDeviceIgnoreReset;
		private IconMenuItem miDeviceSetOrder;
		private IconMenuItem miDeviceProgramSelected;
		private IconMenuItem miDeviceRediscoverySelected;
		private IconMenuItem miSelectPartAll;
		private IconMenuItem miDeselectPartAll;
		private IconMenuItem miReversePartSelection;
		private System.Windows.Forms.ContextMenu popDevices;
		private IconMenuItem miPartsProperties;
		private IconMenuItem miPartsSorting;
		private IconMenuItem miPartsLocation;
		private IconMenuItem miPartsLocationSelect;
		private IconMenuItem miPartsLocationPosition;
		private IconMenuItem miPartsSearching;
		private IconMenuItem miPartsSearch;
		private IconMenuItem miPartsSearchNext;
		private IconMenuItem miPartsSearchPrevious;
		private IconMenuItem miModuleRemove;
		private IconMenuItem miPartsFixedToggle;
		#endregion
		#region Variables
		private int fiHeight;
		/// <summary>
		/// Warning shown by miPartsPosition_Click when the chosen topology node is no device
		/// container.
		/// </summary>
		private string fsMsgNotDeviceContainer = "Selected node is not device container!";
		/// <summary>
		/// Confirmation text for removing modules; mLocalize passes this text along with its ids to
		/// Localizer.gsText and keeps the result.
		/// </summary>
		private string fsMsgDeleteSelectedFBlock = "Delete selected Modules and their links?";
		/// <summary>
		/// Text for the Linked column of a linked part; mLocalize replaces it with the localized
		/// text.
		/// </summary>
		string fsLinked = "linked";
		string fsFixedYes = "fixed";
		/// <summary>
		/// Base caption of the parts tab, empty until mLocalize runs; mDisplayParts appends the
		/// device name to it.
		/// </summary>
		string fsChannels = "";
		/// <summary>
		/// When not null, the parts list shows this list instead of the parts of the selected
		/// devices; gRefreshParts branches on it, and every display method other than
		/// gDisplayPartsFromList resets it to null.
		/// </summary>
		DevicePartList foDevicePartList=null;
		#endregion
		
		/// <summary>
		/// InitializeComponent must run first, because mInitializeContainer works on the list
		/// views, columns and menus it creates.
		/// </summary>
		public frmZwvModeDevice()
		{
			// Erforderlich für die Windows Form-Designerunterstützung
			this.InitializeComponent();

			// Sets up sorters, images, menus, stored layout, localization and tooltips.
			mInitializeContainer();
		}

		/// <summary>
		/// The base call runs whether disposing is true or false; only the component container is
		/// released here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Properties
		public int piHeight
		{		
			get
			{
				return fiHeight;
			}
			set
			{
				fiHeight=value;
			}
		}
		#endregion
		#region Helper Methods
		/// <summary>
		/// Adds one row for a part; the sub-items are added in column order Part, Linked, Fixed,
		/// Kind, Device, Location, Type, so this order must match the column order of
		/// lvwDeviceParts.
		/// </summary>
		private ListViewItem moAddDevicePartToListView(System.Windows.Forms.ListView oView,DevicePart oPart)
		{
			ListViewItem loItem=new ListViewItem();
			Device loDevice=oPart.poOwner;
			
			loItem.Text=oPart.psName;
			// Every handler of the parts list casts Tag back to DevicePart, so each row must carry
			// its part here.
			loItem.Tag=oPart;
			
			// The link state is read once and used both for the Linked text and for the link icon
			// below.
			bool lbIsLinked=CApplication.poApp.poLinkControler.gbPartIsLinked(oPart);
			
			if (lbIsLinked)
				loItem.SubItems.Add(fsLinked);
			else
				loItem.SubItems.Add("");

			if (oPart.pbFixedView)
				loItem.SubItems.Add(fsFixedYes);
			else
				loItem.SubItems.Add("");

			loItem.SubItems.Add(PartKind.gsKindToLocalizedText(oPart.peKind));	
			loItem.SubItems.Add(oPart.poOwner.psName);	
			loItem.SubItems.Add(oPart.psLogicalLocationText);	
			loItem.SubItems.Add(oPart.poOwner.psDeviceName);	
			
			// The small icon index of the part is used; mUpdatePartIcons reads the same property
			// to refresh it later.
			loItem.ImageIndex=oPart.piIconSmallIndex;
			// Element dem Geräte View hinzufügen
			oView.Items.Add(loItem);

			// Sub-item 1 is the Linked column, so the link icon sits next to the linked text.
			if (lbIsLinked)
				ListViewUt.gSetSubItemImage(loItem,1,IconManagers.oSmall.iSmallLinkIconIndex);

			// Callers use the returned row to restore the earlier selection.
			return loItem;
		}
		
		
		/// <summary>
		/// Selection commands of the parts menu act on lvwDeviceParts only.
		/// </summary>
		private void miSelectPartsAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedChange(lvwDeviceParts,true);
		}

		private void miDeselectPartsAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedChange(lvwDeviceParts,false);
		}

		private void miReversePartsSelection_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedReverse(lvwDeviceParts);
		}

		/// <summary>
		/// The device selection commands act on whichever device list is showing, devices or
		/// wastebasket.
		/// </summary>
		private void miSelectDeviceAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedChange(moActiveList(),true);
		}

		private void miDeselectDeviceAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedChange(moActiveList(),false);
		}

		private void miReverseDeviceSelection_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSelectedReverse(moActiveList());
		}
		
		/// <summary>
		/// Sets up the lists after the designer has run; mBuildMenu must come before the localizer
		/// registration, because mLocalize sets the text of the menu items it creates.
		/// </summary>
		private void mInitializeContainer()
		{
			// Each list gets its own CColumnSorter; the column click handlers cast
			// ListViewItemSorter back to CColumnSorter, so another sorter type would make those
			// casts return null.
			lvwDeviceParts.ListViewItemSorter=new CColumnSorter();
			lvwDevices.ListViewItemSorter=new CColumnSorter();
			lvwBasketDevices.ListViewItemSorter=new CColumnSorter();
			
			lvwDeviceParts.LargeImageList=IconManagers.oLarge.poImageList;
			lvwDeviceParts.SmallImageList=IconManagers.oSmall.poImageList;
			
			// Device lists use the large device image list, the parts list uses the general large
			// list, and all three share the small image list.
			lvwDevices.LargeImageList=IconManagers.oDeviceLarge.poImageList;
			lvwDevices.SmallImageList=IconManagers.oSmall.poImageList;
			
			lvwBasketDevices.LargeImageList=IconManagers.oDeviceLarge.poImageList;
			lvwBasketDevices.SmallImageList=IconManagers.oSmall.poImageList;
			
			// Switches each list into a mode that can show icons in sub-items, which
			// moAddDevicePartToListView relies on for the link icon.
			ListViewUt.gSetListViewSubIconMode(lvwDeviceParts);
			ListViewUt.gSetListViewSubIconMode(lvwDevices);
			ListViewUt.gSetListViewSubIconMode(lvwBasketDevices);
			
			mBuildMenu();

			// Applies the stored column widths and panel height over the designer values.
			mLoadDesktop();
			
			// The localizer calls mLocalize to set every visible text of the form.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(this.mLocalize),LocalizePriority.lpDependOnDependent);
			
			// The tooltips are created here, so they are not part of the components container.
			tlpDevices=new System.Windows.Forms.ToolTip();
			tlpDeviceParts=new System.Windows.Forms.ToolTip();
			
			//show parts tab
			tbcPages.SelectedIndex=0;
		}
		
		/// <summary>
		/// Called from the Closed handler, so the current column widths are saved once the form is
		/// closed.
		/// </summary>
		private void mDeinitializeContainer()
		{
			mSaveDesktop();
		}
		
		/// <summary>
		/// Collects the selected Device rows of oView and passes them, with the full device list,
		/// to CZWVMethods.gFillDeviceListView; the last argument is true only when oView is the
		/// wastebasket list.
		/// </summary>
		private void mDisplayDeviceFromList(System.Windows.Forms.ListView oView,DeviceList oList)
		{
			DeviceList loDevs=new DeviceList(false);
			foreach (System.Windows.Forms.ListViewItem loItem in oView.Items)
			{
				if (!loItem.Selected)
				{
					continue;
				}
				// Rows whose Tag is not a Device are left out of the selection that is passed on.
				if (loItem.Tag is Device)
				{
					loDevs.giAddDevice(loItem.Tag as Device);
				}
			}
			
			CZWVMethods.gFillDeviceListView(oView,oList,loDevs,false,(oView==lvwBasketDevices));
		}
		
		/// <summary>
		/// Single place where the icon of a device row is chosen; mUpdateDeviceIcons uses it.
		/// </summary>
		private int miDeviceIconIndex(Device oDev)
		{
			return oDev.piIconSmallIndex;
		}
		
		/// <summary>
		/// Re-reads the icon index of every part row; the direct cast throws InvalidCastException
		/// if a row's Tag is not a DevicePart.
		/// </summary>
		private void mUpdatePartIcons()
		{
			for (int I=0;I<lvwDeviceParts.Items.Count;I++)
			{
				DevicePart loPart=(DevicePart)lvwDeviceParts.Items[I].Tag;
				lvwDeviceParts.Items[I].ImageIndex=loPart.piIconSmallIndex;
			}
		}
		
		/// <summary>
		/// Same for lvwDevices only; the wastebasket rows are not touched.
		/// </summary>
		private void mUpdateDeviceIcons()
		{
			for (int I=0;I<lvwDevices.Items.Count;I++)
			{
				Device loDev=(Device)lvwDevices.Items[I].Tag;
				lvwDevices.Items[I].ImageIndex=miDeviceIconIndex(loDev);
			}
		}
		
		/// <summary>
		/// Writes only the device panel height; the callers wrap it in gBeginUpdate and gEndUpdate.
		/// </summary>
		private void mSaveLayout(Desktop oDesktop)
		{
			oDesktop.gWriteInteger(csSectionDeviceViewLayout,csKeyPanelDevicesHeight,pnlDevices.Height);
		}
		
		/// <summary>
		/// Writes 25 column widths (9 device, 9 wastebasket, 7 parts) and the panel height.
		/// </summary>
		private void mSaveDesktop()
		{
			Desktop loDesktop=CApplication.poApp.poActiveDesktop;
			// The writes are batched between gBeginUpdate and gEndUpdate; the finally block ends
			// the batch even if a write throws.
			loDesktop.gBeginUpdate();
			try
			{
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceNameWidth,colDeviceName.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceTypeWidth,colDeviceType.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceSecurityWidth,colSecurity.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceLocationWidth,colDeviceLocation.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceAddressWidth,colAddress.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceScanOrder,colScanOrder.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDevicePower,colPower.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceLinkChanged,colLinkChanged.Width);
				loDesktop.gWriteInteger(csSectionLvwDevices,csKeyLvwDeviceProgramOrder,colProgramOrder.Width);
				// The wastebasket widths use the same keys as the device widths, but under
				// csSectionLvwBasket.
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceNameWidth,colBasketName.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceTypeWidth,colBasketDeviceType.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceSecurityWidth,colBasketSecurity.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceLocationWidth,colBasketDeviceLoc.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceAddressWidth,colBasketAddress.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceScanOrder,colBasketScanOrder.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDevicePower,colBasketPowered.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceLinkChanged,colBasketChanged.Width);
				loDesktop.gWriteInteger(csSectionLvwBasket,csKeyLvwDeviceProgramOrder,colBasketProgramOrder.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsPart,colPart.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsDevice,colDevice.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsType,colType.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsKind,colKind.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsLocation,colLocation.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsLinked,colLinked.Width);
				loDesktop.gWriteInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsFixed,colFixed.Width);

				mSaveLayout(loDesktop);
			}
			finally
			{
				loDesktop.gEndUpdate();
			}
		}
		
		/// <summary>
		/// Each read passes the current designer width as the default, so a missing key keeps that
		/// width; with no stored namewidth, colDeviceName stays at 117.
		/// </summary>
		private void mLoadDesktop()
		{
			Desktop loDesktop=CApplication.poApp.poActiveDesktop;

			colDeviceName.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceNameWidth,colDeviceName.Width);
			colDeviceType.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceTypeWidth,colDeviceType.Width);
			colSecurity.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceSecurityWidth,colSecurity.Width);
			colDeviceLocation.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceLocationWidth,colDeviceLocation.Width);
			colAddress.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceAddressWidth,colAddress.Width);
			colScanOrder.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceScanOrder,colScanOrder.Width);
			colPower.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDevicePower,colPower.Width);
			colLinkChanged.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceLinkChanged,colLinkChanged.Width);
			colProgramOrder.Width=loDesktop.giReadInteger(csSectionLvwDevices,csKeyLvwDeviceProgramOrder,colProgramOrder.Width);
			colBasketName.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceNameWidth,colBasketName.Width);
			colBasketDeviceType.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceTypeWidth,colBasketDeviceType.Width);
			colBasketSecurity.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceSecurityWidth,colBasketSecurity.Width);
			colBasketDeviceLoc.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceLocationWidth,colBasketDeviceLoc.Width);
			colBasketAddress.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceAddressWidth,colBasketAddress.Width);
			colBasketScanOrder.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceScanOrder,colBasketScanOrder.Width);
			colBasketPowered.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDevicePower,colBasketPowered.Width);
			colBasketChanged.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceLinkChanged,colBasketChanged.Width);
			colBasketProgramOrder.Width=loDesktop.giReadInteger(csSectionLvwBasket,csKeyLvwDeviceProgramOrder,colBasketProgramOrder.Width);
			colPart.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsPart,colPart.Width);
			colDevice.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsDevice,colDevice.Width);
			colType.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsType,colType.Width);
			colKind.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsKind,colKind.Width);
			colLocation.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsLocation,colLocation.Width);
			colLinked.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsLinked,colLinked.Width);
			colFixed.Width=loDesktop.giReadInteger(csSectionLvwDeviceParts,csKeyLvwDevicePartsFixed,colFixed.Width);
			// Without a stored value the panel keeps its designer height of 128.
			pnlDevices.Height=loDesktop.giReadInteger(csSectionDeviceViewLayout,csKeyPanelDevicesHeight,this.pnlDevices.Height);
			// During construction the lists have no rows yet, so these two loops do nothing then.
			mUpdateDeviceIcons();
			mUpdatePartIcons();
		}	
		
		/// <summary>
		/// Creates the menu items and places them in popDeviceParts and popDevices; the parts and
		/// device menus use the same shortcuts (CtrlA, CtrlF, F3, ShiftF3), but each item sits on
		/// its own context menu.
		/// </summary>
		private void mBuildMenu()
		{
			// The English captions are only initial texts; mLocalize overwrites most of them.
			miPartsSorting=new IconMenuItem("Sort...",new System.EventHandler(this.miPartsSort_Click),Briritor.Data.CIcons.poInstance.poIconSort,null);
			miPartsProperties=new IconMenuItem("Properties",new System.EventHandler(this.miPartsProperties_Click),Briritor.Data.CIcons.poInstance.poIconProperties,null);
			miPartsProperties.DefaultItem=true;
			miModuleRemove=new IconMenuItem("Remove Module",new System.EventHandler(this.miFBlockRemove_Click),Briritor.Data.CIcons.poInstance.poIconDelete,null);
			// Gets no click handler; its two sub-items carry the actions.
			miPartsLocation=new IconMenuItem("Location",null);
			miPartsLocationSelect=new IconMenuItem("Selected Logical View",new System.EventHandler(this.miPartsSelected_Click),null,null);
			miPartsLocationPosition=new IconMenuItem("Position...",new System.EventHandler(this.miPartsPosition_Click),null,null);
			// The Search parent and its Search... child call the same handler.
			miPartsSearching=new IconMenuItem("Search",new System.EventHandler(this.miPartsSearching_Click),Briritor.Data.CIcons.poInstance.poIconFind);
			miPartsSearch=new IconMenuItem("Search...",new System.EventHandler(this.miPartsSearching_Click),Briritor.Data.CIcons.poInstance.poIconFind,null,Shortcut.CtrlF);
			miPartsSearchNext=new IconMenuItem("Search next",new System.EventHandler(this.miPartsSearchingNext_Click),Briritor.Data.CIcons.poInstance.poIconFindNext,null,Shortcut.F3);
			miPartsSearchPrevious=new IconMenuItem("Search previous",new System.EventHandler(this.miPartsSearchingPrevious_Click),Briritor.Data.CIcons.poInstance.poIconFindPrev,null,Shortcut.ShiftF3);
			miSelectDeviceAll=new IconMenuItem("Select All",new System.EventHandler(this.miSelectDeviceAll_Click),null,null,Shortcut.CtrlA);
			miDeselectDeviceAll=new IconMenuItem("Deselect All",new System.EventHandler(this.miDeselectDeviceAll_Click),null,null);
			miReverseDeviceSelection=new IconMenuItem("Reverse Selection",new System.EventHandler(this.miReverseDeviceSelection_Click),null,null);
			miDeviceIgnore=new IconMenuItem("Move to the Wastebasket",new System.EventHandler(this.miDeviceIgnore_Click),null,null);
			miDeviceIgnoreReset=new IconMenuItem("Restore from the Wastebasket",new System.EventHandler(this.miDeviceRestoreIgnore_Click),null,null);
			miDeviceSetOrder=new IconMenuItem("Set Order...",new System.EventHandler(this.miDeviceSetOrder_Click),null,null);
			
			// The icons come from the device handler, looked up by action key.
			miDeviceProgramSelected=new IconMenuItem("Program selection",new System.EventHandler(this.miDeviceProgramSelected_Click),CZWVGlobals.poDeviceHandler.goGetHandlerActionIcon("act_Program"),null);
			miDeviceRediscoverySelected=new IconMenuItem("Rediscovery selection",new System.EventHandler(this.miDeviceRediscoverySelected_Click),CZWVGlobals.poDeviceHandler.goGetHandlerActionIcon("act_Rediscovery"),null);

			// Parts
			miSelectPartAll=new IconMenuItem("Select All",new System.EventHandler(this.miSelectPartsAll_Click),null,null,Shortcut.CtrlA);
			miDeselectPartAll=new IconMenuItem("Deselect All",new System.EventHandler(this.miDeselectPartsAll_Click),null,null);
			miReversePartSelection=new IconMenuItem("Reverse Selection",new System.EventHandler(this.miReversePartsSelection_Click),null,null);
			miDeviceSorting=new IconMenuItem("Sort...",new System.EventHandler(this.miDeviceSort_Click),Briritor.Data.CIcons.poInstance.poIconSort,null);
			miDeviceProperties=new IconMenuItem("Properties",new System.EventHandler(this.miDeviceProperties_Click),Briritor.Data.CIcons.poInstance.poIconProperties,null);
			miDeviceProperties.DefaultItem=true;
			miDeviceSearching=new IconMenuItem("Search",new System.EventHandler(this.miDeviceSearching_Click),Briritor.Data.CIcons.poInstance.poIconFind);
			miDeviceSearch=new IconMenuItem("Search...",new System.EventHandler(this.miDeviceSearching_Click),Briritor.Data.CIcons.poInstance.poIconFind,null,Shortcut.CtrlF);
			miDeviceSearchNext=new IconMenuItem("Search next",new System.EventHandler(this.miDeviceSearchingNext_Click),Briritor.Data.CIcons.poInstance.poIconFindNext,null,Shortcut.F3);
			miDeviceSearchPrevious=new IconMenuItem("Search previous",new System.EventHandler(this.miDeviceSearchingPrevious_Click),Briritor.Data.CIcons.poInstance.poIconFindPrev,null,Shortcut.ShiftF3);
			miPartsFixedToggle=new IconMenuItem("Toggle fixed",new System.EventHandler(this.miPartsFixedToggle_Click),null);
			miDeviceSearching.MenuItems.Add(miDeviceSearch);
			miDeviceSearching.MenuItems.Add(miDeviceSearchNext);
			miDeviceSearching.MenuItems.Add(miDeviceSearchPrevious);
			miPartsSearching.MenuItems.Add(miPartsSearch);
			miPartsSearching.MenuItems.Add(miPartsSearchNext);
			miPartsSearching.MenuItems.Add(miPartsSearchPrevious);
			popDeviceParts.MenuItems.Add(miPartsProperties);
			popDeviceParts.MenuItems.Add(miModuleRemove);
			popDeviceParts.MenuItems.Add(miPartsLocation);
			miPartsLocation.MenuItems.Add(miPartsLocationSelect);
			miPartsLocation.MenuItems.Add(miPartsLocationPosition);
			// An item with the text "-" is shown as a separator.
			popDeviceParts.MenuItems.Add(new IconMenuItem("-",null)); 
			popDeviceParts.MenuItems.Add(miSelectPartAll);
			popDeviceParts.MenuItems.Add(miDeselectPartAll);
			popDeviceParts.MenuItems.Add(miReversePartSelection);
			popDeviceParts.MenuItems.Add(new IconMenuItem("-",null));
			
			// Toggle fixed sits in its own group between two separators.
			popDeviceParts.MenuItems.Add(miPartsFixedToggle);
			popDeviceParts.MenuItems.Add(new IconMenuItem("-",null));
			
			popDeviceParts.MenuItems.Add(miPartsSorting);
			popDeviceParts.MenuItems.Add(miPartsSearching);
			// Devices
			popDevices.MenuItems.Add(miDeviceProperties);
			popDevices.MenuItems.Add(new IconMenuItem("-",null));
			popDevices.MenuItems.Add(miSelectDeviceAll);
			popDevices.MenuItems.Add(miDeselectDeviceAll);
			popDevices.MenuItems.Add(miReverseDeviceSelection);
			popDevices.MenuItems.Add(new IconMenuItem("-",null));			
			popDevices.MenuItems.Add(miDeviceSorting);
			popDevices.MenuItems.Add(miDeviceSearching);
			popDevices.MenuItems.Add(new IconMenuItem("-",null));
			// Order, program and rediscovery commands form one group; popDevices_Popup enables
			// them only for the active device list.
			popDevices.MenuItems.Add(miDeviceSetOrder);
			popDevices.MenuItems.Add(miDeviceProgramSelected);
			popDevices.MenuItems.Add(miDeviceRediscoverySelected);
			popDevices.MenuItems.Add(new IconMenuItem("-",null));
			// Only one of these two is visible at a time, depending on the active list.
			popDevices.MenuItems.Add(miDeviceIgnore);
			popDevices.MenuItems.Add(miDeviceIgnoreReset);
		}
		
		/// <summary>
		/// Sets or toggles pbFixedView on the parts of oView; with zero or one row selected it acts
		/// on every row, with two or more only on the selected ones. With 5 rows and 1 selected,
		/// all 5 change; with 3 selected, only those 3 change.
		/// </summary>
		private void mDoMassFixed(System.Windows.Forms.ListView oView,bool bNewState,bool bToogle)
		{
			bool lbAll=false;
			if (oView.SelectedItems.Count<=1)
				lbAll=true;
			foreach (System.Windows.Forms.ListViewItem loItem in oView.Items)
			{
				if ((!lbAll)&&(!loItem.Selected)) continue;
				// The as cast gives null for a row that is not a DevicePart, and the next line
				// then throws.
				DevicePart loDevPart=loItem.Tag as DevicePart;
				// When bToogle is true, bNewState is ignored and each part's flag is inverted.
				if (bToogle)
					loDevPart.pbFixedView=!loDevPart.pbFixedView;
				else
					loDevPart.pbFixedView=bNewState;
			}
			// Refreshes the link diagram, rebuilds the rows so the Fixed column shows the new
			// state, and marks the project changed.
			CApplication.poApp.gRefreshLinkDiagram();
			gRefreshParts();
			CApplication.poApp.gProjectChanged();
		}
		
		/// <summary>
		/// Inverts pbFixedView of the single selected part; with several selected it returns at
		/// once, and with none selected only the refresh calls run.
		/// </summary>
		private void miPartsFixedToggle_Click(object sender, System.EventArgs e)
		{
			if (lvwDeviceParts.SelectedItems.Count>1)
				return;
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDeviceParts.SelectedItems)
			{
				DevicePart loDevPart=loItem.Tag as DevicePart;
				loDevPart.pbFixedView=!loDevPart.pbFixedView;
			}
			CApplication.poApp.gRefreshLinkDiagram();
			gRefreshParts();
			CApplication.poApp.gProjectChanged();
		}
		
		/// <summary>
		/// The three mass handlers differ only in the arguments passed to mDoMassFixed.
		/// </summary>
		private void miPartsMassFixedAll_Click(object sender, System.EventArgs e)
		{
			mDoMassFixed(lvwDeviceParts,true,false);
		}

		private void miPartsMassUnfixedAll_Click(object sender, System.EventArgs e)
		{
			mDoMassFixed(lvwDeviceParts,false,false);
		}
		
		private void miPartsMassInvertFixed_Click(object sender, System.EventArgs e)
		{
			mDoMassFixed(lvwDeviceParts,false,true);
		}

		/// <summary>
		/// Removes the menu entries added for the previous device and appends those of oDev;
		/// entries added here carry a non-null Tag, while those built in mBuildMenu have none, and
		/// that is how the two kinds are told apart.
		/// </summary>
		private void mAddCustomDeviceMenu(Device oDev)
		{
			// remove old custom menu
			for (int I=popDevices.MenuItems.Count-1;I>=0;I--)
			{
				// The loop runs backwards, so removing an entry does not shift the entries still
				// to be visited.
				if (!(popDevices.MenuItems[I] is IconMenuItem))
					continue;

				IconMenuItem loItemIc=(IconMenuItem)popDevices.MenuItems[I];

				if (loItemIc.Tag==null)
					continue;
				
				popDevices.MenuItems.Remove(loItemIc);
			}
			
			// add nothing if no Device was selected
			if (oDev==null)
				return;
			
			// add nothing if Device is unknown
			if (oDev.pbUnknownDevice || oDev.pbIgnore)
				return;
			
			if (oDev.poMenuDeviceItems!=null)
			{
				if (oDev.poMenuDeviceItems.Count>0)
				{
					// The separator gets a Tag of -1 so the next cleanup removes it as well.
					IconMenuItem loItem=new IconMenuItem("-",null);
					loItem.Tag=-1;
					popDevices.MenuItems.Add(loItem);
				}

				// gBuildMenu puts a DeviceMenuItem in each new entry's Tag, which both marks the
				// entry for removal and carries the device for mDeviceMenuExtension_Click.
				gBuildMenu(popDevices.MenuItems,oDev.poMenuDeviceItems,oDev,new System.EventHandler(this.mDeviceMenuExtension_Click));
			}
		}
		
		/// <summary>
		/// Turns a list of DeviceMenuItem into menu items under oParentItems, recursing into
		/// oSubItems; every entry, separators included, gets its DeviceMenuItem as Tag.
		/// </summary>
		public static void gBuildMenu(Menu.MenuItemCollection oParentItems,ArrayList oDeviceMenuItemList,Device oDev,System.EventHandler OnClick)
		{
			foreach (DeviceMenuItem loMenuItem in oDeviceMenuItemList)
			{
				if (loMenuItem.bSeparator)
				{
					IconMenuItem loItemSep=new IconMenuItem("-",null);
					loItemSep.Tag=loMenuItem;
					oParentItems.Add(loItemSep);
				}
				else
				{
					// The handler is wrapped in a new delegate that calls OnClick; all entries
					// share that one handler and tell each other apart by their Tag.
					IconMenuItem loItem=new IconMenuItem(loMenuItem.sName,new System.EventHandler(OnClick.Invoke),loMenuItem.oIcon);
					
					// Stores the device on the shared DeviceMenuItem itself; if the same item list
					// is built for another device, oTag then points to that device.
					loMenuItem.oTag=oDev;
					loItem.Tag=loMenuItem;
					
					oParentItems.Add(loItem);
					
					// Sub-items are attached to the entry just created, so the menu keeps the
					// nesting of the item list.
					if (loMenuItem.oSubItems!=null)
						gBuildMenu(loItem.MenuItems,loMenuItem.oSubItems,oDev,OnClick);
				}
			}
		}
		
		/// <summary>
		/// Searches depth-first for the entry whose DeviceMenuItem has sId equal to sKey and
		/// returns that entry's sub-item collection, not the entry; a null root or no match gives
		/// null.
		/// </summary>
		public static Menu.MenuItemCollection goFindMenuItem(Menu.MenuItemCollection miRoot,string sKey)
		{
			if (miRoot==null)
				return null;

			Menu.MenuItemCollection miRet=null;

			// The foreach casts every entry to IconMenuItem, so the collection must hold only
			// IconMenuItem entries or an InvalidCastException follows.
			foreach (IconMenuItem mi in miRoot)
			{
				if (mi.Tag==null)
					continue;
				
				if (!(mi.Tag is DeviceMenuItem))
					continue;
				
				// A match returns its children even when there are none, and the first match in
				// pre-order wins over deeper ones.
				if (((DeviceMenuItem)mi.Tag).sId==sKey)
					return mi.MenuItems;
				
				// Searches the children before going on to the next sibling.
				miRet=goFindMenuItem(mi.MenuItems,sKey);
				
				if (miRet!=null)
					return miRet;
			}
			
			return null;
			
		}
		

		/// <summary>
		/// Sets all user-facing texts; registered in mInitializeContainer, so it must only use
		/// controls that exist after the constructor.
		/// </summary>
		private void mLocalize()
		{
			CLocalizerEx loLoc=CZWVGlobals.poDeviceHandler.poLocalizerEx;

			tabDevices.Text=loLoc.gsGetTextValue("lngMsg_View_Devices");
			tabWasteBasket.Text=loLoc.gsGetTextValue("lngMsg_WasteBasket");
			
			colDeviceName.Text=loLoc.gsGetTextValue("lngMsg_View_Name");
			colDeviceType.Text=loLoc.gsGetTextValue("lngMsg_View_Type");
			colDeviceLocation.Text=loLoc.gsGetTextValue("lngMsg_View_InstallLoc");
			colAddress.Text=loLoc.gsGetTextValue("lngMsg_View_Address");
			colScanOrder.Text=loLoc.gsGetTextValue("lngMsg_View_CaptureOrder");
			colPower.Text=loLoc.gsGetTextValue("lngMsg_View_Power");
			colLinkChanged.Text=loLoc.gsGetTextValue("lngMsg_View_ReProgram");
			colProgramOrder.Text=loLoc.gsGetTextValue("lngMsg_View_ProgOrder");
			colSecurity.Text=loLoc.gsGetTextValue("lngMsg_View_DeviceReset");
			
			// The wastebasket headers copy the localized device headers, so these lines must come
			// after the device headers are set.
			colBasketName.Text=colDeviceName.Text;
			colBasketDeviceType.Text=colDeviceType.Text;
			colBasketDeviceLoc.Text=colDeviceLocation.Text;
			colBasketAddress.Text=colAddress.Text;
			colBasketScanOrder.Text=colScanOrder.Text;
			colBasketPowered.Text=colPower.Text;
			colBasketChanged.Text=colLinkChanged.Text;
			colBasketProgramOrder.Text=colProgramOrder.Text;
			colBasketSecurity.Text=colSecurity.Text;
			
			miDeviceProperties.Text=Localizer.gsText(1,112);
			miDeviceSetOrder.Text=loLoc.gsGetTextValue("lngMsg_View_ProgramOrder");
			miDeviceIgnore.Text=loLoc.gsGetTextValue("lngMsg_View_Ignore");
			miModuleRemove.Text=loLoc.gsGetTextValue("lngMsg_View_DelModule");
			miDeviceProgramSelected.Text=loLoc.gsGetTextValue("lngMsg_View_PrgSelection");
			miDeviceRediscoverySelected.Text=loLoc.gsGetTextValue("lngMsg_View_UpdRoutingSel");
			miDeviceIgnoreReset.Text=loLoc.gsGetTextValue("lngMsg_View_RestoreIgnore");
			
			Localizer.gLocalize(1,305,miDeviceSorting);
			Localizer.gLocalize(1,301,miDeviceSearching);
			Localizer.gLocalize(1,302,miDeviceSearch);
			Localizer.gLocalize(1,304,miDeviceSearchPrevious);
			Localizer.gLocalize(1,303,miDeviceSearchNext);
			// fsChannels is set before it is used as the tab caption; mDisplayParts later extends
			// it with the device name.
			fsChannels=loLoc.gsGetTextValue("lngMsg_View_Channels");
			
			tabDeviceParts.Text=fsChannels;
			colPart.Text=Localizer.gsText(108,302);
			colDevice.Text=Localizer.gsText(108,303);
			colType.Text=Localizer.gsText(108,304);
			colKind.Text=Localizer.gsText(108,305);
			colLocation.Text=Localizer.gsText(111,304);
			colLinked.Text=Localizer.gsText(108,307);
			colFixed.Text=Localizer.gsText(108,308);
			miPartsProperties.Text=Localizer.gsText(1,112);
			
			miPartsLocation.Text=Localizer.gsText(111,304);
			miPartsLocationSelect.Text=loLoc.gsGetTextValue("lngMsg_View_BuildingShow");	
			miPartsLocationPosition.Text=Localizer.gsText(111,304);		
			
			Localizer.gLocalize(1,305,miPartsSorting);
			Localizer.gLocalize(1,301,miPartsSearching);

			Localizer.gLocalize(1,302,miPartsSearch);
			Localizer.gLocalize(1,303,miPartsSearchNext);
			Localizer.gLocalize(1,304,miPartsSearchPrevious);				
			Localizer.gLocalize(1,103,miSelectDeviceAll);
			Localizer.gLocalize(1,104,miDeselectDeviceAll);
			Localizer.gLocalize(1,105,miReverseDeviceSelection);
			
			Localizer.gLocalize(1,103,miSelectPartAll);
			Localizer.gLocalize(1,104,miDeselectPartAll);
			Localizer.gLocalize(1,105,miReversePartSelection);
			
			miPartsFixedToggle.Text=Briritor.Data.Localizer.gsText(5,113);
			
			// The cached Linked and fixed texts are used by moAddDevicePartToListView only for
			// rows built after this point.
			fsLinked=loLoc.gsGetTextValue("lngMsg_connected");
			fsFixedYes=Briritor.Data.Localizer.gsText(108,309,fsFixedYes);
			
			fsMsgDeleteSelectedFBlock=Briritor.Data.Localizer.gsText(1000,185,fsMsgDeleteSelectedFBlock);
		}
		
		public void gAddRight()
		{
		}

		/// <summary>
		/// Both device lists are filled from the same device list of the handler's system, then the
		/// parts list is rebuilt.
		/// </summary>
		public void gRefreshDeviceList()
		{
			DeviceList loDevs=CApplication.poApp.goDevices(CZWVGlobals.poDeviceHandler.psSystem);		
			mDisplayDeviceFromList(lvwDevices,loDevs);
			mDisplayDeviceFromList(lvwBasketDevices,loDevs);
			gRefreshParts();
		}
		
		/// <summary>
		/// Has an effect only while an external part list is shown; afterwards gRefreshParts
		/// rebuilds from the device selection.
		/// </summary>
		public void gClearPartList()
		{
			if (foDevicePartList!=null)
			{
				foDevicePartList=null;
				gRefreshParts();
			}
		}

		public bool gbIsBasketVisible()
		{
			return tbcDevices.SelectedTab==tabWasteBasket;
		}
		
		/// <summary>
		/// Clears both tabs and puts back only one, so the device list and the wastebasket never
		/// show together; moActiveList then returns the list of the tab that stays.
		/// </summary>
		public void gBasketVisible(bool bVisible)
		{
			tbcDevices.TabPages.Clear();
			if (bVisible)
			{
				tbcDevices.TabPages.Add(tabWasteBasket);
				tbcDevices.SelectedTab=tabWasteBasket;
			}
			else
			{
				tbcDevices.TabPages.Add(tabDevices);
				tbcDevices.SelectedTab=tabDevices;
			}		
		}
		
		/// <summary>
		/// Empties all three lists and drops any external part list, without touching the Desktop
		/// settings.
		/// </summary>
		public void gClear()
		{
			foDevicePartList=null;
			lvwDeviceParts.Items.Clear();
			lvwDevices.Items.Clear();
			lvwBasketDevices.Items.Clear();
		}

		/// <summary>
		/// Rebuilds from the external list when one is set, otherwise from the selection of the
		/// active device list.
		/// </summary>
		public void gRefreshParts()
		{
			if (foDevicePartList==null)
				mDisplayParts(lvwDeviceParts);
			else
				gDisplayPartsFromList(lvwDeviceParts,foDevicePartList);
		}

		/// <summary>
		/// Puts the text of the device under the mouse on the tooltip of the whole list; an empty
		/// string clears it when the mouse is over no row or an untagged row.
		/// </summary>
		private void mSetTooltip(System.Windows.Forms.ToolTip oToolTip,System.Windows.Forms.ListView oListView,System.Windows.Forms.MouseEventArgs e)
		{
			// When the application setting is off the tooltip is switched off and nothing else
			// runs.
			if (!CApplication.poApp.pbShowDeviceTooltip)
			{
				oToolTip.Active=false;
				return;
			}//no else, just return
			
			oToolTip.Active=true;
			
			System.Windows.Forms.ListViewItem loListViewItem=oListView.GetItemAt(e.X,e.Y);
			
			if (loListViewItem==null)
			//if no listview item, clear old texts on tooltip
			{
				oToolTip.SetToolTip(oListView,string.Empty);
				return;
			}//else, check if listview item contains device oder partdevice
			
			if (loListViewItem.Tag==null)
			//if item not specified, clear old texts on tooltip
			{
				oToolTip.SetToolTip(oListView,string.Empty);
				return;
			}//else, item is specified, so check if device or partdevice and geht device description for tooltip
			
			Device loDevice;
			
			// For a part row the tooltip shows its owning device.
			if (loListViewItem.Tag is DevicePart)
			{
				DevicePart loPart=loListViewItem.Tag as DevicePart;
				loDevice=loPart.poOwner;
			}
			else
			{
				loDevice=loListViewItem.Tag as Device;
			}
			
			// Unknown devices show their device name, all others show their description.
			if (loDevice.pbUnknownDevice)
				oToolTip.SetToolTip(oListView,loDevice.psDeviceName);
			else
				oToolTip.SetToolTip(oListView,loDevice.psDescription);
		}
		
		/// <summary>
		/// Shows the given parts and stores the list in foDevicePartList; a null list clears the
		/// rows and sets the field to null as well.
		/// </summary>
		public void gDisplayPartsFromList(System.Windows.Forms.ListView oView,DevicePartList oParts)
		{
			int liSelPos=-1;

			foDevicePartList=oParts;

			oView.BeginUpdate();
			// The first selected part is remembered by object identity and selected again if it is
			// in the new list.
			DevicePart loDevPartSel=null;
			if (oView.SelectedItems.Count>0)
				loDevPartSel=oView.SelectedItems[0].Tag as DevicePart;
			try
			{
				oView.Items.Clear();
				// Returning inside try still runs the finally block, so EndUpdate is always paired
				// with BeginUpdate.
				if (oParts==null)
					return;
				
				foreach (DevicePart loDevPart in oParts)
				{					
					// Module parts without module data are left out; miFBlockRemove_Click clears
					// poModuleData, so removed modules vanish from the list.
					if (loDevPart.gbIsModule() && loDevPart.poModuleData == null)
						continue;
					
					ListViewItem loItem=moAddDevicePartToListView(oView,loDevPart);
					if (loDevPart==loDevPartSel)
					{
						loItem.Selected=true;
						liSelPos=loItem.Index;
					}
				}
			}
			finally
			{
				oView.EndUpdate();
			}

			// Scrolling waits until EndUpdate has run, so the restored row is brought into view.
			if (liSelPos>-1)
				oView.EnsureVisible(liSelPos);
		}
		
		/// <summary>
		/// Builds the parts rows from the selected rows of the active device list; oView is the
		/// parts list, and loView is the device list whose selection is read.
		/// </summary>
		private void mDisplayParts(System.Windows.Forms.ListView oView)
		{
			System.Windows.Forms.ListView loView=moActiveList();
			foDevicePartList=null;
			int liSelPos=-1;
			oView.BeginUpdate();
			DevicePart loDevPartSel=null;
			if (oView.SelectedItems.Count>0)
				loDevPartSel=oView.SelectedItems[0].Tag as DevicePart;
			try
			{
				oView.Items.Clear();
				// With exactly one device selected the tab caption gets its name; with fsChannels
				// "Channels" and a device named "Lamp 1" it reads "Channels (Lamp 1)".
				if (loView.SelectedItems.Count==1)
					tabDeviceParts.Text=fsChannels+string.Format(" ({0})",((Device)loView.SelectedItems[0].Tag).psName);
				else
					tabDeviceParts.Text=fsChannels;
				
				foreach (System.Windows.Forms.ListViewItem loItem in loView.SelectedItems)
				{
					Device loDevice=loItem.Tag as Device;
					if (loDevice==null)
						return;
					foreach (DevicePart loDevPart in loDevice.poDeviceParts.poPartsList)
					{					
						if (loDevPart.gbIsModule() && loDevPart.poModuleData == null)
							continue;
						// Inactive parts are hidden here, while gDisplayPartsFromList shows
						// inactive parts too.
						if (!loDevPart.pbActive)
							continue;
						ListViewItem loItem2=moAddDevicePartToListView(oView,loDevPart);
						if (loDevPart==loDevPartSel)
						{
							loItem2.Selected=true;
							liSelPos=loItem2.Index;
						}
					}
				}
			}
			finally
			{
				oView.EndUpdate();
			}

			if (liSelPos>-1)
				oView.EnsureVisible(liSelPos);
		}
		
		/// <summary>
		/// Selects oDev in lvwDevices and deselects all others, then lists oDev's parts; changing
		/// Selected raises SelectedIndexChanged, which restarts tmrDisplayParts, so the list is
		/// built again from the selection on the next tick.
		/// </summary>
		public void gDisplayParts(System.Windows.Forms.ListView oView,Device oDev)
		{
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDevices.Items)
				loItem.Selected=(loItem.Tag==oDev);

			if (lvwDevices.SelectedItems.Count>0)
				lvwDevices.SelectedItems[0].EnsureVisible();
			foDevicePartList=null;
			int liSelPos=-1;
			oView.BeginUpdate();
			DevicePart loDevPartSel=null;
			if (oView.SelectedItems.Count>0)
				loDevPartSel=oView.SelectedItems[0].Tag as DevicePart;
			try
			{
				oView.Items.Clear();
				// A null device leaves the parts list empty.
				if (oDev==null)
					return;
				
				foreach (DevicePart loDevPart in oDev.poDeviceParts.poPartsList)
				{					
					if (loDevPart.gbIsModule() && loDevPart.poModuleData == null)
						continue;
					if (!loDevPart.pbActive)
						continue;
					ListViewItem loItem=moAddDevicePartToListView(oView,loDevPart);
					// The earlier selection is restored, but the row is not scrolled into view
					// here.
					if (loDevPart==loDevPartSel)
						loItem.Selected=true;
				}
			}
			finally
			{
				oView.EndUpdate();
			}
		}

		/// <summary>
		/// Drags the selected parts as a DevicePartList; parts of wastebasket devices cannot be
		/// dragged.
		/// </summary>
		private void lvwDeviceParts_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if (lvwDeviceParts.SelectedItems.Count==0)
				return;
			if (moActiveList()==lvwBasketDevices) return;
			DevicePartList loParts=new DevicePartList();
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDeviceParts.SelectedItems)
			{
				// The list receives the Tag of each selected row, which moAddDevicePartToListView
				// set to the part.
				loParts.Add(loItem.Tag);
			}
			
			lvwDeviceParts.DoDragDrop(loParts,DragDropEffects.Move);
		}



		/// <summary>
		/// Drags the selected devices of the sending list as a DeviceList, leaving out rows without
		/// a Device; only lvwDevices is wired to this handler.
		/// </summary>
		private void lvwDevices_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DeviceList loDevs=new DeviceList(false);
			Device loDev=null;
			foreach (System.Windows.Forms.ListViewItem loItem in (sender as System.Windows.Forms.ListView).SelectedItems)
			{
				loDev=loItem.Tag as Device;
				if (loDev==null)
					continue;
				loDevs.Add(loDev);
			}
			
			(sender as System.Windows.Forms.ListView).DoDragDrop(loDevs,DragDropEffects.Move);		

		}
		#endregion
		#region Eventhandler Methods
		/// <summary>
		/// Turning the timer off and on restarts its interval, so a run of selection changes leads
		/// to a single rebuild once the default interval of 100 ms passes without another change.
		/// </summary>
		private void lvwDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			tmrDisplayParts.Enabled=false;
			tmrDisplayParts.Enabled=true;
		}
		
		/// <summary>
		/// Chooses the place right from the part kind; kinds other than sensor, action and module
		/// are always allowed.
		/// </summary>
		private bool mbCheckPartAccessPlace(DevicePart oPart)
		{
			switch (oPart.peKind)
			{
				case PartKinds.pkSensor:
				{
					return mbCheckActionAccess(EnumActionAccess.aacDeviceSensorPlace);
				}
				case PartKinds.pkAction:
				{
					return mbCheckActionAccess(EnumActionAccess.aacDeviceActuatorPlace); 
				}
				case PartKinds.pkModule:
				{
					return mbCheckActionAccess(EnumActionAccess.aacDeviceModulePlace);
				}
				default:
				{
					return true;
				}				
			}
		}
		
		/// <summary>
		/// Entering the list starts the same delayed rebuild as a selection change.
		/// </summary>
		private void lvwDevices_Enter(object sender, System.EventArgs e)
		{
			lvwDevices_SelectedIndexChanged(sender,e);
		}
		
		/// <summary>
		/// Wired to the form's Closed event in InitializeComponent.
		/// </summary>
		public void frmDeviceViews_Closed(object sender, System.EventArgs e)
        {
			mDeinitializeContainer();
        }
		/// <summary>
		/// Opens the sort dialog for the active device list and tells it which columns hold
		/// numbers; the wastebasket has its own column objects, so its columns are listed
		/// separately.
		/// </summary>
		private void miDeviceSort_Click(object sender, System.EventArgs e)
		{
            System.Collections.ArrayList oNumberColumns = new System.Collections.ArrayList();

			if (moActiveList()==lvwDevices)
			{
				// Address, program order and scan order hold numbers; the sort dialog compares
				// them as numbers.
				oNumberColumns.Add(colAddress);
				oNumberColumns.Add(colProgramOrder);
				oNumberColumns.Add(colScanOrder);
			}
			else
			{
				oNumberColumns.Add(colBasketAddress);
				oNumberColumns.Add(colBasketProgramOrder);
				oNumberColumns.Add(colBasketScanOrder);
			}
							
            // The dialog sorts the list itself; its result is not used here.
            using (frmListViewSorter form = new frmListViewSorter(moActiveList(),oNumberColumns))
            {
                form.Icon=Briritor.Data.CIcons.poInstance.poIconSort;
                form.gbShowDialog();
            }
		}
		
		
		/// <summary>
		/// The device list is refreshed and the project marked changed only when the order dialog
		/// is confirmed.
		/// </summary>
		private void miDeviceSetOrder_Click(object sender, System.EventArgs e)
		{
			using (frmZWVEditDeviceOrder form=new frmZWVEditDeviceOrder())
			{
				form.Icon=Briritor.Data.CIcons.poInstance.poIconOptions;
				if (!form.gbShowDialog())
					return;					
				gRefreshDeviceList();
				CApplication.poApp.gProjectChanged();
			}
		}

		/// <summary>
		/// Restores only the first selected wastebasket device; popDevices_Popup enables this entry
		/// only when exactly one is selected.
		/// </summary>
		private void miDeviceRestoreIgnore_Click(object sender, System.EventArgs e)
		{
			if (lvwBasketDevices.SelectedItems.Count==0)
				return;
			Device loDevice=lvwBasketDevices.SelectedItems[0].Tag as Device;
			
			Briritor.Data.CLocalizerEx loLoc=CZWVGlobals.poDeviceHandler.poLocalizerEx;
			
			//if clicked NO message, stop.
			if(!Briritor.Data.Messages.MsgYN(loLoc.gsGetTextValue("lngMsg_View_RestoreIgnoreMsg")))
				return;
			
			//else unignore device:
			if (CZWaveCommonHandler.gbRestoreIgnoredDevice(loDevice))
			{
				//New devices:
				gRefreshDeviceList();
				CApplication.poApp.gProjectChanged();
			}
		}
		/// <summary>
		/// Asks for confirmation, refuses devices that take part in a link, and then asks the
		/// device handler to ignore the device.
		/// </summary>
		public void gIgnoreDevice(Device oDev)
		{
			#region Sicherheitsabfrage:
			{
				Briritor.Data.CLocalizerEx loLoc=CZWVGlobals.poDeviceHandler.poLocalizerEx;
				//Sicherheitsabfrage, ob Tatsächlich Ignoriert werden soll 
				if(!Briritor.Data.Messages.MsgYN(loLoc.gsGetTextValue("lngMsg_View_IgnoreMsg")))
					//Wenn nicht, Abbruch
					return;
				if(CApplication.poApp.poLinkControler.gbDeviceIsLinked(oDev))
				{
					Briritor.Data.Messages.MsgWarning(loLoc.gsGetTextValue("lngMsg_View_IgnoreLinked"));
					return;
				}
			}
			#endregion
			CZWVGlobals.poDeviceHandler.gIgnoreDevice(oDev);
			
			// Success is read from pbIgnore after the handler call; only then is the device taken
			// out of the main tree and the lists rebuilt.
			if (oDev.pbIgnore)
			{
				//Wenn das Gerät ignoriert wurde, dann nimm es aus dem Topologiebaum der Ansicht raus:
				CApplication.poApp.gRemoveDeviceFromMainTree(oDev);
				gRefreshDeviceList();
				CApplication.poApp.gProjectChanged();
			}
		}
		/// <summary>
		/// Acts on the first selected row of lvwDevices, even when the wastebasket tab is showing.
		/// </summary>
		private void miDeviceIgnore_Click(object sender, System.EventArgs e)
		{
			if (lvwDevices.SelectedItems.Count==0)
				return;
			Device loDevice=lvwDevices.SelectedItems[0].Tag as Device;
			gIgnoreDevice(loDevice);
		}
		
		/// <summary>
		/// Collects every selected Device row of lvwDevices and hands them to the device handler in
		/// one call.
		/// </summary>
		private void miDeviceProgramSelected_Click(object sender, System.EventArgs e)
		{
			if (lvwDevices.SelectedItems.Count==0)
				return;

			DeviceList loDevs=new DeviceList(false);
			
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDevices.SelectedItems)
			{
				if (loItem.Tag is Device)
					loDevs.Add((Device)loItem.Tag);
			}
			CZWVGlobals.poDeviceHandler.gProgramDeviceList(loDevs);
		}

		/// <summary>
		/// Same collection as the program command, passed to the rediscovery call instead.
		/// </summary>
		private void miDeviceRediscoverySelected_Click(object sender, System.EventArgs e)
		{
			if (lvwDevices.SelectedItems.Count==0)
				return;

			DeviceList loDevs=new DeviceList(false);
			
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDevices.SelectedItems)
			{
				if (loItem.Tag is Device)
					loDevs.Add((Device)loItem.Tag);
			}
			CZWVGlobals.poDeviceHandler.gRediscoveryList(loDevs);
		}

		/// <summary>
		/// The parts list has no numeric columns, so null is passed for them.
		/// </summary>
		private void miPartsSort_Click(object sender, System.EventArgs e)
		{
			using (frmListViewSorter form = new frmListViewSorter(lvwDeviceParts,null))
			{
				form.Icon=Briritor.Data.CIcons.poInstance.poIconSort;
				form.gbShowDialog();
			}
		
		}
		
		/// <summary>
		/// Only the first sort column is checked: clicking it again reverses its direction,
		/// clicking another column replaces all criteria with that column alone.
		/// </summary>
		private void lvwDeviceParts_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		 {
			                       
			// Determine if clicked column is already the column that is being sorted.
	        if ((lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns.Count>0 && 
                ((lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).piIndex == e.Column )
            {
                ((lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).gReverseSorting();
            }
            else
            {
                ColumnData lo=new ColumnData(lvwDeviceParts.Columns[e.Column].Text,e.Column,true);
                (lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns.Clear();
                (lvwDeviceParts.ListViewItemSorter as CColumnSorter).poColumns.Add(lo);
            }
			lvwDeviceParts.Sort();
		}
		
		/// <summary>
		/// Removes the selected module parts after checking the delete right and asking for
		/// confirmation; rows that are not modules are skipped.
		/// </summary>
		private void miFBlockRemove_Click(object sender, System.EventArgs e)
		{
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDeviceModuleDelete))
				return;
			if (!Messages.MsgYN(CApplication.poApp.poDialogOwner,fsMsgDeleteSelectedFBlock))
				return;
			
			DevicePartList loPartsToDelete=new DevicePartList();
			
			DevicePart loPart;
			foreach (System.Windows.Forms.ListViewItem loListItem in lvwDeviceParts.SelectedItems)
			{
				loPart=(DevicePart)loListItem.Tag;
				if (!loPart.gbIsModule())
					continue;
				//Wenn die FBlock ein Modul ist,
				//typischerweise der Rest einer vorherigen Firmwarestufe
				
				loPartsToDelete.Add(loPart);
				if (CApplication.pbAppEventSubscribed)
				{
					// The event is raised before the location is cleared, so it still carries the
					// part's old logical location.
					CAppEventTopologyChange loAppEvent=new CAppEventTopologyChange(EnumTopologyAction.atcPartMove,null,loPart,loPart.psLogicalLocation);
					CApplication.pevOnAppEvent(loAppEvent);
				}
				
				//eine evtl vorhandene Link mit Modul (Kind) löschen
				CApplication.poApp.poLinkControler.gRemoveLinkByPart(loPart);
				//das Modul und all seine Funktionsblocks löschen:
				loPart.psLogicalLocationText=null;
				loPart.psLogicalLocation=null;
				loPart.poModuleData=null;
				loPart.piModuleInstance=0;
				loPart.poUsedParams.gClearValues();
			}
			//alle Parts aus dem Topologiebaum entfernen:
			CTreeViewUtils.gRemovePartsByList(CApplication.poApp.poTopologyTree.Nodes[0],loPartsToDelete);
			gRefreshParts();
			CApplication.poApp.gProjectChanged();
		}
		
		private bool mbCheckActionAccess(EnumActionAccess eAction)
		{
			return CApplication.poApp.gbActionAccess(eAction);
		}
		
		/// <summary>
		/// Edits one part: the first selected row, or the focused row when several are selected.
		/// With three rows selected and focus on the third, the third is edited.
		/// </summary>
		private void miPartsProperties_Click(object sender, System.EventArgs e)
		{
			if (lvwDeviceParts.SelectedItems.Count==0)
				return;
			
			DevicePart loDevPart=lvwDeviceParts.SelectedItems[0].Tag as DevicePart;
			
			if (lvwDeviceParts.SelectedItems.Count>1 && lvwDeviceParts.FocusedItem!=null)
				loDevPart=lvwDeviceParts.FocusedItem.Tag as DevicePart;
			
			bool lbAccess=false;
			// The edit right depends on the kind of the channel to be edited. Any other kind
			// leaves it false, and the negated value is passed to the editor config.
			switch (loDevPart.peKind)
			{
				case PartKinds.pkSensor:
				{
					lbAccess=mbCheckActionAccess(EnumActionAccess.aacDeviceSensorUpdate);
					break;
				}
				case PartKinds.pkAction:
				{
					lbAccess=mbCheckActionAccess(EnumActionAccess.aacDeviceActuatorUpdate);
					break;
				}
				case PartKinds.pkModule:
				{
					lbAccess=mbCheckActionAccess(EnumActionAccess.aacDeviceModuleUpdate);
					break;
				}
			}
			
			// On a successful edit the device list (and with it the parts list) and the part
			// captions in the tree are refreshed.
			if (loDevPart.gbEdit(new CDevicePartEditorCfg(!lbAccess,false)))
			{
				gRefreshDeviceList();
				CTreeViewUtils.gRefreshDevicePartsCaptions(CApplication.poApp.poTopologyTree.Nodes[0]);
				CApplication.poApp.gProjectChanged();
			}
		}
		
		/// <summary>
		/// Moves the selected parts to the first device container found from the node selected in
		/// the topology tree; parts lacking the place right for their kind are skipped.
		/// </summary>
		private void miPartsSelected_Click(object sender, System.EventArgs e)
		{
			if (lvwDeviceParts.SelectedItems.Count==0)
				return;
			
			System.Windows.Forms.TreeNode loNode=CApplication.poApp.poTopologyTree.SelectedNode;
			if (loNode==null)
				return;
			
			System.Windows.Forms.TreeNode loTargetNode=CTreeViewUtils.goGetFirstDeviceContainer(loNode);
			if (loTargetNode==null)
				return;
	
			TopologyItem loTopology=loTargetNode.Tag as TopologyItem;
			// The location text is taken from the selected node, which can differ from the
			// container node whose Guid becomes the location.
			string lsTargetNodeText=loNode.Text;
			
			DevicePartList loParts=new DevicePartList();
			
			for(int I=0;I<lvwDeviceParts.SelectedItems.Count;I++)
			{
				loParts.giAddPart(lvwDeviceParts.SelectedItems[I].Tag as DevicePart);
			}
			
			for (int I=0;I<loParts.Count;I++) 
			{
                DevicePart loPart = loParts[I];
				if (!mbCheckPartAccessPlace(loPart))
					continue;
				// The text is set before the same-location check, so a part already at that
				// location still gets the new text.
				loPart.psLogicalLocationText=lsTargetNodeText;
				string lsOldLocation=loPart.psLogicalLocation;
				if (lsOldLocation==loTopology.psGuid)
					continue;
				loPart.psLogicalLocation=loTopology.psGuid;
				CTreeViewUtils.goMovePartInTree(loNode.TreeView,lsOldLocation,loPart.psLogicalLocation,loPart);
			}
			
			CApplication.poApp.gProjectChanged();
			gRefreshParts();
			
		}
		
		/// <summary>
		/// Runs a device-supplied entry: gBuildMenu put its DeviceMenuItem in the Tag and the
		/// device in oTag.
		/// </summary>
		private void mDeviceMenuExtension_Click(object sender, System.EventArgs e)
		{
			if (!(sender is IconMenuItem))
				return;
			
			DeviceMenuItem loItem=(DeviceMenuItem)(sender as IconMenuItem).Tag;
			Device loDev=(Device)loItem.oTag;
			if (loDev==null)
				return;		
			
			// When bSave is set the project is saved before the device action runs; the result of
			// the save is not checked.
			if (loItem.bSave)
				CApplication.poApp.gbProjectSave(null);
			loDev.gbDoMenuDeviceItem(loItem.sId);
		}
		
		/// <summary>
		/// Lets the user pick a topology node for the selected parts; the dialog is prepared with
		/// the first selected part.
		/// </summary>
		private void miPartsPosition_Click(object sender, System.EventArgs e)
		{
			if (lvwDeviceParts.SelectedItems.Count==0)
				return;
			
			DevicePartList loParts=new DevicePartList();
			
			for(int I=0;I<lvwDeviceParts.SelectedItems.Count;I++)
			{
				loParts.giAddPart(lvwDeviceParts.SelectedItems[I].Tag as DevicePart);
			}

			using (frmSelectTopologyNode loForm=new frmSelectTopologyNode())
			{
				loForm.gPrepareForm(loParts[0]);
				
				if (!loForm.gbShowDialog())
					return;

				if (!loForm.poTargetTopology.pbIsDeviceContainer)
				{
					Messages.MsgWarning(CApplication.poApp.poDialogOwner,fsMsgNotDeviceContainer);
					return;
				}

				string lsTargetNodeText=loForm.psTargetNodeText;
				string lsTargetNodeGuid=loForm.poTargetTopology.psGuid;
				for (int I=0;I<loParts.Count;I++)
				{
					DevicePart loPart = loParts[I];
					if (!mbCheckPartAccessPlace(loPart))
						continue;
					// Here the same-location check comes before the text update, so parts already
					// at the target keep their old text.
					if (loPart.psLogicalLocation==lsTargetNodeGuid)
						continue;
					loPart.psLogicalLocationText=lsTargetNodeText;
					string lsOldLocation=loPart.psLogicalLocation;
					loPart.psLogicalLocation=lsTargetNodeGuid;
					CTreeViewUtils.goMovePartInTree(CApplication.poApp.poTopologyTree,lsOldLocation,lsTargetNodeGuid,loPart);
				}
				// After moving, the parts list and the detail of the selected tree node are
				// refreshed.
				gRefreshParts();
                CApplication.poApp.gUpdateSelectedNodeDetail();
                CApplication.poApp.gProjectChanged();
			}
		}
		
		/// <summary>
		/// Edits one device of the active list, so wastebasket devices can be edited as well; the
		/// focused row wins when several are selected.
		/// </summary>
		private void miDeviceProperties_Click(object sender, System.EventArgs e)
		{			
			System.Windows.Forms.ListView loView=moActiveList();
			
			if (loView.SelectedItems.Count==0)
				return;
			
			bool lbAccess=mbCheckActionAccess(EnumActionAccess.aacDeviceUpdate);
			
			Device loDevice=loView.SelectedItems[0].Tag as Device;
			
			if (loView.SelectedItems.Count>1 && loView.FocusedItem!=null)
				loDevice=loView.FocusedItem.Tag as Device;
			
			// After a successful edit the part captions and the device's node are synchronized in
			// the tree, then the lists are rebuilt.
			if (loDevice.gbEdit(new CDeviceEditorCfg(!lbAccess,false)))
			{
				System.Windows.Forms.TreeNode loDevicesNode=CApplication.poApp.poTopologyTree.Nodes[0];
				CTreeViewUtils.gRefreshDevicePartsCaptions(loDevicesNode);
				CTreeViewUtils.gResyncTreeWithDevice(loDevicesNode,loDevice);
				gRefreshDeviceList();
				CApplication.poApp.gProjectChanged();
			}
		}
		
		/// <summary>
		/// Shared by both device lists; it sorts moActiveList instead of the sender, as with the
		/// parts list: same column reverses, another column replaces the criteria.
		/// </summary>
		private void lvwDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			System.Windows.Forms.ListView loView=moActiveList();
			// Determine if clicked column is already the column that is being sorted.
	        if ((loView.ListViewItemSorter as CColumnSorter).poColumns.Count>0 && 
                ((loView.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).piIndex == e.Column )
            {
                ((loView.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).gReverseSorting();
            }
            else
            {
                ColumnData lo=new ColumnData(loView.Columns[e.Column].Text,e.Column,true);
				// IndexOf looks up the lvwDevices column objects, so the address, scan order and
				// program order columns sort as numbers while lvwDevices is the active list.
				if ((e.Column==loView.Columns.IndexOf(colAddress))||(e.Column==loView.Columns.IndexOf(colScanOrder))||(e.Column==loView.Columns.IndexOf(colProgramOrder)))
					lo.gSortAsNumber();
                (loView.ListViewItemSorter as CColumnSorter).poColumns.Clear();
                (loView.ListViewItemSorter as CColumnSorter).poColumns.Add(lo);
            }
			loView.Sort();
		}
		#endregion

		/// <summary>
		/// Every tab other than tabDevices, including the state after gBasketVisible has removed
		/// tabDevices, gives the wastebasket list.
		/// </summary>
		private System.Windows.Forms.ListView moActiveList()
		{
			if (tbcDevices.SelectedTab==tabDevices)
				return lvwDevices;
			else
				return lvwBasketDevices;
		}

		/// <summary>
		/// Updates popDevices for the active list just before it opens.
		/// </summary>
		private void popDevices_Popup(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView loView=moActiveList();
			
			System.Drawing.Point loPoint=new System.Drawing.Point(Control.MousePosition.X,Control.MousePosition.Y);
			loPoint=loView.PointToClient(loPoint);
			
			// A click at a client Y of 15 pixels or less hides every entry; a right-click at Y =
			// 10 gives a menu with nothing visible.
			bool lbOK=(loPoint.Y>15);
			
			for (int I=0;I<popDevices.MenuItems.Count;I++)
			{
				popDevices.MenuItems[I].Visible=lbOK;
			}
			
			if (!lbOK)
				return;
			
			bool lbBasket=(loView==lvwBasketDevices);
			// Program and rediscovery need a selection in lvwDevices; they stay disabled on the
			// wastebasket tab.
			bool lbCanProgram=(loView.SelectedItems.Count>0 && loView==lvwDevices);
			miDeviceProperties.Enabled=(loView.SelectedItems.Count>0);
			miDeviceProgramSelected.Enabled=lbCanProgram;
			miDeviceRediscoverySelected.Enabled=lbCanProgram;
			// Move and restore need exactly one selected row, matching the first-row handling of
			// their handlers.
			miDeviceIgnore.Enabled=(loView.SelectedItems.Count==1 && loView==lvwDevices);
			miDeviceIgnoreReset.Enabled=(loView.SelectedItems.Count==1 && lbBasket);
			miDeviceIgnore.Visible=(loView==lvwDevices);
			miDeviceIgnoreReset.Visible=lbBasket;
			bool lbItems=(loView.Items.Count!=0);
			miDeviceSearching.Enabled=lbItems;
			miDeviceSorting.Enabled=lbItems;
			miDeviceSetOrder.Enabled=(lbItems && loView==lvwDevices);
			miSelectDeviceAll.Enabled=lbItems;
			miReverseDeviceSelection.Enabled=lbItems;
			miDeselectDeviceAll.Enabled=lbItems;
			Device loDev=null;
			if (loView.SelectedItems.Count>0)
			{
				loDev=loView.SelectedItems[0].Tag as Device;
			}
			// The device entries are rebuilt for the first selected device on every popup; a null
			// device only removes the old ones.
			mAddCustomDeviceMenu(loDev);
		}

		/// <summary>
		/// Updates popDeviceParts just before it opens, using the same 15-pixel rule as
		/// popDevices_Popup.
		/// </summary>
		private void popDeviceParts_Popup(object sender, System.EventArgs e)
		{
			System.Drawing.Point loPoint=new System.Drawing.Point(Control.MousePosition.X,Control.MousePosition.Y);
			loPoint=lvwDeviceParts.PointToClient(loPoint);
			
			bool lbOK=(loPoint.Y>15);
			
			for (int I=0;I<popDeviceParts.MenuItems.Count;I++)
			{
				popDeviceParts.MenuItems[I].Visible=lbOK;
			}
			
			if (!lbOK)
				return;
			
			bool lbItems=(lvwDeviceParts.Items.Count!=0);
			miPartsSearching.Enabled=lbItems;
			miPartsSorting.Enabled=lbItems;
			miPartsProperties.Enabled=(lbItems && lvwDeviceParts.SelectedItems.Count>0);
			miPartsLocation.Enabled=(lbItems && lvwDeviceParts.SelectedItems.Count>0);
			
			// The toggle is enabled and checked only for exactly one selected part, showing that
			// part's fixed state.
			bool lbNotOne=(lvwDeviceParts.SelectedItems.Count!=1);
			miPartsFixedToggle.Enabled=!lbNotOne;
			miPartsFixedToggle.Checked=false;
			if (!lbNotOne)
			{
				DevicePart loDevPart=(DevicePart)lvwDeviceParts.SelectedItems[0].Tag;
				miPartsFixedToggle.Checked=loDevPart.pbFixedView;
			}
			
			miSelectPartAll.Enabled=lbItems;
			miReversePartSelection.Enabled=lbItems;
			miDeselectPartAll.Enabled=lbItems;
			// Remove Module is shown only when at least one selected row is a module.
			bool lbIsModule=false;
			foreach (System.Windows.Forms.ListViewItem loItem in lvwDeviceParts.SelectedItems)
			{
				if (!(loItem.Tag is DevicePart))
					continue;
				if (((DevicePart)loItem.Tag).gbIsModule())
				{
					lbIsModule=true;
					break;
				}
			}
			miModuleRemove.Enabled=lbIsModule;
			miModuleRemove.Visible=lbIsModule;
			//Ermittlung der Ziele für einen Knoten im Hauptbaum:
			
			System.Windows.Forms.TreeNode loSelNode=CApplication.poApp.poTopologyTree.SelectedNode;
			
			System.Windows.Forms.TreeNode loTargetNode=null;
			if (loSelNode!=null)
				loTargetNode=CTreeViewUtils.goGetFirstDeviceContainer(loSelNode);
			
			miPartsLocationSelect.Visible=(loTargetNode!=null);	
			
			// With no selected tree node the default caption is used; with a container found it
			// reads "-> [name]"; a selected node without a container leaves the caption unchanged
			// while the entry is hidden.
			if (loSelNode==null)
				miPartsLocationSelect.Text=CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_View_BuildingShow");
			else
			{
				if (loTargetNode!=null)
					miPartsLocationSelect.Text=string.Format("-> [{0}]",loTargetNode.Text);
			}
			
			System.Windows.Forms.ListView loView=moActiveList();
			bool lbWasteBasket=(loView==lvwBasketDevices);
			// These two assignments replace the enabled states computed earlier in this method.
			miPartsLocation.Enabled=!lbWasteBasket;
			miPartsFixedToggle.Enabled=!lbWasteBasket;
			miPartsLocationSelect.OwnerDraw=false;
			miPartsLocationSelect.OwnerDraw=true;
		}
		#region Events
		/// <summary>
		/// Also wired to the wastebasket list; the tooltip is cleared before the properties dialog
		/// opens.
		/// </summary>
		private void lvwDevices_DoubleClick(object sender, System.EventArgs e)
		{
			tlpDevices.RemoveAll();
			//removes 'old' text from tooltip to avoid checking mouseposition
			miDeviceProperties_Click(sender,e);
		}
		
		/// <summary>
		/// Same pattern for the parts list.
		/// </summary>
		private void lvwDeviceParts_DoubleClick(object sender, System.EventArgs e)
		{
			tlpDeviceParts.RemoveAll();
			//removes 'old' text from tooltip to avoid checking mouseposition
			miPartsProperties_Click(sender,e);
		}
		
		/// <summary>
		/// The search dialog works directly on the parts list; its result is not used.
		/// </summary>
		private void miPartsSearching_Click(object sender, System.EventArgs e)
		{
            using (frmListViewSearch form = new frmListViewSearch(lvwDeviceParts))
            {
                form.Icon = Briritor.Data.CIcons.poInstance.poIconFind;
                form.gbShowDialog();
            }
		}

		/// <summary>
		/// Without an earlier search the dialog opens; otherwise the search continues forward with
		/// the stored criteria.
		/// </summary>
		private void miPartsSearchingNext_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(lvwDeviceParts))
				miPartsSearching_Click(null,null);
			else
                frmListViewSearch.gbSearch("",lvwDeviceParts,null,SearchDirection.sdForward,false);
		}

		private void miPartsSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(lvwDeviceParts))
				miPartsSearching_Click(null,null);
			else
			{
				frmListViewSearch.gbSearch("",lvwDeviceParts,null,SearchDirection.sdBackward,false);
			}
		}
		/// <summary>
		/// The dialog searches whichever device list is showing.
		/// </summary>
		private void miDeviceSearching_Click(object sender, System.EventArgs e)
		{
            using (frmListViewSearch form = new frmListViewSearch(moActiveList()))
            {
                form.Icon = Briritor.Data.CIcons.poInstance.poIconFind;
                form.gbShowDialog();
            }
		}
		
		private void miDeviceSearchingNext_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(moActiveList()))
				miDeviceSearching_Click(null,null);
			else
				Briritor.Common.frmListViewSearch.gbSearch("",moActiveList(),null,SearchDirection.sdForward,false);
		}

		private void miDeviceSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(moActiveList()))
				miDeviceSearching_Click(null,null);
			else
			{
				Briritor.Common.frmListViewSearch.gbSearch("",moActiveList(),null,SearchDirection.sdBackward,false);
			}
		}
		
		/// <summary>
		/// Enter opens the device properties; the Apps key or Shift+F10 opens the context menu
		/// below the first selected row at X 10, or at (10,30) when nothing is selected. Only
		/// lvwDevices is wired to it.
		/// </summary>
		private void lvwDevices_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==System.Windows.Forms.Keys.Enter)
			{
				tlpDevices.RemoveAll();
				//removes 'old' text from tooltip to avoid checking mouseposition
				miDeviceProperties_Click(sender,e);
			}
			if (e.KeyCode==System.Windows.Forms.Keys.Apps || (e.KeyCode==System.Windows.Forms.Keys.F10 && e.Shift))
			{
				Point loPoint;
				if (lvwDevices.SelectedItems.Count>0)
					loPoint=new System.Drawing.Point(10,lvwDevices.SelectedItems[0].Bounds.Bottom);
				else
					loPoint=new System.Drawing.Point(10,30);
				lvwDevices.ContextMenu.Show(lvwDevices,loPoint);
			}
			
		}

		/// <summary>
		/// Same keys for the parts list and its own context menu.
		/// </summary>
		private void lvwDeviceParts_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==System.Windows.Forms.Keys.Enter)
			{
				tlpDeviceParts.RemoveAll();
				//removes 'old' text from tooltip to avoid checking mouseposition
				miPartsProperties_Click(sender,e);
			}
			if (e.KeyCode==System.Windows.Forms.Keys.Apps || (e.KeyCode==System.Windows.Forms.Keys.F10 && e.Shift))
			{
				Point loPoint;
				if (lvwDeviceParts.SelectedItems.Count>0)
					loPoint=new System.Drawing.Point(10,lvwDeviceParts.SelectedItems[0].Bounds.Bottom);
				else
					loPoint=new System.Drawing.Point(10,30);
				lvwDeviceParts.ContextMenu.Show(lvwDeviceParts,loPoint);
			}
		}
		#endregion Events
				#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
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
			this.colFixed = new System.Windows.Forms.ColumnHeader();
			this.colKind = new System.Windows.Forms.ColumnHeader();
			this.colDevice = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.popDeviceParts = new System.Windows.Forms.ContextMenu();
			this.splDeviceDevicePart = new System.Windows.Forms.Splitter();
			this.pnlDevices = new System.Windows.Forms.Panel();
			this.tbcDevices = new System.Windows.Forms.TabControl();
			this.tabDevices = new System.Windows.Forms.TabPage();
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
			this.tabWasteBasket = new System.Windows.Forms.TabPage();
			this.lvwBasketDevices = new System.Windows.Forms.ListView();
			this.colBasketName = new System.Windows.Forms.ColumnHeader();
			this.colBasketPowered = new System.Windows.Forms.ColumnHeader();
			this.colBasketSecurity = new System.Windows.Forms.ColumnHeader();
			this.colBasketChanged = new System.Windows.Forms.ColumnHeader();
			this.colBasketDeviceType = new System.Windows.Forms.ColumnHeader();
			this.colBasketDeviceLoc = new System.Windows.Forms.ColumnHeader();
			this.colBasketAddress = new System.Windows.Forms.ColumnHeader();
			this.colBasketScanOrder = new System.Windows.Forms.ColumnHeader();
			this.colBasketProgramOrder = new System.Windows.Forms.ColumnHeader();
			this.tmrDisplayParts = new System.Windows.Forms.Timer(this.components);
			this.pnlContainer.SuspendLayout();
			this.pnlPartAndChecks.SuspendLayout();
			this.tbcPages.SuspendLayout();
			this.tabDeviceParts.SuspendLayout();
			this.pnlDevices.SuspendLayout();
			this.tbcDevices.SuspendLayout();
			this.tabDevices.SuspendLayout();
			this.tabWasteBasket.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.Add(this.pnlPartAndChecks);
			this.pnlContainer.Controls.Add(this.splDeviceDevicePart);
			this.pnlContainer.Controls.Add(this.pnlDevices);
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(760, 438);
			this.pnlContainer.TabIndex = 5;
			// 
			// pnlPartAndChecks
			// 
			this.pnlPartAndChecks.Controls.Add(this.tbcPages);
			this.pnlPartAndChecks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPartAndChecks.Location = new System.Drawing.Point(0, 138);
			this.pnlPartAndChecks.Name = "pnlPartAndChecks";
			this.pnlPartAndChecks.Size = new System.Drawing.Size(760, 300);
			this.pnlPartAndChecks.TabIndex = 8;
			// 
			// tbcPages
			// 
			this.tbcPages.Controls.Add(this.tabDeviceParts);
			this.tbcPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcPages.Location = new System.Drawing.Point(0, 0);
			this.tbcPages.Name = "tbcPages";
			this.tbcPages.SelectedIndex = 0;
			this.tbcPages.Size = new System.Drawing.Size(760, 300);
			this.tbcPages.TabIndex = 8;
			// 
			// tabDeviceParts
			// 
			this.tabDeviceParts.Controls.Add(this.lvwDeviceParts);
			this.tabDeviceParts.Location = new System.Drawing.Point(4, 22);
			this.tabDeviceParts.Name = "tabDeviceParts";
			this.tabDeviceParts.Size = new System.Drawing.Size(752, 274);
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
			this.lvwDeviceParts.Size = new System.Drawing.Size(752, 274);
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
			// colFixed
			// 
			this.colFixed.Text = "Fixed";
			// 
			// colKind
			// 
			this.colKind.Text = "Kind";
			this.colKind.Width = 98;
			// 
			// colDevice
			// 
			this.colDevice.Text = "Device";
			this.colDevice.Width = 99;
			// 
			// colLocation
			// 
			this.colLocation.Text = "Location";
			this.colLocation.Width = 125;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 112;
			// 
			// popDeviceParts
			// 
			this.popDeviceParts.Popup += new System.EventHandler(this.popDeviceParts_Popup);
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
			this.pnlDevices.Controls.Add(this.tbcDevices);
			this.pnlDevices.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlDevices.Location = new System.Drawing.Point(0, 0);
			this.pnlDevices.Name = "pnlDevices";
			this.pnlDevices.Size = new System.Drawing.Size(760, 128);
			this.pnlDevices.TabIndex = 4;
			// 
			// tbcDevices
			// 
			this.tbcDevices.Controls.Add(this.tabDevices);
			this.tbcDevices.Controls.Add(this.tabWasteBasket);
			this.tbcDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcDevices.Location = new System.Drawing.Point(0, 0);
			this.tbcDevices.Name = "tbcDevices";
			this.tbcDevices.SelectedIndex = 0;
			this.tbcDevices.Size = new System.Drawing.Size(760, 128);
			this.tbcDevices.TabIndex = 2;
			this.tbcDevices.SelectedIndexChanged += new System.EventHandler(this.tbcDevices_SelectedIndexChanged);
			// 
			// tabDevices
			// 
			this.tabDevices.Controls.Add(this.lvwDevices);
			this.tabDevices.Location = new System.Drawing.Point(4, 22);
			this.tabDevices.Name = "tabDevices";
			this.tabDevices.Size = new System.Drawing.Size(752, 102);
			this.tabDevices.TabIndex = 0;
			this.tabDevices.Text = "Devices";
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
			this.lvwDevices.Location = new System.Drawing.Point(0, 0);
			this.lvwDevices.Name = "lvwDevices";
			this.lvwDevices.Size = new System.Drawing.Size(752, 102);
			this.lvwDevices.TabIndex = 2;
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
			// 
			// popDevices
			// 
			this.popDevices.Popup += new System.EventHandler(this.popDevices_Popup);
			// 
			// tabWasteBasket
			// 
			this.tabWasteBasket.Controls.Add(this.lvwBasketDevices);
			this.tabWasteBasket.Location = new System.Drawing.Point(4, 22);
			this.tabWasteBasket.Name = "tabWasteBasket";
			this.tabWasteBasket.Size = new System.Drawing.Size(752, 102);
			this.tabWasteBasket.TabIndex = 1;
			this.tabWasteBasket.Text = "Basket";
			// 
			// lvwBasketDevices
			// 
			this.lvwBasketDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colBasketName,
            this.colBasketPowered,
            this.colBasketSecurity,
            this.colBasketChanged,
            this.colBasketDeviceType,
            this.colBasketDeviceLoc,
            this.colBasketAddress,
            this.colBasketScanOrder,
            this.colBasketProgramOrder});
			this.lvwBasketDevices.ContextMenu = this.popDevices;
			this.lvwBasketDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwBasketDevices.FullRowSelect = true;
			this.lvwBasketDevices.HideSelection = false;
			this.lvwBasketDevices.Location = new System.Drawing.Point(0, 0);
			this.lvwBasketDevices.Name = "lvwBasketDevices";
			this.lvwBasketDevices.Size = new System.Drawing.Size(752, 102);
			this.lvwBasketDevices.TabIndex = 3;
			this.lvwBasketDevices.View = System.Windows.Forms.View.Details;
			this.lvwBasketDevices.DoubleClick += new System.EventHandler(this.lvwDevices_DoubleClick);
			this.lvwBasketDevices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwDevices_ColumnClick);
			this.lvwBasketDevices.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvwBasketDevices_MouseMove);
			this.lvwBasketDevices.SelectedIndexChanged += new System.EventHandler(this.lvwBasketDevices_SelectedIndexChanged);
			// 
			// colBasketName
			// 
			this.colBasketName.Text = "Device Name";
			this.colBasketName.Width = 117;
			// 
			// colBasketPowered
			// 
			this.colBasketPowered.Text = "Powered";
			this.colBasketPowered.Width = 86;
			// 
			// colBasketSecurity
			// 
			this.colBasketSecurity.Text = "Security";
			this.colBasketSecurity.Width = 100;
			// 
			// colBasketChanged
			// 
			this.colBasketChanged.Text = "Changed";
			// 
			// colBasketDeviceType
			// 
			this.colBasketDeviceType.Text = "Device Type";
			this.colBasketDeviceType.Width = 111;
			// 
			// colBasketDeviceLoc
			// 
			this.colBasketDeviceLoc.Text = "Device Location";
			this.colBasketDeviceLoc.Width = 96;
			// 
			// colBasketAddress
			// 
			this.colBasketAddress.Text = "Address";
			this.colBasketAddress.Width = 62;
			// 
			// colBasketScanOrder
			// 
			this.colBasketScanOrder.Text = "Scan Order";
			this.colBasketScanOrder.Width = 128;
			// 
			// colBasketProgramOrder
			// 
			this.colBasketProgramOrder.Text = "Program Order";
			// 
			// tmrDisplayParts
			// 
			this.tmrDisplayParts.Tick += new System.EventHandler(this.tmrDisplayParts_Tick);
			// 
			// frmZwvModeDevice
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(760, 438);
			this.Controls.Add(this.pnlContainer);
			this.KeyPreview = true;
			this.Name = "frmZwvModeDevice";
			this.Text = "frmDeviceViews";
			this.Closed += new System.EventHandler(this.frmDeviceViews_Closed);
			this.pnlContainer.ResumeLayout(false);
			this.pnlPartAndChecks.ResumeLayout(false);
			this.tbcPages.ResumeLayout(false);
			this.tabDeviceParts.ResumeLayout(false);
			this.pnlDevices.ResumeLayout(false);
			this.tbcDevices.ResumeLayout(false);
			this.tabDevices.ResumeLayout(false);
			this.tabWasteBasket.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Tooltip of the device list follows the mouse.
		/// </summary>
		private void lvwDevices_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSetTooltip(tlpDevices,lvwDevices,e);
		}

		private void lvwDeviceParts_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSetTooltip(tlpDeviceParts,lvwDeviceParts,e);
		}

		/// <summary>
		/// Gives both panels the same height and stores the new height at once.
		/// </summary>
		private void splDeviceDevicePart_DoubleClick(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gSetEqualControlsHeight(pnlDevices,pnlPartAndChecks);
			Desktop loDesktop=CApplication.poApp.poActiveDesktop;
			loDesktop.gBeginUpdate();
			try
			{
				mSaveLayout(loDesktop);
			}
			finally
			{
				loDesktop.gEndUpdate();
			}
		}

		/// <summary>
		/// Stores the panel height after each splitter move.
		/// </summary>
		private void splDeviceDevicePart_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			Desktop loDesktop=CApplication.poApp.poActiveDesktop;
			loDesktop.gBeginUpdate();
			try
			{
				mSaveLayout(loDesktop);
			}
			finally
			{
				loDesktop.gEndUpdate();
			}
		}
		
		/// <summary>
		/// Shows the wait cursor on the dialog owner while the parts are rebuilt; the finally block
		/// restores the default cursor even if the rebuild throws.
		/// </summary>
		private void mUpdatePartsList()
		{
			Form loForm=CApplication.poApp.poDialogOwner as Form;
			loForm.Cursor=Cursors.WaitCursor;
			try
			{
				mDisplayParts(lvwDeviceParts);
			}
			finally
			{
				loForm.Cursor=Cursors.Default;
			}
		}
		
		
		/// <summary>
		/// Switching the timer off first makes each restart fire only once.
		/// </summary>
		private void tmrDisplayParts_Tick(object sender, System.EventArgs e)
		{
			tmrDisplayParts.Enabled=false;
			mUpdatePartsList();

		}
		
		public void DisplayDialog()
		{
		}

		/// <summary>
		/// A tab switch rebuilds the parts from the newly active list at once, without the timer
		/// delay.
		/// </summary>
		private void tbcDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mUpdatePartsList();
		}

		/// <summary>
		/// Restores the default device and parts column widths and panel height from the ciDefault
		/// constants, e.g. colPart back to 123; the wastebasket column widths are left as they are,
		/// and nothing is written to the Desktop here.
		/// </summary>
		public void gResetLayout()
		{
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
            colPart.Width = ciDefaultColDevicePartsPart;
            colDevice.Width = ciDefaultColDevicePartsDevice;
            colType.Width = ciDefaultColDevicePartsType;
            colKind.Width = ciDefaultColDevicePartsKind;
            colLocation.Width = ciDefaultColDevicePartsLocation;
            colLinked.Width = ciDefaultColDevicePartsLinked;
            colFixed.Width = ciDefaultColDevicePartsFixed;
            lvwDeviceParts.View = View.Details;
            pnlDevices.Height = ciDefaultDevicesHeight;
            //show parts tab
            tbcPages.SelectedIndex = 0;
		}

		/// <summary>
		/// Selection changes in the wastebasket use the same delayed rebuild as the device list.
		/// </summary>
		private void lvwBasketDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			tmrDisplayParts.Enabled=false;
			tmrDisplayParts.Enabled=true;
		}

		/// <summary>
		/// The wastebasket list shares tlpDevices with the device list.
		/// </summary>
		private void lvwBasketDevices_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mSetTooltip(tlpDevices,lvwBasketDevices,e);
		}
	}
}
