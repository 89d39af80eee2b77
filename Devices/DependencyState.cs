/*
 * Declares five dependency states: enable, disable, preset, relocate and show.
 */
namespace Devices
{
	public enum DependencyState 
	{
		dsEnable,
		dsDisable,
		dsPreset,
		dsRelocate,
		dsShow
	}	
}
