/*
 * Defines the payload objects passed with application events, plus a static registry shared by the
 * whole process. CAppEventObject carries only the event kind, and each subclass fixes that kind in
 * its call to the base constructor before filling its own public fields. CApplication keeps static
 * state: the current IApplication, the handlers attached to pevOnAppEvent, and a SortedList of
 * parameter prototypes keyed by type name. A prototype must be registered with
 * gAddParameterPrototype before goCreateParameter can build a new parameter of the same runtime
 * type from that name.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace Devices
{
	//==============================================================================================
	//==============================================================================================

	public class CAppEventObject
	{
		public EnumTypeAppEvent peAppEvent;

		public CAppEventObject( EnumTypeAppEvent eAppEvent ) => peAppEvent = eAppEvent;
	}

	//==============================================================================================
	//==============================================================================================

	public class CAppEventTopologyChange : CAppEventObject
	{
		public EnumTopologyAction	peAction;
		public string				psTopology;
		public DevicePart			poPart;
		public string				psTopologySrc;

		public CAppEventTopologyChange( EnumTopologyAction eAction, string sTopology, DevicePart oPart, string sTopologySrc ) : base( EnumTypeAppEvent.aevTopologyChange ) 
		{
			peAction		= eAction;
			psTopology		= sTopology;
			poPart			= oPart;
			psTopologySrc	= sTopologySrc;
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class CAppEventProject : CAppEventObject 
	{
		public EnumProjectAction		peAction;
		public string					psName;
		public string					psFileName;
		public string					psVersion;
		public string					psToolVersion;
		public object					poCaller;
		/// <summary>
		/// The constructor sets this to false and leaves pbQuit at its default false.
		/// </summary>
		public bool						pbCancel;
		/// <summary>
		/// Set on the close that ends the program.
		/// </summary>
		public bool						pbQuit;


		public CAppEventProject( EnumProjectAction eAction, string sName, string sFileName, string sVersion, string sToolVersion, object oCaller ) : base( EnumTypeAppEvent.aevProject ) 
		{
			pbCancel		= false;
			psName			= sName;
			psFileName		= sFileName;
			psVersion		= sVersion;
			psToolVersion	= sToolVersion;
			poCaller		= oCaller;
			peAction		= eAction;
		}
	}

	//==============================================================================================
	//==============================================================================================

	public class CApplication
	{
		static private IApplication		foApplication;
		/// <summary>
		/// Keyed by parameter type name. SortedList.Add throws on a duplicate key, so each name can
		/// be registered only once.
		/// </summary>
		static private SortedList		foParamPrototypes;

		/// <summary>
		/// True while at least one handler is attached to the static pevOnAppEvent field.
		/// </summary>
		static public bool pbAppEventSubscribed => ( pevOnAppEvent != null );

		static CApplication() => foParamPrototypes = new SortedList();
		
		public CApplication() {}

		static public IApplication poApp { get => foApplication; set => foApplication = value; }

		static public void gAddParameterPrototype( string sParamTypeName, DeviceParam oParamPrototype )
		{
			foParamPrototypes.Add( sParamTypeName, oParamPrototype );
			// Localization is registered only after Add succeeds, so a duplicate name throws
			// before the prototype's texts are registered a second time.
			oParamPrototype.gRegisterLocalization();
		}

		static public DeviceParam goCreateParameter( string sParamTypeName ) 
		{
			// The SortedList indexer gives null for an unknown name, and that null is turned into
			// ExceptionParam here.
			DeviceParam oParamPrototype = (DeviceParam) foParamPrototypes[sParamTypeName];
			if ( oParamPrototype == null ) throw new ExceptionParam( string.Format( DeviceParamList.psMsgUnknowParamType, sParamTypeName ) );
			// The prototype only supplies the runtime type: a new instance is built through its
			// parameterless constructor, and the only value copied over is the registered type
			// name.
			DeviceParam oParam = (DeviceParam) Activator.CreateInstance( oParamPrototype.GetType() );
			oParam.psRegisterType = sParamTypeName;
			if ( oParam == null ) throw new ExceptionParam( string.Format( DeviceParamList.psMsgUnknowParamType, sParamTypeName ) );
			return oParam;
		}

		/// <summary>
		/// Unlike goCreateParameter, this returns the shared prototype object itself, and it
		/// returns null for an unknown name instead of throwing.
		/// </summary>
		static public DeviceParam goGetParamPrototype( string sParamTypeName ) => (DeviceParam) foParamPrototypes[sParamTypeName];

		public static EventOnAppEvent pevOnAppEvent = null;
		
	} // class CApplication
}
