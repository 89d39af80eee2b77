namespace Devices
{
	/// <summary>
	/// Catalogues of the device modules' own texts (the module argument of Localizer.gsText).
	/// </summary>
	public class ModuleId
	{
		public const int Devices = 602;
		public const int Producers = 603;
	}
}
