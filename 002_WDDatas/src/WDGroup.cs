/*
 * Maps one classification record between a fixed 100-byte data block and in-memory fields: a
 * two-byte major group code, a two-byte minor group code, a name and a short name. setRecord
 * decodes a DataRecord's data into the fields through setData. getRecord encodes the fields
 * through getData into either a new DataRecord or the one the base class already holds, so the
 * held record reflects field changes only after getRecord runs. Write and Delete call getRecord
 * before handing the record to the FIsam file taken from the record's parent, and pick add, update
 * or delete from the record status. Failures surface as WDDatasException with a 103xx ErrorCode
 * per method and an ErrorCode2 per step.
 */
using System;

namespace WDDatas
{
    using PrivaDor;

    /// <summary>
    /// Both constructors allocate the code arrays, and only Dispose(true) sets them to null. Until
    /// then every accessor below relies on them being exactly two bytes long.
    /// </summary>
    public class WDGroup:WDRec
    {
        /********/
        /* 変数 */
        /********/
        private byte[]         GroupGt;    // 分類大
        private byte[]         GroupLt;    // 分類小 
        /// <summary>
        /// Name and ShortName stay null until a setter or setData fills them, and getData passes
        /// them as they are to SyriVan.StringToArray for the fixed 60-byte and 10-byte slots.
        /// </summary>
        private string         Name;       // 名称 
        private string         ShortName;  // 略称 
        
        // *******
        // WDGroupクラス
        // *******
        public WDGroup(DataRecord inRec)
            {
            //******** 初期化 ********
                try{

                // **チェック
                if(inRec == null){
                    // パラメータ未設定はデフォルト作成
                    GroupGt  =  new byte[2]; 
                    GroupLt  =  new byte[2]; 
                }else{   // 引数があり
                    // データサイズチェック
                    if(inRec.getDataLength() != Length()){
                        // A record is accepted only if its data length equals Length(), 100 bytes;
                        // any other size fails with 10301/1 before any field is touched.
                        throw new WDDatasException("データレコードが分類データではありません。"){ErrorCode=10301,ErrorCode2=1};
                    }
                    try{
                        // The arrays must exist before setRecord runs, because setData copies into
                        // them with Buffer.BlockCopy and would fail on null.
                        GroupGt  =  new byte[2]; 
                        GroupLt  =  new byte[2]; 
                        // レコード値設定
                        setRecord(inRec);
                    }catch(Exception ex){
                        // A decoding failure arrives here already wrapped by setRecord as 10303
                        // and is wrapped once more as 10301/2.
                        throw new WDDatasException("データ設定でエラーが発生しました。",ex){ErrorCode=10301,ErrorCode2=2};
                    }
                }
                }
            catch{
                // For every failure above, including the 10301 errors, the base class's
                // Dispose(true) runs before the original exception is rethrown. Only the base
                // dispose runs here, not this class's override.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Builds an empty group with no record attached. Both codes are zero because new byte
        /// arrays are zero-filled, and the first getRecord creates the record.
        /// </summary>
        public WDGroup()
        {
            //******** 初期化 ********
            try{
                GroupGt  =  new byte[2]; 
                GroupLt  =  new byte[2]; 
            }catch{
                base.Dispose(true);
                throw;
            }
        }
        
        // *******
        // ~WDGroup():デストラクタ
        // *******
        private  void ReleaseData()
        {
            // Called only from Dispose(true). After this the code getters and setters fail,
            // because Buffer.BlockCopy receives a null array.
            GroupGt = null;
            GroupLt = null;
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
                    // With no record yet, the 100 bytes from getData go into a new DataRecord that
                    // is stored in the base class, so later calls take the other branch and reuse
                    // it.
                    x_Data = getData(null);
                    // 新規レコード作成
                    x_Rec = new DataRecord();
                    // データ設定
                    x_Rec.setData(x_Data,Length());
                    // 親レコードに設定
                    base.setRecord(x_Rec);
                }catch(Exception ex){
                    throw new WDDatasException("データレコード取得でエラーが発生しました。",ex){ErrorCode=10302,ErrorCode2=1};
                }
            }else{
                //既存レコード取得
                try{
                    // With a record already held, its data is overwritten in place with a freshly
                    // built block. The same object is returned, so earlier references to it see
                    // the change.
                    x_Data = getData(null);
                    x_Rec = base.getRecord();
                    x_Rec.setData(x_Data,Length());
                }catch(Exception ex){
                    throw new WDDatasException("データレコード取得でエラーが発生しました。",ex){ErrorCode=10302,ErrorCode2=2};
                }
            }
            x_Data = null;
            // 戻り値設定
            return x_Rec;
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
                    // The data is decoded into the fields before the record is stored in the base.
                    // If setData rejects it, for example because of a wrong length, the previously
                    // held record stays attached and the error is reported as 10303/1.
                    byte[] x_Data = inRec.getData(null);
                    // データセット
                    setData(x_Data);
                    base.setRecord(inRec);
                    x_Data = null;
                }catch(Exception ex){
                    throw new WDDatasException("データレコード設定でエラーが発生しました。",ex){ErrorCode=10303,ErrorCode2=1};
                }
            }else{
                // 参照解除
                try{
                    // A null argument only detaches the held record and keeps the field values, so
                    // a later getRecord builds a new record from them.
                    base.setRecord(null);
                }catch(Exception ex){
                    throw new WDDatasException("データレコード設定でエラーが発生しました。",ex){ErrorCode=10303,ErrorCode2=2};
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

            // With no record or no parent file there is nothing to write to, and Write returns
            // without error. A parent that is not an FIsam fails the cast and is reported as
            // 10304/1.
            try{
                // レコードの状態(New or Update)
                x_IFile = (FIsam)base.getRecord().getParentFile();
                if( x_IFile == null){
                    return;
                }
            }catch(Exception ex){
                throw new WDDatasException("ISAMファイルが不正です。",ex){ErrorCode=10304,ErrorCode2=1};
            }
            try{
                // The record status picks the file operation: a New record is added and an Old
                // record is updated. Any other status is refused.
                if(base.getRecord().getRecStat()==DataRecStat_EN.REC_NEW){
                    // getRecord() here is this class's override, so the current field values are
                    // copied into the record just before the add. The same holds for the update
                    // below.
                    x_IFile.AddRecord(getRecord());
                }else if(base.getRecord().getRecStat()==DataRecStat_EN.REC_OLD){
                    x_IFile.UpdateRecord(getRecord());
                }else{
                    // This refusal is caught by the handler below and rethrown as 10304/3 with
                    // this exception inside. Callers therefore see ErrorCode2 3 both for a refused
                    // status and for a file failure.
                    throw new WDDatasException("レコード削除はできません。"){ErrorCode=10304,ErrorCode2=2};
                }
            }catch(Exception ex){
                throw new WDDatasException("データレコードの書込に失敗しました。",ex){ErrorCode=10304,ErrorCode2=3};
            }
        }

        // *******
        // Delete():ファイル書き出し(削除)
        // *******
        public override void Delete()
        {
            // データを削除
            if(base.getRecord() == null){
                // With no record held, Delete only resets the in-memory fields: both codes to zero
                // and both names to null.
                GroupGt[0] = 0;
                GroupGt[1] = 0;
                GroupLt[0] = 0;
                GroupLt[1] = 0;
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
                if( x_IFile == null){
                    // A record without a parent file is likewise only cleared in memory, and the
                    // record itself stays attached.
                    GroupGt[0] = 0;
                    GroupGt[1] = 0;
                    GroupLt[0] = 0;
                    GroupLt[1] = 0;
                    if(Name!= null){
                        Name = null;
                    }
                    if(ShortName!= null){
                        ShortName = null;
                    }
                    return;
                }
            }catch(Exception ex){
                throw new WDDatasException("ISAMファイルが不正です。",ex){ErrorCode=10305,ErrorCode2=1};
            }
            try{
                // A New record has never reached the file, so no file call is made and only the
                // fields are cleared below.
                if(base.getRecord().getRecStat()==DataRecStat_EN.REC_NEW){
                }else if(base.getRecord().getRecStat()==DataRecStat_EN.REC_OLD){
                    // An Old record is deleted from the file through getRecord(), which first
                    // copies the current fields into it. Any other status throws 10305/2, which is
                    // rewrapped as 10305/3, and the fields then keep their values.
                    x_IFile.DeleteRecord(getRecord());
                }else{
                    throw new WDDatasException("レコード削除はできません。"){ErrorCode=10305,ErrorCode2=2};
                }
            }catch(Exception ex){
                throw new WDDatasException("データレコードの書込に失敗しました。",ex){ErrorCode=10305,ErrorCode2=3};
            }
            // データクリア
            GroupGt[0] = 0;
            GroupGt[1] = 0;
            GroupLt[0] = 0;
            GroupLt[1] = 0;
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
            // The fields use 74 of these 100 bytes (2+2+60+10), and getData zero-fills the
            // remaining 26.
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

        /**********************/
        /*setgetデータ処理 */
        /*********************/

        // *******
        // getGroupGt():GroupGt取得
        // *******
        public byte[]  getGroupGt(byte[] inData)
        {
            // A caller's buffer must hold at least 2 bytes; only its first two bytes are
            // overwritten and the same array is returned. Without a buffer a new 2-byte copy is
            // returned, so the internal array is never handed out.
            if(inData != null){
                if(inData.Length <2){
                    throw new WDDatasException("コピー先データ長が短すぎます。"){ErrorCode=10306,ErrorCode2=1};
                }
                try{
                    Buffer.BlockCopy(GroupGt,0,inData,0,2);
                }catch(Exception ex){
                    throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10306,ErrorCode2=2};
                }
                return(inData);
            }else{
                byte[] x_Data = new byte[2];
                try{
                    Buffer.BlockCopy(GroupGt,0,x_Data,0,2);
                }catch(Exception ex){
                    throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10306,ErrorCode2=3};
                }
                return(x_Data);
            }
        }

        // *******
        // getGroupLt():GroupLt取得
        // *******
        public byte[]  getGroupLt(byte[] inData)
        {
            // Same contract as getGroupGt, applied to the minor code and reported under ErrorCode
            // 10307.
            if(inData != null){
                if(inData.Length <2){
                    throw new WDDatasException("コピー先データ長が短すぎます。"){ErrorCode=10307,ErrorCode2=1};
                }
                try{
                    Buffer.BlockCopy(GroupLt,0,inData,0,2);
                }catch(Exception ex){
                    throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10307,ErrorCode2=2};
                }
                return(inData);
            }else{
                byte[] x_Data = new byte[2];
                try{
                    Buffer.BlockCopy(GroupLt,0,x_Data,0,2);
                }catch(Exception ex){
                    throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10307,ErrorCode2=3};
                }
                return(x_Data);
            }
        }

        // *******
        // getName():Name取得
        // *******
        public string getName(string inData)
        {
            // A non-null argument only selects this path, because Remove(0) empties it. So
            // getName("abc") returns Name as stored, without the NUL trimming of the null path.
            if(inData != null){
                // Strings are immutable, so Remove and Insert return new strings; their result
                // holds the name and is returned.
                inData = inData.Remove(0);
                inData = inData.Insert(0,Name ?? "");
                return(inData);
            }else{
                if(Name != null && Name.Length>0){
                    // Stored text comes back with its trailing NUL padding, so the padding is
                    // trimmed. A name not yet set comes back empty.
                    return(Name.Trim('\0'));
                }else{
                    return("");
                }
            }
        }

        // *******
        // getShortName():ShortName取得
        // *******
        public string getShortName(string inData)
        {
            // Same two paths as getName: a non-null argument returns ShortName untrimmed, and null
            // returns it trimmed of NULs or as an empty string.
            if(inData != null){
            inData = inData.Remove(0);
            inData = inData.Insert(0,ShortName ?? "");
                return(inData);
            }else{
                if(ShortName != null && ShortName.Length>0){
                    return(ShortName.Trim('\0'));
                }else{
                    return("");
                }
            }
        }

        // *******
        // setGroupGt():GroupGt設定
        // *******
        public void  setGroupGt(byte[] inData)
        {
            // Only the first two bytes of a longer array are stored, so {1,2,3} stores {1,2}. Null
            // or shorter input is rejected before anything is copied.
            if(inData == null ){
                throw new WDDatasException("分類大が未設定です。"){ErrorCode=10308,ErrorCode2=1};
            }else if(inData.Length<2){
                throw new WDDatasException("分類大が短すぎます。"){ErrorCode=10308,ErrorCode2=2};
            }
            // コピー処理
            try{
                Buffer.BlockCopy(inData,0,GroupGt,0,2);
            }catch(Exception ex){
                throw new WDDatasException("分類大の設定にしパイしました。",ex){ErrorCode=10308,ErrorCode2=3};
            }
            return;
        }

        // *******
        // setGroupLt():GroupLt設定
        // *******
        public void  setGroupLt(byte[] inData)
        {
            // Same checks as setGroupLt's counterpart for the major code: null fails with 10309/1,
            // fewer than two bytes with 10309/2, and longer input is cut to its first two bytes.
            if(inData == null ){
                throw new WDDatasException("分類小が未設定です。"){ErrorCode=10309,ErrorCode2=1};
            }else if(inData.Length<2){
                throw new WDDatasException("分類小が短すぎます。"){ErrorCode=10309,ErrorCode2=2};
            }
            // コピー処理
            try{
                Buffer.BlockCopy(inData,0,GroupLt,0,2);
            }catch(Exception ex){
                throw new WDDatasException("分類小の設定にしパイしました。",ex){ErrorCode=10309,ErrorCode2=3};
            }
            return;
        }

        // *******
        // setName():Name設定
        // *******
        public void  setName(string inData)
        {
            if(inData==null)            throw new WDDatasException("名称が未設定です。"){ErrorCode=10310,ErrorCode2=1};
            // The limit counts two bytes per character against the 60-byte slot. Thirty characters
            // make 60 and pass; 31 make 62 and fail with 10310/2, leaving the old name.
            if(inData.Length*2>60)  throw new WDDatasException("名称が長すぎます。"){ErrorCode=10310,ErrorCode2=2};
            try{
                if(Name != null){
                Name = null;
                }
                Name =  string.Copy(inData);
            }catch(Exception ex){
                throw new WDDatasException("名称の設定に失敗しました。",ex){ErrorCode=10310,ErrorCode2=3};
            }
        }

        // *******
        // setShortName():ShortName設定
        // *******
        public void  setShortName(string inData)
        {
            if(inData==null)            throw new WDDatasException("略称が未設定です。"){ErrorCode=10311,ErrorCode2=1};
            // Two bytes per character against the 10-byte slot allow at most 5 characters. Six
            // characters count as 12 and fail with 10311/2.
            if(inData.Length*2>10)  throw new WDDatasException("略称が長すぎます。"){ErrorCode=10311,ErrorCode2=2};
            try{
                if(ShortName != null){
                ShortName = null;
                }
                ShortName =  string.Copy(inData);
            }catch(Exception ex){
                throw new WDDatasException("略称の設定に失敗しました。",ex){ErrorCode=10311,ErrorCode2=3};
            }
        }
        
        /*****************************/
        /* プライベート型変換処理    */
        /*****************************/
        private byte[]      getData(byte[] inRec)
        {
            // A supplied buffer must hold at least the 74 field bytes. Every call in this class
            // passes null and receives a new 100-byte array.
            if(inRec != null){
                if(inRec.Length < 74){
                    throw new WDDatasException("コピー先データ長が短すぎます。"){ErrorCode=10312,ErrorCode2=1};
                }
            }            
            byte[] x_Rec;
            int    x_Pos;

            try{
                // If":出力先Dataがない"Then "出力先データ設定
                if(inRec == null){
                    // 引数なし
                    x_Rec =  new byte[Length()];
                }else{
                    // 引数あり
                    x_Rec  = inRec;
                }
                // Offsets: major code at 0, minor code at 2, name at 4 for 60 bytes, short name at
                // 64 for 10 bytes.
                x_Pos =  0;
            
                // 共通データ部のコピー
                Buffer.BlockCopy(GroupGt,0,x_Rec,x_Pos,2);
                x_Pos+=2;
                Buffer.BlockCopy(GroupLt,0,x_Rec,x_Pos,2);
                x_Pos+=2;
                
                SyriVan.StringToArray(Name,x_Rec,x_Pos,60);
                x_Pos+=60;
                SyriVan.StringToArray(ShortName,x_Rec,x_Pos,10);
                x_Pos+=10;
                // The remaining 100 - 74 = 26 bytes are set to zero, so a supplied buffer carries
                // no old contents after the fields.
                int x_Rest = Length()-x_Pos;
                for(int i = 0;i< x_Rest;i++)
                {
                    Buffer.SetByte(x_Rec,x_Pos,0);
                    x_Pos++;
                }
            }catch(Exception ex){
                throw new WDDatasException("データのコピーに失敗しました。",ex){ErrorCode=10312,ErrorCode2=2};
            }
            return(x_Rec);
        }

        // *******
        // setData():Rec設定
        // *******
        void  setData(byte[] inRec)
        {
            // The source must be exactly Length() bytes, so a 99-byte or 101-byte block fails with
            // 10313/2. Reading uses the same offsets as getData, and bytes 74 to 99 are ignored.
            int     x_Pos=0;
            
            if(inRec == null){
                throw new WDDatasException("コピー元データが未設定です。"){ErrorCode=10313,ErrorCode2=1};
            }else if(inRec.Length != Length()){
                throw new WDDatasException("コピー元データ長が正しくありません。"){ErrorCode=10313,ErrorCode2=2};
            }
            try{
                // 共通データのコピー
                Buffer.BlockCopy(inRec,x_Pos,GroupGt,0,2);
                x_Pos+=2;
                Buffer.BlockCopy(inRec,x_Pos,GroupLt,0,2);
                x_Pos+=2;
                // The codes are already overwritten by this point, so a failure while reading the
                // names leaves new codes alongside the old or null names.
                if(Name != null){
                    Name = null;
                }
                Name = SyriVan.ArrayToString(inRec,x_Pos,60);
                x_Pos+=60;
                if(ShortName != null){
                    ShortName = null;
                }
                ShortName = SyriVan.ArrayToString(inRec,x_Pos,10);
                x_Pos+=10;
                return;
            }catch (Exception ex){
                throw new WDDatasException("データの設定に失敗しました。",ex){ErrorCode=10313,ErrorCode2=3};
            }
        }

        protected override void Dispose(bool p_disposing)
        {
            // On an explicit dispose the code arrays are dropped, and the finally makes the base
            // Dispose run even if that step throws. With false, only the base Dispose runs.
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
