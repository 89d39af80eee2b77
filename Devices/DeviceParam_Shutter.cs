/*
 * Holds a shutter command parameter (Stop, Up or Down, optionally with a percentage) and its
 * editor. ShutterItem holds the selection and percent. DeviceParamShutterPanel shows a drop-down
 * and, when percent is enabled, a 0–100 trackbar with a label, and reports any change through
 * peChanged. DeviceParamShutter builds the panel, copies it back into its ShutterItem, reads and
 * writes XML, and formats display text. It also localizes the three captions, which are static and
 * shared by every panel. The drop-down order Stop, Up, Down matches the enum values 0, 1, 2, so
 * SelectedIndex and the enum convert by a plain cast.
 */
using System;
using Briritor;
using Briritor.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class DeviceParamShutterPanel: GroupBox
	{
		/// <summary>
		/// These static captions are overwritten by mLocalize. The const copies below are the
		/// fallbacks it passes.
		/// </summary>
		public static string psSelectionUp="Up";
		public static string psSelectionDown="Down";
		public static string psSelectionStop="Stop";


		public const string csSelectionUp="Up";
		public const string csSelectionDown="Down";
		public const string csSelectionStop="Stop";

		public Label lblPosition;
		public TrackBar trb;
		public ComboBox cmbSelection;
		/// <summary>
		/// Stays null until the owner assigns it after creation. Changed checks for null, so events
		/// raised while building the panel go nowhere.
		/// </summary>
		public EventHandler peChanged;
		/// <summary>
		/// Must be set before InitializeComponent, because it decides whether the trackbar and
		/// label are added. gCreateControls sets it first.
		/// </summary>
		private bool fbPercent=true;


		/// <summary>
		/// The trackbar and label are created even when percent is off. They are just not added, so
		/// trb.Value can still be read.
		/// </summary>
		private void InitializeComponent()
		{
			this.trb = new System.Windows.Forms.TrackBar();
			this.lblPosition = new System.Windows.Forms.Label();
			this.cmbSelection=new ComboBox();
			this.SuspendLayout();
			
			
			this.trb.Location = new System.Drawing.Point(8, 30);
			this.trb.Maximum = 100;
			this.trb.Name = "trb";
			this.trb.Size = new System.Drawing.Size(170, 42);
			this.trb.TabIndex = 0;
			this.trb.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trb.ValueChanged += new System.EventHandler(trb_ValueChanged);
			
			this.lblPosition.FlatStyle = FlatStyle.Flat;
			this.lblPosition.Location = new System.Drawing.Point(45, 50);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new System.Drawing.Size(80, 16);
			this.lblPosition.TabIndex = 1;
			this.lblPosition.Text = "100%";
			this.lblPosition.TextAlign = ContentAlignment.MiddleCenter;

			this.cmbSelection.Size=new System.Drawing.Size(this.Width,cmbSelection.Height);
			this.cmbSelection.Location=new System.Drawing.Point(0,4);
			this.cmbSelection.DropDownStyle=ComboBoxStyle.DropDownList;
			this.cmbSelection.SelectedIndexChanged+=new EventHandler(cmbSelection_SelectedIndexChanged);
			
			this.Controls.Add(this.cmbSelection);

			if(this.fbPercent)
			{
			this.Controls.Add(lblPosition);
			this.Controls.Add(trb);
			this.cmbSelection.Location=new System.Drawing.Point(4,10);
			this.cmbSelection.Size=new Size(190,cmbSelection.Height);
			}
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Setting SelectedIndex to 0 fires cmbSelection_SelectedIndexChanged, which disables the
		/// trackbar for Stop.
		/// </summary>
		private void mFillCombo()
		{
			this.cmbSelection.BeginUpdate();
			try
			{
				this.cmbSelection.Items.Add(DeviceParamShutterPanel.psSelectionStop);
				this.cmbSelection.Items.Add(DeviceParamShutterPanel.psSelectionUp);
				this.cmbSelection.Items.Add(DeviceParamShutterPanel.psSelectionDown);
				this.cmbSelection.SelectedIndex=0;
			}
			finally
			{
				this.cmbSelection.EndUpdate();
			}
		}
		public void gCreateControls(bool bPercent)
		{
			this.fbPercent=bPercent;
			this.InitializeComponent();
			this.mFillCombo();
		}

		private void cmbSelection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(this.fbPercent)
			{
				// Stop disables the trackbar. Picking Up or Down resets it to 100, discarding any
				// earlier percentage.
				this.trb.Enabled=(cmbSelection.SelectedIndex!=0);
				if(this.trb.Enabled) this.trb.Value=100;
			}
			Changed(sender, e);
		}


		private void trb_ValueChanged(object sender, EventArgs e)
		{
			// Example: value 30 shows "30%".
			this.lblPosition.Text=string.Format("{0}%",this.trb.Value);
			Changed(sender, e);
		}
		private void Changed(object sender, EventArgs e)
		{
			// The panel, not the inner control, is passed as sender.
			if(peChanged!=null) this.peChanged(this,e);
		}
	}


	public class ShutterItem
	{
		/// <summary>
		/// The values line up with the drop-down positions Stop 0, Up 1, Down 2.
		/// </summary>
		public enum eShutterSelection{ssStop=0,ssUp,ssDown};
		private const string csUp="up";
		private const string csDown="down";
		private const string csStop="stop";


		/// <summary>
		/// Matching is exact and lower-case. Any other text, including null, gives Stop.
		/// </summary>
		public static ShutterItem.eShutterSelection geSelectionFromString(string sSelection)
		{
			switch(sSelection)
			{
				case csUp:return ShutterItem.eShutterSelection.ssUp;
				case csDown:return ShutterItem.eShutterSelection.ssDown;
				default:return ShutterItem.eShutterSelection.ssStop;
			}		
		}
		/// <summary>
		/// There is no null check, so a null source throws.
		/// </summary>
		public void gAssign(ShutterItem oItem)
		{
			this.peSelection=oItem.peSelection;
			this.piPercent=oItem.piPercent;
		}

		/// <summary>
		/// A fresh item means Up at 50%.
		/// </summary>
		public ShutterItem.eShutterSelection peSelection=eShutterSelection.ssUp;
		public int piPercent=50;
	}

	public class DeviceParamShutter :DeviceParam
	{
		private const string csXmlParamItem="item";
		private const string csXmlValueMode="mode";
		private const string csDVCParamShutter="extrashutter";
		private const string csDVCPercentVisible="percent";
		protected bool fbPercentVisible=false;
		public DeviceParamShutter() : base()
		{
			foValue=new ShutterItem();
		}

		#region Properties
		public ShutterItem poShutterValue
		{
			get{return ((ShutterItem)this.foValue);}
			set{this.foValue=value;}
		}
		public bool pbPercentVisible
		{
			get{return this.fbPercentVisible;}
		}
		#endregion
		

		/// <summary>
		/// Starts from Up/50 and then takes poDefault when one was loaded.
		/// </summary>
		public override void gClear()
		{
			this.poShutterValue=new ShutterItem();			
			if(this.poDefault!=null) poShutterValue.gAssign((ShutterItem)this.poDefault);
		}

		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			if(this.poShutterValue==null) this.poShutterValue=new ShutterItem();
			DeviceParamShutterPanel oPanel=new DeviceParamShutterPanel();
			
			oPanel.gCreateControls(this.fbPercentVisible);
			oPanel.Width=200;
			// The selection is set before the trackbar value. Choosing Up/Down resets the trackbar
			// to 100, and the stored percent then overwrites that reset. peChanged is assigned
			// last, so none of this reaches eChanged.
			oPanel.cmbSelection.SelectedIndex=(int)this.poShutterValue.peSelection;
			if(this.fbPercentVisible)
			{
				// 80 pixels fits the drop-down, trackbar and label. 25 fits the drop-down alone.
				oPanel.Height=80;
				oPanel.trb.Value=poShutterValue.piPercent;
			}
			else
			{
				oPanel.Height=25;
			}
			oPanel.peChanged=eChanged;
			return oPanel;
		}

		public override bool gbCheckValue(Control oControl,ref Control oFocusedControl)
		{			
			return true;
		}
		public override void gSetValue(Control oControl)
		{			
			DeviceParamShutterPanel oPanel=(DeviceParamShutterPanel)oControl;
			// When percent is hidden, the trackbar keeps its initial 0, so piPercent is stored as
			// 0.
			poShutterValue.piPercent=oPanel.trb.Value;
			poShutterValue.peSelection=(ShutterItem.eShutterSelection)oPanel.cmbSelection.SelectedIndex;
		}

		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode,bLocalizeOnly);

			XmlNode oExtraNode=oPartNode[csDVCParamShutter];
			if(oExtraNode==null) return;

			mLoadDefault(oExtraNode, bLocalizeOnly);
			// The percent flag is read only on a full load. Localizing leaves it as it is.
			if(!bLocalizeOnly) 
				this.fbPercentVisible=Lib.gbStringToBool(Lib.gsXmlAttr(oExtraNode[csDVCPercentVisible],"value"));
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)						
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamShutter)
			{
				DeviceParamShutter oVal=(DeviceParamShutter)oParam;
				// A new item is created so the two parameters do not share one.
				this.foValue=new ShutterItem();
				this.poShutterValue.gAssign(oVal.poShutterValue);
				this.fbPercentVisible=oVal.fbPercentVisible;
			}
		}

		

		public override bool gbEmptyControl(System.Windows.Forms.Control oControl, ref System.Windows.Forms.Control oFocusedControl)
		{
			return true;
		}

		#region Backup
		/// <summary>
		/// Each backup creates a new item. bRoot picks the slot.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			ShutterItem oVal;
			if(bRoot==true)
			{
				this.foBackupRoot=new ShutterItem();
				oVal=(ShutterItem)this.foBackupRoot;
			}
			else
			{
				this.foBackup=new ShutterItem();
				oVal=(ShutterItem)this.foBackup;
			}
			oVal.gAssign(this.poShutterValue);
			
		}
		public override void gRestore(bool bRoot)
		{
			ShutterItem oVal;
			if(bRoot==true)
			{
				oVal=(ShutterItem)this.foBackupRoot;
			}
			else
			{
				oVal=(ShutterItem)this.foBackup;
			}
			// Copies into the existing item, so its reference stays the same.
			this.poShutterValue.gAssign(oVal);
		}
		#endregion

		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			// Two layouts are read. A saved value uses an "item" child with a numeric mode,
			// missing values giving 0. A default is read from the node itself with a text mode and
			// percent falling back to 50.
			if(!bLoadingDefault)
			{
				XmlNode oNodeItem=oXmlNode[DeviceParamShutter.csXmlParamItem];
				if(oNodeItem==null) return;
				if(this.poShutterValue==null) this.poShutterValue=new ShutterItem();
				this.poShutterValue.piPercent=Lib.giStrToIntDef(Lib.gsXmlAttr(oNodeItem,"value"),0);
				// The number is cast straight to the enum. 0 means Stop.
				this.poShutterValue.peSelection=(ShutterItem.eShutterSelection)Lib.giStrToIntDef(Lib.gsXmlAttr(oNodeItem,DeviceParamShutter.csXmlValueMode),0);
			}
			else
			{
				if(oXmlNode==null) return;
				if(this.poShutterValue==null) this.poShutterValue=new ShutterItem();
				this.poShutterValue.piPercent=Lib.giStrToIntDef(Lib.gsXmlAttr(oXmlNode,"value"),50);
				this.poShutterValue.peSelection=ShutterItem.geSelectionFromString(Lib.gsXmlAttr(oXmlNode,DeviceParamShutter.csXmlValueMode));
			}
		}
		public override void gValueToXml(XmlNode oNode)
		{
			XmlNode oNodeItem=Lib.goAppendNewElement(oNode,csXmlParamItem);
			// The mode is written as its number, matching the saved-value branch of gValueFromXml.
			Lib.gSetNodeAttr(oNodeItem,csXmlValueMode,
				(int)this.poShutterValue.peSelection);
			Lib.gSetNodeAttr(oNodeItem,"value",poShutterValue.piPercent);
		}

		public override string ToString()
		{
			ShutterItem oVal=(ShutterItem)this.foValue;
			if(oVal==null) return base.ToString();
			string sRV="";

			// The percentage appears only for Up and Down. Example: Up at 30 gives "30% Up". A
			// selection outside the three values leaves "".
			if(this.fbPercentVisible)
			{
				switch(oVal.peSelection)
				{
					case ShutterItem.eShutterSelection.ssStop:
						sRV=DeviceParamShutterPanel.psSelectionStop;
						break;
					case ShutterItem.eShutterSelection.ssUp:
						sRV=string.Format("{0}% {1}",oVal.piPercent,DeviceParamShutterPanel.psSelectionUp);
						break;
					case ShutterItem.eShutterSelection.ssDown:
						sRV=string.Format("{0}% {1}",oVal.piPercent,DeviceParamShutterPanel.psSelectionDown);
						break;
				}
			}
			else
			{
				switch(oVal.peSelection)
				{
					case ShutterItem.eShutterSelection.ssStop:
						sRV=DeviceParamShutterPanel.psSelectionStop;
						break;
					case ShutterItem.eShutterSelection.ssUp:
						sRV=DeviceParamShutterPanel.psSelectionUp;
						break;
					case ShutterItem.eShutterSelection.ssDown:
						sRV=DeviceParamShutterPanel.psSelectionDown;
						break;
				}

			}
			return sRV;
		}

		public override void gRegisterLocalization()
		{
			// mLocalize runs whenever the localizer fires for this parameter.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(this.mLocalize),LocalizePriority.lpIndependent);
		}
		private void mLocalize()
		{
			XmlNode oNode=moGetLngNode(Localizer.psActualLanguage);
			if(oNode==null) return;
			// Updating the static captions changes later panels and ToString for every shutter
			// parameter. The constant is passed as the fallback for a missing id.
			DeviceParamShutterPanel.psSelectionUp=Lib.gsXmlNodeAttrList(oNode,"id","ShutterUp","value",DeviceParamShutterPanel.csSelectionUp);
			DeviceParamShutterPanel.psSelectionDown=Lib.gsXmlNodeAttrList(oNode,"id","ShutterDown","value",DeviceParamShutterPanel.csSelectionDown);
			DeviceParamShutterPanel.psSelectionStop=Lib.gsXmlNodeAttrList(oNode,"id","ShutterStop","value",DeviceParamShutterPanel.csSelectionStop);
		}
	}
}
