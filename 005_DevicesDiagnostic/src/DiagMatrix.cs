namespace Devices.Diagnostic
{
	using System;
	using System.IO;
	using System.Xml;
	using Briritor.Data;
	using Quabemex;

	/// <summary>
	/// Square matrix of link items between diagnostic devices, indexed by device position, plus
	/// quality limits and recount tables loaded from the definition file.
	/// </summary>
	public class DiagMatrix
	{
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

		private int	fiWarningCount						= 0;
		private double	fdLimitMedium					= 0;
		private double	fdLimitGood						= 0;
		private double	fdLimitAvailable				= 0;
		private int fiLimitMaxQualRoutes				= 0;
		private int fiLimitMaxCalcRoutes				= 0;
		private DiagMatrixItem[][] faoMatrix;
		private int fiDimension;
		private int fiLimitSignalGood;
		private int fiLimitSignalMedium;
		private LinkTestItem foLinkTestItem;		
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

		public DiagMatrix()
		{
			foRecounts		= new System.Collections.SortedList();
			fiDimension		= 0;
			foLinkTestItem	= new LinkTestItem();

			// The definition file path is fixed relative to the executable. Load errors are shown
			// to the user and never thrown, so limits stay at 0 on failure.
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
		/// Keeps existing items where indexes survive. New rows and columns stay null until an item
		/// is created.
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

		public void gClear()
		{
			if(faoMatrix == null)
				return;

			foreach(DiagMatrixItem[] aoItems in faoMatrix)
				Array.Clear(aoItems, aoItems.GetLowerBound(0), (aoItems.GetUpperBound(0) - aoItems.GetLowerBound(0)) + 1);
		}

		public void gClearActualFlag()
		{
			// Throws if called before the first resize, unlike gClear.
			foreach(DiagMatrixItem[] aoItems in faoMatrix)
				foreach(DiagMatrixItem oItem in aoItems)
				{
					if(oItem == null)
						continue;

					oItem.pbActual = false;
				}
		}

		public void gSetItem(int iSrc, int iDst, DiagMatrixItem oItem)
		{
			faoMatrix[iSrc][iDst] = oItem;
		}

		/// <summary>
		/// Out-of-range indexes, including -1 from a failed lookup, return null instead of
		/// throwing.
		/// </summary>
		public DiagMatrixItem goGetItem(int iSrc, int iDst)
		{
			if(iSrc < 0 || iDst < 0) return null;
			if(iSrc >= fiDimension || iDst >= fiDimension) return null;

			return faoMatrix[iSrc][iDst];
		}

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
				if(i == iDev)
					continue;

				DiagMatrixItem oItem = faoMatrix[iDev][i];

				if(oItem == null)
					continue;

				if(DiagnosticData.poDiagDevices[iDev] == null)
					continue;

				// The power check is on iDev itself, not on neighbour i, so the result is either 0
				// or the full neighbour count.
				if(oItem.pbNeighbours && DiagnosticData.poDiagDevices[iDev].pePowerSource == PowerType.ptAC)
					iResult++;
			}

			return iResult;
		}

		//Checks whether the path contains specific link
		private bool mbPathContainsSection(int[] aiPath, int iFrom, int iTo)
		{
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
		/// The weakest link's strength along the path. Returns 0 if any link has no matrix item.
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
		/// Best path by its weakest link; 0 when there are no paths.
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
		/// Merges paths into a tree rooted at the source. Nodes for a device already in the tree
		/// are reused, so paths sharing devices share nodes.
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

		private double mdCalcQuality(int iDevSrc, int iDevDst)
		{
			DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);

			// int.MaxValue marks "no paths computed". gCalcQuality keeps the smaller of both
			// directions, so this value loses to any computed one.
			if(oItem.poPaths == null)
				return int.MaxValue;

			double dMultiply = 1;
			CDiagNodeItem oMemRoot = mCreateMemGraph(iDevSrc, iDevDst, oItem.poPaths, DiagnosticData.poDiagMatrix.piLimitMaxQualRoutes);
			
			foreach(CDiagNodeItem oSecNode in oMemRoot)
			{
				System.Collections.ArrayList aoPath = new System.Collections.ArrayList();
				aoPath.Add(iDevSrc);
				double dCondQuality = Math.Abs(oSecNode.gdCalcQuality(iDevSrc, aoPath));
				// Treats branches as independent: quality = 1 - product of (1 - q). For example,
				// branches of 0.5 and 0.6 give 1 - 0.5*0.4 = 0.8, which is returned as 80.
				dMultiply *= 1 - dCondQuality;
			}
			
			return Math.Round(Math.Abs(1 - dMultiply) * 100, 2);
		}

		public void gCalcQuality(int iDevSrc, int iDevDst, bool bUpdateMeasured)
		{
			// Links to battery-powered destinations are never rated.
			if(DiagnosticData.poDiagDevices[iDevDst].pePowerSource == PowerType.ptDC)
				return;

			double	dcalDstSrc  = mdCalcQuality(iDevSrc, iDevDst);
			double	dCalSrcDst	= int.MaxValue;
			bool	bBat		= DiagnosticData.poDiagDevices[iDevSrc].pePowerSource == PowerType.ptDC;
			
			if(!bBat)
				dCalSrcDst	= mdCalcQuality(iDevDst, iDevSrc);

			DiagMatrixItem oItem = goGetItem(iDevSrc, iDevDst);

			if(bUpdateMeasured)
				oItem.pbMeasured = true;

			// The worse-performing direction is not used: the lower of the two values wins. The
			// reverse direction is skipped when the source runs on battery.
			if(bBat || dcalDstSrc < dCalSrcDst)
				oItem.pdQuality = dcalDstSrc;
			else
				oItem.pdQuality = dCalSrcDst;
		}
		
		private void mLoadLimits(XmlNode oNodeLimits)
		{
			if(oNodeLimits == null)
			{
				Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, "Diagnose.sys: limits section not found");
				return;
			}

			string sTemp;

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitGood, DiagMatrix.csXMLAttrValue);
			// Missing attributes keep the previous value. Unparsable ones become 0.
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

			// Unlike the limits above, the signal limits are overwritten even when the attribute
			// is missing.
			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitSignalMedium, DiagMatrix.csXMLAttrValue);
			fiLimitSignalMedium	= Lib.giStrToIntDef(sTemp, 0);

			sTemp = Lib.gsXmlNodeAttr(oNodeLimits, DiagMatrix.csXmlLimitSignalGood, DiagMatrix.csXMLAttrValue);
			fiLimitSignalGood	= Lib.giStrToIntDef(sTemp, 0);
		}

		private void mLoadRecounts(XmlNode oNodeRecounts)
		{
			foreach(XmlNode oNodeRecount in oNodeRecounts.ChildNodes)
			{
				if(oNodeRecount.Name != DiagMatrix.csXmlRecount)
					continue;

				string sDb	= Lib.gsXmlAttr(oNodeRecount, DiagMatrix.csXmlRecountdb);
				int  iDb;

				// The word "unreachable" maps to -1 dB. int.MinValue is the parse-failure
				// sentinel, so that value cannot be used as a real key.
				if(sDb == DiagMatrix.csXmlAttrUnreachable)
					iDb = -1;
				else
					iDb = Lib.giStrToIntDef(sDb, int.MinValue);

				double dPerc = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNodeRecount, DiagMatrix.csXmlRecountPercent), int.MinValue);

				if(iDb == int.MinValue || dPerc == int.MinValue)
				{
					Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, String.Format("Diagnose.sys: bad definition of recount: {0}", oNodeRecount.OuterXml));
					// Stops at the first bad entry; the entries already added are kept. A
					// duplicate db key makes SortedList.Add throw.
					return;
				}

				foRecounts.Add(iDb, dPerc);
			}
		}

		/// <summary>
		/// Uses the exact key or else the largest key below idb. For example, with keys -90 and
		/// -70, an input of -80 uses -90. Values below every key return 0.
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

		private void mLoadDefinitions(string sFile)
		{
			if(!File.Exists(sFile))
			{
				Briritor.Data.Messages.MsgWarning(CApplication.poApp.poDialogOwner, String.Format("Diagnostic definition file [{0}] was not found", sFile));
				return;
			}
			
			string		sXML			= ZipHandler.gsLoad(sFile);	
			XmlDocument oDocSource		= new XmlDocument();
			// No resolver, so external DTDs and entities in the file are not fetched.
			oDocSource.XmlResolver		= null;
			oDocSource.LoadXml(sXML);
			XmlElement oElementParams	= oDocSource.DocumentElement;

			mLoadRecounts(oElementParams[DiagMatrix.csXMLParamRecounts]);
			mLoadLimits(oElementParams[DiagMatrix.csXmlLimitNode]);

			XmlNode oLinkTestNode		= oElementParams[DiagMatrix.csXmlLinkTests];

			// Without a link-test section the warning count stays 0 instead of the default 20.
			if(oLinkTestNode == null)
				return;
			
			foLinkTestItem.gLoadFromXml(oLinkTestNode[DiagMatrix.csXmlLinkTestItem]);

			XmlNode oWarningCountNode	= oElementParams[DiagMatrix.csXMLNodeWarningCount];
			fiWarningCount				= Lib.giStrToIntDef(Lib.gsXmlAttr(oWarningCountNode, DiagMatrix.csXMLAttrValue), 20);
		}

		/// <summary>
		/// Clears all linked flags, then sets them again from the current link list, creating items
		/// where needed.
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
				// A device not found gives -1, and goCreateItem would then throw on the negative
				// index.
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
