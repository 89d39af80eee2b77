/*
 * Builds and drives a group box of M@H settings, where three combo boxes each keep a picture box
 * beside them showing the icon of their current selection. gCreateControls must run first: it
 * stores the image list and the control list that the handlers read, creates and places the
 * controls, and hooks the handlers. The group and control combos take the image at their selected
 * ParamItem's iIconIndex. The favorites combo holds CMHDatapoint entries and finds its icon
 * through the ParamItem in the control list whose iValue matches the datapoint's piControl.
 * DeviceParamMHItem is a plain settings record with a copy method and two derived properties.
 */
namespace Devices {
using System;  
using System.Drawing;  
using System.Windows.Forms;
using System.Collections;  


public class DeviceParamMHPanel : GroupBox {
    /// <summary>
    /// gCreateControls puts the static ps texts on the controls. Because they are not const, they
    /// can be reassigned before the controls are built, while the cs constants keep the default
    /// texts.
    /// </summary>
    public static string psMHEnable = "Enable M@H";
    public static string psMHMode = "M@H mode";
    public static string psMHUserControl = "M@H user control";
    public static string psMHFunctionGroup = "Function group";
    public static string psMHText = "M@H Text";
    public static string psMHDisabled = "disabled";
    public static string psMHFavorite = "Favorites";

    public const string csMHEnable = "Enable M@H";
    public const string csMHMode = "M@H mode";
    public const string csMHUserControl = "M@H user control";
    public const string csMHFunctionGroup = "Function group";
    public const string csMHText = "M@H Text";
    public const string csMHDisabled = "disabled";
    public const string csMHFavorite = "Favorites";

    public CheckBox cbEnableMH;
    public ComboBox cmbMHMode;
    public ComboBox cmbControlIcon;
    public ComboBox cmbFavorites;
    public Label lblFavorites;
    public Label lblMHMode;
    public Label lblMHParam;
    public Label lblGroup;
    public Label lblText;
    public TextBox edtMHText;
    public ComboBox cmbGroup;
    public PictureBox imgGroup,imgControl, imgFavorites;

    /// <summary>
    /// Images indexed by ParamItem.iIconIndex. The list is set by gCreateControls and read by all
    /// three selection handlers.
    /// </summary>
    ArrayList           foImages;
    /// <summary>
    /// ParamItem list that cmbFavoritesChanged searches by iValue to turn a datapoint's piControl
    /// into an icon.
    /// </summary>
    ArrayList           foControls;

    /// <summary>
    /// The image is cleared first, so no selection, or an item without an icon (iIconIndex -1),
    /// leaves the box blank rather than showing the previous icon.
    /// </summary>
    void cmbGroupChanged(object sender, System.EventArgs e) {
        imgGroup.Image = null;

        if(cmbGroup.SelectedIndex==-1) return;

        // Every item in cmbGroup must be a ParamItem, or this cast throws InvalidCastException.
        ParamItem oItem =  (ParamItem)cmbGroup.Items[cmbGroup.SelectedIndex];

        if(oItem.iIconIndex==-1) return;

        // iIconIndex must be a valid position in foImages, or the ArrayList indexer throws
        // ArgumentOutOfRangeException.
        imgGroup.Image = (Image) foImages[oItem.iIconIndex];
    }

    void cmbControlChanged(object sender, System.EventArgs e) {
        imgControl.Image = null;

        if(cmbControlIcon.SelectedIndex==-1) return;

        ParamItem oItem =  (ParamItem) cmbControlIcon.Items[cmbControlIcon.SelectedIndex];

        if(oItem.iIconIndex==-1) return;

        imgControl.Image = (Image) foImages[oItem.iIconIndex];
    }

    /// <summary>
    /// The favorites list holds CMHDatapoint items, not ParamItems. The icon is resolved indirectly
    /// through the control list.
    /// </summary>
    void cmbFavoritesChanged(object sender, System.EventArgs e) {
        imgFavorites.Image = null;

        if(cmbFavorites.SelectedIndex==-1) return;

        CMHDatapoint oDp =  (CMHDatapoint) cmbFavorites.Items[cmbFavorites.SelectedIndex];

        if(oDp.piControl==-1) return;

        // Entries with a matching iValue but no icon are skipped, and the first match that has an
        // icon wins. For example, with piControl 3 and control entries (iValue 3, icon -1)
        // followed by (iValue 3, icon 5), the image at index 5 is shown.
        foreach(ParamItem oItem in foControls)

            if(oItem.iValue==oDp.piControl && oItem.iIconIndex!=-1) {
                imgFavorites.Image = (Image) foImages[oItem.iIconIndex];
                break;
            }
     }

    /// <summary>
    /// Stores the two lists for the handlers, then creates and lays out every child control. The
    /// combo boxes span x 204 to 360 and their preview picture boxes start at x 360, so each
    /// preview sits at the right end of its row.
    /// </summary>
    public void gCreateControls(ArrayList oImages, ArrayList oControls) {
        foImages = oImages;
        foControls = oControls;

        this.cbEnableMH = new CheckBox();
        this.cmbMHMode = new ComboBox();
        this.cmbControlIcon = new ComboBox();
        this.lblMHMode = new Label();
        this.lblMHParam = new Label();
        this.lblGroup = new Label();
        this.cmbGroup = new ComboBox();
        this.edtMHText = new TextBox();
        this.lblText = new Label();
        this.imgControl = new PictureBox();
        this.imgGroup = new PictureBox();

        this.imgFavorites = new PictureBox();
        this.cmbFavorites = new ComboBox();
        this.lblFavorites = new Label();

        // Layout is suspended while the controls are positioned and added, so the group box is not
        // laid out once per change.
        this.SuspendLayout();

        this.cbEnableMH.FlatStyle = FlatStyle.System;
        this.cbEnableMH.Location = new Point( 8, 0 );
        this.cbEnableMH.Name = "cbEnableMH";
        this.cbEnableMH.Size = new Size( 150, 16 );
        this.cbEnableMH.TabIndex = 0;
        this.cbEnableMH.Text = psMHEnable;

        imgGroup.Location = new System.Drawing.Point(360, 60);
        imgGroup.Size = new System.Drawing.Size(30, 20);

        imgControl.Location = new System.Drawing.Point(360, 88);
        imgControl.Size = new System.Drawing.Size(40, 20);

        imgFavorites.Location = new System.Drawing.Point(360, 115);
        imgFavorites.Size = new System.Drawing.Size(40, 20);

        this.cmbMHMode.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cmbMHMode.Location = new Point( 4, 32 );
        this.cmbMHMode.Name = "cmbMHStyle";
        this.cmbMHMode.Size = new Size( 196, 21 );
        this.cmbMHMode.TabIndex = 2;

        this.cmbControlIcon.Location = new Point( 204, 88 );
        this.cmbControlIcon.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cmbControlIcon.Name = "cmbParamIcon";
        this.cmbControlIcon.Size = new Size( 156, 21 );
        this.cmbControlIcon.TabIndex = 8;
        this.cmbControlIcon.Text = "";
        // The handler is hooked after the initial Text setup, so only later selection changes,
        // such as filling and selecting items, update imgControl.
        cmbControlIcon.SelectedIndexChanged += new EventHandler(this.cmbControlChanged);

        this.lblMHMode.AutoSize = true;
        this.lblMHMode.Location = new Point( 4, 16 );
        this.lblMHMode.Name = "lblMHMode";
        this.lblMHMode.Size = new Size( 60, 16 );
        this.lblMHMode.TabIndex = 1;
        this.lblMHMode.Text = psMHMode;
        this.lblMHMode.BackColor = Color.Transparent;

        this.lblMHParam.Location = new Point( 4, 92 );
        this.lblMHParam.Name = "lblMHParam";
        this.lblMHParam.Size = new Size( 100, 16 );
        this.lblMHParam.TabIndex = 7;
        this.lblMHParam.Text = psMHUserControl;
        this.lblMHParam.AutoSize = true;
        this.lblMHParam.BackColor = Color.Transparent;

        this.lblGroup.Location = new Point( 4, 64 );
        this.lblGroup.Name = "lblGroup";
        this.lblGroup.Size = new Size( 100, 16 );
        this.lblGroup.TabIndex = 5;
        this.lblGroup.Text = psMHFunctionGroup;
        this.lblGroup.AutoSize = true;
        this.lblGroup.BackColor = Color.Transparent;

        this.lblText.Location = new Point( 204, 16 );
        this.lblText.Name = "lblText";
        this.lblText.Size = new Size( 100, 16 );
        this.lblText.TabIndex = 3;
        this.lblText.Text = psMHText;
        this.lblText.AutoSize = true;
        this.lblText.BackColor = Color.Transparent;

        this.edtMHText.Location = new Point( 204, 32 );
        this.edtMHText.Name = "edtText";
        this.edtMHText.Size = new Size( 196, 16 );
        this.edtMHText.TabIndex = 4;
        this.edtMHText.Text = "";
        // The M@H text is limited to the web server's name size only when a server object exists.
        // Otherwise the TextBox default limit of 32767 stays.
        if(CApplication.poApp.poWwwServer!=null) this.edtMHText.MaxLength = CApplication.poApp.poWwwServer.piNameSize;

        this.cmbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cmbGroup.Location = new Point( 204, 60 );
        this.cmbGroup.Name = "cmbGroup";
        this.cmbGroup.Size = new Size( 156, 21 );
        this.cmbGroup.TabIndex = 6;

        this.cmbGroup.SelectedIndexChanged += new EventHandler(this.cmbGroupChanged);

        this.cmbFavorites.Location = new Point( 204, 115 );
        this.cmbFavorites.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cmbFavorites.Name = "cmbFavorites";
        this.cmbFavorites.Size = new Size( 156, 21 );
        this.cmbFavorites.TabIndex = 10;
        this.cmbFavorites.Text = "";
        cmbFavorites.SelectedIndexChanged += new EventHandler(this.cmbFavoritesChanged);

        this.lblFavorites.Location = new Point( 4, 115 );
        this.lblFavorites.Name = "lblMHParam";
        this.lblFavorites.Size = new Size( 100, 16 );
        this.lblFavorites.TabIndex = 9;
        this.lblFavorites.Text = psMHFavorite;
        this.lblFavorites.AutoSize = true;
        this.lblFavorites.BackColor = Color.Transparent;

        this.Controls.Add(this.lblFavorites);
        this.Controls.Add(this.cmbFavorites);

        this.Controls.Add(this.lblText);
        this.Controls.Add(this.edtMHText);
        this.Controls.Add(this.cbEnableMH);
        this.Controls.Add(this.lblMHParam);
        this.Controls.Add(this.lblMHMode);
        this.Controls.Add(this.cmbControlIcon);
        this.Controls.Add(this.cmbMHMode);
        this.Controls.Add(this.cmbGroup);
        this.Controls.Add(this.lblGroup);
        this.Controls.Add(imgGroup);
        this.Controls.Add(imgControl);
        this.Controls.Add(imgFavorites);
        // false skips an immediate layout pass; all positions here are absolute.
        this.ResumeLayout(false);
    }
}
/// <summary>
/// M@H settings for one item. iGroupData and iControlData are 16-bit, while the mode data is an int
/// that piControlType folds into 16 bits.
/// </summary>
public class DeviceParamMHItem {
    public bool         bEnabled;
    public int          iMode;
    public int          iModeData;
    public int          iGroup;
    public int          iControl;
    public ushort       iGroupData;
    public ushort       iControlData;
    public string       sText;
    public string       sDisable;
    public ArrayList    oControlsEnabled;
    public string       sFavorite;

    /// <summary>
    /// Copies the settings from another item and ignores null. oControlsEnabled is a reference
    /// assignment, so both items then share one list. sDisable is not copied.
    /// </summary>
    public void         gAssign         (DeviceParamMHItem oItem) {
        if(oItem==null) return;

        iMode = oItem.iMode;
        iModeData = oItem.iModeData;
        bEnabled = oItem.bEnabled;
        iGroup = oItem.iGroup;
        iControl = oItem.iControl;
        iGroupData = oItem.iGroupData;
        iControlData = oItem.iControlData;
        sText = oItem.sText;
        oControlsEnabled = oItem.oControlsEnabled;
        sFavorite = oItem.sFavorite;
    }

    /// <summary>
    /// Bitwise OR of control data and mode data, cut to the low 16 bits. For example, iControlData
    /// 0x0010 with iModeData 0x0002 gives 0x0012, and iModeData 0x10002 gives the same 0x0012.
    /// </summary>
    public ushort       piControlType {
        get { return (ushort)(iControlData | iModeData); }
    }

    /// <summary>
    /// True only for mode 2. Every other mode value counts as writable.
    /// </summary>
    public bool         pbReadOnly {
        get{ return iMode == 2; }
    }

 /// <summary>
 /// Lists ten fields in declaration order, comma separated, with a trailing space. oControlsEnabled
 /// is left out, and null strings format as empty.
 /// </summary>
 public override  string ToString    () {
     string sFormat = "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9} ";

     object[] oTokens = new object[]{bEnabled, iMode, iModeData, iGroup, iControl, iGroupData, iControlData, sText, sDisable, sFavorite };

     return string.Format(sFormat, oTokens);
 }
}

public class CMHDatapoint {
    public string psId;
    public string psName;
    public int piValueType;
    public int piSystemType;
    public int piControl;
    public bool pbSelectable;
    public string psKeyPacket;
    public string psKeyChannel;
    public string psFunction;
    public bool pbFeedback;
    public bool pbLocalHidden;
    public bool pbWebHidden;
    public int piWebMin;
    public int piWebMax;

    /// <summary>
    /// A combo box shows this text for the entry, so a datapoint without a name shows up as blank.
    /// </summary>
    public override string ToString() {
        return psName == null? "": psName;
    }
}
}
