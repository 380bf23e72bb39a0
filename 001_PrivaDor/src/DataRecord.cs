/*
 * Holds one record of a record file in memory as a 46-byte header (data length, delete flag,
 * same-key flag and five link positions) followed by the data bytes. The buffer constructor hands
 * the bytes to Set, which checks and parses the header and copies the data unless only the header
 * was read; WriteRecData builds the same layout back into a byte array. The link setters and
 * setRecPos need a parent file first, attached either by Set or by setParentFile. setRecStat and
 * DeleteRec move the record between the new, old and deleted states, and setData checks data
 * length against the parent file's key end only once the record is no longer new.
 */
using System;

namespace PrivaDor
{
    /// <summary>
    /// Dispose drops the data array and disposes the sub-index record held in IdxRec.
    /// </summary>
    public class DataRecord : IDisposable
    {
        /// <summary>
        /// Derived from the header layout used by Set and WriteRecData: 4 bytes of data length, 1
        /// delete flag, 1 same-key flag and five 8-byte positions, 4 + 1 + 1 + 40 = 46.
        /// </summary>
        private const int HeaderLen = 46;        // ヘッダ部の長さ
        /// <summary>
        /// Positions below this are refused by setRecPos and, when nonzero, by the five link
        /// setters.
        /// </summary>
        private const int FileHeaderLen = 711;   // ファイルヘッダ部の長さ
        /// <summary>
        /// setEachKeyFlg and Set accept same-key flag values 0 through 3 and refuse anything
        /// larger.
        /// </summary>
        private const byte KeyDupEntMax = 3;     // 同一キーフラグの最大値

        /// <summary>
        /// Kept as object and cast to FIsam where needed; null until Set or setParentFile attaches
        /// a file, and the link setters refuse to work while it is null.
        /// </summary>
        private object ParentFile;   // FIsam型へのポインタ
        /// <summary>
        /// Copied from the parent file at the moment it is attached; not refreshed later.
        /// </summary>
        private int BuildID;         // ビルドID
        private DataRecStat_EN RecStat;     // レコード状態
        /// <summary>
        /// While true, getDataLength and getRecLength count no data and the key readers throw, even
        /// though DataLen still holds the length read from the header.
        /// </summary>
        private bool IsHeaderOnly;    // レコードデータの先頭46バイト(ヘッダ部)しか読んでない場合
        private long RecPos;        // レコードファイル中の位置
        /// <summary>
        /// 1 selects the primary key and needs IdxRec to be null; any larger value needs IdxRec, as
        /// Set enforces and getEachKeyFlg relies on.
        /// </summary>
        private int IdxNum;         // サブインデックスの要素番号
        private SubIndexRecord IdxRec;        // サブインデックスのポインタ
        /// <summary>
        /// Only the first DataLen bytes of Data are meaningful; after setData shrinks the data the
        /// array can be longer.
        /// </summary>
        private int DataLen;        // 実データ長
        /// <summary>
        /// Set accepts only 0 or 0xff here; DeleteRec and setRecStat(REC_DEL) write 0xff.
        /// </summary>
        private byte DelFLG;          // 削除フラグ
        private byte EachKeyFLG;      // 同一キーフラグ
        /// <summary>
        /// Each link setter accepts zero as well as any position from FileHeaderLen upward; the
        /// five positions are stored as 8 bytes each at header offsets 6, 14, 22, 30 and 38.
        /// </summary>
        private long PrevRecPos;    // 前レコード位置
        private long NextRecPos;    // 次レコード位置
        private long ParentRecPos;  // 親レコード位置
        private long LtChildRecPos; // Ltレコード位置
        private long GtChildRecPos; // Gtレコード位置
        private byte[] Data;          // データ

        /// <summary>
        /// Copies only the data and the header-only state; parent, position, links, flags and
        /// sub-index are reset, so the copy is a new record that must be attached and positioned
        /// again.
        /// </summary>
        public DataRecord(DataRecord inRec)
        {
            ParentFile = null;
            BuildID = 0;
            RecStat = DataRecStat_EN.REC_NEW;
            //
            IsHeaderOnly = inRec.IsHeaderOnly;
            // DataLen is left at its default of 0 here, so a copy of a header-only record, or of
            // a new one without data, reports no data.
            if ((IsHeaderOnly == true) || (inRec.Data == null)) Data = null;
            else
            {
                // Copies DataLen bytes rather than the whole source array, which setData may have
                // left longer than the data.
                int bufsize = inRec.DataLen;
                DataLen = bufsize;
                byte[] buf = new byte[bufsize];
                Data = buf;
                Buffer.BlockCopy(inRec.Data, 0, buf, 0, bufsize);
            }
            RecPos = 0;
            IdxNum = 1;
            IdxRec = null;
            DelFLG = 0;
            EachKeyFLG = 0;
            PrevRecPos = 0;
            NextRecPos = 0;
            ParentRecPos = 0;
            LtChildRecPos = 0;
            GtChildRecPos = 0;
        }


        //
        // コンストラクタ
        //      引数なし、コピー元レコード指定、バッファ指定のバリエーションがある。
        //      バッファ指定バージョンは、ISAMファイルから、レコードを読んで作成するのに使用する。
        //      レコードをすべて読んでしまうか、先頭46バイト(ヘッダ部)のみ読んで作成するか選択できる。
        //      先頭46バイトのみ読んだ時、レコードは中途半端な状態であり、他の処理に移る時は、
        //      必ずすべて読んでレコードを構成しておく必要がある。
        // 【 引数 】
        // (1)  バッファ                   ：読み込んだデータ
        // (2)  ISAMファイルクラスポインタ ：親ファイル
        // (3)  レコード位置               ：レコードファイル中の位置
        // (4)  ヘッダ部のみ読み込んだか   ：先頭46バイト(ヘッダ部)のみ読んで作ったのなら、true
        // (5)  サブインデックス要素番号
        // (6)  サブインデックスポインタ
        //   
        public DataRecord(byte[] inBuff, object inParent, long inRecPos, bool inHeaderOnly, int inIdxNum, SubIndexRecord inIdxRec)
        {
            // Set validates the arguments and throws PrivaDorException; nothing is assigned if the
            // sub-index arguments are rejected.
            Set(inBuff, inParent, inRecPos, inHeaderOnly, inIdxNum, inIdxRec);
        }

        /// <summary>
        /// Builds an empty new record for the primary key, with no data and IsHeaderOnly false.
        /// </summary>
        public DataRecord()
        {
            ParentFile = null;
            BuildID = 0;
            RecStat = DataRecStat_EN.REC_NEW;
            IsHeaderOnly = false;
            RecPos = 0;
            IdxNum = 1;
            IdxRec = null;
            DataLen = 0;
            DelFLG = 0;
            EachKeyFLG = 0;
            PrevRecPos = 0;
            NextRecPos = 0;
            ParentRecPos = 0;
            LtChildRecPos = 0;
            GtChildRecPos = 0;
            Data = null;
        }

        //
        // 開放
        //
        private void Release()
        {
            // IdxRec itself is left set after its Dispose call.
            if (Data != null) Data = null;
            if (IdxRec != null) IdxRec.Dispose();
        }

        //
        // レコードファイル中の位置を返す
        //
        public long getRecPos()
        {
            return RecPos;
        }

        //
        // 親ISAMファイルポインタを返す
        //
        public object getParentFile()
        {
            return ParentFile;
        }

        //
        // ビルドID を返す
        //
        public int getBuildID()
        {
            return BuildID;
        }

        //
        // レコードの長さを返す
        //
        public int getRecLength()
        {
            // For example, DataLen 100 gives 146; a header-only record gives 46 whatever DataLen
            // says.
            return (IsHeaderOnly == true ? 0 : DataLen) + HeaderLen;
        }

        //
        // 実データ長を返す
        //
        public int getDataLength()
        {
            // A header-only record reports 0 here even though DataLen was read from its header.
            if (IsHeaderOnly == true) return 0;
            return DataLen;
        }

        //
        // レコードファイル中の位置をセット
        //
        public void setRecPos(long inRecPos)
        {
            // Unlike the link setters, zero is refused here too: any value below 711 throws
            // 2009/2, so 700 fails and 711 passes.
            if (ParentFile == null)
            {
                PrivaDorException ex = new PrivaDorException("Isamファイルが設定されていません。");
                ex.ErrorCode = 2009; ex.ErrorCode2 = 1;
                throw ex;
            }
            if (inRecPos < FileHeaderLen)
            {
                PrivaDorException ex = new PrivaDorException("レコード位置が不正です。");
                ex.ErrorCode = 2009; ex.ErrorCode2 = 2;
                throw ex;
            }
            RecPos = inRecPos;
        }

        //
        // 親ISAMファイルポインタをセット
        //
        public void setParentFile(object inParent)
        {
            if (inParent == null)
            {
                PrivaDorException ex = new PrivaDorException("Isamファイルが設定されていません。");
                ex.ErrorCode = 2010; ex.ErrorCode2 = 1;
                throw ex;
            }
            // The cast throws InvalidCastException for any object that is not an FIsam; that
            // exception is turned into 2010/2.
            FIsam p = null;
            try
            {
                p = (FIsam)inParent;
            }
            catch (System.InvalidCastException)
            {
                PrivaDorException ex = new PrivaDorException("Isamファイルが不正です。");
                ex.ErrorCode = 2010; ex.ErrorCode2 = 2;
                throw ex;
            }
            // Only an open file is accepted, because BuildID is taken from it right after this
            // check.
            if (p.isOpen() == false)
            {
                PrivaDorException ex = new PrivaDorException("Isamファイルがオープンされていません。");
                ex.ErrorCode = 2010; ex.ErrorCode2 = 3;
                throw ex;
            }
            //
            ParentFile = inParent; BuildID = p.getBuildID();
        }

        //
        // ヘッダ部のみ読み込まれているか？
        //
        public bool isHeaderOnly()
        {
            return IsHeaderOnly;
        }

        //
        // ヘッダ部の長さを返す
        //
        static public int getHeaderLength()
        {
            return HeaderLen;
        }

        //
        // サブインデックス要素番号を返す
        //
        public int getIdxNum()
        {
            return IdxNum;
        }

        //
        // サブインデックスポインタを返す
        //
        public SubIndexRecord getSubIdxRec()
        {
            return IdxRec;
        }

        //
        // 削除フラグを返す
        //
        public byte getDelFlg()
        {
            return DelFLG;
        }

        //
        // 同一キーフラグを返す
        //
        public byte getEachKeyFlg()
        {
            // Primary-key records answer from their own flag; secondary-key records answer from
            // the sub-index record, and throw 2002/1 when none is held.
            if (IdxNum == 1)
            {
                // プライマリキーの場合
                return EachKeyFLG;
            }
            else
            {
                // セカンダリキーの場合はサブインデックスを調べて返す
                if (IdxRec != null)
                {
                    // キー検索用サブインデックス
                    return IdxRec.getEachKeyFlg();
                }
                else
                {
                    // サブインデックスがnull
                    PrivaDorException ex = new PrivaDorException("サブインデックスが不正です。");
                    ex.ErrorCode = 2002; ex.ErrorCode2 = 1;
                    throw ex;
                }
            }
        }

        //
        // レコード状態を返す
        //
        public DataRecStat_EN getRecStat() { return RecStat; }


        //
        // レコードを削除
        //
        public int DeleteRec()
        {
            // Has the same effect as setRecStat(REC_DEL): only the in-memory flag and status
            // change, the data and links stay, and the result is always 0.
            DelFLG = 0xff;
            RecStat = DataRecStat_EN.REC_DEL;
            return 0;
        }

        //
        // 同一キーフラグをセット
        //
        public int setEachKeyFlg(byte inEachKeyFlg)
        {
            // A value above 3, such as 4, returns -1 and leaves the current flag unchanged.
            if (inEachKeyFlg <= KeyDupEntMax)
            {
                EachKeyFLG = inEachKeyFlg;
                return 0;
            }
            return -1;
        }

        //
        // レコード状態をセット
        //
        public int setRecStat(DataRecStat_EN inStat)
        {
            // Any state not listed below leaves the record unchanged; the result is 0 in every
            // case.
            switch (inStat)
            {
                // 未定義状態へ
                case DataRecStat_EN.REC_NEW:
                    // REC_NEW clears the record back to an empty header-only state with the
                    // status REC_NEW. The sub-index record is disposed.
                    ParentFile = null; BuildID = 0; RecStat = DataRecStat_EN.REC_NEW;
                    // Unlike the default constructor, this leaves IsHeaderOnly true, so
                    // getRecLength returns 46 until setData stores new data.
                    IsHeaderOnly = true; RecPos = 0; IdxNum = 1;
                    if (IdxRec != null) IdxRec.Dispose();
                    IdxRec = null; DataLen = 0; DelFLG = 0; EachKeyFLG = 0;
                    PrevRecPos = 0; NextRecPos = 0; ParentRecPos = 0;
                    LtChildRecPos = 0; GtChildRecPos = 0;
                    Data = null;
                    break;
                // 旧レコード
                case DataRecStat_EN.REC_OLD:
                    // Only the status changes; data, flags and links stay as they are.
                    RecStat = DataRecStat_EN.REC_OLD;
                    break;
                // 削除
                case DataRecStat_EN.REC_DEL:
                    // Matches DeleteRec.
                    DelFLG = 0xff; RecStat = DataRecStat_EN.REC_DEL;
                    break;
            }
            return 0;
        }

        //
        // 前レコード位置を返す
        //
        public long getPrevRecPos()
        {
            return PrevRecPos;
        }

        //
        // 次レコード位置を返す
        //
        public long getNextRecPos()
        {
            return NextRecPos;
        }

        //
        // 親レコード位置を返す
        //
        public long getParentRecPos()
        {
            return ParentRecPos;
        }

        //
        // Ltレコード位置を返す
        //
        public long getLtChildRecPos()
        {
            return LtChildRecPos;
        }

        //
        // Gtレコード位置を返す
        //
        public long getGtChildRecPos()
        {
            return GtChildRecPos;
        }

        //
        // 前レコード位置をセット
        //
        public int setPrevRecPos(long inRecPos)
        {
            // Failures return -1 instead of throwing. With RecPos 1000: 0 clears the link, 500 is
            // refused as inside the file header, 1000 is refused as the record itself, and 2000 is
            // stored. While RecPos is still 0, passing 0 is refused by the self check.
            if (ParentFile == null)
                return -1;      // 親ファイルを設定していなかったらエラー
            // レコード位置は、ファイルヘッダ部分の後以降で無ければいけない
            if ((inRecPos != 0) && (inRecPos < FileHeaderLen))
                return -1;
            // 自レコードの位置以外でなければいけない
            if (inRecPos == RecPos)
                return -1;
            PrevRecPos = inRecPos;
            return 0;
        }

        //
        // 次レコード位置をセット
        //
        public int setNextRecPos(long inRecPos)
        {
            // Same checks and return values as setPrevRecPos.
            if (ParentFile == null)
                return -1;      // 親ファイルを設定していなかったらエラー
            // レコード位置は、ファイルヘッダ部分の後以降で無ければいけない
            if ((inRecPos != 0) && (inRecPos < FileHeaderLen))
                return -1;
            // 自レコードの位置以外でなければいけない
            if (inRecPos == RecPos)
                return -1;
            NextRecPos = inRecPos;
            return 0;
        }

        //
        // 親レコード位置をセット
        //
        public int setParentRecPos(long inRecPos)
        {
            // Same checks and return values as setPrevRecPos.
            if (ParentFile == null)
                return -1;      // 親ファイルを設定していなかったらエラー
            // レコード位置は、ファイルヘッダ部分の後以降で無ければいけない
            if ((inRecPos != 0) && (inRecPos < FileHeaderLen))
                return -1;
            // 自レコードの位置以外でなければいけない
            if (inRecPos == RecPos)
                return -1;
            ParentRecPos = inRecPos;
            return 0;
        }

        //
        // Ltレコード位置をセット
        //
        public int setLtChildRecPos(long inRecPos)
        {
            // Same checks and return values as setPrevRecPos.
            if (ParentFile == null)
                return -1;      // 親ファイルを設定していなかったらエラー
            // レコード位置は、ファイルヘッダ部分の後以降で無ければいけない
            if ((inRecPos != 0) && (inRecPos < FileHeaderLen))
                return -1;
            // 自レコードの位置以外でなければいけない
            if (inRecPos == RecPos)
                return -1;
            LtChildRecPos = inRecPos;
            return 0;
        }

        //
        // Gtレコード位置をセット
        //
        public int setGtChildRecPos(long inRecPos)
        {
            // Same checks and return values as setPrevRecPos.
            if (ParentFile == null)
                return -1;      // 親ファイルを設定していなかったらエラー
            // レコード位置は、ファイルヘッダ部分の後以降で無ければいけない
            if ((inRecPos != 0) && (inRecPos < FileHeaderLen))
                return -1;
            // 自レコードの位置以外でなければいけない
            if (inRecPos == RecPos)
                return -1;
            GtChildRecPos = inRecPos;
            return 0;
        }

        //
        // データ部を読む
        //
        public byte[] getData(byte[] otBuff)
        {
            // With no data length the caller's buffer comes back as given, possibly null, and
            // nothing is written.
            if (DataLen <= 0)
                return otBuff;
            if (otBuff == null)
            {
                // A new buffer is exactly DataLen long; a caller's larger buffer is accepted, and
                // only its first DataLen bytes are overwritten.
                otBuff = new byte[DataLen];
            }
            else
            {
                if (otBuff.Length < DataLen)
                {
                    PrivaDorException ex = new PrivaDorException("バッファが小さすぎます。");
                    ex.ErrorCode = 2003; ex.ErrorCode2 = 1;
                    throw ex;
                }
            }
            try
            {
                // A header-only record has DataLen from its header but no Data array, so this copy
                // fails there and is reported as 2003/2.
                Buffer.BlockCopy(Data, 0, otBuff, 0, DataLen);
            }
            catch (Exception e)
            {
                PrivaDorException ex = new PrivaDorException("バッファへコピー中にエラーが発生しました。",e);
                ex.ErrorCode = 2003; ex.ErrorCode2 = 2;
                throw ex;
            }
            return otBuff;
        }

        //
        // データ部を書く
        //
        public void setData(byte[] inBuff, int inLength)
        {
            // Checks run in order: null buffer (2004/1), non-positive length (2004/2), buffer
            // shorter than the length (2004/3).
            if (inBuff == null)
            {
                PrivaDorException ex = new PrivaDorException("データが未設定です。");
                ex.ErrorCode = 2004; ex.ErrorCode2 = 1;
                throw ex;
            }
            if (inLength <= 0)
            {
                PrivaDorException ex = new PrivaDorException("データ長が不正です。");
                ex.ErrorCode = 2004; ex.ErrorCode2 = 2;
                throw ex;
            }
            if (inBuff.Length < inLength)
            {
                PrivaDorException ex = new PrivaDorException("データ長が短すぎます。");
                ex.ErrorCode = 2004; ex.ErrorCode2 = 3;
                throw ex;
            }
            // Once the record is old or deleted, the data must reach the parent file's last key
            // byte; with getKeyLastPos 19, at least 20 bytes are needed.
            if (RecStat != DataRecStat_EN.REC_NEW)
            {
                try
                {
                    FIsam p = (FIsam)ParentFile;
                    if (inLength < (p.getKeyLastPos() + 1))
                    {
                        PrivaDorException ex = new PrivaDorException("データ長が短すぎます。");
                        ex.ErrorCode = 2004; ex.ErrorCode2 = 4;
                        throw ex;
                    }
                }
                catch (Exception e)
                {
                    // This also catches the 2004/4 exception thrown just above, so callers see
                    // 2004/5 with that one as inner exception.
                    PrivaDorException ex = new PrivaDorException("データへコピー中にエラーが発生しました。",e);
                    ex.ErrorCode = 2004; ex.ErrorCode2 = 5;
                    throw ex;
                }
            }
            try
            {
                // First data: an array of exactly inLength bytes is allocated.
                if ((DataLen == 0) || (Data == null))
                {
                    byte[] tmp = new byte[inLength];
                    Data = tmp;
                    Buffer.BlockCopy(inBuff, 0, tmp, 0, inLength);
                    DataLen = inLength;
                }
                else
                {
                    byte[] bp = Data;
                    // The array is only grown. For example, a 100-byte array given 60 bytes keeps
                    // bytes 60 to 99 from before, and DataLen becomes 60.
                    if (bp.Length < inLength)
                    {
                        Array.Resize(ref Data, inLength);
                        Buffer.BlockCopy(inBuff, 0, Data, 0, inLength); 
                        DataLen = inLength;
                    }
                    else
                    {
                        Buffer.BlockCopy(inBuff, 0, bp, 0, inLength);
                        DataLen = inLength;
                    }
                }
                // After a successful copy the record counts as fully read, so the length and key
                // readers use the data.
                IsHeaderOnly = false;
            }
            catch (Exception e)
            {
                PrivaDorException ex = new PrivaDorException("データへコピー中にエラーが発生しました。",e);
                ex.ErrorCode = 2004; ex.ErrorCode2 = 6;
                throw ex;
            }
        }

        //
        // キーデータを読む
        //
        public byte[] getKeyData(byte[] otBuff, KeyInfo inKeyInfo, bool KeyOnly)
        {
            // The key bytes at getKeyPos are placed at the start of the buffer and, unless
            // KeyOnly, the sort key follows right after them. For example, key at 4 with length 8
            // and sort key at 20 with length 4 give a 12-byte result: key in 0-7, sort key in
            // 8-11.
            if (inKeyInfo == null)
            {
                PrivaDorException ex = new PrivaDorException("キー情報が未設定です。");
                ex.ErrorCode = 2005; ex.ErrorCode2 = 1;
                throw ex;
            }
            // An empty or header-only record skips all of this and throws 2005/2 at the end.
            if ((DataLen > 0) && (IsHeaderOnly != true))
            {
                int bufsize;
                if (KeyOnly == true)
                { // キーのみ
                    bufsize = inKeyInfo.getKeyLen();
                }
                else
                { // キー＋ソートキー
                    bufsize = inKeyInfo.getKeyLen() + inKeyInfo.getSrtKeyLen();
                }
                // バッファ設定
                if (otBuff == null)
                {
                    otBuff = new byte[bufsize];
                }
                else
                {
                    // バッファサイズチェック
                    if (otBuff.Length < bufsize)
                    {
                        PrivaDorException ex = new PrivaDorException("バッファが小さすぎます。");
                        // The same code 2005/3 is also used when the key copy fails.
                        ex.ErrorCode = 2005; ex.ErrorCode2 = 3;
                        throw ex;
                    }
                }
                //キーデータ転送
                try
                {
                    // The key's position and length are not checked against DataLen first; a key
                    // reaching past the data makes the copy throw, reported as 2005/3.
                    Buffer.BlockCopy(Data, inKeyInfo.getKeyPos(), otBuff, 0, inKeyInfo.getKeyLen());
                }
                catch (Exception e)
                {
                    PrivaDorException ex = new PrivaDorException("キーをコピー中にエラーが発生しました。",e);
                    ex.ErrorCode = 2005; ex.ErrorCode2 = 3;
                    throw ex;
                }
                if (KeyOnly == true)
                {
                    return otBuff;
                }
                // ソートキーデータ転送
                if ((inKeyInfo.getSrtKeyLen()) != 0)
                {
                    try
                    {
                        Buffer.BlockCopy(Data, inKeyInfo.getSrtKeyPos(), otBuff, inKeyInfo.getKeyLen(), inKeyInfo.getSrtKeyLen());
                    }
                    catch (Exception e)
                    {
                        PrivaDorException ex = new PrivaDorException("ソートキーをコピー中にエラーが発生しました。",e);
                        ex.ErrorCode = 2005; ex.ErrorCode2 = 4;
                        throw ex;
                    }
                    return otBuff;
                }
                // A sort key length of 0 returns the buffer with the key only.
                return otBuff;  // エラーにしない。
            } // end if
            PrivaDorException exx = new PrivaDorException("レコードのデータが空です。");
            exx.ErrorCode = 2005; exx.ErrorCode2 = 2;
            throw exx;
        }

        //
        // ソートキーデータを読む    
        //
        public byte[] getSrtKeyData(byte[] otBuff, KeyInfo inKeyInfo)
        {
            // Unlike getKeyData, a sort key length of 0 is an error here (2006/2).
            if (inKeyInfo == null)
            {
                PrivaDorException ex = new PrivaDorException("キー情報が未設定です。");
                ex.ErrorCode = 2006; ex.ErrorCode2 = 1;
                throw ex;
            }
            if (inKeyInfo.getSrtKeyLen() == 0)
            {
                PrivaDorException ex = new PrivaDorException("ソートキー長が0です。");
                ex.ErrorCode = 2006; ex.ErrorCode2 = 2;
                throw ex;
            }
            if ((DataLen > 0) && (IsHeaderOnly != true))
            {
                int bufsize = inKeyInfo.getSrtKeyLen();
                // バッファ設定
                if (otBuff == null)
                {
                    otBuff = new byte[bufsize];
                }
                else
                {
                    // バッファサイズチェック
                    if (otBuff.Length < bufsize)
                    {
                        PrivaDorException ex = new PrivaDorException("バッファが小さすぎます。");
                        ex.ErrorCode = 2006; ex.ErrorCode2 = 4;
                        throw ex;
                    }
                }
                try
                {
                    // The sort key is copied to the start of the buffer, not after the key.
                    Buffer.BlockCopy(Data, inKeyInfo.getSrtKeyPos(), otBuff, 0, inKeyInfo.getSrtKeyLen());
                }
                catch (Exception e)
                {
                    PrivaDorException ex = new PrivaDorException("ソートキーをコピー中にエラーが発生しました。",e);
                    ex.ErrorCode = 2006; ex.ErrorCode2 = 5;
                    throw ex;
                }
                return otBuff;
            }
            PrivaDorException exx = new PrivaDorException("レコードのデータが空です。");
            exx.ErrorCode = 2006; exx.ErrorCode2 = 3;
            throw exx;
        }

        //
        // 書き出しバイナリを作って返す
        // inHeaderOnly=true(ヘッダ部のみ必要な時)
        //
        public byte[] WriteRecData(byte[] otWriter, bool inHeaderOnly)
        {
              // A new buffer is 46 bytes for a header-only request, or 46 plus DataLen otherwise
              // (still 46 when the record holds only its header).
              if (otWriter == null)
                {
                    if (inHeaderOnly == true)
                        otWriter = new byte[HeaderLen];
                    else
                        otWriter = new byte[(IsHeaderOnly == true ? 0 : DataLen) + HeaderLen];
                }
                bool tooShort;
                // A caller's buffer must reach the same size; a longer one is allowed, and its
                // bytes past the record are left untouched.
                if (inHeaderOnly == true)
                {
                    tooShort = (otWriter.Length < HeaderLen);
                }
                else
                {
                    tooShort = (otWriter.Length < (IsHeaderOnly == true ? 0 : DataLen) + HeaderLen);
                }
                if (tooShort)
                {
                    PrivaDorException ex = new PrivaDorException("出力バッファが短すぎます。");
                    ex.ErrorCode = 2007; ex.ErrorCode2 = 1;
                    throw ex;
                }
                //
                // ヘッダ部書出                
                //
                int index = 0;
                try
                {
                    // The offsets written here are the ones Set reads; index steps 4, 5, 6, 14,
                    // ... and ends at 46, where the data part starts.
                    SyriVan.Int32ToArray(DataLen, otWriter, 0);
                    index += sizeof(Int32);
                    otWriter[4] = DelFLG;
                    index += sizeof(byte);
                    otWriter[5] = EachKeyFLG;
                    index += sizeof(byte);
                    SyriVan.Int64ToArray(PrevRecPos, otWriter, 6);
                    index += sizeof(Int64);
                    SyriVan.Int64ToArray(NextRecPos, otWriter, 14);
                    index += sizeof(Int64);
                    SyriVan.Int64ToArray(ParentRecPos, otWriter, 22);
                    index += sizeof(Int64);
                    SyriVan.Int64ToArray(LtChildRecPos, otWriter, 30);
                    index += sizeof(Int64);
                    SyriVan.Int64ToArray(GtChildRecPos, otWriter, 38);
                    index += sizeof(Int64);
                }
                catch (Exception ex2)
                {
                    PrivaDorException ex = new PrivaDorException("レコードヘッダ部書出に失敗しました。", ex2);
                    ex.ErrorCode = 2007; ex.ErrorCode2 = 2;
                    throw ex;
                }
                //
                // データ部書出
                //
                if ((IsHeaderOnly != true) && (inHeaderOnly != true))
                {
                    try
                    {
                        Buffer.BlockCopy(Data, 0, otWriter, index, DataLen);
                    }
                    catch (Exception ex2)
                    {
                        PrivaDorException ex = new PrivaDorException("レコードデータ部書出に失敗しました。", ex2);
                        ex.ErrorCode = 2007; ex.ErrorCode2 = 3;
                        throw ex;
                    }
                }
                return otWriter;
        }



        //
        // レコードの読込み（コンストラクタで呼んだ）
        //
        private void Set(byte[] inBuff, object inParent, long inRecPos, bool inHeaderOnly, int inIdxNum, SubIndexRecord inIdxRec)
        {
            // Checks run in order: buffer, parent, cast to FIsam, sub-index pairing, position;
            // each failure has its own 2008 sub-code.
            if (inBuff == null)
            {
                PrivaDorException ex = new PrivaDorException("データリーダーが未設定です。");
                ex.ErrorCode = 2008; ex.ErrorCode2 = 1;
                throw ex;
            }
            if (inParent == null)
            {
                PrivaDorException ex = new PrivaDorException("ISAMファイルが未設定です。");
                ex.ErrorCode = 2008; ex.ErrorCode2 = 2;
                throw ex;
            }
            FIsam p = null;
            try
            {
                p = (FIsam)inParent;
            }
            catch (InvalidCastException ex)
            {
                PrivaDorException exx = new PrivaDorException("ISAMファイルが正しくありません。", ex);
                exx.ErrorCode = 2008; exx.ErrorCode2 = 3;
                throw exx;
            }
            // Accepts either index 1 with no sub-index record or an index above 1 with one. For
            // example, (1, null) and (2, rec) pass, while (1, rec), (2, null) and (0, anything)
            // throw 2008/4.
            if ((inIdxNum >= 1) && ((inIdxNum != 1) || (inIdxRec == null))
                && ((inIdxNum == 1) || (inIdxRec != null)))
            {
                // レコード位置の確認
                if (inRecPos < FIsam.Length())
                {
                    PrivaDorException ex = new PrivaDorException("レコード位置が不正です。");
                    ex.ErrorCode = 2008; ex.ErrorCode2 = 5;
                    throw ex;
                }
                //
                ParentFile = inParent; BuildID = p.getBuildID(); RecStat = DataRecStat_EN.REC_OLD;
                // The record counts as REC_OLD from here, so a later setData checks the key end
                // against the parent file.
                IdxNum = inIdxNum; IdxRec = inIdxRec; RecPos = inRecPos;
                try
                {
                    // Reads the fixed header offsets written by WriteRecData: length at 0, flags
                    // at 4 and 5, positions from 6 in steps of 8.
                    DataLen = SyriVan.ArrayToInt32(inBuff, 0);
                    int index = sizeof(Int32);
                    //
                    DelFLG = inBuff[index];
                    index += sizeof(byte);
                    // Only 0 and 0xff are accepted as delete flags; any other byte throws 2008/6.
                    switch (DelFLG)
                    {
                        case 0:
                        case 0xff:
                            break;
                        default:
                            PrivaDorException ex = new PrivaDorException("削除フラグが不正です。");
                            ex.ErrorCode = 2008; ex.ErrorCode2 = 6;
                            throw ex;
                    }
                    //
                    EachKeyFLG = inBuff[index];
                    index += sizeof(byte);
                    // For example, a stored flag of 4 throws 2008/7.
                    if (EachKeyFLG > KeyDupEntMax)
                    {
                        PrivaDorException ex = new PrivaDorException("同一キーフラグが不正です。");
                        ex.ErrorCode = 2008; ex.ErrorCode2 = 7;
                        throw ex;
                    }

                    // These fixed offsets match index, which reaches 46 after the last read.
                    PrevRecPos = SyriVan.ArrayToInt64(inBuff, 6);
                    index += sizeof(Int64);
                    NextRecPos = SyriVan.ArrayToInt64(inBuff, 14);
                    index += sizeof(Int64);
                    ParentRecPos = SyriVan.ArrayToInt64(inBuff, 22);
                    index += sizeof(Int64);
                    LtChildRecPos = SyriVan.ArrayToInt64(inBuff, 30);
                    index += sizeof(Int64);
                    GtChildRecPos = SyriVan.ArrayToInt64(inBuff, 38);
                    index += sizeof(Int64);

                    //
                    // データ部
                    //
                    if (inHeaderOnly == true)
                    {
                        // DataLen keeps the header value here while Data stays null; a later
                        // setData fills the data part.
                        IsHeaderOnly = true; Data = null;
                    }
                    else
                    {
                        int bufsize = DataLen;
                        // The buffer must hold the header and DataLen more bytes; with DataLen
                        // 100, 146 bytes pass and 140 throw 2008/9.
                        if ((inBuff.Length - HeaderLen) < bufsize)
                        {
                            IsHeaderOnly = true; Data = null;
                            PrivaDorException ex = new PrivaDorException("レコードデータ部のデータが欠落しています。");
                            ex.ErrorCode = 2008; ex.ErrorCode2 = 9;
                            throw ex;
                        }
                        IsHeaderOnly = false;
                        //
                        byte[] buf = new byte[bufsize];
                        Data = buf;
                        Buffer.BlockCopy(inBuff, HeaderLen, buf, 0, bufsize);
                    }
                }
                catch (Exception e)
                {
                    // Every exception inside the try, including the 2008/6, 2008/7 and 2008/9 ones
                    // thrown above, reaches callers as 2008/10 with the original as inner
                    // exception.
                    PrivaDorException ex = new PrivaDorException("レコードデータ部の読込に失敗しました。",e);
                    ex.ErrorCode = 2008; ex.ErrorCode2 = 10;
                    throw ex;
                }
            }
            else
            {
                PrivaDorException ex = new PrivaDorException("サブインデックス指定が不正です。");
                ex.ErrorCode = 2008; ex.ErrorCode2 = 4;
                throw ex;
            }
        }

        /// <summary>
        /// Disposes the sub-index record only when called with true; the class declares no
        /// finalizer of its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                if (Data != null) Data = null;
                if (IdxRec != null) IdxRec.Dispose();
            }
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    
    }
}
