/*
 * Shows one media command choice and its direct command text, labelled as command 1 or command 2.
 * gCreateControls must run first. gFillComboBox then ties the panel to an external device combo
 * box and fills the command list from the selected MediaCmdDeviceItem's poItems. Each later device
 * change refills the list with nothing selected and the text cleared. A command selection or text
 * edit raises peChanged, and gGetData reads back the chosen value and text.
 */
namespace Devices {
using System;  
using System.Drawing;  
using System.Windows.Forms;  

public class DeviceParamMediaCmdPanel : Panel {
    public static string psCommand1 = "Command 1";
    public static string psDirectCommand1 = "Direct command 1";

    public static string psCommand2 = "Command 2";
    public static string psDirectCommand2 = "Direct command 2";

    public const string csCommand1 = "Command 1";
    public const string csDirectCommand1 = "Direct command 1";

    public const string csCommand2 = "Command 2";
    public const string csDirectCommand2 = "Direct command 2";

    private ComboBox cmbCommand;
    private TextBox edtDirectCommand;
    private Label lblCommand;
    private Label lblDirectCommand;

    /// <summary>
    /// Raised with this panel as sender whenever the command selection or the direct text changes,
    /// including changes made while filling.
    /// </summary>
    public EventHandler peChanged;

    /// <summary>
    /// Sets the text, clears the command list and disables the text box, then adds each ParamItem
    /// in the SortedList's key order. If several items have iValue equal to iSelected, the last one
    /// stays selected. Selecting an item fires cmbCommand_SelectedIndexChanged, which can enable
    /// the text box again.
    /// </summary>
    void mFillCommandCombo(ComboBox cmbDevices, int iSelected, string sDirectCommand) {
        MediaCmdDeviceItem oDevice = null;
        System.Collections.SortedList oCommands = null;

        if(cmbDevices.SelectedIndex>-1) {
            oDevice = cmbDevices.Items[cmbDevices.SelectedIndex] as MediaCmdDeviceItem;
            if(oDevice!=null) oCommands = oDevice.poItems;
        }

        edtDirectCommand.Text = sDirectCommand;

        cmbCommand.Items.Clear();
        edtDirectCommand.Enabled = false;

        // With no device selected, or a selected item that is not a MediaCmdDeviceItem, the list
        // stays empty and the text box disabled.
        if(oCommands==null) return;

        foreach(ParamItem oItem in oCommands.Values) {
            int i;

            i = cmbCommand.Items.Add(oItem);

            if(oItem.iValue==iSelected) cmbCommand.SelectedIndex = i;
        }
    }

    public void gFillComboBox(ComboBox cmbDevices, string sDeviceId, int iSelected, string sDirectCommand) {
        // Each call adds one more subscription to the device combo box, so later device changes
        // refill once per call.
        cmbDevices.SelectedIndexChanged += new EventHandler(cmbDevices_SelectedIndexChanged);

        mFillCommandCombo(cmbDevices, iSelected, sDirectCommand);
    }

    void cmbDevices_SelectedIndexChanged(object sender, System.EventArgs e) {
        // -1 leaves no command selected, and a null text clears the direct command box.
        mFillCommandCombo(sender as ComboBox, -1, null);
    }

    void cmbCommand_SelectedIndexChanged(object sender, System.EventArgs e) {
        Changed(sender, e);

        edtDirectCommand.Enabled = false;

        if( cmbCommand.SelectedIndex==-1 ) return;

        ParamItem oItem =  (ParamItem)cmbCommand.Items[cmbCommand.SelectedIndex];

        if(oItem==null) return;

        // Only a command whose sData is the empty string allows direct text. The box stays
        // disabled for a null sData as well as for any other value.
        if(oItem.sData=="") edtDirectCommand.Enabled = true;
    }

    /// <summary>
    /// Returns 0 and "" when no command is selected. Otherwise it returns the command's iValue and
    /// the current text, even when the text box is disabled.
    /// </summary>
    public void gGetData(out int iValue, out string sDirectCmd) {
        iValue = 0;
        sDirectCmd = "";

        if(cmbCommand.SelectedIndex==-1) return;

        ParamItem oItem = (ParamItem)cmbCommand.Items[cmbCommand.SelectedIndex];

        if(oItem==null) return;

        iValue = oItem.iValue;

        sDirectCmd = edtDirectCommand.Text;
    }

    void edtDirectCommand_TextChanged(object sender, System.EventArgs e) {
        Changed(sender, e);
    }

    void Changed(object sender, EventArgs e) {
        if( peChanged!=null ) peChanged(this, e);
    }

    public void gCreateControls(bool bFirst, bool bReadOnly) {
        this.cmbCommand = new ComboBox();
        this.edtDirectCommand = new TextBox();
        this.lblCommand = new Label();
        this.lblDirectCommand = new Label();

        this.SuspendLayout();

        this.cmbCommand.Location = new Point( 4, 24 );
        this.cmbCommand.Name = "cmbCommand";
        // Widths come from the panel's Width at the time of this call, so the panel must be sized
        // first.
        this.cmbCommand.Size = new Size( this.Width - 18, 21 );
        this.cmbCommand.TabIndex = 1;
        this.cmbCommand.SelectedIndexChanged += new EventHandler(this.cmbCommand_SelectedIndexChanged);
        this.cmbCommand.DropDownStyle = ComboBoxStyle.DropDownList;
        // Read-only mode disables the combo box but only marks the text box ReadOnly, so the text
        // can still be selected and copied.
        this.cmbCommand.Enabled = !bReadOnly;

        this.lblCommand.AutoSize = true;
        this.lblCommand.FlatStyle = FlatStyle.Flat;
        this.lblCommand.Location = new Point( 4, 10 );
        this.lblCommand.Name = "lblCommand";
        this.lblCommand.Size = new Size( 87, 16 );
        this.lblCommand.TabIndex = 0;
        this.lblCommand.Text = bFirst? psCommand1 : psCommand2;

        this.lblDirectCommand.AutoSize = true;
        this.lblDirectCommand.FlatStyle = FlatStyle.Flat;
        this.lblDirectCommand.Location = new Point( 4, 50 );
        this.lblDirectCommand.Name = "lblDirectCommand";
        this.lblDirectCommand.Size = new Size( 87, 16 );
        this.lblDirectCommand.TabIndex = 2;
        this.lblDirectCommand.Text = bFirst? psDirectCommand1 : psDirectCommand2;

        this.edtDirectCommand.Location = new Point( 4, 66 );
        this.edtDirectCommand.Name = "edtDirectCommand";
        this.edtDirectCommand.Size = new Size( this.Width - 18, 20 );
        this.edtDirectCommand.TabIndex = 3;
        this.edtDirectCommand.Text = "";
        this.edtDirectCommand.TextChanged += new EventHandler(this.edtDirectCommand_TextChanged);
        this.edtDirectCommand.ReadOnly = bReadOnly;

        this.Controls.Add(edtDirectCommand);
        this.Controls.Add(cmbCommand);
        this.Controls.Add(lblDirectCommand);
        this.Controls.Add(lblCommand);

        this.ResumeLayout(false);
    }
}

}
