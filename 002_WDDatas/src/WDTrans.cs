/*
 * Holds one translation record, made of a word ID, a meaning number and two parallel lists of
 * translation IDs and translation meaning numbers, and converts it to and from the byte payload of
 * a DataRecord. setRecord decodes a record's bytes through setData and attaches the record.
 * getRecord encodes the fields through getData into either a new DataRecord or the one already
 * attached. Write and Delete take the attached record's parent file as an FIsam and add, update or
 * delete according to the record's state. Failures are rethrown as WDDatasException, with
 * ErrorCode naming the method and ErrorCode2 the step that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PrivaDor;

namespace WDDatas
{
    /// <summary>
    /// 翻訳情報レコードのクラス
    /// </summary>
    public class WDTrans : WDRec
    {
        // データフィールド
        private int WordID;             // 単語ＩＤ
        private int MeanNo;             // 意味番号
        /// <summary>
        /// TransID and TransNo are parallel lists: index i in both describes one translation entry.
        /// getData writes them as pairs, so the two lists must stay the same length.
        /// </summary>
        private List<int> TransID;      // 翻訳ＩＤリスト
        private List<int> TransNo;      // 翻訳意味番号リスト

        // コンストラクタ
        public WDTrans(DataRecord inRec)
        {
            // Set to true only after every step succeeds; if any step throws, the finally block
            // disposes the base part of the object before the exception leaves the constructor.
            bool completed = false;

            // データレコードからデータを設定する
            try
            {
                WordID = 0;
                MeanNo = 0;
                TransID = new List<int>();
                TransNo = new List<int>();

                if (inRec != null)
                {
                    // Twelve bytes is the size of the three 4-byte integers that setData reads
                    // before any entry pairs, which is the payload of a record with no
                    // translations.
                    if (inRec.getDataLength() < 12)
                        throw new WDDatasException("データレコードのデータが短すぎます。")
                        { ErrorCode = 10501, ErrorCode2 = 1 };
                    try
                    {
                        // setRecord wraps its own errors, so a decode failure arrives here as a
                        // 10503 exception nested inside this 10501/2 exception.
                        this.setRecord(inRec);
                    }
                    catch (Exception x)
                    {
                        throw new WDDatasException("データ設定でエラーが発生しました。", x)
                        { ErrorCode = 10501, ErrorCode2 = 2 };
                    }
                }
                completed = true;
            }
            finally
            {
                // Only the base cleanup runs here; this class's ReleaseLists is not called on this
                // path.
                if (!completed) base.Dispose(true);
            }
        }

        // コンストラクタ
        public WDTrans()
        {
            WordID = 0;
            MeanNo = 0;
            TransID = new List<int>();
            TransNo = new List<int>();
        }

        // メモリ解放
        private void ReleaseLists()
        {
            if (TransID != null)
            {
                if (TransID is IDisposable) ((IDisposable)TransID).Dispose();
            }
            if (TransNo != null)
            {
                if (TransNo is IDisposable) ((IDisposable)TransNo).Dispose();
            }
        }

        // データレコードを返す。
        public override DataRecord getRecord()
        {
            DataRecord rtn = null;
            byte[] data = null;

            // The first call creates and attaches a new DataRecord. Later calls rewrite that same
            // record's bytes, so the same instance is returned each time.
            if (base.getRecord() == null)
            {
                // データレコードが設定されていない場合、新規に作成して返す。
                try
                {
                    data = this.getData(null);
                    rtn = new DataRecord();
                    // The length passed is the encoded size; with two entries it is 2 * 8 + 12 =
                    // 28 bytes.
                    rtn.setData(data, this.DataLength());
                    base.setRecord(rtn);
                }
                catch (Exception x)
                {
                    throw new WDDatasException("データレコード取得でエラーが発生しました。", x)
                    { ErrorCode = 10502, ErrorCode2 = 1 };
                }
            }
            else
            {
                // データレコードが設定されている場合、データを更新して返す
                try
                {
                    data = this.getData(null);
                    rtn = base.getRecord();
                    rtn.setData(data, this.DataLength());
                }
                catch (Exception x)
                {
                    throw new WDDatasException("データレコード取得でエラーが発生しました。", x)
                    { ErrorCode = 10502, ErrorCode2 = 2 };
                }
            }

            data = null;
            return rtn;
        }

        // データレコードを設定する。
        public override void setRecord(DataRecord inRec)
        {
            byte[] data = null;

            if (inRec != null)
            {
                // データレコードが設定されている場合、データを設定する。
                try
                {
                    // The payload is decoded before the record is attached, so a record whose
                    // bytes fail to decode is not attached.
                    data = inRec.getData(null);
                    setData(data);
                    data = null;
                    base.setRecord(inRec);
                }
                catch (Exception x)
                {
                    throw new WDDatasException("データレコード設定でエラーが発生しました。", x)
                    { ErrorCode = 10503, ErrorCode2 = 1 };
                }
            }
            else
            {
                // データレコードが指定されていない場合、設定を解除する。
                try
                {
                    // A null argument only detaches the record; the word ID, meaning number and
                    // lists keep their current values.
                    base.setRecord(null);
                }
                catch (Exception x)
                {
                    throw new WDDatasException("データレコード設定でエラーが発生しました。", x)
                    { ErrorCode = 10503, ErrorCode2 = 2 };
                }
            }
        }

        // ISAMに書き込みする
        public override void Write()
        {
            FIsam isam = null;

            // With no attached record there is no file to write to, so the call returns without
            // error.
            if (base.getRecord() == null) return;

            // ISAMファイル情報が設定されているかどうか調べる
            try
            {
                // If the parent file is not an FIsam, the cast throws and the error is rethrown as
                // 10504/1.
                isam = (FIsam)base.getRecord().getParentFile();
                if (isam == null) return;
            }
            catch (Exception x)
            {
                throw new WDDatasException("ISAMファイルが不正です。", x)
                { ErrorCode = 10504, ErrorCode2 = 1 };
            }

            // ISAMファイルの状態で書き込み内容を変更する
            try
            {
                // A new record is added and a stored one is updated in place. Any other state
                // is refused. That refusal is caught below and rethrown with ErrorCode2 = 3, with
                // the code 2 exception kept as its inner exception.
                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                    // this.getRecord() re-encodes the current field values into the attached
                    // record first, so the file receives the latest values.
                    isam.AddRecord(this.getRecord());
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    isam.UpdateRecord(this.getRecord());
                }
                else
                {
                    throw new WDDatasException("レコード削除はできません。")
                    { ErrorCode = 10504, ErrorCode2 = 2 };
                }
            }
            catch (Exception x)
            {
                throw new WDDatasException("データレコードの書込に失敗しました。", x)
                { ErrorCode = 10504, ErrorCode2 = 3 };
            }
        }

        // ISAMから削除する
        public override void Delete()
        {
            FIsam isam = null;

            // Without a backing file, Delete only resets the in-memory word ID, meaning number and
            // both lists.
            if (base.getRecord() == null)
            {
                this.WordID = 0;
                this.MeanNo = 0;
                TransID.Clear();
                TransNo.Clear();
                return;
            }

            // ISAMファイル情報が設定されているかどうか調べる
            try
            {
                isam = (FIsam)base.getRecord().getParentFile();
                if (isam == null)
                {
                    this.WordID = 0;
                    this.MeanNo = 0;
                    TransID.Clear();
                    TransNo.Clear();
                    return;
                }
            }
            catch (Exception x)
            {
                throw new WDDatasException("ISAMファイルが不正です。", x)
                { ErrorCode = 10505, ErrorCode2 = 1 };
            }

            // ISAMファイルの状態で削除処理を行う
            try
            {
                // A new record has not been stored in the file yet, so there is nothing to remove
                // there; the fields are still reset below.
                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                    // 何もしない
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    // ISAMから削除する
                    isam.DeleteRecord(this.getRecord());
                }
                else
                {
                    throw new WDDatasException("レコード削除はできません。")
                    { ErrorCode = 10505, ErrorCode2 = 2 };
                }
            }
            catch (Exception x)
            {
                throw new WDDatasException("データレコードの書込に失敗しました。", x)
                { ErrorCode = 10505, ErrorCode2 = 3 };
            }

            // The fields are reset only if the file step succeeds. If the delete throws, the
            // object keeps its values.
            this.WordID = 0;
            this.MeanNo = 0;
            TransID.Clear();
            TransNo.Clear();
        }

        // データ列の長さを返す
        public int DataLength()
        {
            // Twelve header bytes plus 8 bytes for each entry; three entries give 3 * 8 + 12 = 36
            // bytes.
            return ((TransID == null) ? 0 : TransID.Count * 8) + 12;
        }

        // レコード列の長さを返す
        public override int RecLength()
        {
            // The full record length is the DataRecord header plus this payload.
            return DataRecord.getHeaderLength() + this.DataLength();
        }

        // 単語ＩＤを返す
        public int getWordID()
        {
            return this.WordID;
        }

        // 意味Noを返す
        public int getMeanNo()
        {
            return this.MeanNo;
        }

        // 翻訳ＩＤを返す
        public int getTransID(int inIdx)
        {
            // A null list yields -1. With a list present, an index outside 0 to Count - 1 throws
            // instead.
            if (TransID == null) return -1;

            if (inIdx < 0 || inIdx >= TransID.Count)
                throw new WDDatasException("インデックス指定が範囲外です。")
                { ErrorCode = 10506, ErrorCode2 = 1 };

            return TransID[inIdx];
        }

        // 翻訳意味Noを返す
        public int getTransNo(int inIdx)
        {
            if (TransNo == null) return -1;

            if (inIdx < 0 || inIdx >= TransNo.Count)
                throw new WDDatasException("インデックス指定が範囲外です。")
                { ErrorCode = 10514, ErrorCode2 = 1 };

            return TransNo[inIdx];
        }

        // 単語ＩＤを設定する
        public void setWordID(int inData)
        {
            // Zero and negative values are rejected. The constructors and Delete use 0 as the
            // value of an unset ID.
            if (inData <= 0)
                throw new WDDatasException("単語IDが不正です。")
                { ErrorCode = 10507, ErrorCode2 = 1 };

            this.WordID = inData;
        }

        // 意味Noを設定する
        public void setMeanNo(int inData)
        {
            if (inData <= 0)
                throw new WDDatasException("意味Noが不正です。")
                { ErrorCode = 10508, ErrorCode2 = 1 };

            this.MeanNo = inData;
        }

        // 翻訳IDを設定する
        public void setTransID(int inData, int inIdx)
        {
            if (inData <= 0)
                throw new WDDatasException("翻訳IDが不正です。")
                { ErrorCode = 10509, ErrorCode2 = 1 };

            if (TransID == null || inIdx < 0 || inIdx >= TransID.Count)
                throw new WDDatasException("インデックス指定が範囲外です。")
                { ErrorCode = 10509, ErrorCode2 = 2 };

            TransID[inIdx] = inData;
        }

        // 翻訳意味Noを設定する
        public void setTransNo(int inData, int inIdx)
        {
            if (inData <= 0)
                throw new WDDatasException("翻訳意味Noが不正です。")
                { ErrorCode = 10515, ErrorCode2 = 1 };

            // The bounds are checked against TransID, which relies on TransNo having the same
            // length.
            if (TransID == null || inIdx < 0 || inIdx >= TransID.Count)
                throw new WDDatasException("インデックス指定が範囲外です。")
                { ErrorCode = 10515, ErrorCode2 = 2 };

            TransNo[inIdx] = inData;
        }

        // 翻訳IDを追加する
        public void AddTransID(int inID, int inNo)
        {
            if (inID <= 0)
                throw new WDDatasException("翻訳IDが不正です。")
                { ErrorCode = 10510, ErrorCode2 = 1 };

            if (inNo <= 0)
                throw new WDDatasException("翻訳意味Noが不正です。")
                { ErrorCode = 10510, ErrorCode2 = 2 };

            // Either list is recreated if it is null, so entries can be added even after the lists
            // were cleared or released.
            if (TransID == null) TransID = new List<int>();
            TransID.Add(inID);

            if (TransNo == null) TransNo = new List<int>();
            TransNo.Add(inNo);

            // The check runs after both adds. If the lists already differed in length, the new
            // pair stays in the lists when the exception is thrown.
            if (TransID.Count != TransNo.Count)
                throw new WDDatasException("翻訳情報が不整合です。")
                { ErrorCode = 10510, ErrorCode2 = 3 };
        }

        // 翻訳IDを削除する
        public void RemoveTransID(int inIdx)
        {
            if (TransID == null || inIdx < 0 || inIdx >= TransID.Count)
                throw new WDDatasException("インデックス指定が範囲外です。")
                { ErrorCode = 10511, ErrorCode2 = 1 };

            // Checking that the lists are paired before removing keeps each ID with its meaning
            // number. RemoveAt shifts later entries down, so removing index 1 of three entries
            // moves old index 2 to index 1.
            if (TransID.Count != TransNo.Count)
                throw new WDDatasException("翻訳情報が不整合です。")
                { ErrorCode = 10511, ErrorCode2 = 2 };

            TransID.RemoveAt(inIdx);
            TransNo.RemoveAt(inIdx);
        }

        // 翻訳情報の数を返す。
        public int CountTransID()
        {
            return ((TransID == null) ? 0 : TransID.Count);
        }

        // データ列を返す。
        private byte[] getData(byte[] inRec)
        {
            // A caller-supplied buffer must hold at least DataLength bytes; any extra trailing
            // bytes are left untouched. Within this class, only getRecord calls this method, and
            // it passes null, so a new array is allocated.
            if (inRec != null && inRec.Length < DataLength())
                throw new WDDatasException("コピー先データ長が短すぎます。")
                { ErrorCode = 10512, ErrorCode2 = 1 };

            int offs;
            byte[] rtn = null;

            try
            {
                // データ列を確保する
                if (inRec == null)
                    rtn = new byte[DataLength()];
                else
                    rtn = inRec;

                // データをセットしていく。
                offs = 0;
                // The layout is: word ID at offset 0, meaning number at 4, entry count at 8, then
                // entry i as its ID at 12 + 8i and its meaning number at 16 + 8i. Byte order is
                // whatever SyriVan uses.
                SyriVan.Int32ToArray(this.WordID, rtn, offs);
                offs += 4;

                SyriVan.Int32ToArray(this.MeanNo, rtn, offs);
                offs += 4;

                SyriVan.Int32ToArray(this.CountTransID(), rtn, offs);
                offs += 4;

                // The loop follows TransID's count and indexes TransNo with the same i. A shorter
                // TransNo throws, and that error is rethrown as 10512/2.
                for (int i = 0; i < TransID.Count; ++i)
                {
                    SyriVan.Int32ToArray(this.TransID[i], rtn, offs);
                    offs += 4;
                    SyriVan.Int32ToArray(this.TransNo[i], rtn, offs);
                    offs += 4;
                }
            }
            catch (Exception x)
            {
                throw new WDDatasException("データのコピーに失敗しました。", x)
                { ErrorCode = 10512, ErrorCode2 = 2 };
            }
            return rtn;
        }

        // データ列を設定する
        private void setData(byte[] inRec)
        {
            if (inRec == null)
                throw new WDDatasException("コピー元データが未設定です。")
                { ErrorCode = 10513, ErrorCode2 = 1 };
            // This is only a coarse check; the exact length is checked once the count has been
            // read. For example, a 16-byte buffer passes here because 16 - 12 = 4 is a multiple of
            // 4, but no whole count gives count * 8 + 12 = 16, so it is rejected further down.
            if (inRec.Length < 12 || (inRec.Length - 12) % 4 != 0)
                throw new WDDatasException("コピー元データ長が正しくありません。")
                { ErrorCode = 10513, ErrorCode2 = 2 };

            try
            {
                // データをセットしていく。
                int offs;
                offs = 0;
                // The word ID and meaning number are assigned, and the lists are cleared, before
                // the length is compared with the count, so a rejected buffer still leaves these
                // fields changed.
                this.WordID = SyriVan.ArrayToInt32(inRec, offs);
                offs += 4;

                this.MeanNo = SyriVan.ArrayToInt32(inRec, offs);
                offs += 4;

                int cnt;
                // The count comes from the data itself. A negative count makes count * 8 + 12
                // differ from the buffer length, so such data is rejected by the check below.
                cnt = SyriVan.ArrayToInt32(inRec, offs);
                offs += 4;

                if (this.TransID == null)
                    this.TransID = new List<int>();
                else
                    this.TransID.Clear();
                if (this.TransNo == null)
                    this.TransNo = new List<int>();
                else
                    this.TransNo.Clear();

                // This exception is thrown inside the try block, so the caller sees it as the
                // inner exception of a 10513/3 error, not as a bare 10513/2 error.
                if (inRec.Length != cnt * 8 + 12)
                    throw new WDDatasException("コピー元データ長が正しくありません。")
                    { ErrorCode = 10513, ErrorCode2 = 2 };

                for (int i = 0; i < cnt; ++i)
                {
                    TransID.Add(SyriVan.ArrayToInt32(inRec, offs));
                    offs += 4;

                    TransNo.Add(SyriVan.ArrayToInt32(inRec, offs));
                    offs += 4;
                }
            }
            catch (Exception x)
            {
                throw new WDDatasException("データのコピーに失敗しました。", x)
                { ErrorCode = 10513, ErrorCode2 = 3 };
            }
        }

        // Disposeメソッド
        protected override void Dispose(bool disposing)
        {
            // When called with disposing true, the lists are released first, and the finally block
            // runs base.Dispose(true) even if ReleaseLists throws. When called with false, only
            // the base class cleans up.
            if (disposing)
            {
                try
                {
                    ReleaseLists();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
