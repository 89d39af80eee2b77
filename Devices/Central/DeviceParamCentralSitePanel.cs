/*
 * Panel for picking a site: choosing a mode in cmbMode fills cmbValue from the matching floor,
 * room, group or program list, and choosing a value shows its icon from the image list. The
 * constructor builds nothing; gCreateControls stores the images and creates the child controls.
 * The four lists have to be set before a mode is chosen.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Devices.Central {

  public class DeviceParamCentralSitePanel : GroupBox {
    public ComboBox cmbValue;
    public ComboBox cmbMode;
    public PictureBox imgGroup;
    public Label lblMode;
    public Label lblValue;

    private ArrayList foImages = null;

    public EventHandler eChanged;
    public ArrayList oFloors;
    public ArrayList oRooms;
    public ArrayList oGroups;
    public ArrayList oPrograms;

    /// <summary>
    /// Label texts shared by every panel; InitializeComponent reads them, so a change only affects
    /// panels built afterwards.
    /// </summary>
    private static string fsMode = "Mode";
    private static string fsValue = "Value";

    public DeviceParamCentralSitePanel() {
    }
    
    public static string psValue {
      get {
        return fsValue;
      }
      set {
        fsValue = value;
      }
    }
    public static string psMode {
      get {
        return fsMode;
      }
      set {
        fsMode = value;
      }
    }

    private void cmbModeChanged(object sender, EventArgs e) {
      cmbValue.Items.Clear();
      cmbValue.SelectedIndex = -1;
      if (cmbMode.SelectedIndex < 0)
        return;
      ParamItem item = (ParamItem)cmbMode.Items[cmbMode.SelectedIndex];
      gFillValuesByMode(item.iValue);
    }

    /// <summary>
    /// The icon is cleared too, since the previous value's image no longer applies.
    /// </summary>
    public void gFillValuesByMode(int iMode) {
      ArrayList oRefreshList = null;
      switch (iMode) {
        case DeviceParamCentralSite.ciModeRooms:
          oRefreshList = oRooms;
          break;
        case DeviceParamCentralSite.ciModeFloor:
          oRefreshList = oFloors;
          break;
        case DeviceParamCentralSite.ciModeGroups:
          oRefreshList = oGroups;
          break;
        case DeviceParamCentralSite.ciModePrograms:
          oRefreshList = oPrograms;
          break;
      }
      cmbValue.Items.Clear();
      imgGroup.Image = null;
      foreach (object item in oRefreshList)
        cmbValue.Items.Add(item);
    }

    /// <summary>
    /// Entries that are not ParamItem, or whose iIconIndex is -1, show no icon; any other index
    /// picks an image from the list given to gCreateControls.
    /// </summary>
    private void cmbValueChanged(object sender, EventArgs e) {
      imgGroup.Image = null;
      if (cmbValue.SelectedIndex == -1)
        return;
      if (cmbValue.Items[cmbValue.SelectedIndex] is ParamItem) {
        ParamItem item = (ParamItem)cmbValue.Items[cmbValue.SelectedIndex];
        if (item.iIconIndex == -1)
          return;
        imgGroup.Image = (Image)foImages[item.iIconIndex];
      }
    }

    private void InitializeComponent()
    {
      this.lblMode = new System.Windows.Forms.Label();
      this.lblValue = new System.Windows.Forms.Label();
      this.cmbMode = new System.Windows.Forms.ComboBox();
      this.cmbValue = new System.Windows.Forms.ComboBox();
      this.imgGroup = new System.Windows.Forms.PictureBox();
      this.SuspendLayout();
      // 
      // lblMode
      // 
      this.lblMode.Location = new System.Drawing.Point(4, 8);
      this.lblMode.Name = "lblMode";
      this.lblMode.Size = new System.Drawing.Size(180, 16);
      this.lblMode.TabIndex = 0;
      this.lblMode.Text = fsMode;
      // 
      // lblValue
      // 
      this.lblValue.Location = new System.Drawing.Point(4, 54);
      this.lblValue.Name = "lblValue";
      this.lblValue.Size = new System.Drawing.Size(180, 16);
      this.lblValue.TabIndex = 0;
      this.lblValue.Text = fsValue;
      // 
      // cmbMode
      // 
      this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbMode.Location = new System.Drawing.Point(4, 26);
      this.cmbMode.Name = "cmbMode";
      this.cmbMode.Size = new System.Drawing.Size(190, 21);
      this.cmbMode.TabIndex = 2;
      this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbModeChanged);
      // 
      // cmbValue
      // 
      this.cmbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbValue.Location = new System.Drawing.Point(4, 72);
      this.cmbValue.Name = "cmbValue";
      this.cmbValue.Size = new System.Drawing.Size(156, 21);
      this.cmbValue.TabIndex = 6;
      this.cmbValue.SelectedIndexChanged += new System.EventHandler(this.cmbValueChanged);
      // 
      // imgGroup
      // 
      this.imgGroup.Location = new System.Drawing.Point(164, 72);
      this.imgGroup.Name = "imgGroup";
      this.imgGroup.Size = new System.Drawing.Size(30, 20);
      this.imgGroup.TabIndex = 7;
      this.imgGroup.TabStop = false;
      // 
      // DeviceParamCentralSitePanel
      // 
      this.ClientSize = new System.Drawing.Size(292, 273);
      this.Controls.Add(this.lblValue);
      this.Controls.Add(this.lblMode);
      this.Controls.Add(this.cmbMode);
      this.Controls.Add(this.cmbValue);
      this.Controls.Add(this.imgGroup);
      this.Name = "DeviceParamCentralSitePanel";
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Stores the images read by cmbValueChanged, then builds and wires the child controls; until
    /// this runs, the control fields are null.
    /// </summary>
    public void gCreateControls(ArrayList oImages) {
      foImages = oImages;
      InitializeComponent();
    }
  }
}
