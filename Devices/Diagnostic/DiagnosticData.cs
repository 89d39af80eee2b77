namespace Devices.Diagnostic
{
	/// <summary>
	/// Process-wide shared state. The static constructor loads the definition file once, on first
	/// access.
	/// </summary>
	public class DiagnosticData
	{
		static private DiagDevices foDiagDevices;
		static private DiagMatrix foDiagMatrix;

		static DiagnosticData()
		{
			foDiagDevices	= new DiagDevices();
			foDiagMatrix	= new DiagMatrix();
		}

		static public DiagDevices poDiagDevices{get{return foDiagDevices;}}
		static public DiagMatrix  poDiagMatrix{get{return foDiagMatrix;}}

		/// <summary>
		/// A new matrix with the definitions of a handler's diagnose section; without one, the
		/// matrix keeps those of SYS\diagnose.sys.
		/// </summary>
		static public void gCreateDiagMatrix(System.Xml.XmlNode oDiagnose)
		{
			if (oDiagnose != null)
				foDiagMatrix = new DiagMatrix(oDiagnose);
		}

		static public void gClear()
		{
			foDiagMatrix.gClear();
			foDiagDevices.gClear();
		}

		/// <summary>
		/// Resize before updating links so every link index fits the matrix.
		/// </summary>
		static public void gResyncMatrix()
		{
			foDiagMatrix.gResize(foDiagDevices.piCount);
			gUpdateLinks(CApplication.poApp.poLinkControler.poList);
		}

		static public void gUpdateLinks(DeviceLinks oLinks)
		{
			foDiagMatrix.gUpdateLinks(oLinks, foDiagDevices);
		}
	}
}
