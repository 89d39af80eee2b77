/*
 * Keeps the routes of one device pair as an ArrayList of int arrays, each listing device indexes
 * from source to destination in hop order.
 */
namespace Devices.Diagnostic
{
	using System.Collections;

	/// <summary>
	/// Represents a list of paths
	/// </summary>
	public class DiagPaths
	{
		protected ArrayList foPaths;
		public DiagPaths(){foPaths = new ArrayList();}

		public ArrayList poPaths {get{return foPaths;}}
		public int[] this[int index] {get{return (int[])foPaths[index];}}
		public int giAddPath(int[] aiPath){return foPaths.Add(aiPath);}		
		public void gClear(){foPaths.Clear();}
		public int piPathCount{get{return foPaths.Count;}}
	}
}
