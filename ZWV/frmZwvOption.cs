/*
 * Options dialog for the program. The designer builds RF, Diagnostic, Advanced and General tab
 * pages, and gbShowDialog turns them into a tree-driven dialog whose extra pages come from the
 * device handler's gbAddOnOption phases (init, check, save, done). The General page reads and
 * writes ExConfig options, while the RF, Diagnostic and Advanced controls read and write
 * CZWVGlobals through gLoadFromDesktop, gSave, mSaveAdv and mSaveDiagnostic. Each edit handler
 * calls mChanged, which enables the OK button registered through gSetButtonOK, so that button must
 * be registered before any loading code changes a control. The constructor localizes the captions,
 * and Dispose unregisters that localizer callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using Briritor.Data;
using Devices;

using Devices.Diagnostic;

namespace ZWV {
	public class frmZwvOption : System.Windows.Forms.Form {
		/// <summary>
		/// Public so code outside this form can reach the pages. gbShowDialog clears it and keeps
		/// only the General page before add-ons add theirs.
		/// </summary>
		public System.Windows.Forms.TabControl tbcOptions;
		/// <summary>
		/// One dialog shared by all four state-color buttons; mSetButtonColor preloads it with the
		/// clicked button's color.
		/// </summary>
		private System.Windows.Forms.ColorDialog cldSelectColor;
		public System.Windows.Forms.TabPage tabDiagnostic;
		private System.Windows.Forms.Button btnLevel4;
		private System.Windows.Forms.Button btnLevel3;
		private System.Windows.Forms.Button btnLevel2;
		private System.Windows.Forms.Button btnLevel1;
		private System.Windows.Forms.Label lblLevel4;
		private System.Windows.Forms.Label lblLevel3;
		private System.Windows.Forms.Label lblLevel2;
		private System.Windows.Forms.Label lblLevel1;
		private System.Windows.Forms.Button btnDefaultColors;
		private System.Windows.Forms.GroupBox grbStateColors;
		private System.Windows.Forms.CheckBox cbDiagDisplayQualityNrLegend;
		private System.Windows.Forms.GroupBox grbDiagApearance;
		private System.Windows.Forms.CheckBox cbAutoLock;
		public System.Windows.Forms.TabPage tabRF;
		public System.Windows.Forms.TabPage tabAdvanced;
		private Button btnSaveAdv = null;
		private GroupBox grbBehaviorA;
		private CheckBox cbAutoRediscovery;
		private CheckBox cbCreateParamLog;
		private CheckBox cbStepByStepScan;
		/// <summary>
		/// Null until gSetButtonOK runs. mChanged dereferences it, so any change handler that fires
		/// earlier throws.
		/// </summary>
		private Button foBtnOK = null;
		private GroupBox grbDiagApearanceA;
		private Panel pnlSignalStrength;
		private RadioButton rbSignalMeasuredDb;
		private RadioButton rbSignalMeasured;
		private CheckBox cbDiagDisplaySignal;
		private CheckBox cbDiagXLegendDown;
		private CheckBox cbDiagDisplayQuality;
		private Button btnHide;
		private GroupBox grpRF;
		public System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.CheckBox cbDemoMode;
		private System.Windows.Forms.Label lblLinkWidth;
		private System.Windows.Forms.ComboBox cmbLinkWidth;
		private System.Windows.Forms.CheckBox cbShowFunctionNameAboveLink;
		private System.Windows.Forms.Label lblPartWrapPixelText;
		private System.Windows.Forms.NumericUpDown nudPartWrapPixelText;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent must run first because mLocalize assigns Text on the controls it
		/// creates.
		/// </summary>
		public frmZwvOption() { 
			InitializeComponent();
			mLocalize();			
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Hands a delegate to mLocalize to Localizer.gUnregister before the components are
			// disposed, so the localizer does not keep calling into a disposed form. components is
			// null when no designer component was added.
			Localizer.gUnregister(new Localizer.EventLocalizerMethod(mLocalize));
			if( disposing ) if(components != null) components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			ResourceManager resources = new ResourceManager(typeof(frmZwvOption));
			this.tbcOptions = new System.Windows.Forms.TabControl();
			this.tabRF = new System.Windows.Forms.TabPage();
			this.grpRF = new System.Windows.Forms.GroupBox();
			this.cbAutoLock = new System.Windows.Forms.CheckBox();
			this.tabDiagnostic = new System.Windows.Forms.TabPage();
			this.grbDiagApearance = new System.Windows.Forms.GroupBox();
			this.cbDiagDisplayQualityNrLegend = new System.Windows.Forms.CheckBox();
			this.grbStateColors = new System.Windows.Forms.GroupBox();
			this.btnDefaultColors = new System.Windows.Forms.Button();
			this.btnLevel4 = new System.Windows.Forms.Button();
			this.btnLevel3 = new System.Windows.Forms.Button();
			this.btnLevel2 = new System.Windows.Forms.Button();
			this.btnLevel1 = new System.Windows.Forms.Button();
			this.lblLevel4 = new System.Windows.Forms.Label();
			this.lblLevel3 = new System.Windows.Forms.Label();
			this.lblLevel2 = new System.Windows.Forms.Label();
			this.lblLevel1 = new System.Windows.Forms.Label();
			this.tabAdvanced = new System.Windows.Forms.TabPage();
			this.btnSaveAdv = new System.Windows.Forms.Button();
			this.grbBehaviorA = new System.Windows.Forms.GroupBox();
			this.cbAutoRediscovery = new System.Windows.Forms.CheckBox();
			this.cbCreateParamLog = new System.Windows.Forms.CheckBox();
			this.cbStepByStepScan = new System.Windows.Forms.CheckBox();
			this.grbDiagApearanceA = new System.Windows.Forms.GroupBox();
			this.pnlSignalStrength = new System.Windows.Forms.Panel();
			this.rbSignalMeasuredDb = new System.Windows.Forms.RadioButton();
			this.rbSignalMeasured = new System.Windows.Forms.RadioButton();
			this.cbDiagDisplaySignal = new System.Windows.Forms.CheckBox();
			this.cbDiagXLegendDown = new System.Windows.Forms.CheckBox();
			this.cbDiagDisplayQuality = new System.Windows.Forms.CheckBox();
			this.btnHide = new System.Windows.Forms.Button();
			this.cldSelectColor = new System.Windows.Forms.ColorDialog();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.cbDemoMode = new System.Windows.Forms.CheckBox();
			this.lblLinkWidth = new System.Windows.Forms.Label();
			this.cmbLinkWidth = new System.Windows.Forms.ComboBox();
			this.cbShowFunctionNameAboveLink = new System.Windows.Forms.CheckBox();
			this.lblPartWrapPixelText = new System.Windows.Forms.Label();
			this.nudPartWrapPixelText = new System.Windows.Forms.NumericUpDown();
			this.tbcOptions.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabRF.SuspendLayout();
			this.grpRF.SuspendLayout();
			this.tabDiagnostic.SuspendLayout();
			this.grbDiagApearance.SuspendLayout();
			this.grbStateColors.SuspendLayout();
			this.tabAdvanced.SuspendLayout();
			this.grbBehaviorA.SuspendLayout();
			this.grbDiagApearanceA.SuspendLayout();
			this.pnlSignalStrength.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbcOptions
			// 
			this.tbcOptions.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tbcOptions.Controls.Add(this.tabRF);
			this.tbcOptions.Controls.Add(this.tabDiagnostic);
			this.tbcOptions.Controls.Add(this.tabAdvanced);
			this.tbcOptions.Controls.Add(this.tabGeneral);
			this.tbcOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcOptions.HotTrack = true;
			this.tbcOptions.Location = new System.Drawing.Point(0, 0);
			this.tbcOptions.Name = "tbcOptions";
			this.tbcOptions.SelectedIndex = 0;
			this.tbcOptions.Size = new System.Drawing.Size(522, 488);
			this.tbcOptions.TabIndex = 1;
			// 
			// tabRF
			// 
			this.tabRF.Controls.Add(this.grpRF);
			this.tabRF.Location = new System.Drawing.Point(4, 25);
			this.tabRF.Name = "tabRF";
			this.tabRF.Size = new System.Drawing.Size(514, 459);
			this.tabRF.TabIndex = 4;
			this.tabRF.Text = "RF";
			// 
			// grpRF
			// 
			this.grpRF.Controls.Add(this.cbAutoLock);
			this.grpRF.Location = new System.Drawing.Point(8, 8);
			this.grpRF.Name = "grpRF";
			this.grpRF.Size = new System.Drawing.Size(320, 288);
			this.grpRF.TabIndex = 0;
			this.grpRF.TabStop = false;
			// 
			// cbAutoLock
			// 
			this.cbAutoLock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAutoLock.Location = new System.Drawing.Point(4, 16);
			this.cbAutoLock.Name = "cbAutoLock";
			this.cbAutoLock.Size = new System.Drawing.Size(292, 16);
			this.cbAutoLock.TabIndex = 0;
			this.cbAutoLock.Text = "Auto device lock";
			this.cbAutoLock.CheckedChanged += new System.EventHandler(this.cbAutoLock_CheckedChanged);
			// 
			// tabDiagnostic
			// 
			this.tabDiagnostic.Controls.Add(this.grbDiagApearance);
			this.tabDiagnostic.Controls.Add(this.grbStateColors);
			this.tabDiagnostic.Location = new System.Drawing.Point(4, 25);
			this.tabDiagnostic.Name = "tabDiagnostic";
			this.tabDiagnostic.Size = new System.Drawing.Size(514, 459);
			this.tabDiagnostic.TabIndex = 2;
			this.tabDiagnostic.Text = "Diagnostic";
			// 
			// grbDiagApearance
			// 
			this.grbDiagApearance.Controls.Add(this.cbDiagDisplayQualityNrLegend);
			this.grbDiagApearance.Location = new System.Drawing.Point(4, 144);
			this.grbDiagApearance.Name = "grbDiagApearance";
			this.grbDiagApearance.Size = new System.Drawing.Size(312, 48);
			this.grbDiagApearance.TabIndex = 1;
			this.grbDiagApearance.TabStop = false;
			this.grbDiagApearance.Text = " Diagram Appearance";
			// 
			// cbDiagDisplayQualityNrLegend
			// 
			this.cbDiagDisplayQualityNrLegend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDiagDisplayQualityNrLegend.Location = new System.Drawing.Point(8, 20);
			this.cbDiagDisplayQualityNrLegend.Name = "cbDiagDisplayQualityNrLegend";
			this.cbDiagDisplayQualityNrLegend.Size = new System.Drawing.Size(276, 16);
			this.cbDiagDisplayQualityNrLegend.TabIndex = 1;
			this.cbDiagDisplayQualityNrLegend.Text = "Display exactly quality in legend";
			this.cbDiagDisplayQualityNrLegend.CheckedChanged += new System.EventHandler(this.cbDiagDisplayQualityNrLegend_CheckedChanged);
			// 
			// grbStateColors
			// 
			this.grbStateColors.Controls.Add(this.btnDefaultColors);
			this.grbStateColors.Controls.Add(this.btnLevel4);
			this.grbStateColors.Controls.Add(this.btnLevel3);
			this.grbStateColors.Controls.Add(this.btnLevel2);
			this.grbStateColors.Controls.Add(this.btnLevel1);
			this.grbStateColors.Controls.Add(this.lblLevel4);
			this.grbStateColors.Controls.Add(this.lblLevel3);
			this.grbStateColors.Controls.Add(this.lblLevel2);
			this.grbStateColors.Controls.Add(this.lblLevel1);
			this.grbStateColors.Location = new System.Drawing.Point(4, 4);
			this.grbStateColors.Name = "grbStateColors";
			this.grbStateColors.Size = new System.Drawing.Size(312, 138);
			this.grbStateColors.TabIndex = 0;
			this.grbStateColors.TabStop = false;
			this.grbStateColors.Text = " State colors";
			// 
			// btnDefaultColors
			// 
			this.btnDefaultColors.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDefaultColors.Location = new System.Drawing.Point(160, 106);
			this.btnDefaultColors.Name = "btnDefaultColors";
			this.btnDefaultColors.Size = new System.Drawing.Size(136, 23);
			this.btnDefaultColors.TabIndex = 27;
			this.btnDefaultColors.Text = "Default colors";
			this.btnDefaultColors.Click += new System.EventHandler(this.btnDefaultColors_Click);
			// 
			// btnLevel4
			// 
			this.btnLevel4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
			this.btnLevel4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLevel4.Location = new System.Drawing.Point(160, 79);
			this.btnLevel4.Name = "btnLevel4";
			this.btnLevel4.Size = new System.Drawing.Size(136, 20);
			this.btnLevel4.TabIndex = 19;
			this.btnLevel4.Click += new System.EventHandler(this.btnLevel4_Click);
			// 
			// btnLevel3
			// 
			this.btnLevel3.BackColor = System.Drawing.Color.Yellow;
			this.btnLevel3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLevel3.Location = new System.Drawing.Point(160, 57);
			this.btnLevel3.Name = "btnLevel3";
			this.btnLevel3.Size = new System.Drawing.Size(136, 20);
			this.btnLevel3.TabIndex = 15;
			this.btnLevel3.Click += new System.EventHandler(this.btnLevel3_Click);
			// 
			// btnLevel2
			// 
			this.btnLevel2.BackColor = System.Drawing.Color.Red;
			this.btnLevel2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLevel2.Location = new System.Drawing.Point(160, 35);
			this.btnLevel2.Name = "btnLevel2";
			this.btnLevel2.Size = new System.Drawing.Size(136, 20);
			this.btnLevel2.TabIndex = 11;
			this.btnLevel2.Click += new System.EventHandler(this.btnLevel2_Click);
			// 
			// btnLevel1
			// 
			this.btnLevel1.BackColor = System.Drawing.Color.Black;
			this.btnLevel1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLevel1.Location = new System.Drawing.Point(160, 13);
			this.btnLevel1.Name = "btnLevel1";
			this.btnLevel1.Size = new System.Drawing.Size(136, 20);
			this.btnLevel1.TabIndex = 7;
			this.btnLevel1.Click += new System.EventHandler(this.btnLevel1_Click);
			// 
			// lblLevel4
			// 
			this.lblLevel4.AutoSize = true;
			this.lblLevel4.Location = new System.Drawing.Point(10, 83);
			this.lblLevel4.Name = "lblLevel4";
			this.lblLevel4.Size = new System.Drawing.Size(90, 16);
			this.lblLevel4.TabIndex = 3;
			this.lblLevel4.Text = "Good connection";
			// 
			// lblLevel3
			// 
			this.lblLevel3.AutoSize = true;
			this.lblLevel3.Location = new System.Drawing.Point(10, 63);
			this.lblLevel3.Name = "lblLevel3";
			this.lblLevel3.Size = new System.Drawing.Size(119, 16);
			this.lblLevel3.TabIndex = 2;
			this.lblLevel3.Text = "Favourable connection";
			// 
			// lblLevel2
			// 
			this.lblLevel2.AutoSize = true;
			this.lblLevel2.Location = new System.Drawing.Point(10, 40);
			this.lblLevel2.Name = "lblLevel2";
			this.lblLevel2.Size = new System.Drawing.Size(82, 16);
			this.lblLevel2.TabIndex = 1;
			this.lblLevel2.Text = "Bad connection";
			// 
			// lblLevel1
			// 
			this.lblLevel1.AutoSize = true;
			this.lblLevel1.Location = new System.Drawing.Point(10, 18);
			this.lblLevel1.Name = "lblLevel1";
			this.lblLevel1.Size = new System.Drawing.Size(77, 16);
			this.lblLevel1.TabIndex = 0;
			this.lblLevel1.Text = "No connection";
			// 
			// tabAdvanced
			// 
			this.tabAdvanced.Controls.Add(this.btnSaveAdv);
			this.tabAdvanced.Controls.Add(this.grbBehaviorA);
			this.tabAdvanced.Controls.Add(this.grbDiagApearanceA);
			this.tabAdvanced.Controls.Add(this.btnHide);
			this.tabAdvanced.Location = new System.Drawing.Point(4, 25);
			this.tabAdvanced.Name = "tabAdvanced";
			this.tabAdvanced.Size = new System.Drawing.Size(514, 459);
			this.tabAdvanced.TabIndex = 5;
			this.tabAdvanced.Text = "Advanced";
			// 
			// btnSaveAdv
			// 
			this.btnSaveAdv.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSaveAdv.Location = new System.Drawing.Point(160, 358);
			this.btnSaveAdv.Name = "btnSaveAdv";
			this.btnSaveAdv.TabIndex = 13;
			this.btnSaveAdv.Text = "Save";
			this.btnSaveAdv.Click += new System.EventHandler(this.btnSaveAdv_Click);
			// 
			// grbBehaviorA
			// 
			this.grbBehaviorA.Controls.Add(this.cbAutoRediscovery);
			this.grbBehaviorA.Controls.Add(this.cbCreateParamLog);
			this.grbBehaviorA.Controls.Add(this.cbStepByStepScan);
			this.grbBehaviorA.Location = new System.Drawing.Point(8, 136);
			this.grbBehaviorA.Name = "grbBehaviorA";
			this.grbBehaviorA.Size = new System.Drawing.Size(312, 88);
			this.grbBehaviorA.TabIndex = 4;
			this.grbBehaviorA.TabStop = false;
			this.grbBehaviorA.Text = "Behavior";
			// 
			// cbAutoRediscovery
			// 
			this.cbAutoRediscovery.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAutoRediscovery.Location = new System.Drawing.Point(8, 56);
			this.cbAutoRediscovery.Name = "cbAutoRediscovery";
			this.cbAutoRediscovery.Size = new System.Drawing.Size(296, 24);
			this.cbAutoRediscovery.TabIndex = 15;
			this.cbAutoRediscovery.Text = "Auto rediscovery";
			this.cbAutoRediscovery.CheckedChanged += new System.EventHandler(this.cbAutoRediscovery_CheckedChanged);
			// 
			// cbCreateParamLog
			// 
			this.cbCreateParamLog.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCreateParamLog.Location = new System.Drawing.Point(8, 37);
			this.cbCreateParamLog.Name = "cbCreateParamLog";
			this.cbCreateParamLog.Size = new System.Drawing.Size(296, 24);
			this.cbCreateParamLog.TabIndex = 13;
			this.cbCreateParamLog.Text = "Create parameters log";
			this.cbCreateParamLog.CheckedChanged += new System.EventHandler(this.cbCreateParamLog_CheckedChanged);
			// 
			// cbStepByStepScan
			// 
			this.cbStepByStepScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbStepByStepScan.Location = new System.Drawing.Point(8, 20);
			this.cbStepByStepScan.Name = "cbStepByStepScan";
			this.cbStepByStepScan.Size = new System.Drawing.Size(290, 16);
			this.cbStepByStepScan.TabIndex = 12;
			this.cbStepByStepScan.Text = "&Step by step device scan";
			this.cbStepByStepScan.CheckedChanged += new System.EventHandler(this.cbStepByStepScan_CheckedChanged);
			// 
			// grbDiagApearanceA
			// 
			this.grbDiagApearanceA.Controls.Add(this.pnlSignalStrength);
			this.grbDiagApearanceA.Controls.Add(this.cbDiagXLegendDown);
			this.grbDiagApearanceA.Controls.Add(this.cbDiagDisplayQuality);
			this.grbDiagApearanceA.Location = new System.Drawing.Point(8, 8);
			this.grbDiagApearanceA.Name = "grbDiagApearanceA";
			this.grbDiagApearanceA.Size = new System.Drawing.Size(312, 120);
			this.grbDiagApearanceA.TabIndex = 3;
			this.grbDiagApearanceA.TabStop = false;
			this.grbDiagApearanceA.Text = " Diagram Appearance";
			// 
			// pnlSignalStrength
			// 
			this.pnlSignalStrength.Controls.Add(this.rbSignalMeasuredDb);
			this.pnlSignalStrength.Controls.Add(this.rbSignalMeasured);
			this.pnlSignalStrength.Controls.Add(this.cbDiagDisplaySignal);
			this.pnlSignalStrength.Location = new System.Drawing.Point(8, 16);
			this.pnlSignalStrength.Name = "pnlSignalStrength";
			this.pnlSignalStrength.Size = new System.Drawing.Size(296, 56);
			this.pnlSignalStrength.TabIndex = 4;
			// 
			// rbSignalMeasuredDb
			// 
			this.rbSignalMeasuredDb.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSignalMeasuredDb.Location = new System.Drawing.Point(24, 32);
			this.rbSignalMeasuredDb.Name = "rbSignalMeasuredDb";
			this.rbSignalMeasuredDb.Size = new System.Drawing.Size(248, 16);
			this.rbSignalMeasuredDb.TabIndex = 9;
			this.rbSignalMeasuredDb.Text = "Measured signal in Db";
			this.rbSignalMeasuredDb.CheckedChanged += new System.EventHandler(this.rbSignalMeasuredDb_CheckedChanged);
			// 
			// rbSignalMeasured
			// 
			this.rbSignalMeasured.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSignalMeasured.Location = new System.Drawing.Point(32, 16);
			this.rbSignalMeasured.Name = "rbSignalMeasured";
			this.rbSignalMeasured.Size = new System.Drawing.Size(248, 16);
			this.rbSignalMeasured.TabIndex = 8;
			this.rbSignalMeasured.Text = "Measured signal";
			this.rbSignalMeasured.CheckedChanged += new System.EventHandler(this.rbSignalMeasured_CheckedChanged);
			// 
			// cbDiagDisplaySignal
			// 
			this.cbDiagDisplaySignal.BackColor = System.Drawing.SystemColors.Control;
			this.cbDiagDisplaySignal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDiagDisplaySignal.Location = new System.Drawing.Point(0, 0);
			this.cbDiagDisplaySignal.Name = "cbDiagDisplaySignal";
			this.cbDiagDisplaySignal.Size = new System.Drawing.Size(220, 16);
			this.cbDiagDisplaySignal.TabIndex = 7;
			this.cbDiagDisplaySignal.Text = "Display signal strength in fields";
			this.cbDiagDisplaySignal.CheckedChanged += new System.EventHandler(this.cbDiagDisplaySignal_CheckedChanged_1);
			// 
			// cbDiagXLegendDown
			// 
			this.cbDiagXLegendDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDiagXLegendDown.Location = new System.Drawing.Point(8, 96);
			this.cbDiagXLegendDown.Name = "cbDiagXLegendDown";
			this.cbDiagXLegendDown.Size = new System.Drawing.Size(276, 16);
			this.cbDiagXLegendDown.TabIndex = 11;
			this.cbDiagXLegendDown.Text = "Display X-axis legend down";
			this.cbDiagXLegendDown.CheckedChanged += new System.EventHandler(this.cbDiagXLegendDown_CheckedChanged);
			// 
			// cbDiagDisplayQuality
			// 
			this.cbDiagDisplayQuality.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDiagDisplayQuality.Location = new System.Drawing.Point(8, 80);
			this.cbDiagDisplayQuality.Name = "cbDiagDisplayQuality";
			this.cbDiagDisplayQuality.Size = new System.Drawing.Size(276, 16);
			this.cbDiagDisplayQuality.TabIndex = 10;
			this.cbDiagDisplayQuality.Text = "Display quality in fields";
			this.cbDiagDisplayQuality.CheckedChanged += new System.EventHandler(this.cbDiagDisplayQuality_CheckedChanged);
			// 
			// btnHide
			// 
			this.btnHide.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHide.Location = new System.Drawing.Point(240, 358);
			this.btnHide.Name = "btnHide";
			this.btnHide.TabIndex = 14;
			this.btnHide.Text = "Hide";
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.cbDemoMode);
			this.tabGeneral.Controls.Add(this.lblLinkWidth);
			this.tabGeneral.Controls.Add(this.cmbLinkWidth);
			this.tabGeneral.Controls.Add(this.cbShowFunctionNameAboveLink);
			this.tabGeneral.Controls.Add(this.lblPartWrapPixelText);
			this.tabGeneral.Controls.Add(this.nudPartWrapPixelText);
			this.tabGeneral.Location = new System.Drawing.Point(4, 25);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(514, 459);
			this.tabGeneral.TabIndex = 6;
			this.tabGeneral.Text = "General";
			// 
			// cbDemoMode
			// 
			this.cbDemoMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDemoMode.Location = new System.Drawing.Point(8, 8);
			this.cbDemoMode.Name = "cbDemoMode";
			this.cbDemoMode.Size = new System.Drawing.Size(312, 16);
			this.cbDemoMode.TabIndex = 0;
			this.cbDemoMode.Text = "Demo mode (from the next start)";
			this.cbDemoMode.CheckedChanged += new System.EventHandler(this.cbDemoMode_CheckedChanged);
			// 
			// lblLinkWidth
			// 
			this.lblLinkWidth.Location = new System.Drawing.Point(8, 36);
			this.lblLinkWidth.Name = "lblLinkWidth";
			this.lblLinkWidth.Size = new System.Drawing.Size(150, 16);
			this.lblLinkWidth.TabIndex = 1;
			this.lblLinkWidth.Text = "Link width:";
			// 
			// cmbLinkWidth
			// 
			this.cmbLinkWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLinkWidth.Location = new System.Drawing.Point(160, 32);
			this.cmbLinkWidth.Name = "cmbLinkWidth";
			this.cmbLinkWidth.Size = new System.Drawing.Size(160, 21);
			this.cmbLinkWidth.TabIndex = 2;
			this.cmbLinkWidth.SelectedIndexChanged += new System.EventHandler(this.cmbLinkWidth_SelectedIndexChanged);
			// 
			// cbShowFunctionNameAboveLink
			// 
			this.cbShowFunctionNameAboveLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbShowFunctionNameAboveLink.Location = new System.Drawing.Point(8, 60);
			this.cbShowFunctionNameAboveLink.Name = "cbShowFunctionNameAboveLink";
			this.cbShowFunctionNameAboveLink.Size = new System.Drawing.Size(312, 16);
			this.cbShowFunctionNameAboveLink.TabIndex = 3;
			this.cbShowFunctionNameAboveLink.Text = "Show the function name above the link";
			this.cbShowFunctionNameAboveLink.CheckedChanged += new System.EventHandler(this.cbShowFunctionNameAboveLink_CheckedChanged);
			// 
			// lblPartWrapPixelText
			// 
			this.lblPartWrapPixelText.Location = new System.Drawing.Point(8, 88);
			this.lblPartWrapPixelText.Name = "lblPartWrapPixelText";
			this.lblPartWrapPixelText.Size = new System.Drawing.Size(150, 16);
			this.lblPartWrapPixelText.TabIndex = 4;
			this.lblPartWrapPixelText.Text = "Wrap part texts at (pixels):";
			// 
			// nudPartWrapPixelText
			// 
			this.nudPartWrapPixelText.Location = new System.Drawing.Point(160, 84);
			this.nudPartWrapPixelText.Maximum = new decimal(1000);
			this.nudPartWrapPixelText.Minimum = new decimal(50);
			this.nudPartWrapPixelText.Name = "nudPartWrapPixelText";
			this.nudPartWrapPixelText.Size = new System.Drawing.Size(80, 20);
			this.nudPartWrapPixelText.TabIndex = 5;
			this.nudPartWrapPixelText.Value = new decimal(250);
			this.nudPartWrapPixelText.ValueChanged += new System.EventHandler(this.nudPartWrapPixelText_ValueChanged);
			// 
			// cldSelectColor
			// 
			this.cldSelectColor.FullOpen = true;
			// 
			// frmZwvOption
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(522, 488);
			this.Controls.Add(this.tbcOptions);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmZwvOption";
			this.Text = "Options";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmOption_Closing);
			this.tbcOptions.ResumeLayout(false);
			this.tabRF.ResumeLayout(false);
			this.grpRF.ResumeLayout(false);
			this.tabDiagnostic.ResumeLayout(false);
			this.grbDiagApearance.ResumeLayout(false);
			this.grbStateColors.ResumeLayout(false);
			this.tabAdvanced.ResumeLayout(false);
			this.grbBehaviorA.ResumeLayout(false);
			this.grbDiagApearanceA.ResumeLayout(false);
			this.pnlSignalStrength.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		//__________________________________________________________________________

		private void btnDefaultColors_Click(object sender, System.EventArgs e) {
			// The unchecked casts are needed because these ARGB constants are above int.MaxValue,
			// and the four values match gSetDefaultValues. Color.FromArgb(0, 128, 0) gets alpha
			// 255. Only the buttons change here; the values reach DiagnosticOptions when
			// mSaveDiagnostic runs.
			btnLevel1.BackColor = Color.FromArgb(unchecked((int)0xFF000000));
			btnLevel2.BackColor = Color.FromArgb(unchecked((int)0xFFFF0000));
			btnLevel3.BackColor = Color.FromArgb(unchecked((int)0xFFFEEC0E));
			btnLevel4.BackColor = Color.FromArgb(0, 128, 0);
			// Changing a button color raises no CheckedChanged event, so OK has to be enabled
			// explicitly.
			mChanged();
		}

		//____________________________________________________________________________

		/// <summary>
		/// The program's options dialog: the handler hands in its pages through gbAddOnOption, and
		/// a tree on the left selects them. True when the user saved the options with OK.
		/// </summary>
		public bool gbShowDialog() {
			CDeviceHandler oHandler = CApplication.poApp.poDeviceHandler;
			TreeView tvwGroups = new TreeView();
			Panel pnlButtons = new Panel();
			Button btnOK = new Button();
			Button btnCancel = new Button();
			// The tree and button panel are built here rather than by the designer; docking them
			// left and bottom gives them the form's edges.
			tvwGroups.Dock = DockStyle.Left;
			tvwGroups.HideSelection = false;
			pnlButtons.Dock = DockStyle.Bottom;
			pnlButtons.Size = new Size(ClientSize.Width, 36);
			btnOK.Text = Localizer.gsText(1, 101);
			// OK starts disabled and is enabled only by mChanged after an edit.
			btnOK.Enabled = false;
			// Positions follow the current client width: at 522 pixels OK starts at x 352 and
			// Cancel at x 437, each 75 wide, leaving a 10-pixel right margin. The Top|Right anchor
			// keeps them there on resize.
			btnOK.SetBounds(ClientSize.Width - 170, 6, 75, 23);
			btnCancel.Text = Localizer.gsText(1, 102);
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(ClientSize.Width - 85, 6, 75, 23);
			btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pnlButtons.Controls.AddRange(new Control[] { btnOK, btnCancel });
			// Added after tbcOptions, which is docked Fill, so the tab control gets the space the
			// tree and panel leave.
			Controls.AddRange(new Control[] { tvwGroups, pnlButtons });
			// Escape or Cancel closes with DialogResult.Cancel, which skips the save phase below.
			CancelButton = btnCancel;
			// Drops the four designer pages. General is re-added, and its tree node is tagged with
			// the page so AfterSelect can switch to it.
			tbcOptions.TabPages.Clear();
			tbcOptions.TabPages.Add(tabGeneral);
			tvwGroups.Nodes.Add(tabGeneral.Text).Tag = tabGeneral;
			// Must come before mLoadGeneral, because filling the link-width combo raises
			// SelectedIndexChanged, whose handler calls mChanged and needs foBtnOK.
			gSetButtonOK(btnOK);
			mLoadGeneral();
			// The same array goes to every gbAddOnOption phase, so add-ons see the same tree, tab
			// control and OK button they were given at init.
			object[] aoParams = new object[] { tvwGroups, tbcOptions, btnOK };
			oHandler.gbAddOnOption(EnumAddOnOps.aooInit, aoParams);
			// Every node the add-ons add needs a TabPage in Tag; anything else makes this cast
			// throw.
			tvwGroups.AfterSelect += delegate(object sender, TreeViewEventArgs e) { tbcOptions.SelectedTab = (TabPage)e.Node.Tag; };
			btnOK.Click += delegate(object sender, EventArgs e) {
				// The dialog stays open when the handler's check returns false. Only a true result
				// closes it with OK.
				if (oHandler.gbAddOnOption(EnumAddOnOps.aooCheck, aoParams)) DialogResult = DialogResult.OK;
			};
			bool bSaved = ShowDialog(CApplication.poApp.poDialogOwner) == DialogResult.OK;
			if (bSaved) {
				// Add-on settings are saved before the General page's own values.
				oHandler.gbAddOnOption(EnumAddOnOps.aooSave, aoParams);
				mSaveGeneral();
			}
			// Runs on both OK and Cancel, so add-ons can release what they set up at init.
			oHandler.gbAddOnOption(EnumAddOnOps.aooDone, aoParams);
			return bSaved;
		}

		/// <summary>
		/// The program's own page: demo mode (taken at the next start), the links' width and
		/// function name in the diagram, and the width at which part texts wrap.
		/// </summary>
		private void mLoadGeneral() {
			ExConfig.Options oOptions = ExConfig.Globals.poOptions;
			cbDemoMode.Checked = oOptions.pbDemoMode;
			// Items are added in enum order, so (int)peLinkWidth is the item index: elwStandard,
			// 0, selects "Standard" and elwThin, 1, selects "Thin".
			cmbLinkWidth.Items.Add(new CLinkWidthItem(Localizer.gsText(116, 107, "Standard"), EnumLinkWidth.elwStandard));
			cmbLinkWidth.Items.Add(new CLinkWidthItem(Localizer.gsText(116, 108, "Thin"), EnumLinkWidth.elwThin));
			cmbLinkWidth.SelectedIndex = (int)ExConfig.DiagramOptions.peLinkWidth;
			cbShowFunctionNameAboveLink.Checked = ExConfig.DiagramOptions.pbShowFunctionNameAboveLink;
			// NumericUpDown throws for values outside its 50 to 1000 range, so the stored pixel
			// width must lie in that range.
			nudPartWrapPixelText.Value = oOptions.piPartWrapTextPixels;
		}

		private void mSaveGeneral() {
			ExConfig.Options oOptions = ExConfig.Globals.poOptions;
			oOptions.pbDemoMode = cbDemoMode.Checked;
			oOptions.piPartWrapTextPixels = (int)nudPartWrapPixelText.Value;
			// The combo is a drop-down list and mLoadGeneral always selects an item, so
			// SelectedItem is a CLinkWidthItem here.
			ExConfig.DiagramOptions.peLinkWidth = ((CLinkWidthItem)cmbLinkWidth.SelectedItem).peWidth;
			ExConfig.DiagramOptions.pbShowFunctionNameAboveLink = cbShowFunctionNameAboveLink.Checked;
			// Called last, so the desktop is written after all four values are updated in memory.
			oOptions.gSaveDesktop(ExConfig.Globals.goDesktops.poActive);
		}

		public void gSetButtonOK(Button btnOK) {
			// gbShowDialog passes its own OK button here. Callers that show the form another way
			// must call this before loading values.
			foBtnOK = btnOK;
		}

		//___________________________________________________________________________

		private void mChanged() {
			// Only ever enables; nothing in this form disables the button again.
			foBtnOK.Enabled = true;
		}

		//__________________________________________________________________________

		private void mSaveGlobals() {
			CZWVGlobals oGlob = CZWVGlobals.poInstance;
			oGlob.pbAutoLockDevice = cbAutoLock.Checked;
			// meGetSignalDisplayMode always returns ssDecibel, so saving through gSave always sets the
			// Db mode, whatever radio button is checked.
			oGlob.poDiagnosticOptions.peSignalDisplayMode = meGetSignalDisplayMode();
		}

		//__________________________________________________________________________

		private void mOutLimits(TreeView tree, NumericUpDown oNumericUpDown, string sValue) {
			// Selecting the RF node raises AfterSelect, which in gbShowDialog switches to the RF
			// page before the warning shows. If no top-level node holds tabRF, nothing is
			// selected.
			mSelectPage(tree, this.tabRF);
			//Localization: Value '{0}' is out of limits ({1} - {2}) !
			string sMsg = string.Format(Localizer.gsText(1000, 229), sValue, oNumericUpDown.Minimum, oNumericUpDown.Maximum);
			mMsgWarning(sMsg);
			// Focus moves back only when the control can take it, so the user lands on the
			// rejected value.
			if (oNumericUpDown.CanFocus) oNumericUpDown.Focus();
		}

		//__________________________________________________________________________

		protected void mMsgWarning(string sMessage)
		{
			CApplication.poApp.geMessageBox(EnumMessageBox.mgbWarning, sMessage);
		}

		//__________________________________________________________________________

		private bool mbCheckUpDown(TreeView tree, NumericUpDown oNumericUpDown) {
			// Reads the typed text rather than Value, so a non-number or an out-of-range entry is
			// caught here.
			string sValue = oNumericUpDown.Text;
			int iVal = 0;
			try {
				// A non-number or a number beyond int range, such as "abc" or "99999999999",
				// throws and is reported as out of limits.
				iVal = int.Parse(sValue);
			} catch {
				mOutLimits(tree, oNumericUpDown, sValue);
				return false;
			}
			// Both bounds are inclusive: with 50 to 1000, 50 and 1000 pass while 49 and 1001 fail.
			if (iVal < oNumericUpDown.Minimum) {
				mOutLimits(tree, oNumericUpDown, sValue);
				return false;
			} else if (iVal > oNumericUpDown.Maximum) {
				mOutLimits(tree, oNumericUpDown, sValue);
				return false;
			}
			return true;
		}

		//__________________________________________________________________________

		private void mSelectPage(TreeView tree, TabPage oTab) {
			// Only top-level nodes are searched, and the first node whose Tag is the page wins.
			foreach (TreeNode node in tree.Nodes) {
				if (node.Tag == oTab) {
					tree.SelectedNode = node;
					break;
				}
			}
		}

		//__________________________________________________________________________

		public bool gbCheckValues(TreeView tree) {
			// Always true; mbCheckUpDown is not called from here.
			return true;
		}

		//__________________________________________________________________________

		private void btnOK_Click(object sender, System.EventArgs e) {
			// Fills CZWVGlobals from the Diagnostic and Advanced controls first, so
			// gSaveDesktopAdv writes the new values for the active desktop.
			mSaveDiagnostic();
			mSaveAdv();
			CZWVGlobals.poInstance.gSaveDesktopAdv(CApplication.poApp.poActiveDesktop);
		}

		//__________________________________________________________________________

		public void gSave() {
			// Stores the state colors, legend option, auto lock and signal mode into CZWVGlobals.
			// Unlike btnOK_Click, it writes no desktop.
			mSaveDiagnostic();
			mSaveGlobals();
		}

		//__________________________________________________________________________

		public void gLoadFromDesktop() {
			// Reverse of the saves: RF auto lock and the Advanced check boxes come straight from
			// CZWVGlobals, then mLoadDiagnostic fills the Diagnostic controls. Each assignment
			// that changes a value fires its handler, and so mChanged.
			CZWVGlobals oGlob = CZWVGlobals.poInstance;
			cbAutoLock.Checked = oGlob.pbAutoLockDevice;
			//Load "Advanced"
			this.cbStepByStepScan.Checked = oGlob.pbStepByStepScan;
			this.cbCreateParamLog.Checked = oGlob.pbCreateParamLog;
			this.cbAutoRediscovery.Checked = oGlob.pbAutoRediscovery;
			//_______ signal display -
			mSetSignalDisplayMode(oGlob.poDiagnosticOptions.peSignalDisplayMode);
			mLoadDiagnostic();
		}

		//__________________________________________________________________________

		private void chbShowDeviceTooltip_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void chbExpandAllAtStart_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void btnLevel1_Click(object sender, System.EventArgs e) {
			mSetButtonColor(btnLevel1);
		}

		//__________________________________________________________________________

		private void btnLevel2_Click(object sender, System.EventArgs e) {
			mSetButtonColor(btnLevel2);
		}

		//__________________________________________________________________________

		private void btnLevel3_Click(object sender, System.EventArgs e) {
			mSetButtonColor(btnLevel3);
		}

		//__________________________________________________________________________

		private void btnLevel4_Click(object sender, System.EventArgs e) {
			mSetButtonColor(btnLevel4);
		}

		//__________________________________________________________________________

		protected void mLocalize() {
			// Localizer.gLocalize for the whole form runs first. The ZWV captions are then
			// overwritten with texts looked up by key from the device handler's localizer, and the
			// General page controls are localized through Localizer last.
			CLocalizerEx oLocEx = CZWVGlobals.poDeviceHandler.poLocalizerEx;

			Localizer.gLocalize(116, 101, this);
			cbAutoLock.Text = oLocEx.gsGetTextValue("lngMsg_AutoLockDevice");
			this.tabDiagnostic.Text = oLocEx.gsGetTextValue("lngMsg_TabDiagnostic");
			this.grbStateColors.Text = oLocEx.gsGetTextValue("lngMsg_GroupRangesColors");
			this.btnDefaultColors.Text = oLocEx.gsGetTextValue("lngMsg_DefaultDiagColors");
			this.lblLevel1.Text = oLocEx.gsGetTextValue("lngMsg_Diag_LevelText1");
			this.lblLevel2.Text = oLocEx.gsGetTextValue("lngMsg_Diag_LevelText2");
			this.lblLevel3.Text = oLocEx.gsGetTextValue("lngMsg_Diag_LevelText3");
			this.lblLevel4.Text = oLocEx.gsGetTextValue("lngMsg_Diag_LevelText4");
			this.grbDiagApearance.Text = oLocEx.gsGetTextValue("lngMsg_GroupDiagramAppearance");
			this.cbDiagDisplayQualityNrLegend.Text = oLocEx.gsGetTextValue("lngMsg_DisplayRange");
			this.grpRF.Text = oLocEx.gsGetTextValue("lngMsg_TabRF");
			Localizer.gLocalize(116, 102, tabGeneral);
			Localizer.gLocalize(116, 103, cbDemoMode);
			Localizer.gLocalize(116, 104, lblLinkWidth);
			Localizer.gLocalize(116, 105, cbShowFunctionNameAboveLink);
			Localizer.gLocalize(116, 106, lblPartWrapPixelText);
		}

		//__________________________________________________________________________

		private void mSaveDiagnostic() {
			DiagnosticOptions oOpt = CZWVGlobals.poInstance.poDiagnosticOptions;
			// Colors are stored as ARGB ints; mLoadDiagnostic reads them back with Color.FromArgb.
			oOpt.piColor1 = btnLevel1.BackColor.ToArgb();
			oOpt.piColor2 = btnLevel2.BackColor.ToArgb();
			oOpt.piColor3 = btnLevel3.BackColor.ToArgb();
			oOpt.piColor4 = btnLevel4.BackColor.ToArgb();
			oOpt.pbDisplayNrInLegend = cbDiagDisplayQualityNrLegend.Checked;
		}

		//__________________________________________________________________________

		private void mSaveAdv() {
			CZWVGlobals oGlob = CZWVGlobals.poInstance;
			oGlob.pbStepByStepScan = this.cbStepByStepScan.Checked;
			oGlob.pbCreateParamLog = this.cbCreateParamLog.Checked;
			oGlob.pbAutoRediscovery = this.cbAutoRediscovery.Checked;
			DiagnosticOptions oOpt = oGlob.poDiagnosticOptions;
			oOpt.pbDisplayQuality = cbDiagDisplayQuality.Checked;
			oOpt.pbDisplaySignal = cbDiagDisplaySignal.Checked;
			oOpt.pbLegendDown = cbDiagXLegendDown.Checked;
			// Any state other than rbSignalMeasured being checked, including neither button
			// checked, is saved as ssDecibel.
			if (rbSignalMeasured.Checked) oOpt.peSignalDisplayMode = DiagnosticOptions.SignalDisplayMode.ssNative;
			else oOpt.peSignalDisplayMode = DiagnosticOptions.SignalDisplayMode.ssDecibel;
		}

		//__________________________________________________________________________

		private void mSetButtonColor(Button oButton) {
			// On Cancel, both the button and the OK state stay unchanged.
			cldSelectColor.Color = oButton.BackColor;
			if (cldSelectColor.ShowDialog(this) == DialogResult.OK) {
				oButton.BackColor = cldSelectColor.Color;
				mChanged();
			}
		}

		//__________________________________________________________________________

		private void mLoadDiagnostic() {
			DiagnosticOptions oOpt = CZWVGlobals.poInstance.poDiagnosticOptions;
			int i1 = oOpt.piColor1;
			int i2 = oOpt.piColor2;
			int i3 = oOpt.piColor3;
			int i4 = oOpt.piColor4;
			// All four stored colors must be non-zero, otherwise none is applied and the buttons
			// keep their current colors. An opaque color never converts to 0, because its alpha
			// byte is set.
			if ((i1 != 0) && (i2 != 0) && (i3 != 0) && (i4 != 0)) {
				btnLevel1.BackColor = Color.FromArgb(i1);
				btnLevel2.BackColor = Color.FromArgb(i2);
				btnLevel3.BackColor = Color.FromArgb(i3);
				btnLevel4.BackColor = Color.FromArgb(i4);
			}
			cbDiagDisplayQuality.Checked = oOpt.pbDisplayQuality;
			cbDiagDisplayQualityNrLegend.Checked = oOpt.pbDisplayNrInLegend;
			cbDiagDisplaySignal.Checked = oOpt.pbDisplaySignal;
			cbDiagXLegendDown.Checked = oOpt.pbLegendDown;
			// A mode that is neither ssNative nor ssDecibel leaves both buttons unchecked.
			rbSignalMeasured.Checked = (oOpt.feSignalDisplayMode == DiagnosticOptions.SignalDisplayMode.ssNative);
			rbSignalMeasuredDb.Checked = (oOpt.feSignalDisplayMode == DiagnosticOptions.SignalDisplayMode.ssDecibel);

			// Calls the plain handler, which only calls mChanged. The radio buttons' Enabled state
			// is set by cbDiagDisplaySignal_CheckedChanged_1, which runs only when the Checked
			// assignment above changed the value.
			cbDiagDisplaySignal_CheckedChanged(null, null);
		}

		//__________________________________________________________________________

		private void chbShowDeviceTooltip_CheckedChanged_1(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbStartMaximalized_CheckedChanged_1(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDiagDisplaySignal_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDiagDisplayQuality_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDiagDisplayQualityNrLegend_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDiagXLegendDown_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDemoMode_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbAutoLock_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		public void gSetDefaultValues() {
			// Resets the controls only, not the stores. Color changes fire no handler, so OK is
			// enabled here only if some check box changed.
			cbStepByStepScan.Checked = true;
			cbCreateParamLog.Checked = false;
			cbAutoLock.Checked = true;
			btnLevel1.BackColor = Color.FromArgb(unchecked((int)0xFF000000));
			btnLevel2.BackColor = Color.FromArgb(unchecked((int)0xFFFF0000));
			btnLevel3.BackColor = Color.FromArgb(unchecked((int)0xFFFEEC0E));
			btnLevel4.BackColor = Color.FromArgb(0, 128, 0);
			cbDiagDisplayQualityNrLegend.Checked = false;
			cbDiagDisplaySignal.Checked = false;
			cbDiagDisplayQuality.Checked = false;
			cbDiagDisplayQualityNrLegend.Checked = false;
			cbDiagXLegendDown.Checked = false;
			mSetSignalDisplayMode(DiagnosticOptions.SignalDisplayMode.ssDecibel);
		}

		//__________________________________________________________________________

		private void mSetSignalDisplayMode(DiagnosticOptions.SignalDisplayMode eMode) {
		}

		//__________________________________________________________________________

		private DiagnosticOptions.SignalDisplayMode meGetSignalDisplayMode() {
			return DiagnosticOptions.SignalDisplayMode.ssDecibel;
		}

		//__________________________________________________________________________

		private void rbSignalMeasured_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void rbSignalMeasuredDb_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbDisplayFceInPartEdt_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbShowDeviceType_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbShowPartName_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbShowLocation_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbAutoRediscovery_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cmbLinkWidth_SelectedIndexChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbShowFunctionNameAboveLink_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void frmOption_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
		}

		//___________________________________________________________________________

		private void nudPartWrapPixelText_ValueChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//___________________________________________________________________________

		private void cbDiagDisplaySignal_CheckedChanged_1(object sender, System.EventArgs e) {
			mChanged();
			// The signal mode radio buttons can be used only while signal display is checked.
			// Their checked state is kept either way, so mSaveAdv still saves it.
			rbSignalMeasuredDb.Enabled = cbDiagDisplaySignal.Checked;
			rbSignalMeasured.Enabled = cbDiagDisplaySignal.Checked;
		}
		//__________________________________________________________________________

		private void cbStepByStepScan_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void cbCreateParamLog_CheckedChanged(object sender, System.EventArgs e) {
			mChanged();
		}

		//__________________________________________________________________________

		private void btnSaveAdv_Click(object sender, System.EventArgs e) {
			// Returns without saving when the user answers no to the localized question.
			if (!Messages.MsgYN(CApplication.poApp.poDialogOwner, Localizer.gsText(1000, 190))) return;
			mSaveAdv();
			Desktop oDesktop = CApplication.poApp.poActiveDesktop;
			CZWVGlobals.poInstance.gSaveDesktopAdv(oDesktop);
			// Enables OK even though the Advanced values are already written to the desktop.
			mChanged();
		}

		#region class CLinkWidthItem

		/// <summary>
		/// Combo item pairing a display text with a link width. The combo shows ToString, and
		/// mSaveGeneral reads peWidth from the selected item.
		/// </summary>
		public class CLinkWidthItem {
			private string fsText;
			private EnumLinkWidth feWidth;
			//..................................................
			public CLinkWidthItem(string sText, EnumLinkWidth eWidth) {
				fsText = sText;
				feWidth = eWidth;
			}
			//..................................................
			public EnumLinkWidth peWidth {
				get { return feWidth; }
			}
			//..................................................
			public override string ToString() {
				return fsText;
			}
			//..................................................
			static public float gfGetRealWidth(EnumLinkWidth eWidth){
				// Maps a width to a float for drawing: elwStandard gives 3, elwThin gives 1, and
				// any other value, such as one cast from an int, falls back to 3.
				switch(eWidth){
					case EnumLinkWidth.elwStandard:
						return 3;
					case EnumLinkWidth.elwThin:
						return 1;
				  default: 
						return 3;
				}
			}
			//..................................................
		}
		#endregion

		//___________________________________________________________________________


		public enum EnumLinkWidth { 
			/// <summary>
			/// mLoadGeneral relies on this declaration order, using the enum's int value as the
			/// combo index, so new members must be added to the combo in the same order.
			/// </summary>
			elwStandard, 
			elwThin
		};
	}
}
