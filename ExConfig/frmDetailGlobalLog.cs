/*
 * Shows a read-only rich-text log whose context menu has one entry for saving the log as an RTF
 * file. The constructor builds the designer controls, then adds the save menu item, then registers
 * mLocalize with the localizer, which replaces the menu text and the message templates. Text
 * arrives through gAppendText. Each time the menu opens, the item is enabled only if the box holds
 * text. Saving asks before overwriting an existing file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Quabemex.Components;
using Briritor.Data;
using Devices;

namespace ExConfig {
  public class frmDetailGlobalLog : Form {
		#region Attributes
		private static string fsLogFilter	= "rtf (*.rtf)|*.rtf";
		private static string fsLogExt		= ".rtf";
		/// <summary>
		/// Format template where {0} is the file name and {1} is the exception message. It is
		/// static, so mLocalize replaces it for every instance.
		/// </summary>
		private static string fsErrorDuringSave = "Error during save file [{0}].\r\nReason:\r\n{1}";
		private static string fsMsgFileExist		= "File [{0}] exists, overwrite?";
		public System.Windows.Forms.Panel pnlContainer;
		private System.Windows.Forms.RichTextBox rtbGlobalLog;
    private System.Windows.Forms.ContextMenu popGlobalLog;
		private Quabemex.Components.IconMenuItem miSaveLog;
		#endregion Attributes

		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDetailGlobalLog() {			
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			// Must follow InitializeComponent because it adds to popGlobalLog, which is created
			// there. It must also precede the registration below, because mLocalize touches
			// miSaveLog.
			mBuilMenu();   
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpIndependent);
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.rtbGlobalLog = new System.Windows.Forms.RichTextBox();
			this.popGlobalLog = new System.Windows.Forms.ContextMenu();
			this.pnlContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.Add(this.rtbGlobalLog);
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(292, 266);
			this.pnlContainer.TabIndex = 0;
			// 
			// rtbGlobalLog
			// 
			this.rtbGlobalLog.ContextMenu = this.popGlobalLog;
			this.rtbGlobalLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbGlobalLog.Location = new System.Drawing.Point(0, 0);
			this.rtbGlobalLog.Name = "rtbGlobalLog";
			this.rtbGlobalLog.ReadOnly = true;
			this.rtbGlobalLog.Size = new System.Drawing.Size(292, 266);
			this.rtbGlobalLog.TabIndex = 0;
			this.rtbGlobalLog.Text = "";
			this.popGlobalLog.Popup += new System.EventHandler(this.popGlobalLog_Popup);
			// 
			// frmDetailGlobalLog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.pnlContainer);
			this.Name = "frmDetailGlobalLog";
			this.Text = "frmDetailGlobalLog";
			this.Closed += new System.EventHandler(this.frmDetailGlobalLog_Closed);
			this.pnlContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

		#region Events Handling
		public void frmDetailGlobalLog_Closed(object sender, System.EventArgs e) {
		}
		private void miSaveLog_Click(object sender, System.EventArgs e) {
			mSaveLog();
		}
		#endregion Events Handling

		#region Public Methodes
		public void gAppendText(string sText, CDeviceHandler.HandlerInfoType hit) {
			Quabemex.Lib.gAppendFormatedTextToRichText(rtbGlobalLog, sText);
		}
		#endregion Public Methodes

		#region Definition of Menu
		private void mBuilMenu() {
			miSaveLog	= new Quabemex.Components.IconMenuItem("Save Log...", new EventHandler(miSaveLog_Click), Globals.poIcons.poIconSave, null);
			popGlobalLog.MenuItems.Add(miSaveLog);							
		}
		#endregion Definition of Menu

		#region private Methodes
		private void mSaveLog() {
			using(SaveFileDialog oDlg = new SaveFileDialog()) {
				// The dialog's own existence checks and overwrite prompt are off. The overwrite
				// question is asked after the extension is added, so it names the file that is
				// actually written.
				oDlg.CheckFileExists = false;
				oDlg.CheckPathExists = false;
				oDlg.OverwritePrompt = false;
				oDlg.InitialDirectory	= CInstallationDir.psExePath + "PRJ\\";
				oDlg.Filter						= fsLogFilter;
				oDlg.FilterIndex			= 0;
				DialogResult eResult 	= oDlg.ShowDialog();
				if(eResult == DialogResult.OK) {
					string sFileName = oDlg.FileName;
					// A name without an extension, such as "log", becomes "log.rtf" before the
					// existence check.
					if(Path.GetExtension(sFileName) == "") sFileName += fsLogExt;
					try {
						// Declining the overwrite question returns without saving. Any exception
						// from the check or from the save is reported as a warning with its
						// message.
						if(File.Exists(sFileName) && !Messages.MsgYN(string.Format(fsMsgFileExist, sFileName))) return;
						rtbGlobalLog.SaveFile(sFileName, System.Windows.Forms.RichTextBoxStreamType.RichText);
					} catch(Exception e) {
						Messages.MsgWarning(string.Format(fsErrorDuringSave, sFileName, e.Message));
					}
				}
			}
		}
		#endregion private Methodes

		#region Localization
		private void mLocalize()	{
			Localizer.gLocalize(131, 101, miSaveLog);
			fsErrorDuringSave	= Localizer.gsText(1000, 108, fsErrorDuringSave);
			fsMsgFileExist		= Localizer.gsText(1000, 165, fsMsgFileExist);
		}
		#endregion Localization

		#region Layout/Layout View
		public void gResetLayout() {
		}
		#endregion Layout/Layout View

		private void popGlobalLog_Popup(object sender, System.EventArgs e) {
			// Evaluated on each popup, so an empty log cannot be saved.
			miSaveLog.Enabled = rtbGlobalLog.TextLength > 0;
		}
  }
}
