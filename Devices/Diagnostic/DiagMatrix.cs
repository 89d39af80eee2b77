/*
 * Holds the square matrix of directed device-pair items for diagnostics, indexed in the order of
 * DiagnosticData.poDiagDevices, together with limits and a recount table from db values to
 * percents read from an XML definition (SYS\diagnose.sys or a handler's diagnose section). Items
 * are created on demand or by gRecalculate, which routes each pair with a Router built over the
 * neighbour flags and then rates the measured pairs. A pair's quality combines the first hops of
 * its routes, taking the worse of the two directions. Routes hold matrix indexes, so gRemoveDevice
 * drops all of them. The file constructor shows load errors as a message instead of throwing.
 */
namespace Devices.Diagnostic
{
	using System;
	using System.IO;
	using System.Xml;
	using Briritor.Data;
	using Quabemex;

	public class DiagMatrix
	{
		/// <summary>
		/// Element and attribute names of the definition XML.
		/// </summary>
		private const string csXMLDiagnoseRoot				= "diagnose";
		private const string csXMLParamsNode				= "params";
		private const string csXMLParamRecounts				= "recounts";
		private const string csXmlRecount					= "recount";
		private const string csXmlRecountdb					= "db";
		private const string csXmlRecountPercent			= "percent";
		private const string csXmlLinkTests					= "linktests";
		private const string csXmlLinkTestItem				= "linktest";
		private const string csXMLNodeWarningCount			= "warningcount";
		private const string csXMLAttrValue					= "value";
		private const string csXmlLimitNode					= "limits";
		private const string csXmlAttrUnreachable			= "unreachable";
		private const string csXmlLimitGood					= "good";
		private const string csXmlLimitMedium				= "medium";
		private const string csXmlLimitAvailable			= "available";
		private const string csXmlLimitMaxQualRoutes		= "maxqualroutes";
		private const string csXmlLimitMaxCalcRoutes		= "maxcalcroutes";
		private const string csXmlLimitSignalGood			= "goodsignal";
		private const string csXmlLimitSignalMedium			= "mediumsignal";

		/// <summary>
		/// Values loaded from the definitions; each stays 0 when its entry is absent, and
		/// fiWarningCount is read only when a linktests section exists.
		/// </summary>
		private int	fiWarningCount						= 0;
		private double	fdLimitMedium					= 0;
		private double	fdLimitGood						= 0;
		private double	fdLimitAvailable				= 0;
		private int fiLimitMaxQualRoutes				= 0;
		private int fiLimitMaxCalcRoutes				= 0;
		/// <summary>
		/// Jagged square matrix with the source device index as the row and the destination as the
		/// column; a null cell means no item yet, and fiDimension starts at 0 while the matrix is
		/// null.
		/// </summary>
		private DiagMatrixItem[][] faoMatrix;
		private int fiDimension;
		private int fiLimitSignalGood;
		private int fiLimitSignalMedium;
		private LinkTestItem foLinkTestItem;		
		/// <summary>
		/// Int db keys mapped to double percents; SortedList keeps the keys ascending, which
		/// gdRecountDbToPercent scans in order, and the unreachable entry is stored under -1.
		/// </summary>
		private System.Collections.SortedList foRecounts;

		public	double pdLimitAvailable				{	get{return fdLimitAvailable;}			}
		public	int piLimitMaxQualRoutes			{	get{return fiLimitMaxQualRoutes;}		}
		public	int piLimitMaxCalcRoutes			{	get{return fiLimitMaxCalcRoutes;}		}
		
		public	double pdLimitMedium				{	get{return fdLimitMedium;}		}
		public	double pdLimitGood					{	get{return fdLimitGood;}	}
		public	int piDimension						{	get{return fiDimension;}	}
		public	int piLimitSignalGood				{	get{return fiLimitSignalGood;}		}
		public	int piLimitSignalMedium				{	get{return fiLimitSignalMedium;}	}
		public	LinkTestItem poLinkTestItem			{	get{return foLinkTestItem;}	}
		public	int piWarningCount					{	get{return fiWarningCount;}	}

		/// <summary>
		/// Loads SYS\diagnose.sys from below the executable's folder; any exception while loading,
		/// such as a duplicate recount key or a missing recounts section, is shown as a message and
		/// leaves the values read up to that point.
		/// </summary>
		public DiagMatrix()
		{
			foRecounts		= new System.Collections.SortedList();
			fiDimension		= 0;
			foLinkTestItem	= new LinkTestItem();

			string sFile = CInstallationDir.psExePath + @"SYS\diagnose.sys";

			try
			{
				mLoadDefinitions(sFile);
			}
			catch(Exception oExc)
			{
				Briritor.Data.Messages.MsgOK(CApplication.poApp.poDialogOwner, String.Format("Diagnostic definition file [{0}] loading error.\r\n{1}", sFile, oExc.Message));
			}
		}

		/// <summary>
		/// Definitions from a handler's diagnose section, in the form of SYS\diagnose.sys.
		/// </summary>
		public DiagMatrix(XmlNode oDiagnose)
		{
			// Unlike the file constructor, this one lets loading errors reach the caller, and the
			// node is cast to XmlElement, so it must be an element.
			foRecounts		= new System.Collections.SortedList();
			fiDimension		= 0;
			foLinkTestItem	= new LinkTestItem();
			mLoadDefinitions((XmlElement)oDiagnose);
		}

		/// <summary>
		/// Makes the matrix iDimension by iDimension: the outer array is resized first so that
		/// every index below iDimension can be visited, then each row is either created or passed
		/// through gaResizeArray.
		/// </summary>
		protected void mResize(int iDimension)
		{
			if(faoMatrix == null)
				faoMatrix = new DiagMatrixItem[iDimension][];
			else
				faoMatrix = (DiagMatrixItem[][])Quabemex.Lib.gaResizeArray(faoMatrix, iDimension);

			for(int i=0;i<iDimension;i++)
				if(faoMatrix[i] == null)
					faoMatrix[i] = new DiagMatrixItem[iDimension];
				else
					faoMatrix[i] = (DiagMatrixItem[])Quabemex.Lib.gaResizeArray(	faoMatrix[i],
																						iDimension);

			fiDimension = iDimension;
		}
		
		public void gResize(int iDimension)
		{
			mResize(iDimension);
		}

		/// <summary>
		/// Sets every cell to null but keeps the dimension and the row arrays, so items must be
		/// created again before they are read; a matrix that does not exist yet is left alone.
		/// </summary>
		public void gClear()
		{
			if(faoMatrix == null)
				return;

			foreach(DiagMatrixItem[] aoItems in faoMatrix)
				Array.Clear(aoItems, aoItems.GetLowerBound(0), (aoItems.GetUpperBound(0) - aoItems.GetLowerBound(0)) + 1);
		}

		public void gClearActualFlag()
		{
			foreach(DiagMatrixItem[] aoItems in faoMatrix)
				foreach(DiagMatrixItem oItem in aoItems)
				{
					if(oItem == null)
						continue;

					oItem.pbActual = false;
				}
		}

		/// <summary>
		/// Unchecked write: both indexes must lie below fiDimension, or the array access throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void gSetItem(int iSrc, int iDst, DiagMatrixItem oItem)
		{
			faoMatrix[iSrc][iDst] = oItem;
		}

		/// <summary>
		/// Bounds-checked read: a negative or too-large index gives null instead of throwing, which
		/// gClearMeasuredSignal and mdGetWorstSignal depend on.
		/// </summary>
		public DiagMatrixItem goGetItem(int iSrc, int iDst)
		{
			if(iSrc < 0 || iDst < 0) return null;
			if(iSrc >= fiDimension || iDst >= fiDimension) return null;

			return faoMatrix[iSrc][iDst];
		}

		/// <summary>
		/// Always puts a fresh item in the cell, replacing any item already there.
		/// </summary>
		public DiagMatrixItem goCreateItem(int iSrc, int iDst)
		{
			DiagMatrixItem oItem = new DiagMatrixItem();
			gSetItem(iSrc, iDst, oItem);
			return oItem;
		}

		/// <summary>
		///	Counts number of AC neighbours for specified device
		/// </summary>
		public int giGetACNeighboursCount(int iDev)
		{
			int iResult = 0;

			for(int i = 0; i < fiDimension; i++)
			{
				// The diagonal is skipped so a device never counts itself, and cells or devices
				// that are missing are passed over.
				if(i == iDev)
					continue;

				DiagMatrixItem oItem = faoMatrix[iDev][i];

				if(oItem == null)
					continue;

				if(DiagnosticData.poDiagDevices[i] == null)
					continue;

				// The power check is on neighbour i.
				if(oItem.pbNeighbours && DiagnosticData.poDiagDevices[i].pePowerSource == PowerType.ptAC)
					iResult++;
			}

			return iResult;
		}

		//Checks whether the path contains specific link
		private bool mbPathContainsSection(int[] aiPath, int iFrom, int iTo)
		{
			// Links are directed and must be adjacent: in path [0,3,5] the section 3→5 is found,
			// but 5→3 and 0→5 are not.
			for(int i = 0; i < aiPath.Length - 1; i++)
			{
				int iDevSrc = aiPath[i];
				int iDevDst = aiPath[i+1];

				if(iFrom == iDevSrc && iTo == iDevDst)
					return true;
			}


			return false;
		}

		//Counts sigularities
		protected int miGetSigularityCount(DiagPaths oPaths)
		{
			// Only links of the first path can count, and a link counts when every other path uses
			// it in the same direction. Example: paths [0,2,4] and [0,2,3,4] share only 0→2,
			// giving 1; a single path counts all of its links.
			if(oPaths == null)
				return 0;

			if(oPaths.piPathCount == 0)
				return 0;

			int	iCount	= 0;

			int[] aiPath = oPaths[0];

			for(int i = 0; i < aiPath.Length - 1; i++)
			{
				bool	bSing	= true;
				int		iFrom	= aiPath[i];
				int		iTo		= aiPath[i+1];

				for(int j = 1; j < oPaths.piPathCount; j++)
				{
					if(!mbPathContainsSection(oPaths[j], iFrom, iTo))
					{
						bSing = false;
						break;
					}
				}
				
				if(bSing)
					iCount++;
			}

			return iCount;
		}

		/// <summary>
		/// Weakest link strength along the path. A link without an item gives 0, and so does a path
		/// of fewer than two devices. Example: links of 70 and 40 give 40.
		/// </summary>
		private double mdGetWorstSignal(int[] aiPath)
		{
			double Result = 0;
			
			for(int i = 0; i < aiPath.Length - 1; i++)
			{
				int iDevSrc = aiPath[i];
				int iDevDst = aiPath[i+1];
				DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);
				if(oItem == null)
					return 0;

				if(i == 0)
					Result = oItem.pdSignalStrenght;
				else if(Result > oItem.pdSignalStrenght)
						Result = oItem.pdSignalStrenght;
					
			}
			
			return Result;
		}

		/// <summary>
		/// Best route judged by its weakest link: the largest of the per-path minima, never below 0
		/// because dMax starts there. Example: minima of 40 and 55 give 55.
		/// </summary>
		protected double mdGetSignalStrength(DiagPaths oPaths)
		{
			double dMax = 0;
			
			for(int i = 0; i < oPaths.piPathCount; i++)
			{
				double dCurr = mdGetWorstSignal(oPaths[i]);

				dMax = (dCurr > dMax)? dCurr: dMax;
			}

			return dMax;
		}

		/// <summary>
		/// Merges all routes into one node graph rooted at the source. Each device after the source
		/// is hung under the previous device of its path, and goFindDevice reuses a node already in
		/// the graph, so routes that pass the same device share one node. The source is skipped
		/// wherever it appears.
		/// </summary>
		private CDiagNodeItem mCreateMemGraph(int iDevSrc, int iDevDst, DiagPaths oPaths, int iMaxQualityPaths)
		{
			CDiagNodeItem	oRoot	= new CDiagNodeItem(iDevSrc);

			foreach(int[] aiPath in oPaths.poPaths)
			{
				CDiagNodeItem oCurr = oRoot;
				
				foreach(int iDevice in aiPath)
				{
					if(iDevice == iDevSrc)
						continue;
					
					CDiagNodeItem oTest = CDiagNodeItem.goFindDevice(oRoot, iDevice, new System.Collections.ArrayList());
					
					if(oTest == null)
						oTest = new CDiagNodeItem(iDevice);

					if(!oCurr.gbChildDeviceExists(iDevice))
						oCurr.giAdd(oTest);
					
					oCurr = oTest;
				}
			}
			
			return oRoot;
		}

		/// <summary>
		/// Each node enumerated from the root gives a conditional quality q, and the result is (1 -
		/// product of (1 - q)) * 100, rounded to two decimals. Example: q of 0.5 and 0.4 give 1 -
		/// 0.5 * 0.6 = 0.7, so 70. Empty paths give 0, and an item without paths gives
		/// int.MaxValue, which loses every comparison in gCalcQuality. The item must exist.
		/// </summary>
		private double mdCalcQuality(int iDevSrc, int iDevDst)
		{
			DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);

			if(oItem.poPaths == null)
				return int.MaxValue;

			double dMultiply = 1;
			CDiagNodeItem oMemRoot = mCreateMemGraph(iDevSrc, iDevDst, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxQualRoutes);
			
			foreach(CDiagNodeItem oSecNode in oMemRoot)
			{
				System.Collections.ArrayList aoPath = new System.Collections.ArrayList();
				aoPath.Add(iDevSrc);
				double dCondQuality = Math.Abs(oSecNode.gdCalcQuality(iDevSrc, aoPath));
				dMultiply *= 1 - dCondQuality;
			}
			
			return Math.Round(Math.Abs(1 - dMultiply) * 100, 2);
		}

		/// <summary>
		/// A battery-powered destination leaves the item unchanged. Example: 80 one way and 65 back
		/// store 65; when neither direction has paths, int.MaxValue is stored.
		/// </summary>
		public void gCalcQuality(int iDevSrc, int iDevDst, bool bUpdateMeasured)
		{
			if(DiagnosticData.poDiagDevices[iDevDst].pePowerSource == PowerType.ptDC)
				return;

			double	dCalSrcDst  = mdCalcQuality(iDevSrc, iDevDst);
			double	dCalDstSrc	= int.MaxValue;
			bool	bBat		= DiagnosticData.poDiagDevices[iDevSrc].pePowerSource == PowerType.ptDC;
			
			if(!bBat)
				dCalDstSrc	= mdCalcQuality(iDevDst, iDevSrc);

			DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);

			if(bUpdateMeasured)
				oItem.pbMeasured = true;

			// The worse (lower) of the two directions is used; the reverse direction is skipped
			// when the source runs on battery.
			if(bBat || dCalSrcDst < dCalDstSrc)
				oItem.pdQuality = dCalSrcDst;
			else
				oItem.pdQuality = dCalDstSrc;
		}
		
		/// <summary>
		/// A missing limits section warns and keeps every limit as it was. The first five entries
		/// are parsed only when present, but the two signal limits are passed to the parser even
		/// when their attribute is missing.
		/// </summary>
		private void mLoadLimits(XmlNode oNodeLimits)
		{
			if(oNodeLimits == null)
			{
				Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, "Diagnose.sys: limits section not found");
				return;
			}

			string sTemp;

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitGood, DiagMatrix.csXMLAttrValue);
			if(sTemp != null)
				fdLimitGood		= Lib.gdStrToFloatDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitMedium, DiagMatrix.csXMLAttrValue);
			if(sTemp != null)
				fdLimitMedium	= Lib.gdStrToFloatDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitAvailable, DiagMatrix.csXMLAttrValue);
			if(sTemp != null)
				fdLimitAvailable= Lib.gdStrToFloatDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitMaxQualRoutes, DiagMatrix.csXMLAttrValue);
			if(sTemp != null)
				fiLimitMaxQualRoutes = Lib.giStrToIntDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitMaxCalcRoutes, DiagMatrix.csXMLAttrValue);
			if(sTemp != null)
				fiLimitMaxCalcRoutes = Lib.giStrToIntDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitSignalMedium, DiagMatrix.csXMLAttrValue);
			fiLimitSignalMedium	= Lib.giStrToIntDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitSignalGood, DiagMatrix.csXMLAttrValue);
			fiLimitSignalGood	= Lib.giStrToIntDef(sTemp, 0);
		}

		/// <summary>
		/// The value "unreachable" maps to key -1. int.MinValue is the parse fallback for both
		/// attributes, so a bad db or percent warns and stops reading, and the entries read before
		/// it are kept. A repeated db value makes SortedList.Add throw ArgumentException. Children
		/// with other names are skipped.
		/// </summary>
		private void mLoadRecounts(XmlNode oNodeRecounts)
		{
			foreach(XmlNode oNodeRecount in oNodeRecounts.ChildNodes)
			{
				if(oNodeRecount.Name != DiagMatrix.csXmlRecount)
					continue;

				string sDb	= Lib.gsXmlAttr(oNodeRecount, DiagMatrix.csXmlRecountdb);
				int  iDb;

				if(sDb == DiagMatrix.csXmlAttrUnreachable)
					iDb = -1;
				else
					iDb = Lib.giStrToIntDef(sDb, int.MinValue);

				double dPerc = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNodeRecount, DiagMatrix.csXmlRecountPercent), int.MinValue);

				if(iDb == int.MinValue || dPerc == int.MinValue)
				{
					Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, String.Format("Diagnose.sys: bad definition of recount: {0}", oNodeRecount.OuterXml));
					return;
				}

				foRecounts.Add(iDb, dPerc);
			}
		}

		/// <summary>
		/// Uses the exact key, or else the largest key below idb. Example: with keys -1, 10 and 20,
		/// idb 15 uses 10, idb 20 uses 20, and idb -5 finds no key and returns 0. Keys arrive in
		/// ascending order, so an exact match can end the scan.
		/// </summary>
		public double gdRecountDbToPercent(int idb)
		{
			int iKeyUsed          = int.MinValue;

			foreach(int iCurKey in foRecounts.Keys)
			{
				if(iCurKey == idb)
				{
					iKeyUsed = iCurKey;
					break;
				}
				if(iCurKey < idb && iCurKey > iKeyUsed)
					iKeyUsed = iCurKey;
			}

			if(iKeyUsed == int.MinValue)
				return 0;

			return (double)foRecounts[iKeyUsed];
		}

		/// <summary>
		/// A missing file only produces a warning. With XmlResolver set to null, no external DTDs
		/// or entities are fetched while the text is parsed, and the root element holds the
		/// sections.
		/// </summary>
		private void mLoadDefinitions(string sFile)
		{
			if(!File.Exists(sFile))
			{
				Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, String.Format("Diagnostic definition file [{0}] was not found", sFile));
				return;
			}
			
			string		sXML			= ZipHandler.gsLoad(sFile);	
			XmlDocument oDocSource		= new XmlDocument();
			oDocSource.XmlResolver		= null;
			oDocSource.LoadXml(sXML);
			mLoadDefinitions(oDocSource.DocumentElement);
		}

		/// <summary>
		/// Each indexer lookup returns the first child element with that name, or null. The
		/// recounts section is required, and a missing limits section only warns. Without a
		/// linktests section, neither the link test item nor the warning count is loaded. 20 is
		/// passed to the parser as the warning count's fallback.
		/// </summary>
		private void mLoadDefinitions(XmlElement oElementParams)
		{

			mLoadRecounts(oElementParams[DiagMatrix.csXMLParamRecounts]);
			mLoadLimits(oElementParams[DiagMatrix.csXmlLimitNode]);

			XmlNode oLinkTestNode		= oElementParams[DiagMatrix.csXmlLinkTests];

			if(oLinkTestNode == null)
				return;
			
			foLinkTestItem.gLoadFromXml(oLinkTestNode[DiagMatrix.csXmlLinkTestItem]);

			XmlNode oWarningCountNode	= oElementParams[DiagMatrix.csXMLNodeWarningCount];
			fiWarningCount				= Lib.giStrToIntDef(Lib.gsXmlAttr(oWarningCountNode, DiagMatrix.csXMLAttrValue), 20);
		}

		/// <summary>
		/// The item of the pair, created when missing. It is routed through oRouter when it has no
		/// paths yet and the router is enabled or bForceRoute is set.
		/// </summary>
		public DiagMatrixItem goCreateItem(int iSrc, int iDst, bool bForceRoute, bool bEnableRouter, Router oRouter)
		{
			DiagMatrixItem oItem = goGetItem(iSrc, iDst);
			if (oItem == null)
				oItem = goCreateItem(iSrc, iDst);
			if (oItem.poPaths == null && (bEnableRouter || bForceRoute))
			{
				oItem.poPaths = new DiagPaths();
				// Routes are capped at the calculation limit; a router whose gBuildMatrix was
				// never called searches without pruning.
				oRouter.gbRoute(iSrc, iDst, oItem.poPaths, fiLimitMaxCalcRoutes);
			}
			return oItem;
		}

		/// <summary>
		/// A new device was added to DiagnosticData.poDiagDevices at iIndex, which is always the
		/// end of that list; an ignored device gets no index (-1).
		/// </summary>
		public void gAddDevice(int iIndex)
		{
			// Only grows the matrix: an index already inside it, or -1, changes nothing, while
			// index 5 in a 3-wide matrix makes it 6 wide.
			if (iIndex >= fiDimension)
				mResize(iIndex + 1);
		}

		/// <summary>
		/// Takes out the row and the column of the device at iIndex; a device that is not diagnosed
		/// has no index (-1). The paths of the other items hold indexes that have moved, so they are
		/// dropped.
		/// </summary>
		public void gRemoveDevice(int iIndex)
		{
			if (iIndex < 0 || iIndex >= fiDimension)
				return;
			// Example: removing 1 from a 4-wide matrix moves rows and columns 0, 2 and 3 to 0, 1
			// and 2.
			System.Collections.ArrayList oRows = new System.Collections.ArrayList(faoMatrix);
			oRows.RemoveAt(iIndex);
			faoMatrix = new DiagMatrixItem[fiDimension - 1][];
			for (int i = 0; i < faoMatrix.Length; i++)
			{
				System.Collections.ArrayList oCols = new System.Collections.ArrayList((DiagMatrixItem[])oRows[i]);
				oCols.RemoveAt(iIndex);
				faoMatrix[i] = (DiagMatrixItem[])oCols.ToArray(typeof(DiagMatrixItem));
				foreach (DiagMatrixItem oItem in faoMatrix[i])
					if (oItem != null)
						oItem.poPaths = null;
			}
			fiDimension--;
		}

		/// <summary>
		/// Forgets the measurements of every link from or to the device at iIndex.
		/// </summary>
		public void gClearMeasuredSignal(int iIndex)
		{
			// Both the row and the column of the device are visited; through goGetItem's bounds
			// check, an out-of-range index changes nothing.
			for (int i = 0; i < fiDimension; i++)
				foreach (DiagMatrixItem oItem in new DiagMatrixItem[] { goGetItem(iIndex, i), goGetItem(i, iIndex) })
					if (oItem != null)
					{
						oItem.pbMeasuredSignal = false;
						oItem.pbMeasured = false;
					}
		}

		/// <summary>
		/// Resets only the routing quality; measured quality and paths are kept.
		/// </summary>
		public void gClearQualityRouting()
		{
			if (faoMatrix == null)
				return;
			foreach (DiagMatrixItem[] aoItems in faoMatrix)
				foreach (DiagMatrixItem oItem in aoItems)
					if (oItem != null)
						oItem.pdQualityRouting = 0;
		}

		/// <summary>
		/// The routing quality of each pair from the neighbours alone: the share of the
		/// piLimitMaxQualRoutes routes that they allow, so 100 when all of them exist and 0 when
		/// there is no route. Every item of the matrix must exist.
		/// </summary>
		public void gCalculateQualityRouting()
		{
			// A fresh router over the live matrix. The routes found here are only counted and then
			// dropped, so each item's poPaths stays as it was. Example: a limit of 4 and 3 routes
			// found give 75. A zero limit leaves every value as it was.
			Router oRouter = new Router();
			oRouter.gBuildMatrix();
			for (int i = 0; i < fiDimension; i++)
				for (int j = 0; j < fiDimension; j++)
				{
					DiagMatrixItem oItem = goGetItem(i, j);
					if (i == j || oItem == null || fiLimitMaxQualRoutes == 0)
						continue;
					DiagPaths oPaths = new DiagPaths();
					oRouter.gbRoute(i, j, oPaths, fiLimitMaxQualRoutes);
					oItem.pdQualityRouting = 100.0 * oPaths.piPathCount / fiLimitMaxQualRoutes;
				}
		}

		/// <summary>
		/// Brings the whole matrix up to date: missing items are created, pairs are routed again
		/// (all of them with bRoute, else those without paths), measured pairs get their quality
		/// again (bUpdateMeasured marks them measured), and with bRoutingQuality the routing quality
		/// too.
		/// </summary>
		public void gRecalculate(bool bRoute, bool bRoutingQuality, bool bUpdateMeasured)
		{
			// Every item is created first, because the routing and the loop below read cells
			// without null checks.
			for (int i = 0; i < fiDimension; i++)
				for (int j = 0; j < fiDimension; j++)
					if (goGetItem(i, j) == null)
						goCreateItem(i, j);
			Router oRouter = new Router();
			oRouter.gBuildMatrix();
			for (int i = 0; i < fiDimension; i++)
				for (int j = 0; j < fiDimension; j++)
				{
					DiagMatrixItem oItem = goGetItem(i, j);
					if (i == j)
						continue;
					if (bRoute || oItem.poPaths == null)
					{
						oItem.poPaths = new DiagPaths();
						oRouter.gbRoute(i, j, oItem.poPaths, fiLimitMaxCalcRoutes);
					}
					// Only pairs with a measured signal are rated, and gCalcQuality then skips
					// battery-powered destinations.
					if (oItem.pbMeasuredSignal)
						gCalcQuality(i, j, bUpdateMeasured);
				}
			if (bRoutingQuality)
				gCalculateQualityRouting();
		}

		/// <summary>
		/// Quality of a link to a battery slave, which gCalcQuality leaves out: its routes, or its
		/// measured strength when it has none; with bBothWays the weaker of both directions.
		/// </summary>
		public void gCalcQualityDCSlave(int iDevSrc, int iDevDst, bool bBothWays, bool bUpdateMeasured)
		{
			// Without paths, the item's own signal strength is used as the quality, and the
			// reverse direction counts only when it was measured. Example: routes giving 72 and a
			// measured reverse of 60 store 60.
			DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);
			double dQuality = (oItem.poPaths == null) ? oItem.pdSignalStrenght : mdCalcQuality(iDevSrc, iDevDst);
			DiagMatrixItem oRev = goGetItem(iDevDst, iDevSrc);
			if (bBothWays && oRev != null && oRev.pbMeasuredSignal)
				dQuality = Math.Min(dQuality, oRev.pdSignalStrenght);
			if (bUpdateMeasured)
				oItem.pbMeasured = true;
			oItem.pdQuality = dQuality;
		}

		private DiagMatrixItem moGetItem(int iRow, int iCol, CDiagnosticView oView)
		{
			return (oView == null) ? goGetItem(iRow, iCol) : oView.goItem(iRow, iCol);
		}

		/// <summary>
		/// The link's strength in percent: the weaker direction where both are measured. A view
		/// answers from its own items.
		/// </summary>
		public double gdGetSignalRevert(int iDev1, int iDev2, CDiagnosticView oView)
		{
			// Example: 60 forward and a measured 45 back give 45; a missing forward item returns
			// the reverse strength even if it was never measured.
			DiagMatrixItem oItem = moGetItem(iDev1, iDev2, oView);
			DiagMatrixItem oRev = moGetItem(iDev2, iDev1, oView);
			if (oItem == null)
				return (oRev == null) ? 0 : oRev.pdSignalStrenght;
			if (oRev == null || !oRev.pbMeasuredSignal)
				return oItem.pdSignalStrenght;
			return Math.Min(oItem.pdSignalStrenght, oRev.pdSignalStrenght);
		}

		/// <summary>
		/// The measured signals of both directions, "-" where one was not measured.
		/// </summary>
		public string gsGetSignals(int iDev1, int iDev2, CDiagnosticView oView)
		{
			return msGetSignal(moGetItem(iDev1, iDev2, oView)) + " / " + msGetSignal(moGetItem(iDev2, iDev1, oView));
		}

		/// <summary>
		/// Shows the measured strength field, not pdSignalStrenght, formatted with the current
		/// culture.
		/// </summary>
		private string msGetSignal(DiagMatrixItem oItem)
		{
			return (oItem != null && oItem.pbMeasuredSignal) ? oItem.pdSignalStrenghtMeasured.ToString() : "-";
		}

		/// <summary>
		/// Links are rebuilt from scratch: every flag is cleared first, so a link no longer in
		/// oLinks loses its flag, and a missing item for a linked pair is created.
		/// </summary>
		public void gUpdateLinks(DeviceLinks oLinks, DiagDevices oDevices)
		{
			if(faoMatrix == null)
				return;
			
			foreach(DiagMatrixItem[] aoItems in faoMatrix)
				foreach(DiagMatrixItem oItem in aoItems)
				{
					if(oItem == null)
						continue;

					oItem.pbLinked = false;
				}

			foreach(DeviceLink oLink in oLinks)
			{
				int iSrcIndex = oDevices.giIndexOf(oLink.poSrc);
				int iDstIndex = oDevices.giIndexOf(oLink.poDst);

				DiagMatrixItem oMxItem = goGetItem(iSrcIndex, iDstIndex);

				if(oMxItem == null)
					oMxItem = goCreateItem(iSrcIndex, iDstIndex);

				oMxItem.pbLinked = true;
			}
		}
	}
}
