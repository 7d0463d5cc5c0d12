/*
 * Copy-based helpers for growing and shrinking string and int arrays, plus in-place insertion
 * sorts and a string equality check. The add and remove methods never change their input: each
 * builds a new array one longer or shorter and copies elements around the insertion or removal
 * point. The sort methods instead reorder the arrays they are given. FileCopyEdit uses addArrayInt
 * and RemoveArrayInt to keep its list of missing entries.
 */
namespace Risuhen
{
	public class Array_Function
	{
		public static string[] addArrayString(string[] list,string add_str)
		{
			string[] result=new string[list.Length+1];
			for(int i=0;i<list.Length;i++)
			{
				result[i]=list[i];
			}
			result[list.Length]=add_str;
			return result;
		}

		/// <summary>
		/// Inserts add_str at index and shifts the later items one place right, so index must lie
		/// from 0 to list.Length; for example {"a","b"} with index 1 gives {"a",add_str,"b"}.
		/// </summary>
		public static string[] addArrayString(string[] list,string add_str,int index)
		{
			string[] result=new string[list.Length+1];
			for(int i=0;i<index;i++)
			{
				result[i]=list[i];
			}
			result[index]=add_str;
			for(int i=index+1;i<result.Length;i++)
			{
				result[i]=list[i-1];
			}
			return result;
		}

		public static string[] addArrayStrings(string[] list,string[] add_strs)
		{
			string[] result=new string[list.Length+add_strs.Length];
			for(int i=0;i<list.Length;i++)
			{
				result[i]=list[i];
			}
			for(int i=list.Length;i<result.Length;i++)
			{
				result[i]=add_strs[i-list.Length];
			}
			return result;
		}

		/// <summary>
		/// Splices the whole add_strs block in at index: items before index keep their positions,
		/// the block fills index to index+add_strs.Length-1, and the rest of list follows, shifted
		/// by add_strs.Length.
		/// </summary>
		public static string[] addArrayStrings(string[] list,string[] add_strs,int index)
		{
			string[] result=new string[list.Length+add_strs.Length];
			for(int i=0;i<index;i++)
			{
				result[i]=list[i];
			}
			for(int i=index;i<index+add_strs.Length;i++)
			{
				result[i]=add_strs[i-index];
			}
			for(int i=index+add_strs.Length;i<result.Length;i++)
			{
				result[i]=list[i-add_strs.Length];
			}
			return result;
		}


		/// <summary>
		/// Drops the element at index (0 to list.Length-1) by copying every later item one place
		/// left, so list must hold at least one item.
		/// </summary>
		public static string[] RemoveArrayString(string[] list,int index)
		{
			string[] result=new string[list.Length-1];
			for(int i=0;i<index;i++)
			{
				result[i]=list[i];
			}
			for(int i=index;i<result.Length;i++)
			{
				result[i]=list[i+1];
			}
			return result;
		}

		public static int[] addArrayInt(int[] array, int num)
		{
			int[] result=new int[array.Length+1];
			for(int i=0;i<array.Length;i++)
			{
				result[i]=array[i];
			}
			result[array.Length]=num;
			return result;
		}

		/// <summary>
		/// Uses the same insertion scheme as the string overload, with index from 0 to
		/// array.Length.
		/// </summary>
		public static int[] addArrayInt(int[] array, int add_num,int index)
		{
			int[] result=new int[array.Length+1];
			for(int i=0;i<index;i++)
			{
				result[i]=array[i];
			}
			result[index]=add_num;
			for(int i=index+1;i<result.Length;i++)
			{
				result[i]=array[i-1];
			}
			return result;
		}

		public static int[] RemoveArrayInt(int[] array,int index)
		{
			int[] result=new int[array.Length-1];
			for(int i=0;i<index;i++)
			{
				result[i]=array[i];
			}
			for(int i=index;i<result.Length;i++)
			{
				result[i]=array[i+1];
			}
			return result;
		}

		/// <summary>
		/// Insertion sort done in place and returning the same array object that was passed in;
		/// type true gives ascending order and false gives descending. Each new element is swapped
		/// left until its neighbour is already in order, and then the inner loop breaks. Equal
		/// values are never swapped, so their relative order is kept.
		/// </summary>
		public static int[] SortArrayInt(int[] array , bool type)
		{
			for(int i=1;i<array.Length;i++)
			{
				for(int j=i-1;j>=0;j--)
				{
					if(type==true&&array[j+1]<array[j])
					{
						int data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}
					else if(type==false&&array[j+1]>array[j])
					{
						int data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}
					else
					{
						break;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Sorts sort_array by insertion sort and repeats every swap on array, so array[k] stays
		/// paired with sort_array[k]; array needs at least sort_array.Length items. Example
		/// (ascending): keys {3,1} with names {"x","y"} become {1,3} with {"y","x"}.
		/// </summary>
		public static void DoubleSortArrayString(ref string[] array,ref int[] sort_array , bool type)
		{
			for(int i=1;i<sort_array.Length;i++)
			{
				for(int j=i-1;j>=0;j--)
				{
					if(type==true && sort_array[j+1]<sort_array[j])
					{
						int sort=sort_array[j];
						sort_array[j]=sort_array[j+1];
						sort_array[j+1]=sort;
						string data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}
					else if(type==false && sort_array[j+1]>sort_array[j])
					{
						int sort=sort_array[j];
						sort_array[j]=sort_array[j+1];
						sort_array[j+1]=sort;
						string data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}else
					{
						break;
					}
				}
			}
		}
		

		/// <summary>
		/// Works the same as the paired sort above, but the array carried along holds ints.
		/// </summary>
		public static void DoubleSortArrayInt(ref int[] array,ref int[] sort_array , bool type)
		{
			for(int i=1;i<sort_array.Length;i++)
			{
				for(int j=i-1;j>=0;j--)
				{
					if(type==true && sort_array[j+1]<sort_array[j])
					{
						int sort=sort_array[j];
						sort_array[j]=sort_array[j+1];
						sort_array[j+1]=sort;
						int data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}
					else if(type==false&&sort_array[j+1]>sort_array[j])
					{
						int sort=sort_array[j];
						sort_array[j]=sort_array[j+1];
						sort_array[j+1]=sort;
						int data=array[j];
						array[j]=array[j+1];
						array[j+1]=data;
					}else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Tests ordinal character equality by comparing the first, last and middle characters,
		/// then recursing into the span between middle and last and the span between first and
		/// middle. Each side span is recursed into only when it holds at least one character.
		/// Example with length 5: i=2, so positions 0, 4 and 2 are compared, then the one-character
		/// pieces at positions 3 and 1.
		/// </summary>
		public static bool CompareString(string str1 , string str2)
		{
			if(str1.Length!=str2.Length)
			{
				return false;
			}
			bool result=true;
			if(str1[0]!=str2[0])
			{
				return false;
			}
			if(str1[str1.Length-1]!=str2[str2.Length-1])
			{
				return false;
			}
			int i=(str1.Length-1)/2;
			if(str1[i]!=str2[i])
			{
				return false;
			}
			if(str1.Length-1-i>1)
			{
				result=CompareString(str1.Substring(i+1,str1.Length-2-i),str2.Substring(i+1,str2.Length-2-i));
				if(result==false)
				{
					return false;
				}
			}
			if(i>1)
			{
				result=CompareString(str1.Substring(1,i-1),str2.Substring(1,i-1));
				if(result==false)
				{
					return false;
				}
			}
			return result;
		}
	}
}
