/*
 * DiagnosticOptions keeps the diagnostic display colors and flags, loads and saves them through
 * desktop settings, and maps a quality value to a color using the matrix limits. Router finds
 * routes between devices of the live matrix or of a view. gBuildMatrix fills a layered
 * reachability table from the items' neighbour flags, and gbRoute then enumerates routes by
 * depth-first search through AC-powered devices, using the table to skip hop counts and branches
 * that cannot reach the target. gBuildMatrix must run before gbRoute for that pruning, and a view
 * given to it stays in use for later calls.
 */
namespace Devices.Diagnostic
{
	using System.Drawing;
	using Devices;
	using Quabemex;

	/// <summary>
	/// Provides element for diagnostic way.
	/// </summary>
	public class DiagnosticOptions
	{
		#region Constants and enums
		/// <summary>
		/// Fallback colors, used when the desktop settings hold no value.
		/// </summary>
		public const int ciDiagnosticLevel0Color = -16777216;
		public const int ciDiagnosticLevel1Color = -65536;
		public const int ciDiagnosticLevel2Color = -256;
		public const int ciDiagnosticLevel3Color = -16744448;
		public const int ciDiagnosticLevel1 = 100;
		public const int ciDiagnosticLevel2 = 200;
		public const bool cbDiagnosticDisplaySignalStrengthInFields = false;
		public const bool cbDiagnosticDisplayQualityInFields = false;
		public const bool cbDiagnosticDisplayQualityNrLegend = false;
		public const bool cbDiagnosticDisplayXLegendDown = false;
		public const int ciReportColsCount = 10;
		public const SignalDisplayMode ceSignalDisplayMode = SignalDisplayMode.ssDecibel;

		public enum SignalDisplayMode
		{
			ssNative,
			ssDecibel,
		}
		#endregion
		#region Desktop const'		
		private const string csSectionDiagnostic	= "diagnostic";
		private const string csKeyLimit1			= "limit1";
		private const string csKeyLimit2			= "limit2";
		private const string csKeyColor1			= "color1";
		private const string csKeyColor2			= "color2";
		private const string csKeyColor3			= "color3";
		private const string csKeyColor4			= "color4";
		private const string csKeyDisplayQuality	= "displayquality";
		private const string csKeyDisplaySignal		= "displaysignal";
		private const string csKeyDisplayQualityNrLeg = "displayqnrlegend";
		private const string csKeyLegendDown		= "legenddown";
		private const string csSignalStrengthDisplayMode = "signalstrengthmode";	
		private const string csReportColsCount = "reportcolscount";
		#endregion

		#region object data definition
		private int fiColor1;
		private int fiColor2;
		private int fiColor3;
		private int fiColor4;
		private bool fbDisplayQuality;
		private bool fbDisplaySignal;
		private bool fbDisplayNrInLegend;
		private bool fbXLegendDown;
		public SignalDisplayMode feSignalDisplayMode = SignalDisplayMode.ssDecibel;
		#endregion

		#region properties definition
		public int		piColor1					{get{ return fiColor1;				} set{ fiColor1 = value;		}}
		public int		piColor2					{get{ return fiColor2;				} set{ fiColor2 = value;		}}
		public int		piColor3					{get{ return fiColor3;				} set{ fiColor3 = value;		}}
		public int		piColor4					{get{ return fiColor4;				} set{ fiColor4 = value;		}}
		public SignalDisplayMode peSignalDisplayMode {get{ return feSignalDisplayMode;	} set{ feSignalDisplayMode = value; }}
		public bool		pbDisplayQuality			{get{ return fbDisplayQuality;		} set{ fbDisplayQuality = value;}}
		public bool		pbDisplaySignal				{get{ return fbDisplaySignal;		} set{ fbDisplaySignal = value;}}
		public bool		pbDisplayNrInLegend			{get{ return fbDisplayNrInLegend;	} set{ fbDisplayNrInLegend = value;}}
		public bool		pbLegendDown				{get{ return fbXLegendDown;			} set{ fbXLegendDown = value;}}
		#endregion

		#region public methods
		/// <summary>
		/// Each setting falls back to its matching constant; the display mode is read as an integer
		/// and cast straight to the enum.
		/// </summary>
		public void gLoadDesktop(Briritor.Data.Desktop oDesktop)
		{
			fiColor1				= oDesktop.giReadInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor1, DiagnosticOptions.ciDiagnosticLevel0Color);
			fiColor2				= oDesktop.giReadInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor2, DiagnosticOptions.ciDiagnosticLevel1Color);
			fiColor3				= oDesktop.giReadInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor3, DiagnosticOptions.ciDiagnosticLevel2Color);
			fiColor4				= oDesktop.giReadInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor4, DiagnosticOptions.ciDiagnosticLevel3Color);
			fbDisplayQuality		= oDesktop.gbReadBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplayQuality, DiagnosticOptions.cbDiagnosticDisplayQualityInFields);
			fbDisplaySignal			= oDesktop.gbReadBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplaySignal, DiagnosticOptions.cbDiagnosticDisplaySignalStrengthInFields);
			fbDisplayNrInLegend		= oDesktop.gbReadBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplayQualityNrLeg, DiagnosticOptions.cbDiagnosticDisplayQualityNrLegend);
			fbXLegendDown			= oDesktop.gbReadBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyLegendDown, DiagnosticOptions.cbDiagnosticDisplayXLegendDown);
			feSignalDisplayMode		= (SignalDisplayMode)oDesktop.giReadInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csSignalStrengthDisplayMode, (int)DiagnosticOptions.ceSignalDisplayMode);
		}

		/// <summary>
		/// Writes the display flags and the signal mode, while gSaveDesktop writes the colors and
		/// the legend number flag. gEndUpdate runs in finally, so the update is closed even when a
		/// write throws.
		/// </summary>
		public void gSaveDesktopAdv(Briritor.Data.Desktop oDesktop)
		{
			oDesktop.gBeginUpdate();
			try
			{
				oDesktop.gWriteBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplayQuality, fbDisplayQuality);
				oDesktop.gWriteBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyLegendDown, fbXLegendDown);
				oDesktop.gWriteBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplaySignal, fbDisplaySignal);
				oDesktop.gWriteInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csSignalStrengthDisplayMode, (int)feSignalDisplayMode);
			}
			finally
			{
				oDesktop.gEndUpdate();
			}
		}

		public void gSaveDesktop(Briritor.Data.Desktop oDesktop)
		{
			oDesktop.gBeginUpdate();
			try
			{
				oDesktop.gWriteInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor1, fiColor1);
				oDesktop.gWriteInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor2, fiColor2);
				oDesktop.gWriteInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor3, fiColor3);
				oDesktop.gWriteInteger(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyColor4, fiColor4);
				oDesktop.gWriteBoolean(DiagnosticOptions.csSectionDiagnostic, DiagnosticOptions.csKeyDisplayQualityNrLeg, fbDisplayNrInLegend);
			}
			finally
			{
				oDesktop.gEndUpdate();
			}
		}

		/// <summary>
		/// -1 gives white and exactly 0 gives the first color; any other value is compared with the
		/// good limit first. Example: with good 80 and medium 50, 85 gives color 4, 65 gives color
		/// 3 and 30 gives color 2.
		/// </summary>
		public int giGetStateColor(double dState)
		{
			if(dState == -1)
				return Color.White.ToArgb();
			else if(dState == 0)
				return fiColor1;
			else if(dState >= DiagnosticData.poDiagMatrix.pdLimitGood)
				return fiColor4;
			else if(dState >= DiagnosticData.poDiagMatrix.pdLimitMedium)
				return fiColor3;
			else
				return fiColor2;
		}
		#endregion
	}

	/// <summary>
	/// Provides router functionality used for in diagnostic window.
	/// </summary>
	public class Router
	{
		/// <summary>
		/// Indexed [src, dst, layer]: layer 1 holds direct neighbours, layer k from 2 up tells
		/// whether a walk of exactly k links exists, and layer 0 ends as reachability through any
		/// number of links.
		/// </summary>
		private bool[,,] fabAccess;

		/// <summary>
		/// The view whose devices and items are routed; null for the live matrix.
		/// </summary>
		private CDiagnosticView foView;

		public void gBuildMatrix(CDiagnosticView oView)
		{
			foView = oView;
			gBuildMatrix();
		}

		private DiagMatrixItem moGetItem(int iRow, int iCol)
		{
			return (foView == null) ? DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol) : foView.goItem(iRow, iCol);
		}

		private Device moGetDevice(int iIndex)
		{
			return (foView == null) ? DiagnosticData.poDiagDevices[iIndex] : foView.poDevices[iIndex];
		}

		private int miGetCount()
		{
			return (foView == null) ? DiagnosticData.poDiagDevices.piCount : foView.piDimension;
		}

		/// <summary>
		/// The count of AC-powered devices bounds the hop counts, since only those devices relay.
		/// </summary>
		private int miGetACCount()
		{
			int iCount = 0;
			for (int i = 0; i < miGetCount(); i++)
				if (moGetDevice(i).pePowerSource == PowerType.ptAC)
					iCount++;
			return iCount;
		}
		
		//builds access matrix
		public void gBuildMatrix()
		{
			int iCount = miGetCount();
			// Example: 3 AC devices give 5 layers, index 0 for the closure and 1 to 4 for hop
			// counts; gbRoute tests hops 2 to 4, so every index stays in range.
			int iHops  = miGetACCount() + 1 + 1; //(1+1) pivot elements
			fabAccess = new bool[iCount,iCount,iHops];
			
			for(int i = 0; i < iCount; i++)
			{
				for(int j = 0; j < iCount; j++)
				{
					DiagMatrixItem oDiagItem = moGetItem(i,j);
					bool bNeig = oDiagItem != null? oDiagItem.pbNeighbours : false;
					// Layer 0 starts as a copy of the neighbour table and is closed further down.
					fabAccess[i,j,0] = bNeig;
					fabAccess[i,j,1] = bNeig;
				}
			}

			for(int k = 2; k < iHops; k++)
			{
				for(int row = 0; row < iCount; row++)
				{
					for(int col = 0; col < iCount; col++)
					{  
						bool bVal = false;

						for(int cx = 0; cx < iCount; cx++)
						{
							// True when some device cx is reached in k-1 links and neighbours col.
							// These walks may pass through any device, battery ones included, so a
							// true entry is needed for a route but does not guarantee one.
							bVal |= fabAccess[row, cx, k - 1] && fabAccess[cx, col, 1];
						}

						fabAccess[row, col, k] = bVal;
					}
				}
			}

			//The universal clousure from [,,0]
			for(int col = 0; col < iCount; col++)
			{
				for(int row = 0; row < iCount; row++)
				{
					// Each device in turn is the pivot: every row that reaches it takes over its
					// row, so layer 0 ends as "reachable at all", never a hop count.
					if(! fabAccess[row, col, 0])
						continue;

					//We have a match, spill the whole row into any row with a '1' in the current column
					for(int x = 0; x < iCount; x++)
						fabAccess[row, x, 0] = fabAccess[row, x, 0] || fabAccess[col, x, 0];
				}
			}
		}
		
		//Whether is a path or not
		private bool mbIsRoute(int iDevSrc, int iDevDst, int iSteps)
		{
			// With no table every query answers true, so the search runs without pruning.
			if(fabAccess == null)
				return true;
			return fabAccess[iDevSrc, iDevDst, iSteps];
		}

		/// <summary>
		/// Routes are appended to oPaths; existing ones are not replaced. Returns false only for
		/// null paths or an unknown destination, and a source equal to the destination gets the
		/// path [src, src]. The direct link comes first, then hop counts from 2 up to 1 + the AC
		/// count in order, so shorter routes fill the iMaxPaths quota first. A hop count whose
		/// table entry is false is skipped. The pair's item must exist.
		/// </summary>
		public bool gbRoute(int iDevSrc, int iDevDst, DiagPaths oPaths, int iMaxPaths)
		{
			int iHopLimit	= 1 + miGetACCount();
			Device oDevice = moGetDevice(iDevDst);
			
			if(oPaths == null)
				return false;

			if(oDevice == null)
				return false;

			if(iDevSrc == iDevDst)
			{
				
				oPaths.giAddPath( new int[]{iDevSrc, iDevDst});
				return true;
			}

			// Shared stack of device indexes for the search, with -1 marking unused slots; its
			// length, the device count, is the deepest possible path.
			int[] aiCurrentPath	= new int[miGetCount()];
			for(int i = 0; i < aiCurrentPath.Length; i++)
				aiCurrentPath[i] = -1;

			DiagMatrixItem oDiagItem = moGetItem(iDevSrc, iDevDst);
			if(oDiagItem.pbNeighbours)
			{				
				oPaths.giAddPath( new int[]{iDevSrc, iDevDst});
			}

			for(int iHops = 2; iHops <= iHopLimit; iHops++)
			{
				if(oPaths.piPathCount >= iMaxPaths)
					break;

				if(mbIsRoute(iDevSrc, iDevDst, iHops))
					mRecurseRoute(iDevSrc, iDevDst, aiCurrentPath, oPaths, iHops, iMaxPaths);
			}	

			return true;
		}

		/// <summary>
		/// Number of devices before the first -1. Example: [4, 2, -1, -1] gives 2, and a full array
		/// gives its length.
		/// </summary>
		protected int miGetCount(int[] ai)
		{
			for(int i = 0; i < ai.Length; i++)
				if(ai[i] == -1)
					return i;

			return ai.Length;
		}

		protected void mStoreNewId(int[] ai, int iId)
		{
			ai[miGetCount(ai)] = iId;
		}

		//Recursive routing
		protected void mRecurseRoute(int iCurrentDev, int iTargetDev, int[] aiCurrentPath, DiagPaths oPaths, int iMaxHops, int iMaxPath)
		{
			// Pushes the current device, then tries each neighbour. A route is stored only when
			// the stack holds exactly iMaxHops devices, so one call finds routes of exactly
			// iMaxHops links, and separate hop passes never store the same route twice. Example:
			// with iMaxHops 2 and stack [src, x], the route [src, x, target] is stored when x
			// neighbours the target.
			mStoreNewId(aiCurrentPath, iCurrentDev);
			int iPathCount = miGetCount(aiCurrentPath);

			for(int i = 0; i < miGetCount(); i++)
			{
				if(i == iCurrentDev)	//Self-ref
					continue;

				if(!moGetItem(iCurrentDev, i).pbNeighbours)
					continue;
				
				if(i == iTargetDev)
				{
					if(iPathCount != iMaxHops)
						continue;

					if(oPaths.piPathCount >= iMaxPath)
						return;

					if(iPathCount < 1)
						continue;

					int[] aiNewPath = new int[iPathCount+1];

					for(int x = 0; x < iPathCount; x++)
						aiNewPath[x] = aiCurrentPath[x];

					aiNewPath[iPathCount] = iTargetDev;
					oPaths.giAddPath( aiNewPath );
					continue;
				}

				if(moGetDevice(i) == null)
					continue;

				// Only AC devices relay; the target test above comes first, so a battery-powered
				// destination can still end a route.
				if(moGetDevice(i).pePowerSource != PowerType.ptAC)
					continue;

//Check loop				
				bool bCircure = false;
				// A device already on the stack would close a loop.
				foreach(int iCheckDev in aiCurrentPath)
				{
					if(iCheckDev == -1)
						break;

					if(iCheckDev == i)
					{
						bCircure = true;
						break;
					}
				}
				
				// Recursion goes on only while the depth, the quota and layer 0's reachability
				// from i to the target allow it.
				if(bCircure)
					continue;

				//Recurse
				if(iPathCount < iMaxHops && oPaths.piPathCount < iMaxPath && mbIsRoute(i, iTargetDev, 0))
					mRecurseRoute(i, iTargetDev, aiCurrentPath, oPaths, iMaxHops, iMaxPath);
			}

			// Pops the current device so that the caller's next candidate starts from the same
			// prefix.
			if(iPathCount > 0)
				aiCurrentPath[iPathCount - 1] = -1;
		}


	}

}
