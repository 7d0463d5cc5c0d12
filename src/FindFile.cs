/*
 * Searches a folder, and optionally its subfolders, for a file matching a playlist entry, either
 * by exact file name or by tag data checked through mp3infpEdit. The type field picks the strategy
 * in ChangePath: 0 checks the name only, 1 checks tags only, and 2 tries the name and falls back
 * to tags. The public search and change methods reset the shared result buffer, call ChangePath,
 * and read the found path back from it. The two-argument constructor leaves mie null and type 0,
 * so its title overloads return the input path or false.
 */
using System;
using System.IO;

namespace Risuhen
{
	public class FindFile
	{
		string FolderPath;
		bool subFolder;
		/// <summary>
		/// Holds the found full path, written by GetLongPathName or replaced with the matching file
		/// name, and read by the public methods after each search.
		/// </summary>
		System.Text.StringBuilder result;
		int type;
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		private static extern int GetLongPathName(string shortPath,System.Text.StringBuilder longPath , int bufferLength);
		mp3infpEdit mie=null;
		bool checklen;
		int errorlen;

		public FindFile(string Path , bool subFolderCheck)
		{
			FolderPath=Path;
			if(FolderPath.Length>0 && FolderPath[FolderPath.Length-1]=='\\')
			{
				FolderPath=FolderPath.Remove(FolderPath.Length-1,1);
			}
			subFolder=subFolderCheck;
			type=0;
		}

		public FindFile(string Path , bool subFolderCheck , int searchType , bool searchTitle, bool searchArtist, bool searchAlbum, bool searchLength,int errorLength, int mp3Type , IntPtr your_hWnd)
		{
			FolderPath=Path;
			if(FolderPath.Length>0 && FolderPath[FolderPath.Length-1]=='\\')
			{
				FolderPath=FolderPath.Remove(FolderPath.Length-1,1);
			}
			subFolder=subFolderCheck;
			type=searchType;
			checklen=searchLength;
			errorlen=errorLength;
			mie =new mp3infpEdit(searchTitle,searchArtist,searchAlbum,mp3Type,your_hWnd);
		}

		public string get_SearchPath()
		{
			return FolderPath;
		}

		public bool get_SubFolderCheck()
		{
			return subFolder;
		}

		public string change_FilePath(string path)
		{
			result=new System.Text.StringBuilder(255);
			string stringResult;
			bool flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,string.Empty ,-1);
			// Returns the found full path, or the original path when the search fails or leaves
			// the buffer empty.
			if(flag==true &&result.Length>0)
			{
				stringResult=result.ToString();
			}
			else
			{
				stringResult=path;
			}
			return stringResult;
		}

		public string change_FilePath(string path , string title)
		{
			if(mie==null)
			{
				return path;
			}
			result=new System.Text.StringBuilder(255);
			string stringResult;
			// title is read as "length,text": for example "245,Song" gives length 245 when
			// checklen is set and the check string "Song". Without a comma, i is -1: with checklen
			// set, Substring(0,-1) throws and the search runs with an empty check string; without
			// checklen, the whole title is used.
			int i =title.IndexOf(",");
			bool flag;
			int length = -1;
			try
			{
				if(checklen)
				{
					try
					{
						// A non-numeric prefix leaves length at -1, the same value used when
						// checklen is off.
						length=int.Parse(title.Substring(0,i));
					}catch(FormatException){
						length=-1;
					}
				}
				else
				{
					length=-1;
				}
				flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,title.Substring(i+1),length);
			}
			catch(ArgumentOutOfRangeException)
			{
				flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,string.Empty,length);
			}
			if(flag==true && result.Length>0)
			{
				stringResult=result.ToString();
			}
			else
			{
				stringResult=path;
			}
			return stringResult;
		}

		public bool search_FilePath(string path)
		{
			result=new System.Text.StringBuilder(255);
			bool flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,string.Empty , -1);
			// GetLongPathName can return nonzero without writing any text, so an empty buffer is
			// also treated as not found.
			if(flag==true && result.Length==0)
			{
				flag=false;
			}
			return flag;
		}

		public bool search_FilePath(string path , string title)
		{
			if(mie==null)
			{
				return false;
			}
			result=new System.Text.StringBuilder(255);
			int i =title.IndexOf(",");
			bool flag;
			int length=-1;
			try
			{
				
				if(checklen)
				{
					try
					{
						length=int.Parse(title.Substring(0,i));
					}catch(FormatException){
						length=-1;
					}
				}
				else
				{
					length=-1;
				}
				flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,title.Substring(i+1),length);
			}
			catch(ArgumentOutOfRangeException)
			{
				flag =ChangePath(System.IO.Path.GetFileName(path),FolderPath,string.Empty,length);
			}
			if(flag==true && result.Length==0)
			{
				flag=false;
			}
			return flag;
		}
		
		private bool ChangePath(string Name , string Path , string checkStr ,int length)
		{
            bool flag=false;
			if(type==0 || type==2)
			{
				// A nonzero return from GetLongPathName counts as found; this checks the name only
				// directly inside Path, and the recursion below covers subfolders.
				flag=GetLongPathName(Path+"\\"+Name,result,result.Capacity)!=0;
			}
			if(type==1 || (type==2 && !flag))
			{
				try
				{
					// Each file in this folder goes to mie.checkTitle, and the first one that
					// passes replaces result and ends the scan. Errors while listing the folder
					// are swallowed, so they count as no match.
					string[] Names=Directory.GetFiles(Path+"\\");
					for(int i=0;i<Names.Length;i++)
					{
						flag=mie.checkTitle(Names[i],checkStr,length,errorlen);
						if(flag==true)
						{
							result=new System.Text.StringBuilder(Names[i]);
							break;
						}
					}
				}
				catch(Exception)
				{
				}
			}
			// The search is depth-first: subfolders are tried in the order
			// Directory.GetDirectories returns them, and the first hit stops the search and leaves
			// its path in result.
			if(flag==false && subFolder)
			{
				try
				{
					string[] PathNames=Directory.GetDirectories(Path+"\\");
					if(PathNames.Length>0)
					{
						for(int i=0;i<PathNames.Length;i++)
						{
							flag=ChangePath(Name,PathNames[i],checkStr ,length);
							if(flag==true)
							{
								break;
							}
						}
					}
				}
				catch(System.Exception)
				{
				}
			}
			return flag;
		}

	}
}
