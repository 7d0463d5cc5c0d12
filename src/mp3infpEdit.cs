/*
 * Decides whether an audio file's tags and length match a target string, reading tags through
 * mp3infpData and keeping one mp3infpData per file in mid. The constructor resets mp3infpData's
 * shared path list, so mid and that list start empty together.
 */
using System;
using System.Collections;

namespace Risuhen
{
	/// <summary>
	/// mp3infpEdit の概要の説明です。
	/// </summary>
	public class mp3infpEdit
	{
		// 名前
		private bool title;
		private bool artist;
		private bool album;

		// 検索深さ
		// 0: tag, 1: mp3infp v2優先, 2: v2
		private int id3;

		// ArrayList
		private ArrayList mid;

		//コンストラクタ
		public mp3infpEdit(bool searchTitle, bool searchArtist, bool searchAlbum, int mp3Type, IntPtr your_hWnd)
		{
			title = searchTitle;
			artist = searchArtist;
			album = searchAlbum;
			id3 = mp3Type;

			mid = new ArrayList();

			mp3infpData.mp3infpDataClear(your_hWnd);
		}


		/// <summary>
		/// mp3infpのバージョンチェックを行う
		/// </summary>
		/// <param name="ver">mp3infpの目的バージョン</param>
		/// <returns>mp3infpの現在のバージョン</returns>
		public static bool mp3infp_Ver(int ver)
		{
			return mp3infpData.mp3infp_Ver(ver);
		}


		/// <summary>
		/// Every enabled check must pass. Each selected tag must be non-empty and occur in
		/// checkStr, and when length is not negative the file length must lie within errorlength of
		/// it. For example, a length of 180 with an errorlength of 5 accepts 175 to 185.
		/// </summary>
		public bool checkTitle(string Path, string checkStr, int length, int errorlength)
		{
			bool ret = true;

			int thisindex = mp3infpData.search_PathIndex(Path);

			// A new supported file is added to mid right after its constructor adds it to path, so
			// the index mid.Add returns matches search_PathIndex. Unsupported files are not
			// recorded and are checked again on every call.
			if(thisindex < 0 && mp3infpData.mp3infp_support(Path))
				{thisindex = mid.Add(new mp3infpData(Path));}
			else if(thisindex < 0)
				ret = false;


			if(title)
			{
				if(ret)
				{
					string tag = string.Empty;

					if(id3 == 1 || id3 == 2)
						tag = ((mp3infpData)mid[thisindex]).getTitle_v2();
					  
					// In mode 1 an empty v2 value falls back to the v1 getter; mode 2 reads v2 only.
					if((tag.Length <= 0 && id3 != 2) || id3 == 0)
						tag = ((mp3infpData)mid[thisindex]).getTitle();

					if(tag.Length > 0)
					{
						if(checkStr.IndexOf(tag) == -1)
							ret = false;
					}
					else
					{
						ret = false;
					}
				}
			}

			if(artist)
			{
				if(ret)
				{
					string tag = string.Empty;

					if(id3 == 1 || id3 == 2)
						tag = ((mp3infpData)mid[thisindex]).getArtist_v2();
					  
					if((tag.Length <= 0 && id3 != 2) || id3 == 0)
						tag = ((mp3infpData)mid[thisindex]).getArtist();

					if(tag.Length > 0)
					{
						if(checkStr.IndexOf(tag) == -1)
							ret = false;
					}
					else
					{
						ret = false;
					}
				}
			}

			if(album)
			{
				if(ret)
				{
					string tag = string.Empty;

					if(id3 == 1 || id3 == 2)
						tag = ((mp3infpData)mid[thisindex]).getAlbum_v2();
					  
					if((tag.Length <= 0 && id3 != 2) || id3 == 0)
						tag = ((mp3infpData)mid[thisindex]).getAlbum();

					if(tag.Length > 0)
					{
						if(checkStr.IndexOf(tag) == -1)
							ret = false;
					}
					else
					{
						ret = false;
					}
				}
			}


			if(length >= 0)
			{
				if(ret)
				{
					int tag = ((mp3infpData)mid[thisindex]).getLength();

					ret = (length - errorlength <= tag) && (tag <= length + errorlength);
				}
			}

			return ret;
		}
	}
}
