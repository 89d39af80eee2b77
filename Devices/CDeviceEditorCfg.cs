/*
 * Holds settings for a device editor: read-only and scanning flags plus a selected topology index.
 * The three-argument constructor chains to the two-flag one before storing the index.
 */
namespace Devices
{
	/// <summary>
	/// Description of CDeviceEditorCfg.
	/// </summary>
	public class CDeviceEditorCfg
	{
		private bool	fbReadOnly;
		private bool	fbScanning;
		/// <summary>
		/// -1 is kept as the index when no constructor or setter supplies one.
		/// </summary>
		private int		fiSelectedTopology		= -1;

		public CDeviceEditorCfg()
		{
		}

		public CDeviceEditorCfg( bool bReadOnly , bool bScanning )
		{
			fbReadOnly	= bReadOnly;
			fbScanning	= bScanning;
		}

		public CDeviceEditorCfg( bool bReadOnly , bool bScanning, int iSelectedTopology)
			: this( bReadOnly, bScanning )
		{
			fiSelectedTopology = iSelectedTopology;
		}
		
		public bool pbReadOnly
		{
			get
			{
				return fbReadOnly;
			}
			set
			{
				fbReadOnly = value;
			}
		}

		public bool pbScanning
		{
			get
			{
				return fbScanning;
			}
			set
			{
				fbScanning = value;
			}
		}

		public int piSelectedTopology
		{
			get{ return fiSelectedTopology; }
			set{ fiSelectedTopology = value; }
		}
	}
}
