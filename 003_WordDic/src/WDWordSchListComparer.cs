/*
 * Orders word groups for a search result list according to the settings given to setSortOrder: a
 * sort type and two keys, each naming the word, the first reading or the second reading. Null
 * groups sort after all others. With the classification sort type, the rank recorded on each group
 * decides first, and the keys compare the groups' base words only when ranks tie. The second key
 * is tried only when the first is non-zero and finds the two equal, and a zero key ends the
 * comparison as equal.
 */
using System;
using System.Collections.Generic;
using WDDatas;

namespace WordDic
{
    public class WDWordSchListComparer : System.Collections.IComparer
    {
        /* 
         * 以下を定義
         * 　ソートタイプ                 …検索種別
         * 　ソート単語１（ソートタイプ＝分類の場合、分類大）  …ソートOFF、単語、読み方１、読み方２
         * 　ソート単語２（ソートタイプ＝分類の場合、分類小）  …ソートOFF、単語、読み方１、読み方２
         */
        public static int schWord = 0;              //単語検索
        public static int schGrp = 1;               //分類検索
        /// <summary>
        /// All three settings stay 0 until setSortOrder is called, which means the word sort type
        /// with key OFF, so any two non-null groups compare equal.
        /// </summary>
        private int srtType;                        //ソート種類
        private int srtWord1;                       //ソート単語種類
        private int srtWord2;                       //ソート単語種類

        /// <summary>
        /// 単語グループ比較。オブジェクトを比較し、一方が他方よりも小さいか等しいか、または大きいかを示す値を返します。
        /// </summary>
        /// <param name="x">比較対象の最初のオブジェクトを指定します。</param>
        /// <param name="y">比較対象の２番目のオブジェクトを指定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public virtual int Compare(object x, object y)
        {
            // The casts sit outside the try block, so an argument that is not a WDWordGrp raises
            // InvalidCastException directly rather than a WDDatasException.
            WDWordGrp WordGrpX = (WDWordGrp)x;
            WDWordGrp WordGrpY = (WDWordGrp)y;

            //データ参照チェック
            if (WordGrpX == null)
            {
                // Two nulls compare equal; a single null is ordered after the non-null group.
                if (WordGrpY != null)
                {
                    return 1;
                }
                return 0;
            }
            else if (WordGrpY == null)
            {
                return -1;
            }


            /* データ参照取得 */
            WDWord BaseWordX = null;
            WDWord BaseWordY = null;
            try
            {
                /* ソート種類：分類での検索の場合 */
                if (this.srtType == WDWordSchListComparer.schGrp)
                {
                    /* 分類の条件で比較 */
                    if (WordGrpX.getSchGroupRank() == 0 && WordGrpY.getSchGroupRank() != 0)
                    {
                        // Rank 0 means no classification rank and goes last: X with rank 0 against
                        // Y with rank 3 returns 1; between non-zero ranks the smaller comes first,
                        // e.g. 2 against 5 returns -1.
                        return 1;
                    }
                    else if (WordGrpX.getSchGroupRank() != 0 && WordGrpY.getSchGroupRank() == 0)
                    {
                        return -1;
                    }
                    else if (WordGrpX.getSchGroupRank() > WordGrpY.getSchGroupRank())
                    {
                        return 1;
                    }
                    else if (WordGrpX.getSchGroupRank() < WordGrpY.getSchGroupRank())
                    {
                        return -1;
                    }
                }


                /* 1.データ比較を実施する */
                for (int i = 0; i < 2; i++)
                {
                    // Each group's base word is looked up by its own searched reading pattern; a
                    // group without one yields null, and the key access then fails and is reported
                    // as code 22002.
                    BaseWordX = WordGrpX.getBaseWord();
                    BaseWordY = WordGrpY.getBaseWord();

                    /* 1.1,1.2 */
                    int srt;        //比較対象
                    if (i == 0)
                    {
                        srt = this.srtWord1;
                    }
                    else
                    {
                        srt = this.srtWord2;
                    }

                    /* ソートOFFの場合 */
                    if (srt == 0)
                    {
                        // A zero key ends the comparison as equal, so a zero first key makes the
                        // second key irrelevant.
                        return 0;
                    }

                    int Ret;
                    /* ソート単語が単語の場合 */
                    if (srt == 1)
                    {
                        // string.Compare(string, string) compares with the current culture; only
                        // the sign is used, reduced to -1 or 1.
                        Ret = string.Compare(BaseWordX.getWord(null), BaseWordY.getWord(null));

                        if (Ret < 0)
                        {
                            return -1;
                        }
                        else if (Ret > 0)
                        {
                            return 1;
                        }   //else は無し。ここまで来ていれば、当然 Ret=0のはず
                    }
                    /* ソート単語が読み方１の場合 */
                    else if (srt == 2)
                    {
                        Ret = string.Compare(BaseWordX.getRead1(null), BaseWordY.getRead1(null));

                        if (Ret < 0)
                        {
                            return -1;
                        }
                        else if (Ret > 0)
                        {
                            return 1;
                        }   //else は無し。ここまで来ていれば、当然 Ret=0のはず
                    }
                    /* ソート単語が読み方２の場合 */
                    else if (srt == 3)
                    {
                        Ret = string.Compare(BaseWordX.getRead2(null), BaseWordY.getRead2(null));

                        if (Ret < 0)
                        {
                            return -1;
                        }
                        else if (Ret > 0)
                        {
                            return 1;
                        }   //else は無し。ここまで来ていれば、当然 Ret=0のはず
                    }
                    
                }
            }
            catch (Exception Ex)
            {
                // Any failure while comparing, including a null base word, is rethrown as code
                // 22002 with the original as inner exception.
                WDDatasException eDatasEx = new WDDatasException("ソート時にエラーが発生しました。", Ex);
                eDatasEx.ErrorCode = 22002;
                eDatasEx.ErrorCode2 = 1;
                throw eDatasEx;
            }

            //すべてのデータが等しい場合、0を返却する。
            return 0;
        }

        /// <summary>
        /// ソート条件を設定。
        /// </summary>
        /// <param name="inSrtType">ソート種類を指定します。</param>
        /// <param name="inSrtWord1">ソート単語１（分類の場合は分類大）の種類を指定します。</param>
        /// <param name="inSrtWord2">ソート単語２（分類の場合は分類中）の種類を指定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// ソート種類は以下の値を設定可能。
        ///   WDWordSchListComparer.schWord
        ///   WDWordSchListComparer.schGrp 
        /// ソート単語は以下の値を設定可能。
        ///   0：ソートOFF
        ///   1：単語
        ///   2：読み方１
        ///   3：読み方２
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setSortOrder(int inSrtType, int inSrtWord1, int inSrtWord2)
        {
            /* ソート種類チェック */
            if ((inSrtType != WDWordSchListComparer.schWord) &&
                (inSrtType != WDWordSchListComparer.schGrp))
            {
                // All three values are checked before any is stored, so a rejected call keeps the
                // previous order settings.
                WDDatasException Ex = new WDDatasException("ソートタイプが不正です。");
                Ex.ErrorCode = 22001;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            /* ソート単語１チェック */
            if ((inSrtWord1 < 0) || (inSrtWord1 > 3))
            {
                
                WDDatasException Ex = new WDDatasException("ソート単語１が不正です。");
                Ex.ErrorCode = 22001;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            /* ソート単語２チェック */
            if ((inSrtWord2 < 0) || (inSrtWord2 > 3))
            {
                WDDatasException Ex = new WDDatasException("ソート単語２が不正です。");
                Ex.ErrorCode = 22001;
                Ex.ErrorCode2 = 3;
                throw Ex;
            }

            this.srtType = inSrtType;
            this.srtWord1 = inSrtWord1;
            this.srtWord2 = inSrtWord2;
        }

        /// <summary>
        /// ソート種類の取得。
        /// </summary>
        public int getSortType()
        {
            return this.srtType;                            //ソート種類取得
        }

        /// <summary>
        /// ソート単語１の取得。
        /// </summary>
        public int getSortWord1()
        {
            return this.srtWord1;                           //ソート単語１取得
        }

        /// <summary>
        /// ソート単語２の取得。
        /// </summary>
        public int getSortWord2()
        {
            return this.srtWord2;                           //ソート単語２取得
        }
    }
}
