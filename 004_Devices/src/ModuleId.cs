using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Catalogues of the device modules' own texts (the module argument of Localizer.gsText).
	/// </summary>
	public class ModuleId
	{
		public const int Producers = Catalog.ciCatalogProducer;
		public const int Devices = 1005;
	}
}
