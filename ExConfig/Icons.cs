/*
 * Loads every icon the application uses from resources embedded in the assembly, once, at
 * construction, and exposes each icon through a read-only property. Eighteen of these icons are
 * also placed into a single ImageList. The public gi fields hold each icon's index in that list,
 * so controls such as a TreeView can refer to images by number. The remaining icons, such as find,
 * sort, view, options, properties and expand/collapse, are reachable only through their
 * properties. Because all loading happens in the constructor, one missing resource makes
 * construction of the whole object fail.
 */
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace ExConfig
{
	/// <summary>
	/// Icons management.
	/// Load all used icons and make it accessible.
	/// </summary>
	public class Icons
	{
		// Name of the directory where all icons are stored.
		// Icons are stored as resources. When retrieving you need to provide 
		// a path in the form like "<base namespace>.<icon directory>.<icon.ico>"
		// i.e. "ExConfig.icons.Delete.ico"
		private const string csIconsDir = "ExConfig.icons";
		// The icons
		private Icon foIconEdit;
		private Icon foIconInsert;
		private Icon foIconDelete;
		private Icon foIconExpandAll;
		private Icon foIconCollapseAll;
		private Icon foIconSave;
		private Icon foIconProperties;
		private Icon foIconDialog;
		private Icon foIconOptions;
		private Icon foIconInformation;
        private Icon foIconView;
        private Icon foIconDeviceScan;
        private Icon foIconDeviceProgram;
        private Icon foIconFind;
        private Icon foIconFindNext;
        private Icon foIconFindPrev;
        private Icon foIconSort;
        private Icon foIconPrinter;
        private Icon foIconReportCreate;
        private Icon foIconReportOpen;
        private Icon foIconConnect;
        private Icon foIconDisconnect;
        private Icon foIconInput;
        private Icon foIconOutput;
        private Icon foIconLocal;
        private Icon foIconFilter;
        private Icon foIconRefreshFilter;
        private Icon foIconNetworkConnection;
        private Icon foIconRediscovery;
        private Icon foIconPassword;

        // Indexes in the image list
        public int giIconSave;
        /// <summary>
        /// Every gi field is only meaningful as an index into poImageList. Its value must equal the
        /// position at which mLoadIcons adds the matching icon, because ImageList numbers images by
        /// insertion order.
        /// </summary>
        public int giIconInsert;
        public int giIconEdit;
        public int giIconDeviceScan;
        public int giIconDelete;
        public int giIconDeviceProgram;
        public int giIconPrint;
        public int giIconReportCreate;
        public int giIconReportOpen;
        public int giIconConnect;
        public int giIconDisconnect;
        public int giIconInput;
        public int giIconOutput;
        public int giIconLocal;
        public int giIconFilter;
        public int giIconRefreshFilter;
        public int giIconRediscovery;
        public int giIconPassword;
        // Image List for easy use with i.e. TreeView
        private ImageList foImageList;

        /// <summary>
        /// All icons and the image list are built here, so they exist for the whole lifetime of the
        /// object and no property can return an icon that has not been loaded yet.
        /// </summary>
        public Icons()
		{
			this.mLoadIcons();			
		}

		private Icon moGetResourceIcon( string sDir, string sFile, Assembly oAsm )
		{
			string sResource = string.Format( "{0}.{1}", sDir, sFile );
			Icon oIcon = new Icon( oAsm.GetManifestResourceStream( sResource ) );

			return oIcon;
		}

		private void mLoadIcons()
		{
			// Resources are looked up in the assembly containing this code, so every icon file
			// named below must be embedded in that same assembly.
			Assembly oExAssembly = Assembly.GetExecutingAssembly();

			// Load Icons
			this.foIconCollapseAll	= this.moGetResourceIcon( csIconsDir, "CollapseAll.ico", oExAssembly );
			this.foIconDelete		= this.moGetResourceIcon( csIconsDir, "Delete.ico", oExAssembly ); 
			this.foIconInformation	= this.moGetResourceIcon( csIconsDir, "Information.ico", oExAssembly );
			this.foIconDialog		= this.moGetResourceIcon( csIconsDir, "Dialog.ico", oExAssembly );
			this.foIconEdit			= this.moGetResourceIcon( csIconsDir, "Edit.ico", oExAssembly );
			this.foIconExpandAll	= this.moGetResourceIcon( csIconsDir, "ExpandAll.ico", oExAssembly );
			this.foIconInsert		= this.moGetResourceIcon( csIconsDir, "Insert.ico", oExAssembly );
			this.foIconOptions		= this.moGetResourceIcon( csIconsDir, "Options.ico", oExAssembly );
			this.foIconProperties	= this.moGetResourceIcon( csIconsDir, "Properties.ico", oExAssembly );
			this.foIconSave			= this.moGetResourceIcon( csIconsDir, "Save.ico", oExAssembly );
            this.foIconDeviceScan   = this.moGetResourceIcon( csIconsDir, "DeviceScan.ico", oExAssembly );
            this.foIconDeviceProgram= this.moGetResourceIcon( csIconsDir, "DeviceProgram.ico", oExAssembly );
            this.foIconFind         = this.moGetResourceIcon( csIconsDir, "Find.ico", oExAssembly );
            this.foIconFindNext     = this.moGetResourceIcon( csIconsDir, "FindNext.ico", oExAssembly );
            this.foIconFindPrev     = this.moGetResourceIcon( csIconsDir, "FindPrev.ico", oExAssembly );
            this.foIconSort         = this.moGetResourceIcon( csIconsDir, "Sort.ico", oExAssembly );
            this.foIconView         = this.moGetResourceIcon( csIconsDir, "View.ico", oExAssembly );
            this.foIconPrinter      = this.moGetResourceIcon( csIconsDir, "Printer.ico", oExAssembly );
            this.foIconReportCreate = this.moGetResourceIcon( csIconsDir, "ReportCreate.ico", oExAssembly );
            this.foIconReportOpen   = this.moGetResourceIcon( csIconsDir, "ReportOpen.ico", oExAssembly );
            // Resource file names do not always follow the field names. The connect and disconnect
            // icons come from Connected.ico and Disconnected.ico, the rediscovery icon from
            // DeviceRediscovery.ico, and the network icon from the lower-case
            // networkConnections.ico.
            this.foIconConnect      = this.moGetResourceIcon( csIconsDir, "Connected.ico", oExAssembly );
            this.foIconDisconnect   = this.moGetResourceIcon( csIconsDir, "Disconnected.ico", oExAssembly );
            this.foIconInput        = this.moGetResourceIcon( csIconsDir, "Input.ico", oExAssembly );
            this.foIconOutput       = this.moGetResourceIcon( csIconsDir, "Output.ico", oExAssembly );
            this.foIconLocal        = this.moGetResourceIcon( csIconsDir, "Local.ico", oExAssembly );
            this.foIconFilter       = this.moGetResourceIcon( csIconsDir, "Filter.ico", oExAssembly );
            this.foIconRefreshFilter  = this.moGetResourceIcon( csIconsDir, "RefreshFilter.ico", oExAssembly );
            this.foIconNetworkConnection = this.moGetResourceIcon( csIconsDir, "networkConnections.ico", oExAssembly );
            this.foIconRediscovery  = this.moGetResourceIcon( csIconsDir, "DeviceRediscovery.ico", oExAssembly );
            this.foIconPassword     = this.moGetResourceIcon( csIconsDir, "Password.ico", oExAssembly );

            // The image list is created only after every icon has loaded, so it never holds a
            // partial set.
            this.foImageList = new ImageList();

            // Add Icons to the image list and remember its position there
            this.giIconInsert = 0;
            // Each index is assigned just before its Add call. ImageList gives the first image
            // index 0 and each later image the next number, so the constants 0 to 17 hold only
            // while this sequence keeps its order. Inserting an icon in the middle shifts every
            // later position, and the stored numbers would then select the wrong images.
            this.foImageList.Images.Add( this.foIconInsert );
            this.giIconEdit = 1;
            this.foImageList.Images.Add( this.foIconEdit );
            this.giIconSave = 2;
            this.foImageList.Images.Add( this.foIconSave );
            this.giIconDeviceScan = 3;
            this.foImageList.Images.Add( this.foIconDeviceScan );
            this.giIconDelete = 4;
            this.foImageList.Images.Add( this.foIconDelete ); 
            this.giIconDeviceProgram = 5;
            this.foImageList.Images.Add( this.foIconDeviceProgram );
            this.giIconPrint = 6;
            // giIconPrint is the index of the printer icon; here the index name and the field name
            // differ.
            this.foImageList.Images.Add( foIconPrinter );
            this.giIconReportCreate = 7;
            this.foImageList.Images.Add( foIconReportCreate );
            this.giIconReportOpen = 8;
            this.foImageList.Images.Add( foIconReportOpen );
            this.giIconConnect = 9;
            this.foImageList.Images.Add( foIconConnect );
            this.giIconDisconnect = 10;
            this.foImageList.Images.Add( foIconDisconnect );
            this.giIconInput = 11;
            this.foImageList.Images.Add( foIconInput );
            this.giIconOutput = 12;
            this.foImageList.Images.Add( foIconOutput );
            this.giIconLocal = 13;
            this.foImageList.Images.Add( foIconLocal );
            this.giIconFilter = 14;
            this.foImageList.Images.Add( foIconFilter );
            this.giIconRefreshFilter = 15;
            this.foImageList.Images.Add( foIconRefreshFilter );
            this.giIconRediscovery = 16;
            this.foImageList.Images.Add( foIconRediscovery );
            // Add a password icon for passwords
            this.giIconPassword = 17;
            // Password is added last, so the list holds eighteen images with indexes 0 to 17.
            this.foImageList.Images.Add( foIconPassword );
        }
		#region Properties
		/// <summary>
		/// Each property returns the Icon instance held by this object, so every caller receives
		/// the same object on each access.
		/// </summary>
		public Icon poIconCollapseAll
		{
			get{ return this.foIconCollapseAll; }
		}

		public Icon poIconDelete
		{
			get{ return this.foIconDelete; }
		}

		public Icon poIconInformation
		{
			get{ return this.foIconInformation; }
		}
		public Icon poIconDialog
		{
			get{ return this.foIconDialog; }
		}
		public Icon poIconPassword
		{
			get{ return this.foIconPassword; }
		}
		public Icon poIconEdit
		{
			get{ return this.foIconEdit; }
		}
		public Icon poIconExpandAll
		{
			get{ return this.foIconExpandAll; }
		}
		public Icon poIconInsert
		{
			get{ return this.foIconInsert; }
		}

		public Icon poIconOptions
		{
			get{ return this.foIconOptions; }
		}

		public Icon poIconProperties
		{
			get{ return this.foIconProperties; }
		}

		public Icon poIconSave
		{
			get{ return this.foIconSave; }
		}

        public Icon poIconDeviceScan
        {
            get { return this.foIconDeviceScan; }
        }

        public Icon poIconView
        {
            get { return this.foIconView; }
        }

        public Icon poIconDeviceProgram
        {
            get { return this.foIconDeviceProgram; }
        }
        public Icon poIconFind
        {
            get { return this.foIconFind; }
        }
        public Icon poIconFindNext
        {
            get { return this.foIconFindNext; }
        }
        public Icon poIconFindPrev
        {
            get { return this.foIconFindPrev; }
        }
        public Icon poIconSort
        {
            get { return this.foIconSort; }
        }
        public Icon poIconPrinter
        {
            get { return this.foIconPrinter; }
        }
        public Icon poIconReportCreate
        {
            get { return this.foIconReportCreate; }
        }
        public Icon poIconReportOpen
        {
            get { return this.foIconReportOpen; }
        }
        public Icon poIconConnect
        {
            get { return this.foIconConnect; }
        }
        public Icon poIconDisconnect
        {
            get { return this.foIconDisconnect; }
        }
        public Icon poIconRediscovery
        {
            get { return this.foIconRediscovery; }
        }
        public Icon poIconInput
        {
            get { return this.foIconInput; }
        }
        public Icon poIconOutput
        {
            get { return this.foIconOutput; }
        }
        public Icon poIconLocal
        {
            get { return this.foIconLocal; }
        }
        public Icon poIconFilter
        {
            get { return this.foIconFilter; }
        }
        public Icon poIconRefreshFilter
        {
            get { return this.foIconRefreshFilter; }
        }
        /// <summary>
        /// The network connection icon has a property but no image list index, so it cannot be used
        /// by number through poImageList.
        /// </summary>
        public Icon poIconNetworkConnection
        {
            get { return this.foIconNetworkConnection; }
        }

		/// <summary>
		/// All controls that use this list share the same ImageList, and the gi fields are the
		/// valid indexes into it.
		/// </summary>
		public ImageList poImageList
		{	
			get{ return this.foImageList; }		
		}
		#endregion Properties
	}
}
