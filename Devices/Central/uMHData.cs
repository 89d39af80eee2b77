/*
 * Holds central-unit and device data records used elsewhere in the program. CCentralInfo writes
 * the unit's identity and memory sizes to an XML node's attributes and reads them back. CKeyRecord
 * starts every key with default DP slots and zeroed action, value and timer strings. CGenList
 * keeps one CGenPart per DevicePart, creating it on the first add of any kind. It then answers
 * lookups of a part's DPs by type or function, and of its channel and bridge DPs, with 0 meaning
 * none found. The remaining classes are plain field records.
 */
using System.Windows.Forms;
using System.Collections;
using Quabemex;
using FWrapperLib;
using System.Xml;

namespace Devices.Central
{
    //********************************************************
    public class CCentralInfo
    {
        /// <summary>
        /// Attribute names shared by gSaveToXml and gbLoadFromXml; a saved node loads back only
        /// while both methods use the same names.
        /// </summary>
        private const string csXmlIp = "ip";
        private const string csXmlMac = "mac";
        private const string csXmlSerNum = "sernum";
        private const string csXmlBuild = "build";
        private const string csXmlFirmware =  "fw";
        private const string csXmlFlashSize = "fsize";
        private const string csXmlRamSize = "rsize";
        private const string csXmlConnection =  "conn";

        public string psIp;
        public string psMac;
        public string psSerialNumber;
        public string psBuildNumber;
        public string psFirmware;

        /// <summary>
        /// piManufacturer is not among the attributes written or read below, so it does not survive
        /// an XML round trip.
        /// </summary>
        public int piManufacturer;
        public int piFlashSize;
        public int piRamSize;
        public int piConnection;

        /// <summary>
        /// Writes the string and int fields alike as attributes of oNode through Lib.gSetNodeAttr.
        /// </summary>
        public void gSaveToXml(XmlNode oNode)
        {
            Lib.gSetNodeAttr(oNode, csXmlIp, psIp);
            Lib.gSetNodeAttr(oNode, csXmlMac, psMac);
            Lib.gSetNodeAttr(oNode, csXmlSerNum, psSerialNumber);
            Lib.gSetNodeAttr(oNode, csXmlBuild, psBuildNumber);
            Lib.gSetNodeAttr(oNode, csXmlFirmware, psFirmware);
            Lib.gSetNodeAttr(oNode, csXmlFlashSize, piFlashSize);
            Lib.gSetNodeAttr(oNode, csXmlRamSize, piRamSize);
            Lib.gSetNodeAttr(oNode, csXmlConnection, piConnection);
        }

        /// <summary>
        /// If the ip attribute reads as null, returns false before touching any other field.
        /// Otherwise it reads every attribute, using 0 as the default passed to giStrToIntDef for
        /// each numeric field.
        /// </summary>
        public bool gbLoadFromXml(XmlNode oNode)
        {
            psIp = Lib.gsXmlAttr(oNode, csXmlIp);
            if (psIp == null) return false;
            psMac = Lib.gsXmlAttr(oNode, csXmlMac);
            psSerialNumber = Lib.gsXmlAttr(oNode, csXmlSerNum);
            psBuildNumber = Lib.gsXmlAttr(oNode, csXmlBuild);
            psFirmware = Lib.gsXmlAttr(oNode, csXmlFirmware);
            piFlashSize = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlFlashSize), 0);
            piRamSize = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlRamSize), 0);
            piConnection = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlConnection), 0);
            return true;
        }

        public override string ToString()
        {
            // Example: ip X and mac Y give "X [Y]"; null fields format as empty text.
            return string.Format("{0} [{1}]", psIp, psMac);
        }
    }

    //********************************************************
    public class CKeyPacketKeyConfig
    {
        public string psKey;
        public string psEvent;
        public string psAction;
        public string psIndex;
    }

    public class CKeyPacketVariable
    {
        public string psType;
        public string psValue;
    }

    public class CKeyPacket
    {
        public string sID;
        public ArrayList poKeyConfigs;
        public ArrayList poVariables;
    }

    //********************************************************
    public class CMHGenericType
    {
        public string psId;       // id of the mhservice structure entry
        public int piMode;        // maps to GH_TYPE of mhserver: 0=none 1=switch 2=scalar 3=timer 4=env 5=audio 6=video 7=control
        public int piGroup;       // maps to GH_ROOM of mhserver: 0=none 1-n-predefined rooms
        public int piChannelType; // maps to GH_CHANNEL of mhserver: 0=sw 1=invers.sw ....
        public int piChannelView; // maps to GH_CVIEW of mhserver: 0=open 11=light....
        public string psDisable;  // maps to GH_DISABLE of mhserver: empty or dp.id which disables functionality
        public string psFavorite; // maps to GH_FAVORITE of mhserver
        public bool pbNoChannel;  // qualifies this element as having no channel
        public bool pbHidden;     // element is hidden (internal)
        public bool pbEnabled;    // element is enabled
        public ArrayList poDatapoints;
        public ArrayList poControls;

        // search first dp with id
        public CMHDatapoint goGetMHDatapoint(string sId)
        {
            // Returns null both when the list was never assigned and when no id matches; a null
            // sId matches a datapoint whose id is null.
            if (poDatapoints == null) return null;
            foreach (CMHDatapoint oDatapoint in poDatapoints) if (oDatapoint.psId == sId) return oDatapoint;
            return null;
        }        

        public int giGetFavoriteControl()
        {
            // psFavorite holds a datapoint id; returns -1 when no datapoint has that id, otherwise
            // that datapoint's piControl.
            CMHDatapoint oDatapoint = goGetMHDatapoint(psFavorite);
            if (oDatapoint == null) return -1; else return oDatapoint.piControl;
        }

    }

    //********************************************************
    public class CMHConfig
    {
        public string psName;               // display name of device
        public bool pbDisplayed;            // device displayed in DOM
        public bool pbReadOnly;             // device readonly in DOM
        public WIseDP.WViewElementType peViewType; // navigator display of device
        public WIseEnum poGroup;            // group assigned to device
        public string psFavorite;           // fav assigned to device
    }

    //********************************************************
    public class CKeyRecord
    {
        /// <summary>
        /// 65535, the ushort maximum, marks a key DP slot as unassigned; the constructor puts it
        /// into both DP slots and into the feedback slot.
        /// </summary>
        public const int ciEmptyKeyDP = 65535;

        public int piDP1;
        public int piDP2;
        public int piFeedbackDP;
        public string psName;
        public string psFunction;
        public string psAction1;
        public string psAction2;
        public string psValue1;
        public string psValue2;
        public string psTimer1;
        public string psTimer2;

        public int piLinkCount;
        public string psLinkFunctionId;

        public int piConnectedCount;

        /// <summary>
        /// Action strings default to four zero fields and value and timer strings to two; psName
        /// and psLinkFunctionId stay null.
        /// </summary>
        public CKeyRecord()
        {
            piDP1 = ciEmptyKeyDP;
            piDP2 = ciEmptyKeyDP;
            psFunction = "1";
            piFeedbackDP = ciEmptyKeyDP;
            psAction1 = "0,0,0,0";
            psAction2 = "0,0,0,0";
            psValue1 = "0,0";
            psValue2 = "0,0";
            psTimer1 = "0,0";
            psTimer2 = "0,0";
            piLinkCount = 0;
            piConnectedCount = 0;
        }
    }

    //********************************************************

    public class CGenDP
    {
        public ushort piDP;
        public string psType;
        public string psFunction;
        public bool pbDisplayed;
    }

    public class CGenPart
    {
        /// <summary>
        /// DPs are kept in insertion order and duplicates are allowed; the lookups below return the
        /// first match.
        /// </summary>
        private ArrayList faoDPs = new ArrayList();

        public DevicePart poPart;
        public ushort piChannelDP;
        public string psChannelName;
        public ushort piBridgeDP;

        public void gAddDP(ushort iDP, string sType, string sFunction, bool bDisplayed)
        {
            CGenDP oDP = new CGenDP();
            oDP.piDP = iDP;
            oDP.psType = sType;
            oDP.psFunction = sFunction;
            oDP.pbDisplayed = bDisplayed;
            faoDPs.Add(oDP);
        }

        /// <summary>
        /// Returns the live list, so changes made by a caller also change this part.
        /// </summary>
        public ArrayList goGetDPs()
        {
            return faoDPs;
        }

        /// <summary>
        /// Returns the first DP added with the type, or 0.
        /// </summary>
        public ushort giGetDPByType(string sType)
        {
            // Example: after adding (5, "t") and then (9, "t"), giGetDPByType("t") returns 5.
            foreach (CGenDP oDP in faoDPs) if (oDP.psType == sType) return oDP.piDP;
            return 0;
        }

        /// <summary>
        /// Returns the first DP added with the function, or 0.
        /// </summary>
        public ushort giGetDPByFunction(string sFunction)
        {
            foreach (CGenDP oDP in faoDPs) if (oDP.psFunction == sFunction) return oDP.piDP;
            return 0;
        }
    }

    public class CGenList
    {
        /// <summary>
        /// One CGenPart per DevicePart, matched with == in moGetGenPart.
        /// </summary>
        private ArrayList faoGenPart = new ArrayList();

        public CGenList()
        {
        }

        private CGenPart moGetGenPart(DevicePart oPart)
        {
            foreach (CGenPart oGenPart in faoGenPart) if (oGenPart.poPart == oPart) return oGenPart;
            return null;
        }

        /// <summary>
        /// Get-or-create: every gAddPart* call goes through here, so the first add for a part
        /// creates its entry and later adds update that same entry.
        /// </summary>
        private CGenPart moGetNewGenPart(DevicePart oPart)
        {
            CGenPart oGenPart = moGetGenPart(oPart);
            if (oGenPart == null)
            {
                oGenPart = new CGenPart();
                oGenPart.poPart = oPart;
                faoGenPart.Add(oGenPart);
            }
            return oGenPart;
        }

        public void gAddPartDP(DevicePart oPart, ushort iDP, string sType, string sFunction, bool bDisplayed)
        {
            CGenPart oGenPart = moGetNewGenPart(oPart);
            oGenPart.gAddDP(iDP, sType, sFunction, bDisplayed);
        }

        /// <summary>
        /// Overwrites any earlier channel DP and name for the part; each part holds one channel.
        /// </summary>
        public void gAddPartChannelDP(DevicePart oPart, ushort iChannelDP, string sChannelName)
        {
            CGenPart oGenPart = moGetNewGenPart(oPart);
            oGenPart.piChannelDP = iChannelDP;
            oGenPart.psChannelName = sChannelName;
        }

        public void gAddPartBridgeDP(DevicePart oPart, ushort iBridgeDP)
        {
            CGenPart oGenPart = moGetNewGenPart(oPart);
            oGenPart.piBridgeDP = iBridgeDP;
        }

        /// <summary>
        /// True once any gAddPart* call has been made for the part.
        /// </summary>
        public bool gbPartExists(DevicePart oPart)
        {
            return moGetGenPart(oPart) != null;
        }

        public ushort giGetDPByPartAndType(DevicePart oPart, string sType)
        {
            CGenPart oGenPart = moGetGenPart(oPart);
            if (oGenPart != null) return oGenPart.giGetDPByType(sType);
            else return 0;
        }

        /// <summary>
        /// For a module part, sFunction is ignored and the first DP added to it is returned. This
        /// requires at least one DP added through gAddPartDP, because an entry created only by the
        /// channel or bridge adders has an empty DP list.
        /// </summary>
        public ushort giGetDPByPartAndFunction(DevicePart oPart, string sFunction) 
        {
            CGenPart oGenPart = moGetGenPart(oPart);
            if (oGenPart == null)
                return 0;
            if (oPart.gbIsModule())
                return (oGenPart.goGetDPs()[0] as CGenDP).piDP;
            else
                return oGenPart.giGetDPByFunction(sFunction);
        }

        /// <summary>
        /// Returns 0 both for an unknown part and for a part whose bridge DP was never set, since
        /// an unset ushort field is 0.
        /// </summary>
        public ushort giGetBridgeDPByPart(DevicePart oPart)
        {
            CGenPart oGenPart = moGetGenPart(oPart);
            if (oGenPart == null) return 0;
            else return oGenPart.piBridgeDP;
        }

        /// <summary>
        /// Returns the live entry or null; unlike the gAddPart* methods, it never creates one.
        /// </summary>
        public CGenPart goGetGenPartByPart(DevicePart oPart)
        {
            return moGetGenPart(oPart);
        }
    }
}
