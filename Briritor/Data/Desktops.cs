namespace Briritor.Data
{
	/// <summary>
	/// The desktop of the logged-in user (its file is set at login, DSK\&lt;login&gt;.xml) and the
	/// global desktop, DSK\&lt;psGlobalDesktopName&gt;.xml; no user may take that name.
	/// </summary>
	public class Desktops
	{
		private const string csGlobalDesktopName = "global";

		private Desktop foActive;
		private Desktop foGlobal;

		public Desktops()
		{
			foActive = new Desktop();
			foGlobal = new Desktop();
			foGlobal.psDesktopFileName = CInstallationDir.psExePath + CInstallationDir.csDesktopDir + csGlobalDesktopName + ".xml";
		}

		public Desktop poActive
		{
			get { return foActive; }
		}

		public Desktop poGlobal
		{
			get { return foGlobal; }
		}

		public string psGlobalDesktopName
		{
			get { return csGlobalDesktopName; }
		}
	}
}
