/*
 * Shows every device from the application as a row in a list view, lets the user reorder the rows
 * by drag and drop, the up and down buttons or column sorting, and on OK writes each row's
 * position back as that device's program order. Load fills the list. The first Activated restores
 * window position and column widths from the active desktop, and Closing writes them back. Drag
 * and button moves end with mChanged. Up/down button states follow the selection through
 * lvwDevices_SelectedIndexChanged and mCheckAfterOrder.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;
using Devices;
using Quabemex;
using Quabemex.Components;
using Briritor.Common;

namespace ZWV
{
	public class frmZWVEditDeviceOrder : frmBasicDialog
	{
		#region desktop constants
		/// <summary>
		/// Desktop section that holds this dialog's column widths; each key constant below names
		/// one column's stored width.
		/// </summary>
		public const string csDesktopSection			= "deviceorder";
		private	const string csDesktopKeycolName		= "colname";
		private	const string csDesktopKeyColPower		= "colpower";
		private	const string csDesktopKeyColLinkChanged	= "collinkchanged";
		private	const string csDesktopKeycolType		= "coltype";
		private	const string csDesktopKeyColLocation	= "collocation";
		private	const string csDesktopKeyColParts		= "colparts";
		private	const string csDesktopKeyColAddress		= "coladdress";
		private	const string csDesktopKeyColScanOrder	= "colscanorder";
		private	const string csDesktopKeyColSecurity	= "colsecurity";
		#endregion
		#region VS designer
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colLinkChanged;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colLocation;
		private System.Windows.Forms.ColumnHeader colAddress;
		private System.Windows.Forms.ColumnHeader colScanOrder;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.ListView lvwDevices;
		private System.Windows.Forms.ContextMenu popDevices;
		private Quabemex.Components.IconMenuItem miSorting;
		private Quabemex.Components.IconMenuItem miSearching;
		private Quabemex.Components.IconMenuItem miSearch;
		private Quabemex.Components.IconMenuItem miSearchNext;
		private Quabemex.Components.IconMenuItem miSearchPrevious;
		private System.Windows.Forms.ColumnHeader colSecurity;
		private System.Windows.Forms.ColumnHeader colPower;
		private System.ComponentModel.IContainer components = null;
		#endregion
		#region fields
		/// <summary>
		/// Set by the first Activated so focus and desktop layout are applied only once, although
		/// Activated fires every time the form regains focus.
		/// </summary>
		private bool fbActivated = false;
		#endregion
		#region constructors
		public frmZWVEditDeviceOrder()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent because it adds items to popDevices and reads the
			// designer's column widths as defaults.
			mInitializeContainer();
		}
		#endregion

		#region windows form designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmZWVEditDeviceOrder));
			this.lvwDevices = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colPower = new System.Windows.Forms.ColumnHeader();
			this.colSecurity = new System.Windows.Forms.ColumnHeader();
			this.colLinkChanged = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.colAddress = new System.Windows.Forms.ColumnHeader();
			this.colScanOrder = new System.Windows.Forms.ColumnHeader();
			this.popDevices = new System.Windows.Forms.ContextMenu();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(510, 245);
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(430, 245);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lvwDevices
			// 
			this.lvwDevices.AllowDrop = true;
			this.lvwDevices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvwDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colPower,
            this.colSecurity,
            this.colLinkChanged,
            this.colType,
            this.colLocation,
            this.colAddress,
            this.colScanOrder});
			this.lvwDevices.ContextMenu = this.popDevices;
			this.lvwDevices.FullRowSelect = true;
			this.lvwDevices.Location = new System.Drawing.Point(8, 8);
			this.lvwDevices.Name = "lvwDevices";
			this.lvwDevices.Size = new System.Drawing.Size(542, 229);
			this.lvwDevices.TabIndex = 7;
			this.lvwDevices.View = System.Windows.Forms.View.Details;
			this.lvwDevices.DragOver += new System.Windows.Forms.DragEventHandler(this.lvwDevices_DragOver);
			this.lvwDevices.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwDevices_DragDrop);
			this.lvwDevices.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvwDevices_DragEnter);
			this.lvwDevices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwDevices_ColumnClick);
			this.lvwDevices.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvwDevices_ItemDrag);
			this.lvwDevices.SelectedIndexChanged += new System.EventHandler(this.lvwDevices_SelectedIndexChanged);
			// 
			// colName
			// 
			this.colName.Text = "Device Name";
			this.colName.Width = 117;
			// 
			// colPower
			// 
			this.colPower.Text = "Powered";
			this.colPower.Width = 86;
			// 
			// colSecurity
			// 
			this.colSecurity.Text = "Security";
			// 
			// colLinkChanged
			// 
			this.colLinkChanged.Text = "Changed";
			// 
			// colType
			// 
			this.colType.Text = "Device Type";
			this.colType.Width = 111;
			// 
			// colLocation
			// 
			this.colLocation.Text = "Device Location";
			this.colLocation.Width = 96;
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
			// btnUp
			// 
			this.btnUp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
			this.btnUp.Location = new System.Drawing.Point(558, 40);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(23, 23);
			this.btnUp.TabIndex = 8;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
			this.btnDown.Location = new System.Drawing.Point(558, 80);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(23, 23);
			this.btnDown.TabIndex = 9;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// frmEditDeviceOrder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 277);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.lvwDevices);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MinimumSize = new System.Drawing.Size(500, 200);
			this.Name = "frmEditDeviceOrder";
			this.Text = "Device Order";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmEditDeviceOrder_Closing);
			this.Load += new System.EventHandler(this.frmEditDeviceOrder_Load);
			this.Activated += new System.EventHandler(this.frmEditDeviceOrder_Activated);
			this.Controls.SetChildIndex(this.lvwDevices, 0);
			this.Controls.SetChildIndex(this.btnUp, 0);
			this.Controls.SetChildIndex(this.btnDown, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region event handler
		private void miSorting_Click(object sender, System.EventArgs e)
		{
			// The sorter is created lazily here and in lvwDevices_ColumnClick, so it exists before
			// the sort dialog edits it.
			if(lvwDevices.ListViewItemSorter == null)	
				lvwDevices.ListViewItemSorter = new CColumnSorter();
			// Address and scan order compare as numbers in the sort dialog.
			ArrayList oNumberColumns = new ArrayList();
			// Address and scan order are passed as numeric columns so the dialog compares them as
			// numbers; as text, "10" would sort before "9".
			oNumberColumns.Add(colAddress);
			oNumberColumns.Add(colScanOrder);
			using(frmListViewSorter oDialog = new frmListViewSorter(lvwDevices,oNumberColumns))
			{
				oDialog.Icon = CIcons.poInstance.poIconSort;
				// A cancelled dialog leaves the order and button states as they were.
				if(!oDialog.gbShowDialog(this))return;
				// After sorting, selected rows may now sit first or last, so the up/down states
				// are recomputed.
				mCheckAfterOrder();
			}
		}
		private void miSearching_Click(object sender, System.EventArgs e)
		{
			using(frmListViewSearch oDialog = new frmListViewSearch(lvwDevices))
			{
				oDialog.Icon = CIcons.poInstance.poIconFind;
				oDialog.gbShowDialog(this);
			}
		}
		private void miSearchingNext_Click(object sender, System.EventArgs e)
		{
			// Falls back to the full search dialog when frmListViewSearch reports that no search
			// can run yet on this list.
			if(!frmListViewSearch.gbCanSearch(lvwDevices))miSearching_Click(null,null);
			else frmListViewSearch.gbSearch("",lvwDevices,null,SearchDirection.sdForward,false);
		}
		private void miSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if(!frmListViewSearch.gbCanSearch(lvwDevices))miSearching_Click(null,null);
			else frmListViewSearch.gbSearch("",lvwDevices,null,SearchDirection.sdBackward,false);
		}
		private void lvwDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if(lvwDevices.ListViewItemSorter == null)	
				lvwDevices.ListViewItemSorter = new CColumnSorter();
			// Clicking the column that is already the first sort key reverses its direction. Any
			// other column replaces all sort keys with that single column.
			if( ((CColumnSorter)lvwDevices.ListViewItemSorter).poColumns.Count > 0 &&
				((ColumnData)((CColumnSorter)lvwDevices.ListViewItemSorter).poColumns[0]).piIndex == e.Column)
			{
				((ColumnData)((CColumnSorter)lvwDevices.ListViewItemSorter).poColumns[0]).gReverseSorting();
				lvwDevices.Sort();
				mCheckAfterOrder();
			}
			else
			{
				ColumnData oData = new ColumnData(lvwDevices.Columns[e.Column].Text,e.Column,true);
				// Scan order and address are looked up by header index, so they still sort
				// numerically if columns are reordered in the designer.
				if( e.Column == lvwDevices.Columns.IndexOf(colScanOrder) ||
					e.Column == lvwDevices.Columns.IndexOf(colAddress))
					oData.gSortAsNumber();
				((CColumnSorter)lvwDevices.ListViewItemSorter).poColumns.Clear();
				((CColumnSorter)lvwDevices.ListViewItemSorter).poColumns.Add(oData);
				lvwDevices.Sort();
				mCheckAfterOrder();
			}
		}
		private void frmEditDeviceOrder_Load(object sender, System.EventArgs e)
		{
			btnOK.Enabled = false;
			lvwDevices.LargeImageList	= IconManagers.oDeviceLarge.poImageList;
			lvwDevices.SmallImageList	= IconManagers.oSmall.poImageList;
			ListViewUt.gSetListViewSubIconMode(lvwDevices);

			// Passing null to goDevices lists all devices; the order of the rows here becomes the
			// starting program order.
			CZWVMethods.gFillDeviceListView(lvwDevices,CApplication.poApp.goDevices(null),null,true,false);

			// Selecting the first row raises SelectedIndexChanged, which sets the initial up/down
			// button states.
			if(lvwDevices.Items.Count>0)lvwDevices.Items[0].Selected = true;
		}

		private void lvwDevices_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// The dragged ListViewItem itself is the drag data; DragEnter accepts only data of
			// that type.
			DoDragDrop(e.Item,DragDropEffects.Move);
		}
		private void lvwDevices_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(typeof(ListViewItem)) ? DragDropEffects.Move : DragDropEffects.None;
		}

		private void lvwDevices_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Point oPoint		= lvwDevices.PointToClient(new Point(e.X,e.Y));
			ListViewItem oItem	= lvwDevices.GetItemAt(oPoint.X,oPoint.Y);
			// Over empty space the effect is left as it was.
			if(oItem == null)return;
			// Hovering over one of the selected rows refuses the drop, because a row cannot be
			// moved onto itself.
			foreach(ListViewItem oDraged in lvwDevices.SelectedItems)
				if(oDraged.Index == oItem.Index)
				{
					e.Effect = DragDropEffects.None;
					oItem.EnsureVisible();
					return;
				}
			e.Effect = DragDropEffects.Move;
			oItem.EnsureVisible();
		}

		private void lvwDevices_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Point oPoint		= lvwDevices.PointToClient(new Point(e.X,e.Y));
			ListViewItem oItem	= lvwDevices.GetItemAt(oPoint.X,oPoint.Y);
			if(oItem == null || !e.Data.GetDataPresent(typeof(ListViewItem)))return;
			// Dropping below the first selected row inserts after the target, because the original
			// rows are removed afterwards. Example: rows A,B,C,D with B selected dropped on D
			// gives index 4, then A,B,C,D,B' and after removal A,C,D,B'. Dropped on A instead it
			// gives index 0, so B',A,C,D.
			int liInsert = oItem.Index;
			if(liInsert > lvwDevices.SelectedItems[0].Index)liInsert++;
			// The sorter and Sorting are cleared so Insert keeps the given position instead of
			// re-sorting the list.
			if(lvwDevices.ListViewItemSorter != null)lvwDevices.ListViewItemSorter = null;
			lvwDevices.Sorting = SortOrder.None;

			ArrayList loList = new ArrayList(lvwDevices.SelectedItems.Count);

			// Clones are inserted because the originals are still in the list; the originals are
			// removed after the clones are placed.
			foreach(ListViewItem oRoute in lvwDevices.SelectedItems)
				loList.Add(oRoute.Clone());
			lvwDevices.BeginUpdate();
			try
			{
				// Inserting from last to first at one fixed index keeps the selected rows in their
				// original relative order.
				for(int i=loList.Count-1;i>=0;i--)
				{
					ListViewItem oRoute = (ListViewItem)loList[i];
					lvwDevices.Items.Insert(liInsert,oRoute);
				}
				// The clones are not selected yet, so SelectedItems still holds only the original
				// rows being removed.
				foreach(ListViewItem oRoute in lvwDevices.SelectedItems)
					lvwDevices.Items.Remove(oRoute);
				// Selecting the clones makes the selection follow the moved rows.
				foreach(ListViewItem oRoute in loList)oRoute.Selected = true;
				// Re-applied after each reordering in this dialog.
				CZWVMethods.gSetSubitemsImages(lvwDevices);
			}
			finally
			{
				lvwDevices.EndUpdate();
			}
			mChanged();
		}
		private void btnUp_Click(object sender, System.EventArgs e)
		{
			ArrayList loTemp = new ArrayList();
			lvwDevices.BeginUpdate();
			lvwDevices.ListViewItemSorter = null;
			lvwDevices.Sorting = SortOrder.None;
			try
			{
				foreach(ListViewItem oTest in lvwDevices.SelectedItems)
				{
					// The row is swapped with the one above it: a clone of the upper row takes the
					// current slot, and the selected item moves up. Selected rows are handled
					// top-down, so rows 2 and 3 become rows 1 and 2 together. Index 0 is never
					// selected here, because the Up button is disabled in that case.
					int liNewPos = oTest.Index-1;
					ListViewItem oUpper	= lvwDevices.Items[liNewPos];
					lvwDevices.Items[oTest.Index]	= (ListViewItem)oUpper.Clone();
					lvwDevices.Items[liNewPos]		= oTest;
					loTemp.Add(oTest);
				}
				// Selection is set again on the moved items after the swaps.
				foreach(object oTest in loTemp)
					((ListViewItem)oTest).Selected = true;
				if(lvwDevices.CanFocus)lvwDevices.Focus();
				CZWVMethods.gSetSubitemsImages(lvwDevices);
			}
			finally
			{
				lvwDevices.EndUpdate();
			}
			mChanged();
		}
		private void btnDown_Click(object sender, System.EventArgs e)
		{
			ArrayList loTemp = new ArrayList();
			lvwDevices.BeginUpdate();
			lvwDevices.ListViewItemSorter = null;
			lvwDevices.Sorting = SortOrder.None;
			try
			{
				// Runs bottom-up, mirroring btnUp_Click, so that adjacent selected rows move down
				// together without overtaking each other. The Down button is disabled whenever the
				// last row is selected.
				for(int i= lvwDevices.SelectedItems.Count - 1;i>=0;i--)
				{
					ListViewItem oTest = lvwDevices.SelectedItems[i];

					int liNewPos = oTest.Index+1;
					ListViewItem oLower	= lvwDevices.Items[liNewPos];
					lvwDevices.Items[oTest.Index]	= (ListViewItem)oLower.Clone();
					lvwDevices.Items[liNewPos]		= oTest;
					loTemp.Add(oTest);
				}
				foreach(object oTest in loTemp)
					((ListViewItem)oTest).Selected = true;
				if(lvwDevices.CanFocus)lvwDevices.Focus();
				CZWVMethods.gSetSubitemsImages(lvwDevices);
			}
			finally
			{
				lvwDevices.EndUpdate();
			}
			mChanged();
		}
		
		private void lvwDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Up is disabled if any selected row is first, and Down if any selected row is last,
			// so the swap handlers never index outside the list.
			if(lvwDevices.SelectedItems.Count == 0)
			{
				btnUp.Enabled	= false;
				btnDown.Enabled	= false;
			}
			else
			{
				btnUp.Enabled	= true;
				btnDown.Enabled	= true;
				foreach(ListViewItem oItem in lvwDevices.SelectedItems)
				{
					if(oItem.Index == 0)btnUp.Enabled				= false;
					if(oItem.Index == lvwDevices.Items.Count-1)	btnDown.Enabled	= false;
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The order is written to the devices only here; Cancel leaves every device's
			// piProgramOrder untouched.
			mSetDeviceOrder();
			DialogResult = DialogResult.OK;
			Close();
		}
		private void frmEditDeviceOrder_Activated(object sender, System.EventArgs e)
		{
			// Later activations return at once; the first reapplies the desktop layout after the
			// form has been shown.
			if(fbActivated) return;
			fbActivated = true;
			if(lvwDevices.CanFocus)lvwDevices.Focus();
			mLoadDesktop();
		}
		#endregion
		#region private methods
		/// <summary>
		/// Prüft nach nach der Sortierung, ob die Eintäge erreichbar sind
		/// </summary>
		private void mCheckAfterOrder()
		{
			// An empty list disables both buttons. Otherwise, only the first and last rows decide
			// which button is disabled.
			if(lvwDevices.Items.Count == 0)
			{
				btnUp.Enabled = false;
				btnDown.Enabled = false;
				return;
			}
			btnUp.Enabled = true;
			btnDown.Enabled = true;
			if(lvwDevices.Items[0].Selected) btnUp.Enabled = false;
			if(lvwDevices.Items[lvwDevices.Items.Count - 1].Selected) 
				btnDown.Enabled = false;
		}
		/// <summary>
		/// applies the ordered positions to the devices
		/// </summary>
		private void mSetDeviceOrder()
		{
			foreach (ListViewItem oItem in lvwDevices.Items)
			{
				Device loDevice = oItem.Tag as Device;
				// Rows without a Device tag are skipped, but they still occupy an index, so the
				// numbers follow list position. For example, the third row gets 3.
				if (loDevice == null) continue;
				loDevice.piProgramOrder = oItem.Index + 1;
			}
		}
		private void mInitializeContainer()
		{
			mBuildMenu();
			mLoadDesktop();
		}
		private void mBuildMenu()
		{
			// Menu items are built in code rather than by the designer. Search, Search next and
			// Search previous hang under the Search item.
			miSorting			= new IconMenuItem("Sort",		   new EventHandler(miSorting_Click),		CIcons.poInstance.poIconSort);
			popDevices.MenuItems.Add(miSorting);
			miSearching			= new IconMenuItem("Search",	   new EventHandler(miSearching_Click),		CIcons.poInstance.poIconFind);
			miSearch			= new IconMenuItem("Search...",	   new EventHandler(miSearching_Click),		CIcons.poInstance.poIconFind,null,Shortcut.CtrlF);
			miSearchNext		= new IconMenuItem("Search next",  new EventHandler(miSearchingNext_Click),	CIcons.poInstance.poIconFindNext,null,Shortcut.F3);
			miSearchPrevious	= new IconMenuItem("Search previous", new EventHandler(miSearchingPrevious_Click),CIcons.poInstance.poIconFindPrev,null,Shortcut.ShiftF3);
			miSearching.MenuItems.Add(miSearch);
			miSearching.MenuItems.Add(miSearchNext);
			miSearching.MenuItems.Add(miSearchPrevious);
			popDevices.MenuItems.Add(miSearching);

			// Popup runs each time the context menu opens, so item states track the current list.
			popDevices.Popup += new EventHandler(mPopUp);
		}
		private void mPopUp(object sender,System.EventArgs e)
		{
			// Sorting and searching are offered only while the list has rows.
			miSearching.Enabled	= lvwDevices.Items.Count > 0;
			miSorting.Enabled	= lvwDevices.Items.Count > 0;
		}
		private void mLoadDesktop()
		{
			Desktop		loDesktop = CApplication.poApp.poActiveDesktop;
			// The current size and location are the default, so a desktop with no saved entry
			// keeps the designer layout.
			Position	loPosition= loDesktop.goReadPosition(Name,"formpos",new Position(Size,Location));
			Location	= loPosition.goLocation();
			Size		= loPosition.goSize();

			// Each width falls back to its current value when the desktop has no stored entry.
			colName.Width			= loDesktop.giReadInteger(csDesktopSection,csDesktopKeycolName,			colName.Width);
			colPower.Width			= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColPower,		colPower.Width);
			colSecurity.Width		= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColSecurity,		colSecurity.Width);
			colLinkChanged.Width	= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColLinkChanged,	colLinkChanged.Width);
			colType.Width			= loDesktop.giReadInteger(csDesktopSection,csDesktopKeycolType,			colType.Width);
			colLocation.Width		= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColLocation,		colLocation.Width);
			colAddress.Width		= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColAddress,		colAddress.Width);
			colScanOrder.Width		= loDesktop.giReadInteger(csDesktopSection,csDesktopKeyColScanOrder,	colScanOrder.Width);
		}
		private void mSaveDesktop()
		{
			Desktop loDesktop = CApplication.poApp.poActiveDesktop;
			// Uses the same keys that mLoadDesktop reads, so the next open restores this layout.
			loDesktop.gWritePosition(Name,"formpos",new Position(Size,Location));

			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeycolName,		colName.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColPower,		colPower.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColLinkChanged,colLinkChanged.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeycolType,		colType.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColLocation,	colLocation.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColAddress,	colAddress.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColScanOrder,	colScanOrder.Width);
			loDesktop.gWriteInteger(csDesktopSection,csDesktopKeyColSecurity,	colSecurity.Width);
		}
		#endregion
		#region protected methods
		protected override void mLocalize()
		{
			base.mLocalize ();
			// Replaces the designer's English captions with localized ones; the column headers
			// come from the device handler's localizer instead.
			Localizer.gLocalize(130,101,this);
			Briritor.Data.CLocalizerEx lrLocalizer = CZWVGlobals.poDeviceHandler.poLocalizerEx;

			colName.Text			= lrLocalizer.gsGetTextValue("lngMsg_View_Name");
			colType.Text			= lrLocalizer.gsGetTextValue("lngMsg_View_Type");
			colLocation.Text		= lrLocalizer.gsGetTextValue("lngMsg_View_InstallLoc");
			colAddress.Text			= lrLocalizer.gsGetTextValue("lngMsg_View_Address");
			colScanOrder.Text		= lrLocalizer.gsGetTextValue("lngMsg_View_CaptureOrder");
			colPower.Text			= lrLocalizer.gsGetTextValue("lngMsg_View_Power");
			colLinkChanged.Text	= lrLocalizer.gsGetTextValue("lngMsg_View_ReProgram");
			colSecurity.Text = lrLocalizer.gsGetTextValue("lngMsg_View_DeviceReset");

			Localizer.gLocalize(1,	305, miSorting);
			Localizer.gLocalize(1,	301,  miSearching);
			Localizer.gLocalize(1,	302,  miSearch);
			Localizer.gLocalize(1,	303,  miSearchNext);
			Localizer.gLocalize(1,	304,  miSearchPrevious); 
		}
		#endregion

		private void frmEditDeviceOrder_Closing(object sender, CancelEventArgs e)
		{
			// Runs on every close, OK or Cancel, so layout changes persist either way.
			mSaveDesktop();
		}
	}
}
