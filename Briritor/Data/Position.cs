using System.Drawing;

namespace Briritor.Data
{
	/// <summary>
	/// Size, location and window state (a FormWindowState as int; callers pass 0, Normal) of a
	/// form, as the desktop stores it.
	/// </summary>
	public class Position
	{
		private Size foSize;
		private Point foLocation;
		private int fiState;

		public Position(Size oSize, Point oLocation, int iState)
		{
			foSize = oSize;
			foLocation = oLocation;
			fiState = iState;
		}

		public Position(Size oSize, Point oLocation) : this(oSize, oLocation, 0)
		{
		}

		public Point goLocation()
		{
			return foLocation;
		}

		public Size goSize()
		{
			return foSize;
		}

		internal int piState
		{
			get { return fiState; }
		}
	}
}
