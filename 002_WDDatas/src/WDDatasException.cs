using System;

namespace WDDatas
{
	/// <summary>
	/// Error of the dictionary's record classes; both codes start at zero, so zero means no code was set.
	/// </summary>
	public class WDDatasException : Exception
	{
		public int ErrorCode;
		public int ErrorCode2;

		public WDDatasException(string msg, Exception inner)
			: base(msg, inner)
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}

		public WDDatasException(string msg)
			: base(msg)
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}

		public WDDatasException()
		{
			ErrorCode = 0;
			ErrorCode2 = 0;
		}
	}
}
