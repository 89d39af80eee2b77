/*
 * Reads dependency rules from device-description XML and evaluates them against current parameter
 * values and device-info properties. DependencyBase is an ArrayList holding either flat
 * DependencyItem entries or DependencyDetail groups keyed by an integer value, and callers inspect
 * this[0] to tell which shape they have. mLoadFromDvcNode checks each dependency node, resolves
 * the parameter or property it names, and collects the allowed item values; each subclass chooses
 * which XML node to pass in and which rule kinds to accept. gbCheckEnabled combines enable and
 * disable items with AND. DependencyParameter also records back-links into the depended-on
 * parameter and picks preset values from detail groups.
 */
using System;
using System.Xml;
using System.Collections;

namespace Devices
{
	//==============================================================================================
	//==============================================================================================

	public class ExceptionDevice: Exception
	{
		public ExceptionDevice( string sMessage ) : base( sMessage ) {}
	}

	//==============================================================================================
	//==============================================================================================

	public class ExceptionDependency: ExceptionDevice
	{
		public ExceptionDependency( string msg ) : base( msg ) {}
	}

	//==============================================================================================
	//==============================================================================================

	internal class CDependentParamListItem
	{
		/// <summary>
		/// Identifies a dependent parameter by its id. The part id is null when the parameter
		/// belongs directly to the device (see DependencyParameter.mAddParamToOwnerDepList).
		/// </summary>
		public string	psParamId;
		public string	psPartId;

		public CDependentParamListItem( string sParamId, string sPartid )
		{	
			psParamId	= sParamId;
			psPartId	= sPartid;
		}
	}
 
	//==============================================================================================
	//==============================================================================================

	public class CDependentParamList: ArrayList
	{
		public CDependentParamList()
		{
		}

		/// <summary>
		/// Replaces the current content with the other list's entries. Only references are added,
		/// so both lists share the same item objects.
		/// </summary>
		public void gAssign( CDependentParamList oDependentParamList )
		{
			Clear();
			foreach ( CDependentParamListItem oItem in oDependentParamList ) Add( oItem );
		}

		public void gAddParam( string sParamId, string sPartId )
		{
			Add( new CDependentParamListItem( sParamId, sPartId ) );
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyDetail
	{
        /// <summary>
        /// Groups the items loaded under one detail node. piValue is that node's value attribute,
        /// and goGetPresetObject returns it when one of the group's items matches.
        /// </summary>
        public DependencyDetail( int iValue ) { foDependencyItems = new ArrayList(); fiValue = iValue; }

		private ArrayList foDependencyItems;
		private int fiValue;

		//----------------------------------------------------------------------------------------------

		public int piValue => fiValue;

		//----------------------------------------------------------------------------------------------

		public ArrayList poDependencyItems => foDependencyItems;
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyItem
	{
        public DependencyItem() { foValues = new ArrayList(); fsParam = null; fsPart = null; fsDeviceInfo = null; }
		//----------------------------------------------------------------------------------------------

        public string psParam { get => fsParam; set => fsParam =  value;}

		//----------------------------------------------------------------------------------------------

		public string psPart { get => fsPart; set => fsPart = value; }

		//----------------------------------------------------------------------------------------------

		public string psDeviceInfo { get => fsDeviceInfo; set => fsDeviceInfo = value; }
			
		/// <summary>
		/// Set from the dependency's type attribute. Only dsEnable and dsDisable take part in
		/// gbCheckEnabled.
		/// </summary>
		private DependencyState feState;
		private string fsParam;
		private string fsPart;
		/// <summary>
		/// Holds the raw value strings from the item child nodes, in document order.
		/// </summary>
		private ArrayList foValues;
		private string fsDeviceInfo;
		
		//----------------------------------------------------------------------------------------------

		public ArrayList poValues => foValues;
		
		//----------------------------------------------------------------------------------------------
		
		public DependencyState peState { get => feState; set => feState = value; }
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyBase : ArrayList
	{
        /// <summary>
        /// The owner is the DeviceParam or DevicePart the rules belong to. It supplies the id used
        /// in error messages and, in DependencyParameter, the source of back-links.
        /// </summary>
        public DependencyBase( object oOwner ) => foOwner = oOwner;

		public const string		csDvcDependencies	= "dependencies";
		protected const string 	csDvcComplex		= "complex";
		protected const string 	csDvcDetail			= "detail";
		protected const string 	csDvcDependency		= "dependency";
		protected const string 	csDvcEnable			= "enable";
		protected const string 	csDvcDisable		= "disable";
		protected const string 	csDvcParameter		= "parameter";
		protected const string 	csDvcParamType		= "type";
		protected const string 	csDvcPart			= "part";
		protected const string 	csDvcDeviceInfo		= "deviceinfo";
		protected const string 	csDvcItem			= "item";
		protected const string	csDvcThis			= "this";

		protected object foOwner = null;

		/// <summary>
		/// Hook called once for each parameter dependency that is resolved while loading; the base
		/// version does nothing.
		/// </summary>
		protected virtual void mAddParamToOwnerDepList( DeviceParam oParam ) {}

		//----------------------------------------------------------------------------------------------

		private bool mbComparePropertyItem( object oProperty, string sItem )
		{
			// Chooses the comparison by the property's runtime type: int, byte and ushort are
			// compared with the result of giStrToIntHex, bool with gbStringToBool, and string by
			// ordinal equality. Any other type throws ExceptionDependency.
			if ( oProperty is int )			return (int)	oProperty == Quabemex.Lib.giStrToIntHex( sItem );
			else if ( oProperty is byte )		return (byte)	oProperty == Quabemex.Lib.giStrToIntHex( sItem );
			else if ( oProperty is ushort )	return (ushort)	oProperty == Quabemex.Lib.giStrToIntHex( sItem );
			else if ( oProperty is bool )		return (bool)	oProperty == Quabemex.Lib.gbStringToBool( sItem );
			else if ( oProperty is string )	return (string)	oProperty == sItem;
			else throw new ExceptionDependency( string.Format( "unknown deviceinfo property type", new object[0] ) );
		}

		//----------------------------------------------------------------------------------------------

		public bool gbCheckEnabled( IParamList oParamListOwner )
		{
			// An empty list has no conditions, so the element counts as enabled.
			if ( Count == 0 ) return true;
			bool bEnable = true;
			object oItem = this[0];
			// Only a flat list of items is evaluated. If the first entry is a DependencyDetail,
			// the method skips the loop and returns true.
			if ( oItem is DependencyItem )
			{
				object oParamListOwnerDevice = oParamListOwner;
				// Parameters and device info are looked up on the device, so an owner that is a
				// part is replaced by the device that owns it.
				if ( oParamListOwnerDevice is DevicePart ) oParamListOwnerDevice = ( oParamListOwnerDevice as DevicePart ).poOwner;

				foreach ( DependencyItem oItem2 in this )
				{
					// Relocate, show and preset items do not affect enabling and are skipped.
					if ( ( oItem2.peState != DependencyState.dsEnable ) && ( oItem2.peState != DependencyState.dsDisable ) ) continue;

					if( oItem2.psParam != null )
					{
						DeviceParam oParam = moGetParam( oItem2.psParam, oItem2.psPart, oParamListOwnerDevice as Device );
						if ( oParam == null )
						{
							if ( oItem2.psPart == null ) oItem2.psPart = "";
							throw new ExceptionParam( string.Format( "Dependency: Param [{0}], part [{1}] not found", oItem2.psParam, oItem2.psPart ) );
						}
						// An item matches when any of its values passes gbCheckValue. A matched
						// enable item or an unmatched disable item keeps bEnable as it is; any
						// other outcome makes it false for the rest of the loop. Example: enable(A
						// in {1,2}) and disable(B in {0}) with A=2 and B=5 gives true; the same
						// rules with B=0 give false.
						bool bParamConditionMet = false;
						foreach ( object oItem3 in oItem2.poValues ) 
						{
							if ( oParam.gbCheckValue( oItem3 ) ) 
							{
								bParamConditionMet = true;
								break;
							}
						}
						if ( bParamConditionMet ) bEnable = bEnable && ( oItem2.peState == DependencyState.dsEnable ); 
							else bEnable = bEnable && ( oItem2.peState == DependencyState.dsDisable );
					} 
					else 
					{ // device info dependency
						// A null psParam marks an item loaded from a deviceinfo rule. The property
						// is read now and compared with each stored string.
						object oPropertyValue = (oParamListOwnerDevice as Device).poDeviceInfo.poProperty( oItem2.psDeviceInfo );
						bool bPropertyConditionMet = false;
						foreach ( string sPropertyValue in oItem2.poValues )
						{
							if ( mbComparePropertyItem( oPropertyValue, sPropertyValue ) )
							{
								bPropertyConditionMet = true;
								break;
							}
						}
						if ( bPropertyConditionMet ) bEnable = bEnable && ( oItem2.peState == DependencyState.dsEnable );
							else bEnable = bEnable && ( oItem2.peState == DependencyState.dsDisable );
					}
				}
				return bEnable;
			}
			return true;
		}

		//----------------------------------------------------------------------------------------------

		public DeviceParam goGetActivedParam( Device oDevice )
		{
			// Returns the first parameter, in list order, whose current value matches any of its
			// item's values, or null if none matches. It expects a flat list of parameter items.
			foreach ( DependencyItem oItem in this )
			{
				DeviceParam oParam = moGetParam( oItem.psParam, oItem.psPart, oDevice );
				foreach ( object oItem2 in oItem.poValues ) if ( oParam.gbCheckValue( oItem2 ) ) return oParam;
			}
			return null;
		}

		//----------------------------------------------------------------------------------------------

		protected DeviceParam moGetParam( string sParam, string sPart, Device oDevice ) 
		{ 
			// A null part id means a device-level parameter. Otherwise the part is looked up
			// first, and a missing part gives null rather than an exception.
			if ( sPart == null ) return oDevice.poUsedParams[sParam]; 
			DevicePart oPart = oDevice.poDeviceParts[sPart];
			if ( oPart == null ) return null;
			return oPart.poUsedParams[sParam]; 
		}
		//----------------------------------------------------------------------------------------------
		
		protected DependencyState meStateFromString( string s )
		{
			// The type attribute is required. Enable and disable share their constants with the
			// XML names; the other three names are written as literals.
			if ( s == null ) throw new Exception( "Undefined dependency type!" );
			switch( s )
			{
				case csDvcEnable:	return DependencyState.dsEnable;
				case csDvcDisable:	return DependencyState.dsDisable;
				case "relocate":	return DependencyState.dsRelocate;
				case "show":		return DependencyState.dsShow;
				case "preset":		return DependencyState.dsPreset;
				default : throw new Exception( string.Format( "Invalid dependency type:{0}", s ) );
			}
		}

		//----------------------------------------------------------------------------------------------
		
		protected void mLoadFromDvcNode( XmlNode oRootNode, Device oDevice, string sCurrentPartId, int iValue, bool bEnabledDeviceInfo, bool bEnabledParameters )
		{
			// Each child named dependency becomes one DependencyItem, and other children are
			// ignored. When iValue is 0 and the node is not a detail, the item is added flat;
			// otherwise it goes into a DependencyDetail. The two flags let callers reject
			// deviceinfo or parameter rules. Any invalid rule throws and stops the load.
			if ( oRootNode == null ) return;
			foreach ( XmlNode oNode in oRootNode.ChildNodes ) 
			{
				if ( oNode.Name != csDvcDependency ) continue;
				
				DeviceParam oParam	= null;
				object		oProperty = null;
				string sPart = null;
				// The checks below treat a null result as an absent attribute.
				string sParam	= Quabemex.Lib.gsConvertId( Quabemex.Lib.gsXmlAttr( oNode, csDvcParameter ) );
				string sParamPartId	= Quabemex.Lib.gsConvertId( Quabemex.Lib.gsXmlAttr( oNode, csDvcPart ) );
				string sDeviceInfo	= Quabemex.Lib.gsConvertId( Quabemex.Lib.gsXmlAttr( oNode, csDvcDeviceInfo ) );

				string sInfo = "";
				if ( foOwner != null )
				{
					if ( foOwner is DeviceParam )		sInfo = ((DeviceParam)foOwner).psId;
					else if ( foOwner is DevicePart )	sInfo = ((DevicePart)foOwner).psId;
				}
				// Every error message starts with sInfo, which holds the whole root node's XML
				// followed by the owner's id.
				sInfo = string.Format( "{0}\r\nDependency '{1}'", oRootNode.OuterXml, sInfo );

				if ( !bEnabledDeviceInfo	&& ( sDeviceInfo		!= null ) )	throw new ExceptionDependency( string.Format( "{0}: dependency with not allowed deviceinfo defined  '{1}'!", sInfo, sDeviceInfo ) );
				if ( !bEnabledParameters	&& ( sParam				!= null ) ) throw new ExceptionDependency( string.Format( "{0}: dependency with not allowed '{2}' attribute defined  '{1}'!", sInfo, csDvcParameter, sParam ) );

				// Exactly one of parameter and deviceinfo must be present. A deviceinfo rule may
				// not name a part, and the property must already exist on the device.
				if ( sParam == null ) 
				{ // Deviceinfo dependency
					if ( sDeviceInfo == null ) throw new ExceptionDependency( string.Format( "{0}: dependency without '{1}' or '{2}' attribute!", sInfo, csDvcParameter, csDvcDeviceInfo ) );
					if ( sParamPartId != null ) throw new ExceptionDependency( string.Format( "{0}: '{1}' dependency cannot be with '{2}' attribute!", sInfo, csDvcDeviceInfo, csDvcPart ) );
					if ( oDevice.poDeviceInfo == null ) throw new ExceptionDependency( string.Format( "{0}: '{1}' dependency defined, but the device has no DeviceInfo properties!", sInfo, csDvcDeviceInfo ) );
					oProperty = oDevice.poDeviceInfo.poProperty( sDeviceInfo );
					if ( oProperty == null ) throw new ExceptionDependency( string.Format( "{0}: unknown property '{1}' in '{2}' dependency!", sInfo, sDeviceInfo, csDvcDeviceInfo ) );
				} 
				else
				{ // Parameter dependency
					if ( sDeviceInfo == null )
					{
						// The part id 'this' stands for the part being loaded (sCurrentPartId), so
						// the parameter must already exist in that part when this rule is read.
						if ( sParamPartId == csDvcThis ) sPart = sCurrentPartId; else sPart = sParamPartId;
						oParam = moGetParam( sParam, sPart, oDevice );
						if ( oParam == null ) 
						{
							if ( sParamPartId == csDvcThis ) throw new ExceptionDependency( string.Format( "Unknown parameter (maybe depended parameter is defined later) in dependency in [{0}]", oRootNode.OuterXml ) );
							throw new ExceptionDependency( string.Format( "Unknown parameter in dependency in [{0}]", oRootNode.OuterXml )  );
						}
						// A parameter whose function bind is fbRelocate cannot be the target of a
						// parameter dependency.
						if ( oParam.peFunctionBind == DeviceParamFunctionBind.fbRelocate ) throw new ExceptionDependency( string.Format( "{0}: {1} dependency can't be on the relocated parameter '{2}'!", sInfo, csDvcParameter, sParam ) );
					}
					else throw new ExceptionDependency( string.Format( "{0}: dependency with '{1}' and '{2}' attribute!", sInfo, csDvcParameter, csDvcDeviceInfo ) );
				}

				string sParamType = Quabemex.Lib.gsXmlAttr( oNode, csDvcParamType );
				DependencyItem oDependencyItem = new DependencyItem();
				// meStateFromString throws when the type attribute is missing or unknown.
				oDependencyItem.peState			= meStateFromString( sParamType );
				oDependencyItem.psParam			= sParam;
				oDependencyItem.psPart			= sPart;
				oDependencyItem.psDeviceInfo	= sDeviceInfo;
			
				// A value of 0 outside a detail node means a flat list of items; any other case
				// groups items in a DependencyDetail keyed by that value.
				if ( ( iValue == 0 ) && ( oRootNode.Name != csDvcDetail ) ) Add( oDependencyItem );
					else
					{
						DependencyDetail oDetail = null;
						// Looks for an existing detail group with the same value before creating a
						// new one.
						foreach ( DependencyDetail oItem in this ) 
						{
							if ( oItem.piValue == iValue ) 
							{
								oDetail = oItem;
								break;
							}
						}
						if ( oDetail == null ) oDetail = new DependencyDetail( iValue );

						oDetail.poDependencyItems.Add( oDependencyItem );
						Add( oDetail );
					}

				foreach ( XmlNode oNode2 in oNode ) 
				{
					if ( oNode2.Name != csDvcItem ) continue;
					string sValue = Quabemex.Lib.gsXmlAttr( oNode2, "value" );
					if ( sValue == null ) throw new ExceptionParam( string.Format( "{0}: invalid dependency item definition!", sInfo ) );
					// For deviceinfo rules, each value is compared once at load time, so any
					// exception from the comparison (for example an unsupported property type) is
					// rethrown with the property name in the message.
					if ( oProperty != null ) 
					{
						try
						{
							mbComparePropertyItem( oProperty, sValue );
						}
						catch ( Exception e )
						{
							throw new ExceptionDependency( string.Format( "{0}: property '{1}': {2}!", sInfo, sDeviceInfo, e.Message ) );
						}
					}
					// Values are stored as raw strings, and values for parameter rules are not
					// checked here.
					oDependencyItem.poValues.Add( sValue );
				}
				// Called only for parameter rules, after all of the rule's item values have been
				// read.
				if ( oParam != null ) mAddParamToOwnerDepList( oParam );
			}	
		}

		protected void mEmptyDependencies( XmlNode oDependencies, string sPartId )
		{
		}

		//----------------------------------------------------------------------------------------------

		public virtual void gLoadFromDvc( XmlNode oDependencies, Device oDevice, string sCurrentPartId )
		{
			if ( oDependencies == null ) return;
			// A complex child holds flat rules and is loaded with iValue 0. Otherwise every child
			// must be a detail node with its own value.
			XmlNode oNode = oDependencies[csDvcComplex];
			if ( oNode != null )
			{
				mLoadFromDvcNode( oNode, oDevice, sCurrentPartId, 0, true, true );
			}
			else
			{
				mEmptyDependencies( oDependencies, sCurrentPartId );
				int iValue;
				foreach ( XmlNode oDetailNode in oDependencies ) 
				{
					if ( oDetailNode.Name != csDvcDetail ) throw new Exception( string.Format( "Unknown dependency subnode", new object[0] ) );
					// -1 is both the default and the rejection marker, so a detail with a missing
					// value or a value of -1 is refused. A detail with value 0 is still grouped,
					// because its node name is detail.
					iValue = Quabemex.Lib.giStrToIntDef( Quabemex.Lib.gsXmlAttr( oDetailNode, "value" ), -1 );
					if ( iValue == -1) throw new Exception( string.Format( "Value for detail in dependency is undefined or invalid ", new object[0] ) );
					mLoadFromDvcNode( oDetailNode, oDevice, sCurrentPartId, iValue, true, true );
				}
			}		
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyPart: DependencyBase // for DevicePart
	{
		/// <summary>
		/// Reads the dependency nodes that sit directly under the given node, loaded flat with both
		/// rule kinds allowed.
		/// </summary>
		public DependencyPart( DevicePart oOwner ) : base( oOwner ) {}

		public override void gLoadFromDvc( XmlNode oDependencies, Device oDevice, string sCurrentPartId )
		{
			if ( oDependencies == null ) return;
			XmlNode oNode = oDependencies[csDvcDependency];
			if ( oNode == null ) mEmptyDependencies( oDependencies, sCurrentPartId );
			mLoadFromDvcNode( oDependencies, oDevice, sCurrentPartId, 0, true, true );
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyFunction : DependencyBase
	{
		public DependencyFunction( DevicePart oOwner ) : base( oOwner ) {}

		public override void gLoadFromDvc( XmlNode oDependencies, Device oDevice, string sCurrentPartId )
		{
			if ( oDependencies == null ) return;
			XmlNode oNode = oDependencies[csDvcDependency];
			if ( oNode == null ) mEmptyDependencies( oDependencies, sCurrentPartId );

			// Parameter attributes are forbidden here, so only deviceinfo rules load and no
			// current part id is needed.
			mLoadFromDvcNode( oDependencies, oDevice, null, 0, true, false );
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class DependencyPartDetail : DependencyBase
	{
		/// <summary>
		/// Loads the same way as DependencyPart: dependency nodes directly under the given node,
		/// flat, with both rule kinds allowed.
		/// </summary>
		public DependencyPartDetail( DevicePartDetail oOwner ) : base( oOwner ) {}

		public override void gLoadFromDvc( XmlNode oDependencies, Device oDevice, string sCurrentPartId )
		{
			if ( oDependencies == null ) return;
			XmlNode oNode = oDependencies[csDvcDependency];
			if ( oNode == null ) mEmptyDependencies( oDependencies, sCurrentPartId );
			mLoadFromDvcNode( oDependencies, oDevice, sCurrentPartId, 0, true, true );
		}
	}

	//==============================================================================================
	//==============================================================================================
	
	public class DependencyParameter : DependencyBase
	{
		public DependencyParameter( DeviceParam oOwner ) : base( oOwner ) {}

		protected override void mAddParamToOwnerDepList( DeviceParam oParam )
		{
			// Adds the owning parameter's id, and its part id or null when the device owns it, to
			// the depended-on parameter's CDependentParamList. This gives that parameter a list of
			// the parameters that depend on it.
			DeviceParam oOwnerParam = ( foOwner as DeviceParam );
			string sParamId			= oOwnerParam.psId; 
			string sPartId			= null; if ( oOwnerParam.poOwner is DevicePart ) sPartId = ( oOwnerParam.poOwner as DevicePart ).psId;
			oParam.poDependentParamList.gAddParam( sParamId, sPartId );
		}

		//----------------------------------------------------------------------------------------------
		// Return true if the parament is used in some DependencyItem

		public bool gbIsDepended( DeviceParam oTestParam, Device oDevice )
		{
			// Compares by reference, checking either the flat items or every item in every detail
			// group.
			if ( Count == 0 ) return false;
			if ( oTestParam == null ) return false;

			object oItem = this[0];
			if ( oItem is DependencyItem )
			{
				foreach ( DependencyItem oItem2 in this )
				{
					DeviceParam oParam = moGetParam( oItem2.psParam, oItem2.psPart, oDevice );
					if ( oTestParam == oParam ) return true;
				}
			}
			else
			{
				foreach ( DependencyDetail oDetail in this ) 
				{
					foreach( DependencyItem oItem2 in oDetail.poDependencyItems ) 
					{
						DeviceParam oParam = moGetParam( oItem2.psParam, oItem2.psPart, oDevice );
						if ( oTestParam == oParam ) return true;
					}
				}
			}
			return false;
		}
		
		//----------------------------------------------------------------------------------------------

		public object goGetPresetObject( Device oDevice )
		{
			// Only detail-shaped lists give a preset. The result is the boxed int piValue of the
			// first detail, in list order, that has a parameter item with a matching current
			// value, or null if there is none. Example: if detail 2 holds an item A in {3}, then
			// with A=3 the result is 2.
			if ( Count == 0 ) return null;
			if ( this[0] is DependencyItem ) return null;
			foreach ( DependencyDetail oDetail in this ) 
			{
				foreach ( DependencyItem oItem in oDetail.poDependencyItems ) 
				{
					// Deviceinfo items are skipped because they cannot pick a preset here.
					if ( oItem.psParam == null ) continue;
					DeviceParam oParam = moGetParam( oItem.psParam, oItem.psPart, oDevice );
					bool bConditionMet = false;
					foreach ( object oValueItem in oItem.poValues ) if ( oParam.gbCheckValue( oValueItem ) ) {bConditionMet = true; break;}
					if ( bConditionMet ) return oDetail.piValue;
				}
			}
			return null;
		}
	} // class DependencyParameter 

}
