/*
 * A modal editor for one DevicePart of a device: gPassData loads the part, shows its link limits,
 * the global links that start or end at it and its functions, and renders its parameters into a
 * scrolling panel. Every parameter edit is stored into the part at once through ControlChanged.
 * gPassData therefore backs up the values first, and closing without OK (or Cancel) restores them.
 * OK validates the parameters, plus the name for modules, before storing. Tab choice, column
 * widths and window position persist in the active desktop under one section, read on Load and
 * written on Closing.
 */
using Devices;
using System;
using System.Windows.Forms;
using System.Drawing;
using Quabemex;
using Briritor.Common;
using Briritor;
using Briritor.Data;

namespace Devices
{
	public class frmZWVEditPart : frmBasicDialog
	{
		/// <summary>
		/// Section name in the active desktop under which all the keys below are stored.
		/// </summary>
		public const string csDesktopSection = "deviceparteditor";
		private const string csDesktopKeySelectedPage = "selectedpage";
		private const string csDesktopKeyColLinksTypeWidth = "collinkstypewidth";
		private const string csDesktopKeyColLinksLinkWidth = "collinkslinkwidth";
		private const string csDesktopKeyColLinksFunctionWidth = "collinksfunctionwidth";
		private const string csDesktopKeyColLinksParametersWidth = "collinksparameterwidth";
		private const string csDesktopKeyColFunctionsTypeWidth = "colfunctionstypewidth";
		private const string csDesktopKeyColFunctionsFunctionWidth = "colfunctionsfunctionwidth";

		/// <summary>
		/// The part being edited; set by gPassData, which must run before the form loads because
		/// Load and every display method read it.
		/// </summary>
		private DevicePart foPart;
		/// <summary>
		/// When true, OK skips validation and storing and just closes with OK; controls are
		/// rendered read-only.
		/// </summary>
		private bool fbReadOnly;
		private System.Windows.Forms.PictureBox imgIcon;
		private System.Windows.Forms.Label lblDeviceType;
		private System.Windows.Forms.TextBox edtDeviceType;
		private System.Windows.Forms.TabPage tsParameters;
		private System.Windows.Forms.Panel pnlParams;
		private System.Windows.Forms.TextBox edtFblockType;
		private System.Windows.Forms.Label lblFblockType;
		private System.Windows.Forms.Label lblPartName;
		private System.Windows.Forms.TextBox edtPartName;
		private System.Windows.Forms.TabPage tsLinks;
		public System.Windows.Forms.GroupBox grpLimits;
		private System.Windows.Forms.Label lblMaxLinks;
		private System.Windows.Forms.Label lblMaxInLinks;
		private System.Windows.Forms.Label lblMaxOutLinks;
		private System.Windows.Forms.TextBox edtMaxLinks;
		private System.Windows.Forms.TextBox edtMaxInLinks;
		private System.Windows.Forms.TextBox edtMaxOutLinks;
		private System.Windows.Forms.ColumnHeader colLinksLink;
		private System.Windows.Forms.TabControl tabDeviceParts;
		private System.Windows.Forms.TabPage tsFunctions;
		private System.Windows.Forms.PictureBox imgActivePart;
		private System.Windows.Forms.ColumnHeader colLinksFunction;
		private System.Windows.Forms.Label lblDeviceName;
		private System.Windows.Forms.TextBox edtDeviceName;
	    private System.ComponentModel.Container components = null;
		/// <summary>
		/// Localized text shown in moAddDevicePartToListView for parts whose poModuleData is not
		/// null.
		/// </summary>
		private string fsUsed;
		private string fsUnlimited;
		/// <summary>
		/// Guards the Activated handler so its one-time tab removal and focusing happen only on
		/// first activation.
		/// </summary>
		private bool fbActivated;
		private string fsDialogTitle;
		private System.Windows.Forms.ColumnHeader colLinksParams;
		/// <summary>
		/// Count of parameter rows rendered: starts at the part's own parameter count and grows by
		/// one per local-function parameter.
		/// </summary>
		private int fiParamsRendered;
		private System.Windows.Forms.ListView lvwLinks;
		private string fsMsgNotUniqueFBlockName;
		private System.Windows.Forms.ColumnHeader colLinksType;
		private System.Windows.Forms.ListView lvwFunctions;
		private System.Windows.Forms.ColumnHeader colFunctionsFunction;
		private string fsInputLink;
		private string fsOutputLink;
		private string fsInputFunction;
		private string fsOutputFunction;
		private string fsLocalFunction;
		private System.Windows.Forms.ColumnHeader colFunctionsType;

		#region Internal

		/// <summary>
		/// Lays out the header fields, the three tabs and the OK/Cancel buttons inherited from the
		/// base dialog, and wires the Load, Activated, Closing, list and button handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDeviceType = new System.Windows.Forms.Label();
			this.edtDeviceType = new System.Windows.Forms.TextBox();
			this.lblPartName = new System.Windows.Forms.Label();
			this.edtPartName = new System.Windows.Forms.TextBox();
			this.lblFblockType = new System.Windows.Forms.Label();
			this.imgIcon = new System.Windows.Forms.PictureBox();
			this.tabDeviceParts = new System.Windows.Forms.TabControl();
			this.tsLinks = new System.Windows.Forms.TabPage();
			this.lvwLinks = new System.Windows.Forms.ListView();
			this.colLinksType = new System.Windows.Forms.ColumnHeader();
			this.colLinksLink = new System.Windows.Forms.ColumnHeader();
			this.colLinksFunction = new System.Windows.Forms.ColumnHeader();
			this.colLinksParams = new System.Windows.Forms.ColumnHeader();
			this.grpLimits = new System.Windows.Forms.GroupBox();
			this.edtMaxOutLinks = new System.Windows.Forms.TextBox();
			this.edtMaxInLinks = new System.Windows.Forms.TextBox();
			this.edtMaxLinks = new System.Windows.Forms.TextBox();
			this.lblMaxOutLinks = new System.Windows.Forms.Label();
			this.lblMaxInLinks = new System.Windows.Forms.Label();
			this.lblMaxLinks = new System.Windows.Forms.Label();
			this.tsParameters = new System.Windows.Forms.TabPage();
			this.pnlParams = new System.Windows.Forms.Panel();
			this.tsFunctions = new System.Windows.Forms.TabPage();
			this.lvwFunctions = new System.Windows.Forms.ListView();
			this.colFunctionsType = new System.Windows.Forms.ColumnHeader();
			this.colFunctionsFunction = new System.Windows.Forms.ColumnHeader();
			this.edtFblockType = new System.Windows.Forms.TextBox();
			this.imgActivePart = new System.Windows.Forms.PictureBox();
			this.lblDeviceName = new System.Windows.Forms.Label();
			this.edtDeviceName = new System.Windows.Forms.TextBox();
			this.tabDeviceParts.SuspendLayout();
			this.tsLinks.SuspendLayout();
			this.grpLimits.SuspendLayout();
			this.tsParameters.SuspendLayout();
			this.tsFunctions.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(368, 457);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 21;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(288, 457);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 20;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblDeviceType
			// 
			this.lblDeviceType.AutoSize = true;
			this.lblDeviceType.Location = new System.Drawing.Point(224, 8);
			this.lblDeviceType.Name = "lblDeviceType";
			this.lblDeviceType.Size = new System.Drawing.Size(63, 16);
			this.lblDeviceType.TabIndex = 0;
			this.lblDeviceType.Text = "Device type";
			// 
			// edtDeviceType
			// 
			this.edtDeviceType.Location = new System.Drawing.Point(224, 24);
			this.edtDeviceType.Name = "edtDeviceType";
			this.edtDeviceType.ReadOnly = true;
			this.edtDeviceType.Size = new System.Drawing.Size(160, 20);
			this.edtDeviceType.TabIndex = 1;
			this.edtDeviceType.Text = "";
			// 
			// lblPartName
			// 
			this.lblPartName.AutoSize = true;
			this.lblPartName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblPartName.Location = new System.Drawing.Point(8, 48);
			this.lblPartName.Name = "lblPartName";
			this.lblPartName.Size = new System.Drawing.Size(35, 16);
			this.lblPartName.TabIndex = 2;
			this.lblPartName.Text = "Name";
			// 
			// edtPartName
			// 
			this.edtPartName.Location = new System.Drawing.Point(8, 64);
			this.edtPartName.Name = "edtPartName";
			this.edtPartName.Size = new System.Drawing.Size(212, 20);
			this.edtPartName.TabIndex = 2;
			this.edtPartName.Text = "";
			this.edtPartName.TextChanged += new System.EventHandler(this.edtFblockName_TextChanged);
			// 
			// lblFblockType
			// 
			this.lblFblockType.AutoSize = true;
			this.lblFblockType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblFblockType.Location = new System.Drawing.Point(224, 48);
			this.lblFblockType.Name = "lblFblockType";
			this.lblFblockType.Size = new System.Drawing.Size(68, 16);
			this.lblFblockType.TabIndex = 4;
			this.lblFblockType.Text = "Fblock Type";
			// 
			// imgIcon
			// 
			this.imgIcon.Location = new System.Drawing.Point(400, 16);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new System.Drawing.Size(32, 32);
			this.imgIcon.TabIndex = 5;
			this.imgIcon.TabStop = false;
			this.imgIcon.Click += new System.EventHandler(this.imgIcon_Click);
			// 
			// tabDeviceParts
			// 
			this.tabDeviceParts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabDeviceParts.Controls.Add(this.tsLinks);
			this.tabDeviceParts.Controls.Add(this.tsParameters);
			this.tabDeviceParts.Controls.Add(this.tsFunctions);
			this.tabDeviceParts.Location = new System.Drawing.Point(4, 112);
			this.tabDeviceParts.Name = "tabDeviceParts";
			this.tabDeviceParts.SelectedIndex = 0;
			this.tabDeviceParts.Size = new System.Drawing.Size(440, 336);
			this.tabDeviceParts.TabIndex = 4;
			// 
			// tsLinks
			// 
			this.tsLinks.Controls.Add(this.lvwLinks);
			this.tsLinks.Controls.Add(this.grpLimits);
			this.tsLinks.Location = new System.Drawing.Point(4, 22);
			this.tsLinks.Name = "tsLinks";
			this.tsLinks.Size = new System.Drawing.Size(432, 310);
			this.tsLinks.TabIndex = 3;
			this.tsLinks.Text = "Links";
			// 
			// lvwLinks
			// 
			this.lvwLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvwLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colLinksType,
																					   this.colLinksLink,
																					   this.colLinksFunction,
																					   this.colLinksParams});
			this.lvwLinks.FullRowSelect = true;
			this.lvwLinks.Location = new System.Drawing.Point(8, 68);
			this.lvwLinks.Name = "lvwLinks";
			this.lvwLinks.Size = new System.Drawing.Size(416, 240);
			this.lvwLinks.TabIndex = 8;
			this.lvwLinks.View = System.Windows.Forms.View.Details;
			this.lvwLinks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwLinks_KeyDown);
			this.lvwLinks.DoubleClick += new System.EventHandler(this.lvwLinks_DoubleClick);
			// 
			// colLinksType
			// 
			this.colLinksType.Text = "Type";
			// 
			// colLinksLink
			// 
			this.colLinksLink.Text = "Link";
			this.colLinksLink.Width = 144;
			// 
			// colLinksFunction
			// 
			this.colLinksFunction.Text = "Function";
			// 
			// colLinksParams
			// 
			this.colLinksParams.Text = "Params";
			this.colLinksParams.Width = 208;
			// 
			// grpLimits
			// 
			this.grpLimits.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.grpLimits.Controls.Add(this.edtMaxOutLinks);
			this.grpLimits.Controls.Add(this.edtMaxInLinks);
			this.grpLimits.Controls.Add(this.edtMaxLinks);
			this.grpLimits.Controls.Add(this.lblMaxOutLinks);
			this.grpLimits.Controls.Add(this.lblMaxInLinks);
			this.grpLimits.Controls.Add(this.lblMaxLinks);
			this.grpLimits.Location = new System.Drawing.Point(8, 4);
			this.grpLimits.Name = "grpLimits";
			this.grpLimits.Size = new System.Drawing.Size(416, 61);
			this.grpLimits.TabIndex = 2;
			this.grpLimits.TabStop = false;
			this.grpLimits.Text = " Limits";
			// 
			// edtMaxOutLinks
			// 
			this.edtMaxOutLinks.Location = new System.Drawing.Point(140, 32);
			this.edtMaxOutLinks.Name = "edtMaxOutLinks";
			this.edtMaxOutLinks.ReadOnly = true;
			this.edtMaxOutLinks.Size = new System.Drawing.Size(132, 20);
			this.edtMaxOutLinks.TabIndex = 6;
			this.edtMaxOutLinks.Text = "";
			this.edtMaxOutLinks.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// edtMaxInLinks
			// 
			this.edtMaxInLinks.Location = new System.Drawing.Point(4, 32);
			this.edtMaxInLinks.Name = "edtMaxInLinks";
			this.edtMaxInLinks.ReadOnly = true;
			this.edtMaxInLinks.Size = new System.Drawing.Size(132, 20);
			this.edtMaxInLinks.TabIndex = 5;
			this.edtMaxInLinks.Text = "";
			this.edtMaxInLinks.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// edtMaxLinks
			// 
			this.edtMaxLinks.Location = new System.Drawing.Point(276, 32);
			this.edtMaxLinks.Name = "edtMaxLinks";
			this.edtMaxLinks.ReadOnly = true;
			this.edtMaxLinks.Size = new System.Drawing.Size(132, 20);
			this.edtMaxLinks.TabIndex = 7;
			this.edtMaxLinks.Text = "";
			this.edtMaxLinks.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lblMaxOutLinks
			// 
			this.lblMaxOutLinks.Location = new System.Drawing.Point(140, 16);
			this.lblMaxOutLinks.Name = "lblMaxOutLinks";
			this.lblMaxOutLinks.Size = new System.Drawing.Size(128, 16);
			this.lblMaxOutLinks.TabIndex = 2;
			this.lblMaxOutLinks.Text = "MaxOutLinks";
			// 
			// lblMaxInLinks
			// 
			this.lblMaxInLinks.Location = new System.Drawing.Point(4, 16);
			this.lblMaxInLinks.Name = "lblMaxInLinks";
			this.lblMaxInLinks.Size = new System.Drawing.Size(140, 16);
			this.lblMaxInLinks.TabIndex = 1;
			this.lblMaxInLinks.Text = "MaxInLinks";
			// 
			// lblMaxLinks
			// 
			this.lblMaxLinks.Location = new System.Drawing.Point(276, 16);
			this.lblMaxLinks.Name = "lblMaxLinks";
			this.lblMaxLinks.Size = new System.Drawing.Size(132, 16);
			this.lblMaxLinks.TabIndex = 0;
			this.lblMaxLinks.Text = "MaxLinks";
			// 
			// tsParameters
			// 
			this.tsParameters.Controls.Add(this.pnlParams);
			this.tsParameters.Location = new System.Drawing.Point(4, 22);
			this.tsParameters.Name = "tsParameters";
			this.tsParameters.Size = new System.Drawing.Size(432, 310);
			this.tsParameters.TabIndex = 2;
			this.tsParameters.Text = "Parameters";
			// 
			// pnlParams
			// 
			this.pnlParams.AutoScroll = true;
			this.pnlParams.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlParams.Location = new System.Drawing.Point(0, 0);
			this.pnlParams.Name = "pnlParams";
			this.pnlParams.Size = new System.Drawing.Size(432, 310);
			this.pnlParams.TabIndex = 0;
			// 
			// tsFunctions
			// 
			this.tsFunctions.Controls.Add(this.lvwFunctions);
			this.tsFunctions.DockPadding.Top = 4;
			this.tsFunctions.Location = new System.Drawing.Point(4, 22);
			this.tsFunctions.Name = "tsFunctions";
			this.tsFunctions.Size = new System.Drawing.Size(432, 310);
			this.tsFunctions.TabIndex = 4;
			this.tsFunctions.Text = "Functions";
			// 
			// lvwFunctions
			// 
			this.lvwFunctions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.colFunctionsType,
																						   this.colFunctionsFunction});
			this.lvwFunctions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwFunctions.FullRowSelect = true;
			this.lvwFunctions.Location = new System.Drawing.Point(0, 4);
			this.lvwFunctions.Name = "lvwFunctions";
			this.lvwFunctions.Size = new System.Drawing.Size(432, 306);
			this.lvwFunctions.TabIndex = 10;
			this.lvwFunctions.View = System.Windows.Forms.View.Details;
			// 
			// colFunctionsType
			// 
			this.colFunctionsType.Text = "Type";
			// 
			// colFunctionsFunction
			// 
			this.colFunctionsFunction.Text = "Function";
			this.colFunctionsFunction.Width = 335;
			// 
			// edtFblockType
			// 
			this.edtFblockType.Location = new System.Drawing.Point(224, 64);
			this.edtFblockType.Name = "edtFblockType";
			this.edtFblockType.ReadOnly = true;
			this.edtFblockType.Size = new System.Drawing.Size(160, 20);
			this.edtFblockType.TabIndex = 3;
			this.edtFblockType.Text = "";
			// 
			// imgActivePart
			// 
			this.imgActivePart.Location = new System.Drawing.Point(392, 56);
			this.imgActivePart.Name = "imgActivePart";
			this.imgActivePart.Size = new System.Drawing.Size(48, 48);
			this.imgActivePart.TabIndex = 8;
			this.imgActivePart.TabStop = false;
			// 
			// lblDeviceName
			// 
			this.lblDeviceName.AutoSize = true;
			this.lblDeviceName.Location = new System.Drawing.Point(8, 8);
			this.lblDeviceName.Name = "lblDeviceName";
			this.lblDeviceName.Size = new System.Drawing.Size(70, 16);
			this.lblDeviceName.TabIndex = 9;
			this.lblDeviceName.Text = "Device name";
			// 
			// edtDeviceName
			// 
			this.edtDeviceName.Location = new System.Drawing.Point(8, 24);
			this.edtDeviceName.Name = "edtDeviceName";
			this.edtDeviceName.ReadOnly = true;
			this.edtDeviceName.Size = new System.Drawing.Size(212, 20);
			this.edtDeviceName.TabIndex = 0;
			this.edtDeviceName.Text = "";
			// 
			// frmEditPart
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(450, 488);
			this.Controls.Add(this.edtDeviceName);
			this.Controls.Add(this.lblDeviceName);
			this.Controls.Add(this.imgActivePart);
			this.Controls.Add(this.edtFblockType);
			this.Controls.Add(this.tabDeviceParts);
			this.Controls.Add(this.imgIcon);
			this.Controls.Add(this.lblFblockType);
			this.Controls.Add(this.edtPartName);
			this.Controls.Add(this.lblPartName);
			this.Controls.Add(this.edtDeviceType);
			this.Controls.Add(this.lblDeviceType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimumSize = new System.Drawing.Size(458, 515);
			this.Name = "frmEditPart";
			this.Text = "Part Editor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmEditPart_Closing);
			this.Load += new System.EventHandler(this.frmEditDeviceProperties_Load);
			this.Activated += new System.EventHandler(this.frmEditDeviceProperties_Activated);
			this.Controls.SetChildIndex(this.lblDeviceType, 0);
			this.Controls.SetChildIndex(this.edtDeviceType, 0);
			this.Controls.SetChildIndex(this.lblPartName, 0);
			this.Controls.SetChildIndex(this.edtPartName, 0);
			this.Controls.SetChildIndex(this.lblFblockType, 0);
			this.Controls.SetChildIndex(this.imgIcon, 0);
			this.Controls.SetChildIndex(this.tabDeviceParts, 0);
			this.Controls.SetChildIndex(this.edtFblockType, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.imgActivePart, 0);
			this.Controls.SetChildIndex(this.lblDeviceName, 0);
			this.Controls.SetChildIndex(this.edtDeviceName, 0);
			this.tabDeviceParts.ResumeLayout(false);
			this.tsLinks.ResumeLayout(false);
			this.grpLimits.ResumeLayout(false);
			this.tsParameters.ResumeLayout(false);
			this.tsFunctions.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Validates in order (parameters first, then the module name), then stores, and closes
		/// with OK.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (!fbReadOnly)
			{
				// Stays null for non-modules; it is assigned and used only in the module branches.
				string sPartName = null;

				Control oErrorField = null;
				// On failure, switches to the Parameters tab and focuses the offending control
				// when one is reported.
				if (!foPart.poUsedParams.gbCheckEnteredParams(out oErrorField))
				{
					Methods.gSetSelectedTab(tabDeviceParts, null, tsParameters);
					if (oErrorField != null)
						if (oErrorField.CanFocus)
							oErrorField.Focus();
					return;
				}

				if (foPart.gbIsModule())
				{
					// jde o modul
					sPartName = edtPartName.Text.Trim();
					// The name is trimmed first, so a name of only spaces counts as empty.
					if (sPartName == String.Empty)
					{
						Messages.gMsgEmptyField(CApplication.poApp.poDialogOwner, lblPartName.Text);
						if (edtPartName.CanFocus)
							edtPartName.Focus();
						return;
					}
					// Uniqueness is checked across all devices, passing foPart so its own current
					// name does not count as a clash.
					if (!CApplication.poApp.goDevices(null).gbIsDevicePartNameUnique(sPartName, foPart))
					{
						mMsgWarning(String.Format(fsMsgNotUniqueFBlockName, edtPartName.Text));
						return;
					}
				}

				// Runs only after every check has passed, so an early return leaves the final
				// store undone.
				foPart.poUsedParams.gStoreEnteredParams(false, foPart);

				if (foPart.gbIsModule())
				{
					// Uses the trimmed name, not the raw text box value.
					foPart.psName = sPartName;
					// A non-null poModuleData is what moAddDevicePartToListView shows as "used".
					foPart.poModuleData = 1;
				}
			}

			// Also reached directly in read-only mode; Closing then sees OK and skips restoring
			// values.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void mSaveDesktop()
		{
			Desktop oDesktop = CApplication.poApp.poActiveDesktop;
			// Stores the tab by control name, which mLoadDesktop passes back to
			// Methods.gSetSelectedTab.
			oDesktop.gWriteString(csDesktopSection, csDesktopKeySelectedPage,
				tabDeviceParts.SelectedTab.Name);
			oDesktop.gWritePosition(csDesktopSection, "formpos", new Position(Size, Location, 0));
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColLinksTypeWidth, colLinksType.Width);
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColLinksLinkWidth, colLinksLink.Width);
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColLinksFunctionWidth, colLinksFunction.Width);
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColLinksParametersWidth, colLinksParams.Width);
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColFunctionsTypeWidth, colFunctionsType.Width);
			oDesktop.gWriteInteger(csDesktopSection, csDesktopKeyColFunctionsFunctionWidth, colFunctionsFunction.Width);
			// Persists the section at once; called from Closing on every close, OK or not.
			oDesktop.gSave();
		}

		private void mLoadDesktop()
		{
			Desktop oDesktop = CApplication.poApp.poActiveDesktop;
			// An empty default means no saved tab, so gSetSelectedTab is given tsLinks as the
			// fallback.
			string sSelectedPage = oDesktop.gsReadString(csDesktopSection, csDesktopKeySelectedPage, "");
			Methods.gSetSelectedTab(tabDeviceParts, sSelectedPage, tsLinks);
			// Each default is the current width, so missing keys keep the designer widths (for
			// example 144 for the link column).
			colLinksType.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColLinksTypeWidth, colLinksType.Width);
			colLinksLink.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColLinksLinkWidth, colLinksLink.Width);
			colLinksFunction.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColLinksFunctionWidth, colLinksFunction.Width);
			colLinksParams.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColLinksParametersWidth, colLinksParams.Width);
			colFunctionsType.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColFunctionsTypeWidth, colFunctionsType.Width);
			colFunctionsFunction.Width = oDesktop.giReadInteger(csDesktopSection, csDesktopKeyColFunctionsFunctionWidth, colFunctionsFunction.Width);
			// The current size and location are the default, so with no saved position the form
			// keeps its layout.
			Position oPosition = oDesktop.goReadPosition(csDesktopSection, "formpos", new Position(Size, Location, 0), true);
			Location = oPosition.goLocation();
			Size = oPosition.goSize();
		}

		/// <summary>
		/// Called from the constructor, so all texts are ready before gPassData fills the lists.
		/// </summary>
		protected override void mLocalize()
		{
			base.mLocalize();
			Localizer.gLocalize(121, 201, lblDeviceType);
			Localizer.gLocalize(121, 202, lblPartName);
			Localizer.gLocalize(121, 204, lblDeviceName);
			Localizer.gLocalize(121, 203, lblFblockType);
			Localizer.gLocalize(121, 303, tsParameters);
			Localizer.gLocalize(121, 304, tsLinks);
			Localizer.gLocalize(121, 305, tsFunctions);
			Localizer.gLocalize(121, 401, colLinksType);
			Localizer.gLocalize(121, 402, colLinksLink);
			Localizer.gLocalize(121, 403, colLinksFunction);
			Localizer.gLocalize(121, 404, colLinksParams);
			Localizer.gLocalize(121, 405, colFunctionsType);
			Localizer.gLocalize(121, 406, colFunctionsFunction);
			Localizer.gLocalize(121, 601, grpLimits);
			Localizer.gLocalize(121, 610, lblMaxLinks);
			Localizer.gLocalize(121, 611, lblMaxInLinks);
			Localizer.gLocalize(121, 612, lblMaxOutLinks);
			// Read back by the Load handler to build the window title.
			fsDialogTitle = Localizer.gsText(121, 101, Text);
			fsMsgNotUniqueFBlockName = Localizer.gsText(1000, 147, fsMsgNotUniqueFBlockName);
			fsInputLink = Localizer.gsText(121, 701, fsInputLink);
			fsOutputLink = Localizer.gsText(121, 702, fsOutputLink);
			fsInputFunction = Localizer.gsText(121, 703, fsInputFunction);
			fsOutputFunction = Localizer.gsText(121, 704, fsOutputFunction);
			fsLocalFunction = Localizer.gsText(121, 705, fsLocalFunction);
		}

		/// <summary>
		/// Same value as the first argument of the Localizer calls in this class.
		/// </summary>
		protected override int miGetCatalog()
		{
			return 121;
		}

		protected override void mInitRights()
		{
		}

		/// <summary>
		/// Adds one row for oPart, tags it with the part and returns it; for the third of five
		/// parts named X the text is "X (3/5)".
		/// </summary>
		public ListViewItem moAddDevicePartToListView(ListView oView, DevicePart oPart)
		{
			fsUsed = Localizer.gsText(121, 501, "used");
			Device oDevice = oPart.poOwner;
			ListViewItem oListViewItem = new ListViewItem();
			oListViewItem.Tag = oPart;
			oListViewItem.Text = String.Format("{0} ({1}/{2})",
				oPart.psName, oDevice.poDeviceParts.giPartIndex(oPart) + 1, oDevice.poDeviceParts.Count);
			// The column layout depends on whether the edited part foPart is a module, not on
			// oPart.
			if (foPart.gbIsModule())
			{
				oListViewItem.SubItems.Add(oPart.psGenericType);
				if (oPart.poModuleData != null)
					oListViewItem.SubItems.Add(fsUsed);
			}
			else
			{
				oListViewItem.SubItems.Add(PartKind.gsKindToLocalizedText(oPart.peKind));
				oListViewItem.SubItems.Add(oPart.psLogicalLocationText);
			}
			oView.Items.Add(oListViewItem);
			return oListViewItem;
		}

		/// <summary>
		/// Shows "used / limit", e.g. iLimit 4 and iUsed 2 give "2 / 4"; Int32.MaxValue shows the
		/// unlimited text instead, and a limit of 0 or less clears the box.
		/// </summary>
		private void mDisplayLimit(int iLimit, TextBox oEdit, int iUsed)
		{
			// The current field value is the default, so before the first lookup it is null.
			fsUnlimited = Localizer.gsText(121, 502, fsUnlimited);
			if (iLimit > 0)
				if (iLimit == Int32.MaxValue) // "unlimited"
					oEdit.Text = String.Format("{0} / {1}", iUsed, fsUnlimited);
				else
					oEdit.Text = String.Format("{0} / {1}", iUsed, iLimit);
			else
				oEdit.Text = "";
		}

		/// <summary>
		/// Appends one row per function, labelled and iconed by eType; only the first of
		/// gPassData's three calls passes bClear so the lists accumulate.
		/// </summary>
		private void mDisplayFunctions(DeviceFunctionList oList, ListView oView, eFunctionType eType, bool bClear)
		{
			oView.BeginUpdate();
			try
			{
				if (bClear)
					oView.Items.Clear();

				foreach (DeviceFunction oFunction in oList)
				{
					string sType = "";
					// An eType outside the three cases leaves the type text empty and image index
					// 0.
					int iIndex = 0;
					switch (eType)
					{
						case eFunctionType.ftInput:
							sType = fsInputFunction;
							iIndex = IconManagers.oSmall.iSmallInputFunction;
							break;
						case eFunctionType.ftOutput:
							sType = fsOutputFunction;
							iIndex = IconManagers.oSmall.iSmallOutputFunction;
							break;
						case eFunctionType.ftLocal:
							sType = fsLocalFunction;
							iIndex = IconManagers.oSmall.iSmallLocalFunction;
							break;
					}
					// Cells are placed by column index, so reordering columns in the designer
					// keeps values in the right columns.
					string[] oItems = new string[oView.Columns.Count];
					oItems[oView.Columns.IndexOf(colFunctionsType)] = sType;
					oItems[oView.Columns.IndexOf(colFunctionsFunction)] = oFunction.ToString();
					ListViewItem oListItem = new ListViewItem();
					// The first cell becomes the item text and the rest become subitems, matching
					// how a Details view lays out columns.
					oListItem.Text = oItems[0];
					for (int i = 1; i < oItems.Length; i++)
						oListItem.SubItems.Add(oItems[i]);
					oListItem.ImageIndex = iIndex;
					oView.Items.Add(oListItem);
				}
			}
			finally
			{
				oView.EndUpdate();
			}
		}

		/// <summary>
		/// Appends the text of active parameters bound to the given input or output function
		/// </summary>
		/// <param name="sText"></param>
		/// <param name="sInFunc"></param>
		/// <param name="sOutFunc"></param>
		/// <param name="sSeparator"></param>
		private void mGetBindParamTextForFunction(ref string sText, string sInFunc, string sOutFunc,
			string sSeparator)
		{
			// A parameter qualifies when bound as fbShow or fbFix, active, and matching a non-null
			// function id; a null sInFunc or sOutFunc never matches.
			foreach (DeviceParam oParam in foPart.poUsedParams)
				if ((oParam.peFunctionBind == DeviceParamFunctionBind.fbShow) ||
					(oParam.peFunctionBind == DeviceParamFunctionBind.fbFix))
					if (oParam.pbActive)
						if (((oParam.psInFunction == sInFunc) && (sInFunc != null)) ||
							((oParam.psOutFunction == sOutFunc) && (sOutFunc != null)))
						{
							// The separator is added only between entries, so "a=1" plus parameter
							// p with value 5 gives "a=1; p=5".
							if (sText != "")
								sText += sSeparator;
							sText += String.Format("{0}={1}", oParam.psName, oParam.ToString());
						}
		}


		/// <summary>
		/// Scans every link in the global link list and shows those whose destination part is
		/// foPart.
		/// </summary>
		private void mDisplayInLinks()
		{
			bool bHasWWW = CApplication.poApp.goDevices(null).gbWWWServerExists();
			foreach (DeviceLink oLink in CApplication.poApp.poLinkControler.poList)
			{
				// zobrazim jen linky, kde je dst fblok foPart (oFblock)
				Device oDstDevice = oLink.poDst;
				DevicePart oDstPart = oLink.poDstPart;
				if (foPart != oDstPart)
					continue;

				Device oSrcDevice = oLink.poSrc;
				DevicePart oSrcPart = oLink.poSrcPart;
				string[] oItems = new string[lvwLinks.Columns.Count];
				oItems[lvwLinks.Columns.IndexOf(colLinksType)] = fsInputLink;
				// For an input link the other end shown is the source device, with its part in
				// parentheses.
				oItems[lvwLinks.Columns.IndexOf(colLinksLink)] = String.Format("{0} ({1})", oSrcDevice.psName, oSrcPart.psName);
				oItems[lvwLinks.Columns.IndexOf(colLinksFunction)] = oLink.poFunction.ToString();
				string sParams = oLink.poFunction.poUsedParams.gsToString(bHasWWW, "; ");
				// Adds the part's parameters bound to this function as an input, after the
				// function's own parameters.
				mGetBindParamTextForFunction(ref sParams, oLink.poFunction.psId, null, "; ");
				oItems[lvwLinks.Columns.IndexOf(colLinksParams)] = sParams;
				ListViewItem oListItem = new ListViewItem();
				oListItem.Tag = oLink;
				oListItem.Text = oItems[0];
				for (int i = 1; i < oItems.Length; i++)
					oListItem.SubItems.Add(oItems[i]);
				// The input icon is also how mDisplayLinkInfo later tells which direction a row
				// has.
				oListItem.ImageIndex = IconManagers.oSmall.iSmallInputFunction;
				lvwLinks.Items.Add(oListItem);
			}
		}

		/// <summary>
		/// Mirror of mDisplayInLinks for links whose source part is foPart; shows the destination
		/// and matches bound parameters by output function.
		/// </summary>
		private void mDisplayOutLinks()
		{
			bool bHasWWW = CApplication.poApp.goDevices(null).gbWWWServerExists();
			foreach (DeviceLink oLink in CApplication.poApp.poLinkControler.poList)
			{
				// zobrazim jen linky, kde je src fblok foPart (oFblock)
				Device oSrcDevice = oLink.poSrc;
				DevicePart oSrcPart = oLink.poSrcPart;
				if (foPart != oSrcPart)
					continue;

				Device oDstDevice = oLink.poDst;
				DevicePart oDstPart = oLink.poDstPart;
				string[] oItems = new string[lvwLinks.Columns.Count];
				oItems[lvwLinks.Columns.IndexOf(colLinksType)] = fsOutputLink;
				oItems[lvwLinks.Columns.IndexOf(colLinksLink)] = String.Format("{0} ({1})", oDstDevice.psName, oDstPart.psName);
				oItems[lvwLinks.Columns.IndexOf(colLinksFunction)] = oLink.poFunction.ToString();
				string sParams = oLink.poFunction.poUsedParams.gsToString(bHasWWW, "; ");
				mGetBindParamTextForFunction(ref sParams, null, oLink.poFunction.psId, "; ");
				oItems[lvwLinks.Columns.IndexOf(colLinksParams)] = sParams;
				ListViewItem oListItem = new ListViewItem();
				oListItem.Tag = oLink;
				oListItem.Text = oItems[0];
				for (int i = 1; i < oItems.Length; i++)
					oListItem.SubItems.Add(oItems[i]);
				oListItem.ImageIndex = IconManagers.oSmall.iSmallOutputFunction;
				lvwLinks.Items.Add(oListItem);
			}
		}

		/// <summary>
		/// Must run before the form is shown; the order inside matters: foPart is set and values
		/// are backed up before anything reads or renders the parameters.
		/// </summary>
		public void gPassData(DevicePart oPart, CDevicePartEditorCfg oConfig)
		{
			LinkControler oLinkControler = CApplication.poApp.poLinkControler;

			// For modules the name length is limited to the web server's name size when a web
			// server is configured.
			if (oPart.gbIsModule())
				if (CApplication.poApp.poWwwServer != null)
					edtPartName.MaxLength = CApplication.poApp.poWwwServer.piNameSize;

			fiParamsRendered = oPart.poUsedParams.Count;
			fbReadOnly = oConfig.pbReadOnly;
			foPart = oPart;
			// Backup taken before rendering, so mRestoreValues can undo live edits made through
			// ControlChanged.
			foPart.poUsedParams.gBackupValues();
			edtDeviceType.Text = oPart.poOwner.psDeviceName;
			Device oFblockInfo = DeviceDefs.goInstanceOf(oPart.poOwner);
			edtPartName.Text = oPart.psName;
			edtFblockType.Text = GenericPackDefs.poGenericTypes.goFindById(oPart.psGenericType).psName;
			edtDeviceName.Text = oPart.poOwner.psName;
			// The Load handler later calls mLoadDesktop, which selects the saved tab or falls back
			// to Links.
			tabDeviceParts.SelectedIndex = 1; // éíslování od nuly

			// Only modules get an editable name, and then only when not read-only.
			edtPartName.ReadOnly = fbReadOnly || !oPart.gbIsModule();
			lblFblockType.Visible = oPart.gbIsModule();
			edtFblockType.Visible = oPart.gbIsModule();

			imgIcon.Image = IconManagers.oDeviceLarge[oPart.poOwner.piIconLargeIndex];
			imgActivePart.Image = IconManagers.oLarge [oPart.piIconLargeIndex];

			if (CApplication.poApp.pbDisplayFunctionsInPartEdt)
			{
				mDisplayFunctions(oPart.poInFunctions, lvwFunctions, eFunctionType.ftInput, true);
				mDisplayFunctions(oPart.poOutFunctions, lvwFunctions, eFunctionType.ftOutput, false);
				mDisplayFunctions(oPart.poLocalFunctions, lvwFunctions, eFunctionType.ftLocal, false);
			}

			// Total use for the combined limit is input plus output links; each directional limit
			// shows its own count.
			int iOutLinks = oLinkControler.giOutPartLinkCount(oPart);
			int iInLinks = oLinkControler.giInPartLinkCount(oPart);
			mDisplayLimit(oPart.piMaxLinkCount, edtMaxLinks, iOutLinks + iInLinks);
			mDisplayLimit(oPart.piMaxInLinkCount, edtMaxInLinks, iInLinks);
			mDisplayLimit(oPart.piMaxOutLinkCount, edtMaxOutLinks, iOutLinks);

			mDisplayInLinks();
			mDisplayOutLinks();

			Point oLocation = new Point(0, 5);

			bool bPartIsLinked = oLinkControler.gbPartIsLinked(oPart);
			// Flags are cleared first so stale marks from an earlier edit do not survive.
			foreach (DeviceParam oParam in foPart.poUsedParams)
				oParam.pbLinkedWithBindFunction = false;

			foreach (DeviceLink oLink in oLinkControler.poList)
			{
				// A parameter is marked when its output function carries a link leaving this part,
				// or its input function carries a link arriving at it.
				if (oLink.poSrcPart == foPart)
					foreach (DeviceParam oParam in foPart.poUsedParams)
						if (oParam.psOutFunction == oLink.poFunction.psId)
							oParam.pbLinkedWithBindFunction = true;

				if (oLink.poDstPart == foPart) // nechceme ani jeden kdyby to byl uplne stejna linka
					foreach (DeviceParam oParam in foPart.poUsedParams)
						if (oParam.psInFunction == oLink.poFunction.psId)
							oParam.pbLinkedWithBindFunction = true;
			}

			// oLocation is passed by reference and moves down as rows are rendered, so
			// local-function parameters follow below the part's own.
			oPart.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(ControlChanged),
				fbReadOnly, bPartIsLinked, ref oLocation, null, null, foPart);

			// Local function parameters are backed up as well, because mRestoreValues restores
			// them alongside the part's.
			foreach (DeviceFunction oFunction in oPart.poLocalFunctions)
				oFunction.poUsedParams.gBackupValues();

			// Local-function parameters are rendered only for actuator parts that have local
			// functions.
			if ((oPart.poLocalFunctions.Count > 0) && (foPart.gbIsActuator()))
			{
				Point oCurrent = oLocation;
				foreach (DeviceFunction oFunction in oPart.poLocalFunctions)
					foreach (DeviceParam oParam in oFunction.poUsedParams)
					{
						fiParamsRendered++;
						string sText = oFunction.ToString();
						// The label is the function text, with " - shared" added when the
						// parameter is shared on the target.
						if (oParam.gbSharedOnTarget()) sText += " - shared";
						oPart.poUsedParams.gRenderParamToControl(oParam, pnlParams, null,
							new EventHandler(ControlChanged), fbReadOnly,
							bPartIsLinked, ref oLocation, ref oCurrent, null, null, sText);
					}
			}
			// Runs after all rows exist so dependency rules can enable or disable every rendered
			// control.
			oPart.poUsedParams.gEnableParamsByDependencyControl();
			// OK starts enabled only for new parts; mChanged, run on each edit, is presumably what
			// enables it otherwise.
			btnOK.Enabled = oConfig.pbNewPart;
		}

		/// <summary>
		/// Shows the selected link's parameters, one per line, in a message; it does nothing when
		/// nothing is selected or the text is empty.
		/// </summary>
		private void mDisplayLinkInfo()
		{
			if (lvwLinks.SelectedItems.Count == 0)
				return;
			ListViewItem oItem = lvwLinks.SelectedItems[0];
			if (oItem.Tag == null)
				return;

			DeviceLink oLink = (DeviceLink)oItem.Tag;
			bool bHasWWW = CApplication.poApp.goDevices(null).gbWWWServerExists();
			string sLink = oLink.poFunction.poUsedParams.gsToString(bHasWWW, "\r\n");
			// A row with the output icon means foPart is the source, so bound parameters match on
			// the output function; otherwise on the input function.
			if (oItem.ImageIndex == IconManagers.oSmall.iSmallOutputFunction)
				mGetBindParamTextForFunction(ref sLink, null, oLink.poFunction.psId, "\r\n");
			else
				mGetBindParamTextForFunction(ref sLink, oLink.poFunction.psId, null, "\r\n");

			if (sLink == "")
				return;
			string sTitle = Localizer.gsText(121, 303, "Parameters");
			mMsgInformation(sTitle + ": \r\n" + sLink);
		}

		private void frmEditDeviceProperties_Load(object sender, System.EventArgs e)
		{
			// Both lists share the small icon list whose indexes mDisplayFunctions and the link
			// methods assign.
			lvwLinks.SmallImageList = IconManagers.oSmall.poImageList;
			lvwFunctions.SmallImageList = IconManagers.oSmall.poImageList;
			// Title is the localized title with the part name in brackets.
			Text = String.Format("{0} [{1}]", fsDialogTitle, foPart.psName);

			mLoadDesktop();
		}

		private void lvwParts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void edtFblockName_TextChanged(object sender, System.EventArgs e)
		{
			mChanged();
		}

		private void frmEditDeviceProperties_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated)
				return;
			// Activated fires each time the dialog regains focus; this flag limits the work below
			// to the first time.
			fbActivated = true;

			if (!CApplication.poApp.pbDisplayFunctionsInPartEdt)
				tabDeviceParts.TabPages.Remove(tsFunctions);

			if (edtPartName.CanFocus)
				edtPartName.Focus();
			
			// The Parameters tab is removed when rendering produced no controls at all.
			if (pnlParams.Controls.Count > 0)
				return;
			tabDeviceParts.TabPages.Remove(tsParameters);
		}

		/// <summary>
		/// Handler for every rendered parameter control: each change is written into the parameters
		/// at once, and dependent controls are updated.
		/// </summary>
		private void ControlChanged(object sender, System.EventArgs e)
		{
			mChanged();

			// Because values are stored live, leaving without OK depends on mRestoreValues to undo
			// them.
			foPart.poUsedParams.gStoreEnteredParams(true, null);
			foPart.poUsedParams.gEnableParamsByDependencyControl();

			foPart.poUsedParams.gHandleItemsByDependency((Control)sender, foPart.poOwner);
		}

		/// <summary>
		/// Restores both backups taken in gPassData, local-function parameters first, then the
		/// part's own.
		/// </summary>
		private void mRestoreValues()
		{
			foreach (DeviceFunction oFunction in foPart.poLocalFunctions)
				oFunction.poUsedParams.gRestoreValues();

			foPart.poUsedParams.gRestoreValues();
		}

		private void frmEditPart_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any close other than OK (Cancel, the close box) rolls back the live edits; desktop
			// settings are saved in either case.
			if (DialogResult != DialogResult.OK)
				mRestoreValues();
			mSaveDesktop();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			mRestoreValues();
		}

		private void imgIcon_Click(object sender, System.EventArgs e)
		{
			// Only a Ctrl+click shows the device type and part id.
			if (Lib.gbKeyPressed(Keys.Control))
				mMsgInformation(String.Format("DVC type = {0}\r\nPart = {1}", foPart.poOwner.psDeviceType, foPart.psId));
		}

		private void lvwLinks_DoubleClick(object sender, System.EventArgs e)
		{
			mDisplayLinkInfo();
		}

		/// <summary>
		/// Enter gives the same link details as a double-click.
		/// </summary>
		private void lvwLinks_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				mDisplayLinkInfo();
		}
		#endregion Internal
		//
		#region Public
		/// <summary>
		/// The texts are localized here already, because gPassData fills the lists before the
		/// form loads.
		/// </summary>
		public frmZWVEditPart()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it writes localized text into the controls
			// created there.
			mLocalize();
		}
		#endregion Public
		//
		#region Protected
		#endregion Protected
	}
	#region CDevicePartEditorCfg
	#endregion CDevicePartEditorCfg
}
