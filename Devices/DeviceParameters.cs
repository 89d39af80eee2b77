/*
 * Typed device parameters, each derived from DeviceParam, read their settings from a part node of
 * a device-definition XML. They build a WinForms control for editing, validate the control's text,
 * copy it back into foValue, and reset to a default. Loading always calls the base loader first,
 * then reads a type-specific extra child node holding the default and any limits. When
 * bLocalizeOnly is true, the string and password types skip their own limits, the integer and URL
 * types still read theirs, and every gAssign override copies its limits regardless of the flag.
 * The file also holds a key list built on paired ArrayLists, a casing enum, a min/max holder and a
 * static integer-edit checker.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Briritor.Data;
using Briritor;
using Quabemex;

namespace Devices
{
    #region DeviceParamString

    /// <summary>
    /// String device parameter (also Text, Paper)
    /// </summary>
    public class DeviceParamString : DeviceParam
    {
        /// <summary>
        /// Element names looked up inside the extra node, each read through its "value" attribute.
        /// </summary>
        protected const string csMaxLen = "maxlength";
        protected const string csExceptChars = "exceptchars";
        protected const string csCharactersCasing = "characterscasing";
        /// <summary>
        /// Accepted casing strings; the switch in gLoadFromDvcXml matches them exactly, so a value
        /// such as "Upper" falls to the default and gives normal casing.
        /// </summary>
        protected const string csCasingNormal = "normal";
        protected const string csCasingUpper = "upper";
        protected const string csCasingLower = "lower";
        /// <summary>
        /// Name of the extra node used by default; DeviceParamPlainText replaces it through
        /// fsExtraNode.
        /// </summary>
        protected const string csDVCParamExtraString = "extrastring";

        /// <summary>
        /// int.MaxValue stands for no limit and is passed straight to TextBox.MaxLength.
        /// </summary>
        protected int fiMaxLen = int.MaxValue;              //max lenght of string
        /// <summary>
        /// Null means no forbidden characters; otherwise each character is tested against the
        /// control text in gbCheckValue.
        /// </summary>
        protected char[] facExceptChars = null;             //forbidden chars in string
        /// <summary>
        /// Set true only by the DeviceParamPlainText constructor; switches goCreateControl to a
        /// tall multiline box.
        /// </summary>
        protected bool fbMultiline = false;                 //multiline text box
        /// <summary>
        /// Must be set before gLoadFromDvcXml runs, because that method looks the extra node up
        /// under this name.
        /// </summary>
        protected string fsExtraNode = csDVCParamExtraString;
        //characters casing
        protected EnumCharactersCasing feCasing = EnumCharactersCasing.ccNormal;
        /// <summary>
        /// Format argument {0} is the entered text and {1} is the quoted list from msExceptChars;
        /// mLocalize may replace the whole text.
        /// </summary>
        protected static string fsMsgForbiddenChars = "String value [{0}] contains one or more of these forbidden chars [{1}]!";

        /// <summary>
        /// Registers mLocalize with the Localizer so the static warning text can be swapped for
        /// translated text.
        /// </summary>
        static DeviceParamString()
        {
            Localizer.gRegister(mLocalize, LocalizePriority.lpIndependent);
        }

        static void mLocalize()
        {
            // Text 201 of group 1000 is requested, with the current message passed as the third
            // argument.
            fsMsgForbiddenChars = Localizer.gsText(1000, 201, fsMsgForbiddenChars);
        }

        public DeviceParamString() { }

        public int piMaxLen
        {
            get { return fiMaxLen; }
            set { fiMaxLen = value; }
        }

        /// <summary>
        /// Returns the field's array reference itself, so gAssign makes two parameters share one
        /// array.
        /// </summary>
        public char[] pacExceptChars
        {
            get { return facExceptChars; }
        }

        public EnumCharactersCasing peCasing
        {
            get { return feCasing; }
        }

        //load from xml
        override public void gValueFromXml(XmlNode oNode, bool bLoadingDefault)
        {
            // The same attribute string becomes both the value and, when loading the default,
            // foDefault, which gClear later restores.
            String sValue = Lib.gsXmlAttr(oNode, "value");
            foValue = sValue;
            if (bLoadingDefault) foDefault = sValue;
        }

        //load param from dvc file
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // The base loader runs first; the maximum length is then reset unless only localizing,
            // so a reload without a maxlength element does not keep an earlier limit.
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            if (!bLocalizeOnly) fiMaxLen = int.MaxValue;

            // nastaveni minimalni a maximalni delky je v extra nodu ostatni veci beze zmeny
            XmlNode oExtraNode = oPartNode[fsExtraNode];
            // With no extra node the method stops here: the maximum length stays unlimited, while
            // forbidden characters and casing keep whatever they held before.
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);
            // A localize-only load stops after the default, so limits read by the first full load
            // stay in place.
            if (bLocalizeOnly) return;

            string s;

            //maximum len of string
            s = Lib.gsXmlNodeAttr(oExtraNode, csMaxLen, "value");
            // Current fiMaxLen (int.MaxValue after the reset) is passed as the fallback for a
            // missing or unusable attribute.
            fiMaxLen = Lib.giStrToIntDef(s, fiMaxLen);
            //forbidden chars
            s = Lib.gsXmlNodeAttr(oExtraNode, csExceptChars, "value");
            // When the element is absent the earlier array is kept; a value "<>" gives the array
            // ['<', '>'].
            if (s != null)
                facExceptChars = s.ToCharArray(0, s.Length);

            s = Lib.gsXmlNodeAttr(oExtraNode, csCharactersCasing, "value");
            // A null or unknown string matches no case and takes the default, so casing becomes
            // normal; for example "upper" gives ccUpper, "UPPER" gives ccNormal.
            switch (s)
            {
                case csCasingLower:
                    feCasing = EnumCharactersCasing.ccLower;
                    break;
                case csCasingUpper:
                    feCasing = EnumCharactersCasing.ccUpper;
                    break;
                case csCasingNormal:
                    feCasing = EnumCharactersCasing.ccNormal;
                    break;
                default:
                    feCasing = EnumCharactersCasing.ccNormal;
                    break;
            }
        }

        //List of forbidden chars to string
        private string msExceptChars()
        {
            // Builds "'<', '>', " for ['<', '>'] and cuts the trailing comma and space to get
            // "'<', '>'"; an empty array leaves sList null and returns null.
            if (facExceptChars == null) return null;
            string sList = null;
            foreach (char c in facExceptChars)
                sList += string.Format("'{0}', ", c);
            if (sList == null) return null;
            return sList.Substring(0, sList.Length - 2);
        }

        //return false if string is not string type or if value in string is empty
        override public bool gbCheckValue(object oValue)
        {
            //can be empty string...
            return oValue.Equals(foValue);
        }

        //check obligatority and max lenght of text box
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            // The control must be the TextBox built by goCreateControl; surrounding whitespace is
            // ignored for every check below.
            string sText = (oControl as TextBox).Text.Trim();
            // Empty text of an optional parameter is accepted at once; empty text of a required
            // one goes on to the character test, which it passes as it holds no characters.
            if (sText == "" && !fbRequired) return true;

            //obsahuje text control zakazane znaky?
            if (facExceptChars != null)
            {
                // The first forbidden character found raises one warning with the whole text and
                // full list, e.g. text "a<b" with ['<', '>'] names "a<b" and "'<', '>'", then
                // returns false.
                foreach (char c in facExceptChars)
                    if (sText.IndexOf(c) > -1)
                    {
                        Messages.MsgWarning(string.Format(fsMsgForbiddenChars, sText, msExceptChars()));
                        return false;
                    }
            }
            return true;
        }

        //assign DeviceParamString from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            // Base state is copied first; string limits, forbidden characters and casing follow
            // only when the source is also a DeviceParamString, and they are copied even when
            // bLocalizeOnly is true.
            base.gAssign(oParam, bLocalizeOnly);

            if (oParam is DeviceParamString)
            {
                DeviceParamString oPS = (DeviceParamString)oParam;
                fiMaxLen = oPS.piMaxLen;
                facExceptChars = oPS.pacExceptChars;
                feCasing = oPS.peCasing;
            }
        }

        //vymaze obsah textoveho pole
        override public void gClear()
        {
           // Restores the default loaded by gValueFromXml, which may be null.
           foValue = foDefault;
        }

        //return true if text box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            // Whitespace-only text counts as empty.
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            // The box is built from the current settings; later changes to the parameter do not
            // reach a box already created.
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            oTB.MaxLength = fiMaxLen;
            // Multiline mode enlarges the box to 80 pixels, lets Enter insert new lines and shows
            // both scroll bars.
            if (fbMultiline)
            {
                oTB.Multiline = true;
                oTB.Height = 80;
                oTB.AcceptsReturn = true;
                oTB.ScrollBars = ScrollBars.Both;
            }

            //set character casing
            switch (feCasing)
            {
                // Maps the parameter's casing to the WinForms setting so typed letters are
                // converted as entered; any other enum value falls back to normal.
                case EnumCharactersCasing.ccLower:
                    oTB.CharacterCasing = CharacterCasing.Lower;
                    break;
                case EnumCharactersCasing.ccUpper:
                    oTB.CharacterCasing = CharacterCasing.Upper;
                    break;
                case EnumCharactersCasing.ccNormal:
                    oTB.CharacterCasing = CharacterCasing.Normal;
                    break;
                default:
                    oTB.CharacterCasing = CharacterCasing.Normal;
                    break;
            }
            // A null value leaves the box empty; otherwise its string form is shown.
            if (foValue != null)
                oTB.Text = foValue.ToString();
            // The change handler is attached after Text is filled, so the initial fill does not
            // raise eChanged.
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }
    }
    #endregion

    #region DeviceParamLabel

    //label param
    public class DeviceParamLabel : DeviceParam
    {
        public DeviceParamLabel() { }

        /// <summary>
        /// The label control shows the parameter's name itself, so no separate caption label is
        /// needed.
        /// </summary>
        override public bool gbNeedLabel()
        {
           return false;
        }

        /// <summary>
        /// Every check passes, gSetValue and gClear do nothing, and the control never counts as
        /// empty, so a label takes part in a form without holding a value.
        /// </summary>
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            Label oL = new Label();

            oL.Width = 200;
            oL.Height = 23;
            oL.Text = psName;
            return oL;
        }

        override public bool gbCheckValue(object oValue)
        {
           return true;
        }
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
           return true;
        }

        override public void gSetValue(Control oControl)
        {
        }
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
           return false;
        }

        override public void gClear()
        {
        }
    }
    #endregion

    #region DeviceParamPlainText

    //plain text device parameter
    public class DeviceParamPlainText : DeviceParamString
    {
        protected const string csDVCParamExtraPlainText = "extraplaintext";

        /// <summary>
        /// Setting the extra node name here, before any loading, makes gLoadFromDvcXml read
        /// "extraplaintext"; the multiline flag gives the tall box, and all else is inherited from
        /// the string parameter.
        /// </summary>
        public DeviceParamPlainText()
        {
            fbMultiline = true;
            fsExtraNode = csDVCParamExtraPlainText;
        }
    }
    #endregion

    #region DeviceParamTime

    //time device parameter(HH:MM)
    public class DeviceParamTime : DeviceParam
    {
        protected const string csDVCParamExtraTime = "extratime";
        /// <summary>
        /// Separator splitting hours from minutes in parsing and in gSetValue.
        /// </summary>
        private const String csHoursMinutesSeparator = ":";

        public DeviceParamTime() { }

        /// <summary>
        /// Time has no limits of its own; only the default is read from the extra node.
        /// </summary>
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            // nastaveni hodnot min a max jsou v extra nodu ostatni veci beze zmeny
            XmlNode oExtraNode = oPartNode[csDVCParamExtraTime];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);
        }

        //assign DeviceParamTime from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);
        }

        //vymaze obsah textboxu na default value
        override public void gClear()
        {
            // An empty default string gives "00:00"; any other default is restored as it is.
            foValue = (foDefault.ToString() != "") ? foDefault : "00:00";
        }

        //return true if text box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            // No maximum length or format is set on the box; format is checked only in
            // gbCheckValue.
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            if (foValue != null)
                oTB.Text = foValue.ToString();
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }

        // Rozebere String HH:MM na dve celociselne hodnoty 0-23,0-59
        // vraci true pokud je string ve spravnem formatu a rozepsane hodnoty ve spravnem rozmezi
        protected bool mbGetParts(string sValue, ref int iHours, ref int iMins)
        {
            // Splits at the first colon: "7:05" gives hours "7" and minutes "05", i.e. 7 and 5,
            // which is valid; "12:30:00" leaves "30:00" as minutes, which fails to convert.
            int iPos = sValue.IndexOf(csHoursMinutesSeparator);
            if (iPos < 0) return false;
            string sHours = sValue.Substring(0, iPos);
            string sMins = sValue.Substring(iPos + 1, sValue.Length - iPos - 1);
            try
            {
                // Non-numeric parts, or an empty part as in ":30", make Convert throw and the
                // catch returns false.
                iHours = Convert.ToInt32(sHours);
                iMins = Convert.ToInt32(sMins);
            }
            catch
            {
                return false;
            }
            // Hours must lie in 0..23 and minutes in 0..59, so "24:00" and "10:60" both return
            // false.
            if (iHours < 0 || iHours > 23) return false;
            if (iMins < 0 || iMins > 59) return false;
            return true;
        }

        //rozebere string do hours, min jsou-li platne
        public bool gbGetParts(ref int iHours, ref int iMins)
        {
            // foValue must hold a string, since it is cast directly before parsing.
            string sValue = (string)foValue;
            return mbGetParts(sValue, ref iHours, ref iMins);
        }

        //check obligatority
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            // Parsed numbers are discarded; only whether the text parses and lies in range decides
            // the result, with the standard not-valid message naming the field on failure.
            string sText = (oControl as TextBox).Text.Trim();
            if (sText == "" && !fbRequired) return true;
            //zkontroluj validni hodnotu a format
            int iHours = 0;
            int iMins = 0;
            bool bRes = mbGetParts(sText, ref iHours, ref iMins);
            if (!bRes) mMsgNotValidField(psName);
            return bRes;
        }

        //set DeviceParamTime value from given control
        override public void gSetValue(Control oControl)
        {
            // Empty optional text and text without a colon both leave foValue unchanged.
            string s = (oControl as TextBox).Text.Trim();
            if (s == "" && !fbRequired) return;
            int iSep = s.IndexOf(csHoursMinutesSeparator);
            if (iSep < 0) return;
            string sHours = s.Substring(0, iSep);
            string sMins = s.Substring(iSep + 1, s.Length - iSep - 1);
            // Rejoining the parts around the first colon yields the trimmed text unchanged; no
            // range check happens here, so "25:99" would be stored as it is.
            foValue = sHours + csHoursMinutesSeparator + sMins;
        }
    }
    #endregion
    /// <summary>
    /// Email device parameter
    /// </summary>
    public class DeviceParamEmail : DeviceParam
    {
        //email extra node...must contain only one element default value
        public const string csDVCParamExtraEmail = "extraemail";

        public DeviceParamEmail() { }

        /// <summary>
        /// The email extra node supplies only a default value.
        /// </summary>
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            XmlNode oExtraNode = oPartNode[csDVCParamExtraEmail];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);
        }

        //assign DeviceParamEmail from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);
        }

        //return true if text box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        public override void gClear()
        {
            foValue = foDefault;
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            if (foValue != null)
                oTB.Text = foValue.ToString();
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }

        //check email format and non empty value
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            // Accepts text with exactly one '@' that is not the first character: "a@b" passes,
            // "a@b@c" fails the first test, "@b" and "ab" fail the second (index 0 and -1), and
            // "a@" passes.
            string sText = (oControl as TextBox).Text.Trim();
            if (sText == "" && !fbRequired) return true;
            //validni email ma pouze jeden zavinac.. jen to otestujeme
            if (sText.IndexOf("@") != sText.LastIndexOf("@"))
            {
                mMsgNotValidField(psName);
                return false;
            }
            if (sText.IndexOf("@") < 1)
            {
                mMsgNotValidField(psName);
                return false;
            }
            return true;
        }

        //set DeviceParamEmail value from given control
        override public void gSetValue(Control oControl)
        {
            // The trimmed text is stored even when empty, unlike the time parameter.
            string s = (oControl as TextBox).Text.Trim();
            foValue = s;
        }
    }
    #region DeviceParamBool

    //bool param
    public class DeviceParamBool : DeviceParam
    {
        /// <summary>
        /// Name of the extra node holding the boolean default.
        /// </summary>
        protected const string csDVCParamExtraBool = "extraboolean";

        public DeviceParamBool() { }

        /// <summary>
        /// foValue must hold a bool here, as it is cast without a check.
        /// </summary>
        public bool pbValue
        {
            get { return (bool)foValue; }
        }

        //load param from dvc file
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            //nastaveni hodnoty je v extra nodu ostatni veci beze zmeny
            XmlNode oExtraNode = oPartNode[csDVCParamExtraBool];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);
        }

        //return false if bool is not boolean type
        override public bool gbCheckValue(object oValue)
        {
            // Compares oValue with the stored bool: a bool directly, a string as true only when it
            // is "1" (so "true" counts as false), an int as true only when it is 1; other types
            // and a null stored value give false.
            if (foValue == null) return false;
            if (oValue is bool)
                return (bool)oValue == (bool)foValue;
            if (oValue is string)
            {
                bool b = ((string)oValue == "1");
                return b == (bool)foValue;
            }
            if (oValue is int)
                return ((int)oValue == 1) == (bool)foValue;
            return false;
        }

        //assign DeviceParamBool from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);
        }

        //set value to default value
        override public void gClear()
        {
            // A null default leaves the current value untouched.
            if (foDefault != null) foValue = (bool)foDefault;
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            // The checkbox carries psName as its own caption, which is why gbNeedLabel returns
            // false.
            CheckBox oCB = new CheckBox();

            oCB.Width = 200;
            oCB.Height = 46;
            // A checkbox has no read-only mode, so read-only parameters disable it instead.
            oCB.Enabled = !fbReadOnly && !bForceReadOnly;
            oCB.Checked = false;
            oCB.Text = psName;
            oCB.FlatStyle = FlatStyle.Flat;
            // A null or false value leaves the box unchecked.
            if (foValue != null && ((bool)foValue == true))
                oCB.Checked = true;
            // The handler is attached after Checked is set, so the initial state does not raise
            // eChanged.
            oCB.CheckedChanged += new System.EventHandler(eChanged);
            return oCB;
        }

        //check bool
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            return true;
        }

        //check bool goes without label !
        override public bool gbNeedLabel()
        {
           return false;
        }

        //set DeviceParamBool value from given control
        override public void gSetValue(Control oControl)
        {
            // The control must be the CheckBox from goCreateControl; its Checked state is stored
            // as a bool.
            foValue = (oControl as CheckBox).Checked;
        }

        //check box is never empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            return false;
        }

        /// <summary>
        /// Overrides the base string conversion so stored text is turned into a bool through
        /// Lib.gbStringToBool, and back through Lib.gsBoolToString.
        /// </summary>
        protected override void mStringToValue(string sValue)
        {
            foValue = Lib.gbStringToBool(sValue);
        }

        protected override string msValueToString(object oValue)
        {
            // The value passed in must be a bool, as it is cast directly.
            return Lib.gsBoolToString((bool)oValue);
        }
    }
    #endregion

    #region DeviceParamInt

    //int param
    public class DeviceParamInt : DeviceParam
    {
        protected const string csMin = "min";
        protected const string csMax = "max";
        protected const string csDVCParamExtraInt = "extrainteger";

        /// <summary>
        /// Inclusive limits, reset to the whole int range on each full load before any min or max
        /// is read.
        /// </summary>
        protected int fiMin;         //minimum of int
        protected int fiMax;         //maximum of int

        /// <summary>
        /// {0} is the field name, {1} the minimum and {2} the maximum; text 188 of group 1000 is
        /// also what CParamTools uses.
        /// </summary>
        protected static string fsMsgOutOfRangeValue = "Value in field [{0}] is out of parameter range [{1}-{2}]!";

        static DeviceParamInt()
        {
            Localizer.gRegister(mLocalize, LocalizePriority.lpIndependent);
        }

        static void mLocalize()
        {
            fsMsgOutOfRangeValue = Localizer.gsText(1000, 188, fsMsgOutOfRangeValue);
        }

        public DeviceParamInt() { }

        public int piMin
        {
            get { return fiMin; }
            set { fiMin = value; }
        }

        public int piMax
        {
            get { return fiMax; }
            set { fiMax = value; }
        }

        //load param from dvc file
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // Limits are reset before the base load so a reload without min or max does not keep
            // an older range; a localize-only load keeps them.
            if (!bLocalizeOnly)
            {
                fiMax = int.MaxValue;
                fiMin = int.MinValue;
            }
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

            // nastaveni hodnot min a max jsou v extra nodu ostatni veci beze zmeny
            XmlNode oExtraNode = oPartNode[csDVCParamExtraInt];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);

            // Min and max are read even on a localize-only load, with the current limits as
            // fallback; min "1" and max "10" give the range 1..10.
            String sVal = null;
            sVal = Lib.gsXmlNodeAttr(oExtraNode, csMin, "value");
            fiMin = Lib.giStrToIntDef(sVal, fiMin);
            sVal = Lib.gsXmlNodeAttr(oExtraNode, csMax, "value");
            fiMax = Lib.giStrToIntDef(sVal, fiMax);
        }

        //assign DeviceParamInt from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            // Limits are copied only from another DeviceParamInt, and regardless of bLocalizeOnly.
            base.gAssign(oParam, bLocalizeOnly);

            if (oParam is DeviceParamInt)
            {
                DeviceParamInt oPI = (DeviceParamInt)oParam;
                fiMax = oPI.piMax;
                fiMin = oPI.piMin;
            }
        }

        //vymaze obsah textboxu na default value
        override public void gClear()
        {
            foValue = foDefault;
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            if (foValue != null)
                oTB.Text = foValue.ToString();
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }

        //override of compare method
        override public int giCompare(DeviceParam oParam)
        {
            // Returns 1 when the other parameter's int is larger, -1 when smaller, 0 when equal,
            // e.g. this 5 and other 7 give 1; a non-int other value throws ExceptionParam, and
            // this value must be an int too.
            Object oValue = oParam.poValue;
            if (!(oValue is int))
                throw new ExceptionParam(String.Format("Int param: attempt of compare unsupported param type [{0}], param [{1}]", oValue.GetType().ToString(), oParam.psId));
            int iOParam = (int)oValue;
            if (iOParam == (int)(poValue)) return 0;
            if (iOParam > (int)(poValue)) return 1;
            return -1;
        }

        //check min and max value  of control
        override public bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            if (sText == "" && !fbRequired) return true;
            //zkontroluj validni int
            int iValue;
            try
            {
                // Unparsable text shows the not-valid message and tries to focus the box; the
                // range failure below shows its warning without moving focus.
                iValue = Convert.ToInt32(sText);
            }
            catch
            {
                mMsgNotValidField(psName);
                if (oControl.CanFocus) oControl.Focus();
                return false;
            }
            //zkontroluj rozmezi min - max
            if (iValue < fiMin || iValue > fiMax)
            {
                // With min 1 and max 10, text "11" gives the out-of-range warning naming the
                // field, 1 and 10, and returns false.
                Messages.MsgWarning(string.Format(fsMsgOutOfRangeValue, psName, fiMin, fiMax));
                return false;
            }
            return true;
        }

        //set DeviceParamInt value from given control
        override public void gSetValue(Control oControl)
        {
            // foValue is cleared first, so empty or unparsable text leaves null instead of the
            // previous number; "42" stores the int 42.
            string s = (oControl as TextBox).Text.Trim();
            int i = 0;
            foValue = null;
            if (s == "") return;
            try
            {
                i = Convert.ToInt32(s);
            }
            catch
            {
                return;
            }
            foValue = i;
        }

        //return true if text box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        protected override void mStringToValue(string sValue)
        {
            // Unparsable text becomes 0 through the fallback argument.
            foValue = Lib.giStrToIntDef(sValue, 0);
        }
    }
    #endregion

    #region DeviceParamURL

    //URL device parameter
    public class DeviceParamURL : DeviceParam
    {
        /// <summary>
        /// Read with Lib.gsXmlAttr from the extra node itself, whereas the string parameter passes
        /// a child element name and "value" to gsXmlNodeAttr.
        /// </summary>
        protected const string csMaxLen = "maxlen";
        protected const string csDVCParamExtraString = "extraurl";

        protected int fiMaxLen = int.MaxValue;              //max lenght of string

        public DeviceParamURL() { }

        public int piMaxLen
        {
            get { return fiMaxLen; }
            set { fiMaxLen = value; }
        }

        //load param from dvc file
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // No early return on bLocalizeOnly here, so the maximum length is re-read on
            // localize-only loads as well; after a full load without the attribute it stays
            // unlimited.
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            if (!bLocalizeOnly) fiMaxLen = int.MaxValue;

            // nastaveni maximalni delky je v extra nodu ostatni veci beze zmeny
            XmlNode oExtraNode = oPartNode[csDVCParamExtraString];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);

            String sVal = Lib.gsXmlAttr(oExtraNode, csMaxLen);
            fiMaxLen = Lib.giStrToIntDef(sVal, fiMaxLen);
        }

        //assign DeviceParamURL from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);

            // Maximum length is copied only from another URL parameter.
            if (oParam is DeviceParamURL)
            {
                DeviceParamURL oPS = (DeviceParamURL)oParam;
                fiMaxLen = oPS.piMaxLen;
            }
        }

        //return true if text box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        //vymaze obsah textoveho pole
        override public void gClear()
        {
           foValue = foDefault;
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            // The URL box enforces only the maximum length; no format is checked.
            oTB.MaxLength = fiMaxLen;
            if (foValue != null)
                oTB.Text = foValue.ToString();
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }
    }
    #endregion

    #region DeviceParamPassword

    //Password device parameter
    public class DeviceParamPassword : DeviceParam
    {
        protected const string csMaxLen = "maxlen";
        protected const string csMaskChar = "maskchar";
        protected const string csValue = "value";
        protected const string csDVCParamExtraPassword = "extrapassword";

        protected int fiMaxLen = int.MaxValue;              //max lenght of string
        /// <summary>
        /// Default mask character '*' unless the "maskchar" element supplies another.
        /// </summary>
        private char fsMaskChar = '*';                      //password masking char

        public DeviceParamPassword() { }

        public int piMaxLen
        {
            get { return fiMaxLen; }
            set { fiMaxLen = value; }
        }

        public char psMaskChar
        {
            get { return fsMaskChar; }
            set { fsMaskChar = value; }
        }

        //load param from dvc file
        override public void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
            // A localize-only load returns right after the base load, keeping length, mask and
            // default untouched.
            base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
            if (bLocalizeOnly) return;

            fiMaxLen = int.MaxValue;
            // maximalni pocet znaku a maskovaci znak jsou v extra nodu
            XmlNode oExtraNode = oPartNode[csDVCParamExtraPassword];
            if (oExtraNode == null) return;
            mLoadDefault(oExtraNode, bLocalizeOnly);

            string sVal = Lib.gsXmlAttr(oExtraNode, csMaxLen);
            fiMaxLen = Lib.giStrToIntDef(sVal, fiMaxLen);
            // The mask comes from the first character of the "value" attribute of the "maskchar"
            // child, e.g. "#x" gives '#'; the attribute value must be non-empty since index 0 is
            // read.
            XmlNode oMaskNode = oExtraNode[csMaskChar];
            if (oMaskNode == null) return;
            XmlAttribute oAttr = oMaskNode.Attributes[csValue];
            if (oAttr == null) return;

            fsMaskChar = oAttr.Value[0];
        }

        //assign DeviceParamPassword from given similar one
        override public void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
            base.gAssign(oParam, bLocalizeOnly);

            // Length and mask are copied only from another password parameter.
            if (oParam is DeviceParamPassword)
            {
                DeviceParamPassword oPS = (DeviceParamPassword)oParam;
                fiMaxLen = oPS.piMaxLen;
                fsMaskChar = oPS.psMaskChar;
            }
        }

        //vymaze obsah textoveho pole
        override public void gClear()
        {
           // Clearing empties the password rather than restoring a default.
           foValue = "";
        }

        //return true if password box is empty
        override public bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            string sText = (oControl as TextBox).Text.Trim();
            return sText == "";
        }

        //put value from variable to control
        override public Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
        {
            TextBox oTB = new TextBox();

            oTB.Width = 200;
            oTB.Height = 23;
            oTB.ReadOnly = fbReadOnly || bForceReadOnly;
            oTB.MaxLength = fiMaxLen;
            // Typed characters display as the mask character while Text keeps the real value.
            oTB.PasswordChar = fsMaskChar;
            if (foValue != null)
                oTB.Text = foValue.ToString();
            oTB.TextChanged += new System.EventHandler(eChanged);
            return oTB;
        }
    }
    #endregion

    #region CKeyList

    /*******************************************************************
       lib CKeyList
    ********************************************************************/


    public class CKeyList
    {
        /// <summary>
        /// Paired lists: the key at index i belongs to the value at index i, and every method
        /// changes both lists together to keep that pairing.
        /// </summary>
        private ArrayList foKeys;
        private ArrayList foValues;

        public CKeyList()
        {
            foKeys = new ArrayList();
            foValues = new ArrayList();
        }

        /// <summary>
        /// Getting a missing key returns null, the same as a stored null; setting adds a new pair
        /// for an unknown key or replaces the value of an existing one.
        /// </summary>
        public object this[string sKey]
        {
            get
            {
                int iPos = foKeys.IndexOf(sKey);
                if (iPos < 0) return null;
                return foValues[iPos];
            }
            set
            {
                int iPos = foKeys.IndexOf(sKey);
                if (iPos == -1) Add(sKey, value);
                else foValues[iPos] = value;
            }
        }

        /// <summary>
        /// Returns the internal list itself, in insertion order, not a copy.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                return foKeys;
            }
        }
        public ICollection Values
        {
            get
            {
                return foValues;
            }
        }

        /// <summary>
        /// A duplicate key throws; the returned index is where both lists placed the new pair, and
        /// differing indexes throw to protect the pairing.
        /// </summary>
        public int Add(string sKey, object value)
        {
            if (foKeys.Contains(sKey))
                throw new System.Exception(string.Format("Key [{0}] already exists in list!", sKey));
            int iResKey, iResVal;
            iResKey = foKeys.Add(sKey);
            iResVal = foValues.Add(value);
            if (iResKey != iResVal)
                throw new System.Exception("Error during add to CKeyList");
            return iResKey;
        }

        public bool Contains(string sKey)
        {
            return foKeys.Contains(sKey);
        }

        /// <summary>
        /// The key must exist: a missing key gives index -1 and RemoveAt throws.
        /// </summary>
        public void Remove(string sKey)
        {
            int iPos = foKeys.IndexOf(sKey);
            foKeys.RemoveAt(iPos);
            foValues.RemoveAt(iPos);
        }

        public void Clear()
        {
            foKeys.Clear();
            foValues.Clear();
        }
    }
    #endregion

    /// <summary>
    /// Casing choices read from the "characterscasing" element and mapped to WinForms
    /// CharacterCasing when a text box is built.
    /// </summary>
    public enum EnumCharactersCasing
    {
        //normal characters casing
        ccNormal = 0,
        //all lower case
        ccLower = 1,
        //all upper case
        ccUpper = 2,
    }


    /// <summary>
    /// Plain pair of limits; the constructor takes the minimum first and the maximum second.
    /// </summary>
    public class CDeviceParamLimit
    {

        public int piMax;
        public int piMin;

        public CDeviceParamLimit(int iMin, int iMax)
        {
            piMax = iMax;
            piMin = iMin;
        }
    }

    //Devices parameters common static tools

    public class CParamTools
    {
        public CParamTools() { }

        /// <summary>
        /// Returns false for text Convert.ToInt32 cannot read or a number outside the inclusive
        /// range iMin..iMax, showing a message and trying to focus the edit; with 0..59, "60" fails
        /// and "59" passes.
        /// </summary>
        static public bool gbCheckEdit(TextBox oEdit, string sCaption, int iMin, int iMax)
        {
            int iRes;
            try
            {
                iRes = Convert.ToInt32(oEdit.Text);
            }
            catch
            {
                // Messages go through CApplication.poApp.geMessageBox here, unlike the parameter
                // classes, which use Messages and mMsgNotValidField.
                CApplication.poApp.geMessageBox(EnumMessageBox.mgbNotValidField, sCaption);
                if (oEdit.CanFocus) oEdit.Focus();
                return false;
            }
            if (iRes < iMin || iRes > iMax)
            {
                // Text 188 of group 1000 is formatted with caption, minimum and maximum, the same
                // text DeviceParamInt uses for its range warning.
                string sMsg = Localizer.gsText(1000, 188);
                CApplication.poApp.geMessageBox(EnumMessageBox.mgbWarning, string.Format(sMsg, sCaption, iMin, iMax));
                if (oEdit.CanFocus) oEdit.Focus();
                return false;
            }
            return true;
        }
    }

}
