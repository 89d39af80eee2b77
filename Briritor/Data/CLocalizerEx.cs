/*
 * Holds display strings keyed by an id and an attribute name. gScanXml walks an XML tree and
 * records default texts from elements that carry lngid. gLocalize then overlays one language's
 * texts from a languages node. gsGetText returns the overlay or, when none was applied, the
 * default. Empty, duplicate or unknown keys throw ExceptionLocalizerEx.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Text;

namespace Briritor.Data {
	internal class CLocalizerExItem {
		private string fsText;
		/// <summary>
		/// The setter turns the four characters \r\n, as written in XML, into a real line break; a
		/// null value throws here.
		/// </summary>
		public string psLngId, psLngAt, psDefault; public string psText{get{return fsText;}
			set { fsText = value.Replace(@"\r\n","\r\n");}
		}

		public CLocalizerExItem(string sLngId, string sLngAt, string sDefault) {
			psLngAt = sLngAt; psLngId = sLngId;  psDefault = sDefault.Replace(@"\r\n","\r\n");
			psText = "";
		}
		
		/// <summary>
		/// An empty text falls back to the default, which is why gLocalize resets texts to ""
		/// rather than removing items.
		/// </summary>
		public string gsText() {
			if (psText == null || psText == "") return psDefault;
			else return psText;
		}

		/// <summary>
		/// Emits a C# constant declaration: id "save" with default "Save" gives public const string
		/// csSave = "save"; //Save. The id is never empty here because gAddText rejects empty ids.
		/// </summary>
		public override string ToString() {
			string s = psLngId;
			s = Char.ToUpper(s[0]) + s.Substring(1);
			return string.Format("public const string cs{2} = \"{0}\"; //{1}",psLngId, psDefault, s);
		}

	}

	public class ExceptionLocalizerEx : Exception {
		public ExceptionLocalizerEx(string sMessage) : base(sMessage) {}
	}

	public class CLocalizerEx {
		//---- xml constants ---
		const string csLngId = "lngid";
		const string csLngAt = "lngat";
		//---- class members ---
		SortedList foItems;

		public CLocalizerEx() {foItems = new SortedList();}

		private void mThrowException(string sText) {throw new ExceptionLocalizerEx("[CLocalizerEx] " + sText);}
		private string msEncodeKey(string sLngId, string sLngAt) { return sLngId + '&' + sLngAt;}
		
		public void gAddTextValue(string sLngId, string sText) { gAddText(sLngId, "value", sText); }
		private bool mbNullEmpty(string s) { return (s == null || s == ""); }
		public void gAddText(string sLngId, string sLngAt, string sText) {
			if (mbNullEmpty(sLngId) || mbNullEmpty(sLngAt) || mbNullEmpty(sText)) 
				mThrowException(string.Format("one of required data is empty: LngId = {0}, LngAt = {1}, Text = {2}", sLngId, sLngAt, sText));
			// SortedList.Add throws when the key is already present, so a second scan of the same
			// id and attribute fails, and its message is wrapped in ExceptionLocalizerEx.
			try {foItems.Add(	msEncodeKey(sLngId, sLngAt),
						new CLocalizerExItem(sLngId, sLngAt, sText)
					);
			} catch(Exception oException) {
				mThrowException(string.Format("{0}: LngId = {1}, LngAt = {2}, Text = {3}",oException.Message,sLngId, sLngAt, sText));
			}
		}

		public string gsGetTextValue(string sLngId) { return gsGetText(sLngId, "value"); }
		public string gsGetText(string sLngId, string sLngAt) {
			CLocalizerExItem oItem = (CLocalizerExItem)foItems[msEncodeKey(sLngId, sLngAt)];
			if (oItem == null) mThrowException(string.Format("item not found: LngId = {0}, LngAt = {1}", sLngId, sLngAt));
			return oItem.gsText();
		}


		private void mLocalizeFromNode(XmlNode oLngNode) {
			string sId, sAt, sText;
			CLocalizerExItem oItem;

			foreach (XmlNode oNode0 in oLngNode.ChildNodes) {
				if (oNode0.Name != "litem") continue;
				sId = Quabemex.Lib.gsXmlAttr(oNode0, csLngId);
				sAt = Quabemex.Lib.gsXmlAttr(oNode0, csLngAt);
				sText = Quabemex.Lib.gsXmlAttr(oNode0, "text");
				oItem = (CLocalizerExItem)foItems[msEncodeKey(sId, sAt)];
				if (oItem == null) {
					continue;
				}
				oItem.psText = sText;
			}
		}

		public void gLocalize(XmlNode oLanguagesNode, string sLngId) {
			// Clearing first means that a null or wrong node, or a language id that is not found,
			// leaves every item on its default.
			foreach (CLocalizerExItem oItem in foItems.Values) oItem.psText = "";
			if (oLanguagesNode == null) return;
			if (oLanguagesNode.Name != "languages") return;

			string s; foreach (XmlNode oNode in oLanguagesNode) {
				s = Quabemex.Lib.gsXmlAttr(oNode, "id");
				if (s != sLngId) continue;
				mLocalizeFromNode(oNode);
				// Only the first child whose id matches is applied.
				break;
			}
		}

		
		/// <summary>
		/// A languages element directly under the document element holds translations, so it is
		/// skipped rather than read as defaults.
		/// </summary>
		private void mParseNode(XmlNode oRootNode) {
			if (oRootNode.OwnerDocument != null
				&& oRootNode.ParentNode == oRootNode.OwnerDocument.DocumentElement
				&& oRootNode.Name == "languages") return;
			
			foreach (XmlNode oNode in oRootNode.ChildNodes) {
				string s1 = Quabemex.Lib.gsXmlAttr(oNode, csLngAt);
				string s0 = Quabemex.Lib.gsXmlAttr(oNode, csLngId);
				if (s0 != null) {
					if (s1 != null){
						// Names after lngat are split on commas without trimming, so "text,hint"
						// reads the text and hint attributes, while a space after a comma becomes
						// part of the name.
						string[] sa = s1.Split(',');
						foreach (string s in sa) {
							string t = Quabemex.Lib.gsXmlAttr(oNode, s);
							gAddText(s0, s, t);
						}
					} else foreach (XmlAttribute oAttr in oNode.Attributes) {
						if (oAttr.Name == csLngId) continue;
						gAddText(s0, oAttr.Name, oAttr.Value);
					}
				}				
				mParseNode(oNode);
			}
		}

		private string msDumpLocalizerData() {
			StringBuilder oString = new StringBuilder();
			foreach (CLocalizerExItem oItem in foItems.Values)
				oString.Append(oItem + "\r");
			return oString.ToString();	
		}



		/// <summary>
		/// Any failure, ExceptionLocalizerEx included, is rethrown as a plain Exception whose
		/// message starts with sSource and whose inner exception is the original.
		/// </summary>
		public void gScanXml(XmlNode oStartNode, string sSource) {
			try	{mParseNode(oStartNode);
			} catch (Exception oEx) {
				string s = sSource + ": "  + oEx.Message;
				throw new Exception(s, oEx);
			}
		}

		/// <summary>
		/// LoadXml runs outside that try, so malformed XML throws without the source prefix.
		/// </summary>
		public void gScanXml(string sXML, string sSource) {
			XmlDocument oX = new XmlDocument();
			oX.LoadXml(sXML);
			gScanXml(oX, sSource);
		}

	}
}
