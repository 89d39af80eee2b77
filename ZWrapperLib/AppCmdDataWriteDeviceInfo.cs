/*
 * Holds what a write-device-info command carries: node ID, learn-mode and wake-up flags, and
 * device info.
 */
using System;
using Microsoft.VisualC;

namespace ZWrapperLib
{
    public class AppCmdDataWriteDeviceInfo : AppCmdData
    {
        public byte byNodeID;
        public Boolean bLearnMode;
        public bool bWakeUpUpdate;
        public WrapperDeviceInfo oDeviceInfo;
        /// <summary>
        /// Stays null unless a caller assigns a mask.
        /// </summary>
        public byte[] abyRoutingMask = null;
         
        public AppCmdDataWriteDeviceInfo(TypeApplicationCommand eAppCmd) : base(eAppCmd)
        {
        }
    }
}
