/*
 * Dialog for choosing and setting up a link filter. It builds one instance of each filter kind,
 * each seeded from the filter passed in, lists them in a combo and shows the selected one's panel
 * and description. OK succeeds only when that filter's gbSetFilter accepts its checks, and
 * gPassData hands that instance back. On close, every other instance is unregistered from the
 * localizer.
 */
namespace ExConfig {
public partial class frmEditLinkFilter : Quabemex.frmBasicDialog {
    private System.Windows.Forms.ComboBox cmbFilters;
    private System.Windows.Forms.Panel pnlFilterDescription;
    private System.Windows.Forms.Panel pnlSetting;
    private System.Windows.Forms.Label lblFilterDecription;
    private System.Windows.Forms.GroupBox grbFilterType;
    private System.Windows.Forms.GroupBox grbFilterSetting;
    /// <summary>
    /// Filter passed in; it is read only while the combo is being filled.
    /// </summary>
    private ExConfig.LinkFilter foFilter;
    /// <summary> required designer variable</summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// True until the first SelectedIndexChanged, which then skips mChanged.
    /// </summary>
    bool fbFirstComboChanged = true;
    bool fbActivated = false;

    public frmEditLinkFilter(LinkFilter oFilter)
    {
        // The controls must exist before mInitializeComponent fills the combo, and foFilter must
        // be set first because each filter's constructor reads it.
        InitializeComponent();
        foFilter = oFilter;
        mInitializeComponent();
        this.Icon = Globals.poIcons.poIconOptions;
        this.mLocalize();
    }
    /// <summary> clean up any resources being used.</summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
        
    #region Windows Form Designer generated code
    /// <summary> required method for designer support - do not modify
    ///  the contents of this method with the code editor.</summary>
    private void InitializeComponent() {
        this.grbFilterType = new System.Windows.Forms.GroupBox();
        this.cmbFilters = new System.Windows.Forms.ComboBox();
        this.grbFilterSetting = new System.Windows.Forms.GroupBox();
        this.pnlSetting = new System.Windows.Forms.Panel();
        this.pnlFilterDescription = new System.Windows.Forms.Panel();
        this.lblFilterDecription = new System.Windows.Forms.Label();
        this.grbFilterType.SuspendLayout();
        this.grbFilterSetting.SuspendLayout();
        this.pnlFilterDescription.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(363, 328);
        this.btnCancel.Name = "btnCancel";
        // 
        // btnOK
        // 
        this.btnOK.Enabled = false;
        this.btnOK.Location = new System.Drawing.Point(278, 328);
        this.btnOK.Name = "btnOK";
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // grbFilterType
        // 
        this.grbFilterType.Controls.Add(this.cmbFilters);
        this.grbFilterType.Location = new System.Drawing.Point(8, 16);
        this.grbFilterType.Name = "grbFilterType";
        this.grbFilterType.Size = new System.Drawing.Size(432, 56);
        this.grbFilterType.TabIndex = 7;
        this.grbFilterType.TabStop = false;
        this.grbFilterType.Text = "Type of filter";
        // 
        // cmbFilters
        // 
        this.cmbFilters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbFilters.Location = new System.Drawing.Point(8, 19);
        this.cmbFilters.Name = "cmbFilters";
        this.cmbFilters.Size = new System.Drawing.Size(416, 21);
        this.cmbFilters.TabIndex = 0;
        this.cmbFilters.SelectedIndexChanged += new System.EventHandler(this.cmbFilters_SelectedIndexChanged);
        // 
        // grbFilterSetting
        // 
        this.grbFilterSetting.Controls.Add(this.pnlSetting);
        this.grbFilterSetting.Controls.Add(this.pnlFilterDescription);
        this.grbFilterSetting.Location = new System.Drawing.Point(8, 80);
        this.grbFilterSetting.Name = "grbFilterSetting";
        this.grbFilterSetting.Size = new System.Drawing.Size(432, 240);
        this.grbFilterSetting.TabIndex = 8;
        this.grbFilterSetting.TabStop = false;
        this.grbFilterSetting.Text = "Filter setting";
        // 
        // pnlSetting
        // 
        this.pnlSetting.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlSetting.Location = new System.Drawing.Point(3, 40);
        this.pnlSetting.Name = "pnlSetting";
        this.pnlSetting.Size = new System.Drawing.Size(426, 197);
        this.pnlSetting.TabIndex = 1;
        // 
        // pnlFilterDescription
        // 
        this.pnlFilterDescription.Controls.Add(this.lblFilterDecription);
        this.pnlFilterDescription.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlFilterDescription.Location = new System.Drawing.Point(3, 16);
        this.pnlFilterDescription.Name = "pnlFilterDescription";
        this.pnlFilterDescription.Size = new System.Drawing.Size(426, 24);
        this.pnlFilterDescription.TabIndex = 0;
        // 
        // lblFilterDecription
        // 
        this.lblFilterDecription.AutoSize = true;
        this.lblFilterDecription.Location = new System.Drawing.Point(4, 3);
        this.lblFilterDecription.Name = "lblFilterDecription";
        this.lblFilterDecription.Size = new System.Drawing.Size(31, 16);
        this.lblFilterDecription.TabIndex = 0;
        this.lblFilterDecription.Text = "None";
        // 
        // frmEditLinkFilter
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(450, 360);
        this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.grbFilterSetting,
                                                                      this.grbFilterType});
        this.Name = "frmEditLinkFilter";
        this.Text = "Link filter editor";
        this.Closed += new System.EventHandler(this.frmEditLinkFilter_Closed);
        this.Activated += new System.EventHandler(this.frmEditLinkFilter_Activated);
        this.Controls.SetChildIndex(this.grbFilterType, 0);
        this.Controls.SetChildIndex(this.grbFilterSetting, 0);
        this.Controls.SetChildIndex(this.btnOK, 0);
        this.Controls.SetChildIndex(this.btnCancel, 0);
        this.grbFilterType.ResumeLayout(false);
        this.grbFilterSetting.ResumeLayout(false);
        this.pnlFilterDescription.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    #endregion
    private void mInitializeComponent() {
        this.mFillCombo();
    }
    private void mFillCombo() {
        this.cmbFilters.Items.Add(new LinkFilterType(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterFunction(foFilter, true, true));
        this.cmbFilters.Items.Add(new LinkFilterFunctionIn(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterFunctionOut(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterLink(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterText(foFilter, false));
        this.cmbFilters.Items.Add(new LinkFilterTextNot(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterFBlocks(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterFBlocksShowOnly(foFilter));
        this.cmbFilters.Items.Add(new LinkFilterUnconnected(foFilter));
        // Lets the drop-down show every filter kind without scrolling.
        cmbFilters.MaxDropDownItems = cmbFilters.Items.Count;

        int nIndex = 0;
        if (foFilter != null) {
            // Matches by exact runtime type, the same rule the filters use to take over earlier
            // settings.
            foreach (LinkFilter oFilter in cmbFilters.Items) {
                if (oFilter.GetType() == foFilter.GetType()) {
                    this.cmbFilters.SelectedIndex = nIndex;
                    break;
                }
                ++nIndex;
            }
        }
        else
            this.cmbFilters.SelectedIndex = 0; //linkfiltertype
        // Setting an index above has already cleared fbFirstComboChanged in SelectedIndexChanged.
        // It is still true only when no filter kind matches the type passed in; the combo then
        // opens on the first kind.
        if (fbFirstComboChanged)
            this.cmbFilters.SelectedIndex = 0;
        // Subscribed only after all filters are built, so checks set while the constructors
        // pre-fill their lists reach no handler on the form.
        foreach (LinkFilter oFilter in cmbFilters.Items)
            oFilter.Changed += new LinkFilter.FilterChanged(this.mChanged);
    }
    /// <summary>
    /// Returns the selected instance itself, which stays registered with the localizer after the
    /// dialog closes.
    /// </summary>
    public void gPassData(ref LinkFilter oFilter) {
        oFilter = (LinkFilter)this.cmbFilters.SelectedItem;
    }
    protected override void mLocalize() {
        base.mLocalize();
        Briritor.Data.Localizer.gLocalize(133, 101, this);
        Briritor.Data.Localizer.gLocalize(133, 102, this.grbFilterType);
        Briritor.Data.Localizer.gLocalize(133, 102, this.grbFilterSetting);
    }

    private void cmbFilters_SelectedIndexChanged(object sender, System.EventArgs e) {
        // Only one filter panel is hosted at a time; each filter keeps its own panel, so switching
        // back shows its checks as they were left.
        this.pnlSetting.Controls.Clear();
        LinkFilter oFilter = (LinkFilter)this.cmbFilters.SelectedItem;
        System.Windows.Forms.Panel oPanel = oFilter.poPanel;
        this.pnlSetting.Controls.Add(oPanel);
        oPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblFilterDecription.Text = oFilter.psFilterDescription;
        if (fbFirstComboChanged)
            fbFirstComboChanged = false;
        else
            mChanged();
    }
    private void btnOK_Click(object sender, System.EventArgs e) {
        // A filter with nothing checked keeps the dialog open and shows a warning.
        if (((LinkFilter)(this.cmbFilters.SelectedItem)).gbSetFilter()) {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
        else
            Briritor.Data.Messages.MsgWarning("Set additional parameters of filter.");
    }

    private void frmEditLinkFilter_Closed(object sender, System.EventArgs e) {
        foreach (LinkFilter oFilter in cmbFilters.Items) {
            // The selected filter is skipped because it outlives the dialog through gPassData.
            if (oFilter == (LinkFilter)this.cmbFilters.SelectedItem) continue;
            oFilter.gUnregisteLocalizer();
        }
    }

    private void frmEditLinkFilter_Activated(object sender, System.EventArgs e) {
        // Focuses the combo only on the first activation, not each time the form regains focus.
        if (fbActivated) return;
        fbActivated = true;
        if (this.cmbFilters.CanFocus)
            this.cmbFilters.Focus();
    }
}
}
