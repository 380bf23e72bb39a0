namespace PrivaDor
{
    /// <summary>
	/// keyType_EN is Isam‚ÌŸ°°Şí•Êw’è•¶š—ñ[@C¯½Ä³ Column
	/// </summary>
	public enum keyType_EN {
		ISKEY_UNICODE = 0,
		ISKEY_CHAR = 1,		
		ISKEY_BYTE = 2,		
		ISKEY_SNUM = 3,		
		ISKEY_USNUM = 4
    }
}
