/*
 * Command data listing nodes, each pairing a node ID with its own byte mask, plus a node count.
 */
namespace ZWrapperLib
{
    public struct TypeRoutingMask
    {
        public byte byNodeID;
        public byte[] abyMask;
    }
    public class AppCmdDataRoutingMask : AppCmdData
    {
        public int iNodeCount;
        /// <summary>
        /// The constructor leaves this null and iNodeCount zero.
        /// </summary>
        public TypeRoutingMask[] arNodes ;

        public AppCmdDataRoutingMask(TypeApplicationCommand eAppCmd)
            : base(eAppCmd)
        {
            
        }
    }
}
