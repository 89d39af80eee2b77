using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Definuje vlastnosti parametru typu double (float). Pre zadavanie hodnoty pouziva GUI prvok zlozeny
	/// z riadku na editovanie a posuvnika, ktory prechadza povolene hodnoty od minima po maximum s danym krokom.
	/// </summary>
   	public class DeviceParamFloatSlider : DeviceParam 
	{
		/// <summary>Konstanta rezervovana pre definiciu minimalnej hodnoty parametra</summary>
		protected const string csMin  = "min";
		/// <summary>Konstanta rezervovana pre definiciu maximalnej hodnoty parametra</summary>
		protected const string csMax  = "max";
		/// <summary>Konstanta rezervovana pre definiciu kroku parametra</summary>
        protected const string csStep = "step";
        /// <summary>Pre definiciu extraParametrov Slider parametra</summary>
        protected const string csDVCParamExtraFloatSlider = "extrafloatslider";

		/// <summary>Minimalna hodnota parametra</summary>
		protected decimal fdMin;
        /// <summary>Maximalna hodnota parametra</summary>
        protected decimal fdMax;
        /// <summary>Krok pre slider(hodnota posunu)</summary>
        protected decimal fdStep;

        /// <summary>Obsahuje moznosti vybraneho rozsahu</summary>
        protected decimal[] fadAllowedValues;

        /// <summary>Pouzity v gbCheckValue v chybovej hlaske</summary>
        protected static string fsMsgOutOfRangeValue;

        /// <summary> Konstruktor</summary>
        public DeviceParamFloatSlider() {}

        /// <summary>
        /// The message is registered for localization at low priority and replaced when the
        /// localizer runs.
        /// </summary>
        static DeviceParamFloatSlider()
        {
            fsMsgOutOfRangeValue = "Value in field [{0}] is out of parameter range [{1}-{2}] or is not a multiple of step [{3}]!";
            Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnDependent);
        }

        private static void mLocalize()
        {
            fsMsgOutOfRangeValue = Localizer.gsText(1000, 222, fsMsgOutOfRangeValue);
        }

        /// <summary>
        /// Funkcia predvytvori pole prefiltrovanych hodnot
        /// </summary>
        /// <param name="dMin">minimalna hodnota</param>
        /// <param name="dMax">maximalna hodnota</param>
        /// <param name="dStep">rozsah prefiltrovania</param>
        /// <returns>Vracia pole prefiltrovanych hodnot</returns>
        private decimal[] madFillAllowedValues(decimal dMin, decimal dMax, decimal dStep)
        {
            // Size is the count of whole steps plus one: min 0, max 1, step 0.3 gives 4 values (0,
            // 0.3, 0.6, 0.9), so max is included only when it lies on a step. A step of zero
            // throws here.
            int nVelkost = (int)((dMax - dMin) / dStep) + 1;
            decimal[] adAllowedValues = new decimal[nVelkost];

            for (int i = 0; i < nVelkost; ++i)
            {
                adAllowedValues[i] = dMin + (dStep * i);
            }

            return adAllowedValues;
        }

        /// <summary>Name of the extra element in DVC; subclasses read their own</summary>
        protected virtual string msGetDVCExtra()
        {
            return csDVCParamExtraFloatSlider;
        }

        #region implementation DeviceParam
        /// <summary>
        /// Nacitanie parametru zo suboru
        /// </summary>
        /// <param name="oPartNode">DeviceXmlNode, ktory obsahuje info o parametroch</param>
        /// <param name="bLocalizeOnly">Pre lokalizaciu</param>
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // Default step is 0.1; defaults are reset only on a full load.
            if (!bLocalizeOnly)
            {
                fdMax = Int32.MaxValue;
                fdMin = Int32.MinValue;
                fdStep = new decimal(1, 0, 0, false, 1);
            }

            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            XmlNode oExtraNode = oPartNode[msGetDVCExtra()];
            if (oExtraNode == null)
                return;
            mLoadDefault(oExtraNode, bLocalizeOnly);
            
            string sValue = null;
            sValue = Lib.gsXmlNodeAttr(oExtraNode, csMin, "value");
            // Values pass through double, so a decimal such as 0.1 converts back to the nearest
            // decimal of that double.
            fdMin = Convert.ToDecimal(Lib.gdStrToFloatDef(sValue, (double)fdMin));

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csMax, "value");
            fdMax = Convert.ToDecimal(Lib.gdStrToFloatDef(sValue, (double)fdMax));

            // Min must not exceed max, else the allowed-value count would be zero or negative.
            if (fdMin > fdMax)
                throw new ExceptionParam(String.Format("Float slider param: minimal value [{0}] is greater than maximal value [{1}], param [{2}]",
                                                       fdMin, fdMax, psId));

            sValue = Lib.gsXmlNodeAttr(oExtraNode, csStep, "value");
            fdStep = Convert.ToDecimal(Lib.gdStrToFloatDef(sValue, (double)fdStep));

            // The allowed values are rebuilt after every load, including a localize-only one.
            fadAllowedValues = madFillAllowedValues(fdMin, fdMax, fdStep);
        }

		/// <summary>
		/// Priradi vsetky polia kopirovaneho parametru
		/// </summary>
		/// <param name="oParam">parameter z ktoreho sa bude kopirovat</param>
		/// <param name="bLocalizeOnly">Pre lokalizaciu</param>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);

			if (oParam is DeviceParamFloatSlider)
			{
                DeviceParamFloatSlider p = (DeviceParamFloatSlider) oParam;

				fdMax = p.fdMax;
				fdMin = p.fdMin;
                fdStep = p.fdStep;
                // The array is copied element by element so later changes in one parameter do not
                // touch the other.
                fadAllowedValues = new decimal[p.fadAllowedValues.Length];
                for (int i = 0; i < p.fadAllowedValues.Length; i++)
                {
                    fadAllowedValues[i] = p.fadAllowedValues[i];
                }            
			}
		}		

		/// <summary> Nastavi hodnotu parametru na default </summary>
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
        /// <returns>GUI control rezprezentujuci parameter</returns>
        public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            Panel pnlMain = new Panel();
            pnlMain.Width = 200;
            pnlMain.Height = 23 + 16;

            TextBox txtValue = new TextBox();
            txtValue.Dock = DockStyle.Top;
            pnlMain.Controls.Add(txtValue);

            HScrollBar hsbValue = new HScrollBar();
            hsbValue.Minimum = 0;
            // Scroll positions are indexes into the allowed values, not the values themselves.
            hsbValue.Maximum = fadAllowedValues.Length - 1;
            hsbValue.SmallChange = 1;
            // LargeChange of 1 keeps the reachable maximum at the last index; a larger value would
            // leave the top values unreachable by the thumb.
            hsbValue.LargeChange = 1; 
            hsbValue.TabStop = true;
            hsbValue.Dock = DockStyle.Bottom;
            pnlMain.Controls.Add(hsbValue);

            txtValue.ReadOnly = fbReadOnly || bForceReadOnly;
            hsbValue.Enabled = !fbReadOnly && !bForceReadOnly;

            if (foValue != null)
            {
                try
                {
                    decimal dKonkretnaHodnota = Convert.ToDecimal(foValue);
                    // A value not exactly among the allowed values leaves the text empty and the
                    // bar at 0.
                    int nIndexHodnoty = Array.IndexOf(fadAllowedValues, dKonkretnaHodnota);
                    if (nIndexHodnoty >= 0)
                    {
                        txtValue.Text = foValue.ToString();
                        hsbValue.Value = nIndexHodnoty;
                    }
                }
                catch
                {
                    // Any conversion failure is reported as an incompatible value for this
                    // parameter.
                    throw new ExceptionParam(String.Format("Float slider param: incompatible param value [{0}], param [{1}]",
                                                           foValue.ToString(), psId));
                }        
            }

            // Only the text change is reported to the caller; a scroll change reaches it through
            // the text it writes.
            txtValue.TextChanged += new System.EventHandler(eChanged);
            hsbValue.ValueChanged += new System.EventHandler(hsbValue_ValueChanged);

            return pnlMain;
        }

        /// <summary>
        /// Vykona kontrolu hodnoty zobrazenej v GUI
        /// </summary>
        /// <param name="oControl">GUI objekt na overenie</param>
        /// <param name="oFocusedControl">vstupny musi byt != null, len pri chybe, parameter oFocusedControl nastavi pre vracanie skoku na GUI objekt</param>
        /// <returns> true, ak je hodnota v rozsahu, inak false</returns>
        public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            TextBox txtValue = moGetTextBox(oControl);

            string sValue = txtValue.Text.Trim();

            // ak je prazdny
            if (sValue == "" && !fbRequired)
                return true;

            decimal dNewValue = 0;

            // test na formatu retazca
            try
            {
                // Parsed with the current culture, unlike the invariant parsing used when loading
                // limits.
                dNewValue = Convert.ToDecimal(sValue);
            }
            catch
            {
                mMsgNotValidField(psName);

                oFocusedControl = txtValue;
                return false;
            }

            // Kontrola, ci sa value v poli hodnot
            if (!(Array.IndexOf(fadAllowedValues, dNewValue) >= 0))
            {
                Messages.MsgWarning(string.Format(fsMsgOutOfRangeValue, psName, fdMin, fdMax, fdStep));

                oFocusedControl = txtValue;
                return false;
            }

            return true;
		}

        /// <summary>
        /// Nastavi hodnotu parametra podla vyplnenej hodnoty v oControl 
        /// </summary>
        /// <param name="oControl">GUI objekt</param>
        public override void gSetValue(Control oControl)
        {
            TextBox txtValue = moGetTextBox(oControl);
            HScrollBar hsbValue = moGetScrollBar(oControl);

            string sValue = txtValue.Text.Trim();

            double dValue = 0;

            // The value is cleared first, so empty or unparsable text leaves it null.
            foValue = null;
            if (sValue == "")
                return;

            try
            {
                // Typed text goes through double before the lookup, so the bar moves only when
                // that double converts back to an allowed entry; the stored value is kept even
                // when it is not allowed.
                dValue = Convert.ToDouble(sValue);
                decimal dCislo = Convert.ToDecimal(dValue);
                int nIndexHodnoty = Array.IndexOf(fadAllowedValues, dCislo);
                if (nIndexHodnoty > -1)
                    hsbValue.Value = nIndexHodnoty;
            }
            catch
            {
                return;
            }

            foValue = dValue;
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
            TextBox oTxt = moGetTextBox(oControl);
            string sValue = oTxt.Text.Trim();
            return sValue == "";
        }

        protected override void mStringToValue(string sValue)
        {
            foValue = Lib.gdStrToFloatDef(sValue, 0);
        }

        protected override string msValueToString(object o)
        {
            return Lib.gsDoubleToStr((double)foValue);
        }

        #endregion

        #region ostatne metody

        /// <summary>
        /// Metoda zabezpecujuca vyplnenie hodnoty textboxu podla vybraneho prvku
        /// </summary>
        /// <param name="sender">Objekt generujuci event</param>
        /// <param name="e">System.EventArgs (System.EventArgs.Empty)</param>
        private void hsbValue_ValueChanged(object sender, System.EventArgs e)
        {
            TextBox txtValue = moGetTextBox((sender as Control).Parent);

            // While the user types, the text is not overwritten; gSetValue moves the bar, and that
            // change would otherwise rewrite the text.
            if (txtValue.Focused)
                return;

            HScrollBar hsbValue = moGetScrollBar((sender as Control).Parent);

            txtValue.Text = fadAllowedValues[hsbValue.Value].ToString();
        }

        /// <summary>
        /// Metoda vracia TextBox control z Panelu
        /// </summary>
        /// <param name="oControl">Panel control obsahujuc textbox</param>
        /// <returns>Vrati TextBox Subcontrol</returns>
        private TextBox moGetTextBox(Control oControl)
        {
            // Returns the last text box among the panel's children, or null when there is none.
            TextBox oTxtBox = null;
            foreach (Control subControl in oControl.Controls)
            {
                if (subControl is TextBox)
                    oTxtBox = subControl as TextBox;

            }
            return oTxtBox;
        }

        /// <summary>
        /// Metoda vracia HScollBar control z Panelu
        /// </summary>
        /// <param name="oControl">Panel control obsahujuc HScrollbar</param>
        /// <returns>Vrati HScrollBar Subcontrol</returns>
        private HScrollBar moGetScrollBar(Control oControl)
        {
            // Returns the last scroll bar among the panel's children, or null when there is none.
            HScrollBar oHScol = null;
            foreach (Control subControl in oControl.Controls)
            {
                if (subControl is HScrollBar)
                    oHScol = subControl as HScrollBar;

            }
            return oHScol;
        }


        #endregion
	}
}
