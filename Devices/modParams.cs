using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using Quabemex;

namespace Devices
{
    /// <summary>
    /// List of devices' parameter groups.
    /// </summary>
    public class DeviceParamGroupList : ArrayList
    {
        /// <summary>Constant: top-level node of parameter groups</summary>
        public const string csParameterGroups = "parametergroups";

        /// <summary>Constant: parameter node</summary>
        public const string csParameterGroup = "parametergroup";

        /// <summary>Constant: parameter group identifier attribute</summary>
        private const string csParameterGroupId = "id";

        /// <summary>Constant: left-to-right internationalization XML style attribute</summary>
        private const string csXmlStyle = "style";

        /// <summary>		
        /// Constructor
        /// </summary>
        public DeviceParamGroupList()
            : base()
        {
            
        }

        /// <summary>
        /// Copy parameter settings from another list object to this one. 
        /// </summary>
        /// <param name="oGroupList">List from which parameter settings are read</param>
        /// <param name="bLocalizeOnly">Only copy localized strings</param>
        public void gAssign(DeviceParamGroupList oGroupList, bool bLocalizeOnly)
        {

        }

        /// <summary>
        /// Find an item by group identifier.
        /// </summary>
        /// <param name="sId">Group identifier</param>
        public DeviceParamGroup goGetItem(string sId)
        {
            DeviceParamGroup oRetItem;
            // Depth-first, pre-order search: each item is checked before its children, and earlier
            // siblings' subtrees before later siblings. With duplicate identifiers the first one
            // found this way is returned.
            foreach (DeviceParamGroup oItem in this)
            {
                if (oItem.psId == sId) return oItem;
                oRetItem = oItem.poChildNodes.goGetItem(sId);
                if (oRetItem != null) return oRetItem;
            }
            // Also returned for an empty list.
            return null;
        }

        /// <summary>
        /// Get a linear list of groups
        /// </summary>
        /// <param name="oList">Collectiuon object to which found items are added</param>
        public void gGetLinearList(ArrayList oList)
        {
            foreach (DeviceParamGroup oItem in this)
            {
                // Parent is added before its descendants, so the result is a pre-order flattening
                // of the tree, appended after whatever the list already holds.
                oList.Add(oItem);
                oItem.poChildNodes.gGetLinearList(oList);
            }
        }

        /// <summary>
        /// Load device definition from an XML document.
        /// </summary>
        /// <param name="oRoot">Node in XML document from which to load data</param>
        /// <param name="bLocalizeOnly">Localize group names only</param>
        /// <param name="oVersion">XML document version</param>
        /// <param name="bRoot">TRUE if this is the module's root node</param>
        public void gLoadFromDvcXml(XmlNode oRoot, bool bLocalizeOnly, Version oVersion, bool bRoot)
        {
            // A full load discards existing groups first; a localize pass keeps them so names can
            // be applied to groups already loaded.
            if (!bLocalizeOnly) Clear();

            if (oRoot == null) return;

            string sGroupId;
            DeviceParamGroup oGroup;

            // Loop through all nodes in this root node
            foreach (XmlNode oNode in oRoot.ChildNodes)
            {
                // Check if this is a valid parameter group node
                if (oNode.Name != csParameterGroup)
                {
                    continue;

                }

                // Get group ID
                sGroupId = Lib.gsConvertId(Lib.gsXmlAttr(oNode, csParameterGroupId));
                // Nodes whose identifier cannot be converted are skipped entirely, so their child
                // groups are never loaded either.
                if (sGroupId == null)
                {
                    continue;
                }

                // Create group
                if (!bLocalizeOnly)
                {
                    oGroup = new DeviceParamGroup(sGroupId);
                    Add(oGroup);

                }
                else
                {
                    // Find group by ID
                    oGroup = goGetItem(sGroupId);

                }
                // Only possible on a localize pass, when no loaded group has this identifier; such
                // a node and its children are skipped.
                if (oGroup == null)
                {
                    continue;
                }

                // Load parameter settings
                oGroup.gLoadFromDvc(oNode, bLocalizeOnly, oVersion);
            }

        }

    }

    /// <summary>
    /// Contains information about a single parameter group in a device's unit.
    /// </summary>
    public class DeviceParamGroup
    {
        /// <summary>Constant: Group value-attribute</summary>
        private const string csParameterGroupValue = "value";

        /// <summary>Constant: Group name</summary>
        public const string csParameterGroupName = "name";

        /// <summary>Constant: New table row </summary>
        private const string csParameterNewRow = "newrow";

        /// <summary> Group name </summary>
        private string fsName;

        /// <summary> Group identifier </summary>
        private string fsId;

        /// <summary> Parameters is to be displayed on a new row when shown on a table </summary>
        private bool fbNewRow;

        /// <summary> List of child groups </summary>
        private DeviceParamGroupList foChildNodes;

        /// <summary> Group is enabled for control operations </summary>
        private bool fbEnabled;

        /// <summary> Group's enabled state changed </summary>
        private bool fbEnabledChanged;

        /// <summary>		
        /// Constructor for parameter group instances.
        /// </summary>
        public DeviceParamGroup(string sId)
        {
            fsId = sId;

            foChildNodes = new DeviceParamGroupList();
            // New groups start enabled and with the changed flag clear.
            fbEnabled = true;

        }

        /// <summary>
        /// List of child groups
        /// </summary>
        public DeviceParamGroupList poChildNodes
        {
            get { return foChildNodes; }
        }

        /// <summary>
        /// Get/set the group's enabled state
        /// </summary>
        public bool pbEnabled
        {
            get { return fbEnabled; }
            set
            {
                // The changed flag is set only on an actual change and is never cleared here;
                // callers reset it through pbEnabledChanged.
                if (value != fbEnabled)
                {
                    fbEnabled = value;
                    fbEnabledChanged = true;
                }
            }
        }

        /// <summary>
        /// Check/reset the group's enabled state changed flag
        /// </summary>
        public bool pbEnabledChanged
        {
            get { return fbEnabledChanged; }
            set
            {
                fbEnabledChanged = value;
            }
        }

        /// <summary>
        /// Get/set the parameter group name property
        /// </summary>
        public string psName
        {
            get { return fsName; }
            set { fsName = value; }
        }

        /// <summary>
        /// Get the display in new table row property
        /// </summary>
        public bool pbNewRow
        {
            get { return fbNewRow; }
        }

        /// <summary>
        /// Get the group identifier property
        /// </summary>
        public string psId
        {
            get { return fsId; }
        }

        /// <summary>
        /// Load selected parameter group from an XML document.
        /// </summary>
        /// <param name="oRootNode">Parent node in XML document from which to load data</param>
        /// <param name="bLocalize">Localize this item</param>
        /// <param name="oVersion">Device definition version read from input XML document</param>
        public void gLoadFromDvc(XmlNode oRootNode, bool bLocalize, Version oVersion)
        {
            // A localize pass only overwrites the name when the node supplies one, keeping the
            // previously loaded name otherwise; newrow is left untouched.
            if (bLocalize)
            {
                // Get name attribute
                string sName = Lib.gsXmlNodeAttr(oRootNode, csParameterGroupName, csParameterGroupValue);
                if (sName != null) fsName = sName;

            }
            else
            {
                // A full load takes the name as read, so a missing name attribute yields whatever
                // the library returns for it, possibly null.
                fsName = Lib.gsXmlNodeAttr(oRootNode, csParameterGroupName, csParameterGroupValue);
                fbNewRow = Lib.gbStringToBool(Lib.gsXmlAttr(oRootNode, csParameterNewRow));

            }


            // Load child groups
            foChildNodes.gLoadFromDvcXml(oRootNode, bLocalize, oVersion, false);
        }
    }
}
