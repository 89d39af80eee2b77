// Stands for the native part of ZWrapperLib: the driver of the USB Z-Wave controller (its serial
// link RFSerial_* and its installation manager InstMgm_*), the C runtime start and end, and the
// kernel32 GetTickCount and Sleep, which ZWrapper calls as global functions.
//
// No controller is here. The environment variable ZWAVE_CONTROLLER names an XML file that
// describes one and the devices in its reach:
//   <controller homeid="00C0FFEE" nodeid="1">
//     <node id="2" type="16" included="true" neighbours="3 4"/>
//     <node id="3" type="17" power="DC" slave="false" producer="1" neighbours="2"/>
//   </controller>
// type is the device type byte; power is AC unless "DC"; slave is true unless "false"; producer is
// the manufacturer id; neighbours lists the nodes that the node reaches.
// Without the variable, or when its file is not there, the port has no controller: RFSerial_Init
// fails and RFSerial_GetLastError gives 2 (ERROR_FILE_NOT_FOUND, as the opening of a missing port).
// A node with included="true" is in the controller's network. An add includes the next node that
// is not, or fails when none is left, as a real add does when no device answers; a remove takes
// the node out. The network lasts while the program runs; the file is read again only when the
// variable names another file.
// A started command is answered on the next RFSerial_Main through ZWrapper.mDoAppCmdResult; the
// commands a node answers send their ZW_INFO_..._STARTED first. Commands not listed in mbAnswer
// fail. With the port closed, RFSerial_Main waits 50 ms as a read that times out, so the
// reconnect count in ZW_Main takes time.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace ZWrapperLib
{
	internal static class Module
	{
		private const int ciErrorNoController = 2;
		private const int ciNodeMaskSize = 29;
		private static string msSetting = null;
		private static XmlDocument moSetting = null;
		private static bool mbOpen = false;
		private static int miLastError = 0;
		private static AppCmdData moPending = null;

		internal static int __crt_dll_initialize()
		{
			return 1;
		}

		internal static int __crt_dll_terminate()
		{
			return 1;
		}

		internal static uint GetTickCount()
		{
			return (uint)Environment.TickCount;
		}

		internal static void Sleep(int iMilliseconds)
		{
			Thread.Sleep(iMilliseconds);
		}

		internal static void RFSerial_Init()
		{
			string sSetting = Environment.GetEnvironmentVariable("ZWAVE_CONTROLLER");
			if (sSetting == null || !File.Exists(sSetting))
			{
				miLastError = ciErrorNoController;
				return;
			}
			if (sSetting != msSetting)
			{
				moSetting = new XmlDocument();
				moSetting.Load(sSetting);
				msSetting = sSetting;
			}
			miLastError = 0;
			mbOpen = true;
		}

		internal static int RFSerial_GetLastError()
		{
			return miLastError;
		}

		internal static void RFSerial_Done()
		{
			mbOpen = false;
			moPending = null;
		}

		internal static void RFSerial_Main()
		{
			if (!mbOpen)
			{
				Thread.Sleep(50);
				return;
			}
			if (moPending == null)
			{
				return;
			}
			AppCmdData oAppCmdData = moPending;
			moPending = null;
			ZWrapper.mDoAppCmdResult(mbAnswer(oAppCmdData));
		}

		internal static void InstMgm_Start(AppCmdData oAppCmdData)
		{
			moPending = oAppCmdData;
		}

		internal static void InstMgm_Abort()
		{
			moPending = null;
		}

		internal static byte InstMgm_GetDeviceType(byte byNodeID)
		{
			XmlElement oNode = moGetNode(byNodeID);
			if (oNode == null)
			{
				return 0;
			}
			return (byte)miAttr(oNode, "type", 0);
		}

		private static bool mbAnswer(AppCmdData oAppCmdData)
		{
			XmlElement oController = moSetting.DocumentElement;
			XmlElement oNode;
			switch (oAppCmdData.peAppCmd)
			{
				case TypeApplicationCommand.ZW_APPCMD_GET_CONTROLLER_INFO:
					AppCmdDataGetControllerInfo oInfo = (AppCmdDataGetControllerInfo)oAppCmdData;
					oInfo.iHomeID = int.Parse(oController.GetAttribute("homeid"), NumberStyles.HexNumber);
					oInfo.byNodeID = (byte)miAttr(oController, "nodeid", 1);
					oInfo.bIsPrimary = true;
					oInfo.bIsBriritorDongle = true;
					return true;
				case TypeApplicationCommand.ZW_APPCMD_ADD_DEVICE:
					oNode = (XmlElement)oController.SelectSingleNode("node[not(@included='true')]");
					if (oNode == null)
					{
						return false;
					}
					oNode.SetAttribute("included", "true");
					ZWrapper.mSendInformation(TypeInformation.ZW_INFO_ADD_DEVICE_STARTED);
					mFillDeviceInfo((AppCmdDataGetDeviceInfo)oAppCmdData, oNode);
					return true;
				case TypeApplicationCommand.ZW_APPCMD_GET_DEVICE_INFO:
					oNode = moGetNode(((AppCmdDataGetDeviceInfo)oAppCmdData).byNodeID);
					if (oNode == null)
					{
						return false;
					}
					ZWrapper.mSendInformation(TypeInformation.ZW_INFO_GET_DEVICE_INFO_STARTED);
					mFillDeviceInfo((AppCmdDataGetDeviceInfo)oAppCmdData, oNode);
					return true;
				case TypeApplicationCommand.ZW_APPCMD_UPDATE_DEVICE:
					return moReach(((AppCmdDataUpdateDevice)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_UPDATE_DEVICE_STARTED) != null;
				case TypeApplicationCommand.ZW_APPCMD_WAKE_UP:
					return moReach(((AppCmdDataWakeUp)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_WAKE_UP_STARTED) != null;
				case TypeApplicationCommand.ZW_APPCMD_IDENTIFY_NODE:
					return moReach(((AppCmdDataIdentifyNode)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_IDENTIFY_NODE_STARTED) != null;
				case TypeApplicationCommand.ZW_APPCMD_SECURE_DEVICE:
					return moReach(((AppCmdDataSecureDevice)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_SET_SECURITY_STARTED) != null;
				case TypeApplicationCommand.ZW_APPCMD_REDISCOVER_DEVICE:
					return moReach(((AppCmdDataRediscoverDevice)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_REDISCOVER_STARTED) != null;
				case TypeApplicationCommand.ZW_APPCMD_REMOVE_NODE:
					oNode = moReach(((AppCmdDataRemoveNode)oAppCmdData).byNodeID, TypeInformation.ZW_INFO_REMOVE_NODE_STARTED);
					if (oNode == null)
					{
						return false;
					}
					oNode.RemoveAttribute("included");
					return true;
				case TypeApplicationCommand.ZW_APPCMD_MEASURE_LINK:
					AppCmdDataMeasureLink oLink = (AppCmdDataMeasureLink)oAppCmdData;
					if (moGetNode(oLink.byNodeDstID) == null)
					{
						return false;
					}
					oNode = moReach(oLink.byNodeSrcID, TypeInformation.ZW_INFO_MEASURE_LINK_STARTED);
					if (oNode == null)
					{
						return false;
					}
					oLink.iPowerLevel = oLink.iFirstPowerLevel;
					oLink.iTestFrameCountSuccess = 0;
					if (Array.IndexOf(masNeighbours(oNode), oLink.byNodeDstID.ToString()) >= 0)
					{
						oLink.iTestFrameCountSuccess = oLink.iTestFrameCount;
					}
					return true;
				case TypeApplicationCommand.ZW_APPCMD_ROUTING_TABLE:
					AppCmdDataRoutingTable oTable = (AppCmdDataRoutingTable)oAppCmdData;
					oNode = moGetNode(oTable.byNodeID);
					if (oNode == null)
					{
						return false;
					}
					oTable.abyRoutingMask = new byte[ciNodeMaskSize];
					foreach (string sNodeID in masNeighbours(oNode))
					{
						int iBit = int.Parse(sNodeID) - 1;
						oTable.abyRoutingMask[iBit / 8] |= (byte)(1 << (iBit % 8));
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// The included node with this id, or null; with the port closed no node answers.
		/// </summary>
		private static XmlElement moGetNode(byte byNodeID)
		{
			if (!mbOpen)
			{
				return null;
			}
			return (XmlElement)moSetting.DocumentElement.SelectSingleNode(string.Format("node[@id='{0}' and @included='true']", byNodeID));
		}

		private static XmlElement moReach(byte byNodeID, TypeInformation eInfo)
		{
			XmlElement oNode = moGetNode(byNodeID);
			if (oNode != null)
			{
				ZWrapper.mSendInformation(eInfo);
			}
			return oNode;
		}

		private static void mFillDeviceInfo(AppCmdDataGetDeviceInfo oData, XmlElement oNode)
		{
			oData.byNodeID = (byte)miAttr(oNode, "id", 0);
			oData.oDeviceInfo = new WrapperDeviceInfo();
			oData.oDeviceInfo.byDeviceType = (byte)miAttr(oNode, "type", 0);
			oData.oDeviceInfo.bACPowered = oNode.GetAttribute("power") != "DC";
			oData.oDeviceInfo.bIsSlave = oNode.GetAttribute("slave") != "false";
			oData.oDeviceInfo.wManufacturerID = (UInt16)miAttr(oNode, "producer", 0);
			oData.iVirtualCount = 0;
			oData.arVirtualNodes = new TypeVirtualNode[0];
		}

		private static string[] masNeighbours(XmlElement oNode)
		{
			return oNode.GetAttribute("neighbours").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static int miAttr(XmlElement oNode, string sName, int iDefault)
		{
			string sValue = oNode.GetAttribute(sName);
			if (sValue == "")
			{
				return iDefault;
			}
			return int.Parse(sValue);
		}
	}
}
