/*
 * Loads a fixed set of .ico files embedded in the assembly and shares them through the single
 * static instance poInstance. The static constructor creates that instance and calls mLoadIcons.
 * mLoadIcons reads each icon by building its manifest resource name, adds a subset of them to one
 * ImageList and records each one's position in a public gi field. Callers take Icon objects from
 * the po properties, and controls bound to poImageList use the gi fields as image indexes.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace Briritor.Data {
	public class CIcons {
		/// <summary>
		/// The icons are embedded under their file names from resources/ (LogicalName in
		/// ExConfig.csproj), so csIconsDir, a dot and the icon name must match those file names.
		/// </summary>
		const string csIconsDir = "Briritor.Data.icons";


		/// <summary>
		/// Each field holds one icon read from the resources. Twelve of them, such as the find,
		/// sort, view and expand/collapse icons, never enter the image list and are reachable only
		/// through their properties.
		/// </summary>
		private Icon		
			foIconEdit, foIconInsert, foIconDelete, 
			foIconExpandAll, foIconCollapseAll, foIconSave,
			foIconProperties, foIconDialog, foIconOptions,
			foIconInformation, foIconView, foIconDeviceScan,
			foIconDeviceProgram, foIconFind, foIconFindNext,
			foIconFindPrev, foIconSort, foIconPrinter,
			foIconReportCreate, foIconReportOpen,
			foIconConnect, foIconDisconnect,foIconInput,foIconOutput,
			foIconLocal, foIconFilter, foIconRefreshFilter,foIconNetworkConnection,
            foIconRediscovery,foIconPassword,foIconPen,foIconHand,foIconSelection,
			foIconPerson;
		/// <summary>
		/// Positions in foImageList, set by the miAddIcon calls in mLoadIcons, so their values
		/// follow the order of those calls.
		/// </summary>
		public int 
			giIconSave, giIconInsert, giIconEdit,
			giIconDeviceScan, giIconDelete, giIconDeviceProgram,giIconPrint,
			giIconReportCreate, giIconReportOpen,
			giIconConnect, giIconDisconnect,giIconInput,giIconOutput,
			giIconLocal, giIconFilter, giIconRefreshFilter,giIconRediscovery,
            giIconPassword,giIconHand,giIconPen,giIconSelection,
			giIconPerson;
		private ImageList foImageList; 
		/// <summary>
		/// A CIcons made with new skips mLoadIcons, so its icons and image list stay null; the
		/// icons are reached through this instance.
		/// </summary>
		public static CIcons poInstance;
		/// <summary>
		/// Runs once, before the type is first used. An exception thrown while reading any icon
		/// escapes as a TypeInitializationException, and every later use of the type fails the same
		/// way.
		/// </summary>
		static CIcons() {
			poInstance = null;
			if (poInstance == null) {
				poInstance = new CIcons();
				poInstance.mLoadIcons();
			}	
		}


		/// <summary>
		/// Joins directory and file with a dot, so csIconsDir and "Save.ico" give
		/// "Briritor.Data.icons.Save.ico", and builds the icon from that embedded stream. The
		/// lookup is case-sensitive, so the name must match the embedded name exactly.
		/// </summary>
		private Icon moGetResourceIcon(string sDir, string sFile,Assembly oAsm){
			string s = string.Format("{0}.{1}",sDir,sFile);
			return new Icon(oAsm.GetManifestResourceStream(s));
		}
		/// <summary>
		/// Appends the icon and returns Count - 1 as its position. On the empty list the first call
		/// returns 0, the second 1, and so on.
		/// </summary>
		private int miAddIcon(Icon oIcon) {
			foImageList.Images.Add(oIcon);
			return foImageList.Images.Count - 1;
		}

		private void mLoadIcons() {
			Assembly oAsm = Assembly.GetExecutingAssembly();
            
			// The order of these loads does not matter; only the order of the miAddIcon calls
			// below decides the indexes.
			foIconCollapseAll	= moGetResourceIcon(csIconsDir, "CollapseAll.ico",oAsm);
			foIconDelete		= moGetResourceIcon(csIconsDir, "Delete.ico",oAsm);
			foIconInformation	= moGetResourceIcon(csIconsDir, "Information.ico",oAsm);
			foIconDialog		= moGetResourceIcon(csIconsDir, "Dialog.ico",oAsm);
			foIconEdit			= moGetResourceIcon(csIconsDir, "Edit.ico",oAsm);
			foIconExpandAll		= moGetResourceIcon(csIconsDir, "ExpandAll.ico",oAsm);
			foIconInsert		= moGetResourceIcon(csIconsDir, "Insert.ico",oAsm);
			foIconOptions		= moGetResourceIcon(csIconsDir, "Options.ico",oAsm);
			foIconProperties	= moGetResourceIcon(csIconsDir, "Properties.ico",oAsm);
			foIconSave			= moGetResourceIcon(csIconsDir, "Save.ico",oAsm);
			foIconDeviceScan	= moGetResourceIcon(csIconsDir, "DeviceScan.ico",oAsm);
			foIconDeviceProgram	= moGetResourceIcon(csIconsDir, "DeviceProgram.ico",oAsm);
			foIconFind			= moGetResourceIcon(csIconsDir, "Find.ico",oAsm);
			foIconFindNext		= moGetResourceIcon(csIconsDir, "FindNext.ico",oAsm);
			foIconFindPrev		= moGetResourceIcon(csIconsDir, "FindPrev.ico",oAsm);
			foIconSort			= moGetResourceIcon(csIconsDir, "Sort.ico",oAsm);
			foIconView			= moGetResourceIcon(csIconsDir, "View.ico",oAsm);
			foIconPrinter		= moGetResourceIcon(csIconsDir,"Printer.ico",oAsm);
			foIconReportCreate	= moGetResourceIcon(csIconsDir,"ReportCreate.ico",oAsm);
			foIconReportOpen	= moGetResourceIcon(csIconsDir,"ReportOpen.ico",oAsm);
			foIconConnect		= moGetResourceIcon(csIconsDir,"Connected.ico",oAsm);
			foIconDisconnect	= moGetResourceIcon(csIconsDir,"Disconnected.ico",oAsm);
			foIconInput			= moGetResourceIcon(csIconsDir,"Input.ico",oAsm);
			foIconOutput		= moGetResourceIcon(csIconsDir,"Output.ico",oAsm);
			foIconLocal			= moGetResourceIcon(csIconsDir,"Local.ico",oAsm);
			foIconFilter		= moGetResourceIcon(csIconsDir,"Filter.ico",oAsm);
			foIconRefreshFilter	= moGetResourceIcon(csIconsDir,"RefreshFilter.ico",oAsm);
			// This name begins in lower case, unlike the others. Because the lookup is
			// case-sensitive, it must stay as written unless the embedded file is renamed too.
			foIconNetworkConnection = moGetResourceIcon(csIconsDir,"networkConnections.ico",oAsm);
			foIconRediscovery	= moGetResourceIcon(csIconsDir,"DeviceRediscovery.ico",oAsm);
			foIconPassword		= moGetResourceIcon(csIconsDir,"Password.ico",oAsm);
			foIconHand			= moGetResourceIcon(csIconsDir,"Hand.ico",oAsm);
			foIconPen			= moGetResourceIcon(csIconsDir,"Pen.ico",oAsm);
			foIconSelection		= moGetResourceIcon(csIconsDir,"Selection.ico",oAsm);
			foIconPerson		= moGetResourceIcon(csIconsDir,"Person.ico",oAsm);
	
			// The list must exist before the first miAddIcon call adds to it. It keeps the default
			// ImageList size, so icons are stored at that size rather than their own.
			foImageList			= new ImageList();

			// The call order fixes the indexes: Insert gets 0, Edit 1, Save 2, DeviceScan 3, and
			// so on down to Person at 21. Inserting or reordering a call shifts every later index.
			giIconInsert		= miAddIcon(foIconInsert);
			giIconEdit			= miAddIcon(foIconEdit);
			giIconSave			= miAddIcon(foIconSave);
			giIconDeviceScan	= miAddIcon(foIconDeviceScan);
			giIconDelete		= miAddIcon(foIconDelete);
			giIconDeviceProgram	= miAddIcon(foIconDeviceProgram);
			giIconPrint			= miAddIcon(foIconPrinter);
			giIconReportCreate	= miAddIcon(foIconReportCreate);
			giIconReportOpen	= miAddIcon(foIconReportOpen);
			giIconConnect		= miAddIcon(foIconConnect);
			giIconDisconnect	= miAddIcon(foIconDisconnect);
			giIconInput			= miAddIcon(foIconInput);
			giIconOutput		= miAddIcon(foIconOutput);
			giIconLocal			= miAddIcon(foIconLocal);
			giIconFilter		= miAddIcon(foIconFilter);
			giIconRefreshFilter = miAddIcon(foIconRefreshFilter);
			giIconRediscovery = miAddIcon(foIconRediscovery);
			giIconPassword = miAddIcon(foIconPassword);
			giIconHand = miAddIcon(foIconHand);
			giIconPen = miAddIcon(foIconPen);
			giIconSelection = miAddIcon(foIconSelection);
			giIconPerson = miAddIcon(foIconPerson);
	
		}

		//-------- icons --------
		public Icon poIconCollapseAll			{get{return foIconCollapseAll;}}
		/// <summary>
		/// Each getter returns the same shared Icon object on every call, not a copy, so disposing
		/// it through one caller leaves it unusable for all the others.
		/// </summary>
		public Icon poIconDelete				{get{return foIconDelete;}}
		public Icon poIconInformation			{get{return foIconInformation;}}
		public Icon poIconDialog				{get{return foIconDialog;}}
		public Icon poIconPassword				{get{return foIconPassword;}}
		public Icon poIconEdit					{get{return foIconEdit;}}
		public Icon poIconExpandAll				{get{return foIconExpandAll;}}
		public Icon poIconInsert				{get{return foIconInsert;}}
		public Icon poIconOptions				{get{return foIconOptions;}}
		public Icon poIconProperties			{get{return foIconProperties;}}
		public Icon poIconSave					{get{return foIconSave;}}
		public Icon poIconDeviceScan			{get{return foIconDeviceScan;}}
		public Icon poIconView					{get{return foIconView;}}
		public Icon poIconDeviceProgram			{get{return foIconDeviceProgram;}}
		public Icon poIconFind					{get{return foIconFind;}}
		public Icon poIconFindNext				{get{return foIconFindNext;}}
		public Icon poIconFindPrev				{get{return foIconFindPrev;}}
		public Icon poIconSort					{get{return foIconSort;}}
		public Icon poIconPrinter				{get{return foIconPrinter;}}
		public Icon poIconReportCreate			{get{return foIconReportCreate;}}
		public Icon poIconReportOpen			{get{return foIconReportOpen;}}
		public Icon poIconConnect				{get{return foIconConnect;}}
		public Icon poIconDisconnect			{get{return foIconDisconnect;}}
		public Icon poIconRediscovery			{get{return foIconRediscovery;}}
		public Icon poIconInput					{get{return foIconInput;}}
		public Icon poIconOutput				{get{return foIconOutput;}}
		public Icon poIconLocal					{get{return foIconLocal;}}
		public Icon poIconFilter				{get{return foIconFilter;}}
		public Icon poIconRefreshFilter			{get{return foIconRefreshFilter;}}
		public Icon poIconNetworkConnection		{get{return foIconNetworkConnection;}}
		public Icon poIconPen					{get{return foIconPen;}}
		public Icon poIconHand					{get{return foIconHand;}}
		public Icon poIconSelection				{get{return foIconSelection;}}		
		public Icon poIconPerson				{get{return foIconPerson;}}		


		//-------- other --------
		public ImageList poImageList			{get{return foImageList;}}
	}
}
