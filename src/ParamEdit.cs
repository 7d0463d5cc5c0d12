/*
 * Keeps program settings in static parallel arrays shared by the whole process. Integer and string
 * parameters each have a name array, a value array and a category-index array, all indexed
 * together, plus one array of category names. loadParameterFile fills them from a text file of
 * "[category]" headers and "name=value" lines. The get, set and remove methods search and edit
 * these arrays, and saveParameterFile writes them back in the same layout. Entries refer to their
 * category by its position in Category, and the shown code only ever adds categories.
 */
using System;
using System.Text;
using System.IO;

namespace Risuhen
{
	/// <summary>
	/// プログラムの変更パラメータを管理するクラス（暫定ばーじょん思いっきり使えないクラス化されてないけど）
	/// </summary>
	public class ParamEdit
	{
		// パラメータ
		private static string[] IntParamN = new string [0];
		/// <summary>
		/// IntParamN, IntParam and IntCategoryNum must change together, because index i in each
		/// describes the same parameter.
		/// </summary>
		private static int[] IntParam = new int [0];
		private static int[] IntCategoryNum = new int [0];

		private static string[] StrParamN = new string [0];
		private static string[] StrParam = new string [0];
		private static int[] StrCategoryNum = new int [0];
		
		/// <summary>
		/// A category's position in this array is the value the CategoryNum arrays store. Duplicate
		/// names can occur, because loading adds a new entry for every header line.
		/// </summary>
		private static string[] Category = new string [0];


		public ParamEdit()
		{
		}


		/// <summary>
		/// ファイルからパラメータを読み込み
		/// </summary>
		/// <param name="Path">パラメータファイルのあるパス</param>
		public static void loadParameterFile(string Path)
		{
			//読み込むファイルを開く
			StreamReader sr;
			try
			{
				sr = new StreamReader(Path, Encoding.Default);
			}
			catch(Exception)
			{
				// Any failure to open the file, not only a missing file, surfaces as
				// NotExistFileException.
				throw new NotExistFileException();
			}
				
			//一行ずつ読み込む
			string line;
			// Lines before the first header get category -1. The name-only getters still find
			// them, but saveParameterFile writes only categories 0 and up, so they are not saved.
			int thiscategory = -1;
			// Loading adds to whatever is already stored and never clears it, so loading the same
			// file twice duplicates every entry.
			while((line = sr.ReadLine()) != null)
			{
				if(line.Length == 0)continue;

				if(line[0] == '[' && line[line.Length - 1] == ']')
				{
					thiscategory = Category.Length;
					Category = Array_Function.addArrayString(Category, line.Substring(1,line.Length - 2));
				}
				else
				{
					// Lines without '=' are ignored. The split uses the first '=', so "a=b=c"
					// gives name "a" and value "b=c".
					int index = line.IndexOf("=");
							
					if(index != -1)
					{
						try
						{
							// int.Parse runs before any array changes, so a value that is not an
							// integer leaves the int arrays untouched and falls into a catch that
							// stores it as a string. For example, "size=10" becomes an int, while
							// "size=ten" or "size=" becomes a string.
							IntParam = Array_Function.addArrayInt(IntParam, int.Parse(line.Substring(index + 1)));
							IntParamN = Array_Function.addArrayString(IntParamN, line.Substring(0, index));
							IntCategoryNum = Array_Function.addArrayInt(IntCategoryNum, thiscategory);
						}
						catch(ArgumentOutOfRangeException)
						{
							StrParam = Array_Function.addArrayString(StrParam, string.Empty);
							StrParamN = Array_Function.addArrayString(StrParamN, line.Substring(0, index));
							StrCategoryNum = Array_Function.addArrayInt(StrCategoryNum, thiscategory);
						}
						catch(Exception)
						{
							StrParam = Array_Function.addArrayString(StrParam, line.Substring(index + 1));
							StrParamN = Array_Function.addArrayString(StrParamN, line.Substring(0, index));
							StrCategoryNum = Array_Function.addArrayInt(StrCategoryNum, thiscategory);
						}
					}
				}
			}
			sr.Close();
		}


		/// <summary>
		/// Int型のパラメータを得る
		/// </summary>
		/// <param name="Name">パラメータ名</param>
		/// <returns>パラメータ名に対応するパラメータ（見つからない場合は-1）</returns>
		public static int getIntParameter(string Name)
		{
			// Returns the first match in storage order regardless of category, or -1 when none is
			// found, which cannot be told apart from a stored -1.
			int ret = -1;

			for(int i=0; i<IntParamN.Length; i++)
			{
				if(IntParamN[i].Equals(Name))
				{
					ret = IntParam[i];
					break;
				}
			}

			return ret;
		}


		public static int getIntParameter(string Name, string Category_Name)
		{
			int n = 0;
			int ret = -1;

			// Checks every category with a matching name, so with duplicate headers the first one
			// holding the parameter wins.
			for(; n<Category.Length; n++)
			{
				if(Category[n].Equals(Category_Name))
				{
					for(int i=0; i<IntCategoryNum.Length; i++)
					{
						if((IntCategoryNum[i] == n) && IntParamN[i].Equals(Name))
						{
							ret = IntParam[i];
							return ret;
						}
					}
				}
			}

			return ret;
		}
		

		/// <summary>
		/// Int型のパラメータをセット
		/// </summary>
		/// <param name="Name">パラメータ名</param>
		/// <param name="param">セットするパラメータ</param>
		/// <param name="Category_Name">カテゴリの名前</param>
		/// <returns></returns>
		public static bool setIntParameter(string Name, int param, string Category_Name)
		{	
			// Returns true only when an existing value was overwritten. False means a new entry
			// was added, either in the first category with that name or, if none exists, in a new
			// category placed at index Category.Length.
			for(int i=0; i<Category.Length; i++)
			{
				if(Category[i].Equals(Category_Name))
				{
					for(int j=0; j<IntCategoryNum.Length; j++)
					{
						if((IntCategoryNum[j] == i) && IntParamN[j].Equals(Name))
						{
							IntParam[j] = param;
							return true;
						}
					}
					IntParamN = Array_Function.addArrayString(IntParamN, Name);
					IntParam = Array_Function.addArrayInt(IntParam, param);
					IntCategoryNum = Array_Function.addArrayInt(IntCategoryNum, i);
					return false;
				}
			}
			IntParamN = Array_Function.addArrayString(IntParamN, Name);
			IntParam = Array_Function.addArrayInt(IntParam, param);
			IntCategoryNum = Array_Function.addArrayInt(IntCategoryNum, Category.Length);
			Category = Array_Function.addArrayString(Category, Category_Name);
			return false;
		}

		
		/// <summary>
		/// String型のパラメータを得る
		/// </summary>
		/// <param name="Name">パラメータ名</param>
		/// <returns>パラメータ名に対応するパラメータ（見つからない場合はstring.Emptyを返す）</returns>
		public static string getStringParameter(string Name)
		{
			// A missing name and a stored empty value both give string.Empty.
			string ret = string.Empty;

			for(int i=0; i < StrParamN.Length; i++)
			{
				if(StrParamN[i].Equals(Name))
				{
					ret = StrParam[i];
					break;
				}
			}

			return ret;
		}


		public static string getStringParameter(string Name, string Category_Name)
		{
			int n = 0;
			string ret = string.Empty;

			for(; n<Category.Length; n++)
			{
				if(Category[n].Equals(Category_Name))
				{
					for(int i=0; i<StrCategoryNum.Length; i++)
					{
						if((StrCategoryNum[i] == n) && StrParamN[i].Equals(Name))
						{
							ret = StrParam[i];
							return ret;
						}
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// String型のパラメータをセット
		/// </summary>
		/// <param name="Name">パラメータ名</param>
		/// <param name="param">セットするパラメータ</param>
		/// <param name="Category_Name">カテゴリの名前</param>
		/// <returns></returns>
		public static bool setStringParameter(string Name, string param, string Category_Name)
		{	
			for(int i=0; i<Category.Length; i++)
			{
				if(Category[i].Equals(Category_Name))
				{
					for(int j=0; j<StrCategoryNum.Length; j++)
					{
						if((StrCategoryNum[j] == i) && StrParamN[j].Equals(Name))
						{
							StrParam[j] = param;
							return true;
						}
					}
					StrParamN = Array_Function.addArrayString(StrParamN, Name);
					StrParam = Array_Function.addArrayString(StrParam, param);
					StrCategoryNum = Array_Function.addArrayInt(StrCategoryNum, i);
					return false;
				}
			}
			StrParamN = Array_Function.addArrayString(StrParamN, Name);
			StrParam = Array_Function.addArrayString(StrParam, param);
			StrCategoryNum = Array_Function.addArrayInt(StrCategoryNum, Category.Length);
			Category = Array_Function.addArrayString(Category, Category_Name);
			return false;
		}
		


		/// <summary>
		/// Int型のパラメータを削除する
		/// </summary>
		/// <param name="Name">削除するパラメータ名</param>
		/// <param name="Category_Name"></param>
		/// <returns>削除できない場合はfalse</returns>
		public static bool removeIntParameter(string Name, string Category_Name)
		{
			for(int i=0; i<Category.Length; i++)
			{
				if(Category[i].Equals(Category_Name))
				{
					for(int j=0; j<IntCategoryNum.Length; j++)
					{
						if((IntCategoryNum[j] == i) && IntParamN[j].Equals(Name))
						{
							// Removing index j from all three arrays keeps them aligned. The
							// category itself stays, even if empty, and is still written as a bare
							// header.
							IntParamN = Array_Function.RemoveArrayString(IntParamN, j);
							IntParam = Array_Function.RemoveArrayInt(IntParam, j);
							IntCategoryNum = Array_Function.RemoveArrayInt(IntCategoryNum, j);
							return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// String型のパラメータを削除する。
		/// </summary>
		/// <param name="Name">削除するパラメータ名</param>
		/// <returns>削除できない場合はfalse</returns>
		public static bool removeStringParameter(string Name, string Category_Name)
		{
			for(int i=0; i<Category.Length; i++)
			{
				if(Category[i].Equals(Category_Name))
				{
					for(int j=0; j<StrCategoryNum.Length; j++)
					{
						if((StrCategoryNum[j] == i) && StrParamN[j].Equals(Name))
						{
							StrParamN = Array_Function.RemoveArrayString(StrParamN, j);
							StrParam = Array_Function.RemoveArrayString(StrParam, j);
							StrCategoryNum = Array_Function.RemoveArrayInt(StrCategoryNum, j);
							return true;
						}
					}
				}
			}
			return false;
		}

		
	

		/// <summary>
		/// 現在のパラメータをファイルに保存
		/// </summary>
		/// <param name="Path">保存するファイルのパス</param>
		public static bool saveParameterFile(string Path)
		{
			// The writer is created outside the try, so a path that cannot be opened throws
			// instead of returning false.
			StreamWriter sw = new StreamWriter(Path, false, Encoding.Default);
			try
			{
				for(int j=0; j<Category.Length; j++)
				{
					// A blank line separates categories, and within each category the ints are
					// written before the strings.
					if(j > 0)
					{
						sw.WriteLine();
					}
					sw.WriteLine("[" + Category[j] + "]");
				
					for(int i=0; i<IntCategoryNum.Length; i++)
					{
						if(IntCategoryNum[i] == j)
						{
							sw.WriteLine(IntParamN[i] + "=" + IntParam[i].ToString());
						}
					}
					for(int i=0; i<StrCategoryNum.Length; i++)
					{
						if(StrCategoryNum[i] == j)
						{
							// String values that look like integers come back as int parameters on
							// the next load.
							sw.WriteLine(StrParamN[i] + "=" + StrParam[i]);
						}
					}
				}
				return true;
			}
			catch(Exception)
			{
				return false;
			}
			finally
			{
				sw.Close();
			}
		}
	}
}
