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
			btnOpenNextTip = 101,
			btnOpenPrevTip = 102,
			cbTipOnStart = 103,
			wTipOfTheDay = 104
		}
	}
}
