using System;

namespace Risuhen
{
	/// <summary>
	/// NotExistFileException の概要の説明です。
	/// </summary>
	public class NotExistFileException : System.ApplicationException
	{
		public NotExistFileException()
		{
		}
	}
}
