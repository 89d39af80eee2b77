/*
 * Checks a wiring of devices for parts and function blocks that lack required links, collecting
 * one text line per problem and optionally showing them in a dialog. gbDetectProblems stores the
 * device list and link controller in fields and starts a new problem list, then runs mCheckFblocks
 * and mCheckParts in that order, so block messages come before plain part messages. Both checks
 * count a part's links through mGetPartLinksCount, which scans every link in the controller for
 * each part. The fields are only set by gbDetectProblems, and Dispose clears them.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace Devices.Central
    {
    public class DetectProblems : IDisposable
        {
        protected struct LinkCounts
            {
            public int iInLink;
            public int iOutLink;
            }

        protected LinkControler foLinkControler;
        protected DeviceList    foDeviceList;
        protected ArrayList     foProblems;

        protected string fsPartNotConnected = "Part [{0}] is not connected.\r\n";
        protected string fsSceneWithoutActivate = "Scene [{0}] without activation link.\r\n";
        protected string fsSceneWithoutTarget = "Scene [{0}] without target link(s).\r\n";
        protected string fsTimerWithoutTarget = "Timer [{0}] without target.\r\n";
        protected string fsHistoryLinkProblem = "History block is placed but unconnected.\r\n";
        protected string fsAlarmWithoutActivate = "Alarm or message [{0}] without activation link.\r\n";

        public DetectProblems()
            {
            }

        /// <summary>
        /// Returns false when nothing is found, true when problems exist and no dialog is wanted,
        /// and otherwise true unless the user closes the dialog with OK, e.g. two problems and OK
        /// gives false.
        /// </summary>
        public bool gbDetectProblems(LinkControler oLinkControler, DeviceList oDevices, bool bShowDialog)
            {
            foDeviceList = oDevices;
            foLinkControler = oLinkControler;
            foProblems = new ArrayList();

            mCheckFblocks();
            mCheckParts();

            if (foProblems.Count > 0)
                if (bShowDialog)
                    {
                    using (frmDetectedProblems d = new frmDetectedProblems())
                        {
                        d.gPrepareAsWarningList(foProblems);
                        return d.ShowDialog(CApplication.poApp.poDialogOwner) != DialogResult.OK;
                        }
                    }
                else
                    return true;
            else
                return false;
            }

        /// <summary>
        /// A link counts as incoming when its destination is the very object that owns the part and
        /// its destination part id equals the part id; outgoing works the same on the source side.
        /// The object casts force reference comparison, bypassing any overloaded equality, and a
        /// link from a part to itself adds one to each count.
        /// </summary>
        protected void mGetPartLinksCount(DevicePart oPart, out LinkCounts rLinks)
            {
            rLinks.iInLink = 0;
            rLinks.iOutLink = 0;

            foreach (DeviceLink l in foLinkControler.poList)
                {
                if((object)l.poDst == (object)oPart.poOwner)
                    if (l.psDstPartId == oPart.psId)
                        rLinks.iInLink++;

                if ((object)l.poSrc == (object)oPart.poOwner)
                    if (l.psSrcPartId == oPart.psId)
                        rLinks.iOutLink++;
                }
            }

        /// <summary>
        /// Only non-module parts that have a logical location are checked, and one is reported only
        /// when it has neither incoming nor outgoing links.
        /// </summary>
        protected void mCheckParts()
            {
            foreach (Device d in foDeviceList)
                foreach (DevicePart p in d.poDeviceParts.poPartsList)
                    {
                    if (p.gbIsModule())
                        continue;

                    if(p.psLogicalLocation == null)
                        continue;

                    LinkCounts l = new LinkCounts();

                    mGetPartLinksCount(p, out l);

                    if(l.iInLink == 0 && l.iOutLink == 0)
                        mAppendLine(string.Format(fsPartNotConnected, p.poOwner.psName + " - " + p.psName));
                    }


            }

        protected void mAppendLine(string s)
            {
            foProblems.Add(s);
            }

        /// <summary>
        /// Only modules with module data are checked; generic types outside the listed cases
        /// produce no message.
        /// </summary>
        protected void mCheckFblocks()
            {
            foreach (Device d in foDeviceList)
                foreach (DevicePart p in d.poDeviceParts.poPartsList)
                    {
                    if(!p.gbIsModule())
                        continue;

                    if(p.poModuleData == null)
                        continue;

                    // Required because the struct is passed as out, though mGetPartLinksCount
                    // zeroes both counts itself.
                    LinkCounts l = new LinkCounts();
                    
                    mGetPartLinksCount(p, out l);

                    switch (p.psGenericType)
                        {
                        case "GT_MODULE_ALARM":
                            if (l.iInLink == 0)
                                mAppendLine(string.Format(fsAlarmWithoutActivate, p.psName));
                            break;

                        case "GT_MODULE_HISTORY":
                            if (l.iInLink == 0)
                                mAppendLine(fsHistoryLinkProblem);
                            break;
                            
                        // A scene is checked both ways and can add two lines: one for no
                        // activation, one for no target.
                        case "GT_MODULE_SCENE":
                            if (l.iInLink == 0)
                                mAppendLine(string.Format(fsSceneWithoutActivate, p.psName));
                            if (l.iOutLink == 0)
                                mAppendLine(string.Format(fsSceneWithoutTarget, p.psName));
                            break;

                        case "GT_MODULE_WEEKTIMER":
                            if (l.iOutLink == 0)
                                mAppendLine(string.Format(fsTimerWithoutTarget, p.psName));
                            break;

                        case "GT_MODULE_YEARTIMER":
                            if (l.iOutLink == 0)
                                mAppendLine(string.Format(fsTimerWithoutTarget, p.psName));
                            break;

                        }
                    }
            }

        #region IDisposable Members

        /// <summary>
        /// Only drops the references; the instance can run gbDetectProblems again, which sets them
        /// anew.
        /// </summary>
        public void Dispose()
            {
            foDeviceList = null;
            foLinkControler = null;
            foProblems = null;
            }

        #endregion
        }
    }
