/*
 * Maps one segment record between a fixed 100-byte data block and in-memory fields: two 32-bit
 * integers, an ID and a number, then a name and a short name. setRecord decodes a DataRecord's
 * data into the fields through setData, and getRecord encodes the fields through getData into a
 * new DataRecord or the one already held. Write and Delete refresh the record with getRecord and
 * send it to the FIsam file found as the record's parent, choosing add, update or delete from the
 * record status. Errors are WDDatasException with 104xx codes per method and an ErrorCode2 per
 * step.
 */
using System;

namespace WDDatas
{
    using PrivaDor;

    /// <summary>
    /// The two leading values are plain integers here, so nothing needs allocating before decoding
    /// and ReleaseData has nothing to drop.
    /// </summary>
    public class WDSegment:WDRec
    {
        /********/
        /* 変数 */
        /********/
        private Int32          SegmentID;  //区分ID
        /// <summary>
        /// The setters keep both integers non-negative, but setData stores whatever value the
        /// record holds.
        /// </summary>
        private Int32          SegmentNo;  //区分No
        private string         Name;       //名称
        private string         ShortName;  //略称
        
        // *******
        //  WDSegmentクラス
        // *******
        public WDSegment(DataRecord inRec)
        {
            //******** 初期化 ********
                try{
                // **チェック
                if(inRec == null){
                    // パラメータ未設定はデフォルト作成
                    SegmentID = 0;
                    SegmentNo = 0;
                }else{   // 引数があり
                    // データサイズチェック
                    if(inRec.getDataLength() != Length()){
                        // Only a record whose data length is exactly 100 bytes is accepted. Any
                        // other size fails with 10401/1 and leads to the base dispose below.
                        throw new WDDatasException("データレコードが区分データではありません。"){ErrorCode=10401,ErrorCode2=1};
                    }
                        
                    try{
                        // レコード値設定
                        setRecord(inRec);
                    }catch(Exception ex){
                        // A decoding failure arrives already wrapped by setRecord as 10403 and is
                        // wrapped again as 10401/2.
                        throw new WDDatasException("データ設定でエラーが発生しました。",ex){ErrorCode=10401,ErrorCode2=2};
                    }
                }
                }
            catch{
                // The base class's Dispose(true) runs before the original exception is rethrown
                // unchanged.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Creates a segment with ID and number zero, null names and no record; the first getRecord
        /// attaches one.
        /// </summary>
        public WDSegment()
        {
            try{
                SegmentID = 0;
                SegmentNo = 0;
            }catch{
                base.Dispose(true);
                throw;
            }
        }
        // *******
        // ~WDSegment():デストラクタ
        // *******
        private  void ReleaseData()
        {
        }

        // *******
        // getRecord():レコード取得
        // *******
        public override DataRecord getRecord()
        {
            DataRecord     x_Rec=null;
            byte[]         x_Data=null;
            
            // ＤＢレコード設定
            if(base.getRecord() == null){
                // データ作成
                try{
                    // On the first call with no record, a fresh 100-byte block from getData
                    // becomes a new DataRecord stored in the base class.
                    x_Data = getData(null);
                    // 新規レコード作成
                    x_Rec = new DataRecord();
                    // データ設定
                    x_Rec.setData(x_Data,Length());
                    // 親レコードに設定
                    base.setRecord(x_Rec);
                }catch(Exception ex){
                    throw new WDDatasException("データレコード取得でエラーが発生しました。",ex){ErrorCode=10402,ErrorCode2=1};
                }
            }else{
                //既存レコード取得
                try{
                    // Later calls overwrite the held record's data in place from the current
                    // fields and return that same record.
                    x_Data = getData(null);
                    x_Rec = base.getRecord();
                    x_Rec.setData(x_Data,Length());
                }catch(Exception ex){
                    throw new WDDatasException("データレコード取得でエラーが発生しました。",ex){ErrorCode=10402,ErrorCode2=2};
                }
            }
            x_Data = null;
            // 戻り値設定
            return (x_Rec);
        }
        
        // *******
        // setRecord(in):レコード設定
        // *******
        public override void setRecord(DataRecord inRec)
        {
            // レコード設定
            if(inRec != null ){
                // 渡されたレコードを設定
                try{
                    // Decoding happens before base.setRecord, so a rejected block leaves the
                    // previous record attached and is reported as 10403/1.
                    byte[] x_Data = inRec.getData(null);
                    // データセット
                    setData(x_Data);
                    x_Data = null;
                    base.setRecord(inRec);
                }catch(Exception ex){
                    throw new WDDatasException("データレコード設定でエラーが発生しました。",ex){ErrorCode=10403,ErrorCode2=1};
                }
            }else{
                // 参照解除
                try{
                    // Null only detaches the record and keeps the field values for a later
                    // getRecord.
                    base.setRecord(null);
                }catch(Exception ex){
                    throw new WDDatasException("データレコード設定でエラーが発生しました。",ex){ErrorCode=10403,ErrorCode2=2};
                }
            }
        }

        // *******
        // Write():ファイル書き出し
        // *******
        public override void Write()
        {
            // フラグで追加か更新を判断し書き出す
            if(base.getRecord() == null)return;
            
            FIsam     x_IFile=null;

            // No record, or a record without a parent file, makes Write return without doing
            // anything. A parent of another type fails the FIsam cast and is reported as 10404/1.
            try{
                // レコードの状態(New or Update)
                x_IFile = (FIsam)base.getRecord().getParentFile();
                if( x_IFile == null){
                    return;
                }
            }catch(Exception ex){
                throw new WDDatasException("ISAMファイルが不正です。",ex){ErrorCode=10404,ErrorCode2=1};
            }
            try{
                // A New record is added and an Old record is updated. Any other status is refused
                // and wrapped under 10404/3.
                if(base.getRecord().getRecStat()==DataRecStat_EN.REC_NEW){
                    // getRecord() copies the current fields into the record right before the add
                    // or update.
                    x_IFile.AddRecord(getRecord());
                }else if(base.getRecord().getRecStat()==DataRecStat_EN.REC_OLD){
                    x_IFile.UpdateRecord(getRecord());
                }else{
                    throw new WDDatasException("レコード削除はできません。"){ErrorCode=10404,ErrorCode2=2};
                }
            }catch(Exception ex){
                throw new WDDatasException("データレコードの書込に失敗しました。",ex){ErrorCode=10404,ErrorCode2=3};
            }
        }

        // *******
        // Delete():ファイル書き出し(削除)
        // *******
        public override void Delete()
        {
            // データを削除
            if(base.getRecord() == null){
                // Without a record, Delete just resets the ID and number to zero and both names to
                // null.
                SegmentID = 0;
                SegmentNo = 0;
                if(Name!= null){
                    Name = null;
                }
                if(ShortName!= null){
                    ShortName = null;
                }
                return;
            }
            
            // フラグで追加か更新を判断し書き出す
            FIsam     x_IFile=null;
            try{
                // レコードの状態(New or Update)
                x_IFile = (FIsam)base.getRecord().getParentFile();
                // With no parent file, Delete does the same in-memory reset and leaves the record
                // attached.
                if( x_IFile == null){
                    SegmentID = 0;
                    SegmentNo = 0;
                    if(Name!= null){
                        Name = null;
                    }
                    if(ShortName!= null){
                        ShortName = null;
                    }
                    return;
                }
            }catch(Exception ex){
                throw new WDDatasException("ISAMファイルが不正です。",ex){ErrorCode=10405,ErrorCode2=1};
            }
            try{
                // A New record was never written, so no file call is made and only the reset below
                // runs.
                if(base.getRecord().getRecStat()==DataRecStat_EN.REC_NEW){
                }else if(base.getRecord().getRecStat()==DataRecStat_EN.REC_OLD){
                    // An Old record is removed from the file after getRecord refreshes it. Any
                    // other status throws 10405/2, which is rewrapped as 10405/3, and the fields
                    // keep their values.
                    x_IFile.DeleteRecord(getRecord());
                }else{
                    throw new WDDatasException("レコード削除はできません。"){ErrorCode=10405,ErrorCode2=2};
                }
            }catch(Exception ex){
                throw new WDDatasException("データレコードの書込に失敗しました。",ex){ErrorCode=10405,ErrorCode2=3};
            }
            // データクリア
            SegmentID = 0;
            SegmentNo = 0;
            if(Name!= null){
                Name = null;
            }
            if(ShortName!= null){
                ShortName = null;
            }
        }

        // *******
        // Length():データ長取得
        // *******
        public static int Length()
        {
            // The fields take 78 of the 100 bytes (4+4+60+10), leaving 22 zero bytes at the end.
            return (100);
        }

        // *******
        // RecLength():レコード長取得
        // *******
        public override int RecLength()
        {
            // The full record length is the DataRecord header plus the 100 data bytes.
            return (DataRecord.getHeaderLength()+Length());
        }
        
        /***************************/
        /* setgetデータ処理        */
        /***************************/
        
        // *******
        // getSegmentID():SegmentID取得
        // *******
        public Int32  getSegmentID()
        {
            return(SegmentID);
        }

        // *******
        // getSegmentNo():SegmentNo取得
        // *******
        public Int32  getSegmentNo()
        {
            return(SegmentNo);
        }

        // *******
        // getName():Name取得
        // *******
        public string  getName(string inData)
        {
            // A non-null argument is emptied by Remove(0), so Name comes back untrimmed. Null
            // returns Name with NULs trimmed, or an empty string.
            if(inData != null){
                inData = inData.Remove(0);
                inData = inData.Insert(0,Name ?? "");
                return(inData);
            }else{
                if(Name != null && Name.Length>0){
                    return(Name.Trim('\0'));
                }else{
                    return("");
                }
            }
        }

        // *******
        // getShortName():ShortName取得
        // *******
        public string  getShortName(string inData)
        {
            // Same two paths as getName: a non-null argument returns ShortName untrimmed, and null
            // returns it trimmed.
            if(inData != null){
                inData = inData.Remove(0);
                inData = inData.Insert(0,ShortName ?? "");
                return(inData);
            }else{
                if(ShortName != null && ShortName.Length>0){
                    // The trailing NUL padding from the fixed-width field is trimmed. A short name
                    // not yet set comes back empty.
                    return(string.Copy(ShortName).Trim('\0'));
                }else{
                    return("");
                }
            }
        }

        // *******
        // setSegmentID():SegmentID設定
        // *******
        public void  setSegmentID(Int32 inData)
        {
            // Zero is allowed. A negative value fails with 10406/1 and the old ID stays.
            if(inData < 0)  {throw new WDDatasException("区分IDが不正です。"){ErrorCode=10406,ErrorCode2=1};}
            SegmentID = inData;
            return;
        }

        // *******
        // setSegmentNo():SegmentNo設定
        // *******
        public void  setSegmentNo(Int32 inData)
        {
            // Zero is allowed. A negative value fails with 10407/1 and the old number stays.
            if(inData < 0)  {throw new WDDatasException("区分Noが不正です。"){ErrorCode=10407,ErrorCode2=1};}
            SegmentNo = inData;
            return;
        }

        // *******
        // setName():Name設定
        // *******
        public void  setName(string inData)
        {
            // Two bytes per character against the 60-byte slot allow at most 30 characters; 31
            // count as 62 and fail with 10408/2.
            if(inData == null){
                throw new WDDatasException("名称が未設定です。"){ErrorCode=10408,ErrorCode2=1};
            }else  if(inData.Length*2>60)  throw new WDDatasException("名称が長すぎます。"){ErrorCode=10408,ErrorCode2=2};
            try{
                if(Name != null){
                Name = null;
                }
                Name =  inData;
            }catch(Exception ex){
                throw new WDDatasException("名称の設定に失敗しました。",ex){ErrorCode=10408,ErrorCode2=3};
            }
        }

        // *******
        // setShortName():ShortName設定
        // *******
        public void  setShortName(string inData)
        {
            // Two bytes per character against the 10-byte slot allow at most 5 characters; 6 count
            // as 12 and fail with 10409/2.
            if(inData == null){
                throw new WDDatasException("略称が未設定です。"){ErrorCode=10409,ErrorCode2=1};
            }else if(inData.Length*2>10)  throw new WDDatasException("略称が長すぎます。"){ErrorCode=10409,ErrorCode2=2};
            try{
                if(ShortName != null){
                ShortName = null;
                }
                ShortName =  inData;
            }catch(Exception ex){
                throw new WDDatasException("略称の設定に失敗しました。",ex){ErrorCode=10409,ErrorCode2=3};
            }
        }
        
        /*****************************/
        /* プライベート型変換処理    */
        /*****************************/
        private byte[]      getData(byte[] inRec)
        {
            // A supplied buffer must hold at least the 78 field bytes. Calls in this class pass
            // null and receive a new 100-byte array.
            if(inRec != null){
                if(inRec.Length < 78){
                    throw new WDDatasException("コピー先データ長が短すぎます。"){ErrorCode=10410,ErrorCode2=1};
                }
            }            
            byte[]      x_Rec;
            int         x_Pos;
            try{
                if(inRec == null){
                    //引数なし
                    x_Rec = new byte[Length()];
                }else{
                    x_Rec = inRec;
                }
                // Offsets: ID at 0 and number at 4, four bytes each via SyriVan.Int32ToArray, then
                // the name at 8 for 60 bytes and the short name at 68 for 10 bytes.
                x_Pos = 0;
                //Int32 -> byte[4]
                SyriVan.Int32ToArray(SegmentID,x_Rec,x_Pos);
                x_Pos +=4;
                //Int32 -> byte[4]
                SyriVan.Int32ToArray(SegmentNo,x_Rec,x_Pos);
                x_Pos +=4;

                SyriVan.StringToArray(Name,x_Rec,x_Pos,60);
                x_Pos +=60;
                SyriVan.StringToArray(ShortName,x_Rec,x_Pos,10);
                x_Pos +=10;
                // The last 100 - 78 = 22 bytes are set to zero.
                int x_Rest = Length()-x_Pos;
                for(int i = 0;i < x_Rest;i++ )
                {
                    Buffer.SetByte(x_Rec,x_Pos,0);
                    x_Pos+=1;
                }
            }catch(Exception ex){
                throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10410,ErrorCode2=2};
            }
            return(x_Rec);
        }

        // *******
        // setData():Rec設定
        // *******
        void  setData(byte[] inRec)
        {
            int     x_Pos=0;
            // The block must be exactly 100 bytes. Fields are read at the offsets getData writes,
            // bytes 78 to 99 are ignored, and a failure partway leaves the earlier fields already
            // replaced.
            if(inRec == null){
                throw new WDDatasException("コピー元データが未設定です。"){ErrorCode=10411,ErrorCode2=1};
            }else if(inRec.Length != Length()){
                throw new WDDatasException("コピー元データ長が正しくありません。"){ErrorCode=10411,ErrorCode2=2};
            }
            try{
                //byte[4] -> Int32
                SegmentID = SyriVan.ArrayToInt32(inRec,x_Pos);
                x_Pos +=4;
                //byte[4] -> Int32
                SegmentNo = SyriVan.ArrayToInt32(inRec,x_Pos);
                x_Pos +=4;
                
                if(Name != null){
                Name = null;
                }
                Name =  SyriVan.ArrayToString(inRec,x_Pos,60);
                x_Pos +=60;
                if(ShortName != null){
                ShortName = null;
                }
                ShortName =  SyriVan.ArrayToString(inRec,x_Pos,10);
                x_Pos +=10;
                return;
            }catch(Exception ex){
                throw new WDDatasException("データの設定に失敗しました。",ex){ErrorCode=10411,ErrorCode2=3};
            }
        }

        protected override void Dispose(bool p_disposing)
        {
            // ReleaseData does nothing in this class, so both branches in effect pass the flag on
            // to the base Dispose.
            if(p_disposing){
                try{
                ReleaseData();
                }finally{
                    base.Dispose(p_disposing);
                }
            }else{
                    base.Dispose(p_disposing);
            }
         }
    
                                    
    }
}
