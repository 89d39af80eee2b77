namespace ExConfig
{
	/// <summary>
	/// Text ids of the forms, by catalogue.
	/// </summary>
	public class ctrlLocalizer
	{
		/// <summary>
		/// Items of catalogue 141 (Catalog.ciCatalogTips).
		/// </summary>
		public enum EnumTips
		{
			wTipOfTheDay = 101,
			btnOpenNextTip = 102,
			btnOpenPrevTip = 103,
			cbTipOnStart = 104
		}
	}
}
