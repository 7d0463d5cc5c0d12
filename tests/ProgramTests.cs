/*
 * Runs the built Risuhen.exe under mono as a separate process, working in a temporary folder that
 * holds a music search folder, an "elsewhere" folder and a copy target. Settings rewrites
 * Risuhen.ini in the test binaries' folder, because the program reads it from its own base
 * directory. List writes playlists, and Read checks what the program saved. The tests cover usage
 * and failure exit codes, default ini creation, each change name, option parsing, save naming and
 * error-file output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Risuhen.Tests
{
	// Runs the built Risuhen.exe under mono as its own process, with the Risuhen.ini beside it that each test writes.
	public class ProgramTests : IDisposable
	{
		private readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
		private readonly string dir = Path.Combine(Path.GetTempPath(), "risuhen-run-" + Guid.NewGuid().ToString("N"));
		private readonly string music;

		public ProgramTests()
		{
			music = Path.Combine(dir, "music");
			Directory.CreateDirectory(Path.Combine(music, "Sub"));
			Directory.CreateDirectory(Path.Combine(dir, "elsewhere"));
			Directory.CreateDirectory(Path.Combine(dir, "save"));
			File.WriteAllText(Path.Combine(music, "Sub", "Long Track Name.mp3"), "x");
			File.WriteAllText(Path.Combine(dir, "elsewhere", "b.mp3"), "b");
			File.WriteAllText(Path.Combine(dir, "elsewhere", "c.wma"), "c");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static string Win(string path)
		{
			return path.Replace('/', '\\');
		}

		private void Settings(int type, string copy, string changing)
		{
			File.WriteAllLines(Path.Combine(bin, "Risuhen.ini"), new[] { "[Search]", "Path=" + Win(music), "SubFolder=1", "Type=" + type,
				"Title=1", "Artist=0", "Album=0", "Length=1", "ErrorLength=1", "ID3=1", "[Copy]", "Path=" + copy, "[Changing]", "Default=" + changing });
		}

		private string List(string name, params string[] lines)
		{
			File.WriteAllLines(Path.Combine(dir, name), lines);
			return Win(Path.Combine(dir, name));
		}

		private int Run(out string output, params string[] args)
		{
			// Each argument is wrapped in single quotes so paths with spaces stay one argument.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "'" + Path.Combine(bin, "Risuhen.exe") + "' '" + string.Join("' '", args) + "'");
			psi.UseShellExecute = false;
			psi.WorkingDirectory = dir;
			psi.RedirectStandardOutput = true;
			// Lets mono resolve the backslashed and differently-cased Windows-style paths the
			// tests pass.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(psi))
			{
				output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		private string[] Read(string name)
		{
			return File.ReadAllLines(Path.Combine(dir, name));
		}

		[Fact]
		public void UsageAndUnreadablePlaylists()
		{
			Settings(0, "", "changePLS");
			string output;
			// Only an option is given, so there is no playlist: usage is printed and the exit code
			// is 1.
			Assert.Equal(1, Run(out output, "NoOverwrite;"));
			Assert.Contains("usage", output);
			// The unreadable and empty lists fail and set exit code 1, but a.m3u is still
			// converted and saved as a.pls.
			Assert.Equal(1, Run(out output, Win(Path.Combine(dir, "none.m3u")), List("empty.m3u"), List("a.m3u", "\\x.mp3")));
			Assert.Equal(new[] { "[playlist]", "File1=\\x.mp3", "NumberOfEntries=1", "Version=2" }, Read("a.pls"));
			// a name in the working folder, with no '\'
			List("b.m3u", "\\x.mp3");
			Assert.Equal(0, Run(out output, "b.m3u"));
			Assert.Equal(Read("a.pls"), Read("b.pls"));
		}

		[Fact]
		public void DefaultSettingsAndChangeMuvo()
		{
			// Without an ini, the program writes the defaults, whose change list is changeMuvo.
			File.Delete(Path.Combine(bin, "Risuhen.ini"));
			string output;
			Assert.Equal(0, Run(out output, List("a.m3u", Win(Path.Combine(music, "Sub", "Long Track Name.mp3")))));
			// No NoOverwrite option, so the shortened list replaces a.m3u itself.
			Assert.EndsWith("\\Sub\\LONGTR~1.MP3", Read("a.m3u")[0]);
			Assert.Contains("Default=changeMuvo", File.ReadAllLines(Path.Combine(bin, "Risuhen.ini")));
		}

		[Fact]
		public void ChangeNomalPath()
		{
			Settings(0, "", "changeNomalPath");
			string output;
			// The folder case and the short name are both resolved back to the real long path.
			Assert.Equal(0, Run(out output, List("a.m3u", Win(Path.Combine(music, "SUB", "LONGTR~1.MP3")))));
			Assert.Equal(new[] { Path.GetFullPath(Path.Combine(music, "Sub", "Long Track Name.mp3")) }, Read("a.m3u"));
		}

		[Fact]
		public void ChangePlsThenM3uWithoutOverwriting()
		{
			Settings(0, "", "changeMuvo");
			string output;
			string m3u = List("a.m3u", "#EXTM3U", "#EXTINF:5,Song", "\\x.mp3");
			// The option list replaces the ini's changeMuvo default.
			Assert.Equal(0, Run(out output, "SpecifyChanging;changePLS;", m3u));
			Assert.Equal(new[] { "[playlist]", "File1=\\x.mp3", "Title1=Song", "Length1=5", "NumberOfEntries=1", "Version=2" }, Read("a.pls"));
			Assert.Equal(0, Run(out output, "SpecifyChanging;changeM3U;NoOverwrite;", Win(Path.Combine(dir, "a.pls"))));
			// a.m3u already exists, so NoOverwrite saves the result as a(2).m3u.
			Assert.Equal(new[] { "#EXTM3U", "#EXTINF:5,Song", "\\x.mp3" }, Read("a(2).m3u"));
		}

		[Fact]
		public void ChangeFilePathByTitleAndLength()
		{
			// an MP3 of 5 s titled "Moved Song", under another name
			byte[] frames = new byte[417 * 195 + 21];
			// A 10-byte ID3 header with size 21, then the TIT2 frame header and encoding byte; the
			// 10-byte title follows at offset 21, and the frame headers start at 31.
			byte[] tag = { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, 21, (byte)'T', (byte)'I', (byte)'T', (byte)'2', 0, 0, 0, 11, 0, 0, 0 };
			tag.CopyTo(frames, 0);
			System.Text.Encoding.ASCII.GetBytes("Moved Song").CopyTo(frames, 21);
			for (int i = 31; i < frames.Length; i += 417)
				new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.CopyTo(frames, i);
			File.WriteAllBytes(Path.Combine(music, "Sub", "renamed.mp3"), frames);

			// Type 1 searches by tag, with title and length matching and ErrorLength 1 as written
			// by Settings.
			Settings(1, "", "changeFilePath");
			string output;
			Assert.Equal(0, Run(out output, List("a.m3u", "#EXTM3U", "#EXTINF:5,Moved Song", "\\old\\song.mp3", "#EXTINF:9,Moved Song", "\\old\\other.mp3")));
			string[] saved = Read("a.m3u");
			Assert.Equal(Path.GetFullPath(Path.Combine(music, "Sub", "renamed.mp3")), Path.GetFullPath(saved[2]));
			// No file lasts 9 seconds, so the second entry keeps its old path.
			Assert.Equal("\\old\\other.mp3", saved[4]);
		}

		[Fact]
		public void FileCopyOfWhatTheSearchFolderLacks()
		{
			Settings(0, Win(Path.Combine(dir, "save")), "FileCopy");
			string output;
			string b = Win(Path.Combine(dir, "elsewhere", "b.mp3"));
			string gone = Win(Path.Combine(dir, "elsewhere", "gone.mp3"));
			Assert.Equal(0, Run(out output, "ErrorOutput;", List("a.m3u", Win(Path.Combine(music, "Sub", "Long Track Name.mp3")), b, gone)));
			// The track already in the search folder is not copied; only b.mp3 is.
			Assert.Equal(new[] { "b.mp3" }, Directory.GetFiles(Path.Combine(dir, "save")).Select(Path.GetFileName));
			// gone.mp3 does not exist, so it is reported in a_error.txt, named after the saved
			// a.m3u.
			Assert.Equal(new[] { gone }, Read("a_error.txt"));
			// Without PathChange, the playlist still points at the original b.mp3.
			Assert.Equal(b, Read("a.m3u")[1]);
		}

		[Fact]
		public void DeleteInvalidNameWithFilter()
		{
			Settings(0, "", "changeMuvo");
			string output;
			string b = Win(Path.Combine(dir, "elsewhere", "b.mp3"));
			// The filter ".mp3" keeps only names containing it: c.wma fails the filter, and
			// \none.mp3 does not exist.
			Assert.Equal(0, Run(out output, "SpecifyChanging;deleteInvalidName;", "NameFileter[.mp3];",
				List("a.pls", "[playlist]", "File1=" + Win(Path.Combine(dir, "elsewhere", "c.wma")), "File2=" + b, "Title2=B", "Length2=1",
				"File3=\\none.mp3", "NumberOfEntries=3", "Version=2")));
			// Only b is left, renumbered to entry 1 with its title and length.
			Assert.Equal(new[] { "[playlist]", "File1=" + b, "Title1=B", "Length1=1", "NumberOfEntries=1", "Version=2" }, Read("a.pls"));
		}
	}
}
