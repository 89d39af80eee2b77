using System.Windows.Forms;

namespace Quabemex
{
	/// <summary>
	/// Power line and battery state of the computer, as SystemInformation.PowerStatus reports it.
	/// </summary>
	public class Battery
	{
		public enum ACLineStatus
		{
			Battery = 0,
			AC = 1,
			Unknown = 255
		}

		[System.Flags]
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
			return (ACLineStatus)SystemInformation.PowerStatus.PowerLineStatus;
		}

		public static BatteryFlag GetBatteryFlag()
		{
			return (BatteryFlag)SystemInformation.PowerStatus.BatteryChargeStatus;
		}

		public static int GetBatteryLifePercentage()
		{
			return (int)(SystemInformation.PowerStatus.BatteryLifePercent * 100);
		}
	}
}
