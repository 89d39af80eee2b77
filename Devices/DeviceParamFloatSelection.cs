using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Devices
{
    /// <summary>
    /// Parameter edited through a drop-down list of numbers generated from min to max by step,
    /// followed by any extra items listed under addeditems.
    /// </summary>
    public class DeviceParamFloatSelection : DeviceParam
    {
        protected const string csMin = "min";
        protected const string csMax = "max";
        protected const string csDecimal = "decimal";
        protected const string csStep = "step";
        protected const string csFormat = "format";

		protected const string csDVCParamExtraFloat = "extrafloatselection";
		protected const string csDVCParamAddedItems = "addeditems";

        protected decimal fdMin;
        protected decimal fdMax;
        protected int fiMaxDecimalPlaces;
        protected decimal fdStep;
        protected string fsFormat;

        protected ArrayList foAddedItems;

        public DeviceParamFloatSelection()
        {
            foAddedItems = new ArrayList();
        }

        /// <summary>
        /// Returns the first added item with the given id, or null when none matches.
        /// </summary>
        private ParamItemEx moGetAddedItemByID(string sID)
        {
            foreach (ParamItemEx oItem in foAddedItems)
                if (oItem.sId == sID)
                    return oItem;
            return null;
        }

        /// <summary>
        /// With bLocalize only the text of items already loaded is replaced, matched by id; ids not
        /// loaded before are ignored, so a full load must run first.
        /// </summary>
        private void mLoadAddedItems(XmlNode oExtraNode, bool bLocalize)
		{
			XmlNode oNode = oExtraNode[csDVCParamAddedItems];
			if (oNode == null)
				return;
			
			foreach (XmlNode oChild in oNode.ChildNodes)
			{
				if (oChild.Name == "item")
				{
					string sID = Lib.gsXmlAttr(oChild, "id");
					string sText = Lib.gsXmlAttr(oChild, "name");
					string sData = Lib.gsXmlAttr(oChild, "data");

					if (bLocalize)
					{
						ParamItemEx poItem = moGetAddedItemByID(sID);
						if (poItem != null)
							poItem.sText = sText;
					}
					else
					{
                        // V priade poruch udajov preskoci polozku
						if (Lib.gbNullOrEmpty(sID) || Lib.gbNullOrEmpty(sText) || Lib.gbNullOrEmpty(sData))
							continue;
						// An item is kept only when id, name and data are all present; a partial
						// entry is skipped without error.
						ParamItemEx item;
						item = new ParamItemEx();
						item.sData = sData;
						item.sId = sID;
						item.sText = sText;
                        foAddedItems.Add(item);
					}
				}
			}
		}

        #region implementation DeviceParam
        /// <summary>
        /// Nacitanie parametru zo subor
        /// </summary>
        /// <param name="oPartNode">DeviceXmlNode, ktory obsahuje info o parametroch</param>
        /// <param name="bLocalizeOnly">Pre lokalizaciu</param>
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // Defaults are reset only on a full load, so a localize-only pass keeps the range and
            // format read earlier.
            if (!bLocalizeOnly)
            {
                fdMax = Int32.MaxValue;
                fdMin = Int32.MinValue;
                fiMaxDecimalPlaces = 5;
                fdStep = 0.1M;
                fsFormat = "{0}";
            }

            // The base class must load first; a missing extrafloatselection node leaves the
            // defaults and the base settings in place.
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            XmlNode oExtraNode = oPartNode[csDVCParamExtraFloat];
            if (oExtraNode == null)
                return;
            mLoadDefault(oExtraNode, bLocalizeOnly);

            string sValue = null;
            // Each missing or unparsable value keeps the current one, for example an absent step
            // stays 0.1.
            sValue = Lib.gsXmlNodeAttr(oExtraNode, csMin, "value");
            fdMin = mdStrToDecimalDef(sValue, fdMin);

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csMax, "value");
            fdMax = mdStrToDecimalDef(sValue, fdMax);

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csDecimal, "value");
            fiMaxDecimalPlaces = Lib.giStrToIntDef(sValue, fiMaxDecimalPlaces);

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csStep, "value");
            fdStep = mdStrToDecimalDef(sValue, fdStep);

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csFormat, "value");
            // Any present format string replaces "{0}", including an empty one; only a missing
            // attribute keeps the default.
            if (sValue != null)
                fsFormat = sValue;

			mLoadAddedItems(oExtraNode, bLocalizeOnly);
        }

        /// <summary>
        /// Parses with invariant culture, so "0.5" always uses a dot; null, empty or bad text
        /// returns dDef.
        /// </summary>
        private decimal mdStrToDecimalDef(string s, decimal dDef)
        {
            if (s == null || s == "")
                return dDef;

            try
            {
                return Convert.ToDecimal(s, NumberFormatInfo.InvariantInfo);
            }
            catch
            {
                return dDef;
            }
        }

        /// <summary>
        /// Priradi vsetky polia kopirovaneho parametru
        /// </summary>
        /// <param name="oParam">parameter z ktoreho sa bude kopirovat</param>
		/// <param name="bLocalizeOnly">Pre lokalizaciu</param>
        public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
			// A source of another type copies only the base fields.
			base.gAssign(oParam, bLocalizeOnly);

			if (oParam is DeviceParamFloatSelection)
			{
				DeviceParamFloatSelection p = (DeviceParamFloatSelection) oParam;

				fdMax = p.fdMax;
				fdMin = p.fdMin;
				fiMaxDecimalPlaces = p.fiMaxDecimalPlaces;
                fdStep = p.fdStep;
                fsFormat = p.fsFormat;

                foAddedItems.Clear();
                // Items are shared by reference with the source list, so a later localize pass on
                // either changes both texts.
                foAddedItems.AddRange(p.foAddedItems);
			}
        }

        /// <summary> Nastavi hodnotu parmetru na default </summary>
        public override void gClear()
        {
            foValue = foDefault;
        }

        /// <summary>
        /// Metoda porovna hodnoty dvoch parametrov
        /// </summary>
        /// <param name="oParam">parameter s ktorym sa bude porovnavat</param>
        /// <returns>  1 - oParam je vacsi
        ///           -1 - this je vacsi
        ///            0 - su rovnake</returns>
        public override int giCompare(DeviceParam oParam)
        {
            // Only double values can be compared; anything else throws, and a null value throws on
            // GetType.
            object oValue = oParam.poValue;

            if (!(oValue is double))
                throw new ExceptionParam(String.Format("Float param: attempt of compare unsupported param type [{0}], param [{1}]",
                                                       oValue.GetType().ToString(), oParam.psId));

            if ((double) oValue == (double) poValue)
                return 0;
            if ((double) oValue > (double) poValue)
                return 1;
            return -1;
        }

        /// <summary>
        /// Metoda vytvori pre parameter jeho reprezentaciu ako GUI element
        /// </summary>
        /// <param name="eChanged">eventHandler pre zmenu</param>
        /// <param name="bForceReadOnly">force read only GUI element</param>
        /// <returns>GUI control representujuci parameter</returns>
        public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            ComboBox oCombo = new ComboBox();

            oCombo.Width = 200;
            oCombo.Height = 23;
            oCombo.Enabled = !fbReadOnly && !bForceReadOnly;
            oCombo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Generated values are added before the added items, so a matching added item replaces
            // the generated selection.
            mGenerateData(oCombo, (double)foValue);
			mGenerateAddedItems(oCombo, (double)foValue);
            oCombo.SelectedIndexChanged += new EventHandler(eChanged);

            return oCombo;
        }

		private void mGenerateAddedItems(ComboBox oControl, double dSelectedValue)
		{
			oControl.BeginUpdate();
			try
			{
				foreach (ParamItemEx oItem in foAddedItems)
				{
                    oControl.Items.Add(oItem);
                    // Compared with the current culture's ToString of the double, so data must be
                    // written the way this machine formats the number.
                    if (oItem.sData == dSelectedValue.ToString())
                        oControl.SelectedItem = oItem;
				}
			} 
			finally
			{
				oControl.EndUpdate();
			}
		}

        private void mGenerateData(ComboBox oControl, double dSelectedValue)
        {
            oControl.BeginUpdate();

            // The value is rounded the same way as each list entry so equal values match despite
            // binary double error.
            decimal dSelectedRounded = Math.Round(Convert.ToDecimal(dSelectedValue), fiMaxDecimalPlaces);
            String sFormatMax = String.Format("N{0}", fiMaxDecimalPlaces);
            try
            {
                int i = 0;
                // Decimal steps avoid drift: 0 to 1 by 0.1 gives exactly 11 entries. With the
                // default range of the whole Int32 or a step that is not positive no entries are generated.
                for (decimal d = fdMin; fdStep > 0 && fdMin != Int32.MinValue && fdMax != Int32.MaxValue && d <= fdMax; d += fdStep)
                {
                    ParamItemEx oItem = new ParamItemEx();

                    decimal dValue = Math.Round(d, fiMaxDecimalPlaces);

                    oItem.sId = i.ToString();
                    // Display text uses the current culture and the format string; data uses
                    // invariant culture so it parses back the same on any machine.
                    oItem.sText = String.Format(fsFormat, dValue.ToString(sFormatMax));
                    oItem.sData = dValue.ToString(sFormatMax, NumberFormatInfo.InvariantInfo);
                    oControl.Items.Add(oItem);

                    if (dSelectedRounded == dValue)
                        oControl.SelectedIndex = oControl.Items.Count - 1;
                }
            }
            finally
            {
                oControl.EndUpdate();
            }
        }

        /// <summary>
        /// Vykona kontrolu hodnoty zobrazenej v GUI
        /// </summary>
        /// <param name="oControl">GUI objekt na overenie</param>
        /// <param name="oFocusedControl">vstupny musi byt != null, len pri chybe, parameter oFocusedControl nastavi pre vracanie skoku na GUI objekt</param>
        /// <returns> true, ak je hodnota v rozsahu, inak false</returns>
        public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            return true;
        }

        /// <summary>
        /// Nastavi hodnotu parametra podla vyplnenej hodnoty v oControl 
        /// </summary>
        /// <param name="oControl">GUI objekt</param>
        public override void gSetValue(Control oControl)
        {
            ComboBox oCombo = (ComboBox) oControl;
            if (oCombo.SelectedIndex == -1)
                return;
            ParamItemEx oItem = (ParamItemEx) oCombo.Items[oCombo.SelectedIndex];
            // Reads data back as a number, falling back to 0 if it does not parse.
            foValue = Lib.gdStrToFloatDef(oItem.sData, 0);
        }

        /// <summary>
        /// Metoda prekontroluje, ci je zadaný parameter vyplneny
        /// </summary>
        /// <param name="oControl">GUI objekt na overenie</param>
        /// <param name="oFocusedControl">vstup: nesmie byt null, nastavuje, ak je prazdne, parameter oFocusedControl
        ///                                       nastavi pre vracanie skoku na GUI objekt s chybne vyplnenym parametrom</param>
        /// <returns> true, ak je hodnota prazdna, inak false</returns>
        public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            // Empty means nothing selected in the list.
            return ((oControl as ComboBox).SelectedIndex == -1);
        }

        protected override void mStringToValue(string sValue)
        {
            foValue = Lib.gdStrToFloatDef(sValue, 0);
        }

        protected override string msValueToString(object o)
        {
            return Lib.gsDoubleToStr((double) foValue);
        }
        #endregion
    }
}
