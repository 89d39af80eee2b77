using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Devices
{
	/// <summary>
	/// Funkciu predstavuje parameter zobrazeny ako ComboBox a spravny navrat funkcie zo suboru.	
	/// </summary>
    public class DeviceParamFncSelector : DeviceParam
    {
	    private const string csTypeIn        = "in";
		private const string csTypeOut       = "out";
		private const string csTypeLocal     = "local";
		private const string csGeneratorSource = "source";
		private const string csGeneratorDest   = "destination";

		private const string csDVCParamSelector = "extrafncselector"; 
		private const string csXmlValueFnc = "fnc";
		private const string csXmlType = "type";
		private const string csXmlGenerator = "generator";
		private const string csXmlExclude = "exclude";
		private const string csXmlFunction = "function";
		private const string csXmlFunctionId = "id";

        private ArrayList   foExcludeList;	// exclude zoznam obsahuje stringy, nie deviceFunction
		private string		fsGenerator;
		private string		fsType;
		private string		fsMsgUnknownType = "Unknown type [{0}].";

        /// <summary> Konstruktor </summary>
        public DeviceParamFncSelector(){}

		/// <summary>
		/// Vrati GUI objekt typu ComboBox, do ktoreho vykresli vsetky mozne funkcie
		/// </summary>
		/// <returns>ComboBox control</returns>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			ComboBox oCombo = new ComboBox();

			DeviceFunctionList oFunctions = null;
			
			// For a part, its own in, out or local functions are offered; an unknown type leaves
			// the list empty.
			if (foOwner is DevicePart)
			{
				DevicePart oPart = (DevicePart) foOwner;
				switch (fsType)
				{ 
					case csTypeIn  :
						oFunctions = oPart.poInFunctions;
						break;

					case csTypeOut :
						oFunctions = oPart.poOutFunctions;
						break;

					case csTypeLocal :
						oFunctions = oPart.poLocalFunctions;
						break;
				}
			}

			if (foOwner is DeviceLink)
			{
				DeviceLink oLink = (DeviceLink) foOwner;
				DevicePart oPart = null;
				// For a link, only "destination" selects the target part; any other generator,
				// including none, uses the source part.
				if (fsGenerator == csGeneratorDest)
					oPart = oLink.poDstPart;
				else
					oPart = oLink.poSrcPart;
				
				switch (fsType)
				{ 
					case csTypeIn  :
						oFunctions = oPart.poInFunctions;
						break;

					case csTypeOut :
						oFunctions = oPart.poOutFunctions;
						break;

					case csTypeLocal :
						oFunctions = oPart.poLocalFunctions;
						break;
				}
			}

			oCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			// The load must have run, as the exclude list is created there; otherwise the loop
			// below throws on null.
			oCombo.SelectedIndexChanged += new EventHandler(eChanged.Invoke);

			oCombo.Width = 200;
			oCombo.Height = 40;

			if (oFunctions != null)
			{
				foreach (DeviceFunction oFnc in oFunctions)
					if (foExcludeList.Contains(oFnc.psId))
						continue;
					else
					{
						int i = oCombo.Items.Add(oFnc);
						// Selection matches the stored function id exactly.
						if (oFnc.psId == (string) foValue)
							oCombo.SelectedIndex = i;
					}
			}
			return oCombo;
		}

        /// <summary>
        /// Pre tento parameter nema zmysel vykonavat kontrolu hodnoty
        /// </summary>
        public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            return true;
        }

		/// <summary>
		/// Nastavi parameter na hodnotu vybranej funkcie
		/// </summary>
		/// <param name="oControl"></param>
		public override void gSetValue(Control oControl)
		{
			ComboBox oCombo = (ComboBox) oControl;
			foValue = null;
			if (oCombo.SelectedIndex == -1)
				return;

			DeviceFunction oFnc = (DeviceFunction) oCombo.Items[oCombo.SelectedIndex];
			if (oFnc == null)
				return;
			foValue = oFnc.psId;
		}

		/// <summary>
		/// Metoda spracováva XML informáciu pre parameter
		/// </summary>
		/// <param name="oPartNode">XML informacia o parametroch</param>
        /// <param name="bLocalizeOnly">Pre lokalizaciu</param>
        public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
        {
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
			
			XmlNode oExtraNode = oPartNode[csDVCParamSelector];
			if (oExtraNode == null)
				return;

			// A localize pass changes nothing here: type, generator and excludes are not text.
			if (bLocalizeOnly)
                return;

	        fsType = Lib.gsXmlNodeAttr(oExtraNode, csXmlType, "value");
    		fsGenerator = Lib.gsXmlNodeAttr(oExtraNode, csXmlGenerator, "value");
		
			// Only in, out and local are accepted; a missing type also throws.
			switch (fsType)
			{ 
				case csTypeIn  :
				case csTypeLocal :
				case csTypeOut :
					break;
				
				default :
					throw new ExceptionParam(string.Format(fsMsgUnknownType, fsType));
			}

			switch (fsGenerator)
			{ 
				case csGeneratorDest:
				case csGeneratorSource:
					break;
				
				default :
					break;
			}

			// nacitanie exclude zoznamu
            foExcludeList = new ArrayList();
			// The list is rebuilt on each full load; entries without an id are skipped.
			XmlNode oExcludeNode = oExtraNode[csXmlExclude];
			if (oExcludeNode != null)
			{
				foreach(XmlNode oFunctionNode in oExcludeNode.ChildNodes)
				{
					if (oFunctionNode.Name != csXmlFunction)
						continue;

					string sId = Lib.gsXmlAttr(oFunctionNode, csXmlFunctionId);

					if (sId == null)
						continue;

					foExcludeList.Add(sId);
				}
			}

			// Default is read after the settings it may depend on.
			mLoadDefault(oExtraNode, bLocalizeOnly);
        }

        /// <summary>
        /// Priradi vsetky polia kopirovaneho parametru
        /// </summary>
        /// <param name="oParam">parameter z ktoreho sa bude kopirovat</param>
		/// <param name="bLocalizeOnly">Pre lokalizaciu</param>
        public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
        {
			base.gAssign(oParam, bLocalizeOnly);

			if (oParam is DeviceParamFncSelector)
			{
                DeviceParamFncSelector p = (DeviceParamFncSelector) oParam;

				foValue = (string) p.poValue;
				fsGenerator = p.fsGenerator;
				fsType = p.fsType;
				// The exclude list is shared with the source, not copied.
				foExcludeList = p.foExcludeList;
			}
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
            return ((oControl as ComboBox).SelectedIndex == -1);
        }

        /// <summary>
        /// Sprava zalohovanie hodnoty
        /// </summary>		
        /// <param name="bRoot"></param>
        public override void gBackup(bool bRoot)
		{
			// Values are kept as strings so restore returns the function id unchanged.
			if (bRoot)
				foBackupRoot = (string) poValue;
			else
				foBackup = (string) poValue;
		}

        /// <summary> Sprava obnovenie hodnoty </summary>
        /// <param name="bRoot"></param>
		public override void gRestore(bool bRoot)
		{
			if (bRoot)
				foValue = (string) foBackupRoot;
			else
				foValue = (string) foBackup;
		}

        /// <summary>
        /// Metoda nastavi hodnotu parametru podla XML
        /// </summary>
        /// <param name="oXmlNode">XML informacia o parametroch</param>
        /// <param name="bLoadingDefault">Ak je true, tak uz bol load uskutocneny</param>
        public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
        {
            // A saved value is read from the fnc attribute; a default comes from the value
            // attribute and is left unchanged when no node is given.
            if (!bLoadingDefault)
				foValue = Lib.gsXmlAttr(oXmlNode, csXmlValueFnc);
			else
			{
				if (oXmlNode == null)
					return;
            	foValue = Lib.gsXmlAttr(oXmlNode, "value");
			}
        }

		/// <summary>
		/// Metoda vklada hodnotu parametru do XML
		/// </summary>
		/// <param name="oNode">XML informacia o parametroch</param>
		public override void gValueToXml(XmlNode oNode)
		{
			Lib.gSetNodeAttr(oNode, csXmlValueFnc, foValue );
        }

        public override string ToString()
        {
            if (foValue == null)
                return "";

            // Shows the function's name, looked up by stored id.
            return FunctionDefs.goFindById((string)foValue).psName;
        }

        /// <summary>Nastavi hodnotu parmetru na default </summary>
        public override void gClear()
        {
        }
    }
}
