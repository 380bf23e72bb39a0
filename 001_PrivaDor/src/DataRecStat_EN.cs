/*
 * Declares an enum of three record states, numbered 0 to 2.
 */
namespace PrivaDor
{
    /// <summary>
    /// ¼Ş°ÀîñDataRecæ“¾‚Ìí—Ş‚ğw’è‚·‚é—Ìˆæ
    /// </summary>
    public enum DataRecStat_EN
    {
        REC_NEW = 0,
        REC_OLD = 1,
        REC_DEL = 2,
    }
}
