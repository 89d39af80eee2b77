/*
 * Shows one device's fixed details (type, power, security, address, versions, producer) and lets
 * the user edit its name, physical location and parameters. The caller must call gPassData before
 * the form is shown, because Load and Activated both read foDevice and the mode flags it sets.
 * Load renders the parameter controls into pnlParams, and every edit there runs through
 * ControlChanged. OK validates through mbCheckForm, which also writes the results back into the
 * device. Outside scanning mode, closing with any other result restores the parameter values
 * backed up in gPassData. In scanning mode, cancelling needs a confirmation and a valid form, and
 * the dialog then closes with Abort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Timers;  
using System.Management;
using System.Windows.Forms;
using Devices;

namespace ZWV
{
    public class frmZWVEditDevice : Quabemex.frmBasicDialog
    {
         
        #region " code"

        #region " design"

        #region " control instances"

		/// <summary>
		/// Desktop section under which the window position is saved and read back, under the
		/// "formpos" key.
		/// </summary>
		public const string csDesktopSection = "deviceeditor";
  
		private const string csDesktopKeySelectedPage = "selectedpage";
		private const string csDesktopKeyColPartWidth = "colpartwidth";
		private const string csDesktopKeyColKindWidth = "colkindwidth";
		private const string csDesktopKeyColLocationWidth = "collocationwidth";
		private const string csDesktopKeyColActiveWidth = "colActivewidth";

        /// <summary>
        /// Device being edited. It is null until gPassData runs, and Load, Activated and the
        /// handlers all dereference it.
        /// </summary>
        private Devices.Device foDevice;

		// when form is read only no UI access, only view
		private bool fbReadOnly;

		// control initialized during downloading
		private bool fbScanning;

		private string fsCancelScanConfirm;
		/// <summary>
		/// Makes the Activated handler run its button and tab layout only once. Without it, every
		/// refocus of the dialog would shift btnOK another 50 pixels.
		/// </summary>
		private bool fbActivated;
		private bool fbCancelScanButtonPressed;
		private string fsUniqueDeviceName;
		private string fsDependedPartIsLinked;
		private string fsPartEnabled;
		private string fsPartDisabled;
		private PictureBox imgIcon;
		private Label lblDeviceType;
		private TextBox edtDeviceType;
		private Label lblDeviceName;
		private TextBox edtDeviceName;
		private Label lblPhysicalLocation;
		private ComboBox cmbLocation;
		private TabControl tabDeviceParts;
		private Button btnCancelScan;
		private Panel pnlParams;
		private PictureBox imgPower;
		private Label lblPower;
		private TextBox edtPower;
		private TabPage tsParameters;
		private Label lblAddress;
		private TextBox edtAddress;
		private Label lblSecurityMode;
		private Label lblAppVersion;
		private TextBox edtAppVersion;
		private TextBox edtSecurityMode;
		private PictureBox pcxSecurityMode;
		private TextBox edtProducer;
		private Label lblProducer;
		private TextBox edtDVCVersion;
		private Label lblDVCVersion;
		private string fsDialogTitle;
		private string fsContinueScanning;

		#endregion

		#region " component designer code"

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only builds the controls; the device and the mode flags arrive later through gPassData.
		/// </summary>
		public frmZWVEditDevice()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmZWVEditDevice));
			this.lblDeviceType = new System.Windows.Forms.Label();
			this.edtDeviceType = new System.Windows.Forms.TextBox();
			this.lblDeviceName = new System.Windows.Forms.Label();
			this.edtDeviceName = new System.Windows.Forms.TextBox();
			this.lblPhysicalLocation = new System.Windows.Forms.Label();
			this.imgIcon = new System.Windows.Forms.PictureBox();
			this.cmbLocation = new System.Windows.Forms.ComboBox();
			this.tabDeviceParts = new System.Windows.Forms.TabControl();
			this.tsParameters = new System.Windows.Forms.TabPage();
			this.pnlParams = new System.Windows.Forms.Panel();
			this.btnCancelScan = new System.Windows.Forms.Button();
			this.imgPower = new System.Windows.Forms.PictureBox();
			this.lblPower = new System.Windows.Forms.Label();
			this.edtPower = new System.Windows.Forms.TextBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.edtAddress = new System.Windows.Forms.TextBox();
			this.lblSecurityMode = new System.Windows.Forms.Label();
			this.edtSecurityMode = new System.Windows.Forms.TextBox();
			this.pcxSecurityMode = new System.Windows.Forms.PictureBox();
			this.lblAppVersion = new System.Windows.Forms.Label();
			this.edtAppVersion = new System.Windows.Forms.TextBox();
			this.lblDVCVersion = new System.Windows.Forms.Label();
			this.edtDVCVersion = new System.Windows.Forms.TextBox();
			this.edtProducer = new System.Windows.Forms.TextBox();
			this.lblProducer = new System.Windows.Forms.Label();
			this.tabDeviceParts.SuspendLayout();
			this.tsParameters.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(426, 343);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 20;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(346, 343);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 19;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblDeviceType
			// 
			this.lblDeviceType.AutoSize = true;
			this.lblDeviceType.Location = new System.Drawing.Point(8, 4);
			this.lblDeviceType.Name = "lblDeviceType";
			this.lblDeviceType.Size = new System.Drawing.Size(63, 16);
			this.lblDeviceType.TabIndex = 0;
			this.lblDeviceType.Text = "Device type";
			// 
			// edtDeviceType
			// 
			this.edtDeviceType.Location = new System.Drawing.Point(8, 20);
			this.edtDeviceType.Name = "edtDeviceType";
			this.edtDeviceType.ReadOnly = true;
			this.edtDeviceType.Size = new System.Drawing.Size(452, 20);
			this.edtDeviceType.TabIndex = 1;
			this.edtDeviceType.Text = "";
			// 
			// lblDeviceName
			// 
			this.lblDeviceName.AutoSize = true;
			this.lblDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblDeviceName.Location = new System.Drawing.Point(8, 124);
			this.lblDeviceName.Name = "lblDeviceName";
			this.lblDeviceName.Size = new System.Drawing.Size(73, 16);
			this.lblDeviceName.TabIndex = 14;
			this.lblDeviceName.Text = "Device name";
			// 
			// edtDeviceName
			// 
			this.edtDeviceName.Location = new System.Drawing.Point(8, 140);
			this.edtDeviceName.Name = "edtDeviceName";
			this.edtDeviceName.Size = new System.Drawing.Size(244, 20);
			this.edtDeviceName.TabIndex = 15;
			this.edtDeviceName.Text = "";
			this.edtDeviceName.TextChanged += new System.EventHandler(this.edtDeviceName_TextChanged);
			// 
			// lblPhysicalLocation
			// 
			this.lblPhysicalLocation.AutoSize = true;
			this.lblPhysicalLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblPhysicalLocation.Location = new System.Drawing.Point(256, 124);
			this.lblPhysicalLocation.Name = "lblPhysicalLocation";
			this.lblPhysicalLocation.Size = new System.Drawing.Size(92, 16);
			this.lblPhysicalLocation.TabIndex = 16;
			this.lblPhysicalLocation.Text = "Physical location";
			// 
			// imgIcon
			// 
			this.imgIcon.Location = new System.Drawing.Point(468, 8);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new System.Drawing.Size(32, 32);
			this.imgIcon.TabIndex = 5;
			this.imgIcon.TabStop = false;
			this.imgIcon.Click += new System.EventHandler(this.imgIcon_Click);
			// 
			// cmbLocation
			// 
			this.cmbLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLocation.Location = new System.Drawing.Point(256, 140);
			this.cmbLocation.Name = "cmbLocation";
			this.cmbLocation.Size = new System.Drawing.Size(248, 21);
			this.cmbLocation.TabIndex = 17;
			this.cmbLocation.SelectedValueChanged += new System.EventHandler(this.cmbLocation_SelectedValueChanged);
			// 
			// tabDeviceParts
			// 
			this.tabDeviceParts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabDeviceParts.Controls.Add(this.tsParameters);
			this.tabDeviceParts.Location = new System.Drawing.Point(8, 172);
			this.tabDeviceParts.Name = "tabDeviceParts";
			this.tabDeviceParts.SelectedIndex = 0;
			this.tabDeviceParts.Size = new System.Drawing.Size(490, 164);
			this.tabDeviceParts.TabIndex = 18;
			// 
			// tsParameters
			// 
			this.tsParameters.Controls.Add(this.pnlParams);
			this.tsParameters.Location = new System.Drawing.Point(4, 22);
			this.tsParameters.Name = "tsParameters";
			this.tsParameters.Size = new System.Drawing.Size(482, 138);
			this.tsParameters.TabIndex = 2;
			this.tsParameters.Text = "Parameters";
			// 
			// pnlParams
			// 
			this.pnlParams.AutoScroll = true;
			this.pnlParams.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlParams.Location = new System.Drawing.Point(0, 0);
			this.pnlParams.Name = "pnlParams";
			this.pnlParams.Size = new System.Drawing.Size(482, 138);
			this.pnlParams.TabIndex = 0;
			// 
			// btnCancelScan
			// 
			this.btnCancelScan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancelScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancelScan.Location = new System.Drawing.Point(380, 343);
			this.btnCancelScan.Name = "btnCancelScan";
			this.btnCancelScan.Size = new System.Drawing.Size(120, 23);
			this.btnCancelScan.TabIndex = 7;
			this.btnCancelScan.Text = "Cancel scaning";
			this.btnCancelScan.Click += new System.EventHandler(this.btnCancelScan_Click);
			// 
			// imgPower
			// 
			this.imgPower.Location = new System.Drawing.Point(112, 42);
			this.imgPower.Name = "imgPower";
			this.imgPower.Size = new System.Drawing.Size(16, 16);
			this.imgPower.TabIndex = 8;
			this.imgPower.TabStop = false;
			// 
			// lblPower
			// 
			this.lblPower.AutoSize = true;
			this.lblPower.Location = new System.Drawing.Point(8, 44);
			this.lblPower.Name = "lblPower";
			this.lblPower.Size = new System.Drawing.Size(72, 16);
			this.lblPower.TabIndex = 2;
			this.lblPower.Text = "Power supply";
			// 
			// edtPower
			// 
			this.edtPower.Location = new System.Drawing.Point(8, 60);
			this.edtPower.Name = "edtPower";
			this.edtPower.ReadOnly = true;
			this.edtPower.Size = new System.Drawing.Size(120, 20);
			this.edtPower.TabIndex = 3;
			this.edtPower.Text = "";
			// 
			// lblAddress
			// 
			this.lblAddress.AutoSize = true;
			this.lblAddress.Location = new System.Drawing.Point(256, 44);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(46, 16);
			this.lblAddress.TabIndex = 6;
			this.lblAddress.Text = "Address";
			// 
			// edtAddress
			// 
			this.edtAddress.Location = new System.Drawing.Point(256, 60);
			this.edtAddress.Name = "edtAddress";
			this.edtAddress.ReadOnly = true;
			this.edtAddress.Size = new System.Drawing.Size(120, 20);
			this.edtAddress.TabIndex = 7;
			this.edtAddress.Text = "";
			// 
			// lblSecurityMode
			// 
			this.lblSecurityMode.AutoSize = true;
			this.lblSecurityMode.Location = new System.Drawing.Point(132, 44);
			this.lblSecurityMode.Name = "lblSecurityMode";
			this.lblSecurityMode.Size = new System.Drawing.Size(77, 16);
			this.lblSecurityMode.TabIndex = 4;
			this.lblSecurityMode.Text = "Security mode";
			// 
			// edtSecurityMode
			// 
			this.edtSecurityMode.Location = new System.Drawing.Point(132, 60);
			this.edtSecurityMode.Name = "edtSecurityMode";
			this.edtSecurityMode.ReadOnly = true;
			this.edtSecurityMode.Size = new System.Drawing.Size(120, 20);
			this.edtSecurityMode.TabIndex = 5;
			this.edtSecurityMode.Text = "";
			// 
			// pcxSecurityMode
			// 
			this.pcxSecurityMode.Location = new System.Drawing.Point(236, 42);
			this.pcxSecurityMode.Name = "pcxSecurityMode";
			this.pcxSecurityMode.Size = new System.Drawing.Size(16, 16);
			this.pcxSecurityMode.TabIndex = 15;
			this.pcxSecurityMode.TabStop = false;
			// 
			// lblAppVersion
			// 
			this.lblAppVersion.AutoSize = true;
			this.lblAppVersion.Location = new System.Drawing.Point(380, 84);
			this.lblAppVersion.Name = "lblAppVersion";
			this.lblAppVersion.Size = new System.Drawing.Size(99, 16);
			this.lblAppVersion.TabIndex = 12;
			this.lblAppVersion.Text = "Application version";
			// 
			// edtAppVersion
			// 
			this.edtAppVersion.Location = new System.Drawing.Point(380, 100);
			this.edtAppVersion.Name = "edtAppVersion";
			this.edtAppVersion.ReadOnly = true;
			this.edtAppVersion.Size = new System.Drawing.Size(120, 20);
			this.edtAppVersion.TabIndex = 13;
			this.edtAppVersion.Text = "";
			// 
			// lblDVCVersion
			// 
			this.lblDVCVersion.AutoSize = true;
			this.lblDVCVersion.Location = new System.Drawing.Point(256, 84);
			this.lblDVCVersion.Name = "lblDVCVersion";
			this.lblDVCVersion.Size = new System.Drawing.Size(68, 16);
			this.lblDVCVersion.TabIndex = 10;
			this.lblDVCVersion.Text = "DVC version";
			// 
			// edtDVCVersion
			// 
			this.edtDVCVersion.Location = new System.Drawing.Point(256, 100);
			this.edtDVCVersion.Name = "edtDVCVersion";
			this.edtDVCVersion.ReadOnly = true;
			this.edtDVCVersion.Size = new System.Drawing.Size(120, 20);
			this.edtDVCVersion.TabIndex = 11;
			this.edtDVCVersion.Text = "";
			// 
			// edtProducer
			// 
			this.edtProducer.BackColor = System.Drawing.SystemColors.Control;
			this.edtProducer.Location = new System.Drawing.Point(8, 100);
			this.edtProducer.Name = "edtProducer";
			this.edtProducer.ReadOnly = true;
			this.edtProducer.Size = new System.Drawing.Size(244, 20);
			this.edtProducer.TabIndex = 9;
			this.edtProducer.Text = "";
			this.edtProducer.DoubleClick += new System.EventHandler(this.edtProducer_DoubleClick);
			// 
			// lblProducer
			// 
			this.lblProducer.AutoSize = true;
			this.lblProducer.Location = new System.Drawing.Point(8, 84);
			this.lblProducer.Name = "lblProducer";
			this.lblProducer.Size = new System.Drawing.Size(50, 16);
			this.lblProducer.TabIndex = 8;
			this.lblProducer.Text = "Producer";
			// 
			// frmZWVEditDevice
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(508, 374);
			this.Controls.Add(this.edtProducer);
			this.Controls.Add(this.lblProducer);
			this.Controls.Add(this.edtDVCVersion);
			this.Controls.Add(this.lblDVCVersion);
			this.Controls.Add(this.edtAppVersion);
			this.Controls.Add(this.lblAppVersion);
			this.Controls.Add(this.pcxSecurityMode);
			this.Controls.Add(this.edtSecurityMode);
			this.Controls.Add(this.lblSecurityMode);
			this.Controls.Add(this.edtAddress);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.edtPower);
			this.Controls.Add(this.lblPower);
			this.Controls.Add(this.imgPower);
			this.Controls.Add(this.btnCancelScan);
			this.Controls.Add(this.tabDeviceParts);
			this.Controls.Add(this.cmbLocation);
			this.Controls.Add(this.imgIcon);
			this.Controls.Add(this.lblPhysicalLocation);
			this.Controls.Add(this.edtDeviceName);
			this.Controls.Add(this.lblDeviceName);
			this.Controls.Add(this.edtDeviceType);
			this.Controls.Add(this.lblDeviceType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(516, 408);
			this.Name = "frmZWVEditDevice";
			this.Text = "frmEditDeviceProperties";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmEditDevice_Closing);
			this.Load += new System.EventHandler(this.frmEditDeviceProperties_Load);
			this.Activated += new System.EventHandler(this.frmEditDeviceProperties_Activated);
			this.Controls.SetChildIndex(this.lblDeviceType, 0);
			this.Controls.SetChildIndex(this.edtDeviceType, 0);
			this.Controls.SetChildIndex(this.lblDeviceName, 0);
			this.Controls.SetChildIndex(this.edtDeviceName, 0);
			this.Controls.SetChildIndex(this.lblPhysicalLocation, 0);
			this.Controls.SetChildIndex(this.imgIcon, 0);
			this.Controls.SetChildIndex(this.cmbLocation, 0);
			this.Controls.SetChildIndex(this.tabDeviceParts, 0);
			this.Controls.SetChildIndex(this.btnCancelScan, 0);
			this.Controls.SetChildIndex(this.imgPower, 0);
			this.Controls.SetChildIndex(this.lblPower, 0);
			this.Controls.SetChildIndex(this.edtPower, 0);
			this.Controls.SetChildIndex(this.lblAddress, 0);
			this.Controls.SetChildIndex(this.edtAddress, 0);
			this.Controls.SetChildIndex(this.lblSecurityMode, 0);
			this.Controls.SetChildIndex(this.edtSecurityMode, 0);
			this.Controls.SetChildIndex(this.pcxSecurityMode, 0);
			this.Controls.SetChildIndex(this.lblAppVersion, 0);
			this.Controls.SetChildIndex(this.edtAppVersion, 0);
			this.Controls.SetChildIndex(this.lblDVCVersion, 0);
			this.Controls.SetChildIndex(this.edtDVCVersion, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.lblProducer, 0);
			this.Controls.SetChildIndex(this.edtProducer, 0);
			this.tabDeviceParts.ResumeLayout(false);
			this.tsParameters.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
		
		#region "methods"

		/// <summary>
		/// Checks run in order and stop at the first failure, which focuses the offending control
		/// and returns false. Location and parameter values are written to the device before the
		/// linked-part check, so a false result can still leave them changed. The name is assigned
		/// only after every check passes.
		/// </summary>
		private bool mbCheckForm()
		{
			string sName = edtDeviceName.Text.Trim();

			// The name is trimmed first, so a name of only spaces counts as empty.
			if (sName == "")
			{
				Briritor.Data.Messages.gMsgEmptyField(CZWVGlobals.poDialogOwner, lblDeviceName.Text);
				if (edtDeviceName.CanFocus) edtDeviceName.Focus();
				return false;
			}


			if (!CZWVGlobals.poDeviceHandler.poDvcs.gbIsDeviceNameUnique(sName, foDevice))
			{
				mMsgWarning(fsUniqueDeviceName);
				if (edtDeviceName.CanFocus) edtDeviceName.Focus();
				return false;
			}

			// With a DropDownList combo the text is empty only when no item is selected, for
			// example when mFillComboWithLocations found no matching guid.
			if (this.cmbLocation.Text.Trim() == "")
			{
				Briritor.Data.Messages.gMsgEmptyField(CZWVGlobals.poDialogOwner, lblPhysicalLocation.Text);
				if (this.cmbLocation.CanFocus) this.cmbLocation.Focus();
				return false;
			}

			if (cmbLocation.SelectedIndex >= 0)
			{
				TopologyItem oLocation;
				// Items are the TopologyItem objects added by mFillComboWithLocations, which is
				// why the cast holds.
				oLocation = (TopologyItem)cmbLocation.Items[cmbLocation.SelectedIndex];
				foDevice.psLocation = oLocation.psGuid;
				foDevice.psLocationText = oLocation.psText;
			}
			
			Control oFocusCtrl = null;
			if (!foDevice.poUsedParams.gbCheckEnteredParams(out oFocusCtrl))
			{
				// The Parameters tab is selected first because a control on a hidden tab page
				// cannot take focus.
				Briritor.Common.Methods.gSetSelectedTab(tabDeviceParts, null, tsParameters);
				if (oFocusCtrl != null && oFocusCtrl.CanFocus) oFocusCtrl.Focus();
				return false;
			}

			foDevice.poUsedParams.gStoreEnteredParams(false, foDevice);

			// check if device has linked enabled parameter by dependency (changing device properties doesn't support yet)

			foreach (DevicePart oPart in foDevice.poDeviceParts.poPartsList)
			{
				// A part blocks saving only if it has dependencies, is active, fails its
				// dependency test and is linked. A part failing only one of these conditions is
				// skipped.
				if (oPart.poDependencyPart.Count == 0)
					continue;

				if (!oPart.pbActive)
					continue;

				if (oPart.gbTestDependency())
					continue;

				if (CZWVGlobals.poLinkControler.gbPartIsLinked(oPart))
				{
					mMsgWarning(string.Format(fsDependedPartIsLinked, oPart.psName));
					return false;
				}
			}

			// enable or disable parameters by dependencies

			foDevice.poUsedParams.gEnableParamsByDependency();
			foDevice.poDeviceParts.gSetDependency();

			foDevice.psName = sName;

			return true;
		}
		#endregion

		#region "events"

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// In read-only mode OK closes at once, with no validation and no write-back to the
			// device.
			if ((!fbReadOnly) && (!mbCheckForm())) return;
			
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		/// <summary>
		/// Index of selected topology item
		/// </summary>
		public int piSelectedTopologyIndex
		{
			get { return cmbLocation.SelectedIndex; }
			// Setting -1 clears the selection. Any other value outside the item range makes the
			// ComboBox throw ArgumentOutOfRangeException.
			set { cmbLocation.SelectedIndex = value; }
		}

		/// <summary>
		/// Mlocalize
		/// 
		/// Performs localization of the form
		/// </summary>
		protected override void mLocalize()
		{
			// Label texts come from catalog 111, the value miGetCatalog returns; message texts
			// come from catalog 1000.
			base.mLocalize();

			Briritor.Data.Localizer.gLocalize(111, 102, lblDeviceName);
			Briritor.Data.Localizer.gLocalize(111, 101, lblDeviceType);
			Briritor.Data.Localizer.gLocalize(111, 103, lblPhysicalLocation);
			Briritor.Data.Localizer.gLocalize(111, 105, lblPower);

			Briritor.Data.Localizer.gLocalize(111, 501, tsParameters);

			Briritor.Data.Localizer.gLocalize(111, 401, btnCancelScan);
			Briritor.Data.Localizer.gLocalize(111, 106, lblAddress);
			Briritor.Data.Localizer.gLocalize(111, 108, lblAppVersion);
			Briritor.Data.Localizer.gLocalize(111, 109, lblDVCVersion);
			Briritor.Data.Localizer.gLocalize(111, 107, lblSecurityMode);
			Briritor.Data.Localizer.gLocalize(111, 110, lblProducer);
			
			fsCancelScanConfirm = Briritor.Data.Localizer.gsText(1000, 197, fsCancelScanConfirm);

			fsUniqueDeviceName = Briritor.Data.Localizer.gsText(1000, 135);
			
			// The title is kept in a field because Load combines it with the device name.
			fsDialogTitle = Briritor.Data.Localizer.gsText(111, 104, this.Text);

			fsPartEnabled = Briritor.Data.Localizer.gsText(111, 601, fsPartEnabled);
			fsPartDisabled = Briritor.Data.Localizer.gsText(111, 602, fsPartDisabled);
			fsDependedPartIsLinked = Briritor.Data.Localizer.gsText(1000, 166, fsDependedPartIsLinked);

			fsContinueScanning = Briritor.Data.Localizer.gsText(111, 402, fsContinueScanning);
		}

		/// <summary>
		/// mBackupDeviceParam
		/// 
		/// Stores created device param to backup
		/// </summary>
		private void mBackupDeviceParam()
		{
			// Called in gPassData after forced read-only is cleared, so the backup holds the
			// values as they were when the dialog opened.
			foDevice.poUsedParams.gBackupValues();
		}

		/// <summary>
		/// mRestoreDeviceParam
		/// 
		/// Restores device params from backup
		/// </summary>
		private void mRestoreDeviceParam()
		{
			// Used on the cancel paths so that parameter edits made in the dialog do not remain on
			// the device.
			foDevice.poUsedParams.gRestoreValues();
		}

		private void mSaveDesktop()
		{
			Briritor.Data.Desktop oDesktop = CZWVGlobals.poActiveDesktop;

			oDesktop.gWritePosition(csDesktopSection, "formpos", new Briritor.Data.Position(this.Size, this.Location, 0));

			oDesktop.gSave();
		}

		private void mLoadDesktop()
		{
			Briritor.Data.Desktop oDesktop = CZWVGlobals.poActiveDesktop;

			// The current size and location serve as the default when nothing has been stored yet.
			Briritor.Data.Position oPosition = oDesktop.goReadPosition(csDesktopSection, "formpos", new Briritor.Data.Position(this.Size, this.Location, 0), true);
			this.Location = oPosition.goLocation();
			this.Size = oPosition.goSize();

		}


		/// <summary>
		/// miGetCatalog
		/// 
		/// Returns catalog number
		/// </summary>
		protected override int miGetCatalog()
		{
			return 111;
		}

		/// <summary>
		/// mInitRights
		/// 
		/// Initializes rights
		/// </summary>
		protected override void mInitRights()
		{

		}

		/// <summary>
		/// mFillComboWithLocations
		/// 
		/// Fills Comobo box with locations
		/// </summary>
		/// <param name="sCurrent">guid of topology container</param>
		private void mFillComboWithLocations(string sCurrent)
		{
			// get topology from device system
			cmbLocation.BeginUpdate();

			// EndUpdate sits in finally so the combo redraws even if filling the topology throws.
			try
			{
				cmbLocation.Items.Clear();

				Devices.CApplication.poApp.poTopology.gGetDeviceContainersTopology(cmbLocation.Items);
				cmbLocation.DisplayMember = "psText";

				// Searches for the item whose guid matches the device's location. If none matches,
				// the combo is left with no selection after Clear.
				for (int iItem = 0; iItem < cmbLocation.Items.Count; iItem++)
				{
					TopologyItem oItem = (TopologyItem)cmbLocation.Items[iItem];
					if (oItem.psGuid == sCurrent)
					{
						cmbLocation.SelectedIndex = iItem;
						break;
					}

				}
			}
			finally
			{
				cmbLocation.EndUpdate();
			}
		}

		/// <summary>
		/// Builds a four-column row: name, localized kind, logical location and an enabled or
		/// disabled text. The part is kept in Tag so a later selection can find it.
		/// </summary>
		public ListViewItem moAddDevicePartToListView(ListView oView, DevicePart oPart)
		{
			string sActiveItemString;

			if (oPart.pbActive)
				sActiveItemString = fsPartEnabled;
			else
				sActiveItemString = fsPartDisabled;

			ListViewItem oDevicePartItem = new ListViewItem();
			Device oDev = oPart.poOwner;

			oDevicePartItem.Text = oPart.psName;
			oDevicePartItem.Tag = oPart;
			oDevicePartItem.SubItems.Add(PartKind.gsKindToLocalizedText(oPart.peKind));
			oDevicePartItem.SubItems.Add(oPart.psLogicalLocationText);
			oDevicePartItem.SubItems.Add(sActiveItemString);
			oView.Items.Add(oDevicePartItem);
			return oDevicePartItem;
		}

		/// <summary>
		/// Sets up the dialog: mode flags, device, field texts, icons, then the parameter backup,
		/// and finally the optional topology override. The backup must come after pbForceReadOnly
		/// is cleared so that a restore returns to this state.
		/// </summary>
		public void gPassData(Devices.Device oDev, CDeviceEditorCfg oConfig)
		{
			fbReadOnly = oConfig.pbReadOnly;
			fbScanning = oConfig.pbScanning;

			foDevice = oDev;

			edtDeviceType.Text = oDev.psDeviceName;
			edtDeviceName.Text = oDev.psName;
			mFillComboWithLocations(oDev.psLocation);
			tabDeviceParts.SelectedTab = tsParameters;

			edtAddress.Text = oDev.psDeviceAddress;
			edtSecurityMode.Text = oDev.prSecurity.ToString(); 
			edtAppVersion.Text = oDev.psApplicationVersion;			
			// Only major and minor are shown; for example, major 3 and minor 28 display as "3.28".
			if (oDev.poDvcVersion != null)
				edtDVCVersion.Text = string.Format("{0}.{1}", oDev.poDvcVersion.Major, oDev.poDvcVersion.Minor);

			// Display producer info
			edtProducer.ReadOnly = true; 
			Producer producer = ProducersDefs.goProducer(foDevice.psDeviceSystem, foDevice.psProducerId);
			// A producer with no name is treated like an unknown one. A known producer with a web
			// address is drawn blue and underlined, matching edtProducer_DoubleClick, which opens
			// that address.
			if (producer == null || producer.psName == null)
			{
				// Unknown producer
				edtProducer.Text = ProducersDefs.psUnknown;
				edtProducer.Font = new Font(FontFamily.GenericSansSerif, edtProducer.Font.Size); 
			}
			else
			{
				// Known producer
				edtProducer.Text = producer.psName;
				if (producer.psWww != null)
				{
					// Has the web address
					edtProducer.ForeColor = System.Drawing.Color.Blue;
					edtProducer.Font = new Font(FontFamily.GenericSansSerif, edtProducer.Font.Size, FontStyle.Underline);
				}
			}
			
			// Security Mode as picture
			Image securityModeIcon = null;
			// Any other security state leaves the image null, so the picture box stays empty.
			switch (oDev.prSecurity.peState)
			{
				case TypeDeviceSecurity.eState.ssUnsupported:
					securityModeIcon = IconManagers.oSmall[IconManagers.oSmall.iSmallUnsupported];
					break;
				case TypeDeviceSecurity.eState.ssLocked:
					securityModeIcon = IconManagers.oSmall[IconManagers.oSmall.iSmallLocked];
					break;
				case TypeDeviceSecurity.eState.ssUnlocked:
					securityModeIcon = IconManagers.oSmall[IconManagers.oSmall.iSmallUnlocked];
					break;
			}
			pcxSecurityMode.Image = securityModeIcon;
			
			edtDeviceName.ReadOnly = fbReadOnly;
			cmbLocation.Enabled = !fbReadOnly;

			this.imgIcon.Image = IconManagers.oDeviceLarge[oDev.piIconLargeIndex];

			// AC shows the plug icon and DC shows the battery icon. Any other value shows "???"
			// and leaves imgPower without an image.
			switch (oDev.pePowerSource)
			{
				case PowerType.ptAC:
					imgPower.Image = IconManagers.oSmall[IconManagers.oSmall.iSmallPowerIconIndex];
					edtPower.Text = Device.gsPowerToString(oDev.pePowerSource);
					break;

				case PowerType.ptDC:
					imgPower.Image = IconManagers.oSmall[IconManagers.oSmall.iSmallBatteryIconIndex];
					edtPower.Text = Device.gsPowerToString(oDev.pePowerSource);
					break;
                
				default:
					this.edtPower.Text = "???";
					break;
			}
			foreach (DeviceParam oParam in oDev.poUsedParams.Values)
				oParam.pbForceReadOnly = false;

			mBackupDeviceParam();

			// Outside scanning, OK starts disabled. The edit handlers all call mChanged.
			if (!fbScanning)
				btnOK.Enabled = false;

			// A value of -1 or less keeps the selection taken from the device's location; any
			// other value replaces it.
			if (oConfig.piSelectedTopology > -1)
				piSelectedTopologyIndex = oConfig.piSelectedTopology;
		}

		private bool mbCancelScanConfirm()
		{
			return Briritor.Data.Messages.MsgYN(Devices.CApplication.poApp.poDialogOwner, fsCancelScanConfirm);
		}

		private void frmEditDeviceProperties_Load(object sender, System.EventArgs e)
		{
			this.Text = string.Format("{0} [{1}]", fsDialogTitle, foDevice.psName);

			btnCancel.Visible = !fbScanning;
			btnCancelScan.Visible = fbScanning;

			if (fbScanning)
			{
				// The cancel-scan button is pinned 16 pixels inside the right edge. At the minimum
				// width of 516, that puts it at 516 - 120 - 16 = 380. OK moves 50 pixels left to
				// make room.
				btnCancelScan.Location = new Point(this.Width - btnCancelScan.Width - 16, btnOK.Location.Y);
				btnOK.Location = new Point(btnOK.Location.X - 50, btnOK.Location.Y);
			}
			Devices.DeviceParamGroup oParamsGroup = null;
			// ControlChanged is attached as the change handler for every rendered parameter
			// control. Read-only mode and the device's linked state are passed through to the
			// rendering.
			foDevice.poUsedParams.gRenderToControl(pnlParams, oParamsGroup, new EventHandler(this.ControlChanged), fbReadOnly, Devices.CApplication.poApp.poLinkControler.gbDeviceIsLinked(foDevice), foDevice);
			foDevice.poUsedParams.gEnableParamsByDependencyControl();

			mLoadDesktop();

			if (fbScanning)
				tabDeviceParts.SelectedTab = tsParameters;
			
		}

		private void edtDeviceName_TextChanged(object sender, EventArgs e)
		{
			mChanged();
		}

		private void cmbLocation_SelectedValueChanged(object sender, System.EventArgs e)
		{
			mChanged();
		}

		private void frmEditDeviceProperties_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated)
				return;

			fbActivated = true;

			if (fbScanning)
			{

				CZWaveCommonHandler oHandler = CZWVGlobals.poDeviceHandler;
				// While the handler is still connected and scanning, OK becomes the
				// continue-scanning button, moved another 50 pixels left and made 50 pixels wider.
				// Starting from x = 346, Load puts it at 296 and this puts it at 246. Otherwise OK
				// takes Cancel's place and both cancel buttons are hidden.
				if (oHandler.pbConnected && oHandler.peMode == CHandlerAction.hmScan)
				{
					btnOK.Location = new Point(btnOK.Location.X - 50, btnOK.Location.Y);
					btnOK.Width = btnOK.Width + 50;
					btnOK.Text = fsContinueScanning;
				}
				else
				{
					this.btnOK.Location = this.btnCancel.Location;
					btnCancel.Visible = false;
					btnCancelScan.Visible = false;
				}

			}
			// A device with no parameters loses the Parameters page, and the empty tab control is
			// hidden.
			if (foDevice.poUsedParams.Count == 0)
			{
				tabDeviceParts.TabPages.Remove(tsParameters);
				tabDeviceParts.Visible = false;
			}

			if (edtDeviceName.CanFocus)
				edtDeviceName.Focus();
			else if (cmbLocation.CanFocus)
				cmbLocation.Focus();
			 
		}

		/// <summary>
		/// Closing with Abort here needs both a confirmation and a form that passes mbCheckForm.
		/// </summary>
		private void btnCancelScan_Click(object sender, System.EventArgs e)
		{
			if (!mbCancelScanConfirm())
				return;

			if (!mbCheckForm())
				return;

			fbCancelScanButtonPressed = true;
			this.DialogResult = DialogResult.Abort;
			this.Close();
		}

		/// <summary>
		/// Runs on every parameter edit. It marks the form changed, stores the entered values,
		/// refreshes dependency-driven enablement, then lets the dependency logic react to the
		/// control that changed.
		/// </summary>
		private void ControlChanged(object sender, System.EventArgs e)
		{
			mChanged();
			foDevice.poUsedParams.gStoreEnteredParams(true, null);
			foDevice.poUsedParams.gEnableParamsByDependencyControl();
			foDevice.poUsedParams.gHandleItemsByDependency((Control)sender, foDevice);	 
		}

		private void frmEditDevice_Closing(object sender, CancelEventArgs e)
		{
			// In scanning mode, OK and Abort only save the position; the stored parameters are
			// kept.
			if (fbScanning)
				if (this.DialogResult == DialogResult.OK || this.DialogResult == DialogResult.Abort)
				{
					mSaveDesktop();
					return;
				}
			if (fbScanning && this.DialogResult == DialogResult.Cancel)
			{
				// Declining the confirmation or failing validation cancels the close and resets
				// DialogResult.
				if (!mbCancelScanConfirm() || !mbCheckForm())
				{
					this.DialogResult = DialogResult.None; // means Not DialogResult.Cancel => do not close 
					e.Cancel = true;
					return;
				}
				// From here the close is reported as Abort, like the cancel-scan button, so the
				// position is saved and the stored parameters are kept.
				this.DialogResult = DialogResult.Abort;
				mSaveDesktop();
				return;
			}
			 
			// Outside scanning, every result other than OK restores the backup. When btnCancel was
			// clicked, the backup has already been restored once.
			if (this.DialogResult != DialogResult.OK)
				mRestoreDeviceParam();
			
			mSaveDesktop();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Restores the parameters as soon as Cancel is clicked, before the form starts
			// closing.
			mRestoreDeviceParam();
		}
		
		
		private void edtProducer_DoubleClick(object sender, EventArgs e)
		{
			// The producer is looked up again rather than cached, using the same device system and
			// id as gPassData.
			Producer producer = ProducersDefs.goProducer(foDevice.psDeviceSystem, foDevice.psProducerId);
			if (producer == null)
				return; // Unknown producer
			if (producer.psWww == null)
				return; // No WWW address
			string sUrl = producer.psWww;
			try
			{
				// Process.Start hands the address to the shell. Any exception, for example when no
				// handler is registered, is swallowed and nothing happens.
				System.Diagnostics.Process.Start(sUrl);
			}
			catch
			{
				// Do nothing
			}
		}
	 

		#endregion

		private void imgIcon_Click(object sender, EventArgs e)
		{
			// A click with Ctrl held shows the device's DVC type in an information message; a
			// plain click does nothing.
			if (Quabemex.Lib.gbKeyPressed(Keys.ControlKey))
				mMsgInformation(string.Format("DVC type = {0}", foDevice.psDeviceType));
		}

		#endregion
		
	}
}
