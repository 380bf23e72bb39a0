namespace PrivaDor
{
    /// <summary>
    /// ¼Ş°ÀîñDataRecæ“¾‚Ìí—Ş‚ğw’è‚·‚é—Ìˆæ
    /// </summary>
    public enum DataRecStat_EN
    {
        /// <summary>
        /// Values are fixed integers, presumably passed to the engine, so keep existing numbers
        /// when adding states.
        /// </summary>
        REC_NEW = 0,
        REC_OLD = 1,
        REC_DEL = 2,
    }
}
