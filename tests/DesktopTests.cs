/*
 * Checks that a Desktop pointed at a file keeps string, integer, boolean and window-position
 * values from one instance to the next. It also checks that writes inside an update block are held
 * back until the block ends, and that a stored position lying off every screen gives way to the
 * given default. Each test instance gets its own file under a new GUID folder, so tests share no
 * state, and Dispose removes that folder.
 */
using System;
using System.Drawing;
using System.IO;
using Briritor.Data;
using Xunit;

namespace ExConfig.Tests
{
	public class DesktopTests : IDisposable
	{
		/// <summary>
		/// A new GUID folder for each instance keeps runs apart; xUnit builds a new instance for
		/// each test, so every test starts with no file.
		/// </summary>
		private string fsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "user.xml");

		public void Dispose()
		{
			// The check comes first because a test may end without any save; the whole GUID folder
			// is then deleted, not just the file.
			if (File.Exists(fsFile)) Directory.Delete(Path.GetDirectoryName(fsFile), true);
		}

		/// <summary>
		/// Each call builds a separate Desktop on the same test file, so a second one reads only
		/// what the first has written to it.
		/// </summary>
		private Desktop moOpen()
		{
			Desktop oDesktop = new Desktop();
			oDesktop.psDesktopFileName = fsFile;
			return oDesktop;
		}

		[Fact]
		public void WrittenValuesAreReadBackFromTheFile()
		{
			Desktop oDesktop = moOpen();
			oDesktop.gWriteString("language", "userselected", "de");
			oDesktop.gWriteInteger("options", "linkcolor", -16744256);
			oDesktop.gWriteBoolean("options", "demomode", true);
			oDesktop.gWritePosition("frmTips", "formpos", new Position(new Size(300, 200), new Point(10, 20), 0));

			Desktop oRead = moOpen();
			Assert.Equal("de", oRead.gsReadString("language", "userselected", ""));
			Assert.Equal(-16744256, oRead.giReadInteger("options", "linkcolor", 0));
			Assert.True(oRead.gbReadBoolean("options", "demomode", false));
			Position oPosition = oRead.goReadPosition("frmTips", "formpos", null);
			Assert.Equal(new Point(10, 20), oPosition.goLocation());
			Assert.Equal(new Size(300, 200), oPosition.goSize());
			// A key that was never written returns the passed default, 7.
			Assert.Equal(7, oRead.giReadInteger("options", "missing", 7));
		}

		[Fact]
		public void UpdateSavesOnlyAtItsEnd()
		{
			Desktop oDesktop = moOpen();
			oDesktop.gBeginUpdate();
			oDesktop.gWriteInteger("lvwDevices", "name", 120);
			// Inside the update block the write has not reached the disk yet: no file exists until
			// gEndUpdate.
			Assert.False(File.Exists(fsFile));
			oDesktop.gEndUpdate();
			Assert.Equal(120, moOpen().giReadInteger("lvwDevices", "name", 0));

			// Deleting the section is saved straight away, so a new Desktop on the file reads the
			// default 0.
			oDesktop.gDeleteSection("lvwDevices");
			Assert.Equal(0, moOpen().giReadInteger("lvwDevices", "name", 0));
		}

		[Fact]
		public void PositionOffEveryScreenGivesTheDefault()
		{
			Desktop oDesktop = moOpen();
			oDesktop.gWritePosition("frmTips", "formpos", new Position(new Size(300, 200), new Point(-90000, -90000), 0));
			Position oDefault = new Position(new Size(500, 300), new Point(0, 0), 0);
			// With the screen check on, the default object itself comes back (Assert.Same); with
			// it off, the stored off-screen location is returned as it was written.
			Assert.Same(oDefault, oDesktop.goReadPosition("frmTips", "formpos", oDefault, true));
			Assert.Equal(new Point(-90000, -90000), oDesktop.goReadPosition("frmTips", "formpos", oDefault, false).goLocation());
		}
	}
}
