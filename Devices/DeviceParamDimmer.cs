/*
 * Exposes a dimmer device parameter whose value (a DimmerItem) is in one of three modes: absolute
 * percent, relative percent or binary on/off. goCreateControl builds a DeviceParamDimmerPanel from
 * the stored value, gbCheckValue validates it, and gSetValue copies the edited state back.
 * gValueFromXml and gValueToXml round-trip the value as an "item" element that has a mode
 * attribute and one value attribute. gBackup and gRestore copy through separate root and non-root
 * slots. The fbHiddenRelative flag, read from device XML or copied in gAssign, removes the
 * relative mode from both the panel and the value handling.
 */
using System.Windows.Forms;
using System.Xml;

using Quabemex;

namespace Devices {
	public class DeviceParamDimmer : DeviceParam {
		private const string csDVCParamDimmer	= "extradimmer";
		private const string csXmlParamItem		= "item";
		private const string csXmlValueMode		= "mode";
		private const string csXmlValue			= "value";
		private const string csDVCHiddenRelative= "hiddenrelative";
		/// <summary>
		/// Set only by gLoadFromDvcXml and gAssign. It must be set before goCreateControl, because
		/// the panel builds its relative controls only when this is false.
		/// </summary>
		private bool fbHiddenRelative = false;

		#region Constructor
		public DeviceParamDimmer() {
			foValue = new DimmerItem();
		}
		#endregion

		#region Properties

		public Devices.DimmerItem poDimmerValue {
			get { return (DimmerItem)foValue; }
			set { foValue = value; }
		}

		/// <summary>
		/// The panel height of 80 or 130 matches the layout in
		/// DeviceParamDimmerPanel.gCreateControls, which moves the on/off row up when the relative
		/// row is absent.
		/// </summary>
		public override Control goCreateControl(System.EventHandler eChanged, bool bForceReadOnly) {
			DeviceParamDimmerPanel poDimmerPanel;

			if (poDimmerValue==null) poDimmerValue = new DimmerItem();

			poDimmerPanel = new DeviceParamDimmerPanel(fbHiddenRelative);
			poDimmerPanel.gCreateControls();
			poDimmerPanel.Width	= 200;
			poDimmerPanel.Height = (fbHiddenRelative ? 80 : 130);

			// Each mode radio is checked and then unchecked so its CheckedChanged handler runs and
			// sets the enabled state of its editor. peChanged is not assigned until the end of
			// this method, so none of these setup events reaches the caller.
			poDimmerPanel.rbTrack.Checked	= true;
			if (!fbHiddenRelative) poDimmerPanel.rbUpDown.Checked	= true;
			poDimmerPanel.rbOnOff.Checked	= true;
			poDimmerPanel.rbTrack.Checked	= false;
			if (!fbHiddenRelative) poDimmerPanel.rbUpDown.Checked	= false;
			poDimmerPanel.rbOnOff.Checked	= false;

			poDimmerPanel.trb.Value			= poDimmerValue.piAbsolute;
			poDimmerPanel.lblPosition.Text	= string.Format("{0}%", poDimmerValue.piAbsolute); 
			if (!fbHiddenRelative) poDimmerPanel.upRelative.Value	= poDimmerValue.piRelative;
			poDimmerPanel.rbOn.Checked		= poDimmerValue.pbOnOff;

			// Only the stored mode's radio is checked, which enables just its editor. If the mode
			// is relative but the relative row is hidden, no mode radio ends up checked.
			switch (poDimmerValue.peValueMode) {
				case DimmerItem.eSelectedValueMode.absolute:
					poDimmerPanel.rbTrack.Checked = true;
					break;
				case DimmerItem.eSelectedValueMode.relative:
					if (!fbHiddenRelative) poDimmerPanel.rbUpDown.Checked = true;
					break;
				case DimmerItem.eSelectedValueMode.binary:
					poDimmerPanel.rbOnOff.Checked = true;
					break;
			}

			poDimmerPanel.peChanged	= eChanged;
			return poDimmerPanel;
		}

		/// <summary>
		/// Returns false for any control that is not a dimmer panel. Only the relative value is
		/// range-checked, and only while relative mode is selected. The NumericUpDown itself
		/// accepts any int, so this check is what enforces 0..100. On failure the spinner is
		/// returned as the control to focus.
		/// </summary>
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl) {
			DeviceParamDimmerPanel poDimmerPanel;
			string psMsg;

			if (!(oControl is DeviceParamDimmerPanel)) return false;
			poDimmerPanel = (DeviceParamDimmerPanel)oControl;

			if (!fbHiddenRelative && poDimmerPanel.rbUpDown.Checked) {
				if (poDimmerPanel.upRelative.Value < 0 || poDimmerPanel.upRelative.Value > 100) {
					oFocusedControl = poDimmerPanel.upRelative;
					psMsg = Briritor.Data.Localizer.gsText(1000, 188);
					Briritor.Data.Messages.MsgWarning(string.Format(psMsg, psName, 0, 100));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The value is reset to a new DimmerItem and then takes the default's contents, if a
		/// default exists.
		/// </summary>
		public override void gClear() {
			foValue = new DimmerItem();

			if (poDefault != null)
				((DimmerItem)poValue).gAssign((DimmerItem)poDefault);
		}

		/// <summary>
		/// The mode follows whichever mode radio is checked. If none is checked, peValueMode keeps
		/// its previous value. All three numbers are still copied regardless of mode.
		/// </summary>
		public override void gSetValue(Control oControl) {
			DeviceParamDimmerPanel poDimmerPanel
					= (DeviceParamDimmerPanel)oControl;

			if (poDimmerPanel.rbTrack.Checked) 
				poDimmerValue.peValueMode = DimmerItem.eSelectedValueMode.absolute;
			if (!fbHiddenRelative && poDimmerPanel.rbUpDown.Checked) 
				poDimmerValue.peValueMode = DimmerItem.eSelectedValueMode.relative;
			if (poDimmerPanel.rbOnOff.Checked) 
				poDimmerValue.peValueMode = DimmerItem.eSelectedValueMode.binary;

			poDimmerValue.piAbsolute = poDimmerPanel.trb.Value;
			if (!fbHiddenRelative) poDimmerValue.piRelative = (int)poDimmerPanel.upRelative.Value;
			poDimmerValue.pbOnOff = poDimmerPanel.rbOn.Checked;
		}

		/// <summary>
		/// If the extradimmer child is missing, fbHiddenRelative and the default are left
		/// unchanged.
		/// </summary>
		public override void gLoadFromDvcXml(System.Xml.XmlNode oPartNode, bool bLocalizeOnly) {
			XmlNode poXmlNode;
			string psVal;
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			poXmlNode = oPartNode[csDVCParamDimmer];
			if (poXmlNode == null) return;

			this.mLoadDefault(poXmlNode, bLocalizeOnly);
			psVal = Lib.gsXmlNodeAttr(poXmlNode, csDVCHiddenRelative, csXmlValue);
			this.fbHiddenRelative = Lib.gbStringToBool(psVal);
		}

		public override void gAssign(Devices.DeviceParam oParam, bool bLocalizeOnly) {
			DeviceParamDimmer oParamDimmer;

			base.gAssign(oParam, bLocalizeOnly);

			if (oParam is DeviceParamDimmer) {
				oParamDimmer = (DeviceParamDimmer)oParam;
				// A new DimmerItem is created before copying, so this parameter never holds the
				// same value object as the source.
				foValue = new DimmerItem();
				this.poDimmerValue.gAssign(oParamDimmer.poDimmerValue);
				this.fbHiddenRelative = oParamDimmer.fbHiddenRelative;
			}
		}

		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl) {
			// nothing to do
			return true;
		}

		/// <summary>
		/// The root and non-root backups use separate slots. gRestore must be called with the same
		/// flag after the matching gBackup.
		/// </summary>
		public override void gBackup(bool bRoot) {
			if (bRoot) {
				foBackupRoot = new DimmerItem();
				((DimmerItem)foBackupRoot).gAssign(poDimmerValue);
			} else {
				foBackup = new DimmerItem();
				((DimmerItem)foBackup).gAssign(poDimmerValue);
			}
		}

		/// <summary>
		/// After the base change handling, the web server, if one is running, is told that this
		/// parameter changed.
		/// </summary>
		public override void gChange() {
			base.gChange();
			if (CApplication.poApp.poWwwServer != null) {
				CApplication.poApp.poWwwServer.gParameterChanged(null, this);
			}
		}

		public override void gRestore(bool bRoot) {
			DimmerItem poOldVal;
			if (bRoot) poOldVal = (DimmerItem)foBackupRoot;
			else poOldVal = (DimmerItem)foBackup;
			poDimmerValue.gAssign(poOldVal);
		}

		/// <summary>
		/// A default node already is the value element. A stored value sits one level down in its
		/// "item" child. Negative or unparsable values (0 is passed as the fallback) become 0, and
		/// each mode then clamps to its own range. For example, mode absolute with value "150"
		/// gives piAbsolute 100 and pbOnOff true, while "40" gives 40 and false.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode,
				bool bLoadingDefault) {
			string psVal;
			int piValue;

			if (!bLoadingDefault) oXmlNode = oXmlNode[csXmlParamItem];
			if (oXmlNode == null) return;

			if (poDimmerValue == null) poDimmerValue = new DimmerItem();

			psVal = Lib.gsXmlAttr(oXmlNode, csXmlValueMode);
			poDimmerValue.gModeFromString(psVal);

			psVal = Lib.gsXmlAttr(oXmlNode, csXmlValue);
			piValue = Lib.giStrToIntDef(psVal,0);
			if (piValue<0) piValue = 0;

			switch (poDimmerValue.peValueMode) {
				case DimmerItem.eSelectedValueMode.binary:
					if (piValue>1) piValue = 1;
					poDimmerValue.pbOnOff = (piValue==1);
					// Binary mode also sets the absolute level to the matching extreme, so the
					// trackbar shows 100 or 0.
					if (poDimmerValue.pbOnOff) poDimmerValue.piAbsolute = 100;
					else poDimmerValue.piAbsolute = 0;
				break;

				case DimmerItem.eSelectedValueMode.absolute:
					if (piValue>100) piValue = 100;					
					poDimmerValue.piAbsolute = piValue;
					poDimmerValue.pbOnOff = (piValue==100);
					break;

				case DimmerItem.eSelectedValueMode.relative:
					if (piValue>100) piValue = 100;					
					poDimmerValue.piRelative = piValue;
					break;

				// An unrecognised mode falls back to absolute without changing any stored number.
				default:
					poDimmerValue.peValueMode = DimmerItem.eSelectedValueMode.absolute;
				break;
			}
		}

		/// <summary>
		/// Writes only the number that belongs to the current mode, which is the inverse of
		/// gValueFromXml. An unrecognised mode writes the mode attribute alone.
		/// </summary>
		public override void gValueToXml(XmlNode oNode) {
			XmlNode poValueNode;

			poValueNode	= Lib.goAppendNewElement(oNode, csXmlParamItem);

			Lib.gSetNodeAttr(poValueNode, csXmlValueMode, poDimmerValue.gsModeToString());
			switch (poDimmerValue.peValueMode) {
				case DimmerItem.eSelectedValueMode.binary:
					Lib.gSetNodeAttr(poValueNode, csXmlValue, poDimmerValue.pbOnOff?1:0);
					break;

				case DimmerItem.eSelectedValueMode.absolute:
					Lib.gSetNodeAttr(poValueNode, csXmlValue, poDimmerValue.piAbsolute);
					break;

				case DimmerItem.eSelectedValueMode.relative:
					Lib.gSetNodeAttr(poValueNode, csXmlValue, poDimmerValue.piRelative);
					break;
			}
		}
		#endregion

		#region ToString
		/// <summary>
		/// Produces text such as "40 % Absolute" or the localized On/Off label, using the panel's
		/// static strings. An unrecognised mode yields an empty string.
		/// </summary>
		public override string ToString() {
			string ps;
			DimmerItem poValue = (DimmerItem)foValue;
			if (poValue == null) return base.ToString();

			ps = "";
			switch (poValue.peValueMode) {
				case DimmerItem.eSelectedValueMode.relative:
					ps = string.Format("{0} % {1}", poValue.piRelative, DeviceParamDimmerPanel.psRelative);
				break;

				case DimmerItem.eSelectedValueMode.absolute:
					ps = string.Format("{0} % {1}", poValue.piAbsolute, DeviceParamDimmerPanel.psAbsolute);
				break;

				case DimmerItem.eSelectedValueMode.binary:
					if (poValue.pbOnOff) 
						ps = DeviceParamDimmerPanel.psOn;
					else
						ps = DeviceParamDimmerPanel.psOff;
				break;
			}

			return ps;
		}
		#endregion

		#region Localize
		public override void gRegisterLocalization() {
			Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(this.mLocalize), Briritor.Data.LocalizePriority.lpDependOnIndependent);
		}

		/// <summary>
		/// The labels are static on the panel, so one call relabels every dimmer. The English
		/// defaults apply when an id is absent. Buttons already created keep the text they were
		/// built with.
		/// </summary>
		private void mLocalize() {
			//localizer
			XmlNode poLng;
			
			poLng = this.moGetLngNode(Briritor.Data.Localizer.psActualLanguage);
			if (poLng==null) return;
			DeviceParamDimmerPanel.psOn = Lib.gsXmlNodeAttrList(poLng,"id","DimmerOn",csXmlValue, "On");
			DeviceParamDimmerPanel.psOff = Lib.gsXmlNodeAttrList(poLng, "id", "DimmerOff", csXmlValue, "Off");
			DeviceParamDimmerPanel.psAbsolute = Lib.gsXmlNodeAttrList(poLng,"id","DimmerAbsolute",csXmlValue, "Absolute");
			DeviceParamDimmerPanel.psRelative = Lib.gsXmlNodeAttrList(poLng,"id","DimmerRelative",csXmlValue, "Relative");
		}
		#endregion
	}
}
