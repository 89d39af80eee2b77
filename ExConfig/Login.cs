/*
 * Handles user login against an access file stored under the executable's SYS folder.
 * gGetLoginList reads the login names offered for selection. gbCheckLogin verifies a name and
 * password, fills UserInformation, records the last login in the global desktop settings and
 * switches the UI language. Both methods read the file through ZipHandler.gsLoad and parse it as
 * XML, treating each child of the root element as one user entry whose attributes are named by the
 * csAccessKey constants.
 */
using System;

using System.Xml;
using Briritor.Data;
using System.IO;
using System.Windows.Forms;

namespace ExConfig
{
	public class Login
	{
		public const string csAccessSection = "user";
		public const string csAccessKeyLogin = "login";
		public const string csAccessKeyPassword = "password";
		public const string csAccessKeyFirstName = "firstname";
		public const string csAccessKeySurName = "surname";

		public const string csDesktopLoginSectionName = "Login";
		public const string csDesktopLastLoginKey = "LastLogin";
		
		public const string csAdminName = "admin";

		public const string csPasswordAddition = "#pD_2y%";

		private static string fsMessageCorruptedAccessFile = "XML file [{0}] is corrupted. Application terminate.\r\nException:\r\n{1}";
		private static string fsMessageAccessFileNotFound = "File [{0}] not found. Application terminate.";

		/// <summary>
		/// Registers gLocalize with the Localizer so that the message texts follow the active
		/// language.
		/// </summary>
		static Login()
		{
			Briritor.Data.Localizer.gRegister( new Localizer.EventLocalizerMethod( gLocalize ), LocalizePriority.lpDependOnDependent );
		}


		/// <summary>
		/// When the file is missing or fails to parse as XML, shows a warning, asks the application
		/// to exit and sets the result to null; MainApp stops when it sees null. Otherwise the
		/// result has one slot per child of the root element, and an entry without a login
		/// attribute leaves its slot null.
		/// </summary>
		public static void gGetLoginList( out string[] asLogin )
		{
			string sPath = (CInstallationDir.psExePath + @"SYS\access.sys");
			XmlDocument oAccess = new XmlDocument();

			if( System.IO.File.Exists( sPath ) )
			{
				try
				{
					string sContent = ZipHandler.gsLoad( sPath );
					oAccess.LoadXml(sContent);
				}
				catch( XmlException ex )
				{					
					Messages.MsgWarning( String.Format( "XML file [{0}] is corrupted. Application terminate.\r\nException:\r\n{1}", sPath, ex.ToString() ) );
					Application.Exit();
					asLogin = null;
					return;
				}
			}
			else
			{
				Messages.MsgWarning( String.Format( "File [{0}] not found. Application terminate.", sPath ) );
				Application.Exit();
				asLogin = null;
				return;
			}

			XmlElement oDoc = oAccess.DocumentElement;

			asLogin = new string[ oDoc.ChildNodes.Count ];

			int iActUser;
			for(iActUser = 0 ; iActUser < oDoc.ChildNodes.Count ; iActUser++ )
			{
				XmlAttributeCollection oAttrActNode = oDoc.ChildNodes[iActUser].Attributes;
				XmlAttribute oLogin = oAttrActNode.GetNamedItem( csAccessKeyLogin ) as XmlAttribute;

				asLogin[iActUser] = null;
				if( oLogin != null )
					asLogin[iActUser] = oLogin.Value;
			}
		}


		/// <summary>
		/// The stored value is a hash of the lower-cased login, then csPasswordAddition, then the
		/// password. For login "Op" and password "x", the hashed text is "op" followed by
		/// csPasswordAddition and "x". The login attribute itself is compared with exact case. The
		/// first entry with that login decides the result: a wrong password returns false without
		/// checking later entries.
		/// </summary>
		public static bool gbCheckLogin( string sLogin, string sPassword )
		{
			bool bNameLogin = false;
			string sStored = 
				Quabemex.Lib.StringToMD5Hash( 
					(sLogin.ToLower() + csPasswordAddition + sPassword) );
			
			string sPath = (CInstallationDir.psExePath + @"SYS\access.sys");

			string sContent = ZipHandler.gsLoad( sPath );
			XmlDocument oAccess = new XmlDocument();
			oAccess.LoadXml(sContent);

			XmlElement oDoc = oAccess.DocumentElement;
			for(int i=0; i<oDoc.ChildNodes.Count; i++)
			{
				XmlAttributeCollection oAttrActNode = oDoc.ChildNodes[i].Attributes;
				XmlAttribute oLogin = oAttrActNode.GetNamedItem( csAccessKeyLogin ) as XmlAttribute;

				if( oLogin == null )
					continue;

				if( oLogin.Value == sLogin )
				{
					XmlAttribute oPassword = oAttrActNode.GetNamedItem( csAccessKeyPassword ) as XmlAttribute;
					string sActualPassword = null;
					if( oPassword != null )
						sActualPassword = oPassword.Value;
					bNameLogin = ( sActualPassword == sStored );
					if( bNameLogin )
					{ 
						// User name and password found
						XmlAttribute oFirstName = oAttrActNode.GetNamedItem( csAccessKeyFirstName ) as XmlAttribute;
						UserInformation.psFirstName = null;
						if( oFirstName != null )
							UserInformation.psFirstName = oFirstName.Value;

						XmlAttribute oSurname = oAttrActNode.GetNamedItem( csAccessKeySurName ) as XmlAttribute;
						UserInformation.psSurname = null;
						if( oSurname != null )
							UserInformation.psSurname = oSurname.Value;

						UserInformation.psLogin = sLogin;

						// Administrator rights are set only for the exact login "admin".
						if (sLogin == csAdminName)
						{
							UserInformation.pbAdmin = true;
						}

						Globals.goDesktops.poGlobal.gWriteString( csDesktopLoginSectionName, csDesktopLastLoginKey, sLogin );
						Globals.goDesktops.poGlobal.gSave();

						// The language comes from the active desktop setting, then the global one,
						// then the system language; it is reloaded only when it differs from the
						// current language.
						string sUserLang = Globals.goDesktops.poActive.gsReadString("language", "userselected", "");
						if (sUserLang == "")
						{
							sUserLang = Globals.goDesktops.poGlobal.gsReadString("language", "userselected", "");
						}
						if (sUserLang == "")
						{
							sUserLang = Localizer.gsGetSystemLanguage();
						}
						if (sUserLang != Localizer.psActualLanguage)
						{
							Localizer.gPrepareLanguage(sUserLang);
						}
						return true;
					}
					else
					{ 
						return false;
					}
				}				
			}

			return false;
		}

		public static string gsGetLastLogin()
		{
			return Globals.goDesktops.poGlobal.gsReadString( csDesktopLoginSectionName, csDesktopLastLoginKey, "" );
		}

		public static void gLocalize()
		{
			fsMessageAccessFileNotFound = Localizer.gsText(1000,113);
			fsMessageCorruptedAccessFile = Localizer.gsText(1000,112);
		}
	}
}
