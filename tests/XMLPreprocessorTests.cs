/*
 * The test builds a temporary install folder holding INC includes and a test.dvc. It points
 * CInstallationDir's private static fsExePath at that folder and expands the file with
 * CXMLPreprocessor.goGetXml, comparing the whole output with the expected XML. The finally block
 * restores the old path and deletes the folder even when the assertion fails.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using Briritor.Data;
using Devices;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs alone, because it points CInstallationDir at its own folder for a while.
	/// </summary>
	[CollectionDefinition("InstallationDir", DisableParallelization = true)]
	public class InstallationDirCollection
	{
	}

	[Collection("InstallationDir")]
	public class XMLPreprocessorTests
	{
		[Fact]
		public void ExpandsIncludeIfAndFor()
		{
			string sDir = Path.Combine(Path.GetTempPath(), "xpp-" + Path.GetRandomFileName()) + "/";
			Directory.CreateDirectory(sDir + "INC");
			// n is 2, so c[%!n*2%] becomes c4.
			File.WriteAllText(sDir + "INC/common.inc", "<inc><_var_ name='n' type='int' value='2' /><common id='c[%!n*2%]' /></inc>");
			// An include reads the variables of the file that includes it and of an earlier include.
			File.WriteAllText(sDir + "INC/uses.inc", "<inc><uses v='[%!max%]' n='[%!n%]' /></inc>");
			// uses.inc sees max=3 from test.dvc and n=2 from common.inc, which gives v="3" and
			// n="2".
			File.WriteAllText(sDir + "test.dvc",
				"<dvc version='1.0'><include file='common.inc' />" +
				"<_var_ name='max' type='int' value='3' /><include file='uses.inc' /><name>Text</name>" +
				"<_if_ condition='[%!max &gt; 2 &amp;&amp; !max &lt; 5%]'><then><big /></then><else><small /></else></_if_>" +
				"<parts><_for_ var='i' init='1' done='[%!max-1%]'><part id='p[%!i%]' n='[%!i*10%]' /></_for_></parts></dvc>");
			FieldInfo oExePath = typeof(CInstallationDir).GetField("fsExePath", BindingFlags.NonPublic | BindingFlags.Static);
			// The old value is kept so the finally block can put it back for other tests.
			object oOldExePath = oExePath.GetValue(null);
			oExePath.SetValue(null, sDir);
			try
			{
				CXMLPreprocessor.pbDisableLocalizer = true;
				XmlDocument oXml = CXMLPreprocessor.goGetXml(sDir + "test.dvc", sDir, false);
				// The _var_, _if_ and _for_ elements themselves do not appear in the output; only
				// their results do.
				Assert.Equal("<dvc version=\"1.0\"><common id=\"c4\" /><uses v=\"3\" n=\"2\" /><name>Text</name><big /><parts><part id=\"p1\" n=\"10\" /><part id=\"p2\" n=\"20\" /></parts></dvc>", oXml.OuterXml);
			}
			finally
			{
				oExePath.SetValue(null, oOldExePath);
				Directory.Delete(sDir, true);
			}
		}
	}
}
