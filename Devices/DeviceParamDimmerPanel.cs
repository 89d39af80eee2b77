/*
 * Provides the editor for a dimmer value: a GroupBox with three mode radio buttons (trackbar for
 * absolute, spinner for relative, On/Off buttons for binary). Each mode radio enables only its own
 * editor. gCreateControls must run before any field is used; the relative spinner, its radio and
 * its range label are created only when relative mode is not hidden, and otherwise stay null. All
 * change events are forwarded through peChanged with the panel as sender. The static labels
 * default to English and are replaced by DeviceParamDimmer's localizer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devices {
	#region DimmerPanel
	public class DeviceParamDimmerPanel : GroupBox {
		public const string csOn = "On";
		public const string csOff = "Off";
		public const string csAbsolute = "Absolute";
		public const string csRelative = "Relative";

		public RadioButton rbOff;
		public RadioButton rbOn;
		public Label lblPosition;
		public TrackBar trb;
		public RadioButton rbTrack;
		public RadioButton rbUpDown;
		public NumericUpDown upRelative;
		public RadioButton rbOnOff;
		public System.Windows.Forms.Panel pnlOnOff;
		public Label lblRelativeRange;
		/// <summary>
		/// May be null. Changed then raises nothing, which DeviceParamDimmer relies on while it
		/// initialises the panel.
		/// </summary>
		public EventHandler peChanged;
		private bool fbHiddenRelative = false;

		#region Constructor
		public DeviceParamDimmerPanel(bool bHiddenRelative) {
			this.fbHiddenRelative = bHiddenRelative;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Keeps the On/Off buttons in step with the level: 0 selects Off and anything above
		/// selects On. For example, 35 gives On. The resulting button change is ignored by
		/// rbOnOffButtons_CheckedChanged unless binary mode is active.
		/// </summary>
		private void trb_ValueChanged(object sender, EventArgs e) {
			lblPosition.Text = trb.Value + "%";
			if (trb.Value == 0) rbOff.Checked = true;
			if (trb.Value > 0) rbOn.Checked = true;
			this.Changed(sender, e);
		}

		private void rbTrack_CheckedChanged(object sender, EventArgs e) {
			trb.Enabled = rbTrack.Checked;
			this.Changed(sender, e);
		}

		private void rbUpDown_CheckedChanged(object sender, EventArgs e) {
			upRelative.Enabled = rbUpDown.Checked;
			lblRelativeRange.Enabled = rbUpDown.Checked;
			this.Changed(sender, e);
		}

		/// <summary>
		/// Entering binary mode snaps the trackbar to its Maximum or Minimum according to the
		/// selected button, so the absolute level agrees with the on/off state.
		/// </summary>
		private void rbOnOff_CheckedChanged(object sender, EventArgs e) {
			pnlOnOff.Enabled = rbOnOff.Checked;

			if (rbOnOff.Checked) {
				if (rbOn.Checked) trb.Value = trb.Maximum;
				if (rbOff.Checked) trb.Value = trb.Minimum;
			}

			this.Changed(sender, e);
		}

		/// <summary>
		/// Ignored outside binary mode. The literals 100 and 0 equal the trackbar's Maximum (set in
		/// gCreateControls) and its default Minimum.
		/// </summary>
		private void rbOnOffButtons_CheckedChanged(object sender, EventArgs e) {
			if (!rbOnOff.Checked) return;

			if (rbOn.Checked) trb.Value = 100;
			if (rbOff.Checked) trb.Value = 0;

			this.Changed(sender, e);
		}

		/// <summary>
		/// Reports the panel itself as sender instead of the inner control.
		/// </summary>
		private void Changed(object sender, EventArgs e) {
			if (peChanged != null) peChanged(this, e);
		}
		#endregion

		#region Layout
		/// <summary>
		/// The three mode radios share this GroupBox as parent, so WinForms makes them mutually
		/// exclusive. rbOn and rbOff sit in pnlOnOff and form their own exclusive pair.
		/// </summary>
		public void gCreateControls() {
			if (!fbHiddenRelative) {
				this.upRelative = new System.Windows.Forms.NumericUpDown();
				this.rbUpDown = new System.Windows.Forms.RadioButton();
				this.lblRelativeRange = new System.Windows.Forms.Label();
			}
			this.trb = new System.Windows.Forms.TrackBar();
			this.lblPosition = new System.Windows.Forms.Label();
			this.rbTrack = new System.Windows.Forms.RadioButton();
			this.rbOnOff = new System.Windows.Forms.RadioButton();
            this.pnlOnOff = new System.Windows.Forms.Panel();
            this.rbOn = new System.Windows.Forms.RadioButton();
            this.rbOff = new System.Windows.Forms.RadioButton();
            // Layout is suspended so that positions and sizes apply in one pass at ResumeLayout.
            this.pnlOnOff.SuspendLayout();
            this.SuspendLayout();
            // 
            // trb
            // 
            this.trb.Location = new System.Drawing.Point(16, 8);
            // A range of 0..100 makes the trackbar value a percentage directly.
            this.trb.Maximum = 100;
            this.trb.Name = "trb";
            this.trb.Size = new System.Drawing.Size(180, 42);
            this.trb.TabIndex = 0;
            this.trb.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trb.ValueChanged += new System.EventHandler(this.trb_ValueChanged);
            // 
            // lblPosition
            // 
            this.lblPosition.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblPosition.Location = new System.Drawing.Point(60, 32);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(80, 16);
            this.lblPosition.TabIndex = 1;
            this.lblPosition.Text = "100%";
            this.lblPosition.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			if (!fbHiddenRelative) {
            // 
				// numericUpDown1
			this.upRelative.Location = new System.Drawing.Point(24, 56);
				System.Windows.Forms.NumericUpDown numericUpDown1 = this.upRelative;
				int[] intArray1 = new int[] { 100, 0, 0, -2147483648 };
				numericUpDown1.Minimum = new decimal(intArray1);
			this.upRelative.Name = "upRelative";
			this.upRelative.Size = new System.Drawing.Size(56, 20);
			this.upRelative.TabIndex = 2;
				System.Windows.Forms.NumericUpDown numericUpDown2 = this.upRelative;
				int[] intArray2 = new int[] { 50, 0, 0, -2147483648 };
				numericUpDown2.Value = new decimal(intArray2);
			this.upRelative.ValueChanged += new System.EventHandler(this.Changed);
				// Both limits are widened to the full int range after the initial value is set, so
				// the spinner accepts any integer. The 0..100 limit comes from
				// DeviceParamDimmer.gbCheckValue.
				this.upRelative.Minimum = new decimal(int.MinValue);
				this.upRelative.Maximum = new decimal(int.MaxValue);
            // 
            // lblRange
            // 
				this.lblRelativeRange.Text = "(0 - 100)";
				this.lblRelativeRange.AutoSize = true;
				this.lblRelativeRange.Location = new Point(84, 58);
			}

			// 
            // rbTrack
            // 
            this.rbTrack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbTrack.Location = new System.Drawing.Point(8, 12);
            this.rbTrack.Name = "rbTrack";
            this.rbTrack.Size = new System.Drawing.Size(16, 16);
            this.rbTrack.TabIndex = 5;
            this.rbTrack.CheckedChanged += new System.EventHandler(this.rbTrack_CheckedChanged);

			if (!fbHiddenRelative) {
				// 
				// rbUpDown
				// 
				this.rbUpDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.rbUpDown.Location = new System.Drawing.Point(8, 58);
            this.rbUpDown.Name = "rbUpDown";
            this.rbUpDown.Size = new System.Drawing.Size(16, 16);
            this.rbUpDown.TabIndex = 6;
            this.rbUpDown.CheckedChanged += new System.EventHandler(this.rbUpDown_CheckedChanged);
			}
			// 
            // rbOnOff
            // 
            this.rbOnOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			int iTopOnOff;
			// Without the relative row, the on/off row moves up by 50 pixels (48 for the panel),
			// matching the shorter height chosen in goCreateControl.
			iTopOnOff = (this.fbHiddenRelative) ? 50 : 100;
			this.rbOnOff.Location = new System.Drawing.Point(8, iTopOnOff);
            this.rbOnOff.Name = "rbOnOff";
            this.rbOnOff.Size = new System.Drawing.Size(16, 16);
            this.rbOnOff.TabIndex = 7;
            this.rbOnOff.CheckedChanged += new System.EventHandler(this.rbOnOff_CheckedChanged);
            // 
            // pnlOnOff
            // 
            this.pnlOnOff.Controls.Add(this.rbOff);
            this.pnlOnOff.Controls.Add(this.rbOn);
			int iPnlTopOnOff;
			iPnlTopOnOff = (this.fbHiddenRelative) ? 48 : 96;
			this.pnlOnOff.Location = new System.Drawing.Point(24, iPnlTopOnOff);
            this.pnlOnOff.Name = "pnlOnOff";
            this.pnlOnOff.Size = new System.Drawing.Size(170, 24);
            this.pnlOnOff.TabIndex = 10;
            // 
            // radioButton5
            // 
            this.rbOff.Appearance = System.Windows.Forms.Appearance.Button;
            // Starts in Off, so until a value is applied the On/Off state matches a trackbar at 0.
            this.rbOff.Checked = true;
            this.rbOff.Location = new System.Drawing.Point(5, 0);
            this.rbOff.Name = "radioButton5";
            this.rbOff.Size = new System.Drawing.Size(75, 23);
            this.rbOff.TabIndex = 11;
            this.rbOff.TabStop = true;
            // The button text comes from the static label at creation time. Later localization
            // does not update panels that already exist.
            this.rbOff.Text = psOff;
            this.rbOff.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbOff.CheckedChanged += new System.EventHandler(this.rbOnOffButtons_CheckedChanged);
            // 
            // radioButton4
            // 
            this.rbOn.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbOn.Location = new System.Drawing.Point(85, 0);
            this.rbOn.Name = "radioButton4";
            this.rbOn.Size = new System.Drawing.Size(75, 23);
            this.rbOn.TabIndex = 10;
            this.rbOn.Text = psOn;
            this.rbOn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbOn.CheckedChanged += new System.EventHandler(this.rbOnOffButtons_CheckedChanged);

			if (!fbHiddenRelative) {
				this.Controls.Add(this.rbUpDown);
				this.Controls.Add(this.upRelative);
			}
            this.Controls.Add(this.pnlOnOff);
            this.Controls.Add(this.rbOnOff);
            this.Controls.Add(this.rbTrack);
            this.Controls.Add(this.lblPosition);
            this.Controls.Add(this.lblRelativeRange);
            this.Controls.Add(this.trb);
            this.pnlOnOff.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		#region Localize
		/// <summary>
		/// Shared by every panel. DeviceParamDimmer.mLocalize overwrites these, and
		/// DeviceParamDimmer.ToString reads them.
		/// </summary>
		public static string psOn = csOn;
		public static string psOff = csOff;
		public static string psAbsolute = csAbsolute;
		public static string psRelative = csRelative;
	#endregion
	}
	#endregion
}
