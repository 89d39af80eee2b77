/*
 * Hosts the diagnostic diagram and the project's named diagnostic views, and drives their
 * measurement. Each view is either device-to-device or sensor-to-actuator. Views live in
 * foViewList and are mirrored into the combo box. Picking a view in the combo runs mPassData,
 * which feeds the view's data to the diagram and sets foSelectedView, so combo selection is what
 * keeps the diagram and the measure commands in step. Views are written to project XML as view
 * elements with device or devicepart children. On reload, guids are resolved against the global
 * device list and entries that no longer resolve are dropped. Measure commands can come from the
 * diagram's context menu, a double-click or the Diagnose button's drop-down. They map diagram
 * cells to indexes in the shared DiagnosticData device list and pass them to a modal progress
 * dialog, while fbMeasuring blocks a second run from starting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Briritor.Data;
using Quabemex;
using Quabemex.Components;
using Briritor;
using Devices;
using Devices.Diagnostic;
using System.Xml;

namespace ExConfig {
	/// <summary>
	/// Used as an embedded page: other code reaches pnlContainer and the public g-methods, and
	/// save/load take the project XML node from the caller.
	/// </summary>
	public class frmDetailDiagnostic : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components = null;

		public const string csXmlProjectDiagnostic = "diagnostic";
		/// <summary>
		/// Element, attribute and type-value names of the saved view XML. The save and load methods
		/// depend on them in matching pairs, so renaming any one stops projects saved earlier from
		/// loading their views.
		/// </summary>
		private const string csXmlNodeView = "view";
		private const string csXmlAttrText = "text";
		private const string csXmlAttrType = "type";
		private const string csXmlNodeDevice = "device";
		private const string csXmlNodeDevicePart = "devicepart";
		private const string csXmlAttrGuid = "guid";
		private const string csXmlAttrPartID = "id";
		/// <summary>
		/// On load, only the devices-devices value is tested; any other type value is read as a
		/// sensors-actuators view.
		/// </summary>
		private const string csXMLViewTypeSA = "sensors-actuators";
		private const string csXMLViewTypeDD = "devices-devices";

		public System.Windows.Forms.Panel pnlContainer;
		private System.Windows.Forms.Panel pnlDiagnosticDiagram;
		private System.Windows.Forms.Panel pnlDiagnosticViews;
		/// <summary>
		/// Created in mInitializeContainer rather than by the designer, so it exists only after the
		/// constructor has run.
		/// </summary>
		private DiagnosticDiagramControl ddcDiagram = null;
		private frmDeviceViews foDeviceViews;
		/// <summary>
		/// Set only by mPassData and cleared by gClearViews and by mDeleteView when the last view
		/// goes. Null means the diagram shows nothing. The row, column and measure-all helpers read
		/// it.
		/// </summary>
		private DiagnosticView foSelectedView = null;
		/// <summary>
		/// Holds DiagnosticView objects. The combo box items are these same objects, so a selected
		/// item maps straight back to its view by casting.
		/// </summary>
		private ArrayList foViewList = null;

		private ComboBox cmbDiagnosticViews;
		private Label lblViews;

		/// <summary>
		/// English defaults that mLocalize replaces. This one and fsCountWarning are format strings
		/// that expect one {0} argument.
		/// </summary>
		private string fsMsgDeleteView = "Do you really want to delete [{0}] view?";
		private string fsMsgNoDevicesInProject = "There are no devices in current project.";
		public ContextMenu popDiagDiagram;
		public IconMenuItem miMeasureItem;
		public IconMenuItem miMeasureRow;
		public IconMenuItem miMeasureAll;
		public IconMenuItem miMeasureRest;
		public IconMenuItem miMeasureAllBtn;
		public IconMenuItem miMeasureRestBtn;
		public IconMenuItem miShowGraph;
		/// <summary>
		/// Re-entry guard for the three measure methods. It is reset in their finally blocks, so an
		/// exception inside the progress dialog cannot leave it stuck at true.
		/// </summary>
		private bool fbMeasuring = false;
		/// <summary>
		/// Row and column under the mouse at the moment the context menu opened. Menu commands use
		/// these because the mouse has moved onto the menu by the time an item is clicked.
		/// </summary>
		private int fiPopUpRow;
		private string fsMsgNotConnected = "Can't start diagnostic process because not connected.";
		private string fsMsgMeasuredItems = "There are some measured data. Do you really want to start diagnostic?";
		private Button btnNewView;
		private Button btnEditView;
		private Button btnDeleteView;
		private string fsCountWarning = "The count of diagnostic devices exceed {0} devices. The diagnostic process may take a long time. Continue?";
		private Button btnDiagnose;
		private ContextMenu popDiagnoseButton;
		private int fiPopUpCol;
		public DiagnosticView poSelectedView {
			get { return foSelectedView; }
		}

		/// <summary>
		/// InitializeComponent must run first, because mInitializeContainer adds the diagram to
		/// pnlDiagnosticDiagram and builds items into the designer-created context menus.
		/// </summary>
		public frmDetailDiagnostic(frmDeviceViews oFrmDeviceViews) {
			InitializeComponent();
			foDeviceViews = oFrmDeviceViews;
			mInitializeContainer();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.pnlDiagnosticDiagram = new System.Windows.Forms.Panel();
			this.popDiagDiagram = new System.Windows.Forms.ContextMenu();
			this.pnlDiagnosticViews = new System.Windows.Forms.Panel();
			this.popDiagnoseButton = new System.Windows.Forms.ContextMenu();
			this.btnDiagnose = new System.Windows.Forms.Button();
			this.btnDeleteView = new System.Windows.Forms.Button();
			this.btnEditView = new System.Windows.Forms.Button();
			this.btnNewView = new System.Windows.Forms.Button();
			this.lblViews = new System.Windows.Forms.Label();
			this.cmbDiagnosticViews = new System.Windows.Forms.ComboBox();
			this.pnlContainer.SuspendLayout();
			this.pnlDiagnosticViews.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.Add(this.pnlDiagnosticDiagram);
			this.pnlContainer.Controls.Add(this.pnlDiagnosticViews);
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(824, 438);
			this.pnlContainer.TabIndex = 0;
			// 
			// pnlDiagnosticDiagram
			// 
			this.pnlDiagnosticDiagram.ContextMenu = this.popDiagDiagram;
			this.pnlDiagnosticDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDiagnosticDiagram.Location = new System.Drawing.Point(0, 0);
			this.pnlDiagnosticDiagram.Name = "pnlDiagnosticDiagram";
			this.pnlDiagnosticDiagram.Size = new System.Drawing.Size(824, 366);
			this.pnlDiagnosticDiagram.TabIndex = 1;
			this.popDiagDiagram.Popup += new System.EventHandler(this.popDiagDiagram_Popup);
			// 
			// pnlDiagnosticViews
			// 
			this.pnlDiagnosticViews.Controls.Add(this.btnDiagnose);
			this.pnlDiagnosticViews.Controls.Add(this.btnDeleteView);
			this.pnlDiagnosticViews.Controls.Add(this.btnEditView);
			this.pnlDiagnosticViews.Controls.Add(this.btnNewView);
			this.pnlDiagnosticViews.Controls.Add(this.lblViews);
			this.pnlDiagnosticViews.Controls.Add(this.cmbDiagnosticViews);
			this.pnlDiagnosticViews.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlDiagnosticViews.Location = new System.Drawing.Point(0, 366);
			this.pnlDiagnosticViews.Name = "pnlDiagnosticViews";
			this.pnlDiagnosticViews.Size = new System.Drawing.Size(824, 72);
			this.pnlDiagnosticViews.TabIndex = 0;
			// 
			// popDiagnoseButton
			// 
			this.popDiagnoseButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.popDiagnoseButton.Popup += new System.EventHandler(this.popDiagnoseButton_Popup);
			// 
			// btnDiagnose
			// 
			this.btnDiagnose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDiagnose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDiagnose.Location = new System.Drawing.Point(744, 24);
			this.btnDiagnose.Name = "btnDiagnose";
			this.btnDiagnose.TabIndex = 8;
			this.btnDiagnose.Text = "Diagnose";
			this.btnDiagnose.Click += new System.EventHandler(this.btnDiagnose_Click);
			// 
			// btnDeleteView
			// 
			this.btnDeleteView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteView.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDeleteView.Location = new System.Drawing.Point(664, 24);
			this.btnDeleteView.Name = "btnDeleteView";
			this.btnDeleteView.TabIndex = 7;
			this.btnDeleteView.Text = "Delete";
			this.btnDeleteView.Click += new System.EventHandler(this.btnDeleteView_Click);
			// 
			// btnEditView
			// 
			this.btnEditView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEditView.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEditView.Location = new System.Drawing.Point(584, 24);
			this.btnEditView.Name = "btnEditView";
			this.btnEditView.TabIndex = 6;
			this.btnEditView.Text = "Edit...";
			this.btnEditView.Click += new System.EventHandler(this.btnEditView_Click);
			// 
			// btnNewView
			// 
			this.btnNewView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNewView.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNewView.Location = new System.Drawing.Point(504, 24);
			this.btnNewView.Name = "btnNewView";
			this.btnNewView.TabIndex = 5;
			this.btnNewView.Text = "New...";
			this.btnNewView.Click += new System.EventHandler(this.btnNewView_Click);
			// 
			// lblViews
			// 
			this.lblViews.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lblViews.AutoSize = true;
			this.lblViews.Location = new System.Drawing.Point(216, 8);
			this.lblViews.Name = "lblViews";
			this.lblViews.Size = new System.Drawing.Size(89, 16);
			this.lblViews.TabIndex = 4;
			this.lblViews.Text = "Diagnostic views";
			// 
			// cmbDiagnosticViews
			// 
			this.cmbDiagnosticViews.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbDiagnosticViews.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDiagnosticViews.Location = new System.Drawing.Point(216, 26);
			this.cmbDiagnosticViews.Name = "cmbDiagnosticViews";
			this.cmbDiagnosticViews.Size = new System.Drawing.Size(272, 21);
			this.cmbDiagnosticViews.TabIndex = 3;
			this.cmbDiagnosticViews.SelectedIndexChanged += new System.EventHandler(this.cmbDiagnosticViews_SelectedIndexChanged);
			// 
			// frmDetailDiagnostic
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(824, 438);
			this.Controls.Add(this.pnlContainer);
			this.Name = "frmDetailDiagnostic";
			this.Text = "frmDetailDiagnostic";
			this.Closed += new System.EventHandler(this.frmDetailDiagnostic_Closed);
			this.pnlContainer.ResumeLayout(false);
			this.pnlDiagnosticViews.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#region Menu and Buttons
		/// <summary>
		/// Fills both context menus. Measure All and Measure Rest each get a second item for the
		/// Diagnose button's menu, because a MenuItem can sit in only one menu at a time. The
		/// paired items share the same handlers.
		/// </summary>
		private void mBuildMenu() {
			this.miMeasureItem = new IconMenuItem("Measure Item...", new System.EventHandler(miOnMeasureItem), null);
			this.popDiagDiagram.MenuItems.Add(this.miMeasureItem);
			this.miMeasureRow = new IconMenuItem("Measure Row...", new System.EventHandler(miOnMeasureRow), null);
			this.popDiagDiagram.MenuItems.Add(this.miMeasureRow);
			this.miMeasureAll = new IconMenuItem("Measure All...", new System.EventHandler(miOnMeasureAll), null);
			this.popDiagDiagram.MenuItems.Add(this.miMeasureAll);

			this.miMeasureAllBtn = new IconMenuItem("Measure All...", new System.EventHandler(miOnMeasureAll), null);
			this.popDiagnoseButton.MenuItems.Add(this.miMeasureAllBtn);

			this.miMeasureRest = new IconMenuItem("Measure Rest...", new System.EventHandler(miOnMeasureRest), null);
			this.popDiagDiagram.MenuItems.Add(this.miMeasureRest);
			this.miMeasureRestBtn = new IconMenuItem("Measure Rest...", new System.EventHandler(miOnMeasureRest), null);
			this.popDiagnoseButton.MenuItems.Add(this.miMeasureRestBtn);

			this.popDiagDiagram.MenuItems.Add(new IconMenuItem("-", null, null));
			this.miShowGraph = new IconMenuItem("Show Graph...", new System.EventHandler(miOnShowGraph), null);
			// A default item is drawn bold in the context menu.
			this.miShowGraph.DefaultItem = true;
			this.popDiagDiagram.MenuItems.Add(this.miShowGraph);
		}
		#endregion
		#region Data manipulation
		/// <summary>
		/// Returns the form to the empty state. Passing null to both diagram feeds empties the
		/// diagram, and the buttons that need a selected view are disabled.
		/// </summary>
		public void gClearViews() {
			foViewList.Clear();
			cmbDiagnosticViews.Items.Clear();

			ddcDiagram.gPassDevices(null);
			ddcDiagram.gPassSensorsActuators(null, null);

			btnEditView.Enabled = false;
			btnDeleteView.Enabled = false;

			foSelectedView = null;
		}

		public void gInvalidate() {
			ddcDiagram.gChangeOptions();
		}

		/// <summary>
		/// Walks each list backwards so that RemoveAt does not shift an unvisited element into the
		/// slot just checked. For devices [A, B, B], removing B deletes index 2 and then index 1,
		/// and A stays.
		/// </summary>
		public void gRemoveDevice(Device oDev) {
			int i;
			foreach (DiagnosticView oView in foViewList) {
				if (oView.poDevices != null) {
					for (i = oView.poDevices.Count - 1; i >= 0; i--) {
						if (oView.poDevices[i] == oDev) oView.poDevices.RemoveAt(i);
					}
				}
				if (oView.poSensors != null) {
					for (i = oView.poSensors.Count - 1; i >= 0; i--) {
						// Sensors and actuators are removed by their owning device, not by
						// identity.
						if (oView.poSensors[i].poOwner == oDev) oView.poSensors.RemoveAt(i);
					}
				}
				if (oView.poActuators != null) {
					for (i = oView.poActuators.Count - 1; i >= 0; i--) {
						if (oView.poActuators[i].poOwner == oDev) oView.poActuators.RemoveAt(i);
					}
				}
			}
			// Only the selected view is shown, so it alone is re-passed to the diagram and
			// redrawn. The other views are updated in memory only.
			if (foSelectedView == null) return;
			mPassData(foSelectedView);
			gInvalidate();
		}
		#endregion

		private void mInitializeContainer() {
			// The diagram is built with the global diagnostic options and link controller, which
			// gInvalidate later asks it to re-read.
			ddcDiagram = new DiagnosticDiagramControl(Globals.poOptions.poDiagnosticOptions, Globals.poLinkControler);
			ddcDiagram.Dock = DockStyle.Fill;

			ddcDiagram.BackColor = Color.White;
			ddcDiagram.DoubleClick += new System.EventHandler(this.ddcDiagram_DoubleClick);

			pnlDiagnosticDiagram.Controls.Add(ddcDiagram);

			foViewList = new ArrayList();
			if ((foViewList != null) && (foViewList.Count > 0)) mFillViewsCombo((foViewList[0] as DiagnosticView).psName);

			// No views exist yet at this point, so edit and delete start disabled. Loading or
			// creating a view enables them again.
			if (cmbDiagnosticViews.Items.Count == 0) {
				btnEditView.Enabled = false;
				btnDeleteView.Enabled = false;
			}
			mBuildMenu();
			// mLocalize is called back by the Localizer and expects the menu items built just
			// above to exist.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(this.mLocalize), LocalizePriority.lpDependOnIndependent);
		}

		/// <summary>
		/// Returns false only when the insert right is missing or the project has no devices. A
		/// cancelled dialog still returns true. The dialog receives the existing view list.
		/// </summary>
		private bool mbNewView() {
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseInsert)) return false;
			if (Globals.poDevices.Count == 0) {
				Messages.MsgWarning(fsMsgNoDevicesInProject);
				return false;
			}
			frmEditDiagnosticView frmDialog = new frmEditDiagnosticView(foViewList, null);
			try {
				if (frmDialog.gbShowDialog()) {
					DiagnosticView oView;
					// The view type is decided by comparing the dialog's combo index with its
					// sensors-actuators index. Any other index makes a device-to-device view.
					if (frmDialog.cmbViewTypes.SelectedIndex == frmDialog.piViewTypeSA) {
						oView = new DiagnosticView(DiagnosticViewType.dvtSenAct);
						oView.poActuators = frmDialog.poActuators;
						oView.poSensors = frmDialog.poSensors;
					} else {
						oView = new DiagnosticView(DiagnosticViewType.dvtDevDev);
						oView.poDevices = frmDialog.poDevices;
					}
					oView.psName = frmDialog.edtViewName.Text;

					foViewList.Add(oView);
					// Rebuilding the combo selects the new view by name. That raises
					// SelectedIndexChanged, which passes the new view to the diagram.
					mFillViewsCombo(oView.psName);
					btnDeleteView.Enabled = true;
					btnEditView.Enabled = true;
					CApplication.poApp.gProjectChanged();
				}
			} finally {
				// The dialog is disposed even when reading its results throws.
				if (frmDialog != null) frmDialog.Dispose();
			}
			return true;
		}

		/// <summary>
		/// The view keeps its type. Only the name and the list matching that type are replaced from
		/// the dialog, and the combo is refilled so a renamed view keeps its selection.
		/// </summary>
		private void mEditView(DiagnosticView oView) {
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseUpdate)) return;
			using (frmEditDiagnosticView frmDialog = new frmEditDiagnosticView(foViewList, oView)) {
				if (frmDialog.gbShowDialog()) {
					oView.psName = frmDialog.edtViewName.Text;
					if (oView.peType == DiagnosticViewType.dvtDevDev) {
						oView.poDevices = frmDialog.poDevices;
					} else {
						oView.poActuators = frmDialog.poActuators;
						oView.poSensors = frmDialog.poSensors;
					}
					mFillViewsCombo(oView.psName);
					CApplication.poApp.gProjectChanged();
				}
			}
		}
		/// <summary>
		/// Matches the view by reference. After removal the combo falls back to its first entry,
		/// and the diagram is then fed through SelectedIndexChanged.
		/// </summary>
		private void mDeleteView(DiagnosticView oView) {
			if (oView == null) return;
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseDelete)) return;
			if (Messages.MsgYN(String.Format(fsMsgDeleteView, oView.psName))) {
				for (int i = 0; i < foViewList.Count; i++) {
					if ((foViewList[i] as DiagnosticView) == oView) {
						foViewList.RemoveAt(i);
						mFillViewsCombo(null);
						break;
					}
				}
				// With no views left, nothing is selected, so no selection event fires. The
				// diagram and foSelectedView have to be cleared here by hand.
				if (foViewList.Count == 0) {
					ddcDiagram.gPassDevices(null);
					ddcDiagram.gPassSensorsActuators(null, null);
					btnEditView.Enabled = false;
					btnDeleteView.Enabled = false;

					foSelectedView = null;
				}
				CApplication.poApp.gProjectChanged();
			}
		}
		/// <summary>
		/// Selects the view whose name equals sSelected. If several share that name, the last one
		/// wins because SelectedIndex is overwritten on each match. With views A and B, passing B
		/// selects index 1, and passing null selects index 0.
		/// </summary>
		private void mFillViewsCombo(string sSelected) {
			if (foViewList == null) return;

			cmbDiagnosticViews.Items.Clear();
			for (int i = 0; i < foViewList.Count; i++) {
				cmbDiagnosticViews.Items.Add(foViewList[i]);
				if (sSelected == (foViewList[i] as DiagnosticView).psName) cmbDiagnosticViews.SelectedIndex = cmbDiagnosticViews.Items.Count - 1;
			}
			if ((cmbDiagnosticViews.SelectedIndex < 0) && (cmbDiagnosticViews.Items.Count > 0)) cmbDiagnosticViews.SelectedIndex = 0;
		}
		/// <summary>
		/// Writes a view element with text and type attributes, plus one device child per device
		/// carrying its guid.
		/// </summary>
		private void mSaveViewDD(DiagnosticView oView, XmlNode oRootNode) {
			XmlNode oViewNode = oRootNode.OwnerDocument.CreateElement(csXmlNodeView);
			XmlAttribute oAttrName = oRootNode.OwnerDocument.CreateAttribute(csXmlAttrText);
			oAttrName.Value = oView.psName;
			oViewNode.Attributes.Append(oAttrName);
			XmlAttribute oAttrType = oRootNode.OwnerDocument.CreateAttribute(csXmlAttrType);
			oAttrType.Value = csXMLViewTypeDD;
			oViewNode.Attributes.Append(oAttrType);
			XmlNode oDevNode;
			XmlAttribute oAttrIDD;
			foreach (Device oDev in oView.poDevices) {
				oDevNode = oViewNode.OwnerDocument.CreateElement(csXmlNodeDevice);
				oAttrIDD = oViewNode.OwnerDocument.CreateAttribute(csXmlAttrGuid);
				oAttrIDD.Value = oDev.pGuid.ToString();
				oDevNode.Attributes.Append(oAttrIDD);
				oViewNode.AppendChild(oDevNode);
			}
			oRootNode.AppendChild(oViewNode);
		}
		private void mSaveViewSA(DiagnosticView oView, XmlNode oRootNode) {
			XmlNode oViewNode = oRootNode.OwnerDocument.CreateElement(csXmlNodeView);
			XmlAttribute oAttrName = oRootNode.OwnerDocument.CreateAttribute(csXmlAttrText);
			oAttrName.Value = oView.psName;
			oViewNode.Attributes.Append(oAttrName);
			XmlAttribute oAttrType = oRootNode.OwnerDocument.CreateAttribute(csXmlAttrType);
			oAttrType.Value = csXMLViewTypeSA;
			oViewNode.Attributes.Append(oAttrType);
			XmlNode oDevNode;
			// Actuators and sensors are merged into one list. Order does not matter here, because
			// loading sorts parts back out with gbIsSensor.
			DevicePartList oParts = new DevicePartList();
			oParts.AddRange(oView.poActuators);
			oParts.AddRange(oView.poSensors);

			foreach (DevicePart oDevPart in oParts) {
				// Each part is stored as its owner's guid plus the part id, which is the pair
				// mLoadViewSA needs to find it again.
				oDevNode = oDevNode = Lib.goAppendNewElement(oViewNode, csXmlNodeDevicePart);
				Lib.gSetNodeAttr(oDevNode, csXmlAttrGuid, oDevPart.poOwner.pGuid.ToString());
				Lib.gSetNodeAttr(oDevNode, csXmlAttrPartID, oDevPart.psId);
			}
			oRootNode.AppendChild(oViewNode);
		}
		private void mSaveViewsToProject(XmlNode oNode) {
			foreach (DiagnosticView oView in foViewList) {
				if (oView.peType == DiagnosticViewType.dvtDevDev) {
					mSaveViewDD(oView, oNode);
				} else {
					mSaveViewSA(oView, oNode);
				}
			}
		}

		/// <summary>
		/// Appends view elements to oNode and leaves any existing children in place.
		/// </summary>
		public void gSaveToProjectXml(XmlNode oNode) {
			mSaveViewsToProject(oNode);
		}

		/// <summary>
		/// A view with no name, or only whitespace, is skipped whole. Parts whose device or part id
		/// can no longer be found are dropped silently. The view is still added even if none of its
		/// parts resolve.
		/// </summary>
		private void mLoadViewSA(XmlNode oViewNode) {
			XmlAttribute oViewName = oViewNode.Attributes[csXmlAttrText];
			if ((oViewName == null) || (oViewName.Value.Trim() == "")) return;
			DiagnosticView oView = new DiagnosticView(DiagnosticViewType.dvtSenAct);
			oView.psName = oViewName.Value;

			foreach (XmlNode oSubNode in oViewNode.ChildNodes) {
				if (oSubNode.Name != csXmlNodeDevicePart) continue;
				// Both values pass through Lib.gsConvertId before lookup. A null result from
				// either skips that part.
				string sGuid = Lib.gsConvertId(Lib.gsXmlAttr(oSubNode, csXmlAttrGuid));
				string sID = Lib.gsConvertId(Lib.gsXmlAttr(oSubNode, csXmlAttrPartID));
				if (sGuid == null || sID == null) continue;
				Device oDev = Globals.poDevices.goFindDeviceByGuid(sGuid);
				if (oDev == null) continue;
				DevicePart oPart = oDev.poDeviceParts[sID];
				if (oPart == null) continue;
				if (oPart.gbIsSensor()) oView.poSensors.giAddPart(oPart);
				else oView.poActuators.giAddPart(oPart);
			}
			foViewList.Add(oView);
		}

		/// <summary>
		/// Unlike the sensor-actuator loader, the guid is used as read, without gsConvertId.
		/// </summary>
		private void mLoadViewDD(XmlNode oViewNode) {
			XmlAttribute oViewName = oViewNode.Attributes[csXmlAttrText];
			if ((oViewName == null) || (oViewName.Value.Trim() == "")) return;
			DiagnosticView oView = new DiagnosticView(DiagnosticViewType.dvtDevDev);
			oView.psName = oViewName.Value;
			foreach (XmlNode oSubNode in oViewNode.ChildNodes) {
				if (oSubNode.Name != csXmlNodeDevice) continue;
				string sGuid = Lib.gsXmlAttr(oSubNode, csXmlAttrGuid);
				if (sGuid == null) continue;
				Device oDev = Globals.poDevices.goFindDeviceByGuid(sGuid);
				if (oDev == null) continue;
				oView.poDevices.giAddDevice(oDev);
			}
			foViewList.Add(oView);
		}

		/// <summary>
		/// Adds to any views already in foViewList rather than replacing them. View elements
		/// without a type attribute are skipped.
		/// </summary>
		private void mLoadViewsFromProject(XmlNode oNode) {
			if (foViewList == null) foViewList = new ArrayList();
			XmlAttribute oViewType;
			foreach (XmlNode oViewNode in oNode.ChildNodes) {
				if (oViewNode.Name != csXmlNodeView) continue;
				oViewType = oViewNode.Attributes[csXmlAttrType];
				if (oViewType == null) continue;
				if (oViewType.Value == csXMLViewTypeDD) {
					mLoadViewDD(oViewNode);
				} else {
					mLoadViewSA(oViewNode);
				}
			}
			// Passing null selects the first loaded view, which in turn feeds the diagram through
			// SelectedIndexChanged.
			mFillViewsCombo(null);
			if (cmbDiagnosticViews.Items.Count > 0) {
				btnEditView.Enabled = true;
				btnDeleteView.Enabled = true;
			}
		}

		public void gLoadFromProjectXml(System.Xml.XmlNode oNode, Version oVersion) {
			mLoadViewsFromProject(oNode);
		}

		/// <summary>
		/// The duplicate button-menu items copy their text from the context-menu items just
		/// localized, so the pairs always match. The message strings are replaced too, and the
		/// diagram localizes its own text.
		/// </summary>
		private void mLocalize() {
			Localizer.gLocalize(119, 101, this.lblViews);
			Localizer.gLocalize(119, 301, this.miMeasureItem);
			Localizer.gLocalize(119, 302, this.miMeasureRow);
			Localizer.gLocalize(119, 303, this.miMeasureAll);
			this.miMeasureAllBtn.Text = this.miMeasureAll.Text;
			Localizer.gLocalize(119, 304, this.miShowGraph);
			Localizer.gLocalize(119, 305, this.miMeasureRest);
			this.miMeasureRestBtn.Text = this.miMeasureRest.Text;
			Localizer.gLocalize(119, 102, this.btnNewView);
			Localizer.gLocalize(119, 103, this.btnEditView);
			Localizer.gLocalize(119, 104, this.btnDeleteView);
			Localizer.gLocalize(119, 105, this.btnDiagnose);

			this.fsMsgDeleteView = Localizer.gsText(1000, 155);
			this.fsMsgNoDevicesInProject = Localizer.gsText(1000, 156);
			this.fsCountWarning = Localizer.gsText(1000, 171);
			this.fsMsgNotConnected = Localizer.gsText(1000, 209);
			this.fsMsgMeasuredItems = Localizer.gsText(1000, 213);

			ddcDiagram.gLocalize();
		}

		/// <summary>
		/// Measures one cell, or shows its graph if the cell already has a measured result and
		/// bForceMeasure is false. The connection check runs only when a measurement is actually
		/// needed, so existing graphs can be viewed while offline.
		/// </summary>
		private void mDoMeasureItem(bool bForceMeasure, bool bFromPopUp) {
			if (fbMeasuring) return;
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun)) return;
			fbMeasuring = true;
			try {
				int iRow = ddcDiagram.piMouseOverRow;
				int iCol = ddcDiagram.piMouseOverCol;
				if (bFromPopUp) {
					iRow = this.fiPopUpRow;
					iCol = this.fiPopUpCol;
				}

				// Negative rows are header areas with no unit, so there is nothing to measure.
				if (iRow < 0) return;
				DiagDiagramUnit oUnit = ddcDiagram.paoDiagDiagramUnits[iRow][iCol];
				if (oUnit == null) return;

				int iRowDev = -1;
				int iColDev = -1;
				if (oUnit.pbDevDev) {
					// Diagram positions are translated to indexes in DiagnosticData.poDiagDevices,
					// the same indexes the matrix and the progress dialog use.
					iRowDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poDevice1);
					iColDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poDevice2);
				} else {
					iRowDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poSensor.poOwner);
					iColDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poActuator.poOwner);
				}
				// A battery-powered column device is not measured: frmMeasureProgress measures
				// only links into mains-powered devices. Such cells are ignored silently.
				if (DiagnosticData.poDiagDevices[iColDev].pePowerSource == PowerType.ptDC) return;
				// A device paired with itself has no link to measure. The diagonal cell is
				// ignored.
				if (iColDev == iRowDev) return;

				DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iRowDev, iColDev);
				// Example: a double-click on a cell with paths and the measured flag set goes to
				// mShowGraph. The menu's Measure Item forces a new measurement instead.
				if (bForceMeasure || oItem == null || oItem.poPaths == null || !oItem.pbMeasured) {
					if (!this.mbCheckConnected()) return;
					using (frmMeasureProgress oFrmMeasureProgress = new frmMeasureProgress(foDeviceViews)) {
						oFrmMeasureProgress.gPassData(new int[] { iRowDev }, new int[] { iColDev }, ddcDiagram, bForceMeasure, false);
						oFrmMeasureProgress.gbShowDialog();
					}
				} else mShowGraph();
			} finally {
				fbMeasuring = false;
			}
		}

		/// <summary>
		/// Warns the user and returns false when the device handler reports no connection.
		/// </summary>
		private bool mbCheckConnected() {
			if (!CApplication.poApp.poDeviceHandler.pbConnected) {
				Messages.MsgWarning(fsMsgNotConnected);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Measures from the hovered or popup row's device to every column device of the selected
		/// view. Every unit in a row shares the row device, so column 0 is enough to identify it.
		/// </summary>
		private void mDoMeasureRow(bool bForceMeasure, bool bFromPopUp) {
			if (fbMeasuring) return;
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun)) return;
			if (!this.mbCheckConnected()) return;
			fbMeasuring = true;
			try {
				int iRow = ddcDiagram.piMouseOverRow;
				if (bFromPopUp) iRow = this.fiPopUpRow;
				if (iRow < 0) return;

				DiagDiagramUnit oUnit = ddcDiagram.paoDiagDiagramUnits[iRow][0];
				if (oUnit == null) return;

				int iDev = -1;
				if (oUnit.pbDevDev) iDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poDevice1);
				else iDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poSensor.poOwner);
				int[] aiOtherDevs;
				this.mGetDiagramColDevices(out aiOtherDevs);

				// The warning threshold is checked against the number of column devices. Declining
				// cancels the run.
				if (aiOtherDevs.Length > DiagnosticData.poDiagMatrix.piWarningCount) {
					if (!Messages.MsgYN(String.Format(fsCountWarning, DiagnosticData.poDiagMatrix.piWarningCount))) return;
				}
				using (frmMeasureProgress oFrmMeasureProgress = new frmMeasureProgress(foDeviceViews)) {
					oFrmMeasureProgress.gPassData(new int[] { iDev }, aiOtherDevs, ddcDiagram, bForceMeasure, false);
					oFrmMeasureProgress.gbShowDialog();
				}
			} finally {
				fbMeasuring = false;
			}
		}

		/// <summary>
		/// For device-to-device views, the view's own device list is used and oParts is ignored, so
		/// rows and columns get the same devices. For sensor-actuator views, the distinct owners of
		/// the parts are used. Sensors on devices X, X and Y give the indexes of [X, Y].
		/// </summary>
		private void mGetDiagramDevices(out int[] aiDevices, DevicePartList oParts) {
			int i;
			if (this.foSelectedView.peType == DiagnosticViewType.dvtDevDev) {
				i = 0;
				aiDevices = new int[this.foSelectedView.poDevices.Count];
				foreach (Device oDev2 in this.foSelectedView.poDevices) {
					aiDevices[i] = DiagnosticData.poDiagDevices.giIndexOf(oDev2);
					i++;
				}
			} else {
				int i2 = 0;
				DeviceList oList = new DeviceList(false);
				foreach (DevicePart oDevPart in oParts) if (!oList.Contains(oDevPart.poOwner)) oList.Add(oDevPart.poOwner);
				aiDevices = new int[oList.Count];
				foreach (Device oDev2 in oList) {
					aiDevices[i2] = DiagnosticData.poDiagDevices.giIndexOf(oDev2);
					i2++;
				}
			}
		}
		/// <summary>
		/// Columns come from the actuators' owners.
		/// </summary>
		private void mGetDiagramColDevices(out int[] aiDevices) {
			if (this.foSelectedView == null) aiDevices = null;
			else mGetDiagramDevices(out aiDevices, this.foSelectedView.poActuators);
		}
		/// <summary>
		/// Rows come from the sensors' owners.
		/// </summary>
		private void mGetDiagramRowDevices(out int[] aiDevices) {
			if (this.foSelectedView == null) aiDevices = null;
			else mGetDiagramDevices(out aiDevices, this.foSelectedView.poSensors);
		}
		/// <summary>
		/// Measures every row-device and column-device pair of the selected view. With
		/// bForceNewMeasuring, it first asks whether to discard existing signals, then clears the
		/// matrix and rebuilds its links from the global link list.
		/// </summary>
		private void mDoMeasureAll(bool bForceNewMeasuring) {
			if (fbMeasuring) return;
			if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun)) return;

			if (!this.mbCheckConnected()) return;
			bool bWasMeasured = false;
			int iCount = DiagnosticData.poDiagMatrix.piDimension;
			// The scan stops at the first measured signal, since one is enough to trigger the
			// confirmation prompt.
			for (int iRow = 0; iRow < iCount; iRow++) {
				for (int iCol = 0; iCol < iCount; iCol++) {
					DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol);
					if (oItem == null) continue;
					if (oItem.pbMeasuredSignal) {
						bWasMeasured = true;
						break;
					}
				}
				if (bWasMeasured) break;
			}

			if (bForceNewMeasuring) {
				if (bWasMeasured && !Messages.MsgYN(this.fsMsgMeasuredItems)) return;
			}

			if (bForceNewMeasuring) {
				DiagnosticData.poDiagMatrix.gClear();
				DiagnosticData.gUpdateLinks(Globals.poLinkControler.poList);
			}
			fbMeasuring = true;
			try {
				int[] aiDevicesRow;
				int[] aiDevicesCol;
				this.mGetDiagramColDevices(out aiDevicesCol);
				this.mGetDiagramRowDevices(out aiDevicesRow);

				// The warning counts pairs, not devices. For example, 4 row devices times 5 column
				// devices makes 20 pairs, which is compared with piWarningCount.
				if (aiDevicesCol.Length * aiDevicesRow.Length > DiagnosticData.poDiagMatrix.piWarningCount) {
					if (!Messages.MsgYN(String.Format(fsCountWarning, DiagnosticData.poDiagMatrix.piWarningCount))) return;
				}
				using (frmMeasureProgress oFrmMeasureProgress = new frmMeasureProgress(foDeviceViews)) {
					oFrmMeasureProgress.gPassData(aiDevicesRow, aiDevicesCol, ddcDiagram, bForceNewMeasuring, bForceNewMeasuring);
					oFrmMeasureProgress.gbShowDialog();
				}
			} finally {
				fbMeasuring = false;
			}
		}

		/// <summary>
		/// Covers the same pairs as Measure All, but without the prompt, without clearing the
		/// matrix and with both force flags false.
		/// </summary>
		private void mDoMeasureRest() {
			this.mDoMeasureAll(false);
		}

		/// <summary>
		/// Reads the cell from the current mouse position, not from the captured popup position. It
		/// opens the path dialog for that matrix item.
		/// </summary>
		private void mShowGraph() {
			int iRow = ddcDiagram.piMouseOverRow;
			int iCol = ddcDiagram.piMouseOverCol;
			if (iRow < 0) return;
			DiagDiagramUnit oUnit = ddcDiagram.paoDiagDiagramUnits[iRow][iCol];
			int iRowDev = -1;
			int iColDev = -1;
			if (oUnit.pbDevDev) {
				iRowDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poDevice1);
				iColDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poDevice2);
			} else {
				iRowDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poSensor.poOwner);
				iColDev = DiagnosticData.poDiagDevices.giIndexOf(oUnit.poActuator.poOwner);
			}
			using (ZWV.frmDiagnosticDlg frmDiagnostic = new ZWV.frmDiagnosticDlg()) {
				frmDiagnostic.gPassData(DiagnosticData.poDiagMatrix.goGetItem(iRowDev, iColDev).poPaths, iRowDev, iColDev, ddcDiagram);
				frmDiagnostic.gbShowDialog();
			}
		}

		#region Event handlers
		/// <summary>
		/// Registers the view combo and the diagram with the rights manager under this form.
		/// </summary>
		public void gAddRight() {
			Globals.poRightManager.gAddItem(this.cmbDiagnosticViews, 119, 401, this);
			Globals.poRightManager.gAddItem(this.ddcDiagram, 119, 402, this);
		}
		private void miOnMeasureItem(object sender, System.EventArgs e) {
			mDoMeasureItem(true, true);
		}

		private void miOnMeasureRow(object sender, System.EventArgs e) {
			mDoMeasureRow(true, true);
		}

		private void miOnMeasureAll(object sender, System.EventArgs e) {
			mDoMeasureAll(true);
		}

		private void miOnMeasureRest(object sender, System.EventArgs e) {
			mDoMeasureRest();
		}

		private void miOnShowGraph(object sender, System.EventArgs e) {
			mShowGraph();
		}

		private void miOnPrintGraph(object sender, System.EventArgs e) {
			ddcDiagram.gPrint(Globals.poProject.psName);
		}
		/// <summary>
		/// The only place foSelectedView is assigned a view. The diagram is fed by view type: a
		/// device list for device-to-device, or sensor and actuator lists otherwise.
		/// </summary>
		private void mPassData(DiagnosticView oView) {
			foSelectedView = oView;
			if (oView.peType == DiagnosticViewType.dvtDevDev) {
				ddcDiagram.gPassDevices(oView.poDevices);
			} else {
				ddcDiagram.gPassSensorsActuators(oView.poSensors, oView.poActuators);
			}
		}
		private void cmbDiagnosticViews_SelectedIndexChanged(object sender, System.EventArgs e) {
			DiagnosticView oView = (DiagnosticView)cmbDiagnosticViews.SelectedItem;
			this.mPassData(oView);
		}

		/// <summary>
		/// Column -1 is treated as a row-level hit and measures the whole row. A real cell measures
		/// that item. Neither case forces a measurement, so an already measured cell opens its
		/// graph instead.
		/// </summary>
		public void ddcDiagram_DoubleClick(object sender, System.EventArgs e) {
			if (ddcDiagram.piMouseOverCol == -1){
				this.mDoMeasureRow(false, false);
				return;
			}
			if (ddcDiagram.piMouseOverRow > -1 && ddcDiagram.piMouseOverCol > -1) {
				this.mDoMeasureItem(false, false);
			}
		}
		#endregion

		public void frmDetailDiagnostic_Closed(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// Sets the menu items' enabled state for the area under the mouse. An empty diagram or no
		/// views disables everything. Row or column -2 leaves only All and Rest enabled. Column -1
		/// also allows Row. A real cell additionally allows Item off the diagonal, and Graph when a
		/// measured result with paths exists.
		/// </summary>
		private void popDiagDiagram_Popup(object sender, System.EventArgs e) {
			if (ddcDiagram.piColumnsCount == 0 || ddcDiagram.piRowsCount == 0){
				this.miMeasureItem.Enabled = false;
				this.miMeasureRow.Enabled = false;
				this.miMeasureAll.Enabled = false;
				this.miShowGraph.Enabled = false;
				this.miMeasureRest.Enabled = false;
			} else {
				this.fiPopUpRow = ddcDiagram.piMouseOverRow;
				this.fiPopUpCol = ddcDiagram.piMouseOverCol;

				if (foViewList.Count == 0) {
					this.miMeasureItem.Enabled = false;
					this.miMeasureRow.Enabled = false;
					this.miMeasureAll.Enabled = false;
					this.miShowGraph.Enabled = false;
					this.miMeasureRest.Enabled = false;
				} else if (this.fiPopUpRow == -2 || this.fiPopUpCol == -2) {
					this.miMeasureItem.Enabled = false;
					this.miMeasureRow.Enabled = false;
					this.miMeasureAll.Enabled = true;
					this.miMeasureRest.Enabled = true;
					this.miShowGraph.Enabled = false;
				} else if (this.fiPopUpCol == -1) {
					this.miMeasureItem.Enabled = false;
					this.miMeasureRow.Enabled = true;
					this.miMeasureAll.Enabled = true;
					this.miMeasureRest.Enabled = true;
					this.miShowGraph.Enabled = false;
				} else {
					// Other negative positions return early and leave the items in whatever
					// enabled state they had from the last popup.
					if ((this.fiPopUpRow < 0) || (this.fiPopUpCol < 0)) return;
					// The unit's own matrix positions are used to look up the item and to test the
					// diagonal, not the diagram's row and column numbers.
					int iRow = ddcDiagram.paoDiagDiagramUnits[this.fiPopUpRow][this.fiPopUpCol].piDiagRowPosition;
					int iCol = ddcDiagram.paoDiagDiagramUnits[this.fiPopUpRow][this.fiPopUpCol].piDiagColPosition;
					this.miMeasureItem.Enabled = !(iCol == iRow);
					this.miMeasureRow.Enabled = true;
					this.miMeasureAll.Enabled = true;
					this.miMeasureRest.Enabled = true;
					DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol);
					if (oItem == null) this.miShowGraph.Enabled = false;
					else this.miShowGraph.Enabled = (oItem.poPaths != null) && (iCol != iRow) && oItem.pbMeasured;
				}
			}
		}

		public void gResetLayout() {
		}

		/// <summary>
		/// Focus goes back to the combo after the action, whether or not a view was created.
		/// </summary>
		private void btnNewView_Click(object sender, System.EventArgs e) {
			this.mbNewView();
			if (cmbDiagnosticViews.CanFocus) cmbDiagnosticViews.Focus();
		}

		private void btnEditView_Click(object sender, System.EventArgs e) {
			this.mEditView(this.foSelectedView);
			if (cmbDiagnosticViews.CanFocus) cmbDiagnosticViews.Focus();
		}

		private void btnDeleteView_Click(object sender, System.EventArgs e) {
			this.mDeleteView(this.foSelectedView);
			if (cmbDiagnosticViews.CanFocus) cmbDiagnosticViews.Focus();
		}
		/// <summary>
		/// Returns the widest item text in Tahoma 8 plus a fixed 66 pixels. A widest text of 80.4
		/// gives (int)80.4 + 66 = 146.
		/// </summary>
		private int miGetDiagnoseMenuWidth(ContextMenu oMenu) {
			float iMaxWidth = 0;
			Font menuFont = new Font("Tahoma", 8, FontStyle.Regular);
			Graphics grfx = this.CreateGraphics();
			foreach (MenuItem oItem in oMenu.MenuItems) {
				float fWidth = grfx.MeasureString(oItem.Text, menuFont).Width;
				if (fWidth > iMaxWidth) iMaxWidth = fWidth;
			}
			grfx.Dispose();
			// The cast truncates, so fractional widths round down before the padding is added.
			return (int)iMaxWidth + 50 + 16;
		}
		/// <summary>
		/// Opens the menu just below the button with its right edge at the button's right edge.
		/// With X 744, the default width 75, Y 24, height 23 and a menu width of 146, the menu
		/// opens at (673, 47) in the panel.
		/// </summary>
		private void btnDiagnose_Click(object sender, System.EventArgs e) {
			int iMenuWidth = miGetDiagnoseMenuWidth(popDiagnoseButton);
			Point oPoint = new Point(this.btnDiagnose.Location.X + this.btnDiagnose.Width - iMenuWidth, this.btnDiagnose.Location.Y + this.btnDiagnose.Size.Height);
			this.popDiagnoseButton.Show(this.pnlDiagnosticViews, oPoint);
		}

		/// <summary>
		/// Both items are enabled only when the diagram has rows and columns and at least one view
		/// exists.
		/// </summary>
		private void popDiagnoseButton_Popup(object sender, System.EventArgs e) {
			if (ddcDiagram.piColumnsCount == 0 || ddcDiagram.piRowsCount == 0) {
				this.miMeasureAllBtn.Enabled = false;
				this.miMeasureRestBtn.Enabled = false;
			} else {
				if (foViewList.Count == 0) {
					this.miMeasureAllBtn.Enabled = false;
					this.miMeasureRestBtn.Enabled = false;
				} else {
					this.miMeasureAllBtn.Enabled = true;
					this.miMeasureRestBtn.Enabled = true;
				}
			}
		}
	}
}
