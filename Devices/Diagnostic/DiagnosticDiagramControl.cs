/*
 * Draws a scrollable matrix of diagnostic cells with labelled rows and columns, a coloured quality
 * legend and a detail box for the cell under the mouse. The cells pair each device with each other
 * device, or each sensor with each actuator. gPassDevices or gPassSensorsActuators rebuild the
 * cell array and counts, then request a repaint. Painting and printing both go through mDraw,
 * which draws the grid first because mDrawEmptyGrid computes the label widths and grid top that
 * cell rectangles, the legend and mouse hit-testing all use later. OnMouseMove turns the pointer
 * position into fiMouseOverRow and fiMouseOverCol, which the next paint uses for the hover outline
 * and the detail box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Devices.Diagnostic
{
    /// <summary>
    /// Every drawing coordinate adds AutoScrollPosition, which is zero or negative, so content
    /// shifts left and up as the user scrolls. mDraw sets AutoScrollMinSize on each paint so the
    /// scroll bars cover the whole drawing.
    /// </summary>
    public class DiagnosticDiagramControl : System.Windows.Forms.ScrollableControl
    {
        public const int ciHorizontalGridSpacing = 40;    // horizontal distance between two neighbour grid lines
        public const int ciVerticalGridSpacing = 40;      // vertical distance between two neighbour grid lines
        private const int ciLeftAlign = 50; // left/right black frame width
        private const int ciTopAlign = 30;  // top/bottom black frame height
        private const int ciDescriptionSpacing = 1;   // space between lines of row/col description
        private const int ciTextSpacing = 3;    // space between text and grid line
        private const int ciLeftExplanationAlign = 40;  // left margin of explanation
        private const int ciTopExplanationAlign = 40;   // top margin of explanation
        private const int ciExplRectHeight = 15;    // height of quality-coloured rectangle in explanation panel
        private const int ciExplRectWidth = 20;     // width of quality-coloured rectangle in explanation panel
        private const int ciExplRectDistance = 20;  // distance between rectangles
        private const int ciExplRectIndent = 5;     // left location of rectangle
        private const int ciExplRectTextSpace = 10; // distance between right rectangle border and text
        private const int ciSuplyIconWidth = 20;    // width of supply icon
        private const int ciGridPenWidth = 1;           // width of normal line in grid
        private const int ciBoldGridPenWidth = 2;       // width of bold line in grid
        private const int ciUnitDetailSpacing = 50; // distance between grid and detail field
        private const int ciUnitDetailWidth = 350;  // width of detail field
        private const int ciUnitDetailHeight = 120; // height of detail field
        private const int ciUnitDetailTextSpacing = 15; // distance between lines of text

        // private data
        //
        private CDiagDiagramUnit[][] faoDiagDiagramUnits;    // [row][column] grid elements array for displaying devices or sensors & actuators
        /// <summary>
        /// Recomputed in every mDrawEmptyGrid call and already includes the vertical scroll offset,
        /// so OnMouseMove compares raw client Y against it.
        /// </summary>
        private int fiTopGridSpacing = 0;       // top screen position of diagnostic diagram grid
        private int fiDevicesCount = 0;         // Number of devices to be displayed
        private int fiSensorsCount = 0;     // Number of sensors to be displayed
        private int fiActuatorsCount = 0;   // Number of actuators to be displayed
        private int fiRowsCount = 0;        // Number of displayed rows
        private int fiColumnsCount = 0;     // Number of displayed columns

        /// <summary>
        /// Kept across paints; miCompareLength only ever raises it. It sets the width of the label
        /// column, so every grid x coordinate depends on it.
        /// </summary>
        private int fiMaxRowDescLength = 0; // maximal length of row description
        private int fiMaxColDescLength = 0; // maximal length of column description
        /// <summary>
        /// Raised by mDrawExplanationRow to 75 plus the widest legend text measured so far.
        /// </summary>
        private float fdExplanationLength = 0; // length of explanation panel
        /// <summary>
        /// Set together with fiDrawingWidth at the end of mDraw and used to size AutoScrollMinSize.
        /// </summary>
        private int fiDrawingHeight = 0;    // requested diagram height
        private int fiDrawingWidth = 0;      // requested diagram width

        private Font foDeviceNameFont;      // font for device name
        private Font foDeviceDescriptionFont;   // font for device description
        private Font foLegendFont;      // font for levels in explanation part

        private String fsLevelExplanation = "Explanation";      // text before quality description
        private String fsLevelText1 = "No Connection";      // explanation text for level 1
        private String fsLevelText2 = "Bad Connection";      // explanation text for level 2
        private String fsLevelText3 = "Favourable Connection";      // explanation text for level 3
        private String fsLevelText4 = "Good Connection";      // explanation text for level 4

        private String fsUnitDetail = "Detail information"; // detail field header text
        private String fsNoUnitSelected = "No unit selected..."; // no selected unit
        private String fsNotMeasured = "Not measured...";
        private String fsSrcDevice = "Source device: ";
        private String fsDstDevice = "Destination device: ";
        private String fsConnected = "Connected: ";
        private String fsConnectedYes = "yes";
        private String fsConnectedNo = "no";
        private String fsState = "State: ";

        private Brush foDeviceDescriptionBrush; // brush for device name and description
        private Pen foGridPen; // pen for drawing grid
        private Pen foGridBoldPen; // pen for drawing bol grid lines
        /// <summary>
        /// Composite format string; {0} receives fsProjectName in mDrawReportHeader.
        /// </summary>
        private String fsReportHeader = "Dignostic measure report for project {0}";

        private DeviceList foDevices = null;    // devices in currently opened project
        private DevicePartList foSensors = null;    // sensors in currently opened project
        private DevicePartList foActuators = null;  // actuators in currently opened project

        private DiagnosticOptions foDiagOptions = null;
        
        private String fsProjectName;
       
        private SolidBrush foBrushLevel1; // brush for error color
        private SolidBrush foBrushLevel2; // brush for critical color
        private SolidBrush foBrushLevel3; // brush for average color
        private SolidBrush foBrushLevel4; // brush for good color
        private Brush foBrushUnitDetailBg; // brush for unit detail background

        private Pen foHoverUnitPen = new Pen(Color.FromArgb(0x80, 0x00, 0x00)); // color for point under mouse

        /// <summary>
        /// True when rows and columns are both the device list (square grid); false for sensors
        /// against actuators. It selects which counts the drawing loops and hit-testing use.
        /// </summary>
        private bool fbDevDev;
        /// <summary>
        /// True puts the rotated column labels above the grid, false puts them below it; it is the
        /// inverse of the option pbLegendDown.
        /// </summary>
        private bool fbColDescAbove = true;

        /// <summary>
        /// Zero or more is a cell index. Column -1 means the pointer is over the row labels, so the
        /// whole row is outlined. -2 in both means the pointer is outside the grid. Both are reset
        /// to 0 whenever new data is passed in.
        /// </summary>
        private int fiMouseOverRow, fiMouseOverCol;

        private LinkControler foLinkControler = null;
        private System.Drawing.Image foACSupplyImage;
        private System.Drawing.Image foDCSupplyImage;

        /// <summary>
        /// Holds the shared stock black brush, used for all label and detail text.
        /// </summary>
        private Brush foBrushCache_Black;

        private CDeviceHandler foHandler = null;     // handler whose devices the view shows
        private CDiagnosticView foSelectedView = null;  // saved view shown instead of the live matrix
        private bool fbRoutingTableMode = false;    // neighbours instead of link quality

        /// <summary>
        /// A diagram of the devices of one handler, for the live matrix or a saved view.
        /// </summary>
        public DiagnosticDiagramControl(DiagnosticOptions oDiagOptions, LinkControler oLinkControler, CDeviceHandler oHandler)
            : this(oDiagOptions, oLinkControler)
        {
            // gInitView reads foHandler when no saved view is selected; the two-argument
            // constructor leaves it null.
            foHandler = oHandler;
        }

        public DiagnosticDiagramControl(DiagnosticOptions oDiagOptions, LinkControler oLinkControler)
        {
            // UserPaint, AllPaintingInWmPaint and DoubleBuffer together make OnPaint draw
            // everything into an off-screen buffer, so the background is not erased separately and
            // the grid does not flicker. ResizeRedraw repaints on every resize.
            SetStyle( ControlStyles.UserMouse, true ); 
            SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            SetStyle( ControlStyles.DoubleBuffer, true );
            SetStyle( ControlStyles.UserPaint, true );
            SetStyle( ControlStyles.ResizeRedraw, true );

            AutoScroll = true;

            InitializeComponent();

            foGridPen = new Pen(Color.Black, ciGridPenWidth);
            foGridBoldPen = new Pen(Color.Black, ciBoldGridPenWidth);

            foBrushCache_Black = Brushes.Black;

            foDeviceNameFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
            foDeviceDescriptionFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 7f);
            foDeviceDescriptionBrush = foBrushCache_Black;

            foLegendFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);

            foDiagOptions = oDiagOptions;
            foLinkControler = oLinkControler;

            // Copied once here; gChangeOptions copies it again after the options change.
            fbColDescAbove =!foDiagOptions.pbLegendDown;

            // Color.FromArgb(int) reads alpha from the top byte, so each option colour must carry
            // a non-zero alpha byte to be visible.
            foBrushLevel1 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor1));
            foBrushLevel2 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor2));
            foBrushLevel3 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor3));
            foBrushLevel4 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor4));

            foBrushUnitDetailBg = Brushes.LightGray;
          
            // The same two icons are exposed through poACSupplyImage and poDCSupplyImage for the
            // units to use.
            foACSupplyImage = IconManagers.oSmall[IconManagers.oSmall.iSmallPowerIconIndex];
            foDCSupplyImage	= IconManagers.oSmall[IconManagers.oSmall.iSmallBatteryIconIndex];

        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

        public Image poACSupplyImage
        {
            get { return this.foACSupplyImage; }
        }

        public Image poDCSupplyImage
        {
            get { return this.foDCSupplyImage; }
        }

        public LinkControler poLinkControler
        {
            get { return this.foLinkControler; }
        }

        /// <summary>
        /// Returns the live array itself, so callers see and modify the grid's own cells.
        /// </summary>
        public CDiagDiagramUnit[][] paoDiagDiagramUnits
        {
            get { return this.faoDiagDiagramUnits; }
        }

        /// <summary>
        /// The setter only stores the view; gInitView must run afterwards to rebuild the grid from
        /// it.
        /// </summary>
        public CDiagnosticView poSelectedView
        {
            get { return foSelectedView; }
            set { foSelectedView = value; }
        }

        /// <summary>
        /// The setter only stores the flag and does not request a repaint.
        /// </summary>
        public bool pbRoutingTableMode
        {
            get { return fbRoutingTableMode; }
            set { fbRoutingTableMode = value; }
        }

        public DiagnosticOptions poDiagOptions
        {
            get { return foDiagOptions; }
        }

        public Font poUnitFont
        {
            get { return foDeviceNameFont; }
        }

        public DeviceList poDevices
        {
            get { return foDevices; }
        }

        /// <summary>
        /// The grid is square, so its columns are its devices.
        /// </summary>
        public DeviceList poColumnDevices
        {
            get { return foDevices; }
        }

        /// <summary>
        /// Shows the devices of the selected view, or without one the handler's diagnosed devices,
        /// ordered by location and name.
        /// </summary>
        public void gInitView()
        {
            // A view keeps its stored device order. The live case filters the handler's devices to
            // those present in DiagnosticData.poDiagDevices and then sorts them.
            DeviceList oDevices = new DeviceList(false);
            if (foSelectedView != null)
                oDevices.AddRange(foSelectedView.poDevices);
            else
            {
                // foHandler must be set here, so a control built without a handler needs a
                // selected view before this call.
                foreach (Device oDev in CApplication.poApp.goDevices(foHandler.psSystem))
                    if (DiagnosticData.poDiagDevices.giIndexOf(oDev) >= 0)
                        oDevices.Add(oDev);
                oDevices.Sort(new CDeviceTopoComparer());
            }
            gPassDevices(oDevices);
        }

        public void gClear()
        {
            // An empty list, not null, goes through gPassDevices. The counts become 0 and the
            // mouse indices 0, and mDraw then returns before drawing anything.
            gPassDevices(new DeviceList(false));
        }

        public Brush poBrushLevel1
        {
            get { return this.foBrushLevel1; }
        }

        public Brush poBrushLevel2
        {
            get { return this.foBrushLevel2; }
        }

        public Brush poBrushLevel3
        {
            get { return this.foBrushLevel3; }
        }

        public Brush poBrushLevel4
        {
            get { return this.foBrushLevel4; }
        }

        public int piMouseOverRow
        {
            get { return this.fiMouseOverRow; }
        }

        public int piMouseOverCol
        {
            get { return this.fiMouseOverCol; }
        }

        public int piColumnsCount
        {
            get { return this.fiColumnsCount; }
        }

        public int piRowsCount
        {
            get { return this.fiRowsCount; }
        }

        /// <summary>
        /// Builds a jagged array whose rows all have iColumns slots, each starting null.
        /// mInitDiagnosticUnits relies on every row having the length of row 0.
        /// </summary>
        private void mInitGraphMatrix(int iRows, int iColumns) {
            faoDiagDiagramUnits = new CDiagDiagramUnit[iRows][];
            for (int i = 0; i < faoDiagDiagramUnits.Length; i++) 
                faoDiagDiagramUnits[i] = new CDiagDiagramUnit[iColumns];

        }

        /// <summary>
        /// Print sends one page to the default printer with no dialog. mPrintPage never sets
        /// HasMorePages, so printing stops after the first page.
        /// </summary>
        public void gPrint(String sProjectName) {

            fsProjectName = sProjectName;
            PrintDocument oPrintDocument = new PrintDocument();
            oPrintDocument.PrintPage +=new PrintPageEventHandler(mPrintPage);
            oPrintDocument.Print();
        }

        protected void mPrintPage(Object sender, PrintPageEventArgs ev) {
            // The drawing code adds AutoScrollPosition to every coordinate, so it is set to the
            // origin for the page and restored afterwards. The getter returns negative offsets
            // while the setter expects positive ones, hence the negation when restoring.
            Point oScroll = AutoScrollPosition;
            AutoScrollPosition = Point.Empty;
            // bPrinting true suppresses the hover outlines on the printed page.
            mDraw(ev.Graphics, true);
            AutoScrollPosition = new Point(-oScroll.X, -oScroll.Y);
        }
	

		#endregion

        /// <summary>
        /// Returns the larger of iCurrentLength and the measured width truncated to int. For
        /// example, a current value of 80 and a measured 92.7 gives 92.
        /// </summary>
        private int miCompareLength(Graphics g, String s, Font oFont, int iCurrentLength) {
            int iNewLenght = (int)g.MeasureString(s, oFont).Width; 
            if (iNewLenght > iCurrentLength) return iNewLenght;
            else return iCurrentLength;           
        }

        /// <summary>
        /// Measures the widest row and column labels, positions the grid, then draws the row labels
        /// right-aligned to the left of the grid and the column labels rotated a quarter turn. It
        /// also draws all grid lines, with the outer ones bold.
        /// </summary>
        private void mDrawEmptyGrid(Graphics g) {

            float dX = 0, dY = 0;

            // devices' description
            int xRowBeg = 0;
            int yRowBeg = 0;
            int xRowEnd = 0;
            int yRowEnd = 0;

            int xColBeg = 0;
            int yColBeg = 0;
            int xColEnd = 0;
            int yColEnd = 0;


            #region Row Description Length Count
            // Row labels come from column 0 of each row and column labels from row 0. mDraw
            // returns early on zero rows or columns, so row 0 always exists here. Null cells are
            // skipped.
            for (int iRow = 0; iRow < faoDiagDiagramUnits.Length; iRow++) {
                DiagDiagramUnit oCurrentRowUnit = faoDiagDiagramUnits[iRow][0];
                if (oCurrentRowUnit == null) continue;

                fiMaxRowDescLength = miCompareLength(g, oCurrentRowUnit.psRowName, foDeviceNameFont, fiMaxRowDescLength);
                fiMaxRowDescLength = miCompareLength(g, oCurrentRowUnit.psRowDescription, foDeviceDescriptionFont, fiMaxRowDescLength);
                fiMaxRowDescLength = miCompareLength(g, oCurrentRowUnit.psRowLocation, foDeviceDescriptionFont, fiMaxRowDescLength);

            }
            #endregion

            #region Column Description Length Count
            for (int iColumn = 0; iColumn < faoDiagDiagramUnits[0].Length; iColumn++) {
                DiagDiagramUnit oCurrentColUnit = faoDiagDiagramUnits[0][iColumn];
                if (oCurrentColUnit == null) continue;

                fiMaxColDescLength = miCompareLength(g, oCurrentColUnit.psColName, foDeviceNameFont, fiMaxColDescLength);
                fiMaxColDescLength = miCompareLength(g, oCurrentColUnit.psColDescription, foDeviceDescriptionFont, fiMaxColDescLength);
                fiMaxColDescLength = miCompareLength(g, oCurrentColUnit.psColLocation, foDeviceDescriptionFont, fiMaxColDescLength);
            }
            #endregion

            int iRows = fbDevDev ? fiDevicesCount : fiSensorsCount;
            int iCols = fbDevDev ? fiDevicesCount : fiActuatorsCount;

            // With labels above, the grid is pushed down by the tallest rotated label. For
            // example, with a 60-pixel label and no scroll, the top is 30 + 60 + 3 + 0 + 18 = 111.
            // With labels below, the grid starts at 30 plus the scroll offset.
            if (fbColDescAbove) fiTopGridSpacing = ciTopAlign + fiMaxColDescLength + ciTextSpacing + AutoScrollPosition.Y + 18 ;
            else fiTopGridSpacing = ciTopAlign + AutoScrollPosition.Y;

            #region Row Description Drawing
            for (int iRow = 0; iRow < iRows; iRow++) {
                DiagDiagramUnit oCurrentRowUnit = faoDiagDiagramUnits[iRow][0];
                if (oCurrentRowUnit == null) continue;

                float iDeviceNameWidth = g.MeasureString(oCurrentRowUnit.psRowName, foDeviceNameFont).Width;         
                float iDeviceDescWidth = g.MeasureString(oCurrentRowUnit.psRowDescription, foDeviceDescriptionFont).Width;
                float iDeviceLocWidth = g.MeasureString(oCurrentRowUnit.psRowLocation, foDeviceDescriptionFont).Width;

                if (iRow == 0) {
                    // The top bold line starts 20 pixels left of the label area, leaving room for
                    // the 16-pixel icons. It runs to the right edge of the last column: 50 +
                    // maxRow + cols × 40 + 3.
                    xRowBeg = ciLeftAlign + AutoScrollPosition.X - ciSuplyIconWidth;
                    yRowBeg = fiTopGridSpacing; 
                    xRowEnd = ciLeftAlign + fiMaxRowDescLength + iCols * ciHorizontalGridSpacing + ciTextSpacing + AutoScrollPosition.X;
                    yRowEnd = yRowBeg;

                    g.DrawLine(foGridBoldPen, xRowBeg , yRowBeg, xRowEnd, yRowEnd);
                }


                // Right-aligns each text line so it ends at 50 + maxRow − 3. For example, with
                // maxRow 100 and a 60-pixel name, the text starts at 87 and ends at 147, 6 pixels
                // before the grid's left line at 153.
                dX = ciLeftAlign + (fiMaxRowDescLength - iDeviceNameWidth) - ciTextSpacing + AutoScrollPosition.X;
                dY = fiTopGridSpacing + iRow * ciVerticalGridSpacing;
                g.DrawString(oCurrentRowUnit.psRowName, foDeviceNameFont, foDeviceDescriptionBrush, dX, dY);

                // Device and supply icons sit in the 20-pixel strip left of the labels, stacked 18
                // pixels apart within the row.
                if (oCurrentRowUnit.poRowDeviceImage != null)
                    g.DrawImage(oCurrentRowUnit.poRowDeviceImage,(float)xRowBeg,dY+2, 16,16);
                if (oCurrentRowUnit.poRowSupplyImage != null)
                    g.DrawImage(oCurrentRowUnit.poRowSupplyImage,(float)xRowBeg,dY+20, 16, 16);

                dX = ciLeftAlign + (fiMaxRowDescLength - iDeviceDescWidth) - ciTextSpacing + AutoScrollPosition.X;
                // The description sits one name-font height plus 1 pixel under the name. The
                // location sits the same step further down.
                dY = fiTopGridSpacing + iRow * ciVerticalGridSpacing + foDeviceNameFont.Height + ciDescriptionSpacing;
                g.DrawString(oCurrentRowUnit.psRowDescription, foDeviceDescriptionFont, foDeviceDescriptionBrush, dX, dY);

                dX = ciLeftAlign +  (fiMaxRowDescLength - iDeviceLocWidth) - ciTextSpacing + AutoScrollPosition.X;
                dY = fiTopGridSpacing + iRow * ciVerticalGridSpacing +  foDeviceNameFont.Height + ciDescriptionSpacing + foDeviceDescriptionFont.Height + ciDescriptionSpacing;
                g.DrawString(oCurrentRowUnit.psRowLocation, foDeviceDescriptionFont, foDeviceDescriptionBrush, dX, dY);


                // Each row draws its own bottom line after moving down 40 pixels; the last one is
                // bold to close the frame.
                yRowBeg += ciVerticalGridSpacing;
                yRowEnd += ciVerticalGridSpacing;

                if (iRow + 1 == iRows)
                    g.DrawLine(foGridBoldPen, xRowBeg, yRowBeg, xRowEnd, yRowEnd);
                else 
                    g.DrawLine(foGridPen, xRowBeg, yRowBeg, xRowEnd, yRowEnd);
                }
            #endregion

            int dLabelOffSet = 0;           
            // This is the screen Y at which column icons are drawn. With labels above, it lies
            // just above the tallest label. With labels below, it is recomputed in the block below
            // to lie beneath the labels, and dLabelOffSet moves the labels under the rows.
            int dOffConstant = fiTopGridSpacing - fiMaxColDescLength - 2 - ciTextSpacing;

            if (!fbColDescAbove) {
                dLabelOffSet = iRows * ciVerticalGridSpacing; 
                dOffConstant = ciTopAlign + iRows * ciVerticalGridSpacing + ciTextSpacing + fiMaxColDescLength + AutoScrollPosition.Y + 18;
            }
            
            #region Column Description Drawing
            for (int iCol = 0; iCol < iCols; iCol++) {
                DiagDiagramUnit oCurrentColUnit = faoDiagDiagramUnits[0][iCol];
                if (oCurrentColUnit == null) continue;

                float iDeviceNameWidth = g.MeasureString(oCurrentColUnit.psColName, foDeviceNameFont).Width;         
                float iDeviceDescWidth = g.MeasureString(oCurrentColUnit.psColDescription, foDeviceDescriptionFont).Width;
                float iDeviceLocWidth = g.MeasureString(oCurrentColUnit.psColLocation, foDeviceDescriptionFont).Width;

                // The first column draws the bold left line over the full height, covering the
                // grid and the label band on either side.
                if (iCol == 0) {
                    xColBeg = ciLeftAlign + fiMaxRowDescLength + ciTextSpacing + AutoScrollPosition.X;
                    yColBeg = ciTopAlign + AutoScrollPosition.Y;      
                    xColEnd = xColBeg;
                    yColEnd = ciTopAlign+ iRows* ciVerticalGridSpacing + ciTextSpacing + fiMaxColDescLength + AutoScrollPosition.Y + 18 ;

                    g.DrawLine(foGridBoldPen, xColBeg, yColBeg, xColEnd, yColEnd);
                }
               

                // After a −90° rotation, drawing at (dX, dY) lands on screen at (dY, −dX) and text
                // reads upward. dX therefore holds the negated screen Y where the text starts, and
                // dY holds the screen X. Labels above start 3 pixels over the grid top and rise.
                // Labels below are placed so that they end 3 pixels under the grid bottom.
                g.RotateTransform(-90);
                if (fbColDescAbove) dX = - (fiTopGridSpacing - ciTextSpacing);
                else dX = - (ciTopAlign + dLabelOffSet + iDeviceNameWidth + ciTextSpacing + AutoScrollPosition.Y);
                // The screen X of the column's name line: 50 + col × 40 + maxRow + 3 + the bold
                // pen width of 2 + scroll. For example, col 2 with maxRow 100 gives 235. The
                // rotated description and location lines stack further to the right.
                dY = ciLeftAlign + iCol * ciHorizontalGridSpacing + fiMaxRowDescLength + ciTextSpacing + foGridBoldPen.Width  + AutoScrollPosition.X;
                g.DrawString(oCurrentColUnit.psColName, foDeviceNameFont, foDeviceDescriptionBrush, dX, dY);
                if (oCurrentColUnit.poColDeviceImage != null)
                    g.DrawImage(oCurrentColUnit.poColDeviceImage, -dOffConstant, (float)dY);
    
                if (oCurrentColUnit.poColSupplyImage != null)
    				g.DrawImage(oCurrentColUnit.poColSupplyImage, -dOffConstant, (float)dY+18);
    
                if (fbColDescAbove) dX = - (fiTopGridSpacing - ciTextSpacing);
                else dX = - (ciTopAlign + dLabelOffSet + iDeviceDescWidth + ciTextSpacing + AutoScrollPosition.Y);
                dY = ciLeftAlign + iCol * ciHorizontalGridSpacing + fiMaxRowDescLength + ciTextSpacing + foDeviceNameFont.Height +ciDescriptionSpacing + AutoScrollPosition.X;
                g.DrawString(oCurrentColUnit.psColDescription, foDeviceDescriptionFont, foDeviceDescriptionBrush, dX, dY);

                if (fbColDescAbove) dX = - (fiTopGridSpacing - ciTextSpacing);
                else dX = - (ciTopAlign + dLabelOffSet + iDeviceLocWidth + ciTextSpacing + AutoScrollPosition.Y );
                dY = ciLeftAlign + iCol * ciHorizontalGridSpacing + fiMaxRowDescLength + ciTextSpacing + foDeviceNameFont.Height + ciDescriptionSpacing + foDeviceDescriptionFont.Height + ciDescriptionSpacing + AutoScrollPosition.X;
                g.DrawString(oCurrentColUnit.psColLocation, foDeviceDescriptionFont, foDeviceDescriptionBrush, dX, dY);
                // Restores the identity transform so the following grid line is drawn unrotated.
                // This also clears any transform the caller had set on g.
                g.ResetTransform();

                xColBeg += ciHorizontalGridSpacing;
                xColEnd += ciHorizontalGridSpacing;
              
                if (iCol + 1 == iCols)
                    g.DrawLine(foGridBoldPen, xColBeg, yColBeg, xColEnd, yColEnd);
                else
                    g.DrawLine(foGridPen, xColBeg, yColBeg, xColEnd, yColEnd);
            }            
            #endregion        
        }

        /// <summary>
        /// Asks each cell to draw its state into its own rectangle. Every cell must be non-null,
        /// which gPassDevices and gPassSensorsActuators guarantee by filling the whole array.
        /// </summary>
        private void mDrawUnitsState(Graphics g, bool bPrinting) {

            int iRows = fiDevicesCount;
            int iCols = fiDevicesCount;

            if (!fbDevDev) {
                iRows = fiSensorsCount;
                iCols = fiActuatorsCount;
            }

            for (int iRow = 0; iRow < iRows; iRow++) {
                for (int iCol = 0; iCol < iCols; iCol++) {
                    Rectangle oCurrentRect = goGetUnitRectangle(iRow, iCol);

                    faoDiagDiagramUnits[iRow][iCol].gDrawState(g, oCurrentRect);
                    
                    if (iRow == fiMouseOverRow && iCol == fiMouseOverCol && !bPrinting) 
                        g.DrawRectangle(foHoverUnitPen, oCurrentRect);
                }
            }

            // Column −1 means the pointer is over a row label, so the whole row is outlined from x
            // = 30, across the labels and all columns. For example, with maxRow 100 and 5 columns
            // the width is 100 + 3 + 200 + 20 = 323.
            if (fiMouseOverCol == -1 && !bPrinting) {
                int iStartX = ciTopAlign + AutoScrollPosition.X;
                int iStartY = fiTopGridSpacing + fiMouseOverRow * ciVerticalGridSpacing - 1 + ciBoldGridPenWidth;
                int iWidthCol = fiMaxRowDescLength + ciTextSpacing + fiColumnsCount * ciHorizontalGridSpacing + ciSuplyIconWidth ;
                int iHeightRow = ciVerticalGridSpacing;

                g.DrawRectangle(foHoverUnitPen, iStartX, iStartY, iWidthCol, iHeightRow);
            }
        }

        /// <summary>
        /// Levels outside 1 to 4 fall back to the level-1 brush. The swatch is a 20×15 box at dX +
        /// 5, and the text starts at dX + 35.
        /// </summary>
        private void mDrawExplanationRow(String sText, int iLevel, float dX, float dY, Graphics g, int iWidth ,int iHeight) {
            SolidBrush oUsedBrush;
            switch (iLevel) {
                case 1: 
                    oUsedBrush = foBrushLevel1; break;
                case 2:
                    oUsedBrush = foBrushLevel2; break;
                case 3:
                    oUsedBrush = foBrushLevel3; break;
                case 4:
                    oUsedBrush = foBrushLevel4; break;
                default:
                    oUsedBrush = foBrushLevel1; break;
            }

            g.FillRectangle(oUsedBrush, dX + ciExplRectIndent, dY, ciExplRectWidth, ciExplRectHeight);
            
            // A zero width or height draws the text unbounded from a point. Otherwise the text is
            // laid out inside the given rectangle.
            if (iHeight == 0 || iWidth == 0)
                g.DrawString(sText, foLegendFont, foDeviceDescriptionBrush,  dX + ciExplRectIndent + ciExplRectWidth + ciExplRectTextSpace, dY);
            else
                g.DrawString(sText, foLegendFont, foDeviceDescriptionBrush, new Rectangle((int)dX + ciExplRectIndent + ciExplRectWidth + ciExplRectTextSpace, (int)dY, iWidth, iHeight));

            float iTextWidth = g.MeasureString(sText,foLegendFont).Width;
            float dNewLength = 75 + iTextWidth;

            if (dNewLength > fdExplanationLength) fdExplanationLength = dNewLength;

        }
          

        /// <summary>
        /// The box sits 40 pixels right of the grid at a fixed y of 200, measures 350×120, and its
        /// fill is inset by 1 pixel inside the black frame. The header appears first, then two line
        /// steps later either the no-selection text or the source, destination, connection and
        /// state lines.
        /// </summary>
        private void mDrawUnitDetail(Graphics g) {

            if (fiRowsCount == 0 || fiColumnsCount == 0) return;

            float dX = ciLeftAlign + fiMaxRowDescLength + ciGridPenWidth + fiColumnsCount * ciHorizontalGridSpacing + ciLeftExplanationAlign + AutoScrollPosition.X;
            float dY = 200 + AutoScrollPosition.Y;

            g.FillRectangle(foBrushUnitDetailBg, dX, dY + 1, ciUnitDetailWidth - 1, ciUnitDetailHeight - 1);
            g.DrawRectangle(Pens.Black, dX, dY, ciUnitDetailWidth, ciUnitDetailHeight);
            
            dX += ciExplRectIndent;
            dY += ciUnitDetailTextSpacing;
            g.DrawString(fsUnitDetail, foDeviceNameFont, foBrushCache_Black, dX, dY);

            dY = dY + ciUnitDetailTextSpacing + ciUnitDetailTextSpacing;

            // A negative index means the pointer is over the row labels (−1) or outside the grid
            // (−2), so no single cell is described.
            if (fiMouseOverCol < 0 || fiMouseOverRow < 0) 
                g.DrawString(fsNoUnitSelected, foLegendFont, foBrushCache_Black, new Rectangle((int)dX, (int)dY, 345, foLegendFont.Height));
            else {
                
                DiagDiagramUnit oCurrentUnit = faoDiagDiagramUnits[fiMouseOverRow][fiMouseOverCol];

                g.DrawString(fsSrcDevice + " " + oCurrentUnit.psRowName , foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height ));
                dY = dY + ciUnitDetailTextSpacing  ;
                g.DrawString(fsDstDevice + " " + oCurrentUnit.psColName, foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height));
                dY = dY + ciUnitDetailTextSpacing;

                if (oCurrentUnit.pbLinked) {
                    g.DrawString(fsConnected + " " + fsConnectedYes, foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height));
                    // The link icon is placed just to the right of the measured "connected" text.
                    System.Drawing.Image oImage = IconManagers.oSmall[IconManagers.oSmall.iSmallLinkIconIndex];

                    g.DrawImage(oImage ,dX + g.MeasureString(fsConnected + fsConnectedYes, foLegendFont).Width + 5 , dY);
                }
                else
                    g.DrawString(fsConnected + " " + fsConnectedNo, foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height));

                dY = dY + ciUnitDetailTextSpacing;
                // A state line appears only for two different diagnosed devices where the column
                // device is not AC-powered. For example, a diagonal cell, whose row and column
                // device are the same, has equal indices and shows no state.
                bool bDecideIfMeasured = oCurrentUnit.piDiagColPosition != oCurrentUnit.piDiagRowPosition;
                if (oCurrentUnit.poDevice2 != null && oCurrentUnit.poDevice2.pePowerSource == PowerType.ptAC) bDecideIfMeasured = false;

                if (bDecideIfMeasured)
                    if (!oCurrentUnit.pbMeasured)
                        g.DrawString(fsState + " " + fsNotMeasured, foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height));
                    else {                        
                        g.DrawString(fsState, foLegendFont, foBrushCache_Black, new Rectangle ((int) dX, (int) dY, 345, foLegendFont.Height));

                        // The quality value is shown with its level colour and text, for example
                        // "Good Connection (93)". It is bounded to the box width left after the
                        // indent and swatch.
                        int iLevel = miGetQualityLevel(oCurrentUnit.pdQuality);
                        int dIndent = (int) g.MeasureString(fsState, foLegendFont).Width;

                        mDrawExplanationRow(String.Format("{0} ({1})", msGetQualityText(iLevel), oCurrentUnit.pdQuality), iLevel, dX + dIndent, dY , g, ciUnitDetailWidth - dIndent - ciExplRectWidth - ciExplRectDistance, foLegendFont.Height);
                    }
            }
        }

        /// <summary>
        /// Reads the colours and label position again from the same options object, so callers
        /// change that object first and then call this to repaint.
        /// </summary>
        public void gChangeOptions() {
            foBrushLevel1 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor1));
            foBrushLevel2 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor2));
            foBrushLevel3 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor3));
            foBrushLevel4 = new SolidBrush(Color.FromArgb(foDiagOptions.piColor4));

            fbColDescAbove =!foDiagOptions.pbLegendDown;

            Invalidate();

        }

		/// <summary>
		/// Exactly 0 is level 1; values at or above pdLimitGood are 4; values at or above
		/// pdLimitMedium are 3; anything else, including negatives, is 2. If pdLimitGood were 80
		/// and pdLimitMedium 50, then 80 gives 4, 65 gives 3, 10 gives 2 and 0 gives 1.
		/// </summary>
		private int miGetQualityLevel(double dQuality) {
			if (dQuality == 0)
				return 1;
			else if (dQuality >= DiagnosticData.poDiagMatrix.pdLimitGood)
				return 4;
			else if (dQuality >= DiagnosticData.poDiagMatrix.pdLimitMedium)
				return 3;
			else
				return 2;
		}

        /// <summary>
        /// Levels outside 1 to 4 fall back to the level-1 text, matching the brush fallback in
        /// mDrawExplanationRow.
        /// </summary>
        private String msGetQualityText(int iQualityLevel) {
            String sQualityText = "";

            switch (iQualityLevel) {
                case 1:
                    sQualityText = fsLevelText1; break;
                case 2:
                    sQualityText = fsLevelText2; break;
                case 3:
                    sQualityText = fsLevelText3; break;
                case 4:
                    sQualityText = fsLevelText4; break;
                default:
                    sQualityText = fsLevelText1; break;
            }
            return sQualityText;
        }

        /// <summary>
        /// The legend shares the detail box's x position, right of the grid. It starts at y 70 and
        /// its rows are 20 pixels apart. With pbDisplayNrInLegend, the thresholds are appended, for
        /// example "Bad Connection ( &lt; 50)".
        /// </summary>
        private void mDrawExplanation(Graphics g) {

            if (fiRowsCount == 0 || fiColumnsCount == 0) return;

            String sText;

            int iCurrCols = fiDevicesCount;
            if (!fbDevDev) iCurrCols = fiActuatorsCount;

            float dX = ciLeftAlign + fiMaxRowDescLength + ciGridPenWidth + iCurrCols * ciHorizontalGridSpacing + ciLeftExplanationAlign + AutoScrollPosition.X;
            float dY = 70 + AutoScrollPosition.Y;

            g.DrawString(fsLevelExplanation, foDeviceNameFont, foBrushCache_Black, dX, dY);

            dY += 20;

            mDrawExplanationRow(fsLevelText1, 1 , dX, dY, g,0, 0);
            dY += 20;

            sText = fsLevelText2;
            if (foDiagOptions.pbDisplayNrInLegend) sText = String.Format("{0} ( < {1})", fsLevelText2, DiagnosticData.poDiagMatrix.pdLimitMedium);            
            mDrawExplanationRow(sText , 2 , dX, dY, g,0, 0);
            dY += 20;

            sText = fsLevelText3;
            if (foDiagOptions.pbDisplayNrInLegend) sText = String.Format("{0} ({1} - {2})", fsLevelText3, DiagnosticData.poDiagMatrix.pdLimitMedium, DiagnosticData.poDiagMatrix.pdLimitGood);
            mDrawExplanationRow(sText , 3 , dX, dY, g,0, 0);
            dY += 20;

            sText = fsLevelText4;
            if (foDiagOptions.pbDisplayNrInLegend) sText = String.Format("{0} (>{1})", fsLevelText4, DiagnosticData.poDiagMatrix.pdLimitGood);         
            mDrawExplanationRow(sText , 4 , dX, dY, g,0, 0);
        }

        /// <summary>
        /// Uses a temporary 14-point font that is disposed after drawing. The header is placed at
        /// (50, 0) without adding the scroll offset.
        /// </summary>
        private void mDrawReportHeader(Graphics g) {
            Font oFont = new Font(FontFamily.GenericSansSerif, 14f);
            g.DrawString(String.Format(this.fsReportHeader,this.fsProjectName), oFont, foBrushCache_Black, ciLeftAlign, 0);
            oFont.Dispose();
        }


        /// <summary>
        /// mDrawEmptyGrid must run first because it sets fiMaxRowDescLength, fiMaxColDescLength and
        /// fiTopGridSpacing, which the later steps read.
        /// </summary>
        private void mDraw(Graphics g, bool bPrinting) {
            if (fiRowsCount == 0 || fiColumnsCount == 0) return;
            mDrawEmptyGrid(g);
            mDrawUnitsState(g, bPrinting);
            mDrawExplanation(g);
            mDrawUnitDetail(g);

            // For example, 5 rows with maxCol 60 gives a height of 30 + 200 + 1 + 60 + 20 = 311.
            // With maxRow 100, the width is 50 + 1 + 100 + 200 + 350 + 40 = 741. The minimum
            // scroll size then adds 10 to each, giving 751×321.
            fiDrawingHeight = ciTopAlign + fiRowsCount * ciVerticalGridSpacing + 1 + fiMaxColDescLength + 20;
            fiDrawingWidth = ciLeftAlign + 1 + fiMaxRowDescLength + fiColumnsCount * ciHorizontalGridSpacing + ciUnitDetailWidth + ciLeftExplanationAlign;
            AutoScrollMinSize = new Size(fiDrawingWidth + ciExplRectTextSpace, fiDrawingHeight + ciExplRectTextSpace);
     
        }

        private void mInitDiagnosticUnits() {
            // Uses row 0's length for every row, which holds because mInitGraphMatrix gives all
            // rows the same length. With zero rows the loop does not run, so row 0 is never
            // touched.
            for (int i = 0 ; i < faoDiagDiagramUnits.Length; i++) {
                for (int j = 0; j < faoDiagDiagramUnits[0].Length; j++)
                    faoDiagDiagramUnits[i][j] = null;
            }
        }  
      
        /// <summary>
        /// Zeroing the counts makes mDraw return early. The cell array and the stored lists are
        /// left as they were.
        /// </summary>
        private void mInit() {
            fiDevicesCount = 0;
            fiSensorsCount = 0;
            fiActuatorsCount = 0;
            fiRowsCount = 0;
            fiColumnsCount = 0;
            Invalidate();
        }     

        /// <summary>
        /// Returns a cell's interior, one pixel inside the grid lines, so the lines stay visible.
        /// For example, with maxRow 100, column 2 and no scroll, x = 50 + 100 + 3 − 1 + 2 + 80 =
        /// 234 and the size is 39×39. It uses values from the last paint, so it is only accurate
        /// after one.
        /// </summary>
        public Rectangle goGetUnitRectangle(int iRowPos, int iColPos) {
            int iStartX = ciLeftAlign + fiMaxRowDescLength + ciTextSpacing - 1 + ciBoldGridPenWidth + iColPos * ciHorizontalGridSpacing + AutoScrollPosition.X;
            int iStartY = fiTopGridSpacing + iRowPos * ciVerticalGridSpacing - 1 + ciBoldGridPenWidth;
     
            int iWidth = ciHorizontalGridSpacing - 1;
            int iHeight = ciVerticalGridSpacing - 1;

            return new Rectangle(iStartX, iStartY, iWidth, iHeight);
        }

        public void gPassDevices(DeviceList oDevices) {
            // Null clears the display through mInit. Any list, including an empty one, rebuilds an
            // N×N grid.
            if (oDevices == null) mInit();
            else {
                // After new data, the detail box describes cell [0][0] until the pointer moves.
                fiMouseOverRow = 0; fiMouseOverCol = 0;
                mInitGraphMatrix(oDevices.Count, oDevices.Count);
                mInitDiagnosticUnits();

                foDevices = oDevices;

                fiDevicesCount = oDevices.Count;
                fiRowsCount = oDevices.Count;
                fiColumnsCount = oDevices.Count;

                for (int i = 0; i < oDevices.Count; i++) 
                    for (int j = 0; j < oDevices.Count; j++) {
                        // Each unit gets this control, so it can reach the brushes, fonts and
                        // icons exposed above. The row device is list item i and the column device
                        // is item j, so diagonal cells pair a device with itself.
                        CDiagDiagramUnit oNewUnit = new CDiagDiagramUnit(this);
                        oNewUnit.poDevice1 = oDevices[i];
                        oNewUnit.poDevice2 = oDevices[j];

                        // piDiagRowPosition and piDiagColPosition are indices in
                        // DiagnosticData.poDiagDevices, or in the selected view's devices, not in
                        // the shown list. mDrawUnitDetail compares these two indices.
                        oNewUnit.piDiagRowPosition = miGetDiagIndex(oNewUnit.poDevice1);
                        oNewUnit.piDiagColPosition = miGetDiagIndex(oNewUnit.poDevice2);

                        // These are positions in the shown list, unlike the diagnostic indices set
                        // just above.
                        oNewUnit.piRowPosition = i;
                        oNewUnit.piColPosition = j;
                        oNewUnit.pbDevDev = true;

                        faoDiagDiagramUnits[i][j] = oNewUnit;
                    }

                fbDevDev = true;
                Invalidate();
            }
        }

        public void gPassSensorsActuators(DevicePartList oSensors, DevicePartList oActuators) {
            // Both lists must be non-null, otherwise the display is cleared. The row and column
            // indices of each cell come from the owners of the sensor and actuator in
            // DiagnosticData.poDiagDevices, even when a view is selected.
            if (oSensors == null || oActuators == null) mInit();
            else {
                fiMouseOverRow = 0; fiMouseOverCol = 0;
                mInitGraphMatrix(oSensors.Count, oActuators.Count);
                mInitDiagnosticUnits();
                
                foSensors = oSensors;
                foActuators = oActuators;

                fiSensorsCount = oSensors.Count;
                fiActuatorsCount = oActuators.Count;

                fiRowsCount = oSensors.Count;
                fiColumnsCount = oActuators.Count;

                for (int i = 0; i < oSensors.Count; i++) 
                    for (int j = 0; j < oActuators.Count; j++) {
                        CDiagDiagramUnit oNewUnit = new CDiagDiagramUnit(this);
                        oNewUnit.poSensor = oSensors[i];
                        oNewUnit.poActuator = oActuators[j];
                        
                        oNewUnit.piDiagRowPosition = DiagnosticData.poDiagDevices.giIndexOf(oNewUnit.poSensor.poOwner);
                        oNewUnit.piDiagColPosition = DiagnosticData.poDiagDevices.giIndexOf(oNewUnit.poActuator.poOwner);
                        
                        oNewUnit.piRowPosition = i;
                        oNewUnit.piColPosition = j;
                        oNewUnit.pbDevDev = false;

                        faoDiagDiagramUnits[i][j] = oNewUnit;
                    }
                fbDevDev = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Looks up the device in the selected view's list when there is one, otherwise in the
        /// global diagnostic device list. This keeps view cells indexed against the view.
        /// </summary>
        private int miGetDiagIndex(Device oDevice) {
            if (foSelectedView == null) return DiagnosticData.poDiagDevices.giIndexOf(oDevice);
            return foSelectedView.poDevices.IndexOf(oDevice);
        }

		/// <summary>
		/// The same texts from a handler's own texts.
		/// </summary>
		public void gLocalize(Briritor.Data.CLocalizerEx oLoc) {
			// Replaces all fourteen texts from the given localizer's keys and leaves
			// fsReportHeader as it is. The repaint then shows the new texts.
			fsLevelExplanation = oLoc.gsGetTextValue("lngMsg_Diag_LevelExplanation");
			fsLevelText1 = oLoc.gsGetTextValue("lngMsg_Diag_LevelText1");
			fsLevelText2 = oLoc.gsGetTextValue("lngMsg_Diag_LevelText2");
			fsLevelText3 = oLoc.gsGetTextValue("lngMsg_Diag_LevelText3");
			fsLevelText4 = oLoc.gsGetTextValue("lngMsg_Diag_LevelText4");
			fsUnitDetail = oLoc.gsGetTextValue("lngMsg_Diag_DetailInfo");
			fsNoUnitSelected = oLoc.gsGetTextValue("lngMsg_Diag_NoUnitSelected");
			fsNotMeasured = oLoc.gsGetTextValue("lngMsg_Diag_NotMeasured");
			fsSrcDevice = oLoc.gsGetTextValue("lngMsg_Diag_SourceDevice");
			fsDstDevice = oLoc.gsGetTextValue("lngMsg_Diag_DestinationDevice");
			fsConnected = oLoc.gsGetTextValue("lngMsg_Diag_Connected");
			fsConnectedYes = oLoc.gsGetTextValue("lngMsg_Diag_ConnectedYes");
			fsConnectedNo = oLoc.gsGetTextValue("lngMsg_Diag_ConnectedNo");
			fsState = oLoc.gsGetTextValue("lngMsg_Diag_State");
			this.Invalidate();
		}

		/// <summary>
		/// Replaces the same fourteen texts, passing each current text along with its pair of
		/// numeric keys, then repaints.
		/// </summary>
		public void gLocalize() {
			// explanation
			fsLevelExplanation = Briritor.Data.Localizer.gsText(119, 200, fsLevelExplanation);
			fsLevelText1 = Briritor.Data.Localizer.gsText(119, 201, fsLevelText1);
			fsLevelText2 = Briritor.Data.Localizer.gsText(119, 202, fsLevelText2);
			fsLevelText3 = Briritor.Data.Localizer.gsText(119, 203, fsLevelText3);
			fsLevelText4 = Briritor.Data.Localizer.gsText(119, 204, fsLevelText4);
			fsUnitDetail = Briritor.Data.Localizer.gsText(119, 210, fsUnitDetail);
			fsNoUnitSelected = Briritor.Data.Localizer.gsText(119, 211, fsNoUnitSelected);
			fsNotMeasured = Briritor.Data.Localizer.gsText(119, 212, fsNotMeasured);
			fsSrcDevice = Briritor.Data.Localizer.gsText(119, 213, fsSrcDevice);
			fsDstDevice = Briritor.Data.Localizer.gsText(119, 214, fsDstDevice);
			fsConnected = Briritor.Data.Localizer.gsText(119, 215, fsConnected);
			fsConnectedYes = Briritor.Data.Localizer.gsText(119, 216, fsConnectedYes);
			fsConnectedNo = Briritor.Data.Localizer.gsText(119, 217, fsConnectedNo);
			fsState = Briritor.Data.Localizer.gsText(119, 218, fsState);
			this.Invalidate();
		}

        #region event: MouseLeave
        /// <summary>
        /// Repaints only when the indices actually change. For example, leaving the grid from cell
        /// (3, 1) repaints once, and further moves outside find −2 already stored and do nothing.
        /// </summary>
        private void mCursorOut(int iOldRow, int iOldCol) {
            this.Cursor = System.Windows.Forms.Cursors.Default;
            fiMouseOverCol = -2;
            fiMouseOverRow = -2;

            if (iOldCol != fiMouseOverCol || iOldRow != fiMouseOverRow) Invalidate();
            

        }
        #endregion

        #region event: Paint
        protected override void  OnPaint(PaintEventArgs e)
        {   
         
            mDraw(e.Graphics, false);
        }
        #endregion

        #region event: MouseMove
        protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove (e);

            // X is converted to content coordinates by removing the horizontal scroll. Y stays in
            // client coordinates because fiTopGridSpacing already includes the vertical scroll.
            int iMouseX = e.X - AutoScrollPosition.X;
            int iMouseY = e.Y;

            int iOldCol = fiMouseOverCol;
            int iOldRow = fiMouseOverRow;

            // Above the grid or left of x = 30 counts as outside.
            if (iMouseY < fiTopGridSpacing || iMouseX <= ciTopAlign) mCursorOut(iOldCol, iOldRow);
            else {
                int iGridHeight = fiDevicesCount, iGridWidth = fiDevicesCount;


                if (!fbDevDev) {
                    iGridHeight = fiSensorsCount;
                    iGridWidth = fiActuatorsCount;    
                }
                
                // Right of the last column or below the last row counts as outside; that includes
                // the column-label band under the grid.
                if (iMouseX > ciLeftAlign + fiMaxRowDescLength + iGridWidth * ciHorizontalGridSpacing)  mCursorOut(iOldCol, iOldRow);  //vpravo
                else if (iMouseY > fiTopGridSpacing + iGridHeight * ciVerticalGridSpacing + fiMaxColDescLength + 20) mCursorOut(iOldCol, iOldRow); //dole
                else if (iMouseY > fiTopGridSpacing + iGridHeight * ciVerticalGridSpacing) mCursorOut(iOldCol, iOldRow); //dole
                else if (iMouseX > ciTopAlign && iMouseX < ciLeftAlign + fiMaxRowDescLength + ciTextSpacing) {//pod popisom riadkov
                    this.Cursor = System.Windows.Forms.Cursors.Hand;
                    fiMouseOverCol = -1;
                    fiMouseOverRow = (iMouseY - fiTopGridSpacing - (int)foGridBoldPen.Width + 1)/ ciVerticalGridSpacing;
                    Invalidate();
                }

                else {
                    this.Cursor = System.Windows.Forms.Cursors.Default;

                    // Integer division maps the pointer to a cell. For example, with maxRow 100
                    // and X at 240, the column is (240 − 50 − 100 − 3 − 2 + 1) / 40 = 2. A repaint
                    // happens only when the cell changes.
                    fiMouseOverCol = (iMouseX - ciLeftAlign - fiMaxRowDescLength - ciTextSpacing - (int)foGridBoldPen.Width + 1) / ciHorizontalGridSpacing;
                    fiMouseOverRow = (iMouseY - fiTopGridSpacing - (int)foGridBoldPen.Width + 1) / ciVerticalGridSpacing;

                    if (iOldCol != fiMouseOverCol || iOldRow != fiMouseOverRow) Invalidate();
                }

            }

		}
        #endregion
	
	}
}
