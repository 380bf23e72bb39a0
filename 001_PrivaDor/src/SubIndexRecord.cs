/*
 * Holds one sub-index record in memory and converts it to and from its byte form. That form is a
 * 50-byte header (delete flag, same-key flag and six 64-bit positions: previous, next, parent,
 * lower child, upper child and data record), optionally followed by the key and the sort key. A
 * record comes from one of three constructors: from file bytes through Set (state REC_OLD), from a
 * parent alone (empty, header-only, REC_NEW), or as a copy of another record's parent and keys.
 * The parent object must be a SubIndex; it supplies the build ID and the key and sort key lengths
 * that size the key arrays and the bytes written. Link setters report bad positions by returning
 * -1, while reading, writing and key access throw PrivaDorException with ErrorCode/ErrorCode2
 * pairs.
 */
using System;
using System.Runtime.InteropServices;


///////////////////////////////////////////////////////////////////////////////
//
// .NET Framework 用インデックス順次編成ファイルヘルパークラス
//
///////////////////////////////////////////////////////////////////////////////


namespace PrivaDor
{
	//==============================================================================
	//  サブインデックスレコードのヘルパークラス
	//==============================================================================
	public class SubIndexRecord : IDisposable
	{
		///  キー種別のサイズ
		private static readonly int KeyTypeSize = Marshal.SizeOf(Enum.GetUnderlyingType(typeof(keyType_EN)));

		///  ParentFileはSubIndexクラスのオブジェクトを格納
		private object ParentFile = null;
		///  サブインデックスビルドID
		private int BuildID = 0;
		///  使用される状態ID
		private DataRecStat_EN RecStat = DataRecStat_EN.REC_NEW;
		///  ヘッダー部のみ出力ですか
		private bool IsHeaderOnly = false;

		///  サブインデックスレコードの開始位置
		private long RecPos = 0;
		///  削除フラグ
		private byte DelFLG = 0;
		///  データレコードとの関係↓↓
		///  かつ同一キーフラグ
		private byte EachKeyFLG = 0;
		///  前結合レコード位置↓↓
		private long PrevRecPos = 0;
		///  次結合レコード位置↓↓
		private long NextRecPos = 0;
		///  親結合レコード位置↓↓
		private long ParentRecPos = 0;
		///  下位結合レコード位置　↓↓
		private long LtChildRecPos = 0;
		///  上位結合レコード位置　↓↓
		private long GtChildRecPos = 0;
		///  データレコード位置
		private long DataRecPos = 0;

		///  キーデータ
		private byte[] KeyData = null;
		///  ソートキーデータ
		private byte[] SrtKeyData = null;

		/// <summary>
		/// Copy constructor: takes the parent, build ID and header-only mode from inRec and
		/// deep-copies its key and sort key. It starts as REC_NEW with position, flags and all six
		/// links zeroed, so the copy needs its own position and links before it is written.
		/// </summary>
		public SubIndexRecord(SubIndexRecord inRec)
		{
			this.ParentFile = inRec.ParentFile;
			this.BuildID = inRec.BuildID;
			// The state is REC_NEW even when inRec was read from the file, since the copy has no
			// file position yet.
			this.RecStat = DataRecStat_EN.REC_NEW;
			this.RecPos = 0;
			this.DelFLG = 0;
			this.EachKeyFLG = 0;
			this.PrevRecPos = 0;
			this.NextRecPos = 0;
			this.ParentRecPos = 0;
			this.LtChildRecPos = 0;
			this.GtChildRecPos = 0;
			this.DataRecPos = 0;
			this.IsHeaderOnly = inRec.IsHeaderOnly;

			// Set, setKeyData and setSrtKeyData clear IsHeaderOnly only after both key arrays
			// exist, so a record that is not header-only is expected to have both arrays here for
			// their lengths to be read.
			if ( inRec.IsHeaderOnly == true )
			{
				this.KeyData = null;
				this.SrtKeyData = null;
			}
			else
			{
				{
					byte[] buff = inRec.KeyData;
					byte[] newBuff = new byte [ buff.Length ];
					this.KeyData = newBuff;
					// Copying into a new array matters because setKeyData and setSrtKeyData
					// overwrite an existing array in place; a shared array would let one record
					// change the other's key.
					System.Buffer.BlockCopy(buff, 0, newBuff, 0, newBuff.Length);
				}
				{
					byte[] buff = inRec.SrtKeyData;
					byte[] newBuff = new byte [ buff.Length ];
					this.SrtKeyData = newBuff;
					System.Buffer.BlockCopy(buff, 0, newBuff, 0, newBuff.Length);
				}
			}
		}

		/// <summary>
		/// Parses a record read from the sub-index file at inRecPos. All checks and decoding happen
		/// in Set, which throws PrivaDorException with ErrorCode 4008 on any problem, so no partly
		/// built record reaches the caller.
		/// </summary>
		public SubIndexRecord(byte[] inBuff, object inParent, long inRecPos,
		                      bool inHeaderOnly)
		{
			// サブインデックスレコードを生成
			Set(inBuff, inParent, inRecPos, inHeaderOnly);
		}

		/// <summary>
		/// Creates an empty, header-only REC_NEW record bound to a SubIndex parent, ready for
		/// setRecPos, the link setters and setKeyData/setSrtKeyData. A null parent throws 4001/1,
		/// and an object that is not a SubIndex throws 4001/2.
		/// </summary>
		public SubIndexRecord(object inParent)
		{
			PrivaDorException	ex;
			
			// メンバの初期化
			this.RecStat = DataRecStat_EN.REC_NEW;  // サブインデックスレコード状態
			// Header-only until both keys are set, so WriteRecData writes only the 50 header bytes
			// for a fresh record.
			this.IsHeaderOnly = true;
			this.RecPos = 0;
			this.DelFLG = 0;
			this.EachKeyFLG = 0;
			this.PrevRecPos = 0;
			this.NextRecPos = 0;
			this.ParentRecPos = 0;
			this.LtChildRecPos = 0;
			this.GtChildRecPos = 0;
			this.DataRecPos = 0;
			this.KeyData = null;
			this.SrtKeyData = null;

			// パラメータのチェック
			if ( inParent == null )
			{
				// インデックスファイルが未設定なら中止
				ex = new PrivaDorException("サブインデックスファイルが未設定です。");
				ex.ErrorCode = 4001;
				ex.ErrorCode2 = 1;
				throw ex;
			}

			// 親テーブルの型チェック
			try
			{
				// The explicit cast is the type check: a non-SubIndex throws InvalidCastException,
				// which the catch below turns into a PrivaDorException. BuildID is copied from the
				// parent at this moment.
				SubIndex pParent = (SubIndex)inParent;

				// 親テーブルの設定
				this.ParentFile = inParent;
				// サブインデックスビルドID
				this.BuildID = pParent.getBuildID();
			}
			catch (System.InvalidCastException)
			{
				// 親テーブルが不正なら中止
				ex = new PrivaDorException("サブインデックスファイルが不正です。");
				ex.ErrorCode = 4001;
				ex.ErrorCode2 = 2;
				throw ex;
			}
			return;
		}

		/// <summary>
		/// Drops both key arrays without changing IsHeaderOnly.
		/// </summary>
		private void ClearKeyData()
		{
			// キーデータ
			if (this.KeyData != null)
			{
				this.KeyData = null;
			}
			// ソートキーデータ
			if (this.SrtKeyData != null)
			{
				this.SrtKeyData = null;
			}
		}

		//======================================================================
		//  レコードの開始位置を得る
		//
		//  [戻　値]  レコードの開始位置（絶対位置）
		//======================================================================
		public long getRecPos()
		{
			// Returns 0 until setRecPos or Set assigns a position.
			return this.RecPos;
		}
		//======================================================================
		//  親ファイルのオブジェクトを得る
		//
		//  [戻  値]  サブインデックスファイル（親ファイル）オブジェクト
		//            (取得できない場合、Null)
		//======================================================================
		public object getParentFile()
		{
			return this.ParentFile;
		}

		//======================================================================
		//  サブインデックスビルドIDを得る
		//
		//  [戻　値]  
		//  サブインデックスビルドID
		//  (取得できない場合、0)
		//======================================================================
		public int getBuildID()
		{
			// Taken from the parent SubIndex whenever the parent is set; it becomes 0 after
			// setRecStat(REC_NEW).
			return this.BuildID;
		}

		//======================================================================
		//  レコード長取得（ヘッダー＋データ）
		//
		//  [戻　値]  レコード長
		//======================================================================
		// レコード長の取得
		public int getRecLength()
		{
			// The full length is the 50 header bytes plus both key arrays; for example, an 8-byte
			// key and a 12-byte sort key give 70. Header-only records report just 50.
			if (this.IsHeaderOnly)
				return 0 + 50;
			else
				return this.SrtKeyData.Length + this.KeyData.Length + 50;
		}

		//======================================================================
		//  データ長取得（ヘッダー部を除く）
		//
		//  [戻　値]  レコード長
		//======================================================================
		public int getDataLength()
		{
			// Same as getRecLength without the 50-byte header, so a header-only record gives 0.
			if (this.IsHeaderOnly)
				return 0;
			else
				return this.SrtKeyData.Length + this.KeyData.Length;
		}

		//======================================================================
		//  サブインデックスレコードの開始位置をセットする
		//
		//  [引　数]
		//  inRecPos            : サブインデックスレコードの開始位置
		//
		//======================================================================
		public void setRecPos(long inRecPos)
		{
			PrivaDorException pEx;
			// A parent is required first, just as the link setters refuse to work without one.
			if (this.ParentFile == null)
			{
				// サブインデックスファイルが未設定の場合、サブインデックスファイル不正と判断する
				pEx = new PrivaDorException("サブインデックスファイルが未設定です。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4009;
				pEx.ErrorCode2 = 1;
				throw pEx;
			}
			// Positions below KeyTypeSize * 2 + 179 are rejected; with a 4-byte enum base type the
			// smallest accepted position is 187. Set applies the same bound when reading.
			if (inRecPos < 
			     (KeyTypeSize * 2 + 179))
			{
				// 挿入位置が不正
				pEx = new PrivaDorException("サブインデックスレコード挿入位置が未設定です。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4009;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}
			this.RecPos = inRecPos;

			return;
		}
		//======================================================================
		//  親ファイルを設定
		//
		//  [引　数]
		//  inParent            : 親オブジェクト
		//
		//======================================================================
		public void setParentFile(object inParent)
		{
			PrivaDorException	pEx;

			// パラメータチェック
			if (inParent == null)
			{
				pEx = new PrivaDorException("サブインデックスファイルが未設定です。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4010;
				pEx.ErrorCode2 = 1;
				throw pEx;
			}

			SubIndex pObjParent = null;

			// 親テーブルの型チェック
			try
			{
				// The cast doubles as the type check; InvalidCastException is wrapped as 4010/2,
				// with the original kept as the inner exception.
				pObjParent = (SubIndex)inParent;
			}
			catch (System.InvalidCastException ex)
			{
				// 親テーブルが不正なら中止

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("サブインデックスファイルが不正です。", ex);
				pEx.ErrorCode = 4010;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}

			// Unlike the constructors, setParentFile also requires the SubIndex to be open, and
			// only then stores it and refreshes BuildID. The not-open case uses ErrorCode 4009,
			// not 4010.
			if (pObjParent.isOpen() == false)
			{
				pEx = new PrivaDorException("サブインデックスファイルがオープンされていません。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4009;
				pEx.ErrorCode2 = 3;
				throw pEx;
			}

			this.ParentFile = inParent;
			this.BuildID = pObjParent.getBuildID();

			return;
		}
		//======================================================================
		//  ヘッダー部のみかどうか
		//
		//  [戻　値]  true        ：ヘッダー部のみにする
		//            false       ：全部にする
		//======================================================================
		public bool isHeaderOnly()
		{
			return this.IsHeaderOnly;
		}

		//======================================================================
		//  サブインデックスレコードのヘッダー部の長さを返す
		//
		//  [戻　値]  0より大きい        ：レコードのヘッダー部の長さ
		//======================================================================
		public static int getHeaderLength()
		{
			// The header is 1 byte of delete flag, 1 byte of same-key flag and six 8-byte
			// positions, 50 bytes in all, the constant used by getRecLength, WriteRecData and Set.
			return (1 + 1 + 8 + 8 + 8 + 8 + 8 + 8);
		}

		//======================================================================
		//  削除フラグを得る
		//
		//  [戻　値]
		//  0           ：有効
		//  0xff        ：削除
		//======================================================================
		public byte getDelFlg()
		{
			// Returns 0 for a live record and 0xff once DeleteRec or setRecStat(REC_DEL) has run;
			// Set accepts only these two values from the file.
			return this.DelFLG;
		}

		//======================================================================
		//  同一キーフラグを得る
		//
		//  [戻　値]
		//  0           ：単一キー
		//  1           ：同一キーの先頭
		//  2           ：同一キーの中間
		//  3           ：同一キーの最後
		//======================================================================
		public byte getEachKeyFlg()
		{
			return this.EachKeyFLG;
		}

		//======================================================================
		//  レコードの状態を得る
		//
		//  [戻　値]
		//  DataRecStat_EN型            :
		//            REC_NEW       : 新規に作成されたレコード
		//            REC_DEL       : 削除されたレコード
		//            REC_MDFY      :
		//            REC_OLD       : 読込まれたが、変更されていないレコード
		//            REC_MDFY_ADD  :
		//            REC_ADD       : 新規に挿入されたレコード
		//            REC_INVALID   : 不正なレコード状態
		//
		//======================================================================
		public DataRecStat_EN getRecStat()
		{
			return this.RecStat;
		}

		//======================================================================
		//  削除フラグを設定する
		//
		//  [戻　値]  常に 0を返す
		//======================================================================
		public int DeleteRec()
		{
			// Marks the record deleted in memory only; the 0xff flag reaches the file bytes when
			// WriteRecData is called.
			this.DelFLG = 0xff;
			this.RecStat = DataRecStat_EN.REC_DEL;

			return 0;
		}

		//======================================================================
		//  同一キーフラグを設定する
		//
		//  [引　数]
		//  inEachKeyFlg
		//              0：単一キー
		//              1：同一キーの先頭
		//              2：同一キーの中間
		//              3：同一キーの最後
		//
		//  [戻　値]
		//  0           ：正常リターン
		//  -1          ：フラグが不正
		//======================================================================
		public int setEachKeyFlg(byte inEachKeyFlg)
		{
			// A byte is never negative, so only the upper bound matters. Values 4 to 255 return -1
			// and keep the old flag, the same range Set rejects when reading.
			if (inEachKeyFlg >= 0 && inEachKeyFlg <= 3)
			{
				this.EachKeyFLG = inEachKeyFlg;
				return 0;
			}
			return -1;
		}

		//======================================================================
		//  レコードの状態を設定する
		//
		//  [引　数]
		//  inStat              :
		//              DataRecStat_EN型            :
		//              REC_NEW       : 新規に作成されたレコード
		//              REC_DEL       : 削除されたレコード
		//              REC_MDFY      :
		//              REC_OLD       : 読込まれたが、変更されていないレコード
		//              REC_MDFY_ADD  :
		//              REC_ADD       : 新規に挿入されたレコード
		//              REC_INVALID   : 不正なレコード状態
		//
		//  [戻　値]  常に 0を返す
		//======================================================================
		public int setRecStat(DataRecStat_EN inStat)
		{
			// サブインデックスレコード状態
			switch (inStat)
			{
			// REC_NEW wipes the record back to the empty header-only state, including ParentFile
			// and BuildID. Afterwards the link setters return -1 until a parent is set again with
			// setParentFile.
			case DataRecStat_EN.REC_NEW:
				// レコードを初期化
				this.ParentFile = null;
				this.BuildID = 0;
				this.RecStat = DataRecStat_EN.REC_NEW;
				this.IsHeaderOnly = true;
				this.RecPos = 0;
				this.DelFLG = 0;
				this.EachKeyFLG = 0;
				this.PrevRecPos = 0;
				this.NextRecPos = 0;
				this.ParentRecPos = 0;
				this.LtChildRecPos = 0;
				this.GtChildRecPos = 0;
				this.DataRecPos = 0;
				// キーデータ
				if (this.KeyData != null)
				{
					this.KeyData = null;
				}
				this.KeyData = null;
				// ソートキーデータ
				if (this.SrtKeyData != null)
				{
					this.SrtKeyData = null;
				}
				this.SrtKeyData = null;
				break;
			// REC_OLD changes only the state; flags, links and keys stay as they are.
			case DataRecStat_EN.REC_OLD:
				this.RecStat = DataRecStat_EN.REC_OLD;
				break;
			// REC_DEL has the same effect as DeleteRec. Any other state value passes through the
			// switch with no change, and the method still returns 0.
			case DataRecStat_EN.REC_DEL:
				this.DelFLG = 0xff;
				this.RecStat = DataRecStat_EN.REC_DEL;
				break;
			}

			return 0;
		}

		//======================================================================
		//  前結合レコード位置　を得る
		//
		//  [戻　値]  前結合サブインデックスレコードの開始位置
		//======================================================================
		public long getPrevRecPos()
		{
			// These link getters return 0 when no link is set; the setters below accept 0 as the
			// way to clear a link.
			return this.PrevRecPos;
		}
		//======================================================================
		//  次結合レコード位置　を得る
		//
		//  [戻　値]  次結合サブインデックスレコードの開始位置
		//======================================================================
		public long getNextRecPos()
		{
			return this.NextRecPos;
		}
		//======================================================================
		//  親結合レコード位置　を得る
		//
		//  [戻　値]  親結合サブインデックスレコードの開始位置
		//======================================================================
		public long getParentRecPos()
		{
			return this.ParentRecPos;
		}
		//======================================================================
		//  下位結合レコード位置　を得る
		//
		//  [戻　値]  下位結合サブインデックスレコードの開始位置
		//======================================================================
		public long getLtChildRecPos()
		{
			return this.LtChildRecPos;
		}
		//======================================================================
		//  上位結合レコード位置　を得る
		//
		//  [戻　値]  上位結合サブインデックスレコードの開始位置
		//======================================================================
		public long getGtChildRecPos()
		{
			return this.GtChildRecPos;
		}
		//======================================================================
		//  データレコード位置　を得る
		//
		//  [戻　値]  データレコードの開始位置
		//======================================================================
		public long getDataRecPos() { return this.DataRecPos; }

		//======================================================================
		//  前結合レコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : 前結合サブインデックスレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setPrevRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// Each link setter returns -1 instead of throwing in three cases: without a
				// parent, for a nonzero position below KeyTypeSize * 2 + 179, or for the record's
				// own position, so a record cannot link to itself.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if ((inRecPos != 0) && (inRecPos < (KeyTypeSize * 2 + 179)))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				// While RecPos is still 0 (before setRecPos or Set), passing 0 matches RecPos and
				// is refused too, so a link can only be cleared once the record has a position.
				return -1;
			}

			// 前結合サブインデックスレコードの開始位置をセット
			this.PrevRecPos = inRecPos;

			return 0;
		}
		//======================================================================
		//  次結合レコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : 次結合サブインデックスレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setNextRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// Same three checks and -1 result as setPrevRecPos; the value is written at header
				// offset 10.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if ((inRecPos != 0) && (inRecPos < (KeyTypeSize * 2 + 179)))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				return -1;
			}
			// 次結合サブインデックスレコードの開始位置をセット
			this.NextRecPos = inRecPos;

			return 0;
		}
		//======================================================================
		//  親結合レコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : 親結合サブインデックスレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setParentRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// Same checks as setPrevRecPos; the value is written at header offset 18.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if ((inRecPos != 0) && (inRecPos < (KeyTypeSize * 2 + 179)))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				return -1;
			}
			// 親結合サブインデックスレコードの開始位置をセット
			this.ParentRecPos = inRecPos;

			return 0;
		}
		//======================================================================
		//  下位結合レコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : 下位結合サブインデックスレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setLtChildRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// Same checks as setPrevRecPos; the value is written at header offset 26.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if ((inRecPos != 0) && (inRecPos < (KeyTypeSize * 2 + 179)))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				return -1;
			}
			// 下位結合サブインデックスレコードの開始位置をセット
			this.LtChildRecPos = inRecPos;

			return 0;
		}

		//======================================================================
		//  上位結合レコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : 上位結合サブインデックスレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setGtChildRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// Same checks as setPrevRecPos; the value is written at header offset 34.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if ((inRecPos != 0) && (inRecPos < (KeyTypeSize * 2 + 179)))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				return -1;
			}
			// 上位結合サブインデックスレコードの開始位置をセット
			this.GtChildRecPos = inRecPos;

			return 0;
		}

		//======================================================================
		//  データレコード位置　をセットする
		//
		//  [引　数]
		//  inRecPos        : データレコードの開始位置
		//
		//  [戻　値]  
		//  0    ：正常リターン
		//  -1   ：パラメータ不正    
		//======================================================================
		public int setDataRecPos(long inRecPos)
		{
			// サブインデックスファイルがセットされていない
			if (this.ParentFile == null)
			{
				// The data record position has stricter checks: zero is not accepted, and the
				// lower bound is KeyTypeSize * 2 + 703 (711 with a 4-byte enum base type), so this
				// setter cannot clear the link. The value is written at header offset 42.
				return -1;
			}
			// サブインデックスレコード開始位置が不正
			if (inRecPos < (KeyTypeSize * 2 + 703))
			{
				return -1;
			}
			// サブインデックスレコード開始位置が同じ場合
			if (inRecPos == this.RecPos)
			{
				return -1;
			}
			// データレコードの開始位置をセット
			this.DataRecPos = inRecPos;

			return 0;
		}

		//======================================================================
		//  キーを得る
		//
		//  [引　数]
		//  otBuff              : 出力バッファ
		//
		//  [戻　値]  出力バッファ
		//            （キーが未設定の場合、otBuffをそのまま返す）
		//======================================================================
		public byte[] getKeyData(byte[] otBuff)
		{
			// Returns otBuff unchanged, possibly null, when the record has no key, such as a
			// header-only record, so callers must check for that.
			byte[] pKeyData = this.KeyData;
			if (pKeyData == null)
				return otBuff;

			byte[] newBuff;
			PrivaDorException pEx;
			// With no buffer, a new array of exactly the key length is returned. A larger caller
			// buffer has only its first KeyData.Length bytes overwritten; for example, a 16-byte
			// buffer with an 8-byte key keeps bytes 8 to 15.
			if (otBuff == null)
			{
				// 出力バッファを確保
				newBuff = new byte [ pKeyData.Length ];
			}
			else
			{
				// バッファサイズのチェック
				if (otBuff.Length < pKeyData.Length)
				{
					// バッファが小さすぎて取得不能
					pEx = new PrivaDorException("バッファが小さすぎます。");

					// 例外を登録して呼び出し側へ戻る
					pEx.ErrorCode = 4003;
					pEx.ErrorCode2 = 1;
					throw pEx;
				}
				else
					newBuff = otBuff;
			}

			// Copy failures are wrapped as 4003/2, with the original exception kept as the inner
			// exception.
			try
			{
				// 値を設定（格納）
				System.Buffer.BlockCopy(pKeyData, 0, newBuff, 0, pKeyData.Length);
			}
			catch (Exception ex)
			{
				// バッファヘのコピーに失敗したら例外を発生して戻る

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("バッファへコピー中にエラーが発生しました。", ex);
				pEx.ErrorCode = 4003;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}

			// 出力バッファを返す
			return newBuff;
		}

		//======================================================================
		//  ソートキーを得る
		//
		//  [引　数]
		//  otBuff              : 出力バッファ
		//
		//  [戻　値]  出力バッファ
		//            （ソートキーが未設定の場合、otBuffをそのまま返す）
		//======================================================================
		public byte[] getSrtKeyData(byte[] otBuff)
		{
			// Works exactly like getKeyData, but for the sort key and with ErrorCode 4004 instead
			// of 4003.
			byte[] pKeyData = this.SrtKeyData;
			if (pKeyData == null)
				return otBuff;

			byte[] newBuff;
			PrivaDorException pEx;
			if (otBuff == null)
			{
				// 出力バッファを確保
				newBuff = new byte [ pKeyData.Length ];
			}
			else
			{
				// バッファサイズのチェック
				if (otBuff.Length < pKeyData.Length)
				{
					// バッファが小さすぎて取得不能
					pEx = new PrivaDorException("バッファが小さすぎます。");

					// 例外を登録して呼び出し側へ戻る
					pEx.ErrorCode = 4004;
					pEx.ErrorCode2 = 1;
					throw pEx;
				}
				else
					newBuff = otBuff;
			}

			try
			{
				// 値を設定（格納）
				System.Buffer.BlockCopy(pKeyData, 0, newBuff, 0, pKeyData.Length);
			}
			catch (Exception ex)
			{
				// バッファヘのコピーに失敗したら例外を発生して戻る

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("バッファへコピー中にエラーが発生しました。", ex);
				pEx.ErrorCode = 4004;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}

			// 出力バッファを返す
			return newBuff;
		}

		//======================================================================
		//  キーをセットする
		//
		//  [引　数]
		//  inBuff              : キーを与える領域
		//======================================================================
		public void setKeyData(byte[] inBuff)
		{
			PrivaDorException		pEx;

			// パラメータチェック
			if (inBuff == null)
			{
				// キーが未設定
				pEx = new PrivaDorException("キーが未設定です。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4005;
				pEx.ErrorCode2 = 1;
				throw pEx;
			}

			// This cast assumes the parent was set through a constructor, Set or setParentFile;
			// after setRecStat(REC_NEW) the parent is null and the call fails with a
			// NullReferenceException, not a PrivaDorException.
			SubIndex pParent = (SubIndex)this.ParentFile;
			
			// The input must hold at least the parent's key length. Longer input is accepted and
			// only its first getKeyLen() bytes are used; for example, 10 bytes for an 8-byte key
			// copies the first 8.
			if (pParent.getKeyLen() > inBuff.Length)
			{
				// キー（データ）長が短すぎる
				pEx = new PrivaDorException("キー長が短すぎます。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4005;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}

			// The key array is sized from the parent on first use and reused afterwards, so later
			// calls overwrite it in place.
			try
			{
				// 未確保の場合、確保
				if (this.KeyData == null)
					this.KeyData = new byte [ pParent.getKeyLen() ];

				// 値を設定
				System.Buffer.BlockCopy(inBuff, 0, this.KeyData, 0, this.KeyData.Length);
				// IsHeaderOnly turns false only once the sort key has also been set, so a record
				// needs both setKeyData and setSrtKeyData before WriteRecData writes its key part.
				if (this.KeyData != null && this.SrtKeyData != null)
				{
					// データが正常にセットされたら一部データ状態を解除する
					this.IsHeaderOnly = false;
				}
			}
			catch (System.Exception ex)
			{
				// バッファヘのコピーに失敗したら例外を発生して戻る

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("データへコピー中にエラーが発生しました。", ex);
				pEx.ErrorCode = 4005;
				pEx.ErrorCode2 = 3;
				throw pEx;
			}
		}

		//======================================================================
		//  ソートキーをセットする
		//
		//  [引　数]
		//  inBuff              : ソートキーを与える領域
		//======================================================================
		public void setSrtKeyData(byte[] inBuff)
		{
			PrivaDorException pEx;
			
			// パラメータチェック
			if (inBuff == null)
			{
				// キーが未設定
				pEx = new PrivaDorException("ソートキーが未設定です。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4006;
				pEx.ErrorCode2 = 1;
				throw pEx;
			}

			// Same parent requirement as setKeyData; lengths come from getSrtKeyLen and errors use
			// ErrorCode 4006.
			SubIndex pParent = (SubIndex)this.ParentFile;
			
			if (pParent.getSrtKeyLen() > inBuff.Length)
			{
				// キー（データ）長が短すぎる
				pEx = new PrivaDorException("ソートキー長が短すぎます。");

				// 例外を登録して呼び出し側へ戻る
				pEx.ErrorCode = 4006;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}

			try
			{
				// 未確保の場合、確保
				if (this.SrtKeyData == null)
					this.SrtKeyData = new byte [ pParent.getSrtKeyLen() ];

				// 値を設定
				System.Buffer.BlockCopy(inBuff, 0, this.SrtKeyData, 0, this.SrtKeyData.Length);

				if (this.KeyData != null && this.SrtKeyData != null)
				{
					// データが正常にセットされたら一部データ状態を解除する
					this.IsHeaderOnly = false;
				}
			}
			catch (System.Exception ex)
			{
				// バッファヘのコピーに失敗したら例外を発生して戻る

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("データへコピー中にエラーが発生しました。", ex);
				pEx.ErrorCode = 4006;
				pEx.ErrorCode2 = 3;
				throw pEx;
			}
		}

		//======================================================================
		//  レコードデータをバイト列に書き出す
		//
		//  [引　数]
		//  otBuff              : 出力バッファ
		//  inHeaderOnly        : true        ：ヘッダー部のみ書き出す
		//                        false       ：全部書き出す
		//
		//  [戻　値]  出力バッファ
		//======================================================================
		public byte[] WriteRecData(byte[] otBuff, bool inHeaderOnly)
		{
			// 出力バッファが未指定なら確保する
			if (otBuff == null)
			{
				// A missing buffer is sized for what will be written: 50 bytes for the header
				// alone, otherwise getRecLength(), which is also 50 when the record itself is
				// header-only.
				if (inHeaderOnly == true)
				{
					// ヘッダー部のみ
					otBuff = new byte [ 50 ];
				}
				else
				{
					// レコード全体
					otBuff = new byte [ getRecLength() ];
				}
			}

			// 出力バッファサイズのチェック
			if (inHeaderOnly == true)
			{
				// 出力バッファサイズのチェック

				if (otBuff.Length < (1 + 1 + 8 + 8 + 8 + 8 + 8 + 8))
				{
					// バッファが小さすぎて取得不能
					PrivaDorException	pEx;

					// 例外を登録して呼び出し側へ戻る
					pEx = new PrivaDorException("出力バッファが短すぎます。");

					pEx.ErrorCode = 4007;
					pEx.ErrorCode2 = 1;
					throw pEx;
				}
			}
			else
			{
				// 出力バッファサイズ
				if (otBuff.Length < this.getRecLength())
				{
					// バッファが小さすぎて取得不能
					PrivaDorException	pEx;

					// 例外を登録して呼び出し側へ戻る
					pEx = new PrivaDorException("出力バッファが短すぎます。");

					pEx.ErrorCode = 4007;
					pEx.ErrorCode2 = 1;
					throw pEx;
				}
			}



			// Header layout, written here and read by Set: the delete flag at offset 0 and the
			// same-key flag at 1. Then come 8 bytes each for previous (2), next (10), parent (18),
			// lower child (26), upper child (34) and data record (42), ending at 50.
			int	currPos = 0;
			try
			{
				// サブインデックスレコードヘッダー部
				otBuff[currPos] = this.DelFLG;
				currPos += 1;
				otBuff[currPos] = this.EachKeyFLG;
				currPos += 1;
				SyriVan.Int64ToArray(this.PrevRecPos, otBuff, currPos);
				currPos += 8;
				SyriVan.Int64ToArray(this.NextRecPos, otBuff, currPos);
				currPos += 8;
				SyriVan.Int64ToArray(this.ParentRecPos, otBuff, currPos);
				currPos += 8;
				SyriVan.Int64ToArray(this.LtChildRecPos, otBuff, currPos);
				currPos += 8;
				SyriVan.Int64ToArray(this.GtChildRecPos, otBuff, currPos);
				currPos += 8;
				SyriVan.Int64ToArray(this.DataRecPos, otBuff, currPos);
				currPos += 8;
			}
			catch (System.Exception ex)
			{
				// サブインデックスレコードヘッダー部の書き出しに失敗したら中止

				// 例外を登録して呼び出し側へ戻る
				PrivaDorException	pEx;
				pEx = new PrivaDorException("サブインデックスレコードヘッダ部書出に失敗しました。", ex);

				pEx.ErrorCode = 4007;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}
			// Stops after the header when the record holds no keys or the caller asked for the
			// header only; any key bytes already in a supplied buffer are left untouched.
			if (this.IsHeaderOnly == true || inHeaderOnly == true)
			{
				// ヘッダー部だけですか

				// 処理を終了
				return otBuff;
			}

			try
			{
				// Copy lengths come from the parent's key lengths, not from the arrays; an array
				// shorter than that makes BlockCopy throw, reported as 4007/3. With key length 8
				// and sort key length 12, the key fills bytes 50 to 57 and the sort key bytes 58
				// to 69.
				SubIndex pParent = (SubIndex)this.ParentFile;

				// Key・Sort Key（キー情報）
				System.Buffer.BlockCopy(this.KeyData, 0, otBuff, currPos, pParent.getKeyLen());
				currPos += pParent.getKeyLen();

				System.Buffer.BlockCopy(this.SrtKeyData, 0, otBuff, currPos, pParent.getSrtKeyLen());
				currPos += pParent.getSrtKeyLen();
			}
			catch (System.Exception ex)
			{
				// サブインデックスレコードのキー部の書き出しに失敗したら中止

				// 例外を登録して呼び出し側へ戻る
				PrivaDorException	pEx;
				pEx = new PrivaDorException("サブインデックスレコードキー部書出に失敗しました。", ex);

				pEx.ErrorCode = 4007;
				pEx.ErrorCode2 = 3;
				throw pEx;
			}

			// 成功
			return otBuff;
		}

		//======================================================================
		//  データを設定する
		//
		//  [引　数]
		//  inReader：レコードデータ
		//  inParent：親オブジェクト
		//  inRecPos：レコードの開始位置
		//  InHeaderOnly：
		//         true：ヘッダー部のみ読込む
		//         false：全部読込む
		//
		//  [戻　値]  なし
		//======================================================================
		private void Set(byte[] inReader, object inParent, long inRecPos, 
		                 bool inHeaderOnly)
		{
			// パラメータチェック
			if (inReader == null)
			{
				// データ部読込バッファが NULLなら中止
				PrivaDorException	pEx;

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("データリーダーが未設定です。");

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 1;
				throw pEx;
			}

			if (inParent == null)
			{
				// 親テーブルが未設定なら中止
				PrivaDorException	pEx;

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("サブインデックスファイルが未設定です。");

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 2;
				throw pEx;
			}
			
			// 親テーブルの型チェック
			SubIndex pParent;
			try
			{
				// The cast doubles as the type check, reported as 4008/3.
				pParent = (SubIndex)inParent;
			}
			catch (System.InvalidCastException)
			{
				// 親テーブルが不正なら中止
				PrivaDorException	pEx;

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("サブインデックスファイルが不正です。");

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 3;
				throw pEx;
			}

			// Same lower bound on record positions as setRecPos.
			if (inRecPos  < 
			     (KeyTypeSize * 2 + 179))
			{
				// データ開始位置が不正なら中止
				PrivaDorException	pEx;

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("レコード位置が不正です。");

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 4;
				throw pEx;
			}

			// The buffer must hold at least the 50-byte header before any field is read; the key
			// part is checked separately further down.
			if (inReader.Length < (1 + 1 + 8 + 8 + 8 + 8 + 8 + 8))
			{
				// 状態部読込長さが不正なら中止
				PrivaDorException	pEx;

				// 例外を登録して呼び出し側へ戻る
				pEx = new PrivaDorException("レコード制御部の読込データが欠落しています。");

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 5;
				throw pEx;
			}

			
			// データレコードの設定
			this.ParentFile = inParent;

			// Parent, build ID, REC_OLD state and position are stored before decoding. Set runs
			// only from the constructor, so a throw below ends construction and no caller sees
			// these values.
			this.BuildID = pParent.getBuildID();

			this.RecStat = DataRecStat_EN.REC_OLD;

			this.RecPos = inRecPos;

			int currPos;
			try
			{
				// サブインデックスレコードの読込
				this.DelFLG = inReader[0];
				currPos = 1;
				// Only 0 (live) and 0xff (deleted) are valid delete flags; any other value goes to
				// default and throws.
				switch (this.DelFLG)
				{
				case 0:
				case 0xff:
					this.EachKeyFLG = inReader[1];
					currPos = 2;
					// The same-key flag must be 0 to 3, the range setEachKeyFlg accepts.
					if (this.EachKeyFLG > 3)
					{
						PrivaDorException	pEx;

						// 例外を登録して呼び出し側へ戻る
						pEx = new PrivaDorException("同一キーフラグが不正です。");

						pEx.ErrorCode = 4008;
						pEx.ErrorCode2 = 7;
						throw pEx;
					}

					this.PrevRecPos = SyriVan.ArrayToInt64(inReader, 2);
					currPos = 10;
					this.NextRecPos = SyriVan.ArrayToInt64(inReader, 10);
					currPos = 18;
					this.ParentRecPos = SyriVan.ArrayToInt64(inReader, 18);
					currPos = 26;
					this.LtChildRecPos = SyriVan.ArrayToInt64(inReader, 26);
					currPos = 34;
					this.GtChildRecPos = SyriVan.ArrayToInt64(inReader, 34);
					currPos = 42;
					this.DataRecPos = SyriVan.ArrayToInt64(inReader, 42);
					currPos = 50;
					// ヘッダー部のみを読込むかどうか
					if (inHeaderOnly == true)
					{
						// A header-only read leaves both key arrays null, so getRecLength reports
						// 50 and WriteRecData writes just the header.
						this.IsHeaderOnly = true;
						this.KeyData = null;
						this.SrtKeyData = null;
						break;
					}
					// 読込バッファサイズのチェック
					if (inReader.Length - 50 < (pParent.getKeyLen() + pParent.getSrtKeyLen()))
					{
						// 読込バッファサイズが不足している場合

						// ヘッダー部のみにする
						this.IsHeaderOnly = true;
						// A buffer too short for both keys drops them and throws. For example, 60
						// bytes with an 8-byte key and a 12-byte sort key fails, since 70 are
						// needed.
						this.KeyData = null;
						this.SrtKeyData = null;

						// 例外を登録して呼び出し側へ戻る
						PrivaDorException	pEx;
						pEx = new PrivaDorException("サブインデックスレコードキー部のデータが欠落しています。");

						pEx.ErrorCode = 4008;
						pEx.ErrorCode2 = 8;
						throw pEx;
					}

					this.IsHeaderOnly = false;

					// キー部
					byte[] KeyData = new byte [ pParent.getKeyLen() ];
					this.KeyData = KeyData;

					// The key bytes start right after the header at offset 50, and the sort key
					// follows at 50 plus the key length.
					System.Buffer.BlockCopy(inReader, 50, KeyData, 0, pParent.getKeyLen());
					currPos = 50 + pParent.getKeyLen();

					byte[] SrtKeyData = new byte [ pParent.getSrtKeyLen() ];
					this.SrtKeyData = SrtKeyData;

					System.Buffer.BlockCopy(inReader, currPos, SrtKeyData, 0, pParent.getSrtKeyLen());
					currPos = pParent.getSrtKeyLen() + currPos;    
					break;
				default:
					{
						PrivaDorException	pEx;

						// 例外を登録して呼び出し側へ戻る
						pEx = new PrivaDorException("削除フラグが不正です。");

						pEx.ErrorCode = 4008;
						pEx.ErrorCode2 = 6;
						throw pEx;
					}
				}
			}
			catch (System.Exception ex)
			{
				// データレコードキー部の読込に失敗したら中止

				// 例外を登録して呼び出し側へ戻る
				PrivaDorException	pEx;
				// Every exception from the block, including the flag and length PrivaDorExceptions
				// thrown above, is wrapped again as 4008/9, with the specific error kept as the
				// inner exception.
				pEx = new PrivaDorException("サブインデックスレコードキー部の読込に失敗しました。", ex);

				pEx.ErrorCode = 4008;
				pEx.ErrorCode2 = 9;
				throw pEx;
			}
			return;
		}

		/// <summary>
		/// Releases only the two key array references. The record holds no file handle or other
		/// unmanaged resource, so disposing just lets the key buffers be collected.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.KeyData != null)
				{
					this.KeyData = null;
				}

				if (this.SrtKeyData != null)
				{
					this.SrtKeyData = null;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	} //SubIndexRecord クラス終了
} //PrivaDor 名前空間終了
