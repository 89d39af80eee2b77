/*
 * Stores the logged-in user's identity in static fields. Setting psLogin also points the active
 * desktop at DSK\<login>.xml under the executable path, which creates Desktops on first use.
 */
using Briritor.Data;
using Quabemex;

namespace ExConfig
{
	/// <summary>
	/// Summary description for CUserInformation.
	/// </summary>
	public class UserInformation
		{
		static string fsLogin = "";
		public static string psLogin
			{
			get {return fsLogin;}
			set 
				{
				fsLogin = value; 
				Globals.goDesktops.poActive.psDesktopFileName = CInstallationDir.psExePath + @"DSK\" + value + ".xml";
				}
			}
		

		static string fsFirstName = "";
		public static string psFirstName
			{
			get {return fsFirstName;}
			set {fsFirstName = value;}
			}
		
		static string fsSurname = "";
		public static string psSurname
			{
			get {return fsSurname;}
			set {fsSurname = value;}
			}
		
		static bool fbAdmin = false;
		public static bool pbAdmin
			{
			get {return fbAdmin;}
			set {fbAdmin = value;}
			}

		/// <summary>
		/// For first name A, surname B and login c this gives "A B [c]".
		/// </summary>
		public static string gsGetFullName()
			{
			return string.Format("{0} {1} [{2}]", fsFirstName, fsSurname, fsLogin);
			}
		}
}
