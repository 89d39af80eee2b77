/*
 * Checks that bytes saved under an entry name read back unchanged, that the entry is reported as
 * encrypted, and that a plain non-archive file loads as normalized XML. Each test uses a uniquely
 * named temp file and deletes it only if every assertion passes.
 */
using System;
using System.IO;
using System.Text;
using Briritor.Data;
using Xunit;

namespace ExConfig.Tests
{
	public class ZipHandlerTests
	{
		[Fact]
		public void SavedEntryIsEncryptedAndReadsBack()
		{
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sys");
			ZipHandler.gSaveBytes(Encoding.UTF8.GetBytes("<cfg><system/></cfg>"), sFile, "system.cfg");

			ZipItemList oItems;
			Assert.True(ZipHandler.gbGetZipFileList(sFile, out oItems, true));
			Assert.Single(oItems);
			Assert.True(((ZipItem)oItems[0]).bEncypted);

			MemoryStream oStream;
			Assert.True(ZipHandler.gbLoadSingleFileFromZip(sFile, "system.cfg", out oStream));
			Assert.Equal("<cfg><system/></cfg>", Encoding.UTF8.GetString(oStream.ToArray()));
			// Entry lookup is case-sensitive, so "System.cfg" does not find "system.cfg".
			Assert.False(ZipHandler.gbLoadSingleFileFromZip(sFile, "System.cfg", out oStream));
			File.Delete(sFile);
		}

		[Fact]
		public void PlainFileLoadsAsXmlWithoutComments()
		{
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sys");
			File.WriteAllText(sFile, "<users><!-- none yet --><user login=\"a\"/></users>");
			// The comment node is dropped, and the empty element is written with a space before
			// "/>".
			Assert.Equal("<users><user login=\"a\" /></users>", ZipHandler.gsLoad(sFile));
			File.Delete(sFile);
		}
	}
}
