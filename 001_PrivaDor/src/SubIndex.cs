/*
 * Maintains one secondary index file that sits beside an FIsam data file and carries the parent's
 * FID and version. The file starts with a fixed header of counters, the chain ends, the tree root,
 * the ends of the deleted list and the serialised KeyInfo. Records are appended after it, each a
 * 50-byte block of links and flags followed by its key and sort key bytes. Records form a binary
 * tree by key and a prev/next chain in key then sort key order; records sharing a key form a run
 * in the chain, and only the run's first member carries tree links. Add, update and delete first
 * compute new links on in-memory copies of the neighbours, then write the changed record, each
 * neighbour's header and the file header, all through one FStream and one shared FileBuff, so no
 * two calls may run at once.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PrivaDor
{
	//サブインデックスファイルの管理
	//Uniqueフラグ、All/Keyフラグ、Keyオーダ、KeyPos、KeyLenはサブインデックスファイルに保存し、
	//親ISAMファイルには保存しない。
	//以上の設定が同じサブインデックスは存在できない。
	//ただし、NameとKeyTypeが同じならOK。
	class SubIndex : IDisposable
	{
		#region private変数
		/// <summary>
		/// Held as object and cast to FIsam only in the constructors; the ownership checks in
		/// NextRecord, PrevRecord and the write methods compare a record's parent file with this
		/// SubIndex, not with this field.
		/// </summary>
		private System.Object ParentFile;				//親ファイル
		private String FilePath;					//ファイルパス
		private int IdxNum;						//インデックス番号
		/// <summary>
		/// Null means closed: isOpen, getFilePath and getRecord test it, and Close resets it
		/// together with every counter and position.
		/// </summary>
		private FileStream FStream;					//ファイルストリーム
		/// <summary>
		/// NextRecord and PrevRecord refuse a record whose build ID differs from this value; Close
		/// resets it to 0.
		/// </summary>
		private int BuildID;						//ビルドID
		/// <summary>
		/// Scratch space for every header and record read or write, so its contents are valid only
		/// until the next file operation. A record whose 50-byte header plus key and sort key
		/// exceed 4096 bytes cannot be read or written through it.
		/// </summary>
		private byte[] FileBuff;					//ファイル書込バッファ

		private String FID;						//FID
		private String ISAMVer;					//ISAMVer
		/// <summary>
		/// Counts live plus deleted records: AddRecord raises it and DeleteRecord leaves it alone,
		/// so it equals RecCnt plus DelRecCnt after each add, update or delete.
		/// </summary>
		private uint AllRecCnt;					//全レコード数
		/// <summary>
		/// Number of distinct keys: raised when an added record ends up with EachKeyFlg 0 and
		/// lowered when such a record is deleted.
		/// </summary>
		private uint KeyCnt;					//Uniqueキーのレコード数
		private uint RecCnt;				//レコード数
		/// <summary>
		/// Positions are byte offsets into this file, and 0 means none, since no record can start
		/// inside the header; getRecord rejects offsets below Length().
		/// </summary>
		private long RecFirstPos;				//先頭レコード位置
		private long RecLastPos;				//最下尾レコード位置
		/// <summary>
		/// Top record of the tree; ReadRecord, ReadRecordWords and FindInsertRecordPos all start
		/// their descent here.
		/// </summary>
		private long RecRootPos;				//ルートレコード位置
		private uint DelRecCnt;				//削除レコード数
		/// <summary>
		/// Ends of the list of deleted records, linked through their Prev and Next fields;
		/// DeleteRecord appends at DelRecLastPos.
		/// </summary>
		private long DelRecFirstPos;				//先頭削除レコード位置
		private long DelRecLastPos;				//最終削除レコード位置
		/// <summary>
		/// Key layout stored in the header; Close disposes and nulls it, after which the key
		/// accessors have nothing to read.
		/// </summary>
		private KeyInfo SubKeyInfo;				//インデックスキー情報
		#endregion

		#region コンストラクタ
		/**
         *  コンストラクタ(サブインデックスファイル新規作成)
         * 
         *  @param	inParent			サブインデックスの親インスタンス
         *  @param	inIdxNum				インデックス番号
         *  @param	inKeyInfo				キー情報
         *  @exception	PrivaDorException		不正なパラメータ
         */
		public	SubIndex(System.Object inParent, int inIdxNum, KeyInfo inKeyInfo)
		{
			FIsam myParent;
			if (inParent == null)
				throw new PrivaDorException("ISAMファイルが未設定です。") { ErrorCode = 3002, ErrorCode2 = 1 };

			try
			{
				myParent = (FIsam)inParent;
			}
			catch (InvalidCastException)
			{
				throw new PrivaDorException("ISAMファイルが不正です。") { ErrorCode = 3002, ErrorCode2 = 2 };
			}
			if (myParent.isOpen() == false)
				throw new PrivaDorException("ISAMファイルがオープンされていません。") { ErrorCode = 3002, ErrorCode2 = 3 };
			// Creating needs an index number of at least 2.
			if (inIdxNum <= 1)
				throw new PrivaDorException(" インデックス番号が不正です。") { ErrorCode = 3002, ErrorCode2 = 4 };

			String myFname;
			try
			{
				myFname = CreateFileName(myParent.getFilePath(null), inIdxNum);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスファイル名が不正です。", e) { ErrorCode = 3002, ErrorCode2 = 5 };
			}

			// An existing file is never overwritten, so an index number can be created only once
			// per parent file.
			if (File.Exists(myFname))
				throw new PrivaDorException("同じ名前のファイル名が存在します。") { ErrorCode = 3002, ErrorCode2 = 6 };

			// 4096 bytes must hold the file header and each full record; see getRecord.
			FileBuff = new Byte[4096];
			try
			{

				// The new file gets the same access rules as the parent data file, where the
				// platform can read them.
				FileSecurity fSecurity = null;
				try { fSecurity = new FileSecurity(myParent.getFilePath(null), AccessControlSections.Access); }
				catch (PlatformNotSupportedException) { }
				FStream = File.Create(myFname, FileBuff.Length, FileOptions.RandomAccess, fSecurity);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("ファイルの作成に失敗しました。", e) { ErrorCode = 3002, ErrorCode2 = 7 };
			}

			try
			{
				ParentFile = inParent;
				// FID and version come from the parent; the open constructor later insists that
				// the stored FID equals the parent's.
				FID = myParent.getFID(null);
				ISAMVer = myParent.getVersion(null);
				SubKeyInfo = new KeyInfo(inKeyInfo);
				AllRecCnt = 0;
				KeyCnt = 0;
				RecCnt = 0;
				RecFirstPos = 0;
				RecLastPos = 0;
				RecRootPos = 0;
				DelRecCnt = 0;
				DelRecFirstPos = 0;
				DelRecLastPos = 0;
				SubKeyInfo = new KeyInfo(inKeyInfo);
				// Writes a header whose counts and positions are all zero, so the file holds only
				// the header and the first record will be appended at offset Length().
				WriteHeader();
			}
			catch (Exception e)
			{
				// Close releases the stream only; the file created above stays on disk, and a
				// second create with the same number then meets the existence check.
				Close();
				throw new PrivaDorException("サブインデックス情報の作成に失敗しました。", e) { ErrorCode = 3002, ErrorCode2 = 8 };
			}
			FilePath = myFname;
			IdxNum = inIdxNum;
			return;
		}

		/**
		 *  コンストラクタ(サブインデックスファイルオープン)
		 *
		 *  @param	inParent			サブインデックスの親インスタンス
		 *  @param	inIdxNum				インデックス番号
		 *  @param	inMode				ファイルオープンモード
		 *  @exception	PrivaDorException		不正なパラメータ
		 */
		public	SubIndex(System.Object inParent, int inIdxNum, IsamOpenMode inMode)
		{
			FStream = null;
			String myFname = null;
			FIsam myParent = null;
			String myFID = null;
			if (inParent == null)
				throw new PrivaDorException("サブインデックスファイルが未設定です。") { ErrorCode = 3001, ErrorCode2 = 1 };
			try
			{
				myParent = (FIsam)inParent;
			}
			catch (InvalidCastException)
			{
				throw new PrivaDorException("サブインデックスファイルが不正です。") { ErrorCode = 3001, ErrorCode2 = 2 };
			}
			if (myParent.isOpen() == false)
				throw new PrivaDorException("ISAMファイルがオープンされていません。") { ErrorCode = 3001, ErrorCode2 = 3 };
			// Opening accepts any index number from 1.
			if (inIdxNum < 1)
				throw new PrivaDorException(" インデックス番号が不正です。") { ErrorCode = 3001, ErrorCode2 = 4 };

			// Only READ_WRITE and READ_ONLY are handled; any other mode ends with ErrorCode2 5
			// before the file is touched.
			switch (inMode)
			{
				case IsamOpenMode.READ_WRITE:
				case IsamOpenMode.READ_ONLY:
					try
					{
						myFname = CreateFileName(myParent.getFilePath(null), inIdxNum);
					}
					catch (Exception e)
					{
						throw new PrivaDorException("サブインデックスファイル名が不正です。", e) { ErrorCode = 3001, ErrorCode2 = 6 };
					}
					if (File.Exists(myFname) == false)
						throw new PrivaDorException("指定されたファイルが存在しません。") { ErrorCode = 3001, ErrorCode2 = 7 };


					try
					{
						// A read-only open lets other readers share the file; a read-write open
						// takes it exclusively, so a second open of the same file while it is held
						// read-write fails with ErrorCode2 8.
						if (inMode == IsamOpenMode.READ_ONLY)
						{
							FStream = File.Open(myFname, FileMode.Open, FileAccess.Read, FileShare.Read);
						}
						else
						{
							FStream = File.Open(myFname, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
						}
					}
					catch (Exception e)
					{
						throw new PrivaDorException("ファイルのオープンに失敗しました。", e) { ErrorCode = 3001, ErrorCode2 = 8 };
					}

					// FileBuff must exist before ReadHeader, which reads into it.
					FileBuff = new Byte[4096];
					ParentFile = inParent;
					FilePath = myFname;
					IdxNum = inIdxNum;

					try
					{
						ReadHeader();
					}
					catch (Exception e)
					{
						Close();
						throw new PrivaDorException("ヘッダ情報が読み込めません。", e) { ErrorCode = 3001, ErrorCode2 = 9 };
					}

					myFID = myParent.getFID(null);
					// Contains plus equal length amounts to exact ordinal equality, because a
					// string of the same length that contains another is that string. A file whose
					// stored FID differs from the parent's is closed again.
					if ((FID.Contains(myFID) == false) || (FID.Length != myFID.Length))
					{
						Close();
						throw new PrivaDorException("FIDが一致しません。") { ErrorCode = 3001, ErrorCode2 = 10 };
					};
					return;
				default:
					throw new PrivaDorException("ファイルオープン方法が不正です。") { ErrorCode = 3001, ErrorCode2 = 5 };
			}
		}
		#endregion

		#region デストラクタ
		/// <summary>
		/// Close disposes and nulls SubKeyInfo only while the stream is open; the check below
		/// handles key info left when Close returned early on a null stream.
		/// </summary>
		private void ReleaseResources()
		{
			Close();
			if (FileBuff != null)
			{
				FileBuff = null;
			}
			if (SubKeyInfo != null)
			{
				SubKeyInfo.Dispose();
			}
		}
		#endregion

		#region publicメソッド

		/**
         *  サブインデックスファイルを閉じる
         *
         *  @return	クローズ結果
         */
		public	int Close()
		{
			// Returns 0 whether or not anything was open, so it can be called again after closing.
			if (FStream == null)
				return 0;
			FStream.Close();
			if (FStream != null)
			{
				FStream.Dispose();
			}
			FStream = null;
			// Counters and positions are zeroed, but FID, ISAMVer, FilePath and IdxNum are kept:
			// getFID and getVersion still answer after Close, while getFilePath returns null.
			BuildID = 0;
			AllRecCnt = 0;
			KeyCnt = 0;
			RecCnt = 0;
			RecFirstPos = 0;
			RecLastPos = 0;
			RecRootPos = 0;
			DelRecCnt = 0;
			DelRecFirstPos = 0;
			DelRecLastPos = 0;
			if (SubKeyInfo != null)
			{
				SubKeyInfo.Dispose();
			}
			SubKeyInfo = null;
			return 0;
		}

		/**
         *  ファイルパス名を取得
         *
         *  @param	otPath		ファイルパス名の出力バッファ
         *  @return	ファイルパス名
         */
		public	String getFilePath(String otPath)
		{
			if (FStream == null)
				return null;
			// Strings are immutable and otPath is passed by value, so the caller's variable never
			// receives the path; only the return value carries it.
			if (otPath == null)
				return String.Copy(FilePath);
			otPath.Remove(0);
			otPath = String.Copy(FilePath);
			return otPath;
		}

		/**
         *  ビルドIDを取得
         *
         *  @return	ビルドID
         */
		public	int getBuildID()
		{
			return BuildID;
		}

		/**
		 *  ファイルオープン状態を取得
		 *
		 *  @return	0:未オープン　1:オープン
		 */
		public	bool isOpen()
		{
			int result = 0;
			if (FStream != null)
				result = 1;
			return (result == 1 ? true : false);
		}

		/**
         *  FIDを取得
         *
         *  @param	otFID		FIDの出力バッファ
         *  @return	FID
         */
		public	String getFID(String otFID)
		{
			if (otFID == null)
				return String.Copy(FID);
			otFID = String.Copy(FID);
			return otFID;
		}

		/**
         *  ISAMVerを取得
         *
         *  @param	otVer		ISAMVerの出力バッファ
         *  @return	ISAMVer
         */
		public	String getVersion(String otVer)
		{
			if (otVer == null)
				return String.Copy(ISAMVer);
			otVer = String.Copy(ISAMVer);
			return otVer;
		}

		/**
         *  レコード数を取得
         *
         *  @return	レコード数
         */
		public	uint getRecCnt()
		{
			return RecCnt;
		}

		/**
         *  削除レコード数を取得
         *
         *  @return	削除レコード数
         */
		public	uint getDelRecCnt()
		{
			return DelRecCnt;
		}

		/**
         *  全レコード数を取得(レコード数+削除レコード数)
         *
         *  @return	全レコード数
         */
		public	uint getAllRecCnt()
		{
			return AllRecCnt;
		}

		/**
         *  キー数を取得(Uniqueのあるキーのみ)
         *
         *  @return	キー数
         */
		public	uint getKeyCnt()
		{
			return KeyCnt;
		}

		/**
         *  ヘッダー部の長さを取得
         *
         *  @return	ヘッダー部の長さ
         */
		public	static int Length()
		{
			// Header size in bytes: 120 bytes of fixed fields (offsets 0 to 119, see ReadHeader)
			// plus a KeyInfo block of 59 bytes and two values of keyType_EN's underlying type. It
			// is also the smallest valid record offset.
			return Marshal.SizeOf(Enum.GetUnderlyingType(typeof(keyType_EN))) * 2 + 179;
		}
		#endregion

		#region アクセサメソッド

		/**
		 *  キー情報を取得
		 *
		 *  @return	キー情報
		 */
		public	PrivaDor.KeyInfo getKeyInfo()
		{
			// Returns a new KeyInfo built from SubKeyInfo, not SubKeyInfo itself.
			return new KeyInfo(SubKeyInfo);
		}

		/**
		 *  キー名を取得
		 *
		 *  @param	otStr	キー名出力バッファ
		 *  @return	キー名
		 */
		public	String getKeyName(String otStr)
		{
			return SubKeyInfo.getKeyName(otStr);
		}

		/**
		 *  キー長を取得
		 *
		 *  @return キー長
		 */
		public	int getKeyLen()
		{
			return SubKeyInfo.getKeyLen();
		}

		/**
		 *  キー位置を取得
		 *  @return キー位置
		 */
		public	int getKeyPos()
		{
			return SubKeyInfo.getKeyPos();
		}

		/**
		 *  キータイプを取得
		 *
		 *  @return キータイプ
		 */
		public	keyType_EN getKeyType()
		{
			return SubKeyInfo.getKeyType();
		}

		/**
		 *  キーオーダを取得
		 *
		 *  @return キーオーダ
		 */
		public	byte getKeyOrder()
		{
			return SubKeyInfo.getKeyOrder();
		}

		/**
		 *  キーUnique設定を取得
		 *
		 *  @return キー Unique設定
		 */
		public	byte getKeyUniqueFlg()
		{
			return SubKeyInfo.getKeyUniqueFlg();
		}
	
		/**
		 *  ソートキー長を取得
		 *
		 *  @return ソートキー長
		 */
		public	int getSrtKeyLen()
		{
			// Each record stores getKeyLen() key bytes followed by getSrtKeyLen() sort key bytes;
			// getRecord reads exactly their sum after the 50-byte header.
			return SubKeyInfo.getSrtKeyLen();
		}
		
		/**
		 *  ソートキー位置を取得
		 *
		 *  @return ソートキー位置
		 */
		public	int getSrtKeyPos()
		{
			return SubKeyInfo.getSrtKeyPos();
		}
		/**
		 *  ソートキータイプを取得
		 *
		 *  @return ソートキータイプ
		 */
		public	keyType_EN getSrtKeyType()
		{
			return SubKeyInfo.getSrtKeyType();
		}

		/**
		 *  ソートキーオーダを取得
		 *
		 *  @return ソートキーオーダ
		 */
		public byte getSrtKeyOrder()
		{
			return SubKeyInfo.getSrtKeyOrder();
		}
		#endregion

		#region 主要public関数

		/*
		 * レコードを探す
		 *
		 * @param	byte[]	inKey	探すキー
		 * @return	データレコード又はnull
		 */
		public	SubIndexRecord ReadRecord(byte[] inKey)
		{
			SubIndexRecord myRec = null;

			if (inKey == null)
				throw new PrivaDorException("キーが未指定です。") { ErrorCode = 3101, ErrorCode2 = 1 };
			int myKeyLen = SubKeyInfo.getKeyLen();
			// String keys may be shorter or longer than the key length. Other key types must hold
			// the key, and a sort key after it is not compared.
			if ((inKey.Length < myKeyLen) && (SubKeyInfo.getKeyType() != keyType_EN.ISKEY_UNICODE))
				throw new PrivaDorException("キー長が不正です。") { ErrorCode = 3101, ErrorCode2 = 2 };
			// An empty index has no root to descend from.
			if (RecCnt == 0)
				return null;
			// Plain binary search down the tree: a negative comparison follows the lesser child, a
			// positive one the greater child, until a match or a missing child at position 0.
			long mypos = RecRootPos;

			do
			{
				try
				{
					myRec = getRecord(mypos);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコードが読み込みに失敗しました。", e) { ErrorCode = 3101, ErrorCode2 = 3 };
				}
				if (myRec == null)
					break;
				int ret;
				try
				{
					// KeyCmpOpt_EN.Key leaves the sort key out, so the match is the tree record of
					// the key's run, which is the first of all records sharing that key; its
					// duplicates follow it through NextRecord.
					ret = SyriVan.KeyCompare(inKey, myRec.getKeyData(null),
						SubKeyInfo, IdxNum,
						 KeyCmpOpt_EN.Key);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコードの内容が不正です。", e) { ErrorCode = 3101, ErrorCode2 = 4 };
				}
				if (ret == 0)
					return myRec;
				else
				{
					if (ret < 0)
						mypos = myRec.getLtChildRecPos();
					else
						mypos = myRec.getGtChildRecPos();
				}
				// Records passed over are disposed; only the matching record goes back to the
				// caller, who must dispose it.
				if (myRec != null)
				{
					myRec.Dispose();
				}
			} while (mypos != 0);
			
			return null;
		}

		/**
		 * レコードを探す
		 *
		 * @return	先頭データレコード又はnull
		 */
		public	SubIndexRecord FirstRecord()
		{
			// RecFirstPos and RecLastPos are the two ends of the prev/next chain, so FirstRecord
			// and LastRecord return the first and last records in chain order.
			if (RecCnt == 0)
				return null;

			//サブインデックスレコード取得
			SubIndexRecord myRec;
			try
			{
				myRec = getRecord(RecFirstPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードの読込に失敗しました。", e) { ErrorCode = 3102, ErrorCode2 = 1 };
			}
			return myRec;
		}

		/**
         * レコードを探す
         *
         * @return	最下尾データレコード又はnull
         */
		public	SubIndexRecord LastRecord()
		{
			if (RecCnt == 0)
				return null;

			//サブインデックスレコード取得
			SubIndexRecord myRec;
			try
			{
				myRec = getRecord(RecLastPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードの読込に失敗しました。", e) { ErrorCode = 3103, ErrorCode2 = 1 };
			}
			return myRec;
		}

		/**
		 * レコードを探す
		 *
		 * @param	inRec	現在のサブインデックスレコード
		 * @return	次データレコード又はnull
		 */
		public	SubIndexRecord NextRecord(SubIndexRecord inRec)
		{
			if (inRec == null)
				throw new PrivaDorException("入力レコードがありません。") { ErrorCode = 3104, ErrorCode2 = 1 };

			//パラメータの親を確認し、ビルドIDを確認
			if ((this.Equals(inRec.getParentFile())) && (inRec.getBuildID() == BuildID))
			{
				SubIndexRecord myHdrRec;

				//サブインデックスレコード状態取得
				try
				{
					// The links are read again from the file instead of taken from inRec, so a
					// record read before later inserts or deletes still steps to its current
					// neighbour.
					myHdrRec = getRecHeader(inRec.getRecPos());
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコード状態取得に失敗しました。", e) { ErrorCode = 3104, ErrorCode2 = 3 };
				}
				long mypos = myHdrRec.getNextRecPos();
				if (myHdrRec != null)
				{
					myHdrRec.Dispose();
				}
				// Next position 0 marks the end of the chain.
				if (mypos == 0)
					return null;

				// 次サブインデックスレコード取得
				SubIndexRecord myRec;
				try
				{
					myRec = getRecord(mypos);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("次レコード読込に失敗しました。", e) { ErrorCode = 3104, ErrorCode2 = 4 };
				}
				return myRec;
			}
			throw new PrivaDorException("次レコード検索が許可されません。") { ErrorCode = 3104, ErrorCode2 = 2 };
		}

		/**
		 * レコードを探す
		 *
		 * @param	inRec	現在のサブインデックスレコード
		 * @return	前データレコード又はnull
		 */
		public	SubIndexRecord PrevRecord(SubIndexRecord inRec)
		{
			if (inRec == null)
				throw new PrivaDorException("入力レコードがありません。") { ErrorCode = 3105, ErrorCode2 = 1 };

			// パラメータの親を確認し、ビルドIDを確認
			if ((this.Equals(inRec.getParentFile())) && (inRec.getBuildID() == BuildID))
			{
				SubIndexRecord myHdrRec;

				// サブインデックスレコード状態取得
				try
				{
					// As in NextRecord, the Prev link comes from the header currently in the file,
					// and position 0 marks the start of the chain.
					myHdrRec = getRecHeader(inRec.getRecPos());
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコード状態取得に失敗しました。", e) { ErrorCode = 3105, ErrorCode2 = 3 };
				}
				long mypos = myHdrRec.getPrevRecPos();
				if (myHdrRec != null)
				{
					myHdrRec.Dispose();
				}
				if (mypos == 0)
					return null;

				// 前サブインデックスレコード取得
				SubIndexRecord myRec;
				try
				{
					myRec = getRecord(mypos);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("前レコード読込に失敗しました。", e) { ErrorCode = 3105, ErrorCode2 = 4 };
				}
				return myRec;
			}
			throw new PrivaDorException("前レコード検索が許可されません。") { ErrorCode = 3105, ErrorCode2 = 2 };
		}

		/**
		 * 指定したキーの文字列に合致するレコードをすべてListに入れて返す
		 *
		 * @param	inKey	探すキー
		 * @return	データレコード又はnull
		 */
		public	List<SubIndexRecord> ReadRecordWords(String inKey)
		{
			SubIndexRecord myRec;
			if (inKey == null)
				throw new PrivaDorException("キーが未指定です。") { ErrorCode = 3701, ErrorCode2 = 1 };
			// Prefix search works only on Unicode string keys.
			if (SubKeyInfo.getKeyType() != keyType_EN.ISKEY_UNICODE)
				throw new PrivaDorException("キータイプがUNICODEではありません。") { ErrorCode = 3701, ErrorCode2 = 2 };

			int myKeyLen = SubKeyInfo.getKeyLen();
			if (inKey.Length > myKeyLen)
				throw new PrivaDorException("キー長が不正です。") { ErrorCode = 3701, ErrorCode2 = 3 };
			// Returns null, not an empty list, both for an empty index and when no key has the
			// prefix.
			if (RecCnt == 0)
				return null;

			long mypos = RecRootPos;
			// Prefix search: only the first myKeyString.Length characters of each stored key are
			// compared. Example: "AB" matches "ABC" and "ABX". The padding left by removed spaces
			// and apostrophes is not part of the prefix, unless nothing else is left.
			String myKeyString = SyriVan.KeyStringConv(inKey);
			if (myKeyString.TrimEnd('\0').Length > 0)
				myKeyString = myKeyString.TrimEnd('\0');
			do
			{
				try
				{
					// The missing-record exception is thrown inside the try and wrapped by its
					// catch, so callers see ErrorCode2 5 with the 4 as its inner exception.
					myRec = getRecord(mypos);
					if (myRec == null)
						throw new PrivaDorException("レコードが存在しません。") { ErrorCode = 3701, ErrorCode2 = 4 };
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコード読み込みに失敗しました。", e) { ErrorCode = 3701, ErrorCode2 = 5 };
				}
				int cmpResult;
				try
				{
					// Compares at most myKeyString.Length characters of each side; the stored key
					// bytes pass through the same KeyStringConv as the search text, so both sides
					// are normalised alike.
					cmpResult = String.Compare(myKeyString, 0,
					SyriVan.KeyStringConv(SyriVan.ArrayToString(myRec.getKeyData(null), 0, getKeyLen())), 0, myKeyString.Length,
					StringComparison.Ordinal);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコードの内容が不正です。", e) { ErrorCode = 3701, ErrorCode2 = 6 };
				}

				// The chain is in key order, so all records with the prefix lie next to each
				// other; from the first hit the code walks backwards, then forwards, until the
				// prefix stops matching. Example: chain AA, AB1, AB2, AC and prefix AB; a hit on
				// AB2 adds AB1 in front, stops at AA, then stops at AC, giving [AB1, AB2].
				if (cmpResult == 0)
				{
					SubIndexRecord currentRec;
					List<SubIndexRecord> recList = new List<SubIndexRecord>();
					recList.Add(myRec);
					currentRec = myRec;
					while (currentRec.getPrevRecPos() != 0)
					{
						try
						{
							currentRec = PrevRecord(currentRec);
							if (currentRec == null)
								throw new PrivaDorException("レコードが存在しません。") { ErrorCode = 3701, ErrorCode2 = 7 };
						}
						catch (Exception e)
						{
							throw new PrivaDorException("レコード読み込みに失敗しました。", e) { ErrorCode = 3701, ErrorCode2 = 8 };
						}
						try
						{
							cmpResult = String.Compare(myKeyString, 0,
							SyriVan.KeyStringConv(SyriVan.ArrayToString(currentRec.getKeyData(null), 0, getKeyLen())), 0, myKeyString.Length,
							StringComparison.Ordinal);
						}
						catch (Exception e)
						{
							throw new PrivaDorException("レコードの内容が不正です。", e) { ErrorCode = 3701, ErrorCode2 = 9 };
						}
						if (cmpResult != 0)
							break;
						// Inserting at index 0 keeps the list in chain order.
						recList.Insert(0,currentRec);
					}
					currentRec = myRec;
					while (currentRec.getNextRecPos() != 0)
					{
						try
						{
							currentRec = NextRecord(currentRec);
							if (currentRec == null)
								throw new PrivaDorException("レコードが存在しません。") { ErrorCode = 3701, ErrorCode2 = 10 };
						}
						catch (Exception e)
						{
							throw new PrivaDorException("レコード読み込みに失敗しました。", e) { ErrorCode = 3701, ErrorCode2 = 11 };
						}
						try
						{
							cmpResult = String.Compare(myKeyString, 0,
							SyriVan.KeyStringConv(SyriVan.ArrayToString(currentRec.getKeyData(null), 0, getKeyLen())), 0, myKeyString.Length,
							StringComparison.Ordinal);
						}
						catch (Exception e)
						{
							throw new PrivaDorException("レコードの内容が不正です。", e) { ErrorCode = 3701, ErrorCode2 = 12 };
						}
						if (cmpResult != 0)
							break;
						recList.Add(currentRec);
					}
					return recList;
				}
				// A descending index holds the greater keys on the left.
				if (getKeyOrder() != 'A')
					cmpResult = -cmpResult;
				if (cmpResult < 0)
					mypos = myRec.getLtChildRecPos();
				else
					mypos = myRec.getGtChildRecPos();
				if (myRec != null)
				{
					myRec.Dispose();
				}
			} while (mypos != 0);

			return null;
		}

		/**
		 * サブインデックスレコードを追加する
		 *
		 * @param	inRec	追加するサブインデックスレコード
		 * @exception	PrivaDorException	不正なパラメータ
		 */
		public	void AddRecord(SubIndexRecord inRec)
		{
			if (inRec == null)
				throw new PrivaDorException("サブインデックスレコードが未指定です。") { ErrorCode = 3301, ErrorCode2 = 1 };
			if (inRec.isHeaderOnly() == true)
				throw new PrivaDorException("サブインデックスレコードのデータ部がありません。") { ErrorCode = 3301, ErrorCode2 = 2 };
			if (inRec.getRecStat() != DataRecStat_EN.REC_NEW)
				throw new PrivaDorException("このサブインデックスレコードは追加できません。") { ErrorCode = 3301, ErrorCode2 = 3 };
			// A stream opened READ_ONLY cannot take records.
			if (FStream.CanWrite == false)
				throw new PrivaDorException("このファイルは書込みが許可されません。") { ErrorCode = 3301, ErrorCode2 = 4 };

			//追加位置調査時の情報用構造体(この意味エラー時にサブインデックスレコードに設定できない)
			SubIndexRecordPos_T myPos = new SubIndexRecordPos_T();

			// 親ファイルとレコード位置を設定する
			try
			{
				// The record always goes at the current end of the file; slots on the deleted list
				// are not taken here.
				inRec.setParentFile(this);
				inRec.setRecPos(FStream.Length);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコード基本情報設定時にエラーが発生しました。", e) { ErrorCode = 3301, ErrorCode2 = 5 };
			}

			// レコードの関係から挿入位置を探す
			try
			{
				// Sets inRec's links, and its EachKeyFlg when it joins a run, and collects in
				// myPos copies of the neighbours it changed; nothing is written yet.
				FindInsertRecordPos(inRec, myPos);
			}
			catch (PrivaDorException e)
			{
				throw new PrivaDorException("レコード追加位置検索にエラーが発生しました。", e) { ErrorCode = 3301, ErrorCode2 = 6 };
			}

			// サブインデックスレコードを追加する
			try
			{
				// The record is written before the neighbours' headers, so the file already holds
				// it when they start pointing at its offset. REC_OLD then makes a second AddRecord
				// of the same object fail with ErrorCode2 3.
				WriteRecord(inRec);
				inRec.setRecStat(DataRecStat_EN.REC_OLD);
			}
			catch (PrivaDorException e)
			{
				throw new PrivaDorException("サブインデックスレコード書込時にエラーが発生しました。", e) { ErrorCode = 3301, ErrorCode2 = 7 };
			}

			// サブインデックスレコード内の関係情報を更新する
			try
			{
				if (myPos.PrevPos != null)
					WriteRecHeader(myPos.PrevPos);
				if (myPos.NextPos != null)
					WriteRecHeader(myPos.NextPos);
				if (myPos.ParentPos != null)
					WriteRecHeader(myPos.ParentPos);
				if (myPos.LtChildPos != null)
					WriteRecHeader(myPos.LtChildPos);
				if (myPos.GtChildPos != null)
					WriteRecHeader(myPos.GtChildPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("リレーションレコードヘッダ書込時にエラーが発生しました。", e) { ErrorCode = 3301, ErrorCode2 = 8 };
			}

			// サブインデックスヘッダを更新する
			AllRecCnt++;
			if (inRec.getEachKeyFlg() == 0)
				KeyCnt++;

			// 今までレコードがない場合は、最初の位置にして終わる(ここのみ)。
			RecCnt++;
			// With one record it becomes root, first and last. Otherwise, a new flag 1 record
			// whose Next is the root was put before the root's own key and took over its tree
			// place, so it becomes the root. Example: root R holds key K alone; adding N with key
			// K and a smaller sort key gives N flag 1 and N.Next = R, so RecRootPos moves to N. A
			// record whose Next was the first, or whose Prev was the last, becomes the new first
			// or last.
			if (RecCnt == 1)
			{
				RecRootPos = inRec.getRecPos();
				RecFirstPos = inRec.getRecPos();
				RecLastPos = inRec.getRecPos();
			}
			else
			{
				// 挿入した位置のキー位置が先頭のときにルートを更新
				if ((inRec.getEachKeyFlg() == 1) &&
				    (inRec.getNextRecPos() == RecRootPos))
					RecRootPos = inRec.getRecPos();

				// 挿入した位置がもともと先頭なら、先頭にする
				if (RecFirstPos == inRec.getNextRecPos())
					RecFirstPos = inRec.getRecPos();
				// 挿入した位置がもともと最終なら、最終にする
				if (RecLastPos == inRec.getPrevRecPos())
					RecLastPos = inRec.getRecPos();
			}

			try
			{
				// The file header is written last, after the record and every neighbour header.
				WriteHeader();
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ書込時にエラーが発生しました。", e) { ErrorCode = 3301, ErrorCode2 = 9 };
			}
			if (myPos.PrevPos != null)
			{
				myPos.PrevPos.Dispose();
			}
			if (myPos.NextPos != null)
			{
				myPos.NextPos.Dispose();
			}
			if (myPos.ParentPos != null)
			{
				myPos.ParentPos.Dispose();
			}
			if (myPos.LtChildPos != null)
			{
				myPos.LtChildPos.Dispose();
			}
			if (myPos.GtChildPos != null)
			{
				myPos.GtChildPos.Dispose();
			}
			// myPos is disposed only when its type implements IDisposable; otherwise the cast
			// yields null.
			IDisposable posDisp = myPos as IDisposable;
			if (posDisp != null)
			{
				posDisp.Dispose();
			}
		}

		/*
		 * サブインデックスレコードを更新する
		 *
		 *	@param	byte[]	inKey		キー
		 *	@param	byte[]	inNewKey		キー
		 *	@param	int		inRecPos	データレコード位置
		 *	@param	int		inNewRecPos	データレコードの新しい位置
		 *	@param	int		inSubIdxPos	サブインデックスレコード位置
		 *	@exception	PrivaDorException	不正なパラメータ
		 */
		public	void UpdateRecord(byte[] inKey, byte[] inNewKey,
				long inRecPos, long inNewRecPos,
				long inSubIdxPos)
		{
			SubIndexRecord Rec = null;
			SubIndexRecord outOldRec = null;

			if (inKey == null)
				throw new PrivaDorException("検索キーが未指定です。") { ErrorCode = 3401, ErrorCode2 = 1 };
			if (inNewKey == null)
				throw new PrivaDorException("更新キーが未指定です。") { ErrorCode = 3401, ErrorCode2 = 2 };
			// A data record position inside the parent's header cannot be valid.
			if (inNewRecPos < FIsam.Length())
				throw new PrivaDorException("新しいデータレコード位置が不正です。") { ErrorCode = 3401, ErrorCode2 = 3 };
			if (FStream.CanWrite == false)
				throw new PrivaDorException("このファイルは書込みが許可されません。") { ErrorCode = 3401, ErrorCode2 = 4 };

			// The record is found either directly at inSubIdxPos or by looking up inKey and
			// walking the run of equal keys until the data record position matches. Any error
			// raised in this block comes out wrapped with ErrorCode2 9.
			try
			{
				// 更新対象データを得る
				if (inSubIdxPos != 0)
					Rec = getRecord(inSubIdxPos);
				else
				{
					SubIndexRecord outRec = ReadRecord(inKey);
					SubIndexRecord outPrevRec = null;
					while (true)
					{
						if (outRec == null)
							throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3401, ErrorCode2 = 5 };

						if (outRec.getDataRecPos() == inRecPos)
						{
							// レコードが見つかった。
							Rec = outRec;
							if (outPrevRec != null)
							{
								outPrevRec.Dispose();
							}
							break;
						}
						// A run ends at a record with EachKeyFlg 0 (a lone key) or 3 (the run's
						// last member), or at the chain end. Example: a run with data positions
						// 1000, 2000, 3000 and flags 1, 2, 3 reaches 3000 in two NextRecord steps;
						// searching for 4000 stops at 3000 with ErrorCode2 6.
						if ((outRec.getEachKeyFlg() == 0) ||
							(outRec.getEachKeyFlg() == 3) ||
						    (outRec.getNextRecPos() == 0))
						{
							outRec.Dispose();
							if (outPrevRec != null)
							{
								outPrevRec.Dispose();
							}
							throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3401, ErrorCode2 = 6 };
						}
						outPrevRec = outRec;
						outRec = NextRecord(outPrevRec);
					}
				}

				// キーが変更されるため、他から使われているか調べる
				if (Rec.getDelFlg() == 255)
				{
					Rec.Dispose();
					throw new PrivaDorException("このレコードは別の処理によって削除済みです。") { ErrorCode = 3401, ErrorCode2 = 7 };
				}
				// This check also covers the inSubIdxPos path, where no data position was compared
				// yet.
				if (Rec.getDataRecPos() != inRecPos)
					throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3401, ErrorCode2 = 8 };

				// 更新前データをoutOldRecにコピー
				//	バッファにすでに読み込まれている場合は、その値が変更されるので
				//	故意に値のみ別のインスタンスに保存している
				outOldRec = new SubIndexRecord(this);
				outOldRec.setRecStat(Rec.getRecStat());
				outOldRec.setRecPos(Rec.getRecPos());
				outOldRec.setPrevRecPos(Rec.getPrevRecPos());
				outOldRec.setNextRecPos(Rec.getNextRecPos());
				outOldRec.setParentRecPos(Rec.getParentRecPos());
				outOldRec.setLtChildRecPos(Rec.getLtChildRecPos());
				outOldRec.setGtChildRecPos(Rec.getGtChildRecPos());
				outOldRec.setDataRecPos(Rec.getDataRecPos());
				// Only Rec takes the new data position; outOldRec keeps the old links for the
				// counter updates further down.
				Rec.setDataRecPos(inNewRecPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスレコード状況検索中にエラーが発生しました。", e) { ErrorCode = 3401, ErrorCode2 = 9 };
			}

			// キーが一致する場合は、データレコード位置のみ更新して処理終了
			if (SyriVan.KeyCompare(inKey, inNewKey, SubKeyInfo, IdxNum, KeyCmpOpt_EN.All) == 0)
			{
				WriteRecHeader(Rec);
				if (Rec != null)
				{
					Rec.Dispose();
				}
				if (outOldRec != null)
				{
					outOldRec.Dispose();
				}
				return;
			}

			// キーの位置一時保存用構造体
			SubIndexRecordPos_T ChkdelPos = new SubIndexRecordPos_T();
			ChkdelPos.PrevPos = null;
			ChkdelPos.NextPos = null;
			ChkdelPos.ParentPos = null;
			ChkdelPos.LtChildPos = null;
			ChkdelPos.GtChildPos = null;
			ChkdelPos.ExtRecPos = null;

			// 更新後キーの位置一時保存用構造体
			SubIndexRecordPos_T findinsPos = new SubIndexRecordPos_T();
			findinsPos.PrevPos = null;
			findinsPos.NextPos = null;
			findinsPos.ParentPos = null;
			findinsPos.LtChildPos = null;
			findinsPos.GtChildPos = null;
			findinsPos.ExtRecPos = null;

			// 削除対象レコードで他からのリレーションを削除
			try
			{
				// The record is unlinked and the neighbours' new headers are written first, so the
				// insert search below reads a tree and chain that no longer pass through Rec.
				ChkDeleteRecordPos(Rec, ChkdelPos);

				if (ChkdelPos.PrevPos != null)
					WriteRecHeader(ChkdelPos.PrevPos);
				if (ChkdelPos.NextPos != null)
					WriteRecHeader(ChkdelPos.NextPos);
				if (ChkdelPos.ParentPos != null)
					WriteRecHeader(ChkdelPos.ParentPos);
				if (ChkdelPos.LtChildPos != null)
					WriteRecHeader(ChkdelPos.LtChildPos);
				if (ChkdelPos.GtChildPos != null)
					WriteRecHeader(ChkdelPos.GtChildPos);
				if (ChkdelPos.ExtRecPos != null)
					WriteRecHeader(ChkdelPos.ExtRecPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードのキー変更検索中にエラーが発生しました。", e) { ErrorCode = 3401, ErrorCode2 = 10 };
			}

			// Until it is inserted again the record counts as removed, so first, last and root
			// move off it as in DeleteRecord, and onto it as in AddRecord below.
			RecCnt--;
			if (RecFirstPos == outOldRec.getRecPos())
				RecFirstPos = outOldRec.getNextRecPos();
			if (RecLastPos == outOldRec.getRecPos())
				RecLastPos = outOldRec.getPrevRecPos();
			// Rec's EachKeyFlg still holds its old value here. A flag 1 root hands the root to its
			// run successor; a lone root with children was already replaced inside
			// ChkDeleteRecordPos; a lone root with no children was the only record, so RecCnt is
			// now 0.
			if (RecRootPos == outOldRec.getRecPos())
			{
				if (Rec.getEachKeyFlg() == 1)
					RecRootPos = ChkdelPos.NextPos.getRecPos();
				else if (RecCnt == 0)
					RecRootPos = 0;
			}

			// レコードの値を引数で与えられた値に更新する
			//	このメソッドでのみ可能な関係の直接書換を行っている。
			try
			{
				// Links are cleared and EachKeyFlg set to 0, because FindInsertRecordPos sets the
				// flag only when it meets an equal key; for a new key the 0 set here stays.
				Rec.setEachKeyFlg(0);
				Rec.setPrevRecPos(0);
				Rec.setNextRecPos(0);
				Rec.setParentRecPos(0);
				Rec.setLtChildRecPos(0);
				Rec.setGtChildRecPos(0);

				// キー
				int keyLen = SubKeyInfo.getKeyLen();
				byte[] work = new byte[keyLen];
				Buffer.BlockCopy(inNewKey, 0, work, 0, keyLen);
				Rec.setKeyData(work);
				work = null;
				// ソートキー
				int srtKeyLen = SubKeyInfo.getSrtKeyLen();
				work = new byte[srtKeyLen];
				Buffer.BlockCopy(inNewKey, keyLen, work, 0, srtKeyLen);
				Rec.setSrtKeyData(work);
				work = null;
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードのキー変更検索中にエラーが発生しました。", e) { ErrorCode = 3401, ErrorCode2 = 10 };
			}

			// キー挿入位置の検索（キーは引数から変更済み）
			try
			{
				// With RecCnt already lowered, an index whose only record is Rec counts as empty
				// for this search, which then makes Rec root, first and last.
				FindInsertRecordPos(Rec, findinsPos);

				if (findinsPos.PrevPos != null)
					WriteRecHeader(findinsPos.PrevPos);
				if (findinsPos.NextPos != null)
					WriteRecHeader(findinsPos.NextPos);
				if (findinsPos.ParentPos != null)
					WriteRecHeader(findinsPos.ParentPos);
				if (findinsPos.LtChildPos != null)
					WriteRecHeader(findinsPos.LtChildPos);
				if (findinsPos.GtChildPos != null)
					WriteRecHeader(findinsPos.GtChildPos);
				if (findinsPos.ExtRecPos != null)
					WriteRecHeader(findinsPos.ExtRecPos);
				// WriteRecord rewrites Rec at its own offset; unlike AddRecord, nothing is
				// appended.
				WriteRecord(Rec);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードのキー変更検索中にエラーが発生しました。", e) { ErrorCode = 3401, ErrorCode2 = 10 };
			}
			// Same root, first and last rules as in AddRecord. Only RecCnt moves; AllRecCnt,
			// DelRecCnt and KeyCnt are left as they were.
			RecCnt++;
			if ((Rec.getEachKeyFlg() == 1) && (Rec.getNextRecPos() == RecRootPos))
				RecRootPos = Rec.getRecPos();
			if (RecFirstPos == Rec.getNextRecPos())
				RecFirstPos = Rec.getRecPos();
			if (RecLastPos == Rec.getPrevRecPos())
				RecLastPos = Rec.getRecPos();

			// ヘッダ部を書き込む
			try
			{
				WriteHeader();
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ書込時にエラーが発生しました。", e) { ErrorCode = 3401, ErrorCode2 = 11 };
			}
			if (Rec != null)
			{
				Rec.Dispose();
			}
			if (outOldRec != null)
			{
				outOldRec.Dispose();
			}
			if (ChkdelPos.PrevPos != null)
			{
				ChkdelPos.PrevPos.Dispose();
			}
			if (ChkdelPos.NextPos != null)
			{
				ChkdelPos.NextPos.Dispose();
			}
			if (ChkdelPos.ParentPos != null)
			{
				ChkdelPos.ParentPos.Dispose();
			}
			if (ChkdelPos.LtChildPos != null)
			{
				ChkdelPos.LtChildPos.Dispose();
			}
			if (ChkdelPos.GtChildPos != null)
			{
				ChkdelPos.GtChildPos.Dispose();
			}
			if (ChkdelPos.ExtRecPos != null)
			{
				ChkdelPos.ExtRecPos.Dispose();
			}
			IDisposable chkdelDisp = ChkdelPos as IDisposable;
			if (chkdelDisp != null)
			{
				chkdelDisp.Dispose();
			}
			if (findinsPos.PrevPos != null)
			{
				findinsPos.PrevPos.Dispose();
			}
			if (findinsPos.NextPos != null)
			{
				findinsPos.NextPos.Dispose();
			}
			if (findinsPos.ParentPos != null)
			{
				findinsPos.ParentPos.Dispose();
			}
			if (findinsPos.LtChildPos != null)
			{
				findinsPos.LtChildPos.Dispose();
			}
			if (findinsPos.GtChildPos != null)
			{
				findinsPos.GtChildPos.Dispose();
			}
			if (findinsPos.ExtRecPos != null)
			{
				findinsPos.ExtRecPos.Dispose();
			}
			IDisposable findinsDisp = findinsPos as IDisposable;
			if (findinsDisp != null)
			{
				findinsDisp.Dispose();
			}
		}

		/*
		 * サブインデックスレコードを削除する
		 *
		 *	@param	byte	inKey		キー
		 *	@param	int		inRecPos	データレコード位置
		 *	@param	int		inSubIdxPos	サブインデックスレコード位置
		 *	@exception	PrivaDorException	不正なパラメータ
		 */
		public	void DeleteRecord(byte[] inKey, long inRecPos, long inSubIdxPos)
		{
			SubIndexRecord outRec;
			SubIndexRecord outOldRec = null;
			SubIndexRecord outDelLastRec = null;
			SubIndexRecord DelRec = null;

			if (inKey == null)
				throw new PrivaDorException("削除キーが未指定です。") { ErrorCode = 3501, ErrorCode2 = 1 };
			if (FStream.CanWrite == false)
				throw new PrivaDorException("このファイルは書込みが許可されません。") { ErrorCode = 3501, ErrorCode2 = 2 };

			SubIndexRecordPos_T myPos = new SubIndexRecordPos_T();

			// 削除する位置を探す
			try
			{
				// Same lookup as in UpdateRecord; any error raised in this block comes out wrapped
				// with ErrorCode2 7.
				if (inSubIdxPos != 0)
					DelRec = getRecord(inSubIdxPos);
				else
				{
					outRec = ReadRecord(inKey);
					while (true)
					{
						if (outRec == null)
							throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3501, ErrorCode2 = 3 };
						if (outRec.getDataRecPos() == inRecPos)
						{
							// レコードが見つかった。
							DelRec = outRec;
							if (outOldRec != null)
							{
								outOldRec.Dispose();
							}
							break;
						}
						if ((outRec.getEachKeyFlg() == 0) ||
							(outRec.getEachKeyFlg() == 3) ||
						    (outRec.getNextRecPos() == 0))
						{
							outRec.Dispose();
							if (outOldRec != null)
							{
								outOldRec.Dispose();
							}
							throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3501, ErrorCode2 = 4 };
						}
						// outOldRec first holds the previous record of this walk, and is then
						// reused below for the copy of DelRec's old links.
						outOldRec = outRec;
						outRec = NextRecord(outOldRec);
					}
				}

				if (DelRec.getDelFlg() == 255)
				{
					DelRec.Dispose();
					throw new PrivaDorException("このレコードは別の処理によって削除済みです。") { ErrorCode = 3501, ErrorCode2 = 5 };
				}
				if (DelRec.getDataRecPos() != inRecPos)
					throw new PrivaDorException("削除対象のレコードがありません。") { ErrorCode = 3501, ErrorCode2 = 6 };

				// 更新前データをoutOldRecにコピー
				outOldRec = new SubIndexRecord(this);
				outOldRec.setRecPos(DelRec.getRecPos());
				outOldRec.setPrevRecPos(DelRec.getPrevRecPos());
				outOldRec.setNextRecPos(DelRec.getNextRecPos());
				outOldRec.setParentRecPos(DelRec.getParentRecPos());
				outOldRec.setLtChildRecPos(DelRec.getLtChildRecPos());
				outOldRec.setGtChildRecPos(DelRec.getGtChildRecPos());
			}
			catch (Exception e)
			{
				throw new PrivaDorException("削除レコードの状況確認時にエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 7 };
			}

			// 削除対象でのリレーションのチェック・削除
			try
			{
				// Unlinks DelRec from tree and chain on neighbour copies held in myPos, which are
				// written next.
				ChkDeleteRecordPos(DelRec, myPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("削除レコードリレーション情報チェックでエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 8 };
			}

			try
			{
				if (myPos.PrevPos != null)
					WriteRecHeader(myPos.PrevPos);
				if (myPos.NextPos != null)
					WriteRecHeader(myPos.NextPos);
				if (myPos.ParentPos != null)
					WriteRecHeader(myPos.ParentPos);
				if (myPos.LtChildPos != null)
					WriteRecHeader(myPos.LtChildPos);
				if (myPos.GtChildPos != null)
					WriteRecHeader(myPos.GtChildPos);
				if (myPos.ExtRecPos != null)
					WriteRecHeader(myPos.ExtRecPos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("リレーションレコードヘッダ書込時にエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 9 };
			}

			// 削除済みレコードリストの最後に繋ぐ
			if (DelRecLastPos != 0)
			{
				try
				{
					// The current last deleted record takes DelRec as its Next, and DelRec takes
					// it as its Prev. With an empty list DelRec starts the list, and
					// DelRecFirstPos is set below.
					outDelLastRec = getRecord(DelRecLastPos);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("削除済みレコードリスト検索時にエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 10 };
				}
				outDelLastRec.setNextRecPos(DelRec.getRecPos());
				try
				{
					WriteRecHeader(outDelLastRec);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("削除済みレコードリスト書込時にエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 11 };
				}
				DelRec.setPrevRecPos(DelRecLastPos);
				if (outDelLastRec != null)
				{
					outDelLastRec.Dispose();
				}
			}
			try
			{
				// The deleted record keeps its Prev link. Its other links are
				// cleared because it is now the last deleted record.
				DelRec.DeleteRec();
				DelRec.setParentRecPos(0);
				DelRec.setNextRecPos(0);
				DelRec.setLtChildRecPos(0);
				DelRec.setGtChildRecPos(0);
				WriteRecHeader(DelRec);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("削除レコード書込でエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 12 };
			}

			// サブインデックスヘッダを更新する
			if (DelRec.getEachKeyFlg() == 0)
				KeyCnt--;
			// RecCnt falls and DelRecCnt rises while AllRecCnt stays, so AllRecCnt is still RecCnt
			// plus DelRecCnt.
			RecCnt--;
			DelRecCnt++;

			// 先頭レコードの再チェック
			if (RecFirstPos == outOldRec.getRecPos())
				RecFirstPos = outOldRec.getNextRecPos();

			// 最終レコードの再チェック
			if (RecLastPos == outOldRec.getRecPos())
				RecLastPos = outOldRec.getPrevRecPos();

			// ルートレコードの再チェック
			if (RecRootPos == outOldRec.getRecPos())
			{
				// A flag 1 record hands the root to the next member of its run, which
				// ChkDeleteRecordPos gave the same tree links.
				if (DelRec.getEachKeyFlg() == 1)
					RecRootPos = myPos.NextPos.getRecPos();
				else if (RecCnt == 0)
					RecRootPos = 0;
			}

			// DelRecFirstPosの再チェック
			if (DelRecFirstPos == 0)
				DelRecFirstPos = DelRec.getRecPos();

			// DelRecLastPosの再チェック
			DelRecLastPos = DelRec.getRecPos();

			try
			{
				WriteHeader();
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ書込時にエラーが発生しました。", e) { ErrorCode = 3501, ErrorCode2 = 13 };
			}
			if (DelRec != null)
			{
				DelRec.Dispose();
			}
			if (outOldRec != null)
			{
				outOldRec.Dispose();
			}
			if (myPos.PrevPos != null)
			{
				myPos.PrevPos.Dispose();
			}
			if (myPos.NextPos != null)
			{
				myPos.NextPos.Dispose();
			}
			if (myPos.ParentPos != null)
			{
				myPos.ParentPos.Dispose();
			}
			if (myPos.LtChildPos != null)
			{
				myPos.LtChildPos.Dispose();
			}
			if (myPos.GtChildPos != null)
			{
				myPos.GtChildPos.Dispose();
			}
			if (myPos.ExtRecPos != null)
			{
				myPos.ExtRecPos.Dispose();
			}
			IDisposable posDisp = myPos as IDisposable;
			if (posDisp != null)
			{
				posDisp.Dispose();
			}
		}

		#endregion

		#region 下位privateメソッド
		/**
         *  サブインデックスファイル名を生成
         * 
         *  inFnameの拡張子取り外しとinIdxNumを拡張子に変換して返す
         *  
         *  @param	inFname			サブインデックスファイル名
         *  @param	inIdxNum				インデックス番号
         *  @return	変更したサブインデックスファイル名
         *  @exception	PrivaDorException	不正なパラメータ
         */
		private String CreateFileName(String inFname, int inIdxNum)
		{

			// Example: "cust.dat" with index 3 gives "cust.fs03" in the same directory; the format
			// pads to at least two digits, so index 123 gives ".fs123".
			if (inFname == null)
				throw new PrivaDorException("ISAMファイル名が未設定です。") { ErrorCode = 3603, ErrorCode2 = 1 };
			// 拡張子を.fsxx
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(inFname),
					System.IO.Path.GetFileNameWithoutExtension(inFname) +
					String.Format(".fs{0:d2}", inIdxNum));
		}

		/**
         *  ファイルヘッダーをファイルから得る(public定数部)
         *  
         *  @exception	PrivaDorException	なんか操作できない時
         */
		private void ReadHeader()
		{
			// ファイルからヘッダ情報を読む
			try
			{
				// Reads exactly Length() bytes from offset 0; a shorter file raises ErrorCode2 1
				// inside the try, which the catch turns into ErrorCode2 2.
				FStream.Seek(0, SeekOrigin.Begin);
				if (FStream.Read(FileBuff, 0, Length()) != Length())
					throw new PrivaDorException("ファイルにヘッダ情報がありません。") { ErrorCode = 3601, ErrorCode2 = 1 };
			}
			catch (Exception e)
			{
				throw new PrivaDorException("ヘッダ情報が読み込めません。", e) { ErrorCode = 3601, ErrorCode2 = 2 };
			}
			try
			{
				// サブインデックスヘッダの設定
				int pos;
				// Layout: FID 0-31 and ISAMVer 32-63; AllRecCnt 64, KeyCnt 68 and RecCnt 72 take 4
				// bytes each; RecFirstPos 76, RecLastPos 84 and RecRootPos 92 take 8 bytes each;
				// DelRecCnt 100, DelRecFirstPos 104, DelRecLastPos 112, and KeyInfo from 120.
				// WriteHeader uses the same offsets.
				FID = SyriVan.ArrayToString(FileBuff, 0, 32);
				pos = 32;
				ISAMVer = SyriVan.ArrayToString(FileBuff, 32, 32);
				pos = 64;
				AllRecCnt = SyriVan.ArrayToUInt32(FileBuff, 64);
				pos = 68;
				KeyCnt = SyriVan.ArrayToUInt32(FileBuff, 68);
				pos = 72;
				RecCnt = SyriVan.ArrayToUInt32(FileBuff, 72);
				pos = 76;
				RecFirstPos = SyriVan.ArrayToInt64(FileBuff, 76);
				pos = 84;
				RecLastPos = SyriVan.ArrayToInt64(FileBuff, 84);
				pos = 92;
				RecRootPos = SyriVan.ArrayToInt64(FileBuff, 92);
				pos = 100;
				DelRecCnt = SyriVan.ArrayToUInt32(FileBuff, 100);
				pos = 104;
				DelRecFirstPos = SyriVan.ArrayToInt64(FileBuff, 104);
				pos = 112;
				DelRecLastPos = SyriVan.ArrayToInt64(FileBuff, 112);
				pos = 120;
				// SubKeyInfo is replaced by a fresh KeyInfo filled from the buffer.
				KeyInfo k = new KeyInfo();
				SubKeyInfo = k;
				pos = k.Read(FileBuff, pos);
				pos = KeyInfo.Length() + pos;
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ情報取得に失敗しました。。", e) { ErrorCode = 3601, ErrorCode2 = 3 };
			}
			return;
		}

		/**
         *  ファイルヘッダをファイルへ反映(public定数部)
         *  
         *  @exception	PrivaDorException	なんか操作できない時
         */
		private void WriteHeader()
		{
			// Serialises every field at ReadHeader's offsets into FileBuff, overwriting whatever
			// an earlier record operation left there, then writes the header at offset 0.
			int pos;
			try
			{
				// サブインデックスヘッダの設定
				SyriVan.StringToArray(FID, FileBuff, 0, 32);
				pos = 32;
				SyriVan.StringToArray(ISAMVer, FileBuff, 32, 32);
				pos = 64;
				SyriVan.UInt32ToArray(AllRecCnt, FileBuff, 64);
				pos = 68;
				SyriVan.UInt32ToArray(KeyCnt, FileBuff, 68);
				pos = 72;
				SyriVan.UInt32ToArray(RecCnt, FileBuff, 72);
				pos = 76;
				SyriVan.Int64ToArray(RecFirstPos, FileBuff, 76);
				pos = 84;
				SyriVan.Int64ToArray(RecLastPos, FileBuff, 84);
				pos = 92;
				SyriVan.Int64ToArray(RecRootPos, FileBuff, 92);
				pos = 100;
				SyriVan.UInt32ToArray(DelRecCnt, FileBuff, 100);
				pos = 104;
				SyriVan.Int64ToArray(DelRecFirstPos, FileBuff, 104);
				pos = 112;
				SyriVan.Int64ToArray(DelRecLastPos, FileBuff, 112);
				pos = 120;
				pos = SubKeyInfo.Write(FileBuff, pos);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ情報書込に失敗しました。", e) { ErrorCode = 1017, ErrorCode2 = 1 };
			}

			try
			{
				FStream.Seek(0, SeekOrigin.Begin);
				// The whole Length() bytes are written each time, whatever end position
				// KeyInfo.Write returned.
				FStream.Write(FileBuff, 0, Length());
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスヘッダ情報のファイルへの書込に失敗しました。", e) { ErrorCode = 1602, ErrorCode2 = 3 };
			}
			return;
		}

		/*
		 * ファイルのサブインデックスレコードを作る
		 *
		 *	@param	int		inRecPos	レコード位置
		 *	@return				作ったレコード
		 *	@exception	PrivaDorException	読込時にエラー発生
		 */
		private SubIndexRecord getRecord(long inRecPos)
		{
			if (FStream == null)
				throw new PrivaDorException("サブインデックスファイルがオープンされていません。") { ErrorCode = 3106, ErrorCode2 = 1 };
			// 0 is the null position used by every link.
			if (inRecPos == 0)	//レコードなし
				return null;
			// Offsets inside the header cannot start a record.
			if (inRecPos < Length())
				throw new PrivaDorException("レコード位置が不正です。") { ErrorCode = 3106, ErrorCode2 = 2 };
			int datalen;
			try
			{
				FStream.Seek(inRecPos, SeekOrigin.Begin);
				// The 50-byte link header goes to FileBuff[0..50), then the key and sort key right
				// after it; a short read in either step means the file ends inside the record.
				datalen = FStream.Read(FileBuff, 0, 50);
				if (datalen != 50)
					throw new PrivaDorException("レコードヘッダ情報がありません。") { ErrorCode = 3106, ErrorCode2 = 3 };
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードヘッダ情報が読み込めません。", e) { ErrorCode = 3106, ErrorCode2 = 4 };
			}

			try
			{
				int keydatalen = getKeyLen() + getSrtKeyLen();
				datalen = FStream.Read(FileBuff, 50, keydatalen);
				if (datalen != keydatalen)
					throw new PrivaDorException("サブインデックスレコードキー情報がありません。") { ErrorCode = 3106, ErrorCode2 = 5 };
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスレコードキー情報が読み込めません。", e) { ErrorCode = 3106, ErrorCode2 = 6 };
			}
			// 作ったサブインデックスレコードを返す。
			SubIndexRecord myRec;
			try
			{
				// false builds a full record with key data, which WriteRecord requires.
				myRec = new SubIndexRecord(FileBuff, this, inRecPos, false);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスレコード定義に失敗しました。", e) { ErrorCode = 3106, ErrorCode2 = 7 };
			}
			return myRec;
		}

		/*
		 * ファイルのサブインデックスレコード情報を作る
		 *
		 *	@param	int	inRecPos	レコード位置
		 *	@return				作ったレコード
		 *	@exception	PrivaDorException	読込時にエラー発生
		 */
		private SubIndexRecord getRecHeader(long inRecPos)
		{
			SubIndexRecord myRec = null;
			if (FStream == null)
				throw new PrivaDorException("ISAMファイルがオープンされていません。") { ErrorCode = 3108, ErrorCode2 = 1 };
			if (inRecPos == 0) //レコードなし
				return null;
			if (inRecPos < Length())
				throw new PrivaDorException("レコード位置が不正です。") { ErrorCode = 3108, ErrorCode2 = 2 };

			try
			{
				// Reads only the 50 link bytes into a header-only record; this is enough for
				// neighbours whose links change, and WriteRecord refuses such a record.
				FStream.Seek(inRecPos, SeekOrigin.Begin);
				int datalen = FStream.Read(FileBuff, 0, 50);
				if (datalen != 50)
					throw new PrivaDorException("レコードヘッダ情報がありません。") { ErrorCode = 3108, ErrorCode2 = 3 };
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコードヘッダ情報が読み込めません。", e) { ErrorCode = 3108, ErrorCode2 = 4 };
			}
			// 作ったレコードを呼び出し
			try
			{
				myRec = new SubIndexRecord(FileBuff, this, inRecPos, true);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("レコード定義に失敗しました。", e) { ErrorCode = 3108, ErrorCode2 = 8 };
			}
			return myRec;
		}

		/*
		 * ファイルにサブインデックスレコードを書込む
		 *
		 *	@param	SubIndexRecord  inRec	サブインデックスレコード
		 *	@exception	PrivaDorException	書込時にエラー発生
		 */
		private void WriteRecord(SubIndexRecord inRec)
		{
			if (inRec == null)
				throw new PrivaDorException("サブインデックスレコードが未指定です。") { ErrorCode = 3201, ErrorCode2 = 1 };
			if (inRec.isHeaderOnly() == true)
				throw new PrivaDorException("サブインデックスレコードのデータ部がありません。") { ErrorCode = 3201, ErrorCode2 = 2 };
			// A record may be written only if it is new or belongs to this SubIndex.
			if ((inRec.getRecStat() != DataRecStat_EN.REC_NEW) &&
				(inRec.getParentFile().Equals(this) == false))
				throw new PrivaDorException("このサブインデックスレコードは書込みが許可されません。") { ErrorCode = 3201, ErrorCode2 = 3 };
			if (FStream.CanWrite == false)
				throw new PrivaDorException("このファイルは書込みが許可されません。") { ErrorCode = 3201, ErrorCode2 = 4 };
			// ファイルにレコードを書き込む
			try
			{
				// The record serialises itself into FileBuff, and getRecLength() bytes are written
				// at its own offset; for AddRecord that offset is the end of the file, so the file
				// grows.
				inRec.WriteRecData(FileBuff, false);
				FStream.Seek(inRec.getRecPos(), SeekOrigin.Begin);
				FStream.Write(FileBuff, 0, inRec.getRecLength());
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスレコード書込中にエラーが発生しました。", e) { ErrorCode = 3201, ErrorCode2 = 5 };
			}
			return;
		}

		/**
		 *  ファイルにサブインデックスレコードのヘッダ部を書込む
		 *
		 *  @param	inRec		サブインデックスレコード
		 *  @exception	PrivaDorException	書込時にエラー発生
		 */
		private void WriteRecHeader(SubIndexRecord inRec)
		{
			if (inRec == null)
				throw new PrivaDorException("サブインデックスレコードが未指定です。") { ErrorCode = 3202, ErrorCode2 = 1 };
			// STATが新規以外でこのレコードの親で無い場合は許可しない。
			if ((inRec.getRecStat() != DataRecStat_EN.REC_NEW) &&
			    (inRec.getParentFile().Equals(this) == false))
				throw new PrivaDorException("このサブインデックスレコードは書込みが許可されません。") { ErrorCode = 3202, ErrorCode2 = 2 };
			if (FStream.CanWrite == false)
				throw new PrivaDorException("このファイルは書込みが許可されません。") { ErrorCode = 3202, ErrorCode2 = 3 };
			// ファイルにレコードを書き込む
			try
			{
				// Only the first 50 bytes are written, so the key bytes on disk stay as they were.
				inRec.WriteRecData(FileBuff, true);
				FStream.Seek(inRec.getRecPos(), SeekOrigin.Begin);
				FStream.Write(FileBuff, 0, 50);
			}
			catch (Exception e)
			{
				throw new PrivaDorException("サブインデックスレコード書込中にエラーが発生しました。", e) { ErrorCode = 3202, ErrorCode2 = 4 };
			}
			return;
		}

		/**
         * 挿入(追加)位置を得る
         * 
         * 挿入するレコードの
         * inRec.setEachKeyFlg(情報);
         * inRec.setPrevRecPos(情報);
         * inRec.setNextRecPos(情報);
         * inRec.setParentRecPos(情報);
         * inRec.setLtChildRecPos(情報);
         * inRec.setGtChildRecPos(情報);
         * を設定し、変更の必要な前後上下のレコードをinAddPosに保存する
         *  
         *  @param	inRec			挿入するレコード
         *  @param	inAddPos		挿入する前後レコード位置等記憶領域
         *  @exception	PrivaDorException	捨てる・読み込めないエラー */
		private void FindInsertRecordPos(SubIndexRecord inRec, SubIndexRecordPos_T inAddPos)
		{
			byte[] keyVal = null;
			byte[] srtKeyVal = null;
			SubIndexRecord currentRec = null;
			if (inRec == null)
				throw new PrivaDorException("サブインデックスレコードが未設定です。") { ErrorCode = 3302, ErrorCode2 = 1 };
			if (inAddPos == null)
				throw new PrivaDorException("レコードリレーション検索情報が未設定です。") { ErrorCode = 3302, ErrorCode2 = 2 };

            // Every slot left non-null afterwards holds a changed neighbour that the caller must
            // write.
            inAddPos.PrevPos = null;
			inAddPos.NextPos = null;
			inAddPos.ParentPos = null;
			inAddPos.LtChildPos = null;
			inAddPos.GtChildPos = null;
            SubIndexRecord parentRec = null;
			// In an empty index the record becomes root, first and last, with no links and no
			// neighbours.
			if (RecCnt == 0)
			{
				RecRootPos = inRec.getRecPos();
				RecFirstPos = inRec.getRecPos();
				RecLastPos = inRec.getRecPos();
			}
			else
			{
				long childRecPos;
				try
				{
					//格納したいKey値とSortKey値を作業領域に格納(先に読んでおき検索速度向上)
					keyVal = inRec.getKeyData(null);
					srtKeyVal = inRec.getSrtKeyData(null);

					//サーチスタート位置初期化
					childRecPos = RecRootPos;
					parentRec = null;
				}
				catch (Exception e)
				{
					throw new PrivaDorException("レコード追加位置検索情報初期化字にエラーが発生しました。", e) { ErrorCode = 3302, ErrorCode2 = 3 };
				}
				try
				{
					currentRec = getRecord(RecRootPos);
				}
				catch (Exception e)
				{
					throw new PrivaDorException("二分木ルートレコードの取得に失敗しました。", e) { ErrorCode = 3302, ErrorCode2 = 4 };
				}
				try
				{
					while (true)
					{
						// Descends by key only. Example: root B with lesser child A; inserting C
						// compares greater at B, B has no greater child, so C becomes B's greater
						// child, with Prev B and Next B's old Next.
						int result = SyriVan.KeyCompare(keyVal,
							currentRec.getKeyData(null),
							SubKeyInfo, IdxNum, KeyCmpOpt_EN.Key);
						// An equal key ends the descent and goes to the sort key step below with
						// currentRec as the run's tree record; parentRec is then its tree parent,
						// or null at the root.
						if (result == 0)
							//検索したデータと同じだった場合は
							//ソートキーで挿入位置を決める
							inAddPos.ParentPos = currentRec;
						else
						{
							if (result < 0)
								childRecPos = currentRec.getLtChildRecPos();
							else
								childRecPos = currentRec.getGtChildRecPos();

							//子があれば下の階層へ進む
							if (childRecPos != 0)
							{
								if (parentRec != null)
								{
									parentRec.Dispose();
								}
								parentRec = currentRec;
								currentRec = getRecord(childRecPos);
								continue;
							}

							//子がない位置に新しいキーとして入れる
							inAddPos.ParentPos = currentRec;
							// EachKeyFlg is not set on these new-key paths.
							if (result < 0)
							{
								//キー小の子として入れる
								currentRec.setLtChildRecPos(inRec.getRecPos());
								inRec.setParentRecPos(currentRec.getRecPos());
								inRec.setPrevRecPos(currentRec.getPrevRecPos());
								// As lesser child of a run's first record, the new record sits in
								// the chain right before that record, between it and its old Prev.
								inRec.setNextRecPos(currentRec.getRecPos());
								if (inRec.getPrevRecPos() != 0)
								{
									SubIndexRecord PrevRec = getRecHeader(inRec.getPrevRecPos());
									inAddPos.PrevPos = PrevRec;
									PrevRec.setNextRecPos(inRec.getRecPos());
								}
								currentRec.setPrevRecPos(inRec.getRecPos());
							}
							else
							{
								//キー大の子として入れる
								currentRec.setGtChildRecPos(inRec.getRecPos());
								// As greater child it must follow the whole run of currentRec's
								// key in the chain, so the walk goes to the run's last record
								// (flag 0 or 3) before linking.
								inRec.setParentRecPos(currentRec.getRecPos());
								//同じキーの最後のレコードまで進める
								while ((currentRec.getEachKeyFlg() != 0) &&
								       (currentRec.getEachKeyFlg() != 3))
								{
									if (parentRec != null)
									{
										parentRec.Dispose();
									}
									parentRec = currentRec;
									currentRec = getRecord(currentRec.getNextRecPos());
								}
								inRec.setPrevRecPos(currentRec.getRecPos());
								inRec.setNextRecPos(currentRec.getNextRecPos());
								currentRec.setNextRecPos(inRec.getRecPos());
								// With a one-record run the tail is the parent object itself,
								// already held in ParentPos, so it is not stored a second time.
								if (inAddPos.ParentPos != currentRec)
									inAddPos.PrevPos = currentRec;
								if (inRec.getNextRecPos() != 0)
								{
									SubIndexRecord NextRec = getRecHeader(inRec.getNextRecPos());
									inAddPos.NextPos = NextRec;
									NextRec.setPrevRecPos(inRec.getRecPos());
								}
							}
							break;
						}

						//ここから同じキー位置の所の探索
						result = SyriVan.KeyCompare(srtKeyVal,
							currentRec.getSrtKeyData(null),
							SubKeyInfo, IdxNum, KeyCmpOpt_EN.Srt);
						// A sort key below the head's puts the new record in front: it becomes the
						// run's first record (flag 1) and takes over the head's parent and
						// children. An equal or greater sort key goes after, so records with equal
						// key and sort key keep the order they were added in.
						if (result < 0)
						{
							//前に入れるとき

							//挿入部分のポインタ等設定
							inRec.setEachKeyFlg(1);
							inRec.setPrevRecPos(currentRec.getPrevRecPos());
							inRec.setNextRecPos(currentRec.getRecPos());
							inRec.setParentRecPos(currentRec.getParentRecPos());
							inRec.setLtChildRecPos(currentRec.getLtChildRecPos());
							inRec.setGtChildRecPos(currentRec.getGtChildRecPos());

							//更新を掛けたレコードの指示位置ポインタを保存
							inAddPos.NextPos = currentRec;

							//親の情報の変更とバッファのデータを再設定　ここから
							if (parentRec != null)
							{
								// parentRec is the tree parent here, because the descent stopped
								// right after stepping to currentRec. Its child pointer moves to
								// the new record, and so does its Next when it is also
								// currentRec's chain predecessor; in that case Prev is not read
								// again below.
								inAddPos.ParentPos = parentRec;
								//親を現在検索位置(Key値は前検索済み)のLT/GT子に
								if (parentRec.getLtChildRecPos() == currentRec.getRecPos())
									parentRec.setLtChildRecPos(inRec.getRecPos());
								else
									parentRec.setGtChildRecPos(inRec.getRecPos());
								//親を現在検索位置の元データレコード参照に
								SubIndexRecord parent_rec_buff = inAddPos.ParentPos;
								if (parent_rec_buff.getNextRecPos() == inAddPos.NextPos.getRecPos())
									parent_rec_buff.setNextRecPos(inRec.getRecPos());
							}
							//親の情報の変更　ここまで

							// 前レコードチェイン更新と保存　ここから
							if ((inRec.getPrevRecPos() != 0) &&
								(inRec.getParentRecPos() != inRec.getPrevRecPos()))
							{
							    //現在検索位置から今入れる前レコードの情報を読み込む
								SubIndexRecord PrevRec = getRecHeader(inRec.getPrevRecPos());
								//前を保存位置情報にして
								inAddPos.PrevPos = PrevRec;
								//今入れるレコードの前レコードになる
								PrevRec.setNextRecPos(inRec.getRecPos());
							}
							//前レコードを更新　ここまで

							//重複するキーがあるかどうか
							if (currentRec.getEachKeyFlg() == 1)
								//挿入位置のレコードのキーが重複しない
								currentRec.setEachKeyFlg(2);
							else if (currentRec.getEachKeyFlg() == 0)
								//旧先頭位置を下げる事前処理
								currentRec.setEachKeyFlg(3);
							//こなければ(getEachKeyFlg() == 3)で下げ終わっている

							//現在検索位置(検索したデータのキー)への参照を-新たに作ったデータキーに
							currentRec.setPrevRecPos(inRec.getRecPos());
							//現在検索位置のレコードを親子の情報を削除
							currentRec.setParentRecPos(0);
							// The old head drops out of the tree and keeps only chain links; its
							// flag went from 1 to 2 (now a middle member) or from 0 to 3 (now the
							// last of a two-record run).
							currentRec.setLtChildRecPos(0);
							currentRec.setGtChildRecPos(0);
							//現在検索位置の小キーレコードを読み込んで保存位置情報に
							if (inRec.getLtChildRecPos() != 0)
							{
								//読み込んでいるのと同じだったら読む必要なし
								if ((inRec.getLtChildRecPos() == inRec.getPrevRecPos()) &&
									(inAddPos.PrevPos != null))
								{
								    //元々の現在位置の木Ltをすでに読んでいるのでそれを使う
									inAddPos.PrevPos.setParentRecPos(inRec.getRecPos());
								}
								else
								{
								    //読み込んでいないので読む
									SubIndexRecord LtChildRec;

                                    // Reached only when the lesser child is not the loaded Prev;
                                    // two copies of one record would be written in turn, and the
                                    // later write would undo the earlier one's change.
                                    LtChildRec = getRecHeader(inRec.getLtChildRecPos());
									
									//現在検索位置の小キーレコードを読み込んで保存位置情報に
									inAddPos.LtChildPos = LtChildRec;
									
									//自分レコードを小側要素について親子関係確定
									LtChildRec.setParentRecPos(inRec.getRecPos());
								}
							}
							//挿入するレコードのキー大子レコードがあれば読み込まないといけない
							//そして大側要素について親子関係確定
							if (inRec.getGtChildRecPos() != 0)
							{
								SubIndexRecord GtChildRec;
								// The greater child holds a greater key, so it is never the chain
								// successor and is always read.
								GtChildRec = getRecHeader(inRec.getGtChildRecPos());
								inAddPos.GtChildPos = GtChildRec;
                                GtChildRec.setParentRecPos(inRec.getRecPos());
							}
							break;
						}
						else 
						{
							//後ろに入れるとき

							//挿入するレコードには親子の情報を持たせない
							inAddPos.ParentPos = null;
							// A record placed after the head is a middle or last run member, and
							// such members hold no tree links.
							inRec.setParentRecPos(0);
							inRec.setLtChildRecPos(0);
							inRec.setGtChildRecPos(0);

							//同じキーのレコードを順にたどり、挿入位置を探す
							while ((currentRec.getEachKeyFlg() != 3) &&
							       (currentRec.getEachKeyFlg() != 0))
							{
								//現在位置から探し始めるので現在位置を先に親に
								if (parentRec != null)
								{
									parentRec.Dispose();
								}
								parentRec = currentRec;

								//現在位置を次レコードに
								currentRec = getRecord(currentRec.getNextRecPos());

								// Walks the run from the head and stops before the first member
								// with a greater sort key; the new record goes between that member
								// and the one before it with flag 2, and both keep their flags.
								// Example: run sort keys 10, 20, 30 and new 25: 10 and 20 are
								// passed, 30 is greater, so 25 goes between 20 and 30.
								if (SyriVan.KeyCompare(srtKeyVal, currentRec.getSrtKeyData(null),
									 SubKeyInfo,
									IdxNum, KeyCmpOpt_EN.Srt) < 0)
								{
									//挿入位置決定(前キーあり後キーありの場合)
									
									//挿入部分のポインタ等設定
									inRec.setEachKeyFlg(2);
									inRec.setPrevRecPos(parentRec.getRecPos());
									inRec.setNextRecPos(currentRec.getRecPos());

									//保存情報に前レコードの参照を残しておく
									inAddPos.PrevPos = parentRec;
									parentRec.setNextRecPos(inRec.getRecPos());

									//保存情報に現在位置の参照を残しておく
									inAddPos.NextPos = currentRec;
									currentRec.setPrevRecPos(inRec.getRecPos());

									return;
								}
								//挿入位置を探す　ここまで
							}
                            
                            //同じキーの最後に入れる場合
							inRec.setPrevRecPos(currentRec.getRecPos());
							// No member had a greater sort key, so the record becomes the run's
							// last (flag 3); the old last goes from 3 to 2, or a lone record goes
							// from 0 to a head's 1.
							inRec.setNextRecPos(currentRec.getNextRecPos());
							inRec.setEachKeyFlg(3);
							//対象位置の前参照を作ったデータを参照には
							inAddPos.PrevPos = currentRec;
							//対象位置の参照キー値は2を確定・参照なら1に
							if (currentRec.getEachKeyFlg() == 3)
								currentRec.setEachKeyFlg(2);
							else
								currentRec.setEachKeyFlg(1);
							//対象位置の後参照を作ったデータを参照には
							inAddPos.PrevPos.setNextRecPos(inRec.getRecPos());

							//現在検索位置の後レコード情報を読み込む
							if (inRec.getNextRecPos() != 0)
							{
								// If the walk never moved, parentRec is the tree parent, which may
								// also be the chain successor; its loaded copy is then reused so
								// that only one image of it is written.
								if (parentRec == null)
									inAddPos.NextPos = getRecHeader(inRec.getNextRecPos());
								else if (inRec.getNextRecPos() == parentRec.getRecPos())
									//親にすでに読み込んでいる値を入れていたときは読み込まない
									inAddPos.NextPos = parentRec;
								else
									inAddPos.NextPos = getRecHeader(inRec.getNextRecPos());
								//今入れた後レコードの後レコードになる
								inAddPos.NextPos.setPrevRecPos(inRec.getRecPos());
							}
							break;
						}
					}
				}
				catch (Exception e)
				{
					throw new PrivaDorException("データレコード挿入位置検索時にエラーが発生しました。", e) { ErrorCode = 3302, ErrorCode2 = 5 };
				}
			}
		}

		/**
         *  削除するレコードと入出力情報から、前後関係キー情報等取得
         *  前後上下のレコードをファイルから取得して、削除後の
         *  リレーション情報に更新したものをinDelPosに保存する。
         *  
         *  @param	inRec		削除するレコード
         *  @param	inDelPos		取得する情報構造体
         *  @exception	PrivaDorException		捨てる・読めないエラー
         */
		private void ChkDeleteRecordPos(SubIndexRecord inRec, SubIndexRecordPos_T inDelPos)
		{
			// Unlinks inRec from both the key-order chain and the tree, working only on in-memory
			// copies of the neighbours. It collects those copies in inDelPos for the caller to
			// write. When the deleted record is the tree root with one or two children, it updates
			// RecRootPos directly. Each neighbour position appears in at most one slot, so each
			// header image is written exactly once.
			SubIndexRecord myRec = null;

			if (inRec == null)
				throw new PrivaDorException("データレコードが未設定です。") { ErrorCode = 3502, ErrorCode2 = 1 };
			if (inDelPos == null)
				throw new PrivaDorException("レコードリレーション検索情報が未設定です。") { ErrorCode = 3502, ErrorCode2 = 2 };

			inDelPos.PrevPos = null;
			inDelPos.NextPos = null;
			inDelPos.ParentPos = null;
			inDelPos.LtChildPos = null;
			inDelPos.GtChildPos = null;
			inDelPos.ExtRecPos = null;

			SubIndexRecord myGtChildRec = null;
			SubIndexRecord myLtChildRec = null;
			// 自分のレコード前のポインタが参照するレコードの情報を変更する
			if (inRec.getPrevRecPos() != 0)
			{
				try
				{
					myRec = getRecHeader(inRec.getPrevRecPos());
				}
				catch (Exception e)
				{
					throw new PrivaDorException("削除前レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 3 };
				}
				inDelPos.PrevPos = myRec;
				myRec.setNextRecPos(inRec.getNextRecPos());
				// Deleting a run's last record makes its predecessor the new last: a head (1) with
				// no members left becomes a lone key (0), and a middle member (2) becomes last
				// (3).
				if (inRec.getEachKeyFlg() == 3)
				{
					SubIndexRecord prev_bufrec = inDelPos.PrevPos;
					if (prev_bufrec.getEachKeyFlg() == 1)
						prev_bufrec.setEachKeyFlg(0);
					else
						prev_bufrec.setEachKeyFlg(3);
				}
			}

			// 自分のレコード次のポインタが参照するレコードの情報を変更する
			myRec = null;
			if (inRec.getNextRecPos() != 0)
			{
				try
				{
					myRec = getRecHeader(inRec.getNextRecPos());
				}
				catch (Exception e)
				{
					throw new PrivaDorException("削除次レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 4 };
				}
				inDelPos.NextPos = myRec;
				myRec.setPrevRecPos(inRec.getPrevRecPos());

				// Deleting a run's head lets the next member take its tree place and links; a last
				// member (3) becomes a lone key (0), and a middle one (2) the new head (1).
				if (inRec.getEachKeyFlg() == 1)
				{
					//同じキーの次レコードが削除レコードの木の位置を引き継ぐ
					SubIndexRecord next_bufrec = inDelPos.NextPos;
					if (next_bufrec.getEachKeyFlg() == 3)
						next_bufrec.setEachKeyFlg(0);
					else
						next_bufrec.setEachKeyFlg(1);
					inDelPos.NextPos.setParentRecPos(inRec.getParentRecPos());
					inDelPos.NextPos.setLtChildRecPos(inRec.getLtChildRecPos());
					inDelPos.NextPos.setGtChildRecPos(inRec.getGtChildRecPos());
				}
			}

			// レコード削除用キー情報設定
			if (inRec.getEachKeyFlg() == 2 || inRec.getEachKeyFlg() == 3)
			{
				// 次レコードと同じキーデータの場合は何も無い
			} 
			else if (inRec.getEachKeyFlg() == 1)
			{
				// 次レコードにレコードを移す場合

				if (inRec.getParentRecPos() != 0)
				{
					// A parent that is also the chain predecessor means inRec is that parent's
					// greater child, so the loaded Prev copy is changed instead of reading it
					// again.
					if (inRec.getPrevRecPos() == inRec.getParentRecPos())
					{
						inDelPos.PrevPos.setGtChildRecPos(inDelPos.NextPos.getRecPos());
					}
					else
					{
						// Otherwise the parent is read; the LtChildPos slot is only a holder here,
						// since the caller writes every non-null slot the same way.
						myRec = getRecHeader(inRec.getParentRecPos());
						if (myRec == null)
							throw new PrivaDorException("削除二分木親レコード検索時にエラーが発生しました。") { ErrorCode = 1502, ErrorCode2 = 4 };
						inDelPos.LtChildPos = myRec;
						if (myRec.getLtChildRecPos() == inRec.getRecPos())
							myRec.setLtChildRecPos(inDelPos.NextPos.getRecPos());
						else
							myRec.setGtChildRecPos(inDelPos.NextPos.getRecPos());
					}
				}
				// 削除したデータレコ－ドの子情報を変更する
				if (inRec.getLtChildRecPos() != 0)
				{
					if (inRec.getPrevRecPos() == inRec.getLtChildRecPos())
					{
						inDelPos.PrevPos.setParentRecPos(inDelPos.NextPos.getRecPos());
					}
					else
					{
						// Held in the ParentPos slot for the same reason.
						myRec = getRecHeader(inRec.getLtChildRecPos());
						if (myRec == null)
							throw new PrivaDorException
								("削除二分木キー小レコード検索時にエラーが発生しました。") { ErrorCode = 1502, ErrorCode2 = 5 };
						inDelPos.ParentPos = myRec;
						myRec.setParentRecPos(inDelPos.NextPos.getRecPos());
					}
				}
				if (inRec.getGtChildRecPos() != 0)
				{
					// The greater child holds a greater key, so it is never the run's next member
					// and is always read.
					myRec = getRecHeader(inRec.getGtChildRecPos());
					if (myRec == null)
						throw new PrivaDorException("削除二分大キー小レコード検索時にエラーが発生しました。") { ErrorCode = 1502, ErrorCode2 = 6 };
					inDelPos.GtChildPos = myRec;
					myRec.setParentRecPos(inDelPos.NextPos.getRecPos());
				}
			}
			// **削除キーの位置を変更する場合** ここから
			else
			{
			    //親設定
				SubIndexRecord parentRec = null;
				// Flag 0: a lone key leaves the tree by binary-tree deletion. The parent comes
				// from the loaded Prev or Next copy when it is the same record.
				if (inRec.getParentRecPos() != 0)
				{
					if (inRec.getParentRecPos() == inRec.getPrevRecPos())
						parentRec = inDelPos.PrevPos;
					else if (inRec.getParentRecPos() == inRec.getNextRecPos())
						parentRec = inDelPos.NextPos;
					else
					{
						try
						{
							myRec = getRecHeader(inRec.getParentRecPos());
							inDelPos.ParentPos = myRec;
							parentRec = myRec;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木親レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 7 };
						}
					}
				}

				// A leaf only needs the parent's pointer to it cleared; with no parent it was the
				// only tree record.
				if (inRec.getLtChildRecPos() == 0 && inRec.getGtChildRecPos() == 0)
				{
					// 大＿小ともに子が無い場合は、親から自分への参照を外す
					if (parentRec != null)
					{
						if (parentRec.getLtChildRecPos() == inRec.getRecPos())
							parentRec.setLtChildRecPos(0);
						else
							parentRec.setGtChildRecPos(0);
					}
				}
				else if ((inRec.getLtChildRecPos() == 0) && (inRec.getGtChildRecPos() > 0))
				{
					// 大＿のみ値がある場合は代わりの大子供を読んで、親情報を設定
					if (inRec.getGtChildRecPos() == inRec.getNextRecPos())
						myGtChildRec = inDelPos.NextPos;
					else
					{
						try
						{
							myRec = getRecHeader(inRec.getGtChildRecPos());
							inDelPos.GtChildPos = myRec;
							myGtChildRec = myRec;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー大レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 8 };
						}
					}
					// Without a parent the promoted child becomes the root; its copy moves to the
					// ParentPos slot, which is otherwise empty here, and it is still written once.
					if (parentRec == null)
					{
						//構造上の親が無いので代わりの大子供は先頭
						myGtChildRec.setParentRecPos(0);
						RecRootPos = myGtChildRec.getRecPos();
						if (myGtChildRec.Equals(inDelPos.NextPos))
						{
							//DelPos.ParentPosに設定しなおして
							//DelPos.NextPosを使わないようにする
							inDelPos.ParentPos = inDelPos.NextPos;
							inDelPos.NextPos = null;
						}
						else
						{
							//大子供を親参照に
							inDelPos.ParentPos = inDelPos.GtChildPos;
							inDelPos.GtChildPos = null;
						}
					}
					else
					{
						//代わりの大子供の親を、親に設定する。
						myGtChildRec.setParentRecPos(parentRec.getRecPos());
						if (parentRec.getLtChildRecPos() == inRec.getRecPos())
							//レコード代わりの大子供に参照を差し替え。
							parentRec.setLtChildRecPos(myGtChildRec.getRecPos());
						else
							parentRec.setGtChildRecPos(myGtChildRec.getRecPos());
					}
				}
				else if ((inRec.getLtChildRecPos() > 0) && (inRec.getGtChildRecPos() == 0))
				{
					//小＿のみ値がある場合は代わりの小子供を読んで、親情報を設定
					if (inRec.getLtChildRecPos() == inRec.getPrevRecPos())
						myLtChildRec = inDelPos.PrevPos;
					else
					{
						try
						{
							myRec = getRecHeader(inRec.getLtChildRecPos());
							inDelPos.LtChildPos = myRec;
							myLtChildRec = myRec;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー小レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 9 };
						}
					}
					if (parentRec == null)
					{
						myLtChildRec.setParentRecPos(0);
						RecRootPos = myLtChildRec.getRecPos();
						if (myLtChildRec.Equals(inDelPos.PrevPos))
						{
							inDelPos.ParentPos = inDelPos.PrevPos;
							inDelPos.PrevPos = null;
						}
						else
						{
							inDelPos.ParentPos = inDelPos.LtChildPos;
							inDelPos.LtChildPos = null;
						}
					}
					else
					{
						myLtChildRec.setParentRecPos(parentRec.getRecPos());
						if (parentRec.getLtChildRecPos() == inRec.getRecPos())
							parentRec.setLtChildRecPos(myLtChildRec.getRecPos());
						else
							parentRec.setGtChildRecPos(myLtChildRec.getRecPos());
					}
				}
				else
				{
					//大小両子がある場合

					//小側の子を読む
					SubIndexRecord myLtMaxRec;			//小側の木の最も大きいレコード
					if (inRec.getLtChildRecPos() == inRec.getPrevRecPos())
						myLtChildRec = inDelPos.PrevPos;
					else
					{
						try
						{
							myRec = getRecHeader(inRec.getLtChildRecPos());
							inDelPos.LtChildPos = myRec;
							myLtChildRec = myRec;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー小レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 10 };
						}
					}

					// 小側の木の大きい方の末端を探す
					int lt_level_cnt = 0;	//小側の木の深さ
					// lt_level_cnt counts the steps from the lesser child down its greater links
					// to the largest record of that subtree, and gt_level_cnt does the same on the
					// greater side. Example: a lesser child with one greater child and no
					// grandchild gives 1.
					if (myLtChildRec.getGtChildRecPos() == 0)
						myLtMaxRec = myLtChildRec;	//次がないからそのまま代入
					else
					{
						try
						{
							myRec = getRecHeader(myLtChildRec.getGtChildRecPos());
							lt_level_cnt = 1;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー小レコード深度検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 11 };
						}
						while (myRec.getGtChildRecPos() != 0)
						{
							//下に子がいる間繰り返し
							try
							{
								SubIndexRecord workRec = myRec;
								myRec = getRecHeader(myRec.getGtChildRecPos());
								++lt_level_cnt;
								if (workRec != null)
								{
									workRec.Dispose();
								}
							}
							catch (Exception e)
							{
								throw new PrivaDorException
									("削除二分木キー小レコード深度検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 12 };
							}
						}
						// The record just before is already loaded, and its copy is edited instead.
						if (myRec.getRecPos() == inRec.getPrevRecPos())
							myLtMaxRec = inDelPos.PrevPos;
						else
							myLtMaxRec = myRec;
					}

					//大側の子を読む
					if (inRec.getGtChildRecPos() == inRec.getNextRecPos())
						myGtChildRec = inDelPos.NextPos;
					else
					{
						try
						{
							myRec = getRecHeader(inRec.getGtChildRecPos());
							inDelPos.GtChildPos = myRec;
							myGtChildRec = myRec;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー大レコード検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 13 };
						}
					}

					// 大側の木の小さい方の末端を探す
					SubIndexRecord myGtMinRec;	//大側の木の最も小さいレコード
					int gt_level_cnt = 0;	//大側の木の深さ
					if (myGtChildRec.getLtChildRecPos() == 0)
						myGtMinRec = myGtChildRec;	//次がないからそのまま代入
					else
					{
						try
						{
							myRec = getRecHeader(myGtChildRec.getLtChildRecPos());
							gt_level_cnt = 1;
						}
						catch (Exception e)
						{
							throw new PrivaDorException
								("削除二分木キー大レコード深度検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 14 };
						}
						while (myRec.getLtChildRecPos() != 0)
						{
							//下に子がいる間繰り返し
							try
							{
								SubIndexRecord workRec = myRec;
								myRec = getRecHeader(myRec.getLtChildRecPos());
								++gt_level_cnt;
								if (workRec != null)
								{
									workRec.Dispose();
								}
							}
							catch (Exception e)
							{
								throw new PrivaDorException
									("削除二分木キー大レコード深度検索時にエラーが発生しました。", e) { ErrorCode = 3502, ErrorCode2 = 15 };
							}
						}
						// The record just after is already loaded, and its copy is edited instead.
						if (myRec.getRecPos() == inRec.getNextRecPos())
							myGtMinRec = inDelPos.NextPos;
						else
							myGtMinRec = myRec;
					}

					// With both children, the child whose walk is shorter takes the deleted
					// record's place, and the other subtree is hung below that child's extreme
					// record; ties promote the greater child. Example: lt_level_cnt 2 and
					// gt_level_cnt 0 promote the greater child and hang the whole lesser subtree
					// as the lesser child of that greater child itself.
					if (lt_level_cnt < gt_level_cnt)
					{
						// 小側の子を削除レコードの位置に上げる
						if (parentRec == null)
						{
							myLtChildRec.setParentRecPos(0);
							RecRootPos = myLtChildRec.getRecPos();
							if (myLtChildRec.Equals(inDelPos.PrevPos))
							{
								inDelPos.ParentPos = inDelPos.PrevPos;
								inDelPos.PrevPos = null;
							}
							else
							{
								inDelPos.ParentPos = inDelPos.LtChildPos;
								inDelPos.LtChildPos = null;
							}
						}
						else
						{
							myLtChildRec.setParentRecPos(parentRec.getRecPos());
							if (parentRec.getLtChildRecPos() == inRec.getRecPos())
								parentRec.setLtChildRecPos(myLtChildRec.getRecPos());
							else
								parentRec.setGtChildRecPos(myLtChildRec.getRecPos());
						}

						//大側の木を小側の木の最も大きいレコードの下に繋ぐ
						myLtMaxRec.setGtChildRecPos(myGtChildRec.getRecPos());
						myGtChildRec.setParentRecPos(myLtMaxRec.getRecPos());
						// ExtRecPos holds the extreme record only when it is not already in a slot
						// as the promoted child or as Prev.
						if ((myLtMaxRec.Equals(myLtChildRec) == false) && (myLtMaxRec.Equals(inDelPos.PrevPos) == false))
							inDelPos.ExtRecPos = myLtMaxRec;	//最終確認位置
					}
					else
					{
						// 大側の子を削除レコードの位置に上げる
						if (parentRec == null)
						{
							myGtChildRec.setParentRecPos(0);
							RecRootPos = myGtChildRec.getRecPos();
							if (myGtChildRec.Equals(inDelPos.NextPos))
							{
								inDelPos.ParentPos = inDelPos.NextPos;
								inDelPos.NextPos = null;
							}
							else
							{
								inDelPos.ParentPos = inDelPos.GtChildPos;
								inDelPos.GtChildPos = null;
							}
						}
						else
						{
							myGtChildRec.setParentRecPos(parentRec.getRecPos());
							if (parentRec.getLtChildRecPos() == inRec.getRecPos())
								parentRec.setLtChildRecPos(myGtChildRec.getRecPos());
							else
								parentRec.setGtChildRecPos(myGtChildRec.getRecPos());
						}

						//小側の木を大側の木の最も小さいレコードの下に繋ぐ
						myGtMinRec.setLtChildRecPos(myLtChildRec.getRecPos());
						myLtChildRec.setParentRecPos(myGtMinRec.getRecPos());
						// Mirror case: the smallest record of the greater subtree goes into
						// ExtRecPos only when it is neither the promoted child nor Next.
						if ((myGtMinRec.Equals(myGtChildRec) == false) && (myGtMinRec.Equals(inDelPos.NextPos) == false))
							inDelPos.ExtRecPos = myGtMinRec;	//最終確認位置
					}
				}
			}

			return;
		}

		#endregion
		#region IDisposable メンバ

		/// <summary>
		/// Only the managed path exists: Dispose(true) closes the file and releases the key info
		/// through ReleaseResources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// マネージ リソースを解放します
				this.ReleaseResources();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
