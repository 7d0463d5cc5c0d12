/*
 * Runs the command-line playlist editor. Arguments ending in ';' are joined into one option
 * string; the others are playlist paths. Risuhen.ini beside the executable supplies the search,
 * copy and default-change settings, which loadSettings copies into static fields. Main then hands
 * each playlist to editPlaylist, which applies the requested changes in order, picks a save name
 * and reports errors. Path search and copying go by file name when the search type is 0, and
 * otherwise through a FindFile built from the current settings. The exit code is 1 when no
 * playlist is given or any playlist fails.
 */
using System;
using System.IO;
using System.Text;

namespace Risuhen
{
	/// <summary>
	/// 起動：設定ファイルとコマンドラインを読み、プレイリストごとに変更を行う
	/// </summary>
	public class Program
	{
		// 設定値
		private static string search_Path;
		private static bool subFolder;
		/// <summary>
		/// 0 searches by file name. Any other value uses FindFile and needs mp3infp.dll, and Main
		/// resets it to 0 when that check fails.
		/// </summary>
		private static int searchType;
		private static string copy_Path;

		public static int Main(string[] args)
		{
			// ";"で終わる引数はオプション、それ以外はプレイリスト
			string option = string.Empty;
			string[] lists = new string [0];
			// Options may sit anywhere among the playlists. For example, "NoOverwrite;" "a.m3u"
			// gives the option string "NoOverwrite;" and one list.
			for(int i=0; i<args.Length; i++)
			{
				if(args[i].EndsWith(";"))
					option += args[i];
				else
					lists = Array_Function.addArrayString(lists, args[i]);
			}
			// With only options given, there is nothing to edit, so usage is printed and the exit
			// code is 1.
			if(lists.Length == 0)
			{
				Console.WriteLine("usage: Risuhen.exe [OPTIONS;] PLAYLIST...");
				return 1;
			}
			OptionCommand oc = new OptionCommand(option);

			loadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Risuhen.ini"));
			// The comma-separated [Changing] Default list is what runs when the options name no
			// changes of their own; a "SpecifyChanging;...;" option replaces it.
			oc.setSpecifyChangingDefault(ParamEdit.getStringParameter("Default", "Changing").Split(','));
			// The version check runs only for tag-based search. On failure the run continues, but
			// by file name.
			if(searchType != 0 && !mp3infpEdit.mp3infp_Ver(0x0100))
			{
				Console.WriteLine("mp3infp.dll (0x0100 or later) is missing: searching by file name");
				searchType = 0;
			}

			int ret = 0;
			// A failing playlist does not stop the rest; it only turns the exit code to 1.
			for(int i=0; i<lists.Length; i++)
			{
				if(!editPlaylist(lists[i], oc))
					ret = 1;
			}
			return ret;
		}

		/// <summary>
		/// 設定ファイルを読む　ない場合は既定値で作る
		/// </summary>
		private static void loadSettings(string ini)
		{
			// A missing ini is created with the defaults below and saved, so the reads after the
			// catch always find values.
			try
			{
				ParamEdit.loadParameterFile(ini);
			}
			catch(NotExistFileException)
			{
				ParamEdit.setStringParameter("Path", string.Empty, "Search");
				ParamEdit.setIntParameter("SubFolder", 1, "Search");
				ParamEdit.setIntParameter("Type", 0, "Search");
				ParamEdit.setIntParameter("Title", 1, "Search");
				ParamEdit.setIntParameter("Artist", 0, "Search");
				ParamEdit.setIntParameter("Album", 0, "Search");
				ParamEdit.setIntParameter("Length", 0, "Search");
				ParamEdit.setIntParameter("ErrorLength", 2, "Search");
				ParamEdit.setIntParameter("ID3", 1, "Search");
				ParamEdit.setStringParameter("Path", string.Empty, "Copy");
				ParamEdit.setStringParameter("Default", "changeMuvo", "Changing");
				ParamEdit.saveParameterFile(ini);
			}
			// Only these four values are cached. The other [Search] keys are read again by
			// createFindFile each time.
			search_Path = ParamEdit.getStringParameter("Path", "Search");
			subFolder = ParamEdit.getIntParameter("SubFolder", "Search") == 1;
			searchType = ParamEdit.getIntParameter("Type", "Search");
			copy_Path = ParamEdit.getStringParameter("Path", "Copy");
		}

		private static FindFile createFindFile()
		{
			// Built fresh on each call. The Title, Artist, Album and Length matches are on only
			// when their keys equal exactly 1.
			return new FindFile(search_Path, subFolder, searchType,
				ParamEdit.getIntParameter("Title", "Search") == 1,
				ParamEdit.getIntParameter("Artist", "Search") == 1,
				ParamEdit.getIntParameter("Album", "Search") == 1,
				ParamEdit.getIntParameter("Length", "Search") == 1,
				ParamEdit.getIntParameter("ErrorLength", "Search"),
				ParamEdit.getIntParameter("ID3", "Search"), IntPtr.Zero);
		}

		/// <summary>
		/// 一つのプレイリストを変更して保存する　読めて保存できたらtrue
		/// </summary>
		private static bool editPlaylist(string list_Path, OptionCommand oc)
		{
			PlaylistEdit pe;
			try
			{
				// A missing file and an empty playlist each print their own message and count as a
				// failure.
				pe = new PlaylistEdit(list_Path);
			}
			catch(NotExistFileException)
			{
				Console.WriteLine(list_Path + ": cannot be read");
				return false;
			}
			catch(NotExistListException)
			{
				Console.WriteLine(list_Path + ": the playlist is empty");
				return false;
			}

			string[] errors = new string [0];
			string save_Name;
			try
			{
				// Changes run in the listed order, so "changeFilePath,changeMuvo" resolves paths
				// before shortening them. Names that match no branch are skipped.
				string[] changing = oc.getSpecifyChanging();
				for(int i=0; i<changing.Length; i++)
				{
					if(changing[i] == "changeFilePath")
					{
						if(searchType == 0)
							pe.FindPath_ChangeNormal(search_Path, subFolder);
						else
							pe.FindPath_Change(createFindFile());
					}
					else if(changing[i] == "FileCopy")
						errors = Array_Function.addArrayStrings(errors, copyFiles(pe, oc));
					else if(changing[i] == "changeMuvo")
						errors = Array_Function.addArrayStrings(errors, pe.change83());
					else if(changing[i] == "changeNomalPath")
						errors = Array_Function.addArrayStrings(errors, pe.LongPath_change());
					else if(changing[i] == "changePLS")
						pe.change_PLS();
					else if(changing[i] == "changeM3U")
						pe.change_M3U();
					else if(changing[i] == "deleteInvalidName")
						deleteInvalid(pe, oc.getNameFilter());
				}

				// 拡張子は現在の形式　上書きしない場合は name(2).ext, name(3).ext, …
				string ext = "." + pe.currentType().ToLower();
				// The extension follows the type after the changes. For example, "a.m3u" after
				// changePLS saves as "a.pls"; with NoOverwrite and "a.pls" present, it saves as
				// "a(2).pls", then "a(3).pls", and so on.
				string stem = Path.ChangeExtension(list_Path, null);
				save_Name = stem + ext;
				for(int n=2; oc.getNoOverwrite() && File.Exists(save_Name); n++)
					save_Name = stem + "(" + n.ToString() + ")" + ext;

				// The error list is printed only after a successful save; any exception in the
				// steps above discards it and fails this playlist.
				if(!pe.save_Playlist(save_Name))
				{
					Console.WriteLine(save_Name + ": cannot be written");
					return false;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(list_Path + ": " + e.Message);
				return false;
			}
			Console.WriteLine("saved: " + save_Name);

			for(int i=0; i<errors.Length; i++)
				Console.WriteLine("error: " + errors[i]);
			if(oc.getErrorOutput() && errors.Length > 0)
			{
				// Named after the saved list, so "a.pls" gives "a_error.txt" in the same folder.
				string error_Name = Path.ChangeExtension(save_Name, null) + "_error.txt";
				StreamWriter sw = new StreamWriter(error_Name, false, Encoding.Default);
				for(int i=0; i<errors.Length; i++)
					sw.WriteLine(errors[i]);
				sw.Close();
				// A failure to open the file only prints a message and does not turn the result
				// false.
				if(oc.getErrorOutputFileOpen())
				{
					try
					{
						System.Diagnostics.Process.Start(error_Name);
					}
					catch(Exception e)
					{
						Console.WriteLine(error_Name + ": " + e.Message);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 検索フォルダにない曲をコピーする　エラーになったパスを返す
		/// </summary>
		private static string[] copyFiles(PlaylistEdit pe, OptionCommand oc)
		{
			// First finds which entries are absent from the search folder, by name or through
			// FindFile like changeFilePath.
			FileCopyEdit fce = new FileCopyEdit(pe, copy_Path);
			if(searchType == 0)
				fce.FindPath_NothingNormal(search_Path, subFolder);
			else
				fce.FindPath_Nothing(createFindFile());

			string[] errors = new string [0];
			string[] nothing = fce.NothingPath();
			long need = 0;
			// Walks backwards so Delete_NothingPath(i) cannot shift the indexes still to be
			// visited.
			for(int i=nothing.Length-1; i>=0; i--)
			{
				if(File.Exists(nothing[i]))
				{
					need += new FileInfo(nothing[i]).Length;
				}
				else
				{
					// 元のファイルもない曲はコピーしない
					fce.Delete_NothingPath(i);
					errors = Array_Function.addArrayString(errors, nothing[i]);
				}
			}

			// Rounds up to whole KB. For example, 1025 bytes need 2 KB.
			long need_KB = (need + 1023) / 1024;
			long free = fce.freeDrive();
			// -1 from freeDrive skips the space check. When space is short, nothing is copied and
			// only the errors plus the space message are returned.
			if(free != -1 && need_KB > free)
			{
				return Array_Function.addArrayString(errors, copy_Path + ": " + need_KB.ToString() + " KB needed, " + free.ToString() + " KB free");
			}
			// With the PathChange option the playlist entries are also pointed at the copies;
			// otherwise only the files are copied.
			if(oc.getPathChange())
				return Array_Function.addArrayStrings(errors, fce.changeFilePath_FileCopy());
			return Array_Function.addArrayStrings(errors, fce.FileCopy());
		}

		/// <summary>
		/// ファイルがない曲と、フィルタのどの文字列も名前に含まない曲を削除する
		/// </summary>
		private static void deleteInvalid(PlaylistEdit pe, string[] filter)
		{
			int[] del = new int [0];
			// The list is not changed until Delete_List at the end, so index i stays aligned with
			// takeLinePath(i) throughout.
			for(int i=0; i<pe.listCreate().Length; i++)
			{
				string path = pe.takeLinePath(i);
				bool invalid = !File.Exists(path);
				// An empty filter leaves only the existence test. Otherwise the file name must
				// contain at least one filter string; for example, ".mp3" drops "c.wma".
				if(!invalid && filter.Length > 0)
				{
					invalid = true;
					for(int j=0; j<filter.Length; j++)
					{
						if(Path.GetFileName(path).IndexOf(filter[j]) != -1)
							invalid = false;
					}
				}
				if(invalid)
				{
					del = Array_Function.addArrayInt(del, i);
					Console.WriteLine("deleted: " + path);
				}
			}
			// Deletes all marked entries at once, with indexes taken from the unchanged list.
			pe.Delete_List(del);
		}
	}
}
