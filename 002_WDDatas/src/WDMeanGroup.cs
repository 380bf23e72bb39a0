using System;
using System.Collections.Generic;
using PrivaDor;

namespace WDDatas
{
    public class WDMeanGroup
    {
        public int      MeanFlg;      // 意味ありフラグ(0:前方一致、1:意味あり)
        /// <summary>
        /// Compare reads indexes 0 and 1 of this array, so it must hold at least two bytes.
        /// </summary>
        public byte[]    GroupGt;      // 文法グループGt ; byte[2]
        /// <summary>
        /// Compare reads indexes 0 and 1 of this array, so it must hold at least two bytes.
        /// </summary>
        public byte[]    GroupLt;      // 文法グループLt ; byte[2]
        /// <summary>
        /// This field takes no part in the sort order used by WDMeanGrpComparer.
        /// </summary>
        public int      GroupRank;    // 範囲番号(1:SameGrp、2:FWMeanGrp、3:BkMeanWrd、4:BkMeanGrp、5:BkAnyGrp) ; GetGroupLtMeanの返値
        public DataRecord DataRec; //レコードのポインター
    }
    public class WDMeanGrpComparer : IComparer<WDMeanGroup>
    {
        // 比較する
        public virtual int Compare(WDMeanGroup x, WDMeanGroup y)
        {
            /* プレリュード
			 *   MeanGroupのソート順序は次の通り。
			 *
			 * 1.MeanFlg	MeanFlgの値がFalseであるものを前に、Trueであるものを後に。
			 *				FWWordの前方一致単語を前に、MeanWordの意味あり単語を後に。
			 * 2.GroupGt	GroupGt[0]の値の小さいものを前に、大きいものを後に。
			 * 3.GroupGt	GroupGt[0]の値が同じ場合、GroupGt[1]の値の小さいものを
			 *				前に、大きいものを後に。
			 *				[0]の上位1byteは文節番号、下位1byteは意味番号であること。
			 * 4.GroupLt	GroupLt[0]の値の小さいものを前に、大きいものを後に。
			 * 5.GroupLt	GroupLt[0]の値が同じ場合、GroupLt[1]の値の小さいものを
			 *				前に、大きいものを後に。
			 *				[0]の上位1byteは文節番号、下位1byteは意味番号である
			 *				こと。
			 *				これはGroupGtの場合と同じこと。
			 */
            int ret = 0;

            // Null entries sort after all non-null ones, and two nulls compare as equal.
            if (x == null)
            {
                if (y == null)
                {
                    ret = 0;
                }
                else
                {
                    ret = 1;
                }
            }
            else
            {
                if (y == null)
                {
                    ret = -1;
                }
                else
                {
                    // MeanFlg is the first key, so prefix-match entries (0) come before meaningful
                    // entries (1).
                    if (x.MeanFlg < y.MeanFlg)
                    {
                        ret = -1;
                    }
                    else if (x.MeanFlg > y.MeanFlg)
                    {
                        ret = 1;
                    }
                    else
                    {
                        // The bytes are compared one at a time in the order Gt[0], Gt[1], Lt[0],
                        // Lt[1], and the first difference decides the result. For example, Gt
                        // {1,5} sorts before Gt {2,0}.
                        ret = x.GroupGt[0].CompareTo(y.GroupGt[0]);
                        if (ret == 0)
                        {
                            ret = x.GroupGt[1].CompareTo(y.GroupGt[1]);
                            if (ret == 0)
                            {
                                ret = x.GroupLt[0].CompareTo(y.GroupLt[0]);
                                if (ret == 0)
                                {
                                    ret = x.GroupLt[1].CompareTo(y.GroupLt[1]);
                                    return ret;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }
    }
}
