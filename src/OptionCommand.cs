/*
 * Parses one option string into flags and lists that the getters read back. The string is a run of
 * entries, each ending in ';' and each a name optionally followed by a bracketed argument, such as
 * "NameFileter[a,b];NoOverwrite;changeM3U[2];SpecifyChanging;". All parsing happens in the
 * constructor. The getters give empty arrays or false for options that were not given.
 * setSpecifyChangingDefault can fill the change list afterwards, but only when no SpecifyChanging
 * entry was parsed.
 */
using System;

namespace Risuhen
{
	/// <summary>
	/// OptionCommand の概要の説明です。
	/// </summary>
	public class OptionCommand
	{
		// コマンドラインオプション管理
		private bool NameFilter = false;
		private string[] Filter = new string [0];

		private bool NoOverwrite = false;

		private bool ErrorOutput = false;
		private bool ErrorOutputFileOpen = false;

		private bool SpecifyChanging = false;
		/// <summary>
		/// Holds the names of the change entries in the order given, then passes them to the paired
		/// sort with Order. It is emptied at the end of parsing unless SpecifyChanging appeared.
		/// </summary>
		private string[] Changing = new string [0];

		// 出力先の指定のチェック
		private bool PathChange = false;

		// コピーしながらファイル作成
		private bool FileCopy = false;


		public OptionCommand(string Command)
		{
			int startpoint = 0;
			int staypoint = startpoint;
			int endpoint = startpoint;

			// Holds one number per name in Changing: the bracketed integer, or 0 when the bracket
			// is absent or does not hold an integer.
			int[] Order = new int [0];

			// Each pass handles the text from staypoint to the next ';', so any text after the
			// last ';' is never parsed.
			while((endpoint = Command.IndexOf(";", staypoint)) >= 0)
			{
				// The '[' search stops at the current ';', so a bracket in a later entry is not
				// taken. With no bracket the name runs up to the ';', and Command[startpoint] is
				// that ';'.
				startpoint = Command.IndexOf("[", staypoint, endpoint - staypoint);
				if(startpoint < 0)
				{
					startpoint = endpoint;
				}

				if(Command.Substring(staypoint, startpoint - staypoint) == "NameFileter")
				{
					NameFilter = true;
					
					if(Command[startpoint] == '[')
					{
						startpoint++;
						staypoint = startpoint;
						// Splits the argument on ','; "[a,b]" adds "a" then "b", and "[]" adds one
						// empty string.
						for(; startpoint < Command.Length; startpoint++)
						{
							if(Command[startpoint] == ',')
							{
								Filter = Array_Function.addArrayString(Filter, Command.Substring(staypoint, startpoint - staypoint));
								staypoint = (startpoint + 1);
							}
							else if(Command[startpoint] == ']')
							{
								Filter = Array_Function.addArrayString(Filter, Command.Substring(staypoint, startpoint - staypoint));
								break;
							}
						}
					}
				}
				else if(Command.Substring(staypoint, startpoint - staypoint) == "NoOverwrite")
				{
					NoOverwrite = true;
				}
				else if(Command.Substring(staypoint, startpoint - staypoint) == "ErrorOutput")
				{
					ErrorOutput = true;

					if(Command[startpoint] == '[')
					{
						startpoint++;
						staypoint = startpoint;
						for(; startpoint < Command.Length; startpoint++)
						{
							if(Command[startpoint] == ']')
							{
								if(Command.Substring(staypoint, startpoint - staypoint) == "open")
								{
									ErrorOutputFileOpen = true;
								}
								break;
							}
						}
					}
				}
				else if(Command.Substring(staypoint, startpoint - staypoint) == "SpecifyChanging")
				{
					SpecifyChanging = true;
				}
				else if(Command.Substring(staypoint, startpoint - staypoint) == "changeFilePath"
					|| Command.Substring(staypoint, startpoint - staypoint) == "FileCopy"
					|| Command.Substring(staypoint, startpoint - staypoint) == "changeMuvo"
					|| Command.Substring(staypoint, startpoint - staypoint) == "changePLS"
					|| Command.Substring(staypoint, startpoint - staypoint) == "changeM3U"
					|| Command.Substring(staypoint, startpoint - staypoint) == "changeNomalPath"
					|| Command.Substring(staypoint, startpoint - staypoint) == "deleteInvalidName")
				{
					// changeFilePath and FileCopy also set their own flags, and these stay set
					// even when the change list is later emptied.
					if(Command.Substring(staypoint, startpoint - staypoint) == "changeFilePath")
					{
						PathChange = true;
					}
					else if(Command.Substring(staypoint, startpoint - staypoint) == "FileCopy")
					{
						FileCopy = true;
					}

					// Order gets one value for every name added to Changing, so the two arrays stay
					// the same length for the paired sort.
					Changing = Array_Function.addArrayString(Changing, Command.Substring(staypoint, startpoint - staypoint));
					if(Command[startpoint] == '[')
					{
						startpoint++;
						staypoint = startpoint;
						for(; startpoint < Command.Length; startpoint++)
						{
							if(Command[startpoint] == ']')
							{
								try
								{
									// For "changeM3U[2]" this adds 2; "changeM3U[x]" adds 0
									// through the catch.
									Order = Array_Function.addArrayInt(Order, int.Parse(Command.Substring(staypoint, startpoint - staypoint)));
								}
								catch(FormatException)
								{
									Order = Array_Function.addArrayInt(Order, 0);
								}
								break;
							}
						}
					}
					else
					{
						Order = Array_Function.addArrayInt(Order, 0);
					}
				}
				staypoint = endpoint + 1;
			}

			if(SpecifyChanging)
			{
				// Changing and Order are sorted together, keeping each name aligned with its
				// number.
				Array_Function.DoubleSortArrayString(ref Changing, ref Order, true);
			}
			else
			{
				Changing = new string [0];
			}
		}


		public string[] getNameFilter()
		{
			if(NameFilter)
			{
				return Filter;
			}
			return new string [0];
		}

		public bool getNoOverwrite()
		{
			return NoOverwrite;
		}

		public bool getErrorOutput()
		{
			return ErrorOutput;
		}

		public bool getErrorOutputFileOpen()
		{
			if(ErrorOutput)
			{
				return ErrorOutputFileOpen;
			}
			return false;
		}

		public string[] getSpecifyChanging()
		{
			if(SpecifyChanging)
			{
				return Changing;
			}
			return new string [0];
		}


		/// <summary>
		/// Applies def only while no SpecifyChanging entry was parsed and no default was applied
		/// before. Changing is empty at that point, so it ends up holding def unsorted, and the
		/// result is true. Later calls return false and change nothing.
		/// </summary>
		public bool setSpecifyChangingDefault(string[] def)
		{
			if(!SpecifyChanging)
			{
				SpecifyChanging = true;
				Changing = Array_Function.addArrayStrings(Changing, def);
				return true;
			}

			return false;
		}



		public bool getPathChange()
		{
			return PathChange;
		}

		public bool getFileCopy()
		{
			return FileCopy;
		}
	}
}
