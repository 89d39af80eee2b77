using System;
using System.Reflection;
using Briritor.Data;
using Devices;
using Devices.Diagnostic;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// The rules under the diagnostic measurements: the shipped SYS\diagnose.sys turns a measured
	/// signal into percent, and routes run only through mains-powered devices.
	/// </summary>
	public class DiagnosticRulesTests
	{
		public DiagnosticRulesTests()
		{
			typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
			if (typeof(Localizer).GetField("foLocalizeCatalogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
				Localizer.gbInit();
		}

		[Fact]
		public void SignalIsRecountedToPercentByTheNextLowerStep()
		{
			DiagMatrix oMatrix = new DiagMatrix();
			Assert.Equal(70, oMatrix.gdRecountDbToPercent(50));
			Assert.Equal(40, oMatrix.gdRecountDbToPercent(20));
			Assert.Equal(100, oMatrix.gdRecountDbToPercent(75));
			Assert.Equal(0, oMatrix.gdRecountDbToPercent(-1));
			Assert.Equal(0, oMatrix.gdRecountDbToPercent(-5));
		}

		/// <summary>
		/// The paths from iSrc to iDst in a network of devices with the given power sources, in
		/// which each pair of aaiPairs hears each other.
		/// </summary>
		private static DiagPaths moRoute(PowerType[] aePowers, int[][] aaiPairs, int iSrc, int iDst)
		{
			DiagnosticData.gClear();
			foreach (PowerType ePower in aePowers)
			{
				Device oDevice = new Device();
				oDevice.pePowerSource = ePower;
				DiagnosticData.poDiagDevices.gAddDevice(oDevice);
			}
			DiagMatrix oMatrix = DiagnosticData.poDiagMatrix;
			oMatrix.gResize(aePowers.Length);
			for (int i = 0; i < aePowers.Length; i++)
				for (int j = 0; j < aePowers.Length; j++)
					oMatrix.goCreateItem(i, j);
			foreach (int[] aiPair in aaiPairs)
				oMatrix.goGetItem(aiPair[0], aiPair[1]).pbNeighbours = oMatrix.goGetItem(aiPair[1], aiPair[0]).pbNeighbours = true;
			Router oRouter = new Router();
			oRouter.gBuildMatrix();
			DiagPaths oPaths = new DiagPaths();
			oRouter.gbRoute(iSrc, iDst, oPaths, 4);
			DiagnosticData.gClear();
			return oPaths;
		}

		[Fact]
		public void RouteGoesThroughAMainsRepeaterButNotThroughABatteryDevice()
		{
			PowerType[] aePowers = { PowerType.ptAC, PowerType.ptAC, PowerType.ptAC, PowerType.ptDC };
			// 0 - 1 - 2 through the mains device 1, and 0 - 3 - 2 through the battery device 3;
			// 0 and 2 do not hear each other.
			int[][] aaiPairs = { new int[] { 0, 1 }, new int[] { 1, 2 }, new int[] { 0, 3 }, new int[] { 3, 2 } };
			DiagPaths oPaths = moRoute(aePowers, aaiPairs, 0, 2);
			Assert.Equal(1, oPaths.piPathCount);
			Assert.Equal(new int[] { 0, 1, 2 }, oPaths[0]);
			// The battery device itself is reached through either mains device.
			oPaths = moRoute(aePowers, aaiPairs, 1, 3);
			Assert.Equal(2, oPaths.piPathCount);
			Assert.Equal(new int[] { 1, 0, 3 }, oPaths[0]);
			Assert.Equal(new int[] { 1, 2, 3 }, oPaths[1]);
		}

		[Fact]
		public void RouteRunsThroughDevicesInAnyOrderOfTheirIndexes()
		{
			// 4 - 0 - 3 - 1 - 2: the chain goes back and forth through the device list.
			DiagPaths oPaths = moRoute(new PowerType[] { PowerType.ptAC, PowerType.ptAC, PowerType.ptAC, PowerType.ptAC, PowerType.ptAC },
				new int[][] { new int[] { 4, 0 }, new int[] { 0, 3 }, new int[] { 3, 1 }, new int[] { 1, 2 } }, 4, 2);
			Assert.Equal(1, oPaths.piPathCount);
			Assert.Equal(new int[] { 4, 0, 3, 1, 2 }, oPaths[0]);
		}
	}
}
