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
			// The exe path points at the test output, so SYS\diagnose.sys is read from there; the
			// trailing slash is needed by the paths built on it.
			typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
			// The catalogs are static, so Localizer is set up only once per process.
			if (typeof(Localizer).GetField("foLocalizeCatalogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
				Localizer.gbInit();
		}

		[Fact]
		public void SignalIsRecountedToPercentByTheNextLowerStep()
		{
			DiagMatrix oMatrix = new DiagMatrix();
			// Worked steps: 50 gives 70, 20 gives 40, 75 gives 100, and any negative value gives
			// 0.
			Assert.Equal(70, oMatrix.gdRecountDbToPercent(50));
			Assert.Equal(40, oMatrix.gdRecountDbToPercent(20));
			Assert.Equal(100, oMatrix.gdRecountDbToPercent(75));
			Assert.Equal(0, oMatrix.gdRecountDbToPercent(-1));
			Assert.Equal(0, oMatrix.gdRecountDbToPercent(-5));
		}

		[Fact]
		public void RouteGoesThroughAMainsRepeaterButNotThroughABatteryDevice()
		{
			// DiagnosticData is static; it is cleared before and after so other tests see no
			// leftover devices.
			DiagnosticData.gClear();
			foreach (PowerType ePower in new PowerType[] { PowerType.ptAC, PowerType.ptAC, PowerType.ptAC, PowerType.ptDC })
			{
				Device oDevice = new Device();
				oDevice.pePowerSource = ePower;
				DiagnosticData.poDiagDevices.gAddDevice(oDevice);
			}
			DiagMatrix oMatrix = DiagnosticData.poDiagMatrix;
			oMatrix.gResize(4);
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					oMatrix.goCreateItem(i, j);
			// 0 - 1 - 2 through the mains device 1, and 0 - 3 - 2 through the battery device 3;
			// 0 and 2 do not hear each other.
			foreach (int[] aiPair in new int[][] { new int[] { 0, 1 }, new int[] { 1, 2 }, new int[] { 0, 3 }, new int[] { 3, 2 } })
				oMatrix.goGetItem(aiPair[0], aiPair[1]).pbNeighbours = oMatrix.goGetItem(aiPair[1], aiPair[0]).pbNeighbours = true;
			Router oRouter = new Router();
			oRouter.gBuildMatrix();
			DiagPaths oPaths = new DiagPaths();
			// Only 0-1-2 is found, since device 3 is DC powered and cannot repeat.
			oRouter.gbRoute(0, 2, oPaths, 4);
			Assert.Equal(1, oPaths.piPathCount);
			Assert.Equal(new int[] { 0, 1, 2 }, oPaths[0]);
			DiagnosticData.gClear();
		}
	}
}
