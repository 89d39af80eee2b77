using Quabemex;
using Briritor.Data;



namespace Devices
{
	/// <summary>
	/// Possible actions for dependencies
	/// </summary>
	public enum DependencyAction
	{
		/// <summary>
		/// The dependencies are applied in the widgets
		/// </summary>
		Apply,
		/// <summary>
		/// The values of widgets are stored in proper backup variables
		/// </summary>
		Backup,
		/// <summary>
		/// Restore the widgets values from the backup
		/// </summary>
		Restore
	}
}
