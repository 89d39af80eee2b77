/*
 * A dialog for creating or editing a named diagnostic view, in which the user checks devices in a
 * list view and picks a view type. The caller passes all existing views and the view being edited,
 * or null for a new view. On load the list shows every global device, with the edited view's
 * devices already checked. On OK, mbCheckForm validates the name, turns the checked rows into
 * either a device list or sensor and actuator part lists, and rejects duplicate names. The caller
 * reads the result through poDevices, poSensors and poActuators.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Devices;
using Briritor.Common;
using Briritor.Data;
using Quabemex.Components;

namespace ExConfig
{
	public partial class frmEditDiagnosticView : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.Panel pnlDevicesSelection;
		public System.Windows.Forms.TextBox edtViewName;
		private System.Windows.Forms.Label lblDevices;
		private System.Windows.Forms.ListView lvwDevicesView;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colLocation;
		private System.Windows.Forms.ColumnHeader colPowered;
		private System.Windows.Forms.ColumnHeader colParts;
		private System.Windows.Forms.ColumnHeader colAddress;
		private System.Windows.Forms.ColumnHeader colScanOrder;
		private System.Windows.Forms.Label lblViewName;
		private System.Windows.Forms.ContextMenu popEditDiagView;
		private IconMenuItem miSelectAll;
		private IconMenuItem miDeselectAll;
		private IconMenuItem miReverseSelection;
		private IconMenuItem miSorting;
		private IconMenuItem miSearching;
		private IconMenuItem miSearch;
		private IconMenuItem miSearchNext;
		private IconMenuItem miSearchPrevious;
		private System.Windows.Forms.Label lblViewType;
		public System.Windows.Forms.ComboBox cmbViewTypes;
		/// <summary>
		/// Combo item index of the sensors x actuators entry, set by mFillTypesCombo and compared
		/// against SelectedIndex elsewhere.
		/// </summary>
		private int fiViewTypeSA;
		private int fiViewTypeDD;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Lets only the first Activated event focus the name box and disable OK.
		/// </summary>
		private bool fbActivated = false;


		/// <summary>
		/// Filled by mbCheckForm only when the devices x devices type is selected; otherwise it
		/// stays as it was.
		/// </summary>
		public DeviceList poDevices
		{
			get { return foDevices; }
		}

		/// <summary>
		/// Holds the active sensor parts of the checked devices, filled by mbCheckForm for the
		/// sensors x actuators type.
		/// </summary>
		public DevicePartList poSensors
		{
			get { return foSensors; }
		}

		public DevicePartList poActuators
		{
			get { return foActuators; }
		}

		
		public int piViewTypeSA
		{
			get { return fiViewTypeSA; }
		}

		
		public int piViewTypeDD
		{
			get { return fiViewTypeDD; }
		}

		
		/// <summary>
		/// mFillTypesCombo reads these texts at the moment it adds the combo items.
		/// </summary>
		string fsViewTypeSA = "Sensors x Actuators";

		string fsViewTypeDD = "Devices x Devices";
		private System.Windows.Forms.ColumnHeader colChanged;
		private System.Windows.Forms.ColumnHeader colProgramOrder;
		private System.Windows.Forms.ColumnHeader colSecurity;

		string fsMsgDeviceCountExceeded = "Device count in view was exceeded. Maximum is [{0}] devices.";

		string fsMsgSensorsCountExceeded = "Sensors count in view was exceeded. Maximum is [{0}] sensors.";

		string fsMsgActuatorsCountExceeded = "Actuators count in view was exceeded. Maximum is [{0}] actuators.";

		string fsMsgNoDeviceSelected = "No device is selected";

		string fsMsgNoSensorSelected = "No sensor is selected";

		string fsMsgNoActuatorSelected = "No actuator is selected";

		string fsMsgDuplicatedName = "View name [{0}] already exists.";
		/// <summary>
		/// Stays false while Load first fills and checks the list, so those checks do not enable
		/// OK.
		/// </summary>
		private bool fbLoaded=false;

		DeviceList foDevices=null;
		DevicePartList foSensors=null;
		DevicePartList foActuators=null;
		ArrayList foViews=null;
		DiagnosticView foView=null;
		
		public frmEditDiagnosticView(ArrayList oViews,DiagnosticView oView)
		{
			InitializeComponent();
			mInitializeContainer(oViews,oView);
		}

		private void InitializeComponent()
		{
			this.pnlDevicesSelection = new System.Windows.Forms.Panel();
			this.cmbViewTypes = new System.Windows.Forms.ComboBox();
			this.lblViewType = new System.Windows.Forms.Label();
			this.lvwDevicesView = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colPowered = new System.Windows.Forms.ColumnHeader();
			this.colSecurity = new System.Windows.Forms.ColumnHeader();
			this.colChanged = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.colParts = new System.Windows.Forms.ColumnHeader();
			this.colAddress = new System.Windows.Forms.ColumnHeader();
			this.colScanOrder = new System.Windows.Forms.ColumnHeader();
			this.colProgramOrder = new System.Windows.Forms.ColumnHeader();
			this.popEditDiagView = new System.Windows.Forms.ContextMenu();
			this.lblDevices = new System.Windows.Forms.Label();
			this.edtViewName = new System.Windows.Forms.TextBox();
			this.lblViewName = new System.Windows.Forms.Label();
			this.pnlDevicesSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(410, 274);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(330, 274);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlDevicesSelection
			// 
			this.pnlDevicesSelection.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pnlDevicesSelection.Controls.Add(this.cmbViewTypes);
			this.pnlDevicesSelection.Controls.Add(this.lblViewType);
			this.pnlDevicesSelection.Controls.Add(this.lvwDevicesView);
			this.pnlDevicesSelection.Controls.Add(this.lblDevices);
			this.pnlDevicesSelection.Controls.Add(this.edtViewName);
			this.pnlDevicesSelection.Controls.Add(this.lblViewName);
			this.pnlDevicesSelection.Location = new System.Drawing.Point(0, 0);
			this.pnlDevicesSelection.Name = "pnlDevicesSelection";
			this.pnlDevicesSelection.Size = new System.Drawing.Size(490, 272);
			this.pnlDevicesSelection.TabIndex = 7;
			
			// 
			// cmbViewTypes
			// 
			this.cmbViewTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbViewTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbViewTypes.Location = new System.Drawing.Point(8, 247);
			this.cmbViewTypes.Name = "cmbViewTypes";
			this.cmbViewTypes.Size = new System.Drawing.Size(472, 21);
			this.cmbViewTypes.TabIndex = 6;
			// 
			// lblViewType
			// 
			this.lblViewType.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblViewType.AutoSize = true;
			this.lblViewType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblViewType.Location = new System.Drawing.Point(8, 232);
			this.lblViewType.Name = "lblViewType";
			this.lblViewType.Size = new System.Drawing.Size(59, 16);
			this.lblViewType.TabIndex = 5;
			this.lblViewType.Text = "View Type";
			// 
			// lvwDevicesView
			// 
			this.lvwDevicesView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvwDevicesView.CheckBoxes = true;
			this.lvwDevicesView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.colName,
																							  this.colPowered,
																							  this.colSecurity,
																							  this.colChanged,
																							  this.colType,
																							  this.colLocation,
																							  this.colParts,
																							  this.colAddress,
																							  this.colScanOrder,
																							  this.colProgramOrder});
			this.lvwDevicesView.ContextMenu = this.popEditDiagView;
			this.lvwDevicesView.FullRowSelect = true;
			this.lvwDevicesView.Location = new System.Drawing.Point(8, 66);
			this.lvwDevicesView.Name = "lvwDevicesView";
			this.lvwDevicesView.Size = new System.Drawing.Size(472, 160);
			this.lvwDevicesView.TabIndex = 4;
			this.lvwDevicesView.View = System.Windows.Forms.View.Details;
			this.lvwDevicesView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwDevicesView_ColumnClick);
			this.lvwDevicesView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvwDevicesView_ItemCheck);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 137;
			// 
			// colPowered
			// 
			this.colPowered.Text = "Powered";
			// 
			// colSecurity
			// 
			this.colSecurity.Text = "Security";
			// 
			// colChanged
			// 
			this.colChanged.Text = "Changed";
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 147;
			// 
			// colLocation
			// 
			this.colLocation.Text = "Location";
			this.colLocation.Width = 183;
			// 
			// colParts
			// 
			this.colParts.Text = "Parts";
			// 
			// colAddress
			// 
			this.colAddress.Text = "Address";
			// 
			// colScanOrder
			// 
			this.colScanOrder.Text = "Scan Order";
			// 
			// colProgramOrder
			// 
			this.colProgramOrder.Text = "Program Order";
			// 
			// lblDevices
			// 
			this.lblDevices.AutoSize = true;
			this.lblDevices.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblDevices.Location = new System.Drawing.Point(7, 48);
			this.lblDevices.Name = "lblDevices";
			this.lblDevices.Size = new System.Drawing.Size(85, 16);
			this.lblDevices.TabIndex = 3;
			this.lblDevices.Text = "Devices in view";
			// 
			// edtViewName
			// 
			this.edtViewName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edtViewName.Location = new System.Drawing.Point(8, 22);
			this.edtViewName.Name = "edtViewName";
			this.edtViewName.Size = new System.Drawing.Size(472, 20);
			this.edtViewName.TabIndex = 2;
			this.edtViewName.Text = "";
			this.edtViewName.TextChanged += new System.EventHandler(this.edtViewName_TextChanged);
			// 
			// lblViewName
			// 
			this.lblViewName.AutoSize = true;
			this.lblViewName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblViewName.Location = new System.Drawing.Point(8, 6);
			this.lblViewName.Name = "lblViewName";
			this.lblViewName.Size = new System.Drawing.Size(62, 16);
			this.lblViewName.TabIndex = 1;
			this.lblViewName.Text = "View name";
			// 
			// frmEditDiagnosticView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 304);
			this.Controls.Add(this.pnlDevicesSelection);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "frmEditDiagnosticView";
			this.Text = "Diagnostic view";
			this.Load += new System.EventHandler(this.frmEditDiagnosticDevices_Load);
			this.Activated += new System.EventHandler(this.frmEditDiagnosticDevices_Activated);
			this.Controls.SetChildIndex(this.pnlDevicesSelection, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlDevicesSelection.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// oView null means a new view, which starts as devices x devices; the lists filled on OK
		/// are new, so a cancelled edit leaves oView as it was.
		/// </summary>
		private void mInitializeContainer(ArrayList oViews, DiagnosticView oView)
		{
			foViews = oViews;
			foView = oView;
			foDevices = new DeviceList(false);
			foSensors = new DevicePartList();
			foActuators = new DevicePartList();
			// Must be set before any column click, because ColumnClick casts ListViewItemSorter to
			// CColumnSorter.
			lvwDevicesView.ListViewItemSorter = new CColumnSorter();
			mBuildMenu();
			// A new view defaults to devices x devices; an existing view preselects its own type.
			mFillTypesCombo(oView == null ? DiagnosticViewType.dvtDevDev : oView.peType);
		}

		private void frmEditDiagnosticDevices_Load(object sender, System.EventArgs e)
		{
			lvwDevicesView.LargeImageList=IconManagers.oDeviceLarge.poImageList;
			lvwDevicesView.SmallImageList=IconManagers.oSmall.poImageList;

			Quabemex.ListViewUt.gSetListViewSubIconMode(lvwDevicesView);

			// An edited view keeps its type, so the combo is locked and only its name and checked
			// devices can change.
			if (foView!=null)
			{
				edtViewName.Text=foView.psName;
				cmbViewTypes.Enabled=false;
			}
			// moGetCheckedDevices supplies the rows to pre-check; it returns null for a new view.
			Briritor.Common.Methods.gFillDeviceListView(lvwDevicesView,Globals.poDevices,null,true,moGetCheckedDevices(),false,true);	

			fbLoaded=true;

		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		
			DialogResult=System.Windows.Forms.DialogResult.Cancel;
				
			Close();
			
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{

			// The dialog stays open on any validation failure, and mbCheckForm has already shown
			// the warning.
			if (!mbCheckForm()) return; 
			
			DialogResult=System.Windows.Forms.DialogResult.OK;
				
			Close();
		}

		private void edtViewName_TextChanged(object sender, System.EventArgs e)
		{
			mChanged();
		}

		

		private void miSelectAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gCheckedChange(lvwDevicesView,true);
			
			mChanged();
		}

		private void miDeselectAll_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gCheckedChange(lvwDevicesView,false);
			
			mChanged();
		}

		private void miReverseSelection_Click(object sender, System.EventArgs e)
		{
			Briritor.Common.Methods.gCheckedReverse(lvwDevicesView);
			
			mChanged();
		}

		private void frmEditDiagnosticDevices_Activated(object sender, System.EventArgs e)
		{
			// Activated fires each time the form regains focus, so the setup below runs only once.
			if (fbActivated) return;

			if (edtViewName.CanFocus) edtViewName.Focus();

			// OK starts disabled and is enabled by the first user check change in the list.
			btnOK.Enabled=false;

			fbActivated=true;
		}

		private void lvwDevicesView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Ignores the checks made while Load fills the list.
			if (!fbLoaded) return;
			if (btnOK.Enabled) return;
			
			btnOK.Enabled=true;
	
		}

		private void lvwDevicesView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
		
			// Clicking the column that is already the primary sort key reverses its direction. Any
			// other column replaces all sort keys with a single ascending key.
			if (( (lvwDevicesView.ListViewItemSorter as CColumnSorter).poColumns.Count > 0)
				&& ( (lvwDevicesView.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).piIndex==e.Column)
			{
				((lvwDevicesView.ListViewItemSorter as CColumnSorter).poColumns[0] as ColumnData).gReverseSorting();

				lvwDevicesView.Sort();
			}
			else
			{
				ColumnData oColumn=new ColumnData(lvwDevicesView.Columns[e.Column].Text,e.Column,true);

				// Address, scan order, parts and program order hold numbers, so they are compared
				// numerically; for example, 10 then sorts after 9 and not before 2.
				if (e.Column==lvwDevicesView.Columns.IndexOf(colAddress)
					|| e.Column==lvwDevicesView.Columns.IndexOf(colScanOrder)
					|| e.Column==lvwDevicesView.Columns.IndexOf(colParts)
					|| e.Column==lvwDevicesView.Columns.IndexOf(colProgramOrder)
					)
					oColumn.gSortAsNumber();

				(lvwDevicesView.ListViewItemSorter as CColumnSorter).poColumns.Clear();
				(lvwDevicesView.ListViewItemSorter as CColumnSorter).poColumns.Add(oColumn);
			
				lvwDevicesView.Sort();
			}
		}

		private void miSorting_Click(object sender, System.EventArgs e)
		{
			// These numeric columns are compared as numbers in the sort dialog.
			ArrayList oSortAsNumberColumns=new ArrayList();

			oSortAsNumberColumns.Add(colAddress);
			oSortAsNumberColumns.Add(colParts);
			oSortAsNumberColumns.Add(colProgramOrder);
			oSortAsNumberColumns.Add(colScanOrder);
	

			using (frmListViewSorter oForm=new frmListViewSorter(lvwDevicesView,oSortAsNumberColumns))
			{
	
				oForm.Icon=Globals.poIcons.poIconSort;

				if (oForm.ShowDialog(this)==System.Windows.Forms.DialogResult.Cancel)
					return;
			}
		}

		private void miSearching_Click(object sender, System.EventArgs e)
		{
		
			using (frmListViewSearch oForm=new frmListViewSearch(lvwDevicesView))
			{
	
				oForm.Icon=Globals.poIcons.poIconFind;

				if (oForm.ShowDialog(this)==System.Windows.Forms.DialogResult.Cancel)
					return;
			}
		}

		private void miSearchingNext_Click(object sender, System.EventArgs e)
		{
			// When gbCanSearch allows it, this searches forward again in the list view; otherwise
			// it opens the full search dialog instead.
			if (frmListViewSearch.gbCanSearch(lvwDevicesView))
				frmListViewSearch.gbSearch("",lvwDevicesView,null,SearchDirection.sdForward,false);
			else
				miSearching_Click(null,null);
		}

		private void miSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if (frmListViewSearch.gbCanSearch(lvwDevicesView))
				frmListViewSearch.gbSearch("",lvwDevicesView,null,SearchDirection.sdBackward,false);
			else
				miSearching_Click(null,null);
		}

		/// <summary>
		/// Returns the devices to pre-check. For a devices x devices view this is the view's own
		/// list. For a sensors x actuators view it is each distinct owner of its parts: sensor S1
		/// on D1 with actuators A1 on D1 and A2 on D2 gives D1, D2.
		/// </summary>
		DeviceList moGetCheckedDevices()
		{
		
			if (foView==null)
				return null;

			if (foView.peType==DiagnosticViewType.dvtDevDev)
				return foView.poDevices;
			else
			{
				DevicePartList oDevicePartList=new DevicePartList();
				oDevicePartList.AddRange(foView.poSensors);
				oDevicePartList.AddRange(foView.poActuators);

				DeviceList oDeviceList=new DeviceList(false);

				Device oDevice=null;

				foreach(DevicePart oDevicePart in oDevicePartList)
				{
					oDevice=oDevicePart.poOwner;

					// Several parts can share one owner, so each device is added once.
					if (!oDeviceList.Contains(oDevice))
						oDeviceList.giAddDevice(oDevice);
				}

				return oDeviceList;
			}

	
		}

		
		void mFillTypesCombo(DiagnosticViewType oType)
		{
			// Items.Add returns the new index, so SA gets 0 and DD gets 1; comparisons use these
			// fields rather than fixed numbers.
			fiViewTypeSA=cmbViewTypes.Items.Add(fsViewTypeSA);
			fiViewTypeDD=cmbViewTypes.Items.Add(fsViewTypeDD);
			
			if (oType==DiagnosticViewType.dvtDevDev)
				cmbViewTypes.SelectedIndex=fiViewTypeDD;
			else
				cmbViewTypes.SelectedIndex=fiViewTypeSA;
		}

		void mBuildMenu()
		{
			
			
			miSelectAll=new IconMenuItem("Select All",new System.EventHandler(this.miSelectAll_Click),
				(System.Drawing.Icon)null,(System.Drawing.Icon)null,System.Windows.Forms.Shortcut.CtrlA);

			popEditDiagView.MenuItems.Add(miSelectAll);

			miDeselectAll=new IconMenuItem("Deselect All",new System.EventHandler(this.miDeselectAll_Click),
				(System.Drawing.Icon)null,(System.Drawing.Icon)null);

			popEditDiagView.MenuItems.Add(miDeselectAll);

			miReverseSelection=new IconMenuItem("Reverse Selection",new System.EventHandler(this.miReverseSelection_Click),
				(System.Drawing.Icon)null,(System.Drawing.Icon)null);

			popEditDiagView.MenuItems.Add(miReverseSelection);

			// A "-" caption makes this entry a separator.
			popEditDiagView.MenuItems.Add(new IconMenuItem("-",(System.EventHandler)null,(System.Drawing.Icon)null,(System.Drawing.Icon)null));

			miSorting=new IconMenuItem("Sort",new System.EventHandler(this.miSorting_Click),Globals.poIcons.poIconSort);

			popEditDiagView.MenuItems.Add(miSorting);

			miSearching=new IconMenuItem("Search",new System.EventHandler(this.miSearching_Click),Globals.poIcons.poIconFind);

			// miSearch and miSearching share one handler. The submenu item exists to carry the
			// Ctrl+F shortcut.
			miSearch=new IconMenuItem("Search...",new System.EventHandler(this.miSearching_Click),Globals.poIcons.poIconFind,null,System.Windows.Forms.Shortcut.CtrlF);
			miSearchNext=new IconMenuItem("Search next",new System.EventHandler(this.miSearchingNext_Click),Globals.poIcons.poIconFindNext,null,System.Windows.Forms.Shortcut.F3);
			miSearchPrevious=new IconMenuItem("Search previous",new System.EventHandler(this.miSearchingPrevious_Click),Globals.poIcons.poIconFindPrev,null,System.Windows.Forms.Shortcut.ShiftF3);

			
			miSearching.MenuItems.Add(miSearch);
			miSearching.MenuItems.Add(miSearchNext);
			miSearching.MenuItems.Add(miSearchPrevious);

			popEditDiagView.MenuItems.Add(miSearching);
		}

		void mDevicesToList()
		{
			foDevices.Clear();

			// Each row's Tag holds its Device, as the cast in mSensorsActuatorsToList shows.
			foreach(System.Windows.Forms.ListViewItem oItem in lvwDevicesView.Items)
				if (oItem.Checked)
					foDevices.Add(oItem.Tag);
				
		}

		/// <summary>
		/// Rebuilds both part lists from scratch. Only active parts of checked devices count, and a
		/// part is tested as a sensor first, so one that is both goes only into foSensors.
		/// </summary>
		void mSensorsActuatorsToList()
		{
			foSensors.Clear();
			foActuators.Clear();

			for(int i = 0; i < lvwDevicesView.Items.Count; i++)
			{
				
			
				if (!lvwDevicesView.Items[i].Checked)
				{
					continue;
				}
			
			
				Device oDevice=(Device)lvwDevicesView.Items[i].Tag;
				
				foreach(DevicePart oPart in oDevice.poDeviceParts.poPartsList)
				{
					if (!oPart.pbActive) continue;
					
					if (oPart.gbIsSensor())
						foSensors.Add(oPart);
					

					else if (oPart.gbIsActuator())
						foActuators.Add(oPart);
				
				}
	
			}
		}
		void mCheckedToList()
		{
			// Only the list for the selected type is rebuilt; the other keeps its previous
			// contents.
			if (cmbViewTypes.SelectedIndex==fiViewTypeDD) mDevicesToList();
			else mSensorsActuatorsToList();
		}

		/// <summary>
		/// Runs its checks in this order: non-blank name, then at least one device, or at least one
		/// sensor and one actuator, then a unique name. The result lists are filled before the
		/// count checks, so they hold the checked state even when a later check fails.
		/// </summary>
		bool mbCheckForm()
		{
			if (edtViewName.Text.Trim()=="")
			{
				Messages.MsgEmptyField(lblViewName.Text);
				if (edtViewName.CanFocus) edtViewName.Focus();

				return false;
			}

			mCheckedToList();


			if (cmbViewTypes.SelectedIndex==fiViewTypeDD)
			{
				int iSelected=foDevices.Count;

				if (iSelected==0)
				{
					Messages.MsgWarning(fsMsgNoDeviceSelected);
					return false;
				}

			}
			else
			{

				int iSensorSelected=foSensors.Count;
				int iActuatorSelected=foActuators.Count;
		
				if (iSensorSelected==0)
				{
					Messages.MsgWarning(fsMsgNoSensorSelected);
					return false;
				}

				if (iActuatorSelected==0)
				{
					Messages.MsgWarning(fsMsgNoActuatorSelected);
					return false;
				}
			}

			// If the edited view keeps its own trimmed name, the loop breaks on its first pass and
			// no duplicate check is made. Otherwise each existing view's name is compared exactly,
			// so renaming to "B" while a view "B" exists is rejected. An empty list of views
			// always passes.
			for(int i=0;i<foViews.Count;i++)
			{
				string sName=edtViewName.Text.Trim();

				if (foView !=null
					&& foView.psName==sName)
				{
					break;
				}
				else
				{
					if (sName==(foViews[i] as DiagnosticView).psName)
					{
						Messages.MsgWarning(string.Format(fsMsgDuplicatedName,sName));

						return false;
					}
				}
			}

			return true;
		}

		protected override void mLocalize()
		{
			base.mLocalize();
			
			Localizer.gLocalize(120,101,this);

			Localizer.gLocalize(120,102,lblViewName);
			Localizer.gLocalize(120,103,lblDevices);
			Localizer.gLocalize(120,104,lblViewType);
			
			Localizer.gLocalize(108,102,colName);
			Localizer.gLocalize(108,103,colType);
			Localizer.gLocalize(108,104,colLocation);
			Localizer.gLocalize(108,108,colPowered);
			Localizer.gLocalize(108,105,colParts);
			Localizer.gLocalize(108,106,colAddress);
			Localizer.gLocalize(108,107,colScanOrder);
			Localizer.gLocalize(108,109,colChanged);
			Localizer.gLocalize(108,110,colProgramOrder);
			
			// The combo items already added keep their earlier text; only later uses of these
			// fields see the localized strings.
			fsMsgDuplicatedName=Localizer.gsText(1000,133);
			fsMsgNoDeviceSelected=Localizer.gsText(1000,132);
			fsMsgDeviceCountExceeded=Localizer.gsText(1000,150);
			fsMsgSensorsCountExceeded=Localizer.gsText(1000,151);
			fsMsgActuatorsCountExceeded=Localizer.gsText(1000,152);
			fsMsgNoSensorSelected=Localizer.gsText(1000,153);
			fsMsgNoActuatorSelected=Localizer.gsText(1000,154);

			fsViewTypeDD=Localizer.gsText(120,200);
			fsViewTypeSA=Localizer.gsText(120,201);

			Localizer.gLocalize(1,103,miSelectAll);
			Localizer.gLocalize(1,104,miDeselectAll);
			Localizer.gLocalize(1,105,miReverseSelection);

			Localizer.gLocalize(1,305,miSorting);

			Localizer.gLocalize(1,301,miSearching);
			Localizer.gLocalize(1,302,miSearch);
			Localizer.gLocalize(1,303,miSearchNext);
			Localizer.gLocalize(1,304,miSearchPrevious);

		}

		protected override int miGetCatalog()
		{
			return 120;
		}

		/// <summary>
		/// Left empty, so this dialog adds no rights handling of its own.
		/// </summary>
		protected override void mInitRights()
		{
		}
	}
}
