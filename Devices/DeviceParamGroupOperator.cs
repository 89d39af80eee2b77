/*
 * A hidden parameter that shows no control and stores no value of its own; instead it switches
 * whole parameter groups of its device on or off. A default load through gValueFromXml builds a
 * list that pairs each listed group with its dependency rules, and each later gValuesSet evaluates
 * those rules against the owning device and writes the result into the group's pbEnabled. Until
 * such a default load has run, the list is null and gValuesSet does nothing.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Devices
{
	public class DeviceParamGroupOperator : DeviceParam
	{
		/// <summary>
		/// Pairs one parameter group with the dependencies that decide whether it is enabled.
		/// </summary>
		private class CGroupOperatorItem
		{
			public DeviceParamGroup oGroup;
			public DependencyPart   oDepParts;
		}
		protected const string csDVCParamExtraGroupOperator = "extragroupoperator";

		protected ArrayList foParameterGroups;

		public DeviceParamGroupOperator()
		{
            pbHidden = true;
		}

		/// <summary>
		/// A part's owner is used as the device, or the owner itself if it is a Device; any other
		/// owner gives null, which gValueFromXml dereferences once a group is listed.
		/// </summary>
		private Device moGetDevice()
		{
			if (poOwner is DevicePart)
				return (poOwner as DevicePart).poOwner;
			else
			if (poOwner is Device)
				return poOwner as Device;
			else
				return null;
		}

		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
        }

		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);

            if (bLocalizeOnly)
                return;

			if (oParam is DeviceParamGroupOperator)
			{
                DeviceParamGroupOperator p = (DeviceParamGroupOperator) oParam;
				// The list reference is shared, not copied, so both parameters hold the same
				// items.
				foParameterGroups = p.foParameterGroups;
			}
		}

        /// <summary> Nastavi hodnotu parmetru na default </summary>
        public override void gClear()
        {
            foValue = foDefault;
        }

        /// <summary>
        /// Always reads true; the setter ignores the value passed and forces the field to true as
        /// well.
        /// </summary>
        public override bool pbHidden 
        {
            get 
            {
                return true;
            }            
            set 
            {
                fbHidden = true;
            }
        }

		public override void gValuesSet(bool bFinal)
		{
            if (foParameterGroups == null)
				return;
			Device oDevice = moGetDevice();
			// oDepParts is never null here, because items without a dependencies element are
			// skipped before they are added.
			foreach (CGroupOperatorItem item in foParameterGroups)
			  item.oGroup.pbEnabled = item.oDepParts.gbCheckEnabled(oDevice);
		}

		/// <summary>
		/// Metoda vytvori pre parameter jeho reprezentaciu ako GUI element
		/// </summary>
		/// <param name="eChanged">eventHandler pre zmenu</param>
		/// <param name="bForceReadOnly">force read only GUI element</param>
		/// <returns>null, parameter nema GUI element</returns>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			return null;
		}

        /// <summary>
        /// Kontrola nema zmysel
        /// </summary>
        public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
        {
            return true;
        }

        /// <summary>
        /// Nastav nulovu hodnotu
        /// </summary>
        public override void gSetValue(Control oControl)
        {
            foValue = null;
        } 

        /// <summary>
        /// Parameter je vzdy prazdny
        /// </summary>
        public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
        {
            return true;
        }

        /// <summary>
        /// Metoda nastavi hodnotu parametru podla XML
        /// </summary>
        /// <param name="oXmlNode">XML informacia o parametroch</param>
        /// <param name="bLoadingDefault">Ak je true, tak uz bol load uskutocneny</param>
        public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
            // Only loading the default from the device definition builds the list; saved values
            // carry nothing for this parameter.
            if (!bLoadingDefault)
				return;

			// The list is created before the null check, so a default load with no node leaves an
			// empty list rather than null.
			foParameterGroups = new ArrayList();

            if (oXmlNode == null)
				return;

			string sPartId = null;
			Device oDevice = moGetDevice();
			
			if (poOwner is DevicePart)
				sPartId = (poOwner as DevicePart).psId;

			XmlNode oParameterGroupsNode = oXmlNode["parametergroups"];
			if (oParameterGroupsNode == null)
				return;

			foreach (XmlNode oParameterGroupNode in oParameterGroupsNode)
			{
				if (oParameterGroupNode.Name != "parametergroup")
					continue;

				// Naplnenie noveho prvku pre vnutornu kolekciu
				CGroupOperatorItem item = new CGroupOperatorItem();

				string sGroupId = Lib.gsXmlAttr(oParameterGroupNode, "id");
				// A group without an id is skipped quietly, while an id that is not among the
				// device's groups throws below.
				if (sGroupId == null)
					continue;

				item.oGroup = oDevice.poDeviceParamGroups.goGetItem(sGroupId);
                if (item.oGroup == null)
                    throw new Devices.ExceptionParam(
                        string.Format("Parameter [{0}]: Invalid group [{1}]", this.psId, sGroupId));

				XmlNode oDependenciesNode = oParameterGroupNode["dependencies"];
				// A group listed without dependencies is never added, so gValuesSet never toggles
				// it.
				if (oDependenciesNode == null)
					continue;

				item.oDepParts = new DependencyPart(oDevice.poDeviceParts[sPartId]);
				item.oDepParts.gLoadFromDvc(oDependenciesNode, oDevice, sPartId);

				// Pridanie naplneneyho prvku do kolekcie
				foParameterGroups.Add(item);
			}
		}

        protected override string msValueToString(object o)
        {
            return null;
        }
    }
}
