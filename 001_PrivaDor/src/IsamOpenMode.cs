/*
 * Declares an enum with two open modes: read-write is 0, read-only 1.
 */
namespace PrivaDor
{
    /// <summary>
    /// ISAMÌßÙ‚ÌµİÄÑ°ÄŞÛ°ÄŞ(R/O,R/W)•ÊwÊŞ°ÌŞÙE¼Ş°Ü°ÄŞ
    /// </summary>
    public enum IsamOpenMode      {
            READ_WRITE = 0,
            READ_ONLY = 1
                           }
}
