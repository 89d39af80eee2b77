using System;

namespace Telbetec.Controls.ExtendedListViews
{
	/// <summary>
	/// Contains information about an ItemsChange event.
	/// </summary>
	public class ItemsChangedEventArgs : EventArgs
	{
	}
}
