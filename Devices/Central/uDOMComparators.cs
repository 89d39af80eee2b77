/*
 * Compares two loaded DOMs, one held as the local side and one as the central side, and reports
 * whether they differ. gProcessDom1 fills the local collections and gProcessDom2 the central ones.
 * Each walks floors, rooms, scenes, functions, timers and alarms into NodeData trees, then reads
 * four common-config values from an XML file. gDoCompare runs after both sides are filled: it
 * pairs local nodes with central nodes by ct id, or by id, and checks the config values by type.
 * If anything differs it opens a modal dialog with both collections; otherwise it shows an info
 * message.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;

using FWrapperLib;
using Quabemex;
using Briritor.Data;

namespace Devices.Central
{
    /// <summary>
    /// One side's results, split by category; each getter returns the same list instance every
    /// time, so uDOMComparator fills the lists in place.
    /// </summary>
    public class CompareCollections
    {
        /// <summary>
        /// The category lists hold NodeData items filled by mFillList; the common-config list
        /// instead holds CompareDataCommonConfig items from mProcessKeyConfigData.
        /// </summary>
        private ArrayList foFloors = new ArrayList();
        private ArrayList foRooms = new ArrayList();
        private ArrayList foScenes = new ArrayList();
        private ArrayList foFunctions = new ArrayList();
        private ArrayList foTimers = new ArrayList();
        private ArrayList foAlarms = new ArrayList();
        private ArrayList foCommonConfig = new ArrayList();

        #region Public props
        public ArrayList poFloors
        {
            get { return foFloors; }
        }

        public ArrayList poRooms
        {
            get { return foRooms; }
        }

        public ArrayList poScenes
        {
            get { return foScenes; }
        }

        public ArrayList poFunctions
        {
            get { return foFunctions; }
        }

        public ArrayList poTimers
        {
            get { return foTimers; }
        }

        public ArrayList poAlarms
        {
            get { return foAlarms; }
        }

        public ArrayList poCommonConfig
        {
            get { return foCommonConfig; }
        }
        #endregion
    }
    public class uDOMComparator
    {
        /// <summary>
        /// Neither side is ever cleared, so processing a DOM into the same side twice appends a
        /// second copy of every node and config entry.
        /// </summary>
        private CompareCollections foCollectionsLocal = new CompareCollections();
        private CompareCollections foCollectionsCentral = new CompareCollections();

        private string fsMsgIdenticalDOMs = "Local and remote DOM on central unit are identical";

        #region Compare DOM
        /// <summary>
        /// Fills the local side; gDoCompare needs the central side filled as well, through
        /// gProcessDom2.
        /// </summary>
        public void gProcessDom1(WIseDOM oDom,string sFile)
        {
            mProcessDom(oDom, true, sFile);
        }
        public void gProcessDom2(WIseDOM oDom,string sFile)
        {
            mProcessDom(oDom, false, sFile);
        }

        /// <summary>
        /// Linear search returning the first node whose ct id equals sCtId; a null sCtId matches
        /// nothing, even a node whose ct id is also null.
        /// </summary>
        private NodeData moGetNodeDataFromCollectionByCtId(string sCtId, ArrayList oCollection)
        {
            if (sCtId == null) return null;
            
            foreach (NodeData oNode in oCollection)
            {
                if (oNode.psCtId == sCtId) return oNode;
            }

            return null;
        }

        /// <summary>
        /// Same search by object id string, used as the fallback when ct id matching fails or the
        /// node has no ct id.
        /// </summary>
        private NodeData moGetNodeDataFromCollectionById(string sId, ArrayList oCollection)
        {
            if (sId == null) return null;

            foreach (NodeData oNode in oCollection)
            {
                if (oNode.psId == sId) return oNode;
            }

            return null;
        }

        /// <summary>
        /// Returns true when at least one local node has a central partner that CompareTo reports
        /// as unequal. Local nodes with no partner, and central nodes missing locally, are not
        /// counted as differences. The loop never stops early, so CompareTo runs once for every
        /// matched pair.
        /// </summary>
        private bool mbIsCollectionsDiff(ArrayList oColectionLocal, ArrayList oColectionCentral)
        {
            bool bRet = false;
            
            foreach (NodeData oNodeLocal in oColectionLocal)
            {
                NodeData oNodeCentral = moGetNodeDataFromCollectionByCtId(oNodeLocal.psCtId, oColectionCentral);
                if (oNodeCentral == null) oNodeCentral = moGetNodeDataFromCollectionById(oNodeLocal.psId, oColectionCentral);
                
                if (oNodeCentral == null) continue;
                
                int iRes = oNodeLocal.CompareTo(oNodeCentral);
                bRet = bRet || (iRes != 0);
            }
            
            return bRet;
        }

        private bool mbIsFloorsDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poFloors, foCollectionsCentral.poFloors);
        }

        private bool mbIsRoomsDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poRooms, foCollectionsCentral.poRooms);
        }

        private bool mbIsScenesDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poScenes, foCollectionsCentral.poScenes);
        }

        private bool mbIsFunctionsDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poFunctions, foCollectionsCentral.poFunctions);
        }

        private bool mbIsAlarmsDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poAlarms, foCollectionsCentral.poAlarms);
        }

        private bool mbIsTimersDiff()
        {
            return mbIsCollectionsDiff(foCollectionsLocal.poTimers, foCollectionsCentral.poTimers);
        }

        /// <summary>
        /// Each local entry needs a central entry with the same data type and an equal value; every
        /// such match clears pbIsDifferent on both entries. Returns true if any local entry finds
        /// no match. Example: local screensaver-delay "30" against central "60" leaves bFound
        /// false, so the result is true and neither flag is changed. Two null values count as
        /// equal, because string == treats null == null as true.
        /// </summary>
        private bool mbIsCommonConfigDiff()
        {
            bool bRet = false;

            foreach (CompareDataCommonConfig oDataLocal in foCollectionsLocal.poCommonConfig)
            {
                bool bFound = false;
                foreach (CompareDataCommonConfig oDataCentral in foCollectionsCentral.poCommonConfig)
                {
                    if (oDataLocal.peDataType != oDataCentral.peDataType) continue;
                    
                    if (oDataLocal.psValue == oDataCentral.psValue)
                    {
                        oDataLocal.pbIsDifferent = false;
                        oDataCentral.pbIsDifferent = false;
                        bFound = true;
                    }
                }
                if (!bFound) bRet = true;
            }

            return bRet;
        }
        /// <summary>
        /// Every category check runs without short-circuiting, so the flags that
        /// mbIsCommonConfigDiff clears are already set before the dialog reads the collections.
        /// </summary>
        public void gDoCompare()
        {
            bool bIsDif = false;

            if (mbIsFloorsDiff()) bIsDif = true;
            if (mbIsRoomsDiff()) bIsDif = true;
            if (mbIsScenesDiff()) bIsDif = true;
            if (mbIsFunctionsDiff()) bIsDif = true;
            if (mbIsAlarmsDiff()) bIsDif = true;
            if (mbIsTimersDiff()) bIsDif = true;
            if (mbIsCommonConfigDiff()) bIsDif = true;

            if(!bIsDif)
            {
                Messages.MsgInfo(fsMsgIdenticalDOMs);
                return;
            }

            using (frmDOMDifferences ofrmDOMDifferences = new frmDOMDifferences())
            {
                ofrmDOMDifferences.gPassData(foCollectionsLocal, foCollectionsCentral);
                // The dialog is modal and owned by the application's dialog owner; the using block
                // disposes it once it closes.
                ofrmDOMDifferences.ShowDialog(CApplication.poApp.poDialogOwner);
            }
        }

        /// <summary>
        /// Builds one common-config entry: it stores the raw value and takes the display text from
        /// the entry's own label property for that data type. Each of the four enum values picks
        /// its own label.
        /// </summary>
        private CompareDataCommonConfig moFillKeyConfigData(KeyConfigDataEnum eDataType, string sValue) 
        {
            CompareDataCommonConfig oRet = new CompareDataCommonConfig(eDataType);
            oRet.psValue = sValue;

            switch (eDataType)
            {
                case KeyConfigDataEnum.kcdBackLightIdle:
                    oRet.psText = oRet.psBackLightIdle;
                    break;
                case KeyConfigDataEnum.kcdBackLightMax:
                    oRet.psText = oRet.psBackLightMax;
                    break;
                case KeyConfigDataEnum.kcdBackLightMin:
                    oRet.psText = oRet.psBackLightMin;
                    break;
                case KeyConfigDataEnum.kcdScreenSaverDelay:
                    oRet.psText = oRet.psScreenSaverDelay;
                    break;
            }

            return oRet;
        }

        /// <summary>
        /// Maps the DP's runtime type to a matching DPData wrapper. The checks are separate ifs, so
        /// if a DP matched more than one type, the last match listed wins. A type not listed gives
        /// null.
        /// </summary>
        private DPData moGetDPDataByIseDPType(WIseDP oDP)
        {
            DPData oRet = null;

            if (oDP is WIseIpDP) oRet = new IPDPData();
            if (oDP is WIseProgDP) oRet = new ProgDPData();
            if (oDP is WIseZwDP) oRet = new ZwDPData();
            if (oDP is WIseMapDP) oRet = new MapDPData();
            if (oDP is WIseAlarmDP) oRet = new AlarmDPData();
            if (oDP is WIseTcpOutDP) oRet = new TcpOutDPData();

            return oRet;
        }

        /// <summary>
        /// Searches the folder nodes directly under oParent for one that has a child with the same
        /// ct id, and returns that folder rather than the child, or null. Each child's poDpTag is
        /// expected to be a ZwDPData.
        /// </summary>
        private NodeData moGetZwDpNode(NodeData oParent, ZwDPData oDp)
        {
            foreach (NodeData oFolder in oParent.poSubnodes)
            {
                foreach (NodeData oChild in oFolder.poSubnodes)
                    if ((oChild.poDpTag as ZwDPData).psCtId == oDp.psCtId) return oFolder;
            }
            return null;
        }

        /// <summary>
        /// Turns each direct child of oIseEnum into a first-level node carrying its name, its
        /// optional ktid as ct id, and its object id. A child that is itself an enum gets an
        /// EnumData tag and one subnode for each of its DP children; non-DP children are skipped. A
        /// child that is a DP gets its DPData as the tag. A null enum adds nothing.
        /// </summary>
        private void mFillList(WIseEnum oIseEnum,ArrayList oNodeCollection,int iColellectionCode, WIseDOM oDom)
        {
            if (oIseEnum == null) return;

            uint iCount = oIseEnum.GetCount();

            for (uint i = 0; i < iCount; i++)
            {
                // Create first level subnodes
                WIseObject oChild = oIseEnum.GetObjectAt(i);
                NodeData oSubNode = new NodeData();
                oSubNode.psText = oChild.GetName();

                string sMetaCtId;
                // ktid metadata is optional; without it psCtId stays unset, and matching in
                // mbIsCollectionsDiff falls back to the object id.
                if (oChild.GetMetaData("ktid", out sMetaCtId)) oSubNode.psCtId = sMetaCtId;

                oSubNode.psId = oChild.GetObjectID().ToString();
                
                if (oChild is WIseEnum)
                {
                    WIseEnum oIseEnumNode = (WIseEnum)oChild;
                    EnumData ofEnumData = new EnumData();
                    ofEnumData.gPassValue(oIseEnumNode, oDom);
                    oSubNode.poEnumTag = ofEnumData;
                    
                    uint iCount1 = oIseEnumNode.GetCount();
                    for (uint j = 0; j < iCount1; j++)
                    {
                        WIseObject oChild1 = oIseEnumNode.GetObjectAt(j);
                        if (!(oChild1 is WIseDP)) continue;
                        WIseDP oDP = (WIseDP)oChild1;
                        NodeData oSubSubNode1 = new NodeData();
                        oSubSubNode1.psText = oDP.GetName();

                        string sMetaCtIdDP;
                        if (oDP.GetMetaData("ktid", out sMetaCtIdDP)) oSubSubNode1.psCtId = sMetaCtIdDP;

                        // A DP of a type not listed gets a null tag and is still added as a plain
                        // subnode through the else branch.
                        DPData oDPData = moGetDPDataByIseDPType(oDP);
                        if (oDPData != null)
                            oDPData.gPassValue(oDP, oDom);
                        if (oDPData is ZwDPData)
                        {
                            //Create parent subnode
                            NodeData oZwParent = moGetZwDpNode(oSubNode, (ZwDPData)oDPData);
                            if (oZwParent == null)
                            {
                                NodeData oZwParentNew = new NodeData();
                                oZwParentNew.psText = oDPData.psName;
                                oZwParentNew.psCtId = oDPData.psCtId;
                                oZwParentNew.poDpTag = oDPData;

                                oSubNode.poSubnodes.Add(oZwParentNew);
                                oZwParent = oZwParentNew;
                            }
                            //Create DP node under parent subnode
                            NodeData oZwChild = new NodeData();
                            oZwChild.psText = oDPData.psName;
                            oZwChild.psId = oDPData.psId;
                            oZwChild.psCtId = oDPData.psCtId;
                            oZwChild.poDpTag = oDPData;

                            oZwParent.poSubnodes.Add(oZwChild);
                        }
                        else
                        {
                            oSubSubNode1.poDpTag = oDPData;
                            oSubNode.poSubnodes.Add(oSubSubNode1);
                        }
                    }
                }
                else if (oChild is WIseDP)
                {
                    DPData oDPData = moGetDPDataByIseDPType((WIseDP)oChild);
                    if (oDPData != null)
                        oDPData.gPassValue((WIseDP)oChild, oDom);

                    if (oDPData is ZwDPData)
                        oSubNode.poDpTag = oDPData;
                    
                    oSubNode.poDpTag = oDPData;
                }
                
                if (oSubNode != null)
                    oNodeCollection.Add(oSubNode);
            }
        }

        #region KeyConfig
        /// <summary>
        /// Adds the four entries with null values so this side still has one entry per type when
        /// the file lacks the config section; nulls on both sides then compare as equal.
        /// </summary>
        private void mFillEmptyConfigData(ArrayList oList)
        {
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdScreenSaverDelay, null));
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightIdle, null));
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightMin, null));
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightMax, null));
        }
       
        /// <summary>
        /// Reads the file as Windows-1250 and walks from the root through dom-mecfg, mertenconfig
        /// and two nested common-config elements. A missing level yields the four empty entries.
        /// Otherwise the four values are read in the fixed order screensaver, idle, min, max.
        /// </summary>
        private void mProcessKeyConfigData(string sFileName, ArrayList oList)
        {
            System.Text.Encoding oEncoding = System.Text.Encoding.GetEncoding("Windows-1250");
            System.IO.TextReader tr = new System.IO.StreamReader(sFileName, oEncoding);
            XmlDocument oDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the document
            // loads.
            oDoc.XmlResolver = null;
            oDoc.Load(tr);
            tr.Close();
            XmlNode oPackageNode = oDoc.DocumentElement;
            XmlNode oMecfgNode = oPackageNode["dom-mecfg"];
            if (oMecfgNode == null)
            {
                mFillEmptyConfigData(oList);
                return;
            }
            XmlNode oMertenconfigNode = oMecfgNode["mertenconfig"];
            if (oMertenconfigNode == null)
            {
                mFillEmptyConfigData(oList);
                return;
            }
            XmlNode oKCommonConfigNode = oMertenconfigNode["common-config"];
            if (oKCommonConfigNode == null)
            {
                mFillEmptyConfigData(oList);
                return;
            }
            // The element name repeats: the values sit in a common-config element nested inside
            // another common-config element.
            XmlNode oCommonConfigNode = oKCommonConfigNode["common-config"];
            if (oCommonConfigNode == null)
            {
                mFillEmptyConfigData(oList);
                return;
            }

            string sData = null;
            sData = Lib.gsXmlNodeInnerText(oCommonConfigNode, "screensaver-delay");
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdScreenSaverDelay, sData));
            sData = Lib.gsXmlNodeInnerText(oCommonConfigNode, "backlight-idle-time");
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightIdle, sData));
            sData = Lib.gsXmlNodeInnerText(oCommonConfigNode, "backlight-minval");
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightMin, sData));
            sData = Lib.gsXmlNodeInnerText(oCommonConfigNode, "backlight-maxval");
            oList.Add(moFillKeyConfigData(KeyConfigDataEnum.kcdBackLightMax, sData));
        }
        #endregion

        /// <summary>
        /// Takes four structure enums by numeric id, plus the alarms and program DPs, from the DOM
        /// root. It fills the chosen side's lists from them and then reads the common-config values
        /// from sFile.
        /// </summary>
        private void mProcessDom(WIseDOM oDom, bool bLocal, string sFile)
        {
            WIseEnum oFloorsEnum = oDom.GetRoot().Structure().GetEnumByID((ushort)130); // Floors
            WIseEnum oRoomsEnum = oDom.GetRoot().Structure().GetEnumByID((ushort)101); // Rooms
            WIseEnum oScenesEnum = oDom.GetRoot().Structure().GetEnumByID((ushort)401); // Scenes
            WIseEnum oFunctionsEnum = oDom.GetRoot().Structure().GetEnumByID((ushort)151); // Functions
            WIseEnum oAlarmsEnum = oDom.GetRoot().Alarms(); // Alarms
            WIseEnum oTimersEnum = oDom.GetRoot().ProgramDPs(); // Timers

            CompareCollections ofCollection = bLocal ? foCollectionsLocal : foCollectionsCentral;

            mFillList(oFloorsEnum, ofCollection.poFloors, 2, oDom);
            mFillList(oRoomsEnum, ofCollection.poRooms, 3, oDom);
            mFillList(oScenesEnum, ofCollection.poScenes, 4, oDom);
            mFillList(oFunctionsEnum, ofCollection.poFunctions, 5, oDom);
            mFillList(oTimersEnum, ofCollection.poTimers, 6, oDom);
            mFillList(oAlarmsEnum, ofCollection.poAlarms, 7, oDom);

            mProcessKeyConfigData(sFile, ofCollection.poCommonConfig);
        }
        #endregion
    }

    /// <summary>
    /// Kinds of common-config value; mbIsCommonConfigDiff pairs entries only when this type
    /// matches.
    /// </summary>
    public enum KeyConfigDataEnum
    {
        kcdBackLightIdle = 0,
        kcdBackLightMin = 1,
        kcdBackLightMax = 2,
        kcdScreenSaverDelay = 3
    }

    public enum ProgramTypes
    {
        ptDefault = 0,
        ptPrio = 1,
        ptDay = 2
    }
}
