/*
 * Provides a composite control made of a details-view checkbox ListView with Insert, Delete and
 * Default buttons, used to edit a SortedList of ParamItem that the caller owns. Insert, Delete and
 * Default change that shared list directly, rebuild the view through mFillList and call the change
 * handler. Checkbox clicks are not written to the items here. The static ps strings hold localized
 * captions, read when the buttons are built and when the insert dialog opens.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;


namespace Devices
{
	public class ParamCheckListExControl : System.Windows.Forms.Control
	{
		#region Localise
		public static string psAddFormCaption ="Add RSS feed";
		public static string psAddRSSCaption = "Caption";
		public static string psAddRSSAddress = "Address";
		public static string psMsgSetDefault = "Do you really want to set default values?";
		public static string psBtnInsert = "Insert";
		public static string psBtnDelete = "Delete";
		public static string psBtnDefault = "Default";
		#endregion
		#region Constructor - Destructor

		protected const int ciControlHeight= 150;
		protected const int ciBtnWidth= 75;
		protected const int ciBtnHeight= 23;
		protected const int ciBtnDefaultWidth= 125;


		public const string csAddFormCaption= "Add RSS feed";
		public const string csAddRSSCaption= "Caption";
		public const string csAddRSSAddress= "Address";
		public const string csMsgSetDefault= "Do you really want to set default values?";
		public const string csBtnInsert= "Insert";
		public const string csBtnDelete= "Delete";
		public const string csBtnDefault= "Default";


		protected SortedList foItems;
		protected SortedList foDefault;
		protected EventHandler feChanged;

		public ListView oListView;
		public Button oBtnAdd;
		public Button oBtnRemove;
		public Button oBtnDefault;
	
		/// <summary>
		/// The control is 404 wide and 150 high unless iForceHeight is positive. The list fills all
		/// but the bottom 27 pixels and the buttons sit at Height minus 23, so at 150 the list is
		/// 123 high and the buttons start at 127.
		/// </summary>
		public ParamCheckListExControl(SortedList oItems, SortedList oDefault, EventHandler eChanged, int iForceHeight)
		{
			foItems= oItems;
			foDefault= oDefault;
			feChanged= eChanged;
			
			oListView= new ListView();
			oListView.FullRowSelect=true;
			oListView.CheckBoxes= true;
			oListView.View = View.Details;
			oListView.MultiSelect= false;
			oListView.HideSelection = false;
			ColumnHeader oHeader= new ColumnHeader();
			// A width of -2 makes the single column size itself to the ListView.
			oHeader.Width= -2;
			oHeader.Text= "RSS";
			oListView.Columns.Add(oHeader);
			Width	= 404;
			Height	= ciControlHeight;
			if(iForceHeight > 0 )
				Height = iForceHeight;
			oListView.Width= Width-4;
			oListView.Height= Height-27;
			oListView.SelectedIndexChanged+=new EventHandler(mSelectedIndexChanged);


			oBtnAdd= new Button();
			oBtnRemove= new Button();
			oBtnDefault=new Button();

			oBtnAdd.Text= psBtnInsert;
			oBtnRemove.Text = psBtnDelete;
			oBtnDefault.Text= psBtnDefault;
			oBtnAdd.FlatStyle= FlatStyle.System;
			oBtnRemove.FlatStyle= FlatStyle.System;
			oBtnDefault.FlatStyle= FlatStyle.System;

			int iBtnTop= Height-ciBtnHeight;
			oBtnDefault.Location= new Point(Width- ciBtnDefaultWidth, iBtnTop);
			oBtnRemove.Location= new Point(79, iBtnTop);
			oBtnAdd.Location= new Point(0, iBtnTop);

			oBtnAdd.Width= ciBtnWidth;
			oBtnAdd.Height= ciBtnHeight;
			oBtnRemove.Width= ciBtnWidth;
			oBtnRemove.Height= ciBtnHeight;
			oBtnDefault.Width= ciBtnDefaultWidth;
			oBtnDefault.Height= ciBtnHeight;


			oBtnAdd.Click += new EventHandler(mBtnAdd_Click);
			oBtnRemove.Click += new EventHandler(mBtnRemove_Click);
			oBtnDefault.Click += new EventHandler(mBtnDefault_Click);

			// Fills the list with the first row selected, then sets the Delete button from the
			// actual selection.
			mFillList(oItems, true, 0);
			mSelectedIndexChanged(oListView, null);

			Controls.Add(oListView);
			Controls.Add(oBtnAdd);
			Controls.Add(oBtnRemove);
			Controls.Add(oBtnDefault);
		}
		#endregion

		#region Buttons and Selected Index
		protected void mSelectedIndexChanged(object sender, EventArgs e)
		{
			oBtnRemove.Enabled= oListView.SelectedItems.Count>0;
		}
		/// <summary>
		/// On OK, adds a checked item with the next free id and rebuilds the list with the new item
		/// selected at its sorted position.
		/// </summary>
		protected void mBtnAdd_Click(object sender, EventArgs e)
		{
			using (frmEditSelectorEx oForm= new frmEditSelectorEx())
			{
				oForm.gFillForm(psAddFormCaption, psAddRSSCaption, "RSS feed", psAddRSSAddress, "http://");
				if (oForm.ShowDialog(CApplication.poApp.poDialogOwner) != DialogResult.OK)
					return ;

				ParamItem oParamItem= new ParamItem();
				oParamItem.iValue= miGetMaxNewId();
				oParamItem.sData= oForm.psValue;
				oParamItem.sText= oForm.psItem;
				oParamItem.bSelected= true;
				foItems.Add(oParamItem.iValue, oParamItem);
				int iSelected = foItems.IndexOfValue(oParamItem);
				mFillList(foItems, true, iSelected);

				feChanged(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Returns one more than the largest id, or 0 for an empty list. With ids 0, 2 and 7 it
		/// returns 8.
		/// </summary>
		protected int miGetMaxNewId()
		{
			int iResult= -1;
			foreach(ParamItem oItem in foItems.Values)
				if(oItem.iValue>iResult)
					iResult= oItem.iValue;
			return iResult+1;
		}
		/// <summary>
		/// Removes the selected item by id, then keeps the same row index selected, clamped to the
		/// last row by mFillList.
		/// </summary>
		protected void mBtnRemove_Click(object sender, EventArgs e)
		{
			if(oListView.SelectedItems==null) return;
			if(oListView.SelectedItems.Count==0) return;

			ParamItem oParamItem= (ParamItem)oListView.SelectedItems[0].Tag;
			if(oParamItem==null) return;
			int iSelected= oListView.SelectedIndices[0];
			foItems.Remove(oParamItem.iValue);
			mFillList(foItems, true, iSelected);

			feChanged(this, new System.EventArgs());
		}
		/// <summary>
		/// Asks for confirmation before replacing all items with copies of the defaults.
		/// </summary>
		protected void mBtnDefault_Click(object sender, EventArgs e)
		{
			if( !Briritor.Data.Messages.MsgYN(CApplication.poApp.poDialogOwner, psMsgSetDefault) ) return;

			// Copies the defaults instead of sharing them, so later edits leave foDefault intact.
			foItems.Clear();
			foreach(ParamItem oItem in foDefault.Values)
			{
				ParamItem oParamItem= new ParamItem();
				oParamItem.gCopyFrom(oItem);

				foItems.Add(oParamItem.iValue, oParamItem);
			}
			mFillList(foItems, true, 0);

			feChanged(this, new System.EventArgs());
		}
		#endregion

		#region listview handling
		/// <summary>
		/// The requested row is clamped to the last one: with 3 rows, index 3 selects row 2.
		/// EndUpdate runs in finally, so the view is never left suspended. Delete is enabled
		/// whenever any items exist.
		/// </summary>
		private void mFillList(SortedList oItems, bool bClear, int iSelected)
		{
			oListView.BeginUpdate();
			try
			{
				if(bClear)
					oListView.Items.Clear();
				foreach(ParamItem oItem in oItems.Values)
				{
					ListViewItem oListItem= new ListViewItem(oItem.sText);
					oListItem.Tag= oItem;
					oListItem.Checked= oItem.bSelected; 
					oListView.Items.Add(oListItem);
				}

				int iCount= oListView.Items.Count;
				if(iCount>0)
				{
					int iSel= iCount>iSelected?iSelected:iCount-1;
					oListView.Items[iSel].Selected= true;
					oListView.Items[iSel].EnsureVisible();
				}
			}
			finally
			{
				oListView.EndUpdate();
			}
			if(oListView.CanFocus)
				oListView.Focus();
			oBtnRemove.Enabled= oItems.Count!=0;
		}
		#endregion
	}
}
