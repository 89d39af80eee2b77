/*
 * Implements a find dialog and a static search routine for a WinForms ListView. The dialog
 * collects the search text, a column, a direction, case sensitivity and whole-cell matching,
 * stores the options in static fields and calls pbSearch. On a hit it remembers the column and
 * closes; on a miss it stays open. A later repeat call to pbSearch with bFromDialog false reuses
 * the stored text and column and starts next to the current selection. pbCanSearch tells a caller
 * whether such a repeat applies, which needs an earlier successful search on the same ListView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Quabemex;

using Briritor.Data;

namespace Briritor.Common
{
	//<summary>
	// Search for a string in a listview
	//</summary>
	public partial class frmListViewSearch : Quabemex.frmBasicDialog
	{
		/// <summary>
		/// History of entered expressions, keyed by the text itself so each distinct expression is
		/// stored once.
		/// </summary>
		private static System.Collections.SortedList foUsedExpressions = new System.Collections.SortedList();
		/// <summary>
		/// Static so repeat searches keep the last dialog's options; btnOK_Click writes both before
		/// calling pbSearch.
		/// </summary>
		private static bool fbCaseSensitive = false;
		private static bool fbWholeWordOnly = false;

		/// <summary>
		/// A ColumnData whose piIndex has this value makes pbSearch scan every column of a row.
		/// </summary>
		private const int ciAllColumnsIndex = -1;

		private System.Windows.Forms.Label lblSearchText;
		private System.Windows.Forms.Label lblSearchArea;
		private System.Windows.Forms.ComboBox cmbSearchArea;
		private System.Windows.Forms.GroupBox grbSearchDirection;
		private System.Windows.Forms.RadioButton rbtBackward;
		private System.Windows.Forms.RadioButton rbtForward;
        private System.Windows.Forms.CheckBox chbCaseSensitive;
		private System.Windows.Forms.ComboBox cmbSearchText;
		/// <summary>
		/// Used as a format string with the search text as {0}; mLocalize may replace it.
		/// </summary>
		private static string fsMsgNotFound = "The specified text [{0}] was not found.";
		/// <summary>
		/// Assigned only after a successful search; pbCanSearch compares against it.
		/// </summary>
		private static System.Windows.Forms.ListView foListViewLast = null;
		private System.Windows.Forms.ListView foListViewActual;
		/// <summary>
		/// Updated only when a match is found, so a failed search keeps the previous repeat text.
		/// </summary>
		private static string fsSearchText;
		/// <summary>
		/// Stored after a successful dialog search and reused by repeat searches.
		/// </summary>
		private static ColumnData foColumnData;
		private string fsAllColumns = "All columns";
        private System.Windows.Forms.CheckBox chbWholeWord;
		private System.ComponentModel.Container components = null;

		public frmListViewSearch(System.Windows.Forms.ListView oListView)
		{
			// Must run first because mFillAvailableColumns adds to cmbSearchArea, which is created
			// here.
			InitializeComponent();
            foListViewActual = oListView;
            mFillAvailableColumns();
		}

		#region Windows Form Designer generated code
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

		
		protected override void mLocalize()
		{
			base.mLocalize();
			Localizer.gLocalize(114, 108, this);
			Localizer.gLocalize(114, 101, this.lblSearchText);
			Localizer.gLocalize(114, 102, this.lblSearchArea);
			Localizer.gLocalize(114, 103, this.grbSearchDirection);
			Localizer.gLocalize(114, 104, this.rbtForward);
			Localizer.gLocalize(114, 105, this.rbtBackward);
			Localizer.gLocalize(114, 106, this.chbCaseSensitive);
            Localizer.gLocalize(114, 107, this.chbWholeWord);
			// The replacement message must still contain {0}, since pbSearch formats it with the
			// search text.
			this.fsAllColumns = Localizer.gsText(114, 109);
			fsMsgNotFound = Localizer.gsText(1000, 104);
		}

        //----- Rights methods -----
        protected override int miGetCatalog()
        {
            // Same catalog number as the first argument of every Localizer call in mLocalize.
            return 114;
        }

        protected override void mInitRights()
        {
        }

		private void mFillAvailableColumns()
		{
            // Each entry carries the column's Index, so piIndex later selects SubItems[piIndex]
            // directly.
            for (int i = 0; i < this.foListViewActual.Columns.Count; i++)
				this.cmbSearchArea.Items.Add(new ColumnData(this.foListViewActual.Columns[i].Text, this.foListViewActual.Columns[i].Index, false));
		}

		private static bool mbCompareStrings(string s1, string s2, bool bWholeWordsOnly)
		{
            // Whole word means the whole cell must equal the text: "abc" against "b" fails here
            // but matches as a substring below.
            if (bWholeWordsOnly)
                return (s1 == s2);
            else
                return (s1.IndexOf(s2) > -1);
		}

        /// <summary>
        /// Deselect all items in a ListView
        /// </summary>
        private static void mDeselectItems(System.Windows.Forms.ListView oListView)
        {
            for (int i = 0; i < oListView.Items.Count; i++)
                oListView.Items[i].Selected = false;
        }

		//<summary>
		// Searches for a string in a ListView. A search from the dialog covers the whole list.
		// If items are selected when using the repeat command, the search starts with the item following (forward)
		// or preceeding (backward) the first selected item.
		//</summary>
		public static bool pbSearch(string sText, System.Windows.Forms.ListView oListView, ColumnData oColumnData, SearchDirection eDirection, bool bFromDialog)
        {
			// Start row; stays 0 for a forward search from the dialog.
			int i = 0;
			int iStartOfColumnRange;
			int iEndOfColumnRange;
			bool bFound = false;

            if (!bFromDialog)
            {
				// Example with 5 items and index 2 selected: forward starts at 3, backward at 1.
				if (eDirection == SearchDirection.sdForward)					// Settings for repeat command
				{
					if (oListView.SelectedItems.Count == 0)
						i = 0;													// No item selected, start from beginning
					else
						i = oListView.SelectedIndices[0] + 1;					// Item selected, start from next
				}
				else
				{
					if (oListView.SelectedItems.Count == 0)
						i = oListView.Items.Count - 1;							// No item selected, start from end
					else
						i = oListView.SelectedIndices[0] - 1;					// Item selected, start from previous
				}

                // A repeat ignores the passed text and column and uses those of the last search.
                sText = fsSearchText;
                oColumnData = foColumnData;
            }
            else if (eDirection == SearchDirection.sdBackward)
                i = oListView.Items.Count - 1;									// Backward from the dialog, start from end

			if (oColumnData.piIndex == ciAllColumnsIndex)
			{
				// Inclusive range, so a single column gives one iteration and all columns give
				// Count iterations.
				iStartOfColumnRange = 0;
				iEndOfColumnRange = (oListView.Columns.Count - 1);
			}
			else
			{
				iStartOfColumnRange = oColumnData.piIndex;
				iEndOfColumnRange = oColumnData.piIndex;
			}

			string sOne;
			string sTwo;
			
			if (eDirection == SearchDirection.sdForward)
			{
				for (; i < oListView.Items.Count; i++)
				{
					System.Windows.Forms.ListViewItem oItem = oListView.Items[i];
					for (int j = iStartOfColumnRange; j <= iEndOfColumnRange; j++)
					{
						sOne = sText;
						sTwo = oItem.SubItems[j].Text;
						// Both sides are lowered so case is ignored for substring and whole-cell
						// matching alike.
						if (!fbCaseSensitive)
						{
							sOne = sOne.ToLower();
							sTwo = sTwo.ToLower();
						}

						if (mbCompareStrings(sTwo, sOne, fbWholeWordOnly))
						{
							// Deselecting first leaves only the match selected, which a later
							// repeat uses as its start point.
							fsSearchText = sText;
							mDeselectItems(oListView);
							oItem.Selected = true;
							bFound = true;
							break;
						}
					}
					if (bFound)
						break;
				}
			}
			else
			{
				for (; i >= 0; i--)
				{
					System.Windows.Forms.ListViewItem oItem = oListView.Items[i];
					for (int j = iStartOfColumnRange; j <= iEndOfColumnRange; j++)
					{
						sOne = sText;
						sTwo = oItem.SubItems[j].Text;
						if (!fbCaseSensitive)
						{
							sOne = sOne.ToLower();
							sTwo = sTwo.ToLower();
						}
						if (mbCompareStrings(sTwo, sOne, fbWholeWordOnly))
						{
							fsSearchText = sText;
							mDeselectItems(oListView);
							oItem.Selected = true;
							bFound = true;
							break;
						}
					}
					if (bFound)
						break;
				}
			}
            
			// A miss leaves the selection, fsSearchText and foListViewLast unchanged.
			if (!bFound)
			{
                Messages.MsgInfo(String.Format(fsMsgNotFound, sText));
				if (oListView.CanFocus) oListView.Focus();
			}
            else
                foListViewLast = oListView;
            return bFound;
        }

		//<summary>
		// Tests if the actual string search repetition can be applied to the specified ListView
		//</summary>
		public static bool pbCanSearch(System.Windows.Forms.ListView oListView)
		{
			bool bRet = true;
			// A repeat only applies to the list where the last successful search happened.
			if (oListView != foListViewLast)
				bRet = false;

			if (fsSearchText == "")
				bRet = false;

			return (bRet);
		}

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Maintain a history of expressions, but don't keep duplicates!
            if (!foUsedExpressions.ContainsKey(cmbSearchText.Text))
                foUsedExpressions.Add(cmbSearchText.Text, new UsedExpression(cmbSearchText.Text));
            SearchDirection eDirection;
            if (this.rbtForward.Checked)
                eDirection = SearchDirection.sdForward;
            else
                eDirection = SearchDirection.sdBackward;
            // Set before pbSearch because it reads these static fields rather than taking them as
            // parameters.
            fbCaseSensitive = chbCaseSensitive.Checked;
            fbWholeWordOnly = chbWholeWord.Checked;
            // On a miss the dialog stays open so the user can adjust the search.
            if (!frmListViewSearch.pbSearch(this.cmbSearchText.Text, this.foListViewActual, this.cmbSearchArea.SelectedItem as ColumnData, eDirection, true))
                return;
			foColumnData = this.cmbSearchArea.SelectedItem as ColumnData;
			fbCaseSensitive = this.chbCaseSensitive.Checked;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void frmListViewSearch_Activated(object sender, System.EventArgs e)
		{
			if (cmbSearchText.CanFocus) cmbSearchText.Focus();
		}

		private void cmbSearchText_TextChanged(object sender, System.EventArgs e)
		{
            // Any edit re-enables OK.
            btnOK.Enabled = true;
		}
	}

	/// <summary>
	/// Wraps a history entry; ToString returns the stored text, so it appears as that text wherever
	/// it is displayed.
	/// </summary>
	internal class UsedExpression
	{
		private string fsExpression;

		public UsedExpression(string sExpression)
		{
			fsExpression = sExpression;
		}

		public override string ToString()
		{
			return fsExpression;
		}
	}
}
