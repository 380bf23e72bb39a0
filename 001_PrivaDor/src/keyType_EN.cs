namespace PrivaDor
{
    /// <summary>
	/// keyType_EN is Isam‚ÌŸ°°Şí•Êw’è•¶š—ñ[@C¯½Ä³ Column
	/// </summary>
	public enum keyType_EN {
		/// <summary>
		/// Explicit numbers zero to four; reordering members changes the values callers send.
		/// </summary>
		ISKEY_UNICODE = 0,
		ISKEY_CHAR = 1,		
		ISKEY_BYTE = 2,		
		ISKEY_SNUM = 3,		
		ISKEY_USNUM = 4
    }
}
