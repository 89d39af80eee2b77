/*
 * Draws one cell of the diagnostic device matrix and exposes the measurement values behind it.
 * Every data property goes through goGetItem, using the cell's diagnostic row and column
 * positions. goGetItem reads the control's selected CDiagnosticView when one is chosen and the
 * global DiagnosticData matrix otherwise. gDrawState paints device-to-device cells as
 * quality-colored cells with link and warning marks or, in routing table mode, as signal-colored
 * crosses for neighbour pairs; it leaves other cells to the base class. Brushes, a hatch bitmap
 * and a bold font are static and shared by all cells, and CDeviceTopoComparer orders devices by
 * location text and then by name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quabemex;
using Briritor;
using Briritor.Data;
using System.Globalization;

namespace Devices.Diagnostic
{
	public class CDiagDiagramUnit : DiagDiagramUnit
	{
		private DiagnosticDiagramControl foControl;

		/// <summary>
		/// Inset in pixels from each cell edge for the cross and the underline; for a 26x26 cell at
		/// (0,0), the main stroke runs from (9,9) to (17,17).
		/// </summary>
		private const int ciHatchStep = 8;

		private static Brush foBrush;
		private static Brush foBrushCache_Black;
		private static Brush foBrushCache_Gray;
		private static Brush foBrushCache_LightGray;
		/// <summary>
		/// 26x26 diagonal-cross pattern, which DrawImage stretches to fill a cell where a device
		/// meets itself.
		/// </summary>
		private static Bitmap foHatchBitmap;
		private static Font foFontExcl;

		static CDiagDiagramUnit()
		{
			HatchBrush hb = new HatchBrush(
				HatchStyle.DiagonalCross, // hatch style
				Color.Black, // foreground color
				Color.White); // background color

			foHatchBitmap = new Bitmap(26, 26);

			Graphics g = Graphics.FromImage(foHatchBitmap);
			g.FillRectangle(hb,  0, 0,
				foHatchBitmap.Width, foHatchBitmap.Height);

			foBrushCache_Gray = Brushes.LightGray;
			foBrushCache_LightGray = Brushes.LightGray;
			foBrushCache_Black = Brushes.Black;
			foBrush = Brushes.GhostWhite;

			// Bold 16-point font for the exclamation mark that flags a negative measured signal.
			foFontExcl = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
		}

		public CDiagDiagramUnit( 
				DiagnosticDiagramControl oControl ) : base(oControl, oControl.poDiagOptions, oControl.poUnitFont)
		{
			// The control is kept because images, level brushes, the routing table mode and the
			// selected view are read from it at draw time.
			foControl = oControl;
		}

		// The devices and positions are DiagDiagramUnit's fields. Diagnostic positions start at -1.
		// Until they are set, every lookup returns null, and the measurement properties report
		// false or 0.

		public string psRowName { get { return foDevice1.psName; } }
		public string psColName { get { return foDevice2.psName; } }

		private Font poFont
		{
			get
			{
				return foControl.poUnitFont;
			}
		}

		private DiagnosticOptions poDiagOptions
		{
			get
			{
				return foControl.poDiagOptions;
			}
		}

		public string psRowLocation
		{
			get
			{
				return "("+foDevice1.psLocationText+")";
			}
		}

		public string psColLocation
		{
			get
			{
				return "(" + foDevice2.psLocationText + ")";
			}
		}

		public static Font poFontExcl
		{
			get
			{
				return foFontExcl;
			}
		}

		public Image poRowSupplyImage
		{
			get
			{
				Device oDev = foDevice1;
				Image oImage = null;

				// Power sources other than AC and DC give a null image.
				switch (oDev.pePowerSource)
				{
					case PowerType.ptAC:
						oImage = foControl.poACSupplyImage;
						break;
					case PowerType.ptDC:
						oImage = foControl.poDCSupplyImage;
						break;
				}

				return oImage;
			}
		}

		public Image poRowDeviceImage
		{
			get
			{
				return IconManagers.oSmall[foDevice1.piIconSmallIndex];
			}
		}

		public Image poColSupplyImage
		{
			get
			{
				Device oDev = foDevice2;
				Image oImage = null;

				switch (oDev.pePowerSource)
				{
					case PowerType.ptAC:
						oImage = foControl.poACSupplyImage;
						break;
					case PowerType.ptDC:
						oImage = foControl.poDCSupplyImage;
						break;
				}

				return oImage;
			}
		}

		public Image poColDeviceImage
		{
			get
			{
				return IconManagers.oSmall[foDevice2.piIconSmallIndex];
			}
		}

		public Device poDevice1
		{
			get
			{
				return foDevice1;
			}

			set
			{
				foDevice1 = value;
			}
		}

		public Device poDevice2
		{
			get
			{
				return foDevice2;
			}

			set
			{
				foDevice2 = value;
			}
		}

		public int piRowPosition
		{
			get
			{
				return fiRowPosition;
			}

			set
			{
				fiRowPosition = value;
			}
		}

		public int piColPosition
		{
			get
			{
				return fiColPosition;
			}

			set
			{
				fiColPosition = value;
			}
		}

		//
		// device measure
		//

		public bool pbMeasured
		{
			get
			{
				// Forward direction: the cell at (row, column).
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem != null)
					return oItem.pbMeasured;
				else
					return false;

			}
		}

		public bool pbMeasuredRev
		{
			get
			{
				// Reverse direction: the same pair read with row and column swapped.
				DiagMatrixItem oItem = goGetItem(fiDiagColPosition, fiDiagRowPosition);

				if (oItem != null)
					return oItem.pbMeasured;
				else
					return false;

			}
		}

		public double pdQuality
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem != null)
					return oItem.pdQuality;
				else
					return 0;
			}
		}

		public double pdQualityRouting
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem != null)
					return oItem.pdQualityRouting;
				else
					return 0;
			}
		}

		public double pdSignalStrenght
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return 0;
				else
					return oItem.pdSignalStrenght;
			}
		}

		public DiagPaths poPaths
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return null;
				else
					return oItem.poPaths;
			}
		}

		public double pdSignalStrenghtMeasured
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return 0;
				else
					return oItem.pdSignalStrenghtMeasured;
			}
		}

		public double pdSignalStrenghtMeasuredRev
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagColPosition, fiDiagRowPosition);

				if (oItem == null)
					return 0;
				else
					return oItem.pdSignalStrenghtMeasured;
			}
		}

		public bool pbMeasuredSignal
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return false;
				else
					return oItem.pbMeasuredSignal;
			}
		}

		public bool pbNeighbours
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return false;
				else
					return oItem.pbNeighbours;
			}
		}

		public bool pbNeighboursOrigin
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return false;
				else
					return oItem.pbNeighboursOrigin;
			}
		}

		public bool pbLinked
		{
			get
			{
				DiagMatrixItem oItem = goGetItem(fiDiagRowPosition, fiDiagColPosition);

				if (oItem == null)
					return false;
				else
					return oItem.pbLinked;
			}
		}

		public int piDiagColPosition
		{
			get
			{
				return fiDiagColPosition;
			}

			set
			{
				fiDiagColPosition = value;
			}
		}

		public int piDiagRowPosition
		{
			get
			{
				return fiDiagRowPosition;
			}

			set
			{
				fiDiagRowPosition = value;
			}
		}

		private void mDrawHatches( Graphics g, Rectangle oRect)
		{
			g.DrawImage(foHatchBitmap, oRect);
		}

		private Brush moGetStateBrush(double dQuality)
		{
			// Exactly -1 gives white and 0 gives level 1; other values reach level 3 at the medium
			// limit and level 4 at the good limit, and anything below the medium limit, including
			// negatives other than -1, gets level 2.
			if (dQuality == -1) return Brushes.White; // not measured
			if (dQuality == 0) return foControl.poBrushLevel1;

			else if (dQuality >= DiagnosticData.poDiagMatrix.pdLimitGood)
				return foControl.poBrushLevel4;

			else if (dQuality >= DiagnosticData.poDiagMatrix.pdLimitMedium)
				return foControl.poBrushLevel3;

			else
				return foControl.poBrushLevel2;
		}

		private Brush moGetStateSignalBrush(int iSignal)
		{
			// Negative values, including the -1 gDrawState uses for an unmeasured direction, give
			// level 1; below the medium limit gives level 2, below the good limit level 3, and the
			// good limit or above level 4.
			if (iSignal < 0) return foControl.poBrushLevel1;

			else if (iSignal < DiagnosticData.poDiagMatrix.piLimitSignalMedium)
				return foControl.poBrushLevel2;

			else if (iSignal < DiagnosticData.poDiagMatrix.piLimitSignalGood)
				return foControl.poBrushLevel3;

			else
				return foControl.poBrushLevel4;
		}

		public static bool gbIsSlave(Device oDev)
		{
			// A device whose info lacks the slave property is treated as not a slave.
			object oProp = oDev.poDeviceInfo.poProperty(CDeviceInfo.csPropIsSlave);

			if (oProp == null)
				return false;

			return (bool) oProp;
		}

		public static bool gbIsSlaveListen(Device oDev)
		{
			// A device qualifies only if it is a slave that also always listens; gDrawState uses
			// this so such DC-powered devices are not greyed out.
			return oDev.pbAlwaysListen && gbIsSlave(oDev);
		}

		// draw an "x"
		public static void gDrawX(Graphics g, Rectangle oUnitRectangle, Pen oPenX)
		{
			// dark Pen
			Pen oPenDarkXX = new Pen(foBrushCache_Black, 3F);
			g.DrawLine(oPenDarkXX, oUnitRectangle.Left + ciHatchStep + 1,
					oUnitRectangle.Top + ciHatchStep + 1,
					oUnitRectangle.Right - ciHatchStep - 1,
					oUnitRectangle.Bottom - ciHatchStep - 1);

			g.DrawLine(oPenDarkXX, oUnitRectangle.Left + ciHatchStep + 1,
					oUnitRectangle.Bottom - ciHatchStep - 1,
					oUnitRectangle.Right - ciHatchStep - 1,
					oUnitRectangle.Top + ciHatchStep);

			oPenDarkXX.Dispose();

			//-------------------------

			// actual pen
			g.DrawLine(oPenX, oUnitRectangle.Left + ciHatchStep + 1,
					oUnitRectangle.Top + ciHatchStep + 1,
					oUnitRectangle.Right - ciHatchStep - 1,
					oUnitRectangle.Bottom - ciHatchStep - 1);

			g.DrawLine(oPenX, oUnitRectangle.Left + ciHatchStep + 1,
					oUnitRectangle.Bottom - ciHatchStep - 1,
					oUnitRectangle.Right - ciHatchStep - 1,
					oUnitRectangle.Top + ciHatchStep + 1);
		}

		// see paths for problems with signal strength
		private bool mbHasProblemInPath()
		{
			DiagPaths oPaths = poPaths;

			if (oPaths == null)
				return false;

			// Each path is a sequence of device indices, and every consecutive hop is checked in
			// both directions; path [0, 3, 5] checks cells (0,3), (3,0), (3,5) and (5,3).
			foreach (int[] aiPath in oPaths.poPaths)
			{
				for (int i = 0; i < aiPath.Length - 1; i++)
				{
					DiagMatrixItem oItem = goGetItem(aiPath[i], aiPath[i + 1]);

					// A hop counts only when a signal was measured and is below zero; the first
					// such hop ends the search.
					if ((oItem != null) && (oItem.pbMeasuredSignal)
						&& (oItem.pdSignalStrenghtMeasured < 0))
						return true;

					oItem = goGetItem(aiPath[i + 1], aiPath[i]);

					if ((oItem != null) && (oItem.pbMeasuredSignal)
						&& (oItem.pdSignalStrenghtMeasured < 0))
						return true;
				}
			}

			return false;
		}

		// draw the internal "face" of the matrix element

		public override void gDrawState(Graphics g, Rectangle oUnitRectangle)
		{
			// A sensor and actuator cell is drawn as DiagDiagramUnit draws it.
			if (!pbDevDev)
			{
				base.gDrawState(g, oUnitRectangle);
				return;
			}

			// A device paired with itself is only hatched, because everything else in this method
			// is in the else branch.
			if (foDevice1 == foDevice2)
				mDrawHatches(g, oUnitRectangle);

			else
			{
				Device oDevCol = poDevice2;

				if (!foControl.pbRoutingTableMode)
				{
				// A DC-powered column device that is not an always-listening slave gets a plain
				// gray cell; the same test later skips the text overlays.
				if ((oDevCol != null) && (oDevCol.pePowerSource == PowerType.ptDC)
					&& (!gbIsSlaveListen(oDevCol)))
					g.FillRectangle(foBrushCache_Gray, oUnitRectangle);

				else
				if (!pbMeasured)
				{
					// An unmeasured pair is light gray, and gets an ellipse colored by routing
					// quality when that quality is positive.
					g.FillRectangle(foBrushCache_LightGray, oUnitRectangle);

					if (pdQualityRouting > 0)
					{
						g.FillEllipse(moGetStateBrush(pdQualityRouting),
							oUnitRectangle.X, 
							oUnitRectangle.Y, 
							oUnitRectangle.Width-1, 
							oUnitRectangle.Height-1);
					}
				}

				// color 2
				else
				{
				g.FillRectangle(moGetStateBrush(pdQuality), oUnitRectangle);
				}

				if (pbLinked)
				{
					Image oIcon = IconManagers.oSmall[IconManagers.oSmall.iSmallLinkIconIndex];
					g.DrawImage(oIcon, oUnitRectangle.X + oUnitRectangle.Width - oIcon.Width, 
						oUnitRectangle.Y);
				}

				// The warning mark needs computed paths plus one of these: a measured pair, the
				// live matrix (no selected view), or a positive routing quality in the selected
				// view; only then are the path hops scanned.
				if (poPaths != null)
				if (pbMeasured || foControl.poSelectedView == null
						|| (foControl.poSelectedView != null && pdQualityRouting > 0))
				if (mbHasProblemInPath())
				{
					// A window-colored strip is painted first as the background of the exclamation
					// mark.
					g.FillRectangle(SystemBrushes.Window, oUnitRectangle.Left + 11,
						oUnitRectangle.Top + 3, 5, oUnitRectangle.Height - 8);

					g.DrawString("!", poFontExcl, foBrushCache_Black,
						oUnitRectangle.Left + 6, oUnitRectangle.Top - 1);
				}

				} // << routing table mode

				else
				if ((pbNeighboursOrigin) || (pbNeighbours))
				{
					// In routing table mode, -1 stands for an unmeasured direction.
					int iSigOff = pbMeasured ? (int)pdSignalStrenghtMeasured : -1;
					int iSigOffRev = pbMeasuredRev ? (int)pdSignalStrenghtMeasuredRev : -1;

					// display always listeners signal
					if (!poDevice1.pbDiagnostic)
					{
						// When the row device is not diagnostic, the reverse value is used even if
						// it is -1.
						iSigOff = iSigOffRev;
					}
					else
					if (iSigOff > iSigOffRev)
					{
						// With a diagnostic row device, a lower reverse value replaces a higher
						// forward one only if the row device is not DC-powered and the column
						// device is diagnostic; forward 40 and reverse 25 then gives 25.
						if (poDevice1.pePowerSource != PowerType.ptDC)
						if (poDevice2.pbDiagnostic)
							iSigOff = iSigOffRev;
					}

					Pen oPen = new Pen(moGetStateSignalBrush(iSigOff), 1.5F);

					// The cross is drawn two pixels left of the cell.
					Rectangle oUnitRectangle4X = new Rectangle(
						oUnitRectangle.X - 2, oUnitRectangle.Y, 
						oUnitRectangle.Width, oUnitRectangle.Height);

					gDrawX(g, oUnitRectangle4X, oPen);

					// A pair that is only a calculated neighbour, not an original one, gets a line
					// under the cross.
					if ((!pbNeighboursOrigin) && (pbNeighbours))
						g.DrawLine(oPen, oUnitRectangle.Left + ciHatchStep - 2, 
							oUnitRectangle.Bottom - ciHatchStep/2 - 1,
							oUnitRectangle.Right - ciHatchStep - 2, 
							oUnitRectangle.Bottom - ciHatchStep/2 - 1);

					oPen.Dispose();

					if (pbNeighboursOrigin)
					{
						// For an original neighbour pair, a measured negative signal in either
						// direction adds an exclamation mark near the top-right corner.
						DiagMatrixItem oItem = goGetItem(fiDiagColPosition, fiDiagRowPosition);

						bool bMsg = false;
						double dSig = 0;

						if (oItem != null)
						{
							bMsg = oItem.pbMeasuredSignal;
							dSig = oItem.pdSignalStrenghtMeasured;
						}

						if ((pbMeasuredSignal && pdSignalStrenghtMeasured < 0)
							|| (bMsg && dSig < 0))
						g.DrawString("!", poFontExcl, foBrushCache_Black,
							oUnitRectangle.Right-14, oUnitRectangle.Top);
					}
				}

				// Gray DC cells stop here, without quality or signal text in either mode.
				if ((oDevCol != null) && (oDevCol.pePowerSource == PowerType.ptDC)
					&& (!gbIsSlaveListen(oDevCol)))
					return;

				if (!foControl.pbRoutingTableMode)
				{
				// draw quality string
				if (poDiagOptions.pbDisplayQuality && pbMeasured)
				{
					// Quality text needs a measured pair, while signal text, when enabled, shows
					// the measured and computed strengths even for unmeasured pairs.
					g.DrawString(String.Format("{0}", pdQuality), poFont, foBrushCache_Black,
						oUnitRectangle.X + 2, oUnitRectangle.Y + 1);
				}

				// draw signal string
				if (poDiagOptions.pbDisplaySignal)
				{
					string sTxt = String.Format("{0} {1}", pdSignalStrenghtMeasured, pdSignalStrenght);

					g.DrawString(sTxt, poFont,
						foBrushCache_Black, oUnitRectangle.X - 2, oUnitRectangle.Y +10 );

				}
				} // << routing table mode
			}
		}

		public DiagMatrixItem goGetItem(int iRow, int iCol)
		{
			// The selected view takes precedence; its goItem returns null for out-of-range
			// indices, which the properties above turn into false, 0 or null.
			if (foControl.poSelectedView == null)
				return DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol);
			else
				return foControl.poSelectedView.goItem(iRow, iCol);
		}

	}

	// topology comparer
	// (by location & name)

	class CDeviceTopoComparer : IComparer
	{
		private CultureInfo foCulture;

		public CDeviceTopoComparer()
		{
			// The culture is captured once, so a comparer keeps the culture that was selected when
			// it was created.
			foCulture = Localizer.goSelectedCulture();
		}

		// IComparer interface

		public int Compare(object x, object y)
		{
			// A case-insensitive comparison of location text decides first, and the name only
			// breaks ties, so devices in the same location are ordered by name.
			int iRet = String.Compare(
				((Device)x).psLocationText,
				((Device)y).psLocationText,
				true, foCulture);

			if (iRet != 0)
				return iRet;

			return String.Compare(
				((Device)x).psName,
				((Device)y).psName,
				true, foCulture);
		}
	}

	class CQualityException : Exception
	{
		public CQualityException()
		{
		}
	}
}
