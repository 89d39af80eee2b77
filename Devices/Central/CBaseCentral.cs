using Briritor.Data;

namespace Devices.Central
{
	public class CBaseCentral
	{
		/// <summary>
		/// The central unit's folder in the installation (with its trailing separator), where its
		/// files such as the locale packs lie.
		/// </summary>
		public static string psCentralCF
		{
			get { return CInstallationDir.psExePath + CInstallationDir.csMHDir; }
		}
	}
}
