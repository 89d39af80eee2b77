using System;

namespace System.Windows.Forms
{
	/// <summary>
	/// Type of Check Boxes visualization
	/// </summary>
	[Serializable]
	public enum CheckBoxesTypes
	{
		/// <summary>
		/// No Check Boxes
		/// </summary>
		None =0,
		/// <summary>
		/// Simple Check Boxes
		/// </summary>
		Simple =1,
		/// <summary>
		/// Recursive Check Boxes
		/// If you check an item CheckBoxesTypes.Recursive, its relatives (ascending and descending) become checked too
		/// </summary>
		Recursive=2
	}

	/// <summary>
	/// Direction of Check Boxes (Auxiliar type to determine TreeListView.CheckNodesRecursively method behavior)
	/// </summary>
	[Flags]
	[Serializable]
	internal enum CheckDirection
	{
		/// <summary>
		/// Flags: All is Upwards | Downwards = 3, so test a direction with a bitwise AND. None (0)
		/// matches no direction.
		/// </summary>
		None=0,
		Upwards=1,
		Downwards=2,
		All=Upwards|Downwards
	}
}
