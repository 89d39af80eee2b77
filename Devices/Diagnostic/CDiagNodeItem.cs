/*
 * Builds a tree of device indexes for diagnostics: each node holds one device index and is itself
 * the list of its child nodes. goFindDevice searches the tree for a device index. gdCalcQuality
 * combines signal strengths from DiagnosticData.poDiagMatrix down the tree. Both recursions share
 * one ArrayList of visited device indexes, adding an index before each recursive call and removing
 * it afterwards, so the list is unchanged when a call returns.
 */
using System.Collections;

namespace Devices.Diagnostic
{
    class CDiagNodeItem : ArrayList
    {
        private int fiDevIndex;
        public CDiagNodeItem(int iDevIndex) { fiDevIndex = iDevIndex; }

        /// <summary>
        /// Finds device of the supplied index recursively.
        /// </summary>
        /// <param name="iDeviceIndex">Index of the device</param>
        /// <param name="oBackTrace">Already visited devices. Necessary for preventing infinite cycles.</param>
        public static CDiagNodeItem goFindDevice(CDiagNodeItem oNodeItem, int iDeviceIndex, ArrayList oBackTrace)
        {
            if (oNodeItem == null) return null;

            // A direct child that matches is returned before the back-trace check, so a node
            // already on the branch can still be found; the check only stops the search from
            // descending into it again.
            foreach (CDiagNodeItem oItem in oNodeItem)
            {
                if (oItem.fiDevIndex == iDeviceIndex) return oItem;
                //protection against infinite cycles
                if (oBackTrace.IndexOf(oItem.fiDevIndex) >= 0) continue;

                oBackTrace.Add(oItem.fiDevIndex); 
                CDiagNodeItem oRet = goFindDevice(oItem, iDeviceIndex, oBackTrace);
                oBackTrace.Remove(oItem.fiDevIndex);

                if (oRet != null) return oRet;
            }

            return null;
        }

        public double gdCalcQuality( int iSourceDev, ArrayList oBackTrace)
        {
            DiagMatrixItem oMatItem = DiagnosticData.poDiagMatrix.goGetItem(iSourceDev, fiDevIndex);

            // This node's factor is the signal from the source to this device as a fraction, so 80
            // becomes 0.8; an unmeasured cell uses pdLimitAvailable instead.
            double dMod=oMatItem.pdSignalStrenght/100;
            //when the signal strenght is not measured at all, situation is different

            if (!oMatItem.pbMeasuredSignal)
                dMod = DiagnosticData.poDiagMatrix.pdLimitAvailable / 100;
            double dQ=1;
            foreach (CDiagNodeItem oChildItem in this)
            {
                if (oBackTrace.IndexOf(oChildItem.fiDevIndex) >= 0) continue;
                oBackTrace.Add(fiDevIndex);
                double dChildQ = oChildItem.gdCalcQuality(fiDevIndex, oBackTrace);
                // Several children count as alternatives: dQ becomes the product of (1 - child
                // quality), so children 0.5 and 0.5 give dMod * (1 - 0.25) = 0.75 * dMod. A single
                // child is multiplied in series, and a leaf keeps dQ at 1 and returns |dMod|.
                if (Count > 1)
                    dQ *= 1 - dChildQ;
                else
                    dQ *= dChildQ;
                oBackTrace.Remove(fiDevIndex);
            }
            if (Count > 1)
            {
                return dMod * System.Math.Abs(1 - dQ);
            }
            else
                return System.Math.Abs(dMod * dQ);
        }

        public int giAdd(CDiagNodeItem oItem) { return Add(oItem); }
        public bool gbChildDeviceExists(int iDeviceIndex)
        {
            foreach (CDiagNodeItem oChildItem in this)
                if (oChildItem.fiDevIndex == iDeviceIndex)
                    return true;
            return false;
        }
    }
}
