namespace PrivaDor
{
    /// <summary>
    /// HÌßÙ‚ÌŒŸõ‚ÉÚ½‚Á‚ÄÚÅŞÙƒ°‚³‚ê‚é‚Ì‚Ì”äŠr‘ÎÛ‚Ì‘IğŸ°ÄŞ‚ğ¸Ø½‚³‚¹¤Act
    /// </summary>
    public enum KeyCmpOpt_EN
    {
        /// <summary>
        /// Key is zero, so an unset comparison option defaults to comparing only the key part.
        /// </summary>
        Key = 0,    // ½°•ª‚æ‚è—Dæ‚³‚ê‚é°Ä¸½°‚Ì‚İ
        Srt = 1,    // ŒŸõ•ªŒŸõ°Ä¸½°‚Ì‚İ
        All = 2     // ½°•ª‚Æ°Ä¸½°•ª‚ğ¸Ù°½®Ù‚·‚é
    }                    
}
