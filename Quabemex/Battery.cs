using System;
using System.IO;
using System.Windows.Forms;

namespace Quabemex
{
	/// <summary>
	/// Power line and battery state of the computer, as SystemInformation.PowerStatus reports it.
	/// Mono has no power status on X11; there it is read from /sys/class/power_supply, where the
	/// supply of type Mains tells the power line and the one of type Battery the charge.
	/// </summary>
	public class Battery
	{
		private const string csSupplyDir = "/sys/class/power_supply";

		public enum ACLineStatus
		{
			Battery = 0,
			AC = 1,
			Unknown = 255
		}

		[Flags]
		public enum BatteryFlag
		{
			High = 1,
			Low = 2,
			Critical = 4,
			Charging = 8,
			NoSystemBattery = 128,
			Unknown = 255
		}

		public static ACLineStatus GetPowerLineStatus()
		{
			try
			{
				return (ACLineStatus)SystemInformation.PowerStatus.PowerLineStatus;
			}
			catch (NotImplementedException)
			{
				string sOnline = msSupply("Mains", "online");
				return sOnline == "1" ? ACLineStatus.AC : sOnline == "0" ? ACLineStatus.Battery : ACLineStatus.Unknown;
			}
		}

		/// <summary>
		/// High above 66 %, Low below 33 %, Critical below 5 %, plus Charging while it charges.
		/// </summary>
		public static BatteryFlag GetBatteryFlag()
		{
			try
			{
				return (BatteryFlag)SystemInformation.PowerStatus.BatteryChargeStatus;
			}
			catch (NotImplementedException)
			{
				string sStatus = msSupply("Battery", "status");
				if (sStatus == null)
					return BatteryFlag.NoSystemBattery;
				int iPercentage = GetBatteryLifePercentage();
				BatteryFlag eFlag = iPercentage > 66 ? BatteryFlag.High : iPercentage < 5 ? BatteryFlag.Critical : iPercentage < 33 ? BatteryFlag.Low : 0;
				return sStatus == "Charging" ? eFlag | BatteryFlag.Charging : eFlag;
			}
		}

		/// <summary>
		/// 255 when it is not known.
		/// </summary>
		public static int GetBatteryLifePercentage()
		{
			try
			{
				return (int)(SystemInformation.PowerStatus.BatteryLifePercent * 100);
			}
			catch (NotImplementedException)
			{
				return Lib.giStrToIntDef(msSupply("Battery", "capacity"), 255);
			}
		}

		/// <summary>
		/// The trimmed content of file sFile of the first supply of type sType, or null.
		/// </summary>
		private static string msSupply(string sType, string sFile)
		{
			if (!Directory.Exists(csSupplyDir))
				return null;
			foreach (string sDir in Directory.GetDirectories(csSupplyDir))
				if (File.Exists(Path.Combine(sDir, "type")) && File.ReadAllText(Path.Combine(sDir, "type")).Trim() == sType)
					return File.ReadAllText(Path.Combine(sDir, sFile)).Trim();
			return null;
		}
	}
}
