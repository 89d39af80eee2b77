/*
 * Implements a device parameter whose value is a table: a header of field definitions, each bound
 * to a template DeviceParam from the owning device, and rows that hold one parameter per field.
 * gLoadFromDvcXml builds the header from the device description, and gValueToXml and gValueFromXml
 * persist the rows as rows, row and field elements. goCreateControl shows the table in
 * CDeviceParamTableControl, which is handed the same CTable object, so insert, edit and delete
 * change the parameter's rows in place and report through the change handler. Columns marked
 * unique are checked per edited row through gbParameterValidate and over the whole table in
 * gbCheckValue. gBackup and gRestore snapshot the row set together with each cell parameter's own
 * value.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using Quabemex;
using Quabemex.Components;
using Briritor.Data;

namespace Devices
{
    public class CDeviceParamTable : DeviceParam
    {
        /// <summary>
        /// Static texts shared by every instance and every control; mLocalize overwrites them, and
        /// buttons and menu items copy them only when a control is built.
        /// </summary>
        public static string psInsert				= "Insert...";
        public static string psEdit					= "Edit...";
        public static string psDelete				= "Delete"; 
        public static string psDefault				= "Return to default";
        public static string psMsgDelete			= "Do you really want to delete selected item?";
        public static string psMsgDefault			= "Do you really want to set default values? All current values will be lost.";
		/// <summary>
		/// {0} receives the maximum row count.
		/// </summary>
		public static string psMsgMaxRowCountReached = "Maximum rows count [{0}] has been reached. It is not possible to insert another new row.";
		/// <summary>
		/// {0} receives the column header text and {1} the parameter name.
		/// </summary>
		public static string psMsgDuplicatedValues	= "There are some duplicated values in column [{0}] of parameter [{1}]. Values in this column must be unique.";

		/// <summary>
		/// Thrown while reading field definitions when a node or attribute is missing or names a
		/// parameter the device does not have.
		/// </summary>
		public class ExceptionParamTable: ExceptionParam
		{
			public ExceptionParamTable( string sMessage )
				:
				base( sMessage ) {}
		}

		/// <summary>
		/// List view with Insert, Edit and Delete buttons and a context menu over a CTable. It
		/// keeps the CTable reference it is given, so its edits change that table's rows in place,
		/// and each change raises the handler passed in.
		/// </summary>
		public class CDeviceParamTableControl : Control
		{
            /// <summary>
            /// Button size in pixels; the button X positions in mInitializeComponents are 80 apart,
            /// which is this width plus a 4-pixel gap.
            /// </summary>
            private const int ciButtonWidth = 76;
            private const int ciButtonHeight = 23;
            
            private CTable foTable;
            private ListView                            lvwTable;
            private Button                              btnInsert;
            private Button                              btnEdit;
            private Button                              btnDelete;
            
            private ContextMenu                         mnuTable;            
            private IconMenuItem                        miInsert = null;
            private IconMenuItem                        miEdit = null;
            private IconMenuItem                        miDelete = null;
            private IconMenuItem                        miDefault = null;
            
            private GroupBox                            foGroupBox;
            
            /// <summary>
            /// Raised by mChanged after each insert, edit, delete or restore; it is assigned only
            /// at the end of the constructor.
            /// </summary>
            private EventHandler                        pevChanged;
			/// <summary>
			/// Set by the owning parameter to its restore routine and called from the Return to
			/// default menu item before the change event.
			/// </summary>
			public EventHandler							pevOnRestoreDefault;
            private string                              fsEditorTitle;
			/// <summary>
			/// 0 means no limit on the number of rows.
			/// </summary>
			private int									fiMaxRowCount = 0;
			private CDeviceParamTable					foParentParam;
			/// <summary>
			/// When true, the group box is not created and the list and buttons are placed directly
			/// on this control.
			/// </summary>
			private bool								fbHideGroupBox = false;
			/// <summary>
			/// Decides whether the separator and the Return to default item are added to the
			/// context menu.
			/// </summary>
			private bool								fbEnableReturnToDefault = true;
            
            //--- constructor -----------------------------------------
            public CDeviceParamTableControl( CTable oTable, EventHandler eChanged, string sEditorTitle, bool bHideGroupBox, bool bEnableReturnToDefault, CDeviceParamTable oParentParam )
			{
				foParentParam = oParentParam;
                fsEditorTitle = sEditorTitle;
				fbHideGroupBox = bHideGroupBox;
				fbEnableReturnToDefault = bEnableReturnToDefault;
                foTable = oTable;
                
                // Components are built before mSetButtonsEnable, which reads the list selection;
                // with nothing selected yet, Edit and Delete start disabled.
                mInitializeComponents();
                mSetButtonsEnable();
                
                pevChanged = eChanged;  
            }
            
            //--- properties -----------------------------------------
            public CTable poTable
            {
                // Replacing the table does not refresh the list; call gRefresh or gRefreshAll
                // afterward, as mRestoreDefault does.
                set { foTable = value; }
                get { return ( foTable );}
            }

			/// <summary>
			/// Compared with the list item count each time Insert is used.
			/// </summary>
			public int piMaxRowCount
			{
				set{fiMaxRowCount = value;}
				get{return(fiMaxRowCount);}
			}

			
			public ListView poListView
			{
				get{return lvwTable;}
			}
			/// <summary>
			/// Returns the container for the list and buttons: the group box, or this control when
			/// the group box is hidden.
			/// </summary>
			private Control moGetControl()
			{
				if(fbHideGroupBox)
					return this;
				else
					return foGroupBox;
			}
			/// <summary>
			/// In outspread mode the control takes the parent's width and the parent's height below
			/// its own top; e.g. a parent 500 high with Top 40 gives Height 460.
			/// </summary>
			protected override void OnResize( EventArgs e )
			{
				base.OnResize( e );
				if( foParentParam.fbOutspread && Parent != null )
				{
					Width = Parent.Width;
					Height = Parent.Height - Top;
				}
			}

			/// <summary>
			/// Lets the owner apply the outspread sizing once the control sits in its parent; the
			/// EventArgs passed on are null.
			/// </summary>
			public void gInvokeResize()
			{
				OnResize( null );
			}
            
            private void mInitializeComponents()
            {
                // Layout is suspended while children are added and resumed without forcing an
                // immediate layout pass.
                SuspendLayout();
                
                // Starting size; the group box, list and button positions below are computed from
                // it.
                Size = new Size( 404, 150 );
				//upravit layout controlu
				if(!fbHideGroupBox)
				{
					foGroupBox = new GroupBox();
					foGroupBox.FlatStyle = FlatStyle.System;
					foGroupBox.Size = new Size(Width, Height);
					foGroupBox.Location = new Point(0, 0);
					Controls.Add( foGroupBox );
				}

                lvwTable        = new ListView();
                btnInsert       = new Button();
                btnEdit         = new Button();
                btnDelete       = new Button();
                
                mnuTable        = new ContextMenu();                
                
                //list view
                mFillListColumns();
                Control oControl = moGetControl();
				// Inside the group box the list is offset to clear the border and caption; without
				// the group box it starts at the corner and is 10 pixels wider.
				Point loPoint =		fbHideGroupBox? new Point(0, 0):new Point(8, 14);
				int liListWidth = fbHideGroupBox? 399:389;
                lvwTable.Location = loPoint;
                lvwTable.Size = new Size( liListWidth, 116 );
                lvwTable.FullRowSelect = true;
                lvwTable.HideSelection = false;
                lvwTable.View = View.Details;
                // Double-click opens the editor for the selected row, the same as the Edit button.
                lvwTable.DoubleClick += new EventHandler( mEdit_Click );
                lvwTable.SelectedIndexChanged += new EventHandler( lvwTable_SelectedIndexChanged );
                lvwTable.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
                lvwTable.MultiSelect = false;
                lvwTable.KeyDown += new KeyEventHandler( lvwTable_KeyDown );

                // A 1-pixel-wide, 16-pixel-high image list sets the row height of the details view
                // without showing any icons.
                ImageList ioPointsListImageList                 = new ImageList();
                ioPointsListImageList.ImageSize                 = new Size( 1, 16 );
                lvwTable.SmallImageList                         = ioPointsListImageList;
                                
                //insert button
                btnInsert.Text                              = psInsert;
                // Height is read before Size is assigned, so this is the button's default height;
                // with the default 23 and a 150-high container the buttons sit at Y 123.
                btnInsert.Location                          = new Point( 164, oControl.Height - btnInsert.Height - 4 );
                btnInsert.Size                              = new Size( ciButtonWidth, ciButtonHeight );
                btnInsert.FlatStyle							= FlatStyle.System;
                // Anchored bottom-right so the buttons follow the container's lower-right corner
                // when it is resized.
                btnInsert.Anchor                            = AnchorStyles.Bottom | AnchorStyles.Right;
                btnInsert.Click += new EventHandler(mInsert_Click);
                
                //edit button
                btnEdit.Text                                = psEdit;
                btnEdit.Location                            = new Point( 244, oControl.Height - btnEdit.Height - 4 );
                btnEdit.Size                                = new Size( ciButtonWidth, ciButtonHeight );
				btnEdit.FlatStyle							= FlatStyle.System;
				btnEdit.Anchor                              = AnchorStyles.Bottom | AnchorStyles.Right;
                btnEdit.Click += new EventHandler(mEdit_Click);
                
                //delete button
                btnDelete.Text                              = psDelete;
                btnDelete.Location                          = new Point( 324, oControl.Height - btnDelete.Height - 4 );
                btnDelete.Size                              = new Size( ciButtonWidth, ciButtonHeight );
				btnDelete.FlatStyle							= FlatStyle.System;
				btnDelete.Anchor                            = AnchorStyles.Bottom | AnchorStyles.Right;
                btnDelete.Click += new EventHandler(mDelete_Click);
                
                
                //context menu
                        //insert
                miInsert						= new IconMenuItem( psInsert, new EventHandler( mInsert_Click ), null, null, Shortcut.Ins );
                // The Insert item carries the Ins shortcut; the Insert and Delete keys are also
                // handled in lvwTable_KeyDown.
                mnuTable.MenuItems.Add( miInsert );
                
                        //edit
                miEdit							= new IconMenuItem( psEdit, new EventHandler( mEdit_Click ) );
                // Marked as the menu's default item, matching the double-click action.
                miEdit.DefaultItem              = true;
                mnuTable.MenuItems.Add( miEdit );
                        
                        //delete
                miDelete						= new IconMenuItem( psDelete, new EventHandler( mDelete_Click ), null, null, Shortcut.Del );
                mnuTable.MenuItems.Add( miDelete );

				// Only offered when the owner has a non-empty default table to return to.
				if( fbEnableReturnToDefault )
				{
					//sepparator
					mnuTable.MenuItems.Add( new IconMenuItem( "-", null ) );
                
					//default
					miDefault					= new IconMenuItem( psDefault, new EventHandler( mDefault_Click ) );
					mnuTable.MenuItems.Add( miDefault );
				}

				// Edit and Delete are enabled or disabled each time the menu opens.
				mnuTable.Popup += new EventHandler( mnuTable_Popup );
                lvwTable.ContextMenu	 = mnuTable;
                
                
				// Children go into the container chosen by moGetControl, either the group box or
				// this control.
				oControl.Controls.Add( lvwTable );
				oControl.Controls.Add( btnInsert );
				oControl.Controls.Add( btnEdit );
				oControl.Controls.Add( btnDelete );
                
                // Rows are filled after the columns exist, since each row's texts map onto the
                // visible columns.
                mFillListView();

				ResumeLayout( false );
            }

			/// <summary>
			/// Does nothing when the group box is hidden, so in outspread mode no caption is shown.
			/// </summary>
			public void gSetText(string sText)
			{
				if(foGroupBox != null)
					foGroupBox.Text = sText;
			}
            
            /// <summary>
            /// Adds one column per visible header field, in header order; hidden fields get no
            /// column, so later columns shift left.
            /// </summary>
            private void mFillListColumns()
            {
                for( int i = 0; i < foTable.poHeader.piFieldsCount; i++ )
				{
                    CTable.CHeaderItem oHeaderItem = foTable.poHeader[ i ];

					if( oHeaderItem.pbHidden ) continue;
                    
                    ColumnHeader oColumn    = new ColumnHeader();
                    oColumn.Text            = oHeaderItem.psHeaderText;
                    oColumn.Width	        = oHeaderItem.piWidth;
                    
                    lvwTable.Columns.Add( oColumn );
                }
            }
            
            /// <summary>
            /// Rebuilds all items in table order, which keeps each item's Index equal to its row's
            /// position in the table; edit validation relies on that match.
            /// </summary>
            private void mFillListView()
            {
                lvwTable.Items.Clear();
                
				if( foTable == null )
					return;

                for( int i = 0; i < foTable.piRowsCount; i++ )
                {
                    CTable.CRow oRow = foTable[ i ];
                    mInsertRowToListView( oRow, false );
                }
            }

            public void gRefresh()
            {
                mFillListView();

            }

            /// <summary>
            /// Use after the header itself changes: the columns are rebuilt before the items so the
            /// visible-field mapping stays in line.
            /// </summary>
            public void gRefreshAll()
            {
                lvwTable.Columns.Clear();
                mFillListColumns();
                mFillListView();
            }
            
            //--- events mapping -----------------------------------------           
            private void mInsert_Click( object sender, EventArgs e )
            {
				// A limit of 0 turns the check off; with a limit of 5 and 5 items the warning
				// shows and no row is created.
				if(piMaxRowCount != 0 && lvwTable.Items.Count == piMaxRowCount)
				{
					Messages.MsgWarning(String.Format(psMsgMaxRowCountReached, fiMaxRowCount));
					return;
				}

                // The new row gets its own cell parameters and joins the table only when the
                // dialog is confirmed; a cancelled row is just dropped.
                CTable.CRow oRow = foTable.goNewRow();
                // Row index -1 marks a row that is not in the table yet.
                using( frmEditDeviceParamTable frmEditDeviceParamTable= new frmEditDeviceParamTable( oRow, fsEditorTitle,-1, foParentParam ) )
                {
                    if( frmEditDeviceParamTable.gbShowDialog() )
                    {
                        foTable.gAddRow ( oRow );
                        mInsertRowToListView( oRow, true );
                        mChanged();
                        if( lvwTable.CanFocus )
                            lvwTable.Focus();
                    }
                }                                                
            }
            
            /// <summary>
            /// Edits the selected row's own object and passes the item's Index, which equals the
            /// row's table position, so that validation can skip that row.
            /// </summary>
            private void mEdit_Click( object sender, EventArgs e )
            {
                if( lvwTable.SelectedItems.Count != 1 )
                    return;
                
                ListViewItem oListViewItem     = lvwTable.SelectedItems[ 0 ];
                CTable.CRow oRow              = oListViewItem.Tag as CTable.CRow;
                if( oRow == null )
                    return;
                                    
                using( frmEditDeviceParamTable frmEditDeviceParamTable = new frmEditDeviceParamTable( oRow, fsEditorTitle,oListViewItem.Index, foParentParam ) )
                {
                    if( frmEditDeviceParamTable.gbShowDialog() )
                    {
                        // Only the texts of the existing item are rewritten; the item keeps its
                        // position.
                        mUpdateRowInListView( oRow, oListViewItem );
                        mChanged();
                        if( lvwTable.CanFocus )
                            lvwTable.Focus();
                    }
                }
            }
            
            /// <summary>
            /// After a yes/no confirmation, removes the row from both the list and the table so
            /// their orders stay aligned.
            /// </summary>
            private void mDelete_Click( object sender, EventArgs e )
            {
                if( lvwTable.SelectedItems.Count != 1 )
                    return;
                
                ListViewItem oListViewItem = lvwTable.SelectedItems[ 0 ];
                int liListViewItemIndex = oListViewItem.Index;
                CTable.CRow oRow = oListViewItem.Tag as CTable.CRow;
                if( oRow == null )
                    return;
                
                if( !Messages.MsgYN( psMsgDelete ) )
                    return;

                lvwTable.Items.Remove( oListViewItem );
                foTable.gRemoveRow( oRow );
                mChanged();

                if( lvwTable.CanFocus )
                    lvwTable.Focus();
                
                // Selects the item that moved into the deleted position or, if the last one was
                // deleted, the new last item; e.g. deleting index 2 of 3 selects index 1, and
                // deleting index 0 selects the former index 1, now at 0.
                if( liListViewItemIndex < lvwTable.Items.Count )
                    lvwTable.Items[ liListViewItemIndex ].Selected = true;
                else if( lvwTable.Items.Count > 0 )
                    lvwTable.Items[ lvwTable.Items.Count - 1 ].Selected = true;
            }
            
            /// <summary>
            /// The restore itself is done by pevOnRestoreDefault; without a handler only the change
            /// event fires.
            /// </summary>
            private void mDefault_Click( object sender, EventArgs e )
            {
                if( !Messages.MsgYN( psMsgDefault ) )
                    return;
                
				if(pevOnRestoreDefault != null)
					pevOnRestoreDefault(this, null);
                        
                mChanged();
            }
            
            //--- helper functions ------------------------------------------  
            private void mChanged()
            {
                // Sender is this control and the EventArgs are null.
                if( pevChanged != null )
                    pevChanged( this, null );
            }
            
            /// <summary>
            /// Builds one list item from the visible fields: the first visible field fills Text and
            /// each later one becomes a subitem, while Tag keeps the row for the edit and delete
            /// handlers.
            /// </summary>
            private void mInsertRowToListView( CTable.CRow oRow, bool bSelectRow )
            {
                bool lbFirst = false;
                
                //create items
                ListViewItem oListViewItem = new ListViewItem();
                for( int i = 0; i < oRow.piFieldsCount; i++ )
                {
					// Hidden fields are skipped by header index, so field i of the row is matched
					// with header item i.
					if( foTable.poHeader[ i ].pbHidden )continue;

                    CTable.CRowItem oRowItem = oRow[ i ];
                    
                    if( !lbFirst )
                    {
                        oListViewItem.Text = oRowItem.poParameter.psDisplayValue;
                        lbFirst = true;
                    }
                    else
                        oListViewItem.SubItems.Add( oRowItem.poParameter.psDisplayValue );
                }
                
                oListViewItem.Tag = oRow;
                
                lvwTable.Items.Add( oListViewItem );
                
                //selected
                if( bSelectRow )
                {
                    // Focus is given first so the selection shows as active after insertion.
                    if( lvwTable.CanFocus )
                        lvwTable.Focus();
                    oListViewItem.Selected = true;
                    oListViewItem.Focused = true;
                }
            }
            
            /// <summary>
            /// liText counts only visible fields, and SubItems[0] is the item's own text, so the
            /// second visible field goes to SubItems[1]; e.g. with fields A hidden, B and C, B
            /// becomes Text and C goes to SubItems[1].
            /// </summary>
            private void mUpdateRowInListView( CTable.CRow oRow, ListViewItem oListViewItem )
            {
                // update values
                int liText = 0;
                for( int i = 0; i < oRow.piFieldsCount; i++ )
                {
                    CTable.CRowItem oRowItem = oRow[ i ];

					if( oRow.poHeader[i].pbHidden )
						continue;

                    if( liText == 0 )
                        oListViewItem.Text = oRowItem.poParameter.psDisplayValue;
                    else
                        oListViewItem.SubItems[ liText ].Text = oRowItem.poParameter.psDisplayValue;

					liText++;
				}
            }            
            
            private void mnuTable_Popup( object sender, EventArgs e )
            {
                // Exactly one selected item is required, matching the single-selection list and
                // the checks in the handlers.
                bool lbSelected = ( lvwTable.SelectedItems.Count == 1 );

                //edit
                miEdit.Enabled 	= lbSelected;
                
                //delete
                miDelete.Enabled 	= lbSelected;
            }
            
            /// <summary>
            /// Insert stays enabled at all times; the row limit is checked only when it is clicked.
            /// </summary>
            private void mSetButtonsEnable()
            {
                bool lbSelected = ( lvwTable.SelectedItems.Count == 1 );

                btnEdit.Enabled                 = lbSelected;
                btnDelete.Enabled               = lbSelected;
            }
            
            //--- events ------------------------------------------       
            private void lvwTable_SelectedIndexChanged( object sender, EventArgs e )
            {
                mSetButtonsEnable();
            }
            
            /// <summary>
            /// The Insert and Delete keys run the same handlers as the buttons and mark the key as
            /// handled.
            /// </summary>
            private void lvwTable_KeyDown( object sender, KeyEventArgs e )
            {
                switch( e.KeyCode )
                {
                    case Keys.Insert:
                        mInsert_Click( null, null );
                        e.Handled = true;
                        break;
                    
                    case Keys.Delete:
                        mDelete_Click( null, null );
                        e.Handled = true;
                        break;
                }
            }
        }

		/// <summary>
		/// Pairs an edited row with its position in the table for gbParameterValidate.
		/// </summary>
		public class CValidateData
		{
			private CTable.CRow foRow;
			private int fiRowIndex;
			public CValidateData(CTable.CRow oRow, int iRowIndex)
			{
				foRow = oRow;
				fiRowIndex = iRowIndex;
			}

			public CTable.CRow poRow
			{
				get{return foRow;}
			}
			
			public int piRowIndex
			{
				get{return fiRowIndex;}
			}
			
		}
    
        //--- attributes -----------------------------------------
		private CTable				foTable;

		/// <summary>
		/// Row limit read from maxrowcount, 0 when absent or not a number; handed to each created
		/// control.
		/// </summary>
		private int					fiMaxRowCount;
		/// <summary>
		/// Outspread mode: no group box, and the control is stretched to its parent and anchored on
		/// all sides.
		/// </summary>
		private bool				fbOutspread				= false;
		private string				fsEditorTitle;
		/// <summary>
		/// Fallback editor title, replaced by the language node's EditorTitle entry.
		/// </summary>
		private string				fsDefaultEditorTitle	= "Edit";

        /// <summary>
        /// Element names read under the parameter's node in the device description.
        /// </summary>
        private const string csXmlNodeExtraSection			= "extratable";
        private const string csXmlNodeFields				= "fields";
		private const string csXmlNodeMaxRowCount			= "maxrowcount";
		private const string csXmlNodeOutspread				= "outspread";
		private const string csXmlNodeEditorTitle			= "editortitle";

        //--- constructor --------------------------------------------
        public CDeviceParamTable()
        {
            
            //table
            foTable = new CTable();
        }
        
        //--- properties ---------------------------------------------
        public int piRowsCount
        {
            // Returns 0 when there is no table.
            get { return foTable == null ? 0 : foTable.piRowsCount; }
        }

		public CTable poTable
		{
			get{return foTable;}
		}
        
        //--- virtual functions ---------------------------------------
        public override Control goCreateControl( EventHandler eChanged, bool bForceReadOnly )
        {
			// Return to default is offered only when the default value is a CTable with at least
			// one row.
			bool lbEnableReturntoDefault = (foDefault is CTable && ((CTable)foDefault).piRowsCount > 0);
            // fbOutspread is passed as the hide-group-box flag, and the control is given this
            // parameter's own table object.
            CDeviceParamTableControl oDeviceParamTableControl = new CDeviceParamTableControl( foTable, eChanged, msGetEditorTitle(), fbOutspread, lbEnableReturntoDefault, this );
            oDeviceParamTableControl.gSetText(psName);
			oDeviceParamTableControl.pevOnRestoreDefault = new EventHandler(mRestoreDefault);
			oDeviceParamTableControl.piMaxRowCount = fiMaxRowCount;
			if(fbOutspread)
				oDeviceParamTableControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            return oDeviceParamTableControl;
        }

		/// <summary>
		/// Called once the control is placed, so outspread sizing can use the parent's size.
		/// </summary>
		public override void gParamRendered( Control oControl )
		{
			((CDeviceParamTableControl)oControl).gInvokeResize();
		}

		/// <summary>
		/// Restoring defaults fills foTable with copies of the default rows, written out and read
		/// back as a saved value is, so later edits leave foDefault alone. With no default, the
		/// rows are just cleared.
		/// </summary>
		private void mRestoreDefault(object oSender, EventArgs oArg)
		{
			//vratit puvodni hodnoty
			if(foDefault == null)
				foTable.gClearRows();
			else
			{
				// A detached element from a new document serves as a scratch container; gSaveToXml
				// appends a rows element to it, which gLoadFromXml with false then finds.
				XmlNode loNode = new XmlDocument().CreateElement(csDVCParamDefault);
				((CTable)foDefault).gSaveToXml(loNode);
				foTable.gLoadFromXml(loNode, false);
			}

			// The cast requires foControl to be a CDeviceParamTableControl; the list is refreshed
			// because the rows were replaced.
			CDeviceParamTableControl oDeviceParamTableControl	= (CDeviceParamTableControl)foControl;
			oDeviceParamTableControl.poTable					= foTable;
			oDeviceParamTableControl.gRefresh();
		}
        
        public override void gSetValue( Control oControl )
        {
			// The value is the table object itself, which the control edits directly, so nothing
			// is copied from the control here.
			foValue = foTable;
        }        
        
        public override bool gbNeedLabel()
        {
            // The parameter's name is set as the group box caption instead of a separate label.
            return false;
        }

		public bool gbParameterValidate( object oData )
		{
			return mbParameterValidate(oData);
		}

		/// <summary>
		/// Checks the edited row of oData (a CValidateData) against the other rows of the table in
		/// each unique column; piRowIndex -1 is a new row, not in the table yet.
		/// </summary>
		private bool mbParameterValidate( object oData )
		{
			// oData must be a CValidateData, or the cast throws.
			CValidateData oValidateData = (CValidateData)oData;
			for( int i = 0; i < foTable.poHeader.piFieldsCount; i++ )
			{
				if( !foTable.poHeader[ i ].pbUnique )
					continue;

				// Each other row's cell in a unique column is compared with giCompare; e.g.
				// editing row 1 of 3 compares rows 0 and 2, while a new row (-1) is compared with
				// all three. The first match shows a warning and stops.
				for( int r = 0; r < foTable.piRowsCount; r++ )
					if( r != oValidateData.piRowIndex && foTable[ r ][ i ].poParameter.giCompare( oValidateData.poRow[ i ].poParameter ) == 0 )
					{
						Messages.MsgWarning(String.Format( psMsgDuplicatedValues, foTable.poHeader[ i ].psHeaderText, psName ));
						return false;
					}
			}
			return true;
		}

		/// <summary>
		/// Checks the whole table: for each unique column every pair of rows r &lt; r2 is compared,
		/// so n rows take n*(n-1)/2 comparisons per column; values 5, 7, 5 fail on the pair 0 and
		/// 2.
		/// </summary>
		private bool mbCheckDuplications( CTable oTable )
		{
			for( int i = 0; i < oTable.poHeader.piFieldsCount; i++ )
			{
				CTable.CHeaderItem loHeader = oTable.poHeader[ i ];
				if( !loHeader.pbUnique )
					continue;

				for( int r = 0; r < oTable.piRowsCount - 1; r++ )
				{
					CTable.CRow loRow = oTable[ r ];
					CTable.CRowItem loRowItem = loRow[ i ];
					DeviceParam loParam = loRowItem.poParameter;

					for( int r2 = r + 1; r2 < oTable.piRowsCount; r2++ )
					{
                        CTable.CRow loRow2 = oTable[ r2 ];
                        CTable.CRowItem loRowItem2 = loRow2[ i ];
						DeviceParam loParam2 = loRowItem2.poParameter;

						if( loParam.giCompare( loParam2 ) == 0 )
						{
							Messages.MsgWarning(String.Format( psMsgDuplicatedValues, loHeader.psHeaderText, psName ));
							return false;
						}
					}
				}
			}

			return true;
		}

		public override bool gbCheckValue( Control oControl, ref Control oFocusedControl )
        {
			// Checks the control's table, the same object as foTable after goCreateControl or
			// mRestoreDefault; on a duplicate the list view is returned for focus.
			CDeviceParamTableControl oDeviceParamTableControl = oControl as CDeviceParamTableControl;
			CTable loTable = oDeviceParamTableControl.poTable;
			if( loTable != null && !mbCheckDuplications( loTable ) )
			{
				oFocusedControl = oDeviceParamTableControl.poListView;
				return false;
			}

            return true;
        }
        
        public override void gLoadFromDvcXml( XmlNode oParamNode, bool bLocalizeOnly )
        {
            base.gLoadFromDvcXml( oParamNode, bLocalizeOnly );
            
            // Without the extratable element the header is not built.
            XmlNode oNode = oParamNode[ csXmlNodeExtraSection ];
            if( oNode == null )
                return;
            
			// Row limit and outspread mode come only from a full load; a localize-only pass keeps
			// them and updates just the texts.
			if(!bLocalizeOnly)
			{
				fiMaxRowCount = Lib.giStrToIntDef(Lib.gsXmlNodeAttr(oNode, csXmlNodeMaxRowCount, "value"), 0);
				fbOutspread = Lib.gbStringToBool(Lib.gsXmlNodeAttr(oNode, csXmlNodeOutspread, "value"));
			}

			//editor title
			string lsEditorTitle = Lib.gsXmlNodeAttr( oNode, csXmlNodeEditorTitle, "value" );
			if( !Lib.gbNullOrEmpty( lsEditorTitle ) )
				fsEditorTitle = lsEditorTitle;

			// The language node's EditorTitle entry becomes the fallback title, with the current
			// value passed in as its default.
			XmlNode loLng = moGetLngNode(Localizer.psActualLanguage);
			if(loLng != null)
				fsDefaultEditorTitle = Lib.gsXmlNodeAttrList(loLng, "id", "EditorTitle", "value", fsDefaultEditorTitle);

            // Without a fields element the default rows are not loaded either.
            XmlNode oNodeFields = oNode[ csXmlNodeFields ];
            if( oNodeFields == null )
                return;
            
            // Field parameter codes are resolved against the owning device's parameter list, so
            // foOwner must be a Device.
            Device oDevice = ( Device ) foOwner;

            //fields && header
            foTable.gLoadFieldsFromXml( oNodeFields, oDevice.poDeviceParams, bLocalizeOnly );


			//default
			mLoadDefault(oNode, bLocalizeOnly);
        }

        public override void gAssign( DeviceParam oParam, bool bLocalizeOnly )
        {
            base.gAssign( oParam, bLocalizeOnly );
            
            CDeviceParamTable oDeviceParamTable = oParam as CDeviceParamTable;
            if( oDeviceParamTable != null )
            {
                // The new CTable copies the header items and builds new rows, but CRow.gAssign
                // then points each cell at the source cell's parameter object, so the two tables
                // share cell parameters.
                foTable = new CTable();
                foTable.gAssign( oDeviceParamTable.foTable );
				// foValue is pointed at the new table so that value and table stay the same
				// object.
				foValue = foTable;
				fiMaxRowCount = oDeviceParamTable.fiMaxRowCount;
				fbOutspread = oDeviceParamTable.fbOutspread;
				fsEditorTitle = oDeviceParamTable.fsEditorTitle;
				fsDefaultEditorTitle = oDeviceParamTable.fsDefaultEditorTitle;
            }
        }
        
        public override void gRegisterLocalization()
		{
			Localizer.gRegister( new Localizer.EventLocalizerMethod( mLocalize ), LocalizePriority.lpDependOnIndependent );
        }
        
        /// <summary>
        /// The snapshot made by gAssign shares cell parameter objects with the current rows, so
        /// each cell's value is saved separately by gBackupParameters; bRoot picks which of the two
        /// backup slots is written.
        /// </summary>
        public override void gBackup( bool bRoot )
        {
            foTable.gBackupParameters( bRoot );

            CTable loTable;

            if( bRoot )
            {
                foBackupRoot = new CTable();
                loTable = (CTable)foBackupRoot;
            }
            else
            {
                foBackup = new CTable();
                loTable = (CTable)foBackup;
            }
            
            // With no value, the backup stays a new table with no header and no rows.
            if( foValue != null )    
                loTable.gAssign( (CTable)foValue );
        }
        
        /// <summary>
        /// Copies the backed-up header and rows into the current value, bringing back the row set
        /// and its cell parameter objects, then restores the saved value of each; the restore must
        /// follow the copy so it runs over the restored rows.
        /// </summary>
        public override void gRestore( bool bRoot )
        {
            CTable loTable;

            if( bRoot )
                loTable = ( CTable ) foBackupRoot;
            else
                loTable = ( CTable ) foBackup;


            if( foValue != null )    
                ( ( CTable ) foValue ).gAssign( loTable );

            // foTable is pointed at foValue so both name the same table.
            foTable = ( CTable ) foValue;
            foTable.gRestoreParameters( bRoot );
        }

        public override void gValueToXml( XmlNode oNode )
		{
			foTable.gSaveToXml( oNode );
		}

		/// <summary>
		/// bLoadingDefault true means oNode itself holds the row elements; otherwise they are read
		/// from its rows child.
		/// </summary>
		public override void gValueFromXml( XmlNode oNode, bool bLoadingDefault )
		{
			foTable.gLoadFromXml( oNode, bLoadingDefault );
			foValue = foTable;
		}

		public CTable.CRow goGetRow(int iRow)
		{
			// Returns null for an index at or past the row count.
			if( foTable.piRowsCount <= iRow )
				return null;
			
			return foTable[iRow];
		}
        
        //--- private functions --------------------------------------
        private string msGetEditorTitle()
        {
            // An empty configured title falls back to the localized default title.
            return Lib.gbNullOrEmpty( fsEditorTitle ) ? fsDefaultEditorTitle : fsEditorTitle;
        }
        
        /// <summary>
        /// The static texts are overwritten from this parameter's language node, so the parameter
        /// localized last sets them for every table control built afterward; each call passes the
        /// current text as the fallback.
        /// </summary>
        private void mLocalize()
        {
			XmlNode loLng = moGetLngNode(Localizer.psActualLanguage);
			if(loLng != null)
			{
				fsDefaultEditorTitle = Lib.gsXmlNodeAttrList(loLng, "id", "EditorTitle", "value", fsDefaultEditorTitle);
				psInsert = Lib.gsXmlNodeAttrList(loLng, "id", "Insert", "value", psInsert);
				psEdit = Lib.gsXmlNodeAttrList(loLng, "id", "Edit", "value", psEdit);
				psDelete = Lib.gsXmlNodeAttrList(loLng, "id", "Delete", "value", psDelete);
				psDefault = Lib.gsXmlNodeAttrList(loLng, "id", "Default", "value", psDefault);
				psMsgDelete = Lib.gsXmlNodeAttrList(loLng, "id", "MsgDelete", "value", psMsgDelete);
				psMsgDefault = Lib.gsXmlNodeAttrList(loLng, "id", "MsgDefault", "value", psMsgDefault);
				psMsgMaxRowCountReached = Lib.gsXmlNodeAttrList(loLng, "id", "MsgMaxRowCountReached", "value", psMsgMaxRowCountReached);
				psMsgDuplicatedValues = Lib.gsXmlNodeAttrList(loLng, "id", "MsgDuplicatedValues", "value", psMsgDuplicatedValues);
			}
        }

		//=============================================================
		//====================  POMOCNÉ TŘÍDY == =====================
		//=============================================================

		#region helper class
		public class CTable
		{
			/// <summary>
			/// Field definitions; null until gLoadFieldsFromXml or gAssign builds them.
			/// </summary>
			private CHeader foHeader;
			/// <summary>
			/// CRow objects in table order.
			/// </summary>
			private ArrayList foRows;

			private const string csXmlNodeField = "field";
			private const string csXmlNodeRows = "rows";

			public CHeader poHeader
			{
				get{return foHeader;}
				set{foHeader = value;}
			}

			public int piRowsCount
			{
				get{return foRows.Count;}
			}

			public CRow this[int i]
			{
				get{return (CRow)foRows[i];}
			}

			public void gAddRow(CRow oRow)
			{
				foRows.Add(oRow);
			}

			public void gRemoveRow(CRow oRow)
			{
				foRows.Remove(oRow);
			}

			public CTable()
			{
				foRows = new ArrayList();
			}

			public void gLoadFieldsFromXml(XmlNode oNodeFields, DeviceParamList oDeviceParams, bool bLocalizeOnly)
			{
				// A localize-only pass reuses the existing header and its field count; a full load
				// builds a new header with one item per child node.
				int liFields = bLocalizeOnly? foHeader.piFieldsCount:oNodeFields.ChildNodes.Count;
                if(!bLocalizeOnly) foHeader = new CHeader(liFields);
                
                for(int i = 0; i < liFields; i++)
                {
                    XmlNode oNodeField = oNodeFields.ChildNodes[i];
                    // Every child node must be a field element, or loading stops with
                    // ExceptionParamTable.
                    if(oNodeField.Name != csXmlNodeField)
                        throw new ExceptionParamTable(String.Format("Invalid field node name [{0}].", oNodeField.Name));

                    // Localize-only updates just texts and widths, matching child i to header item
                    // i by position; a missing name uses the parameter's name, and a missing or
                    // invalid width keeps the current width.
                    if(bLocalizeOnly)
                    {
                        CHeaderItem oItem		= foHeader[i];
                        oItem.psHeaderText		= Lib.gsXmlAttrDef( oNodeField, CHeaderItem.csXmlAttrFieldName, oItem.poParameter.psName );
                        oItem.piWidth			= Lib.giStrToIntDef( Lib.gsXmlAttr( oNodeField, CHeaderItem.csXmlAttrFieldWidth ), oItem.piWidth );
                    }
                    else
                        foHeader.gAddItemFromXml( i, oNodeField, oDeviceParams );
                }
			}

			/// <summary>
			/// Builds rows from this table's header, so the header must be assigned first, as
			/// gAssign does; each new row is then pointed at the source row's cell parameters.
			/// </summary>
			private void mAssignRows(CTable oTable)
			{
				foRows		= new ArrayList();

				for(int i = 0; i < oTable.piRowsCount; i++)
				{
					CRow loRow1		= oTable[i];
					CRow loRow2		= goNewRow();
					loRow2.gAssign( loRow1 );
					gAddRow(loRow2);
				}
			}

			public void gAssign(CTable oTable)
			{
				// A null source leaves the table unchanged.
				if(oTable == null)
					return;

				// A fresh header of the same size receives copies of the source header items,
				// which still refer to the same template parameters.
				foHeader = new CHeader(oTable.foHeader.piFieldsCount);
				foHeader.gAssign(oTable.foHeader);
				
				mAssignRows( oTable );
			}

			/// <summary>
			/// Each new row gets fresh cell parameters cloned from the header's templates.
			/// </summary>
			public CRow goNewRow()
			{
				return new CRow(foHeader);
			}

			public void gClearRows()
			{
				foRows.Clear();
			}

			/// <summary>
			/// Writes a rows element with one row element per row, in table order.
			/// </summary>
			public void gSaveToXml(XmlNode oNode)
			{
				XmlNode oNodeRows = Lib.goAppendNewElement(oNode, csXmlNodeRows);

				for(int i = 0; i < piRowsCount; i++)
				{
					CRow loRow = this[i];
					loRow.gSaveToXml(oNodeRows, foHeader);
				}
			}

			public void gLoadFromXml(XmlNode oNode, bool bLoadingDefault)
			{
				// Default data holds the row elements directly; saved values keep them under rows.
				XmlNode loRows = bLoadingDefault ? oNode : oNode[csXmlNodeRows];
				// With no rows element the current rows are kept.
				if(loRows == null)
					return;
				
				foRows.Clear();
				for(int i = 0; i < loRows.ChildNodes.Count; i++)
				{
					XmlNode loRow = loRows.ChildNodes[i];
					// Child nodes other than row elements are skipped.
					if(loRow.Name != CRow.csXmlNodeRow)
						continue;
				
					CRow loTableRow = goNewRow();
					// CRow.gbLoadFromXml returns true in every case, so each row element adds a
					// row.
					if(loTableRow.gbLoadFromXml(loRow, poHeader, bLoadingDefault))
						gAddRow(loTableRow);
				}
			}

			/// <summary>
			/// Backs up every cell's parameter, hidden fields included.
			/// </summary>
			public void gBackupParameters( bool bRoot )
			{
				foreach( CRow oRow in foRows )
					for( int i = 0; i < oRow.piFieldsCount; i++ )
					{
						CRowItem oRowItem = oRow[ i ];
						oRowItem.poParameter.gBackup( bRoot );
					}
			}
        
			public void gRestoreParameters( bool bRoot )
			{
				foreach( CRow oRow in foRows )
					for( int i = 0; i < oRow.piFieldsCount; i++ )
					{
						CRowItem oRowItem = oRow[ i ];
						oRowItem.poParameter.gRestore( bRoot );
					}
			}

			//--- helper classes -------------------------------
			public class CHeaderItem
			{
				/// <summary>
				/// Attribute names of a field element; id and parameter are required, the rest are
				/// optional.
				/// </summary>
				private const string csXmlAttrFieldId           = "id";
				private const string csXmlAttrFieldParameter    = "parameter";
				public  const string csXmlAttrFieldName         = "name";
				public  const string csXmlAttrFieldWidth        = "width";
				public  const string csXmlAttrFieldRequired     = "required";
				public  const string csXmlAttrFieldUnique       = "unique";
				public  const string csXmlAttrFieldHidden       = "hidden";

				string fsField;
				string fsParameterCode;
				string fsName;
				int fiWidth;
				/// <summary>
				/// Template parameter taken from the device's parameter list; rows clone it, and
				/// copies of this item share it.
				/// </summary>
				DeviceParam foParameter;
				bool fbRequired = false;
				bool fbUnique = false;
				bool fbHidden = false;
            
				/// <summary>
				/// Falls back to the parameter's name when no name attribute was given.
				/// </summary>
				public string psHeaderText
				{
					set{fsName = value;}
					get
					{
						if(Lib.gbNullOrEmpty(fsName))
							return foParameter.psName;
						return fsName;
					}
				}

				public int piWidth
				{
					set{fiWidth = value;}
					get{return fiWidth;}
				}

				public DeviceParam poParameter
				{
					get{return foParameter;}
				}

				public string psField
				{
					get{return fsField;}
				}

				public bool pbRequired
				{
					get{return fbRequired;}
				}

				public bool pbUnique
				{
					get{return fbUnique;}
				}

				public bool pbHidden
				{
					set{fbHidden = value;}
					get{return fbHidden;}
				}

				/// <summary>
				/// Throws ExceptionParamTable when id or parameter is missing or the parameter code
				/// is not in oDeviceParams; a missing or non-numeric width becomes 50.
				/// </summary>
				public void gLoadFromXml(XmlNode oNode, DeviceParamList oDeviceParams)
				{
					//id
					fsField = Lib.gsXmlAttr(oNode, csXmlAttrFieldId);
					if(Lib.gbNullOrEmpty(fsField))
						throw new ExceptionParamTable("ID attribute of field must be defined.");

					//parameter
					fsParameterCode = Lib.gsXmlAttr(oNode, csXmlAttrFieldParameter);
                    if( Lib.gbNullOrEmpty( fsParameterCode ) )
                        throw new ExceptionParamTable( string.Format( "Attribute \"parameter\" is not defined for field [{0}]", fsField ) );

                    foParameter = oDeviceParams[ fsParameterCode ];
					if(foParameter == null)
                        throw new ExceptionParamTable( string.Format( "Parameter [{0}] for field [{1}] is not defined.", fsParameterCode, fsField ) );

					//name
					fsName = Lib.gsXmlAttr(oNode, csXmlAttrFieldName);
                    
                    //width
					fiWidth = Lib.giStrToIntDef( Lib.gsXmlAttr( oNode, csXmlAttrFieldWidth ), 50 );

					fbRequired		= Lib.gbStringToBool( Lib.gsXmlAttr(  oNode, csXmlAttrFieldRequired )  );
					fbUnique		= Lib.gbStringToBool( Lib.gsXmlAttr(  oNode, csXmlAttrFieldUnique )  );
					fbHidden		= Lib.gbStringToBool( Lib.gsXmlAttr(  oNode, csXmlAttrFieldHidden )  );
				}

				/// <summary>
				/// Copies every field; foParameter is copied by reference.
				/// </summary>
				public void gAssign(CHeaderItem oItem)
				{
					fsField			= oItem.fsField;
					fsParameterCode = oItem.fsParameterCode;
					fsName			= oItem.fsName;
					fiWidth			= oItem.fiWidth;
					foParameter		= oItem.foParameter;
					fbRequired		= oItem.fbRequired;
					fbUnique		= oItem.fbUnique;
					fbHidden		= oItem.fbHidden;
				}
			}

			/// <summary>
			/// One cell of a row: wraps the DeviceParam that holds the cell's value and writes it
			/// as a field element keyed by the field id.
			/// </summary>
			public class CRowItem
			{
				private const string csXmlNodeField = "field";
				private const string csXmlAttrId = "id";
				
				DeviceParam foParameter;

				public DeviceParam poParameter
				{
					get{return foParameter;}
				}

				public CRowItem(DeviceParam oParameter)
				{
					foParameter = oParameter;
				}

				/// <summary>
				/// Points this cell at the other cell's parameter object instead of copying its
				/// value.
				/// </summary>
				public void gAssign(CRowItem oItem)
				{
					foParameter = oItem.poParameter;
				}

				public void gSaveToXml(XmlNode oNode, string sField)
				{
					XmlNode loNode = Lib.goAppendNewElement(oNode, csXmlNodeField);
					Lib.gSetNodeAttr(loNode, csXmlAttrId, sField);
					// A parameter without a value leaves a field element carrying only its id.
					if (poParameter.poValue != null) poParameter.gValueToXml(loNode);
				}

				/// <summary>
				/// Returns true when a field element with id sField is found. In default mode the
				/// value is cleared first and then set from the value attribute, and true is
				/// returned even without a match; e.g. a default row lacking field X still yields a
				/// cell with an empty value.
				/// </summary>
				public bool gbLoadFromXml(XmlNode oNodeRow, string sField, bool bLoadingDefault)
				{
					if(bLoadingDefault)
						foParameter.psValue = String.Empty;

					foreach(XmlNode i_oNodeItem in oNodeRow.ChildNodes)
						if(i_oNodeItem.Name != csXmlNodeField) continue;
						else
						{
							if(Lib.gsXmlAttr(i_oNodeItem, csXmlAttrId) == sField)
							{
								if(bLoadingDefault)
								{
									foParameter.psValue = Lib.gsXmlAttr(i_oNodeItem, "value");
								}
								else
									foParameter.gValueFromXml(i_oNodeItem, false);
                            
								// The first matching field element wins; later ones are ignored.
								return true;
							}
						}

					return bLoadingDefault;
				}

				public override string ToString()
				{
					return foParameter.psValue;
				}
			}

			/// <summary>
			/// Fixed-size list of field definitions, sized at construction and filled by position.
			/// </summary>
			public class CHeader
			{
				private int fiFieldsCount;
				CHeaderItem[] faoHeaderItems;

				public int piFieldsCount
				{
					get{return fiFieldsCount;}
				}

				public CHeaderItem this[int iIndex]
				{
					get{return faoHeaderItems[iIndex];}
				}

				/// <summary>
				/// Linear search by field id; null when none matches.
				/// </summary>
				public CHeaderItem this[string sId]
				{
					get
					{
						for(int i = 0; i < faoHeaderItems.Length; i++)
						{
							CHeaderItem loItem = faoHeaderItems[i];
							if(loItem.psField == sId)
								return loItem;
						}

						return null;
					}
				}

				/// <summary>
				/// Slots start null and are filled by gAddItemFromXml or gAssign.
				/// </summary>
				public CHeader(int iFieldsCount)
				{
					fiFieldsCount = iFieldsCount;
                
					faoHeaderItems = new CHeaderItem[iFieldsCount];
				}

				public void gAddItemFromXml(int iOrder, XmlNode oNodeField, DeviceParamList oDeviceParams)
				{
					CHeaderItem oItem = new CHeaderItem();
					oItem.gLoadFromXml(oNodeField, oDeviceParams);
					faoHeaderItems[iOrder] = oItem;
				}

				/// <summary>
				/// Fills slots 0 up to the source count minus one, so this header needs at least as
				/// many slots as the source; CTable.gAssign creates it with the same count.
				/// </summary>
				public void gAssign(CHeader oHeader)
				{
					for(int i = 0; i < oHeader.fiFieldsCount; i++)
					{
						CHeaderItem loHeaderItem = new CHeaderItem();
						loHeaderItem.gAssign(oHeader[i]);
						faoHeaderItems[i] = loHeaderItem;
					}
				}
			}

			/// <summary>
			/// A row of cells in header order, each cell holding its own parameter.
			/// </summary>
			public class CRow
			{
				public const string csXmlNodeRow = "row";

				private int fiFieldsCount;
				CRowItem[] faoRowItems;
				CHeader	   foHeader;


				public int piFieldsCount
				{
					get{return fiFieldsCount;}
				}

				public CHeader poHeader
				{
					get{return foHeader;}
				}

				/// <summary>
				/// For each header item a new parameter of the template's runtime type is created,
				/// which needs a parameterless constructor; it then takes the template's settings
				/// and the field's required flag.
				/// </summary>
				public CRow(CHeader oHeader)
				{
					//header
					foHeader = oHeader;

					//values
					CRowItem loRowValue;
                
					fiFieldsCount = oHeader.piFieldsCount;
					faoRowItems = new CRowItem[oHeader.piFieldsCount];

					for( int i = 0; i < oHeader.piFieldsCount; i++ )
					{
						CTable.CHeaderItem loHeaderItem = oHeader[ i ];
                    
						//create new one device param
						DeviceParam loParam = ( DeviceParam ) Activator.CreateInstance( loHeaderItem.poParameter.GetType() );
						loParam.gAssign( loHeaderItem.poParameter, false );
						loParam.pbRequired = loHeaderItem.pbRequired;

						loRowValue = new CRowItem( loParam );
						faoRowItems[ i ] = loRowValue;
					}
				}

				public CRowItem this[int iIndex]
				{
					get{return faoRowItems[iIndex];}
				}

				/// <summary>
				/// Looks up a cell by field id through the header; null when no field matches.
				/// </summary>
				public CRowItem this[string sId]
				{
					get
					{
						for(int i = 0; i < foHeader.piFieldsCount; i++)
						{
							CHeaderItem loHeaderId = foHeader[i];
							if(loHeaderId.psField == sId)
								return faoRowItems[i];
						}

						return null;
					}
				}
            
				/// <summary>
				/// Matches cells by position over the source's field count, so both rows must have
				/// the same field layout.
				/// </summary>
				public void gAssign(CRow oRow)
				{
					for(int i = 0; i < oRow.piFieldsCount; i++)
					{
						CRowItem loRowValue = oRow[i];
						this[i].gAssign(loRowValue);
					}
				}

				/// <summary>
				/// Field ids come from the header passed in, matched to cells by position.
				/// </summary>
				public void gSaveToXml(XmlNode oNode, CHeader oHeader)
				{
					XmlNode loNode = Lib.goAppendNewElement(oNode, csXmlNodeRow);
                
					for(int i = 0; i < piFieldsCount; i++)
					{
						CHeaderItem loHeaderItem = oHeader[i];
						CRowItem loRowItem = faoRowItems[i];
					
						loRowItem.gSaveToXml(loNode, loHeaderItem.psField);
					}
				}
			
				/// <summary>
				/// Builds fresh cell parameters again and replaces a cell only when its field is
				/// found; otherwise the cell made by the constructor stays, holding the template's
				/// value. Returns true in every case.
				/// </summary>
				public bool gbLoadFromXml(XmlNode oNodeRow, CHeader oHeader, bool bLoadingDefault)
				{
					for(int i = 0; i < piFieldsCount; i++)
					{
						CHeaderItem loHeaderItem = oHeader[i];

						DeviceParam loParam = (DeviceParam)Activator.CreateInstance(loHeaderItem.poParameter.GetType());
						loParam.gAssign(loHeaderItem.poParameter, false);
						loParam.pbRequired = loHeaderItem.pbRequired;
                    
						CRowItem oRowItem = new CRowItem(loParam);
						if(	oRowItem.gbLoadFromXml(oNodeRow, loHeaderItem.psField, bLoadingDefault))
							faoRowItems[i] = oRowItem;
					}

					return true;
				}
			}
		}	

		#endregion

    }
}
