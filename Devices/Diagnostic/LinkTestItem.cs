/*
 * Holds four integer link-test settings with defaults of one test frame, one successful frame, one
 * step and a first power level of 100, and reads them from attributes of an XML node. Each
 * attribute is parsed on its own through Lib.giStrToIntDef with its default as the fallback value,
 * not with the value held before.
 */
using System.Xml;
using Quabemex;

namespace Devices.Diagnostic
{
    public class LinkTestItem
    {
        const string csXmlFrameCount      = "testframecount";
        const string csXmlFrameCountSuccess = "testframecountsuccess";
        const string csXmlStepCount       = "stepcount";
        const string csXmlFirstPowerLevel = "firstpowerlevel";

        const int ciDefFrameCount = 1;
        const int ciDefFrameCountSuccess = 1;
        const int ciDefStepCount = 1;
        const int ciDefFirstPowerLevel = 100;

        public int iTestFrameCount        = ciDefFrameCount;
        public int iTestFrameCountSuccess = ciDefFrameCountSuccess;
        public int iStepCount             = ciDefStepCount;
        public int iFirstPowerLevel       = ciDefFirstPowerLevel;

        public void gLoadFromXml(XmlNode oNode)
        {
            // A null node leaves all four values as they were, which on a new item means the
            // defaults.
            if(oNode==null) return;

            iTestFrameCount         =Lib.giStrToIntDef(Lib.gsXmlAttr(oNode,csXmlFrameCount), ciDefFrameCount);
            iTestFrameCountSuccess  =Lib.giStrToIntDef(Lib.gsXmlAttr(oNode,csXmlFrameCountSuccess), ciDefFrameCountSuccess);
            iStepCount              =Lib.giStrToIntDef(Lib.gsXmlAttr(oNode,csXmlStepCount), ciDefStepCount);
            iFirstPowerLevel        =Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, csXmlFirstPowerLevel), ciDefFirstPowerLevel);


        }
    }
}
