/*
 * Provides a search dialog over either a plain ListView or a TreeListViewEx, and static search
 * routines that find the next row whose cell text matches, select it and scroll to it. The
 * dialog's Load restores earlier choices. Its OK handler records the text and options in static
 * fields and calls the gbSearch overload that matches the wrapped control. Because the text,
 * column, flags, history and last searched control are static, they persist across dialog
 * instances. That lets gbSearch with bFromDialog false repeat the last search from the current
 * selection, and lets gbCanSearch decide whether such a repeat applies to a given control.
 */
using System.Collections;

using System;
using System.Drawing;
using System.Windows.Forms;

using Telbetec.Controls.ExtendedListViews;   // Zugriff auf erweiterte ListView-Features

using Briritor.Data;
using Devices;
using Quabemex;

namespace Briritor.Common
	{
	public class frmListViewSearch: frmBasicDialog
		{
		#region Variables and Properties

		/// <summary>
		/// Marks the "All columns" entry in cmbSearchArea; gbSearch turns this value into the full
		/// column range instead of a single column.
		/// </summary>
		private const int									ciAllColumnsIndex = -1;

		private System.Windows.Forms.Label					lblSearchText;
		private System.Windows.Forms.Label					lblSearchArea;
		private System.Windows.Forms.ComboBox				cmbSearchArea;
		private System.Windows.Forms.GroupBox				grbSearchDirection;
		private System.Windows.Forms.RadioButton			rbtBackward;
		private System.Windows.Forms.RadioButton			rbtForward;
		private System.Windows.Forms.CheckBox				chbCaseSensitive;
		private System.Windows.Forms.ComboBox				cmbSearchText;
		private System.ComponentModel.Container				components = null;
		/// <summary>
		/// The control of the last successful search; gbCanSearch enables repeat searches only for
		/// this control, so it stays false for every control until a search succeeds.
		/// </summary>
		private static System.Windows.Forms.Control			foListLast;
		private System.Windows.Forms.ListView				foListViewActual;
		private TreeListViewEx								foTreeListView;
		/// <summary>
		/// History of entered texts keyed by the text itself, so duplicates are skipped and Load
		/// lists them in sorted key order.
		/// </summary>
		private static System.Collections.SortedList		foUsedExpressions = new System.Collections.SortedList();
		private static bool									fbCaseSensitive = false;
		private static bool									fbWholeWordOnly = false;
		/// <summary>
		/// Assigned only when gbSearch finds a match; repeat searches read it back as their search
		/// text.
		/// </summary>
		private static string								fsSearchText;
		/// <summary>
		/// Assigned only after a successful dialog search; repeat searches reuse it as their column
		/// choice.
		/// </summary>
		private static ColumnData							foColumnData;
		
		// Meldungen
		private static string								fsMsgNotFound = "The specified text [{0}] was not found.";
		
		// Catalog-Texte
		private string										fsAllColumns = "All columns";

		private System.Windows.Forms.CheckBox				chbWholeWord;

		#endregion
		#region Constructors and Destructor

		/// <summary>
		/// Only one of foListViewActual and foTreeListView is non-null; btnOK_Click tests
		/// foListViewActual for null to pick the gbSearch overload. The fields are set before
		/// mFillAvailableColumns because it reads them.
		/// </summary>
		public frmListViewSearch(System.Windows.Forms.ListView oListView)
			{
			InitializeComponent();
			foListViewActual	= oListView;
			foTreeListView		= null;
			mFillAvailableColumns();
			}

		// TreeListViewEx erfordert Erweiterung durch TelbetecControlls.ExtendedListViews
		public frmListViewSearch(TreeListViewEx oTreeListViewEx)
			{
			InitializeComponent();
			foListViewActual	= null;
			foTreeListView		= oTreeListViewEx;
			mFillAvailableColumns();
			}
		
		/// <summary>
		/// Removes the localizer callback that frmListViewSearch_Load registered.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			Localizer.gUnregister(new Localizer.EventLocalizerMethod(mLocalize));
			if( disposing )
				{
				if( components != null )
					components.Dispose();
				}
			base.Dispose( disposing );
			}
		#endregion
		#region Component Designer generated code
		private void InitializeComponent()
			{
			this.lblSearchText = new System.Windows.Forms.Label();
			this.cmbSearchText = new System.Windows.Forms.ComboBox();
			this.lblSearchArea = new System.Windows.Forms.Label();
			this.cmbSearchArea = new System.Windows.Forms.ComboBox();
			this.grbSearchDirection = new System.Windows.Forms.GroupBox();
			this.rbtBackward = new System.Windows.Forms.RadioButton();
			this.rbtForward = new System.Windows.Forms.RadioButton();
			this.chbCaseSensitive = new System.Windows.Forms.CheckBox();
			this.chbWholeWord = new System.Windows.Forms.CheckBox();
			this.grbSearchDirection.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(138, 210);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 10;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(58, 210);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 9;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblSearchText
			// 
			this.lblSearchText.AutoSize = true;
			this.lblSearchText.Location = new System.Drawing.Point(8, 7);
			this.lblSearchText.Name = "lblSearchText";
			this.lblSearchText.Size = new System.Drawing.Size(40, 16);
			this.lblSearchText.TabIndex = 1;
			this.lblSearchText.Text = "Search";
			// 
			// cmbSearchText
			// 
			this.cmbSearchText.Location = new System.Drawing.Point(8, 23);
			this.cmbSearchText.Name = "cmbSearchText";
			this.cmbSearchText.Size = new System.Drawing.Size(200, 21);
			this.cmbSearchText.TabIndex = 2;
			this.cmbSearchText.TextChanged += new System.EventHandler(this.cmbSearchText_TextChanged);
			// 
			// lblSearchArea
			// 
			this.lblSearchArea.AutoSize = true;
			this.lblSearchArea.Location = new System.Drawing.Point(8, 53);
			this.lblSearchArea.Name = "lblSearchArea";
			this.lblSearchArea.Size = new System.Drawing.Size(66, 16);
			this.lblSearchArea.TabIndex = 3;
			this.lblSearchArea.Text = "Search area";
			// 
			// cmbSearchArea
			// 
			this.cmbSearchArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSearchArea.Location = new System.Drawing.Point(8, 69);
			this.cmbSearchArea.Name = "cmbSearchArea";
			this.cmbSearchArea.Size = new System.Drawing.Size(200, 21);
			this.cmbSearchArea.TabIndex = 4;
			// 
			// grbSearchDirection
			// 
			this.grbSearchDirection.Controls.Add(this.rbtBackward);
			this.grbSearchDirection.Controls.Add(this.rbtForward);
			this.grbSearchDirection.Location = new System.Drawing.Point(8, 97);
			this.grbSearchDirection.Name = "grbSearchDirection";
			this.grbSearchDirection.Size = new System.Drawing.Size(200, 65);
			this.grbSearchDirection.TabIndex = 5;
			this.grbSearchDirection.TabStop = false;
			this.grbSearchDirection.Text = "Search direction";
			// 
			// rbtBackward
			// 
			this.rbtBackward.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbtBackward.Location = new System.Drawing.Point(8, 36);
			this.rbtBackward.Name = "rbtBackward";
			this.rbtBackward.TabIndex = 2;
			this.rbtBackward.TabStop = true;
			this.rbtBackward.Text = "Backward";
			// 
			// rbtForward
			// 
			this.rbtForward.Checked = true;
			this.rbtForward.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbtForward.Location = new System.Drawing.Point(8, 13);
			this.rbtForward.Name = "rbtForward";
			this.rbtForward.TabIndex = 1;
			this.rbtForward.TabStop = true;
			this.rbtForward.Text = "Forward";
			// 
			// chbCaseSensitive
			// 
			this.chbCaseSensitive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCaseSensitive.Location = new System.Drawing.Point(8, 167);
			this.chbCaseSensitive.Name = "chbCaseSensitive";
			this.chbCaseSensitive.Size = new System.Drawing.Size(200, 17);
			this.chbCaseSensitive.TabIndex = 8;
			this.chbCaseSensitive.Text = "Case sensitive";
			// 
			// chbWholeWord
			// 
			this.chbWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbWholeWord.Location = new System.Drawing.Point(8, 189);
			this.chbWholeWord.Name = "chbWholeWord";
			this.chbWholeWord.Size = new System.Drawing.Size(200, 19);
			this.chbWholeWord.TabIndex = 11;
			this.chbWholeWord.Text = "Whole word only";
			// 
			// frmListViewSearch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(218, 240);
			this.Controls.Add(this.chbWholeWord);
			this.Controls.Add(this.chbCaseSensitive);
			this.Controls.Add(this.grbSearchDirection);
			this.Controls.Add(this.cmbSearchArea);
			this.Controls.Add(this.lblSearchArea);
			this.Controls.Add(this.cmbSearchText);
			this.Controls.Add(this.lblSearchText);
			this.Name = "frmListViewSearch";
			this.Text = "Search";
			this.Load += new System.EventHandler(this.frmListViewSearch_Load);
			this.Activated += new System.EventHandler(this.frmListViewSearch_Activated);
			this.Controls.SetChildIndex(this.lblSearchText, 0);
			this.Controls.SetChildIndex(this.cmbSearchText, 0);
			this.Controls.SetChildIndex(this.lblSearchArea, 0);
			this.Controls.SetChildIndex(this.cmbSearchArea, 0);
			this.Controls.SetChildIndex(this.grbSearchDirection, 0);
			this.Controls.SetChildIndex(this.chbCaseSensitive, 0);
			this.Controls.SetChildIndex(this.chbWholeWord, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.grbSearchDirection.ResumeLayout(false);
			this.ResumeLayout(false);
			}
		#endregion

		#region Local data access and display

		override protected void mLocalize()
			{
			base.mLocalize();
			
			//Lokalisieren
			Localizer.gLocalize(miGetCatalog(), 108, this);
			Localizer.gLocalize(miGetCatalog(), 101, lblSearchText);
			Localizer.gLocalize(miGetCatalog(), 102, lblSearchArea);
			Localizer.gLocalize(miGetCatalog(), 103, grbSearchDirection);
			Localizer.gLocalize(miGetCatalog(), 104, rbtForward);
			Localizer.gLocalize(miGetCatalog(), 105, rbtBackward);
			Localizer.gLocalize(miGetCatalog(), 106, chbCaseSensitive);
			Localizer.gLocalize(miGetCatalog(), 107, chbWholeWord);

        	// The "All columns" entry inserted in Load and the not-found message used by the
        	// static gbSearch overloads take their text from these fields; fsMsgNotFound is
        	// static, so every dialog shares it.
        	fsAllColumns = Localizer.gsText(114, 109);
        	fsMsgNotFound = Localizer.gsText(1000, 104);
			}
		#endregion
		#region CDataTableFrame Implementierung

		/// <summary>
		/// Catalog used by the gLocalize calls in mLocalize.
		/// </summary>
		protected override int miGetCatalog()
			{
			return 114;
			}

		protected override void mInitRights()
			{
			//nichts
			}

		#endregion
		#region Private methods

		/// <summary>
		/// Each entry keeps the column's Index, not its position in the combo box, because Load
		/// later inserts "All columns" at position 0.
		/// </summary>
		private void mFillAvailableColumns() {
			if( foTreeListView != null ) {
				for( int a = 0; a < foTreeListView.Columns.Count; a++ ) {
					cmbSearchArea.Items.Add(new ColumnData(foTreeListView.Columns[a].Text, foTreeListView.Columns[a].Index, false));
				}
			} else {
				for( int a = 0; a < foListViewActual.Columns.Count; a++ ) {
					cmbSearchArea.Items.Add(new ColumnData(foListViewActual.Columns[a].Text, foListViewActual.Columns[a].Index, false));
				}
			}
		}

		/// <summary>
		/// s1 is the cell text and s2 the search text. Whole word means the whole cell must equal
		/// the text, not a word inside it: for cell "abc" and text "ab", this returns false with
		/// bWholeWordsOnly set and true without it.
		/// </summary>
		private static bool mbCompareStrings(string s1, string s2, bool bWholeWordsOnly) {
			if( bWholeWordsOnly ) {
				return s1 == s2;
			} else {
				return s1.IndexOf(s2) > -1;
			}
		}

		/// <summary>
		/// Clears every selection so that only the match stays selected.
		/// </summary>
		private static void mDeselectItems(ListView oListView) {
			for( int a = 0; a < oListView.Items.Count; a++ ) {
				oListView.Items[a].Selected = false;
			}
		}

		/// <summary>
		/// Walks only the top-level Nodes collection.
		/// </summary>
		private static void mDeselectItems(TreeListViewEx oTreeListView) {
			for( int a = 0; a < oTreeListView.Nodes.Count; a++ ) {
				oTreeListView.Nodes[a].Selected = false;
			}
		}

		#endregion

		#region Public methods

		public static bool gbSearch(string sText, ListView oListView, ColumnData oColumnData, SearchDirection eDirection, bool bFromDialog) {
			// Default start row: 0 when searching forward, the last row when searching backward.
			int		iStartIndex = (eDirection == SearchDirection.sdBackward) ? oListView.Items.Count - 1 : 0;
			int		iColBeg;
			int		iColEnd;
			bool	bFound = false;

			// Repeating a search outside the dialog starts one row past the first selected row, or
			// at the first row (forward) or last row (backward) when nothing is selected, and
			// reuses the stored text and column. Direct calls with bFromDialog set start at row 0
			// (forward) or at the last row (backward).
			if( !bFromDialog ) {
				if( eDirection == SearchDirection.sdForward ) {
					if( oListView.SelectedItems.Count == 0 )	iStartIndex = 0;
					else										iStartIndex = oListView.SelectedIndices[0] + 1;
				} else {
					if( oListView.SelectedItems.Count == 0 )	iStartIndex = oListView.Items.Count - 1;
					else										iStartIndex = oListView.SelectedIndices[0] - 1;
				}
				sText = fsSearchText;
				oColumnData = foColumnData;
			}
			// "All columns" covers every column; with 4 columns, b runs from 0 to 3.
			if( oColumnData.piIndex == ciAllColumnsIndex ) {
				iColBeg = 0;
				iColEnd = oListView.Columns.Count - 1;
			} else {
				iColBeg = oColumnData.piIndex;
				iColEnd = oColumnData.piIndex;
			}

			string	szSearchText;
			string	szItemText;

			// Neither direction wraps around. A forward repeat from the last row starts at Count,
			// and a backward repeat from row 0 starts at -1, so the loop body never runs and the
			// not-found message appears.
			if( eDirection == SearchDirection.sdForward ) {
				for( int a = iStartIndex; a < oListView.Items.Count; a++ ) {
					ListViewItem oItem = oListView.Items[a];
					for( int b = iColBeg; b <= iColEnd; b++ ) {
						// Rows with fewer subitems than the column range end the column scan
						// early.
						if( b >= oItem.SubItems.Count ) {
							break;
						}
						szSearchText	= sText;
						szItemText		= oItem.SubItems[b].Text;
						// For a case-insensitive search, both sides are lowercased before the
						// comparison.
						if( !fbCaseSensitive ) {
							szSearchText = szSearchText.ToLower();
							szItemText = szItemText.ToLower();
						}

						if( mbCompareStrings(szItemText, szSearchText, fbWholeWordOnly) ) {
							fsSearchText = sText;
							mDeselectItems(oListView);
							oItem.Selected = true;
							oItem.EnsureVisible();
							bFound = true;
							break;
						}
					}
					if( bFound ) {
						break;
					}
				}
			} else {
				for( int a = iStartIndex; a >= 0; a-- ) {
					ListViewItem oItem = oListView.Items[a];
					for( int b = iColBeg; b <= iColEnd; b++ ) {
						if( b >= oItem.SubItems.Count ) {
							break;
						}
						szSearchText	= sText;
						szItemText		= oItem.SubItems[b].Text;
						if( !fbCaseSensitive ) {
							szSearchText = szSearchText.ToLower();
							szItemText = szItemText.ToLower();
						}
						if( mbCompareStrings(szItemText, szSearchText, fbWholeWordOnly) ) {
							fsSearchText = sText;
							mDeselectItems(oListView);
							oItem.Selected = true;
							oItem.EnsureVisible();
							bFound = true;
							break;
						}
					}
					if( bFound ) {
						break;
					}
				}
			}
			// On a miss, the message is shown and focus goes back to the list so the user can
			// continue there.
			if( !bFound ) {
				Messages.MsgInfo(CApplication.poApp.poDialogOwner, string.Format(fsMsgNotFound, sText));
				if( oListView.CanFocus ) {
					oListView.Focus();
				}
			} else {
				// Remembered so gbCanSearch enables repeat searches for this list.
				foListLast = oListView;
			}
			return bFound;
		}

		/// <summary>
		/// Same flow as the ListView overload, but only top-level nodes are searched and column
		/// numbers are shifted down by one.
		/// </summary>
		public static bool gbSearch(string sText, TreeListViewEx oView, ColumnData oColumnData, SearchDirection eDirection, bool bFromDialog) {
			int		iStartIndex = (eDirection == SearchDirection.sdBackward) ? oView.Nodes.Count - 1 : 0;
			int		iColBeg;
			int		iColEnd;
			bool	bFound = false;

			if( !bFromDialog ) {
				if( eDirection == SearchDirection.sdForward ) {
					if( oView.SelectedNodes.Count == 0 )	iStartIndex = 0;
					else                                    iStartIndex = oView.Nodes.IndexOf(oView.SelectedNodes[0]) + 1;
				} else {
					if( oView.SelectedNodes.Count == 0 )    iStartIndex = oView.Nodes.Count - 1;
					else                                    iStartIndex = oView.Nodes.IndexOf(oView.SelectedNodes[0]) - 1;
				}
				sText = fsSearchText;
				oColumnData = foColumnData;
			}
			if( oColumnData.piIndex == ciAllColumnsIndex ) {
				// Column 0 of the tree is the node's own Text, so column index c maps to
				// SubItems[c-1] and b == -1 means Text. With 3 columns, "All columns" scans b from
				// -1 to 1: Text, SubItems[0], SubItems[1]. Choosing column 1 reads SubItems[0].
				iColBeg = 0 - 1;
				iColEnd = oView.Columns.Count - 2;
			} else {
				iColBeg = oColumnData.piIndex - 1;
				iColEnd = oColumnData.piIndex - 1;
			}

			string	szSearchText;
			string	szItemText;

			if( eDirection == SearchDirection.sdForward ) {
				for( int a = iStartIndex; a < oView.Nodes.Count; a++ ) {
					TreeListNode oItem = oView.Nodes[a];
					for( int b = iColBeg; b <= iColEnd; b++ ) {
						// At b == -1 this test is false, so the node Text is always read before
						// subitems are checked.
						if( b >= oItem.SubItems.Count ) {
							break;
						}
						szSearchText	= sText;
						szItemText		= (b == -1) ? oItem.Text : oItem.SubItems[b].Text;
						if( !fbCaseSensitive ) {
							szSearchText = szSearchText.ToLower();
							szItemText = szItemText.ToLower();
						}

						if( mbCompareStrings(szItemText, szSearchText, fbWholeWordOnly) ) {
							fsSearchText = sText;
							mDeselectItems(oView);
							oItem.Selected = true;
							oView.gEnsureVisible();
							oView.Invalidate();
							bFound = true;
							break;
						}
					}
					if( bFound ) {
						break;
					}
				}
			} else {
				for( int a = iStartIndex; a >= 0; a-- ) {
					TreeListNode oItem = oView.Nodes[a];
					for( int b = iColBeg; b <= iColEnd; b++ ) {
						if( b >= oItem.SubItems.Count ) {
							break;
						}
						szSearchText	= sText;
						szItemText		= (b == -1) ? oItem.Text : oItem.SubItems[b].Text;
						if( !fbCaseSensitive ) {
							szSearchText = szSearchText.ToLower();
							szItemText = szItemText.ToLower();
						}
						if( mbCompareStrings(szItemText, szSearchText, fbWholeWordOnly) ) {
							fsSearchText = sText;
							mDeselectItems(oView);
							oItem.Selected = true;
							oView.gEnsureVisible();
							oView.Invalidate();
							bFound = true;
							break;
						}
					}
					if( bFound ) {
						break;
					}
				}
			}
			if( !bFound ) {
				Messages.MsgInfo(CApplication.poApp.poDialogOwner, string.Format(fsMsgNotFound, sText));
				if( oView.CanFocus ) {
					oView.Focus();
				}
			} else {
				foListLast = oView;
			}
			return bFound;
		}

		/// <summary>
		/// True only for the control of the last successful search, and only if the stored text is
		/// not empty.
		/// </summary>
		public static bool gbCanSearch(Control oControl) {
			bool	bEnabled = true;

			if( oControl != foListLast ) {
				bEnabled = false;
			}
			if( fsSearchText == "" ) {
				bEnabled = false;
			}
			return bEnabled;
		}

		#endregion

		private void frmListViewSearch_Load(object sender, System.EventArgs e) {
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
			// Inserted here rather than in mFillAvailableColumns. This puts it first and shifts
			// every real column down one position in the combo box.
			cmbSearchArea.Items.Insert(0, new ColumnData(fsAllColumns, ciAllColumnsIndex, false));
			// Restores the column chosen in the last successful search by matching its index; when
			// nothing matches, the "All columns" entry is selected.
			if( foColumnData != null ) {
				cmbSearchArea.SelectedIndex = 0;
				// Matches by piIndex rather than by position because of the shift caused by the
				// insert at position 0.
				for( int a = 0; a < cmbSearchArea.Items.Count; a++ ) {
					ColumnData	oColumn = cmbSearchArea.Items[a] as ColumnData;
					if( oColumn.piIndex == foColumnData.piIndex ) {
						cmbSearchArea.SelectedIndex = a;
						break;
					}
				}
			} else {
				cmbSearchArea.SelectedIndex = 0;
			}
			// The history appears in SortedList key order, not in the order the texts were
			// entered.
			for( int a = 0; a < foUsedExpressions.Count; a++ ) {
				UsedExpression	oExpression = foUsedExpressions.GetByIndex(a) as UsedExpression;
				cmbSearchText.Items.Add(oExpression);
			}
			chbCaseSensitive.Checked	= fbCaseSensitive;
			chbWholeWord.Checked		= fbWholeWordOnly;
			// OK stays disabled until the search text changes (typed or picked).
			btnOK.Enabled				= false;
		}

		private void btnOK_Click(object sender, System.EventArgs e) 
		{
			// The text enters the history before the search runs, so texts that are not found are
			// kept as well.
			if( !foUsedExpressions.ContainsKey(cmbSearchText.Text) ) {
				foUsedExpressions.Add(cmbSearchText.Text, new UsedExpression(cmbSearchText.Text));
			}
			SearchDirection		eDirection;
			if( rbtForward.Checked ) {
				eDirection = SearchDirection.sdForward;
			} else {
				eDirection = SearchDirection.sdBackward;
			}
			// Stored before the call because gbSearch reads the static flags, not the check boxes.
			fbCaseSensitive = chbCaseSensitive.Checked;
			fbWholeWordOnly = chbWholeWord.Checked;
			if( foListViewActual == null ) {
				if( !gbSearch(cmbSearchText.Text, foTreeListView, cmbSearchArea.SelectedItem as ColumnData, eDirection, true) ) {
					// After a miss, the dialog stays open so the user can change the text.
					return;
				}
			} else {
				if( !gbSearch(cmbSearchText.Text, foListViewActual, cmbSearchArea.SelectedItem as ColumnData, eDirection, true) ) {
					return;
				}
			}
			// Saved only after a match, so later repeat searches reuse the column that produced
			// it.
			foColumnData			= cmbSearchArea.SelectedItem as ColumnData;
			fbCaseSensitive			= chbCaseSensitive.Checked;
			DialogResult			= System.Windows.Forms.DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Each time the dialog becomes active, typing goes straight into the search text.
		/// </summary>
		private void frmListViewSearch_Activated(object sender, System.EventArgs e) {
			if( cmbSearchText.CanFocus ) {
				cmbSearchText.Focus();
			}
		}

		/// <summary>
		/// Any edit or history pick enables OK, which Load disables at the start.
		/// </summary>
		private void cmbSearchText_TextChanged(object sender, System.EventArgs e) {
			btnOK.Enabled = true;
		}
		}

	//erforderlich für sortierte Liste
	internal class UsedExpression {
		private string		fsExpression;

		/// <summary>
		/// Holds one history entry; ToString supplies the text the combo box shows.
		/// </summary>
		public UsedExpression(string sExpression) {
			fsExpression = sExpression;
		}

		override public string ToString() {
			return fsExpression;
		}
	}
	}
