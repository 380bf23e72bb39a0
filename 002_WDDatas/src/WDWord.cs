using System;
using System.Collections.Generic;
using PrivaDor;

/*
 * WDDatas.WDWordクラス
 * 概
*    Word Dictionaryの単語データを操作する。
*    WDDatas.WDRecクラスから派生する。
*    データ長は400バイトで可変データは無い。
*    単語データの属性は下記の通り。
*
*       Byte    Len Type    Name         Description
*       0	    100 Char	Word         単語(ヌルターミネータ付き)
*       100	    100 Char	Read1        読み1(ヌルターミネータ付き)
*       200	    100 Char	Read2        読み2(ヌルターミネータ付き)
*       300	    4   Int32	WordID       単語ID(単語レコードの連番)
*       304	    1   Byte	ReadPattern  読み方パターン
*       305	    1   Byte	BaseFlg      基本データフラグ
*       306	    1   Byte	Practical    実用フラグ
*       307	    1   Byte	Plurality    単複フラグ
*       308	    1   Byte	Gramatical   文法的分類
*       309	    1   Byte	Sex          性別
*       310	    4   Int32	Type         活用タイプ(読み方パターンテーブルのインデックス)(0ならば"*"、-1ならば読み方パターンが無い場合)
*       314	    86	Byte    Control      予備(0)
*/
namespace WDDatas
{
    /*
	 *  WDDatas.WDWordクラス
	 *    単語データ(Word)の属性と操作を提供する。
	 */
    public class WDWord : WDRec
    {
        /*
		 * class WDWord
		 *    Word Dictionaryの単語データを操作する。WDRecクラスから派生する。
		 *    データ長は400バイトで可変データは無い。
		 */
        private string Word;      // 単語(ヌルターミネータ付き, 全角50文字以内)
        private string Read1;     // 読み1(ヌルターミネータ付き, 全角50文字以内)
        private string Read2;     // 読み2(ヌルターミネータ付き, 全角50文字以内)
        private int WordID;     // 単語ID(単語レコードの連番, 1以上)
        private byte ReadPattern;      // 読み方パターン
        private bool BaseFlg;        // 基本データフラグ(0:False、1:True)
        private byte Practical;	// 実用フラグ(0:実用、2:古語、4:実在しない、8:混同)、Read1に対して下記の特殊読み方を設定する
                                    // 9:否定、10:三複以上複数形、11:モア、12:モット(副詞、形容詞)、13:モット(動詞)、14:モット(不規則)、15:モソット(不規則)
        private byte Plurality;	// 単複フラグ(0:単複未定義、1:単数、2:複数)
        private byte Gramatical;	// 文法的分類
        private byte Sex;		// 性別
        private int Type;		// 活用タイプ(読み方パターンテーブルのインデックス)

        // 値を設定するコンストラクタで、新規に
        public WDWord(DataRecord inRec)
        {
            /* WDWord(DataRecord param1)
			 *   新規にインスタンスを作成するコンストラクタで、
			 *   単語データを新規に作成する時は、DataRecordは不要となる。
			 *   DataRecordが指定された場合は、単語データの物理データが格納される。
			 *   
			 * 引数    inRec               DataRecord    単語物理データ
			 */
            WDDatasException setErr;
            WDDatasException lenErr = null;

            try
            {
                // お決りの初期化を行う
                if (inRec == null)
                {                   // 初期化専用
                    ReadPattern = 0;
                    BaseFlg = false;
                    Practical = 0;
                    Gramatical = 0;
                    Plurality = 0;
                    Sex = 0;
                    Type = 0;
                    return;
                }
                else
                {                                // 物理データがある
                    // A record of any length other than 400 bytes is rejected before any field is
                    // read, so a record of some other kind is never parsed as a word.
                    if (inRec.getDataLength() != Length())
                    {         // レコード長のチェック
                        lenErr = new WDDatasException("データレコードが単語データではありません。");
                        lenErr.ErrorCode = 10101;
                        lenErr.ErrorCode2 = 1;
                        throw lenErr;
                    }

                    try
                    {
                        // A failure from setRecord is wrapped with code 10101/2, keeping the
                        // original exception as the inner exception.
                        setRecord(inRec);
                    }
                    catch (Exception ex)
                    {
                        setErr = new WDDatasException("データ設定でエラーが発生しました。", ex);
                        setErr.ErrorCode = 10101;
                        setErr.ErrorCode2 = 2;
                        throw setErr;
                    }
                }
            }
            catch
            {
                // Every failure in the constructor releases the base resources before the
                // exception is rethrown, so a half-built object holds nothing.
                base.Dispose(true);
                throw;
            }
        }
        // 値を設定しないコンストラクタ
        public WDWord()
        {
            // This constructor does the same zeroing as the null-record path of the other
            // constructor.
            try
            {
                ReadPattern = 0;
                BaseFlg = false;
                Practical = 0;
                Gramatical = 0;
                Plurality = 0;
                Sex = 0;
                Type = 0;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        // フィールドを初期化する（デストラクタから呼ばれる）
        private void ReleaseData()
        {
            /* void ReleaseData()
			 *   単語データのフィールドを初期化する。
			 *   デストラクタから自動で呼ばれる。
			 */
            if (Word != null)
            {
                Word = null;
            }
            if (Read1 != null)
            {
                Read1 = null;
            }
            if (Read2 != null)
            {
                Read2 = null;
            }
            return;
        }

        // 単語データを呼び出す
        public override DataRecord getRecord()	// WDRecクラスの継承
        {
            /* DataRecord getRecord()
			 *   単語データを呼び出す。
			 *   
			 * 返値    DataRecord    単語データ類
			 */
            DataRecord rec = null;
            byte[] b = null;
            WDDatasException updateErr;
            WDDatasException newErr = null;

            // 返値を得る
            if (base.getRecord() == null)
            {
                try
                {
                    b = getData(null);
                    rec = new DataRecord();
                    // The length passed here must equal the record size returned by Length().
                    rec.setData(b, Length());
                    base.setRecord(rec);
                }
                catch (Exception ex)
                {
                    newErr = new WDDatasException("データレコード取得でエラーが発生しました。", ex);
                    newErr.ErrorCode = 10102;
                    newErr.ErrorCode2 = 1;
                    throw newErr;
                }
            }
            else
            {
                try
                {
                    b = getData(null);
                    rec = base.getRecord();
                    // Refilling in place keeps the record's parent file and status.
                    rec.setData(b, Length());
                }
                catch (Exception ex)
                {
                    updateErr = new WDDatasException("データレコード取得でエラーが発生しました。", ex);
                    updateErr.ErrorCode = 10102;
                    updateErr.ErrorCode2 = 2;
                    throw updateErr;
                }
            }

            b = null;
            return rec;
        }

        // 単語データを設定する
        public override void setRecord(DataRecord inRec)
        {
            /* public void setRecord(DataRecord inRec)
			 *   単語データを設定する。
			 *   
			 * 引数      inRec     DataRecord    単語データ類
			 */
            WDDatasException nullErr, setErr;
            byte[] b = null;
            setErr = null;

            if (inRec != null)
            {					// Inparamが指定されている
                try
                {
                    // The fields are decoded before the record is attached to the base. If
                    // decoding fails, the base keeps its previous record.
                    b = inRec.getData(null);
                    setData(b);
                    b = null;
                    base.setRecord(inRec);
                }
                catch (Exception ex)
                {
                    setErr = new WDDatasException("データレコード設定でエラーが発生しました。", ex);
                    setErr.ErrorCode = 10103;
                    setErr.ErrorCode2 = 1;
                    throw setErr;
                }
            }
            else
            {						// Inparamがnull
                try
                {
                    // Passing null detaches the record from the base and leaves the field values
                    // unchanged.
                    base.setRecord(null);
                }
                catch (Exception ex)
                {
                    nullErr = new WDDatasException("データレコード設定でエラーが発生しました。", ex);
                    nullErr.ErrorCode = 10103;
                    nullErr.ErrorCode2 = 2;
                    throw nullErr;
                }
            }
            return;
        }

        // 単語データの物理データをIsamに書き込む
        public override void Write()
        {
            /* public void Write()
			 *   単語データをIsamファイルに物理的に書込み、インデックスファイル
			 *   を更新する。
			 *   追加も更新も出来る。
			 */
            WDDatasException err, statErr;
            FIsam isam = null;
            statErr = null;

            // Without an attached record there is nothing to write, so the method returns without
            // an error.
            if (base.getRecord() == null)
            {                       // 書込むレコードが無い
                return;
            }

            // 追加・更新・エラー分岐
            try
            {
                // The target file comes from the record itself. A record with no parent file is
                // skipped silently.
                isam = (FIsam)base.getRecord().getParentFile();
                if (isam == null)
                {               // 親ファイルが不正→原則起こらない
                    return;
                }
            }
            catch (Exception ex)
            {
                err = new WDDatasException("ISAMファイルが不正です。", ex);
                err.ErrorCode = 10104;
                err.ErrorCode2 = 1;
                throw err;
            }

            // Isamファイルに書き込む
            try
            {
                // The record status picks the operation: NEW adds a record, OLD rewrites one,
                // and any other status is refused.
                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                    // getRecord() re-encodes the current field values into the attached record
                    // before it is handed to the file.
                    isam.AddRecord(getRecord());
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    isam.UpdateRecord(getRecord());
                }
                else
                {
                    statErr = new WDDatasException("レコード削除はできません。");
                    statErr.ErrorCode = 10104;
                    statErr.ErrorCode2 = 2;
                    throw statErr;
                }
            }
            catch (Exception ex)
            {
                // Every failure inside this block is rewrapped with code 10104/3, including the
                // status error thrown just above, which then appears as the inner exception.
                err = new WDDatasException("データレコードの書込に失敗しました。", ex);
                err.ErrorCode = 10104;
                err.ErrorCode2 = 3;
                throw err;
            }

            return;
        }

        // 単語データの物理データをIsamから削除する
        public override void Delete()
        {
            /* public void Delete()
			 *   Isamから単語データの物理データを削除して、インデックスファイル
			 *   を更新する。
			 */
            WDDatasException statErr, err;
            FIsam isam = null;
            err = null;

            // With no attached record, only the in-memory fields are cleared and no file is
            // touched.
            if (base.getRecord() == null)
            {                       // 削除するレコードが無い
                if (Word != null)
                {
                    Word = null;
                }
                if (Read1 != null)
                {
                    Read1 = null;
                }
                if (Read2 != null)
                {
                    Read2 = null;
                }
                ReadPattern = 0;
                BaseFlg = false;
                Practical = 0;
                Gramatical = 0;
                Plurality = 0;
                Sex = 0;
                Type = 0;
                return;
            }

            // 親ファイルを取り出す
            try
            {
                isam = (FIsam)base.getRecord().getParentFile();
                // A record with no parent file is treated like an unattached one: the fields are
                // cleared and the method returns without an error.
                if (isam == null)
                {                   // 親ファイルが不正→原則起こらない
                    if (Word != null)
                    {
                        Word = null;
                    }
                    if (Read1 != null)
                    {
                        Read1 = null;
                    }
                    if (Read2 != null)
                    {
                        Read2 = null;
                    }
                    ReadPattern = 0;
                    BaseFlg = false;
                    Practical = 0;
                    Gramatical = 0;
                    Plurality = 0;
                    Sex = 0;
                    Type = 0;
                    return;
                }
            }
            catch (Exception ex)
            {
                err = new WDDatasException("ISAMファイルが不正です。", ex);
                err.ErrorCode = 10105;
                err.ErrorCode2 = 1;
                throw err;
            }

            // Isamファイルから削除する
            try
            {
                // A NEW record was never added to the file, so there is nothing to delete there.
                // The fields are still cleared below.
                if (base.getRecord().getRecStat() == DataRecStat_EN.REC_NEW)
                {
                    // 何もしない
                }
                else if (base.getRecord().getRecStat() == DataRecStat_EN.REC_OLD)
                {
                    // Only OLD records are removed from the file. Any other status but NEW throws,
                    // and the fields are then left as they were.
                    isam.DeleteRecord(getRecord());
                }
                else
                {
                    statErr = new WDDatasException("レコード削除はできません。");
                    statErr.ErrorCode = 10105;
                    statErr.ErrorCode2 = 2;
                    throw statErr;
                }
            }
            catch (Exception ex)
            {
                err = new WDDatasException("データレコードの書込に失敗しました。", ex);
                err.ErrorCode = 10105;
                err.ErrorCode2 = 3;
                throw err;
            }

            // オブジェクト内のデータを抹消する
            if (Word != null)
            {
                Word = null;
            }
            if (Read1 != null)
            {
                Read1 = null;
            }
            if (Read2 != null)
            {
                Read2 = null;
            }
            ReadPattern = 0;
            BaseFlg = false;
            Practical = 0;
            Gramatical = 0;
            Plurality = 0;
            Sex = 0;
            Type = 0;

            return;
        }

        // 単語データの物理データ長を呼び出す
        public static int Length()
        {
            /* public static int Length()
             * 単語データの物理データ長を返す。
			 *
			 * 返値    int    単語データの物理データ長
			 */
            return 400;
        }

        // 物理データの長さを返す
        public override int RecLength()
        {
            /* int RecLength()
			 *   単語データの物理データ長にヘッダ長を足したレコード長を返す。
			 *   
			 * 返値    int    単語データのレコード長
			 */
            return DataRecord.getHeaderLength() + Length();
        }

        // 単語を呼び出す
        public string getWord(string inData)
        {
            /* Cstringconst* getWord(out Cstring inData)
			 *   単語を呼び出す。
			 *   
			 * 引数    inData    Cstring    単語保存先(Set済み)
			 * 返値    Cstring*  単語
			 */
            string ret;
            if (inData != null)
            {				// Inparam指定ならばここに保存する
                // Strings are immutable, so the stored word is returned in a new string, not
                // written into the one passed in.
                inData = inData.Remove(0);
                inData = inData.Insert(0, Word ?? "");
                ret = inData;
            }
            else if (Word != null && Word.Length > 0)
            {								// null指定ならばデータレコード用に作成する
                ret = Word.Trim('\0');
            }
            else
            {
                ret = "";			// データがない時
            }
            return ret;
        }

        // 読み1を呼び出す
        public string getRead1(string inData)
        {
            /* Cstringconst* getRead1(out Cstring inData)
			 *   読み1を呼び出す。
			 *   
			 * 引数    inData    Cstring   読み1保存先(Set済み)
			 * 返値    Cstring*  読み1
			 */
            string ret;
            if (inData != null)
            {				// Inparam指定ならばここに保存する
                inData = inData.Remove(0);
                inData = inData.Insert(0, Read1 ?? "");
                ret = inData;
            }
            else if (Read1 != null && Read1.Length > 0)
            {								// null指定ならばデータレコード用に作成する
                ret = Read1.Trim('\0');
            }
            else
            {
                ret = "";			// データがない時
            }
            return ret;
        }

        // 読み2を呼び出す
        public string getRead2(string inData)
        {
            /* Cstringconst* getRead2(out Cstring inData)
			 *   読み2を呼び出す。
			 *   
			 * 引数    inData    Cstring*   読み2保存先(Set済み)
			 * 返値    Cstring*  読み2
			 */
            string ret;
            if (inData != null)
            {				// Inparam指定ならばここに保存する
                inData = inData.Remove(0);
                inData = inData.Insert(0, Read2 ?? "");
                ret = inData;
            }
            else if (Read2 != null && Read2.Length > 0)
            {								// null指定ならばデータレコード用に作成する
                ret = Read2.Trim('\0');
            }
            else
            {
                ret = "";			// データがない時
            }
            return ret;
        }

        // 単語IDを呼び出す
        public int getWordID()
        {
            /* int getWordID()
			 *   単語IDを呼び出す
			 *   
			 * 返値    int    単語ID
			 */
            return WordID;
        }

        // 読み方パターンを返す
        public byte getReadPattern()
        {
            /* byte getReadPattern()
			 *   読み方パターンを返す
			 *   
			 * 返値    byte    読み方パターン
			 */
            return ReadPattern;
        }

        // 基本データフラグを呼び出す
        public bool getBaseFlg()
        {
            /* Boolean getBaseFlg()
			 *   基本データフラグを呼び出す
			 *   
			 * 返値    Boolean    基本データフラグ(0:False,1:True)
			 */
            return BaseFlg;
        }

        // 実用フラグを呼び出す
        public byte getPractical()
        {
            /* byte getPractical()
             *   実用フラグを呼び出す
			 *   
			 * 返値    byte    実用フラグ(0:実用、2:古語、4:実在しない、8:混同)、Read1に対して下記の特殊読み方を設定する
    		 *                 9:否定、10:三複以上複数形、11:モア、12:モット(副詞、形容詞)、13:モット(動詞)、14:モット(不規則)、15:モソット(不規則)
			 */
            return Practical;
        }

        // 単複フラグを呼び出す
        public byte getPlurality()
        {
            /* byte getPlurality()
			 *   単複フラグを呼び出す
			 *   
			 * 返値    byte    単複フラグ(0:単複未定義、1:単数、2:複数)
			 */
            return Plurality;
        }

        // 文法的分類を呼び出す
        public byte getGramatical()
        {
            /* byte getGramatical()
			 *   文法的分類を呼び出す
			 *   
			 * 返値    byte    文法的分類
			 */
            return Gramatical;
        }

        // 性別を呼び出す
        public byte getSex()
        {
            /* byte getSex()
			 *   性別を呼び出す
			 *   
			 * 返値    byte    性別
			 */
            return Sex;
        }

        // 活用タイプを呼び出す
        public int getType()
        {
            /* int getType()
			 *   活用タイプを呼び出す
			 *   
			 * 返値    int    活用タイプ
			 */
            return Type;
        }

        // 単語を設定する
        public void setWord(string inData)
        {
            /* void setWord(Cstring inData)
			 *   単語を設定する。
			 *   
			 * 引数    inData    Cstring    単語
			 */
            WDDatasException setErr, lenErr;
            WDDatasException nullErr = null;
            lenErr = null;

            if (inData == null)
            {									// 値が設定されていない
                nullErr = new WDDatasException("単語が未設定です。");
                nullErr.ErrorCode = 10106;
                nullErr.ErrorCode2 = 1;
                throw nullErr;
            }
            // The limit assumes two bytes per character against the 100-byte field. A 50-character
            // word gives 50 × 2 = 100 and passes; 51 characters gives 102 and is rejected.
            if (inData.Length * 2 > 100)
            {						// 長さが規定外である
                lenErr = new WDDatasException("単語が長すぎます。");
                lenErr.ErrorCode = 10106;
                lenErr.ErrorCode2 = 2;
                throw lenErr;
            }

            // 引数値を設定する

            try
            {
                if (Word != null)
                {
                    Word = null;
                }
                // The previous value is replaced only after both checks pass. A rejected input
                // leaves the old word in place.
                Word = string.Copy(inData);
            }
            catch (Exception ex)
            {
                setErr = new WDDatasException("単語の設定に失敗しました。", ex);
                setErr.ErrorCode = 10106;
                setErr.ErrorCode2 = 3;
                throw setErr;
            }
            return;
        }

        // 読み1を設定する
        public void setRead1(string inData)
        {
            /* void setRead1(Cstring inData)
			 *   読み1を設定する。
			 *   
			 * 引数    inData    Cstring    読み1
			 */
            WDDatasException setErr, lenErr;
            WDDatasException nullErr = null;
            lenErr = null;

            if (inData == null)
            {									// 値が設定されていない
                nullErr = new WDDatasException("読み1が未設定です。");
                nullErr.ErrorCode = 10107;
                nullErr.ErrorCode2 = 1;
                throw nullErr;
            }
            // Same check as for the word: at two bytes per character, at most 50 characters fit
            // the 100-byte field.
            if (inData.Length * 2 > 100)
            {						// 長さが規定外である
                lenErr = new WDDatasException("読み1が長すぎます。");
                lenErr.ErrorCode = 10107;
                lenErr.ErrorCode2 = 2;
                throw lenErr;
            }

            // 引数値を設定する

            try
            {
                if (Read1 != null)
                {
                    Read1 = null;
                }
                Read1 = string.Copy(inData);
            }
            catch (Exception ex)
            {
                setErr = new WDDatasException("読み1の設定に失敗しました。", ex);
                setErr.ErrorCode = 10107;
                setErr.ErrorCode2 = 3;
                throw setErr;
            }
            return;
        }

        // 読み2を設定する
        public void setRead2(string inData)
        {
            /* void setRead2(Cstring inData)
			 *   読み2を設定する。
			 *   
			 * 引数    inData    Cstring   読み2
			 */
            WDDatasException setErr, lenErr;
            WDDatasException nullErr = null;
            lenErr = null;

            if (inData == null)
            {									// 値が設定されていない
                nullErr = new WDDatasException("読み2が未設定です。");
                nullErr.ErrorCode = 10108;
                nullErr.ErrorCode2 = 1;
                throw nullErr;
            }
            // Same check as for the word: at two bytes per character, at most 50 characters fit
            // the 100-byte field.
            if (inData.Length * 2 > 100)
            {						        // 長さが規定外である
                lenErr = new WDDatasException("読み2が長すぎます。");
                lenErr.ErrorCode = 10108;
                lenErr.ErrorCode2 = 2;
                throw lenErr;
            }

            // 引数値を設定する

            try
            {
                if (Read2 != null)
                {
                    Read2 = null;
                }
                Read2 = string.Copy(inData);
            }
            catch (Exception ex)
            {
                setErr = new WDDatasException("読み2の設定に失敗しました。", ex);
                setErr.ErrorCode = 10108;
                setErr.ErrorCode2 = 3;
                throw setErr;
            }
            return;
        }

        // 単語IDを設定する
        public void setWordID(int inData)
        {
            /* void setWordID(int inData)
			 *   単語IDを設定する。
			 *   
			 * 引数    inData    int        単語ID
			 */
            WDDatasException err = null;

            // Word IDs start at 1, so zero and negative values are rejected before the field is
            // changed.
            if (inData <= 0)
            {				// 負値、0を入れられない
                err = new WDDatasException("単語IDが不正です。");
                err.ErrorCode = 10109;
                err.ErrorCode2 = 1;
                throw err;
            }

            // 引数値を設定する
            WordID = inData;
        }

        // 読み方パターンを設定する
        public void setReadPattern(byte inData)
        {
            /* void setReadPattern(byte inData)
			 *   読み方パターンを設定する。
			 *   
			 * 引数    inData   byte    読み方パターン
			 */

            ReadPattern = inData;
            return;
        }

        // 基本データフラグを設定する
        public void setBaseFlg(bool inData)
        {
            /* void setBaseFlg(Boolean inData)
			 *   基本データフラグを設定する。
			 *   
			 * 引数    inData   Boolean  基本データフラグ(0:False、1:True)
			 */
            BaseFlg = inData;
        }

        // 実用フラグを設定する
        public void setPractical(byte inData)
        {
            /* void setPractical(byte inData)
			 *   実用フラグを設定する。
			 *   
			 * 引数    inData   byte   実用フラグ(0:実用、2:古語、4:実在しない、8:混同)
			 */
            Practical = inData;
        }

        // 単複フラグを設定する
        public void setPlurality(byte inData)
        {
            /* void setPlurality(byte inData)
			 *   単複フラグを設定する。
			 *   
			 * 引数    inData   byte 単複フラグ(0:単複未定義、1:単数、2:複数)
			 */
            Plurality = inData;
        }

        // 文法的分類を設定する
        public void setGramatical(byte inData)
        {
            /* void setGramatical(byte inData)
			 *   文法的分類を設定する。
			 *   
			 * 引数    inData   byte 文法的分類
			 */
            Gramatical = inData;
        }

        // 性別を設定する
        public void setSex(byte inData)
        {
            /* void setSex(byte inData)
			 *   性別を設定する。
			 *   
			 * 引数    inData   byte 性別
			 */
            Sex = inData;
        }

        // 活用タイプを設定する
        public void setType(int inData)
        {
            /* void setType(int inData)
			 *   活用タイプを設定する。
			 *   
			 * 引数    inData   int  活用タイプ
			 */
            WDDatasException err = null;

            // Negative types are rejected here, so this setter can only store zero or above.
            if (inData < 0)
            {				// 負値を入れられない
                err = new WDDatasException("活用タイプが不正です。");
                err.ErrorCode = 10116;
                err.ErrorCode2 = 1;
                throw err;
            }

            // 引数値を設定する
            Type = inData;
        }

        // 単語データの物理データを作成する
        private byte[] getData(byte[] inRec)
        {
            /* byte* getData(byte* inRec)
			 *   単語データのbyte配列を作成する。
			 *   
			 * 引数    inRec    byte*    コピー先byte配列(普通はnull指定、指定ならば最後のWriteが無効)
			 * 返値    byte*    byte配列
			 */
            WDDatasException copyErr;
            WDDatasException lenErr = null;
            byte[] b = null;
            int pos;
            copyErr = null;

            // 値を設定する前に妥当性を確認する
            if (inRec != null && inRec.Length < 314)
            {				// 指定あれば渡されたバッファイレクコードで返す
                lenErr = new WDDatasException("コピー先データ長が短すぎます。");
                lenErr.ErrorCode = 10117;
                lenErr.ErrorCode2 = 1;
                throw lenErr;
            }

            try
            {
                if (inRec == null)
                {
                    // With no buffer supplied, a new 400-byte array is allocated. The caller then
                    // owns the result and no shared buffer is changed.
                    b = new byte[Length()];
                }
                else
                {
                    b = inRec;
                }

                // The write offsets follow the fixed layout: three 100-byte text fields at 0, 100
                // and 200, WordID at 300, six single bytes at 304 to 309, Type at 310, and the
                // reserved area at 314. The end is 314 + 86 = 400.
                pos = 0;						// 値を逐次設定して行く
                SyriVan.StringToArray(Word, b, pos, 100);
                pos += 100;
                SyriVan.StringToArray(Read1, b, pos, 100);
                pos += 100;
                SyriVan.StringToArray(Read2, b, pos, 100);
                pos += 100;
                SyriVan.Int32ToArray(WordID, b, pos);
                pos += 4;
                b[pos] = ReadPattern;
                pos += 1;
                // The base flag is written inverted: true goes out as 0 and false as 1. setData
                // reads 0 back as true, so both methods must change together or existing files
                // will read with the flag flipped.
                if (BaseFlg == true)
                {
                    b[pos] = 0;
                }
                else
                {
                    b[pos] = 1;
                }
                pos += 1;
                b[pos] = Practical;
                pos += 1;
                b[pos] = Plurality;
                pos += 1;
                b[pos] = Gramatical;
                pos += 1;
                b[pos] = Sex;
                pos += 1;
                SyriVan.Int32ToArray(Type, b, pos);
                pos += 4;						// 以下、Control(86byte)分
                // The 86 reserved bytes are zeroed on every call, so a reused record buffer never
                // carries old bytes into the Control area.
                for (int j = 0; j < 86; j++)
                {
                    Buffer.SetByte(b, pos, 0x00);
                    pos++;
                }
            }
            catch (Exception ex)
            {
                copyErr = new WDDatasException("データのコピーに失敗しました。", ex);
                copyErr.ErrorCode = 10117;
                copyErr.ErrorCode2 = 2;
                throw copyErr;
            }

            return b;
        }

        // 単語データの物理データを設定する
        private void setData(byte[] inRec)
        {
            /* void setData(byte* inRec)
			 *   単語データのbyte配列を設定する。
			 *   
			 * 引数    inRec byte*    設定元byte配列(必ず指定)
			 */
            int pos;
            WDDatasException lenErr, setErr;
            WDDatasException nullErr = null;
            setErr = null;

            // 値を設定する前に妥当性を確認する
            if (inRec == null)
            {				// 引数が指定されているか判定する
                nullErr = new WDDatasException("コピー元データが未設定です。");
                nullErr.ErrorCode = 10118;
                nullErr.ErrorCode2 = 1;
                throw nullErr;
            }
            // Only an exact 400-byte array is accepted, because the offsets below assume the full
            // record. A shorter array would fail partway through, after some fields had already
            // been overwritten.
            if (inRec.Length != Length())
            {				// 引数の配列長の妥当性をチェックする
                lenErr = new WDDatasException("コピー元データ長が正しくありません。");
                lenErr.ErrorCode = 10118;
                lenErr.ErrorCode2 = 2;
                throw lenErr;
            }

            try
            {
                // 値を設定する
                pos = 0;
                if (Word != null)
                {
                    Word = null;
                }
                Word = SyriVan.ArrayToString(inRec, pos, 100);
                pos += 100;
                if (Read1 != null)
                {
                    Read1 = null;
                }
                Read1 = SyriVan.ArrayToString(inRec, pos, 100);
                pos += 100;
                if (Read2 != null)
                {
                    Read2 = null;
                }
                Read2 = SyriVan.ArrayToString(inRec, pos, 100);
                pos += 100;
                WordID = SyriVan.ArrayToInt32(inRec, pos);
                pos += 4;
                ReadPattern = inRec[pos];
                pos += 1;
                // The base flag is stored inverted: a zero byte means true and any other value
                // means false. This matches getData, which writes 0 for true and 1 for false, so a
                // flag survives a round trip through the file.
                if (inRec[pos] == 0)
                {
                    BaseFlg = true;
                }
                else
                {
                    BaseFlg = false;
                }
                pos += 1;
                Practical = inRec[pos];
                pos += 1;
                Plurality = inRec[pos];
                pos += 1;
                Gramatical = inRec[pos];
                pos += 1;
                Sex = inRec[pos];
                pos += 1;
                Type = SyriVan.ArrayToInt32(inRec, pos);
                // The 86 reserved bytes are skipped and not stored, so any content they hold is
                // lost on the next write.
                pos += 4;						// 以下、Control(86byte)分は省略
            }
            catch (Exception ex)
            {
                setErr = new WDDatasException("データの設定に失敗しました。", ex);
                setErr.ErrorCode = 10118;
                setErr.ErrorCode2 = 3;
                throw setErr;
            }
            return;
        }

        // ボイラープレート追加（デストラクタ用デフォルトコード、マネージ部とアンマネージ部に分けるため）
        protected override void Dispose(bool disposing)
        {
            // The managed path clears the strings in ReleaseData, and the finally block makes sure
            // the base is still disposed if ReleaseData throws.
            if (disposing)
            {						// マネージ部
                try
                {
                    ReleaseData();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {							// アンマネージ部（元から実装がないので、下位に引き渡す）
                // This class holds no unmanaged state, so the finalizer path only passes through
                // to the base.
                base.Dispose(false);
            }
        }
    }
}
