namespace Devices
{
    using System;
    using System.Threading;
    using System.Xml;
    using Briritor.Data;
    using Quabemex;

    /// <summary>
    /// The program's own simulator of a Z-Wave network. It answers from the devices and the
    /// diagnostic items of its data file, PRJ\demo.xml as gGenerateDemo writes it: every answer
    /// comes after the file's delay, and a device that is not in the file does not answer.
    /// </summary>
    public class CZWaveDemoHandler : CZWaveCommonHandler
    {
        private XmlDocument foDemo = null;

        public CZWaveDemoHandler ()
        {
            psConfigurationFile = CInstallationDir.psExePath + @"PRJ\demo.xml";
        }

        public override Device goCreateDevice ()
        {
            return new CZWaveDevice ();
        }

        public override bool gbConnect ()
        {
            base.gbConnect ();
            if (pbConnected) return true;
            mInformation (msGetMsg ("lngMsg_HNetConnecting"), false);
            mWait ();
            mSetConnected (!fbAbort);
            return pbConnected;
        }

        public override bool gbDisconnect ()
        {
            mInformation (msGetMsg ("lngMsg_HNetDisconnecting"), false);
            mSetConnected (false);
            return true;
        }

        /// <summary>
        /// Finds each device of the file whose address no device of the project has yet.
        /// </summary>
        public override void gScan ()
        {
            foreach (XmlNode oNode in moGetDemo ().SelectNodes ("demo/devices/device")) {
                string sAddress = Lib.gsXmlNodeAttr (oNode, "address", "value");
                if (foHandled.goDeviceByAddress (Lib.gsXmlNodeAttr (oNode, "system", "value"), sAddress) != null) continue;
                mNotify (HandlerNotificationType.hntShow, msGetMsg ("lngMsg_HAddDeviceInit"));
                mWait ();
                mNotify (HandlerNotificationType.hntHide, null);
                if (fbAbort) return;
                mInformation (msGetMsg ("lngMsg_HAddDeviceDone"), false);
                bool bCancel;
                Device oDevice;
                pevFound (string.Format (csDeviceXml, Lib.gsXmlNodeAttr (oNode, "type", "value"), Lib.gsXmlNodeAttr (oNode, "system", "value"), sAddress,
                                         Lib.gsXmlNodeAttr (oNode, "network", "value"), Lib.gsXmlNodeAttr (oNode, "power", "value"), 0, "",
                                         oNode["multilevellinksupport"]?.OuterXml + oNode["multiaddress"]?.OuterXml),
                          out bCancel, out oDevice);
                if (bCancel) return;
            }
        }

        protected override bool mbExecute (HandlerMode eOperation, Device oDevice)
        {
            mWait ();
            return !fbAbort && moGetDemo ().SelectSingleNode (string.Format ("demo/devices/device[address/@value='{0}']", oDevice.psDeviceAddress)) != null;
        }

        /// <summary>
        /// The signal of the file's item for the two devices; an item without one does not reach.
        /// </summary>
        protected override int miMeasureLink (Device oSrc, Device oDst, MeasureData rData)
        {
            mWait ();
            XmlNode oItem = moGetDemo ().SelectSingleNode (string.Format ("demo/diagnostic/items/item[@srcid='{0}' and @dstid='{1}']", oSrc.psDeviceAddress, oDst.psDeviceAddress));
            return Lib.giStrToIntDef (Lib.gsXmlAttr (oItem, "signal"), -1);
        }

        protected override bool mbReadRoutingTable (Device oDevice)
        {
            XmlNodeList oItems = moGetDemo ().SelectNodes (string.Format ("demo/diagnostic/items/item[@srcid='{0}']", oDevice.psDeviceAddress));
            foreach (XmlNode oItem in oItems)
                gSetRoutingTable (Lib.gbyStrToByte (oDevice.psDeviceAddress), Lib.gbyStrToByte (Lib.gsXmlAttr (oItem, "dstid")), Lib.gbStringToBool (Lib.gsXmlAttr (oItem, "routing")));
            return oItems.Count > 0;
        }

        private XmlDocument moGetDemo ()
        {
            if (foDemo == null) {
                foDemo = new XmlDocument ();
                foDemo.LoadXml (ZipHandler.gsLoad (psConfigurationFile));
            }
            return foDemo;
        }

        /// <summary>
        /// The file's delay, in seconds, passes while the program stays responsive; gAbort ends it.
        /// </summary>
        private void mWait ()
        {
            DateTime dtEnd = DateTime.Now.AddSeconds (Lib.gdStrToFloatDef (Lib.gsXmlNodeAttr (moGetDemo ().DocumentElement, "delay", "value"), 0));
            while (DateTime.Now < dtEnd && !fbAbort) {
                pevIdle ();
                Thread.Sleep (10);
            }
        }
    }
}
