/*
 * Loads an M3U or PLS playlist into memory as its raw text lines, lets callers read, rewrite,
 * relocate, delete and retitle tracks, converts between the two formats, and writes the lines back
 * out. The constructor fills Line with every line of the file, records in path_LineNum the indices
 * of the lines that hold track paths, and sets type (true for PLS) and drive from the playlist's
 * own path. Methods that work on one track take its position in path_LineNum and edit Line in
 * place. Any method that adds or removes lines must keep path_LineNum pointing at the right lines,
 * which is why deletions and format conversions rebuild or shift it. Paths without a drive are
 * completed with the playlist's drive before they reach the Windows short- and long-name calls or
 * a FindFile lookup, and nothing reaches disk until save_Playlist is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Risuhen
{
    public partial class PlaylistEdit
    {
        //プレイリスト情報行数保管用
        private string[] Line             = null;
        //プレイリストのPATH行数保管用
        private int[] path_LineNum        = null;
        //プレイリスト形式の種類保管用　M3U:false PLS:true
        private bool type                 = false;
        //ファイルパス ドライブ名保管用
        private string drive              = null;

        //ファイルパスのフルパスを8.3ファイルパスに変換して返す関数
        [DllImport("kernel32.dll")]
        private static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength);
        //8.3ファイルパスのフルパスを長いファイルパスに変換して返す関数
        [DllImport("kernel32.dll")]
        private static extern int GetLongPathName(string shortPath, StringBuilder longPath, int bufferLength);

        //引数ファイルの情報を取得
        public PlaylistEdit(string File_Path)
        {
            // Both arrays start empty so the loops below can grow them, and path_LineNum stays
            // empty when no line qualifies.
            Line = new string[0];
            path_LineNum = new int[0];

            StreamReader sr = null;
            // Any failure to open the file, whatever its cause, surfaces as NotExistFileException.
            try
            {
                //m3uまたはplsファイルの場合
                sr = new StreamReader(File_Path, Encoding.Default);
            }
            catch (Exception)
            {
                //ファイルエラー
                throw new NotExistFileException();
            }

            //一行ずつファイルを読み込んでいき、変数Lineに1行ずつ保管していく
            string str;
            // Every line, blank and comment lines included, is kept so that save_Playlist writes
            // the file back unchanged apart from edits.
            while ((str = sr.ReadLine()) != null)
            {
                Line = Array_Function.addArrayString(Line, str);
            }

            sr.Close();
            // An empty file is rejected; the format check below reads Line[0] and needs at least
            // one line.
            if (Line.Length == 0)
            {
                //1行も読めてない場合
                throw new NotExistListException();
            }


            int k;
            //プレイリスト形式の取得
            if (Line[0].Equals("[playlist]"))
            {
                //plsファイル
                type = true;
                // The [playlist] header itself is never a path line, so the scan starts after it.
                k = 1;
            }
            else
            {
                //m3uファイル
                type = false;
                k = 0;
            }

            //プレイリストのPATHを記録
            //PLSファイル時はFilになっている行を保管
            for (; k < Line.Length; k++)
            {
                if (Line[k].Length > 0)
                {
                    // Lines starting with '#' are skipped in both formats; in M3U these are
                    // directives such as #EXTM3U and #EXTINF.
                    if (Line[k][0] != '#')
                    {
                        // In PLS only FileN=path lines hold paths; TitleN, LengthN,
                        // NumberOfEntries and Version lines are skipped.
                        if (type && !Line[k].StartsWith("File"))
                            continue;

                        if (type && Line[k].StartsWith("File"))
                        {
                            // A File line counts only if an '=' appears at position 4 or later,
                            // after the 'File' prefix; 'File3=C:\a.mp3' is kept, a bare 'File3' is
                            // not.
                            if (Line[k].IndexOf('=', 4) != -1)
                            {
                                path_LineNum = Array_Function.addArrayInt(path_LineNum, k);
                            }
                        }
                        else
                        {
                            path_LineNum = Array_Function.addArrayInt(path_LineNum, k);
                        }
                    }
                }
            }

            //ドライブ記録
            // A name without '\' lies in the current folder and has no drive.
            drive = File_Path.Substring(0, Math.Max(File_Path.IndexOf("\\"), 0));
        }

        //現在のプレイリスト形式がM3Uが返す関数
        public string currentType()
        {
            string ret;
            if (type == true)
                ret = "PLS";
            else
                ret = "M3U";

            return ret;
        }
        //パス部分を配列にし返す関数
        public string[] listCreate()
        {
            // Returns the stored paths in track order exactly as written, with no drive added;
            // takeLinePath is the variant that completes the drive.
            string[] path = new string[path_LineNum.Length];

            if (type)
            {
                // PLS時はパス部分だけを取り出す
                for (int k = 0; k < path_LineNum.Length; k++)
                {
                    
                    // Only the text after the first '=' is the path, so a path that itself
                    // contains '=' stays whole; 'File2=' with nothing after it yields an empty
                    // string.
                    int i = Line[path_LineNum[k]].IndexOf("=");
                    if (i + 1 < Line[path_LineNum[k]].Length)
                        path[k] = Line[path_LineNum[k]].Substring(i + 1);
                    else
                        path[k] = string.Empty;
                }
            }
            else
            {
                // M3U時はすべてパス行になっている
                for (int k = 0; k < path_LineNum.Length; k++)
                {
                    path[k] = Line[path_LineNum[k]];
                }
            }

            return path;
        }
        //プレイリストにある曲のパスを返す関数 
        public string takeLinePath(int index)
        {
            // index行のパス情報を返す
            string path;

            // index is a position in path_LineNum, not a line number; a value outside that range
            // throws.
            if (type)
            {
                // pls
                int i = Line[path_LineNum[index]].IndexOf("=");
                if (i + 1 < Line[path_LineNum[index]].Length)
                    path = Line[path_LineNum[index]].Substring(i + 1);
                else
                    path = string.Empty;
            }
            else
            {
                // m3u
                path = Line[path_LineNum[index]];
            }
            // For a playlist at C:\Lists\a.m3u, '\Music\x.mp3' and 'Music\x.mp3' both become
            // 'C:\Music\x.mp3': relative paths are resolved against the drive root, not the
            // playlist's folder. Empty paths are returned without a drive.
            if (path.Length > 0)
            {
                // A path counts as lacking a drive when it has no ':' or its first ':' comes after
                // a '\'; such paths get the drive of the playlist file itself.
                if (path.IndexOf(':') < 0 || (path.IndexOf('\\') >= 0 && path.IndexOf(':') > path.IndexOf('\\')))
                {
                    // ドライブ名がない場合
                    if (path[0] == '\\')
                        path = drive + path;
                    else
                        path = drive + "\\" + path;
                }
            }

            return path;
        }
        //m3uまたはplsの特定の行にPATHを書き認める関数
        public bool rewriteLinePath(string New_Path,int index)
        {
            // The new path is written only when it names an existing file; otherwise nothing
            // changes and false is returned.
            if (!System.IO.File.Exists(New_Path))
            {
                
                return false;
            }

            // For PLS the 'FileN=' prefix is kept so the track number stays the same.
            if (type)
                // pls
                Line[path_LineNum[index]] = Line[path_LineNum[index]].Substring(0, Line[path_LineNum[index]].IndexOf("=") + 1) + New_Path;
            else
                // m3u
                Line[path_LineNum[index]] = New_Path;

            return true;
        }
        //PathをすべてMS-DOS時代のファイル名に変換し、その名前に変わらなかった名前をすべて返す関数
        public string[] change83()
        {
            // The playlist is turned into M3U first, so after this call the object is M3U and
            // currentType reports so.
            if (type)
                change_M3U();

            string[] Path = listCreate();
            string[] no_Path = new string[0];


            //絶対パスになっていないならドライブをつける
            for(int i = 0; i < Path.Length; i++)
            {
                if (Path[i].IndexOf(':') < 0 || Path[i].IndexOf(':') > Path[i].IndexOf('\\'))
                {
                    // ドライブ名がない場合
                    if (Path[i][0] == '\\')
                        Path[i] = drive + Path[i];
                    else
                        Path[i] = drive + "\\" + Path[i];
                }
            }

            for (int j = 0; j < Path.Length; j++)
            {
                // Starting capacity is the path length plus that length mod 13, e.g. 15 for a
                // 14-character path. If the API needs more it returns the required size and writes
                // nothing, which the next check catches.
                StringBuilder Str = new StringBuilder(Path[j].Length + Path[j].Length % 13);
                //関数が返した文字列の長さが返ってくる
                int ret = GetShortPathName(Path[j], Str, Str.Capacity);
                // A non-zero result with an empty buffer means the buffer was too small; the retry
                // uses twice the reported size plus one.
                if (ret != 0 && Str.Length <= 0)
                {
                    Str.Capacity = (ret * 2) + 1;
                    ret = GetShortPathName(Path[j], Str, Str.Capacity);
                }
                // On failure, such as a file that does not exist, the drive-completed original
                // path is kept and reported back to the caller in no_Path.
                if(ret == 0 || Str.Length <= 0)
                {
                    //変換失敗
                    Str = Str.Remove(0, Str.Length);
                    Str = Str.Append(Path[j]);
                    no_Path = Array_Function.addArrayString(no_Path, Path[j]);
                }

                // Drops everything before the first '\', so 'C:\MUSIC~1\A.MP3' is stored as
                // '\MUSIC~1\A.MP3' and takeLinePath later restores the playlist's drive; a result
                // with no '\' is emptied entirely.
                while(Str.Length > 0)
                {
                    if (Str[0] == '\\')
                        break;
                    Str = Str.Remove(0, 1);
                }


                // j indexes both Path and path_LineNum because listCreate returns paths in
                // path_LineNum order; replacing the whole line is right because the playlist is
                // M3U by now.
                Line[path_LineNum[j]] = Str.ToString();
            }

            return no_Path;
        }
        //pathを厳密な名前に変える
        public string[] LongPath_change()
        {
            // Unlike change83 this keeps the current format and rewrites each path line in place.
            string[] Line_Path = listCreate();
            string[] no_Path = new string[0];

            for (int i = 0; i < Line_Path.Length; i++)
            {
                if (Line_Path[i].IndexOf(':') < 0 || (Line_Path[i].IndexOf('\\') >= 0 && Line_Path[i].IndexOf(':') > Line_Path[i].IndexOf('\\')))
                {
                    // ドライブ名がない場合
                    if (Line_Path[i][0] == '\\')
                    {
                        //\から始まったらルートへパス
                        Line_Path[i] = drive + Line_Path[i];
                    }
                    else
                    {
                        //ルート以外ならカレントとして認識
                        Line_Path[i] = drive + "\\" + Line_Path[i];
                    }
                }

                // A 255-character buffer is tried first; if the API reports a larger size without
                // writing, the buffer grows to that size plus one and the call is repeated.
                StringBuilder Str = new StringBuilder(255);
                //関数が返した文字列の長さが返ってくる
                int ret = GetLongPathName(Line_Path[i], Str, Str.Capacity);
                if (ret != 0 && Str.Length <= 0)
                {
                    Str.Capacity = ret + 1;
                    ret = GetLongPathName(Line_Path[i], Str, Str.Capacity);
                }
                if (ret == 0 || Str.Length <= 0)
                {
                    //変換失敗
                    Str = Str.Remove(0, Str.Length);
                    Str = Str.Append(Line_Path[i]);
                    no_Path = Array_Function.addArrayString(no_Path, Line_Path[i]);
                }

                // GetFullPath normalises the result, e.g. folding '.' and '..' segments.
                string Re_Path = System.IO.Path.GetFullPath(Str.ToString());

                if (type == false)
                {
                    Line[path_LineNum[i]] = Re_Path;
                }
                else
                {
                    // For PLS the text up to and including the first '=' is put back in front of
                    // the new path.
                    Line[path_LineNum[i]] = Re_Path.Insert(0, Line[path_LineNum[i]].Substring(0, Line[path_LineNum[i]].IndexOf("=") + 1));
                }

            }
            return no_Path;
        }
        //再帰的に探査しパスを書き変える関数
        public void FindPath_ChangeNormal(string search_Path, bool SubFlag)
        {
            for(int i = 0; i < path_LineNum.Length; i++)
            {
                FindPath_ChangeNormal(search_Path, SubFlag, i);
            }
        }
        //再帰的に探査しパスを書き変える関数
        public void FindPath_ChangeNormal(string search_Path, bool SubFlag ,int index)
        {
            // A new FindFile is created on every call, so a whole-list run creates one per track;
            // FindPath_Change instead reuses an instance supplied by the caller.
            FindFile ff = new FindFile(search_Path, SubFlag);

            string Song_Path = ff.change_FilePath(takeLinePath(index));
            // The line is rewritten only when the lookup returns something non-empty that differs
            // from the drive-completed current path.
            if (Song_Path.Length > 0 && !takeLinePath(index).Equals(Song_Path))
            {
              
                if (type)
                    Line[path_LineNum[index]] = Song_Path.Insert(0, Line[path_LineNum[index]].Substring(0, Line[path_LineNum[index]].IndexOf("=") + 1));
                else
                    Line[path_LineNum[index]] = Song_Path;
            }
        }
        //高速に探査しパスを変更する関数
        public void FindPath_Change(FindFile ff)
        {
            for (int i = 0; i < path_LineNum.Length; i++)
                FindPath_Change(ff, i);
        }
        //高速に探査しパスを変更する関数
        public void FindPath_Change(FindFile ff, int index)
        {
            // This lookup also passes the track's title from takeTitle, which is empty when the
            // playlist holds none for that track.
            string Song_Path = ff.change_FilePath(takeLinePath(index), takeTitle(index));
            if (Song_Path.Length > 0 && !takeLinePath(index).Equals(Song_Path))
            {
                if (type)
                    Line[path_LineNum[index]] = Song_Path.Insert(0, Line[path_LineNum[index]].Substring(0, Line[path_LineNum[index]].IndexOf("=") + 1));
                else
                    Line[path_LineNum[index]] = Song_Path;
            }
        }

        //曲を削除
        public void Delete_List(int[] del_index)
        {
            // Each deletion shortens path_LineNum and shifts the entries after it, so each index
            // in del_index is read against the list as it stands at that moment; the order this
            // sort produces decides which tracks go.
            del_index = Array_Function.SortArrayInt(del_index, false);

            if (type)
            {
                // For PLS, delNum[j] counts how many deleted tracks preceded surviving track j;
                // change_TrackNum subtracts it from that track's number.
                int[] delNum = new int[path_LineNum.Length];
                for (int i = 0; i < delNum.Length; i++)
                    delNum[i] = 0;

                for (int i = 0; i < del_index.Length; i++)
                    delNum = del_plsLine(del_index[i], delNum);

                // Renumbering runs once, after all deletions, so it sees only the surviving lines.
                change_TrackNum(delNum);
            }
            else
            {
                for (int i = 0; i < del_index.Length; i++)
                    del_m3uLine(del_index[i]);
            }
        }
        //Fileの数字を修正　Songsで曲数を調整
        private void change_TrackNum(int[] path_delNum)
        {
            // Erase_Num is the ordinal of the current track among numbered lines, advancing
            // whenever the number changes; it indexes path_delNum.
            int Erase_Num   = -1;
            int index       = 0;
            int oldNum      = -1;
            int j,k,nowNum;
            
            for (; index < Line.Length; index++)
            {
                j = 0;
                k = Line[index].IndexOf('=');
                nowNum = -1;
                // Finds the number just before '=' by trying ever shorter suffixes of the key: for
                // 'Title12=x', 'Title12', 'itle12' and so on fail until '12' parses. Lines with no
                // '=' or no trailing number keep nowNum at -1 and are left alone.
                while (j < k)
                {
                    try
                    {
                        nowNum = int.Parse(Line[index].Substring(j, k - j));
                    }
                    catch (FormatException)
                    {
                        j++;
                        continue;
                    }
                    break;
                }

                if (nowNum != -1)
                {
                    // Consecutive lines with the same number, such as File3, Title3 and Length3,
                    // count as one track; this relies on each track's lines being adjacent and in
                    // path order.
                    if (nowNum != oldNum || oldNum == -1)
                    {
                        oldNum = nowNum;
                        Erase_Num++;
                    }
                    // Example: after deleting track 2 of 3, path_delNum is [0,1], so File3, Title3
                    // and Length3 become File2, Title2 and Length2.
                    Line[index] = Line[index].Substring(0, j) + (nowNum - path_delNum[Erase_Num]).ToString() + Line[index].Substring(k);
                }
            }

            // Searching from the end, only the last NumberOfEntries line, matched
            // case-insensitively, is set to the remaining track count; lines shorter than the key
            // throw in Substring and are skipped.
            for (int i = Line.Length - 1; i >= 0; i--)
            {
                try
                {
                    if (string.Compare(Line[i].Substring(0, "NumberOfEntries=".Length), "NumberOfEntries=", true) == 0)
                    {
                        Line[i] = Line[i].Substring(0, Line[i].IndexOf("=") + 1) + path_LineNum.Length.ToString();
                        break;
                    }
                }
                catch (ArgumentOutOfRangeException)
                { }
            }
        }
        //m3uのみ　pathの含まれている行を削除する関数
        private void del_m3uLine(int del_index)
        {
            // i is how many lines this deletion removes: 1 for the path, 2 when its #EXTINF line
            // goes too.
            int i = 1;

            //曲リストを削除　削除されたindex以降，どれだけ削除されたかを記録
            Line = Array_Function.RemoveArrayString(Line, path_LineNum[del_index]);
            if (Line.Length > 0)
            {
                // After the path line at p is removed, Line[p-1] is still the line that preceded
                // it; a title line is removed only in a playlist starting with #EXTM3U.
                if (Line[0].Equals("#EXTM3U") && Line[path_LineNum[del_index] - 1].StartsWith("#EXTINF"))
                {
                    //タイトル情報も削除
                    Line = Array_Function.RemoveArrayString(Line, path_LineNum[del_index] - 1);
                    i++;
                }
            }
            path_LineNum = Array_Function.RemoveArrayInt(path_LineNum, del_index);

            //削除後の行を次の関数用に変更
            for (int j = del_index; j < path_LineNum.Length; j++)
            {
                path_LineNum[j] = path_LineNum[j] - i;
            }
        }

        //plsのみ　曲のFile行と同じ番号のTitle行・Length行を削除する関数
        private int[] del_plsLine(int del_index, int[] delNum)
        {
            // num is the text between 'File' and '=', e.g. '3' for 'File3=x.mp3'.
            string num = Line[path_LineNum[del_index]].Substring(4, Line[path_LineNum[del_index]].IndexOf('=') - 4);

            // Removes from the bottom up; each removal moves the path lines below it up by one.
            for (int l = Line.Length - 1; l >= 0; l--)
            {
                // Including the '=' in 'Title3=' keeps Title31 or Title30 from matching track 3.
                if (l == path_LineNum[del_index] || Line[l].StartsWith("Title" + num + "=") || Line[l].StartsWith("Length" + num + "="))
                {
                    Line = Array_Function.RemoveArrayString(Line, l);
                    for (int j = 0; j < path_LineNum.Length; j++)
                    {
                        if (path_LineNum[j] > l)
                            path_LineNum[j]--;
                    }
                }
            }
            path_LineNum = Array_Function.RemoveArrayInt(path_LineNum, del_index);

            // The tracks after the deleted one drop their number by one more.
            delNum = Array_Function.RemoveArrayInt(delNum, del_index);
            for (int j = del_index; j < delNum.Length; j++)
                delNum[j]++;

            return delNum;
        }

        //プレイリストを保管する関数 trueで成功 writeでエラーの可能性があるのでtry catch
        public bool save_Playlist(string File)
        {
            // The file is overwritten; a failure to open it throws from here instead of returning
            // false.
            StreamWriter sw = new StreamWriter(File, false, Encoding.Default);

            try
            {
                //プレイリスト情報　ファイルに一行ずつ打っていく
                for (int i = 0; i < Line.Length; i++)
                {
                    sw.WriteLine(Line[i]);
                }
            }

            catch (Exception)
            {
                return false;
            }

            finally
            {
                sw.Close();
            }

            return true;
        }

        //m3uをplsへ拡張子を変えるような関数
        public void change_PLS()
        {
            if (type)
                return;
            string[] new_Line = new string[0];
            new_Line = Array_Function.addArrayString(new_Line, "[playlist]");
            string title;
            int index;

            // Tracks are renumbered 1 to n in path order, whatever numbering the old lines had.
            for (int i = 0; i < path_LineNum.Length; i++)
            {
                //パス表示行を追加
                new_Line = Array_Function.addArrayString(new_Line, ("File" + (i + 1).ToString() + "=" + Line[path_LineNum[i]]));

                // takeTitle must run before path_LineNum[i] is repointed, because it reads the
                // #EXTINF line just above the old path line; type is still false, so it applies
                // the M3U rules.
                title = takeTitle(i);
                path_LineNum[i] = new_Line.Length - 1;
                if (title.Length > 0)
                {
                    // An #EXTINF value like '215,Artist - Song' splits at the first comma into
                    // Title1=Artist - Song and Length1=215; a value with no comma adds neither
                    // line.
                    index = title.IndexOf(",");
                    if (index != -1)
                    {
                        //タイトル表示行を追加
                        new_Line = Array_Function.addArrayString(new_Line, ("Title" + (i + 1).ToString() + "=" + title.Substring(index + 1)));
                        new_Line = Array_Function.addArrayString(new_Line, ("Length" + (i + 1).ToString() + "=" + title.Substring(0, index)));
                    }
                }
            }

            new_Line = Array_Function.addArrayString(new_Line, ("NumberOfEntries=" + path_LineNum.Length.ToString()));
            new_Line = Array_Function.addArrayString(new_Line, ("Version=" + "2"));

            // Comment lines, blank lines and the #EXTM3U header of the old M3U are not carried
            // over.
            Line = new string[new_Line.Length];
            for (int i = 0; i < new_Line.Length; i++)
            {
                Line[i] = new_Line[i];
            }
            // type flips last so that takeTitle above still read the lines as M3U.
            type = true;
        }
        //plsをm3uへ拡張子を変えるような関数
        public void change_M3U()
        {
            if (!type)
                return;
            string[] Path = listCreate();
            string[] new_Line = new string[0];
            new_Line = Array_Function.addArrayString(new_Line, "#EXTM3U");
            string title;

            for (int i = 0; i < path_LineNum.Length; i++)
            {
                // takeTitle still reads the PLS Line, which is replaced only after the loop.
                title = takeTitle(i);
                // takeTitle returns 'length,title' for a PLS track, giving e.g.
                // '#EXTINF:215,Artist - Song'; a track without both TitleN and LengthN gets no
                // #EXTINF line.
                if (title.Length > 0)
                {
                    //タイトル表示行を追加
                    new_Line = Array_Function.addArrayString(new_Line, "#EXTINF:" + title);
                }
                //パス表示行を追加
                new_Line = Array_Function.addArrayString(new_Line, Path[i]);
                path_LineNum[i] = new_Line.Length - 1;
            }

            // Only path and title data survive; every other PLS line is dropped.
            Line = new_Line;
            type = false;
        }
        //タイトル情報を足りない部分は””で返す関数
        public string takeTitle(int index)
        {
            string ret = string.Empty;
            // An index past the end yields an empty title rather than an exception; a negative
            // index still throws.
            if (index >= path_LineNum.Length)
                return ret;

            if (type)
            {
                int i = -1;
                int j = 0;
                int k = Line[path_LineNum[index]].IndexOf('=', 4);
                while (j < k)
                {
                    try
                    {
                        i = int.Parse(Line[path_LineNum[index]].Substring(j, k - j));
                    }
                    catch (FormatException)
                    {
                        j++;
                        continue;
                    }
                    break;
                }
                if (i == -1)
                {
                    //見つからなかった
                    return ret;
                }

                int h = 0;
                // Only lines after the File line are searched, so TitleN or LengthN lines placed
                // before it are not found.
                for (int l = path_LineNum[index] + 1; l < Line.Length; l++)
                {
                    j = 0;
                    k = Line[l].IndexOf('=');
                    while (j < k)
                    {
                        try
                        { 
                            // A matching TitleN value is appended after a comma and a LengthN
                            // value is put in front, so the result reads 'length,title' whichever
                            // of the two comes first.
                            if (i == int.Parse(Line[l].Substring(j, k - j)))
                            {
                                if (Line[l].StartsWith("Title"))
                                {
                                    ret = ret + "," + Line[l].Substring(k + 1);
                                    h++;
                                }
                                else if (Line[l].StartsWith("Length"))
                                {
                                    ret = ret.Insert(0, Line[l].Substring(k + 1));
                                    // h adds 1 per Title and 10 per Length, so 11 means exactly
                                    // one of each; Title then Length of a track gives ',Song' and
                                    // then '215,Song'.
                                    h += 10;
                                }
                                break;
                            }
                        }
                        catch (FormatException)
                        {
                            j++;
                            continue;
                        }
                        // A key whose number parses but differs from the track's ends the search
                        // on that line.
                        break;
                    }
                    //時間　曲名　両方に番号発見したら抜ける
                    if (h == 11)
                        break;
                }

                // Any other mix of Title and Length lines, missing or repeated, gives an empty
                // string rather than a partial title.
                if (h != 11)
                    ret = string.Empty;
                
                return ret;
            }

            if (Line.Length > 0)
            {
                // In M3U the title is the #EXTINF line directly above the path with its prefix
                // removed, e.g. '215,Artist - Song', and is read only when the file starts with
                // #EXTM3U.
                if (Line[0].Equals("#EXTM3U") && Line[path_LineNum[index] - 1].StartsWith("#EXTINF:"))
                {
                    ret = Line[path_LineNum[index] - 1].Substring("#EXTINF:".Length);
                }
            }

            return ret;
        }
    }
}
