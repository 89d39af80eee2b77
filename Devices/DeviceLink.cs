/*
 * Connects a part of one device to a part of another through a function. A DeviceLink names its
 * devices and part ids and holds its own copy of a function, whose parameters are the link's
 * parameters. LinkControler owns the list of links. Adding or removing a link triggers
 * gActiveUpdate on both affected parts and sets the change flag. The controller writes its links
 * to project XML and reads them back, silently skipping any link whose devices, parts or function
 * cannot be resolved or do not fit. Each controller registers with the localizer so that link
 * functions take their names and parameter localisation from the function definitions.
 */
using System;
using System.Xml;
using System.Collections;

namespace Devices
{
	public class DeviceLink : IParamList {

		public DeviceLink() {
			fbVisible = true;
		}

		public DeviceFunction poFunction {
			get { return foFunction;  }
			// Setting the function re-binds its shared parameters to the destination part.
			// poDstPart dereferences poDst, so poDst must be set before the function, as the
			// loader does.
			set {
				foFunction = value;
				mReplaceFunctionSharedParams();
			}
		}

		public bool pbVisible {
			get {return fbVisible; }
			set {fbVisible = value; }
		}

		public int piTag {
			get { return fiTag; }
			set { fiTag = value; }
		}

		public string psHWLink {
			get { return this.fsHWLink; }
			set { this.fsHWLink = value; }
		}

		protected void mReplaceFunctionSharedParams() {
			if (this.poDstPart == null) return;
			if(this.foFunction == null) return;
      this.foFunction.gReplaceSharedParams(this.poDstPart.poSharedParams);
		}

		#region Private variables
		private Device foSrc;
		private Device foDst;
		private string fsSrcPartId;
		private string fsDstPartId;
		private DeviceFunction foFunction;
		private bool fbVisible;
		private int fiTag;
		private string fsHWLink;
		#endregion

		public Device poSrc {
			get { return foSrc; }
			set { foSrc = value; }
		}

		public string psSrcPartId {
			get { return fsSrcPartId; }
			set { fsSrcPartId = value; }
		}

		public string psDstPartId {
			get { return fsDstPartId; }
			set { fsDstPartId = value; }
		}

		public Device poDst {
			get { return foDst; }
			set { foDst = value; }
		}

		public DevicePart poSrcPart {
			// The part is looked up by id on every access; nothing is cached.
			get { return this.poSrc.poDeviceParts[psSrcPartId]; }
		}

		public DevicePart poDstPart {
			get { return this.poDst.poDeviceParts[psDstPartId]; }
		}

		#region Xml loader/saver

		public const string csParameters = "parameters";

		/// <summary>
		/// Writes a link element holding source and destination, each with guid and part id, and a
		/// function element with its id and a parameters child. The tag and hwlink attributes go on
		/// the link itself. poFunction must not be null here.
		/// </summary>
		public void gSaveToProjectXml(XmlNode oRootNode) {
			XmlDocument oDoc = oRootNode.OwnerDocument;
			XmlNode oLink = oDoc.CreateElement(LinkControler.csLinkXml);
			XmlNode oSrcDevice = oDoc.CreateElement(LinkControler.csLinkSourceXml);
			Quabemex.Lib.gSetNodeAttr(oSrcDevice, LinkControler.csDeviceXmlGuid, this.poSrc.pGuid.ToString());
			Quabemex.Lib.gSetNodeAttr(oSrcDevice, LinkControler.csDeviceXmlPartId, this.psSrcPartId);

			XmlNode oDstDevice = oDoc.CreateElement(LinkControler.csLinkDestinationXml);
			Quabemex.Lib.gSetNodeAttr(oDstDevice, LinkControler.csDeviceXmlGuid, this.poDst.pGuid.ToString());
			Quabemex.Lib.gSetNodeAttr(oDstDevice, LinkControler.csDeviceXmlPartId, this.psDstPartId);

			XmlNode oFunction = oDoc.CreateElement(LinkControler.csDeviceXmlFunction);
			Quabemex.Lib.gSetNodeAttr(oFunction, LinkControler.csDeviceXmlFunctionId, this.poFunction.psId);
			XmlNode oParaNode = Quabemex.Lib.goAppendNewElement(oFunction, csParameters);
			foFunction.poUsedParams.gSaveToProjectXml(oParaNode);

			oLink.AppendChild(oSrcDevice);
			oLink.AppendChild(oDstDevice);
			oLink.AppendChild(oFunction);

			//Tag
			Quabemex.Lib.gSetNodeAttr(oLink,"tag", fiTag.ToString());

			//Save HW Link
			Quabemex.Lib.gSetNodeAttr(oLink, LinkControler.csLinkAttrHWLink, fsHWLink);

			oRootNode.AppendChild(oLink);
		}

		#endregion

		/// <summary>
		/// The link's parameters are those of its function.
		/// </summary>
		public DeviceParamList poUsedParams { get { return this.poFunction.poUsedParams; } }
	}

	public class DeviceLinks : ArrayList {
		public int giAddLink(DeviceLink oLink) {
			return this.Add(oLink);
		}

		public void gRemoveLink(DeviceLink oLink) {
			this.Remove(oLink);
		}
	}

	public class LinkControler {
		#region Xml definitions

		public const string csLinkXml = "link";
		public const string csLinkSourceXml = "source";
		public const string csLinkDestinationXml = "destination";
		public const string csDeviceXmlGuid = "guid";
		public const string csDeviceXmlPartId = "partid";
		public const string csDeviceXmlFunctionId = "id";
		public const string csDeviceXmlFunctionParam = "param";
		public const string csDeviceXmlFunctionScript = "script";
		public const string csDeviceXmlFunction = "function";
		public const string csLinksRoot = "links";
		public const string csLinkAttrTag = "tag";
		public const string csLinkAttrHWLink = "hwlink";

		#endregion
		
    /// <summary>
    /// Links whose function id is no longer defined keep their current texts.
    /// </summary>
    public void gLocalizeFromTemplate() {
			foreach(DeviceLink oLink in this.poList) {
				DeviceFunction oUnlocFunc = FunctionDefs.goFindById(oLink.poFunction.psId);

				if(oUnlocFunc == null) {
					//function not exist
					continue;
				}
        
				//assign only same function, because only use name and param designation (localised only) from Def
				oLink.poFunction.gAssign(oUnlocFunc, true);
			}
    }

		protected bool			fbChanged;
		protected DeviceLinks foLinks = new DeviceLinks();

		public LinkControler() {
      // Each controller instance registers its own refresh with the localizer.
      Briritor.Data.Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(gLocalizeFromTemplate), Briritor.Data.LocalizePriority.lpDependOnDependent);

		}

		public DeviceLink this[int index] {
			get { return (DeviceLink) foLinks[index]; }
			set { foLinks[index] = value; }
		}

		public bool pbChanged {	get { return fbChanged; } 
																	set { fbChanged = value; } 
		}

		public DeviceLinks poList { get { return this.foLinks; } }

		public int giAddLink(DeviceLink oLink) {
			// Only debug builds check this. poFunction is dereferenced below either way.
			System.Diagnostics.Debug.Assert(oLink.poFunction != null , "Link.poFuncion = null");
			
      // The link is added to the list before both parts are updated with this controller. Then the
      // function pulls in the relocated parameters of both parts.
      int iReturnValue = foLinks.Add(oLink);

			oLink.poSrcPart.gActiveUpdate(this);
      oLink.poDstPart.gActiveUpdate(this);
			oLink.poFunction.gAppendRelocateParams(oLink.poSrcPart, oLink.poDstPart);
			fbChanged = true;
			return iReturnValue;
		}

		/// <summary>
		/// Matching is directional: the same two parts with source and destination swapped do not
		/// count. Devices are compared by reference.
		/// </summary>
		public bool gbLinkExist(Device oSrc, Device oDst, string sSrcId, string sDstId) {
			for(int i=foLinks.Count-1; i>=0; i--) {
				DeviceLink oLink = this[i];
				if(oLink.poSrc == oSrc && oLink.poDst == oDst && oLink.psSrcPartId == sSrcId && oLink.psDstPartId == sDstId) return true;
			}
			return false;
		}

		public bool gbLinkExist(DeviceLink oLink) {
			return foLinks.IndexOf(oLink) >= 0;
		}

		public void gRemoveLink(DeviceLink oLink) {
			// Both devices are told before the link leaves the list. The parts are then flagged
			// and updated after removal, so their update runs with the link gone.
			oLink.poDst.gLinkAfterDelete(oLink);
			oLink.poSrc.gLinkAfterDelete(oLink);

			DevicePart oSrcPart = oLink.poSrc.poDeviceParts[oLink.psSrcPartId];
			DevicePart oDstPart = oLink.poDst.poDeviceParts[oLink.psDstPartId];

			oSrcPart.pbLinkChanged = true;
			oDstPart.pbLinkChanged = true;
			foLinks.Remove(oLink);
			oSrcPart.gActiveUpdate(this);
			oDstPart.gActiveUpdate(this);
			fbChanged = true;
		}

		//Remove all links associated with this device
		public void gRemoveLinkByDevice(Device oDevice) {
			// Iterating backwards keeps indices valid while gRemoveLink shrinks the list; going
			// forwards would skip the entry after each removed one.
			for(int i=foLinks.Count-1; i>=0; i--) {
				DeviceLink oLink = this[i];					
				if(oLink.poSrc == oDevice || oLink.poDst == oDevice) this.gRemoveLink(oLink);
			}
		}

		//Remove all links associated with this part of device
		public void gRemoveLinkByPart(DevicePart oPart) {
			for(int i=foLinks.Count-1; i>=0; i--) {
				DeviceLink oLink = this[i];					
				// && binds tighter than ||, so this matches a link that touches the part at either
				// end.
				if(oLink.poSrc == oPart.poOwner && oLink.psSrcPartId == oPart.psId ||
					oLink.poDst == oPart.poOwner && oLink.psDstPartId == oPart.psId) this.gRemoveLink(oLink);
			}
		}

		//Retruns true if sended part is linked (anywhere); otherwise false
		public bool gbPartIsLinked(DevicePart oPart) {
			Device oDev = oPart.poOwner;
			foreach(DeviceLink oLink in foLinks) {
				if(oLink.poSrc == oDev)
					if(oLink.psSrcPartId == oPart.psId) return true;
				if(oLink.poDst == oDev)
					if(oLink.psDstPartId == oPart.psId) return true;
			}
			return false;
		}

		//Retruns true if sended device is linked (anywhere); otherwise false
		public bool gbDeviceIsLinked(Device oDev) {
			foreach(DeviceLink oLink in foLinks) {
				if(oLink.poSrc == oDev) return true;
				if(oLink.poDst == oDev) return true;
			}
			return false;
		}

		/// <summary>
		/// Counts links leaving this part; giInPartLinkCount below counts links arriving at it.
		/// </summary>
		public int giOutPartLinkCount(DevicePart oPart) {
			Device oDev = oPart.poOwner;
			int	iRetVal = 0;
			foreach(DeviceLink oLink in foLinks) {
				if(oLink.poSrc == oDev && oLink.psSrcPartId == oPart.psId) iRetVal ++;
			}
			return iRetVal;
		}

		public int giInPartLinkCount(DevicePart oPart) {
			Device oDev = oPart.poOwner;
			int	iRetVal = 0;
			foreach(DeviceLink oLink in foLinks) {
				if(oLink.poDst == oDev && oLink.psDstPartId == oPart.psId) iRetVal ++;
			}
			return iRetVal;
		}

		/// <summary>
		/// Returns the function of the first link whose source part is this part object, or null.
		/// </summary>
		public DeviceFunction goGetSrcPartActiveFunction(DevicePart oPart) {
			DevicePart oItemPart;
			foreach (DeviceLink oItem in foLinks){
				oItemPart = oItem.poSrc.poDeviceParts[oItem.psSrcPartId];
				if(oItemPart == oPart) {
					return oItem.poFunction;

				}
			}
			return null;
		}

		public void gClear()
		{
			// Unlike gRemoveLink, this only empties the list: no part is updated and fbChanged is
			// left as it is.
			foLinks.Clear();
		}

		public int giCount(){
			return foLinks.Count;
		}


		public void gLoadFromProjectXml(XmlNode oNode, DeviceList oDeviceList, Version oVersion) {
			// Each child node is taken as a link. Any unresolvable reference skips that link
			// without an error.
			foreach(XmlNode oLinkNode in oNode.ChildNodes) {								
				XmlNode oSrcNode = oLinkNode[LinkControler.csLinkSourceXml];

				if(oSrcNode == null) {
					continue;
				}

				Device oSrcDev = oDeviceList.goFindDeviceByGuid(oSrcNode.Attributes.GetNamedItem(LinkControler.csDeviceXmlGuid).Value);
				
				if(oSrcDev == null) {
					continue;
				}
					
				string sSrcPartId = Quabemex.Lib.gsConvertId(Quabemex.Lib.gsXmlAttr(oSrcNode, LinkControler.csDeviceXmlPartId));

				if(sSrcPartId == null) {
					continue;
				}

				if (!(oSrcDev.poDeviceParts.gbPartExist(sSrcPartId))) {
					continue;
				}

				XmlNode oDstNode = oLinkNode[LinkControler.csLinkDestinationXml];

				if(oDstNode == null) {
					continue;
				}

				Device oDstDev = oDeviceList.goFindDeviceByGuid(oDstNode.Attributes.GetNamedItem(LinkControler.csDeviceXmlGuid).Value);

				if(oDstDev == null) {
					continue;
				}
				
				string sDstPartId = Quabemex.Lib.gsConvertId(Quabemex.Lib.gsXmlAttr(oDstNode, LinkControler.csDeviceXmlPartId));

				if(sDstPartId == null) {
					continue;
				}

				if (!(oDstDev.poDeviceParts.gbPartExist(sDstPartId))) {
					continue;
				}
				
				DevicePart oDstPart = oDstDev.poDeviceParts[sDstPartId];
				DevicePart oSrcPart = oSrcDev.poDeviceParts[sSrcPartId];

				// A module part without module data cannot take a link, so the link is dropped.
				if(oDstPart.gbIsModule() && oDstPart.poModuleData == null) {
					continue;
				}
				if(oSrcPart.gbIsModule() && oSrcPart.poModuleData == null) {
					continue;
				}

				XmlNode oFuncNode = oLinkNode[LinkControler.csDeviceXmlFunction];

				if(oFuncNode == null) {
					continue;
				}
															
				string sFunctionId = Quabemex.Lib.gsConvertId(Quabemex.Lib.gsXmlAttr(oFuncNode, LinkControler.csDeviceXmlFunctionId));

				if(sFunctionId == null) {
					continue;
				}

				// The function must be defined, and by id it must be among the destination part's
				// in-functions and the source part's out-functions.
				DeviceFunction oTemplateLinkFunction = FunctionDefs.goFindById(sFunctionId);
				if(oTemplateLinkFunction == null) {
					continue;
				}

				DeviceFunctionList oList = oDstDev.poDeviceParts[sDstPartId].poInFunctions;
				if(!oList.gbFunctionExist(oTemplateLinkFunction)) {
					continue;
				}

				oList = oSrcDev.poDeviceParts[sSrcPartId].poOutFunctions;
				if(!oList.gbFunctionExist(oTemplateLinkFunction)) {
					continue;
				}

				DeviceLink oLink = new DeviceLink();

				oLink.poDst = oDstDev;
				oLink.poSrc = oSrcDev;
				oLink.psSrcPartId = sSrcPartId;
				oLink.psDstPartId = sDstPartId;

				// Both devices and part ids are set first, since the poFunction setter reads
				// poDstPart. The clone is owned by the link.
				oLink.poFunction = oTemplateLinkFunction.gDeepClone(oLink);

				oLink.psHWLink = Quabemex.Lib.gsXmlAttrDef(oLinkNode, LinkControler.csLinkAttrHWLink, null);

				//Tag
				oLink.piTag = Quabemex.Lib.giStrToIntDef(Quabemex.Lib.gsXmlAttrDef(oLinkNode, LinkControler.csLinkAttrTag, null), 0);

				//register in control list
				giAddLink(oLink);

				// Saved parameter values are loaded only after registration, when the list already
				// holds the relocated parameters.
				oLink.poFunction.poUsedParams.gLoadFromProjectXml(oFuncNode[DeviceLink.csParameters]);
			}
		}

		public void gSaveToProjectXml(XmlNode oRootNode) {
			// Links are written in list order, each as a new child of oRootNode.
			for(int i=0; i<foLinks.Count; i++) {
				((DeviceLink)foLinks[i]).gSaveToProjectXml(oRootNode);
			}
		}		
	}//end of LinkControle

}
