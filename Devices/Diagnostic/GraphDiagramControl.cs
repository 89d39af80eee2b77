/*
 * Draws, prints and lets the user drag a layered graph of the device paths in a DiagPaths.
 * gPassData stores the paths and an optional view, then mCreateDiagramItems builds one
 * GraphDiagramItem per distinct device and one DiagnosticLink per distinct device pair. It gives
 * each device a hop column, counts and numbers the devices in each hop, and mCalcDevices turns hop
 * and position into draw points. OnPaint and printing both go through mDraw, which draws the links
 * coloured by measured signal and then the device icons over them. Mouse moves hit-test devices
 * before links to set the selection and the cursor; while fbDragging is set, the selected item
 * follows the mouse inside the control.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

using Devices;
using Quabemex;

namespace Devices.Diagnostic
{
    public partial class GraphDiagramControl : System.Windows.Forms.ScrollableControl
    {
        public DiagnosticLink poSelectedLink {get {return foSelectedLink;} set {foSelectedLink = value;}}
        public GraphDiagramItem poSelectedItem {get {return foSelectedItem;} set {foSelectedItem = value;}}

        protected const int ciTopMargin=20;
        protected const int ciMaxHops=50;
        protected const int ciVerticalSpace=50;
        protected const int ciDivergence=150;
        /// <summary>
        /// Negative, so in mCalcDevices the first column starts one hop width minus 130 pixels from
        /// the left edge.
        /// </summary>
        protected const int ciLeftMargin=-130;
        protected const int ciRightMargin=190;
        /// <summary>
        /// Used both as the smallest Y a dragged device may take and as the offset from an icon's
        /// top-left corner to the point where link lines attach.
        /// </summary>
        protected const int ciMinY=16;
        protected const int ciDeviceIconWidth=32;
        protected const int ciDeviceIconHeight=32;

        protected DiagPaths foPaths;
        protected CDiagnosticView foView;
        protected GraphDiagramItemList foItemList;
        protected DiagnosticLinkList foLinkList;
        protected Font foFont;
        protected int fiHopSpace;
        protected int fiHops;
        /// <summary>
        /// Device count per hop, indexed by piHop from 0 through fiHops.
        /// </summary>
        protected int [] faiDevicesInHop;
        protected bool fbDragging;
        /// <summary>
        /// Added to the mouse position to get the dragged item's new draw point.
        /// </summary>
        protected Point fpRelativeDrag;
        protected DiagnosticOptions foDiagOptions;
        protected Point fpMousePos;
        protected GraphDiagramItem foSelectedItem;
        protected DiagnosticLink foSelectedLink;
        protected Pen foQualityPen1;
        protected Pen foQualityPen2;
        protected Pen foQualityPen3;
        protected Pen foQualityPen4;
        /// <summary>
        /// The placeholders are {0} the source device, {1} the destination device and {2} the
        /// project.
        /// </summary>
        string fsReportHeader="Graph of possible paths between {0} and {1} (project {2})";
        private string fsProjectName;
        private string fsSrcDevice;
        private string fsDstDevice;

        public GraphDiagramControl(DiagnosticOptions oDiagOptions)
        {
            foDiagOptions=oDiagOptions;
			// With user painting and double buffering, OnPaint redraws the whole graph in one
			// pass, and ResizeRedraw repaints it when the control is resized.
			SetStyle(ControlStyles.UserMouse,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.ResizeRedraw,true);
			foItemList =new GraphDiagramItemList();
			foFont=new Font(FontFamily.GenericSansSerif,8);
			foLinkList=new DiagnosticLinkList();

            AutoScroll=false;

            // One pen per signal band, used by mDrawLines from the weakest signal (pen 1) to the
            // strongest (pen 4).
            foQualityPen1=new Pen(Color.FromArgb(foDiagOptions.piColor1),2);
            foQualityPen2=new Pen(Color.FromArgb(foDiagOptions.piColor2),2);
            foQualityPen3=new Pen(Color.FromArgb(foDiagOptions.piColor3),2);
            foQualityPen4=new Pen(Color.FromArgb(foDiagOptions.piColor4),2);
        }

        // Print graph
        public void gPrint(string sProject, string sSrcDevice, string sDstDevice)
        {
            // Stored so that mDrawReportHeader can read them when PrintPage fires during
            // pd.Print().
            fsProjectName=sProject;
            fsSrcDevice=sSrcDevice;
            fsDstDevice=sDstDevice;

            PrintDocument pd=new PrintDocument();

            // mPrintPage never sets HasMorePages, so the print job is a single page.
            pd.PrintPage+=new PrintPageEventHandler(mPrintPage);
            pd.Print();
        }
        protected void mPrintPage(object sender, PrintPageEventArgs ev)
        {
            mDrawReportHeader(ev.Graphics);
            // The graph is printed at the draw points computed for the control's size, below the
            // header text.
            mDraw(ev.Graphics);
        }

        private void mDrawReportHeader(Graphics g)
        {
            Font oFont=new Font(FontFamily.GenericSansSerif,14);

            g.DrawString(string.Format(fsReportHeader, fsSrcDevice, fsDstDevice, fsProjectName),oFont,Brushes.Black,20,0);

            oFont.Dispose();
        }
        
        // Graph of devices 
        private void mDrawDevices(Graphics g)
        {
            foreach(GraphDiagramItem gdi in foItemList)
            {
                Device oDevice = moGetDevice(gdi.piDevice);
                // The name goes 15 pixels above the icon. The white box hides any link line
                // passing under the icon, since lines are drawn first.
                g.DrawString(oDevice.psName,foFont,Brushes.Black,gdi.oDrawPoint.X,gdi.oDrawPoint.Y-15);
                g.FillRectangle(Brushes.White,gdi.oDrawPoint.X, gdi.oDrawPoint.Y, ciDeviceIconWidth, ciDeviceIconHeight);
                oDevice.gDrawDevice(g, gdi.oDrawPoint );
            }
        }

        // Draw diagram
        private void mDraw(Graphics g)
        {
            if(foItemList.Count==0)
                return;
            g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Lines come first so that the device icons cover the line ends.
            mDrawLines(g);
            mDrawDevices(g);
        }

        private void mDrawLines(Graphics g)
        {
            DiagMatrixItem oItem;
            Pen oPen;
            int iSignal;

            foreach (DiagnosticLink oLink in foLinkList)
            {
                // The cell is looked up in the order the pair was first met on a path (piDevice1
                // to piDevice2). The view's matrix is used when a view is set.
                oItem=(foView == null) ? DiagnosticData.poDiagMatrix.goGetItem(oLink.piDevice1, oLink.piDevice2) : foView.goItem(oLink.piDevice1, oLink.piDevice2);
                oPen=Pens.Black;
                // A missing or unmeasured cell keeps a black line. A negative reading takes pen 1;
                // otherwise the (int) truncation applies, so 29.9 counts as 29 against the medium
                // and good limits.
                if (oItem!=null && oItem.pbMeasuredSignal)
                {
                    iSignal=(int)oItem.pdSignalStrenghtMeasured;
                    if (iSignal<0)
                        oPen=foQualityPen1;
                    else if (iSignal<DiagnosticData.poDiagMatrix.piLimitSignalMedium)
                        oPen=foQualityPen2;
                    else if (iSignal<DiagnosticData.poDiagMatrix.piLimitSignalGood)
                        oPen=foQualityPen3;
                    else 
                        oPen=foQualityPen4;
                }
                g.DrawLine(oPen, mpDeviceLinkPoint(foItemList.goItemOfDevice(oLink.piDevice1)),
                                 mpDeviceLinkPoint(foItemList.goItemOfDevice(oLink.piDevice2)));
            }
        }

        // Creates list of devices and lists(links)
        protected void mCreateDiagramItems()
        {
            int [] aiPath;
            int iLastDevice;
            GraphDiagramItem oItem;
            // The items are rebuilt from scratch on each gPassData, which drops any dragged
            // positions.
            foItemList.Clear();
            foLinkList.Clear();

            // create all devices
            for(int iDiagPath=0; iDiagPath<foPaths.piPathCount; iDiagPath++)
            {
                // Null entries in the paths are skipped.
                aiPath=foPaths[iDiagPath];
                if (aiPath==null)
                    continue;

                iLastDevice=-1;
                for(int iPos=0; iPos<aiPath.Length; iPos++)
                {
                    int iDevice=aiPath[iPos];
                    oItem=foItemList.goItemOfDevice(iDevice);
                    if (oItem==null)
                    {
                        // Start and end flags are set only when a device is first met, so they
                        // come from the first path that contains it.
                        oItem=new GraphDiagramItem(iPos==0, iPos==aiPath.Length-1);
                        oItem.piDevice=iDevice;
                        oItem.piLineCount=0;
                        oItem.piHop=iPos;
                        foItemList.giAddItem(oItem);
                    }
                    // The hop is the smallest position over all paths: a device at position 3 on
                    // one path and 1 on another gets hop 1.
                    if (oItem.piHop>iPos)   // update position if it is lower
                        oItem.piHop=iPos;
                    // Counts how many paths pass through the device.
                    oItem.piLineCount++;

                    if (iPos>0)
                    {
                        // goLinkOfDevices ignores direction, so A-B and B-A found on different
                        // paths give a single link.
                        iLastDevice=aiPath[iPos-1];
                        // goLinkOfDevices ignores direction, so A-B and B-A on different paths
                        // give a single link.
                        if (foLinkList.goLinkOfDevices(iLastDevice, iDevice)==null)
                        {
                            DiagnosticLink dl=new DiagnosticLink();
                            dl.piDevice1=iLastDevice;
                            dl.piDevice2=iDevice;
                            foLinkList.giAddLink(dl);
                        }
                    }
                }
            }

            // find max hop
            fiHops=1;
            // Starting at 1 and adding 1 puts the end column one past the deepest position: paths
            // of four devices give a maximum hop of 3, so fiHops becomes 4.
            foreach (GraphDiagramItem gdi in foItemList)
                if (gdi.piHop>fiHops)
                    fiHops=gdi.piHop;
            fiHops++;

            // set 0 and last hop to extremes
            foreach (GraphDiagramItem gdi in foItemList)
            {
                // Start devices go to column 0 and end devices to the extra last column, away from
                // intermediate devices.
                if (gdi.pbStart)
                    gdi.piHop=0;
                if (gdi.pbEnd)
                    gdi.piHop=fiHops;
            }


            // Both calls index by piHop, so they must run after the hops above are final.
            mCountDevicesInHops();
            mOrderPositionForHops();

            // Calculate desired size
            if (fiHops==0)
                fiHops=1;

            // Placement uses the control's current size. The selection is cleared because it
            // pointed at the discarded items.
            mCalcDevices(Width, Height);
            foSelectedItem=null;
            foSelectedLink=null;
        }

        protected void mCountDevicesInHops()
        {
            // One counter for each hop from 0 through fiHops, including the end column.
            faiDevicesInHop=new int[fiHops+1];
            foreach (int i in faiDevicesInHop)
                faiDevicesInHop[i]=0;
            foreach (GraphDiagramItem gdi in foItemList)
                faiDevicesInHop[gdi.piHop]=faiDevicesInHop[gdi.piHop]+1;
        }

        protected void mOrderPositionForHops()
        {
            // Within a hop, positions 0, 1, 2, ... follow list order, so devices stack top to
            // bottom in the order they were first met in the paths.
            for(int iHop=0; iHop<=fiHops; iHop++)
            {
                int iPos=0;
                foreach (GraphDiagramItem gdi in foItemList)
                {
                    if (gdi.piHop!=iHop)
                        continue;

                    gdi.piPositionInHop=iPos;
                    iPos++;
                }
            }
        }

        /// <summary>
        /// The view whose devices the paths' indexes name; null for the live diagnostic devices.
        /// </summary>
        public CDiagnosticView poView {get {return foView;} }

        protected Device moGetDevice(int iDevice)
        {
            // Indexes refer to the view's devices when a view is set, otherwise to the live
            // diagnostic devices.
            return (foView == null) ? DiagnosticData.poDiagDevices[iDevice] : foView.poDevices[iDevice];
        }

        public void gPassData(DiagPaths oPaths, CDiagnosticView oView)
        {
            // Set before the overload rebuilds and repaints, so drawing resolves devices and
            // matrix cells through this view.
            foView=oView;
            gPassData(oPaths);
        }

        /// <summary>
        /// Places the devices: one column per hop from the left, the last one ciRightMargin from
        /// the right edge; the devices of a hop one under another, centred in the height.
        /// </summary>
        protected void mCalcDevices(int iWidth, int iHeight)
        {
            // Width 1000 with fiHops 3 gives (1000 - 190 + 130) / 4 = 235, so hop 0 sits at X 105
            // and hop 3 at 810, which is ciRightMargin from the right edge.
            fiHopSpace=(iWidth-ciRightMargin-ciLeftMargin)/(fiHops+1);
            foreach (GraphDiagramItem gdi in foItemList)
            {
                // Height 400 with 3 devices gives (400 - 150) / 2 = 125, so Y is 125, 175 and 225.
                // The top is never above ciTopMargin + ciMinY = 36.
                int iTop=(iHeight-faiDevicesInHop[gdi.piHop]*ciVerticalSpace)/2;
                gdi.oDrawPoint.X=ciLeftMargin+(gdi.piHop+1)*fiHopSpace;
                gdi.oDrawPoint.Y=System.Math.Max(ciTopMargin+ciMinY, iTop)+gdi.piPositionInHop*ciVerticalSpace;
            }
        }

        public void gPassData(DiagPaths oPaths)
        {
            // Called alone, this overload keeps whatever foView was set before.
            foPaths=oPaths;
            mCreateDiagramItems();
            Invalidate();
        }

        public void gLocalize()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            mDraw(e.Graphics);
        }

        #region Test user mouse events
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp (e);

            // Ending a drag repaints so that the item shows at its final place.
            if(fbDragging)
            {
                fbDragging=false;
                Invalidate();
            }
        }

        protected Point mpDeviceLinkPoint (GraphDiagramItem gdi)
        {
            // Used both for drawing the link lines and for hit-testing them.
            return Lib.gpPointOffset(gdi.oDrawPoint, new Point(ciMinY, ciMinY));
        }

        protected bool mbCheckHit(Point p,GraphDiagramItem gdi)
        {
            // Both edges count, so a click exactly on the right or bottom border still hits.
            if (p.Y<gdi.oDrawPoint.Y || p.Y>gdi.oDrawPoint.Y+ciDeviceIconHeight)
                return false;
            if (p.X<gdi.oDrawPoint.X || p.X>gdi.oDrawPoint.X+ciDeviceIconWidth)
                return false;
            return true;
        }

        protected void mUpdateEnableMenu()
        {
        }
    
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove (e);

            Point oMousePos=new Point(e.X, e.Y);
            fpMousePos=oMousePos;

            // for dragging of units
            if (fbDragging)
            {
                // If the selection is lost during a drag, the drag is stopped instead of moving
                // nothing.
                if(poSelectedItem==null)
                {
                    fbDragging=false;
                    return;
                }

                poSelectedItem.oDrawPoint=Lib.gpPointOffset(oMousePos, fpRelativeDrag);
                // The clamps keep the whole icon inside the control. The top limit of ciMinY
                // leaves room for the name drawn 15 pixels above the icon.
                if (poSelectedItem.oDrawPoint.X<0)
                    poSelectedItem.oDrawPoint.X=0;
                if (poSelectedItem.oDrawPoint.Y<ciMinY)
                    poSelectedItem.oDrawPoint.Y=ciMinY;
                if (poSelectedItem.oDrawPoint.X>Width-ciDeviceIconWidth)
                    poSelectedItem.oDrawPoint.X=Width-ciDeviceIconWidth;
                if (poSelectedItem.oDrawPoint.Y>Height-ciDeviceIconHeight)
                    poSelectedItem.oDrawPoint.Y=Height-ciDeviceIconHeight;
                Invalidate();
            }
            else
            {
                // The selection is recomputed on every move. Devices are checked before links, so
                // an icon lying over a line wins, and the first hit in list order is taken.
                poSelectedItem=null;
                poSelectedLink=null;

                // search for PowerUnit under mouse
                foreach (GraphDiagramItem gdi in foItemList)
                    if (mbCheckHit(oMousePos, gdi))
                    {
                        poSelectedItem=gdi;
                        Cursor=Cursors.SizeAll;
                        return;
                    }

                // search for link under mouse
                Point p1, p2;
                foreach (DiagnosticLink oLink in foLinkList)
                {
                    p1=mpDeviceLinkPoint(foItemList.goItemOfDevice(oLink.piDevice1));
                    p2=mpDeviceLinkPoint(foItemList.goItemOfDevice(oLink.piDevice2));
                    // A link counts as hit within 5 pixels of the line between the two attach
                    // points.
                    if (Lib.gbPointNearLine(oMousePos, p1, p2, 5))
                    {
                        poSelectedLink=oLink;
                        Cursor=Cursors.Hand;
                        return;
                    }
                }

                // Nothing is under the mouse, so both selections stay null.
                Cursor=Cursors.Arrow;
            }
        }
        #endregion
    }

    public class DiagnosticLink
    {
        /// <summary>
        /// These resolve indexes against DiagnosticData.poDiagDevices only, without consulting a
        /// view.
        /// </summary>
        public Device poDevice1 {get { return DiagnosticData.poDiagDevices[fiDevice1];} }
        public Device poDevice2 { get { return DiagnosticData.poDiagDevices[fiDevice2]; } }
        public int piDevice1 {get {return fiDevice1;} set {fiDevice1=value;} }
        public int piDevice2 {get {return fiDevice2;} set {fiDevice2=value;} }

        protected int fiDevice1;
        protected int fiDevice2;

        public DiagnosticLink()
        {
        }
    }

    public class DiagnosticLinkList : System.Collections.ArrayList
    {
        public DiagnosticLinkList()
        {
        }

        /// <summary>
        /// Matches the pair in either direction, which is what keeps links unique regardless of
        /// orientation.
        /// </summary>
        public DiagnosticLink goLinkOfDevices(int iDev1, int iDev2)
        {
            foreach (DiagnosticLink oLink in this)
            {
                if ((oLink.piDevice1==iDev1 && oLink.piDevice2==iDev2))
                    return oLink;
                if ((oLink.piDevice1==iDev2 && oLink.piDevice2==iDev1))
                    return oLink;
            }
            return null;
        }

        public int giAddLink(DiagnosticLink oLink)
        {
            return Add(oLink);
        }
    }

    public class GraphDiagramItem
    {
        protected int fiDevice;
        /// <summary>
        /// A public field rather than a property, so callers can assign oDrawPoint.X and
        /// oDrawPoint.Y directly; a property would hand back a copy of the Point struct, which does
        /// not accept member assignment.
        /// </summary>
        public Point oDrawPoint;
        protected int fiHop;
        protected int fiPositionInHop;
        protected int fiLineCount;
        protected bool fbStart;
        protected bool fbEnd;

        /// <summary>
        /// The start and end flags are fixed here and cannot change afterwards.
        /// </summary>
        public GraphDiagramItem(bool bStart, bool bEnd)
        {
            fbStart=bStart;
            fbEnd=bEnd;
        }

        public int piDevice  {get { return fiDevice;} set { fiDevice=value;} }
        public Device poDevice  {get { return DiagnosticData.poDiagDevices[fiDevice];} }
        public int piHop { get { return fiHop;} set { fiHop=value;} }
        public int piLineCount  { get { return fiLineCount;} set { fiLineCount=value;} }
        public int piPositionInHop  {get { return fiPositionInHop;} set { fiPositionInHop=value;} }
        public bool pbStart {get{return fbStart;} }
        public bool pbEnd {get{return fbEnd;} }
    }

    public class GraphDiagramItemList : System.Collections.ArrayList
    {
        public GraphDiagramItemList()
        {
        }

        public int giAddItem(GraphDiagramItem oItem)
        {
            return Add(oItem);
        }

        public GraphDiagramItem goItemOfDevice(int iDev)
        {
            // Linear search that returns the first item with the device index, or null when none
            // has it.
            foreach (GraphDiagramItem gdi in this)
                if (gdi.piDevice==iDev)
                    return gdi;
            return null;
        }

        new public Device this[int index]
        {
            get { return (Device)base[index]; }
            set { base[index]=value; }
        }
    }
}
