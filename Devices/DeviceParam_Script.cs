/*
 * Holds a device parameter whose value is a condition of the form x, operator, number, with room
 * for a second operator and number. DeviceParamScriptItem stores operators as indexes into
 * pasOperators plus two doubles. DeviceParamScript keeps one item as foValue and shows it in a
 * DeviceParamScriptPanel. It validates that panel, copies the panel back into the item, and reads
 * or writes the item as an "item" element with four attributes. Backup and restore copy the field
 * values into separate items so edits can be rolled back.
 */
using System;
using Briritor;
using System.Windows.Forms;
using System.Xml;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	public class DeviceParamScriptItem
	{
		/// <summary>
		/// The index of each entry is what gets stored in iOperator1/iOperator2 and in XML, and it
		/// equals the drop-down position. Reordering this array changes the meaning of saved
		/// values.
		/// </summary>
		public static string[] pasOperators=new string[]{"=","<>",">",">=","<","<="};
		public int iOperator1;
		public int iOperator2;
		public double dValue1;
		public double dValue2;

		public void gAssign(DeviceParamScriptItem oItem)
		{
			// A null source leaves this item unchanged, which makes gRestore a no-op when no
			// backup was taken.
			if(oItem==null) return;
			this.iOperator1=oItem.iOperator1;
			this.iOperator2=oItem.iOperator2;
			this.dValue1=oItem.dValue1;
			this.dValue2=oItem.dValue2;
		}

		public string psOperator1
		{
			// The index is used directly, so -1 (no drop-down selection stored by gSetValue)
			// throws here.
			get{return DeviceParamScriptItem.pasOperators[this.iOperator1];}
		}
		public string psOperator2
		{
			get{return DeviceParamScriptItem.pasOperators[this.iOperator2];}
		}

		public override string ToString()
		{
			// The format has only {0} and {1}, so the text shows the first pair alone. Example:
			// iOperator1 3, dValue1 5 gives "x>=5".
			string sRV=string.Format("x{0}{1}",
				pasOperators[this.iOperator1],
				this.dValue1,
				(this.iOperator2>=0 && this.iOperator2<pasOperators.Length) ? pasOperators[this.iOperator2] : "",
				this.dValue2);
			return sRV;
		}
	}
	public class DeviceParamScript: DeviceParam
	{
		protected const string csDVCParamExtraScript="extrascript";
		protected const string csXmlParamItem="item";
		protected const string csXmlOper1="oper1";
		protected const string csXmlOper2="oper2";
		protected const string csXmlValue1="value1";
		protected const string csXmlValue2="value2";

		protected const string csXmlDvcParam1Text="param1";
		protected const string csXmlDvcParam2Text="param2";
		protected const string csXmlDvcOperators="operators";


		/// <summary>
		/// Bounds handed to the value1 check in gbCheckValue. They default to 0 and int.MaxValue.
		/// </summary>
		protected int fiMin;
		protected int fiMax;

		/// <summary>
		/// Captions shown in front of each operator drop-down. They are replaced from the device
		/// XML's param1/param2 names.
		/// </summary>
		protected string fsValue1="x";
		protected string fsValue2="x";//string to display


		public DeviceParamScript()
		{
			this.foValue=new DeviceParamScriptItem();
			this.fiMin=0;
			this.fiMax=int.MaxValue;

		}

		public int piMin
		{
			get{return this.fiMin;}
			set{this.fiMin=value;}
		}
		public int piMax
		{
			get{return this.fiMax;}
			set{this.fiMax=value;}
		}



		public override System.Windows.Forms.Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			DeviceParamScriptPanel oPanel=new DeviceParamScriptPanel();
			oPanel.gCreateControls(DeviceParamScriptItem.pasOperators);
			DeviceParamScriptItem oItem=(DeviceParamScriptItem)this.foValue;
			// Selections and text are set before the handlers are attached, so filling the panel
			// does not raise eChanged.
			oPanel.cmbOperator1.SelectedIndex=oItem.iOperator1;
			oPanel.cmbOperator2.SelectedIndex=oItem.iOperator2;
			oPanel.edtValue1.Text=oItem.dValue1.ToString();
			oPanel.edtValue2.Text=oItem.dValue2.ToString();

			oPanel.lblX1.Text=this.fsValue1;
			oPanel.lblX2.Text=this.fsValue2;


			oPanel.cmbOperator1.SelectedIndexChanged+=new EventHandler(eChanged);
			oPanel.cmbOperator2.SelectedIndexChanged+=new EventHandler(eChanged);
			oPanel.edtValue1.TextChanged+=new EventHandler(eChanged);
			oPanel.edtValue2.TextChanged+=new EventHandler(eChanged);
			// 46 pixels high fits both rows (y 8 and 30 plus control height).
			oPanel.Width=200;
			oPanel.Height=46;

			return oPanel;
		}


		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			// Without the extra node, the captions stay "x" and no default is loaded.
			XmlNode oExtraNode=oPartNode[DeviceParamScript.csDVCParamExtraScript];
			if(oExtraNode==null) return;
			// A null result keeps the current caption, so a missing attribute does not blank the
			// label.
			string sVal1=Lib.gsXmlNodeAttr(oExtraNode,DeviceParamScript.csXmlDvcParam1Text,"name");
			string sVal2=Lib.gsXmlNodeAttr(oExtraNode,DeviceParamScript.csXmlDvcParam2Text,"name");
			if(sVal1!=null) this.fsValue1=sVal1;
			if(sVal2!=null) this.fsValue2=sVal2;
			mLoadDefault(oExtraNode, bLocalizeOnly);
			
		}


		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{

			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamScript)
			{
				// Captions are always copied. The value is copied only when not localizing, and
				// into a fresh item, so the two parameters never share one item.
				this.fsValue1=(((DeviceParamScript)oParam).fsValue1);
				this.fsValue2=(((DeviceParamScript)oParam).fsValue2);
				if(!bLocalizeOnly)
				{
					this.poValue=new DeviceParamScriptItem();
					((DeviceParamScriptItem)this.poValue).gAssign((DeviceParamScriptItem)oParam.poValue);
				}
			}
			return;			
		}
		public override void gClear()
		{
			// Operator index 0 is "=", so a cleared value reads as x=0.
			DeviceParamScriptItem oVal=new DeviceParamScriptItem();
			oVal.dValue1=0;
			oVal.dValue2=0;
			oVal.iOperator1=0;
			oVal.iOperator2=0;
			this.foValue=oVal;
		}

		public override bool gbEmptyControl(System.Windows.Forms.Control oControl, ref System.Windows.Forms.Control oFocusedControl)
		{
			DeviceParamScriptPanel oEdit=(DeviceParamScriptPanel)oControl;
			// Only the first row is checked, so an empty second row never counts as empty input.
			if(oEdit.cmbOperator1.SelectedIndex==-1)
			{
				oFocusedControl=oEdit.cmbOperator1;
				return true;
			}
			if(oEdit.edtValue1.Text.Trim()=="")
			{
				oFocusedControl=oEdit.edtValue1;
				return true;
			}
			return false;
		}

		public override bool gbCheckValue(Control oControl,ref Control oFocusedControl)
		{
			DeviceParamScriptPanel oEdit=(DeviceParamScriptPanel)oControl;
			// The value text is checked against fiMin..fiMax before the operator. A bad number
			// therefore takes focus first.
			if(!CParamTools.gbCheckEdit(oEdit.edtValue1,psName,fiMin,fiMax))
			{
				oFocusedControl=oEdit.edtValue1;
				return false;
			}
			if(oEdit.cmbOperator1.SelectedIndex==-1)
			{
				mMsgNotValidField(psName);
				oFocusedControl=oEdit.cmbOperator1;
				return false;
			}
			return true;
		}

		public override void gSetValue(Control oControl)
		{
			DeviceParamScriptPanel oEdit=(DeviceParamScriptPanel)oControl;
			DeviceParamScriptItem oItem=(DeviceParamScriptItem)this.foValue;
			// If the text cannot be converted, the exception is swallowed and the previous number
			// is kept.
			try
			{
				oItem.dValue1=Convert.ToDouble(oEdit.edtValue1.Text);
			}
			catch{}
			try
			{
				oItem.dValue2=Convert.ToDouble(oEdit.edtValue2.Text);
			}
			catch{}
			// No selection stores -1, which psOperator1/psOperator2 and ToString cannot index.
			oItem.iOperator1=oEdit.cmbOperator1.SelectedIndex;
			oItem.iOperator2=oEdit.cmbOperator2.SelectedIndex;

		}

		public override void gBackup(bool bRoot)
		{
			DeviceParamScriptItem oVal;
			if(bRoot==true)
			{
				// A new item is created on each backup so later edits to foValue do not reach the
				// copy. bRoot picks which of the two backup slots is written.
				this.foBackupRoot=new DeviceParamScriptItem();
				oVal=(DeviceParamScriptItem)this.foBackupRoot;
			}
			else
			{
				this.foBackup=new DeviceParamScriptItem();
				oVal=(DeviceParamScriptItem)this.foBackup;
			}
			oVal.gAssign((DeviceParamScriptItem)foValue);
		}
		/// <summary>
		/// Values are copied into the existing foValue instead of replacing it, so the reference
		/// others hold stays the same.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			DeviceParamScriptItem oVal;
			if(bRoot==true)
			{
				oVal=(DeviceParamScriptItem)this.foBackupRoot;
			}
			else
			{
				oVal=(DeviceParamScriptItem)this.foBackup;
			}
			((DeviceParamScriptItem)this.foValue).gAssign(oVal);
		}

		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			// A missing "item" element leaves the value untouched. bLoadingDefault does not change
			// how this type reads.
			XmlNode oNodeItem=oXmlNode[DeviceParamScript.csXmlParamItem];
			if(oNodeItem==null) return;
			DeviceParamScriptItem oItem=(DeviceParamScriptItem)this.foValue;
			// Missing or unparsable attributes fall back to 0, which gives operator "=" and value
			// 0.
			oItem.dValue1=Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNodeItem,DeviceParamScript.csXmlValue1),0);
			oItem.dValue2=Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNodeItem,DeviceParamScript.csXmlValue2),0);
			oItem.iOperator1=Lib.giStrToIntDef(Lib.gsXmlAttr(oNodeItem,DeviceParamScript.csXmlOper1),0);
			oItem.iOperator2=Lib.giStrToIntDef(Lib.gsXmlAttr(oNodeItem,DeviceParamScript.csXmlOper2),0);
		}
		public override void gValueToXml(XmlNode oNode)
		{
			DeviceParamScriptItem oItem=(DeviceParamScriptItem)this.foValue;
			// Writes the same four attribute names that gValueFromXml reads, so a written item
			// loads back into the same fields.
			XmlNode oNodeItem=Lib.goAppendNewElement(oNode,DeviceParamScript.csXmlParamItem);
			Lib.gSetNodeAttr(oNodeItem,DeviceParamScript.csXmlOper1,oItem.iOperator1.ToString());
			Lib.gSetNodeAttr(oNodeItem,DeviceParamScript.csXmlOper2,oItem.iOperator2.ToString());
			Lib.gSetNodeAttr(oNodeItem,DeviceParamScript.csXmlValue1,oItem.dValue1.ToString());
			Lib.gSetNodeAttr(oNodeItem,DeviceParamScript.csXmlValue2,oItem.dValue2.ToString());
		}
	}
}
