/*
 * Shows every device in a list view so the user can change the order by the Up and Down buttons,
 * by drag and drop, or by sorting on a column, and on OK writes each row's position back to its
 * Device as the program order. Load fills the list from the global device collection and disables
 * OK, and each reorder path ends in mChanged. The constructor builds the Sort and Search context
 * menu. The first activation restores the form's position and column widths from the active
 * desktop, and every close saves them. mCheckAfterOrder and the selection handler enable Up and
 * Down only when the selected rows can move without leaving the list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Quabemex;
using Briritor.Data;
using Briritor.Common;
using Devices;
using Quabemex.Components;

namespace ExConfig
{
	public class frmEditDeviceOrder : Quabemex.frmBasicDialog
	{
		/// <summary>
		/// Desktop section under which mLoadDesktop and mSaveDesktop store the column widths; each
		/// key constant below names one column inside it.
		/// </summary>
		public const string csDesktopSection = "deviceorder";

		private const string csDesktopKeycolName = "colname";
		private const string csDesktopKeyColPower = "colpower";
		private const string csDesktopKeyColLinkChanged = "collinkchanged";
		private const string csDesktopKeycolType = "coltype";
		private const string csDesktopKeyColLocation = "collocation";
		private const string csDesktopKeyColParts = "colparts";
		private const string csDesktopKeyColAddress = "coladdress";
		private const string csDesktopKeyColScanOrder = "colscanorder";
		private const string csDesktopKeyColSecurity = "colsecurity";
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
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		public frmEditDeviceOrder()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because mBuildMenu adds its items to popDevices,
			// which InitializeComponent creates.
			mInitializeContainer();
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmEditDeviceOrder));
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
			this.lvwDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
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
			this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
			this.btnUp.Location = new System.Drawing.Point(558, 40);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(23, 23);
			this.btnUp.TabIndex = 8;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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

		#region Event Handlers
		#region contextmenu

		/// <summary>
		/// In the sort dialog the address and scan-order columns compare as numbers.
		/// </summary>
		private void miSorting_Click(object sender, System.EventArgs e)
		{
			ArrayList	loSortAsNumberColumns;
			// The sorter is created lazily, so the sort dialog always receives a list view that
			// already has a CColumnSorter; lvwDevices_ColumnClick uses the same pattern.
			if(this.lvwDevices.ListViewItemSorter == null)
				this.lvwDevices.ListViewItemSorter = new CColumnSorter();

			loSortAsNumberColumns = new ArrayList();
			loSortAsNumberColumns.Add(colAddress);
			loSortAsNumberColumns.Add(colScanOrder);

			using(frmListViewSorter	loDialog = new frmListViewSorter(this.lvwDevices, loSortAsNumberColumns))
			{
				loDialog.Icon = Globals.poIcons.poIconSort;
				if(loDialog.ShowDialog(this) == DialogResult.Cancel)
					return;
				// Runs only when the dialog was not cancelled, because a new sort can move a
				// selected row to the first or last place and the buttons must be re-evaluated.
				mCheckAfterOrder();
			}
		}

		private void miSearching_Click(object sender, System.EventArgs e)
		{
			using(frmListViewSearch loDialog = new frmListViewSearch(this.lvwDevices))
			{
				loDialog.Icon = Globals.poIcons.poIconFind;
				if(loDialog.ShowDialog(this) == DialogResult.Cancel)
					return;
			}
		}

		private void miSearchingNext_Click(object sender, System.EventArgs e)
		{
			// If this list view has no earlier search to repeat, the full search dialog opens
			// instead; otherwise the last search repeats forward with an empty text.
			if(!frmListViewSearch.gbCanSearch(this.lvwDevices))
				this.miSearching_Click(null, null);
			else
				frmListViewSearch.gbSearch("", this.lvwDevices, null, SearchDirection.sdForward, false);
		}

		private void miSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if(!frmListViewSearch.gbCanSearch(this.lvwDevices))
				this.miSearching_Click(null, null);
			else
				frmListViewSearch.gbSearch("", this.lvwDevices, null, SearchDirection.sdBackward, false);
		}

		private void lvwDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if(this.lvwDevices.ListViewItemSorter == null)
				this.lvwDevices.ListViewItemSorter = new CColumnSorter();

			// A click on the column that is already the primary sort key, poColumns[0], only flips
			// its direction. Any other column replaces the whole sort list with that one column.
			if(((this.lvwDevices.ListViewItemSorter as CColumnSorter).poColumns.Count > 0) &&
			   (((this.lvwDevices.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).piIndex == e.Column)) // click on sorted column, just reverse sorting
			{
				((this.lvwDevices.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).gReverseSorting();
				this.lvwDevices.Sort();
				mCheckAfterOrder();
			}
			else
			{
				ColumnData	loColumn = new ColumnData(this.lvwDevices.Columns[e.Column].Text, e.Column, true);
				// Address and scan order compare as numbers, so for example 10 sorts after 9 and
				// not before 2, as a string compare would place it.
				if((e.Column == this.lvwDevices.Columns.IndexOf(colScanOrder)) ||
				   (e.Column == this.lvwDevices.Columns.IndexOf(colAddress)))
					loColumn.gSortAsNumber();

				(this.lvwDevices.ListViewItemSorter as CColumnSorter).poColumns.Clear();
				(this.lvwDevices.ListViewItemSorter as CColumnSorter).poColumns.Add(loColumn);

				this.lvwDevices.Sort();
				mCheckAfterOrder();
			}
		}

		#endregion

		private void frmEditDeviceOrder_Load(object sender, System.EventArgs e)
		{
			// OK starts disabled, so mSetDeviceOrder cannot run from a fresh dialog; every reorder
			// handler ends by calling mChanged.
			this.btnOK.Enabled = false;
			this.lvwDevices.LargeImageList = IconManagers.oDeviceLarge.poImageList;
			this.lvwDevices.SmallImageList = IconManagers.oSmall.poImageList;

			ListViewUt.gSetListViewSubIconMode(this.lvwDevices);
			
			// Each row's Tag is expected to hold its Device; mSetDeviceOrder reads the order back
			// through that Tag.
			Methods.gFillDeviceListView(this.lvwDevices, Globals.poDevices, null, true, null, true, false);

			// Selecting the first row raises SelectedIndexChanged, which disables Up because index
			// 0 is selected.
			if(this.lvwDevices.Items.Count > 0)
				this.lvwDevices.Items[0].Selected = true;
		}

		private void lvwDevices_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// The dragged item travels as the drag data; Copy is the effect used throughout,
			// although a drop moves the rows.
			this.DoDragDrop(e.Item, DragDropEffects.Copy);
		}

		private void lvwDevices_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only data that carries a ListViewItem is accepted, which is what lvwDevices_ItemDrag
			// produces.
			e.Effect = e.Data.GetDataPresent(typeof(ListViewItem)) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void lvwDevices_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// e.X and e.Y are in screen coordinates, so they are converted to client coordinates
			// before the hit test.
			Point	loPoint		= this.lvwDevices.PointToClient(new Point(e.X, e.Y));
			ListViewItem	loItem      = this.lvwDevices.GetItemAt(loPoint.X, loPoint.Y);

			if(loItem == null)
				return;

			// A drop onto a row that is itself selected is refused, since the rows would be placed
			// relative to themselves; EnsureVisible scrolls the list as the pointer nears its
			// edges.
			foreach(ListViewItem loItem2 in this.lvwDevices.SelectedItems)
			{
				if(loItem2.Index == loItem.Index)
				{
					e.Effect = DragDropEffects.None;
					loItem.EnsureVisible();
					return;
				}
			}
				
			e.Effect = DragDropEffects.Copy;
			loItem.EnsureVisible();
		}

		private void lvwDevices_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Point		loPoint  = this.lvwDevices.PointToClient(new Point(e.X, e.Y));
			ListViewItem	 loItem   = this.lvwDevices.GetItemAt(loPoint.X, loPoint.Y);
			int			 liPos    = 0;

			if(loItem == null || !e.Data.GetDataPresent(typeof(ListViewItem)))
				return;

			liPos = loItem.Index;

			// Rows dropped below the first selected row go after the target. Example: rows A B C D
			// E F, B selected and dropped on E: liPos 5, a clone of B is inserted at 5 and B
			// removed, leaving A C D E B F.
			if(liPos > this.lvwDevices.SelectedItems[0].Index)
				liPos++;

			// The sorter is removed and sorting turned off; otherwise the inserted rows would be
			// sorted straight back into their old places.
			if(this.lvwDevices.ListViewItemSorter != null)
				this.lvwDevices.ListViewItemSorter = null;
			this.lvwDevices.Sorting = SortOrder.None;

			// The selected rows are copied as clones; the clones are inserted and the originals
			// removed afterwards.
			ArrayList	loModified = new ArrayList(this.lvwDevices.SelectedItems.Count);
			foreach(ListViewItem loItem2 in this.lvwDevices.SelectedItems)
				loModified.Add(loItem2.Clone());

			this.lvwDevices.BeginUpdate();
			try
			{
				// Inserting at one fixed index in reverse order keeps several moved rows in their
				// original relative order.
				for(int liIndex = loModified.Count - 1; liIndex >= 0; liIndex--)
				{
					ListViewItem	loItem2 = (ListViewItem)loModified[liIndex];
					this.lvwDevices.Items.Insert(liPos, loItem2);
				}

				// The originals are removed, so only the clones remain at the drop target, and the
				// clones are then selected.
				foreach(ListViewItem loItem2 in this.lvwDevices.SelectedItems)
					this.lvwDevices.Items.Remove(loItem2);

				foreach(ListViewItem loItem2 in loModified)
					loItem2.Selected = true;

				// Refreshes the subitem icons after rows change, as the Up and Down handlers also
				// do.
				Methods.gSetSubitemsImages(lvwDevices);
			}
			finally
			{
				this.lvwDevices.EndUpdate();
			}

			this.mChanged();
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			ArrayList		loTempStore		= new ArrayList();
			this.lvwDevices.BeginUpdate();
			this.lvwDevices.ListViewItemSorter = null;
			this.lvwDevices.Sorting = SortOrder.None;
			try
			{
				// Selected rows are handled top to bottom, so a block moves up as a whole.
				// Example: rows 1 and 2 of X Y Z selected (Y, Z) become Y Z X. This needs no
				// selected row at index 0, which the disabled Up button ensures.
				foreach(ListViewItem item in this.lvwDevices.SelectedItems)
				{	int		liNewIndex = item.Index - 1;

					ListViewItem	loItemAbove	= this.lvwDevices.Items[liNewIndex];

					// interchange the two
					this.lvwDevices.Items[item.Index] = (ListViewItem)loItemAbove.Clone();
					// Writing the clone of the upper row into the item's slot takes the item out
					// of the list, so the same instance can then be placed one slot higher.
					this.lvwDevices.Items[liNewIndex] = item;

					// The moved items are collected and selected again after all the swaps.
					loTempStore.Add(item);
				}

				foreach(object loItem in loTempStore)
				{
					(loItem as ListViewItem).Selected = true;
				}

				// Focus goes back to the list, so the moved selection stays highlighted after the
				// button click.
				if(this.lvwDevices.CanFocus)
					this.lvwDevices.Focus();

				Methods.gSetSubitemsImages(lvwDevices);
			}
			finally
			{
				this.lvwDevices.EndUpdate();
			}

			this.mChanged();
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			ArrayList		loTempStore		= new ArrayList();
			this.lvwDevices.BeginUpdate();
			this.lvwDevices.ListViewItemSorter = null;
			this.lvwDevices.Sorting = SortOrder.None;

			try
			{
				// The loop runs bottom up, so the lowest selected row moves first and a block
				// keeps its order; the last row must not be selected, which the disabled Down
				// button ensures.
				for(int liIndex = this.lvwDevices.SelectedItems.Count - 1; liIndex >= 0; liIndex--)
				{	
					ListViewItem	item		= this.lvwDevices.SelectedItems[liIndex];
					int				liNewIndex	= item.Index + 1;
					ListViewItem	loItemBelow	= this.lvwDevices.Items[liNewIndex];

					// interchange the two items
					this.lvwDevices.Items[item.Index] = (ListViewItem)loItemBelow.Clone();
					this.lvwDevices.Items[liNewIndex] = item;

					loTempStore.Add(item);
				}

				foreach(object loItem in loTempStore)
				{
					(loItem as ListViewItem).Selected = true;
				}

				if(this.lvwDevices.CanFocus)
					this.lvwDevices.Focus();
				
				Methods.gSetSubitemsImages(lvwDevices);
			}
			finally 
			{
				this.lvwDevices.EndUpdate();
			}

			this.mChanged();
		}

		private void lvwDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.lvwDevices.SelectedItems.Count == 0)
			{
				this.btnUp.Enabled = false;
				this.btnDown.Enabled = false;
			}
			else
			{
				this.btnUp.Enabled = true;
				this.btnDown.Enabled = true;
				foreach(ListViewItem item in this.lvwDevices.SelectedItems)
				{
					// Up is disabled if any selected row is first, and Down if any is last,
					// matching the bounds that the move handlers need.
					if(item.Index == 0)
						this.btnUp.Enabled = false;
					if(item.Index == this.lvwDevices.Items.Count - 1)
						this.btnDown.Enabled = false;
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The order is written before Close; the Closing handler then saves the layout.
			this.mSetDeviceOrder();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion

		/// <summary>
		/// Lets the layout restore and the initial focus run only on the first Activated event;
		/// later activations, for example after a child dialog, skip them.
		/// </summary>
		bool fbActivated = false;
		private void frmEditDeviceOrder_Activated(object sender, System.EventArgs e)
		{
			if(fbActivated)
				return;

			fbActivated = true;
			if(this.lvwDevices.CanFocus)
				this.lvwDevices.Focus();

			mLoadDesktop();
		}

		private void mCheckAfterOrder()
		{
			// An empty list disables both buttons. Otherwise only the first and last rows are
			// checked, which gives the same result as scanning the selected rows.
			if(this.lvwDevices.Items.Count == 0)
			{
				this.btnUp.Enabled = false;
				this.btnDown.Enabled = false;
				return;
			}
			this.btnUp.Enabled = true;
			this.btnDown.Enabled = true;
			if(this.lvwDevices.Items[0].Selected)
				this.btnUp.Enabled = false;
			if(this.lvwDevices.Items[this.lvwDevices.Items.Count - 1].Selected)
				this.btnDown.Enabled = false;
		}

		private void mSetDeviceOrder()
		{
			foreach(ListViewItem loItem in this.lvwDevices.Items)
			{
				Device	loDevice = loItem.Tag as Device;
				if(loDevice == null)
					continue;

				// Numbering is 1-based, from the top row. A row without a Device still uses up its
				// index, so the numbers can have gaps.
				loDevice.piProgramOrder = loItem.Index + 1;
			}
		}

		/// <summary>
		/// Builds the context menu; the layout is restored on the first activation.
		/// </summary>
		private void mInitializeContainer()
		{
			mBuildMenu();
		}

		private void mBuildMenu()
		{
			this.miSorting = new IconMenuItem("Sort", new EventHandler(miSorting_Click), Globals.poIcons.poIconSort);
			this.popDevices.MenuItems.Add(this.miSorting);
			
			this.miSearching = new IconMenuItem("Search", new EventHandler(this.miSearching_Click), Globals.poIcons.poIconFind);
			this.miSearch = new IconMenuItem("Search...", new EventHandler(this.miSearching_Click), Globals.poIcons.poIconFind, null, Shortcut.CtrlF);
			this.miSearchNext = new IconMenuItem("Search next", new EventHandler(this.miSearchingNext_Click), Globals.poIcons.poIconFindNext, null, Shortcut.F3);
			this.miSearchPrevious = new IconMenuItem("Search previous", new EventHandler(this.miSearchingPrevious_Click), Globals.poIcons.poIconFindPrev, null, Shortcut.ShiftF3);

			this.miSearching.MenuItems.Add(this.miSearch);
			this.miSearching.MenuItems.Add(this.miSearchNext);
			this.miSearching.MenuItems.Add(this.miSearchPrevious);

			this.popDevices.MenuItems.Add(this.miSearching);

			this.popDevices.Popup += new EventHandler(this.mPopUp);
		}

		private void mPopUp(object sender, System.EventArgs e)
		{
			// Search and Sort are disabled when the list has no rows.
			this.miSearching.Enabled = (this.lvwDevices.Items.Count > 0);
			this.miSorting.Enabled = (this.lvwDevices.Items.Count > 0);
		}

		#region Desktop
		private void mLoadDesktop()
		{
			Desktop			loDesktop	= Globals.goDesktops.poActive;
			// The current size and location are the default, so without a stored position the
			// designer layout stays.
			Position		loPos		= loDesktop.goReadPosition(this.Name, "formpos", new Position(this.Size, this.Location, 0), true);

			this.Location			= loPos.goLocation();
			this.Size				= loPos.goSize();
			// Each width falls back to the column's current width when its key is absent.
			this.colName.Width		= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeycolName,			colName.Width);
			this.colPower.Width		= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColPower,			colPower.Width);
			this.colLinkChanged.Width = loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColLinkChanged,			colLinkChanged.Width);
			this.colType.Width		= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeycolType,			colType.Width);
			this.colLocation.Width	= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColLocation,		colLocation.Width);
			this.colAddress.Width	= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColAddress,		colAddress.Width);
			this.colScanOrder.Width	= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColScanOrder,	colScanOrder.Width);
			this.colSecurity.Width	= loDesktop.giReadInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColSecurity,	colSecurity.Width);
		}

		private void mSaveDesktop()
		{
			Desktop			loDesktop	= Globals.goDesktops.poActive;
			// Mirrors mLoadDesktop key for key, so the values round-trip. The form position is
			// stored under the form's Name and not under csDesktopSection.
			loDesktop.gWritePosition(this.Name,			"formpos",						new Position(this.Size, this.Location, 0));
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeycolName,			colName.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColPower,			colPower.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColLinkChanged,			colLinkChanged.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeycolType,			colType.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColLocation,		colLocation.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColAddress,		colAddress.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColScanOrder,		colScanOrder.Width);
			loDesktop.gWriteInteger(frmEditDeviceOrder.csDesktopSection, csDesktopKeyColSecurity,		colSecurity.Width);
		}
		#endregion


		#region Localizing
		protected override void mLocalize()
		{
			// Base captions come first; then the form, its columns and its menu items get their
			// localized texts.
			base.mLocalize();
			Localizer.gLocalize(130, 101, this);
			
			Localizer.gLocalize(108, 102, this.colName);
			Localizer.gLocalize(108, 103, this.colType);
			Localizer.gLocalize(108, 111, this.colSecurity);
			Localizer.gLocalize(108, 104, this.colLocation);
			Localizer.gLocalize(108, 108, this.colPower);
			Localizer.gLocalize(108, 106, this.colAddress);
			Localizer.gLocalize(108, 107, this.colScanOrder);
			Localizer.gLocalize(108, 109, this.colLinkChanged);

			Localizer.gLocalize(  1, 305, this.miSorting);
			Localizer.gLocalize(  1, 301, this.miSearching);
			Localizer.gLocalize(  1, 302, this.miSearch);
			Localizer.gLocalize(  1, 303, this.miSearchNext);
			Localizer.gLocalize(  1, 304, this.miSearchPrevious);
		}
		#endregion

		private void frmEditDeviceOrder_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close, Cancel included, so the layout is saved even when the order is
			// discarded.
			mSaveDesktop();
		}
	}
}
