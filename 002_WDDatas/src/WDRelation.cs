/*
 * Keeps a word ID, a meaning number and a list of relation triples (type, ID, number), and
 * converts them to and from the byte payload of a DataRecord. The DataRecord constructor and
 * setRecord parse incoming bytes through setData into the fields. getRecord serializes the fields
 * through getData and either creates the attached record or refills the one already attached.
 * Write and Delete use that record's parent file, cast to FIsam, and its New/Old state to add,
 * update or remove the stored record. The three relation lists are parallel: index i in each of
 * them describes the same relation, and every mutator checks that their counts stay equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaDor;

namespace WDDatas
{
    public class WDRelation : WDRec
    {
        /// <summary>
        /// Word ID written to the first four bytes of the payload; setWordID accepts only positive
        /// values, and 0 is what the constructors and Delete leave here.
        /// </summary>
        private int WordID;
        /// <summary>
        /// Meaning number stored at payload offset 4; like WordID it is 0 after construction or
        /// Delete and positive once set through setMeanNo.
        /// </summary>
        private int MeanNo;

        /// <summary>
        /// Relation types, one per relation; this list's Count is the relation count used by
        /// DataLength and getData.
        /// </summary>
        private List<int> RelationType;
        /// <summary>
        /// Relation IDs, parallel to RelationType; entry i belongs to the same relation as
        /// RelationType[i].
        /// </summary>
        private List<int> RelationID;
        /// <summary>
        /// Relation numbers, parallel to RelationType and RelationID; any insert or removal must
        /// touch all three lists at the same index.
        /// </summary>
        private List<int> RelationNo;

        /// <summary>
        /// Builds the object from a stored record; a null record yields an empty object with zeroed
        /// fields and empty lists rather than an error.
        /// </summary>
        public WDRelation(DataRecord inRec)
        {
            try
            {
                WordID = 0;
                MeanNo = 0;
                RelationType = new List<int>();
                RelationID = new List<int>();
                RelationNo = new List<int>();

                if (inRec == null)
                {
                    return;
                }

                // A payload under 12 bytes cannot hold even the WordID, MeanNo and count header,
                // so it is rejected before any parsing.
                if (inRec.getDataLength() < 12)
                {
                    WDDatasException err = new WDDatasException("データレコードが意味データではありません。");
                    err.ErrorCode = 10601;
                    err.ErrorCode2 = 1;
                    throw err;
                }

                try
                {
                    // setRecord parses the bytes and only then attaches the record, so a parse
                    // failure here leaves no record attached.
                    setRecord(inRec);
                }
                catch (Exception x)
                {
                    WDDatasException err = new WDDatasException("データ設定でエラーが発生しました。", x);
                    err.ErrorCode = 10601;
                    err.ErrorCode2 = 2;
                    throw err;
                }
            }
            catch
            {
                // On any failure the base object is released before the exception propagates.
                // Because base.Dispose is called directly, the override in this class and
                // ReleaseLists are skipped.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Creates an empty object with no attached record; the first getRecord call will create
        /// and attach one.
        /// </summary>
        public WDRelation()
        {
            try
            {
                WordID = 0;
                MeanNo = 0;
                RelationType = new List<int>();
                RelationID = new List<int>();
                RelationNo = new List<int>();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Called only from Dispose(true). Each list is released only if it is non-null and
        /// implements IDisposable.
        /// </summary>
        private void ReleaseLists()
        {
            if (RelationType != null)
            {
                if (RelationType is IDisposable)
                {
                    ((IDisposable)RelationType).Dispose();
                }
            }

            if (RelationID != null)
            {
                if (RelationID is IDisposable)
                {
                    ((IDisposable)RelationID).Dispose();
                }
            }

            if (RelationNo != null)
            {
                if (RelationNo is IDisposable)
                {
                    ((IDisposable)RelationNo).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the attached record with its payload refreshed from the current fields, so it
        /// always reflects edits made since the last read.
        /// </summary>
        public override DataRecord getRecord()
        {
            DataRecord retValue = null;
            byte[] workData = null;

            retValue = null;
            // When no record is attached yet, a new DataRecord is created. It is attached through
            // base.setRecord rather than this class's setRecord, so the bytes just produced are
            // not parsed back into the fields.
            if (base.getRecord() == null)
            {
                try
                {
                    workData = getData();
                    retValue = new DataRecord();
                    retValue.setData(workData, DataLength());
                    base.setRecord(retValue);
                }
                catch (Exception x)
                {
                    WDDatasException err = new WDDatasException("データレコード取得でエラーが発生しました。", x);
                    err.ErrorCode = 10602;
                    err.ErrorCode2 = 1;
                    throw err;
                }
            }
            else
            {
                try
                {
                    // When a record is already attached, that same instance is refilled in place,
                    // so anyone holding it sees the new payload.
                    workData = getData();
                    retValue = base.getRecord();
                    retValue.setData(workData, DataLength());
                }
                catch (Exception x)
                {
                    WDDatasException err = new WDDatasException("データレコード取得でエラーが発生しました。", x);
                    err.ErrorCode = 10602;
                    err.ErrorCode2 = 2;
                    throw err;
                }
            }

            workData = null;
            return retValue;
        }

        /// <summary>
        /// Attaches a record after loading its payload into the fields. Passing null detaches the
        /// current record and leaves the fields as they are.
        /// </summary>
        public override void setRecord(DataRecord inRec)
        {
            byte[] workData = null;

            if (inRec != null)
            {
                try
                {
                    // Parsing happens before base.setRecord, so bad data throws 10603/1 and the
                    // previously attached record stays attached.
                    workData = inRec.getData(null);
                    setData(workData);
                    workData = null;
                    base.setRecord(inRec);
                }
                catch (Exception x)
                {
                    WDDatasException err = new WDDatasException("データレコード設定でエラーが発生しました。", x);
                    err.ErrorCode = 10603;
                    err.ErrorCode2 = 1;
                    throw err;
                }
            }
            else
            {
                try
                {
                    base.setRecord(null);
                    return;
                }
                catch (Exception x)
                {
                    WDDatasException err = new WDDatasException("データレコード設定でエラーが発生しました。", x);
                    err.ErrorCode = 10603;
                    err.ErrorCode2 = 2;
                    throw err;
                }
            }
        }

        /// <summary>
        /// Nothing is written unless a record is attached and it has a parent file. New records are
        /// added and Old records are updated; any other state throws. Every failure in the
        /// write step, including that state error, reaches the caller wrapped as 10604/3.
        /// </summary>
        public override void Write()
        {
            FIsam targetIsam = null;

            if (base.getRecord() == null)
            {
                return;
            }

            try
            {
                // A null parent file means the record is not tied to any file, and Write returns
                // without doing anything. A parent that is not an FIsam fails the cast and is
                // reported as 10604/1.
                targetIsam = (FIsam)base.getRecord().getParentFile();
                if (targetIsam == null)
                    return;
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("ISAMファイルが不正です。", x);
                err.ErrorCode = 10604;
                err.ErrorCode2 = 1;
                throw err;
            }

            try
            {

                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                    // getRecord is called rather than base.getRecord so the current fields are
                    // serialized into the record just before it is handed to the file.
                    targetIsam.AddRecord(getRecord());
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    targetIsam.UpdateRecord(getRecord());
                }
                else
                {
                    WDDatasException err = new WDDatasException("レコード削除はできません。");
                    err.ErrorCode = 10604;
                    err.ErrorCode2 = 2;
                    throw err;
                }
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("データレコードの書込に失敗しました。", x);
                err.ErrorCode = 10604;
                err.ErrorCode2 = 3;
                throw err;
            }
        }

        /// <summary>
        /// The fields are reset to zero and the link lists cleared unless the file step throws. The
        /// record is removed from the file only when it is in the Old state; a New record has never
        /// been stored, so only the fields are reset.
        /// </summary>
        public override void Delete()
        {
            // The existing summary covers the state rules. The early returns below reset the
            // fields the same way when there is no record or no parent file.
            FIsam targetIsam = null;

            if (base.getRecord() == null)
            {
                WordID = 0;
                MeanNo = 0;
                RelationType.Clear();
                RelationID.Clear();
                RelationNo.Clear();
                return;
            }

            try
            {
                targetIsam = (FIsam)base.getRecord().getParentFile();
                if (targetIsam == null)
                {
                    WordID = 0;
                    MeanNo = 0;
                    RelationType.Clear();
                    RelationID.Clear();
                    RelationNo.Clear();
                    return;
                }
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("ISAMファイルが不正です。", x);
                err.ErrorCode = 10605;
                err.ErrorCode2 = 1;
                throw err;
            }

            try
            {
                // A New record has no stored copy, so this branch does nothing and execution falls
                // through to the field reset at the end.
                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    // getRecord refreshes the payload before the record is passed to DeleteRecord,
                    // which matches what Write sends.
                    targetIsam.DeleteRecord(getRecord());
                }
                else
                {
                    WDDatasException err = new WDDatasException("レコード削除はできません。");
                    err.ErrorCode = 10605;
                    err.ErrorCode2 = 2;
                    throw err;
                }
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("データレコードの書込に失敗しました。", x);
                err.ErrorCode = 10605;
                err.ErrorCode2 = 3;
                throw err;
            }

            // Reached only when the file step succeeded or was skipped for a New record; if it
            // threw, the fields keep their values.
            WordID = 0;
            MeanNo = 0;
            RelationType.Clear();
            RelationID.Clear();
            RelationNo.Clear();
        }

        /// <summary>
        /// Payload size: a 12-byte header of three 4-byte integers plus 12 bytes per relation. For
        /// example, 3 relations give 3 * 12 + 12 = 48 bytes, and with no relations the size is 12.
        /// </summary>
        public int DataLength()
        {
            int retValue;

            if (RelationType == null)
                retValue = 0;
            else
                retValue = RelationType.Count * 12;

            retValue = retValue + 12;

            return retValue;
        }

        /// <summary>
        /// Full record size: the DataRecord header length plus the payload size from DataLength.
        /// </summary>
        public override int RecLength()
        {
            return DataRecord.getHeaderLength() + DataLength();
        }

        public int getWordID()
        {
            return WordID;
        }

        public int getMeanNo()
        {
            return MeanNo;
        }

        /// <summary>
        /// Returns -1 only when the list is null. Otherwise the index must lie in 0 to Count - 1 or
        /// 10606/1 is thrown.
        /// </summary>
        public int getRelationType(int inIdx)
        {
            int retValue;

            if (RelationType == null)
            {
                retValue = -1;
            }
            else
            {
                if (inIdx < 0 || inIdx >= RelationType.Count)
                {
                    WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                    err.ErrorCode = 10606;
                    err.ErrorCode2 = 1;
                    throw err;
                }

                retValue = RelationType[inIdx];
            }

            return retValue;
        }
 
        /// <summary>
        /// Same contract as getRelationType, applied to the ID list, with error code 10607.
        /// </summary>
        public int getRelationID(int inIdx)
        {
            int retValue;

            if (RelationID == null)
            {
                retValue = -1;
            }
            else
            {
                if (inIdx < 0 || inIdx >= RelationID.Count)
                {
                    WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                    err.ErrorCode = 10607;
                    err.ErrorCode2 = 1;
                    throw err;
                }

                retValue = RelationID[inIdx];
            }

            return retValue;
        }

        /// <summary>
        /// Same contract as getRelationType, applied to the number list, with error code 10617.
        /// </summary>
        public int getRelationNo(int inIdx)
        {
            int retValue;

            if (RelationNo == null)
            {
                retValue = -1;
            }
            else
            {
                if (inIdx < 0 || inIdx >= RelationNo.Count)
                {
                    WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                    err.ErrorCode = 10617;
                    err.ErrorCode2 = 1;
                    throw err;
                }

                retValue = RelationNo[inIdx];
            }

            return retValue;
        }

        /// <summary>
        /// Only values greater than zero are accepted, so callers cannot use this setter to put 0
        /// back; Delete is what zeroes the field.
        /// </summary>
        public void setWordID(int inData)
        {
            if (inData <= 0)
            {
                WDDatasException err = new WDDatasException("単語IDが不正です。");
                err.ErrorCode = 10608;
                err.ErrorCode2 = 1;
                throw err;
            }
            WordID = inData;
        }

        public void setMeanNo(int inData)
        {
            if (inData <= 0)
            {
                WDDatasException err = new WDDatasException("意味Noが不正です。");
                err.ErrorCode = 10609;
                err.ErrorCode2 = 1;
                throw err;
            }
            MeanNo = inData;
        }

        /// <summary>
        /// Replaces an existing entry only and never appends; use AddRelation to add a relation.
        /// The value is checked before the index, so a bad value is reported first.
        /// </summary>
        public void setRelationType(int inData, int inIdx)
        {
            if (inData <= 0)
            {
                WDDatasException err = new WDDatasException("関連語タイプが不正です。");
                err.ErrorCode = 10610;
                err.ErrorCode2 = 1;
                throw err;
            }

            if(RelationType == null || inIdx < 0 || inIdx >= RelationType.Count)
            {
                WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                err.ErrorCode = 10610;
                err.ErrorCode2 = 2;
                throw err;
            }

            RelationType[inIdx] = inData;
        }

        /// <summary>
        /// Same rules as setRelationType for the ID list: the value must be positive and the index
        /// must be existing.
        /// </summary>
        public void setRelationID(int inData, int inIdx)
        {
            if (inData <= 0)
            {
                WDDatasException err = new WDDatasException("関連語IDが不正です。");
                err.ErrorCode = 10611;
                err.ErrorCode2 = 1;
                throw err;
            }

            if (RelationID == null || inIdx < 0 || inIdx >= RelationID.Count)
            {
                WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                err.ErrorCode = 10611;
                err.ErrorCode2 = 2;
                throw err;
            }

            RelationID[inIdx] = inData;
        }

        /// <summary>
        /// Same rules as setRelationType for the number list: the value must be positive and the
        /// index must be existing.
        /// </summary>
        public void setRelationNo(int inData, int inIdx)
        {
            if (inData <= 0)
            {
                WDDatasException err = new WDDatasException("関連語意味Noが不正です。");
                err.ErrorCode = 10618;
                err.ErrorCode2 = 1;
                throw err;
            }

            if (RelationNo == null || inIdx < 0 || inIdx >= RelationNo.Count)
            {
                WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                err.ErrorCode = 10618;
                err.ErrorCode2 = 2;
                throw err;
            }

            RelationNo[inIdx] = inData;
        }

        /// <summary>
        /// Appends one relation to all three lists together. The type may be zero or more, while
        /// the ID and number must be positive. Duplicate relations are not checked and are stored
        /// again.
        /// </summary>
        public void AddRelation(int inType, int inID, int inNo)
        {
            if (inType < 0)
            {
                WDDatasException err = new WDDatasException("関連語タイプが不正です。");
                err.ErrorCode = 10612;
                err.ErrorCode2 = 1;
                throw err;
            }

            if (inID <= 0)
            {
                WDDatasException err = new WDDatasException("関連語IDが不正です。");
                err.ErrorCode = 10612;
                err.ErrorCode2 = 2;
                throw err;
            }

            if (inNo <= 0)
            {
                WDDatasException err = new WDDatasException("関連語意味Noが不正です。");
                err.ErrorCode = 10612;
                err.ErrorCode2 = 3;
                throw err;
            }

            // Only RelationType is tested, and all three lists are recreated together, so they
            // start out parallel again.
            if (RelationType == null)
            {
                RelationType = new List<int>();
                RelationID = new List<int>();
                RelationNo = new List<int>();
            }

            RelationType.Add(inType);
            RelationID.Add(inID);
            RelationNo.Add(inNo);

            // Each append adds one element to every list, so the counts only differ if the lists
            // were already out of step before this call.
            if (RelationType.Count != RelationID.Count || RelationType.Count != RelationNo.Count)
            {
                WDDatasException err = new WDDatasException("関連語情報に不整合が発生しました。");
                err.ErrorCode = 10612;
                err.ErrorCode2 = 4;
                throw err;
            }
        }

        /// <summary>
        /// Removes the relation at inIdx from all three lists. Later relations shift down by one,
        /// so an index held by a caller moves to the next relation.
        /// </summary>
        public void RemoveRelation(int inIdx)
        {
            if (RelationType == null || inIdx < 0 || inIdx >= RelationType.Count)
            {
                WDDatasException err = new WDDatasException("インデックス指定が範囲外です。");
                err.ErrorCode = 10613;
                err.ErrorCode2 = 1;
                throw err;
            }

            RelationType.RemoveAt(inIdx);
            RelationID.RemoveAt(inIdx);
            RelationNo.RemoveAt(inIdx);

            if (RelationType.Count != RelationID.Count || RelationType.Count != RelationNo.Count)
            {
                WDDatasException err = new WDDatasException("関連語情報に不整合が発生しました。");
                err.ErrorCode = 10613;
                err.ErrorCode2 = 2;
                throw err;
            }
        }

        /// <summary>
        /// Returns the relation count. It compares only the type and ID lists, and if they differ
        /// it throws 10616/1 instead of returning a count.
        /// </summary>
        public int CountRelation()
        {
            int retValue;

            if (RelationType == null)
            {
                retValue = 0;
            }
            else
            {
                if (RelationType.Count != RelationID.Count)
                {
                    WDDatasException err = new WDDatasException("関連語情報のアイテム数が。");
                    err.ErrorCode = 10616;
                    err.ErrorCode2 = 1;
                    throw err;
                }

                retValue = RelationType.Count;
            }

            return retValue;
        }

        /// <summary>
        /// Serializes the fields into a buffer at fixed 4-byte offsets: WordID at 0, MeanNo at 4
        /// and the count at 8. Relation i then takes offsets 12 + 12i (type), 16 + 12i (ID) and 20
        /// + 12i (number). With 2 relations the buffer is 36 bytes and the second relation's ID
        /// sits at offset 28.
        /// </summary>
        private byte[] getData(byte[] inRec = null)
        {
            byte[] retValue = null;
            int writeIdx;

            // A caller-supplied buffer must be at least DataLength bytes. A longer one is
            // accepted, its bytes past DataLength are left untouched, and that same array is
            // returned.
            if (inRec != null && inRec.Length < DataLength())
            {
                WDDatasException err = new WDDatasException("コピー先データ長が短すぎます。");
                err.ErrorCode = 10614;
                err.ErrorCode2 = 1;
                throw err;
            }

            try
            {
                if (inRec == null)
                    retValue = new byte[DataLength()];
                else
                    retValue = inRec;

                writeIdx = 0;

                SyriVan.Int32ToArray(WordID, retValue, writeIdx);
                writeIdx = writeIdx + 4;

                SyriVan.Int32ToArray(MeanNo, retValue, writeIdx);
                writeIdx = writeIdx + 4;

                // The stored count comes from CountRelation, which also checks that the type and
                // ID lists match, so a mismatch is wrapped as 10614/2.
                SyriVan.Int32ToArray(CountRelation(), retValue, writeIdx);
                writeIdx = writeIdx + 4;

                for (int i = 0; i < CountRelation(); i++)
                {
                    SyriVan.Int32ToArray(RelationType[i], retValue, writeIdx);
                    writeIdx = writeIdx + 4;

                    SyriVan.Int32ToArray(RelationID[i], retValue, writeIdx);
                    writeIdx = writeIdx + 4;

                    SyriVan.Int32ToArray(RelationNo[i], retValue, writeIdx);
                    writeIdx = writeIdx + 4;
                }
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("データのコピーに失敗しました。", x);
                err.ErrorCode = 10614;
                err.ErrorCode2 = 2;
                throw err;
            }

            return retValue;
        }

        /// <summary>
        /// Loads the fields from a payload in the layout written by getData. The payload must be
        /// non-null and 12 + 12n bytes long.
        /// </summary>
        private void setData(byte[] inRec)
        {
            int readIdx;
            int readCount;

            if (inRec == null)
            {
                WDDatasException err = new WDDatasException("コピー元データが未設定です。");
                err.ErrorCode = 10615;
                err.ErrorCode2 = 1;
                throw err;
            }

            // First length check, before reading the count: the payload must be at least the
            // header and then whole 12-byte entries. For example, 36 passes and 30 fails.
            if ((inRec.Length < 12) || ((inRec.Length - 12) % 12) != 0)
            {
                WDDatasException err = new WDDatasException("コピー元データ長が正しくありません。");
                err.ErrorCode = 10615;
                err.ErrorCode2 = 2;
                throw err;
            }

            try
            {
                readIdx = 0;
                WordID = SyriVan.ArrayToInt32(inRec, readIdx);
                readIdx = readIdx + 4;

                MeanNo = SyriVan.ArrayToInt32(inRec, readIdx);
                readIdx = readIdx + 4;

                readCount = SyriVan.ArrayToInt32(inRec, readIdx);
                readIdx = readIdx + 4;

                // Existing lists are cleared rather than replaced, so they keep their identity. A
                // null list is created here.
                if (RelationType == null)
                    RelationType = new List<int>();
                else
                    RelationType.Clear();

                if (RelationID == null)
                    RelationID = new List<int>();
                else
                    RelationID.Clear();

                if (RelationNo == null)
                    RelationNo = new List<int>();
                else
                    RelationNo.Clear();

                // Second length check: the stored count must match the payload size exactly, so a
                // 36-byte payload must carry a count of 2. Because this exception is thrown inside
                // the try, it reaches the caller wrapped as 10615/3, not 10615/2.
                if (inRec.Length != (readCount * 12 + 12))
                {
                    WDDatasException err = new WDDatasException("コピー元データ長が正しくありません。");
                    err.ErrorCode = 10615;
                    err.ErrorCode2 = 2;
                    throw err;
                }

                // Entries are appended in payload order, so relation i from the bytes becomes
                // index i in all three lists.
                for (int i = 0; i < readCount; i++)
                {
                    RelationType.Add(SyriVan.ArrayToInt32(inRec, readIdx));
                    readIdx = readIdx + 4;

                    RelationID.Add(SyriVan.ArrayToInt32(inRec, readIdx));
                    readIdx = readIdx + 4;

                    RelationNo.Add(SyriVan.ArrayToInt32(inRec, readIdx));
                    readIdx = readIdx + 4;
                }
            }
            catch (Exception x)
            {
                WDDatasException err = new WDDatasException("データのコピーに失敗しました。", x);
                err.ErrorCode = 10615;
                err.ErrorCode2 = 3;
                throw err;
            }
        }

        /// <summary>
        /// For an explicit dispose, the lists are released first. The finally block makes sure
        /// base.Dispose still runs even if that release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                   ReleaseLists();
                }
                finally
                {
                    base.Dispose(disposing);
                }
           }
            else
            {
                // During finalization (disposing false), the lists are left alone and only the
                // base class cleanup runs.
                base.Dispose(disposing);
            }
        }
    }
}
