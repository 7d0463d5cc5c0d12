using System;

namespace Risuhen
{
	/// <summary>
	/// NotExistListException の概要の説明です。
	/// </summary>
	public class NotExistListException : System.ApplicationException
	{
		public NotExistListException()
		{
		}
	}
}
