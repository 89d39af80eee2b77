/*
 * Lets the user build a multi-column sort order for a ListView or a TreeListViewEx and applies it
 * to the view's sorter. The constructor fills the available list with one ColumnData per header.
 * Load then reads the view's current CColumnSorter and moves its columns into the ordered selected
 * list. The user moves columns across, reorders them, and double-clicks to flip direction. OK
 * writes the selected list into the sorter's poColumns and re-sorts the view. CColumnSorter
 * compares ListViewItems column by column in that order, and the first non-zero result decides;
 * CColumnTreeSorter does the same for TreeListNode.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Telbetec.Controls.ExtendedListViews;

namespace Briritor.Common
{
	/// <summary>
	/// Summary description for frmListViewSorter.
	/// </summary>
	public class frmListViewSorter : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.ListBox lsbAvailableColumns;
		private System.Windows.Forms.ListBox lsbSelectedColumns;
		private System.Windows.Forms.Button btnToSelected;
		private System.Windows.Forms.Button btnToAvailable;
		private System.Windows.Forms.Label lblSelectedColumns;
		private System.Windows.Forms.Label lblAvailableColumns;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;

		/// <summary>
		/// After construction exactly one of these two fields is non-null. Load and OK pick the
		/// sorter source by testing foListView for null.
		/// </summary>
		private System.Windows.Forms.ListView		foListView;
		private TreeListViewEx foTreeListViewEx;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// oSortAsNumber holds the header objects whose columns should compare numerically; null
		/// means every column compares as text.
		/// </summary>
		public frmListViewSorter(ListView oView,ArrayList oSortAsNumber)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mFillAvailableColumns(oView,oSortAsNumber);
		}

		public frmListViewSorter(TreeListViewEx oView,ArrayList oSortAsNumber)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mFillAvailableColumns(oView,oSortAsNumber);
		}

		protected override void Dispose( bool disposing )
		{
			// Undoes the registration made at the end of Load, so the localizer stops calling
			// mLocalize on a disposed form.
			Briritor.Data.Localizer.gUnregister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize));
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmListViewSorter));
			this.lsbAvailableColumns = new System.Windows.Forms.ListBox();
			this.lsbSelectedColumns = new System.Windows.Forms.ListBox();
			this.btnToSelected = new System.Windows.Forms.Button();
			this.btnToAvailable = new System.Windows.Forms.Button();
			this.lblSelectedColumns = new System.Windows.Forms.Label();
			this.lblAvailableColumns = new System.Windows.Forms.Label();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 160);
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(184, 160);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lsbAvailableColumns
			// 
			this.lsbAvailableColumns.HorizontalScrollbar = true;
			this.lsbAvailableColumns.Location = new System.Drawing.Point(8, 26);
			this.lsbAvailableColumns.Name = "lsbAvailableColumns";
			this.lsbAvailableColumns.Size = new System.Drawing.Size(128, 121);
			this.lsbAvailableColumns.TabIndex = 7;
			this.lsbAvailableColumns.Enter += new System.EventHandler(this.lsbAvailableColumns_Enter);
			this.lsbAvailableColumns.SelectedIndexChanged += new System.EventHandler(this.lsbAvailableColumns_SelectedIndexChanged);
			// 
			// lsbSelectedColumns
			// 
			this.lsbSelectedColumns.HorizontalScrollbar = true;
			this.lsbSelectedColumns.Location = new System.Drawing.Point(177, 26);
			this.lsbSelectedColumns.Name = "lsbSelectedColumns";
			this.lsbSelectedColumns.Size = new System.Drawing.Size(128, 121);
			this.lsbSelectedColumns.TabIndex = 8;
			this.lsbSelectedColumns.DoubleClick += new System.EventHandler(this.lsbSelectedColumns_DoubleClick);
			this.lsbSelectedColumns.Enter += new System.EventHandler(this.lsbSelectedColumns_Enter);
			this.lsbSelectedColumns.SelectedIndexChanged += new System.EventHandler(this.lsbSelectedColumns_SelectedIndexChanged);
			// 
			// btnToSelected
			// 
			this.btnToSelected.Image = ((System.Drawing.Image)(resources.GetObject("btnToSelected.Image")));
			this.btnToSelected.Location = new System.Drawing.Point(145, 62);
			this.btnToSelected.Name = "btnToSelected";
			this.btnToSelected.Size = new System.Drawing.Size(23, 23);
			this.btnToSelected.TabIndex = 9;
			this.btnToSelected.Click += new System.EventHandler(this.btnToSelected_Click);
			// 
			// btnToAvailable
			// 
			this.btnToAvailable.Image = ((System.Drawing.Image)(resources.GetObject("btnToAvailable.Image")));
			this.btnToAvailable.Location = new System.Drawing.Point(145, 94);
			this.btnToAvailable.Name = "btnToAvailable";
			this.btnToAvailable.Size = new System.Drawing.Size(23, 23);
			this.btnToAvailable.TabIndex = 10;
			this.btnToAvailable.Click += new System.EventHandler(this.btnToAvailable_Click);
			// 
			// lblSelectedColumns
			// 
			this.lblSelectedColumns.AutoSize = true;
			this.lblSelectedColumns.Location = new System.Drawing.Point(178, 8);
			this.lblSelectedColumns.Name = "lblSelectedColumns";
			this.lblSelectedColumns.Size = new System.Drawing.Size(94, 16);
			this.lblSelectedColumns.TabIndex = 11;
			this.lblSelectedColumns.Text = "Selected columns";
			// 
			// lblAvailableColumns
			// 
			this.lblAvailableColumns.AutoSize = true;
			this.lblAvailableColumns.Location = new System.Drawing.Point(8, 8);
			this.lblAvailableColumns.Name = "lblAvailableColumns";
			this.lblAvailableColumns.Size = new System.Drawing.Size(96, 16);
			this.lblAvailableColumns.TabIndex = 12;
			this.lblAvailableColumns.Text = "Available columns";
			// 
			// btnUp
			// 
			this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
			this.btnUp.Location = new System.Drawing.Point(312, 62);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(23, 23);
			this.btnUp.TabIndex = 13;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
			this.btnDown.Location = new System.Drawing.Point(312, 94);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(23, 23);
			this.btnDown.TabIndex = 14;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// frmListViewSorter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 192);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.lblAvailableColumns);
			this.Controls.Add(this.lblSelectedColumns);
			this.Controls.Add(this.btnToAvailable);
			this.Controls.Add(this.btnToSelected);
			this.Controls.Add(this.lsbSelectedColumns);
			this.Controls.Add(this.lsbAvailableColumns);
			this.Name = "frmListViewSorter";
			this.Text = "Sorting";
			this.Load += new System.EventHandler(this.frmListViewSorter_Load);

			this.Controls.SetChildIndex(this.lsbAvailableColumns, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.lsbSelectedColumns, 0);
			this.Controls.SetChildIndex(this.btnToSelected, 0);
			this.Controls.SetChildIndex(this.btnToAvailable, 0);
			this.Controls.SetChildIndex(this.lblSelectedColumns, 0);
			this.Controls.SetChildIndex(this.lblAvailableColumns, 0);
			this.Controls.SetChildIndex(this.btnUp, 0);
			this.Controls.SetChildIndex(this.btnDown, 0);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Creates new ColumnData objects, separate from any held by the view's sorter, so Load has
		/// to match the two sets by piIndex rather than by reference.
		/// </summary>
		private void mFillAvailableColumns(ListView oView, ArrayList oSortAsNumber)
		{
			foListView		= oView;
			foTreeListViewEx	= null;
			foreach (ColumnHeader oHeader in oView.Columns)
			{
				// The direction marker starts hidden, so the available list shows only the header
				// text.
				ColumnData oData = new ColumnData(oHeader.Text,oHeader.Index,false);
				if (oSortAsNumber!=null && oSortAsNumber.Contains(oHeader))
					oData.gSortAsNumber();
				lsbAvailableColumns.Items.Add(oData);
			}
		}

		private void mFillAvailableColumns(TreeListViewEx oView, ArrayList oSortAsNumber)
		{
			foListView		= null;
			foTreeListViewEx	= oView;
			foreach (ToggleColumnHeader oHeader in oView.Columns)
			{
				ColumnData oData = new ColumnData(oHeader.Text,oHeader.Index,false);
				if (oSortAsNumber!=null && oSortAsNumber.Contains(oHeader))
					oData.gSortAsNumber();
				lsbAvailableColumns.Items.Add(oData);
			}
		}

		// Общий метод локализации текстов формы
		protected override void mLocalize()
		{
			base.mLocalize();
			// Uses catalog 113, the same value miGetCatalog returns.
			Briritor.Data.Localizer.gLocalize(113, 107, this);
			Briritor.Data.Localizer.gLocalize(113, 101, lblAvailableColumns);
			Briritor.Data.Localizer.gLocalize(113, 102, lblSelectedColumns);
		}
		// <- Общий метод локализации текстов формы

		//====================================================================
		// Общий метод инициализации набора используемых в форме текстов
		protected override int miGetCatalog() { return 113; }
		//====================================================================

		//============================================================
		//  Инициализация прав пользователя на использование 
		//  элементов формы.
		//============================================================
		protected override void mInitRights() 
		{ 
		}
		//================================================================================

		private void btnToSelected_Click(object sender, System.EventArgs e)
		{
			// OK is enabled before the null check, so a click with nothing selected still counts
			// as a change.
			btnOK.Enabled = true;
			if (lsbAvailableColumns.SelectedItem==null)
				return;
			// The index is taken before removal so a neighbour can be reselected. Removing item 2
			// of 4 selects index 1; removing item 0 selects the new item 0.
			int iIndex = lsbAvailableColumns.SelectedIndex;
			ColumnData oColumnData = (ColumnData)lsbAvailableColumns.SelectedItem;
			// Shows the direction prefix in the selected list; the column keeps whatever direction
			// it already had.
			oColumnData.pbShowSorting = true;
			lsbAvailableColumns.Items.RemoveAt(lsbAvailableColumns.SelectedIndex);
			// Appended at the end, so a newly added column gets the lowest sort priority.
			lsbSelectedColumns.Items.Add(oColumnData);
			if (lsbAvailableColumns.Items.Count == 0)
			{
				// When the available list empties, selection moves to the selected list, whose
				// index 0 is valid because it just received an item.
				if (lsbSelectedColumns.CanFocus)
					lsbSelectedColumns.Focus();
				lsbSelectedColumns.SelectedIndex = 0;
			}
			else
				if (iIndex>0)
					lsbAvailableColumns.SelectedIndex = iIndex - 1;
				else
					lsbAvailableColumns.SelectedIndex = 0;
		}

		private void btnToAvailable_Click(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
			if (lsbSelectedColumns.SelectedItem==null)
				return;
			int iIndex = lsbSelectedColumns.SelectedIndex;
			ColumnData oColumnData = (ColumnData)lsbSelectedColumns.SelectedItem;
			// Hides the direction prefix again, but the stored direction is kept if the column is
			// selected later.
			oColumnData.pbShowSorting = false;
			lsbSelectedColumns.Items.RemoveAt(lsbSelectedColumns.SelectedIndex);
			lsbAvailableColumns.Items.Add(oColumnData);
			if (lsbSelectedColumns.Items.Count == 0)
			{
				if (lsbAvailableColumns.CanFocus)
					lsbAvailableColumns.Focus();
				// Index 0 is valid here because the available list has just received the moved
				// item.
				lsbAvailableColumns.SelectedIndex = 0;
			}
			// Reselects the neighbour in the selected list, with the same rule as
			// btnToSelected_Click, only while items remain.
			if (lsbSelectedColumns.Items.Count>0)
				if (iIndex > 0)
					lsbSelectedColumns.SelectedIndex = iIndex - 1;
				else
					lsbSelectedColumns.SelectedIndex = 0;
		}

		/// <summary>
		/// Flips the direction of the clicked column and refreshes how it is displayed.
		/// </summary>
		private void lsbSelectedColumns_DoubleClick(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
			if ((sender as ListBox).SelectedItem == null)
				return;
			((sender as ListBox).SelectedItem as ColumnData).gReverseSorting();
			(sender as ListBox).Items[(sender as ListBox).SelectedIndex] = (sender as ListBox).SelectedItem as ColumnData;
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
			if (lsbSelectedColumns.SelectedItem == null)
				return;
			// The first item cannot move up.
			if (lsbSelectedColumns.SelectedIndex==0)
				return;
			ColumnData column = (ColumnData)lsbSelectedColumns.SelectedItem;
			// Swaps the item with its predecessor and then moves the selection with it. For
			// example, from index 2, items 1 and 2 trade places and index 1 becomes selected.
			lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex]=lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex-1];
			lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex-1]= column;
			lsbSelectedColumns.SelectedIndex = lsbSelectedColumns.SelectedIndex - 1;
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
			if (lsbSelectedColumns.SelectedItem == null)
				return;
			// The last item cannot move down.
			if (lsbSelectedColumns.SelectedIndex==lsbSelectedColumns.Items.Count-1)
				return;
			ColumnData column = (ColumnData)lsbSelectedColumns.SelectedItem;
			lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex]=lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex+1];
			lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex+1]= column;
			lsbSelectedColumns.SelectedIndex = lsbSelectedColumns.SelectedIndex + 1;
		}

		private void frmListViewSorter_Load(object sender, System.EventArgs e)
		{
			if (lsbAvailableColumns.Items.Count>0)
				lsbAvailableColumns.SelectedIndex = 0;

			// A TreeListViewEx keeps its sorter in TreeViewItemSorter, and a ListView keeps it in
			// ListViewItemSorter.
			object oListViewItemSorter = foListView==null ? foTreeListViewEx.TreeViewItemSorter : foListView.ListViewItemSorter;

			// With no CColumnSorter on the view, the lists stay as the constructor filled them.
			if (!(oListViewItemSorter is CColumnSorter)) return;
			CColumnSorter oSorter = (CColumnSorter)oListViewItemSorter;

			for (int i=0;i<oSorter.poColumns.Count;i++)
			{
				if (!(oSorter.poColumns[i] is ColumnData)) continue;
				// The sorter's own ColumnData objects go into the selected list, so their
				// direction and numeric setting come from the sorter, not from oSortAsNumber.
				lsbSelectedColumns.Items.Add((ColumnData)(oSorter.poColumns[i]));
				for (int j=0;j<lsbAvailableColumns.Items.Count;j++)
				{
					// Removes the matching available entry by column index, so a column never
					// appears in both lists.
					if ((lsbAvailableColumns.Items[j] as ColumnData).piIndex == (oSorter.poColumns[i] as ColumnData).piIndex)
					{
						lsbAvailableColumns.Items.RemoveAt(j);
						break;
					}
				}
			}
			
			btnUp.Enabled = false;
			btnDown.Enabled = false;
			// OK starts disabled and is enabled by the first move, reorder or direction change.
			btnOK.Enabled = false;
			btnToSelected.Enabled = true;
			btnToAvailable.Enabled = false;
			if (lsbAvailableColumns.Items.Count > 0)
				lsbAvailableColumns.SelectedIndex = 0;
			else if (lsbSelectedColumns.Items.Count > 0)
				lsbSelectedColumns.SelectedIndex = 0;
			// Disables the arrow buttons of a list that is empty after the preselection above.
			if (lsbSelectedColumns.Items.Count==0)
				btnToAvailable.Enabled = false;
			if (lsbAvailableColumns.Items.Count == 0)
				btnToSelected.Enabled = false;

			// Registration happens here rather than in the constructor and is matched by the
			// unregister in Dispose.
			Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize),
				Briritor.Data.LocalizePriority.lpDependOnIndependent);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			CColumnSorter poSorter =  foListView==null ? foTreeListViewEx.TreeViewItemSorter as CColumnSorter : foListView.ListViewItemSorter as CColumnSorter;
			if (lsbSelectedColumns.Items.Count == 0)
			{
				// An empty selection only clears the sorter's columns; no re-sort is started, so
				// rows keep their current order.
				poSorter.poColumns.Clear();
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// Copies the items in displayed order, which becomes the comparison priority in
				// CColumnSorter.Compare.
				ArrayList oColumns = new ArrayList();
				for (int i=0;i<lsbSelectedColumns.Items.Count;i++)
					oColumns.Add(lsbSelectedColumns.Items[i]);
				poSorter.poColumns = oColumns;
				// Each view type is re-sorted through its own call: TreeListViewEx.Sort,
				// Items.Sort(false) for a TreeListView, or ListView.Sort otherwise.
				if (foTreeListViewEx!=null)
					foTreeListViewEx.Sort();
				else if (foListView is System.Windows.Forms.TreeListView) (foListView as System.Windows.Forms.TreeListView).Items.Sort(false);
				else foListView.Sort();
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void lsbAvailableColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Moving right is possible only while an available column is selected.
			btnToSelected.Enabled = (lsbAvailableColumns.SelectedIndex > -1);
		}

		private void lsbSelectedColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnToAvailable.Enabled = (lsbSelectedColumns.SelectedIndex > -1);
			if (lsbSelectedColumns.SelectedIndex < 0)
			{
				btnUp.Enabled = false;
				btnDown.Enabled = false;
			}
			else
			{
				// With 3 items, index 0 enables only Down, index 2 enables only Up, and index 1
				// enables both.
				if (lsbSelectedColumns.SelectedIndex >= 0 && lsbSelectedColumns.SelectedIndex < lsbSelectedColumns.Items.Count-1)
					btnDown.Enabled = true;
				else
					btnDown.Enabled = false;
				if (lsbSelectedColumns.SelectedIndex > 0 && lsbSelectedColumns.SelectedIndex <= lsbSelectedColumns.Items.Count-1)
					btnUp.Enabled = true;
				else
					btnUp.Enabled = false;
			}
		}

		private void lsbAvailableColumns_Enter(object sender, System.EventArgs e)
		{
			// Entering one list clears the selection in the other, and the resulting
			// SelectedIndexChanged disables that list's buttons, so the arrows act on only one
			// list at a time.
			lsbSelectedColumns.SelectedIndex = -1;
		}

		private void lsbSelectedColumns_Enter(object sender, System.EventArgs e)
		{
			lsbAvailableColumns.SelectedIndex = -1;
		}

	}

	//=======================================================================================
	// Утилитные классы, используемые при сотрировке
	//=======================================================================================
	////////////////////////////////////////////////////////////////////////////
	// Данные о сортируемой колонке
	public class ColumnData 
	{		
		/// <summary>
		/// A new column defaults to text comparison, ascending order and a hidden direction marker.
		/// </summary>
		int fiIndex, fiSortingType = CColumnSorter.ciSortTypeText;
		SortingType feSorting = SortingType.stAscending;
		string fsText;
		bool   fbShowSorting = false;

		public ColumnData(string sText, int iIndex, bool bShowSorting)
		{
			fsText = sText;
			fiIndex= iIndex;
			fbShowSorting = bShowSorting;
		}

		/// <summary>
		/// The ListBoxes show items through ToString. The "&gt;&gt; " prefix marks ascending and
		/// "&lt;&lt; " marks descending, shown only when pbShowSorting is set.
		/// </summary>
		public override string ToString() 
		{
			if (!fbShowSorting)
				return fsText;
			else
				if (feSorting == SortingType.stAscending)
					return ">> " + fsText;
				else
					return "<< " + fsText;
		}

		public void gReverseSorting()
		{
			if (feSorting == SortingType.stAscending)
				feSorting = SortingType.stDescending;
			else
				feSorting = SortingType.stAscending;
		}


		/// <summary>
		/// The column's position in the view's Columns; the comparers use it to find the cell text.
		/// </summary>
		public int piIndex
		{
			get 
			{
				return fiIndex;
			}
		}

		public SortingType peSorting
		{
			get 
			{
				return feSorting;
			}
			set 
			{
				feSorting = value;
			}
		}

		public bool pbShowSorting 
		{
			get 
			{
				return fbShowSorting;
			}
			set 
			{
				fbShowSorting = value;
			}
		}

		/// <summary>
		/// Switches the column to integer comparison in the sorters' Compare methods.
		/// </summary>
		public void gSortAsNumber()
		{
			piSortingType = CColumnSorter.ciSortTypeNumber;
		}

		public int piSortingType 
		{
			get 
			{
				return fiSortingType;
			}
			set 
			{
				fiSortingType = value;
			}
		}
	}
	
	// Проводник по колонкам
	public class CColumnSorter : System.Collections.IComparer
	{
		/// <summary>
		/// Values for ColumnData.piSortingType; Compare treats any value other than
		/// ciSortTypeNumber as text.
		/// </summary>
		public const int ciSortTypeText   = 1;
		public const int ciSortTypeNumber = 2;
		protected System.Collections.ArrayList			foColumns; 
		public CColumnSorter()
		{
			foColumns = new System.Collections.ArrayList();
		}
		public System.Collections.ArrayList poColumns 
		{
			get
			{
				return foColumns;
			}
			set
			{
				foColumns = value;
			}
		}
		/// <summary>
		/// Both arguments must be ListViewItems. Columns are compared in poColumns order and the
		/// first non-zero result is returned; an empty column list or all-equal cells give 0. With
		/// [Name ascending, Age numeric], rows with equal names are ordered by Age.
		/// </summary>
		public virtual int Compare(Object x, Object y) 
		{
			int iResult = 0;
			System.Windows.Forms.ListViewItem oRow1 = 
				(System.Windows.Forms.ListViewItem)x;
			System.Windows.Forms.ListViewItem oRow2 = 
				(System.Windows.Forms.ListViewItem)y;
			ColumnData oColumnData;
			// Cравнение данных
			for (int i=0;i<foColumns.Count;i++)
			{
				oColumnData =(ColumnData)foColumns[i];
				switch (oColumnData.piSortingType)
				{
					case ciSortTypeNumber:
						iResult = miCompareNumbers(oRow1,oRow2,oColumnData);
						break;
					default:
						iResult = miCompareStrings(oRow1,oRow2,oColumnData);
						break;
				}
				if (iResult != 0)
					return iResult;
			}
			return iResult;
		}
		protected int miCompareStrings (
			System.Windows.Forms.ListViewItem rowA, 
			System.Windows.Forms.ListViewItem rowB,
			ColumnData oColumnData) 
		{
			// Descending order negates the String.Compare result.
			if (oColumnData.peSorting == SortingType.stAscending)
				return String.Compare( 
					rowA.SubItems[oColumnData.piIndex].Text,
					rowB.SubItems[oColumnData.piIndex].Text);
			else
				return String.Compare(
					rowA.SubItems[oColumnData.piIndex].Text,
					rowB.SubItems[oColumnData.piIndex].Text)*(-1);
		}

		protected int miCompareNumbers (
			System.Windows.Forms.ListViewItem rowA, 
			System.Windows.Forms.ListViewItem rowB,
			ColumnData oColumnData) 
		{
			// If either cell text cannot be converted to Int32, the method returns 0, so the next
			// column in the list decides.
			int x = 0, y = 0;
			try
			{
				x = Convert.ToInt32(rowA.SubItems[oColumnData.piIndex].Text);
				y = Convert.ToInt32(rowB.SubItems[oColumnData.piIndex].Text);
			}
			catch
			{
				return 0;
			}
			// Returns ±1 rather than a difference, so large values cannot overflow. Ascending "10"
			// against "9" gives 1, where a text comparison would put "10" first.
			if (x==y) return 0;
			if (oColumnData.peSorting == SortingType.stAscending)
				return (x>y) ? 1 : -1; 
			else
				return (x>y) ? -1 : 1; 
		}
	}
	// Проводник по колонкам
	public class CColumnTreeSorter : CColumnSorter
	{
		/// <summary>
		/// Same column-by-column loop as the base class, but both arguments must be TreeListNodes.
		/// </summary>
		public override int Compare(Object x, Object y) 
		{
			int iResult = 0;
			TreeListNode oRow1 = (TreeListNode)x;
			TreeListNode oRow2 = (TreeListNode)y;
			ColumnData oColumnData;
			// Cравнение данных
			for (int i=0;i<foColumns.Count;i++)
			{
				oColumnData =(ColumnData)foColumns[i];
				switch (oColumnData.piSortingType)
				{
					case ciSortTypeNumber:
						iResult = miCompareTreeNumbers(oRow1,oRow2,oColumnData);
						break;
					default:
						iResult = miCompareTreeStrings(oRow1,oRow2,oColumnData);
						break;
				}
				if (iResult != 0)
					return iResult;
			}
			return iResult;
		}
		private string msGetColumnText(TreeListNode oNode, int iIndex)
		{
			// Column 0 is the node's own Text, and column n reads SubItems[n-1]. For example,
			// column 2 reads SubItems[1].
			if (iIndex == 0)
				return oNode.Text;
			else
				return oNode.SubItems[iIndex-1].Text;
		}
		protected int miCompareTreeStrings (
			TreeListNode rowA, 
			TreeListNode rowB,
			ColumnData oColumnData) 
		{
			if (oColumnData.peSorting == SortingType.stAscending)
				return String.Compare( 
					msGetColumnText(rowA,oColumnData.piIndex),
					msGetColumnText(rowB,oColumnData.piIndex));
			else
				return String.Compare(
					msGetColumnText(rowA, oColumnData.piIndex),
					msGetColumnText(rowB, oColumnData.piIndex)) * (-1);
		}

		protected int miCompareTreeNumbers (
			TreeListNode rowA, 
			TreeListNode rowB,
			ColumnData oColumnData) 
		{
			int x = 0, y = 0;
			try
			{
				// Same rule as miCompareNumbers: an unconvertible cell makes the pair compare
				// equal.
				x = Convert.ToInt32(msGetColumnText(rowA, oColumnData.piIndex));
				y = Convert.ToInt32(msGetColumnText(rowB,oColumnData.piIndex));
			}
			catch
			{
				return 0;
			}
			if (x==y) return 0;
			if (oColumnData.peSorting == SortingType.stAscending)
				return (x>y) ? 1 : -1; 
			else
				return (x>y) ? -1 : 1; 
		}
	}
}
