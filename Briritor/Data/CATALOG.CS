namespace Briritor.Data
{
	/// <summary>
	/// Definitions for Catalog indices
	/// </summary>
	public class Catalog
	{
		// @cat.group=General|Main|TextView
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogGeneral							=	1;

		// @cat.group=MainMenu
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogMainMenu							=	3;

		// @cat.group=TreePopupMenu
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogTreePopupMenu						=	5;

		// @cat.group=Login
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogLogin								=	101;

		// @cat.group=Users
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogUsers								=	102;

		// @cat.group=UserEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogUserEditor						=	103;

		// @cat.group=PasswordEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogPasswordEditor					=	104;

		// @cat.group=TopologyEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogTopologyEditor					=	106;

		// @cat.group=DeviceInformation
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogDeviceInformation					=	107;

		// @cat.group=DeviceViews
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogDeviceViews						=	108;

		// @cat.group=Navigator
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogMainNavigator						=	109;
		
		// @cat.group=DeviceDiagram
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogDeviceDiagram						=	110;

		// @cat.group=LinkPropretiesEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogDevicePropertiesEditor			=	111;

		// @cat.group=LinkPropretiesEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogLinkPropertiesEditor				=	112;

		// @cat.group=SortEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogSortEditor						=	113;

		// @cat.group=SearchEditor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogSearchEditor						=	114;

		// @cat.group=AboutBriritor
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogAbout								=	115;

		// @cat.group=Options
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogOptions							=	116;

		// @cat.group=Main
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogMainForm							=	117;

		// @cat.group=DeviceHandler
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogHandlerForm						=	118;

		// @cat.group=Diagnostic
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogDiagnostic						=	119;

		// @cat.group=Diagnostic
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogDiagnosticViewEditor				=	120;
		
		// @cat.group=DevicePartEditor
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogDevicePartEditor					=	121;

		// @cat.group=ProjectProperties
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogProjectProperties					=	122;

		// @cat.group=ProgramDevices
		// @cat.owner=Beta
		// @cat.sprache=All
		public const int ciCatalogProgramDevices					=	123;

		// @cat.group=SelectTopology
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogSelectTopology					=	124;

		// @cat.group=DiagnosticMeasureProgress
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogDiagnosticMeasureProgress			=	125;

		// @cat.group=MessagesForm
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogMessagesForm						=	126;

		// @cat.group=DiagnosticDialog
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogDiagnosticDialog					=	127;

		// @cat.group=DetailsDevice
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogDetailDevice						=	128;

		// @cat.group=EditMeasure
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogEditMeasure						=	129;

		// @cat.group=EditProgramOrder
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogEditProgramOrder					=	130;

		// @cat.group=DetailLog
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogDetailGlobalLog					=	131;

		// @cat.group=ExceptionDialog
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogExceptionDialog					=	132;

		// @cat.group=LinkFilter
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogLinkFilter						=	133;

		// @cat.group=AutoDisconnect
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogAutoDisconnect					=	134;

		// @cat.group=ProjectDifferencies
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogProjectDifferencies				=	135;

		// @cat.group=DOMDifferencies
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogDOMDifferencies					=	136;

		// @cat.group=DaySelector
		// @cat.owner=Edit
		// @cat.sprache=English
		public const int ciCatalogDaySelector						=	137;

		// @cat.group=NICDetection
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogNICDetection						=	139;

		// @cat.group=NetworkOverview
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogNetworkOverview					=	140;

		// @cat.group=Tips
		// @cat.owner=Beta
		// @cat.sprache=English
		public const int ciCatalogTips								=	141;

		// @cat.group=Handler
		// @cat.owner=All
		// @cat.sprache=English
		public const int ciCatalogHandler							=	600;

		// @cat.group=SecurityModes
		// @cat.owner=All
		// @cat.sprache=English
		public const int ciCatalogSecurityModes						=	601;

		// @cat.group=Messages
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogMessages							=	1000;

		// @cat.group=DeviceKind
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogDeviceKind						=	1001;

		// @cat.group=Report
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogReport							=	1002;

		// @cat.group=Parameters
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogParameters						=	1003;

		// @cat.group=Producer
		// @cat.owner=All
		// @cat.sprache=All
		public const int ciCatalogProducer							=	1004;
	}
}
