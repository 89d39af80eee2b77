/*
 * Checks the Localizer against a catalogue and a German language file written into a temporary
 * install root. Texts are looked up by catalogue id and item id, giving an empty string or a
 * passed default when they are missing. The language file replaces only items the catalogue
 * already has.
 */
using System;
using System.IO;
using System.Reflection;
using Briritor.Data;
using Xunit;

namespace ExConfig.Tests
{
	public class LocalizerTests
	{
		/// <summary>
		/// Holds the result of the one-time gbInit, which the first test checks.
		/// </summary>
		static bool fbInit;

		/// <summary>
		/// The install root is the runner's folder under test, so it is pointed at a new folder
		/// holding SYS\catalog.sys and LNG\de.lng. The catalogue is loaded once for all tests.
		/// </summary>
		static LocalizerTests()
		{
			string sRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
			Directory.CreateDirectory(sRoot + "SYS");
			Directory.CreateDirectory(sRoot + "LNG");
			File.WriteAllText(sRoot + "SYS/catalog.sys",
				"<c><catalog id=\"117\"><i id=\"104\" text=\"ExConfig\"/><i id=\"105\" text=\"User: {0}\\r\\nRole\"/></catalog>" +
				"<catalog id=\"1000\"><i id=\"101\" text=\"Required field is empty [{0}].\"/><i id=\"102\" text=\" \"/></catalog></c>");
			File.WriteAllText(sRoot + "LNG/de.lng",
				"<l><language id=\"de\" name=\"Deutsch\"/><report directory=\"rpt\" file=\"report.htm\"/>" +
				"<catalog id=\"117\"><i id=\"104\" text=\"ExConfig DE\"/><i id=\"999\" text=\"nicht im Katalog\"/></catalog></l>");
			// fsExePath is set by reflection before gbInit runs, so the catalogue is read from the
			// temp root.
			typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, sRoot);
			fbInit = Localizer.gbInit();
		}

		[Fact]
		public void CatalogueTextsAndDefaults()
		{
			Assert.True(fbInit);
			Assert.Equal("Required field is empty [{0}].", Localizer.gsText(1000, 101));
			Assert.Equal("User: {0}\r\nRole", Localizer.gsText(117, 105));
			// An unknown item in a known catalogue gives an empty string.
			Assert.Equal("", Localizer.gsText(1000, 999));
			// Item 102 holds only a space, and the passed default is returned for it.
			Assert.Equal("Delete item [{0}]?", Localizer.gsText(1000, 102, "Delete item [{0}]?"));
			// An unknown catalogue, 5, also returns the default.
			Assert.Equal("none", Localizer.gsText(5, 101, "none"));
		}

		[Fact]
		public void LanguageFileOverridesOnlyCatalogueItems()
		{
			Localizer.gPrepareLanguage("de");
			Assert.Equal("de", Localizer.psActualLanguage);
			Assert.Equal("ExConfig DE", Localizer.gsText(117, 104));
			// Item 999 exists only in the language file, so it is not taken.
			Assert.Equal("", Localizer.gsText(117, 999));
			// The report path joins the language file's directory and file name with a backslash.
			Assert.Equal("rpt\\report.htm", Localizer.psReportFile);
		}
	}
}
