/*
 * Builds small MP3 and WAV files byte by byte and checks tag and play-time matching through
 * mp3infpEdit and FindFile. Mp3 writes an optional ID3v2.3 title frame, enough MPEG frames for a
 * given number of seconds, and an optional ID3v1 tag. The tests cover which tag supplies the title
 * for each ID3 setting, how ErrorLength widens the length match, finding a moved file by title and
 * length, and reading a WAV title from its LIST INFO chunk.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Risuhen.Tests
{
	// Reads the files that it writes through the mp3infp.dll replacement (stubs/mp3infp.cpp), as FindFile does.
	public class Mp3infpTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "risuhen-mp3-" + Guid.NewGuid().ToString("N"));

		public Mp3infpTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static string Win(string path)
		{
			return path.Replace('/', '\\');
		}

		// An MP3 of about `seconds` seconds: an ID3v2.3 title, MPEG frames of 128 kbit/s at 44.1 kHz, an ID3v1 title
		private string Mp3(string name, string titleV2, string titleV1, int seconds)
		{
			MemoryStream ms = new MemoryStream();
			if (titleV2 != null)
			{
				byte[] text = Encoding.ASCII.GetBytes(titleV2);
				// The frame body is an encoding byte followed by the text, e.g. 11 bytes for
				// "Moved Song".
				int frame = 1 + text.Length;
				// Only the last byte of the tag size is set, 10 frame-header bytes plus the body,
				// so titles must stay short enough to fit it.
				ms.Write(new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, (byte)(10 + frame) }, 0, 10);
				// Frame ID, a four-byte size, two flag bytes and the encoding byte 0, giving 11
				// bytes ahead of the text.
				ms.Write(new byte[] { (byte)'T', (byte)'I', (byte)'T', (byte)'2', 0, 0, 0, (byte)frame, 0, 0, 0 }, 0, 11);
				ms.Write(text, 0, text.Length);
			}
			// Each frame is 4 header bytes plus 413 zero bytes, 417 in all, and 39 frames count as
			// one second, so 5 seconds is 195 frames.
			for (int i = 0; i < seconds * 39; i++)
			{
				ms.Write(new byte[] { 0xFF, 0xFB, 0x90, 0x64 }, 0, 4);
				ms.Write(new byte[413], 0, 413);
			}
			if (titleV1 != null)
			{
				byte[] tag = new byte[128];
				// The ID3v1 title field starts right after "TAG"; unused bytes stay zero.
				Encoding.ASCII.GetBytes("TAG" + titleV1).CopyTo(tag, 0);
				tag[127] = 255;
				ms.Write(tag, 0, 128);
			}
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, ms.ToArray());
			return Win(path);
		}

		[Fact]
		public void FindFileFindsAMovedTrackByTitleAndLength()
		{
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			Mp3(Path.Combine("sub", "other name.mp3"), "Moved Song", null, 5);
			Mp3("decoy.mp3", "Moved Song", null, 9);
			// The arguments are: search type 1, title and length matching on, ErrorLength 1, ID3
			// setting 1.
			FindFile ff = new FindFile(Win(dir), true, 1, true, false, false, true, 1, 1, IntPtr.Zero);
			// The 5-second file in "sub" matches "5,Moved Song"; the 9-second decoy has the same
			// title but is 4 seconds off.
			Assert.Equal(Path.Combine(dir, "sub", "other name.mp3"), Path.GetFullPath(ff.change_FilePath("\\old\\gone.mp3", "5,Moved Song")));
			// At 7 seconds, both files are 2 seconds off, which is more than ErrorLength 1.
			Assert.False(ff.search_FilePath("\\old\\gone.mp3", "7,Moved Song"));
		}

		[Fact]
		public void TitlePicksTheTagByMp3Type()
		{
			string both = Mp3("both.mp3", "Title Two", "Title One", 1);
			string v1Only = Mp3("v1.mp3", null, "Only One", 1);

			// ID3 setting 0 reads the ID3v1 title.
			mp3infpEdit v1 = new mp3infpEdit(true, false, false, 0, IntPtr.Zero);
			Assert.True(v1.checkTitle(both, "Title One", -1, 0));
			Assert.False(v1.checkTitle(both, "Title Two", -1, 0));

			mp3infpEdit v2 = new mp3infpEdit(true, false, false, 1, IntPtr.Zero);
			Assert.True(v2.checkTitle(both, "Title Two", -1, 0));
			Assert.False(v2.checkTitle(both, "Title One", -1, 0));
			// an empty ID3v2 title falls back to ID3v1
			Assert.True(v2.checkTitle(v1Only, "Only One", -1, 0));

			// ID3v2 alone: no fallback
			mp3infpEdit v2Only = new mp3infpEdit(true, false, false, 2, IntPtr.Zero);
			Assert.True(v2Only.checkTitle(both, "Title Two", -1, 0));
			Assert.False(v2Only.checkTitle(v1Only, "Only One", -1, 0));
		}

		[Fact]
		public void PlayTimeWithinErrorLength()
		{
			string song = Mp3("long.mp3", "Song", null, 10);
			mp3infpEdit mie = new mp3infpEdit(false, false, false, 1, IntPtr.Zero);
			// Title matching is off here. 12 and 8 are within 2 seconds of 10, 13 is not, and a
			// missing file never matches.
			Assert.True(mie.checkTitle(song, "", 12, 2));
			Assert.True(mie.checkTitle(song, "", 8, 2));
			Assert.False(mie.checkTitle(song, "", 13, 2));
			Assert.False(mie.checkTitle(Win(Path.Combine(dir, "none.mp3")), "", 10, 2));
		}

		[Fact]
		public void WavTitleComesFromItsInfoTag()
		{
			// An INFO list holding one INAM chunk of 12 bytes: "Wave Title" plus two zero bytes.
			byte[] info = Encoding.ASCII.GetBytes("INFOINAM\x0C\0\0\0Wave Title\0\0");
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(Encoding.ASCII.GetBytes("RIFF"));
			// The RIFF size counts "WAVE" (4), the fmt chunk (8 + 16), the data chunk (8 + 16000)
			// and the LIST chunk (8 + info).
			bw.Write(4 + 24 + 8 + 16000 + 8 + info.Length);
			bw.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			bw.Write(16);
			// PCM, one channel, 8000 samples per second, 8 bits, so the 16000 data bytes last 2
			// seconds.
			bw.Write((short)1); bw.Write((short)1); bw.Write(8000); bw.Write(8000); bw.Write((short)1); bw.Write((short)8);
			bw.Write(Encoding.ASCII.GetBytes("data"));
			bw.Write(16000);
			bw.Write(new byte[16000]);
			bw.Write(Encoding.ASCII.GetBytes("LIST"));
			bw.Write(info.Length);
			bw.Write(info);
			string wav = Path.Combine(dir, "a.wav");
			File.WriteAllBytes(wav, ms.ToArray());

			mp3infpEdit mie = new mp3infpEdit(true, false, false, 1, IntPtr.Zero);
			// Passed in the "length,title" form that playlists give, with 2 seconds matching the
			// data length.
			Assert.True(mie.checkTitle(Win(wav), "2,Wave Title", 2, 0));
			Assert.False(mie.checkTitle(Win(wav), "Other", -1, 0));
		}
	}
}
