using System;
using System.Xml;

namespace Devices
{
	//=====================================================================================
	/// <summary>
	/// DeviceDetails
	/// </summary>
	public class DevicePartDetail
	{
		//---------- constants ----------

		private static string fsMsgDvcErrorNoId 
			= "Detail [{0}] of device part [{1}] has no ID.";
		private static string fsMsgDvcErrorAddressCount 
			= "Wrong address count format [{0}] in detail [{1}] of device part [{2}]. Address count must be positive integer number.";
		private static string fsMsgDvcErrorExceededAddressCount
			= "Exceeded address count [{0}] in detail [{1}] of device part [{2}]. Maximal address count is [{3}].";
		private static string fsMsgUknownFunction
			= "Found undefined function [{0}] in detail [id={2} - {1}], .";

		// XML nodes structure
		private const string	csXmlNodeDetail				= "partdetail";
		public const string		csXmlNodeDetailName			= "name";
		private const string	csXmlNodeDetailOutFunction	= "outfunction";
		private const string	csXmlNodeDetailInFunction	= "infunction";
		private const string	csXmlNodeDetailSize			= "size";
		private const string	csXmlNodeDetailAddressCount	= "addresscount";
		// XML attributs structure
		public const string		csXmlAttrId					= "id";
		private const string	csXmlAttrValue				= "value";
    
		// project XML secitons
		public const string		csXmlProjectDetail			= "detail";
		// project XML values
		public const string		csXmlProjectDetailId		= "id";
		public const string		csXmlProjectDetailAddresses	= "addresses";
		public const string		csXmlProjectDetailAddress	= "address";
		public const string		csXmlProjectDetailTitle		= "title";	// titel if opened in edit or scan dialog

		private const int		ciMaxAddressCount	= 20;	// maximal count of addresses in one detail
		private const int		ciEmptyAddress		= 0;	// empty address constant
		private const string 	csFeedbackSuffix 	= "feedback";

		// private members
		private string 			fsId;
		private string 			fsName;
		private bool 			fbActive = true;				// detail is active
		private DeviceFunction	foInFunction;			// function linked to HW part
		private DeviceFunction	foOutFunction;			// output function
		private string			fsTag;
		private string			fsSize;					// size of dataitem. i.e. [8] [32] [16] ...
		private int				fiAddressCount;			// count of addresses of this "Dvc" function
		private ushort[]			faiAddresses;			// addresses of this "Dvc" function
		private DevicePart		foOwner;				// owner device part
		private string			fsTitle;				// title for scan and edit dialogs
		private DependencyPartDetail foDependency;
    
		//---------- properties ----------
    
		/// <summary>
		/// ID.
		/// </summary>
		public string					psId
		{
			get	{ return fsId; }
			set{ fsId = value; }
		}
    
		/// <summary>
		/// Name.
		/// </summary>
		public string					psName
		{
			get	{ return fsName; }
			set{ fsName = value; }
		}

		/// <summary>
		/// In-function
		/// </summary>
		public DeviceFunction	poInFunction
		{
			get	{ return foInFunction; }
			set{ foInFunction = value; }
		}

		/// <summary>
		/// Out-function
		/// </summary>
		public DeviceFunction	poOutFunction
		{
			get	{ return foOutFunction; }
			set{ foOutFunction = value; }
		}

		/// <summary>
		/// Tag.
		/// </summary>
		public string					psTag
		{
			get	{ return fsTag; }
			set{ fsTag = value; }
		}

		/// <summary>
		/// Size.
		/// </summary>
		public string					psSize
		{
			get	{ return fsSize; }
			set{ fsSize = value; }
		}

		/// <summary>
		/// Address count.
		/// </summary>
		public int						piAddressCount
		{
			get	{ return fiAddressCount; }
			set{ fiAddressCount = value; }
		}

		/// <summary>
		/// Addresses. Addresses assigned to this detail.
		/// </summary>
		public ushort[]					paiAddresses
		{
			// The array is created by gInit or the copy constructor; before either it is null and
			// every address method fails.
			get	{ return faiAddresses; }
		}

		/// <summary>
		/// Detail is active.
		/// </summary>
		public bool					pbActive
		{
			get	{ return fbActive; }
			set
			{
				if( fbActive != value )
				{
					fbActive = value;
					// The owner is told only on a real change, so setting the same value twice
					// raises nothing.
					poOwner.gInvokeDetailActivateChanged( this );
				}
			}
		}

		/// <summary>
		/// Dependency.
		/// </summary>
		public DependencyPartDetail		poDependency
		{
			get	{ return foDependency; }
		}

		/// <summary>
		/// Owner device.
		/// </summary>
		public DevicePart poOwner
		{
			get	{ return foOwner; }
		}

		/// <summary>
		/// Title.
		/// </summary>
		public string					psTitle
		{
			get	{ return fsTitle; }
			set{ fsTitle = value; }
		}
    
		//---------- construction interface ----------
    
		/// <summary>
		/// The constructor.
		/// </summary>
		public DevicePartDetail( DevicePart oOwner )
		{
			// Every detail needs an owner; pbActive and the loaders use it without a null check.
			if( oOwner == null )
				throw new Exception("Owner can't be null");

			foDependency	= new DependencyPartDetail(this);
			foOwner = oOwner;
		}

		/// <summary>
		/// The constructor
		/// </summary>
		public DevicePartDetail( DevicePart oOwner , DevicePartDetail oTemplate )
		{
			if( oOwner == null )
				throw new Exception("Owner can't be null");

			// Functions are shared by reference with the template.
			foInFunction			= oTemplate.poInFunction;
			foOutFunction			= oTemplate.poOutFunction;
			fsId			= oTemplate.psId;
			fsName			= oTemplate.psName;
			fsTag			= oTemplate.psTag;
			fsSize			= oTemplate.psSize;
			fiAddressCount	= oTemplate.piAddressCount;
			fsTitle			= oTemplate.psTitle;

			// Addresses are copied into a new array so later edits on this detail do not change
			// the template.
			faiAddresses		= new ushort[	oTemplate.paiAddresses.Length	];
			oTemplate.paiAddresses.CopyTo(	faiAddresses, 0	);

			// The dependency object is shared with the template, not copied, so it still refers
			// back to the template detail.
			foDependency	= oTemplate.foDependency;

			foOwner = oOwner;

		}
    
        /// <summary>
        /// initialize
        /// </summary>
		public void gInit()
		{
			//init Content
			faiAddresses		= new ushort[ fiAddressCount ];
			// Entries are set to zero, the empty-address value, so every slot starts unassigned.
			for( int i=0; i<fiAddressCount; i++ )
				faiAddresses[ i ] = ciEmptyAddress;
		}

		/// <summary>
		/// Detects if part is feadback.
		/// </summary>
		public bool gbIsFeedback()
		{
			if( Quabemex.Lib.gbNullOrEmpty( psId ) )
				return false;

			// IndexOf greater than zero, not zero or more, so an ID that merely starts with
			// "feedback" does not count; only a base ID followed by the suffix does.
			return psId.IndexOf( csFeedbackSuffix ) > 0;
		}

		/// <summary>
		/// Returns feedback.
		/// </summary>
		public DevicePartDetail goGetFeedback()
		{
			if( poOwner == null || poOwner.poDetails == null )
				return null;

			// A feedback detail is looked up by appending the suffix to this ID, e.g. "out1" looks
			// for "out1feedback" among the owner's details; null if none exists.
			return poOwner.poDetails[ psId + csFeedbackSuffix ];
		}
    
        /// <summary>
        /// Loads data from XML device file node
        /// </summary>
		public bool	gbSetData( XmlNode oNode, DevicePart oPart )
		{
			if( oNode.Name != csXmlNodeDetail )
				return false;


			// retrieve values
			string sName = Quabemex.Lib.gsXmlNodeAttr( oNode, csXmlNodeDetailName, csXmlAttrValue );
			string sNameUnknown = (Quabemex.Lib.gbNullOrEmpty(sName) ? "unknown" : sName );
			string sId		= Quabemex.Lib.gsXmlAttr(		oNode, csXmlAttrId);
			// A missing ID is fatal, while a missing name only makes the method return false
			// below.
			if( Quabemex.Lib.gbNullOrEmpty(sId) )
				throw new ExceptionDevice( string.Format( fsMsgDvcErrorNoId, 
					sNameUnknown, oPart.psName ) );

			if( Quabemex.Lib.gbNullOrEmpty(sId) || Quabemex.Lib.gbNullOrEmpty(sName) )
				return false;

			string		sOutFunction = Quabemex.Lib.gsXmlNodeAttr( oNode, csXmlNodeDetailOutFunction, csXmlAttrId	);
			string		sInFunction = Quabemex.Lib.gsXmlNodeAttr(	oNode, csXmlNodeDetailInFunction, csXmlAttrId	);
			string		sSize = Quabemex.Lib.gsXmlNodeAttr(		oNode, csXmlNodeDetailSize, csXmlAttrValue		);
			string		sAddressCount = Quabemex.Lib.gsXmlNodeAttr(oNode, csXmlNodeDetailAddressCount, csXmlAttrValue		);

			//make data Items
			fsId			= sId;
			fsName			= sName;
			fsSize			= sSize;

			// Dependencies are loaded before the address count is checked, so they are read even
			// if a later check throws.
			foDependency.gLoadFromDvc( oNode["dependencies"], poOwner.poOwner , poOwner.psId );

			// Address count
			if( Quabemex.Lib.gbNullOrEmpty( sAddressCount ) )
			{
				fiAddressCount = 0;
			}
			else
			{
				// Non-numeric text becomes -1 and is rejected with the negatives; zero is allowed.
				int iAddressCount = Quabemex.Lib.giStrToIntDef( sAddressCount , -1 );
				if( iAddressCount < 0 )
					throw new ExceptionDevice( string.Format(
						fsMsgDvcErrorAddressCount,
						sAddressCount,
						sNameUnknown, 
						oPart.psName ) );

				// The count is capped at twenty addresses per detail.
				if( iAddressCount > ciMaxAddressCount )
					throw new ExceptionDevice( string.Format(
						fsMsgDvcErrorExceededAddressCount,
						iAddressCount,
						sNameUnknown, 
						oPart.psName, 
						ciMaxAddressCount ) );

				// Only the count is stored here; gInit must be called afterwards to size the
				// address array.
				fiAddressCount	= iAddressCount;
			}

			//set functions
			if( !Quabemex.Lib.gbNullOrEmpty( sOutFunction ) )
			{
				// An unknown function ID is fatal rather than silently left unlinked.
				foOutFunction = FunctionDefs.goFindById( sOutFunction );
				if( foOutFunction == null )
					throw new ExceptionFunction( 
						string.Format( fsMsgUknownFunction, 
						sOutFunction, psName, psId ) );
			}

			if( !Quabemex.Lib.gbNullOrEmpty( sInFunction ) )
			{
				foInFunction = FunctionDefs.goFindById( sInFunction );
				if( foInFunction == null )
					throw new ExceptionFunction(
						string.Format( fsMsgUknownFunction, 
						sInFunction, psName, psId ) );
			}
    
			return true;
		}
    
        /// <summary>
        /// Set address
        /// </summary>
		public void	gSetAddress( ushort iAddress, int iIndex )
		{
			// iIndex must be below the array length or the array access throws.
			faiAddresses[ iIndex ] = iAddress;
		}
    
        /// <summary>
        /// Reset address
        /// </summary>
		public void gResetAddress( int iIndex )
		{
			faiAddresses[ iIndex ] = ciEmptyAddress;
		}
    
        /// <summary>
        /// Reset all addresse
        /// </summary>
		public void gResetAllAddresses()
		{
			for( int i=0; i < fiAddressCount ; i++ )
				gResetAddress( i );
		}

        /// <summary>
        /// Returns if address is used
        /// </summary>
		public bool	gbAddressSlotUsed( int iIndex )
		{
			// Zero means an empty slot, so address zero can never be assigned as a real address.
			return faiAddresses[ iIndex ] != ciEmptyAddress;
		}

		/// <summary>
		/// Returns if address is used
		/// </summary>
		public bool	gbAddressAssigned( ushort iAddress )
		{
			// Searching for zero reports true whenever any slot is empty.
			for( int i=0; i < fiAddressCount ; i++ )
			{
				if( faiAddresses[ i ] == iAddress )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns address index.
		/// </summary>
		/// <param name="iAddress"></param>
		/// <returns></returns>
		public int	giGetAddressIndex( ushort iAddress )
		{
			for( int i=0; i < fiAddressCount ; i++ )
			{
				if( faiAddresses[ i ] == iAddress )
					return i;
			}
			// Returns -1 when the address is not found.
			return -1;
		}
    
		/// <summary>
		/// Tests if detail has assigned any address
		/// </summary>
		public bool gbHasAnyAddress()
		{
			for( int i=0; i < fiAddressCount ; i++ )
			{
				if( faiAddresses[ i ] != ciEmptyAddress )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Saves data to project XML.
		/// </summary>
		/// <param name="oNode"></param>
		public void gSaveToProjectXml( XmlNode oNode )
		{
			// ID
			Quabemex.Lib.gSetNodeAttr( oNode, csXmlAttrId, fsId );

			// title
			string sTitle = (fsTitle == null ? "" : fsTitle);
			Quabemex.Lib.gSetNodeAttr( oNode, csXmlProjectDetailTitle, sTitle );

			// addresses
			XmlNode oAddressesNode = Quabemex.Lib.goAppendNewElement( oNode, csXmlProjectDetailAddresses );
			// Every slot is written, empty ones as "0", so the position of each address is kept on
			// reload.
			for( int i=0; i< fiAddressCount ; i++ )
			{
				XmlNode oAddressNode = Quabemex.Lib.goAppendNewElement( oAddressesNode, csXmlProjectDetailAddress );
				Quabemex.Lib.gSetNodeAttr( oAddressNode, csXmlAttrValue, faiAddresses[i].ToString() );
			}
		}

		/// <summary>
		/// Restores the title and addresses of the detail node whose id matches this detail; with
		/// no match nothing changes.
		/// </summary>
		public void gLoadFromXmlProject( XmlNode oDetailsNode )
		{
			// firest try to find proper detail node
			XmlNode oDetailNode = null;
			foreach( XmlNode oNode in oDetailsNode.ChildNodes )
			{
				string sId = Quabemex.Lib.gsXmlAttr( oNode , csXmlAttrId );
				if( sId == fsId )
				{
					oDetailNode = oNode;
					break;
				}
			}

			if( oDetailNode == null )
				return;

			// Title
			string sTitle = Quabemex.Lib.gsXmlAttr( oDetailNode , csXmlProjectDetailTitle );
			// An empty saved title keeps the current title.
			if( !Quabemex.Lib.gbNullOrEmpty( sTitle ) )
				fsTitle = sTitle;

			// addresses
			XmlNode oAddressesNode = oDetailNode[ csXmlProjectDetailAddresses ];
			if( oAddressesNode == null )
				return;
			
			for( int iAddressIndex = 0 ; iAddressIndex < fiAddressCount ; iAddressIndex++ )
			{
				// Addresses are matched by position; fewer saved nodes than slots ends loading and
				// leaves the remaining slots as they were.
				XmlNode oAddressNode = oAddressesNode.ChildNodes[ iAddressIndex ];
				if( oAddressNode == null )
					return;

				// A child of another name is skipped and its slot kept, so the following positions
				// stay aligned.
				if( oAddressNode.Name != csXmlProjectDetailAddress )
					continue;

				string sValue = Quabemex.Lib.gsXmlAttr( oAddressNode , csXmlAttrValue );
				// Unparsable text becomes zero, the empty address; the cast to ushort wraps values
				// outside 0 to 65535.
				faiAddresses[ iAddressIndex ] = (ushort)Quabemex.Lib.giStrToIntDef(  sValue , ciEmptyAddress );
			}
		}
    }
}
