/*
 * Hosts the diagnostic diagram control, where the user measures links between devices, looks at
 * routes, and saves or reopens named snapshots called views. The constructor lays out the designer
 * controls, then creates the diagram control in code, builds both context menus and registers
 * localization. With no selected view the grid is live: it indexes devices through
 * CZWVGlobals.poDiagDevices and measures into DiagnosticData.poDiagMatrix. With a view selected,
 * indices come from that view's device list, and most measuring items and the Diagnose button are
 * disabled. The item, row, all and routed-row measuring paths share the fbMeasuring guard and
 * check run access and connection before they pass source and destination device indices to
 * frmZWVMeasureProgress.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Quabemex.Components;
using Devices.Diagnostic;
using Devices;
using Briritor.Data;
using System.Xml;

namespace ZWV
{
  public class frmDetailDiagnostic : System.Windows.Forms.Form
  {
    /// <summary>
    /// Created in mInitializeContainer rather than by the designer, so it is null until the
    /// constructor finishes; nearly every method here reads it.
    /// </summary>
    public DiagnosticDiagramControl ddcDiagram = null;
    /// <summary>
    /// These message fields start as English text and are overwritten by mLocalize; the two with
    /// {0} placeholders go through string.Format.
    /// </summary>
    private string fsMsgDeleteView = "Do you really want to delete [{0}] view?";
    private string fsMsgNoDevicesInProject = "There are no devices in current project.";
    private string fsMsgNotConnected = "Can't start diagnostic process because not connected.";
    private string fsMsgMeasuredItems = "There are some measured data. Do you really want to start diagnostic?";
    /// <summary>
    /// Guard shared by all measuring handlers and by the device-properties action. It is set only
    /// inside try blocks whose finally resets it, so an early return inside the try still clears
    /// it.
    /// </summary>
    private bool fbMeasuring = false;
    private string fsCountWarning = "The count of diagnostic devices exceed {0} devices. The diagnostic process may take a long time. Continue?";

    public const string csXmlProjectDiagnostic = "diagnostic";

    /// <summary>
    /// InitializeComponent must run first because mInitializeContainer adds the diagram control to
    /// pnlDiagnosticDiagram and sets cmbViewMode, which the designer code creates.
    /// </summary>
    public frmDetailDiagnostic()
    {
      InitializeComponent();
      mInitializeContainer();
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Designer layout: a 32-pixel button bar docked at the bottom and a diagram panel filling the
    /// rest. The panel stays empty until mInitializeContainer docks ddcDiagram into it. The
    /// popDiagDiagram Popup handler enables and hides items before the menu is shown.
    /// </summary>
    private void InitializeComponent()
    {
      pnlContainer = new System.Windows.Forms.Panel();
      pnlDiagnosticDiagram = new System.Windows.Forms.Panel();
      popDiagDiagram = new System.Windows.Forms.ContextMenu();
      pnlDiagnosticViews = new System.Windows.Forms.Panel();
      btnEmpty = new System.Windows.Forms.Button();
      cmbViewMode = new System.Windows.Forms.ComboBox();
      btnDiagnose = new System.Windows.Forms.Button();
      btnDeleteView = new System.Windows.Forms.Button();
      btnSave = new System.Windows.Forms.Button();
      btnOpen = new System.Windows.Forms.Button();
      popDiagnoseButton = new System.Windows.Forms.ContextMenu();
      pnlContainer.SuspendLayout();
      pnlDiagnosticViews.SuspendLayout();
      SuspendLayout();
      // 
      // pnlContainer
      // 
      pnlContainer.Controls.Add(pnlDiagnosticDiagram);
      pnlContainer.Controls.Add(pnlDiagnosticViews);
      pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      pnlContainer.Location = new System.Drawing.Point(0, 0);
      pnlContainer.Name = "pnlContainer";
      pnlContainer.Size = new System.Drawing.Size(824, 438);
      pnlContainer.TabIndex = 0;
      // 
      // pnlDiagnosticDiagram
      // 
      pnlDiagnosticDiagram.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      pnlDiagnosticDiagram.ContextMenu = popDiagDiagram;
      pnlDiagnosticDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
      pnlDiagnosticDiagram.Location = new System.Drawing.Point(0, 0);
      pnlDiagnosticDiagram.Name = "pnlDiagnosticDiagram";
      pnlDiagnosticDiagram.Size = new System.Drawing.Size(824, 406);
      pnlDiagnosticDiagram.TabIndex = 1;
      // 
      // popDiagDiagram
      // 
      popDiagDiagram.Popup += new System.EventHandler(popDiagDiagram_Popup);
      // 
      // pnlDiagnosticViews
      // 
      pnlDiagnosticViews.Controls.Add(btnEmpty);
      pnlDiagnosticViews.Controls.Add(cmbViewMode);
      pnlDiagnosticViews.Controls.Add(btnDiagnose);
      pnlDiagnosticViews.Controls.Add(btnDeleteView);
      pnlDiagnosticViews.Controls.Add(btnSave);
      pnlDiagnosticViews.Controls.Add(btnOpen);
      pnlDiagnosticViews.Dock = System.Windows.Forms.DockStyle.Bottom;
      pnlDiagnosticViews.Location = new System.Drawing.Point(0, 406);
      pnlDiagnosticViews.Name = "pnlDiagnosticViews";
      pnlDiagnosticViews.Size = new System.Drawing.Size(824, 32);
      pnlDiagnosticViews.TabIndex = 0;
      // 
      // btnEmpty
      // 
      btnEmpty.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btnEmpty.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      btnEmpty.Location = new System.Drawing.Point(424, 6);
      btnEmpty.Name = "btnEmpty";
      btnEmpty.TabIndex = 1;
      btnEmpty.Text = "New";
      btnEmpty.Click += new System.EventHandler(btnEmpty_Click);
      // 
      // cmbViewMode
      // 
      cmbViewMode.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      cmbViewMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      cmbViewMode.Items.AddRange(new object[] {
            "Link Quality",
            "Routing table"});
      cmbViewMode.Location = new System.Drawing.Point(216, 8);
      cmbViewMode.Name = "cmbViewMode";
      cmbViewMode.Size = new System.Drawing.Size(200, 21);
      cmbViewMode.TabIndex = 0;
      cmbViewMode.SelectedIndexChanged += new System.EventHandler(cmbViewMode_SelectedIndexChanged);
      // 
      // btnDiagnose
      // 
      btnDiagnose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnDiagnose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      btnDiagnose.Location = new System.Drawing.Point(744, 6);
      btnDiagnose.Name = "btnDiagnose";
      btnDiagnose.TabIndex = 5;
      btnDiagnose.Text = "Diagnose";
      btnDiagnose.Click += new System.EventHandler(btnDiagnose_Click);
      // 
      // btnDeleteView
      // 
      btnDeleteView.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnDeleteView.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      btnDeleteView.Location = new System.Drawing.Point(664, 6);
      btnDeleteView.Name = "btnDeleteView";
      btnDeleteView.TabIndex = 4;
      btnDeleteView.Text = "Delete";
      btnDeleteView.Click += new System.EventHandler(btnDeleteView_Click);
      // 
      // btnSave
      // 
      btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      btnSave.Location = new System.Drawing.Point(584, 6);
      btnSave.Name = "btnSave";
      btnSave.TabIndex = 3;
      btnSave.Text = "Save";
      btnSave.Click += new System.EventHandler(btnSave_Click);
      // 
      // btnOpen
      // 
      btnOpen.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnOpen.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      btnOpen.Location = new System.Drawing.Point(504, 6);
      btnOpen.Name = "btnOpen";
      btnOpen.TabIndex = 2;
      btnOpen.Text = "Open";
      btnOpen.Click += new System.EventHandler(btnOpen_Click);
      // 
      // popDiagnoseButton
      // 
      popDiagnoseButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
      popDiagnoseButton.Popup += new System.EventHandler(popDiagnoseButton_Popup);
      // 
      // frmDetailDiagnostic
      // 
      AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      ClientSize = new System.Drawing.Size(824, 438);
      Controls.Add(pnlContainer);
      Name = "frmDetailDiagnostic";
      Text = "frmDetailDiagnostic";
      Closed += new System.EventHandler(frmDetailDiagnostic_Closed);
      pnlContainer.ResumeLayout(false);
      pnlDiagnosticViews.ResumeLayout(false);
      ResumeLayout(false);

    }
    /// <summary>
    /// Builds two menus. popDiagDiagram is the diagram's right-click menu, with items grouped by
    /// separators. popDiagnoseButton is opened by the Diagnose button and reuses the same Measure
    /// All and Measure Rest handlers. The button items start with fixed English text, and mLocalize
    /// later copies the diagram items' localized text onto them.
    /// </summary>
    private void mBuildMenu()
    {
      CLocalizerEx loLoc = CZWVGlobals.poDeviceHandler.poLocalizerEx;

      this.miShowGraph = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popShowGraph"), new System.EventHandler(this.miOnShowGraph), null);
      this.popDiagDiagram.MenuItems.Add(this.miShowGraph);

      this.miDeviceProperties = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popDeviceInfo"), new System.EventHandler(miOnDeviceProperties), CIcons.poInstance.poIconProperties);
      this.popDiagDiagram.MenuItems.Add(this.miDeviceProperties);

      this.miMeasureSeparator = new Quabemex.Components.IconMenuItem("-", null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureSeparator);

      this.miMeasureAll = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popMeasureAllLinks"), new System.EventHandler(miOnMeasureAll), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureAll);

      this.miMeasureMissing = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popMeasureMissing"),
        new System.EventHandler(miOnMeasureRest), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureMissing);

      this.miMeasureSelectedRow = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popMeasureSelectedRow"), new System.EventHandler(this.miOnMeasureRow), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureSelectedRow);

      this.miMeasureSelectedCell = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_Diag_popMeasureSelectedCell"), new System.EventHandler(this.miOnMeasureItem), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureSelectedCell);

      this.popDiagDiagram.MenuItems.Add(new Quabemex.Components.IconMenuItem("-", null));

      this.miMeasureEntryPointsAll = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_DiagnosticMeasureEntryAll"), new System.EventHandler(this.miOnMeasureDCPoints), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureEntryPointsAll);

      this.miMeasureEntryPointsSelected = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_DiagnosticMeasureEntrySelected"), new System.EventHandler(this.miOnMeasureEntryPointDevice), null);
      this.popDiagDiagram.MenuItems.Add(this.miMeasureEntryPointsSelected);

      this.miCheckRoutingSeparator = new Quabemex.Components.IconMenuItem("-", null);
      this.popDiagDiagram.MenuItems.Add(this.miCheckRoutingSeparator);

      this.miCheckRoutingDataAll = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_DiagnosticCheckRoutingAll"), new System.EventHandler(this.miOnCheckRoutingDataRow), null);
      this.popDiagDiagram.MenuItems.Add(this.miCheckRoutingDataAll);

      this.miCheckRoutingDataSelected = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_DiagnosticCheckRoutingSelected"), new System.EventHandler(this.miOnCheckRoutingData), null);
      this.popDiagDiagram.MenuItems.Add(this.miCheckRoutingDataSelected);

      this.miRediscoverSeparator = new Quabemex.Components.IconMenuItem("-", null);
      this.popDiagDiagram.MenuItems.Add(this.miRediscoverSeparator);

      this.miRediscoverRoutingSelected = new Quabemex.Components.IconMenuItem(loLoc.gsGetTextValue("lngMsg_DiagnosticRediscoverSelected"), new System.EventHandler(this.miOnRediscoverRoutingData), null);
      this.popDiagDiagram.MenuItems.Add(this.miRediscoverRoutingSelected);


      this.miMeasureAllBtn = new Quabemex.Components.IconMenuItem("Measure All...", new System.EventHandler(miOnMeasureAll), null);
      this.popDiagnoseButton.MenuItems.Add(this.miMeasureAllBtn);

      this.miMeasureRestBtn = new Quabemex.Components.IconMenuItem("Measure Rest...",
        new System.EventHandler(this.miOnMeasureRest), null);
      this.popDiagnoseButton.MenuItems.Add(this.miMeasureRestBtn);

    }
    /// <summary>
    /// Maps a device to the index used by the diagnostic matrix and the measure dialog. In the live
    /// grid that is its position in the global diagnostic device list; in a selected view it is its
    /// position in that view's poDevices. A device not in the list gives whatever the lookup
    /// returns for a miss, and mShowGraph treats a negative result as "stop".
    /// </summary>
    private int miGetDeviceIndex(Device oDev)
    {
      if (ddcDiagram.poSelectedView == null)
        return CZWVGlobals.poDiagDevices.giIndexOf(oDev);
      else
        return ddcDiagram.poSelectedView.poDevices.IndexOf(oDev);
    }
    /// <summary>
    /// Sends the row's device, taken from column 1 of the row that was under the pointer when the
    /// menu opened, to the device handler as a one-element rediscovery list, then repaints the
    /// diagram.
    /// </summary>
    private void miOnRediscoverRoutingData(object sender, System.EventArgs e)
    {
      CDiagDiagramUnit loUnit = ddcDiagram.paoDiagDiagramUnits[fiPopUpRow][1];
      if (loUnit == null)
        return;
      ArrayList loList = new ArrayList();
      loList.Add(loUnit.poDevice1);
      CZWVGlobals.poDeviceHandler.gRediscoveryList(loList);
      ddcDiagram.Refresh();
    }

    /// <summary>
    /// Forced, popup-cell, direct-only measurement of one link.
    /// </summary>
    private void miOnCheckRoutingData(object sender, System.EventArgs e)
    {
      mDoMeasureItem(true, true, true);
    }

    /// <summary>
    /// Scans every column of the given row and collects the matrix index of each unit's second
    /// device whose pbNeighboursOrigin flag is set. For example, if only columns 2 and 5 are
    /// flagged, the list holds the indices of those two column devices. The values are boxed ints,
    /// unboxed by the caller.
    /// </summary>
    private ArrayList moGetRoutedDevices(int iRow)
    {
      ArrayList loRoutedDevices = new ArrayList();
      for (int i = 0; i < ddcDiagram.piColumnsCount; i++)
      {
        CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[iRow][i];
        if (loDiagUnit.pbNeighboursOrigin)
          loRoutedDevices.Add(miGetDeviceIndex(loDiagUnit.poDevice2));
      }
      return loRoutedDevices;
    }
    /// <summary>
    /// Row measurement from the popup row with forcing and the entry-points flag both on.
    /// </summary>
    private void miOnMeasureEntryPointDevice(object sender, System.EventArgs e)
    {
      mDoMeasureRow(true, true, true);
      ddcDiagram.Invalidate();
    }
    /// <summary>
    /// Measures from the popup row's device to each device that moveGetRoutedDevices flags in that
    /// row. In the gPassData call, the positions that mDoMeasureItem fills with bForceMeasure and
    /// bOnlyDirect are both true here.
    /// </summary>
    private void miOnCheckRoutingDataRow(object sender, System.EventArgs e)
    {
      if (fbMeasuring)
        return;
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun))
        return;
      if (!mbCheckConnected())
        return;
      fbMeasuring = true;
      try
      {
        // The row is captured in popDiagDiagram_Popup; a negative value means no device row was
        // under the pointer.
        int liRow = fiPopUpRow;
        if (liRow < 0)
          return;
        CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[liRow][0];
        if (loDiagUnit == null)
          return;
        int liSrc = -1;
        liSrc = miGetDeviceIndex(loDiagUnit.poDevice1);
        ArrayList loRoutedDevices = moGetRoutedDevices(liRow);
        // Copies the boxed list into the int array that gPassData expects; an empty list gives a
        // zero-length destination array.
        int[] paiDest = new int[loRoutedDevices.Count];
        for (int i = 0; i < loRoutedDevices.Count; i++)
          paiDest[i] = (int)loRoutedDevices[i];
        using (frmZWVMeasureProgress dlg = new frmZWVMeasureProgress())
        {
          dlg.gPassData(new int[1] { liSrc },
            paiDest,
            ddcDiagram, true, false, false, true, false);
          dlg.gbShowDialog();
        }
      }
      finally
      {
        fbMeasuring = false;
      }
    }
    /// <summary>
    /// Forced measuring of the whole grid with the DC flag on. In mDoMeasureAll that flag skips the
    /// device-count warning and still clears the matrix first.
    /// </summary>
    private void miOnMeasureDCPoints(object sender, System.EventArgs e)
    {
      mDoMeasureAll(true, true);
      ddcDiagram.Invalidate();
    }
    /// <summary>
    /// Returns to the live grid before clearing, so the control no longer shows a view while that
    /// view is cleared. Then every stored view is cleared, the list is emptied and the control's
    /// own data is reset.
    /// </summary>
    public void gClearViews()
    {
      mSelectView(null);
      foreach (CDiagnosticView loView in CZWaveCommonHandler.poViewList)
        loView.gClear();
      CZWaveCommonHandler.poViewList.Clear();
      ddcDiagram.gClear();
    }
    public void gInvalidate()
    {
      ddcDiagram.gChangeOptions();
    }
    /// <summary>
    /// Only the live grid is rebuilt. A selected view keeps its own device list, so device changes
    /// do not rebuild it.
    /// </summary>
    public void gDevicesChanged()
    {
      if (poSelectedView == null)
        ddcDiagram.gInitView();
    }
    /// <summary>
    /// Null means the live grid; mSelectView is the only method in this form that sets a non-null
    /// view.
    /// </summary>
    public Devices.Diagnostic.CDiagnosticView poSelectedView
    {
      get { return ddcDiagram.poSelectedView; }
    }
    /// <summary>
    /// Order matters here. ddcDiagram must exist before SelectedIndex = 0, because that raises
    /// cmbViewMode_SelectedIndexChanged, which writes to the control. The menu items must exist
    /// before mLocalize can run, so registration comes last.
    /// </summary>
    private void mInitializeContainer()
    {
      this.ddcDiagram = new Devices.Diagnostic.DiagnosticDiagramControl(CZWVGlobals.poInstance.poDiagnosticOptions, CApplication.poApp.poLinkControler, CZWVGlobals.poDeviceHandler);
      this.ddcDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ddcDiagram.BackColor = System.Drawing.Color.White;
      this.ddcDiagram.DoubleClick += new System.EventHandler(ddcDiagram_DoubleClick);
      this.cmbViewMode.SelectedIndex = 0;
      this.pnlDiagnosticDiagram.Controls.Add(ddcDiagram);
      mSelectView(null);
      mBuildMenu();

      Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
    }
    /// <summary>
    /// Saves the current grid as a new named view. It stops, returning false, when insert access is
    /// denied, the project has no devices of this system, or the diagram has no column devices. It
    /// returns true when the name dialog is cancelled too.
    /// </summary>
    private bool mbMakeSnapshot()
    {
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseInsert))
        return false;
      if (CApplication.poApp.goDevices(CZWVGlobals.poDeviceHandler.psSystem).Count == 0)
      {
        Messages.MsgWarning(fsMsgNoDevicesInProject);
        return false;
      }
      if (ddcDiagram.poColumnDevices.Count == 0)
      {
        Messages.MsgWarning(CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_DiagramNoColums"));
        return false;
      }
      using (frmZWVEditDiagnosticView frm = new frmZWVEditDiagnosticView(CZWaveCommonHandler.poViewList, null))
      {
        if (frm.gbShowDialog())
        {
          // The snapshot takes name and comment from the dialog and the current time.
          // gDiagnosticChanged(false) runs before the view is added to the list, and then the
          // project is marked changed.
          CDiagnosticView loDiagView = new CDiagnosticView(CZWVGlobals.poDeviceHandler.psSystem);
          loDiagView.gMakeSnapshot(frm.edtViewName.Text, frm.edtComment.Text, DateTime.Now, CZWVGlobals.poDeviceHandler);
          CZWVGlobals.poDeviceHandler.gDiagnosticChanged(false);
          CZWaveCommonHandler.poViewList.Add(loDiagView);
          CApplication.poApp.gProjectChanged();
        }
      }
      return true;
    }
    /// <summary>
    /// Shows the given view, or the live grid when null, and sets the buttons to match. Open is
    /// always enabled, Save and Diagnose only for the live grid, and Delete only for a view.
    /// cmbViewMode_SelectedIndexChanged also writes btnDiagnose.Enabled, so the later of the two
    /// calls wins.
    /// </summary>
    private void mSelectView(CDiagnosticView oView)
    {
      ddcDiagram.poSelectedView = oView;
      ddcDiagram.gInitView();
      ddcDiagram.Invalidate();
      btnOpen.Enabled = true;
      btnSave.Enabled = (oView == null);
      btnDeleteView.Enabled = !(oView == null);
      btnDiagnose.Enabled = oView == null;
    }
    /// <summary>
    /// Needs delete access and a yes answer. The display is switched back to the live grid before
    /// the view is cleared and removed.
    /// </summary>
    private void mDeleteView(CDiagnosticView oView)
    {
      if (oView == null)
        return;
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseDelete))
        return;
      if (Messages.MsgYN(string.Format(fsMsgDeleteView, oView.psName)))
      {
        mSelectView(null);
        oView.gClear();
        CZWaveCommonHandler.poViewList.Remove(oView);
        CApplication.poApp.gProjectChanged();
      }
    }
    private void mSaveView(CDiagnosticView oView, XmlNode oRootNode)
    {
      oView.gSaveToXml(oRootNode);
    }
    /// <summary>
    /// Each view writes its own nodes into the same parent node, in list order; loading reads them
    /// back in that document order.
    /// </summary>
    private void mSaveViewsToProject(XmlNode oNode)
    {
      foreach (CDiagnosticView loView in CZWaveCommonHandler.poViewList)
        mSaveView(loView, oNode);
    }
    public void gSaveToProjectXml(XmlNode oNode)
    {
      mSaveViewsToProject(oNode);
    }
    /// <summary>
    /// Only child nodes named "view" are read. A view node whose name attribute is missing or empty
    /// ends the whole method, so no later node is loaded and mSelectView(null) does not run.
    /// </summary>
    private void mLoadViewsFromProject(XmlNode oNode)
    {
      foreach (XmlNode loNode in oNode.ChildNodes)
      {
        if (loNode.Name != "view")
          continue;
        string lsName = Quabemex.Lib.gsXmlAttr(loNode, "name");
        if (lsName == null || lsName == "")
          return;
        // Each loaded view is built for the device handler's current system and appended to the
        // shared list.
        CDiagnosticView oView = new CDiagnosticView(CZWVGlobals.poDeviceHandler.psSystem);
        oView.gLoadFromXml(loNode);
        CZWaveCommonHandler.poViewList.Add(oView);
      }
      mSelectView(null);
    }
    /// <summary>
    /// The version argument is accepted but not passed on; loading is the same for every project
    /// version.
    /// </summary>
    public void gLoadFromProjectXml(XmlNode oNode, Version oVersion)
    {
      mLoadViewsFromProject(oNode);
    }
    public Panel pnlContainer;
    private Panel pnlDiagnosticDiagram;
    public ContextMenu popDiagDiagram;
    private Panel pnlDiagnosticViews;
    private Button btnDeleteView;
    private Button btnDiagnose;
    private ContextMenu popDiagnoseButton;
    private ComboBox cmbViewMode;
    private Button btnSave;
    private Button btnOpen;
    private Button btnEmpty;

    private Quabemex.Components.IconMenuItem miDeviceProperties;
    private Quabemex.Components.IconMenuItem miMeasureSelectedCell;
    private Quabemex.Components.IconMenuItem miMeasureSelectedRow;
    private Quabemex.Components.IconMenuItem miMeasureAll;
    private Quabemex.Components.IconMenuItem miMeasureMissing;
    private Quabemex.Components.IconMenuItem miMeasureAllBtn;
    private Quabemex.Components.IconMenuItem miMeasureRestBtn;
    private Quabemex.Components.IconMenuItem miShowGraph;

    private Quabemex.Components.IconMenuItem miMeasureSeparator;

    private Quabemex.Components.IconMenuItem miCheckRoutingSeparator;
    private Quabemex.Components.IconMenuItem miRediscoverSeparator;

    private Quabemex.Components.IconMenuItem miRediscoverRoutingSelected;
    private Quabemex.Components.IconMenuItem miCheckRoutingDataAll;
    private Quabemex.Components.IconMenuItem miCheckRoutingDataSelected;
    private Quabemex.Components.IconMenuItem miMeasureEntryPointsAll;
    private Quabemex.Components.IconMenuItem miMeasureEntryPointsSelected;
    /// <summary>
    /// Row and column under the pointer, captured when popDiagDiagram opens or device properties
    /// run. The popup handlers read these instead of the live mouse position, which can change once
    /// the menu is open.
    /// </summary>
    private int fiPopUpRow;
    private int fiPopUpCol;


    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Sets every localized text on the menus, buttons, messages and view-mode list, then passes
    /// the localizer to the diagram control. The button-menu items copy the text of their
    /// context-menu twins rather than look it up again.
    /// </summary>
    private void mLocalize()
    {
      CLocalizerEx loLoc = CZWVGlobals.poDeviceHandler.poLocalizerEx;

      this.miDeviceProperties.Text = loLoc.gsGetTextValue("lngMsg_Diag_popDeviceInfo");
      this.miMeasureSelectedCell.Text = loLoc.gsGetTextValue("lngMsg_Diag_popMeasureSelectedCell");
      this.miMeasureSelectedRow.Text = loLoc.gsGetTextValue("lngMsg_Diag_popMeasureSelectedRow");
      this.miMeasureAll.Text = loLoc.gsGetTextValue("lngMsg_Diag_popMeasureAllLinks");
      this.miMeasureAllBtn.Text = this.miMeasureAll.Text;
      this.miShowGraph.Text = loLoc.gsGetTextValue("lngMsg_Diag_popShowGraph");
      this.miMeasureMissing.Text = loLoc.gsGetTextValue("lngMsg_Diag_popMeasureMissing");
      this.miMeasureRestBtn.Text = this.miMeasureMissing.Text;
      this.miRediscoverRoutingSelected.Text = loLoc.gsGetTextValue("lngMsg_DiagnosticRediscoverSelected");
      this.miCheckRoutingDataAll.Text = loLoc.gsGetTextValue("lngMsg_DiagnosticCheckRoutingAll");
      this.miCheckRoutingDataSelected.Text = loLoc.gsGetTextValue("lngMsg_DiagnosticCheckRoutingSelected");
      this.miMeasureEntryPointsAll.Text = loLoc.gsGetTextValue("lngMsg_DiagnosticMeasureEntryAll");
      this.miMeasureEntryPointsSelected.Text = loLoc.gsGetTextValue("lngMsg_DiagnosticMeasureEntrySelected");

      btnOpen.Text = loLoc.gsGetTextValue("lngMsg_Diag_btnOpen");
      btnSave.Text = loLoc.gsGetTextValue("lngMsg_Diag_btnSnapshot");
      btnDeleteView.Text = loLoc.gsGetTextValue("lngMsg_Diag_btnDelete");
      btnDiagnose.Text = loLoc.gsGetTextValue("lngMsg_Diag_btnDiagnose");
      btnEmpty.Text = loLoc.gsGetTextValue("lngMsg_Empty");
      fsMsgDeleteView = Localizer.gsText(1000, 155); // Do you really want to delete [{0}] view?
      fsMsgNoDevicesInProject = Localizer.gsText(1000, 156); // There are no devices in current project.
      fsCountWarning = Localizer.gsText(1000, 171); // "The count of diagnostic devices exceed {0} devices. The diagnostic process may take a long time. Continue?"
      fsMsgNotConnected = Localizer.gsText(1000, 209);
      fsMsgMeasuredItems = Localizer.gsText(1000, 213);

      // Items are replaced by index, so the order set in InitializeComponent (0 = link quality, 1
      // = routing table) must match cmbViewMode_SelectedIndexChanged, which treats index 1 as
      // routing mode.
      this.cmbViewMode.Items[0] = loLoc.gsGetTextValue("lngMsg_DiagViewLink");//"Link Quality";
      this.cmbViewMode.Items[1] = loLoc.gsGetTextValue("lngMsg_DiagViewRouting");//"Routing table";


      ddcDiagram.gLocalize(loLoc);
    }

    /// <summary>
    /// Measures, or shows the graph for, the single cell under the pointer or the cell captured at
    /// popup time. It measures when forced, when only direct links are wanted, or when the matrix
    /// item is missing, has no paths or is not measured. Otherwise it opens the route graph. The
    /// connection check happens only on the measuring branch.
    /// </summary>
    private void mDoMeasureItem(bool bForceMeasure, bool bFromPopUp, bool bOnlyDirect)
    {
      if (fbMeasuring)
        return;
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun))
        return;
      fbMeasuring = true;
      try
      {
        int liRow = ddcDiagram.piMouseOverRow;
        int liCol = ddcDiagram.piMouseOverCol;
        if (bFromPopUp)
        {
          liRow = fiPopUpRow;
          liCol = fiPopUpCol;
        }
        // Only the row is checked for a negative value; the column is used as it stands.
        if (liRow < 0)
          return;
        CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[liRow][liCol];
        if (loDiagUnit == null) // nothing to measure
          return;

        // A DC-powered target without diagnostic support gets a warning. A DC target that is not a
        // listening slave is skipped below without a message.
        if (loDiagUnit.poDevice2.pbDiagnostic == false && loDiagUnit.poDevice2.pePowerSource == PowerType.ptDC)
        {
          Messages.MsgWarning(CZWVGlobals.poDeviceHandler.poLocalizerEx.gsGetTextValue("lngMsg_DiagnosticNotSupportDiagnostic"));
          return;
        }

        int liSrc = -1;
        int liDest = -1;
        liSrc = miGetDeviceIndex(loDiagUnit.poDevice1);
        liDest = miGetDeviceIndex(loDiagUnit.poDevice2);

        Device loDev = loDiagUnit.poDevice2;
        if (loDev.pePowerSource == PowerType.ptDC && !CDiagDiagramUnit.gbIsSlaveListen(loDev))
          return;


        // A cell whose two devices map to the same index is the diagonal, and there is nothing to
        // measure there.
        if (liDest == liSrc)
          return;

        DiagMatrixItem loItem = DiagnosticData.poDiagMatrix.goGetItem(liSrc, liDest);
        if (bForceMeasure || bOnlyDirect || loItem == null || loItem.poPaths == null || loItem.pbMeasured == false)
        {
          if (!mbCheckConnected())
            return;
          using (frmZWVMeasureProgress dlg = new frmZWVMeasureProgress())
          {
            dlg.gPassData(new int[1] { liSrc },
              new int[1] { liDest },
              ddcDiagram, bForceMeasure, false, false, bOnlyDirect, false);
            dlg.gbShowDialog();
          }
        }
        else
          mShowGraph();
      }
      finally
      {
        fbMeasuring = false;
      }
    }
    private bool mbCheckConnected()
    {
      if (!CZWVGlobals.poDeviceHandler.pbConnected)
      {
        Messages.MsgWarning(fsMsgNotConnected);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Measures from one row's device to every qualifying diagram device, not just the devices in
    /// that row, since mGetDiagramRowDevices ignores the row. The source is taken from column 0 of
    /// the row.
    /// </summary>
    private void mDoMeasureRow(bool bForceMeasure, bool bFromPopUp, bool bOnlyEntryPoints)
    {
      if (fbMeasuring)
        return;
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun))
        return;
      if (!mbCheckConnected())
        return;
      fbMeasuring = true;
      try
      {
        int liRow = ddcDiagram.piMouseOverRow;
        if (bFromPopUp)
          liRow = fiPopUpRow;
        if (liRow < 0)
          return;
        CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[liRow][0];
        if (loDiagUnit == null)
          return;
        int liSrc = -1;
        liSrc = miGetDeviceIndex(loDiagUnit.poDevice1);
        int[] paiDest;
        mGetDiagramRowDevices(out paiDest);
        using (frmZWVMeasureProgress dlg = new frmZWVMeasureProgress())
        {
          dlg.gPassData(new int[1] { liSrc },
            paiDest,
            ddcDiagram, bForceMeasure, false, bOnlyEntryPoints, false, false);
          dlg.gbShowDialog();
        }
      }
      finally
      {
        fbMeasuring = false;
      }
    }
    /// <summary>
    /// Keeps a device if it supports diagnostics or is AC-powered, and drops it if both tests fail.
    /// For example, a non-diagnostic DC device is dropped, a non-diagnostic AC device is kept, and
    /// a diagnostic DC device is kept. Each kept device is then mapped to its matrix index in the
    /// order of ddcDiagram.poDevices.
    /// </summary>
    private void mGetDiagramDevices(out int[] aiDevices)
    {
      ArrayList loDestDevices = new ArrayList();
      foreach (Device loDev in ddcDiagram.poDevices)
      {
        if (loDev.pbDiagnostic == false && loDev.pePowerSource != PowerType.ptAC)
          continue;
        loDestDevices.Add(loDev);
      }
      int liIndex = 0;
      aiDevices = new int[loDestDevices.Count];
      foreach (Device loDev in loDestDevices)
      {
        aiDevices[liIndex] = miGetDeviceIndex(loDev);
        liIndex++;
      }
    }
    private void mGetDiagramRowDevices(out int[] aiDevices)
    {
      mGetDiagramDevices(out aiDevices);
    }

    /// <summary>
    /// if there is already measured anything to do
    /// </summary>
    /// <returns></returns>
    private bool mbIsSomethingMeasured()
    {
      bool lbFound = false;
      int liDimension = DiagnosticData.poDiagMatrix.piDimension;
      for (int i = 0; i < liDimension; i++)
      {
        for (int j = 0; j < liDimension; j++)
        {
          DiagMatrixItem loItem = DiagnosticData.poDiagMatrix.goGetItem(i, j);
          if (loItem == null)
            continue;
          if (loItem.pbMeasuredSignal == false)
            continue;
          lbFound = true;
          break;
        }
        if (lbFound)
          break;
      }
      return lbFound;
    }
    private void mGetDiagramColDevices(out int[] aiDevices)
    {
      mGetDiagramDevices(out aiDevices);
    }
    /// <summary>
    /// Measures every qualifying device against every other. Row and column arrays come from the
    /// same device filter, so with 12 devices the product checked against piWarningCount is 144.
    /// Forced runs ask first if any signal is already measured. Forced and DC-only runs clear the
    /// matrix and reload links; a rest run (false, false) keeps existing results so only missing
    /// items remain.
    /// </summary>
    private void mDoMeasureAll(bool bForceNewMeasuring, bool bOnlyDC)
    {
      if (fbMeasuring)
        return;
      if (!CApplication.poApp.gbActionAccess(EnumActionAccess.aacDiagnoseRun))
        return;
      if (!mbCheckConnected())
        return;
      if (bForceNewMeasuring && mbIsSomethingMeasured() && Messages.MsgYN(fsMsgMeasuredItems) == false)
        return;
      fbMeasuring = true;
      try
      {
        int[] paiCol;
        int[] paiRows;
        mGetDiagramRowDevices(out paiRows);
        mGetDiagramColDevices(out paiCol);

        if (!bOnlyDC && paiRows.Length * paiCol.Length > DiagnosticData.poDiagMatrix.piWarningCount)
          if (Messages.MsgYN(string.Format(fsCountWarning, DiagnosticData.poDiagMatrix.piWarningCount)) == false)
            return;
        if (bForceNewMeasuring || bOnlyDC)
        {
          DiagnosticData.poDiagMatrix.gClear();
          DiagnosticData.gUpdateLinks(CApplication.poApp.poLinkControler.poList);
        }
        using (frmZWVMeasureProgress dlg = new frmZWVMeasureProgress())
        {
          // Columns go in the source position and rows in the destination position. The force flag
          // fills both of the next two arguments, and the DC flag goes in the position
          // mDoMeasureRow uses for its entry-points flag.
          dlg.gPassData(paiCol, paiRows, ddcDiagram, bForceNewMeasuring, bForceNewMeasuring, bOnlyDC, false, false);
          dlg.gbShowDialog();
        }
      }
      finally
      {
        fbMeasuring = false;
      }
    }

    private void mDoMeasureRest()
    {
      mDoMeasureAll(false, false);
    }
    /// <summary>
    /// Opens the route dialog for the cell under the pointer. The live grid needs either stored
    /// paths or a connection. A view needs a measured cell or a non-zero routing quality. When the
    /// cell has no paths, routes are computed from a Router matrix built for the selected view and
    /// cached on the matrix item, so a second call reuses them.
    /// </summary>
    private void mShowGraph()
    {
      int liRow = ddcDiagram.piMouseOverRow;
      int liCol = ddcDiagram.piMouseOverCol;
      if (liRow < 0 || liCol < 0)
        return;

      bool lbLiveGrid = ddcDiagram.poSelectedView == null;

      CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[liRow][liCol];
      if (loDiagUnit == null)
        return;
      if (lbLiveGrid)
      {
        if (loDiagUnit.poPaths == null && !CZWVGlobals.poDeviceHandler.pbConnected)
          return;
      }
      else if (!loDiagUnit.pbMeasured && loDiagUnit.pdQualityRouting == 0.0)
        return;

      int liSrc = miGetDeviceIndex(loDiagUnit.poDevice1);
      int liDest = miGetDeviceIndex(loDiagUnit.poDevice2);
      if (liSrc < 0 || liDest < 0)
        return;

      DiagPaths oPaths = loDiagUnit.poPaths;
      if (loDiagUnit.poPaths == null)
      {
        Router loRouter = new Router();
        loRouter.gBuildMatrix(ddcDiagram.poSelectedView);
        DiagMatrixItem loItem = loDiagUnit.goGetItem(liSrc, liDest);
        if (loItem == null)
          return;
        if (loItem.poPaths == null)
        {
          loItem.poPaths = new DiagPaths();
          // Route search is capped by piLimitMaxCalcRoutes; the result fills the new DiagPaths in
          // place.
          loRouter.gbRoute(liSrc, liDest, loItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
        }
        oPaths = loItem.poPaths;
      }
      using (frmDiagnosticDlg dlg = new frmDiagnosticDlg())
      {
        dlg.gPassData(oPaths, liSrc, liDest, ddcDiagram);
        dlg.gbShowDialog();
      }
    }
    public void gAddRight()
    {
    }
    /// <summary>
    /// Forced, popup-cell measurement that is not limited to direct links.
    /// </summary>
    private void miOnMeasureItem(object sender, System.EventArgs e)
    {
      mDoMeasureItem(true, true, false);
    }
    /// <summary>
    /// Captures the pointer cell the same way the popup does and always edits the row's own device
    /// from column 0, whatever column was clicked.
    /// </summary>
    private void miOnDeviceProperties(object sender, System.EventArgs e)
    {
      if (fbMeasuring)
        return;
      fiPopUpRow = ddcDiagram.piMouseOverRow;
      fiPopUpCol = ddcDiagram.piMouseOverCol;
      int liRow = fiPopUpRow;
      int liCol = fiPopUpCol;
      if (liRow < 0)
        return;
      CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[liRow][0];
      if (loDiagUnit == null)
        return;
      loDiagUnit.poDevice1.gbEdit(new CDeviceEditorCfg(true, false));
    }

    private void miOnMeasureRow(object sender, System.EventArgs e)
    {
      mDoMeasureRow(true, true, false);
    }
    private void miOnMeasureAll(object sender, System.EventArgs e)
    {
      mDoMeasureAll(true, false);
    }
    private void miOnMeasureRest(object sender, System.EventArgs e)
    {
      mDoMeasureAll(false, false);
    }
    private void miOnShowGraph(object sender, System.EventArgs e)
    {
      mShowGraph();
    }
    private void miOnPrintGraph(object sender, System.EventArgs e)
    {
      ddcDiagram.gPrint(CApplication.poApp.psProjectName);
    }
    private void mPassData(CDiagnosticView oView)
    {
      ddcDiagram.poSelectedView = null;
      ddcDiagram.gInitView();
    }
    /// <summary>
    /// In routing-table mode a double-click edits the row device. In link mode it opens the graph
    /// only for a real cell whose two devices differ, so header positions (column -1) and the
    /// diagonal do nothing.
    /// </summary>
    public void ddcDiagram_DoubleClick(object sender, System.EventArgs e)
    {
      if (ddcDiagram.pbRoutingTableMode)
        miOnDeviceProperties(sender, e);
      else
      {
        if (ddcDiagram.piMouseOverCol == -1)
          return;
        if (ddcDiagram.piMouseOverRow > -1 && ddcDiagram.piMouseOverCol > -1)
          if (ddcDiagram.paoDiagDiagramUnits[ddcDiagram.piMouseOverRow][ddcDiagram.piMouseOverCol].poDevice1 != ddcDiagram.paoDiagDiagramUnits[ddcDiagram.piMouseOverRow][ddcDiagram.piMouseOverCol].poDevice2)
            mShowGraph();
      }
    }
    public void frmDetailDiagnostic_Closed(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// Runs just before the diagram menu opens. Link-mode and routing-mode items are swapped by
    /// visibility, then enabled according to the pointer cell and whether the grid is live. An
    /// empty grid disables everything and returns before any unit is indexed.
    /// </summary>
    private void popDiagDiagram_Popup(object sender, System.EventArgs e)
    {
      bool lbLiveGrid = ddcDiagram.poSelectedView == null;

      miShowGraph.Visible = !ddcDiagram.pbRoutingTableMode;
      miShowGraph.DefaultItem = !ddcDiagram.pbRoutingTableMode;
      miDeviceProperties.DefaultItem = ddcDiagram.pbRoutingTableMode;

      miMeasureSelectedCell.Visible = !ddcDiagram.pbRoutingTableMode;
      miMeasureAll.Visible = !ddcDiagram.pbRoutingTableMode;
      miMeasureMissing.Visible = !ddcDiagram.pbRoutingTableMode;
      miMeasureSelectedRow.Visible = !ddcDiagram.pbRoutingTableMode;
      miMeasureSeparator.Visible = !ddcDiagram.pbRoutingTableMode;

      miCheckRoutingDataAll.Visible = ddcDiagram.pbRoutingTableMode;
      miCheckRoutingDataSelected.Visible = ddcDiagram.pbRoutingTableMode;
      miCheckRoutingSeparator.Visible = ddcDiagram.pbRoutingTableMode;
      miRediscoverSeparator.Visible = ddcDiagram.pbRoutingTableMode;
      miRediscoverRoutingSelected.Visible = ddcDiagram.pbRoutingTableMode;

      if (ddcDiagram.piColumnsCount == 0 ||
          ddcDiagram.piRowsCount == 0 ||
          ddcDiagram.poDevices.Count == 0)
      {
        miMeasureSelectedCell.Enabled = false;
        miMeasureSelectedRow.Enabled = false;
        miMeasureAll.Enabled = false;
        miShowGraph.Enabled = false;
        miMeasureMissing.Enabled = false;
        miDeviceProperties.Enabled = false;
        miCheckRoutingDataAll.Enabled = false;
        miCheckRoutingDataSelected.Enabled = false;
        miMeasureEntryPointsAll.Enabled = false;
        miRediscoverRoutingSelected.Enabled = false;
        miMeasureEntryPointsSelected.Enabled = false;
        return;
      }

      fiPopUpRow = ddcDiagram.piMouseOverRow;
      fiPopUpCol = ddcDiagram.piMouseOverCol;
      miDeviceProperties.Enabled = fiPopUpRow >= 0;

      // A row or column of -2 from the control disables all row-specific items. Otherwise a column
      // of -1 still has a valid row, and the row's first unit stands for its source device.
      if (fiPopUpRow == -2 || fiPopUpCol == -2)
      {
        miMeasureSelectedRow.Enabled = false;
        miCheckRoutingDataSelected.Enabled = false;
        miCheckRoutingDataAll.Enabled = false;
        miRediscoverRoutingSelected.Enabled = false;
        miMeasureEntryPointsSelected.Enabled = false;
      }
      else
      {
        miMeasureSelectedRow.Enabled = lbLiveGrid && fiPopUpCol == -1;
        CDiagDiagramUnit loUnit;
        if (fiPopUpCol == -1)
          loUnit = ddcDiagram.paoDiagDiagramUnits[fiPopUpRow][0];
        else
          loUnit = ddcDiagram.paoDiagDiagramUnits[fiPopUpRow][fiPopUpCol];
        // Rediscovery is offered for AC-powered or slave row devices. Selected entry-point
        // measuring is offered only for DC non-slave devices, so the two conditions do not overlap
        // on power source.
        miRediscoverRoutingSelected.Enabled = lbLiveGrid && (loUnit.poDevice1.pePowerSource == PowerType.ptAC || CDiagDiagramUnit.gbIsSlave(loUnit.poDevice1));
        miMeasureEntryPointsSelected.Enabled = lbLiveGrid && (loUnit.poDevice1.pePowerSource == PowerType.ptDC && !CDiagDiagramUnit.gbIsSlave(loUnit.poDevice1));
      }

      // Without a concrete cell only grid-wide actions stay available. The routed-row check is
      // recomputed only when the column is -1, because only then is the row known to be valid.
      if (fiPopUpRow < 0 || fiPopUpCol < 0)
      {
        miMeasureSelectedCell.Enabled = false;
        miShowGraph.Enabled = false;
        miMeasureAll.Enabled = lbLiveGrid;
        miMeasureMissing.Enabled = lbLiveGrid;
        miCheckRoutingDataSelected.Enabled = false;
        miMeasureEntryPointsAll.Enabled = lbLiveGrid;
        if (fiPopUpCol == -1)
          miCheckRoutingDataAll.Enabled = lbLiveGrid && moGetRoutedDevices(fiPopUpRow).Count > 0;
      }
      else
      {
        CDiagDiagramUnit loDiagUnit = ddcDiagram.paoDiagDiagramUnits[fiPopUpRow][fiPopUpCol];
        int liRow = loDiagUnit.piDiagRowPosition;
        int liCol = loDiagUnit.piDiagColPosition;
        // Diagram positions are used rather than grid indices; a unit whose row and column
        // positions are equal is a diagonal cell and cannot be measured or graphed.
        miMeasureSelectedCell.Enabled = liCol == liRow ? false : lbLiveGrid;
        miMeasureSelectedRow.Enabled = lbLiveGrid;
        miCheckRoutingDataAll.Enabled = lbLiveGrid && (moGetRoutedDevices(fiPopUpRow).Count > 0 || CDiagDiagramUnit.gbIsSlave(loDiagUnit.poDevice1));
        miMeasureAll.Enabled = lbLiveGrid;
        miMeasureMissing.Enabled = lbLiveGrid;
        miCheckRoutingDataSelected.Enabled = liCol != liRow && lbLiveGrid != false && (loDiagUnit.pbNeighboursOrigin || CDiagDiagramUnit.gbIsSlave(loDiagUnit.poDevice1));
        miMeasureEntryPointsAll.Enabled = lbLiveGrid;
        miShowGraph.Enabled = loDiagUnit != null && !ddcDiagram.pbRoutingTableMode && !(liCol == liRow);
      }
    }
    public void gResetLayout()
    {
    }
    private void btnDeleteView_Click(object sender, System.EventArgs e)
    {
      if (ddcDiagram.poSelectedView != null)
        mDeleteView(ddcDiagram.poSelectedView);
    }
    /// <summary>
    /// Measures each item's text with the menu font and returns the widest width plus the item
    /// padding and 16 pixels. For example, a widest text of 84.7 pixels gives 84 + padding + 16,
    /// because the cast truncates.
    /// </summary>
    int miGetDiagnoseMenuWidth(ContextMenu oMenu)
    {
      float lfWidest = 0;
      Font loFont = new Font(IconMenuItem.csFontName, IconMenuItem.ciFontSize, FontStyle.Regular);
      Graphics g = CreateGraphics();
      foreach (MenuItem loMI in oMenu.MenuItems)
      {
        float f = g.MeasureString(loMI.Text, loFont).Width;
        if (f > lfWidest)
          lfWidest = f;
      }
      g.Dispose();

      return (int)lfWidest + IconMenuItem.ciItemPadding + 16;
    }
    /// <summary>
    /// Right-aligns the menu under the button inside the button bar. The button keeps its default
    /// 75x23 size, so with a menu width of 120 the point is (744 + 75 - 120, 6 + 23) = (699, 29).
    /// </summary>
    private void btnDiagnose_Click(object sender, System.EventArgs e)
    {
      int liW = miGetDiagnoseMenuWidth(popDiagnoseButton);
      Point oP = new Point(btnDiagnose.Location.X + btnDiagnose.Width - liW,
        btnDiagnose.Location.Y + btnDiagnose.Size.Height);
      popDiagnoseButton.Show(pnlDiagnosticViews, oP);
    }

    /// <summary>
    /// Both items need a non-empty live grid in link mode; a selected view or routing mode disables
    /// them.
    /// </summary>
    private void popDiagnoseButton_Popup(object sender, EventArgs e)
    {
      bool lbEnabled = !(ddcDiagram.piColumnsCount == 0 || ddcDiagram.piRowsCount == 0 || poSelectedView != null);
      miMeasureAllBtn.Enabled = lbEnabled && !ddcDiagram.pbRoutingTableMode;
      miMeasureRestBtn.Enabled = lbEnabled && !ddcDiagram.pbRoutingTableMode;
    }

    /// <summary>
    /// Index 1 switches the control to routing-table mode, where the Diagnose button is disabled.
    /// This overrides the value mSelectView gave it.
    /// </summary>
    private void cmbViewMode_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      ddcDiagram.pbRoutingTableMode = cmbViewMode.SelectedIndex == 1;
      ddcDiagram.Invalidate();
      btnDiagnose.Enabled = !ddcDiagram.pbRoutingTableMode;
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
      mbMakeSnapshot();
    }

    /// <summary>
    /// The select dialog gets the shared view list and the current view. Only a confirmed choice
    /// changes the display, and a null choice returns to the live grid.
    /// </summary>
    private void btnOpen_Click(object sender, EventArgs e)
    {
      using (frmSelectDiagnosticView frm = new frmSelectDiagnosticView(CZWaveCommonHandler.poViewList, ddcDiagram.poSelectedView))
      {
        if (frm.gbShowDialog())
          mSelectView(frm.poSelectedView);
      }
    }

    /// <summary>
    /// Starts a fresh live grid. It asks first if any signal is measured, then clears the matrix,
    /// reloads links, refreshes the routing table from the devices and recalculates. The matrix is
    /// cleared before links are reloaded so that the links go into an empty matrix.
    /// </summary>
    private void btnEmpty_Click(object sender, EventArgs e)
    {
      if (mbIsSomethingMeasured())
        if (Messages.MsgYN(fsMsgMeasuredItems) == false)
          return;
      mSelectView(null);
      DiagnosticData.poDiagMatrix.gClear();
      DiagnosticData.gUpdateLinks(CApplication.poApp.poLinkControler.poList);
      CZWVGlobals.poDeviceHandler.gUpdateDiagRoutingTable(false); // zober si diag tabulku od uzlov
      DiagnosticData.poDiagMatrix.gRecalculate(false, false, false);
    }
  }
}
