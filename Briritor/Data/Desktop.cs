using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace Briritor.Data
{
	/// <summary>
	/// The settings of one user, or the global ones: values by section and key in one XML file,
	/// &lt;desktop&gt;&lt;section name=".."&gt;&lt;item name=".." value=".."/&gt;&lt;/section&gt;&lt;/desktop&gt;.
	/// Every write saves the file at once, except between gBeginUpdate and gEndUpdate, which save
	/// once at the end. Until psDesktopFileName is set the values stay in memory only.
	/// </summary>
	public class Desktop
	{
		private const string csRootNode = "desktop";
		private const string csSectionNode = "section";
		private const string csItemNode = "item";
		private const string csAttrName = "name";
		private const string csAttrValue = "value";

		private string fsDesktopFileName = null;
		private XmlDocument foDocument;
		private int fiUpdateCount = 0;

		public Desktop()
		{
			mClear();
		}

		/// <summary>
		/// Setting the name drops the values held so far and reads the file, when it exists. A
		/// file that is not XML counts as empty, and is overwritten by the next write.
		/// </summary>
		public string psDesktopFileName
		{
			set
			{
				fsDesktopFileName = value;
				mClear();
				if (!File.Exists(value)) return;
				try
				{
					foDocument.Load(value);
				}
				catch (XmlException)
				{
					mClear();
				}
			}
		}

		private void mClear()
		{
			foDocument = new XmlDocument();
			foDocument.XmlResolver = null;
			Lib.goAppendNewElement(foDocument, csRootNode);
		}

		/// <summary>
		/// The child of oParent whose name attribute is sName; with bCreate a missing one is
		/// appended as an element sNodeName, otherwise null. A null parent gives null.
		/// </summary>
		private XmlNode moGetNode(XmlNode oParent, string sNodeName, string sName, bool bCreate)
		{
			if (oParent == null) return null;
			foreach (XmlNode oNode in oParent.ChildNodes)
				if (Lib.gsXmlAttr(oNode, csAttrName) == sName) return oNode;
			if (!bCreate) return null;
			XmlNode oNew = Lib.goAppendNewElement(oParent, sNodeName);
			Lib.gSetNodeAttr(oNew, csAttrName, sName);
			return oNew;
		}

		private void mAutoSave()
		{
			if (fiUpdateCount == 0) gSave();
		}

		public void gSave()
		{
			if (fsDesktopFileName == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fsDesktopFileName)));
			foDocument.Save(fsDesktopFileName);
		}

		public void gBeginUpdate()
		{
			fiUpdateCount++;
		}

		public void gEndUpdate()
		{
			fiUpdateCount--;
			mAutoSave();
		}

		public void gDeleteSection(string sSection)
		{
			XmlNode oSection = moGetNode(foDocument.DocumentElement, csSectionNode, sSection, false);
			if (oSection == null) return;
			foDocument.DocumentElement.RemoveChild(oSection);
			mAutoSave();
		}

		public string gsReadString(string sSection, string sKey, string sDefault)
		{
			XmlNode oSection = moGetNode(foDocument.DocumentElement, csSectionNode, sSection, false);
			string sValue = Lib.gsXmlAttr(moGetNode(oSection, csItemNode, sKey, false), csAttrValue);
			return (sValue == null) ? sDefault : sValue;
		}

		public void gWriteString(string sSection, string sKey, string sValue)
		{
			XmlNode oSection = moGetNode(foDocument.DocumentElement, csSectionNode, sSection, true);
			Lib.gSetNodeAttr(moGetNode(oSection, csItemNode, sKey, true), csAttrValue, sValue);
			mAutoSave();
		}

		public int giReadInteger(string sSection, string sKey, int iDefault)
		{
			return Lib.giStrToIntDef(gsReadString(sSection, sKey, null), iDefault);
		}

		public void gWriteInteger(string sSection, string sKey, int iValue)
		{
			gWriteString(sSection, sKey, iValue.ToString(CultureInfo.InvariantCulture));
		}

		public bool gbReadBoolean(string sSection, string sKey, bool bDefault)
		{
			string sValue = gsReadString(sSection, sKey, null);
			return (sValue == null) ? bDefault : Lib.gbStringToBool(sValue);
		}

		public void gWriteBoolean(string sSection, string sKey, bool bValue)
		{
			gWriteString(sSection, sKey, Lib.gsBoolToString(bValue));
		}

		/// <summary>
		/// Stored as "x;y;width;height;state".
		/// </summary>
		public void gWritePosition(string sSection, string sKey, Position oPosition)
		{
			Point oLocation = oPosition.goLocation();
			Size oSize = oPosition.goSize();
			gWriteString(sSection, sKey, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}",
				oLocation.X, oLocation.Y, oSize.Width, oSize.Height, oPosition.piState));
		}

		public Position goReadPosition(string sSection, string sKey, Position oDefault)
		{
			return goReadPosition(sSection, sKey, oDefault, false);
		}

		/// <summary>
		/// A missing or malformed entry gives oDefault. With bOnScreen so does a stored place that
		/// lies on none of the screens now (a monitor removed, a lower resolution).
		/// </summary>
		public Position goReadPosition(string sSection, string sKey, Position oDefault, bool bOnScreen)
		{
			string sValue = gsReadString(sSection, sKey, "");
			string[] asItems = sValue.Split(';');
			if (asItems.Length != 5) return oDefault;
			int[] aiItems = new int[5];
			for (int i = 0; i < 5; i++)
				if (!int.TryParse(asItems[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out aiItems[i])) return oDefault;
			Position oPosition = new Position(new Size(aiItems[2], aiItems[3]), new Point(aiItems[0], aiItems[1]), aiItems[4]);
			if (!bOnScreen) return oPosition;
			Rectangle oBounds = new Rectangle(oPosition.goLocation(), oPosition.goSize());
			foreach (Screen oScreen in Screen.AllScreens)
				if (oScreen.WorkingArea.IntersectsWith(oBounds)) return oPosition;
			return oDefault;
		}
	}
}
