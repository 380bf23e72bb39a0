/*
 * Sorts dictionary records: words by a chain of fields, and meanings, translations and relations
 * by word ID and then meaning number. Every comparer puts a null record after any non-null one and
 * treats two nulls as equal. The word comparer moves to the next field only while all earlier
 * fields tie. The other three comparers pass their own getters, as delegates, to one shared
 * generic helper, so all three order records the same way.
 */
using System;
using System.Collections.Generic;

namespace WDDatas
{
    /// <summary>
    /// Orders words so that the groups of a read pattern stay together. Inside a group, words with
    /// the same heading keep to one run. Compare returns only -1, 0 or 1.
    /// </summary>
    public class WDWordComparer : IComparer<WDWord>
    {
        // 比較する
        public virtual int Compare(WDWord x, WDWord y)
        {
            /* プレリュード
             *   単語のソート順序は次の通り。
             *
             * 1.ReadPattern  読み方パターンの小さいものを前に。見出しは読み方パターン毎に
             *                グループを切り替えるため、最初のキーとする。
             * 2.Practical    実用フラグの小さいものを前に。
             * 3.Plurality    単複フラグの小さいものを前に。
             * 4.Gramatical   文法的分類の小さいものを前に。
             * 5.Sex          性別の小さいものを前に。
             *                2～5は見出しの品詞・数・文法・性別の順で、同じ見出しの単語を
             *                並べるため。
             * 6.WordID       単語IDの小さいものを前に。
             * 7.Word、Read1、Read2
             *                単語、読み1、読み2の順に文字コード順。
             *   0は同じ単語(全ての項目が同じ)を示す。
             */
            int ret;

            // A null record sorts after any real one. For example, x null and y set gives 1, so x
            // goes after y.
            if (x == null)
            {
                return (y == null) ? 0 : 1;
            }
            if (y == null)
            {
                return -1;
            }

            // Each later step runs only while ret is still 0. The first field that differs decides
            // the order, and the fields after it are never read.
            ret = x.getReadPattern().CompareTo(y.getReadPattern());
            if (ret == 0)
            {
                ret = x.getPractical().CompareTo(y.getPractical());
            }
            if (ret == 0)
            {
                ret = x.getPlurality().CompareTo(y.getPlurality());
            }
            if (ret == 0)
            {
                ret = x.getGramatical().CompareTo(y.getGramatical());
            }
            if (ret == 0)
            {
                ret = x.getSex().CompareTo(y.getSex());
            }
            if (ret == 0)
            {
                ret = x.getWordID().CompareTo(y.getWordID());
            }
            if (ret == 0)
            {
                // Ordinal compares UTF-16 code units with no culture rules, so letters with and
                // without case or accent differ. The null passed to each getter is handed on as it
                // is.
                ret = string.CompareOrdinal(x.getWord(null), y.getWord(null));
            }
            if (ret == 0)
            {
                ret = string.CompareOrdinal(x.getRead1(null), y.getRead1(null));
            }
            if (ret == 0)
            {
                ret = string.CompareOrdinal(x.getRead2(null), y.getRead2(null));
            }
            // CompareOrdinal can give a difference larger than 1, for example -2. Sign folds it to
            // -1, so callers see only -1, 0 or 1.
            return Math.Sign(ret);
        }
    }

    /// <summary>
    /// Orders meanings by word ID and then by meaning number, through the helper below that the
    /// translation and relation comparers also use.
    /// </summary>
    public class WDMeanComparer : IComparer<WDMean>
    {
        // 比較する
        public virtual int Compare(WDMean x, WDMean y)
        {
            /* プレリュード
             *   意味のソート順序は単語ID、意味Noの小さいものを前に。
             *   0は同じ意味(単語ID、意味Noが同じ)を示す。
             */
            return CompareWordMean(x, y, r => r.getWordID(), r => r.getMeanNo());
        }

        // 単語ID、意味Noの順に比較する(翻訳・関連語と共通)
        internal static int CompareWordMean<T>(T x, T y, Func<T, int> getWordID, Func<T, int> getMeanNo) where T : class
        {
            // The same null rule as for words: a null record sorts last, and two nulls are equal.
            if (x == null)
            {
                return (y == null) ? 0 : 1;
            }
            if (y == null)
            {
                return -1;
            }

            // The meaning number is read only when the word IDs tie. Word 4 meaning 2 sorts before
            // word 5 meaning 1.
            int ret = getWordID(x).CompareTo(getWordID(y));
            if (ret == 0)
            {
                ret = getMeanNo(x).CompareTo(getMeanNo(y));
            }
            return ret;
        }
    }

    /// <summary>
    /// Two translations with equal word ID and meaning number compare as 0, even if their target
    /// lists differ.
    /// </summary>
    public class WDTransComparer : IComparer<WDTrans>
    {
        // 比較する
        public virtual int Compare(WDTrans x, WDTrans y)
        {
            /* プレリュード
             *   翻訳のソート順序は単語ID、意味Noの小さいものを前に。
             *   0は同じ翻訳(単語ID、意味Noが同じ)を示す。
             */
            return WDMeanComparer.CompareWordMean(x, y, r => r.getWordID(), r => r.getMeanNo());
        }
    }

    /// <summary>
    /// Relations use the same rule: only word ID and meaning number count, and the related targets
    /// are never compared.
    /// </summary>
    public class WDRelationComparer : IComparer<WDRelation>
    {
        // 比較する
        public virtual int Compare(WDRelation x, WDRelation y)
        {
            /* プレリュード
             *   関連語のソート順序は単語ID、意味Noの小さいものを前に。
             *   0は同じ関連語(単語ID、意味Noが同じ)を示す。
             */
            return WDMeanComparer.CompareWordMean(x, y, r => r.getWordID(), r => r.getMeanNo());
        }
    }
}
