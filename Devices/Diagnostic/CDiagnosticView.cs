/*
 * Keeps a named, time-stamped snapshot of diagnostic measurements: a device list and a square
 * matrix of DiagMatrixItem cells indexed by positions in that list. gMakeSnapshot fills a view by
 * cloning cells from the global DiagnosticData matrix. gLoadFromXml fills it by resolving devices
 * by guid and reading cell values, and gSaveToXml writes the same layout back. gValidatePaths then
 * computes routing paths for cells that have none. Until a view is filled, the dimension is 0 and
 * goItem returns null for every position.
 */
using System;

using System.Xml;
using Quabemex;

namespace Devices.Diagnostic
{
	public class CDiagnosticView
	{
		// project xml file node & attribs

		public const String csXmlPrjView = "view";
		public const String csXmlPrjName = "name";
		private const String csXmlPrjCreated = "created";
		private const String csXmlPrjComment = "comment";

		/// <summary>
		/// Each resource element stores a device's list position as id and its guid; loading reads
		/// only the guid and takes positions from document order.
		/// </summary>
		private const String csXmlPrjResources = "resources";
		private const String csXmlPrjResource = "resource";
		private const String csXmlPrjResourceGuid = "guid";
		private const String csXmlPrjResourceid = "id";

		/// <summary>
		/// Each item element holds one matrix cell, addressed by srcid (row) and dstid (column)
		/// positions in the resource list.
		/// </summary>
		private const String csXmlPrjItems = "items";
		private const String csXmlPrjItem = "item";

		// fields

		private String fsName;
		private String fsComment;

		/// <summary>
		/// System name gLoadFromXml uses to look up devices by guid; gMakeSnapshot takes its system
		/// from the handler instead.
		/// </summary>
		private String fsSystem;
		private DateTime fdtStamp;
		/// <summary>
		/// The order of this list defines the row and column indices of faoMatrix and the ids
		/// written to XML.
		/// </summary>
		private DeviceList foDevices;
		
		/// <summary>
		/// Jagged fiDimension x fiDimension matrix indexed [row][column]; null until gMakeSnapshot
		/// or gLoadFromXml runs.
		/// </summary>
		private DiagMatrixItem[][] faoMatrix;
		private int fiDimension;

		//***************************************************

		public CDiagnosticView(String sSystem)
		{
			foDevices = new DeviceList(false);
			// A dimension of 0 makes goItem return null for any position until the view is filled.
			fiDimension = 0;
			fsSystem = sSystem;
		}

		//***************************************************
		// properties

		public Int32 piDimension
		{
			get
			{
				return fiDimension;
			}
		}

		public String psName
		{
			get
			{
				return fsName;
			}
		}

		public String psComment
		{
			get
			{
				return fsComment;
			}
		}

		public DateTime pdtStamp
		{
			get
			{
				return fdtStamp;
			}
		}

		public DeviceList poDevices
		{
			get
			{
				return foDevices;
			}
		}

		//***************************************************

		public DiagMatrixItem  goItem(Int32 iRow, Int32 iCol)
		{
			// Out-of-range indices give null rather than an exception; with 3 devices, goItem(3,
			// 0) and goItem(-1, 0) both return null.
			if (iRow < 0 || iCol < 0)
				return null;

			if (iRow >= fiDimension || iCol >= fiDimension)
				return null;

			return faoMatrix[iRow][iCol];
		}

		//***************************************************

		public override String ToString()
		{
			return String.Format("{0} ({1})", fsName, pdtStamp);
		}

		//***************************************************

		public void gValidatePaths()
		{
			// check routers
			Router oRouter = new Router();
			// The router is built from this view's matrix, so the view must be filled first; each
			// gbRoute call gets the cell's new DiagPaths and the global route limit.
			oRouter.gBuildMatrix(this);

			for (Int32 y = 0; y < fiDimension; y++)
			{
				for (Int32 x = 0; x < fiDimension; x++)
				{
					DiagMatrixItem oItem = goItem(y, x);

					if (oItem == null)
						continue;

					// Cells that already have paths are skipped, so a later call routes only cells
					// whose paths are still null.
					if (oItem.poPaths != null)
						continue;

					// create paths
					oItem.poPaths = new DiagPaths();

					// route here
					oRouter.gbRoute(y, x, oItem.poPaths, 
						DiagnosticData.poDiagMatrix.piLimitMaxCalcRoutes);
				}
			}
		}

		//***************************************************

		public void gMakeSnapshot(String sName, String sComment, DateTime dtStamp, 
			CDeviceHandler oHandler)
		{
			foDevices = new DeviceList(false);

			// Devices flagged pbIgnore are left out; 4 devices with one ignored give a dimension
			// of 3 and 9 cells.
			foreach (Device oDev in CApplication.poApp.goDevices(oHandler.psSystem))
			if (!oDev.pbIgnore)
			{
				foDevices.Add(oDev);
			}

			fsName = sName;
			fsComment = sComment;
			fdtStamp = dtStamp;

			fiDimension = foDevices.Count;
			faoMatrix = new DiagMatrixItem[fiDimension][];

			// allocate
			for (Int32 y = 0; y < fiDimension; y++)
				faoMatrix[y] = new DiagMatrixItem[fiDimension];

			// make copy all measurement

			for (Int32 y = 0; y < fiDimension; y++)
			{
				for (Int32 x = 0; x < fiDimension; x++)
				{
					// Snapshot positions differ from positions in the global device list, so both
					// devices are mapped back to global indices before the source cell is read.
					Int32 iRow = DiagnosticData.poDiagDevices.giIndexOf(foDevices[y]);
					Int32 iCol = DiagnosticData.poDiagDevices.giIndexOf(foDevices[x]);

					DiagMatrixItem oSource = DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol);

					// fill it
					if (oSource != null)
					{
						// Each cell gets its own clone, and its paths are cleared so
						// gValidatePaths computes them against this view's device set.
						faoMatrix[y][x] = (DiagMatrixItem) oSource.Clone();

						// clear always
						faoMatrix[y][x].poPaths = null;
					}
					else
					{
						// A device pair with no global cell still gets a non-null item marked as
						// not measured, so no cell of the matrix stays null.
						DiagMatrixItem oEmpty = new DiagMatrixItem();
						oEmpty.pbMeasured = false;
						oEmpty.pbMeasuredSignal = false;

						faoMatrix[y][x] = oEmpty;
					}
				}
			}
		}

		//***************************************************

		public void gClear()
		{

		}

		//***************************************************
		// xml

		public void gLoadFromXml(XmlNode oRoot)
		{
			fsName = Lib.gsNullStrToStr(Lib.gsXmlAttr(oRoot, CDiagnosticView.csXmlPrjName));
			fsComment = Lib.gsNullStrToStr(Lib.gsXmlAttr(oRoot, CDiagnosticView.csXmlPrjComment));
			fdtStamp = Lib.gdtStringToDateTime(Lib.gsXmlAttr(oRoot, CDiagnosticView.csXmlPrjCreated));

			// load devices resource
			foDevices = new DeviceList(false);

			// load resources
			XmlNode oResources = oRoot[CDiagnosticView.csXmlPrjResources];

			// Without a resources element the method returns with an empty device list, and
			// fiDimension and faoMatrix keep what they held before.
			if (oResources == null)
				return;

			// load references
			DeviceList oDevices = CApplication.poApp.goDevices(fsSystem);

			foreach (XmlNode oNode in oResources.ChildNodes)
			{
				if (oNode.Name != CDiagnosticView.csXmlPrjResource)
					continue;

				String sGuid = Lib.gsXmlAttr(oNode, CDiagnosticView.csXmlPrjResourceGuid);

				// Resources without a guid are skipped and take no matrix position.
				if (sGuid == null)
					continue;

				// find
				Device oDev = oDevices.goFindDeviceByGuid(sGuid);

				// A device not found in the current system is looked up among the deleted devices.
				if (oDev == null)
					oDev = CApplication.poApp.poDeletedDevices.goFindDeviceByGuid(sGuid);

				// allocate dummy
				if (oDev == null)
				{
					// When neither list knows the guid, a placeholder is created with that guid, a
					// deletion stamp of now and a numbered name; with two devices already listed
					// it is named Device 3.
					oDev = new Device();

					// create temporary device
					oDev.pGuid = new Guid(sGuid);
					oDev.pdtDeleted = DateTime.Now;
					oDev.psName = "Device " + (foDevices.Count + 1).ToString();
				}

				// fill list
				foDevices.giAddDevice(oDev);
			}

			// allocate matrix
			fiDimension = foDevices.Count;

			// The matrix is sized by the devices resolved above, and every cell starts as an
			// unmeasured item, so cells missing from the items section read as not measured.
			faoMatrix = new DiagMatrixItem[fiDimension][];

			// allocate
			for (Int32 y = 0; y < fiDimension; y++)
				faoMatrix[y] = new DiagMatrixItem[fiDimension];

			// fill with empty items
			for (Int32 y = 0; y < fiDimension; y++)
			{
				for (Int32 x = 0; x < fiDimension; x++)
				{
					DiagMatrixItem oEmpty = new DiagMatrixItem();
					oEmpty.pbMeasured = false;
					oEmpty.pbMeasuredSignal = false;

					faoMatrix[y][x] = oEmpty;
					
				}
			}

			XmlNode oItems = oRoot[csXmlPrjItems];

			if (oItems == null)
				return;

			// read measurement results
			foreach(XmlNode oNode in oItems.ChildNodes)
			{
				// Items whose srcid or dstid yields the -1 default are skipped.
				Int32 iSrc = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "srcid"), -1);
				Int32 iDst = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode, "dstid"), -1);

				if (iSrc == -1 || iDst == -1)
					continue;

				// locate bin in a view
				DiagMatrixItem oItem = faoMatrix[iSrc][iDst];

				oItem.pbNeighboursOrigin = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "routing"));
				oItem.pbNeighbours = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "routingcalc"));

				oItem.pdQuality = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNode, "quality"), 0);
				oItem.pdQualityRouting = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNode, "qualityr"), 0);

				oItem.pbLinked = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "linked"));

				oItem.pbMeasured = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "measured"));
				oItem.pbMeasuredSignal = Lib.gbStringToBool(Lib.gsXmlAttr(oNode, "measuredsig"));

				// gSaveToXml writes signal as empty when no signal was measured; here it is read
				// with a default of 0.
				oItem.pdSignalStrenghtMeasured = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNode, "signal"), 0);
				oItem.pdSignalStrenght = Lib.gdStrToFloatDef(Lib.gsXmlAttr(oNode, "signal2"), 0);
			}
		}

		//***************************************************

		public void gSaveToXml(XmlNode oRoot)
		{
			// Each call appends a new view element under oRoot, with the attributes that
			// gLoadFromXml reads.
			XmlNode oView = Lib.goAppendNewElement(oRoot, CDiagnosticView.csXmlPrjView);

			Lib.gSetNodeAttr(oView, CDiagnosticView.csXmlPrjName, psName);
			Lib.gSetNodeAttr(oView, CDiagnosticView.csXmlPrjComment, psComment);
			Lib.gSetNodeAttr(oView, CDiagnosticView.csXmlPrjCreated, Lib.gsDateTimeToStr(pdtStamp));

			XmlNode oResources = Lib.goAppendNewElement(oView, csXmlPrjResources);

			// populate resources
			foreach (Device oDev in foDevices)
			{
				XmlNode oResource = Lib.goAppendNewElement(oResources, csXmlPrjResource);
				// The id is the device's list position, which is the same position used as srcid
				// and dstid below.
				Lib.gSetNodeAttr(oResource, csXmlPrjResourceid, foDevices.IndexOf(oDev));
				Lib.gSetNodeAttr(oResource, csXmlPrjResourceGuid, oDev.psGuid);
			}

			XmlNode oItems = Lib.goAppendNewElement(oView, csXmlPrjItems);

			Int32 iMatrixDim = fiDimension;

			// save items
			for (Int32 y = 0; y < iMatrixDim; y++)
			{
				for (Int32 x = 0; x < iMatrixDim; x++)
				{
					DiagMatrixItem oItem = faoMatrix[y][x];

					// A null cell or device gets no item element, so that cell reloads as an
					// empty, unmeasured item.
					if (oItem == null)
						continue;


					Device oDev1 = foDevices[y];
					Device oDev2 = foDevices[x];

					if (oDev1 == null || oDev2 == null)
						continue;

					// create item
					XmlNode oXmlItem = Lib.goAppendNewElement(oItems, csXmlPrjItem);

					Lib.gSetNodeAttr(oXmlItem, "srcid", y);
					Lib.gSetNodeAttr(oXmlItem, "dstid", x);

					Lib.gSetNodeAttr(oXmlItem, "routing", Lib.gsBoolToString(oItem.pbNeighboursOrigin));
					Lib.gSetNodeAttr(oXmlItem, "routingcalc", Lib.gsBoolToString(oItem.pbNeighbours));
					// The measured signal is written only when pbMeasuredSignal is set; otherwise
					// the attribute is empty.
					Lib.gSetNodeAttr(oXmlItem, "signal", oItem.pbMeasuredSignal ? oItem.pdSignalStrenghtMeasured.ToString() : "");
					Lib.gSetNodeAttr(oXmlItem, "linked", Lib.gsBoolToString(oItem.pbLinked));

					Lib.gSetNodeAttr(oXmlItem, "measured", Lib.gsBoolToString(oItem.pbMeasured));
					Lib.gSetNodeAttr(oXmlItem, "measuredsig", Lib.gsBoolToString(oItem.pbMeasuredSignal));

					Lib.gSetNodeAttr(oXmlItem, "signal2", Lib.gsDoubleToStr(oItem.pdSignalStrenght));

					Lib.gSetNodeAttr(oXmlItem, "quality", Lib.gsDoubleToStr(oItem.pdQuality));
					Lib.gSetNodeAttr(oXmlItem, "qualityr", Lib.gsDoubleToStr(oItem.pdQualityRouting));
				}
			}
		}

	}
}
