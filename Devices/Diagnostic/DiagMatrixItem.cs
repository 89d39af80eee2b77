/*
 * Holds the state of one directed source-to-destination pair of the diagnostic matrix: neighbour,
 * measurement and link flags, signal and quality values, and the routes found for the pair.
 */
namespace Devices.Diagnostic
{
	/// <summary>
	/// Provides the matrix type used in Diagnostic window
	/// </summary>
	public class DiagMatrixItem : System.ICloneable
	{
		private bool fbNeighbours;
		private bool fbNeighboursOrigin;
		private bool fbMeasure;
		private double fdQuality;
		private double fdQualityRouting;
		private double fdSignalStrenght;
		private double fdSignalStrenghtMeasured;
		private bool fbMeasured;
		private bool fbMeasuredSignal;
		private bool fbLinked;
		private bool fbActual;
		private DiagPaths foPaths;

		/// <summary>
		/// Every flag starts false, the doubles start at 0, and poPaths starts null, which
		/// DiagMatrix treats as not routed yet.
		/// </summary>
		public DiagMatrixItem(){fbNeighbours = false; fbNeighboursOrigin = false; fbMeasure = false;
							   fbLinked = false;		fbMeasuredSignal = false; fbMeasured = false;
							   fbActual = false;}

		/// <summary>
		/// The router reads this as a direct link between the pair; routes pass only through pairs
		/// with this flag set.
		/// </summary>
		public bool pbNeighbours							{get{return fbNeighbours;}set{fbNeighbours = value;} 	}
		public bool pbNeighboursOrigin						{get{return fbNeighboursOrigin;}set{fbNeighboursOrigin = value;} 	}
		public DiagPaths poPaths							{get{return foPaths;}set{foPaths = value;}		}
		public bool pbMeasured								{get{return fbMeasured;}set{fbMeasured = value;}		}
		public bool pbActual								{get{return fbActual;}set{fbActual = value;}		}
		
		public bool pbMeasure								{get{return fbMeasure;}set{fbMeasure = value;}		}
		public bool pbMeasuredSignal						{get{return fbMeasuredSignal;}set{fbMeasuredSignal = value;}		}

		/// <summary>
		/// Written by gCalcQuality and gCalcQualityDCSlave; it may hold int.MaxValue when neither
		/// direction had routes.
		/// </summary>
		public double pdQuality								{get{return fdQuality;}set{fdQuality = value;}		}
		/// <summary>
		/// Quality from the routing table alone, before any measurement.
		/// </summary>
		public double pdQualityRouting						{get{return fdQualityRouting;}set{fdQualityRouting = value;}		}
		/// <summary>
		/// Used for route minima and quality, while gsGetSignals shows pdSignalStrenghtMeasured,
		/// and only when pbMeasuredSignal is set.
		/// </summary>
		public double pdSignalStrenght						{get{return fdSignalStrenght;}set{fdSignalStrenght = value;}		}
		public double pdSignalStrenghtMeasured				{get{return fdSignalStrenghtMeasured;}set{fdSignalStrenghtMeasured = value;}		}
		public bool pbLinked								{get{return fbLinked;}set{fbLinked = value;}		}

		/// <summary>
		/// A shallow copy: the copy shares poPaths with the original.
		/// </summary>
		public object Clone() { return MemberwiseClone(); }
	}
}
