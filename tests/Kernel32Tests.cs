/*
 * Checks the kernel32-based path handling. A temporary folder holds long-named and short-named
 * files, including one in a folder with a space, and playlists are written with backslashed paths
 * as Windows would give them. The tests turn paths into 8.3 short names and back, find a moved
 * file by case-insensitive name in subfolders, and read free drive space. Each test gets a fresh
 * folder that Dispose removes.
 */
using System;
using System.IO;
using Xunit;

namespace Risuhen.Tests
{
	// Goes through the kernel32.dll stand-in (stubs/kernel32.c) as PlaylistEdit, FindFile and FileCopyEdit call it.
	public class Kernel32Tests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "risuhen-k32-" + Guid.NewGuid().ToString("N"));
		private readonly string[] songs;

		public Kernel32Tests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "music", "My Folder"));
			// The two "Long Track Name" files share the prefix LONGTR, so their short names differ
			// only by ~1 and ~2; short.mp3 already fits 8.3.
			songs = new[] { Path.Combine(dir, "music", "Long Track Name One.mp3"), Path.Combine(dir, "music", "Long Track Name Two.mp3"),
				Path.Combine(dir, "music", "short.mp3"), Path.Combine(dir, "music", "My Folder", "Another Song.mp3") };
			foreach (string song in songs)
				File.WriteAllText(song, "x");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static string Win(string path)
		{
			return path.Replace('/', '\\');
		}

		private PlaylistEdit Playlist(params string[] lines)
		{
			string list = Path.Combine(dir, "list.m3u");
			File.WriteAllLines(list, lines);
			return new PlaylistEdit(Win(list));
		}

		[Fact]
		public void ShortPathsAndBackToLongOnes()
		{
			PlaylistEdit pe = Playlist(Win(songs[0]), Win(songs[1]), Win(songs[2]), Win(songs[3]), Win(Path.Combine(dir, "missing.mp3")));
			// change83 returns the entries it cannot shorten; here that is only the missing file.
			Assert.Equal(new[] { Win(Path.Combine(dir, "missing.mp3")) }, pe.change83());
			string[] shortPaths = pe.listCreate();
			Assert.EndsWith("\\music\\LONGTR~1.MP3", shortPaths[0]);
			Assert.EndsWith("\\music\\LONGTR~2.MP3", shortPaths[1]);
			// A name already in 8.3 form keeps its case.
			Assert.EndsWith("\\music\\short.mp3", shortPaths[2]);
			Assert.EndsWith("\\music\\MYFOLD~1\\ANOTHE~1.MP3", shortPaths[3]);
			// The temporary path has no drive letter, so after backslashing it starts at the root.
			Assert.StartsWith("\\", shortPaths[0]);

			// The missing entry was left as it was, so it is again the only error.
			Assert.Equal(new[] { shortPaths[4] }, pe.LongPath_change());
			string[] longPaths = pe.listCreate();
			for (int i = 0; i < songs.Length; i++)
				Assert.Equal(Path.GetFullPath(songs[i]), longPaths[i]);
		}

		[Fact]
		public void FindFileFindsANameInOtherCaseInASubfolder()
		{
			string moved = Win(Path.Combine(dir, "old", "ANOTHER SONG.MP3"));
			// The search folder ends in '\' and subfolders are on, so the upper-case name matches
			// songs[3] under "My Folder".
			Assert.Equal(Win(songs[3]), new FindFile(Win(Path.Combine(dir, "music")) + "\\", true).change_FilePath(moved));
			// Without subfolders nothing matches, and the path is returned unchanged.
			Assert.Equal(moved, new FindFile(Win(Path.Combine(dir, "music")), false).change_FilePath(moved));
		}

		[Fact]
		public void FreeDriveNeedsADrive()
		{
			PlaylistEdit pe = Playlist(Win(songs[0]));
			// A path beginning with a drive letter yields a positive KB count; one without a drive
			// yields -1.
			Assert.True(new FileCopyEdit(pe, "C:" + Win(dir) + "\\").freeDrive() > 0);
			Assert.Equal(-1, new FileCopyEdit(pe, Win(dir)).freeDrive());
		}
	}
}
