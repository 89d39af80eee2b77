/*
 * Builds and drives an editor group box for one central-key setting: a template picker, a function
 * (action group) picker, four key-event action combos, a mirrored extra set of four, and timer
 * base/value inputs. gCreateControls must run first. It creates the child controls, fills the
 * template and timer-base combos from the public lists, and selects the stored template. That
 * selection fires the template handler, which sizes the box, shows or hides the detail controls
 * and fills the action combos. A real template collapses the box to the template combo, while the
 * own entry expands it and unlocks the controls. goStoreParam later reads every control back into
 * the key item, and subclasses extend the behaviour through the empty virtual hooks.
 */
using System;
using System.Windows.Forms;

namespace Devices.Central
{
  public class DeviceParamCentralKeyPanelBase : GroupBox
  {
    /// <summary>
    /// Static captions copied onto the labels at the end of gCreateControls, replacing the designer
    /// texts, so changing them affects only panels created afterwards.
    /// </summary>
    public static string psLabelTimerBase = "Timer base",
                         psLabelSetting = "Settings",
                         psLabelKeyShortPressed = "Key short pressed",
                         psLabelKeyShortReleased = "Key short released",
                         psLabelKeyLongPressed = "Key long pressed",
                         psLabelKeyLongReleased = "Key long released",
                         psLabelValue = "Value",
                         psLabelValue2 = "Value 2",
                         psLabelTimerValue = "Timer value",
                         psLabelFunction = "Function";

    /// <summary>
    /// Collapsed height: only the templates combo has to fit, and its top of 28 plus height 21 ends
    /// at 49.
    /// </summary>
    public const int ciHeightBasic = 60;
    public const int ciHeightBase = 360;
    /// <summary>
    /// Expanded height returned by the base miGetExHeight; the timer panel ends at 328 + 56 = 384,
    /// inside 390.
    /// </summary>
    public const int ciHeightEx = 390;

    /// <summary>
    /// Raised with this panel as sender whenever a key-event or timer combo changes selection or a
    /// timer text box changes text.
    /// </summary>
    public System.EventHandler peChanged;
    /// <summary>
    /// Item being edited; its basic, extra and extended flags decide the layout. It must be set
    /// before the templates combo gets a selection, because the handlers read it.
    /// </summary>
    protected DeviceParamCentralKeyItem foKeyItem;
    /// <summary>
    /// Supplies the action-group filter for templates and functions, and the id of the template
    /// used as first defaults for the own entry.
    /// </summary>
    protected DeviceParamCentralKeyItem foDefaultKeyItem;
    protected DeviceParam foParam;

    /// <summary>
    /// Lookup lists that must be assigned before gCreateControls: action groups keyed by id (each
    /// holding its actions), timer bases, and templates keyed by id.
    /// </summary>
    public CKeyList oActionGroups,
                    oTimeBases,
                    oTemplates;

    public Label lblSettings,
                 lblKeyShortPressed,
                 lblKeyShortReleased,
                 lblKeyLongPressed,
                 lblKeyLongReleased;
    public ComboBox cmbKeyShortPressed,
                    cmbKeyShortReleased,
                    cmbKeyLongPressed,
                    cmbTemplates,
                    cmbKeyLongReleased;
    public Label lblExtraKeyLongReleased,
                 lblExtraKeyLongPressed,
                 lblExtraKeyShortReleased,
                 lblExtraKeyShortPressed;
    public ComboBox cmbExtraKeyLongReleased,
                    cmbExtraKeyLongPressed,
                    cmbExtraKeyShortReleased,
                    cmbExtraKeyShortPressed;

    public Label lblActionGroups;
    public ComboBox cmbActionGroups;

    public Label lblTimerValue;
    public TextBox edtTimerValue;
    public Label lblTimerBase;
    public ComboBox cmbTimer;

    public Label lblExtraTimerValue;
    public TextBox edtExtraTimerValue;
    public Label lblExtraTimerBase;
    public ComboBox cmbExtraTimer;

    public Panel pnlTimer;
    public Panel pnlTimerExtra;
    public Panel pnlValue;
    public Panel pnlValueExtra;


    /// <summary>
    /// Creates the child controls, lays them out and wires their events; it is called from
    /// gCreateControls, so every control field is null before that call.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmbTemplates = new System.Windows.Forms.ComboBox();
      this.lblSettings = new System.Windows.Forms.Label();
      this.lblActionGroups = new System.Windows.Forms.Label();
      this.lblKeyShortPressed = new System.Windows.Forms.Label();
      this.lblKeyShortReleased = new System.Windows.Forms.Label();
      this.lblKeyLongPressed = new System.Windows.Forms.Label();
      this.lblKeyLongReleased = new System.Windows.Forms.Label();
      this.cmbKeyShortPressed = new System.Windows.Forms.ComboBox();
      this.cmbKeyShortReleased = new System.Windows.Forms.ComboBox();
      this.cmbKeyLongPressed = new System.Windows.Forms.ComboBox();
      this.cmbKeyLongReleased = new System.Windows.Forms.ComboBox();
      this.cmbExtraKeyLongReleased = new System.Windows.Forms.ComboBox();
      this.cmbExtraKeyLongPressed = new System.Windows.Forms.ComboBox();
      this.cmbExtraKeyShortReleased = new System.Windows.Forms.ComboBox();
      this.cmbExtraKeyShortPressed = new System.Windows.Forms.ComboBox();
      this.lblExtraKeyLongReleased = new System.Windows.Forms.Label();
      this.lblExtraKeyLongPressed = new System.Windows.Forms.Label();
      this.lblExtraKeyShortReleased = new System.Windows.Forms.Label();
      this.lblExtraKeyShortPressed = new System.Windows.Forms.Label();
      this.cmbActionGroups = new System.Windows.Forms.ComboBox();
      this.pnlTimer = new System.Windows.Forms.Panel();
      this.lblTimerValue = new System.Windows.Forms.Label();
      this.edtTimerValue = new System.Windows.Forms.TextBox();
      this.lblTimerBase = new System.Windows.Forms.Label();
      this.cmbTimer = new System.Windows.Forms.ComboBox();
      this.pnlTimerExtra = new System.Windows.Forms.Panel();
      this.lblExtraTimerValue = new System.Windows.Forms.Label();
      this.edtExtraTimerValue = new System.Windows.Forms.TextBox();
      this.lblExtraTimerBase = new System.Windows.Forms.Label();
      this.cmbExtraTimer = new System.Windows.Forms.ComboBox();
      this.pnlValue = new System.Windows.Forms.Panel();
      this.pnlValueExtra = new System.Windows.Forms.Panel();
      this.pnlTimer.SuspendLayout();
      this.pnlTimerExtra.SuspendLayout();
      this.SuspendLayout();
      // 
      // cmbTemplates
      // 
      this.cmbTemplates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbTemplates.Location = new System.Drawing.Point(8, 28);
      this.cmbTemplates.Name = "cmbTemplates";
      this.cmbTemplates.Size = new System.Drawing.Size(196, 21);
      this.cmbTemplates.TabIndex = 1;
      this.cmbTemplates.SelectedIndexChanged += new System.EventHandler(this.cmbTemplates_SelectedIndexChanged);
      // 
      // lblSettings
      // 
      this.lblSettings.AutoSize = true;
      this.lblSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblSettings.Location = new System.Drawing.Point(8, 12);
      this.lblSettings.Name = "lblSettings";
      this.lblSettings.Size = new System.Drawing.Size(57, 16);
      this.lblSettings.TabIndex = 0;
      this.lblSettings.Text = "Templates";
      // 
      // lblKeyShortPressed
      // 
      this.lblKeyShortPressed.AutoSize = true;
      this.lblKeyShortPressed.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblKeyShortPressed.Location = new System.Drawing.Point(8, 96);
      this.lblKeyShortPressed.Name = "lblKeyShortPressed";
      this.lblKeyShortPressed.Size = new System.Drawing.Size(95, 16);
      this.lblKeyShortPressed.TabIndex = 4;
      this.lblKeyShortPressed.Text = "Key short pressed";
      // 
      // lblKeyShortReleased
      // 
      this.lblKeyShortReleased.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblKeyShortReleased.Location = new System.Drawing.Point(8, 136);
      this.lblKeyShortReleased.Name = "lblKeyShortReleased";
      this.lblKeyShortReleased.Size = new System.Drawing.Size(180, 28);
      this.lblKeyShortReleased.TabIndex = 8;
      this.lblKeyShortReleased.Text = "Key short released";
      // 
      // lblKeyLongPressed
      // 
      this.lblKeyLongPressed.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblKeyLongPressed.Location = new System.Drawing.Point(8, 188);
      this.lblKeyLongPressed.Name = "lblKeyLongPressed";
      this.lblKeyLongPressed.Size = new System.Drawing.Size(180, 28);
      this.lblKeyLongPressed.TabIndex = 12;
      this.lblKeyLongPressed.Text = "Key long pressed";
      // 
      // lblKeyLongReleased
      // 
      this.lblKeyLongReleased.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblKeyLongReleased.Location = new System.Drawing.Point(8, 240);
      this.lblKeyLongReleased.Name = "lblKeyLongReleased";
      this.lblKeyLongReleased.Size = new System.Drawing.Size(180, 28);
      this.lblKeyLongReleased.TabIndex = 16;
      this.lblKeyLongReleased.Text = "Key long released";
      // 
      // cmbKeyShortPressed
      // 
      this.cmbKeyShortPressed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbKeyShortPressed.Location = new System.Drawing.Point(8, 112);
      this.cmbKeyShortPressed.Name = "cmbKeyShortPressed";
      this.cmbKeyShortPressed.Size = new System.Drawing.Size(184, 21);
      this.cmbKeyShortPressed.TabIndex = 5;
      this.cmbKeyShortPressed.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbKeyShortReleased
      // 
      this.cmbKeyShortReleased.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbKeyShortReleased.Location = new System.Drawing.Point(8, 164);
      this.cmbKeyShortReleased.Name = "cmbKeyShortReleased";
      this.cmbKeyShortReleased.Size = new System.Drawing.Size(184, 21);
      this.cmbKeyShortReleased.TabIndex = 9;
      this.cmbKeyShortReleased.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbKeyLongPressed
      // 
      this.cmbKeyLongPressed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbKeyLongPressed.Location = new System.Drawing.Point(8, 216);
      this.cmbKeyLongPressed.Name = "cmbKeyLongPressed";
      this.cmbKeyLongPressed.Size = new System.Drawing.Size(184, 21);
      this.cmbKeyLongPressed.TabIndex = 13;
      this.cmbKeyLongPressed.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbKeyLongReleased
      // 
      this.cmbKeyLongReleased.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbKeyLongReleased.Location = new System.Drawing.Point(8, 268);
      this.cmbKeyLongReleased.Name = "cmbKeyLongReleased";
      this.cmbKeyLongReleased.Size = new System.Drawing.Size(184, 21);
      this.cmbKeyLongReleased.TabIndex = 17;
      this.cmbKeyLongReleased.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbExtraKeyLongReleased
      // 
      this.cmbExtraKeyLongReleased.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbExtraKeyLongReleased.Location = new System.Drawing.Point(204, 268);
      this.cmbExtraKeyLongReleased.Name = "cmbExtraKeyLongReleased";
      this.cmbExtraKeyLongReleased.Size = new System.Drawing.Size(184, 21);
      this.cmbExtraKeyLongReleased.TabIndex = 19;
      this.cmbExtraKeyLongReleased.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbExtraKeyLongPressed
      // 
      this.cmbExtraKeyLongPressed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbExtraKeyLongPressed.Location = new System.Drawing.Point(204, 216);
      this.cmbExtraKeyLongPressed.Name = "cmbExtraKeyLongPressed";
      this.cmbExtraKeyLongPressed.Size = new System.Drawing.Size(184, 21);
      this.cmbExtraKeyLongPressed.TabIndex = 15;
      this.cmbExtraKeyLongPressed.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbExtraKeyShortReleased
      // 
      this.cmbExtraKeyShortReleased.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbExtraKeyShortReleased.Location = new System.Drawing.Point(204, 164);
      this.cmbExtraKeyShortReleased.Name = "cmbExtraKeyShortReleased";
      this.cmbExtraKeyShortReleased.Size = new System.Drawing.Size(184, 21);
      this.cmbExtraKeyShortReleased.TabIndex = 11;
      this.cmbExtraKeyShortReleased.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // cmbExtraKeyShortPressed
      // 
      this.cmbExtraKeyShortPressed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbExtraKeyShortPressed.Location = new System.Drawing.Point(204, 112);
      this.cmbExtraKeyShortPressed.Name = "cmbExtraKeyShortPressed";
      this.cmbExtraKeyShortPressed.Size = new System.Drawing.Size(184, 21);
      this.cmbExtraKeyShortPressed.TabIndex = 7;
      this.cmbExtraKeyShortPressed.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // lblExtraKeyLongReleased
      // 
      this.lblExtraKeyLongReleased.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraKeyLongReleased.Location = new System.Drawing.Point(204, 240);
      this.lblExtraKeyLongReleased.Name = "lblExtraKeyLongReleased";
      this.lblExtraKeyLongReleased.Size = new System.Drawing.Size(180, 28);
      this.lblExtraKeyLongReleased.TabIndex = 18;
      this.lblExtraKeyLongReleased.Text = "Key long released";
      // 
      // lblExtraKeyLongPressed
      // 
      this.lblExtraKeyLongPressed.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraKeyLongPressed.Location = new System.Drawing.Point(204, 188);
      this.lblExtraKeyLongPressed.Name = "lblExtraKeyLongPressed";
      this.lblExtraKeyLongPressed.Size = new System.Drawing.Size(180, 28);
      this.lblExtraKeyLongPressed.TabIndex = 14;
      this.lblExtraKeyLongPressed.Text = "Key long pressed";
      // 
      // lblExtraKeyShortReleased
      // 
      this.lblExtraKeyShortReleased.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraKeyShortReleased.Location = new System.Drawing.Point(204, 136);
      this.lblExtraKeyShortReleased.Name = "lblExtraKeyShortReleased";
      this.lblExtraKeyShortReleased.Size = new System.Drawing.Size(180, 28);
      this.lblExtraKeyShortReleased.TabIndex = 10;
      this.lblExtraKeyShortReleased.Text = "Key short released";
      // 
      // lblExtraKeyShortPressed
      // 
      this.lblExtraKeyShortPressed.AutoSize = true;
      this.lblExtraKeyShortPressed.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraKeyShortPressed.Location = new System.Drawing.Point(204, 96);
      this.lblExtraKeyShortPressed.Name = "lblExtraKeyShortPressed";
      this.lblExtraKeyShortPressed.Size = new System.Drawing.Size(95, 16);
      this.lblExtraKeyShortPressed.TabIndex = 6;
      this.lblExtraKeyShortPressed.Text = "Key short pressed";
      // 
      // lblActionGroups
      // 
      this.lblActionGroups.AutoSize = true;
      this.lblActionGroups.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblActionGroups.Location = new System.Drawing.Point(8, 52);
      this.lblActionGroups.Name = "lblActionGroups";
      this.lblActionGroups.Size = new System.Drawing.Size(53, 16);
      this.lblActionGroups.TabIndex = 2;
      this.lblActionGroups.Text = "Functions";
      // 
      // cmbActionGroups
      // 
      this.cmbActionGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbActionGroups.Location = new System.Drawing.Point(8, 68);
      this.cmbActionGroups.Name = "cmbActionGroups";
      this.cmbActionGroups.Size = new System.Drawing.Size(196, 21);
      this.cmbActionGroups.TabIndex = 3;
      this.cmbActionGroups.SelectedIndexChanged += new System.EventHandler(this.cmbActionGroups_SelectedIndexChanged);
      // 
      // pnlTimer
      // 
      this.pnlTimer.Controls.Add(this.lblTimerValue);
      this.pnlTimer.Controls.Add(this.edtTimerValue);
      this.pnlTimer.Controls.Add(this.lblTimerBase);
      this.pnlTimer.Controls.Add(this.cmbTimer);
      this.pnlTimer.Location = new System.Drawing.Point(4, 328);
      this.pnlTimer.Name = "pnlTimer";
      this.pnlTimer.Size = new System.Drawing.Size(200, 56);
      this.pnlTimer.TabIndex = 22;
      // 
      // lblTimerValue
      // 
      this.lblTimerValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblTimerValue.Location = new System.Drawing.Point(100, 4);
      this.lblTimerValue.Name = "lblTimerValue";
      this.lblTimerValue.Size = new System.Drawing.Size(94, 28);
      this.lblTimerValue.TabIndex = 34;
      this.lblTimerValue.Text = "Timer value";
      // 
      // edtTimerValue
      // 
      this.edtTimerValue.Location = new System.Drawing.Point(100, 32);
      this.edtTimerValue.Name = "edtTimerValue";
      this.edtTimerValue.Size = new System.Drawing.Size(88, 20);
      this.edtTimerValue.TabIndex = 35;
      this.edtTimerValue.Text = "";
      this.edtTimerValue.TextChanged += new System.EventHandler(this.editchanged);
      // 
      // lblTimerBase
      // 
      this.lblTimerBase.Location = new System.Drawing.Point(4, 4);
      this.lblTimerBase.Name = "lblTimerBase";
      this.lblTimerBase.Size = new System.Drawing.Size(94, 28);
      this.lblTimerBase.TabIndex = 32;
      this.lblTimerBase.Text = "Timer base";
      // 
      // cmbTimer
      // 
      this.cmbTimer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbTimer.Location = new System.Drawing.Point(4, 32);
      this.cmbTimer.Name = "cmbTimer";
      this.cmbTimer.Size = new System.Drawing.Size(88, 21);
      this.cmbTimer.TabIndex = 33;
      this.cmbTimer.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // pnlTimerExtra
      // 
      this.pnlTimerExtra.Controls.Add(this.lblExtraTimerValue);
      this.pnlTimerExtra.Controls.Add(this.edtExtraTimerValue);
      this.pnlTimerExtra.Controls.Add(this.lblExtraTimerBase);
      this.pnlTimerExtra.Controls.Add(this.cmbExtraTimer);
      this.pnlTimerExtra.Location = new System.Drawing.Point(200, 328);
      this.pnlTimerExtra.Name = "pnlTimerExtra";
      this.pnlTimerExtra.Size = new System.Drawing.Size(192, 56);
      this.pnlTimerExtra.TabIndex = 23;
      // 
      // lblExtraTimerValue
      // 
      this.lblExtraTimerValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraTimerValue.Location = new System.Drawing.Point(100, 4);
      this.lblExtraTimerValue.Name = "lblExtraTimerValue";
      this.lblExtraTimerValue.Size = new System.Drawing.Size(94, 28);
      this.lblExtraTimerValue.TabIndex = 38;
      this.lblExtraTimerValue.Text = "Timer value";
      // 
      // edtExtraTimerValue
      // 
      this.edtExtraTimerValue.Location = new System.Drawing.Point(100, 32);
      this.edtExtraTimerValue.Name = "edtExtraTimerValue";
      this.edtExtraTimerValue.Size = new System.Drawing.Size(88, 20);
      this.edtExtraTimerValue.TabIndex = 39;
      this.edtExtraTimerValue.Text = "";
      this.edtExtraTimerValue.TextChanged += new System.EventHandler(this.editchanged);
      // 
      // lblExtraTimerBase
      // 
      this.lblExtraTimerBase.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblExtraTimerBase.Location = new System.Drawing.Point(4, 4);
      this.lblExtraTimerBase.Name = "lblExtraTimerBase";
      this.lblExtraTimerBase.Size = new System.Drawing.Size(94, 28);
      this.lblExtraTimerBase.TabIndex = 36;
      this.lblExtraTimerBase.Text = "Timer base";
      // 
      // cmbExtraTimer
      // 
      this.cmbExtraTimer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbExtraTimer.Location = new System.Drawing.Point(4, 32);
      this.cmbExtraTimer.Name = "cmbExtraTimer";
      this.cmbExtraTimer.Size = new System.Drawing.Size(88, 21);
      this.cmbExtraTimer.TabIndex = 37;
      this.cmbExtraTimer.SelectedIndexChanged += new System.EventHandler(this.combochanged);
      // 
      // pnlValue
      // 
      this.pnlValue.Location = new System.Drawing.Point(0, 288);
      this.pnlValue.Name = "pnlValue";
      this.pnlValue.Size = new System.Drawing.Size(200, 44);
      this.pnlValue.TabIndex = 20;
      // 
      // pnlValueExtra
      // 
      this.pnlValueExtra.Location = new System.Drawing.Point(204, 288);
      this.pnlValueExtra.Name = "pnlValueExtra";
      this.pnlValueExtra.Size = new System.Drawing.Size(200, 44);
      this.pnlValueExtra.TabIndex = 21;
      // 
      // DeviceParamCentralKeyPanelBase
      // 
      this.Controls.Add(this.pnlTimerExtra);
      this.Controls.Add(this.pnlTimer);
      this.Controls.Add(this.lblActionGroups);
      this.Controls.Add(this.cmbActionGroups);
      this.Controls.Add(this.cmbExtraKeyLongReleased);
      this.Controls.Add(this.cmbExtraKeyLongPressed);
      this.Controls.Add(this.cmbExtraKeyShortReleased);
      this.Controls.Add(this.cmbExtraKeyShortPressed);
      this.Controls.Add(this.lblExtraKeyLongReleased);
      this.Controls.Add(this.lblExtraKeyLongPressed);
      this.Controls.Add(this.lblExtraKeyShortReleased);
      this.Controls.Add(this.lblExtraKeyShortPressed);
      this.Controls.Add(this.cmbKeyLongReleased);
      this.Controls.Add(this.cmbKeyLongPressed);
      this.Controls.Add(this.cmbKeyShortReleased);
      this.Controls.Add(this.cmbKeyShortPressed);
      this.Controls.Add(this.lblKeyLongReleased);
      this.Controls.Add(this.lblKeyLongPressed);
      this.Controls.Add(this.lblKeyShortReleased);
      this.Controls.Add(this.lblKeyShortPressed);
      this.Controls.Add(this.lblSettings);
      this.Controls.Add(this.cmbTemplates);
      this.Controls.Add(this.pnlValueExtra);
      this.Controls.Add(this.pnlValue);
      this.Name = "DeviceParamCentralKeyPanelBase";
      this.Size = new System.Drawing.Size(400, 404);
      this.pnlTimer.ResumeLayout(false);
      this.pnlTimerExtra.ResumeLayout(false);
      this.ResumeLayout(false);
    }


    //
    // Functions combo need mor specific fill, because of filtering 
    //
    private void mFillActionGroupsCombo( string sSelected, string sDefaultAction)
    {
      // Only groups whose id equals sDefaultAction are added, or all of them when it is null. When
      // an id equals sSelected, the index of the last added item is noted, and index 0 is used
      // when nothing matches.
      cmbActionGroups.Items.Clear();
      int iSelected = 0;
      foreach( DeviceParamCentralKeyListItem oListItem in oActionGroups.Values)
      {
        if( (sDefaultAction == null) || (oListItem.psId == sDefaultAction))
          cmbActionGroups.Items.Add( oListItem);
        if( oListItem.psId == sSelected)
          iSelected = cmbActionGroups.Items.Count - 1;
      }
      // Setting SelectedIndex raises SelectedIndexChanged when the index changes, which runs
      // cmbActionGroups_SelectedIndexChanged and, for the own entry, refills the key combos.
      if( cmbActionGroups.Items.Count > 0)
        cmbActionGroups.SelectedIndex = iSelected;
    }


    /// <summary>
    /// Sizes the box from the mode alone: non-basic items get the expanded height, basic items 60.
    /// It does nothing until foKeyItem is set.
    /// </summary>
    protected void mUpdateControlHeight()
    {
      if(foKeyItem == null)
        return;
      
      if( !foKeyItem.pbBasicMode)
        Height = miGetExHeight();
      else
        Height = ciHeightBasic;
    }

    /// <summary>
    /// oParam, oKeyItem and oDefaultItem must be non-null, and the three lookup lists must be
    /// assigned. eChanged reaches only mCreateValuesControls here; peChanged is not set by this
    /// method.
    /// </summary>
    public virtual void gCreateControls( DeviceParamCentralKey oParam, DeviceParamCentralKeyItem oKeyItem,
       DeviceParamCentralKeyItem oDefaultItem, System.EventHandler eChanged)
    {
      SuspendLayout();
      try
      {
        foParam = oParam;
        // The child controls exist only after this call, so nothing above it may touch them.
        InitializeComponent();

        // In extra mode the value area is split into two columns, the right one being
        // pnlValueExtra.
        pnlValue.Width = oKeyItem.pbExtraMode ? 192 : 396;
        pnlValueExtra.Visible = oKeyItem.pbExtraMode;
        mCreateValuesControls( eChanged, oKeyItem);

        if( oKeyItem.pbExtendedMode)
          pnlTimer.Width = 396;

        // Both items must be set before mSelectCombo below, because selecting a template fires
        // cmbTemplates_SelectedIndexChanged, which reads them.
        foKeyItem = oKeyItem;
        foDefaultKeyItem = oDefaultItem;

        cmbTemplates.Items.Clear();
        // Keeps non-hidden templates whose action group equals the default's, or every non-hidden
        // template when the default has no action group.
        foreach( DeviceParamCentralKeyListItem oTemplateItem in oTemplates.Values)
          if( (foDefaultKeyItem.psActionGroupId == null) || (oTemplateItem.oKeyItem.psActionGroupId == foDefaultKeyItem.psActionGroupId))
            if( !oTemplateItem.pbHidden)
              cmbTemplates.Items.Add( oTemplateItem);

        if( !foKeyItem.pbBasicMode)
        {
          // The own entry has a null psId, so a stored null template id selects it in mSelectCombo
          // and goStoreParam reads it back as null. Basic mode offers real templates only.
          DeviceParamCentralKeyListItem oOwnItem = new DeviceParamCentralKeyListItem( null);
          oOwnItem.psId = null;
          oOwnItem.psName = DeviceParamCentralKey.sOwnDefinition;
          cmbTemplates.Items.Add( oOwnItem);
        }

        mFillCombo( oTimeBases, cmbTimer);
        mFillCombo( oTimeBases, cmbExtraTimer);
        // Selecting here fires the template handler, which sizes the box and fills the function
        // and action combos.
        mSelectCombo( cmbTemplates, foKeyItem.psTemplateId);
        // Resets the height from the mode, and moChangeControlHeight below then corrects it for
        // the selected template. For example, a non-basic item with a real template gets 390 here
        // and then 60.
        mUpdateControlHeight();

        cmbTemplates.Width = 380;
        cmbActionGroups.Width = 380;

        if( oKeyItem.pbExtraMode)
          Width = 404;
        else
          Width = 200;

        // Re-applies the template-based height and visibility after the widths change; with no
        // template selected, the controls keep their designer visibility.
        DeviceParamCentralKeyListItem oListItem = moChangeControlHeight();
        if( oListItem != null)
          mControlsVisible( oListItem.oKeyItem == null);

        lblTimerBase.Text = psLabelTimerBase;
        lblTimerValue.Text = psLabelTimerValue;
        lblSettings.Text = psLabelSetting;
        lblKeyShortPressed.Text = psLabelKeyShortPressed;
        lblKeyShortReleased.Text = psLabelKeyShortReleased;
        lblKeyLongPressed.Text = psLabelKeyLongPressed;
        lblKeyLongReleased.Text = psLabelKeyLongReleased;
        lblExtraTimerBase.Text = psLabelTimerBase;
        lblExtraTimerValue.Text = psLabelTimerValue;
        lblExtraKeyShortPressed.Text = psLabelKeyShortPressed;
        lblExtraKeyShortReleased.Text = psLabelKeyShortReleased;
        lblExtraKeyLongPressed.Text = psLabelKeyLongPressed;
        lblExtraKeyLongReleased.Text = psLabelKeyLongReleased;
        lblActionGroups.Text = psLabelFunction;
      }
      finally
      {
        // Layout resumes in finally, so it also resumes when a step above throws.
        ResumeLayout( true);
      }
    }

    /// <summary>
    /// Expanded height used while the own entry is selected; subclasses override it to return their
    /// own height.
    /// </summary>
    virtual protected int miGetExHeight()
    {
      return ciHeightEx;
    }

    /// <summary>
    /// bForceVisible is true when the own entry is selected. Main controls are hidden in basic mode
    /// and extra controls outside extra mode; otherwise each follows bForceVisible, so a real
    /// template hides the detail controls set here.
    /// </summary>
    virtual protected void mControlsVisible( bool bForceVisible)
    {
      SuspendLayout();
      cmbKeyLongPressed.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      cmbKeyLongReleased.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      cmbKeyShortPressed.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      cmbKeyShortReleased.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      cmbActionGroups.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      cmbTimer.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      edtTimerValue.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      lblActionGroups.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      lblKeyLongPressed.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      lblKeyLongReleased.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      lblKeyShortPressed.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;
      lblKeyShortReleased.Visible = foKeyItem.pbBasicMode ? false : bForceVisible;

      cmbExtraKeyLongPressed.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      cmbExtraKeyLongReleased.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      cmbExtraKeyShortPressed.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      cmbExtraKeyShortReleased.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      lblExtraKeyLongPressed.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      lblExtraKeyLongReleased.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      lblExtraKeyShortPressed.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      lblExtraKeyShortReleased.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      // The extra timer panel follows only the mode, while its children below also follow
      // bForceVisible.
      pnlTimerExtra.Visible = foKeyItem.pbExtraMode;

      // Extended mode spreads the key combos and the timer row across the wider timer panel set in
      // gCreateControls.
      if( foKeyItem.pbExtendedMode)
      {
        cmbKeyLongPressed.Width = 380;
        cmbKeyLongReleased.Width = 380;
        cmbKeyShortPressed.Width = 380;
        cmbKeyShortReleased.Width = 380;
        edtTimerValue.Width = 184;
        edtTimerValue.Left = 200;
        cmbTimer.Width = 188;
        lblTimerValue.Left = 200;
      }

      lblExtraTimerBase.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      lblExtraTimerValue.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      cmbExtraTimer.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      edtExtraTimerValue.Visible = !foKeyItem.pbExtraMode ? false : bForceVisible;
      ResumeLayout( false); 
    }

    /// <summary>
    /// Returns null when nothing is selected; otherwise the psId of the selected list item, which
    /// is null for the own entry.
    /// </summary>
    private string msGetComboId( ComboBox oCombo)
    {
      if( oCombo.SelectedIndex < 0)
        return null;
      DeviceParamCentralKeyListItem oItem = ( DeviceParamCentralKeyListItem) oCombo.Items[ oCombo.SelectedIndex];
      return oItem.psId;
    }

    /// <summary>
    /// Hook for subclasses to copy their value controls into the item; goStoreParam calls it after
    /// the combos are read.
    /// </summary>
    virtual protected void mStoreParamValues( DeviceParamCentralKeyItem oItem)
    {
    }

    /// <summary>
    /// Overwrites the fields of foKeyItem from the current controls, including hidden or disabled
    /// ones, and returns that same instance.
    /// </summary>
    public virtual DeviceParamCentralKeyItem goStoreParam()
    {
      // Store all combo values to the key item
      foKeyItem.psKeyLongPressId = msGetComboId( cmbKeyLongPressed);
      foKeyItem.psKeyLongReleaseId = msGetComboId( cmbKeyLongReleased);
      foKeyItem.psKeyShortPressId = msGetComboId( cmbKeyShortPressed);
      foKeyItem.psKeyShortReleaseId = msGetComboId( cmbKeyShortReleased);
      foKeyItem.psTimerBaseId = msGetComboId( cmbTimer);
      foKeyItem.psTimerValue = edtTimerValue.Text;
      foKeyItem.psExtraKeyLongPressId = msGetComboId( cmbExtraKeyLongPressed);
      foKeyItem.psExtraKeyLongReleaseId = msGetComboId( cmbExtraKeyLongReleased);
      foKeyItem.psExtraKeyShortPressId = msGetComboId( cmbExtraKeyShortPressed);
      foKeyItem.psExtraKeyShortReleaseId = msGetComboId( cmbExtraKeyShortReleased);
      foKeyItem.psExtraTimerBaseId = msGetComboId( cmbExtraTimer);
      foKeyItem.psExtraTimerValue = edtExtraTimerValue.Text;
      foKeyItem.psTemplateId = msGetComboId( cmbTemplates);
      foKeyItem.psActionGroupId = msGetComboId( cmbActionGroups);
      mStoreParamValues( foKeyItem);
      // A null template id means the own entry, or no selection, was active. This method sets
      // pbWasOwn but never clears it, so later own selections use the item's values instead of the
      // default own template.
      if( foKeyItem.psTemplateId == null)
        foKeyItem.pbWasOwn = true;
      return foKeyItem;
    }

    /// <summary>
    /// Replaces the items with oList's values in their enumeration order, and a null list leaves
    /// the combo empty. EndUpdate sits in finally, so the early return still ends the update.
    /// </summary>
    protected void mFillCombo( CKeyList oList, ComboBox oCombo)
    {
      oCombo.BeginUpdate();
      try
      {
        oCombo.Items.Clear();
        if( oList == null)
          return;
        foreach( DeviceParamCentralKeyListItem oItem in oList.Values)
          oCombo.Items.Add( oItem);
      }
      finally
      {
        oCombo.EndUpdate();
      }
    }

    /// <summary>
    /// Selects the first item whose psId equals sId, using string equality, so null picks an item
    /// with a null id. Without a match index 0 is chosen, and an empty combo is left unselected.
    /// </summary>
    protected void mSelectCombo( ComboBox oCombo, string sId)
    {
      foreach( DeviceParamCentralKeyListItem oItem in oCombo.Items)
        if( oItem.psId == sId)
        {
          // Changing SelectedIndex fires the combo's handler, so for key and timer combos this
          // also raises peChanged.
          oCombo.SelectedIndex = oCombo.Items.IndexOf( oItem);
          return;
        }
      if( oCombo.Items.Count > 0)
        oCombo.SelectedIndex = 0;
    }


    /// <summary>
    /// Sets the height for the selected template: the own entry expands the box and a real template
    /// collapses it to 60. Returns the selected list item, or null when nothing is selected.
    /// </summary>
    private DeviceParamCentralKeyListItem moChangeControlHeight()
    {
      if( cmbTemplates.SelectedIndex < 0)
        return null;
      DeviceParamCentralKeyListItem oListItem = ( DeviceParamCentralKeyListItem) cmbTemplates.Items[ cmbTemplates.SelectedIndex];
      int iOldHeight = Height;
      // A basic item already at 60 needs no change.
      if( (iOldHeight == ciHeightBasic) && foKeyItem.pbBasicMode)
        return oListItem;

      if( oListItem.oKeyItem == null)
        Height = miGetExHeight();
      else
        Height = ciHeightBasic;

      IParamList poOwner = foParam.poOwner;
      // Only a real height change asks the owner's used-params list to rearrange the sibling
      // controls.
      if (iOldHeight != Height)
          poOwner.poUsedParams.gArrangeControls();

      return oListItem;
    }

    virtual protected void mTemplatesSelectedIndexChanged( DeviceParamCentralKeyListItem oListItem)
    {
    }

    private void cmbTemplates_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Check index
      if( cmbTemplates.SelectedIndex < 0)
        return;

      // The box is resized, the subclass hook runs and visibility is set before the function and
      // action combos are refilled.
      DeviceParamCentralKeyListItem oListItem = moChangeControlHeight();
      mTemplatesSelectedIndexChanged( oListItem);
      mControlsVisible( oListItem.oKeyItem == null);

      // New Setting selected ?
      if( oListItem.oKeyItem != null)
      { // YES
        // With a real template, functions are filtered by the default group with the template's
        // group selected, and the key combos take the template's values, locked.
        mFillActionGroupsCombo( oListItem.oKeyItem.psActionGroupId, foDefaultKeyItem.psActionGroupId);
        mUpdateEditsAndCombos( oListItem.oKeyItem.psActionGroupId, oListItem.oKeyItem, false);
      }
      else
      { // OWN setting is selected
        // With the own entry, the item's group wins, then the default's group, then whatever the
        // functions combo ended up selecting.
        string sActionGroup = foKeyItem.psActionGroupId;
        if( sActionGroup == null)
          sActionGroup = foDefaultKeyItem.psActionGroupId;
        mFillActionGroupsCombo( sActionGroup, foDefaultKeyItem.psActionGroupId);
        if( (sActionGroup == null) && (cmbActionGroups.SelectedIndex > -1))
          sActionGroup = ((DeviceParamCentralKeyListItem)cmbActionGroups.Items[ cmbActionGroups.SelectedIndex]).psId;

        // if never was OWN selected, load the values from default OWN
        if( !foKeyItem.pbWasOwn)
        {
          // The first time the own entry is chosen, values come from the default's own template
          // when one is named, otherwise from a fresh item in mUpdateEditsAndCombos, and then the
          // subclass loads its values. Once pbWasOwn is true, the combos are refilled through the
          // selection event raised by mFillActionGroupsCombo.
          DeviceParamCentralKeyItem oTemplate = null;
          if( foDefaultKeyItem.psOwnTemplateId != null)   
            oTemplate = ((DeviceParamCentralKeyListItem)oTemplates[ foDefaultKeyItem.psOwnTemplateId]).oKeyItem;
          mUpdateEditsAndCombos( sActionGroup, oTemplate, true);
          mLoadOwnValuesFromTemplate( oTemplate);
        }
      }
    }

    virtual protected void mLoadOwnValuesFromTemplate( DeviceParamCentralKeyItem oTemplate)
    {
    }

    virtual protected void mUpdateEditsAndCombosValues( bool bEnable)
    {
    }

    /// <summary>
    /// Fills every key-event combo with the actions of group sActionGroup, left empty when the
    /// lookup gives null. It then selects values from oTemplate, or from the item with fallbacks
    /// when oTemplate is null, and enables the controls only when bOwn is true.
    /// </summary>
    protected virtual void mUpdateEditsAndCombos( string sActionGroup, DeviceParamCentralKeyItem oTemplate, bool bOwn)
    {
      CKeyList oActions = null;
      DeviceParamCentralKeyListItem oActionGroupItem = ( DeviceParamCentralKeyListItem) oActionGroups[ sActionGroup];
      if( oActionGroupItem != null)
        oActions = oActionGroupItem.oActions;

      mFillCombo( oActions, cmbKeyLongPressed);
      // The long-released combos are filled and selected only when mbHasTimer is true; otherwise
      // they keep their earlier items.
      if (mbHasTimer())
          mFillCombo( oActions, cmbKeyLongReleased);
      mFillCombo( oActions, cmbKeyShortPressed);
      mFillCombo( oActions, cmbKeyShortReleased);
      mFillCombo( oActions, cmbExtraKeyLongPressed);
      if( mbHasTimer())
        mFillCombo( oActions, cmbExtraKeyLongReleased);
      mFillCombo( oActions, cmbExtraKeyShortPressed);
      mFillCombo( oActions, cmbExtraKeyShortReleased);

      if( oTemplate != null)
      { // if a template were selected, set the combo to template values
        mSelectCombo( cmbKeyLongPressed, oTemplate.psKeyLongPressId);
        mSelectCombo( cmbKeyShortPressed, oTemplate.psKeyShortPressId);
        if( mbHasTimer())
          mSelectCombo( cmbKeyLongReleased, oTemplate.psKeyLongReleaseId);
        mSelectCombo( cmbKeyShortReleased, oTemplate.psKeyShortReleaseId);
        mSelectCombo( cmbTimer, oTemplate.psTimerBaseId);
        mSelectCombo( cmbExtraKeyLongPressed, oTemplate.psExtraKeyLongPressId);
        mSelectCombo( cmbExtraKeyShortPressed, oTemplate.psExtraKeyShortPressId);
        if( mbHasTimer())
          mSelectCombo( cmbExtraKeyLongReleased, oTemplate.psExtraKeyLongReleaseId);
        mSelectCombo( cmbExtraKeyShortReleased, oTemplate.psExtraKeyShortReleaseId);
        mSelectCombo( cmbExtraTimer, oTemplate.psExtraTimerBaseId);
        edtTimerValue.Text = oTemplate.psTimerValue;
        edtExtraTimerValue.Text = oTemplate.psExtraTimerValue;
      }
      else
      { // Template are OWN
        // Default is in all Param OWN, Select the Central OWN param for default values
        DeviceParamCentralKeyItem oOwnSetting = null;
        // Fallback order for each field: the item's value when non-null, then the default's own
        // template if the own entry was never used, then a fresh DeviceParamCentralKeyItem.
        if( foDefaultKeyItem.psOwnTemplateId != null && !foKeyItem.pbWasOwn)
          oOwnSetting = ((DeviceParamCentralKeyListItem)oTemplates[ foDefaultKeyItem.psOwnTemplateId]).oKeyItem;
        if( oOwnSetting == null)
          oOwnSetting = new DeviceParamCentralKeyItem();

        // select the actual value, if OWN was selcted once. Otherwise the Param OWN values shold selected 
        mSelectCombo( cmbKeyLongPressed, (foKeyItem.psKeyLongPressId != null) ? foKeyItem.psKeyLongPressId : oOwnSetting.psKeyLongPressId);
        mSelectCombo( cmbKeyShortPressed, (foKeyItem.psKeyShortPressId != null) ? foKeyItem.psKeyShortPressId : oOwnSetting.psKeyShortPressId);
        if( mbHasTimer())
          mSelectCombo( cmbKeyLongReleased, (foKeyItem.psKeyLongReleaseId != null) ? foKeyItem.psKeyLongReleaseId : oOwnSetting.psKeyLongReleaseId);
        mSelectCombo( cmbKeyShortReleased, (foKeyItem.psKeyShortReleaseId != null) ? foKeyItem.psKeyShortReleaseId :  oOwnSetting.psKeyShortReleaseId);
        mSelectCombo( cmbTimer, (foKeyItem.psTimerBaseId != null) ? foKeyItem.psTimerBaseId : oOwnSetting.psTimerBaseId);
        mSelectCombo( cmbExtraKeyLongPressed, (foKeyItem.psExtraKeyLongPressId != null) ? foKeyItem.psExtraKeyLongPressId : oOwnSetting.psExtraKeyLongPressId);
        mSelectCombo( cmbExtraKeyShortPressed, (foKeyItem.psExtraKeyShortPressId != null) ? foKeyItem.psExtraKeyShortPressId : oOwnSetting.psExtraKeyShortPressId);
        if( mbHasTimer())
          mSelectCombo( cmbExtraKeyLongReleased, (foKeyItem.psExtraKeyLongReleaseId != null) ? foKeyItem.psExtraKeyLongReleaseId : oOwnSetting.psExtraKeyLongReleaseId);
        mSelectCombo( cmbExtraKeyShortReleased, (foKeyItem.psExtraKeyShortReleaseId != null) ? foKeyItem.psExtraKeyShortReleaseId : oOwnSetting.psExtraKeyShortReleaseId);
        mSelectCombo( cmbExtraTimer, (foKeyItem.psExtraTimerBaseId != null) ? foKeyItem.psExtraTimerBaseId : oOwnSetting.psExtraTimerBaseId);
        edtTimerValue.Text = (foKeyItem.psTimerValue != null) ? foKeyItem.psTimerValue : oOwnSetting.psTimerValue;
        edtExtraTimerValue.Text = (foKeyItem.psExtraTimerValue != null) ? foKeyItem.psExtraTimerValue : oOwnSetting.psExtraTimerValue;
      }
      
      // Controls are locked for a real template and editable for the own entry.
      bool bFunctionsEditable = bOwn;

      cmbActionGroups.Enabled = bFunctionsEditable;
      cmbKeyLongPressed.Enabled = bFunctionsEditable;
      cmbKeyLongReleased.Enabled = bFunctionsEditable;
      cmbKeyShortPressed.Enabled = bFunctionsEditable;
      cmbKeyShortReleased.Enabled = bFunctionsEditable;
      cmbTimer.Enabled = bFunctionsEditable;
      edtTimerValue.ReadOnly = !bFunctionsEditable;

      cmbExtraKeyLongPressed.Enabled = bFunctionsEditable;
      cmbExtraKeyLongReleased.Enabled = bFunctionsEditable;
      cmbExtraKeyShortPressed.Enabled = bFunctionsEditable;
      cmbExtraKeyShortReleased.Enabled = bFunctionsEditable;
      cmbExtraTimer.Enabled = bFunctionsEditable;
      edtExtraTimerValue.ReadOnly = !bFunctionsEditable;

      // Lets subclasses enable or lock their value controls with the same flag.
      mUpdateEditsAndCombosValues( bFunctionsEditable);
    }

    /// <summary>
    /// Hook for subclasses to build the value controls in pnlValue and pnlValueExtra; it runs
    /// before foKeyItem is set, so it must use oKeyItem.
    /// </summary>
    virtual protected void mCreateValuesControls( EventHandler eChanged, DeviceParamCentralKeyItem oKeyItem)
    {
    }

    /// <summary>
    /// Both change handlers forward to peChanged with this panel as sender, so listeners get a
    /// single source for every edit.
    /// </summary>
    protected void combochanged(object sender, System.EventArgs e)
    {
      if( peChanged != null)
        peChanged( this, e);
    }

    protected void editchanged(object sender, System.EventArgs e)
    {
      if( peChanged != null)
        peChanged( this, e);
    }

    /// <summary>
    /// Refills the key combos for the chosen group, but only while the own entry is selected; for a
    /// real template the action combos stay as the template set them.
    /// </summary>
    private void cmbActionGroups_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // This is read before the template check, so it expects a selection in the functions combo.
      DeviceParamCentralKeyListItem oActionGroupItem = ( DeviceParamCentralKeyListItem) cmbActionGroups.Items[ cmbActionGroups.SelectedIndex];

      if( cmbTemplates.SelectedIndex < 0)
        return;
      DeviceParamCentralKeyListItem oTemplateItem = ( DeviceParamCentralKeyListItem) cmbTemplates.Items[ cmbTemplates.SelectedIndex];

      // OWN template selected ?
      if( oTemplateItem.oKeyItem == null)
      { // YES
        mUpdateEditsAndCombos( oActionGroupItem.psId, null, true);
      }
    }

    /// <summary>
    /// Subclasses return false to skip filling and selecting the long-released combos.
    /// </summary>
    virtual protected bool mbHasTimer()
    {
        return true;
    }
  }
}
