/*
 * Drives the Z-Wave handlers straight from test code, with no program window. Each test builds its
 * handler through moPrepare, which loads the texts of SYS/zwv.hnr from the output folder, sends
 * the handler's information and found events into two lists, and adds the given devices. Demo
 * tests go through moDemo, which writes a copy of PRJ/demo.xml with delay 0 into this instance's
 * temp folder and points the handler at that copy. The asserts then read the two lists, and
 * msFoundValue parses one found device's XML. Dispose clears the controller variable and deletes
 * the folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using Briritor.Data;
using Devices;
using Quabemex;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The Z-Wave handlers driven as frmHandler and frmMeasureProgress drive them, with the texts of
	/// the shipped SYS\zwv.hnr and, for the simulator, the shipped PRJ\demo.xml.
	/// </summary>
	public class ZWaveHandlerTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder. The
		/// constructor creates it and Dispose deletes it.
		/// </summary>
		private string fsDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		/// <summary>
		/// Holds the raw XML strings that pevFound reports, in the order they are reported.
		/// </summary>
		private ArrayList foFound = new ArrayList();
		private ArrayList foInformation = new ArrayList();

		/// <summary>
		/// Devices read their texts from the catalogue when their type is first used; without one
		/// loaded, an empty catalogue gives them their defaults.
		/// </summary>
		public ZWaveHandlerTests()
		{
			Directory.CreateDirectory(fsDir);
			// The catalogue field is static and shared by every test in the process. It is set
			// only when null, so a catalogue that was loaded earlier is kept.
			FieldInfo oCatalogs = typeof(Localizer).GetField("foLocalizeCatalogs", BindingFlags.NonPublic | BindingFlags.Static);
			if (oCatalogs.GetValue(null) == null) oCatalogs.SetValue(null, new SortedList());
		}

		public void Dispose()
		{
			// Environment variables are process-wide. Without this line, the nodes file from one
			// test would still be set for a later test that expects no controller.
			Environment.SetEnvironmentVariable("ZWAVE_CONTROLLER", null);
			Directory.Delete(fsDir, true);
		}

		/// <summary>
		/// The handler gets its texts as CHandlerList.gLoadFromXml gives them, the events that
		/// frmHandler hands it, and the devices as frmHandler.gPrepareHandler adds them.
		/// </summary>
		private T moPrepare<T>(T oHandler, params Device[] aoDevices) where T : CDeviceHandler
		{
			XmlDocument oHnr = new XmlDocument();
			oHnr.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYS", "zwv.hnr"));
			oHandler.gSetLocalizerEx(new CLocalizerEx());
			oHandler.poLocalizerEx.gScanXml(oHnr.DocumentElement, "zwv.hnr");
			oHandler.pevInformation += delegate(string sInformation, CDeviceHandler.HandlerInfoType eType) { foInformation.Add(sInformation); };
			// Never cancels and returns no device, so every device the handler reports ends up in
			// foFound.
			oHandler.pevFound = delegate(string sDeviceXml, out bool bCancel, out Device oDevice) { bCancel = false; oDevice = null; foFound.Add(sDeviceXml); };
			oHandler.gClear();
			foreach (Device oDevice in aoDevices)
				oHandler.gAddDevice(oDevice);
			return oHandler;
		}

		/// <summary>
		/// The shipped demo.xml, its delay set to 0 so that the simulator answers at once.
		/// </summary>
		private CZWaveDemoHandler moDemo(params Device[] aoDevices)
		{
			XmlDocument oDemo = new XmlDocument();
			oDemo.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PRJ", "demo.xml"));
			Lib.gSetNodeAttr(oDemo.DocumentElement["delay"], "value", "0");
			CZWaveDemoHandler oHandler = moPrepare(new CZWaveDemoHandler(), aoDevices);
			// The edited copy is saved into fsDir, so the shipped demo.xml stays as it is.
			oHandler.psConfigurationFile = Path.Combine(fsDir, "demo.xml");
			oDemo.Save(oHandler.psConfigurationFile);
			return oHandler;
		}

		private static Device moDevice(string sAddress, PowerType ePower, int iDiagIndex)
		{
			Device oDevice = new Device();
			oDevice.psName = "Device" + sAddress;
			oDevice.psDeviceSystem = "zwv";
			oDevice.psDeviceAddress = sAddress;
			oDevice.pePowerSource = ePower;
			oDevice.piDiagIndex = iDiagIndex;
			return oDevice;
		}

		/// <summary>
		/// Reads the value attribute of the element sElement under the root of the iIndex-th found
		/// XML.
		/// </summary>
		private string msFoundValue(int iIndex, string sElement)
		{
			XmlDocument oDoc = new XmlDocument();
			oDoc.LoadXml((string)foFound[iIndex]);
			return Lib.gsXmlNodeAttr(oDoc.DocumentElement, sElement, "value");
		}

		[Fact]
		public void DemoScanFindsTheDevicesOfDemoXmlThatTheProjectLacks()
		{
			// The project already holds address 3, so the scan reports only the three demo devices
			// that the project lacks.
			CZWaveDemoHandler oHandler = moDemo(moDevice("3", PowerType.ptAC, -1));
			Assert.True(oHandler.gbConnect());
			oHandler.gScan();
			Assert.Equal(3, foFound.Count);
			Assert.Equal("ZW_SWITCH", msFoundValue(0, "type"));
			Assert.Equal("2", msFoundValue(0, "address"));
			Assert.Equal("00C0FFEE", msFoundValue(0, "network"));
			Assert.Equal("ZW_SENSOR", msFoundValue(1, "type"));
			Assert.Equal("DC", msFoundValue(1, "power"));
		}

		[Fact]
		public void DemoProgrammingClearsTheChangesOfTheDevicesThatAnswer()
		{
			Device oSwitch = moDevice("2", PowerType.ptAC, -1);
			// The asserts expect address 2 to answer. They expect address 9 not to answer, so its
			// change flag must stay set.
			Device oMissing = moDevice("9", PowerType.ptAC, -1);
			foreach (Device oDevice in new Device[] { oSwitch, oMissing })
			{
				oDevice.gSetFlags(Device.ciFlagParameterChanged);
				oDevice.pbHandlerPerform = true;
			}
			CZWaveDemoHandler oHandler = moDemo(oSwitch, oMissing);
			oHandler.gUpdate();
			Assert.True(oSwitch.pbHandlerExecuted);
			Assert.False(oSwitch.pbUpdateNeeded);
			Assert.False(oMissing.pbHandlerExecuted);
			Assert.True(oMissing.pbUpdateNeeded);
			Assert.Equal(new object[] { "Device2: Update: done.", "Device9: Update: failed." }, foInformation.ToArray());
		}

		[Fact]
		public void DemoMeasurementAnswersFromTheDiagnosticItems()
		{
			// The diagnostic indexes 0, 1 and 2 are the rows and columns of the routing table that
			// is checked below.
			CZWaveDemoHandler oHandler = moDemo(moDevice("2", PowerType.ptAC, 0), moDevice("3", PowerType.ptAC, 1), moDevice("4", PowerType.ptDC, 2));
			bool[][] abRoutingTable = null;
			oHandler.pevRoutingTable = delegate(bool[][] ab) { abRoutingTable = ab; };
			oHandler.gMeasureRoutingTable(true);
			Assert.True(abRoutingTable[0][1]);
			Assert.True(abRoutingTable[0][2]);
			Assert.False(abRoutingTable[1][2]);

			// The queue is read in pairs, first (0,1) and then (1,2). Once it is empty, the third
			// request cancels, so exactly two results come back, 50 and -1.
			Queue oRequests = new Queue(new int[] { 0, 1, 1, 2 });
			ArrayList oResults = new ArrayList();
			oHandler.pevMeasureRequest = delegate(out MeasureData rMeasure, out bool bCancel)
			{
				rMeasure = new MeasureData();
				bCancel = oRequests.Count == 0;
				if (bCancel) return;
				rMeasure.iSectorFrom = (int)oRequests.Dequeue();
				rMeasure.iSectorInto = (int)oRequests.Dequeue();
			};
			oHandler.pevMeasureResult = delegate(MeasureData rMeasure, int iResult) { oResults.Add(iResult); };
			oHandler.gMeasure();
			Assert.Equal(new object[] { 50, -1 }, oResults.ToArray());
		}

		[Fact]
		public void HandlerConnectsToTheControllerAndScansItsNodes()
		{
			string sNodes = Path.Combine(fsDir, "nodes.xml");
			// The controller itself is node 1 and is not listed among the nodes, so two devices
			// are expected, with node 5 second.
			File.WriteAllText(sNodes, "<controller homeid=\"00C0FFEE\" nodeid=\"1\"><node id=\"2\" type=\"16\"/><node id=\"5\" type=\"1\" power=\"DC\"/></controller>");
			Environment.SetEnvironmentVariable("ZWAVE_CONTROLLER", sNodes);
			CZWaveHandler oHandler = moPrepare(new CZWaveHandler());
			Assert.True(oHandler.gbConnect());
			oHandler.gScan();
			oHandler.gbDisconnect();
			Assert.Equal(2, foFound.Count);
			Assert.Equal("00C0FFEE", msFoundValue(0, "network"));
			Assert.Equal("5", msFoundValue(1, "address"));
			Assert.Equal("DC", msFoundValue(1, "power"));
		}

		[Fact]
		public void HandlerReportsThatNoControllerAnswers()
		{
			// No ZWAVE_CONTROLLER is set here, so the connection attempt has nothing to reach.
			CZWaveHandler oHandler = moPrepare(new CZWaveHandler());
			Assert.False(oHandler.gbConnect());
			Assert.True(oHandler.pbFailed);
			Assert.False(oHandler.pbConnected);
			Assert.Contains("Network: failed. (2)", foInformation.ToArray());
		}
	}
}
