/*
 * Builds a dialog that edits one row of a device parameter table, and defines several parameter
 * kinds it can show: date and time pickers, a pair of bounded integers, a slider value read as a
 * scaled word, and small holders for paired values. The dialog asks each visible parameter for its
 * own control and stores the parameter in the control's Tag. On OK it checks every tagged control,
 * then writes the control values back into the parameters. The parent table parameter then
 * validates the whole row before the dialog closes with OK. The parameter classes read their
 * limits, labels and defaults from DVC XML nodes, and copy, back up and restore their values
 * through DeviceParam overrides.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.ComponentModel;

using Briritor;
using Briritor.Data;

using Quabemex;


namespace Devices
{
	/// <summary>
	/// Modal editor for a single CDeviceParamTable row: one stacked label and control per visible
	/// field, inside a scrolling panel.
	/// </summary>
	public class frmEditDeviceParamTable : Quabemex.frmBasicDialog
	{
		private System.Windows.Forms.Panel pnlParameters;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Row being edited; its items' parameters receive the edited values in mSetValues.
		/// </summary>
		CDeviceParamTable.CTable.CRow foRow;
		/// <summary>
		/// Used only to tell the parent table which row is being validated.
		/// </summary>
		int fiRowIndex;
		/// <summary>
		/// Table parameter that gets the final say in btnOK_Click, after the field values are
		/// written.
		/// </summary>
		CDeviceParamTable foParentParam;

		/// <summary>
		/// First control placed on the panel, which gets focus when the form is first activated.
		/// </summary>
		System.Windows.Forms.Control foFirstParamControl = null;
		/// <summary>
		/// Set on the first Activated event, so later activations leave focus where the user put
		/// it.
		/// </summary>
		bool fbFormActivated =false;

		public frmEditDeviceParamTable( CDeviceParamTable.CTable.CRow oRow, string sEditorTitle, int iRowIndex, CDeviceParamTable oParentParam )
		{
			// Must run before mRenderParameters, because pnlParameters is created here.
			InitializeComponent();

			// Assigned before rendering because mRenderParameters reads the row's fields.
			foRow = oRow;
			mRenderParameters();
			// OK stays disabled until a control raises mChanged, so an untouched row can't be
			// confirmed.
			btnOK.Enabled = false;
			this.Icon = IconManagers.oSmall.poProperties;

			this.Text = sEditorTitle;
			fiRowIndex = iRowIndex;
			foParentParam = oParentParam;

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pnlParameters = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point( 674, 403 );
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point( 594, 403 );
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// pnlParameters
			// 
			this.pnlParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			    | System.Windows.Forms.AnchorStyles.Left) 
			    | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlParameters.AutoScroll = true;
			this.pnlParameters.Location = new System.Drawing.Point( 8, 8 );
			this.pnlParameters.Name = "pnlParameters";
			this.pnlParameters.Size = new System.Drawing.Size( 736, 384 );
			this.pnlParameters.TabIndex = 7;
			// 
			// frmEditDeviceParamTable
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 754, 440 );
			this.Controls.Add( this.pnlParameters );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "frmEditDeviceParamTable";
			this.Text = "frmEditDeviceParamTable";
			this.Activated += new System.EventHandler(this.frmEditDeviceParamTable_Activated);
			this.Controls.SetChildIndex( this.pnlParameters, 0 );
			this.Controls.SetChildIndex( this.btnOK, 0 );
			this.Controls.SetChildIndex( this.btnCancel, 0 );
			this.ResumeLayout( false );

		}
		#endregion

		/// <summary>
		/// Places controls top to bottom at x = 4, with iPos as the next free y. A label adds its
		/// height, and a control adds its height plus an 8 pixel gap. For example, a 13 pixel label
		/// and a 23 pixel picker move the next field from 0 to 44.
		/// </summary>
		void mRenderParameters()
		{
			int iPos = 0;

			for ( int i = 0 ; i < foRow.piFieldsCount ; i ++ )
			{
				// Hidden columns are skipped, but i still indexes both the header and the row, so
				// the two stay aligned.
				if ( foRow.poHeader[ i ].pbHidden )
					continue;	// Only visible items displayed on form.

				//	Find parameter
				CDeviceParamTable.CTable.CRowItem oRowItem = foRow[ i ];
				DeviceParam oParam = oRowItem.poParameter;

				if ( oParam.gbNeedLabel() )
				{
					System.Windows.Forms.Label oLabel = new Label();
					oLabel.AutoSize	  = true;
					oLabel.Location   = new Point( 4, iPos );
					oLabel.Text = oParam.psName;
					if ( oParam.pbRequired )
						oLabel.Font	= new Font( oLabel.Font, FontStyle.Bold );
					pnlParameters.Controls.Add( oLabel );
					iPos = iPos + oLabel.Height;
				}

				// Passes false for forced read-only, so editability depends only on each
				// parameter's own flag.
				System.Windows.Forms.Control oControl = oRowItem.poParameter.goCreateControl( new System.EventHandler(mChanged), false );
				// The Tag is how mSetValues and mbCheckValues find the parameter again; labels
				// carry no Tag and are skipped there.
				oControl.Tag = oRowItem.poParameter;
				oControl.Location = new Point( 4, iPos );
				iPos = iPos + oControl.Height + 8;
				pnlParameters.Controls.Add( oControl );

				if ( foFirstParamControl == null )
					foFirstParamControl = oControl;
			}
		}

		/// <summary>
		/// Any edit in any control enables OK; nothing in this form disables it again.
		/// </summary>
		private   void mChanged(object oSender, EventArgs arg)
		{
			btnOK.Enabled = true;
		}

		/// <summary>
		/// Each tagged control's content is copied into its parameter. btnOK_Click calls this only
		/// after mbCheckValues has passed.
		/// </summary>
		private	  void mSetValues()
		{
			DeviceParam oParameter;
			foreach( Control oControl in pnlParameters.Controls )
			{
				oParameter = oControl.Tag as DeviceParam;
				if( oParameter != null )
					oParameter.gSetValue ( oControl );
			}
		}

		/// <summary>
		/// Stops at the first required parameter whose control is empty, reports it by name,
		/// focuses that control and returns false. Each parameter's own value check also runs,
		/// and its first failure focuses the control it reports and returns false.
		/// </summary>
		private	  bool mbCheckValues()
		{
			DeviceParam oParameter;
			Control     oFocusedControl;

			foreach( Control oControl in pnlParameters.Controls )
			{
				oParameter = oControl.Tag as DeviceParam;

				// Reset for each control, so a focus target reported by an earlier parameter is
				// not reused.
				oFocusedControl = null;

				// The required-and-empty test runs before the value test, so a blank required
				// field shows the empty-field message and not a format error.
				if ( oParameter != null && oParameter.pbRequired && oParameter.gbEmptyControl( oControl, ref oFocusedControl ) )
				{
					Briritor.Data.Messages.MsgEmptyField( oParameter.psName );
					if (oControl.CanFocus) oControl.Focus();
					return false ;
				}

				if ( oParameter != null && ! oParameter.gbCheckValue( oControl, ref oFocusedControl ) )
				{
					// Prefers the inner control the parameter named, such as one box of a
					// two-value panel, and falls back to the tagged control.
					if ( oFocusedControl != null && oFocusedControl.CanFocus ) oFocusedControl.Focus();
					else if (oControl.CanFocus) oControl.Focus();
					return false ;
				}
			}
			return	true;
		}

		/// <summary>
		/// The order is: check, write, then row-level validation by the parent. DialogResult is set
		/// only when all three pass; otherwise the dialog stays open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			if( ! mbCheckValues() )
				return;

			mSetValues( );

			// Bundles the row and its index so the parent can validate the row in context.
			CDeviceParamTable.CValidateData oValidateData = new CDeviceParamTable.CValidateData(foRow, fiRowIndex);
			if( ! foParentParam.gbParameterValidate( oValidateData ) )
				return ;

			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void frmEditDeviceParamTable_Activated(object sender, EventArgs e)
		{
			if (! fbFormActivated && foFirstParamControl!=null && foFirstParamControl.CanFocus) 
				foFirstParamControl.Focus();

			fbFormActivated = true;
		}

	}

	//----------------------------------------------------------------------------------------------------

	//=============================
	public	class DeviceParamDateTimeControl: DeviceParam
	//=============================
	{
		public	DeviceParamDateTimeControl()
		{
		}

		public	override void		 gRegisterLocalization()
		{
		}

		private void mLocalize()
		{
		}

		/// <summary>
		/// Name of the child element of the DVC part node that gLoadFromDvcXml hands to
		/// mLoadDefault. The date and time subclasses override it.
		/// </summary>
		virtual protected string msExtraSection()
		{
			return "extradatetimecontrol";
		}

		protected   void		mLoadFromDvcXml		( XmlNode oPartNode, bool bLocalizeOnly, string sExtra )
		{
			base.gLoadFromDvcXml( oPartNode, bLocalizeOnly );
		}

		/// <summary>
		/// Hook for the picker's display format; the date-only and time-only subclasses override
		/// it.
		/// </summary>
		virtual protected	void		mSetFormat				( System.Windows.Forms.DateTimePicker oControl )
		{		
			oControl.Format = DateTimePickerFormat.Custom;
			oControl.CustomFormat = "dd.MM.yyyy HH:mm:ss" ;
		}

		/// <summary>
		/// The picker is disabled when the parameter is read-only or the caller forces it. The
		/// value is set before TextChanged is hooked, so loading it doesn't raise eChanged. With no
		/// value, the picker keeps its own initial value.
		/// </summary>
		override public		Control		goCreateControl		( EventHandler eChanged, bool bForceReadOnly )
		{
			DateTimePicker	oControl = new DateTimePicker();
			oControl.Width  = 200;
			oControl.Height = 23;
			oControl.Enabled = ! fbReadOnly  &&  ! bForceReadOnly ;

			mSetFormat( oControl );

			if( foValue != null )
				oControl.Value = (DateTime) foValue ;

			oControl.TextChanged += new EventHandler(eChanged.Invoke);

			return oControl;
		}

		override public		void		gAssign				( DeviceParam oParam, bool bLocalizeOnly )
		{
			base.gAssign( oParam, bLocalizeOnly );
		}

		/// <summary>
		/// Loads the common definition first, then the type-specific extra element chosen by
		/// msExtraSection.
		/// </summary>
		override public		void		gLoadFromDvcXml		( XmlNode oPartNode, bool bLocalizeOnly )
		{
			base.gLoadFromDvcXml( oPartNode, bLocalizeOnly ) ;

			XmlNode oNode = oPartNode[ msExtraSection() ];
			mLoadDefault( oNode, bLocalizeOnly );
		}

		/// <summary>
		/// A null value leaves the picker unchanged. The method returns true in both cases.
		/// </summary>
		public		override bool		gbSetValueToControl ( Control oControl, object oValue )
		{
			DateTimePicker dtpControl = (DateTimePicker) oControl ;
			if( oValue != null )
				dtpControl.Value = (DateTime) oValue;

			return true ;
		}

		/// <summary>
		/// A missing node or an empty value attribute yields the current time. When loading a
		/// default, the same value also becomes foDefault.
		/// </summary>
		override public		void		gValueFromXml		( XmlNode oXmlNode, bool bLoadingDefault )
		{
			string sTime = null ;
			if( oXmlNode != null )
				sTime = Lib.gsXmlAttr( oXmlNode, "value" );

			DateTime dTime = DateTime.Now;
			if( ! Lib.gbNullOrEmpty( sTime ) )
				dTime = Lib.gdtStringToDateTime( sTime );

			foValue = dTime;

			if( bLoadingDefault )
				this.foDefault = dTime;
		}

		/// <summary>
		/// A missing value is written as the current time, matching gValueFromXml's fallback.
		/// </summary>
		override protected string	msValueToString		( object oValue )
		{
			if( oValue == null )
				return Lib.gsDateTimeToStr( DateTime.Now );
			else
				return Lib.gsDateTimeToStr( (DateTime) oValue );
		}

		/// <summary>
		/// A picker always holds a date, so a required date parameter never counts as empty.
		/// </summary>
		override public		bool		gbEmptyControl		( Control oControl, ref Control oFocusedControl )
		{
			return false ;
		}

		override	public		void		gSetValue			( Control oControl )
		{
			foValue = (oControl as DateTimePicker).Value;
		}

		override public		bool		gbCheckValue		( Control oControl, ref Control oFocusedControl )
		{
			return true;
		}

	}

	//=============================
	public	class DeviceParamDateControl: DeviceParamDateTimeControl
	//=============================
	{
		public	DeviceParamDateControl()
		{
		}

		override protected string	msExtraSection()
		{
			return "extradatecontrol";
		}

		/// <summary>
		/// Same picker with the time part hidden; the value it stores is still a full DateTime.
		/// </summary>
		override protected	void		mSetFormat				( System.Windows.Forms.DateTimePicker oControl )
		{		
			oControl.Format = DateTimePickerFormat.Custom;
			oControl.CustomFormat = "dd.MM.yyyy" ;
		}
	}

	//=============================
	public class DeviceParamTimeControl: DeviceParamDateTimeControl
	//=============================
	{

		public	DeviceParamTimeControl()
		{
		}

		override protected	void		mSetFormat				( System.Windows.Forms.DateTimePicker oControl )
		{	
			oControl.Format = DateTimePickerFormat.Custom;
			oControl.CustomFormat = "HH:mm:ss" ;
			// Shows a spinner instead of the calendar drop-down, which suits a time-only value.
			oControl.ShowUpDown   = true;
		}

		/// <summary>
		/// Shows only the time part, and "00:00:00" when no value is set.
		/// </summary>
		public	override string ToString()
		{
			if( foValue == null )
				return "00:00:00";
			else
				return ((DateTime)foValue).ToString( "HH:mm:ss" );
		}

		override protected string	msExtraSection()
		{
			return "extratimecontrol";
		}

		/// <summary>
		/// Colons are removed, and the first six characters are read as two-digit hour, minute and
		/// second on a fixed date. For example, "07:30:15" becomes "073015", giving 7, 30 and 15. A
		/// string shorter than six characters or an out-of-range part throws inside the try, and
		/// the result is the current time.
		/// </summary>
		private	DateTime	mdtStringToTime		( string sTime )
		{
			try 
			{
				sTime = sTime.Replace( ":", "" );
				DateTime dtTime = new DateTime( 2007, 1, 1, Lib.giStrToIntDef( sTime.Substring( 0, 2 ),0 ),
					                                        Lib.giStrToIntDef( sTime.Substring( 2, 2 ),0 ),
															Lib.giStrToIntDef( sTime.Substring( 4, 2 ),0 ) );
				return dtTime;
			}
			catch
			{
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Default values go through the time-only parser. Stored values use the full date-time
		/// parser, as in the base class.
		/// </summary>
		override public		void		gValueFromXml		( XmlNode oXmlNode, bool bLoadingDefault )
		{
			string sTime = null ;
			if( oXmlNode != null )
				sTime = Lib.gsXmlAttr( oXmlNode, "value" );

			DateTime dTime = DateTime.Now;
			if( ! Lib.gbNullOrEmpty( sTime ) )
			{
				if( bLoadingDefault )
					dTime = mdtStringToTime( sTime );
				else
					dTime = Lib.gdtStringToDateTime( sTime );
			}

			foValue = dTime;

			if( bLoadingDefault )
				this.foDefault = dTime;
		}

	}


	//=============================
	public	class DeviceParamDoubleValPanel :	System.Windows.Forms.GroupBox
	//=============================
	{
		/// <summary>
		/// Public so DeviceParamDoubleVal.gbCheckValue can read the raw text and name this box as
		/// the focus target.
		/// </summary>
		public	System.Windows.Forms.TextBox edtVal1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		public	System.Windows.Forms.TextBox edtVal2;

		/// <summary>
		/// Assigned by the owner after gPrepareForm, so the initial Text assignments find it null
		/// and raise nothing.
		/// </summary>
		public		System.EventHandler peChanged;
		public	DeviceParamDoubleValPanel()
		{
		}

		private	  void edt_TextChanged(object sender, EventArgs e)
		{
			Changed( sender, e );
		}

		/// <summary>
		/// The constructor creates no child controls; this must run before gPrepareForm or
		/// gGetData.
		/// </summary>
		public    void gCreateComponents()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.edtVal1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.edtVal2 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// edtVal1
			// 
			this.edtVal1.Location = new System.Drawing.Point(8, 32);
			this.edtVal1.Name = "edtVal1";
			this.edtVal1.Size = new System.Drawing.Size(88, 20);
			this.edtVal1.TabIndex = 0;
			this.edtVal1.Text = "textBox1";
			this.edtVal1.TextChanged += new System.EventHandler(this.edt_TextChanged);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "label1";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(104, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "label2";
			// 
			// edtVal2
			// 
			this.edtVal2.Location = new System.Drawing.Point(104, 32);
			this.edtVal2.Name = "edtVal2";
			this.edtVal2.Size = new System.Drawing.Size(88, 20);
			this.edtVal2.TabIndex = 4;
			this.edtVal2.Text = "";
			this.edtVal2.TextChanged += new System.EventHandler(this.edt_TextChanged);
			// 
			// DeviceParamDoubleValPanel
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.edtVal2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.edtVal1);
			this.Name = "DeviceParamDoubleValPanel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Re-raises either box's change with the panel, not the text box, as sender.
		/// </summary>
		private	void	Changed		( object sender, EventArgs e )
		{
			if( peChanged != null )
				peChanged( this, e ) ;
		}

		public	void	gPrepareForm	( string sLabel1 ,string sLabel2 ,string sValue1, string sValue2 )
		{
			label1.Text = sLabel1;
			label2.Text = sLabel2;
			edtVal1.Text = sValue1;
			edtVal2.Text = sValue2;
		}

		/// <summary>
		/// Text that giStrToIntDef can't parse falls back to 0. gbCheckValue rejects such text
		/// before the dialog calls this.
		/// </summary>
		public	void	gGetData		( out int iValue1, out int iValue2 )
		{
			iValue1 = Lib.giStrToIntDef( edtVal1.Text, 0 );
			iValue2 = Lib.giStrToIntDef( edtVal2.Text, 0 );
		}
	}

	//=====================
	public	class DeviceParamDoubleValItem
	//=====================

	{

		public	int		iValue1;
		public	int		iValue2;

		/// <summary>
		/// A null source leaves both values unchanged.
		/// </summary>
		public	void	gAssign		( DeviceParamDoubleValItem oItem )
		{
			if( oItem != null )	
			{
				iValue1 = oItem.iValue1;
				iValue2 = oItem.iValue2;
			}
		}
	}
	//=============================
	public class DeviceParamDoubleVal:		DeviceParam
	//=============================
	{
		/// <summary>
		/// Element and attribute names used in the DVC XML for this parameter.
		/// </summary>
		const string csDvcParamDoubleVal	="extradoublevalue";
		const string csDvcCaption			="caption";
		const string csDvcValue1			="value1";
		const string csDvcValue2			="value2";
		const string csDvcMin				="min";
		const string csDvcMax				="max";
		const string csDvcValue				="value";
		const string csDvcCondition			="condition";
		const string csDvcConditionMsg		="message";

		/// <summary>
		/// The only condition values gLoadFromDvcXml accepts.
		/// </summary>
		const string csConditionNone		="none";
		const string csConditionV1SmallerV2	="v1_smaller_v2";

		/// <summary>
		/// Panel from the most recent goCreateControl call; each call replaces it.
		/// </summary>
		private DeviceParamDoubleValPanel		foControl;

		//	Promenne, ktere se obsazuji z DVC.

		protected  string		fsLabel1;
		protected  string		fsLabel2;
		protected  int			fiMin1;
		protected  int			fiMin2;
		protected  int			fiMax1;
		protected  int			fiMax2;
		protected  string		fsCondition;
		protected  string		fsConditionMsg;

		/// <summary>
		/// Shared out-of-range message, filled by mLocalize. It is formatted with the field name,
		/// the minimum and the maximum as arguments 0, 1 and 2.
		/// </summary>
		protected static	string	fsMsgOutOfRangeValue;

		/// <summary>
		/// Gives every instance a value item, so poDoubleValItem is not null after construction.
		/// </summary>
		public		DeviceParamDoubleVal()
		{
			foValue = new DeviceParamDoubleValItem();
		}

		/// <summary>
		/// Registers the message localization once for the type, not per instance.
		/// </summary>
		static	DeviceParamDoubleVal() 
		{
				Localizer.gRegister( new Localizer.EventLocalizerMethod( mLocalize ), LocalizePriority.lpDependOnIndependent );
		}


		private	DeviceParamDoubleValItem	moDoubleValueDefault
		{
			get { return (DeviceParamDoubleValItem)foDefault; } 
		}

		/// <summary>
		/// Width is set before the child controls are built, and height after the form is prepared.
		/// eChanged is attached last, so the initial values raise no change.
		/// </summary>
		override public		Control		goCreateControl		( EventHandler eChanged, bool bForceReadOnly )
		{
			foControl = new DeviceParamDoubleValPanel();
			foControl.Width  = 200;
			foControl.gCreateComponents();

			string sValue1 = null;
			string sValue2 = null;

			sValue1 = poDoubleValItem.iValue1.ToString();
			sValue2 = poDoubleValItem.iValue2.ToString();

			foControl.gPrepareForm( fsLabel1, fsLabel2, sValue1, sValue2);
			foControl.Height = 60;
			foControl.peChanged = eChanged;

			return foControl;
		}

		/// <summary>
		/// Joins the parameter name and one field's label for messages; for example, "Range" and
		/// "From" give "Range - From".
		/// </summary>
		private    string	msFormatValue( string sValueName )
		{
			return psName + " - " + sValueName;
		}


		/// <summary>
		/// Checks run in this order: parse the first box, parse the second, range of the first,
		/// range of the second, then the condition. The first failure shows a message, names the
		/// box to focus and returns false. Empty text fails Convert.ToInt32 and so fails the parse
		/// step. For example, with limits 0..100, "150" in the first box gives the out-of-range
		/// warning.
		/// </summary>
		override public		bool		gbCheckValue		( Control oControl, ref Control oFocusedControl  )
		{
			DeviceParamDoubleValPanel oPanel = (DeviceParamDoubleValPanel)oControl;
			string sTxtValue1 = oPanel.edtVal1.Text.Trim();
			string sTxtValue2 = oPanel.edtVal2.Text.Trim();

			int iVal1 = 0;
			int iVal2 =0;

			try
			{
				iVal1 = Convert.ToInt32( sTxtValue1 );
			}
			catch
			{
				oFocusedControl = oPanel.edtVal1;
				Briritor.Data.Messages.gMsgNotValidField( CApplication.poApp.poDialogOwner, msFormatValue( fsLabel1 ) );
				return false;
			}

			try
			{
				iVal2 = Convert.ToInt32( sTxtValue2 );
			}
			catch
			{
				oFocusedControl = oPanel.edtVal2;
				Briritor.Data.Messages.gMsgNotValidField( CApplication.poApp.poDialogOwner, msFormatValue( fsLabel2 ) );
				return false;
			}

			if( iVal1 < fiMin1 || iVal1 > fiMax1)
			{
				Briritor.Data.Messages.MsgWarning( String.Format( fsMsgOutOfRangeValue, 
															  	msFormatValue( fsLabel1 ),
																fiMin1,
																fiMax1 ) );
			    oFocusedControl = oPanel.edtVal1;
				return false;
			}

			if( iVal2 < fiMin2 || iVal2 > fiMax2)
			{
				Briritor.Data.Messages.MsgWarning( String.Format( fsMsgOutOfRangeValue, 
																msFormatValue( fsLabel2 ),
																fiMin2,
																fiMax2 ) );
				oFocusedControl = oPanel.edtVal2;
				return false;
			}

			// A condition that gLoadFromDvcXml did not set falls through to the final return true.
			switch( fsCondition )
			{
				case csConditionNone:
					return true ;
				case csConditionV1SmallerV2:
					// Equal values fail too; for example, 5 and 5 are rejected, and 4 and 5 pass.
					// The message receives both values as arguments 0 and 1.
					if( iVal1 >= iVal2 )
					{
						Briritor.Data.Messages.MsgWarning( String.Format( fsConditionMsg,
															iVal1, iVal2 ) );
						oFocusedControl = oPanel.edtVal1;
						return false;
					}
					return true; // Podminka je splnena
			}
			return true ;
		}

		public	DeviceParamDoubleValItem	poDoubleValItem
		{
			get
			{	
				return (DeviceParamDoubleValItem) foValue;
			}
		}

		/// <summary>
		/// Resets to 0, 0, then copies the default when one exists.
		/// </summary>
		public		override void		gClear				()
		{
			poDoubleValItem.iValue1 = 0;
			poDoubleValItem.iValue2 = 0;

			if( foDefault != null )
				this.poDoubleValItem.gAssign( moDoubleValueDefault );
		}

		public		override void		gSetValue			( Control oControl )
		{
			DeviceParamDoubleValPanel oPanel = (DeviceParamDoubleValPanel) oControl;
			int iValue1;
			int iValue2;
			oPanel.gGetData( out iValue1, out iValue2 );

			poDoubleValItem.iValue1 = iValue1;
			poDoubleValItem.iValue2 = iValue2;
		}

		/// <summary>
		/// If the extra element is missing, the method returns before mLoadDefault, so no default
		/// is loaded. A full load first opens both ranges to the whole int range, then narrows them
		/// from the min and max attributes. For example, a min element with only value1="0" gives
		/// fiMin1 = 0 and leaves fiMin2 at Int32.MinValue. A localize-only load replaces only the
		/// labels that are present.
		/// </summary>
		override public		void		gLoadFromDvcXml		( XmlNode oPartNode, bool bLocalizeOnly )
		{
			base.gLoadFromDvcXml( oPartNode, bLocalizeOnly );
			XmlNode oNode = oPartNode[ csDvcParamDoubleVal];

			if( oNode == null )
				return;
			XmlNode oCaptionNode	= oNode[ csDvcCaption ];
			string	sLabel1			= Lib.gsXmlAttr( oCaptionNode, csDvcValue1 );
			string	sLabel2			= Lib.gsXmlAttr( oCaptionNode, csDvcValue2 );

			if( ! bLocalizeOnly )
			{
				fsLabel1 = sLabel1;
				fsLabel2 = sLabel2;
				fiMax1   = Int32.MaxValue;
				fiMax2   = Int32.MaxValue;
				fiMin1   = Int32.MinValue;
				fiMin2   = Int32.MinValue;

				XmlNode oMinNode = oNode[ csDvcMin ];
				if( oMinNode != null )
				{
					fiMin1 = Lib.giStrToIntDef( Lib.gsXmlAttr( oMinNode, csDvcValue1 ), fiMin1 );
					fiMin2 = Lib.giStrToIntDef( Lib.gsXmlAttr( oMinNode, csDvcValue2 ), fiMin2 );
				}

				XmlNode oMaxNode = oNode[ csDvcMax ];
				if( oMaxNode != null )
				{
					fiMax1 = Lib.giStrToIntDef( Lib.gsXmlAttr( oMaxNode, csDvcValue1 ), fiMax1 );
					fiMax2 = Lib.giStrToIntDef( Lib.gsXmlAttr( oMaxNode, csDvcValue2 ), fiMax2 );
				}

				XmlNode oConditionNode	= oNode[ csDvcCondition ];
				fsCondition				= Lib.gsXmlAttr( oConditionNode, csDvcValue );
				fsConditionMsg			= Lib.gsXmlAttr( oConditionNode, csDvcConditionMsg );
				
				switch( fsCondition )
				{
					case csConditionNone :
					case csConditionV1SmallerV2 :
						break;
					default :
						fsCondition = null;
						break;
				}
				// An unknown condition, or no message read, makes the whole definition fail with
				// ExceptionParam.
				if( fsCondition == null || fsConditionMsg == null )
					throw new  ExceptionParam( String.Format ( "Valid condition or condition message not found (id={0})!",psId ) );

			}
			else
			{
				fsLabel1 = sLabel1 == null ? fsLabel1 : sLabel1;
				fsLabel2 = sLabel2 == null ? fsLabel2 : sLabel2;
			}
			mLoadDefault( oNode, bLocalizeOnly );
		}

		/// <summary>
		/// The current text is passed as the fallback for the lookup.
		/// </summary>
		private static  void mLocalize()
		{
			fsMsgOutOfRangeValue =   Localizer.gsText( 1000, 188, fsMsgOutOfRangeValue );
		}

		/// <summary>
		/// New item objects are created, so this parameter and oParam don't share their value or
		/// default instances.
		/// </summary>
		override public		void		gAssign				( DeviceParam oParam, bool bLocalizeOnly )
		{
			base.gAssign( oParam, bLocalizeOnly );			

			if(  oParam is DeviceParamDoubleVal )
			{
				DeviceParamDoubleVal oDouble = (DeviceParamDoubleVal) oParam;

				foValue = new DeviceParamDoubleValItem();
				poDoubleValItem.gAssign( oDouble.poDoubleValItem );

				foDefault = new DeviceParamDoubleValItem();
				((DeviceParamDoubleValItem)foDefault).gAssign( (DeviceParamDoubleValItem) oParam.poDefault );

				fsCondition				= oDouble.fsCondition;
				fsConditionMsg			= oDouble.fsConditionMsg;
				fiMax1					= oDouble.fiMax1;
				fiMax2					= oDouble.fiMax2;
				fiMin1					= oDouble.fiMin1;
				fiMin2					= oDouble.fiMin2;
				fsLabel1				= oDouble.fsLabel1;
				fsLabel2				= oDouble.fsLabel2;
			}
		}

		/// <summary>
		/// bRoot chooses the backup slot. A fresh item is used each time, so later edits don't
		/// alter the snapshot.
		/// </summary>
		override public		void		gBackup				( bool bRoot )

		{
			DeviceParamDoubleValItem ofValue;
			if( bRoot )
			{
				foBackupRoot = new DeviceParamDoubleValItem();
				ofValue = (DeviceParamDoubleValItem)foBackupRoot;
			}
			else
			{
				foBackup = new DeviceParamDoubleValItem();
				ofValue = (DeviceParamDoubleValItem)foBackup;
			}
			ofValue.gAssign( this.poDoubleValItem );
		}

		/// <summary>
		/// Copies into the existing value item. If the chosen slot holds null, gAssign leaves the
		/// current value as it is.
		/// </summary>
		override public		void		gRestore			( bool bRoot )
		{
			DeviceParamDoubleValItem ofValue;

			if( bRoot )
				   ofValue = (DeviceParamDoubleValItem) foBackupRoot;
			else
				ofValue = (DeviceParamDoubleValItem) foBackup;

			poDoubleValItem.gAssign( ofValue );
		}

		/// <summary>
		/// A null node leaves the current value untouched. Default and stored values are both read
		/// into the current value, and a missing attribute reads as 0.
		/// </summary>
		override public		void		gValueFromXml		( XmlNode oXmlNode, bool bLoadingDefault )
		{
			if( oXmlNode == null	) 
				return;

			if( bLoadingDefault )
			{
				poDoubleValItem.iValue1 =  Lib.giStrToIntDef( Lib.gsXmlAttr( oXmlNode, csDvcValue1 ), 0 );
				poDoubleValItem.iValue2 =  Lib.giStrToIntDef( Lib.gsXmlAttr( oXmlNode, csDvcValue2 ), 0 );
			}
			else
			{
				poDoubleValItem.iValue1 =  Lib.giStrToIntDef( Lib.gsXmlAttr( oXmlNode, csDvcValue1 ), 0 );
				poDoubleValItem.iValue2 =  Lib.giStrToIntDef( Lib.gsXmlAttr( oXmlNode, csDvcValue2 ), 0 );
			}

		}

		/// <summary>
		/// Writes the same attribute names that gValueFromXml reads back.
		/// </summary>
		override public		void		gValueToXml			( XmlNode oNode )
		{
			Lib.gSetNodeAttr( oNode, csDvcValue1, poDoubleValItem.iValue1 );
			Lib.gSetNodeAttr( oNode, csDvcValue2, poDoubleValItem.iValue2 );
		}

		/// <summary>
		/// Shows both values, for example "3, 7".
		/// </summary>
		public override string ToString()
		{
			if( poDoubleValItem == null )
				return "";
			return	String.Format( "{0}, {1}", poDoubleValItem.iValue1, poDoubleValItem.iValue2 );
		}
	}

	//=============================
	public	class DeviceParamFloatSliderWord:DeviceParamFloatSlider
	//=============================
	{
		override protected string	msGetDVCExtra	() 
		{
			return "extrafloatsliderword";
		}

		/// <summary>
		/// The value is scaled by 10 and truncated; for example, 12.34 becomes 123.4 and then 123.
		/// A null value gives 0. A scaled value below 0 or above 65535 throws OverflowException on
		/// the decimal-to-ushort cast.
		/// </summary>
		public	ushort			giGetValueAsWord() 
		{
			decimal fcValue = (decimal) 0;
			if( foValue != null )
			{
				fcValue = Convert.ToDecimal ( foValue );
				fcValue = fcValue * new decimal(10);
			}
			return (ushort) fcValue;
		}
	}

	//=====================
	public	class ParamItemEx2 : ParamItemEx
	//=====================
	{
		public	string			sLink;
	}

	//=====================
	public	class CParamMasterDetailItem 
	//=====================
	{
		public	CParamMasterDetailItem()
		{
		}

		string		fsMasterId;
		public	string		sMasterId
		{
			get 
			{ 
				return fsMasterId;
			}
			set
			{
				fsMasterId = value ;
			}

		}

		public string		sDetailId;


		/// <summary>
		/// A null source leaves both ids unchanged.
		/// </summary>
		public void		gAssign		( CParamMasterDetailItem oItem )
		{
			if( oItem != null )	
			{
				sMasterId		 = oItem.sMasterId;
				sDetailId	     = oItem.sDetailId;
			}
		}

	}


}
