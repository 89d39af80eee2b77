/*
 * Provides a device parameter that shows up as a button rather than a value editor.
 * gLoadFromDvcXml reads, from an extraslidetest child node, the names of six other parameters: FTP
 * server, path, user, password, picture prefix and picture type. gAssign copies those names
 * between instances. When the button is clicked, the names are looked up in the owner's
 * poUsedParams, and the current values are passed to frmSlideTester.gShowDialog.
 */
using System;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Devices.Central
{
    public class DeviceParamSlideTest : DeviceParam
    {
        public static string psLblFtpFiles = "FTP files";
        private const string csLblFtpFiles = "FTP files";

        public static string psLblImagePreview = "Image preview";
        private const string csLblImagePreview = "Image preview";

        public static string psFtpCannotConnect = "Can't connect to remote server";
        private const string csFtpCannotConnect = "Can't connect to remote server";

	    /// <summary>
	    /// These fields hold keys into poOwner.poUsedParams, not the values themselves, so the
	    /// dialog receives whatever those parameters contain at the moment of the click.
	    /// </summary>
	    protected string fsParFtp;
	    protected string fsParPath;
	    protected string fsParUser;
	    protected string fsParPassword;
	    protected string fsParPictPrefix;
	    protected string fsParPictType;

		// Class methods
		public DeviceParamSlideTest()
		{
		}

		// Overrides

		public override void gLoadFromDvcXml( XmlNode oPartNode, bool bLocalizeOnly )
		{
			base.gLoadFromDvcXml( oPartNode, bLocalizeOnly );
			XmlNode slidetestNode;

			slidetestNode = oPartNode["extraslidetest"];
			// Without an extraslidetest node the keys stay null, mLoadDefault is skipped, and only
			// the base load has taken effect.
			if( slidetestNode == null )
				return;

			fsParFtp = Lib.gsXmlNodeAttr( slidetestNode, "ftp", "parameter" );
			fsParPath = Lib.gsXmlNodeAttr( slidetestNode, "path", "parameter" );
			fsParUser = Lib.gsXmlNodeAttr( slidetestNode, "user", "parameter" );
			fsParPassword = Lib.gsXmlNodeAttr( slidetestNode, "password", "parameter" );
			fsParPictPrefix = Lib.gsXmlNodeAttr( slidetestNode, "pictureprefix", "parameter" );
			fsParPictType = Lib.gsXmlNodeAttr( slidetestNode, "picturetype", "parameter" );

			mLoadDefault(slidetestNode, bLocalizeOnly);
		}

        /// <summary>
        /// No separate label is needed because the button created in goCreateControl shows psName
        /// as its own text.
        /// </summary>
        public override bool gbNeedLabel()
		{
			return false;
		}

		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			Button button;

			button = new Button();
			button.Width = 200;
			button.Height = 23;
			button.Text = psName;
			button.FlatStyle = FlatStyle.System;

			button.Click += new EventHandler(mButtonClicked);
			
			return button;
		}

		private void mButtonClicked( object sender, EventArgs args )
		{
			// The picture type parameter is cast to DeviceParamSelection. Its stored value is
			// matched against its items, and the matching item's sValue is passed on, or an empty
			// string if nothing matches.
			DeviceParamSelection types = (DeviceParamSelection)poOwner.poUsedParams[fsParPictType];
			string sType = Lib.gsObjectToString( types.poValue, "" );
			ParamItemSel item = types.goFindItem( sType );
			string sTypeValue = "";
			if( item != null )
				sTypeValue = item.sValue;
			frmSlideTester.gShowDialog
				(
				psName,
				Lib.gsObjectToString( poOwner.poUsedParams[fsParFtp].poValue, "" ),
				Lib.gsObjectToString( poOwner.poUsedParams[fsParPath].poValue, "" ),
				Lib.gsObjectToString( poOwner.poUsedParams[fsParUser].poValue, "" ),
				Lib.gsObjectToString( poOwner.poUsedParams[fsParPassword].poValue, "" ),
				Lib.gsObjectToString( poOwner.poUsedParams[fsParPictPrefix].poValue, "" ),
				sTypeValue
				);
		}

		public override void gAssign( DeviceParam oParam, bool bLocalizeOnly )
		{
			base.gAssign( oParam, bLocalizeOnly );

			// Keys are copied only from another DeviceParamSlideTest; any other source receives
			// only the base assignment.
			if( !(oParam is DeviceParamSlideTest) )
				return;

			DeviceParamSlideTest webslider = oParam as DeviceParamSlideTest;
			fsParFtp = webslider.fsParFtp;
			fsParPath = webslider.fsParPath;
			fsParUser = webslider.fsParUser;
			fsParPassword = webslider.fsParPassword;
			fsParPictPrefix = webslider.fsParPictPrefix;
			fsParPictType = webslider.fsParPictType;
		}

		/// <summary>
		/// This parameter stores no value of its own, so loading from XML and setting values do
		/// nothing, the control never counts as empty, and its check always passes.
		/// </summary>
		public override void gValueFromXml( XmlNode oXmlNode, bool bLoadingDefault )
		{
		}

		public override bool gbEmptyControl( Control oControl, ref Control oFocusedControl )
		{
			return false;
		}

		public override void gSetValue( Control oControl )
		{
		}

		public override bool gbCheckValue( Control oControl, ref Control oFocusedControl )
		{
			return true;
		}
	}
}
