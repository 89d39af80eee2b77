/*
 * Shows tips one at a time from an RTF file in which each tip is an RTF bookmark. gShowDialog
 * opens the dialog only if a tip file is set, exists and giLoadDoc finds at least one bookmark. On
 * first activation a random tip is shown, and Next and Previous wrap around. Each shown tip is the
 * text before the first bookmark, plus that tip's span, plus the text after the last bookmark, so
 * the RTF header and closing stay intact. Closing saves the show-on-start choice and the window
 * position to the active desktop.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Quabemex;
using Briritor.Data;

namespace ExConfig
{
	/// <summary>
	/// Summary description for frmTips.
	/// </summary>
	public class frmTips : frmBasic
		{
		private System.Windows.Forms.Panel pnlBrowser;
		private System.Windows.Forms.Button btnNextTip;
		private System.Windows.Forms.CheckBox cbShowTips;
		private System.Windows.Forms.RichTextBox rtfEdit;
		/// <summary>
		/// CRtfBookmark entries in file order. Each covers its start marker through the end of its
		/// end marker.
		/// </summary>
		private ArrayList foBookmarks;
		private string fsRtf;
		private System.Windows.Forms.Button btnClose;
	private bool fbActivated = false;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnHelp;
	/// <summary>
	/// Index of the tip on screen. Next and Previous step from it.
	/// </summary>
	private int fiTextIndex;
	private string csDesktopSection = "frmTips";

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

		public frmTips()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

	/// <summary>
	/// The file is checked here and again in giLoadDoc. If no bookmarks are found, the dialog is
	/// disposed without being shown.
	/// </summary>
	public static void gShowDialog()
	{
		if (Briritor.Data.Localizer.psTipFile == null || Briritor.Data.Localizer.psTipFile == "")
			return;

		string sFile = CInstallationDir.psExePath + @"HTM\" + Briritor.Data.Localizer.psTipFile;

		if(!File.Exists(sFile))
			Briritor.Data.Messages.MsgFileNotExist(sFile);
		else 
			using (frmTips dlg = new frmTips())
			{
			if (dlg.giLoadDoc() > 0)
				dlg.ShowDialog();
			}
		}	
		

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlBrowser = new System.Windows.Forms.Panel();
			this.rtfEdit = new System.Windows.Forms.RichTextBox();
			this.btnNextTip = new System.Windows.Forms.Button();
			this.cbShowTips = new System.Windows.Forms.CheckBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnPrev = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.pnlBrowser.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlBrowser
			// 
			this.pnlBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlBrowser.Controls.Add(this.rtfEdit);
			this.pnlBrowser.Location = new System.Drawing.Point(0, 0);
			this.pnlBrowser.Name = "pnlBrowser";
			this.pnlBrowser.Size = new System.Drawing.Size(636, 312);
			this.pnlBrowser.TabIndex = 0;
			// 
			// rtfEdit
			// 
			this.rtfEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtfEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.rtfEdit.Location = new System.Drawing.Point(0, 0);
			this.rtfEdit.Name = "rtfEdit";
			this.rtfEdit.Size = new System.Drawing.Size(636, 312);
			this.rtfEdit.TabIndex = 0;
			this.rtfEdit.Text = "";
			// 
			// btnNextTip
			// 
			this.btnNextTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNextTip.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNextTip.Location = new System.Drawing.Point(392, 320);
			this.btnNextTip.Name = "btnNextTip";
			this.btnNextTip.TabIndex = 2;
			this.btnNextTip.Text = "Next tip";
			this.btnNextTip.Click += new System.EventHandler(this.btnNextTip_Click);
			// 
			// cbShowTips
			// 
			this.cbShowTips.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbShowTips.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbShowTips.Location = new System.Drawing.Point(8, 320);
			this.cbShowTips.Name = "cbShowTips";
			this.cbShowTips.Size = new System.Drawing.Size(212, 24);
			this.cbShowTips.TabIndex = 0;
			this.cbShowTips.Text = "Show tips on start";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(552, 320);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click_1);
			// 
			// btnPrev
			// 
			this.btnPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrev.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPrev.Location = new System.Drawing.Point(312, 320);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.TabIndex = 1;
			this.btnPrev.Text = "Previous tip";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Location = new System.Drawing.Point(472, 320);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmTips
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(636, 350);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnPrev);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.cbShowTips);
			this.Controls.Add(this.btnNextTip);
			this.Controls.Add(this.pnlBrowser);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "frmTips";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Did you know...";
			this.Load += new System.EventHandler(this.frmTips_Load);
			this.Closed += new System.EventHandler(this.frmTips_Closed);
			this.Activated += new System.EventHandler(this.frmTips_Activated);
			this.pnlBrowser.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion	

	#region Localizer
	/// <summary>
	/// Button captions come from catalog 1 and the tips catalog, and the window title comes from
	/// the tips catalog.
	/// </summary>
	protected override void mLocalize()
		{
		Briritor.Data.Localizer.gLocalize(1, (int)Localizer.EnumCommonButtons.btnHelp, btnHelp);

		Briritor.Data.Localizer.gLocalize(Catalog.ciCatalogTips, (int)ctrlLocalizer.EnumTips.btnOpenNextTip, btnNextTip);
		Briritor.Data.Localizer.gLocalize(Catalog.ciCatalogTips, (int)ctrlLocalizer.EnumTips.btnOpenPrevTip, btnPrev);
		Briritor.Data.Localizer.gLocalize(Catalog.ciCatalogTips, (int)ctrlLocalizer.EnumTips.cbTipOnStart, cbShowTips);

		Briritor.Data.Localizer.gLocalize(1, (int)Localizer.EnumCommonButtons.btnClose, btnClose);

		this.Text = Briritor.Data.Localizer.gsText(Catalog.ciCatalogTips, (int)ctrlLocalizer.EnumTips.wTipOfTheDay);
		}
	#endregion

	#region FormLoad
	private void frmTips_Load(object sender, System.EventArgs e)
		{
		Assembly assembly = Assembly.GetExecutingAssembly();
		Icon = new Icon(assembly.GetManifestResourceStream("ExConfig.App.ico"));
		cbShowTips.Checked = Globals.poOptions.pbShowTipsOnStart;

		Desktop oDsk = Globals.goDesktops.poActive;
		// Falls back to the form's designer size and location when the desktop has no saved
		// formpos.
		Position oPos = oDsk.goReadPosition(csDesktopSection, "formpos", new Position(this.Size, this.Location, 0), true);

		this.Location = oPos.goLocation();
		this.Size = oPos.goSize();
		mLocalize();
		}

#endregion

/// <summary>
/// Finds each {\*\bkmkstart name} marker and takes the name up to the next closing brace. It then
/// searches forward for the matching {\*\bkmkend name}. The scan stops at the first start marker
/// with no brace or no matching end, but keeps the bookmarks already found. Returns the count.
/// </summary>
public int giLoadDoc()
	{
	foBookmarks = new ArrayList();
	
	string sFile = CInstallationDir.psExePath + @"HTM\" + Briritor.Data.Localizer.psTipFile;

	if(!File.Exists(sFile))
		{
		Briritor.Data.Messages.MsgFileNotExist(sFile);
		return 0;
		}

	fsRtf = ZipHandler.gsLoadZipFileAnsi(sFile);

	const string csBookMarkStart = @"{\*\bkmkstart ";
	const string csBookMarkEndText = @"{\*\bkmkend ";

	int iTest = 0;

	while(true)
		{
		int iStart = fsRtf.IndexOf(csBookMarkStart, iTest);

		if(iStart < 0)
			break;
		int iTextStart = iStart + csBookMarkStart.Length;

		int iBookMarkNameEnd = fsRtf.IndexOf("}", iStart + csBookMarkStart.Length);

		if(iBookMarkNameEnd < 0)
			break;

		string sBookmarkName = fsRtf.Substring(iTextStart, iBookMarkNameEnd - iTextStart);
		string sBookmarkEnd = csBookMarkEndText + sBookmarkName + "}";
		
		int iEnd = fsRtf.IndexOf(sBookmarkEnd, iStart);

		if(iEnd < 0)
			break;

		CRtfBookmark oBookmark = new CRtfBookmark();
		oBookmark.piStartPosition = iStart;
		// The span ends after the end marker itself. For "{\*\bkmkstart T1}x{\*\bkmkend T1}" at
		// offset 0, the end is 18 + 15 = 33.
		oBookmark.piEndPosition = iEnd + sBookmarkEnd.Length;
		oBookmark.psName = sBookmarkName;

		foBookmarks.Add(oBookmark);

		// Resumes just after the name, not after iEnd, so a bookmark nested inside another tip's
		// span is also collected.
		iTest = iBookMarkNameEnd;
		}

	return foBookmarks.Count;
	}

	private void btnOK_Click(object sender, System.EventArgs e)
		{
		Close();
		}

	private void btnClose_Click(object sender, System.EventArgs e)
		{
		Close();
		}

	/// <summary>
	/// Relies on bookmarks being in ascending order. Example: with tips at 100–150 and 150–200 in a
	/// 220-character text, index 1 yields characters 0–99, 150–199 and 200–219. An index outside
	/// the list throws from the ArrayList.
	/// </summary>
	private void mDisplayText(int iTextIndex)
		{
		fiTextIndex = iTextIndex;
		rtfEdit.ReadOnly = true;

		if (this.foBookmarks.Count == 0)
			{
			rtfEdit.Text = "";
			return;
			}

		string sRtf = fsRtf.Substring(0, ((CRtfBookmark)this.foBookmarks[0]).piStartPosition);

		CRtfBookmark oItem = (CRtfBookmark)this.foBookmarks[iTextIndex];
		sRtf += fsRtf.Substring(oItem.piStartPosition, oItem.piEndPosition - oItem.piStartPosition);
		sRtf += fsRtf.Substring(((CRtfBookmark)this.foBookmarks[foBookmarks.Count - 1]).piEndPosition);

		rtfEdit.Rtf = sRtf;
		}

	/// <summary>
	/// Runs once. Refresh paints the form before the first tip loads, and Random.Next(n) picks from
	/// 0 to n-1.
	/// </summary>
	private void frmTips_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated)
				return;

		this.Refresh();
		fbActivated = true;

		Random RandNum = new Random();
		mDisplayText(RandNum.Next(this.foBookmarks.Count));
		}

	private void btnNextTip_Click(object sender, System.EventArgs e)
		{
		// With 5 tips, Next from index 4 goes back to 0.
		int iIndex = fiTextIndex + 1;

		if (iIndex >= foBookmarks.Count)
			iIndex = 0;

		mDisplayText(iIndex);
		}

	private void btnPrev_Click(object sender, System.EventArgs e)
		{
		// Previous from index 0 goes to the last tip.
		int iIndex = fiTextIndex - 1;

		if (iIndex < 0)
			iIndex = foBookmarks.Count - 1;

		mDisplayText(iIndex);
		}

	/// <summary>
	/// Stores the checkbox in Options and saves Options to the active desktop. It then writes size
	/// and location under the frmTips section, which frmTips_Load reads back.
	/// </summary>
	private void frmTips_Closed(object sender, System.EventArgs e)
		{
		Desktop oDsk = Globals.goDesktops.poActive;
		Globals.poOptions.pbShowTipsOnStart = cbShowTips.Checked;
		Globals.poOptions.gSaveDesktop(Globals.goDesktops.poActive);
		oDsk.gWritePosition(csDesktopSection, "formpos", new Position(this.Size, this.Location, 0));
		}

	private void btnClose_Click_1(object sender, System.EventArgs e)
		{
		Close();
		}

	private void btnHelp_Click(object sender, System.EventArgs e)
		{
		// Does nothing if msGetHelpFileName returns null. Otherwise it opens the help file at its
		// table of contents.
		string sHelpFile = this.msGetHelpFileName();
		if (sHelpFile == null)
			return;

		Help.ShowHelp(this, sHelpFile, HelpNavigator.TableOfContents);
		}
	}

	/// <summary>
	/// Character offsets into the loaded RTF text, from the opening brace of bkmkstart to just past
	/// the closing brace of bkmkend.
	/// </summary>
	internal class CRtfBookmark
		{
		public int piStartPosition;
		public int piEndPosition;
		public string psName;
		}
}
