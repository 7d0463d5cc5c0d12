/*
 * Exercises PlaylistEdit on M3U and PLS playlists written to a temporary folder. Write creates a
 * playlist and returns its path with backslashes, and Save writes the edited list and reads back
 * its lines. The tests cover conversion between the two formats, including extended M3U titles and
 * lengths and a round trip back to the original lines. They also cover deleting entries by index
 * with renumbering, and the exceptions for a missing or empty playlist.
 */
using System;
using System.IO;
using Xunit;

namespace Risuhen.Tests
{
	public class PlaylistEditTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "risuhen-pe-" + Guid.NewGuid().ToString("N"));

		public PlaylistEditTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		// Writes a playlist and returns its path as Windows gives it (backslashes)
		private string Write(string name, params string[] lines)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllLines(path, lines);
			return path.Replace('/', '\\');
		}

		private string[] Save(PlaylistEdit pe)
		{
			string path = Path.Combine(dir, "saved.txt");
			Assert.True(pe.save_Playlist(path));
			return File.ReadAllLines(path);
		}

		[Fact]
		public void PlainM3uBecomesPls()
		{
			PlaylistEdit pe = new PlaylistEdit(Write("a.m3u", "\\music\\a.mp3", "", "b.mp3"));
			pe.change_PLS();
			Assert.Equal("PLS", pe.currentType());
			// The blank line is dropped, so the PLS has two entries numbered from 1.
			Assert.Equal(new[] { "[playlist]", "File1=\\music\\a.mp3", "File2=b.mp3", "NumberOfEntries=2", "Version=2" }, Save(pe));
		}

		[Fact]
		public void ExtendedM3uGoesToPlsAndBack()
		{
			string[] m3u = { "#EXTM3U", "#EXTINF:120,Song, One", "\\music\\a.mp3", "\\music\\b.mp3", "#EXTINF:30,Two", "\\music\\c.mp3" };
			PlaylistEdit pe = new PlaylistEdit(Write("a.m3u", m3u));
			pe.change_PLS();
			// A title containing a comma is kept whole, and b.mp3, which has no #EXTINF, gets no
			// Title or Length lines.
			Assert.Equal(new[] { "[playlist]", "File1=\\music\\a.mp3", "Title1=Song, One", "Length1=120", "File2=\\music\\b.mp3",
				"File3=\\music\\c.mp3", "Title3=Two", "Length3=30", "NumberOfEntries=3", "Version=2" }, Save(pe));
			pe.change_M3U();
			Assert.Equal("M3U", pe.currentType());
			// Converting back gives exactly the original lines, with #EXTINF placed before the
			// matching entries only.
			Assert.Equal(m3u, Save(pe));
			// takeTitle returns "length,title" for the entry at that zero-based index.
			Assert.Equal("30,Two", pe.takeTitle(2));
		}

		[Fact]
		public void PlsBecomesM3uAndM3uStaysAsItIs()
		{
			PlaylistEdit pe = new PlaylistEdit(Write("a.pls", "[playlist]", "File1=\\music\\a.mp3", "Title1=A", "Length1=5",
				"File2=\\music\\b.mp3", "NumberOfEntries=2", "Version=2"));
			pe.change_M3U();
			string[] m3u = { "#EXTM3U", "#EXTINF:5,A", "\\music\\a.mp3", "\\music\\b.mp3" };
			Assert.Equal(m3u, Save(pe));
			Assert.Equal("\\music\\b.mp3", pe.takeLinePath(1));
			// A second change_M3U on a list that is already M3U changes nothing.
			pe.change_M3U();
			Assert.Equal(m3u, Save(pe));
		}

		[Fact]
		public void DeleteFromExtendedM3uTakesItsExtinf()
		{
			PlaylistEdit pe = new PlaylistEdit(Write("a.m3u", "#EXTM3U", "#EXTINF:1,A", "\\a.mp3", "#EXTINF:2,B", "\\b.mp3", "\\c.mp3"));
			// Indexes count entries, not lines. Deleting a.mp3 also removes its #EXTINF, and b.mp3
			// becomes index 0.
			pe.Delete_List(new[] { 0, 2 });
			Assert.Equal(new[] { "#EXTM3U", "#EXTINF:2,B", "\\b.mp3" }, Save(pe));
			Assert.Equal("2,B", pe.takeTitle(0));
		}

		[Fact]
		public void DeleteFromPlsRenumbersTheRest()
		{
			PlaylistEdit pe = new PlaylistEdit(Write("a.pls", "[playlist]",
				"File1=\\1.mp3", "Title1=One", "Length1=1",
				"File2=\\2.mp3", "Title2=Two", "Length2=2",
				"File3=\\3.mp3", "Title3=Three", "Length3=3",
				"File4=\\4.mp3", "Title4=Four", "Length4=4",
				"NumberOfEntries=4", "Version=2"));
			pe.Delete_List(new[] { 1 });
			Assert.Equal(new[] { "[playlist]", "File1=\\1.mp3", "Title1=One", "Length1=1",
				"File2=\\3.mp3", "Title2=Three", "Length2=3", "File3=\\4.mp3", "Title3=Four", "Length3=4",
				"NumberOfEntries=3", "Version=2" }, Save(pe));

			// two more at once: what is left still points at its own lines
			pe.Delete_List(new[] { 0, 2 });
			Assert.Equal(new[] { "[playlist]", "File1=\\3.mp3", "Title1=Three", "Length1=3", "NumberOfEntries=1", "Version=2" }, Save(pe));
			Assert.Equal("\\3.mp3", pe.takeLinePath(0));
			Assert.Equal("3,Three", pe.takeTitle(0));
		}

		[Fact]
		public void MissingOrEmptyPlaylistIsRefused()
		{
			Assert.Throws<NotExistFileException>(() => new PlaylistEdit(Path.Combine(dir, "none.m3u").Replace('/', '\\')));
			Assert.Throws<NotExistListException>(() => new PlaylistEdit(Write("empty.m3u")));
		}
	}
}
