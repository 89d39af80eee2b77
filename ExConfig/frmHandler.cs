/*
 * Runs one operation of the shared device handler (Globals.poDeviceHandler) in a dialog and shows
 * its progress. The operations are connect, disconnect, scan, update, delete, measure, lock,
 * unlock and rediscovery. On first activation the form queues mDoProcess. That method hooks the
 * form's callbacks into the handler, loads the project's devices and links with gPrepareHandler,
 * and runs the chosen operation. While scanning, mDoFound turns each found device's XML into a
 * project Device. The OK button acts as Cancel during the run, and closing unhooks the callbacks,
 * clears the busy flag and saves the window position.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;

using Quabemex;
using Briritor.Data;
using Devices;

namespace ExConfig
{
	public partial class frmHandler : frmBasicDialog
	{
		/// <summary>
		/// Section key under which frmHandler_Load reads and frmHandler_Closed writes the window
		/// position.
		/// </summary>
		private const string csDesktopSection = "frmhandler";

		/// <summary>
		/// English defaults; mLocalize replaces them with catalog texts.
		/// </summary>
		private string fsScanningAbort = "Scanning aborted.";
		/// <summary>
		/// Format text for mDumpNotUnique: {0} is the address, {1} the system.
		/// </summary>
		private string fsDeviceAddressNotUnique = "Device address [{0}] is not unique in [{1}] system.";
		private string fsOK			= "OK";
		private string fsCancel		= "Cancel";
		private string fsTimeEstimation		= "Time estimation";
		private string fsPercentEstimation	= "Percent estimation";
		/// <summary>
		/// Makes frmHandler_Activated start the process on the first activation only.
		/// </summary>
		private bool fbActivated	= false;

		/// <summary>
		/// Highest scan order known. gPrepareHandler sets it, and mDoFound increments it before
		/// numbering each new device.
		/// </summary>
		private int fiScanOrder;
		private PictureBox imgScan;
		private Label lblProgressInfo;
		/// <summary>
		/// Editor settings passed to Device.gbEdit when the scan runs step by step.
		/// </summary>
		private CDeviceEditorCfg foEditParams;
		private HandlerMode feMode;
		private RichTextBox edtProgressInfo;
		/// <summary>
		/// Notification window that mDoNotification shows over this dialog.
		/// </summary>
		private ZWV.frmNotification ffrmNotification;
		private Label lblTimeEstimation;
	
		/// <summary>
		/// Optional callback run after mDoFound adds a device to the project; null means nobody is
		/// told.
		/// </summary>
		public EventDeviceAdded pevOnDeviceAdded;

		public delegate void EventDeviceAdded(Device oDevice);

		/// <summary>
		/// Required designer variable.
		/// 
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Only stores the mode; the work starts when the form is first activated.
		/// </summary>
		public frmHandler (HandlerMode eMode)
		{
			InitializeComponent();

			feMode				= eMode;

			ffrmNotification = new ZWV.frmNotification();
			foEditParams = new CDeviceEditorCfg(false, true);	
		}

		private void InitializeComponent()
		{
			this.imgScan = new System.Windows.Forms.PictureBox();
			this.lblProgressInfo = new System.Windows.Forms.Label();
			this.edtProgressInfo = new System.Windows.Forms.RichTextBox();
			this.lblTimeEstimation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(362, 247);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Visible = false;
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(610, 247);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// imgScan
			// 
			this.imgScan.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.imgScan.Location = new System.Drawing.Point(40, 176);
			this.imgScan.Name = "imgScan";
			this.imgScan.Size = new System.Drawing.Size(48, 50);
			this.imgScan.TabIndex = 8;
			this.imgScan.TabStop = false;
			this.imgScan.Visible = false;
			// 
			// lblProgressInfo
			// 
			this.lblProgressInfo.AutoSize = true;
			this.lblProgressInfo.Location = new System.Drawing.Point(8, 8);
			this.lblProgressInfo.Name = "lblProgressInfo";
			this.lblProgressInfo.Size = new System.Drawing.Size(109, 16);
			this.lblProgressInfo.TabIndex = 9;
			this.lblProgressInfo.Text = "Progress information";
			// 
			// edtProgressInfo
			// 
			this.edtProgressInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.edtProgressInfo.HideSelection = false;
			this.edtProgressInfo.Location = new System.Drawing.Point(8, 32);
			this.edtProgressInfo.Name = "edtProgressInfo";
			this.edtProgressInfo.ReadOnly = true;
			this.edtProgressInfo.Size = new System.Drawing.Size(678, 207);
			this.edtProgressInfo.TabIndex = 10;
			this.edtProgressInfo.Text = "";
			// 
			// lblTimeEstimation
			// 
			this.lblTimeEstimation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTimeEstimation.Location = new System.Drawing.Point(8, 250);
			this.lblTimeEstimation.Name = "lblTimeEstimation";
			this.lblTimeEstimation.Size = new System.Drawing.Size(360, 16);
			this.lblTimeEstimation.TabIndex = 11;
			// 
			// frmHandler
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(692, 278);
			this.Controls.Add(this.lblTimeEstimation);
			this.Controls.Add(this.edtProgressInfo);
			this.Controls.Add(this.lblProgressInfo);
			this.Controls.Add(this.imgScan);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimumSize = new System.Drawing.Size(700, 312);
			this.Name = "frmHandler";
			this.Text = "Handle devices";
			this.Resize += new System.EventHandler(this.frmHandler_Resize);
			this.Load += new System.EventHandler(this.frmHandler_Load);
			this.Closed += new System.EventHandler(this.frmHandler_Closed);
			this.Activated += new System.EventHandler(this.frmHandler_Activated);
			this.Controls.SetChildIndex(this.imgScan, 0);
			this.Controls.SetChildIndex(this.lblProgressInfo, 0);
			this.Controls.SetChildIndex(this.edtProgressInfo, 0);
			this.Controls.SetChildIndex(this.lblTimeEstimation, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Resets the handler and sets its mode, network and auto-lock flag, then feeds it every
		/// project device in program order and every link. Links are passed as source and
		/// destination GUID strings with part ids and the function id. The out value is the largest
		/// piScanOrder seen, or 0 when there are no devices; for orders 3, 7, 5 it is 7, so the
		/// next found device gets 8.
		/// </summary>
		public static void gPrepareHandler(CDeviceHandler oHandler, HandlerMode eMode, out int iMaxScanOrder)
		{
			oHandler.gClear();
			oHandler.peMode			= eMode;
			oHandler.poHandlerData.psNetwork = Globals.poProject.psNetworkId;
			oHandler.poHandlerData.pbAutoLock = ZWV.CZWVGlobals.poInstance.pbAutoLockDevice;

			iMaxScanOrder = 0;

			// sort devices
			DeviceList oDevicesSorted = new DeviceList(false);
			// The copy is sorted, so the order of Globals.poDevices itself is left unchanged.
			foreach(Device dev in Globals.poDevices)
				oDevicesSorted.Add(dev);
			oDevicesSorted.Sort(new DeviceProgramOrderComparer());

			foreach(Device dev in oDevicesSorted)
			{
				oHandler.gAddDevice(dev);
				if(dev.piScanOrder > iMaxScanOrder)
					iMaxScanOrder = dev.piScanOrder;
			}
			foreach(DeviceLink link in Globals.poLinkControler.poList)
				oHandler.gAddLink(link.poSrc.pGuid.ToString(), link.psSrcPartId, link.poDst.pGuid.ToString(), link.psDstPartId, link.poFunction.psId);
		}

		private void mDoProcess()
		{
			CDeviceHandler oHandler = Globals.poDeviceHandler;
			// Information and notification are added with +=, while the other callbacks are plain
			// assignments; mCleanUpEvents undoes both styles.
			oHandler.pevInformation += new CDeviceHandler.EventHandlerInformation(mDoInformation);
			oHandler.pevNotification += new CDeviceHandler.EventHandlerNotification(mDoNotification);
			oHandler.pevFound	= new CDeviceHandler.EventHandlerFound(mDoFound);
			oHandler.pevTimeEstimation	= new CDeviceHandler.EventHandlerTimeEstimation(mDoTimeEstimation);
			oHandler.pevPercentEstimation = new CDeviceHandler.EventHandlerPercentEstimation(mDoPercentEstimation);
			oHandler.pevAbortControl = new CDeviceHandler.EventHandlerAbortControl(mDoAbortControl);
			// Set before the try; frmHandler_Closed clears it, and the finally's Close always
			// leads there.
			oHandler.pbBusy = true;
			try
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					// do event to read pending mouse moves
					Application.DoEvents();
					// Sets fiScanOrder here so devices found later are numbered after the existing
					// ones.
					gPrepareHandler(oHandler, feMode, out fiScanOrder);
					btnOK.Enabled = true;
					// From now on the button reads Cancel, and btnOK_Click asks the handler to
					// abort.
					btnOK.Text = fsCancel;
					btnOK.Refresh();
					// do event again
					Application.DoEvents();
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
				// Connect and measure only connect. Disconnect and update first need
				// gbCheckRoutingTable to return true. Every other mode does its work only when
				// gbConnect succeeds.
				switch(feMode)
				{
					case HandlerMode.hmConnect : 
						oHandler.gbConnect();
						break;
					case HandlerMode.hmDisconnect :
						if (!gbCheckRoutingTable())
						{
							return;
						}
						oHandler.gbDisconnect();
						break;
					case HandlerMode.hmScan : 
						if (oHandler.gbConnect())
						{
							oHandler.gScan();
						}
						break;
					case HandlerMode.hmUpdate :
						if (!gbCheckRoutingTable())
						{
							return;
						}						
						if (oHandler.gbConnect())
						{
							oHandler.gUpdate();
						}
						break;
					case HandlerMode.hmDelete : 
						if (oHandler.gbConnect())
						{
							oHandler.gDelete();
						}
						break;
					case HandlerMode.hmMeasure : 
						oHandler.gbConnect();
						break;
					case HandlerMode.hmSecurityLock : 
						if (oHandler.gbConnect()) oHandler.gSecurity(true);
						break;
					case HandlerMode.hmSecurityUnlock : 
						if (oHandler.gbConnect()) oHandler.gSecurity(false);
						break;
					case HandlerMode.hmRediscovery : 
						if (oHandler.gbConnect()) oHandler.gRediscovery();
						break;
				}
			}
			finally
			{
				// Reached on every outcome, including the early returns and exceptions, so the
				// dialog always closes with OK.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		protected override void mLocalize()
		{
			// Catalogs 118 and 123 are the ones miGetCatalog returns for scan and update.
			fsScanningAbort	= Localizer.gsText(118, 105);
			fsDeviceAddressNotUnique = Localizer.gsText(1000, 159);
			fsOK			= Localizer.gsText(1, 101);
			fsCancel		= Localizer.gsText(1, 102);
			fsTimeEstimation		= Localizer.gsText(118, 110);
			fsPercentEstimation = Localizer.gsText(118, 111);
			ffrmNotification.gSetCaption(Localizer.gsText(118, 106));
			switch (feMode)
			{
				case HandlerMode.hmScan : 
					// Delete uses the same texts as Scan; Lock, Unlock and Measure keep the
					// designer texts.
					Localizer.gLocalize(118, 101, this);
					Localizer.gLocalize(118, 104, lblProgressInfo);
					break;
				case HandlerMode.hmUpdate : 
					Localizer.gLocalize(123, 101, this);
					Localizer.gLocalize(123, 104, lblProgressInfo);
					break;
				case HandlerMode.hmDelete : 
					Localizer.gLocalize(118, 101, this);
					Localizer.gLocalize(118, 104, lblProgressInfo);
					break;
				case HandlerMode.hmConnect : 
					Localizer.gLocalize(118, 107, this);
					Localizer.gLocalize(118, 107, lblProgressInfo);
					break;
				case HandlerMode.hmDisconnect : 
					Localizer.gLocalize(118, 108, this);
					Localizer.gLocalize(118, 108, lblProgressInfo);
					break;
				case HandlerMode.hmRediscovery : 
					Localizer.gLocalize(118, 109, this);
					Localizer.gLocalize(118, 104, lblProgressInfo);
					break;
			}
			// Repaints at once so the new texts are visible right away.
			Refresh();
			Application.DoEvents();
		}


		protected void mDumpNotUnique(string sDeviceAddress, string sDeviceSystem)
			{
				// Sent through the handler's information event, so while the form is hooked it
				// ends up in edtProgressInfo and the log via mDoInformation.
				string sInf = string.Format(fsDeviceAddressNotUnique, sDeviceAddress, sDeviceSystem);
				Globals.poDeviceHandler.pevInformation(sInf, CDeviceHandler.HandlerInfoType.hitError);
			}

		/// <summary>
		/// The handler calls this once per found device. bCancel becomes true only when the
		/// step-by-step editor is cancelled. oDevice stays null when an address conflict is left
		/// unresolved or no device object can be created.
		/// </summary>
		protected void mDoFound(string sDeviceXml, out bool bCancel, out Device oDevice)
		{
			bCancel = false;  
			oDevice = null;
			// get device xml values
			XmlDocument doc = new XmlDocument();
			// No resolver, so loading the XML fetches no external resources.
			doc.XmlResolver = null;
			doc.LoadXml(sDeviceXml);
			XmlNode root = doc.DocumentElement;
			string sDeviceType			= Lib.gsXmlNodeAttr(root, "type",				"value");
			string sDeviceSystem		= Lib.gsXmlNodeAttr(root, "system",				"value");
			string sDeviceAddress		= Lib.gsXmlNodeAttr(root, "address",			"value");
			string sDeviceNetwork		= Lib.gsXmlNodeAttr(root, "network",			"value");
			string sDevicePower			= Lib.gsXmlNodeAttr(root, "power",				"value");
			string sTag					= Lib.gsXmlNodeAttr(root, "tag",				"value");
			string sFlags				= Lib.gsXmlNodeAttr(root, "flags",				"value");
			string sDeleteTerm			= Lib.gsXmlNodeAttr(root, "deleteterm",			"value");
			string sApplicationVersion	= Lib.gsXmlNodeAttr(root, "applicationversion", "value");
			string sFirmwareVersion		= Lib.gsXmlNodeAttr(root, "firmwareversion",	"value");
			string sMultiLinkSupport	= Lib.gsXmlNodeAttr(root, "multilevellinksupport", "value");
			string sProducerId			= Lib.gsXmlNodeAttr(root, "producer",			"value");

			// delete device with this address
			Device oDeviceOverWrite = Globals.poDevices.goDeviceByAddress(sDeviceSystem, sDeviceAddress);
			// A device already at this system and address is removed. Unknown devices are removed
			// directly. Known devices are removed only if replaceable, and when they have links
			// only after the user agrees and their links are deleted. Otherwise the address is
			// reported as not unique and nothing is created.
			if (oDeviceOverWrite!=null)
			{
				if(!oDeviceOverWrite.pbUnknownDevice)
				{
					if (oDeviceOverWrite.pbReplaceable)
					{
						// ask, if links should be deleted
						if (Globals.poLinkControler.gbDeviceIsLinked(oDeviceOverWrite))
						{
							string sMsg = Localizer.gsText(1000, 216);
							if (!Messages.MsgYN(this, sMsg + string.Format(" [{0}]", oDeviceOverWrite.psName) ))
							{
								// notification
								mDumpNotUnique(sDeviceAddress, sDeviceSystem);
								// exit
								return;
							}
							// delete all links of this device
							Globals.poLinkControler.gRemoveLinkByDevice(oDeviceOverWrite);
						}
					}
					else
					{
						// notification
						mDumpNotUnique(sDeviceAddress, sDeviceSystem);
						// exit
						return;
					}
				}
				// delete device
				CApplication.poApp.gbRemoveDevice(oDeviceOverWrite);
			}

			// get device definition
			Device oDeviceDef = DeviceDefs.goDeviceByTypeString(sDeviceType);
			// notification, when device type is unknown
			if (oDeviceDef==null)
			{
				// An unknown type is reported, but processing goes on with a generic device from
				// the handler's goCreateDevice.
				string s = string.Format(DeviceList.gsMsgDeviceTypeUnknown, sDeviceType, sDeviceSystem);
				// notify
				Globals.poDeviceHandler.pevInformation(s, CDeviceHandler.HandlerInfoType.hitError);
			}

			// create device
			if (oDeviceDef==null)
			{
				oDevice = CApplication.poApp.poDeviceHandler.goCreateDevice();
			}
			else
			{
				// A known type gets a new instance of the definition's runtime class, which
				// gAssign later fills from the definition.
				oDevice = (Device)Activator.CreateInstance(oDeviceDef.GetType());
			}
			// Null here means neither path produced a device; the failure is logged and shown as a
			// warning.
			if (oDevice==null)
			{
				string s = string.Format(DeviceList.gsMsgDeviceTypeUnknown, sDeviceType, sDeviceSystem);
				// notify
				Globals.poDeviceHandler.pevInformation(s, CDeviceHandler.HandlerInfoType.hitError);
				// notification
				Messages.MsgWarning(this, s);
				return;
			}
			oDevice.gInit(false);

			// increase scanorder
			fiScanOrder++;

			// set from definition
			string sDeviceName = null;
			if (oDeviceDef==null)
			{
				// With no definition, the type string serves as both name and type; an empty type
				// becomes the unknown-type message with "???".
				if(sDeviceType==null || sDeviceType=="")
					sDeviceType = string.Format(DeviceList.gsMsgDeviceTypeUnknown, "???", sDeviceSystem);
				oDevice.psDeviceName = sDeviceType;
				oDevice.psDeviceType = sDeviceType;
				sDeviceName = sDeviceType;
			}
			else
			{
				oDevice.gAssign(oDeviceDef, false);
				sDeviceName = oDeviceDef.psDeviceName;
			}
			oDevice.pbUnknownDevice = (oDeviceDef==null);
			// Scan and program order get the same new counter, so DeviceProgramOrderComparer sorts
			// this device after the earlier ones in the next gPrepareHandler.
			oDevice.piScanOrder = fiScanOrder;
			oDevice.piProgramOrder = fiScanOrder;
			oDevice.psDeviceAddress = sDeviceAddress;
			oDevice.psDeviceSystem = sDeviceSystem;
			oDevice.pePowerSource = Device.gePowerFromString(sDevicePower);
			// Falls back to 0 when the flags attribute cannot be parsed.
			oDevice.piFlags = Lib.giStrToIntDef(sFlags, 0);
			oDevice.gDeleteTermFromString(sDeleteTerm);
			oDevice.psApplicationVersion = sApplicationVersion;
			oDevice.psFirmwareVersion = sFirmwareVersion;
			oDevice.pbMultiLevelLinkSupport = Lib.gbStringToBool(sMultiLinkSupport);
			oDevice.psTag = sTag;
			oDevice.psProducerId = sProducerId;
			// Looks up the producer name by system and id, falling back to
			// ProducersDefs.psUnknown.
			Producer oProd = ProducersDefs.goProducer(sDeviceSystem, sProducerId);
			if(oProd!=null)
				oDevice.psProducer = oProd.psName;
			else
				oDevice.psProducer = ProducersDefs.psUnknown;

			// load multiaddress
			oDevice.poMultiAddress.gLoadFromXml(doc.DocumentElement["multiaddress"]);

			// copy to our new scanned device
			Globals.poDeviceHandler.gInitFounded(oDevice);

			//resolve all parameters
			oDevice.gFillParametersFromDriver();

			//refresh dependency
			oDevice.poDeviceParts.gSetDependency();

			// first apply function dependency
			oDevice.gApplyFunctionDependency(oDeviceDef);

			// adjust params by active part
			oDevice.gActiveParamUpdate(Globals.poLinkControler);

			// create name
			int iIndex = 1;
			// The base name gets a counter that starts at 1 and rises until the name is unique.
			// For example, with Dimmer1 and Dimmer2 taken, the device becomes Dimmer3.
			string sName = string.Format(sDeviceName + "{0}", iIndex);
			while (!Globals.poDevices.gbIsDeviceNameUnique(sName, null))
				sName = string.Format(sDeviceName + "{0}", ++iIndex);
			oDevice.psName = sName;
			oDevice.gParametersChanged();

			// edit device step by step
			if (Globals.poOptions.pbStepByStepScan)
				bCancel = !oDevice.gbEdit(foEditParams);

			// mark all parts as unchanged
			foreach (DevicePart oDevicePart in oDevice.poDeviceParts.poPartsList)
				oDevicePart.pbLinkChanged = false;

			// use network from first device
			if (Globals.poProject.psNetworkId==null || Globals.poProject.psNetworkId=="")
				if (sDeviceNetwork!=null) Globals.poProject.psNetworkId = sDeviceNetwork;

			// add device to project
			Globals.poDevices.giAddDevice(oDevice);
			// The device is added even when the step-by-step editor was cancelled; only the abort
			// message below depends on bCancel.
			Refresh();

			// call event
			if (pevOnDeviceAdded!=null) pevOnDeviceAdded(oDevice);
			if (bCancel)
				Globals.poDeviceHandler.pevInformation(fsScanningAbort, CDeviceHandler.HandlerInfoType.hitInfo);
			// do event to update screen
			Application.DoEvents();
		}

		/// <summary>
		/// Writes each message to the progress box and to the application log. hitError is logged
		/// as an error and every other type as info.
		/// </summary>
		protected void mDoInformation(string sInformation, CDeviceHandler.HandlerInfoType hit)		
		{
			Lib.gAppendFormatedTextToRichText(edtProgressInfo, sInformation);
			CApplication.poApp.gLog(sInformation, (hit == CDeviceHandler.HandlerInfoType.hitError) ? EnumLogType.lgtError : EnumLogType.lgtInfo);
			// do event to update screen
			Application.DoEvents();
		} 
		
		private void mCenterNotification()
		{
			// Moves only the location; the width and height arguments are ignored because only
			// BoundsSpecified.Location is given.
			ffrmNotification.SetBounds((Width - ffrmNotification.Width)/2, 
				(Height - ffrmNotification.Height)/2, 0, 0, BoundsSpecified.Location);
		}

		private delegate void EventNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification);

		private void mDoNotification(CDeviceHandler.HandlerNotificationType eType, string sNotification)
		{
			if (eType==CDeviceHandler.HandlerNotificationType.hntShow)
			{
				ffrmNotification.gSetNotification(sNotification);
				// Re-parented to this dialog's handle each time it is shown, then centered.
				Lib.SetParent(ffrmNotification.Handle.ToInt32(), Handle.ToInt32());
				mCenterNotification();
				ffrmNotification.Show();
				ffrmNotification.Refresh();
			}
			else
			{
				ffrmNotification.Hide();
			}
		} 
		
		private void mDoTimeEstimation(string sTime)
		{
			// An empty string clears the label; any other value gets the localized prefix.
			if (sTime!="") lblTimeEstimation.Text = fsTimeEstimation + " " + sTime;
				else lblTimeEstimation.Text = "";
			lblTimeEstimation.Refresh();
		}
		
		private delegate void EventPercentEstimation(int iPercent);

		private void mDoPercentEstimation(int iPercent)
		{
			// The percent shares the label with the time estimate, so the last call wins. 100
			// clears it, while 42 shows "Percent estimation 42%".
			if (iPercent==100) lblTimeEstimation.Text="";
			else lblTimeEstimation.Text = fsPercentEstimation + " " + iPercent.ToString() +"%";
		}

		private void mDoAbortControl(bool bEnabled)
		{
			// The handler decides when aborting is possible; a wait cursor shows while it is not.
			btnOK.Enabled = bEnabled;
			btnOK.Refresh();
			if(bEnabled) this.Cursor = Cursors.Default;
			else this.Cursor = Cursors.WaitCursor;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Disabled first so repeated clicks do nothing while abort permission is checked.
			btnOK.Enabled = false;
			btnOK.Refresh();
			if (Globals.poDeviceHandler==null) return;
			if (Globals.poDeviceHandler.gbAbortAllowed())
			{
				// The callbacks are unhooked before gAbort, so no further progress reaches this
				// form; when aborting is refused, the button is re-enabled.
				mCleanUpEvents();
				Globals.poDeviceHandler.gAbort();
			}
			else
			{
				btnOK.Enabled = true;
				btnOK.Refresh();
			}
		}

		private void frmHandler_Activated(object sender, System.EventArgs e)
		{
			if (fbActivated) return;
			fbActivated = true;
			// Activated can fire many times. BeginInvoke queues mDoProcess to run after this event
			// returns, not inside it.
			BeginInvoke(new EventProcess(this.mDoProcess));
		}

		private delegate void EventProcess();

		protected override int miGetCatalog()
		{
			// Update uses catalog 123, scan uses 118, and every other mode uses 0.
			if (feMode == HandlerMode.hmUpdate)
				return 123;
			else if (feMode == HandlerMode.hmScan)
				return 118;
			else
				return 0;
		}

		protected override void mInitRights()
		{
			// no rights are defined yet
		}

		/// <summary>
		/// Called both on abort and on close. Removing a delegate that is no longer attached does
		/// nothing, because delegate equality compares target and method.
		/// </summary>
		private void mCleanUpEvents()
		{
			// event handlers
			Globals.poDeviceHandler.pevInformation -= new
				CDeviceHandler.EventHandlerInformation(mDoInformation);
			Globals.poDeviceHandler.pevNotification -= new
				CDeviceHandler.EventHandlerNotification(mDoNotification);
			Globals.poDeviceHandler.pevFound = null;
			Globals.poDeviceHandler.pevTimeEstimation = null;
			Globals.poDeviceHandler.pevPercentEstimation = null;
			Globals.poDeviceHandler.pevAbortControl = null;
		}

		/// <summary>
		/// Puts the dialog where frmHandler_Closed stored it.
		/// </summary>
		private void frmHandler_Load(object sender, System.EventArgs e)
		{
			// When nothing is stored, the current size and location are the default.
			Position oPosition = Globals.goDesktops.poActive.goReadPosition(csDesktopSection, "formpos", new Position(Size, Location, 0));
			Location = oPosition.goLocation();
			Size = oPosition.goSize();
		}

		private void frmHandler_Closed(object sender, System.EventArgs e)
		{
			// Lets the shared handler be used again after this dialog closes.
			Globals.poDeviceHandler.pbBusy = false;
			mCleanUpEvents();
			//restore process priority
			System.Diagnostics.Process.GetCurrentProcess().PriorityClass =
				System.Diagnostics.ProcessPriorityClass.Normal;
			//position form
			Globals.goDesktops.poActive.gWritePosition(csDesktopSection, "formpos",
				new Position(this.Size, this.Location, 0));

		}

		/// <summary>
		/// Repeats until no active device has the DiscoverDevice flag set: Yes runs rediscovery on them
		/// and checks again, No continues anyway (true), Cancel or close stops the task (false).
		/// </summary>
		public static bool gbCheckRoutingTable()
		{
			// get devices with active routing table
			DeviceList oDevices;
			string sMsg;
			while (true)
			{
				// Rebuilt on each pass, so devices cleared by rediscovery drop out; ignored
				// devices are never counted.
				oDevices = new DeviceList(false);
				foreach(Device dev in Devices.CApplication.poApp.poDevices)
				{
					if (!dev.pbIgnore && dev.gbCheckFlags((int)DeviceModeFlags.DiscoverDevice))
						oDevices.Add(dev);
				}
				//no devices exit
				if(oDevices.Count == 0) return true;
				// ask for action
				sMsg = Localizer.gsText(1000, 218);
				switch(Messages.MsgYNCancel(sMsg))
				{
					// leave task
					case DialogResult.No : return true;
					// perform action
					case DialogResult.Yes : Devices.CApplication.poApp.gRediscoveryDevices(oDevices);
						break;
					default : return false;
				}

			}

		}

		private void frmHandler_Resize(object sender, EventArgs e)
		{
			// Keeps the notification centered while the dialog is resized.
			mCenterNotification();
		}
	}

	/// <summary>
	/// Orders devices by piProgramOrder, ascending; gPrepareHandler uses it to sort. Both items
	/// must be Device, or the casts throw.
	/// </summary>
	public class DeviceProgramOrderComparer : IComparer
	{
		int IComparer.Compare(Object x, Object y)
		{
			Device dev1 = (Device)x;
			Device dev2 = (Device)y;
			return dev1.piProgramOrder.CompareTo(dev2.piProgramOrder);
		}
	}

}
