using System;
using System.Windows.Forms;
using System.Collections;
using Quabemex;

namespace Devices.Central 
{
    //********************************************************
    public struct TypeLinkDetail 
    {
        public int iSrcIndex;   // index of source part in the part array
        public int iDstIndex;   // index of destination part in the part array
    }

    //********************************************************
    /// <summary>
    /// Class used for detection of cycles or concatenations between links.
    /// </summary>
    public class CLinkAnalyzer
    {
        /// <summary>
        /// A part's position in this list is its row and column in the matrices built below. Parts
        /// are appended only, so these indices stay valid.
        /// </summary>
        private ArrayList faoPart = new ArrayList();    // all parts involved in links
        private ArrayList faoLink = new ArrayList();    // all links given as couple part -> part

        public CLinkAnalyzer() { }

        /// <summary>
        /// Each part is stored once, found by IndexOf and therefore by its Equals. Duplicate links
        /// are stored again but only set the same matrix cell.
        /// </summary>
        public void gAddLink(DevicePart oSrc, DevicePart oDst)
        {
            TypeLinkDetail oLinkDetail = new TypeLinkDetail();
            // find existing position of src in the array, add it if it does not exist
            oLinkDetail.iSrcIndex = faoPart.IndexOf(oSrc);
            if (oLinkDetail.iSrcIndex == -1) oLinkDetail.iSrcIndex = faoPart.Add(oSrc);
            // find existing position of dst in the array, add it if it does not exist
            oLinkDetail.iDstIndex = faoPart.IndexOf(oDst);
            if (oLinkDetail.iDstIndex == -1) oLinkDetail.iDstIndex = faoPart.Add(oDst);
            // add the link to output
            faoLink.Add(oLinkDetail);
        }

        //********************************************************
        /// <summary>
        /// Find cycles in the set of links. If there is a cycle there 
        /// is at least one dp which can reach itself.
        /// It means that you can follow some link path and
        /// finish after each couple of dps in the path has been traversed.
        /// Best example of this is when links form a closed loop.
        /// </summary>
        /// <returns>True = cycle found</returns>
        public bool gbDetectCycle()
        {
            // Builds the reachability closure in O(n^3) time and O(n^2) memory. A true cell on the
            // diagonal means a part can reach itself. Example: links A->B and B->A give
            // closure[A,A] = true.
            bool[,] oAdjacence = new bool[faoPart.Count, faoPart.Count];
            // fill in first adjacence matrix from existing links
            foreach (TypeLinkDetail oLink in faoLink) oAdjacence[oLink.iSrcIndex, oLink.iDstIndex] = true;
            // Warshall's algoritm
            for (int i = 0; i < faoPart.Count; i++)
                for (int j = 0; j < faoPart.Count; j++)
                    if (oAdjacence[j, i])
                        for (int k = 0; k < faoPart.Count; k++) oAdjacence[j, k] = oAdjacence[j, k] || oAdjacence[i, k];
            // check diagonal for ones
            for (int i = 0; i < faoPart.Count; i++) if (oAdjacence[i,i]) return true;
            return false;
        }

        //********************************************************
        /// <summary>
        /// Detect concatenation between dps. If there is a concatenation 
        /// there is at least one path between two dps.
        /// Best example of this is when links form two parallel chains
        /// from switch to relays.
        /// It is possible to extend lookup further down the hierarchy 
        /// to find transitive path from the beginning to the end of chain.
        /// </summary>
        /// <param name="iMaxConcatenation">range of search in each chain</param>
        /// <returns>True = concatenation found</returns>
        public bool gbDetectConcatenation(int iMaxConcatenation)
        {
            bool bRet = false;
            if (iMaxConcatenation <= 0) return bRet;
            int[,] oAdjacence = new int[faoPart.Count, faoPart.Count];
            int[,] oPower = new int[faoPart.Count, faoPart.Count];
            int[,] oRes = new int[faoPart.Count, faoPart.Count];
            foreach (TypeLinkDetail oLink in faoLink)
            {
                oAdjacence[oLink.iSrcIndex, oLink.iDstIndex] = 1;
                oPower[oLink.iSrcIndex, oLink.iDstIndex] = 1;
            }
            // multiply oPower with oAdjacence to raise oPower to power of next number
            while (--iMaxConcatenation > 0)
            {
                for (int i = 0; i < faoPart.Count; i++)
                    for (int j = 0; j < faoPart.Count; j++)
                    {
                        int iTemp = 0;
                        // Path counts can grow exponentially with the power on dense graphs. The
                        // test below only needs counts of at least 1.
                        for (int k = 0; k < faoPart.Count; k++) iTemp += oPower[i, k] * oAdjacence[k, j];
                        oRes[i, j] = iTemp;
                    }
                // set back power from result
                for (int i = 0; i < faoPart.Count; i++)
                    for (int j = 0; j < faoPart.Count; j++) oPower[i, j] = oRes[i, j];
            }
            // detect ones in result oPower matrix
            for (int i = 0; i < faoPart.Count; i++)
                for (int j = 0; j < faoPart.Count; j++) if (oPower[i, j] >= 1) return true;
            return bRet;
        }
    }

}
