using System;

namespace System.Windows.Forms
{
	/// <summary>
	/// Action with node witch launch event
	/// </summary>
	[Serializable]
	public enum TreeListViewAction
	{
		/// <summary>
		/// By keyboard
		/// </summary>
		ByKeyboard,
		/// <summary>
		/// By mouse
		/// </summary>
		ByMouse,
		/// <summary>
		/// Collapse node
		/// </summary>
		Collapse,
		/// <summary>
		/// Expand node
		/// </summary>
		Expand,
		/// <summary>
		/// Unknown node
		/// </summary>
		Unknown
	};
}
