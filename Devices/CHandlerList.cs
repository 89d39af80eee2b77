using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using Briritor.Data;
using Quabemex;

namespace Devices 
{
   /// <summary>
   /// Action configuration class
   /// </summary>
	public class CHandlerActionItem
	{
      /// <summary>
      /// handler associated with this action
      /// </summary>
      public string psHandlerId;	 

      /// <summary>
      /// global id of action
      /// </summary>
      public string psId;

      /// <summary>
      /// text to show in GUI
      /// </summary>
      public string psName;

      /// <summary>
      /// ID of localized image
      /// </summary>
      public string psLngId;
      
      /// <summary>
      /// image for toolbar
      /// </summary>
      public Icon poIcon;

      /// <summary>
      /// show on toolbar?
      /// </summary>
      public bool pbToolbar;

      /// <summary>
      /// subitems
      /// </summary>
      public ArrayList poSubItems = null;

	   /// <summary>
      /// constructor for configuration class
      /// </summary>
      /// <param name="sHandlerId"></param>
      public CHandlerActionItem( string sHandlerId )
      {
         psHandlerId = sHandlerId;
      }
	}
   
   
   /// <summary>
   /// class for configuration of view Mode
   /// </summary>
	public class CHandlerModeItem
	{
      /// <summary>
      /// unique id of mode item
      /// </summary>
      public string psId;

      /// <summary>
      /// Name of mode item, shown in GUI
      /// </summary>
      public string psName;

      /// <summary>
      /// id of handler
      /// </summary>
      public string psHandlerId;

      /// <summary>
      /// icon to show
      /// </summary>
      public Icon poIcon;
      
      /// <summary>
      /// GUID which determines position of Mode item
      /// </summary>
      public string psLocation;

      /// <summary>
      /// position prior (false) or after (true) psLocation
      /// </summary>
      public bool pbLocationAfter;

      /// <summary>
      /// ID of localized icon
      /// </summary>
      public string psLngId;

      /// <summary>
      /// constructor for configuration class
      /// </summary>
      public CHandlerModeItem( string sHandlerId )
      {
         psHandlerId = sHandlerId;
         pbLocationAfter = false;
      }
	}

   /// <summary>
   /// project handler list
   /// </summary>
   public class CHandlerList : SortedList
   {
      /// <summary>
      /// handlers xml node 
      /// </summary>
      public const string csHandlers = "handlers";

      /// <summary>
      /// get handler for given system type [e.g. irc, sys]
      /// </summary>
      public new CDeviceHandler this[string sType] { get{ return ( CDeviceHandler )base[sType]; }}

      private void mThrowHandlerListException( string sText )
      {
         // All configuration errors use this type so gLoadFromXml can tell them apart from other
         // failures.
         throw new CHandlerException( sText );
      }	 

      /// <summary>
      /// get handler for given handler id
      /// </summary>
      /// <param name="sHandlerId">handler id</param>
      /// <returns>handler or null</returns>
      public CDeviceHandler goGetHandler( string sHandlerId )
      {
         // The indexer casts the stored value, so an unknown id gives null rather than an
         // exception.
         return this[sHandlerId];
      }

      /// <summary>
      /// localize each handler
      /// </summary>
      private void mLocalize()
      { 
         foreach(CDeviceHandler oHandler in  Values )
            oHandler.gLocalize();
      }

      /// <summary>
      /// load this node
      /// </summary>
      /// <param name="oNode">Load this list with this node</param>
      /// <param name="oVersion">Project Version</param>
      public void gLoadFromProject( XmlNode oNode, Version oVersion )
		{
         XmlNode oHandlerListNode = oNode[ csHandlers ] ;
         XmlNode oHandlerNode;

         // Every listed handler is called even if the project has no handlers element or no
         // element for its system; it then gets a null handler node.
         foreach(CDeviceHandler oHandler in Values )
         {
            oHandlerNode = null;
            if( oHandlerListNode != null)
               oHandlerNode = oHandlerListNode[oHandler.psSystem];

            oHandler.gLoadFromProject( oNode, oHandlerNode, oVersion );
         }
		}

      /// <summary>
      /// save handler list into given project node
      /// </summary>
      /// <param name="oNode">save to this node</param>
      public void gSaveIntoProject( XmlNode oNode )
      {
         XmlNode oHandlerListNode = null;
         XmlNode oHandlerNode;

         oHandlerListNode = Quabemex.Lib.goAppendNewElement( oNode, csHandlers );

         foreach(CDeviceHandler oHandler in Values )
         {
            oHandlerNode = Quabemex.Lib.goAppendNewElement( oHandlerListNode, oHandler.psSystem ); 

            // append library info
            Assembly oAssembly = Assembly.GetAssembly( oHandler.GetType() );

            // The version of the assembly that defines the handler type is written with each
            // handler, so a simulator records the version of its own assembly.
            Quabemex.Lib.gSetNodeAttr( oHandlerNode, "version", Quabemex.Lib.gsFormatVersion( oAssembly.GetName().Version ) );

            oHandler.gSaveIntoProject( oHandlerNode );
         }
      }

      /// <summary>
      /// Check, whether this project would be overwritten
      /// </summary>
      /// <param name="oDocumentElement">Root element of project file to check</param>
      /// <param name="sFile">file which would be overwritten</param>
      /// <returns>false, if a handler refuses the overwrite</returns>
      public bool gbCheckProjectOverwrite( XmlNode oDocumentElement, string sFile )
      {
         // The first handler that refuses stops the check, so later handlers are not asked.
         foreach(CDeviceHandler oHandler in Values )
         {
            if( !oHandler.gbCheckProjectOverwrite( oDocumentElement, sFile ))
               return false;
         } 

         return true;
      }

   /// <summary>
   /// load all handler configurations from xml
   /// </summary>
   /// <param name="bDemoMode">use simulators where supported</param>
   public void gLoadFromXml( bool bDemoMode )
   {
      string csExItemNotLoaded = Localizer.gsText( 1000, 148 );
      // Every file in the SYS folder under the executable path is listed here; only those with a
      // .hnr extension (any letter case) are used as handler configurations below.
      string[] oConfigs = Directory.GetFiles( CInstallationDir.psExePath + @"SYS\" );
      string sErrExtra = "";

      // Each file is loaded on its own: a CHandlerException skips only that file and adds its text
      // to the warning, while any other exception stops the whole load.
      foreach( string sFilePath in oConfigs )
      {
         // scan only .hnr
         if( Path.GetExtension( sFilePath ).ToLower() != ".hnr" )
            continue;
         
         CDeviceHandler oDeviceHandler = null;

         try
         {
            XmlDocument oDoc = CXMLPreprocessor.goGetXml(sFilePath, CInstallationDir.psExePath + @"PRJ\", false);

            // valid element ?
            if( oDoc.DocumentElement.Name != "hnr")
               mThrowHandlerListException( "Root element 'hnr' not found!" );

            XmlNode oHandler = oDoc.DocumentElement[ "handler" ];

            if( oHandler == null)
               mThrowHandlerListException( "Element 'handler' not found!" );

            // get type of handler
            string sHandlerType = Quabemex.Lib.gsXmlNodeAttr( oHandler, "system", "value" );

            if( sHandlerType == null)
               mThrowHandlerListException(string.Format("Element '{0}' not found!", "system") );

            // The system value is the list key, so a second file with the same system is refused
            // and the handler loaded first is kept.
            if( ContainsKey( sHandlerType ))
               mThrowHandlerListException( string.Format( "Handler with system [{0}] already exists!", sHandlerType ) );

            XmlNode oDriver = oHandler[ "driver" ];
            if( oDriver == null) 
               mThrowHandlerListException( "Element 'driver' not found!" );

            string sClassName = Quabemex.Lib.gsXmlAttr( oDriver, "class" );
            if( sClassName == null)
               mThrowHandlerListException( "Element 'class' not found!" );

            string sLibrary = Quabemex.Lib.gsXmlAttr( oDriver, "library" );
            if( sLibrary == null)
               mThrowHandlerListException( "Element 'library' not found!" );

            string sLibPath  = CInstallationDir.psBinPath + sLibrary;

            Assembly oDllAssembly = Assembly.LoadFrom( sLibPath );

            Type oHandlerType = oDllAssembly.GetType( sClassName );

            // A class missing from the library is not an error for the file: its name is added to
            // the warning text and the file is skipped.
            if (oHandlerType == null)
				{
               sErrExtra += string.Format(csExItemNotLoaded, sClassName);
               continue;
            }

            CLocalizerEx oLocalizer = new CLocalizerEx();

            // check, for hardware simulation support
            oDeviceHandler =(CDeviceHandler) Activator.CreateInstance( oHandlerType );
            // In demo mode the simulator replaces the real handler, so the localizer, the XML load
            // and the list entry below all apply to the simulator.
            if( bDemoMode && oDeviceHandler.pbSimulatorSupport )
            {
               // create simulation
               oDeviceHandler = oDeviceHandler.goCreateSimulator();

               if( oDeviceHandler == null )
                  mThrowHandlerListException( "Handler support simulation, but can't get simulator!" );
            }

            // set localizer for this handler
            oDeviceHandler.gSetLocalizerEx( oLocalizer );

            // scan localizers before loading handler
            oLocalizer.gScanXml( oDoc.DocumentElement, sFilePath );

            // A handler whose gbLoadFromXml returns false is left out of the list without any
            // warning.
            if( oDeviceHandler.gbLoadFromXml( oDllAssembly, oDoc ) )
            // add to list
               Add( sHandlerType, oDeviceHandler );
         }
         catch( Exception oExc )
         {
            if( oExc is CHandlerException )
            {
               sErrExtra += string.Format( "{0}: \r\n{1}\r\n", sFilePath, oExc.Message );
               continue; // just show, but don't give up
            }

            throw;
         }
      }

      // All collected problems are shown together in one warning after the loop, not one message
      // per file.
      if( sErrExtra != "" )
         Messages.MsgWarning( sErrExtra );

			// register for localizing
			Localizer.gRegister( new Localizer.EventLocalizerMethod( mLocalize ), LocalizePriority.lpDependOnIndependent );
   }
   }
}
