namespace Devices
{
	/// <summary>
	/// Delete Term
	/// </summary>
	public enum DeleteTerm
	{
		/// <summary>
		/// Options for when a term is deleted.
		/// </summary>
		dtNever,
		dtLast,
		dtDefault
	}
}
