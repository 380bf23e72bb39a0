/*
 * Defines an exception carrying two integer error codes besides its message; every constructor
 * starts both codes at zero.
 */
using System;

namespace WordDic
{
	public class WordDicException : Exception
	{
		/// <summary>
		/// Both codes are public writable fields, so any nonzero value must be assigned after
		/// construction.
		/// </summary>
		public int ErrorCode;
		public int ErrorCode2;
		public WordDicException(string msg, Exception inner)
			: base(msg, inner)
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}
		public WordDicException(string msg)
			: base(msg)
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}
		public WordDicException()
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}
	}
}
