/*
 * Checks the Lib helpers. Text-to-number conversions return the default on bad input, and the bool
 * and date text forms read back what they write. It also covers an MD5 hex digest and the XML
 * helpers that add, set and read element attributes and a version.
 */
using System;
using System.Xml;
using Quabemex;
using Xunit;

namespace ExConfig.Tests
{
	public class LibTests
	{
		[Fact]
		public void ConversionsFallBackToTheDefaultOnBadInput()
		{
			Assert.Equal(7, Lib.giStrToIntDef("x7", 7));
			Assert.Equal(7, Lib.giStrToIntDef(null, 7));
			// Spaces around the number are accepted.
			Assert.Equal(-3, Lib.giStrToIntDef(" -3 ", 7));
			Assert.Equal(0xFF0080C0, (uint)Lib.giHexToIntDef("FF0080C0", 0));
			Assert.Equal(16, Lib.giStrToIntHex("0x10"));
			// A comma is taken as the decimal separator: 2,5 gives 2.5.
			Assert.Equal(2.5, Lib.gdStrToFloatDef("2,5", 1));
			Assert.Equal(1.0, Lib.gdStrToFloatDef("abc", 1));
			// A blank id comes back as null; any other id is trimmed.
			Assert.Null(Lib.gsConvertId("  "));
			Assert.Equal("in1", Lib.gsConvertId(" in1 "));
		}

		[Fact]
		public void BoolDateAndHashKeepTheirTextForms()
		{
			Assert.True(Lib.gbStringToBool(Lib.gsBoolToString(true)));
			Assert.False(Lib.gbStringToBool("no"));
			Assert.True(Lib.gbStringToBool("True"));
			DateTime dt = new DateTime(2009, 3, 5, 14, 7, 30);
			// Dates are written as day.month.year with 24-hour time.
			Assert.Equal("05.03.2009 14:07:30", Lib.gsDateTimeToStr(dt));
			Assert.Equal(dt, Lib.gdtStringToDateTime("05.03.2009 14:07:30"));
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Lib.StringToMD5Hash("abc"));
		}

		[Fact]
		public void XmlHelpersReadWhatTheyWrite()
		{
			XmlDocument oDoc = new XmlDocument();
			oDoc.LoadXml("<dvc version=\"1.2\"><device/></dvc>");
			XmlNode oType = Lib.goAppendNewElement(oDoc.DocumentElement["device"], "type");
			Lib.gSetNodeAttr(oType, "value", 5);
			Assert.Equal("5", Lib.gsXmlNodeAttr(oDoc.DocumentElement["device"], "type", "value"));
			// A missing child element gives null.
			Assert.Null(Lib.gsXmlNodeAttr(oDoc.DocumentElement["device"], "name", "value"));
			Assert.Equal(new Version(1, 2), Lib.goGetVersion(oDoc.DocumentElement));
			oDoc.LoadXml("<lng><t id=\"a\" value=\"A\"/><t id=\"b\"/></lng>");
			Assert.Equal("A", Lib.gsXmlNodeAttrList(oDoc.DocumentElement, "id", "a", "value", "d"));
			// No child has id c, so the passed default d comes back.
			Assert.Equal("d", Lib.gsXmlNodeAttrList(oDoc.DocumentElement, "id", "c", "value", "d"));
		}
	}
}
