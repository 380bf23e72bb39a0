/*
 * Holds one classification in a tree node: its two-byte major and minor codes, its name and its
 * abbreviation, next to the text the tree displays. A node is filled from a WDGroup, from a bare
 * text, or left empty with zeroed codes, and is then read and changed only through the get and set
 * pairs. The code getters and setters move bytes with Buffer.BlockCopy rather than handing arrays
 * across, so callers never hold the node's own code arrays. The name setter also rewrites the node
 * text, so what the tree shows follows the stored name, while the abbreviation is kept only in the
 * node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WDDatas;

namespace WordDic
{
    public class WDGroupTreeNode : TreeNode
    {
        /// <summary>
        /// Each read and write of this array copies exactly two bytes with Buffer.BlockCopy, so it
        /// must stay at least two bytes long; the same holds for the minor code below.
        /// </summary>
        private byte[] GroupGt;             //分類大
        private byte[] GroupLt;             //分類小
        /// <summary>
        /// Matches the node Text after the WDGroup constructor or setName; it stays null after the
        /// parameterless constructor, and getName then throws because string.Copy and Insert reject
        /// null.
        /// </summary>
        private string GroupName;           //名称
        /// <summary>
        /// Set only from a WDGroup or by setShortName; nodes built from text or with no arguments
        /// start with it null, and getShortName throws until it is set.
        /// </summary>
        private String ShortName;           //略称

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public WDGroupTreeNode()
        {
            // Zeroed two-byte codes let the getters and setters work on a fresh node before any
            // value is assigned, while the name and abbreviation stay null.
            this.GroupGt = new byte[2];           //分類大
            this.GroupLt = new byte[2];           //分類小
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public WDGroupTreeNode(WDGroup inGroup)
        {
            // With a null group every field stays null, so the getters and the code setters throw
            // on such a node.
            if (inGroup != null)
            {
                // The WDGroup getters called with null return new two-byte copies, so the node
                // does not share the group's storage.
                this.GroupGt = inGroup.getGroupGt(null);           //分類大
                this.GroupLt = inGroup.getGroupLt(null);           //分類小
                string ChName = inGroup.getName(null);
                if (ChName != null)
                {
                    string ChNameNew = string.Copy(ChName);
                    // The same copied string goes to both the field and Text, so the stored name
                    // and the label start out equal.
                    this.GroupName = ChNameNew;
                    this.Text = ChNameNew;      //ノードの表示テキストに名称を反映する
                }
                string ChShortName = inGroup.getShortName(null);
                if (ChShortName != null)
                {
                    this.ShortName = string.Copy(ChShortName);           //略称
                }
            }
        }

        /// <summary>
        /// base(inText) sets the displayed text; this constructor then zeroes both codes and stores
        /// a copy of the same text as the name, while the abbreviation stays null and a null text
        /// leaves the name null.
        /// </summary>
        public WDGroupTreeNode(string inText)
            : base(inText)
        {
            this.GroupGt = new byte[2];           //分類大
            this.GroupLt = new byte[2];           //分類小
            if (inText != null)
            {
                this.GroupName = string.Copy(inText);
            }
        }

        /// <summary>
        /// 分類大取得。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inData">コピー先のデータ領域のポインタを指定します。
        /// nullを指定した場合、自身の管理する領域を返します。
        /// </param>
        /// <remarks>
        /// 戻り値は以下の通り。
        ///  引数がnullの場合：自身の管理する領域のポインタ
        ///  引数がnull以外）：引数で渡された領域のポインタ
        ///  
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public byte[] getGroupGt(byte[] inData)
        {
            /* コピー先設定 */
            if (inData != null)
            {
                /* コピー先長さチェック */
                if (inData.Length < 2)
                {
                    // The destination must hold at least two bytes; a longer array is accepted and
                    // only its first two bytes are overwritten, e.g. a four-byte array keeps bytes
                    // 2 and 3 as they were.
                    WDDatasException Ex = new WDDatasException("コピー先データ長が短すぎます。");
                    Ex.ErrorCode = 20001;
                    Ex.ErrorCode2 = 1;
                    throw Ex;
                }

                /* データコピー */
                try
                {
                    // If the node's own array is null, as after construction with a null WDGroup,
                    // BlockCopy throws and the error is rethrown as a WDDatasException with
                    // sub-code 2 and the original as inner exception.
                    Buffer.BlockCopy(this.GroupGt, 0, inData, 0, 2);
                }
                catch (Exception Ex)
                {
                    WDDatasException eDatasEx = new WDDatasException("データのコピーに失敗しました。", Ex);
                    eDatasEx.ErrorCode = 20001;
                    eDatasEx.ErrorCode2 = 2;
                    throw eDatasEx;
                }

                // The caller's array itself is returned, so the result and the argument are the
                // same object.
                return inData;
            }
            /* コピー先未設定 */
            else
            {
                /* コピー先の領域を新規作成する */
                byte[] Data = new byte[2];

                /* データコピー */
                try
                {
                    // Without a destination a new two-byte array is filled and returned, so
                    // changing the result never touches the node's code; a failure here uses
                    // sub-code 3.
                    Buffer.BlockCopy(this.GroupGt, 0, Data, 0, 2);
                }
                catch (Exception Ex)
                {
                    WDDatasException eDatasEx = new WDDatasException("データのコピーに失敗しました。", Ex);
                    eDatasEx.ErrorCode = 20001;
                    eDatasEx.ErrorCode2 = 3;
                    throw eDatasEx;
                }

                return Data;
            }
        }

        /// <summary>
        /// 分類小取得。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inData">コピー先のデータ領域のポインタを指定します。
        /// nullを指定した場合、自身の管理する領域を返します。
        /// </param>
        /// <remarks>
        /// 戻り値は以下の通り。
        ///  引数がnullの場合：自身の管理する領域のポインタ
        ///  引数がnull以外）：引数で渡された領域のポインタ
        ///  
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public byte[] getGroupLt(byte[] inData)
        {
            /* コピー先設定 */
            if (inData != null)
            {
                /* コピー先長さチェック */
                if (inData.Length < 2)
                {
                    // Same length check, copy and sub-codes as the major-code getter, reported
                    // under error code 20002.
                    WDDatasException Ex = new WDDatasException("コピー先データ長が短すぎます。");
                    Ex.ErrorCode = 20002;
                    Ex.ErrorCode2 = 1;
                    throw Ex;
                }

                /* データコピー */
                try
                {
                    Buffer.BlockCopy(this.GroupLt, 0, inData, 0, 2);
                }
                catch (Exception Ex)
                {
                    WDDatasException eDatasEx = new WDDatasException("データのコピーに失敗しました。", Ex);
                    eDatasEx.ErrorCode = 20002;
                    eDatasEx.ErrorCode2 = 2;
                    throw eDatasEx;
                }

                return inData;
            }
            /* コピー先未設定 */
            else
            {
                /* コピー先の領域を新規作成する */
                byte[] Data = new byte[2];

                /* データコピー */
                try
                {
                    Buffer.BlockCopy(this.GroupLt, 0, Data, 0, 2);
                }
                catch (Exception Ex)
                {
                    WDDatasException eDatasEx = new WDDatasException("データのコピーに失敗しました。", Ex);
                    eDatasEx.ErrorCode = 20002;
                    eDatasEx.ErrorCode2 = 3;
                    throw eDatasEx;
                }

                return Data;
            }
        }

        /// <summary>
        /// 名称取得。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inData">コピー先のデータ領域のポインタを指定します。
        /// nullを指定した場合、自身の管理する領域を返します。
        /// </param>
        /// <remarks>
        /// 戻り値は以下の通り。
        ///  引数がnullの場合：自身の管理する領域のポインタ
        ///  引数がnull以外）：引数で渡された領域のポインタ
        ///  
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public String getName(String inData)
        {
            /* コピー先設定 */
            if (inData != null)
            {
                // Strings are immutable, so Remove(0) yields an empty string and Insert builds a
                // new one holding the name; the caller's string stays unchanged and only the
                // returned value carries the name, whatever the argument held before.
                inData = inData.Remove(0); inData = inData.Insert(0, this.GroupName);
                return inData;
            }
            /* コピー先未設定 */
            else
            {
                /* コピー先の領域を新規作成する */
                return string.Copy(this.GroupName);
            }
        }

        /// <summary>
        /// 略称の取得。略称の値を返します。
        /// </summary>
        /// <param name="inData">コピー先を指定します。inDataがnullの場合は自身の領域を返します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public String getShortName(String inData)
        {
            //コピー先設定
            if(inData != null)
            {
                // As in getName, the argument only selects this branch; the result is a new string
                // equal to the abbreviation, and a null abbreviation makes Insert throw.
                inData = inData.Remove(0); inData = inData.Insert(0, this.ShortName);
                return inData;
            }
            else
            {
                //略称を返す
                return string.Copy(this.ShortName);
            }
        }

        /// <summary>
        /// 分類大の値を設定。
        /// </summary>
        /// <param name="inData">設定する分類大の値を指定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setGroupGt(byte[] inData)
        {
            // Null or shorter-than-two arrays are rejected before anything is copied, so a
            // rejected call leaves the stored code unchanged; a longer array contributes only its
            // first two bytes.
            if (inData == null)
            {
                WDDatasException Ex = new WDDatasException("分類大が未設定です。");
                Ex.ErrorCode = 20002;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            if (inData.Length < 2)
            {
                WDDatasException Ex = new WDDatasException("分類大が短すぎます。");
                Ex.ErrorCode = 20002;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            try
            {
                Buffer.BlockCopy(inData, 0, this.GroupGt, 0, 2);
            }
            catch (Exception Ex)
            {
                WDDatasException eDatasEx = new WDDatasException("分類大の設定にしパイしました。",Ex);
                eDatasEx.ErrorCode = 20002;
                eDatasEx.ErrorCode2 = 3;
                throw eDatasEx;
            }
        }

        /// <summary>
        /// 分類小の値を設定する。
        /// </summary>
        /// <param name="inData">設定する分類小の値を指定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setGroupLt(byte[] inData)
        {
            // Same rules as setGroupLt's major-code counterpart, with error code 20005.
            if (inData == null)
            {
                WDDatasException Ex = new WDDatasException("分類小が未設定です。");
                Ex.ErrorCode = 20005;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            if (inData.Length < 2)
            {
                WDDatasException Ex = new WDDatasException("分類小が短すぎます。");
                Ex.ErrorCode = 20005;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            try
            {
                Buffer.BlockCopy(inData, 0, this.GroupLt, 0, 2);
            }
            catch (Exception Ex)
            {
                WDDatasException eDatasEx = new WDDatasException("分類小の設定にしパイしました。", Ex);
                eDatasEx.ErrorCode = 20005;
                eDatasEx.ErrorCode2 = 3;
                throw eDatasEx;
            }
        }

        /// <summary>
        /// 名称の値を設定する。
        /// </summary>
        /// <param name="inData">設定する名称の値を設定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setName(string inData)
        {
            if (inData == null)
            {
                WDDatasException Ex = new WDDatasException("名称が未設定です。");
                Ex.ErrorCode = 20005;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // The length is doubled to count two bytes per UTF-16 character, so at most 30
            // characters pass: 30 gives 60 and is accepted, 31 gives 62 and throws with sub-code
            // 2.
            if ((inData.Length << 1) > 60)
            {
                WDDatasException Ex = new WDDatasException("名称が長すぎます。");
                Ex.ErrorCode = 20005;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            try
            {
                if (this.GroupName != null)
                {
                    this.GroupName = null;
                }
                // The field receives an independent copy of the argument, while Text is given the
                // argument itself.
                this.GroupName = string.Copy(inData);
                this.Text = inData;         //ノードの表示テキストを更新する
            }
            catch (Exception Ex)
            {
                WDDatasException eDatasEx = new WDDatasException("名称の設定に失敗しました。", Ex);
                eDatasEx.ErrorCode = 20005;
                eDatasEx.ErrorCode2 = 3;
                throw eDatasEx;
            }
        }

        /// <summary>
        /// 略称の値を設定する。
        /// </summary>
        /// <param name="inData">設定する略称の値を設定します。</param>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setShortName(string inData)
        {
            if (inData == null)
            {
                WDDatasException Ex = new WDDatasException("略称が未設定です。");
                Ex.ErrorCode = 20006;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // Same doubling as for the name, but with a limit of 10, so at most 5 characters pass:
            // 5 gives 10 and is accepted, 6 gives 12 and throws.
            if ((inData.Length << 1) > 10)
            {
                WDDatasException Ex = new WDDatasException("略称が長すぎます。");
                Ex.ErrorCode = 20006;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            try
            {
                if (this.ShortName != null)
                {
                    this.ShortName = null;
                }
                // Unlike setName, Text is left alone, so the abbreviation never becomes the node's
                // label.
                this.ShortName = string.Copy(inData);
            }
            catch (Exception Ex)
            {
                WDDatasException eDatasEx = new WDDatasException("略称の設定に失敗しました。", Ex);
                eDatasEx.ErrorCode = 20006;
                eDatasEx.ErrorCode2 = 3;
                throw eDatasEx;
            }
        }
    }
}
