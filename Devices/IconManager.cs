using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.IO;

namespace Devices
{
	/// <summary>
	/// Container of simple icons for device manager. Based on the ArrayList
	/// and ImageList.
	/// </summary>
	public class IconManager
	{
		/// <summary>
		/// Null when built with the parameterless constructor; images and names are kept either
		/// way.
		/// </summary>
		protected ImageList foImageList;
		/// <summary>
		/// foImages and foNames always grow together, so an index is valid for both and for the
		/// image list when present.
		/// </summary>
		protected ArrayList foImages;
		protected ArrayList foNames;

		/// <summary>
		/// Creates a new icon manager container with an image list.
		/// </summary>
		/// <param name="iWidth">Image lisz width.</param>
		/// <param name="iHeight">Image list height.</param>
		public IconManager(int iWidth, int iHeight)
		{
			foImageList = new ImageList();
			foImageList.ImageSize = new Size(iWidth, iHeight);
			foImages = new ArrayList();
			foNames = new ArrayList();

			// Called from the base constructor, so overrides run before the derived constructor
			// body; derived fields set by those overrides must not be reset there.
			mAddDefaultResourceIcons();
		}

		/// <summary>
		/// Creates a new icon container without an image list.
		/// </summary>
		public IconManager()
		{
			foImages = new ArrayList();
			foNames = new ArrayList();

			mAddDefaultResourceIcons();
		}

		/// <summary>
		/// The images list.
		/// </summary>
		public ImageList poImageList
		{
			get { return foImageList; }
		}

		/// <summary>
		/// The arraylist of the names, corresponding to the images.
		/// </summary>
		public ArrayList poNames
		{
			get { return foNames; }
		}

		/// <summary>
		/// Returns the image by its index.
		/// </summary>
		public Image this[int iIndex]
		{
			get { return ((Image)foImages[iIndex]); }
		}		

		/// <summary>
		/// Checks if specified files is alreay in icon manager. If not, loads it.
		/// </summary>
		/// <param name="sPathFileName">Path to the icon file (.ico).</param>
		public int giCheckAddIcon(string sPathFileName)
		{
			// Returns -1 for a null path, a missing file or any load error; a path already added
			// returns its earlier index without reloading.
			if (sPathFileName==null)
				return (-1);

			int iRetVal = giIndexByTag(sPathFileName);
			if (iRetVal!=-1)
				return (iRetVal);
			try
			{
                if (File.Exists(sPathFileName))
				{
					Icon oIco = new Icon(sPathFileName);
					return (giAddIcon(oIco, sPathFileName));
				}
				else
				{
					return (-1);
				}
			}
			catch
			{
				return (-1);
			}

		}

		/// <summary>
		/// Adds an icon.
		/// </summary>
		/// <param name="oIco">The icon to add.</param>
		/// <param name="sTag">A tag to associate.</param>
		public int giAddIcon(Icon oIco, string sTag)
		{
			if (foImageList!=null)
				foImageList.Images.Add(oIco);
			// A bitmap copy is kept, so the indexer works even without an image list.
			foImages.Add(oIco.ToBitmap());
			
			// The index returned by the name list is the index of the icon in all three lists.
			return (foNames.Add(sTag));
		}

		public int giAddResIcon(Assembly oAsm, string sResourceName)
		{
			Icon oIco = new Icon(oAsm.GetManifestResourceStream(sResourceName));
			// Resource icons are tagged with a leading underscore plus the resource name.
			return (giAddIcon(oIco, "_" + sResourceName));
		}

		public Icon goAddResIcon(Assembly oAsm, string sResourceName, out int iIndex)
		{
			Icon oIco = new Icon(oAsm.GetManifestResourceStream(sResourceName));
			iIndex = giAddIcon(oIco, "_" + sResourceName);
			return (oIco);
		}

		protected virtual void mAddDefaultResourceIcons()
		{
		}

		/// <summary>
		/// Returns index of the image with the specified tag. Returns -1 if not
		/// found.
		/// </summary>
		public int giIndexByTag(string sTag)
		{
			if (sTag == null)
				return (-1);
			// Linear, case-sensitive search; with duplicate tags the first index wins.
			for (int i=0; i<foNames.Count; i++)
				if (((string)foNames[i])==sTag)
					return (i);
			return (-1);
		}
	}

	/// <summary>
	/// Icon manager for parts. Used for controls in product group.
	/// </summary>
	public class IconPartManager : IconManager
	{
		public int iDefaultPartIconIndex;

		public IconPartManager(int iWidth, int iHeigth) : base (iWidth, iHeigth)
		{
		}

		protected override void mAddDefaultResourceIcons()
		{
			Assembly oAsm = Assembly.GetExecutingAssembly();
			iDefaultPartIconIndex = giAddResIcon(oAsm, "Devices.icons.Default_48x48.ico");
		}
	}

	/// <summary>
	/// Icon manager for small icons (16x16).
	/// </summary>
	public class IconSmallManager : IconManager
	{
		/// <summary>
		/// Index of the default device icon (from resource "Devices.icons.Default_16x16.ico")
		/// in the <see cref="foImageList" />.
		/// </summary>
		public int iDefaultDeviceIconIndex;
		/// <summary>
		/// Index of the default part icon (from resource "Devices.icons.Default_16x16.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iDefaultPartIconIndex;
		/// <summary>
		/// Index of the default icon for the root node of topology view (from resource
		/// "Devices.icons.topologyroot.ico") in <see cref="foImageList" />.
		/// </summary>
		public int iDefaultSmallTopologyRootIconIndex;
		/// <summary>
		/// Index of the default icon for the topology view (from resource "Devices.icons.topology.ico")
		/// in <see cref="foImageList" />.
		/// </summary>
		public int iDefaultSmallTopologyIconIndex;
		/// <summary>
		/// Index of the small link icon (from resource "Devices.icons.icolink.ico") in 
		/// <see cref="foImageList" />
		/// </summary>
		public int iSmallLinkIconIndex;
		/// <summary>
		/// Index of the small battery icon (from resource "Devices.icons.battery.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallBatteryIconIndex;
		/// <summary>
		/// Index of the small power icon (from resource "Devices.icons.power.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallPowerIconIndex;
		/// <summary>
		/// Index of the small program no icon (from resource "Devices.icons.ProgramNo.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallProgramNo;
		/// <summary>
		/// Index of the small program yes icon (from resource "Devices.icons.ProgramYes.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallProgramYes;
		/// <summary>
		/// Index of the small lock icon (from resource "Devices.icons.Locked.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallLocked;
		/// <summary>
		/// The small lock icon.
		/// </summary>
		public Icon poLock { get{ return(foLock); } }
		/// <summary>
		/// Index of the small unlock icon (from resource "Devices.icons.Unlocked.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallUnlocked;
		/// <summary>
		/// The unlocked icon.
		/// </summary>
		public Icon poUnlock { get{ return(foUnlock); } }
		/// <summary>
		/// Index of the small unsupported icon (from resource "Devices.icons.Unsupported.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallUnsupported;
		/// <summary>
		/// Index of the small unknown (from resource "Devices.icons.Unknown.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallUnknown;
		/// <summary>
		/// Index of the small properties icon (from resource "Devices.icons.properties.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallProperties;
		/// <summary>
		/// The properties icon.
		/// </summary>
		public Icon poProperties { get{ return(foProperties); } }
		/// <summary>
		/// Index of the small help icon (from resource "Devices.icons.Help.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallHelp;
		/// <summary>
		/// The help icon.
		/// </summary>
		public Icon poHelp { get{ return(foHelp); } }
		/// <summary>
		/// Index of the small input function (from resource "Devices.icons.Input.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallInputFunction;
		/// <summary>
		/// The input function icon.
		/// </summary>
		public Icon poInputFunction { get {return (foInputFunction); } }
		/// <summary>
		/// Index of the small output function (from resource "Devices.icons.Output.ico") in
		/// <see cref="foImageList" />. 
		/// </summary>
		public int iSmallOutputFunction;
		/// <summary>
		/// The output function icon.
		/// </summary>
		public Icon poOutputFunction { get {return (foOutputFunction); } }
		/// <summary>
		/// Index of the small local function (from resource "Devices.icons.Local.ico") in 
		/// <see cref="foImageList" />.
		/// </summary>
		public int iSmallLocalFunction;
		/// <summary>
		/// The local function icon.
		/// </summary>
		public Icon poLocalFunction { get {return (foLocalFunction); } }

		private Icon foLock = null;
		private Icon foUnlock = null;
		private Icon foProperties = null;
		private Icon foHelp = null;
		private Icon foInputFunction = null;
		private Icon foOutputFunction = null;
		private Icon foLocalFunction = null;

		/// <summary>
		/// Creates new instance of the icon manager for small icon. Loads also the resources.
		/// </summary>
		/// <param name="iWidth">The name suggests for itself.</param>
		/// <param name="iHeigth">The name suggests for itself.</param>
		public IconSmallManager(int iWidth, int iHeigth) : base (iWidth, iHeigth)
		{
		}

		protected override void mAddDefaultResourceIcons()
		{
			Assembly oAsm = Assembly.GetExecutingAssembly();
			iDefaultPartIconIndex = giAddResIcon(oAsm, "Devices.icons.Default_16x16.ico");
			// Device and part share the same default small icon.
			iDefaultDeviceIconIndex = iDefaultPartIconIndex;
			// Indexes depend on this order; each call appends, so for example the default icon
			// gets 0 and topologyroot 1.
			iDefaultSmallTopologyRootIconIndex = giAddResIcon(oAsm, "Devices.icons.topologyroot.ico");
			iDefaultSmallTopologyIconIndex = giAddResIcon(oAsm, "Devices.icons.topology.ico");
			iSmallLinkIconIndex = giAddResIcon(oAsm, "Devices.icons.icolink.ico");
			iSmallBatteryIconIndex = giAddResIcon(oAsm, "Devices.icons.battery.ico");
			iSmallPowerIconIndex = giAddResIcon(oAsm, "Devices.icons.power.ico");
			iSmallProgramNo = giAddResIcon(oAsm, "Devices.icons.ProgramNo.ico");
			iSmallProgramYes  = giAddResIcon(oAsm, "Devices.icons.ProgramYes.ico");
			// These icons are kept as objects too, for callers that need an Icon rather than an
			// index.
			foLock = goAddResIcon(oAsm, "Devices.icons.Locked.ico", out iSmallLocked);
			foUnlock = goAddResIcon(oAsm, "Devices.icons.Unlocked.ico", out iSmallUnlocked);
			iSmallUnsupported = giAddResIcon(oAsm, "Devices.icons.Unsupported.ico");
			iSmallUnknown = giAddResIcon(oAsm, "Devices.icons.Unknown.ico");
			foProperties = goAddResIcon(oAsm, "Devices.icons.properties.ico", out iSmallProperties);
			foHelp = goAddResIcon(oAsm, "Devices.icons.Help.ico", out iSmallHelp);
			foInputFunction = goAddResIcon(oAsm, "Devices.icons.Input.ico", out iSmallInputFunction);
			foOutputFunction = goAddResIcon(oAsm, "Devices.icons.Output.ico", out iSmallOutputFunction);
			foLocalFunction = goAddResIcon(oAsm, "Devices.icons.Local.ico", out iSmallLocalFunction);
		}
	}

	/// <summary>
	/// Icons manager for device images.
	/// </summary>
	public class IconDeviceManager : IconManager
	{
		/// <summary>
		/// Index of the resource "Devices.icons.Default_32x32.ico" (default device icon)]
		/// in the <see cref="foImageList" />.
		/// </summary>
		public int iDefaultDeviceIconIndex;

		/// <summary>
		/// Creates a new instance of icon manager for device images of specified sizes.
		/// </summary>
		public IconDeviceManager(int iWidth, int iHeigth) : base (iWidth, iHeigth)
		{
		}

		protected override void mAddDefaultResourceIcons()
		{
			Assembly oAsm = Assembly.GetExecutingAssembly();
			iDefaultDeviceIconIndex = giAddResIcon(oAsm, "Devices.icons.Default_32x32.ico");
		}
	}

	/// <summary>
	/// Contains static collection (array) of the different sizes iconmanagers.
	/// </summary>
	public class IconManagers
	{
		/// <summary>
		/// Returns the corresponding icon manager by its size.
		/// </summary>
		/// <param name="iSize">The size of icons.</param>
		/// <returns>Null if size unknown.</returns>
		public static IconManager goGetByIconSize(int iSize)
		{
			// Only 16, 32 and 48 are known; any other size gives null.
			IconManager oRetVal = null;
			switch (iSize)
			{
				case 16:
					oRetVal = oSmall;
					break;
				case 32:
					oRetVal = oDeviceLarge;
					break;
				case 48:
					oRetVal = oLarge;
					break;

			}
			return (oRetVal);
		}

		/// <summary>
		/// The icon manager for small icons.
		/// </summary>
		public static IconSmallManager oSmall = new IconSmallManager(16, 16);
		/// <summary>
		/// The icon manager for device images.
		/// </summary>
		public static IconDeviceManager oDeviceLarge = new IconDeviceManager(32, 32);
		/// <summary>
		/// The icon manager for control images.
		/// </summary>
		public static IconPartManager oLarge = new IconPartManager(48, 48);
	}
}
