/*
 * Draws an interactive wiring diagram in three columns: sensors on the left, function blocks in
 * the middle and actions on the right, with device links between them. Mouse input does three
 * jobs: hovering picks a part or link, a left drag draws a new wire, and a Control-drag moves a
 * part. The part lists and the LinkControler are set by the owner, and the control changes them
 * only through part positions and fixed-view flags. Linking, removal, property display and part
 * lists are all handed back to the owner through the events. foSelected* holds the part under the
 * pointer, and foStored* holds the part where the press began; OnMouseMove, OnMouseDown and
 * OnMouseUp hand these on in that order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

using Quabemex.Components;
using Briritor.Data;
using Devices;

namespace Briritor.Diagram
{
	public partial class DeviceDiagramControl 
		: System.Windows.Forms.ScrollableControl
	{
		#region delegates/eventhandlers
		/// <summary>
		/// Signatures of the callbacks the owner provides; the control raises them when the user
		/// links, unlinks, moves, removes or re-marks parts.
		/// </summary>
		public delegate void EventShowProps (object oObject);
		public delegate void EventGetPartList(ArrayList oPartList, bool bForAutoArrange);
		public delegate void EventDisplayFixedChanged(bool bNewValue);
		public delegate void EventDeviceLinked ( Device oSrc, Device oDst, DevicePart oSrcPart, DevicePart oDstPart);
		public delegate void EventRemoveLink ( DeviceLink oDeviceLink );
		public delegate void EventRemoveAllLinks ( DevicePart oPart );
		public delegate void EventPartPositionChanged ( );
		public delegate void EventRemoveModule( DevicePart oModule );
		public delegate void EventPartFixedViewChanged( DevicePart oPart);
		#endregion

		#region constants
		// Draw-constants
		protected const int ciSpaceY = 70;
		/// <summary>
		/// Vertical step between parts placed by the arrange code: one part (48) plus the ciSpaceY
		/// gap (70) gives 118.
		/// </summary>
		protected const int ciGraphItemSpaceY = 118;
		protected const int ciActionDrawing2ColMode = 320;
		protected const int ciActionDrawinf3ColMode = 540;
		protected const int ciModuleTitleX = ciActionDrawing2ColMode;
		protected const int ciModuleMinX = 200;
		protected const int ciModuleMaxX = 460;
		protected const int ciColStep = 86;
		/// <summary>
		/// Edge length of the square box each part occupies; hit tests, overlap checks, grid
		/// snapping and greyed fills all use it.
		/// </summary>
		protected const int ciPartSize = 48;
		public const int ciTopMostPartY = 90;
		protected const int ciSleepAutoscroll = 20;
		protected const int ciAutoscrollMargin = 16;
		public const int ciTopMostModuleY = ciSpaceY;
		/// <summary>
		/// Left edge of the sensor column: 48/2 + 6 = 30.
		/// </summary>
		protected const int ciSensorDrawingStartX = ciPartSize/2+6;
		protected const int ciModuleDrawingStartX = 200;
		protected const int ciActorDrawingStartX = 400;
		#endregion

		#region delegate-vars
		private EventShowProps onShowProps;
		private EventGetPartList onGetPartList;
		private EventDisplayFixedChanged onDisplayFixedChanged;
		private EventDeviceLinked onDeviceLinked;
		private EventRemoveLink onRemoveLink;
		private EventRemoveAllLinks onRemoveAllLinks;
		private EventPartPositionChanged onPartPositionChanged;
		private EventRemoveModule onRemoveModule;
		private EventPartFixedViewChanged onPartFixedViewChanged;
		#endregion

		#region events
		// Events
		public event EventShowProps pevOnShowProps
		{ 
			// Each add/remove combines the delegate under a lock on the control, so subscribing
			// from another thread does not lose a handler.
			add
			{
				lock(this)
				{
					onShowProps += value;
				}
			}
			remove
			{
				lock(this)
				{
					onShowProps -= value;
				}
			}
		}	
		// Events
		public event EventGetPartList pevOnGetPartList
		{ 
			add
			{
				lock(this)
				{
					onGetPartList += value;
				}
			}
			remove
			{
				lock(this)
				{
					onGetPartList -= value;
				}
			}
		}	
		// Events
		public event EventDisplayFixedChanged pevOnDisplayFixedChanged
		{ 
			add
			{
				lock(this)
				{
					onDisplayFixedChanged += value;
				}
			}
			remove
			{
				lock(this)
				{
					onDisplayFixedChanged -= value;
				}
			}
		}
		public event EventDeviceLinked pevOnDeviceLinked
		{ 
			add
			{
				lock(this)
				{
					onDeviceLinked += value;
				}
			}
			remove
			{
				lock(this)
				{
					onDeviceLinked -= value;
				}
			}
		}
		public event EventRemoveLink pevOnRemoveLink
		{ 
			add
			{
				lock(this)
				{
					onRemoveLink += value;
				}
			}
			remove
			{
				lock(this)
				{
					onRemoveLink -= value;
				}
			}
		}
		public event EventRemoveAllLinks pevOnRemoveAllLinks
		{ 
			add
			{
				lock(this)
				{
					onRemoveAllLinks += value;
				}
			}
			remove
			{
				lock(this)
				{
					onRemoveAllLinks -= value;
				}
			}
		}
		public event EventPartPositionChanged pevOnPartPositionChanged
		{ 
			add
			{
				lock(this)
				{
					onPartPositionChanged += value;
				}
			}
			remove
			{
				lock(this)
				{
					onPartPositionChanged -= value;
				}
			}
		}
		public event EventRemoveModule pevOnRemoveModule
		{ 
			add
			{
				lock(this)
				{
					onRemoveModule += value;
				}
			}
			remove
			{
				lock(this)
				{
					onRemoveModule -= value;
				}
			}
		}
		public event EventPartFixedViewChanged pevOnPartFixedViewChanged
		{ 
			add
			{
				lock(this)
				{
					onPartFixedViewChanged += value;
				}
			}
			remove
			{
				lock(this)
				{
					onPartFixedViewChanged -= value;
				}
			}
		}
		#endregion

		#region context-menu
		protected System.Windows.Forms.ContextMenu foContextMenu;
		#endregion

		#region Data
		/// <summary>
		/// The part a dragged part would overlap. OnMouseMove clears it on every move, and paint
		/// frames it in red.
		/// </summary>
		protected DevicePart foBlockedPart = null;
		protected DevicePartList foSensors;
		protected DevicePartList foActions;
		protected DevicePartList foModules;
		protected LinkControler foLinkControler;
		#endregion
		#region public props
		public LinkControler poLinkControler
		{
			get { return foLinkControler; }
			set { foLinkControler = value; }
		}

		public Devices.DevicePartList poSensors
		{
			get { return foSensors; }
			set { foSensors = value; }
		}

		public Devices.DevicePartList poModules
		{
			get { return foModules; }
			set { foModules = value; }
		}

		public string psLocation
		{
			get { return fsLocation; }
			set { fsLocation = value; }
		}

		public Devices.DevicePartList poActions
		{
			get { return foActions; }
			set { foActions = value; }
		}

		/// <summary>
		/// Null while no link is under the pointer; otherwise the entry at the hovered index in the
		/// link controller.
		/// </summary>
		public Devices.DeviceLink poSelectedLink
		{
			get 
			{
				if (fiSelectedLinkIndex == -1) return null;
				return foLinkControler[fiSelectedLinkIndex];
			}
		}

		public Devices.DevicePart poSelectedSensor
		{
			get { return foSelectedSensor; }
		}

		public Devices.DevicePart poSelectedFblock
		{
			get { return foSelectedModule; }
		}

		public Devices.DevicePart poSelectedAction
		{
			get { return foSelectedAction; }
		}

		/// <summary>
		/// The control only reads this flag, to check the menu item and to send its negation to
		/// onDisplayFixedChanged; the owner must set it.
		/// </summary>
		public bool pbShowFixed;
		#endregion
		
		#region protected vars
		protected string fsLocation;
		protected int fiDrawingHeight = 100;
		protected int fiDrawingWidth = 420;

		protected Color foStartColor = Color.White;
		protected Color foEndColor = Color.White;
		protected Color foStartColorModule = Color.White;
		protected Color foEndColorModule = Color.White;

		/// <summary>
		/// Link pens are built by mCreateLinearBrush from the current colours and width;
		/// foLinkPenDraw and foDragPen are built once, in the constructor.
		/// </summary>
		protected Pen foLinkPenDraw;
		protected Pen foLinkPen;
		protected Pen foBackDrawPen;
		protected Pen foModuleLinkPen;
		protected Pen foDragPen;

		/// <summary>
		/// Parts currently under the pointer, one slot per kind; OnMouseMove recomputes them on
		/// each move unless a part is being dragged.
		/// </summary>
		protected DevicePart foSelectedSensor = null;
		protected DevicePart foSelectedAction = null;
		protected DevicePart foSelectedModule = null;
		/// <summary>
		/// Part where the current left press started; it stays fixed for the whole wire or drag so
		/// that OnMouseUp knows the source.
		/// </summary>
		protected DevicePart foStoredSensor = null;
		protected DevicePart foStoredAction = null;
		protected DevicePart foStoredModule = null;

		protected Font foLinkFont;

		/// <summary>
		/// Index into foLinkControler.poList of the link under the pointer, or -1 when there is
		/// none.
		/// </summary>
		protected int fiSelectedLinkIndex = -1;
		/// <summary>
		/// True between a plain left press and its release, while a rubber-band wire follows the
		/// pointer.
		/// </summary>
		protected bool fbDrawingWire = false;
		/// <summary>
		/// Set while OnMouseUp raises onDeviceLinked; OnMouseMove ignores input then, and paint
		/// draws the pending link in the drag pen.
		/// </summary>
		protected bool fbWaitForEventReturn = false;

		protected float ffLinkWidth = 3;
		protected bool fbShowFunctionAboveLink = true;

		protected bool fbDragging = false;
		protected Point fpMousePos;
		/// <summary>
		/// Offset from the pointer to the dragged part's corner, captured on press when Control is
		/// held.
		/// </summary>
		protected Point fpRelativeDrag;
		/// <summary>
		/// Scroll offset of the current paint pass; mDrawParts reads it so that printing can draw
		/// at (0,0) while the screen uses AutoScrollPosition.
		/// </summary>
		private Point fpPaintScroll;
		#endregion
		#region menuitem vars
		public Quabemex.Components.IconMenuItem miRemoveLink;
		public Quabemex.Components.IconMenuItem miProperties;
		public Quabemex.Components.IconMenuItem miRemoveAllLinks;
		public Quabemex.Components.IconMenuItem miAutoArrange;
		public Quabemex.Components.IconMenuItem miSnapToGrid;
		public Quabemex.Components.IconMenuItem miSepBeforeArrange;
		public Quabemex.Components.IconMenuItem miRemoveModule;
		public Quabemex.Components.IconMenuItem miMassFixedAll;
		public Quabemex.Components.IconMenuItem miMassUnfixedAll;
		public Quabemex.Components.IconMenuItem miShowFixed;
		public Quabemex.Components.IconMenuItem miMassFixedAllSensor;
		public Quabemex.Components.IconMenuItem miMassUnfixedAllSensor;
		public Quabemex.Components.IconMenuItem miMassFixedAllActor;
		public Quabemex.Components.IconMenuItem miMassUnfixedAllActor;
		public Quabemex.Components.IconMenuItem miMassFixedAllModule;
		public Quabemex.Components.IconMenuItem miMassUnfixedAllModule;
		public Quabemex.Components.IconMenuItem miMassFurtherSelection;
		#endregion

		#region privs
		private string fsSensorsTitle = "Sensors";
		private string fsActionsTitle = "Actions";
		private string fsModulesTitle = "Function blocks";
		private string fsSelectedTitle = "Selected: ";
		private LinearGradientBrush foLinearGrdBrush;
		private LinearGradientBrush foLinearGrdBrush2; // Modules

		private Brush foFontBrush;
		private Font foDevFont;
		private Font foTitleFont;
		private Font foLocationFont;
		#endregion


		/// <summary>
		/// The control paints itself fully, double-buffered, and redraws on resize; the scrollbar
		/// range comes from AutoScrollMinSize, which each paint sets.
		/// </summary>
		public DeviceDiagramControl()
		{
			SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer,true);
			SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
			this.AutoScroll = true;

			foActions = new DevicePartList();
			foSensors = new DevicePartList();
			foModules = new DevicePartList();

			mCreateLinearBrush();

			foLinkPenDraw = new Pen(Color.FromArgb(80,30,30));
			foDragPen = new Pen(Color.FromArgb(255,0,0),3);
			foLinkFont = new Font(FontFamily.GenericSansSerif,8,System.Drawing.FontStyle.Bold);
			foFontBrush = Brushes.Black;
			foDevFont = new Font(FontFamily.GenericSansSerif,10,System.Drawing.FontStyle.Regular);
			foTitleFont = new Font(FontFamily.GenericSansSerif,10,System.Drawing.FontStyle.Bold);
			foLocationFont = new Font(FontFamily.GenericSansSerif,12,System.Drawing.FontStyle.Bold);

			foContextMenu = new ContextMenu();
			mBuildMenu();
			this.ContextMenu = foContextMenu;
		}

		/// <summary>
		/// Recreates the gradient brushes and the link pens from the current colours and width, so
		/// a style change takes effect on the next paint.
		/// </summary>
		private void mCreateLinearBrush()
		{
			foLinearGrdBrush = moGetLinkBrush(foStartColor,foEndColor);
			foLinearGrdBrush2 = moGetLinkBrush(foStartColorModule,foEndColorModule);

			foLinkPen = new Pen(foLinearGrdBrush,ffLinkWidth);
			foBackDrawPen = new Pen(Brushes.RosyBrown,2);
			// Links that start at an actuator get a small filled arrow head; module-to-module
			// links get a larger one.
			foBackDrawPen.CustomEndCap = new AdjustableArrowCap(4,4,true);
			foModuleLinkPen = new Pen(foLinearGrdBrush2,ffLinkWidth);
			foModuleLinkPen.CustomEndCap = new AdjustableArrowCap(5,5,true);
		}

		/// <summary>
		/// Stores the new link colours, width and label setting, rebuilds the pens and repaints at
		/// once.
		/// </summary>
		public void gSetLinkStyle(Color oStartColor, Color oEndColor, Color oStartColorModule, Color oEndColorModule, float fLinkWidth, bool bShowFunction)
		{
			foStartColor = oStartColor;
			foEndColor = oEndColor;
			foStartColorModule = oStartColorModule;
			foEndColorModule = oEndColorModule;
			ffLinkWidth = fLinkWidth;
			fbShowFunctionAboveLink = bShowFunction;

			this.mCreateLinearBrush();
			this.Refresh();
		}

		/// <summary>
		/// The gradient runs horizontally from x=0 to x=1000 in diagram space, so a line's colour
		/// depends on where it lies, not on its own ends; beyond 1000 the default tiling repeats
		/// it.
		/// </summary>
		private LinearGradientBrush moGetLinkBrush(Color oStartColor, Color oEndColor)
		{
			return new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0,10),new Point(1000,10),oStartColor,oEndColor);
		}

		/// <summary>
		/// Sets the fixed-view flag on every visible part whose generic type id equals the given
		/// one; hidden parts are left as they were.
		/// </summary>
		private void mDoGenericTypeMarkList(ArrayList oList, bool bMark, string sGenericTypeId)
		{
			foreach(DevicePart p in oList)
			{
				if (!p.pbVisible) continue;
				if (p.psGenericType != sGenericTypeId) continue;
				p.pbFixedView = bMark;
			}
		}

		/// <summary>
		/// Asks the owner for the full part list, marks it, repaints and raises
		/// onPartFixedViewChanged with null, meaning that many parts changed.
		/// </summary>
		private void mDoGenericTypeMark(bool bMark, string sGenericTypeId)
		{
			ArrayList oList = new ArrayList();
			onGetPartList(oList,false);		// Get device-part-list
			this.mDoGenericTypeMarkList(oList,bMark,sGenericTypeId);
			Invalidate();
			onPartFixedViewChanged(null);
		}

		/// <summary>
		/// The generic type id comes from the menu item's Tag, set in mBuildFurtherSubmenu.
		/// </summary>
		private void miOnGenericTypeMark(object sender, EventArgs e)
		{
			string sGenericTypeId = (sender as IconMenuItem).Tag as string;
			this.mDoGenericTypeMark(true,sGenericTypeId);
		}

		private void miOnGenericTypeUnMark(object sender, EventArgs e)
		{
			string sGenericTypeId = (sender as IconMenuItem).Tag as string;
			this.mDoGenericTypeMark(false,sGenericTypeId);
		}

		/// <summary>
		/// Rebuilds the submenu from the generic type definitions. Each type whose pbFixedMenu flag
		/// is set gets a mark item, an unmark item and a separator.
		/// </summary>
		private void mBuildFurtherSubmenu(IconMenuItem miFurtherMenu)
		{
			string sFurtherMarkedTemplate = Localizer.gsText( 110, 612, "Mark all {0}" );
			string sFurtherUnMarkedTemplate = Localizer.gsText( 110, 613, "Unmark all {0}" );
			
			miFurtherMenu.MenuItems.Clear();
			IconMenuItem oItem;

			foreach(CGenericType e in Devices.GenericPackDefs.poGenericTypes)
			{
				if (!e.pbFixedMenu) continue;

				oItem = new IconMenuItem(String.Format(sFurtherMarkedTemplate,e.psName), new System.EventHandler(miOnGenericTypeMark));
				oItem.Tag = e.psId;
				miFurtherMenu.MenuItems.Add(oItem);

				oItem = new IconMenuItem(String.Format(sFurtherUnMarkedTemplate,e.psName), new System.EventHandler(miOnGenericTypeUnMark));
				oItem.Tag = e.psId;
				miFurtherMenu.MenuItems.Add(oItem);
	
				miFurtherMenu.MenuItems.Add( new IconMenuItem( "-", null ) );
			}	
			// Each type appends a separator after its pair, so the last one is dropped; with no
			// types the menu stays empty and is disabled below.
			if (miFurtherMenu.MenuItems.Count > 0)
				miFurtherMenu.MenuItems.RemoveAt(miFurtherMenu.MenuItems.Count-1);	// Delete last separator
			
			miFurtherMenu.Enabled = !(miFurtherMenu.MenuItems.Count == 0);
		}

		private void mBuildMenu()
		{
			// The popup handler syncs the check mark of "show fixed" with pbShowFixed just before
			// the menu opens.
			foContextMenu.Popup += new System.EventHandler(this.ContextMenuPopup);


			miProperties = new Quabemex.Components.IconMenuItem( "Properties", new System.EventHandler(this.miOnProps), null );
			foContextMenu.MenuItems.Add(miProperties);
			miProperties.DefaultItem = true;

			miRemoveLink = new Quabemex.Components.IconMenuItem( "Remove Link", new System.EventHandler(this.miOnRemoveLink), null );
			foContextMenu.MenuItems.Add(miRemoveLink);

			miRemoveAllLinks = new Quabemex.Components.IconMenuItem( "Remove All Links", new System.EventHandler(this.miOnRemoveAllLink), null );
			foContextMenu.MenuItems.Add(miRemoveAllLinks);

			miRemoveModule = new Quabemex.Components.IconMenuItem( "Remove Module", new System.EventHandler(this.miOnRemoveModule), null );
			foContextMenu.MenuItems.Add(miRemoveModule);

			miSepBeforeArrange = new Quabemex.Components.IconMenuItem( "-", null );
			foContextMenu.MenuItems.Add(miSepBeforeArrange);

			miAutoArrange = new Quabemex.Components.IconMenuItem( "Auto arrange", new System.EventHandler(this.miOnAutoArrange), null );
			miSnapToGrid = new Quabemex.Components.IconMenuItem( "Snap to grid", new System.EventHandler(this.miOnSnapToGrid), null );
			foContextMenu.MenuItems.Add(miAutoArrange);
			foContextMenu.MenuItems.Add(miSnapToGrid);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );
			
			miShowFixed = new Quabemex.Components.IconMenuItem( "show fixed", new System.EventHandler(this.miOnShowFixed), null );
			foContextMenu.MenuItems.Add(miShowFixed);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );
			
			miMassFixedAll = new Quabemex.Components.IconMenuItem( "fixed all", new System.EventHandler(this.miOnMassFixedAll), null );
			foContextMenu.MenuItems.Add(miMassFixedAll);
            
			miMassUnfixedAll = new Quabemex.Components.IconMenuItem( "unfixed all", new System.EventHandler(this.miOnMassUnFixedAll), null );
			foContextMenu.MenuItems.Add(miMassUnfixedAll);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );
            
			miMassFixedAllSensor = new Quabemex.Components.IconMenuItem( "mark all sensors", new System.EventHandler(this.miOnMarkAllSensors), null );
			foContextMenu.MenuItems.Add(miMassFixedAllSensor);
            
			miMassUnfixedAllSensor = new Quabemex.Components.IconMenuItem( "unmark all sensors", new System.EventHandler(this.miOnUnMarkAllSensors), null );
			foContextMenu.MenuItems.Add(miMassUnfixedAllSensor);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );
            
			miMassFixedAllActor = new Quabemex.Components.IconMenuItem( "mark all actors", new System.EventHandler(this.miOnMarkAllActors), null );
			foContextMenu.MenuItems.Add(miMassFixedAllActor);
            
			miMassUnfixedAllActor = new Quabemex.Components.IconMenuItem( "unmark all actors", new System.EventHandler(this.miOnUnMarkAllActors), null );
			foContextMenu.MenuItems.Add(miMassUnfixedAllActor);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );
            
			miMassFixedAllModule = new Quabemex.Components.IconMenuItem( "mark all modules", new System.EventHandler(this.miOnMarkAllModules), null );
			foContextMenu.MenuItems.Add(miMassFixedAllModule);
            
			miMassUnfixedAllModule = new Quabemex.Components.IconMenuItem( "unmark all modules", new System.EventHandler(this.miOnUnMarkAllModules), null );
			foContextMenu.MenuItems.Add(miMassUnfixedAllModule);

			// Seperator
			foContextMenu.MenuItems.Add( new Quabemex.Components.IconMenuItem( "-", null ) );

			miMassFurtherSelection = new Quabemex.Components.IconMenuItem( "further selection", null, null );
			foContextMenu.MenuItems.Add(miMassFurtherSelection);
			// The generic type submenu is filled now and rebuilt on gLocalize, because its item
			// texts come from localized templates.
			this.mBuildFurtherSubmenu(miMassFurtherSelection);
		}

		/// <summary>
		/// Drawn at x=30, y=10 plus the scroll offset, so the heading scrolls with the diagram.
		/// </summary>
		protected void mPaintTitle(Graphics g,Point pScroll)
		{
			g.DrawString(fsSelectedTitle+" "+psLocation , foLocationFont, foFontBrush, ciSensorDrawingStartX + pScroll.X, pScroll.Y + 10 );
		}

		/// <summary>
		/// Rebuilds the pens, then invalidates and updates so that the repaint happens before the
		/// call returns.
		/// </summary>
		public void gDiagramUpdated()
		{
			mCreateLinearBrush();

			this.Invalidate();
			this.Update();
		}

		/// <summary>
		/// Called twice per paint: first for the lines, then with bOnlyTitles true for the function
		/// labels, so that no later line crosses a label.
		/// </summary>
		private void mPaintLinks(Graphics g,Point pScroll,bool bOnlyTitles)
		{
			DeviceLink oLink;
			DevicePart oSrcPart;
			DevicePart oDstPart;
			Point pSrc;
			Point pDst;

			foreach(DeviceLink l in this.foLinkControler.poList)
			{
				if (!l.pbVisible) continue;
				oLink = l;
				oSrcPart = oLink.poSrcPart;
				oDstPart = oLink.poDstPart;

				// A link is drawn when at least one of its ends is visible; the hover test in
				// OnMouseMove needs both ends visible.
				if (!oSrcPart.pbVisible && !oDstPart.pbVisible) continue;

				pSrc = oSrcPart.pDiaConnPosMiddle;
				pDst = oDstPart.pDiaConnPosMiddle;

				pSrc.Offset(pScroll.X,pScroll.Y);
				pDst.Offset(pScroll.X,pScroll.Y);

				// Pen choice: module-to-module uses the module gradient pen, a link whose source
				// is an actuator uses the arrowed RosyBrown pen, and all others use the plain
				// gradient pen.
				if (!bOnlyTitles)
				{
					// Links
					if (oSrcPart.gbIsModule() && oDstPart.gbIsModule())
					{
						g.DrawLine(foModuleLinkPen,pSrc,pDst);
					}//:if
					else if (oLink.poSrcPart.gbIsActuator())
					{
						g.DrawLine(foBackDrawPen,pSrc,pDst);
					}//:else if
					else
					{
						g.DrawLine(foLinkPen,pSrc,pDst);
					}//:else
				}
				else
				{
					// The label sits one fifth of the way from source to destination. Example: src
					// (30,100), dst (530,400) gives (130,160); a tick runs to (140,150), and the
					// text box starts at (140,140) on a white fill.
					if (this.fbShowFunctionAboveLink)
					{
						if (oLink.poFunction != null)
						{
							Point pFunctionLink = new Point();
							pFunctionLink.X = ((pDst.X - pSrc.X)/5)+pSrc.X;
							pFunctionLink.Y = ((pDst.Y - pSrc.Y)/5)+pSrc.Y;

							g.DrawLine(foLinkPenDraw,pFunctionLink.X,pFunctionLink.Y,pFunctionLink.X+10,pFunctionLink.Y-10);
							pFunctionLink.Offset(10,-20);
							SizeF oSizeF = g.MeasureString(oLink.poFunction.ToString(),foLinkFont);
							
							g.FillRectangle(Brushes.White,pFunctionLink.X,pFunctionLink.Y, oSizeF.Width , oSizeF.Height);
							
							g.DrawString(oLink.poFunction.ToString(),this.foLinkFont,Brushes.Black,pFunctionLink);
						}//:if
					}//:if
				}//:else
			}//:foreach
		}

		private void mDrawPartBackground (Graphics g, DevicePart oPart, Point p, Brush oBrush)
		{
			g.FillRectangle(oBrush,p.X , p.Y , ciPartSize, ciPartSize);
		}

		/// <summary>
		/// Paint order matters: title, link lines, link labels, the rubber-band wire, then parts,
		/// so part boxes cover line ends. Nothing is drawn until all three lists and the link
		/// controller are set.
		/// </summary>
		protected void mPaintDiagram(Graphics g,Point pScroll)
		{
			if (this.foSensors == null) return;
			if (this.foActions == null) return;
			if (this.foModules == null) return;
			if (this.foLinkControler == null) return;
		
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Saved so that mDrawParts uses the same offset as the links; the printer passes (0,0)
			// here.
			fpPaintScroll = pScroll;

			this.mPaintTitle(g,pScroll);
			this.mPaintLinks(g,pScroll,false);
			this.mPaintLinks(g,pScroll,true);

			int iMaxY=0;
			int iMaxX=0;

			// With no stored part, both ends default to the pointer. A stored sensor or action
			// fixes one end. A stored module is joined to the stored action or from the stored
			// sensor, or else runs to the pointer.
			if (fbDrawingWire || this.fbWaitForEventReturn)
			{
				Point pSensor = fpMousePos;
				Point pAction = fpMousePos;

				if (this.foStoredSensor != null)
				{
					pSensor = foStoredSensor.pDiaConnPosMiddle;
					pSensor.Offset(pScroll.X,pScroll.Y);
				}
				if (this.foStoredAction != null)
				{
					pAction = foStoredAction.pDiaConnPosMiddle;
					pAction.Offset(pScroll.X,pScroll.Y);
				}

				if (foStoredModule != null)
				{
					pSensor = foStoredModule.pDiaConnPosMiddle;
					pSensor.Offset(pScroll.X,pScroll.Y);

					if (foStoredAction != null)
					{
						pSensor = foStoredModule.pDiaConnPosMiddle;
						pSensor.Offset(pScroll.X,pScroll.Y);

						pAction = foStoredAction.pDiaConnPosMiddle;
						pAction.Offset(pScroll.X,pScroll.Y);
					}//:if
					if (foStoredSensor != null)
					{
						pAction = foStoredModule.pDiaConnPosMiddle;
						pAction.Offset(pScroll.X,pScroll.Y);

						pSensor = foStoredSensor.pDiaConnPosMiddle;
						pSensor.Offset(pScroll.X,pScroll.Y);
					}//:if
				}//:if
				// The thin dark pen is for a wire still being drawn; the red drag pen is for a
				// link whose event is still being handled.
				if (this.fbDrawingWire)
					g.DrawLine(foLinkPenDraw , pSensor , pAction);
				else 
					g.DrawLine(foDragPen , pSensor , pAction);
			}//:if
			
			// Each call also grows iMaxX and iMaxY to the largest unscrolled part corner across
			// all three lists.
			this.mDrawParts(g , foActions , foSelectedAction , foStoredAction , ref iMaxX , ref iMaxY );
			this.mDrawParts(g , foSensors , foSelectedSensor , foStoredSensor , ref iMaxX , ref iMaxY );
			this.mDrawParts(g , foModules , foSelectedModule , foStoredModule , ref iMaxX , ref iMaxY );

			// The scroll range is the farthest part corner plus a margin. Example: the lowest part
			// at Y=500 and the rightmost at X=400 give a 520 x 590 range.
			fiDrawingHeight = iMaxY + ciTopMostPartY;
			fiDrawingWidth = iMaxX + 120;
			this.AutoScrollMinSize = new Size(fiDrawingWidth,fiDrawingHeight );

			// The red frame uses mPoint, so it is placed by the control's scroll offset and not by
			// pScroll.
			if (foBlockedPart != null)
			{
				Rectangle r = new Rectangle(this.mPoint(foBlockedPart.pDiaPos), new Size(ciPartSize,ciPartSize));
				g.DrawRectangle(Pens.Red,r); 
			}//:if
		}

		/// <summary>
		/// Draws every visible part in one list through its owner device. Greyed parts, the hovered
		/// part while a wire is drawn and the stored part while dragging get a window-coloured fill
		/// first.
		/// </summary>
		private void mDrawParts (Graphics g, DevicePartList oList,  DevicePart oSelectedPart, DevicePart oStoredPart, ref int iMaxX, ref int iMaxY)
		{
			Point p;
			foreach(DevicePart d in oList)
			{
				if (!d.pbVisible) continue;
				p = new Point(d.pDiaPos.X + fpPaintScroll.X, d.pDiaPos.Y + fpPaintScroll.Y);
				if (d.pbGreyed || ((fbDrawingWire && d == oSelectedPart) || (fbDragging && d == oStoredPart)))
					g.FillRectangle(SystemBrushes.Window , p.X , p.Y , ciPartSize , ciPartSize);

				// The active part is filled again, drawn and framed with the red drag pen, so it
				// stands out above the links.
				if ((fbDrawingWire && d == oSelectedPart) || (fbDragging && d == oStoredPart))
				{
					g.FillRectangle(SystemBrushes.Window , p.X , p.Y , ciPartSize , ciPartSize);
					d.poOwner.gDraw(g,p , d);
					g.DrawRectangle(foDragPen,p.X,p.Y , ciPartSize,ciPartSize);
				}//:if
				else 
					d.poOwner.gDraw( g , p , d);

				// The extent uses unscrolled diagram positions, which is the space
				// AutoScrollMinSize is measured in.
				if (d.pDiaPos.Y > iMaxY) iMaxY = d.pDiaPos.Y;
				if (d.pDiaPos.X > iMaxX) iMaxX = d.pDiaPos.X;
			}//:foreach
		}
		
		/// <summary>
		/// Screen painting offsets everything by AutoScrollPosition, whose components are zero or
		/// negative in WinForms.
		/// </summary>
		protected override void  OnPaint(PaintEventArgs e)
		{
			this.mPaintDiagram(e.Graphics , this.AutoScrollPosition);
		}

		/// <summary>
		/// Replaces the column titles and menu texts with localized strings, rebuilds the generic
		/// type submenu, then rebuilds the pens and repaints.
		/// </summary>
		public void gLocalize()
		{
			fsActionsTitle = Localizer.gsText( 110 , 102 );
			fsSensorsTitle = Localizer.gsText( 110 , 101 );
			fsModulesTitle = Localizer.gsText( 110 , 103 );
			fsSelectedTitle = Localizer.gsText( 110 , 301 );

			Localizer.gLocalize( 110, 201 , miProperties);
			Localizer.gLocalize( 110, 202 , miRemoveLink);
			Localizer.gLocalize( 110, 203 , miRemoveAllLinks);
			Localizer.gLocalize( 110, 204 , miRemoveModule);
			Localizer.gLocalize( 110, 207 , miAutoArrange);
			Localizer.gLocalize( 110, 601 , miMassFixedAll);
			Localizer.gLocalize( 110, 602 , miMassUnfixedAll);
			Localizer.gLocalize( 110, 404 , miShowFixed);

			Localizer.gLocalize( 110, 607 , miMassFixedAllSensor);
			Localizer.gLocalize( 110, 608, miMassUnfixedAllSensor);
			Localizer.gLocalize( 110, 605, miMassFixedAllActor);
			Localizer.gLocalize( 110, 606 , miMassUnfixedAllActor);
			Localizer.gLocalize( 110, 609 , miMassFixedAllModule);
			Localizer.gLocalize( 110, 610 , miMassUnfixedAllModule);
			Localizer.gLocalize( 110, 611 , miMassFurtherSelection);

			Localizer.gLocalize( 110, 614 , miSnapToGrid);

			this.mBuildFurtherSubmenu(miMassFurtherSelection);
			this.gDiagramUpdated();
		}

		/// <summary>
		/// A right press only updates the menu state from the current hover. A left press stores
		/// the hovered part and starts a wire, or a drag when Control is held.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Runs the hover test at the press point, so the selection slots match the part
			// actually clicked.
			this.OnMouseMove(e);
			
			fbDrawingWire = false;
			fbDragging = false;
			if (e.Button == MouseButtons.Right) 
			{
				mUpdateEnableMenu();		
				return;
			}//:if
			if (e.Button == MouseButtons.Left)
			{
				bool bDragging = ModifierKeys == Keys.Control;

				// Priority when several slots are filled is action, then sensor, then module. The
				// other stored slots are cleared, so at most one holds a part.
				if (foSelectedAction != null )
				{
					foStoredSensor = null;
					foStoredModule = null;
					this.foStoredAction = foSelectedAction;
					if (bDragging)
						fbDragging = true;
					else
						fbDrawingWire = true;
				}//:if
				else if (foSelectedSensor != null)
				{
					foStoredSensor = foSelectedSensor;
					this.foStoredAction = null;
					this.foStoredModule = null;
					if (bDragging)
						fbDragging = true;
					else
						fbDrawingWire = true;
				}//:else
				else
				{
					this.foStoredModule = foSelectedModule;
					this.foStoredSensor = null;
					foStoredAction = null;
					if (bDragging)
						fbDragging = true;
					else
						fbDrawingWire = true;
				}//:else
				// The offset is taken only for drags, because wires follow the raw pointer.
				if (bDragging)
					mUpdateRelativeMousePos();
			}//:if
		}

		/// <summary>
		/// Keeps the offset from the pointer to the dragged part's corner, so OnMouseMove moves the
		/// part with the pointer instead of jumping its corner onto it.
		/// </summary>
		private void mUpdateRelativeMousePos()
		{
			DevicePart oPart = moGetSelectedPart();
			if (oPart == null) return;
			// Diagram position minus pointer position in diagram space. Example: part at
			// (200,300), pointer at client (210,215) with AutoScrollPosition (0,-100) gives
			// diagram point (210,315) and offset (-10,-15).
			fpRelativeDrag = new Point(oPart.pDiaPos.X - (fpMousePos.X - AutoScrollPosition.X), oPart.pDiaPos.Y - (fpMousePos.Y - AutoScrollPosition.Y));
		}

		/// <summary>
		/// Priority is action, module, sensor; mbHasSelectedPartLinks uses a different order when
		/// several slots are filled.
		/// </summary>
		private DevicePart moGetSelectedPart()
		{
			if (foSelectedAction != null) return foSelectedAction;
			if (foSelectedModule != null) return foSelectedModule;
			if (foSelectedSensor != null) return foSelectedSensor;
			return null;
		}

		/// <summary>
		/// Ignores a null end or a part linked to itself; otherwise repaints and raises
		/// onDeviceLinked with both owner devices and both parts, the press part first.
		/// </summary>
		protected void mCheckOnLinked(DevicePart oPart1, DevicePart oPart2)
		{
			if ((oPart1 != null) && (oPart2 != null))
			{
				if (oPart1 == oPart2) return;
				Invalidate();
				onDeviceLinked(oPart1.poOwner , oPart2.poOwner , oPart1 , oPart2);
			}
		}

		/// <summary>
		/// Ends a drag by reporting the new position. Ends a wire by raising link events, toggling
		/// a checkbox under the release point and clearing every selection.
		/// </summary>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (e);
			Point p;

			if (fbDragging)
			{
				fbDragging = false;
				mPartPositionChanged();
				foStoredAction=null;
				foStoredSensor=null;
				foStoredModule=null;
				Invalidate();
			}//:if

			// Release ends the wire even when no handler is subscribed; the checkbox toggle and
			// the reset below still run.
			if (fbDrawingWire)
			{
				fbDrawingWire = false;
				if (onDeviceLinked != null)
				{
					// Empty stored slots are filled from the current hover, so the pair tests
					// below can see both ends.
					if (foStoredAction == null)
						foStoredAction = this.foSelectedAction;

					if (foStoredSensor == null)
						foStoredSensor = this.foSelectedSensor;

					if (foStoredModule == null)
						foStoredModule = this.foSelectedModule;

					fbWaitForEventReturn = true;
					try 
					{
						// Allowed pairs: module or action to sensor, module or sensor to action,
						// and module, action or sensor to module. Two sensors, or two actions,
						// raise nothing. Example: wire from module M1 released on M2 gives
						// mCheckOnLinked(M1,M2).
						if (foSelectedSensor != null)
						{
							if (foStoredModule != null)
								mCheckOnLinked(foStoredModule,foSelectedSensor);

							if (foStoredAction != null)
								mCheckOnLinked(foStoredAction,foSelectedSensor);
						}//:if

						if (foSelectedAction != null)
						{
							if (foStoredModule != null) 
								mCheckOnLinked(foStoredModule,foSelectedAction);

							if (foStoredSensor != null) 
								mCheckOnLinked(foStoredSensor,foSelectedAction);
						}//:if

						if (foSelectedModule != null )
						{
							if (foStoredModule != null) 
								mCheckOnLinked(foStoredModule,foSelectedModule);

							if (foStoredAction != null) 
								mCheckOnLinked(foStoredAction,foSelectedModule);

							if (foStoredSensor != null) 
								mCheckOnLinked(foStoredSensor,foSelectedModule);
						}//:if
					}//:try
					finally
					{
						fbWaitForEventReturn = false;
					}//:finally

				}//:if

				// Converts the release point from client to diagram coordinates, since geCheckHit
				// works on diagram positions.
				p = new Point(e.X , e.Y );
				p.Offset(-this.AutoScrollPosition.X , -this.AutoScrollPosition.Y);

				// The lists are tried in the order modules, sensors, actions, and trying stops at
				// the first checkbox hit.
				if (mbCheckPartsForCheck(poModules , p))
				{}//:if
				else
				{
					if (mbCheckPartsForCheck(poSensors , p))
					{}//:if
					else
					{
						if (mbCheckPartsForCheck(poActions , p))
						{}//:if
					}//:else
				}//:else

				// All slots are cleared after the link events so the next move starts from a clean
				// hover state.
				this.foStoredAction = null;
				this.foStoredSensor = null;
				this.foStoredModule = null;
				this.foSelectedAction = null;
				this.foSelectedModule = null;
				this.foSelectedSensor = null;

				Invalidate();
			}//:if
		}

		/// <summary>
		/// Toggles fixed view on the first visible part whose checkbox is under the point, repaints
		/// and reports that part; returns false when no checkbox is hit.
		/// </summary>
		protected bool mbCheckPartsForCheck(DevicePartList oList, Point p)
		{
			eHitPos eIsInside;

			foreach(DevicePart d in oList)
			{
				if (!d.pbVisible) continue;

				eIsInside = d.geCheckHit(p);
				
				if (eIsInside == eHitPos.hpCheckBox)
				{
					d.pbFixedView = !d.pbFixedView;
					Invalidate();
					onPartFixedViewChanged(d);
					return true;
				}//:if
			}//:foreach
			return false;
		}

		/// <summary>
		/// Hover test for one list, writing into the caller's selection slot. Returning true stops
		/// the caller from testing later lists and links.
		/// </summary>
		protected bool mbCheckList(Point p , DevicePartList oList , ref DevicePart oSelected , ref DevicePart oStored)
		{
			eHitPos eIsInside;

			foreach(DevicePart d in oList)
			{
				// In drag mode, with a stored part set, it picks the last visible part in list
				// order whose top is at or above the pointer.
				if (fbDragging)
				{
					if ((oStored != null) && d.pbVisible)
					{
						if (d.pDiaPos.Y <= p.Y)
						{
							oSelected = d;
						}//:if
					}//:if
				}//:if
				else
				{
					if (!d.pbVisible) continue;

					eIsInside = d.geCheckHit(p);
				
					// A checkbox hit shows the hand cursor but returns false, so the other lists
					// and the link test still run.
					if (eIsInside == eHitPos.hpCheckBox)
					{
						Cursor = Cursors.Hand;
						return false;
					}//:if
					if (eIsInside != eHitPos.hpNotHit)
					{
						// Modules can always become the hover target. A sensor or action can only
						// when no part of its own kind is stored, so a wire from a sensor never
						// targets another sensor.
						if (d.gbIsModule())
							oSelected = d;
						else 
							if (oStored == null) oSelected = d;

						// With Control held the cursor shows the move shape and the search stops
						// at this part.
						if (ModifierKeys == Keys.Control)
						{
							Cursor = Cursors.NoMove2D;
							return true;
						}
						// Cursor direction shows where a wire would leave: east from sensors, west
						// from actuators, and by the hit side for modules.
						if (!fbDrawingWire)
						{
							if (d.gbIsSensor())
								Cursor = Cursors.PanEast;
							else if (d.gbIsActuator())
								Cursor = Cursors.PanWest;
							else if (eIsInside == eHitPos.hpRight)
								Cursor = Cursors.PanEast;
							else
								Cursor = Cursors.PanWest;

							return true;
						}//:if
						// While a wire is drawn it breaks and returns false, so OnMouseMove goes
						// on to set the wire cursor.
						break;
					}//:if
				}//:else
			}//:foreach
			
			return false;
		}

		/// <summary>
		/// When several slots are filled the last assignment wins: sensor over module over action.
		/// </summary>
		private bool mbHasSelectedPartLinks()
		{
			DevicePart oPart = null;
			if (foSelectedAction != null) oPart = foSelectedAction;
			if (foSelectedModule != null) oPart = foSelectedModule;
			if (foSelectedSensor != null) oPart = foSelectedSensor;

			if (oPart == null) return false;

			return this.foLinkControler.gbPartIsLinked(oPart);
		}
		/// <summary>
		/// Sets the menu from the hover state at right-press time: link items when a link is
		/// hovered, part items when a part is hovered, module removal only for a module.
		/// </summary>
		protected void mUpdateEnableMenu()
		{
			bool bEnabled = ( foSelectedAction != null || foSelectedSensor != null || foSelectedModule != null );
			miRemoveLink.Enabled = (fiSelectedLinkIndex != -1);
			miRemoveLink.Visible = miRemoveLink.Enabled;
			miProperties.Enabled = ( (fiSelectedLinkIndex != -1) || bEnabled );
			miProperties.Visible = ( (fiSelectedLinkIndex != -1) || bEnabled );
			miSepBeforeArrange.Visible = ( (fiSelectedLinkIndex != -1) || bEnabled );
			miRemoveAllLinks.Enabled = bEnabled;
			miRemoveAllLinks.Visible = miRemoveAllLinks.Enabled;
			bool bisvisible = (foSelectedModule != null );
			miRemoveModule.Enabled = bisvisible;
			miRemoveModule.Visible = bisvisible;

			// Overrides the earlier enable: the item stays visible for any part but is active only
			// when that part has links.
			miRemoveAllLinks.Enabled = this.mbHasSelectedPartLinks();
		}

		/// <summary>
		/// Converts a diagram position to client coordinates by adding the (zero or negative)
		/// scroll offset.
		/// </summary>
		private Point mPoint(int x , int y)
		{
			return new Point(x  + this.AutoScrollPosition.X, y + AutoScrollPosition.Y);
		}

		private Point mPoint(Point p)
		{
			return new Point(p.X + this.AutoScrollPosition.X, p.Y + AutoScrollPosition.Y);
		}

		/// <summary>
		/// Returns false on the first visible other part whose 48x48 box intersects the new box,
		/// recording it in foBlockedPart for the red frame.
		/// </summary>
		private bool mbCheckPartListRectangle ( DevicePart oPart, DevicePartList oList , Rectangle oNewRect)
		{
			foreach (DevicePart o in oList.poPartsList)
			{
				if (o == oPart) continue;
				if (!o.pbVisible) continue;

				Rectangle r = new Rectangle(o.pDiaPos.X , o.pDiaPos.Y, ciPartSize, ciPartSize );
				if (oNewRect.IntersectsWith(r))
				{
					foBlockedPart = o;
					return false;
				}//:if
			}//:foreach
			return true;
		}

		/// <summary>
		/// A move is allowed only if the new box overlaps no visible part in any of the three
		/// lists; the moved part itself is skipped.
		/// </summary>
		private bool mbCheckPartPosition(DevicePart oPart , Point pNewPos)
		{
			Rectangle oNewRect = new Rectangle( pNewPos.X, pNewPos.Y, ciPartSize, ciPartSize);

			if (!mbCheckPartListRectangle(oPart,this.foSensors,oNewRect)) return false;
			if (!mbCheckPartListRectangle(oPart,this.foActions,oNewRect)) return false;
			if (!mbCheckPartListRectangle(oPart,this.foModules,oNewRect)) return false;
			return true;
		}

		/// <summary>
		/// Scrolls vertically so the part shows near the bottom edge, and resets the horizontal
		/// scroll to 0.
		/// </summary>
		public void gEnsureVisible(DevicePart oPart)
		{
			// Example: part at Y=800 in a 400 px tall control gives pos 496, putting the part's
			// top at client Y 304. Results below 0 scroll to the top.
			int pos=oPart.pDiaPos.Y - this.Height + 96;
			if (pos < 0)
				this.AutoScrollPosition = new Point(0);
			else
				this.AutoScrollPosition = new Point(0,pos);
			this.Invalidate();
		}

		/// <summary>
		/// Runs on every move and is also called from OnMouseDown: it autoscrolls, recomputes the
		/// hover slots, moves a dragged part and finally tests links.
		/// </summary>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove (e);
			
			// While the link event runs, the pointer must not overwrite the selection that
			// OnMouseUp is still reading.
			if (fbWaitForEventReturn) return;

			Cursor = Cursors.Arrow;
			this.foBlockedPart = null;
			Point p = new Point(e.X , e.Y);
			this.fpMousePos = p;
			// fpMousePos stays in client coordinates for drawing the wire; p becomes the diagram
			// point for hit tests.
			p.Offset(- this.AutoScrollPosition.X , - this.AutoScrollPosition.Y);

			// autoscroll
			if (fbDrawingWire || fbDragging)
			{
				// Outside the control during a wire or drag, the view steps 16 px toward the
				// pointer. The setter takes positive offsets, hence the negations. Refresh and a
				// 20 ms sleep pace repeated moves.
				if (fpMousePos.Y < 0)
					if (this.AutoScrollPosition.Y < 0)
					{
						AutoScrollPosition = new Point(-this.AutoScrollPosition.X,-this.AutoScrollPosition.Y-ciAutoscrollMargin);
						Refresh();
						Thread.Sleep(ciSleepAutoscroll);
					}//:if

				if (fpMousePos.Y > this.Height)
					if (this.AutoScrollPosition.Y < (this.fiDrawingHeight - Height - ciAutoscrollMargin))
					{
						AutoScrollPosition = new Point(-this.AutoScrollPosition.X,-this.AutoScrollPosition.Y+ciAutoscrollMargin);
						Refresh();
						Thread.Sleep(ciSleepAutoscroll);
					}//:if

				if (fpMousePos.X < 0)
					if (this.AutoScrollPosition.X < 0)
					{
						AutoScrollPosition = new Point(-this.AutoScrollPosition.X-ciAutoscrollMargin,-this.AutoScrollPosition.Y);
						Refresh();
						Thread.Sleep(ciSleepAutoscroll);

					}//:if

				if (fpMousePos.X > this.Width)
					if (this.AutoScrollPosition.X < (this.fiDrawingWidth - Width - ciAutoscrollMargin))
					{
						AutoScrollPosition = new Point(-this.AutoScrollPosition.X+ciAutoscrollMargin,-this.AutoScrollPosition.Y);
						Refresh();
						Thread.Sleep(ciSleepAutoscroll);
					}//:if
			}//:if

			// A dragged part keeps its slot; otherwise all slots are cleared and re-hit in the
			// order sensors, actions, modules.
			if (!fbDragging)
			{
				this.foSelectedAction = null;
				this.foSelectedSensor = null;
				this.fiSelectedLinkIndex = -1;
				this.foSelectedModule = null;

				if (mbCheckList(p , this.foSensors, ref this.foSelectedSensor , ref foStoredSensor)) return;		// sensors
				if (mbCheckList(p, this.foActions, ref this.foSelectedAction , ref foStoredAction)) return;	// actions
				if (mbCheckList(p, this.foModules, ref this.foSelectedModule , ref foStoredModule)) return;	// modules
			}//:if

			// Wire cursor: west from a stored action, east from a stored sensor, and for a module
			// by which half of it the pointer is on.
			if (fbDrawingWire)
			{
				if (foStoredAction != null) 
					Cursor = Cursors.PanWest;
				if (foStoredSensor != null) 
					Cursor = Cursors.PanEast;
				if (foStoredModule != null) 
					if (p.X > foStoredModule.pDiaPos.X + ciPartSize/2)
						Cursor = Cursors.PanEast;
					else
						Cursor  = Cursors.PanWest;
			}//:if

			// The new corner is clamped to X >= 0 and Y >= 45 and applied only when it overlaps
			// nothing; on overlap the part stays put and the blocker is framed.
			if (fbDragging)
			{
				DevicePart oPart = moGetSelectedPart();
				if (oPart != null)
				{
					Point pPos = Quabemex.Lib.gpPointOffset(p,fpRelativeDrag);
					if (pPos.X < 0) pPos = new Point(0,pPos.Y);
					if (pPos.Y < 45) pPos = new Point(pPos.X , 45);

					if (this.mbCheckPartPosition(oPart,pPos))
						oPart.pDiaPos = pPos;
				}//:if
			}//:if

			// During a wire or drag the control repaints each move; otherwise a link within 5 px
			// of the pointer becomes the hovered link.
			if ((fbDrawingWire || fbDragging))
			{
				this.Invalidate();
			}//:if
			else
			{
				// make Links selectable
				// note that all links below parts have already been selected before
				foreach(DeviceLink l in this.foLinkControler.poList)
				{
					DevicePart oSrcPart;
					DevicePart oDstPart;

					oSrcPart = l.poSrcPart;
					oDstPart = l.poDstPart;

					// Both ends must be visible to hover a link, and positions are in diagram
					// space like p.
					if (!oSrcPart.pbVisible || !oDstPart.pbVisible) continue;

					// Source-destination-line?
					Point pSrc = oSrcPart.pDiaConnPosMiddle;
					Point pDst = oDstPart.pDiaConnPosMiddle;
					if (Quabemex.Lib.gbPointNearLine(p , pSrc , pDst , 5))
					{
						this.fiSelectedLinkIndex = foLinkControler.poList.IndexOf(l);
						this.Cursor = Cursors.Hand;
						return;
					}//:if
				}
			}
		}//OnMouseMove


		/// <summary>
		/// Raises onPartPositionChanged; every position change made by a drag or an arrange step
		/// goes through here.
		/// </summary>
		private void mPartPositionChanged()
		{
			onPartPositionChanged();
		}

		#region private menu-functions
		/// <summary>
		/// Does nothing without a subscriber or a hovered link; the owner does the removal, and
		/// this control only repaints.
		/// </summary>
		private void miOnRemoveLink(object sender, System.EventArgs e)
		{
			if ( onRemoveLink != null && fiSelectedLinkIndex != -1)
			{
				onRemoveLink( foLinkControler[fiSelectedLinkIndex] );
				Invalidate();
			}//:if
		}

		/// <summary>
		/// Places visible parts of one kind in a column at iDefX. From iMinY it moves down past any
		/// visible part in the whole list that its 48x48 box would overlap. Returns true if any
		/// part was placed.
		/// </summary>
		private bool mbArrangeList ( ArrayList oList, PartKinds eKind , int iDefX, int iMinY, bool bOnlyNewParts)
		{
			bool bResult = false;
			int iDefY = iMinY;
			Size size = new Size(ciPartSize,ciPartSize);

			foreach(DevicePart d in oList)
			{
				if (!d.pbVisible) continue;

				if (d.peKind != eKind) continue;
				// In new-only mode, parts with both X and Y above zero count as placed and keep
				// their position.
				if (bOnlyNewParts)
					if (d.pDiaPos.X > 0)
						if (d.pDiaPos.Y > 0)
							continue;
				
				// On a collision the candidate drops below the colliding part's bottom plus 70.
				// Example: candidate Y=90 against a part at Y=100 gives 148 + 70 = 218, and the
				// check repeats.
				while(true)
				{
					bool bNoCollision = true;

					Rectangle defrect = new Rectangle(new Point(iDefX,iDefY),size);
					foreach( DevicePart p2 in oList )
					{
						if (!p2.pbVisible) continue;

						if (p2 == d) continue;
						Rectangle rectp2 = new Rectangle( p2.pDiaPos, size);

						if ( defrect.IntersectsWith( rectp2 ) )
						{
							bNoCollision = false;
							int iSafeDefY = iDefY;
							iDefY = rectp2.Bottom + ciSpaceY ;

							if (iSafeDefY > iDefY) iDefY = iSafeDefY+10;	// beim reversen nicht ueber Item gehen!!!
							break;
						}//:if
					}

					if (bNoCollision)
						break;

				}//:while

				d.pDiaPos = new Point( iDefX, iDefY);
				bResult = true;
				// The next candidate starts one part plus gap (118) below the one just placed.
				iDefY += ciGraphItemSpaceY ;
			}//:forach
			return bResult;
		}

		/// <summary>
		/// Merges all three lists so each column's collision check also sees parts of the other
		/// kinds.
		/// </summary>
		private bool mbArrangeLists(bool bOnlyNew)
		{
			bool bResult=false;
			
			ArrayList oList = new ArrayList();

			foreach(DevicePart d in this.foSensors)
			{
				oList.Add(d);
			}
			foreach(DevicePart d in this.foModules)
			{
				oList.Add(d);
			}
			foreach(DevicePart d in this.foActions)
			{
				oList.Add(d);
			}

			// Columns: sensors at X=30 from Y=90, modules at X=200 from Y=70, actions at X=400
			// from Y=90.
			bool bSensorsPlaced = this.mbArrangeList( oList , PartKinds.pkSensor, ciSensorDrawingStartX, ciTopMostPartY, bOnlyNew);
			bool bModulesPlaced = this.mbArrangeList( oList , PartKinds.pkModule, ciModuleMinX, ciTopMostModuleY, bOnlyNew);
			bool bActionsPlaced = this.mbArrangeList( oList , PartKinds.pkAction , ciActorDrawingStartX, ciTopMostPartY, bOnlyNew);

			bResult = (bSensorsPlaced || bModulesPlaced);
			bResult = (bResult || bActionsPlaced);

			oList.Clear();
			return bResult;
		}

		private int miGetPartCost(int iX, int iY)
		{
			// Packs Y into the high 16 bits and X into the low 16 bits so sorting by cost orders
			// parts top to bottom, then left to right. Example: X=200, Y=90 gives
			// (90<<16)|200 = 5898440. X values at or above 65536 would spill into the Y bits.
			return (iY << 16) | iX;
		}
        
		/// <summary>
		/// Re-lays one column, keeping the previous top-to-bottom, then left-to-right order. Every
		/// part gets a sort key, but only visible parts of the given kind are moved, to iDefX at
		/// iMinY, iMinY+118, and so on.
		/// </summary>
		private void mAutoArrangeList(ArrayList oList , PartKinds eKind , int iDefX, int iMinY )
		{
			SortedList oSortList = new SortedList();
			// Unplaced parts (Y == 0) get synthetic Y values from 40000 upward. 40000<<16 overflows
			// int to a negative cost (-1673527296), so they sort before every placed part and keep
			// their list order among themselves.
			int iNextCostIndex = 40000;
			int iCost;
			foreach(DevicePart d in oList)
			{
				iCost = 0;
				if (d.pDiaPos.Y == 0)	// not placed
				{
					iCost = this.miGetPartCost(0 , iNextCostIndex);
					iNextCostIndex ++;
				}//:if
				else
				{
					iCost = this.miGetPartCost(d.pDiaPos.X , d.pDiaPos.Y);
				}
				// Equal keys are bumped by one until free, so parts at the same position keep the
				// order in which they were met.
				while(true)
					if (oSortList.Contains(iCost)) 
						iCost++;
					else
					{
						oSortList.Add(iCost,d);
						break;
					}//:else
			}//:foreach

			int iDefY = iMinY;
			Size size = new Size(ciPartSize,ciPartSize);

			foreach(DevicePart d in  oSortList.Values)
			{
				if (!d.pbVisible) continue;

				if (d.peKind != eKind) continue;
				
				d.pDiaPos = new Point( iDefX, iDefY);
				iDefY += ciGraphItemSpaceY ;
			}//:forach

			oSortList.Clear();
		}//:void

		/// <summary>
		/// Rounds each part to the nearest multiple of 48 and steps right by 48 while another part
		/// sits at exactly that point.
		/// </summary>
		private void mSnapToGridList(ArrayList oList)
		{
			foreach(DevicePart d in oList)
			{
				Point p2 = d.pDiaPos;
				// Example: X=70 gives (70+24)/48 = 1, so 48; X=73 gives 97/48 = 2, so 96.
				p2.X = ((p2.X + ciPartSize/2) / ciPartSize) * ciPartSize;
				p2.Y = ((p2.Y + ciPartSize/2) / ciPartSize) * ciPartSize;

				bool bOk;

				while(true)
				{
					bOk = true;
					// Only exact position matches count as taken; the outer loop repeats until a
					// full pass finds no match.
					foreach(DevicePart d2 in oList)
					{
						if (d2 == d) continue;
						if (d2.pDiaPos.Equals(p2))
						{
							bOk = false;
							p2.X = p2.X + ciPartSize;
						}//:if
					}//:foreach
					if (bOk) break;
				}//:while

				d.pDiaPos = p2;
			}//:foreach
		}//:void
		
		/// <summary>
		/// Places only unplaced parts, and reports a position change only when one was actually
		/// placed.
		/// </summary>
		public void gArrangeNewParts()
		{
			if (mbArrangeLists(true))
				mPartPositionChanged();
			this.Invalidate();
		}

		/// <summary>
		/// Re-lays every column in its saved order, then reports the change once and repaints.
		/// </summary>
		public void gAutoArrange()
		{
			this.mAutoArrangeList(this.foSensors , PartKinds.pkSensor, ciSensorDrawingStartX, ciTopMostPartY);
			this.mAutoArrangeList(this.foModules , PartKinds.pkModule, ciModuleMinX, ciTopMostModuleY);
			this.mAutoArrangeList(this.foActions , PartKinds.pkAction , ciActorDrawingStartX, ciTopMostPartY);

			this.mPartPositionChanged();
			Invalidate();
		}

		/// <summary>
		/// Snaps all parts of all three lists as one set, so the collision shift checks across
		/// kinds.
		/// </summary>
		private void mSnapToGrid()
		{
			ArrayList oList = new ArrayList();
			foreach(DevicePart d in this.foSensors)
				oList.Add(d);
			foreach(DevicePart d in this.foModules)
				oList.Add(d);
			foreach(DevicePart d in this.foActions)
				oList.Add(d);
			this.mSnapToGridList(oList);

			this.mPartPositionChanged();
			Invalidate();
		}

		private void miOnAutoArrange(object sender, System.EventArgs e)
		{
			this.gAutoArrange();
		}

		private void miOnSnapToGrid(object sender, System.EventArgs e)
		{
			this.mSnapToGrid();
		}

		/// <summary>
		/// Priority is sensor, then action, then module; only the first hovered part is sent to the
		/// owner.
		/// </summary>
		private void miOnRemoveAllLink(object sender, System.EventArgs e)
		{
			if (this.onRemoveAllLinks == null) return;

			if (foSelectedSensor != null)
			{
				onRemoveAllLinks(foSelectedSensor);
				this.Invalidate();
				return;
			}//:if
			if (foSelectedAction != null)
			{
				onRemoveAllLinks(foSelectedAction);
				this.Invalidate();
				return;
			}//:if
			if (foSelectedModule != null)
			{
				onRemoveAllLinks(foSelectedModule);
				this.Invalidate();
				return;
			}//:if
		}

		/// <summary>
		/// Prints one page; the handler is removed after Print returns so the document does not
		/// keep a reference to the control.
		/// </summary>
		protected void miOnPrint(object sender, System.EventArgs e)
		{
			PrintDocument oPrintDoc = new PrintDocument();
			oPrintDoc.PrintPage += new PrintPageEventHandler(this.mPrintPage);
			oPrintDoc.Print();
			oPrintDoc.PrintPage -= new PrintPageEventHandler(this.mPrintPage);
		}

		/// <summary>
		/// Draws at scroll (0,0), so the page shows the diagram from its top-left corner whatever
		/// the view position.
		/// </summary>
		protected void mPrintPage(object sender, PrintPageEventArgs ev)
		{
			this.mPaintDiagram(ev.Graphics , new Point(0,0));
		}

		private void miOnRemoveModule(object sender, System.EventArgs e)
		{
			if ((this.onRemoveModule == null) || (foSelectedModule == null)) return;
			this.onRemoveModule(foSelectedModule);
			this.Invalidate();
		}

		/// <summary>
		/// Sets or toggles the fixed flag on each part, filtered by kind only when bCheckPartType
		/// is true; visibility is not checked.
		/// </summary>
		private void mDoFixedActionList (ArrayList oList , PartKinds eKind, bool bCheckPartType, bool bFix, bool bToggle)
		{
			foreach(DevicePart d in oList)
			{
				if (bCheckPartType)
					if (d.peKind != eKind) continue;

				if (bToggle)
					d.pbFixedView = !d.pbFixedView;
				else
					d.pbFixedView = bFix;
			}//:foreach
		}

		/// <summary>
		/// Marks or unmarks every part of one kind in the owner's full list, then repaints and
		/// raises onPartFixedViewChanged with null.
		/// </summary>
		private void mDoFixedSimpleActionList (PartKinds ePartKind, bool bFix)
		{
			ArrayList oList = new ArrayList();
			onGetPartList(oList,false);		// Get device-part-list
			this.mDoFixedActionList(oList,ePartKind, true , bFix , false);
			Invalidate();
			
			onPartFixedViewChanged(null);
		}

		/// <summary>
		/// Passes false for the kind filter, so every part in the owner's list is fixed, unfixed or
		/// toggled.
		/// </summary>
		private void mDoFixedAction (bool bFix, bool bToggle)
		{
			ArrayList oList=new ArrayList();
			onGetPartList(oList,false);		// Get device-part-list
			this.mDoFixedActionList(oList,PartKinds.pkModule , false, bFix, bToggle);
			Invalidate();
			onPartFixedViewChanged(null);
		}

		/// <summary>
		/// Asks the owner to flip the display mode; the control does not change pbShowFixed itself.
		/// </summary>
		private void miOnShowFixed(object sender, System.EventArgs e)
		{
			onDisplayFixedChanged(!pbShowFixed);
		}

		private void miOnMassFixedAll(object sender, System.EventArgs e)
		{
			this.mDoFixedAction(true , false);
		}

		private void miOnMarkAllActors(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkAction,true);
		}

		private void miOnUnMarkAllActors(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkAction,false);
		}

		private void miOnMarkAllSensors(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkSensor,true);
		}

		private void miOnUnMarkAllSensors(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkSensor,false);
		}

		private void miOnMarkAllModules(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkModule,true);
		}

		private void miOnUnMarkAllModules(object sender, EventArgs e)
		{
			this.mDoFixedSimpleActionList(PartKinds.pkModule,false);
		}

		private void miOnMassUnFixedAll(object sender, System.EventArgs e)
		{
			this.mDoFixedAction(false , false);
		}

		private void miOnMassToggleAll(object sender, System.EventArgs e)
		{
			this.mDoFixedAction(false,true);
		}

		private void ContextMenuPopup(object sender, System.EventArgs e)
		{
			miShowFixed.Checked = pbShowFixed;
		}

		/// <summary>
		/// Priority is action, sensor, hovered link, then module; only the first match is shown.
		/// </summary>
		private void miOnProps(object sender, System.EventArgs e)
		{
			if (onShowProps == null) return;

			if (foSelectedAction != null)
			{
				onShowProps(foSelectedAction);
				this.Invalidate();
				return;
			}//:if
			if (foSelectedSensor != null)
			{
				onShowProps(foSelectedSensor);
				this.Invalidate();
				return;
			}//:if
			if (fiSelectedLinkIndex != -1)
			{
				onShowProps(this.foLinkControler[fiSelectedLinkIndex]);
				this.Invalidate();
				return;
			}//:if
			if (foSelectedModule != null)
			{
				onShowProps(foSelectedModule);
				this.Invalidate();
				return;
			}//:if
		}
		#endregion
	}//:Class
}//:Namespace
