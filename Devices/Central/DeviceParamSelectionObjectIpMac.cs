/*
 * Wraps a CCentralInfo as the value of a selection parameter. DeviceParamSelectionObjectIpMac
 * makes its value a CSelectionObjectIp. That object keeps the info in foData and its ToString text
 * in fsText, reads IP and MAC through it, and writes and reads it as XML.
 */
using Quabemex;
using System.Xml;

namespace Devices.Central
{
    public class DeviceParamSelectionObjectIpMac : DeviceParamSelectionObject
    {
        protected override void mCreateValue()
        {
            foValue = new CSelectionObjectIp();
        }
    }

    public class CSelectionObjectIp : CSelectionObjectBase
    {
        public void gSetFromCentralInfo(CCentralInfo oCentralInfo)
        {
            foData = oCentralInfo;
            fsText = oCentralInfo.ToString();
        }

        public string psIp
        {
            get
            {
                // Null until an info object has been set or loaded.
                if (foData == null)
                    return null;
                return poCentralInfo.psIp;
            }
        }

        public string psMac
        {
            get
            {
                if (foData == null)
                    return null;
                return poCentralInfo.psMac;
            }
        }

        public CCentralInfo poCentralInfo
        {
            get { return (CCentralInfo)foData; }
        }

        public override void gSaveToXml(XmlNode oNode)
        {
            if (foData != null)
                poCentralInfo.gSaveToXml(oNode);
        }

        public override void gLoadFromXml(XmlNode oNode)
        {
            CCentralInfo oCentralInfo = new CCentralInfo();
            // When the node cannot be parsed, the previously held info and text stay as they were.
            if (!oCentralInfo.gbLoadFromXml(oNode))
                return;
            foData = oCentralInfo;
            fsText = oCentralInfo.ToString();
        }
    }
}
