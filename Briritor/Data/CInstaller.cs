/*
 * Holds a project's ten installer fields as strings and moves them to and from XML. gLoadFromXml
 * overwrites a field only when its child element yields a value, gSaveToXml appends a fresh
 * installer element with one child per field, and gClear empties them all. Nine fields have public
 * setters; the image field changes only through gClear and loading.
 */
using System;
using System.Xml;
using Quabemex;

namespace Briritor.Data
{
	/// <summary>
	/// The installer of the project, saved in the project's properties as
	/// &lt;installer&gt;&lt;name value=".."/&gt;&lt;street value=".."/&gt;...&lt;/installer&gt;.
	/// </summary>
	public class CInstaller
	{
		/// <summary>
		/// Names of the child elements under the installer element; each child keeps its text in
		/// the value attribute, not as element text.
		/// </summary>
		private const string csXmlInstallerNode = "installer";
		private const string csXmlAttrValue = "value";
		private const string csXmlName = "name";
		private const string csXmlStreet = "street";
		private const string csXmlZipCode = "zipcode";
		private const string csXmlCity = "city";
		private const string csXmlContact = "contact";
		private const string csXmlPhone = "phone";
		private const string csXmlFax = "fax";
		private const string csXmlMail = "mail";
		private const string csXmlUrl = "url";
		private const string csXmlImage = "image";

		/// <summary>
		/// Each field starts as an empty string, so a field that no load has filled reads as empty,
		/// not null.
		/// </summary>
		private string fsName = "";
		private string fsStreet = "";
		private string fsZipCode = "";
		private string fsCity = "";
		private string fsContact = "";
		private string fsPhone = "";
		private string fsFax = "";
		private string fsMail = "";
		private string fsUrl = "";
		private string fsImage = "";

		public string psName { get { return fsName; } set { fsName = value; } }
		public string psStreet { get { return fsStreet; } set { fsStreet = value; } }
		public string psZipCode { get { return fsZipCode; } set { fsZipCode = value; } }
		public string psCity { get { return fsCity; } set { fsCity = value; } }
		public string psContact { get { return fsContact; } set { fsContact = value; } }
		public string psPhone { get { return fsPhone; } set { fsPhone = value; } }
		public string psFax { get { return fsFax; } set { fsFax = value; } }
		public string psMail { get { return fsMail; } set { fsMail = value; } }
		public string psUrl { get { return fsUrl; } set { fsUrl = value; } }
		/// <summary>
		/// The installer's logo for reports; it comes only from the project file.
		/// </summary>
		public string psImage { get { return fsImage; } }

		/// <summary>
		/// Resets all ten fields, including the image, which has no other way back to empty.
		/// Because loading keeps the old value of any field the file lacks, clear first when one
		/// project's values must not carry over to the next.
		/// </summary>
		public void gClear()
		{
			fsName = "";
			fsStreet = "";
			fsZipCode = "";
			fsCity = "";
			fsContact = "";
			fsPhone = "";
			fsFax = "";
			fsMail = "";
			fsUrl = "";
			fsImage = "";
		}

		/// <summary>
		/// Only the values present overwrite the fields; a project without an installer element
		/// keeps them as they are. Every project version stores the installer the same way.
		/// </summary>
		public void gLoadFromXml(XmlNode oRootNode, Version oVersion)
		{
			// The XmlNode indexer gives null when the root has no installer element.
			XmlNode oNode = oRootNode[csXmlInstallerNode];
			fsName = msRead(oNode, csXmlName, fsName);
			fsStreet = msRead(oNode, csXmlStreet, fsStreet);
			fsZipCode = msRead(oNode, csXmlZipCode, fsZipCode);
			fsCity = msRead(oNode, csXmlCity, fsCity);
			fsContact = msRead(oNode, csXmlContact, fsContact);
			fsPhone = msRead(oNode, csXmlPhone, fsPhone);
			fsFax = msRead(oNode, csXmlFax, fsFax);
			fsMail = msRead(oNode, csXmlMail, fsMail);
			fsUrl = msRead(oNode, csXmlUrl, fsUrl);
			fsImage = msRead(oNode, csXmlImage, fsImage);
		}

		private string msRead(XmlNode oNode, string sChild, string sOld)
		{
			string s = Lib.gsXmlNodeAttr(oNode, sChild, csXmlAttrValue);
			// When the read gives null, the old value stays. For example, a file whose installer
			// has only a name child changes fsName and keeps the other nine fields.
			return (s == null) ? sOld : s;
		}

		public void gSaveToXml(XmlNode oRootNode)
		{
			// Each call appends a new installer element without removing an existing one, so
			// saving twice into the same root gives two installer elements.
			XmlNode oNode = Lib.goAppendNewElement(oRootNode, csXmlInstallerNode);
			mWrite(oNode, csXmlName, fsName);
			mWrite(oNode, csXmlStreet, fsStreet);
			mWrite(oNode, csXmlZipCode, fsZipCode);
			mWrite(oNode, csXmlCity, fsCity);
			mWrite(oNode, csXmlContact, fsContact);
			mWrite(oNode, csXmlPhone, fsPhone);
			mWrite(oNode, csXmlFax, fsFax);
			mWrite(oNode, csXmlMail, fsMail);
			mWrite(oNode, csXmlUrl, fsUrl);
			mWrite(oNode, csXmlImage, fsImage);
		}

		private void mWrite(XmlNode oNode, string sChild, string sValue)
		{
			// Empty strings are written too, so every saved installer has all ten children.
			Lib.gSetNodeAttr(Lib.goAppendNewElement(oNode, sChild), csXmlAttrValue, sValue);
		}
	}
}
