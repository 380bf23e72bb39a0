/*
 * Holds one meaning of a word as a list of classification groups that share one WordID, MeanNo,
 * Speech, Rank, Mean and Example. It converts each group to and from a fixed-layout DataRecord:
 * 1000 bytes when the group's MeanFlg is 0 (text fields included), 20 bytes otherwise. Groups
 * arrive from records through setRecord, which the record constructor calls, or through setGroup
 * and MergeMean, and all of them pass through addMeanGrp, which drops duplicates and re-sorts the
 * list with a comparer shared by every instance. getRecord rebuilds a group's bytes into the
 * record it came from, and Write and Delete use that record's parent ISAM file to add, update or
 * remove it. Index-based members check the list count and range first, and the parameterless
 * overrides act on index 0.
 */
namespace WDDatas {
using System;
using System.Collections.Generic;

using PrivaDor;

// ------------------------------------------------------------ //
// 意味レコードクラス
// ------------------------------------------------------------ //
public class WDMean : WDRec {
	/// <summary>
	/// The first constructor that finds this null creates it, and every instance then shares it.
	/// addMeanGrp uses it both to detect duplicate groups and to sort the list, so its ordering
	/// decides which group each index refers to.
	/// </summary>
	private static WDMeanGrpComparer WDMeanGrpComp = null;

	// ---------------------------------------------------------- //
	// メンバ変数
	// ---------------------------------------------------------- //
	private int			WordID;
	/// <summary>
	/// WordID and MeanNo are the key shared by every group of this instance. Once the list is
	/// non-empty, setRecord and MergeMean refuse input whose pair differs, and Delete resets both
	/// to 0 when the last group is removed.
	/// </summary>
	private int			MeanNo;
	/// <summary>
	/// The list is re-sorted by the shared comparer after each add, so an index stays valid only
	/// until the next addMeanGrp or Delete.
	/// </summary>
	private List<WDMeanGroup>	MeanGroup;
	/// <summary>
	/// Speech, Rank, Mean and Example are single values for the whole instance. getRecord writes
	/// the same four into every flag-0 group's 1000-byte record, and setRecord overwrites them from
	/// each flag-0 record it reads.
	/// </summary>
	private byte		Speech;
	private int			Rank;
	private string		Mean;
	private string		Example;


	// ---------------------------------------------------------- //
	// コンストラクタ
	// ---------------------------------------------------------- //
	public
	WDMean(DataRecord inRec) {
		// ErrorCode names the method and ErrorCode2 the failing step.
		WDDatasException	v_Ex = null;

		// On any failure, including the length check below, the base is disposed and then the
		// exception is rethrown unchanged.
		try {
			//--------------------------
			// WDMeanGroup比較用インスタンス作成
			//--------------------------
			if ( WDMeanGrpComp == null ) {
				// Both constructors run this check, so addMeanGrp never meets a null comparer once
				// any instance has been built.
				WDMeanGrpComp = new WDMeanGrpComparer();
			}
		
			//--------------------------
			// 初期化
			//--------------------------
			WordID = 0;
			MeanNo = 0;
			MeanGroup = new List<WDMeanGroup>();
			Speech = 0;
			Rank = 0;
			// This clears the base's record through WDRec's own setRecord, not through the
			// override in this class, which throws on null.
			base.setRecord(null);

			// ------------------------------------------------------ //
			// 与えられたデータ取得
			// ------------------------------------------------------ //
			if ( inRec != null ) {
				// ---------------------------------------------- //
				// データ長チェック
				// ---------------------------------------------- //
				if ( inRec.getDataLength() != 1000 && 
					inRec.getDataLength() != 20 ) {
					// Only the two lengths a meaning record can have get past this check.
					// setRecord later checks the length again against the flag it reads from the
					// bytes.
					v_Ex = new WDDatasException(
						"データレコードが意味データではありません。");
					v_Ex.ErrorCode = 10201;
					v_Ex.ErrorCode2 = 1;
					throw v_Ex;
				}
				
				// ---------------------------------------------- //
				// データ設定
				// ---------------------------------------------- //
				try {
					// Any exception from setRecord, including its own WDDatasException, is wrapped
					// here with ErrorCode2 2, so setRecord's code is found in the inner exception.
					this.setRecord(inRec);
				}
				catch ( Exception v_Ex3 ) {
					v_Ex = new WDDatasException(
						"データ設定でエラーが発生しました。",
						v_Ex3);
					v_Ex.ErrorCode = 10201;
					v_Ex.ErrorCode2 = 2;
					throw v_Ex;
				}
			}
		}
		catch {
			// base.Dispose calls WDRec's version directly, so this class's heapFree is not run for
			// a partly built instance.
			base.Dispose(true);
			throw;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// 新規追加用コンストラクタ
	// ---------------------------------------------------------- //
	public
	WDMean() {
		// Builds an empty meaning with no groups. Callers fill it with setWordID, setMeanNo,
		// setGroup and the text setters before calling getRecord.
		try {
			//--------------------------
			// WDMeanGroup比較用インスタンス作成
			//--------------------------
			if ( WDMeanGrpComp == null ) {
				WDMeanGrpComp = new WDMeanGrpComparer();
			}
		
			//--------------------------
			// 初期化
			//--------------------------
			WordID = 0;
			MeanNo = 0;
			MeanGroup = new List<WDMeanGroup>();
			Speech = 0;
			Rank = 0;
			base.setRecord(null);
		}
		catch {
			base.Dispose(true);
			throw;
		}
	}


	// ---------------------------------------------------------- //
	// 文字列データのメモリ開放
	// ---------------------------------------------------------- //
	private void
	heapFree() {
		// Releases what each group holds: both two-byte arrays are dropped and the group is
		// disposed if it implements IDisposable. The list itself is not cleared, so the emptied
		// groups stay in it.
		WDMeanGroup	v_Gr = null;
	
		for ( int i = 0; i < MeanGroup.Count; i++ ) {
			v_Gr = MeanGroup[i];
			if ( v_Gr != null ) {
				// -------------------------------------- //
				// Byte配列解除
				// -------------------------------------- //
				if ( v_Gr.GroupGt != null ) {
					v_Gr.GroupGt = null;
				}
				if ( v_Gr.GroupLt != null ) {
					v_Gr.GroupLt = null;
				}
			
				// -------------------------------------- //
				// Object解除
				// -------------------------------------- //
				if( v_Gr as IDisposable != null) { 
					((IDisposable)v_Gr).Dispose(); 
				}
			}
		}
		
		// ---------------------------------------------- //
		// 要素解除
		// ---------------------------------------------- //
		if( MeanGroup as IDisposable != null) { 
			((IDisposable)MeanGroup).Dispose(); 
		}
	}


	// ---------------------------------------------------------- //
	// データレコード取得
	// ---------------------------------------------------------- //
	public DataRecord
	getRecord(int inIdx) {
		// Serialises group inIdx into the record it owns. The layout, in order, is WordID 4,
		// MeanNo 4, MeanFlg 4, GroupGt 2, GroupLt 2 and GroupRank 4, which makes the 20-byte form.
		// The 1000-byte form adds Speech 1, Rank 4, Mean 500, Example 400 and 75 zero bytes:
		// 20+1+4+500+400+75 = 1000.
		int							v_Ptr;
		byte[]						v_Buf = null;
		WDMeanGroup		v_MeanGrp = null;
		DataRecord					v_Rec = null;
		WDDatasException			v_Ex = null;
		WDDatasException			v_Ex2 = null;

		// ---------------------------------------------------------- //
		// 意味データ無し
		// ---------------------------------------------------------- //
		if ( MeanGroup.Count == 0 ) {
			v_Ex = new WDDatasException(
				"意味データが存在しません。");
			v_Ex.ErrorCode = 10202;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		
		// ---------------------------------------------------------- //
		// インデックスチェック
		// ---------------------------------------------------------- //
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex2 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex2.ErrorCode = 10202;
			v_Ex2.ErrorCode2 = 2;
			throw v_Ex2;
		}
		
		// ---------------------------------------------------------- //
		// データレコードインスタンス作成
		// ---------------------------------------------------------- //
		try {
			// ------------------------------------------------------ //
			// 意味グループ取得
			// ------------------------------------------------------ //
			v_MeanGrp = MeanGroup[inIdx];
			
			// ------------------------------------------------------ //
			// DataRecordインスタンス作成
			// ------------------------------------------------------ //
			v_Rec = v_MeanGrp.DataRec;
			// The record the group was read from is reused, so its file and status carry over to
			// Write; a group made by setGroup gets a new record here and keeps it.
			if ( v_Rec == null ) {
				v_Rec = new DataRecord();
				v_MeanGrp.DataRec = v_Rec;
			}
			
			// ------------------------------------------------------ //
			// データ取得
			// テキスト辞書ありの場合1000バイト
			// テキスト辞書なしの場合20バイト
			// ------------------------------------------------------ //
			if ( v_MeanGrp.MeanFlg == 0 ) {
				// Flag 0 selects the 1000-byte form, and every other flag value, negative ones
				// included, selects 20 bytes, matching DataLength and RecLength.
				v_Buf = new byte[1000];
			}
			else {
				v_Buf = new byte[20];
			}
			
			// ------------------------------------------------------ //
			// 単語ID
			// ------------------------------------------------------ //
			v_Ptr = 0;
			// Offsets are advanced by hand after each field, so a field added or resized here must
			// also be changed in setRecord, which reads the same offsets.
			SyriVan.Int32ToArray(WordID, v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;
			
			// ------------------------------------------------------ //
			// 意味No
			// ------------------------------------------------------ //
			SyriVan.Int32ToArray(MeanNo, v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;
			
			// ------------------------------------------------------ //
			// 意味フラグ
			// ------------------------------------------------------ //
			SyriVan.Int32ToArray(v_MeanGrp.MeanFlg, v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;
			
			// ------------------------------------------------------ //
			// 分類大
			// ------------------------------------------------------ //
			Buffer.BlockCopy(
				v_MeanGrp.GroupGt, 0,
				v_Buf, v_Ptr,
				2);
			// setGroup and setRecord store exactly two bytes in GroupGt and GroupLt, which is what
			// each BlockCopy here reads.
			v_Ptr = v_Ptr + 2;
			
			// ------------------------------------------------------ //
			// 分類小
			// ------------------------------------------------------ //
			Buffer.BlockCopy(
				v_MeanGrp.GroupLt, 0,
				v_Buf, v_Ptr,
				2);
			v_Ptr = v_Ptr + 2;
			
			// ------------------------------------------------------ //
			// 分類ランク
			// ------------------------------------------------------ //
			SyriVan.Int32ToArray(
				v_MeanGrp.GroupRank,
				v_Buf, v_Ptr);
			// v_Ptr is now 20, the full size of the bare form, so groups with a non-zero flag get
			// nothing more.
			v_Ptr = v_Ptr + 4;
			
			// ------------------------------------------------------ //
			// 残りのデータは意味フラグにより分岐
			// ------------------------------------------------------ //
			if ( v_MeanGrp.MeanFlg == 0 ) {
				// -------------------------------------------------- //
				// テキスト辞書ありの場合
				// -------------------------------------------------- //
				
				// -------------------------------------------------- //
				//  品詞
				// -------------------------------------------------- //
				v_Buf[v_Ptr] = Speech;
				// From offset 20 the layout is Speech at 20, Rank at 21 to 24, Mean at 25 to 524,
				// Example at 525 to 924 and padding at 925 to 999.
				v_Ptr = v_Ptr + 1;
				
				// -------------------------------------------------- //
				// ランク
				// -------------------------------------------------- //
				SyriVan.Int32ToArray(Rank,
					v_Buf, v_Ptr);
				v_Ptr = v_Ptr + 4;
				
				// -------------------------------------------------- //
				// 意味
				// -------------------------------------------------- //
				SyriVan.StringToArray(Mean, v_Buf, v_Ptr, 500);
				// The 500 passed here is the field width, the same width ArrayToString reads back
				// in setRecord. setMean rejects strings whose doubled length would exceed it.
				v_Ptr = v_Ptr + 500;
				
				// -------------------------------------------------- //
				// 用例
				// -------------------------------------------------- //
				SyriVan.StringToArray(Example, v_Buf, v_Ptr, 400);
				v_Ptr = v_Ptr + 400;
				
				// -------------------------------------------------- //
				// 空き領域
				// -------------------------------------------------- //
				for ( int i = 0; i < 75; i++ ) {
					// When the padding loop ends, v_Ptr is 1000, equal to the buffer length passed
					// to setData.
					Buffer.SetByte(v_Buf, v_Ptr, 0);
					v_Ptr = v_Ptr + 1;
				}
				
				// -------------------------------------------------- //
				// データレコード設定
				// -------------------------------------------------- //
				v_Rec.setData(v_Buf, 1000);
			}
			else {
				// -------------------------------------------------- //
				// テキスト辞書なしの場合
				// -------------------------------------------------- //
				v_Rec.setData( v_Buf, 20);
			}

			v_Buf = null;
			
			// The returned object is the group's own record, not a new one, and Write and Delete
			// hand this same object to the ISAM file.
			return v_Rec;
		}
		catch ( Exception v_Ex3 ) {
			if ( v_Buf != null ) {
				v_Buf = null;
			}
			
			// Any failure while filling the buffer, for example a null classification array
			// reaching BlockCopy, is reported as ErrorCode2 3 with the cause inside.
			v_Ex2 = new WDDatasException(
				"データレコード取得でエラーが発生しました。",
				v_Ex3);
			v_Ex2.ErrorCode = 10202;
			v_Ex2.ErrorCode2 = 3;
			throw v_Ex2;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// データレコード取得
	// ---------------------------------------------------------- //
	public
	override DataRecord getRecord() {
		// Index 0 is the first group in comparer order, which need not be the first group added.
		return getRecord(0);
	}
	
	
	// ---------------------------------------------------------- //
	// データレコード設定
	// ---------------------------------------------------------- //
	public
	override void
	setRecord(DataRecord inRec) {
		// Reads one record into a new group and merges it in. Once any group exists, the record's
		// WordID and MeanNo must match those already held. The group is added unless the comparer
		// finds a duplicate, and only an added group takes inRec as its record and, for flag 0,
		// fills Speech, Rank, Mean and Example. A duplicate record is ignored without error.
		int							v_Ptr;
		int							v_WordID;
		int							v_MeanNo;
		byte[]						v_Buf = null;
		WDMeanGroup		v_MeanGrp = null;
		WDDatasException			v_Ex = null;
		WDDatasException			v_Ex2 = null;
		WDDatasException			v_Ex3 = null;
		WDDatasException			v_Ex4 = null;
		WDDatasException			v_Ex5 = null;
		WDDatasException			v_Ex6 = null;

		// ---------------------------------------------------------- //
		// 入力データチェック
		// ---------------------------------------------------------- //
		if ( inRec == null ) {
			v_Ex = new WDDatasException(
				"入力データレコードが設定されていません。");
			v_Ex.ErrorCode = 10203;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		
		// ---------------------------------------------------------- //
		//  データ設定
		// ---------------------------------------------------------- //
		try {
			// ------------------------------------------------------ //
			// 入力データの取得
			// ------------------------------------------------------ //
			v_Buf = inRec.getData(null);
			// This checks the length of the returned array. The flag-specific check further down
			// uses getDataLength on the record instead.
			if ( v_Buf.Length != 1000 &&
				v_Buf.Length != 20 ) {
				v_Ex2 = new WDDatasException(
					"コピー元データ長が正しくありません。");
				v_Ex2.ErrorCode = 10203;
				v_Ex2.ErrorCode2 = 2;
				throw v_Ex2;
			}
		
			// ------------------------------------------------------ //
			// 送られてきたデータの単語ID
			// ------------------------------------------------------ //
			v_Ptr = 0;
			// For example, a first record with WordID 7 and MeanNo 2 sets the key; a later one
			// with WordID 7 and MeanNo 3 throws with ErrorCode2 3, which is rethrown wrapped as 6.
			v_WordID = SyriVan.ArrayToInt32(v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;
			v_MeanNo = SyriVan.ArrayToInt32(v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;

			// ------------------------------------------------------ //
			// 意味データが既に1件以上登録されている場合は
			// 意味Noチェック
			// ------------------------------------------------------ //
			if ( MeanGroup.Count != 0 ) {
				if ( v_WordID != this.WordID || v_MeanNo != this.MeanNo ) {
					v_Ex3 = new WDDatasException(
						"該当する意味データではありません。");
					v_Ex3.ErrorCode = 10203;
					v_Ex3.ErrorCode2 = 3;
					throw v_Ex3;
				}
			}

			// ------------------------------------------------------ //
			// グループ情報設定
			// ------------------------------------------------------ //
			this.WordID = v_WordID;
			this.MeanNo = v_MeanNo;
			
			// --------------------------------------- //
			// WDMeanGroupインスタンス作成
			// --------------------------------------- //
			v_MeanGrp = new WDMeanGroup();

			// ------------------------------------------------------ //
			// MeanFlg
			// ------------------------------------------------------ //
			v_MeanGrp.MeanFlg = SyriVan.ArrayToInt32(v_Buf, v_Ptr);
			v_Ptr = v_Ptr + 4;
			
			// ------------------------------------------------------ //
			// 分類大
			// ------------------------------------------------------ //
			v_MeanGrp.GroupGt = new byte[2];
			Buffer.BlockCopy(v_Buf, v_Ptr, v_MeanGrp.GroupGt,
				0, 2);
			v_Ptr = v_Ptr + 2;

			// ------------------------------------------------------ //
			// 分類小
			// ------------------------------------------------------ //
			v_MeanGrp.GroupLt = new byte[2];
			Buffer.BlockCopy(v_Buf, v_Ptr, v_MeanGrp.GroupLt,
				0, 2);
			v_Ptr = v_Ptr + 2;

			// ------------------------------------------------------ //
			// 分類ランク
			// ------------------------------------------------------ //
			v_MeanGrp.GroupRank = SyriVan.ArrayToInt32(v_Buf, v_Ptr);
			// v_Ptr is now 20, where the flag-0 fields begin.
			v_Ptr = v_Ptr + 4;

			// ------------------------------------------------------ //
			// 意味グループリストに追加
			// ------------------------------------------------------ //
			if ( addMeanGrp(v_MeanGrp) == 0 ) {
				// -------------------------------------------- //
				// DataRecord設定
				// -------------------------------------------- //
				v_MeanGrp.DataRec = inRec;
		
				// -------------------------------------------- //
				// データ長チェック(辞書情報ありの場合)
				// -------------------------------------------- //
				if ( v_MeanGrp.MeanFlg > 0 ) {
					// ---------------------------------------- //
					// 辞書情報がない場合はデータ長が20バイト
					// 辞書情報がある場合は1000バイト
					// ---------------------------------------- //
					if ( inRec.getDataLength() != 20 ) {
						// A flag above 0 needs a 20-byte record and any other flag a 1000-byte
						// one. The constructor's earlier check only confirmed that the length was
						// one of the two.
						v_Ex4 = new WDDatasException(
							"データ長が正しくありません。");
						v_Ex4.ErrorCode = 10203;
						v_Ex4.ErrorCode2 = 4;
						throw v_Ex4;
					}
				}
				else {
					if ( inRec.getDataLength() != 1000 ) {
						v_Ex5 = new WDDatasException(
							"データ長が正しくありません。");
						v_Ex5.ErrorCode = 10203;
						v_Ex5.ErrorCode2 = 5;
						throw v_Ex5;
					}
				
					// ---------------------------------------- //
					// データバッファから情報を取得していく
					// ---------------------------------------- //
					
					// ---------------------------------------- //
					// 品詞
					// ---------------------------------------- //
					this.Speech = v_Buf[v_Ptr];
					v_Ptr = v_Ptr + 1;
					
					// ---------------------------------------- //
					// ランク
					// ---------------------------------------- //
					this.Rank = SyriVan.ArrayToInt32(v_Buf, v_Ptr);
					v_Ptr = v_Ptr + 4;
					
					// ---------------------------------------- //
					// 意味
					// ---------------------------------------- //
					if ( Mean != null ) {
						Mean = null;
					}
					// Mean is rebuilt from the 500-byte field at offset 25, and Example below from
					// the 400-byte field at offset 525.
					this.Mean = SyriVan.ArrayToString(v_Buf, v_Ptr, 500);
					v_Ptr = v_Ptr + 500;
					
					// ---------------------------------------- //
					// 用例
					// ---------------------------------------- //
					if ( Example != null ) {
						Example = null;
					}
					this.Example = SyriVan.ArrayToString(v_Buf, v_Ptr, 400);
					v_Ptr = v_Ptr + 400;
				}
			}
		}
		catch ( Exception v_Ex8 ) {
			// Every failure inside the try, including the checks with ErrorCode2 2 to 5, lands
			// here and is rethrown with ErrorCode2 6 and the original as the inner exception. Only
			// the null check above reaches the caller as ErrorCode2 1.
			v_Ex6 = new WDDatasException(
				"データレコード設定時にエラーが発生しました。", v_Ex8);
			v_Ex6.ErrorCode = 10203;
			v_Ex6.ErrorCode2 = 6;
			throw v_Ex6;
		}
		finally {
			// ------------------------------------------------------ //
			// buffer解放
			// ------------------------------------------------------ //
			if ( v_Buf != null ) {
				v_Buf = null;
			}
		}
	}


	// ---------------------------------------------------------- //
	// 意味データ書込(Overload)
	// ---------------------------------------------------------- //
	public void
	Write(int inIdx) {
		// Writes group inIdx back to the ISAM file its record belongs to. The group needs a record
		// and that record needs a parent file; when either is missing the method returns without
		// writing anything.
		DataRecord					v_Rec = null;
		WDDatasException			v_Ex = null;
		WDDatasException			v_Ex2 = null;
		WDDatasException			v_Ex3 = null;
		FIsam						v_File = null;
		WDDatasException			v_Ex4 = null;

		// ---------------------------------------------------------- //
		// 念のため各種データチェック
		// ---------------------------------------------------------- //
		if ( MeanGroup.Count == 0 ) {
			v_Ex = new WDDatasException(
				"意味データが存在しません。");
			v_Ex.ErrorCode = 10204;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex2 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex2.ErrorCode = 10204;
			v_Ex2.ErrorCode2 = 2;
			throw v_Ex2;
		}
		// A group with no record yet, one added through setGroup and never passed to getRecord, is
		// silently not written.
		if ( MeanGroup[inIdx].DataRec == null ) {
			return;
		}
		
		// ---------------------------------------------------------- //
		// データ書込
		// ---------------------------------------------------------- //
		try {
			//-------------------------
			// ISAMファイル取得
			//-------------------------
			v_File = (FIsam)(MeanGroup[inIdx].DataRec.getParentFile());
			if ( v_File == null ) {
				return;
			}
		}
		catch ( Exception v_Ex6 ) {
			v_Ex4 = new WDDatasException(
				"ISAMファイルが不正です。", v_Ex6);
			v_Ex4.ErrorCode = 10204;
			v_Ex4.ErrorCode2 = 3;
			throw v_Ex4;
		}
		
		// ---------------------------------------------------------- //
		// データ取得
		// ---------------------------------------------------------- //
		try {
			// getRecord refills the group's own record with the current field values, so the
			// status read next is that existing record's status.
			v_Rec = getRecord(inIdx);
			// NEW means a new record and is added; OLD means an existing one and is rewritten.
			// Any other status throws.
			if ( v_Rec.getRecStat() == DataRecStat_EN.REC_NEW ) {
				// -------------------------------------- //
				// データ追加
				// -------------------------------------- //
				v_File.AddRecord(v_Rec);
			}
			else if ( v_Rec.getRecStat() == DataRecStat_EN.REC_OLD ) {
				// -------------------------------------- //
				// 上書き
				// -------------------------------------- //
				v_File.UpdateRecord(v_Rec);
			}
			else {
				// This is thrown inside the try, so callers see it wrapped as ErrorCode2 5 with
				// this exception inside.
				v_Ex3 = new WDDatasException(
					"レコード書込はできません。");
				v_Ex3.ErrorCode = 10204;
				v_Ex3.ErrorCode2 = 4;
				throw v_Ex3;
			}
		}
		catch ( Exception v_Ex7 ) {
			v_Ex4 = new WDDatasException(
				"データレコードの書込に失敗しました。", v_Ex7);
			v_Ex4.ErrorCode = 10204;
			v_Ex4.ErrorCode2 = 5;
			throw v_Ex4;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// データ書込(Override)
	// ---------------------------------------------------------- //
	public
	override void Write() {
		// Writes only the first group in sorted order; other groups need Write(inIdx).
		Write(0);
	}
	
	
	// ---------------------------------------------------------- //
	// 意味データ削除(Overload)
	// ---------------------------------------------------------- //
	public void
	Delete(int inIdx) {
		// Removes group inIdx, first from the ISAM file when its record is already stored there
		// (status OLD and a parent file is present), then from the list. A record with any other
		// status, or with no file, is only disposed, so deleting an unsaved group does not touch
		// the file.
		WDDatasException			v_Ex = null;
		WDDatasException			v_Ex2 = null;
		DataRecord					v_Rec = null;
		FIsam						v_File = null;
		WDDatasException			v_Ex3 = null;

		// ---------------------------------------------------------- //
		// 念のため各種データチェック
		// ---------------------------------------------------------- //
		if ( MeanGroup.Count == 0 ) {
			v_Ex = new WDDatasException(
				"意味データが存在しません。");
			v_Ex.ErrorCode = 10205;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex2 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex2.ErrorCode = 10205;
			v_Ex2.ErrorCode2 = 2;
			throw v_Ex2;
		}
		
		// ---------------------------------------------------------- //
		// DataISAMファイル削除
		// ---------------------------------------------------------- //
		try {
			v_Rec = MeanGroup[inIdx].DataRec;
			if ( v_Rec != null ) {
				v_File = (FIsam)(v_Rec.getParentFile());
				if ( v_File != null &&
					v_Rec.getRecStat() == DataRecStat_EN.REC_OLD ) {
					// getRecord refills and returns the same object held in v_Rec, so the file
					// receives that record with up-to-date bytes before it is disposed.
					v_File.DeleteRecord(getRecord(inIdx));
				}
				if ( v_Rec as IDisposable != null ) {
					((IDisposable)v_Rec).Dispose();
				}
			}
		}
		catch( Exception v_Ex5 ) {
			v_Ex3 = new WDDatasException(
				"ISAMデータ削除に失敗しました。", v_Ex5);
			v_Ex3.ErrorCode = 10205;
			v_Ex3.ErrorCode2 = 3;
			throw v_Ex3;
		}

		// ---------------------------------------------------------- //
		// 本体解放
		// ---------------------------------------------------------- //
		try {
			//-------------------------
			// Byte配列解除
			//-------------------------
			if ( MeanGroup[inIdx].GroupGt != null ) {
				// If the file step threw, the method has already left through the catch above and
				// the group stays in the list.
				MeanGroup[inIdx].GroupGt = null;
			}
			if ( MeanGroup[inIdx].GroupLt != null ) {
				MeanGroup[inIdx].GroupLt = null;
			}
			
			//-------------------------
			// 該当要素削除
			//-------------------------
			if ( MeanGroup[inIdx] as IDisposable != null ) {
				((IDisposable)MeanGroup[inIdx]).Dispose();
			}
			// After this removal, later groups shift down by one index.
			MeanGroup.RemoveAt(inIdx);
			
			// With the list empty, the key and texts are reset so the next setRecord accepts any
			// WordID and MeanNo. Speech and Rank keep their values.
			if ( MeanGroup.Count == 0 ) {
				//-------------------------
				// 全要素削除の場合は共通部分を初期化
				//-------------------------
				WordID = 0;
				MeanNo = 0;
				if ( Mean != null ) {
					Mean = null;
				}
				if ( Example != null ) {
					Example = null;
				}
			}
		}
		catch ( Exception v_Ex5 ) {
			v_Ex2 = new WDDatasException(
				"データ削除に失敗しました。", v_Ex5);
			v_Ex2.ErrorCode = 10205;
			v_Ex2.ErrorCode2 = 4;
			throw v_Ex2;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// データ削除(Override)
	// ---------------------------------------------------------- //
	public
	override void Delete() {
		Delete(0);
	}
	

	// ---------------------------------------------------------- //
	// データ領域長取得
	// ---------------------------------------------------------- //
	public int
	DataLength(int inIdx) {
		// Unlike getRecord, this returns 0 for an empty list or a bad index instead of throwing.
		int	v_Len;
		
		if ( MeanGroup.Count == 0 ) {
			v_Len = 0;
		}
		else if ( inIdx < 0 || MeanGroup.Count <= inIdx ) {
			v_Len = 0;
		}
		else if ( MeanGroup[inIdx].MeanFlg == 0 ) {
			v_Len = 1000;
		}
		else {
			v_Len = 20;
		}
		
		return v_Len;
	}


	// ---------------------------------------------------------- //
	// レコード長取得
	// ---------------------------------------------------------- //
	public int
	RecLength(int inIdx) {
		int	v_Len;
		
		if ( MeanGroup.Count == 0 ) {
			v_Len = 0;
		}
		else if ( inIdx < 0 || MeanGroup.Count <= inIdx ) {
			v_Len = 0;
		}
		else if ( MeanGroup[inIdx].MeanFlg == 0 ) {
			// The header length is added to the data length. For example, if getHeaderLength
			// returned 16, a flag-0 group would give 1016 and a bare group 36.
			v_Len = DataRecord.getHeaderLength() + 1000;
		}
		else {
			v_Len = DataRecord.getHeaderLength() + 20;
		}
		
		return v_Len;
	}


	// ---------------------------------------------------------- //
	// レコード長取得(Override)
	// ---------------------------------------------------------- //
	public
	override int RecLength() {
		// This measures index 0, so an empty instance reports 0.
		return RecLength(0);
	}


	// ---------------------------------------------------------- //
	// 単語ID取得
	// ---------------------------------------------------------- //
	public int
	getWordID() {
		return WordID;
	}
	
	
	// ---------------------------------------------------------- //
	// 意味No取得
	// ---------------------------------------------------------- //
	public int
	getMeanNo() {
		return MeanNo;
	}

	// ---------------------------------------------------------- //
	// 分類情報取得
	// ---------------------------------------------------------- //
	public
	WDMeanGroup getGroup(int inIdx) {
		// Returns a copy of group inIdx with its own two-byte arrays and no record, so changing
		// the copy leaves the stored group untouched. An empty list returns null instead of
		// throwing, while a bad index on a non-empty list throws.
		WDMeanGroup		v_MeanGrp;
		WDMeanGroup		v_Copy = null;
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		
		//--------------------------
		// 情報数チェック
		//--------------------------
		if ( MeanGroup.Count == 0 ) {
			v_MeanGrp = null;
		} else {
			//--------------------------
			// インデックスチェック
			//--------------------------
			if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
				v_Ex2 = new WDDatasException(
					"インデックスの指定が不正です。");
				v_Ex2.ErrorCode = 10211;
				v_Ex2.ErrorCode2 = 1;
				throw v_Ex2;
			}
			
			//-------------------------
			// 分類情報設定
			//-------------------------
			try {
				v_MeanGrp = MeanGroup[inIdx];
				v_Copy = new WDMeanGroup();
				v_Copy.MeanFlg = v_MeanGrp.MeanFlg;
				v_Copy.GroupGt = new byte[2];
				Buffer.BlockCopy(v_MeanGrp.GroupGt, 0,
					v_Copy.GroupGt, 0, 2);
				v_Copy.GroupLt = new byte[2];
				Buffer.BlockCopy(v_MeanGrp.GroupLt, 0,
					v_Copy.GroupLt, 0, 2);
				v_Copy.GroupRank = v_MeanGrp.GroupRank;
				v_Copy.DataRec = null;
			}
			catch ( Exception v_Ex4 ) {
				v_Ex = new WDDatasException(
					"分類取得時にエラーが発生しました。", v_Ex4);
				v_Ex.ErrorCode = 10211;
				v_Ex.ErrorCode2 = 2;
				throw v_Ex;
			}
		}

		return v_Copy;
	}


	// ---------------------------------------------------------- //
	// 意味フラグ取得
	// ---------------------------------------------------------- //
	public int
	getMeanFlg(int inIdx) {
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;
		int						v_Rc;
		
		//--------------------------
		// 情報数チェック
		//--------------------------
		if ( MeanGroup.Count == 0 ) {
			// Unlike DataLength, an empty list or a bad index throws here.
			v_Ex2 = new WDDatasException(
				"分類情報がありません。");
			v_Ex2.ErrorCode = 10212;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		
		//--------------------------
		// インデックスチェック
		//--------------------------
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex3 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex3.ErrorCode = 10212;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 意味フラグ設定
		//-------------------------
		try {
			v_Rc = MeanGroup[inIdx].MeanFlg;
		}
		catch ( Exception v_Ex5 ) {
			v_Ex = new WDDatasException(
				"意味フラグ取得時にエラーが発生しました。", v_Ex5);
			v_Ex.ErrorCode = 10212;
			v_Ex.ErrorCode2 = 3;
			throw v_Ex;
		}
		
		return v_Rc;
	}
	
	
	// ---------------------------------------------------------- //
	// 分類大取得
	// ---------------------------------------------------------- //
	public byte[]
	getGroupGt(int inIdx, byte[] inData) {
		// Copies two bytes into inData when it is given (throwing if shorter than two), otherwise
		// into a new two-byte array, and returns the array that was filled.
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;
		WDDatasException		v_Ex4 = null;
		WDDatasException		v_Ex5 = null;
		byte[]					v_Rc = null;

		//--------------------------
		// 情報数チェック
		//--------------------------
		if ( MeanGroup.Count == 0 ) {
			v_Ex2 = new WDDatasException(
				"分類情報がありません。");
			v_Ex2.ErrorCode = 10206;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		
		//--------------------------
		// インデックスチェック
		//--------------------------
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex3 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex3.ErrorCode = 10206;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 分類大設定
		//-------------------------
		try {
			//-------------------------
			// バッファ作成
			//-------------------------
			if ( inData != null ) {
				// When the caller's buffer is longer than two bytes, only its first two bytes are
				// overwritten.
				if ( inData.Length < 2 ) {
					v_Ex4 = new WDDatasException(
						"コピー先データ長が短すぎます。");
					v_Ex4.ErrorCode = 10206;
					v_Ex4.ErrorCode2 = 3;
					throw v_Ex4;
				}
				v_Rc = inData;
			}
			else {
				v_Rc = new byte[2];
			}
			Buffer.BlockCopy(MeanGroup[inIdx].GroupGt, 0,
				v_Rc, 0, 2);
		}
		catch ( Exception v_Ex7 ) {
			// The short-buffer exception above is thrown inside this try, so it reaches the caller
			// wrapped with ErrorCode2 4.
			v_Ex5 = new WDDatasException(
				"データのコピーに失敗しました。", v_Ex7);
			v_Ex5.ErrorCode = 10206;
			v_Ex5.ErrorCode2 = 4;
			throw v_Ex5;
		}
	
		return v_Rc;
	}
	
	
	// ---------------------------------------------------------- //
	// 分類小取得
	// ---------------------------------------------------------- //
	public byte[]
	getGroupLt(int inIdx, byte[] inData) {
		// Same contract as getGroupGt, applied to GroupLt: a given buffer of at least two bytes is
		// filled and returned, and null gets a new two-byte array.
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;
		WDDatasException		v_Ex4 = null;
		WDDatasException		v_Ex5 = null;
		byte[]					v_Rc = null;

		//--------------------------
		// 情報数チェック
		//--------------------------
		if ( MeanGroup.Count == 0 ) {
			v_Ex2 = new WDDatasException(
				"分類情報がありません。");
			v_Ex2.ErrorCode = 10207;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		
		//--------------------------
		// インデックスチェック
		//--------------------------
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex3 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex3.ErrorCode = 10207;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 分類小設定
		//-------------------------
		try {
			//-------------------------
			// バッファ作成
			//-------------------------
			if ( inData != null ) {
				if ( inData.Length < 2 ) {
					v_Ex4 = new WDDatasException(
						"コピー先データ長が短すぎます。");
					v_Ex4.ErrorCode = 10207;
					v_Ex4.ErrorCode2 = 3;
					throw v_Ex4;
				}
				v_Rc = inData;
			}
			else {
				v_Rc = new byte[2];
			}
			Buffer.BlockCopy(MeanGroup[inIdx].GroupLt, 0,
				v_Rc, 0, 2);
		}
		catch ( Exception v_Ex7 ) {
			// Both a short buffer, wrapped from inside the try, and any copy failure reach the
			// caller with ErrorCode2 3.
			v_Ex5 = new WDDatasException(
				"データのコピーに失敗しました。", v_Ex7);
			v_Ex5.ErrorCode = 10207;
			v_Ex5.ErrorCode2 = 3;
			throw v_Ex5;
		}
	
		return v_Rc;
	}
	
	
	// ---------------------------------------------------------- //
	// 分類ランク取得
	// ---------------------------------------------------------- //
	public int
	getGroupRank(int inIdx) {
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;
		int						v_Rc;
		
		//--------------------------
		// 情報数チェック
		//--------------------------
		if ( MeanGroup.Count == 0 ) {
			v_Ex2 = new WDDatasException(
				"分類情報がありません。");
			v_Ex2.ErrorCode = 10214;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		
		//--------------------------
		// インデックスチェック
		//--------------------------
		if ( inIdx < 0 || inIdx >= MeanGroup.Count ) {
			v_Ex3 = new WDDatasException(
				"インデックスの指定が不正です。");
			v_Ex3.ErrorCode = 10214;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 分類ランク設定
		//-------------------------
		try {
			// GroupRank is the value getRecord writes at offsets 16 to 19 of the record.
			v_Rc = MeanGroup[inIdx].GroupRank;
		}
		catch ( Exception v_Ex5 ) {
			v_Ex = new WDDatasException(
				"分類ランクの取得時にエラーが発生しました。", v_Ex5);
			v_Ex.ErrorCode = 10214;
			v_Ex.ErrorCode2 = 3;
			throw v_Ex;
		}
		
		return v_Rc;
	}
	
	
	// ---------------------------------------------------------- //
	// 品詞取得
	// ---------------------------------------------------------- //
	public byte
	getSpeech() {
		return Speech;
	}
	
	
	// ---------------------------------------------------------- //
	// ランク取得
	// ---------------------------------------------------------- //
	public int
	getRank() {
		return Rank;
	}
	
	
	// ---------------------------------------------------------- //
	// 意味取得
	// ---------------------------------------------------------- //
	public string
	getMean(string inData) {
		// Has two modes. With a non-null argument, the argument's contents are discarded and Mean
		// is returned as stored, NUL padding included. With null, Mean is returned with NUL
		// characters trimmed from both ends, or an empty string when Mean is null or empty.
		string			v_Rc;
		
		if ( inData != null ) {
			// Remove(0) drops every character, so the result is just Mean, or an empty string when
			// Mean is null; the caller's own string is not changed. For example, with Mean
			// "ab\0\0", getMean("x") returns "ab\0\0" and getMean(null) returns "ab".
			inData = inData.Remove(0);
			inData = inData.Insert(0, this.Mean ?? "");

			v_Rc = inData;
		}
		else {
			if ( Mean != null && Mean.Length > 0 ) {
				// Trim removes only leading and trailing NUL characters; NUL characters in the
				// middle stay.
				v_Rc = Mean.Trim(new char[]{'\x0'});
			}
			else {
				v_Rc = "";
			}
		}
		
		return v_Rc;
	}
	
	
	// ---------------------------------------------------------- //
	// 用例取得
	// ---------------------------------------------------------- //
	public string
	getExample(string inData) {
		// Same two modes as getMean, applied to Example.
		string			v_Rc;
		
		if ( inData != null ) {
			inData = inData.Remove(0);
			inData = inData.Insert(0, this.Example ?? "");

			v_Rc = inData;
		}
		else {
			if ( Example != null && Example.Length > 0 ) {
				v_Rc = Example.Trim(new char[]{'\x0'});
			}
			else {
				v_Rc = "";
			}
		}
		
		return v_Rc;
	}


	// ---------------------------------------------------------- //
	// 分類数取得
	// ---------------------------------------------------------- //
	public int
	MeanGroupCount() {
		return MeanGroup.Count;
	}
	
	
	// ---------------------------------------------------------- //
	// 単語ID設定
	// ---------------------------------------------------------- //
	public void
	setWordID(int inData) {
		WDDatasException		v_Ex = null;

		// Only positive IDs are accepted. The constructors and Delete set 0, a value this setter
		// cannot store.
		if ( inData <= 0 ) {
			v_Ex = new WDDatasException(
				"単語IDが不正です。");
			v_Ex.ErrorCode = 10208;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		WordID = inData;
	}
	
	
	// ---------------------------------------------------------- //
	// 意味No設定
	// ---------------------------------------------------------- //
	public void
	setMeanNo(int inData) {
		WDDatasException		v_Ex = null;

		// As with setWordID, only values above 0 are accepted.
		if ( inData <= 0 ) {
			v_Ex = new WDDatasException(
				"意味Noが不正です。");
			v_Ex.ErrorCode = 10209;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}
		MeanNo = inData;
	}
	
	
	// ---------------------------------------------------------- //
	// 分類情報設定
	// ---------------------------------------------------------- //
	public void
	setGroup(int inMeanFlg, byte[] inGroupGt, byte[] inGroupLt,
		int inGroupRank) {
		// Adds a new group with no source record; getRecord gives it one to attach to a file
		// before Write.
		WDMeanGroup		v_MeanGrp = null;
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;
		WDDatasException		v_Ex4 = null;
		WDDatasException		v_Ex5 = null;
		WDDatasException		v_Ex6 = null;
		
		//--------------------------
		// 意味フラグチェック
		//--------------------------
		if ( inMeanFlg < 0 ) {
			// Any flag of 0 or above is accepted; 0 gives the 1000-byte form and any positive
			// value the 20-byte form.
			v_Ex2 = new WDDatasException(
				"意味フラグが不正です。");
			v_Ex2.ErrorCode = 10215;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
			
		//--------------------------
		// 分類大、小をチェック
		//--------------------------
		if ( inGroupGt == null ) {
			v_Ex3 = new WDDatasException(
				"分類大が未設定です。");
			v_Ex3.ErrorCode = 10215;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		// Only the first two bytes of each array are used, so longer arrays are accepted and the
		// rest is ignored.
		if ( inGroupGt.Length < 2 ) {
			v_Ex4 = new WDDatasException(
				"分類大が短すぎます。");
			v_Ex4.ErrorCode = 10215;
			v_Ex4.ErrorCode2 = 3;
			throw v_Ex4;
		}
		if ( inGroupLt == null ) {
			v_Ex5 = new WDDatasException(
				"分類小が未設定です。");
			v_Ex5.ErrorCode = 10215;
			v_Ex5.ErrorCode2 = 4;
			throw v_Ex5;
		}
		if ( inGroupLt.Length < 2 ) {
			v_Ex6 = new WDDatasException(
				"分類小が短すぎます。");
			v_Ex6.ErrorCode = 10215;
			v_Ex6.ErrorCode2 = 5;
			throw v_Ex6;
		}
			
		//--------------------------
		// 分類順位をチェック
		//--------------------------
		if ( inGroupRank < 0 ) {
			// This check and a failure inside the try below both report ErrorCode2 6, and only the
			// message tells them apart.
			v_Ex2 = new WDDatasException(
				"分類順位が不正です。");
			v_Ex2.ErrorCode = 10215;
			v_Ex2.ErrorCode2 = 6;
			throw v_Ex2;
		}
			
		//-------------------------
		// 分類情報設定
		//-------------------------
		try {
			//--------------------------
			// インスタンス作成
			//--------------------------
			v_MeanGrp = new WDMeanGroup();
		
			//--------------------------
			// 設定作業
			//--------------------------
			v_MeanGrp.MeanFlg = inMeanFlg;
			v_MeanGrp.GroupGt = new byte[2];
			Buffer.BlockCopy(inGroupGt, 0,
				v_MeanGrp.GroupGt, 0, 2);
			v_MeanGrp.GroupLt = new byte[2];
			Buffer.BlockCopy(inGroupLt, 0,
				v_MeanGrp.GroupLt, 0, 2);
			v_MeanGrp.GroupRank = inGroupRank;
			// addMeanGrp's result is not checked, so a group the comparer finds equal to one
			// already held is dropped without error.
			v_MeanGrp.DataRec = null;
		
			//--------------------------
			// 登録
			//--------------------------
			addMeanGrp(v_MeanGrp);
		}
		catch ( Exception v_Ex8 ) {
			v_Ex = new WDDatasException(
				"分類設定中にエラーが発生しました。", v_Ex8);
			v_Ex.ErrorCode = 10215;
			v_Ex.ErrorCode2 = 6;
			throw v_Ex;
		}
	}


	// ---------------------------------------------------------- //
	// 品詞設定
	// ---------------------------------------------------------- //
	public void
	setSpeech(byte inData) {
		// There is no range check, so any byte is accepted, and a value of 0 lets MergeMean
		// replace it.
		Speech = inData;
	}


	// ---------------------------------------------------------- //
	// ランク設定
	// ---------------------------------------------------------- //
	public void
	setRank(int inData) {
		WDDatasException		v_Ex = null;

		// Rank 0 is allowed; only negative values throw.
		if ( inData < 0 ) {
			v_Ex = new WDDatasException(
				"ランクが不正です。");
			v_Ex.ErrorCode = 10219;
			v_Ex.ErrorCode2 = 1;
			throw v_Ex;
		}

		Rank = inData;
	}


	// ---------------------------------------------------------- //
	// 意味設定
	// ---------------------------------------------------------- //
	public void
	setMean(string inData) {
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;

		if ( inData == null ) {
			v_Ex2 = new WDDatasException(
				"意味が未設定です。");
			v_Ex2.ErrorCode = 10213;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		// For example, 250 characters give 500 and pass, while 251 give 502 and throw. The doubled
		// length matches the 500-byte Mean field in getRecord.
		if ( inData.Length * 2 > 500 ) {
			v_Ex3 = new WDDatasException(
				"意味が長すぎます。");
			v_Ex3.ErrorCode = 10213;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 意味設定
		//-------------------------
		try {
			if ( Mean != null ) { Mean = null; }
			// string.Copy makes a distinct string instance, which replaces the old reference.
			Mean = string.Copy(inData);
		}
		catch ( Exception v_Ex5 ) {
			v_Ex = new WDDatasException(
				"意味の設定に失敗しました。", v_Ex5);
			v_Ex.ErrorCode = 10213;
			v_Ex.ErrorCode2 = 3;
			throw v_Ex;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// 用例設定
	// ---------------------------------------------------------- //
	public void
	setExample(string inData) {
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		WDDatasException		v_Ex3 = null;

		if ( inData == null ) {
			v_Ex2 = new WDDatasException(
				"意味が未設定です。");
			v_Ex2.ErrorCode = 10217;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		// The Example field is 400 bytes, so up to 200 characters pass; 201 give 402 and throw.
		if ( inData.Length * 2 > 400 ) {
			v_Ex3 = new WDDatasException(
				"意味が長すぎます。");
			v_Ex3.ErrorCode = 10217;
			v_Ex3.ErrorCode2 = 2;
			throw v_Ex3;
		}
		
		//-------------------------
		// 用例設定
		//-------------------------
		try {
			if ( Example != null ) { Example = null; }
			Example = string.Copy(inData);
		}
		catch ( Exception v_Ex5 ) {
			v_Ex = new WDDatasException(
				"意味の設定に失敗しました。", v_Ex5);
			v_Ex.ErrorCode = 10217;
			v_Ex.ErrorCode2 = 3;
			throw v_Ex;
		}
	}
	
	
	// ---------------------------------------------------------- //
	// 意味結合
	// ---------------------------------------------------------- //
	public
	void MergeMean(WDMean inData) {
		WDDatasException		v_Ex;
		WDDatasException		v_Ex2 = null;
		
		//--------------------------
		// データチェック
		//--------------------------
		if ( inData == null ) {
			// Folds another meaning with the same WordID and MeanNo into this one: null does
			// nothing and a different key throws. Groups are added one by one through addMeanGrp,
			// so duplicates are dropped and the list is re-sorted. Texts and Speech are taken from
			// the other meaning only where this one has none, and Rank is never taken.
			return;
		}
		
		//--------------------------
		// 単語ID, 意味Noが一致しているか確認
		//--------------------------
		if ( WordID != inData.WordID || MeanNo != inData.MeanNo ) {
			v_Ex2 = new WDDatasException(
				"この意味は結合できません。");
			v_Ex2.ErrorCode = 10218;
			v_Ex2.ErrorCode2 = 1;
			throw v_Ex2;
		}
		
		//--------------------------
		// 意味を結合
		//--------------------------
		try {
			foreach ( WDMeanGroup v_Grp in inData.MeanGroup ) {
				//--------------------------
				// グループ情報の設定
				//--------------------------
				addMeanGrp(v_Grp);
				
				//--------------------------
				// 品詞チェック
				//--------------------------
				if ( v_Grp.MeanFlg == 0 ) {
					// Speech is taken when a flag-0 group of the other meaning is visited, whether
					// or not addMeanGrp kept that group, and only while this Speech is still 0.
					if ( this.Speech == 0 ) {
						this.Speech = inData.Speech;
					}
				}
			}
		}
		catch ( Exception v_Ex4 ) {
			v_Ex = new WDDatasException(
				"意味の結合時にエラーが発生しました。", v_Ex4);
			v_Ex.ErrorCode = 10218;
			v_Ex.ErrorCode2 = 3;
			throw v_Ex;
		}
		
		//--------------------------
		// 意味・例文を設定
		// 単語ID, 意味Noが同じなので、意味は同じと考え下記のとおり設定する
		//--------------------------
		if ( this.Mean == null && inData.Mean != null ) {
			// Only a null Mean is filled; an empty string here is kept and blocks the copy.
			this.Mean = string.Copy(inData.Mean);
		}
		if ( this.Example == null && inData.Example != null ) {
			this.Example = string.Copy(inData.Example);
		}
	}


	// ---------------------------------------------------------- //
	// 分類情報登録(1件)
	// ---------------------------------------------------------- //
	private int
	addMeanGrp(WDMeanGroup inMeanGrp) {
		
		//--------------------------
		// 入力チェック
		//--------------------------
		if ( inMeanGrp == null ) {
			// -1 covers both a null group and a duplicate. Of the callers, only setRecord reads
			// the result.
			return -1;
		}
		
		//--------------------------
		// 情報重複チェック
		//--------------------------
		foreach ( WDMeanGroup v_Grp in MeanGroup ) {
			// A group counts as a duplicate when Compare returns 0, so the comparer decides which
			// fields matter. The group already held keeps its place and its record.
			if ( WDMeanGrpComp.Compare(v_Grp, inMeanGrp) == 0 ) {
				return -1;
			}
		}
		
		//--------------------------
		// リストにデータ追加
		//--------------------------
		MeanGroup.Add(inMeanGrp);
		
		//--------------------------
		// 並び替え
		//--------------------------
		MeanGroup.Sort(WDMeanGrpComp);
		
		// Sorting after every add keeps the list ordered at all times, and Delete's RemoveAt
		// preserves that order. The 0 tells setRecord that the group was added.
		return 0;
	}


	// ---------------------------------------------------------- //
	// デストラクタ
	// ---------------------------------------------------------- //
	protected
	override void
	Dispose(bool explicitDisposing) {
		// Explicit disposal frees the groups through heapFree, and the finally calls the base even
		// if heapFree throws. Non-explicit disposal skips heapFree and only calls the base with
		// false.
		if ( explicitDisposing ) {
			try {
				// ------------------------------------------------------ //
				// 本体解放
				// ------------------------------------------------------ //
				heapFree();
			}
			finally {
				base.Dispose(true);
			}
		}
		else {
			base.Dispose(false);
		}
	}
}
}
