/*
 * Reads tag text and playing length from audio files through the native mp3infp.dll and caches
 * each value per file. File paths and a per-file decimal counter live in static arrays shared by
 * all instances. For that reason, mp3infpDataClear must set them and the window handle before the
 * first instance is built. Each constructor adds its path and keeps that position as its index.
 * The getters check the cache digit for their field, and only on a miss do they load the file
 * through getsetValue or getLength, which read the value and mark the digit.
 */
using System;
using System.Runtime.InteropServices;

namespace Risuhen
{
	/// <summary>
	/// MP3文字列取得用クラス
	/// </summary>
	public partial class mp3infpData
	{
		#region mp3infp.dllをインポート
		/// <summary>
		/// mp3infp.dllからmp3infpのバージョンを取り込む
		/// </summary>
		/// <returns>mp3infpのバージョン</returns>
		[DllImport("mp3infp.dll")]
		private static extern int mp3infp_GetVer();

		/// <summary>
		/// mp3infp.dllからMP3ファイル読み込み
		/// </summary>
		/// <param name="hWnd">プロセスを実行したハンドル</param>
		/// <param name="szFileName">ファイルのパス</param>
		/// <returns>読み込んだファイルの情報（0=正常//1=エラー）</returns>
		[DllImport("mp3infp.dll")]
		private static extern int mp3infp_Load(IntPtr hWnd, string szFileName);

		/// <summary>
		/// mp3infp.dllからファイルの形式取得
		/// </summary>
		/// <returns>取得したファイルの形式（0:未サポート/1:MP3/2:WAV/3:AVI/4:VQF/5:WMA/7:OGG/8:APE）</returns>
		[DllImport("mp3infp.dll")]
		private static extern int mp3infp_GetType();

		/// <summary>
		/// mp3infp.dllから文字列を取得する
		/// </summary>
		/// <param name="szValueName">取得数値名</param>
		/// <param name="buf">取得した数値の格納先</param>
		/// <returns>(0=正常//1=エラー)</returns>
		[DllImport("mp3infp.dll")]
		private static extern bool mp3infp_GetValue(string szValueName, ref string buf);
		#endregion


		// mp3infpの成功・失敗を判別する定数
		private const int ERROR_SUCCESS = 0;

		// mp3infpのファイルタイプを示す定数
		private const int MP3INFP_FILE_UNKNOWN  = 0; //不明
		private const int MP3INFP_FILE_MP3    = 1; //MP3ファイル
		private const int MP3INFP_FILE_WAV    = 2; //WAVファイル
		private const int MP3INFP_FILE_AVI    = 3; //AVIファイル
		private const int MP3INFP_FILE_VQF    = 4; //VQFファイル
		private const int MP3INFP_FILE_WMA    = 5; //WMAファイル
		private const int MP3INFP_FILE_OGG    = 7; //OGGファイル
		private const int MP3INFP_FILE_APE    = 8; //APEファイル
		
		// ファイルパス、ファイル情報、検索済みナンバー
		private static string[] path;
		/// <summary>
		/// Decimal digits record what has been read: ones for title, tens for artist, hundreds for
		/// album and thousands for length. In the first three, 1 means the v1 value, 2 the v2 value
		/// and 3 both.
		/// </summary>
		private static int[] search_num;
		/// <summary>
		/// Set only by mp3infpDataClear, and passed to every mp3infp_Load call.
		/// </summary>
		private static IntPtr hWnd;
		private int thisindex;

		private int FileType;
		private string title;
		private string title_v2;
		private string artist;
		private string artist_v2;
		private string album;
		private string album_v2;
		private int length;

		// コンストラクタ
		public mp3infpData(string File_path)
		{
			path = Array_Function.addArrayString(path, File_path);
			search_num = Array_Function.addArrayInt(search_num, 0);
			// The instance's index equals its position in path, and callers also use it as the
			// position in their own list.
			thisindex = path.Length - 1;
			
			FileType = -1;
			title = string.Empty;
			title_v2 = string.Empty;
			artist = string.Empty;
			artist_v2 = string.Empty;
			album = string.Empty;
			album_v2 = string.Empty;
			length = 0;
		}


		public static void mp3infpDataClear(IntPtr your_hWnd)
		{
			path = new string [0];
			search_num = new int [0];
			hWnd = your_hWnd;
		}


		/// <summary>
		/// 検索ファイルパスがもっているインデックスを返す
		/// </summary>
		/// <param name="search_Path">検索ファイルパス</param>
		/// <returns></returns>
		public static int search_PathIndex(string search_Path)
		{
			int temp = -1;
			for(int i = 0;i < path.Length;i++)
			{
				if(Array_Function.CompareString(search_Path, path[i]))
				{
					temp = i;
					break;
				}
			}
			return temp;
		}



		/// <summary>
		/// 指定したインデックスが存在しているかを確認する
		/// </summary>
		/// <param name="search_Path">検索ファイル</param>
		/// <param name="check_Num"></param>
		/// <returns></returns>
		public static bool checkItemExist(string search_Path, int check_Num)
		{
			int thisindex = search_PathIndex(search_Path);
			if(thisindex == -1)
				return false;

			return checkItemNumberExist(thisindex, check_Num);
		}


		/// <summary>
		/// 指定したインデックス番号のインデックスが存在しているかを確認する
		/// </summary>
		/// <param name="index"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		public static bool checkItemNumberExist(int index, int number)
		{
			// Counts the digits of number to pick the place to test. For 20, keta is 2 and temp is
			// 10, so s is the tens digit of search_num and n is 2.
			int temp = number;
			int keta = 0;

			do
			{
				temp /= 10;
				keta++;
			}
			while(temp != 0);

			temp = 1;
			while(keta > 1)
			{
				temp *= 10;
				keta--;
			}

			int s = ((search_num[index] / temp) % 10);
			int n = (number / temp);

			// A digit of 3 satisfies both 1 and 2. Because getsetValue adds a number only after
			// this check fails, a digit goes 0→1→3 or 0→2→3 and never exceeds 3. For example,
			// search_num 13 means title read both ways and artist read as v1.
			return s == n || s == 3;
		}
		


		/// <summary>
		/// mp3infpのバージョンチェックを行う
		/// </summary>
		/// <param name="ver">mp3infpの目的バージョン</param>
		/// <returns>mp3infpの現在のバージョン</returns>
		public static bool mp3infp_Ver(int ver)
		{
			try
			{
				// Any exception, such as the DLL failing to load, makes the result false;
				// otherwise it is true when the installed version is at least ver.
				if(ver <= mp3infp_GetVer())
				{
					return true;
				}
			}
			catch(Exception){}

			return false;
		}

		public static bool mp3infp_support(string path)
		{
			bool ret = true;

			// The result is false when loading fails or the file type is MP3INFP_FILE_UNKNOWN.
			if(mp3infp_Load(hWnd, path) == ERROR_SUCCESS)
			{
				int checkfile = mp3infp_GetType();
				if(checkfile == MP3INFP_FILE_UNKNOWN)
					ret = false;
			}
			else
				ret = false;

			return ret;
		}


		public string getTitle()
		{
			if(checkItemNumberExist(thisindex, 1))
			{
				return title;
			}

			return getsetValue("INAM_v1", "INAM", 1, 1, ref title, ref title);
		}

		public string getArtist()
		{
			if(checkItemNumberExist(thisindex, 10))
			{
				return artist;
			}

			return getsetValue("IART_v1", "IART", 10, 10, ref artist, ref artist);
		}

		public string getAlbum()
		{
			if(checkItemNumberExist(thisindex, 100))
			{
				return album;
			}

			return getsetValue("IPRD_v1", "IPRD", 100, 100, ref album, ref album);
		}

		public string getTitle_v2()
		{
			if(checkItemNumberExist(thisindex, 2))
			{
				return title_v2;
			}

			// mp3infpではタイトルが空白を返すときもあるが
			// それはともかく。
			if(FileType > MP3INFP_FILE_MP3 && checkItemNumberExist(thisindex, 1))
			{
				  // Reached only after a read has found a known non-MP3 type, since FileType is -1
				  // until a load. Such files keep their single value in title under digit 1.
				  return title;
			}

			return getsetValue("INAM_v2", "INAM", 2, 1, ref title_v2, ref title);
		}

		public string getArtist_v2()
		{
			if(checkItemNumberExist(thisindex, 20))
			{
				return artist_v2;
			}

			if(FileType > MP3INFP_FILE_MP3 && checkItemNumberExist(thisindex, 10))
			{
				return artist;
			}

			return getsetValue("IART_v2", "IART", 20, 10, ref artist_v2, ref artist);
		}

		public string getAlbum_v2()
		{
			if(checkItemNumberExist(thisindex, 200))
			{
				return album_v2;
			}

			if(FileType > MP3INFP_FILE_MP3 && checkItemNumberExist(thisindex, 100))
			{
				return album;
			}

			return getsetValue("IPRD_v2", "IPRD", 200, 100, ref album_v2, ref album);
		}

		/// <summary>
		/// Loads the file and reads one value: name for an MP3 into field, otherName for another
		/// type into otherField, marking number or otherNumber in search_num.
		/// </summary>
		private string getsetValue(string name, string otherName, int number, int otherNumber, ref string field, ref string otherField)
		{
			// A failed load returns empty and marks nothing, so the next call tries again.
			if(mp3infp_Load(hWnd, path[thisindex]) != ERROR_SUCCESS)
			{
				return string.Empty;
			}
			FileType = mp3infp_GetType();

			bool mp3 = (FileType == MP3INFP_FILE_MP3);
			string buf = string.Empty;
			// A false return or a null buffer leaves the result empty, and that empty result is
			// still stored and marked.
			if(!mp3infp_GetValue(mp3 ? name : otherName, ref buf) || buf == null)
				buf = string.Empty;
			if(mp3)
			{
				field = buf;
			}
			else
			{
				otherField = buf;
				// Non-MP3 files have one value per field, so it is stored in the v1 field and
				// marked with the v1 digit; a later v1 getter then returns it from the cache.
				number = otherNumber;
			}

			if(!checkItemNumberExist(thisindex, number))
			{
				search_num[thisindex] += number;
			}
			return buf;
		}

		/// <summary>
		/// 演奏時間（秒）を返す　読むのは最初の一回だけ（search_numの千の位）
		/// </summary>
		public int getLength()
		{
			if(checkItemNumberExist(thisindex, 1000))
			{
				return length;
			}

			string buf = string.Empty;
			// The thousands digit is set only when both the load and the read succeed. A LENGTH
			// that is not an integer still marks the digit and leaves length at 0.
			if(mp3infp_Load(hWnd, path[thisindex]) == ERROR_SUCCESS && mp3infp_GetValue("LENGTH", ref buf))
			{
				int.TryParse(buf, out length);
				search_num[thisindex] += 1000;
			}
			return length;
		}
	}
}
