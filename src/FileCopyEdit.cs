/*
 * Finds playlist entries whose files cannot be located under a search folder and copies those
 * files into a save folder. A FindPath_ method must run first. It fills No_Path with the playlist
 * line numbers of the missing entries, which NothingPath, Delete_NothingPath and both copy methods
 * then read. changeFilePath_FileCopy also points each copied entry at its new location, and
 * freeDrive reports the free space on the save folder's drive.
 */
using System;

namespace Risuhen
{
	public class FileCopyEdit
	{
		private string save_Path;
		private PlaylistEdit pe;
		/// <summary>
		/// Holds the playlist line indices of entries not found by the last FindPath_ call, in
		/// ascending order.
		/// </summary>
		private int[] No_Path;
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		private static extern bool GetDiskFreeSpaceEx(string directory,out ulong freeBytesAvailable,out ulong totalBytes,out ulong totalFreeBytes);

		public FileCopyEdit(PlaylistEdit playlistedit, string save_Path_c)
		{
			pe=playlistedit;
			// A trailing backslash is removed so that later code can append a backslash and a file
			// name; an empty save_Path_c throws here.
			if(save_Path_c[save_Path_c.Length-1]=='\\')
			{
				save_Path_c=save_Path_c.Remove((save_Path_c.Length-1),1);
			}
			save_Path=save_Path_c;
		}

		public void FindPath_NothingNormal(string search_Path,bool SubFlag)
		{
			No_Path=new int[0];
			FindFile ff=new FindFile(search_Path, SubFlag);
			for(int i=0;i<pe.listCreate().Length;i++)
			{
				if(!ff.search_FilePath(pe.takeLinePath(i)))
				{
					No_Path=Array_Function.addArrayInt(No_Path,i);
				}
			}
		}

		public void FindPath_Nothing(FindFile ff)
		{
			No_Path=new int[0];
			for(int i=0;i<pe.listCreate().Length;i++)
			{
				if(!ff.search_FilePath(pe.takeLinePath(i),pe.takeTitle(i)))
				{
					No_Path=Array_Function.addArrayInt(No_Path,i);
				}
			}
		}

		public string[] NothingPath()
		{
			string[] result = new string[No_Path.Length];
			for(int i=0;i<No_Path.Length;i++)
			{
				result[i]=pe.takeLinePath(No_Path[i]);
			}
			return result;
		}

		/// <summary>
		/// index is a position within No_Path, matching the order of NothingPath's result, not a
		/// playlist line number.
		/// </summary>
		public void Delete_NothingPath(int index)
		{
			No_Path=Array_Function.RemoveArrayInt(No_Path,index);
		}


		public string[] FileCopy()
		{
			string[] result=new string[0];
			for(int i=0;i<No_Path.Length;i++)
			{
				string save_Name=save_Path+"\\"+System.IO.Path.GetFileName(pe.takeLinePath(No_Path[i]));
				try
				{
					// File.Copy without the overwrite flag throws when the target already exists,
					// so such files end up in the returned failure list like any other failed
					// copy.
					System.IO.File.Copy(pe.takeLinePath(No_Path[i]),save_Name);
				}
				catch(Exception)
				{
					result=Array_Function.addArrayString(result,pe.takeLinePath(No_Path[i]));
				}
			}
			return result;
		}

		public string[] changeFilePath_FileCopy()
		{
			string[] result = new string[0];
			for(int i=0;i<No_Path.Length;i++)
			{
				string save_Name = save_Path + "\\" + System.IO.Path.GetFileName(pe.takeLinePath(No_Path[i]));
				try
				{
					System.IO.File.Copy(pe.takeLinePath(No_Path[i]),save_Name);
					// Runs only after a successful copy, so entries that fail keep their old path.
					pe.rewriteLinePath(save_Name,No_Path[i]);
				}
				catch(Exception)
				{
					result = Array_Function.addArrayString(result,pe.takeLinePath(No_Path[i]));
				}
			}
			return result;
		}

		public long freeDrive()
		{
			string path=save_Path+"\\";
			// Keeps everything up to and including the first backslash, so D:\Music becomes D:\; a
			// path that starts with a backslash returns -1.
			string drive=path.Substring(0,path.IndexOf('\\')+1);
			if(drive.Length<=0||drive[0]=='\\')
			{
				return -1;
			}
			ulong freeBytesAvailable;
			ulong totalBytes;
			ulong totalFreeBytes;
			bool flag=GetDiskFreeSpaceEx(drive+"\\",out freeBytesAvailable, out totalBytes, out totalFreeBytes);
			if(flag==false)
			{
				return -1;
			}
			// Converts the bytes available to the caller into kilobytes; for example, 2097152
			// bytes returns 2048.
			return (long)freeBytesAvailable/1024L;
		}
	}
}
