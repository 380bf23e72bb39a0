/*
 * Stores fixed-layout records in one .fis file and keeps them ordered by a main key, handing any
 * extra keys to SubIndex objects numbered from 2 upward. The file begins with a header of
 * counters, list and tree positions, the main KeyInfo block and user text. Data records follow,
 * each with a 46-byte header that links it into three structures: a binary tree of equal-key
 * groups, a prev/next list in key order and, once removed, a chain of deleted areas. Open or
 * Create must succeed before any other call, because FStream doubles as the open flag. Writers
 * first collect every neighbour whose header changes into a DataRecordPos_T, then write the
 * record, those neighbour headers, the file header and finally each sub index. FileBuff is a
 * scratch buffer shared by every read and write, and BuildID stamps records so that ones fetched
 * before a reopen or a new sub index are refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;

namespace PrivaDor
{
	/******************************************************************************
		ISAMファイル・オブジェクトクラス
	******************************************************************************/
	public class FIsam : IDisposable
	{
		/// <summary>
		/// Smallest scratch buffer that Open and Create accept; smaller requests are raised to it.
		/// Record readers load the 46-byte record header and then the record data into FileBuff, so
		/// the buffer must hold 46 bytes plus the longest record data the file contains.
		/// </summary>
		private const int		fis_BUFSZ = 4096;
		/// <summary>
		/// Appended to any file name whose extension differs from it under a case-insensitive
		/// compare, so that "data" and "data.fis" name the same file.
		/// </summary>
		private const string	fis_SUFFIX = ".fis";
		/// <summary>
		/// Maximum FID length in characters. The header keeps the FID in 32 bytes, two bytes per
		/// character.
		/// </summary>
		private const int		fis_FID_LEN = 16;
		/// <summary>
		/// Length in characters of the version field, which sits in the 32 header bytes after the
		/// FID.
		/// </summary>
		private const int		fis_VER_LEN = 16;
		/// <summary>
		/// Maximum user info length in characters; the header stores it as 512 bytes, two per
		/// character, at its very end.
		/// </summary>
		private const int		fis_USER_INFO_LEN = 256;
		/// <summary>
		/// Version text that Create writes into a new file; Open replaces ISAMVer with whatever the
		/// file holds.
		/// </summary>
		private const string	fis_VERSION = " 1. 2. 0. 0";

		/// <summary>
		/// Full path of the open file with the suffix added. Open sets it before the stream is
		/// opened, Create only after the header is written, and Close clears it.
		/// </summary>
		private string				FilePath;			// オープン・ファイル
		/// <summary>
		/// Non-null exactly while a file is open. Open and Create refuse to run when it is set,
		/// Close returns early when it is null, and isOpen reports it.
		/// </summary>
		private FileStream			FStream;
		/// <summary>
		/// Stamp renewed by CreateBuildID on Open, Create and CreateSubIndex and zeroed by Close.
		/// NextRecord, PrevRecord, UpdateRecord and DeleteRecord refuse any record whose stamp
		/// differs from it.
		/// </summary>
		private int					BuildID;			// Build ID
		/// <summary>
		/// Sub indexes in index-number order: index n sits at SubIdx[n-2], because number 1 is the
		/// main key kept in this file itself.
		/// </summary>
		private List<SubIndex>		SubIdx;
		/// <summary>
		/// Shared by ReadHeader, WriteHeader and every record read and write. Each of them fills it
		/// from offset 0, so its contents only hold until the next such call.
		/// </summary>
		private byte[]				FileBuff;			// File Buffer
		/// <summary>
		/// Lowest key start over the main key and every sub index key, set by ChkKeyPositions.
		/// </summary>
		private int					KeyStartPos;
		/// <summary>
		/// Highest inclusive key end over all indexes. AddRecord refuses record data shorter than
		/// KeyLastPos + 1 bytes, so every key of every index can be taken from it.
		/// </summary>
		private int					KeyLastPos;
		private string				FID;				// File ID
		private string				ISAMVer;			// ISAM Version
		/// <summary>
		/// Counts record areas ever written. AddRecord adds one, an UpdateRecord that moves a
		/// record adds one for the new area, and DeleteRecord leaves it unchanged, so deleted areas
		/// are included.
		/// </summary>
		private uint				AllRecCnt;			// DBファイルに登録されている総レコード数
		/// <summary>
		/// Raised by AddRecord when the new record gets group flag 0 and lowered by DeleteRecord
		/// when the removed record had flag 0. UpdateRecord adjusts it when a key change moves a
		/// record's flag to or from 0.
		/// </summary>
		private uint				KeyCnt;				// 整列キー対象レコード数
		/// <summary>
		/// Live records only; every reader returns null at once when it is 0.
		/// </summary>
		private uint				RecCnt;				// 利用可能レコード数
		/// <summary>
		/// File offsets in which 0 means none; no record can start inside the header, so 0 is never
		/// a real record. RecFirstPos and RecLastPos are the ends of the key-ordered list, and
		/// RecRootPos is the top of the tree.
		/// </summary>
		private long				RecFirstPos;		// 先頭レコードの位置
		private long				RecLastPos;			// 最終レコードの位置
		private long				RecRootPos;			// ルートレコードの位置
		/// <summary>
		/// Deleted areas are chained through their own prev/next links. DelRecLastPos is the tail
		/// that new deletions attach to, and DelRecFirstPos is set only while it is still 0.
		/// </summary>
		private uint				DelRecCnt;			// 削除レコード数
		private long				DelRecFirstPos;		// 先頭削除レコードの位置
		private long				DelRecLastPos;		// 最終削除レコードの位置
		/// <summary>
		/// Widened by AddRecord and UpdateRecord and set from the first record when RecCnt was 0;
		/// deletes never narrow it, so it reports the largest length seen rather than the largest
		/// live one.
		/// </summary>
		private int					RecMaxLen;			// 最大レコード長
		private int					RecMinLen;			// 最小レコード長
		/// <summary>
		/// Number of indexes including the main one: 1 after Create, raised by CreateSubIndex, and
		/// read from the header by Open.
		/// </summary>
		private int					IdxCnt;				// Index数
		/// <summary>
		/// Main key definition, read from and written to the header block that follows IdxCnt.
		/// </summary>
		private KeyInfo				ISKeyInfo;			// KEY情報
		private string				UserInfo;			// 登録者情報

		/********************************************************************************
			コンストラクタ
		********************************************************************************/
		public FIsam(string inFname, int inBufsz, IsamOpenMode inMode) {

			// 0 marks that no stamp has been issued; Open replaces it through CreateBuildID.
			BuildID = 0;

			// A null or empty name leaves the object closed, so Open or Create can be called on it
			// later.
			if ((inFname != null)&&(inFname.Length > 0)) {
				Open(inFname, inBufsz, inMode);
			}
		}

		/********************************************************************************
			コンストラクタ
		********************************************************************************/
		public FIsam() {
		}

		/********************************************************************************
			ファイルオープン
		********************************************************************************/
		public int Open(string inFname, int inBufsz, IsamOpenMode inMode) {

			string				wFilePath;
			SubIndex			wSubIdx;
			PrivaDorException		wExc;
			int					I;

			wSubIdx = null;

			// Opening twice is refused instead of replacing the current stream; Close must be
			// called first.
			if (FStream != null) {
				wExc = new PrivaDorException("既にファイルを開いています。");
				wExc.ErrorCode = 1001;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inFname == null) {
				wExc = new PrivaDorException("ファイル名が未指定です。");
				wExc.ErrorCode = 1001;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}
			else if (inFname.Length == 0) {
				wExc = new PrivaDorException("ファイル名が空です。");
				wExc.ErrorCode = 1001;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			// Only READ_ONLY and READ_WRITE pass. Any other mode falls to the default branch and
			// throws before the file is touched.
			switch (inMode) {
			case IsamOpenMode.READ_ONLY:
			case IsamOpenMode.READ_WRITE:

				// Buffer requests below fis_BUFSZ are raised to it; for example, 1024 becomes
				// 4096.
				if (inBufsz < fis_BUFSZ) inBufsz = fis_BUFSZ;
				// Names holding characters the platform forbids in paths are rejected before any
				// file access.
				if (inFname.IndexOfAny(Path.GetInvalidPathChars()) != -1) {
					wExc = new PrivaDorException("ファイル名に不正な文字が利用されています。");
					wExc.ErrorCode = 1001;
					wExc.ErrorCode2 = 5;
					throw wExc;
				}
				// The extension check ignores case: "stock" opens "stock.fis", "stock.FIS" is kept
				// as it is, and "stock.dat" becomes "stock.dat.fis".
				if (String.Compare(Path.GetExtension(inFname), fis_SUFFIX, true) != 0) {
					wFilePath = inFname + fis_SUFFIX;
				}
				else {
					wFilePath = String.Copy(inFname);
				}

				// Open never creates a file; a missing one has to be made with Create.
				if (File.Exists(wFilePath) == false) {
					wExc = new PrivaDorException("指定されたファイルが存在しません。");
					wExc.ErrorCode = 1001;
					wExc.ErrorCode2 = 6;
					throw wExc;
				}

				// Fields are reset before reading so that nothing from an earlier session
				// survives. ReadHeader then overwrites FID, ISAMVer, UserInfo and ISKeyInfo with
				// the file's values.
				FileBuff = new byte[inBufsz];
				FID = new string('\0', fis_FID_LEN);
				ISAMVer = new string('\0', fis_VER_LEN);
				ISKeyInfo = null;
				UserInfo = new string('\0', fis_USER_INFO_LEN);
				SubIdx = new List<SubIndex>();

				FilePath = wFilePath;
				try {
					// READ_WRITE takes the file exclusively with FileShare.None, while READ_ONLY
					// lets other readers share it. Write methods later check FStream.CanWrite to
					// refuse changes on a read-only open.
					if (inMode == IsamOpenMode.READ_WRITE) {
						FStream = File.Open(wFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
					}
					else {
						FStream = File.Open(wFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					}
				}
				catch (Exception e) {
					wExc = new PrivaDorException("ファイルのオープンに失敗しました。", e);
					wExc.ErrorCode = 1001;
					wExc.ErrorCode2 = 7;
					throw wExc;
				}

				try {
					// If the header cannot be read, the stream is closed again, so the object
					// stays closed and Open can be retried.
					ReadHeader();
				}
				catch (Exception e) {
					FStream.Close(); FStream.Dispose();
					FStream = null;

					wExc = new PrivaDorException("ヘッダ読込に失敗しました。", e);
					wExc.ErrorCode = 1001;
					wExc.ErrorCode2 = 8;
					throw wExc;
				}

				// Sub index numbers run from 2 to IdxCnt as stored in the header, and each
				// SubIndex is opened in the same mode as this file.
				I = 2;
				while (I <= IdxCnt) {
					try {
						wSubIdx = new SubIndex(this, I, inMode);
						SubIdx.Add(wSubIdx);
					}
					catch (PrivaDorException ee) {
						// On failure every sub index opened before this one is closed and the data
						// stream is released, leaving the object closed as it was on entry. For
						// index I, I-2 entries are already in SubIdx; for example, a failure on
						// index 4 closes SubIdx[0] and SubIdx[1].
						if (wSubIdx != null) wSubIdx.Dispose();
						for (int II=0; II<(I-2); II++) {
							wSubIdx = SubIdx[II];
							wSubIdx.Close();
							wSubIdx.Dispose();
							SubIdx[II] = null;
						}
						FStream.Close(); FStream.Dispose();
						FStream = null;

						wExc = new PrivaDorException(String.Format("サブインデックス{0:d2}のオープンに失敗しました。",I), ee);
						wExc.ErrorCode = 1001;
						wExc.ErrorCode2 = 9;
						throw wExc;
					}
					I++;
				}

				// A fresh stamp is issued even on a reopen, so records fetched before the last
				// Close do not pass the stamp check.
				CreateBuildID();

				try {
					// Fills KeyStartPos and KeyLastPos from every index that is now open;
					// AddRecord depends on KeyLastPos for its minimum data length.
					I = ChkKeyPositions();
					if (I != 0) {
						wExc = new PrivaDorException("インデックスキー情報取得に失敗しました。");
						wExc.ErrorCode = 1001;
						wExc.ErrorCode2 = 10;
					}
				}
				catch (Exception e) {
					wExc = new PrivaDorException("インデックスのキー情報取得に失敗しました。", e);
					wExc.ErrorCode = 1001;
					wExc.ErrorCode2 = 11;
				}

				break;
			default:
				wExc = new PrivaDorException("ファイルオープン方法が不正です。");
				wExc.ErrorCode = 1001;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			return 0;
		}

		/********************************************************************************
			ファイル・クローズ
		********************************************************************************/
		public int Close() {

			int			I;
			SubIndex	wSubIdx;

			// Closing an already closed object does nothing and returns 0, which lets Dispose call
			// Close more than once.
			if (FStream == null) return 0;
			FileBuff = null;

			FID = null;
			ISAMVer = null;
			// The main KeyInfo is disposed here because the object created it when the header was
			// read or the file created.
			if (ISKeyInfo != null) ISKeyInfo.Dispose();
			ISKeyInfo = null;
			UserInfo = null;
			FilePath = null;

			FStream.Close(); FStream.Dispose();
			FStream = null;

			// A closed object holds no stamp; the next Open or Create issues a new one.
			BuildID = 0;

			// SubIdx holds IdxCnt-1 entries, with index n at position n-2; null entries are
			// skipped.
			if (IdxCnt >= 2) {
				for (I=2; I<=IdxCnt; I++) {
					wSubIdx = SubIdx[I-2];
					if (wSubIdx != null) {
						wSubIdx.Close();
						wSubIdx.Dispose();
					}
				}
			}
			// The list is emptied but kept, so a later Open replaces it with a fresh one anyway.
			SubIdx.Clear();

			// Counters and positions are zeroed so that getters on a closed object report an empty
			// file.
			AllRecCnt = 0;
			KeyCnt = 0;
			RecCnt = 0;
			RecFirstPos = 0;
			RecLastPos = 0;
			RecRootPos = 0;
			DelRecCnt = 0;
			DelRecFirstPos = 0;
			DelRecLastPos = 0;
			RecMaxLen = 0;
			RecMinLen = 0;
			IdxCnt = 0;

			return 0;
		}

		/********************************************************************************
			ファイル新規作成
		********************************************************************************/
		public int Create(string inFname, string inFID, KeyInfo inKeyInfo, string inUserInfo, int inBufsz, FileSecurity inFileSecurity) {

			string								wFilePath;

			PrivaDorException						wExc;

			// Create needs a closed object; it never replaces a file already open in this one.
			if (FStream != null) {
				wExc = new PrivaDorException("既にファイルが開いています。ファイルを閉じた後、新規作成してください。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if (inFname == null) {
				wExc = new PrivaDorException("ファイル名が未指定です。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}
			if (inFname.Length == 0) {
				wExc = new PrivaDorException("ファイル名が未指定です。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			// The FID must be 1 to 16 characters to fit its 32-byte header field.
			if (inFID == null) {
				wExc = new PrivaDorException("ファイルIDが未指定です。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}
			else if ((inFID.Length == 0)||(inFID.Length > fis_FID_LEN)) {
				wExc = new PrivaDorException("ファイルIDの長さが不正です(1～" + fis_FID_LEN + "文字)。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			if (inKeyInfo == null) {
				wExc = new PrivaDorException("キー情報を指定してください。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}
			// Null user info is allowed and is stored as an empty string below.
			if (inUserInfo != null) {
				if (inUserInfo.Length > fis_USER_INFO_LEN) {
					wExc = new PrivaDorException("ユーザー情報の長さが不正です(0～" + fis_USER_INFO_LEN + "文字)。");
					wExc.ErrorCode = 1002;
					wExc.ErrorCode2 = 7;
					throw wExc;
				}
			}

			// Same buffer floor and path character check as Open.
			if (inBufsz < fis_BUFSZ) inBufsz = fis_BUFSZ;
			if (inFname.IndexOfAny(Path.GetInvalidPathChars()) != -1) {
				wExc = new PrivaDorException("ファイル名に不正な文字が利用されています。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}
			// Same suffix rule as Open, so Create and Open agree on the final file name.
			if (String.Compare(Path.GetExtension(inFname), fis_SUFFIX, true) != 0) {
				wFilePath = inFname + fis_SUFFIX;
			}
			else {
				wFilePath = String.Copy(inFname);
			}

			// Create refuses to overwrite an existing file; an existing .fis can only be reached
			// through Open.
			if (File.Exists(wFilePath) == true) {
				wExc = new PrivaDorException("同じ名前のファイル名が存在します。");
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 9;
				throw wExc;
			}

			// SubIdx starts empty because a new file has only the main index.
			FileBuff = new byte[inBufsz];
			SubIdx = new List<SubIndex>();

			try {
				FStream = null;
				// With a FileSecurity the file is created with those access rules, and without one
				// the platform default applies. RandomAccess suits the many seeks done by tree and
				// list updates.
				if (inFileSecurity == null) {
					FStream = File.Create(wFilePath, FileBuff.Length, FileOptions.RandomAccess);
				}
				else {
					FStream = File.Create(wFilePath, FileBuff.Length, FileOptions.RandomAccess, inFileSecurity);
				}
			}
			catch (Exception ee) {
				wExc = new PrivaDorException("ファイルの作成に失敗しました。", ee);
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 10;
				throw wExc;
			}

			// FID, version and user info are kept in memory first and only reach the disk through
			// WriteHeader below.
			FID = String.Copy(inFID);
			try {
				ISAMVer = fis_VERSION;
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMのバージョン取得に失敗しました。", e);
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 11;
				throw wExc;
			}
			ISKeyInfo = new KeyInfo(inKeyInfo);
			if (inUserInfo != null) {
				UserInfo = String.Copy(inUserInfo);
			}
			else {
				UserInfo = "";
			}

			// A new file has no records, all positions 0, and IdxCnt 1 for the main key alone.
			AllRecCnt = 0;
			KeyCnt = 0;
			RecCnt = 0;
			RecFirstPos = 0;
			RecLastPos = 0;
			RecRootPos = 0;
			DelRecCnt = 0;
			DelRecFirstPos = 0;
			DelRecLastPos = 0;
			RecMaxLen = 0;
			RecMinLen = 0;
			IdxCnt = 1;

			try {
				// The header occupies the first Length() bytes of the new file. AddRecord places
				// each record at the current stream length, so the first record starts right after
				// the header.
				WriteHeader();
			}
			catch (Exception e) {
				// On failure the stream is closed but the partly written file remains on disk, so
				// a retry with the same name is stopped by the existence check above.
				FStream.Close(); FStream.Dispose();
				FStream = null;

				wExc = new PrivaDorException("ISAM情報の作成に失敗しました。", e);
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 11;
				throw wExc;
			}

			// FilePath is set only once the header is on disk, so a failed Create leaves it unset.
			FilePath = String.Copy(wFilePath);

			// Issues the stamp that records read or added through this object will carry.
			CreateBuildID();

			try {
				// Computes the key span from the main key; with no sub indexes yet, it is just
				// that key's bytes.
				int wI = ChkKeyPositions();
				if (wI != 0) {
					wExc = new PrivaDorException("インデックスキー情報取得に失敗しました。");
					wExc.ErrorCode = 1002;
					wExc.ErrorCode2 = 12;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("インデックスのキー情報取得に失敗しました。", e);
				wExc.ErrorCode = 1002;
				wExc.ErrorCode2 = 13;
			}

			return 0;
		}

		/********************************************************************************
			サブインデックスの作成
		********************************************************************************/
		public int CreateSubIndex(KeyInfo inKeyInfo) {

			int					wI;
			SubIndex			wSubIdx;

			PrivaDorException		wExc;

			wSubIdx = null;

			if (inKeyInfo == null) {
				wExc = new PrivaDorException("キーが設定されていません。");
				wExc.ErrorCode = 1003;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			// Allowed only while AllRecCnt is 0, that is before any record area was written.
			// Deleted areas still count, so a file that ever held a record cannot gain a sub
			// index.
			if (AllRecCnt > 0) {
				wExc = new PrivaDorException("サブインデックスの作成が出来ません。");
				wExc.ErrorCode = 1003;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			if (RecCnt > 0) {
				wI = RecMinLen;
				if (wI > (inKeyInfo.getKeyPos()+inKeyInfo.getKeyLen())) {
					wExc = new PrivaDorException("キーが最小レコード長より後ろにあります。キーを設定できません。");
					wExc.ErrorCode = 1003;
					wExc.ErrorCode2 = 3;
					throw wExc;
				}
				if (wI > (inKeyInfo.getSrtKeyPos()+inKeyInfo.getSrtKeyLen())) {
					wExc = new PrivaDorException("ソートキーが最小レコード長より後ろにあります。キーを設定できません。");
					wExc.ErrorCode = 1003;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}
			}

			// The new index takes the next number: with IdxCnt 2 it becomes index 3 and is stored
			// at SubIdx[1].
			try {
				wSubIdx = new SubIndex(this, IdxCnt+1, inKeyInfo);
			}
			catch (Exception ee) {
				if (wSubIdx != null) wSubIdx.Dispose();
				wExc = new PrivaDorException("サブインデックスの作成に失敗しました。", ee);
				wExc.ErrorCode = 1003;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}
			// List and count change together, so SubIdx[IdxCnt-2] is the index just added, which
			// the rollback below relies on.
			SubIdx.Add(wSubIdx);
			IdxCnt = IdxCnt + 1;

			try {
				// The header carries IdxCnt, which tells Open how many sub indexes to open. If the
				// write fails, the new sub index is closed and removed, and the count lowered, so
				// memory again matches the file.
				WriteHeader();
			}
			catch (Exception e) {
				wSubIdx = SubIdx[IdxCnt-2];
				wSubIdx.Close();
				if (wSubIdx != null) wSubIdx.Dispose();
				SubIdx.RemoveAt(IdxCnt-2);
				IdxCnt = IdxCnt - 1;
				wExc = new PrivaDorException("ISAMヘッダの更新に失敗しました。", e);
				wExc.ErrorCode = 6;
				throw wExc;
			}
			// A new stamp makes records read before this change unusable for NextRecord,
			// PrevRecord, UpdateRecord and DeleteRecord.
			CreateBuildID();

			try {
				// Widens the key span to take in the new key's bytes, which can raise the minimum
				// data length AddRecord demands.
				wI = ChkKeyPositions();
				if (wI != 0) {
					wExc = new PrivaDorException("インデックスキー情報取得に失敗しました。");
					wExc.ErrorCode = 1003;
					wExc.ErrorCode2 = 7;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("インデックスのキー情報取得に失敗しました。", e);
				wExc.ErrorCode = 1003;
				wExc.ErrorCode2 = 8;
			}

			return 0;
		}

		/********************************************************************************
			オープンファイルフルパス取得
		********************************************************************************/
		public string getFilePath(string otPath) {

			// Returns null while closed; otherwise a copy of the full path including the suffix,
			// whatever argument is passed.
			if (FStream == null) return null;

			if (otPath == null) return String.Copy(FilePath);

			otPath = String.Copy(FilePath);

			return otPath;
		}

		/********************************************************************************
			ビルドID取得
		********************************************************************************/
		public int getBuildID() {
			return BuildID;
		}

		/********************************************************************************
			ファイル・オープン状態確認
		********************************************************************************/
		public bool isOpen() {
			if (FStream != null) {
				return true;
			}
			return false;
		}

		/********************************************************************************
			FID取得: 該当DATAファイル名取得
		********************************************************************************/
		public string getFID(string otFID) {

			// Returns a copy of the file ID taken from the header, with or without an argument.
			if (otFID == null) {
				return String.Copy(FID);
			}

			otFID = String.Copy(FID);

			return otFID;
		}

		/********************************************************************************
			バージョン取得
		********************************************************************************/
		public string getVersion(string otVer) {

			// Returns a copy of the version text read from the header or set by Create.
			if (otVer == null) {
				return String.Copy(ISAMVer);
			}

			otVer = String.Copy(ISAMVer);

			return otVer;
		}

		/********************************************************************************
			ユーザー情報取得
		********************************************************************************/
		public string getUserInfo(string otUInfo) {

			// Returns a copy of the user info; on a new file without user info it is empty.
			if (otUInfo == null) {
				return String.Copy(UserInfo);
			}

			otUInfo = String.Copy(UserInfo);

			return otUInfo;
		}

		/********************************************************************************
			利用可能レコード数取得: 実際に利用されているレコード数
		********************************************************************************/
		public uint getRecCnt() {
			return RecCnt;
		}

		/********************************************************************************
			削除レコード数取得
		********************************************************************************/
		public uint getDelRecCnt() {
			return DelRecCnt;
		}

		/********************************************************************************
			総レコード数取得: DBファイルに登録されているレコードの総数
		********************************************************************************/
		public uint getAllRecCnt() {
			return AllRecCnt;
		}

		/********************************************************************************
			整列キー対象レコード数取得
		********************************************************************************/
		public uint getKeyCnt() {
			return KeyCnt;
		}

		/********************************************************************************
			最大レコード長取得: DBファイルに登録されている時点のデータレコードの最大レコード長
		********************************************************************************/
		public int getRecMaxLen() {
			// Deletes do not lower it, so it is the largest data length stored so far.
			return RecMaxLen;
		}

		/********************************************************************************
			最小レコード長取得: DBファイルに登録されている時点のデータレコードの最小レコード長
		********************************************************************************/
		public int getRecMinLen() {
			return RecMinLen;
		}

		/********************************************************************************
			サブインデックス数取得
		********************************************************************************/
		public int getIdxCnt() {
			// The main index is counted too, so a file with two sub indexes reports 3.
			return IdxCnt;
		}

		/********************************************************************************
			最小整列キー位置取得: DBファイルに登録されている時点のキーの開始位置
		********************************************************************************/
		public int getKeyStartPos() {
			return KeyStartPos;
		}

		/********************************************************************************
			最後整列キー位置取得: DBファイルに登録されている時点のキーの最終位置
		********************************************************************************/
		public int getKeyLastPos() {
			return KeyLastPos;
		}

		/********************************************************************************
			基本情報サイズ取得
		********************************************************************************/
		public static unsafe int Length() {
			// Header size: the fixed fields take 132 bytes, the user info 512, and the main
			// KeyInfo block the rest, whose size grows with that of keyType_EN. With a 4-byte enum
			// this gives 8 + 703 = 711 bytes, the key info spanning offsets 132 to 198 and the
			// user info 199 to 710. Record offsets below this value are rejected everywhere as
			// lying inside the header.
			return sizeof(keyType_EN) * 2 + 703;
		}

		/********************************************************************************
			サブイインデックス検索
		********************************************************************************/
		public int getIdxNum(string inKeyName) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			// A null name is refused because the comparisons below need a string to compare.
			if (inKeyName == null) {
				wExc = new PrivaDorException("キー名が未設定です。");
				wExc.ErrorCode = 1004;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			// Names are compared case-sensitively with String.Compare. The main key is checked
			// first, so it wins over a sub index of the same name, and a match at SubIdx[1]
			// returns 3.
			if (String.Compare(ISKeyInfo.getKeyName(null), inKeyName) == 0) return 1;
			for (int I=0; I<(IdxCnt-1); I++) {
				wSubIdx = SubIdx[I];
				if (wSubIdx != null) {
					if (String.Compare(wSubIdx.getKeyName(null), inKeyName) == 0) return I+2;
				}
			}

			// No match throws rather than returning a number, so callers need not test for an
			// invalid one.
			wExc = new PrivaDorException("該当するキーがありません。");
			wExc.ErrorCode2 = 2;
			throw wExc;
		}

		/********************************************************************************
			サブインデックス・キー情報取得
		********************************************************************************/
		public KeyInfo getKeyInfo(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			// Only numbers above IdxCnt are refused here. Number 1 is served from ISKeyInfo and
			// any other number n from SubIdx[n-2].
			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1005;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// A new KeyInfo built from ISKeyInfo is returned, so the caller gets a separate
				// object from the one WriteHeader serialises.
				return new KeyInfo(ISKeyInfo);
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException("該当するサブインデックスがありません。");
					wExc.ErrorCode = 1005;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyInfo();
			}
		}

		/********************************************************************************
			キーネーム取得
		********************************************************************************/
		public string getKeyName(int inIdxNum, string otStr) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1006;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// The otStr argument is passed through unchanged to the KeyInfo or SubIndex
				// getter.
				return ISKeyInfo.getKeyName(otStr);
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException("該当するサブインデックスがありません。");
					wExc.ErrorCode = 1006;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyName(otStr);
			}
		}

		/********************************************************************************
			キー開始位置取得
		********************************************************************************/
		public int getKeyPos(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1007;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// Byte offset of the key within record data; ChkKeyPositions combines these
				// offsets over all indexes to get the key span.
				return ISKeyInfo.getKeyPos();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1007;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyPos();
			}
		}

		/********************************************************************************
			キー長取得
		********************************************************************************/
		public int getKeyLen(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1008;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// Key length in bytes; ReadRecord demands exactly this many key bytes for
				// non-Unicode keys and pads shorter Unicode keys to it.
				return ISKeyInfo.getKeyLen();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1008;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyLen();
			}
		}

		/********************************************************************************
			キータイプ取得
		********************************************************************************/
		public keyType_EN getKeyType(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1009;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// ReadRecord and ReadRecordWords branch on this type, Unicode keys being allowed
				// to be shorter than the key length.
				return ISKeyInfo.getKeyType();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1009;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyType();
			}
		}

		/********************************************************************************
			整列キー位置取得
		********************************************************************************/
		public byte getKeyOrder(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1010;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// Order byte of the key; ReadRecordWords compares the main one with 'A' to decide
				// which way its tree descent turns.
				return ISKeyInfo.getKeyOrder();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1010;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyOrder();
			}
		}

		/********************************************************************************
			ユニークキーフラグ取得
		********************************************************************************/
		public byte getKeyUniqueFlg(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1011;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				return ISKeyInfo.getKeyUniqueFlg();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1011;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getKeyUniqueFlg();
			}
		}

		/********************************************************************************
			ソートキー開始位置取得
		********************************************************************************/
		public int getSrtKeyPos(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1012;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// Offset of the sort key. For index 1, FindInsertRecordPos uses it to order
				// records that share the same main key within their group.
				return ISKeyInfo.getSrtKeyPos();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1012;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getSrtKeyPos();
			}
		}

		/********************************************************************************
			ソートキー長取得
		********************************************************************************/
		public int getSrtKeyLen(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1013;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				// A length of 0 means the index has no sort key; AddRecord then gives such a sub
				// index an empty sort key array.
				return ISKeyInfo.getSrtKeyLen();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1013;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getSrtKeyLen();
			}
		}

		/********************************************************************************
			ソートキータイプ取得
		********************************************************************************/
		public keyType_EN getSrtKeyType(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1014;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				return ISKeyInfo.getSrtKeyType();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1014;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getSrtKeyType();
			}
		}

		/********************************************************************************
			ソートキー位置置取得
		********************************************************************************/
		public byte getSrtKeyOrder(int inIdxNum) {

			SubIndex			wSubIdx;
			PrivaDorException		wExc;

			if (inIdxNum > IdxCnt) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1015;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inIdxNum == 1) {
				return ISKeyInfo.getSrtKeyOrder();
			}
			else {
				wSubIdx = SubIdx[inIdxNum-2];
				if (wSubIdx == null) {
					wExc = new PrivaDorException(String.Format("該当するサブインデックスがありません(インデックス{0:d2})。", inIdxNum));
					wExc.ErrorCode = 1015;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wSubIdx.getSrtKeyOrder();
			}
		}

		/********************************************************************************
			ユーザー情報登録
		********************************************************************************/
		public unsafe int setUserInfo(string inUInfo) {

			byte[]				wUInfoData;
			PrivaDorException		wExc;

			if (inUInfo == null) {
				wExc = new PrivaDorException("ユーザー情報が空です。");
				wExc.ErrorCode = 1016;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// The limit is in characters, each taking two bytes in the 512-byte header field.
			if (inUInfo.Length > fis_USER_INFO_LEN) {
				wExc = new PrivaDorException("ユーザー情報が長すぎます(最大" + fis_USER_INFO_LEN + "文字)。");
				wExc.ErrorCode = 1016;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// The field is updated as well, so later WriteHeader calls write the same text back.
			UserInfo = String.Copy(inUInfo);

			// Converted into a block of 512 bytes, the full size of the header field.
			wUInfoData = SyriVan.StringToArray(UserInfo, null, 0, fis_USER_INFO_LEN * 2);

			// This offset is where user info starts in the header: 64 bytes of strings, 68 bytes
			// of counters and positions, then the key info block.
			FStream.Seek(sizeof(keyType_EN) * 2 + 191, SeekOrigin.Begin);
			// Only the user info field is rewritten; the counters and key info already on disk are
			// left as they are.
			FStream.Write(wUInfoData, 0, fis_USER_INFO_LEN * 2);

			return 0;
		}

		/********************************************************************************
			キーによるレコード読込み
		********************************************************************************/
		public DataRecord ReadRecord(byte[] inKey, int inIdxNum) {

			DataRecord							wRec;
			SubIndexRecord						wIdxRec;
			SubIndex							wSubIdx;
			long								wPos;
			int									wCmp;

			PrivaDorException						wExc;

			wRec = null;
			wSubIdx = null;
			wIdxRec = null;

			if (inKey == null) {
				wExc = new PrivaDorException("キーが未指定です。");
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// Index numbers run from 1, the main key, to IdxCnt.
			if ((inIdxNum < 1)||(inIdxNum > IdxCnt)) {
				wExc = new PrivaDorException("インデックスの指定が不正です。");
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}
			// A non-Unicode key must have exactly the key length, while a Unicode key may be
			// shorter.
			if ((inKey.Length != getKeyLen(inIdxNum))&&(getKeyType(inIdxNum) != keyType_EN.ISKEY_UNICODE)) {
				wExc = new PrivaDorException("キー長が不正です。");
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}
			// A shorter key is zero-padded to the key length; for example, 6 bytes against a
			// 20-byte key gain 14 zero bytes, so the compare always sees a full-length key. A
			// longer Unicode key passes on unchanged.
			if (inKey.Length < getKeyLen(inIdxNum)) Array.Resize(ref inKey, getKeyLen(inIdxNum));

			// No live records means no match, reported as null rather than as an exception.
			if (RecCnt == 0) return null;

			if (inIdxNum == 1) {
				// Main index lookup descends the tree from the root. Only group heads with flag 0
				// or 1 are tree nodes, so a match returns the first record of its equal-key group.
				wPos = RecRootPos;
				do {
					try {
						wRec = getRecord(wPos);
						if (wRec == null) return null;
					}
					catch (Exception e) {
						wExc = new PrivaDorException("レコードが読み込みに失敗しました。", e);
						wExc.ErrorCode = 1101;
						wExc.ErrorCode2 = 4;
						throw wExc;
					}
					try {
						// Compares the given key with the record's key bytes under the main
						// KeyInfo; a negative result turns to the left child and a positive one to
						// the right.
						wCmp = SyriVan.KeyCompare(inKey, wRec.getData(null), ISKeyInfo, 1, KeyCmpOpt_EN.Key);
					}
					catch (Exception ee) {
						wExc = new PrivaDorException("レコードの内容が不正です。", ee);
						wExc.ErrorCode = 1101;
						wExc.ErrorCode2 = 5;
						throw wExc;
					}
					if (wCmp == 0) return wRec;
					else if (wCmp < 0) wPos = wRec.getLtChildRecPos();
					else wPos = wRec.getGtChildRecPos();
					// Each visited record is released before moving on. The matching record is
					// returned undisposed, and the caller owns it.
					if (wRec != null) wRec.Dispose();
				} while (wPos != 0);
				// A child offset of 0 ends the descent without a match.
				return null;
			}

			try {
				// An index beyond the list's range throws here and is reported as a missing sub
				// index.
				wSubIdx = SubIdx[inIdxNum-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}
			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum));
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}
			try {
				// The sub index finds the entry, and the data record it points at is then read
				// from this file.
				wIdxRec = wSubIdx.ReadRecord(inKey);
				if (wIdxRec == null) return null;
			}
			catch (Exception ee) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), ee);
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// The sub index entry is attached to the returned DataRecord, which lets
				// NextRecord and PrevRecord continue along this index.
				wRec = getRecord(inIdxNum, wIdxRec);
			}
			catch (Exception eee) {
				// On failure the entry is released here, because no DataRecord took it over.
				if (wIdxRec != null) wIdxRec.Dispose();
				wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), eee);
				wExc.ErrorCode = 1101;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}
			return wRec;
		}

		/********************************************************************************
			先頭データレコード取得
		********************************************************************************/
		public DataRecord FirstRecord(int inIdxNum) {

			SubIndex							wSubIdx;
			SubIndexRecord						wIdxRec;
			DataRecord							wRec;

			PrivaDorException						wExc;

			wSubIdx = null;
			wIdxRec = null;
			wRec = null;

			if ((inIdxNum < 1)||(inIdxNum > IdxCnt)) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1102;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			// An empty file returns null on every index.
			if (RecCnt == 0) return null;

			if (inIdxNum == 1) {
				try {
					// Main index: the head of the key-ordered list kept in the file header.
					wRec = getRecord(RecFirstPos);
				}
				catch (Exception ee) {
					wExc = new PrivaDorException("レコードの読込に失敗しました。", ee);
					wExc.ErrorCode = 1102;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wRec;
			}

			try {
				wSubIdx = SubIdx[inIdxNum-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1102;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum));
				wExc.ErrorCode = 1102;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			try {
				// Sub index: its own first entry, followed by the data record that entry points
				// at.
				wIdxRec = wSubIdx.FirstRecord();
				if (wIdxRec == null) return null;
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})", inIdxNum), e);
				wExc.ErrorCode = 1102;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			try {
				wRec = getRecord(inIdxNum, wIdxRec);
			}
			catch (Exception e) {
				// The entry has to be released here because the failed read left no DataRecord
				// owning it.
				wIdxRec.Dispose();
				wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1102;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}
			return wRec;
		}

		/********************************************************************************
			末尾データレコード取得
		********************************************************************************/
		public DataRecord LastRecord(int inIdxNum) {

			SubIndex							wSubIdx;
			SubIndexRecord						wIdxRec;
			DataRecord							wRec;

			PrivaDorException						wExc;

			wSubIdx = null;
			wIdxRec = null;
			wRec = null;

			if ((inIdxNum < 1)||(inIdxNum > IdxCnt)) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1103;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (RecCnt == 0) return null;

			if (inIdxNum == 1) {
				try {
					// Main index: the tail of the key-ordered list, RecLastPos.
					wRec = getRecord(RecLastPos);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("レコードの読込に失敗しました。", e);
					wExc.ErrorCode = 1103;
					wExc.ErrorCode2 = 2;
					throw wExc;
				}
				return wRec;
			}

			try {
				wSubIdx = SubIdx[inIdxNum-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1103;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum));
				wExc.ErrorCode = 1103;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			try {
				// Sub index: its own last entry, followed by the data record it points at.
				wIdxRec = wSubIdx.LastRecord();
				if (wIdxRec == null) return null;
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1103;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			try {
				wRec = getRecord(inIdxNum, wIdxRec);
			}
			catch (Exception e) {
				wIdxRec.Dispose();
				wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1103;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}
			return wRec;
		}

		/********************************************************************************
			次データレコード取得
		********************************************************************************/
		public DataRecord NextRecord(DataRecord inRec) {

			DataRecord							wRec, wHdrRec;
			SubIndex							wSubIdx;
			SubIndexRecord						wSubIdxRec;
			int									wIdx;
			long								wPos;

			PrivaDorException						wExc;

			wRec = null;
			wHdrRec = null;
			wSubIdx = null;
			wSubIdxRec = null;

			if (inRec == null) {
				wExc = new PrivaDorException("入力レコードがありません。");
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// Only records read from this object under the current stamp may be continued. A
			// record from another FIsam, or one fetched before a reopen or a new sub index,
			// throws.
			if ((Equals(inRec.getParentFile()) == false)||(inRec.getBuildID() != BuildID)) {
				wExc = new PrivaDorException("次レコード検索が許可されません。");
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// The record's index number decides which order is followed: 1 walks the main list,
			// and n walks sub index n.
			wIdx = inRec.getIdxNum();
			if ((wIdx < 1)||(wIdx > IdxCnt)) {
				wExc = new PrivaDorException("検索インデックス番号が不正です。");
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (wIdx == 1) {
				try {
					// The record header is reread from disk so the next link reflects any changes
					// made since the caller read the record, rather than the links in the caller's
					// copy.
					wHdrRec = getRecHeader(inRec.getRecPos());
				}
				catch (Exception e) {
					wExc = new PrivaDorException("レコード状態取得に失敗しました。", e);
					wExc.ErrorCode = 1104;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}
				wPos = wHdrRec.getNextRecPos();
				if (wHdrRec != null) wHdrRec.Dispose();
				// A next offset of 0 marks the last record in key order.
				if (wPos == 0) return null;
				try {
					wRec = getRecord(wPos);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("次レコード読込に失敗しました。", e);
					wExc.ErrorCode = 1104;
					wExc.ErrorCode2 = 5;
					throw wExc;
				}
				return wRec;
			}

			// Records reached through a sub index carry the entry they came from; a record without
			// one cannot be continued on that index.
			wSubIdxRec = inRec.getSubIdxRec();
			if (wSubIdxRec == null) {
				wExc = new PrivaDorException("検索サブインデックスレコードがありませんです。");
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			try {
				wSubIdx = SubIdx[wIdx-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}
			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",wIdx));
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// The sub index supplies the next entry in its own order; null means the end of
				// that order.
				wSubIdxRec = wSubIdx.NextRecord(wSubIdxRec);
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}

			if (wSubIdxRec == null) return null;

			try {
				wRec = getRecord(wIdx, wSubIdxRec);
			}
			catch (Exception e) {
				wSubIdxRec.Dispose();
				wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1104;
				wExc.ErrorCode2 = 9;
				throw wExc;
			}

			return wRec;
		}

		/********************************************************************************
			前データレコード取得
		********************************************************************************/
		public DataRecord PrevRecord(DataRecord inRec) {

			DataRecord							wRec, wHdrRec;
			SubIndex							wSubIdx;
			SubIndexRecord						wSubIdxRec;
			int									wIdx;
			long								wPos;

			PrivaDorException						wExc;

			wRec = null;
			wHdrRec = null;
			wSubIdx = null;
			wSubIdxRec = null;

			if (inRec == null) {
				wExc = new PrivaDorException("入力レコードがありません。");
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// Same ownership and stamp check as in NextRecord.
			if ((Equals(inRec.getParentFile()) == false)||(inRec.getBuildID() != BuildID)) {
				wExc = new PrivaDorException("前レコード検索が許可されません。");
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			wIdx = inRec.getIdxNum();
			if ((wIdx < 1)||(wIdx > IdxCnt)) {
				wExc = new PrivaDorException("検索インデックス番号が不正です。");
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (wIdx == 1) {
				try {
					// The header is reread from disk; its prev link gives the predecessor in key
					// order, and 0 marks the list head.
					wHdrRec = getRecHeader(inRec.getRecPos());
				}
				catch (Exception e) {
					wExc = new PrivaDorException("レコード状態取得に失敗しました。", e);
					wExc.ErrorCode = 1105;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}
				wPos = wHdrRec.getPrevRecPos();
				if (wHdrRec != null) wHdrRec.Dispose();
				if (wPos == 0) return null;
				try {
					wRec = getRecord(wPos);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("前レコード読込に失敗しました。", e);
					wExc.ErrorCode = 1105;
					wExc.ErrorCode2 = 5;
					throw wExc;
				}
				return wRec;
			}

			// The entry the record came from is the starting point for the step back along the sub
			// index.
			wSubIdxRec = inRec.getSubIdxRec();
			if (wSubIdxRec == null) {
				wExc = new PrivaDorException("検索サブインデックスレコードがありませんです。");
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			try {
				wSubIdx = SubIdx[wIdx-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}
			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",wIdx));
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// Mirror of NextRecord: the sub index supplies the previous entry in its order, or
				// null at its start.
				wSubIdxRec = wSubIdx.PrevRecord(wSubIdxRec);
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}

			if (wSubIdxRec == null) return null;

			try {
				wRec = getRecord(wIdx, wSubIdxRec);
			}
			catch (Exception e) {
				wSubIdxRec.Dispose();
				wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2})",wIdx), e);
				wExc.ErrorCode = 1105;
				wExc.ErrorCode2 = 9;
				throw wExc;
			}

			return wRec;
		}

		/********************************************************************************
			キーによる複数レコード読込み
		********************************************************************************/
		public List<DataRecord> ReadRecordWords(string inKey, int inIdxNum) {
			DataRecord							wRec, wCurRec;
			SubIndexRecord						wIRec;
			List<DataRecord>					wRList;
			List<SubIndexRecord>				wIRList;
			SubIndex							wSubIdx;
			long								wPos;

			PrivaDorException						wExc;

			wRec = null;
			wSubIdx = null;
			wIRList = null;

			if (inKey == null) {
				wExc = new PrivaDorException("キーが未指定です。");
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if ((inIdxNum < 1)||(inIdxNum > IdxCnt)) {
				wExc = new PrivaDorException("インデックスの指定が不正です。");
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}
			// Only Unicode keys support this partial match.
			if (getKeyType(inIdxNum) != keyType_EN.ISKEY_UNICODE) {
				wExc = new PrivaDorException("キータイプがUNICODEではありません。");
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}
			// A search string longer than the key length cannot match anything, so null is
			// returned.
			if (inKey.Length > getKeyLen(inIdxNum)) return null;

			if (RecCnt == 0) return null;

			// This is a prefix search on the main key. It finds any match in the tree and then
			// spreads backwards and forwards through the ordered list while the first wKeyStrLen
			// characters still match.
			if (inIdxNum == 1) {
				string						wKeyStr;
				int							wKeyStrLen, wCmp;

				wPos = RecRootPos;
				// Trailing NUL characters are stripped unless the string consists only of them;
				// "AB" followed by two NULs becomes "AB", so only the first 2 characters of each
				// key are compared.
				wKeyStr = SyriVan.KeyStringConv(inKey);
				if (wKeyStr.TrimEnd('\0').Length > 0) wKeyStr = wKeyStr.TrimEnd('\0');
				wKeyStrLen = wKeyStr.Length;
				do {
					try {
						wRec = getRecord(wPos);
						if (wRec == null) {
							wExc = new PrivaDorException("レコードが存在しません。");
							wExc.ErrorCode = 1701;
							wExc.ErrorCode2 = 5;
							throw wExc;
						}
					}
					catch (Exception e) {
						wExc = new PrivaDorException("レコード読み込みに失敗しました。", e);
						wExc.ErrorCode = 1701;
						wExc.ErrorCode2 = 6;
						throw wExc;
					}
					try {
						// Ordinal compare of the first wKeyStrLen characters of the search string
						// with the record's key string; 0 means the key starts with the search
						// text.
						wCmp = String.Compare(wKeyStr, 0, SyriVan.KeyStringConv(SyriVan.ArrayToString(wRec.getData(null), getKeyPos(1), getKeyLen(1))), 0, wKeyStrLen, StringComparison.Ordinal);
					}
					catch (Exception e) {
						wExc = new PrivaDorException("レコードの内容が不正です。", e);
						wExc.ErrorCode = 1701;
						wExc.ErrorCode2 = 7;
						throw wExc;
					}

					//当該レコードが見つかった場合
					if (wCmp == 0) {

						wRList = new List<DataRecord>();
						wRList.Add(wRec);

						//先行レコードチェック
						wCurRec = wRec;
						// Walking back through PrevRecord collects earlier records sharing the
						// prefix until the first one that differs. wRec came from getRecord with
						// index 1, so PrevRecord follows the main list.
						while (wCurRec.getPrevRecPos() != 0) {
							try {
								wCurRec = PrevRecord(wCurRec);
								if (wCurRec == null) {
									wExc = new PrivaDorException("レコードが存在しません。");
									wExc.ErrorCode = 1701;
									wExc.ErrorCode2 = 8;
									throw wExc;
								}
							}
							catch (Exception e) {
								wExc = new PrivaDorException("レコード読み込みに失敗しました。", e);
								wExc.ErrorCode = 1701;
								wExc.ErrorCode2 = 9;
								throw wExc;
							}
							try {
								wCmp = String.Compare(wKeyStr, 0, SyriVan.KeyStringConv(SyriVan.ArrayToString(wCurRec.getData(null), getKeyPos(1), getKeyLen(1))), 0, wKeyStrLen, StringComparison.Ordinal);
							}
							catch (Exception e) {
								wExc = new PrivaDorException("レコードの内容が不正です。", e);
								wExc.ErrorCode = 1701;
								wExc.ErrorCode2 = 10;
								throw wExc;
							}
							if (wCmp != 0) break;
							// Inserting at the front keeps the result in key order, earliest
							// first.
							wRList.Insert(0, wCurRec);
						}

						//後続レコードチェック
						wCurRec = wRec;
						// The forward walk from the first match appends later records with the
						// same prefix.
						while (wCurRec.getNextRecPos() != 0) {
							try {
								wCurRec = NextRecord(wCurRec);
								if (wCurRec == null) {
									wExc = new PrivaDorException("レコードが存在しません。");
									wExc.ErrorCode = 1701;
									wExc.ErrorCode2 = 11;
									throw wExc;
								}
							}
							catch (Exception e) {
								wExc = new PrivaDorException("レコード読み込みに失敗しました。", e);
								wExc.ErrorCode = 1701;
								wExc.ErrorCode2 = 12;
								throw wExc;
							}
							try {
								wCmp = String.Compare(wKeyStr, 0, SyriVan.KeyStringConv(SyriVan.ArrayToString(wCurRec.getData(null), getKeyPos(1), getKeyLen(1))), 0, wKeyStrLen, StringComparison.Ordinal);
							}
							catch (Exception e) {
								wExc = new PrivaDorException("レコードの内容が不正です。", e);
								wExc.ErrorCode = 1701;
								wExc.ErrorCode2 = 13;
								throw wExc;
							}
							if (wCmp != 0) break;
							wRList.Add(wCurRec);
						}
						// The result holds every record sharing the prefix that is contiguous with
						// the match, in list order; the caller owns these records.
						return wRList;
					}

					//当該レコードが見つからないでいる場合
					if (getKeyOrder(1) != 'A') wCmp = -wCmp;
					if (wCmp < 0) wPos = wRec.getLtChildRecPos();
					else wPos = wRec.getGtChildRecPos();
					if (wRec != null) wRec.Dispose();
				} while (wPos != 0);
				return null;
			}

			try {
				wSubIdx = SubIdx[inIdxNum-2];
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 14;
				throw wExc;
			}
			if (wSubIdx == null) {
				wExc = new PrivaDorException(String.Format("サブインデックスが存在しません。インデックス({0:d2})",inIdxNum));
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 15;
				throw wExc;
			}

			try {
				// The sub index returns its matching entries, each of which is turned into a data
				// record below.
				wIRList = wSubIdx.ReadRecordWords(inKey);
				if (wIRList == null) return null;
			}
			catch (Exception e) {
				wExc = new PrivaDorException(String.Format("サブインデックスレコード読込に失敗しました。インデックス({0:d2})",inIdxNum), e);
				wExc.ErrorCode = 1701;
				wExc.ErrorCode2 = 16;
				throw wExc;
			}
			// Capacity equals the entry count, and wRList[i] corresponds to wIRList[i].
			wRList = new List<DataRecord>(wIRList.Count);

			for (int I=0; I<wIRList.Count; I++) {
				try {
					wRec = getRecord(inIdxNum, wIRList[I]);
					wRList.Add(wRec);
				}
				catch (Exception eee) {
					for (int II=0; II<wIRList.Count; II++) {
						if (I > II) {
							wRec = wRList[II];
							if (wRec != null) wRec.Dispose();
						}
						else {
							wIRec = wIRList[II];
							if (wIRec != null) wIRec.Dispose();
						}
					}
					wExc = new PrivaDorException(String.Format("サブインデックスキーに対するレコード読込に失敗しました。インデックス({0:d2}) リスト番号{1:d2}",inIdxNum,I), eee);
					wExc.ErrorCode = 1701;
					wExc.ErrorCode2 = 17;
					throw wExc;
				}
			}

			return wRList;
		}

		/********************************************************************************
			データ追加
		********************************************************************************/
		public void AddRecord(DataRecord inRec) {
			DataRecordPos_T						wAddPos;
			SubIndex							wSubIdx;
			SubIndexRecord						wSubIdxRec;
			KeyInfo								wKeyInfo;
			byte[]								wKeyData, wSrtKeyData;
			int									wIdxNum;

			PrivaDorException						wExc;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			// A header-only record, such as getRecHeader returns, has no data to store.
			if (inRec.isHeaderOnly() == true) {
				wExc = new PrivaDorException("データレコードのデータ部がありません。");
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// The data must reach past every key of every index: with KeyLastPos 13, at least 14
			// bytes are needed.
			if (inRec.getDataLength() < (KeyLastPos + 1)) {
				wExc = new PrivaDorException("データ部が短すぎます。");
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			// Only REC_NEW records are added; a record read from the file has to go through
			// UpdateRecord.
			if (inRec.getRecStat() != DataRecStat_EN.REC_NEW) {
				wExc = new PrivaDorException("このサブインデックスレコードは追加できません。");
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			// A read-only open is refused before anything is written.
			if (FStream.CanWrite == false) {
				wExc = new PrivaDorException("このファイルは書込みが許可されません。");
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			wAddPos = new DataRecordPos_T();
			try {
				inRec.setParentFile(this);
				// The record is appended at the current end of file. FindInsertRecordPos links
				// neighbours to this offset, so it must be set first.
				inRec.setRecPos(FStream.Length);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード基本情報設定時にエラーが発生しました。", e);
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}

			try {
				// Fills inRec's links and collects in wAddPos every neighbour whose header must
				// change.
				FindInsertRecordPos(inRec, wAddPos);
			}
			catch (PrivaDorException e) {
				wExc = new PrivaDorException("レコード追加位置検索にエラーが発生しました。", e);
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// The record itself is written before neighbours point at it, and then marked
				// REC_OLD so it can later be updated or deleted.
				WriteRecord(inRec);
				inRec.setRecStat(DataRecStat_EN.REC_OLD);
			}
			catch (PrivaDorException e) {
				wExc = new PrivaDorException("データレコード書込時にエラーが発生しました。", e);
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}

			try {
				// Each collected neighbour header is written once. FindInsertRecordPos avoids
				// holding the same record in two slots, so no older copy overwrites a newer one.
				if (wAddPos.PrevPos != null) WriteRecHeader(wAddPos.PrevPos);
				if (wAddPos.NextPos != null) WriteRecHeader(wAddPos.NextPos);
				if (wAddPos.ParentPos != null) WriteRecHeader(wAddPos.ParentPos);
				if (wAddPos.LtChildPos != null) WriteRecHeader(wAddPos.LtChildPos);
				if (wAddPos.GtChildPos != null) WriteRecHeader(wAddPos.GtChildPos);
			}
			catch (Exception ee) {
				wExc = new PrivaDorException("リレーションレコードヘッダ書込時にエラーが発生しました。", ee);
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 9;
				throw wExc;
			}

			// With no live records the new length sets both bounds; otherwise the bounds are only
			// widened.
			if (RecCnt == 0) {
				RecMaxLen = inRec.getDataLength();
				RecMinLen = inRec.getDataLength();
			}
			else {
				if (RecMaxLen < inRec.getDataLength()) RecMaxLen = inRec.getDataLength();
				if (RecMinLen > inRec.getDataLength()) RecMinLen = inRec.getDataLength();
			}
			AllRecCnt = AllRecCnt + 1u;
			// KeyCnt counts records added with flag 0, meaning no other record shares their key.
			if (inRec.getEachKeyFlg() == 0) KeyCnt = KeyCnt + 1u;
			RecCnt = RecCnt + 1u;

			if (RecCnt == 1) {	//RecCnt = RecCnt + 1してからRecCntを見る事
				RecRootPos = inRec.getRecPos();
				RecFirstPos = inRec.getRecPos();
				RecLastPos = inRec.getRecPos();
			}
			else {
				if (inRec.getEachKeyFlg() == 1) {
					// A new group head with flag 1 whose next record is the root has taken the
					// root's place in the tree, so the root moves to it.
					if (inRec.getNextRecPos() == RecRootPos) RecRootPos = inRec.getRecPos();
				}
				// If the new record's next is the old first record, it now precedes all others;
				// for example, first at 800 and a next of 800 makes the new offset the first. The
				// last record follows from the prev link in the same way.
				if (RecFirstPos == inRec.getNextRecPos()) RecFirstPos = inRec.getRecPos();
				if (RecLastPos == inRec.getPrevRecPos()) RecLastPos = inRec.getRecPos();
			}

			try {
				// The header is saved before the sub indexes are touched, so the main file is
				// consistent even if a sub index add fails.
				WriteHeader();
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ書込時にエラーが発生しました。", e);
				wExc.ErrorCode = 1301;
				wExc.ErrorCode2 = 10;
				throw wExc;
			}

			for (wIdxNum = 2; wIdxNum <= IdxCnt; wIdxNum++) {
				wSubIdx = SubIdx[wIdxNum-2];
				if (wSubIdx != null) {
					try {
						wKeyInfo = wSubIdx.getKeyInfo();
						// Each sub index gets an entry with this record's key, its sort key or an
						// empty array when that index has none, and the data record's offset.
						wKeyData = inRec.getKeyData(null, wKeyInfo, true);
						wSrtKeyData = (wKeyInfo.getSrtKeyLen() != 0) ? inRec.getSrtKeyData(null, wKeyInfo) : new byte[0];
						wSubIdxRec = new SubIndexRecord(wSubIdx);
						wSubIdxRec.setDataRecPos(inRec.getRecPos());
						wSubIdxRec.setKeyData(wKeyData);
						wSubIdxRec.setSrtKeyData(wSrtKeyData);
						wSubIdx.AddRecord(wSubIdxRec);
						if (wSubIdxRec != null) wSubIdxRec.Dispose();
					}
					catch (Exception ee) {
						wExc = new PrivaDorException(String.Format("サブインデックスレコード追加時にエラーが発生しました(インデックス({0:d2})。", wIdxNum), ee);
						wExc.ErrorCode = 1301;
						wExc.ErrorCode2 = 11;
						throw wExc;
					}
				}
			}

			// The neighbour records collected for the insert are released only after every write
			// has succeeded.
			if (wAddPos.PrevPos != null) wAddPos.PrevPos.Dispose();
			if (wAddPos.NextPos != null) wAddPos.NextPos.Dispose();
			if (wAddPos.ParentPos != null) wAddPos.ParentPos.Dispose();
			if (wAddPos.LtChildPos != null) wAddPos.LtChildPos.Dispose();
			if (wAddPos.GtChildPos != null) wAddPos.GtChildPos.Dispose();
		}

		/********************************************************************************
			データ更新
		********************************************************************************/
		public void UpdateRecord(DataRecord inRec) {
			DataRecord							wRec, wOldRec, wDelLastRec;
			DataRecordPos_T						wDelPos, wAddPos;
			bool								b_Size_Up;
			SubIndex							wSubIdx;
			KeyInfo								wKeyInfo;
			byte[]								wNewData, wOldData;
			byte[]								wOldKeyData, wNewKeyData;
			int									wCmp;
			int									wIdx;	// Index番号
			PrivaDorException						wExc;

			wRec = null;
			wOldRec = null;
			wDelLastRec = null;
			wDelPos = null;
			wAddPos = null;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// The record must come from this object under the current stamp.
			if ((inRec.getParentFile().Equals(this) == false)
				||(inRec.getBuildID() != BuildID)) {
				wExc = new PrivaDorException("このレコードを更新する権限がありません。");
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// Only records already in the file, marked REC_OLD, can be updated.
			if (inRec.getRecStat() != DataRecStat_EN.REC_OLD) {
				wExc = new PrivaDorException("このレコードは更新できません。");
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (FStream.CanWrite == false) {
				wExc = new PrivaDorException("このファイルは書込みが許可されません。");
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			try {
				// The record's current state is reread from disk; its links, flag and data drive
				// the update, not those held in inRec.
				wRec = getRecord(inRec.getRecPos());
				// wOldRec keeps the original links, because wRec's links may be changed when the
				// old area joins the deleted list.
				wOldRec = new DataRecord();
				wOldRec.setParentFile(this);
				wOldRec.setRecPos(wRec.getRecPos());
				wOldRec.setPrevRecPos(wRec.getPrevRecPos());//更新するレコードとしてはUpdateしないが、このデータを元に処理を進める
				wOldRec.setNextRecPos(wRec.getNextRecPos());
				wOldRec.setParentRecPos(wRec.getParentRecPos());
				wOldRec.setLtChildRecPos(wRec.getLtChildRecPos());
				wOldRec.setGtChildRecPos(wRec.getGtChildRecPos());
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード状況検索中にエラーが発生しました。", e);
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			// A record deleted since it was read cannot be updated.
			if (wRec.getRecStat() == DataRecStat_EN.REC_DEL) {
				wExc = new PrivaDorException("このレコードは削除されています。");
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}

			b_Size_Up = false;
			// Longer data cannot overwrite the old area, so the record will move to the end of
			// file; shorter or equal data stays in place.
			if (inRec.getDataLength() > wRec.getDataLength()) b_Size_Up = true;

			wNewData = inRec.getData(null);
			wOldData = wRec.getData(null);
			// Index 0 compares main and sort keys over the whole record. If they are
			// unchanged, the record keeps its place in the tree and list, and only its data is
			// rewritten.
			wCmp = SyriVan.KeyCompare(wNewData, wOldData, ISKeyInfo, 0, KeyCmpOpt_EN.All);
			if (wCmp == 0) {
				// Keys unchanged and data fits: inRec takes over the old flag and links and
				// overwrites the same area.
				if (b_Size_Up == false) {
					wDelPos = null;
					wAddPos = null;

					inRec.setEachKeyFlg(wRec.getEachKeyFlg());
					inRec.setPrevRecPos(wRec.getPrevRecPos());
					inRec.setNextRecPos(wRec.getNextRecPos());
					inRec.setParentRecPos(wRec.getParentRecPos());
					inRec.setLtChildRecPos(wRec.getLtChildRecPos());
					inRec.setGtChildRecPos(wRec.getGtChildRecPos());
					try {
						WriteRecord(inRec);
					}
					catch (Exception e) {
						wExc = new PrivaDorException("レコード更新中にエラーが発生しました。", e);
						wExc.ErrorCode = 1401;
						wExc.ErrorCode2 = 7;
						throw wExc;
					}
				}
				else {
					wDelPos = null;
					wAddPos = null;

					// Keys unchanged but data longer: the record is written at the end of file
					// with the same links, and every neighbour pointing at the old offset is then
					// redirected to it.
					inRec.setRecPos(FStream.Length);
					inRec.setEachKeyFlg(wRec.getEachKeyFlg());
					inRec.setPrevRecPos(wRec.getPrevRecPos());
					inRec.setNextRecPos(wRec.getNextRecPos());
					inRec.setParentRecPos(wRec.getParentRecPos());
					inRec.setLtChildRecPos(wRec.getLtChildRecPos());
					inRec.setGtChildRecPos(wRec.getGtChildRecPos());
					try {
						WriteRecord(inRec);
						WriteMoveRecordPos(wRec, inRec.getRecPos());
					}
					catch (Exception e) {
						wExc = new PrivaDorException("レコード移動＆更新中にエラーが発生しました。", e);
						wExc.ErrorCode = 1401;
						wExc.ErrorCode2 = 8;
						throw wExc;
					}
				}
			}
			else {
				//レコードチェンジ！
				wDelPos = new DataRecordPos_T();
				// The slots start empty; ChkDeleteRecordPos fills those whose headers must be
				// rewritten after the unlink.
				wDelPos.PrevPos = null;
				wDelPos.NextPos = null;
				wDelPos.ParentPos = null;
				wDelPos.LtChildPos = null;
				wDelPos.GtChildPos = null;
				wDelPos.ExtRecPos = null;

				wAddPos = new DataRecordPos_T();
				wAddPos.PrevPos = null;
				wAddPos.NextPos = null;
				wAddPos.ParentPos = null;
				wAddPos.LtChildPos = null;
				wAddPos.GtChildPos = null;
				wAddPos.ExtRecPos = null;
				try {
					// Key changed: the record is first unlinked as if deleted and the neighbours
					// rewritten, and it is then reinserted where its new key belongs.
					ChkDeleteRecordPos(wRec, wDelPos);
					if (wDelPos.PrevPos != null) WriteRecHeader(wDelPos.PrevPos);
					if (wDelPos.NextPos != null) WriteRecHeader(wDelPos.NextPos);
					if (wDelPos.ParentPos != null) WriteRecHeader(wDelPos.ParentPos);
					if (wDelPos.LtChildPos != null) WriteRecHeader(wDelPos.LtChildPos);
					if (wDelPos.GtChildPos != null) WriteRecHeader(wDelPos.GtChildPos);
					if (wDelPos.ExtRecPos != null) WriteRecHeader(wDelPos.ExtRecPos);
					// Until it is inserted again the record counts as removed, so first, last and
					// root move off it as in DeleteRecord, and onto it as in AddRecord below.
					RecCnt = RecCnt - 1u;
					if (RecFirstPos == wOldRec.getRecPos()) RecFirstPos = wOldRec.getNextRecPos();
					if (RecLastPos == wOldRec.getRecPos()) RecLastPos = wOldRec.getPrevRecPos();
					if (RecRootPos == wOldRec.getRecPos()) {
						if (wRec.getEachKeyFlg() == 1) RecRootPos = wDelPos.NextPos.getRecPos();
						else if (RecCnt == 0) RecRootPos = 0;
					}

					// A longer record gets a new area at the end of file; otherwise it keeps its
					// offset. Its links are cleared so FindInsertRecordPos starts from nothing.
					if (b_Size_Up == true) inRec.setRecPos(FStream.Length);
					inRec.setEachKeyFlg(0);
					inRec.setPrevRecPos(0);
					inRec.setNextRecPos(0);
					inRec.setParentRecPos(0);
					inRec.setLtChildRecPos(0);
					inRec.setGtChildRecPos(0);
					FindInsertRecordPos(inRec, wAddPos);
					if (wAddPos.PrevPos != null) WriteRecHeader(wAddPos.PrevPos);
					if (wAddPos.NextPos != null) WriteRecHeader(wAddPos.NextPos);
					if (wAddPos.ParentPos != null) WriteRecHeader(wAddPos.ParentPos);
					if (wAddPos.LtChildPos != null) WriteRecHeader(wAddPos.LtChildPos);
					if (wAddPos.GtChildPos != null) WriteRecHeader(wAddPos.GtChildPos);
					if (wAddPos.ExtRecPos != null) WriteRecHeader(wAddPos.ExtRecPos);

					WriteRecord(inRec);
					// RecCnt is restored after the reinsertion, and a file whose only record is
					// updated makes that record the root again.
					RecCnt = RecCnt + 1u;
					if (RecCnt == 1) RecRootPos = inRec.getRecPos();
					// The displaced group head tells that the record took the root's place: inRec's
					// own flag is the sub index's one when it was read through a sub index.
					if ((wAddPos.NextPos != null)&&(wAddPos.NextPos.getRecPos() == RecRootPos)&&(wAddPos.NextPos.getEachKeyFlg() > 1)) RecRootPos = inRec.getRecPos();
					// Same first and last checks as in AddRecord: reinserted before the old first
					// record, it becomes the first.
					if (RecFirstPos == inRec.getNextRecPos()) RecFirstPos = inRec.getRecPos();
					if (RecLastPos == inRec.getPrevRecPos()) RecLastPos = inRec.getRecPos();
				}
				catch (Exception e) {
					wExc = new PrivaDorException("レコードのキー変更検索中にエラーが発生しました。", e);
					wExc.ErrorCode = 1401;
					wExc.ErrorCode2 = 9;
					throw wExc;
				}
			}

			// The old area becomes a deleted record at the tail of the deleted list. Its prev link
			// points at the former tail, if any, and its other links are cleared.
			if (b_Size_Up == true) {
				//更新前のレコードを再利用レコードリストへ追加
				if (DelRecLastPos != 0) {
					// The old area is chained after the current tail of the deleted list.
					try {
						wDelLastRec = getRecord(DelRecLastPos);
					}
					catch (Exception e) {
						wExc = new PrivaDorException("削除済みレコードリスト検索時にエラーが発生しました。", e);
						wExc.ErrorCode = 1401;
						wExc.ErrorCode2 = 10;
						throw wExc;
					}
					wDelLastRec.setNextRecPos(wRec.getRecPos());
					try {
						WriteRecHeader(wDelLastRec);
					}
					catch (Exception e) {
						wExc = new PrivaDorException("削除済みレコードリスト書込時にエラーが発生しました。", e);
						wExc.ErrorCode = 1401;
						wExc.ErrorCode2 = 11;
						throw wExc;
					}
					wRec.setPrevRecPos(DelRecLastPos);
					if (wDelLastRec != null) wDelLastRec.Dispose();
				}
				try {
					wRec.DeleteRec();
					wRec.setParentRecPos(0);
					wRec.setNextRecPos(0);
					wRec.setLtChildRecPos(0);
					wRec.setGtChildRecPos(0);
					WriteRecHeader(wRec);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("削除レコード書込でエラーが発生しました。", e);
					wExc.ErrorCode = 1401;
					wExc.ErrorCode2 = 12;
					throw wExc;
				}
			}
			// The bounds are only widened; a shorter update does not lower RecMaxLen.
			if (RecMaxLen < inRec.getDataLength()) RecMaxLen = inRec.getDataLength();
			if (RecMinLen > inRec.getDataLength()) RecMinLen = inRec.getDataLength();

			if (wCmp != 0) {
				// KeyCnt follows the flag change: leaving flag 0 subtracts one, and reaching flag
				// 0 adds one.
				if ((wRec.getEachKeyFlg() == 0)&&(inRec.getEachKeyFlg() != 0)) {
					KeyCnt = KeyCnt - 1u;
				}
				else if ((wRec.getEachKeyFlg() != 0)&&(inRec.getEachKeyFlg() == 0)) {
					KeyCnt = KeyCnt + 1u;
				}
			}

			if (b_Size_Up == true) {
				// A move adds a new area and turns the old one into a deleted area, so AllRecCnt
				// and DelRecCnt both rise while RecCnt stays the same.
				AllRecCnt = AllRecCnt + 1u;
				DelRecCnt = DelRecCnt + 1u;
				// When the moved record was first, last or root, those positions follow it to its
				// new offset.
				if (RecFirstPos == wOldRec.getRecPos()) RecFirstPos = inRec.getRecPos();
				if (RecLastPos == wOldRec.getRecPos()) RecLastPos = inRec.getRecPos();
				if (RecRootPos == wOldRec.getRecPos()) RecRootPos = inRec.getRecPos();
				// The old area becomes the tail of the deleted list, and also its head if the list
				// was empty.
				if (DelRecFirstPos == 0) DelRecFirstPos = wRec.getRecPos();
				DelRecLastPos = wRec.getRecPos();
			}

			try {
				WriteHeader();
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ書込時にエラーが発生しました。", e);
				wExc.ErrorCode = 1401;
				wExc.ErrorCode2 = 13;
				throw wExc;
			}
			for (wIdx = 2; wIdx <= IdxCnt; wIdx++) {
				wSubIdx = SubIdx[wIdx-2];
				if (wSubIdx != null) {
					try {
						wKeyInfo = wSubIdx.getKeyInfo();
						// A sub index is skipped only when the record compares equal under that
						// index's key info and did not move; otherwise it gets the old and new
						// keys and offsets.
						if (SyriVan.KeyCompare(wNewData, wOldData, wKeyInfo, 0, KeyCmpOpt_EN.All) == 0
							&&  b_Size_Up == false) continue;

						wNewKeyData = inRec.getKeyData(null, wKeyInfo, false);
						wOldKeyData = wRec.getKeyData(null, wKeyInfo, false);

						// When inRec was read through this sub index, its entry offset is passed
						// too; otherwise 0 is passed.
						if (inRec.getIdxNum() != wIdx) {
							wSubIdx.UpdateRecord(wOldKeyData, wNewKeyData, wRec.getRecPos(), inRec.getRecPos(), 0);
						}
						else {
							wSubIdx.UpdateRecord(wOldKeyData, wNewKeyData, wRec.getRecPos(), inRec.getRecPos(), inRec.getSubIdxRec().getRecPos());
						}
						wNewKeyData = null;
						wOldKeyData = null;
					}
					catch (Exception e) {
						wExc = new PrivaDorException(String.Format("サブインデックスレコード削除時にエラーが発生しました(インデックス({0:d2})。", wIdx), e);
						wExc.ErrorCode = 1401;
						wExc.ErrorCode2 = 14;
						throw wExc;
					}
				}
			}

			// The working records and all collected neighbours are released at the end.
			if (wRec != null) wRec.Dispose();
			if (wOldRec != null) wOldRec.Dispose();

			if (wDelPos != null) {
				if (wDelPos.PrevPos != null) wDelPos.PrevPos.Dispose();
				if (wDelPos.NextPos != null) wDelPos.NextPos.Dispose();
				if (wDelPos.ParentPos != null) wDelPos.ParentPos.Dispose();
				if (wDelPos.LtChildPos != null) wDelPos.LtChildPos.Dispose();
				if (wDelPos.GtChildPos != null) wDelPos.GtChildPos.Dispose();
				if (wDelPos.ExtRecPos != null) wDelPos.ExtRecPos.Dispose();
			}

			if (wAddPos != null) {
				if (wAddPos.PrevPos != null) wAddPos.PrevPos.Dispose();
				if (wAddPos.NextPos != null) wAddPos.NextPos.Dispose();
				if (wAddPos.ParentPos != null) wAddPos.ParentPos.Dispose();
				if (wAddPos.LtChildPos != null) wAddPos.LtChildPos.Dispose();
				if (wAddPos.GtChildPos != null) wAddPos.GtChildPos.Dispose();
				if (wAddPos.ExtRecPos != null) wAddPos.ExtRecPos.Dispose();
			}
		}

		/********************************************************************************
			データ削除
		********************************************************************************/
		public void DeleteRecord(DataRecord inRec) {
			DataRecord							wRec, wOldRec, wDelLastRec;
			DataRecordPos_T						wDelPos;
			SubIndex							wSubIdx;
			KeyInfo								wKeyInfo;
			byte[]								wKeyData;
			int									wIdx;	// Index番号

			PrivaDorException						wExc;

			wRec = null;
			wOldRec = null;
			wDelLastRec = null;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if ((inRec.getParentFile().Equals(this) == false)
				||(inRec.getBuildID() != BuildID)) {
				wExc = new PrivaDorException("このレコードを削除する権限がありません。");
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			if (FStream.CanWrite == false) {
				wExc = new PrivaDorException("このファイルは書込みが許可されません。");
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			wDelPos = new DataRecordPos_T();
			wDelPos.PrevPos = null;
			wDelPos.NextPos = null;
			wDelPos.ParentPos = null;
			wDelPos.LtChildPos = null;
			wDelPos.GtChildPos = null;
			wDelPos.ExtRecPos = null;

			try {
				// The record is reread from disk so that its current links are used.
				wRec = getRecord(inRec.getRecPos());

				// A delete flag of 255 marks an area that is already deleted.
				if (wRec.getDelFlg() == 255) {
					if (wRec != null) wRec.Dispose();
					wExc = new PrivaDorException("このレコードは別の処理によって削除済みです。");
					wExc.ErrorCode = 1501;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}

				// Snapshot of the original links, taken before wRec's links are overwritten below.
				wOldRec = new DataRecord();
				wOldRec.setParentFile(this);
				wOldRec.setRecPos(wRec.getRecPos());
				wOldRec.setPrevRecPos(wRec.getPrevRecPos());
				wOldRec.setNextRecPos(wRec.getNextRecPos());
				wOldRec.setParentRecPos(wRec.getParentRecPos());
				wOldRec.setLtChildRecPos(wRec.getLtChildRecPos());
				wOldRec.setGtChildRecPos(wRec.getGtChildRecPos());
			}
			catch (Exception e) {
				wExc = new PrivaDorException("削除レコードの状況確認時にエラーが発生しました。", e);
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			try {
				// Unlinks the record from the list, its group and the tree, collecting the changed
				// neighbours in wDelPos; for a flag 0 root with children it also sets RecRootPos.
				ChkDeleteRecordPos(wRec, wDelPos);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("削除レコードリレーション情報チェックでエラーが発生しました。", e);
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}
			try {
				// Neighbour headers are written before the record itself is marked deleted.
				if (wDelPos.PrevPos != null) WriteRecHeader(wDelPos.PrevPos);
				if (wDelPos.NextPos != null) WriteRecHeader(wDelPos.NextPos);
				if (wDelPos.ParentPos != null) WriteRecHeader(wDelPos.ParentPos);
				if (wDelPos.LtChildPos != null) WriteRecHeader(wDelPos.LtChildPos);
				if (wDelPos.GtChildPos != null) WriteRecHeader(wDelPos.GtChildPos);
				if (wDelPos.ExtRecPos != null) WriteRecHeader(wDelPos.ExtRecPos);
			}
			catch (Exception eee) {
				wExc = new PrivaDorException("リレーションレコードヘッダ書込時にエラーが発生しました。", eee);
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			//削除前のレコードを再利用レコードリストへ追加
			if (DelRecLastPos != 0) {
				try {
					// The deleted list is extended at its tail: the old tail's next points to this
					// record, and this record's prev to the old tail.
					wDelLastRec = getRecord(DelRecLastPos);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("削除済みレコードリスト検索時にエラーが発生しました。", e);
					wExc.ErrorCode = 1501;
					wExc.ErrorCode2 = 8;
					throw wExc;
				}
				wDelLastRec.setNextRecPos(wRec.getRecPos());
				try {
					WriteRecHeader(wDelLastRec);
				}
				catch (Exception e) {
					wExc = new PrivaDorException("削除済みレコードリスト書込時にエラーが発生しました。", e);
					wExc.ErrorCode = 1501;
					wExc.ErrorCode2 = 9;
					throw wExc;
				}
				wRec.setPrevRecPos(DelRecLastPos);
				if (wDelLastRec != null) wDelLastRec.Dispose();
			}
			try {
				// Marks the area deleted and clears its parent, next and child links, so it sits
				// only in the deleted list.
				wRec.DeleteRec();
				wRec.setParentRecPos(0);
				wRec.setNextRecPos(0);
				wRec.setLtChildRecPos(0);
				wRec.setGtChildRecPos(0);
				WriteRecHeader(wRec);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("削除レコード書込でエラーが発生しました。", e);
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 10;
				throw wExc;
			}

			// The counts move together: a record with flag 0 leaves KeyCnt, the live count drops
			// and the deleted count rises, while AllRecCnt stays because the area still exists.
			if (wRec.getEachKeyFlg() == 0) KeyCnt = KeyCnt - 1u;
			RecCnt = RecCnt - 1u;
			DelRecCnt = DelRecCnt + 1u;
			// First and last are moved from the list neighbours of the deleted record. wOldRec keeps
			// the record's original links, because wRec's links were overwritten to join the
			// deleted list.
			if (RecFirstPos == wOldRec.getRecPos()) RecFirstPos = wOldRec.getNextRecPos();
			if (RecLastPos == wOldRec.getRecPos()) RecLastPos = wOldRec.getPrevRecPos();
			if (RecRootPos == wOldRec.getRecPos()) {
				// A group head holding the root hands it to its next group member, which took over
				// its tree links. When the last live record goes, the root becomes 0.
				if (wRec.getEachKeyFlg() == 1) RecRootPos = wDelPos.NextPos.getRecPos();
				else if (RecCnt == 0) RecRootPos = 0;
			}
			// The first deletion sets the head of the deleted list, and each deletion becomes its
			// new tail.
			if (DelRecFirstPos == 0) DelRecFirstPos = wRec.getRecPos();
			DelRecLastPos = wRec.getRecPos();

			try {
				WriteHeader();
			}
			catch(Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ書込時にエラーが発生しました。", e);
				wExc.ErrorCode = 1501;
				wExc.ErrorCode2 = 11;
				throw wExc;
			}
			// Each sub index removes the entry for this record's key and offset. When the caller
			// read the record through that index, the entry offset is passed to pick the exact
			// entry.
			for (wIdx = 2; wIdx <= IdxCnt; wIdx++) {
				wSubIdx = SubIdx[wIdx-2];
				if (wSubIdx != null) {
					try {
						wKeyInfo = wSubIdx.getKeyInfo();
						wKeyData = wRec.getKeyData(null, wKeyInfo, false);

						if (inRec.getIdxNum() != wIdx) {
							wSubIdx.DeleteRecord(wKeyData, wRec.getRecPos(), 0);
						}
						else {
							wSubIdx.DeleteRecord(wKeyData, wRec.getRecPos(), inRec.getSubIdxRec().getRecPos());
						}
						wKeyData = null;
					}
					catch (Exception e) {
						wExc = new PrivaDorException(String.Format("サブインデックスレコード削除時にエラーが発生しました(インデックス({0:d2})。", wIdx), e);
						wExc.ErrorCode = 1501;
						wExc.ErrorCode2 = 12;
						throw wExc;
					}
				}
			}

			if (wRec != null) wRec.Dispose();
			if (wOldRec != null) wOldRec.Dispose();

			if (wDelPos.PrevPos != null) wDelPos.PrevPos.Dispose();
			if (wDelPos.NextPos != null) wDelPos.NextPos.Dispose();
			if (wDelPos.ParentPos != null) wDelPos.ParentPos.Dispose();
			if (wDelPos.LtChildPos != null) wDelPos.LtChildPos.Dispose();
			if (wDelPos.GtChildPos != null) wDelPos.GtChildPos.Dispose();
			if (wDelPos.ExtRecPos != null) wDelPos.ExtRecPos.Dispose();
		}

		/********************************************************************************
			ヘッダー情報のファイルからの取得
		********************************************************************************/
		private void ReadHeader() {

			int									wI;
			KeyInfo								wKeyInfo;
			PrivaDorException						wExc;

			try {
				FStream.Seek(0, SeekOrigin.Begin);
				// A file shorter than the header is refused.
				if (FStream.Read(FileBuff, 0, Length()) != Length()) {
					wExc = new PrivaDorException("ファイルにヘッダ情報がありません。");
					wExc.ErrorCode = 1601;
					wExc.ErrorCode2 = 1;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ヘッダ情報が読み込めません。", e);
				wExc.ErrorCode = 1601;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			try {
				// FID and version take 32 bytes each, two bytes per character for the 16-character
				// fields.
				FID = SyriVan.ArrayToString(FileBuff, 0, 32);
				wI = 32;

				ISAMVer = SyriVan.ArrayToString(FileBuff, wI, 32);
				wI = 32 + 32;

				// The fixed fields follow at offsets 64 (AllRecCnt), 68, 72, 76, 84, 92, 100
				// (DelRecCnt), 104, 112, 120, 124 and 128 (IdxCnt), ending at 132, where the key
				// info begins.
				AllRecCnt = SyriVan.ArrayToUInt32(FileBuff, wI);		//4バイト
				wI = wI + 4;

				KeyCnt = SyriVan.ArrayToUInt32(FileBuff, wI);			//4バイト
				wI = wI + 4;

				RecCnt = SyriVan.ArrayToUInt32(FileBuff, wI);			//4バイト
				wI = wI + 4;

				RecFirstPos = SyriVan.ArrayToInt64(FileBuff, wI);		//8バイト
				wI = wI + 8;

				RecLastPos = SyriVan.ArrayToInt64(FileBuff, wI);		//8バイト
				wI = wI + 8;

				RecRootPos = SyriVan.ArrayToInt64(FileBuff, wI);		//8バイト
				wI = wI + 8;

				DelRecCnt = SyriVan.ArrayToUInt32(FileBuff, wI);		//4バイト	//削除レコード数
				wI = wI + 4;
				DelRecFirstPos = SyriVan.ArrayToInt64(FileBuff, wI);	//8バイト	//削除先頭レコードPos
				wI = wI + 8;
				DelRecLastPos = SyriVan.ArrayToInt64(FileBuff, wI);	//8バイト	//削除最終レコード
				wI = wI + 8;

				RecMaxLen = SyriVan.ArrayToInt32(FileBuff, wI);		//4バイト
				wI = wI + 4;
				RecMinLen = SyriVan.ArrayToInt32(FileBuff, wI);		//4バイト
				wI = wI + 4;
				IdxCnt = SyriVan.ArrayToInt32(FileBuff, wI);			//4バイト	//Index数
				wI = wI + 4;

				wKeyInfo = new KeyInfo();
				ISKeyInfo = wKeyInfo;

				// Read returns the offset that follows the key info block, where the user info
				// begins.
				wI = wKeyInfo.Read(FileBuff, wI);
				// The user info fills the final 512 bytes of the header.
				UserInfo = SyriVan.ArrayToString(FileBuff, wI, 512);
				wI = wI + 512;
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ情報取得に失敗しました。", e);
				wExc.ErrorCode = 1601;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}
		}

		/********************************************************************************
			ヘッダー情報のファイルからの書込
		********************************************************************************/
		private void WriteHeader() {

			int									wI;
			PrivaDorException						wExc;

			try {
				// Encodes the same layout that ReadHeader decodes; changing an offset here needs
				// the same change there and in the seek in setUserInfo.
				SyriVan.StringToArray(FID, FileBuff, 0, 32);
				wI = 32;

				SyriVan.StringToArray(ISAMVer, FileBuff, wI, 32);
				wI = 32 + 32;

				SyriVan.UInt32ToArray(AllRecCnt, FileBuff, wI);		//4バイト
				wI = wI + 4;

				SyriVan.UInt32ToArray(KeyCnt, FileBuff, wI);			//4バイト
				wI = wI + 4;

				SyriVan.UInt32ToArray(RecCnt, FileBuff, wI);			//4バイト
				wI = wI + 4;

				SyriVan.Int64ToArray(RecFirstPos, FileBuff, wI);		//8バイト
				wI = wI + 8;

				SyriVan.Int64ToArray(RecLastPos, FileBuff, wI);		//8バイト
				wI = wI + 8;

				SyriVan.Int64ToArray(RecRootPos, FileBuff, wI);		//8バイト
				wI = wI + 8;

				SyriVan.UInt32ToArray(DelRecCnt, FileBuff, wI);		//4バイト	//削除レコード数
				wI = wI + 4;

				SyriVan.Int64ToArray(DelRecFirstPos, FileBuff, wI);	//8バイト	//削除先頭レコードPos
				wI = wI + 8;

				SyriVan.Int64ToArray(DelRecLastPos, FileBuff, wI);		//8バイト	//削除最終レコード
				wI = wI + 8;

				SyriVan.Int32ToArray(RecMaxLen, FileBuff, wI);			//4バイト
				wI = wI + 4;

				SyriVan.Int32ToArray(RecMinLen, FileBuff, wI);			//4バイト
				wI = wI + 4;

				SyriVan.Int32ToArray(IdxCnt, FileBuff, wI);			//4バイト	//Index数
				wI = wI + 4;

				// ISKeyInfo must be set, as Create and ReadHeader ensure; Write returns the offset
				// just after its block.
				wI = ISKeyInfo.Write(FileBuff, wI);

				SyriVan.StringToArray(UserInfo, FileBuff, wI, 512);
				wI = wI + 512;
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ情報書込に失敗しました。", e);
				wExc.ErrorCode = 1602;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			try {
				FStream.Seek(0, SeekOrigin.Begin);
				// The whole header is always rewritten at offset 0.
				FStream.Write(FileBuff, 0, Length());
			}
			catch (Exception e) {
				wExc = new PrivaDorException("ISAMヘッダ情報のファイルへの書込に失敗しました。", e);
				wExc.ErrorCode = 1602;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}
		}

		/********************************************************************************
			キー位置の調査
		********************************************************************************/
		private int ChkKeyPositions() {

			// Returns -1 when no file is open; otherwise 0 once the span is set.
			if (FStream == null) return -1;

			int									wI;

			PrivaDorException						wExc;

			//Index1の読み込み
			try {
				// For example, a main key at offset 0 with length 8 covers bytes 0 to 7, and a sub
				// key at 10 with length 4 widens KeyLastPos to 13 while KeyStartPos stays 0.
				KeyStartPos = getKeyPos(1);
				KeyLastPos = KeyStartPos + getKeyLen(1) - 1;

				//Index2以降の読み込みと先行位置と最終位置の確認
				wI = 2;
				while (wI <= IdxCnt) {

					int wSt, wEd;

					wSt = getKeyPos(wI);
					wEd = wSt + getKeyLen(wI) - 1;

					if (KeyStartPos > wSt) KeyStartPos = wSt;
					if (KeyLastPos < wEd) KeyLastPos = wEd;

					wI++;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("キー位置調査中にエラーが発生しました。", e);
				wExc.ErrorCode = 1603;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			return 0;
		}

		/********************************************************************************
			ビルドIDの取得
		********************************************************************************/
		private int CreateBuildID() {
			int			wID, wMod;
			DateTime	wDT;

			do {
				wDT = DateTime.Now;
				// Sum of month, year, day, hour and minute plus the millisecond; at hour 14,
				// minute 5 and 123 ms, those three parts add 142 to month + year + day.
				wMod = wDT.Month + wDT.Year + wDT.Day + wDT.Hour + wDT.Minute;
				wID = wDT.Millisecond + wMod;
			} while (wID == this.BuildID);
			// The loop repeats only while the value equals the current stamp, so a new stamp
			// always differs from the one it replaces.
			this.BuildID = wID;

			return 0;
		}

		/********************************************************************************
			クイック・データレコード取得(もう、ロック待ち気にしない、ただ読むのみ)
		********************************************************************************/
		private unsafe DataRecord getRecord(int inIdxNum, SubIndexRecord inIdxRec) {

			DataRecord							wRec;
			long								wPos;
			int									wReadLen, wDataLen;
			PrivaDorException						wExc;

			wRec = null;

			if (FStream == null) {
				wExc = new PrivaDorException("ISAMファイルがオープンされていません。");
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if ((inIdxNum < 1)&&(inIdxNum > IdxCnt)) {
				wExc = new PrivaDorException("インデックス番号が不正です。");
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}
			if (inIdxRec == null) {
				wExc = new PrivaDorException("サブインデックスレコードが指定されていません。");
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			// The entry's data offset must lie past the header.
			wPos = inIdxRec.getDataRecPos();

			//レコード位置チェック
			if (wPos < (sizeof(keyType_EN) * 2 + 703)) {
				wExc = new PrivaDorException("レコード位置が不正です。");
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			try {
				FStream.Seek(wPos, SeekOrigin.Begin);
				// Reads the 46-byte record header, whose first four bytes hold the data length.
				wReadLen = FStream.Read(FileBuff, 0, 46);
				if (wReadLen != 46) {
					wExc = new PrivaDorException("レコードヘッダ情報がありません。");
					wExc.ErrorCode = 1107;
					wExc.ErrorCode2 = 5;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコードヘッダ情報が読み込めません。", e);
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 6;
				throw wExc;
			}

			wDataLen = SyriVan.ArrayToInt32(FileBuff, 0);
			if (wDataLen < 0) {
				wExc = new PrivaDorException("レコードデータが空です。");
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// The data follows the header and is read into FileBuff right after it, so
				// FileBuff holds header and data from offset 0 for the DataRecord constructor.
				wReadLen = FStream.Read(FileBuff, 46, wDataLen);
				if (wReadLen != wDataLen) {
					wExc = new PrivaDorException("レコードデータ情報がありません。");
					wExc.ErrorCode = 1107;
					wExc.ErrorCode2 = 8;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコードデータ情報が読み込めません。", e);
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 9;
				throw wExc;
			}

			try {
				// The record is tagged with its index number and entry, which NextRecord and
				// PrevRecord use to continue along that sub index.
				wRec = new DataRecord(FileBuff, this, inIdxRec.getDataRecPos(), false, inIdxNum, inIdxRec);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード定義に失敗しました。", e);
				wExc.ErrorCode = 1107;
				wExc.ErrorCode2 = 10;
				throw wExc;
			}

			return wRec;
		}

		/********************************************************************************
			クイック・データレコード取得(もう、ロック待ち気にしない、ただ読むのみ)
		********************************************************************************/
		private unsafe DataRecord getRecord(long inRecPos) {

			DataRecord							wRec;
			int									wReadLen, wDataLen;

			PrivaDorException						wExc;

			wRec = null;

			if (FStream == null) {
				wExc = new PrivaDorException("ISAMファイルがオープンされていません。");
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// Offset 0 means no record and returns null; this is how a missing link ends a walk.
			if (inRecPos == 0) return null;

			//レコード位置チェック
			if (inRecPos < (sizeof(keyType_EN) * 2 + 703)) {
				wExc = new PrivaDorException("レコード位置が不正です。");
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			try {
				FStream.Seek(inRecPos, SeekOrigin.Begin);
				wReadLen = FStream.Read(FileBuff, 0, 46);
				if (wReadLen != 46) {
					wExc = new PrivaDorException("レコードヘッダ情報がありません。");
					wExc.ErrorCode = 1106;
					wExc.ErrorCode2 = 3;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコードヘッダ情報が読み込めません。", e);
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			wDataLen = SyriVan.ArrayToInt32(FileBuff, 0);
			// Here the data length must be positive, whereas getRecHeader accepts 0.
			if (wDataLen <= 0) {
				wExc = new PrivaDorException("レコードデータが空です。");
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			try {
				wReadLen = FStream.Read(FileBuff, 46, wDataLen);
				if (wReadLen != wDataLen) {
					wExc = new PrivaDorException("レコードデータ情報がありません。");
					wExc.ErrorCode = 1106;
					wExc.ErrorCode2 = 6;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコードデータ情報が読み込めません。", e);
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 7;
				throw wExc;
			}

			try {
				// Tagged as index 1 with no sub index entry, so NextRecord and PrevRecord on it
				// follow the main list.
				wRec = new DataRecord(FileBuff, this, inRecPos, false, 1, null);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード定義に失敗しました。", e);
				wExc.ErrorCode = 1106;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}
			return wRec;
		}

		/********************************************************************************
			クイック・データレコードヘッダ取得(もう、ロック待ち気にしない、ただ読むのみ)
		********************************************************************************/
		private unsafe DataRecord getRecHeader(long inRecPos) {

			DataRecord							wRec;

			PrivaDorException						wExc;

			wRec = null;

			if (FStream == null) {
				wExc = new PrivaDorException("ISAMファイルがオープンされていません。");
				wExc.ErrorCode = 1108;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if (inRecPos == 0) return null;

			//レコード位置チェック
			if (inRecPos < (sizeof(keyType_EN) * 2 + 703)) {
				wExc = new PrivaDorException("レコード位置が不正です。");
				wExc.ErrorCode = 1108;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			try {
				FStream.Seek(inRecPos, SeekOrigin.Begin);
				// Only the 46-byte header is read. The resulting record has no data part and
				// serves to read or rewrite links.
				if (FStream.Read(FileBuff, 0, 46) != 46) {
					wExc = new PrivaDorException("レコードヘッダ情報がありません。");
					wExc.ErrorCode = 1108;
					wExc.ErrorCode2 = 3;
					throw wExc;
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコードヘッダ情報が読み込めません。", e);
				wExc.ErrorCode = 1108;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			if (SyriVan.ArrayToInt32(FileBuff, 0) < 0) {
				wExc = new PrivaDorException("レコードデータが空です。");
				wExc.ErrorCode = 1108;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}

			try {
				// The true argument marks the record as header-only, so AddRecord and WriteRecord
				// refuse it.
				wRec = new DataRecord(FileBuff, this, inRecPos, true, 1, null);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード定義に失敗しました。", e);
				wExc.ErrorCode = 1108;
				wExc.ErrorCode2 = 8;
				throw wExc;
			}
			return wRec;
		}

		/********************************************************************************
			データレコードのファイルへの書込み
		********************************************************************************/
		private void WriteRecord(DataRecord inRec) {

			PrivaDorException						wExc;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1201;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inRec.isHeaderOnly() == true) {
				wExc = new PrivaDorException("データレコードのデータ部がありません。");
				wExc.ErrorCode = 1201;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// A record must be new or belong to this object.
			if ((inRec.getRecStat() != DataRecStat_EN.REC_NEW)&&(inRec.getParentFile().Equals(this) == false)) {
				wExc = new PrivaDorException("このレコードは書込みが許可されません。");
				wExc.ErrorCode = 1201;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			if (FStream.CanWrite == false) {
				wExc = new PrivaDorException("このファイルは書込みが許可されません。");
				wExc.ErrorCode = 1201;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}

			try {
				// Serialises header and data into FileBuff and writes getRecLength() bytes at the
				// record's offset.
				inRec.WriteRecData(FileBuff, false);
				FStream.Seek(inRec.getRecPos(), SeekOrigin.Begin);
				FStream.Write(FileBuff, 0, inRec.getRecLength());
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード書込中にエラーが発生しました。", e);
				wExc.ErrorCode = 1201;
				wExc.ErrorCode2 = 5;
				throw wExc;
			}
		}

		/********************************************************************************
			データレコードヘッダーのファイルへの書込み
		********************************************************************************/
		private void WriteRecHeader(DataRecord inRec) {

			PrivaDorException						wExc;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1202;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if ((inRec.getRecStat() != DataRecStat_EN.REC_NEW)&&(inRec.getParentFile().Equals(this) == false)) {
				wExc = new PrivaDorException("このレコードは書込みが許可されません。");
				wExc.ErrorCode = 1202;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			if (FStream.CanWrite == false) {
				wExc = new PrivaDorException("このファイルは書込みが許可されません。");
				wExc.ErrorCode = 1202;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			try {
				// Only the 46-byte header is serialised and written, leaving the data on disk
				// untouched; this is used for neighbours whose links changed.
				inRec.WriteRecData(FileBuff, true);
				FStream.Seek(inRec.getRecPos(), SeekOrigin.Begin);
				FStream.Write(FileBuff, 0, 46);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("レコード書込中にエラーが発生しました。", e);
				wExc.ErrorCode = 1202;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}
		}

		/********************************************************************************
			データレコード挿入位置検索
		********************************************************************************/
		private void FindInsertRecordPos(DataRecord inRec, DataRecordPos_T inAddPos) {

			DataRecord							wRec, wParentRec, wLinkRec;
			byte[]								wRCmpKey, wRCmpKeySrt, wRData;

			int									wCmp, wCmpSrt;
			long								wPos;

			PrivaDorException						wExc;

			wRCmpKey = null;
			wRCmpKeySrt = null;
			wRec = null;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未設定です。");
				wExc.ErrorCode = 1302;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}

			if (inAddPos == null) {
				wExc = new PrivaDorException("レコードリレーション検索情報が未設定です。");
				wExc.ErrorCode = 1302;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// All slots start empty; each filled slot is a neighbour whose header the caller
			// writes back.
			inAddPos.PrevPos = null;
			inAddPos.NextPos = null;
			inAddPos.ParentPos = null;
			inAddPos.LtChildPos = null;
			inAddPos.GtChildPos = null;

			wParentRec = null;

			// The first record needs no links; AddRecord makes it root, first and last.
			if (RecCnt == 0) {
				//最初の1件目
			}
			else {
				//レコード位置で該当検索レコードデータを取得
				try {
					// Key and sort key are taken once from the new record's data; the sort key
					// stays null when the main key has none.
					wRCmpKey = inRec.getKeyData(null, ISKeyInfo, true);
					if (ISKeyInfo.getSrtKeyLen() > 0) {
						wRCmpKeySrt = inRec.getSrtKeyData(null, ISKeyInfo);
					}
					wPos = this.RecRootPos;
					wParentRec = null;
				}
				catch (Exception e) {
					wExc = new PrivaDorException("レコード追加位置検索情報初期化時にエラーが発生しました。", e);
					wExc.ErrorCode = 1302;
					wExc.ErrorCode2 = 3;
					throw wExc;
				}
				try {
					// The descent starts at the root and keeps the previously visited node in
					// wParentRec.
					wRec = getRecord(RecRootPos);
				}
				catch (Exception ee) {
					wExc = new PrivaDorException("二分木ルートレコードの取得に失敗しました。", ee);
					wExc.ErrorCode = 1302;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}
				try {
					for (;;) {
						wRData = wRec.getData(null);
						// A non-zero result means the keys differ and the descent goes left or
						// right; zero means this node heads the group of the same key.
						wCmp = SyriVan.KeyCompare(wRCmpKey, wRData, ISKeyInfo, 1, KeyCmpOpt_EN.Key);
						if (wCmp != 0) {				//Recが整列キー対象外
							if (wCmp < 0) wPos = wRec.getLtChildRecPos();
							else wPos = wRec.getGtChildRecPos();
							// If a child exists, the descent goes down; otherwise this node
							// becomes the new record's tree parent below.
							if (wPos != 0) {
								if (wParentRec != null) wParentRec.Dispose();
								wParentRec = wRec;
								wRec = getRecord(wPos);
								continue;
							}
							inAddPos.ParentPos = wRec;
						}
						else {							//Recは整列キー対象
							wCmpSrt = SyriVan.KeyCompare(wRCmpKeySrt, wRData, ISKeyInfo, 1, KeyCmpOpt_EN.Srt);
							// Sort key smaller than the group head's: the new record becomes the
							// new head, taking the head's tree place and list predecessor, while
							// the old head moves into the group.
							if (wCmpSrt < 0) {
								inRec.setEachKeyFlg(1);
								inRec.setPrevRecPos(wRec.getPrevRecPos());
								inRec.setNextRecPos(wRec.getRecPos());
								inRec.setParentRecPos(wRec.getParentRecPos());
								inRec.setLtChildRecPos(wRec.getLtChildRecPos());
								inRec.setGtChildRecPos(wRec.getGtChildRecPos());

								// The old head becomes the new record's list successor.
								inAddPos.NextPos = wRec;

								//同一キーグループの最先頭の場合
								if (wParentRec != null) {
									// The tree parent is repointed to the new head, and so is its
									// next link if it pointed at the old head. Holding the parent
									// once in ParentPos covers both changes.
									inAddPos.ParentPos = wParentRec;
									if (wParentRec.getLtChildRecPos() == wRec.getRecPos()) {
										wParentRec.setLtChildRecPos(inRec.getRecPos());
									}
									else {
										wParentRec.setGtChildRecPos(inRec.getRecPos());
									}

									if (inAddPos.ParentPos.getNextRecPos() == inAddPos.NextPos.getRecPos()) {
										inAddPos.ParentPos.setNextRecPos(inRec.getRecPos());
									}
								}
								// The list predecessor is fetched separately only when it is not
								// the tree parent already held.
								if ((inRec.getPrevRecPos() != 0)&&(inRec.getParentRecPos() != inRec.getPrevRecPos())) {
									wLinkRec = getRecHeader(inRec.getPrevRecPos());
									inAddPos.PrevPos = wLinkRec;
									wLinkRec.setNextRecPos(inRec.getRecPos());
								}

								// The old head now sits inside the group: a head with followers
								// becomes inner (2), and a sole record becomes the tail (3).
								if (wRec.getEachKeyFlg() == 1) wRec.setEachKeyFlg(2);
								else if (wRec.getEachKeyFlg() == 0) wRec.setEachKeyFlg(3);

								// Its tree links are cleared because only group heads are tree
								// nodes.
								wRec.setPrevRecPos(inRec.getRecPos());
								wRec.setParentRecPos(0);
								wRec.setLtChildRecPos(0);
								wRec.setGtChildRecPos(0);

								if (inRec.getLtChildRecPos() != 0) {
									// The old left child is repointed to the new head; if it is
									// the list predecessor already held in PrevPos, that object
									// takes the change.
									if ((inRec.getLtChildRecPos() == inRec.getPrevRecPos())&&(inAddPos.PrevPos != null)) {
										inAddPos.PrevPos.setParentRecPos(inRec.getRecPos());
									}
									else {
										wLinkRec = getRecHeader(inRec.getLtChildRecPos());
										inAddPos.LtChildPos = wLinkRec;
										wLinkRec.setParentRecPos(inRec.getRecPos());
									}
								}
								if (inRec.getGtChildRecPos() != 0) {
									wLinkRec = getRecHeader(inRec.getGtChildRecPos());
									inAddPos.GtChildPos = wLinkRec;
									wLinkRec.setParentRecPos(inRec.getRecPos());
								}
								break;
							}

							// Not a new head: the new record joins the group after the head, so it
							// gets no tree links.
							inAddPos.ParentPos = null;
							inRec.setParentRecPos(0);
							inRec.setLtChildRecPos(0);
							inRec.setGtChildRecPos(0);

							// The walk goes through the group from the head while the current
							// member is neither the tail (3) nor sole (0).
							while ((wRec.getEachKeyFlg() != 3)&&(wRec.getEachKeyFlg() != 0)) {
								if (wParentRec != null) wParentRec.Dispose();
								wParentRec = wRec;
								wRec = getRecord(wRec.getNextRecPos());
								wRData = wRec.getData(null);
								//整列キー位置の入替(UP)
								if (SyriVan.KeyCompare(wRCmpKeySrt, wRData, ISKeyInfo, 1, KeyCmpOpt_EN.Srt) < 0) {
									// Inserted before the first member with a greater sort key, as
									// inner member 2: in a group 10, 20, 30 a new 25 goes between
									// 20 and 30. Equal sort keys go after existing ones.
									inRec.setEachKeyFlg(2);
									inRec.setPrevRecPos(wParentRec.getRecPos());
									inRec.setNextRecPos(wRec.getRecPos());

									inAddPos.PrevPos = wParentRec;
									wParentRec.setNextRecPos(inRec.getRecPos());
									inAddPos.NextPos = wRec;
									wRec.setPrevRecPos(inRec.getRecPos());

									return;
								}
							}
							//整列キー位置の入替
							inRec.setEachKeyFlg(3);
							inRec.setPrevRecPos(wRec.getRecPos());
							inRec.setNextRecPos(wRec.getNextRecPos());

							inAddPos.PrevPos = wRec;
							// The old tail becomes inner (2), and a sole record (0) becomes head
							// (1).
							if (wRec.getEachKeyFlg() == 3) {
								inAddPos.PrevPos.setEachKeyFlg(2);
							}
							else {
								inAddPos.PrevPos.setEachKeyFlg(1);
							}
							inAddPos.PrevPos.setNextRecPos(inRec.getRecPos());
							// If nothing follows the group in the list, there is no successor to
							// update.
							if (inRec.getNextRecPos() == 0) break;

							wLinkRec = getRecHeader(inRec.getNextRecPos());
							inAddPos.NextPos = wLinkRec;
							wLinkRec.setPrevRecPos(inRec.getRecPos());
							break;
						}

						//整列キー以外 検索

						if (wCmp < 0) {		//Lt
							// Left leaf: the new record sits just before its parent in the list,
							// taking the parent's prev, with the parent as its next. The parent
							// object is also the list successor and is written once as ParentPos.
							wRec.setLtChildRecPos(inRec.getRecPos());
							inRec.setParentRecPos(wRec.getRecPos());
							inRec.setPrevRecPos(wRec.getPrevRecPos());
							inRec.setNextRecPos(wRec.getRecPos());
							if (inRec.getPrevRecPos() != 0) {
								wLinkRec = getRecHeader(inRec.getPrevRecPos());
								inAddPos.PrevPos = wLinkRec;
								wLinkRec.setNextRecPos(inRec.getRecPos());
							}
							wRec.setPrevRecPos(inRec.getRecPos());
						}
						else {				//Gt
							// Right leaf: the new record goes into the list after the last member
							// of its parent's group.
							wRec.setGtChildRecPos(inRec.getRecPos());
							inRec.setParentRecPos(wRec.getRecPos());

							// Walks to the group tail, which becomes the new record's list
							// predecessor.
							while ((wRec.getEachKeyFlg() != 0)&&(wRec.getEachKeyFlg() != 3)) {
								if (wParentRec != null) wParentRec.Dispose();
								wParentRec = wRec;
								wRec = getRecord(wRec.getNextRecPos());
							}
							inRec.setPrevRecPos(wRec.getRecPos());
							inRec.setNextRecPos(wRec.getNextRecPos());
							wRec.setNextRecPos(inRec.getRecPos());
							// When the parent is the only member of its group, it is already held
							// in ParentPos and is not stored again in PrevPos.
							if (inAddPos.ParentPos != wRec) inAddPos.PrevPos = wRec;
							// The former successor, if any, now points back to the new record.
							if (inRec.getNextRecPos() != 0) {
								wLinkRec = getRecHeader(inRec.getNextRecPos());
								inAddPos.NextPos = wLinkRec;
								wLinkRec.setPrevRecPos(inRec.getRecPos());
							}
						}
						break;
					}
				}
				catch (Exception e) {
					wExc = new PrivaDorException("データレコード挿入位置検索時にエラーが発生しました。", e);
					wExc.ErrorCode = 1302;
					wExc.ErrorCode2 = 5;
					throw wExc;
				}
			}
		}

		/********************************************************************************
			データレコード削除位置チェック
		********************************************************************************/
		private void ChkDeleteRecordPos(DataRecord inRec, DataRecordPos_T inDelPos) {
			DataRecord							wRec, wLtMax, wGtMin, wWorkRec;
			DataRecord							wParent, wLtChild, wGtChild;
			int									wLtDepth, wGtDepth;

			PrivaDorException						wExc;

			wRec = null;
			wLtMax = null;
			wGtMin = null;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未設定です。");
				wExc.ErrorCode = 1502;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			if (inDelPos == null) {
				wExc = new PrivaDorException("レコードリレーション検索情報が未設定です。");
				wExc.ErrorCode = 1502;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			// Slots start empty. Each filled slot holds a header the caller writes back, and a
			// slot's name does not always match its role; in the flag 1 case the tree parent sits
			// in LtChildPos.
			inDelPos.PrevPos = null;
			inDelPos.NextPos = null;
			inDelPos.ParentPos = null;
			inDelPos.LtChildPos = null;
			inDelPos.GtChildPos = null;
			inDelPos.ExtRecPos = null;

			wParent = null;
			wLtChild = null;
			wGtChild = null;

			//整列キー用チェック
			if (inRec.getPrevRecPos() != 0) {
				// List unlink: the predecessor takes over the deleted record's next.
				try {
					wRec = getRecHeader(inRec.getPrevRecPos());
				}
				catch (Exception e) {
					wExc = new PrivaDorException("削除前レコード検索時にエラーが発生しました。", e);
					wExc.ErrorCode = 1502;
					wExc.ErrorCode2 = 3;
					throw wExc;
				}
				inDelPos.PrevPos = wRec;
				wRec.setNextRecPos(inRec.getNextRecPos());
				// Deleting a group tail makes its predecessor the tail (3), or sole (0) if the
				// predecessor was the head.
				if (inRec.getEachKeyFlg() == 3) {
					if (inDelPos.PrevPos.getEachKeyFlg() == 1) inDelPos.PrevPos.setEachKeyFlg(0);
					else inDelPos.PrevPos.setEachKeyFlg(3);
				}
			}
			if (inRec.getNextRecPos() != 0) {
				try {
					wRec = getRecHeader(inRec.getNextRecPos());
				}
				catch (Exception e) {
					wExc = new PrivaDorException("削除次レコード検索時にエラーが発生しました。", e);
					wExc.ErrorCode = 1502;
					wExc.ErrorCode2 = 4;
					throw wExc;
				}
				inDelPos.NextPos = wRec;
				// The successor takes over the deleted record's prev.
				wRec.setPrevRecPos(inRec.getPrevRecPos());
				// Deleting a group head promotes the next member: a tail becomes sole (0) and any
				// other member becomes head (1), and it inherits the tree links.
				if (inRec.getEachKeyFlg() == 1) {
					if (inDelPos.NextPos.getEachKeyFlg() == 3) inDelPos.NextPos.setEachKeyFlg(0);
					else inDelPos.NextPos.setEachKeyFlg(1);
					inDelPos.NextPos.setParentRecPos(inRec.getParentRecPos());
					inDelPos.NextPos.setLtChildRecPos(inRec.getLtChildRecPos());
					inDelPos.NextPos.setGtChildRecPos(inRec.getGtChildRecPos());
				}
			}

			// Inner and tail members (2 and 3) are not tree nodes, so only the list changes.
			if ((inRec.getEachKeyFlg() == 2)||(inRec.getEachKeyFlg() == 3)) {
			}
			else if (inRec.getEachKeyFlg() == 1) {	//整列キー群内の最初のレコードだった場合
				// Flag 1 case: the parent and both children are repointed to the promoted member.
				if (inRec.getParentRecPos() != 0) {
					// When the parent is the list predecessor, the object in PrevPos takes the
					// change.
					if (inRec.getPrevRecPos() == inRec.getParentRecPos()) {
						inDelPos.PrevPos.setGtChildRecPos(inDelPos.NextPos.getRecPos());
					}
					else {
						wRec = getRecHeader(inRec.getParentRecPos());
						if (wRec == null) {
							wExc = new PrivaDorException("削除二分木親レコード検索時にエラーが発生しました。");
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 4;
							throw wExc;
						}
						inDelPos.LtChildPos = wRec;
						if (wRec.getLtChildRecPos() == inRec.getRecPos()) {
							wRec.setLtChildRecPos(inDelPos.NextPos.getRecPos());
						}
						else {
							wRec.setGtChildRecPos(inDelPos.NextPos.getRecPos());
						}
					}
				}

				if (inRec.getLtChildRecPos() != 0) {
					// The same reuse applies when the left child is the list predecessor.
					if (inRec.getPrevRecPos() == inRec.getLtChildRecPos()) {
						inDelPos.PrevPos.setParentRecPos(inDelPos.NextPos.getRecPos());
					}
					else {
						wRec = getRecHeader(inRec.getLtChildRecPos());
						if (wRec == null) {
							wExc = new PrivaDorException("削除二分木キー小レコード検索時にエラーが発生しました。");
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 5;
							throw wExc;
						}
						inDelPos.ParentPos = wRec;
						wRec.setParentRecPos(inDelPos.NextPos.getRecPos());
					}
				}
				if (inRec.getGtChildRecPos() != 0) {
					wRec = getRecHeader(inRec.getGtChildRecPos());
					if (wRec == null) {
						wExc = new PrivaDorException("削除二分大キー小レコード検索時にエラーが発生しました。");
						wExc.ErrorCode = 1502;
						wExc.ErrorCode2 = 6;
						throw wExc;
					}
					inDelPos.GtChildPos = wRec;
					wRec.setParentRecPos(inDelPos.NextPos.getRecPos());
				}
			}
			else {	//検索レコードが整列キー以外の場合
				// Flag 0 case: ordinary binary tree removal. The parent object is reused from
				// PrevPos or NextPos when it is a list neighbour, so one object carries all its
				// changes.
				if (inRec.getParentRecPos() != 0) {
					if (inRec.getParentRecPos() == inRec.getPrevRecPos()) {
						wParent = inDelPos.PrevPos;
					}
					else if (inRec.getParentRecPos() == inRec.getNextRecPos()) {
						wParent = inDelPos.NextPos;
					}
					else {
						try {
							wRec = getRecHeader(inRec.getParentRecPos());
							inDelPos.ParentPos = wRec;
							wParent = wRec;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木親レコード検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 7;
							throw wExc;
						}
					}
				}

				// Leaf: the parent's pointer to it is cleared.
				if (inRec.getLtChildRecPos() == 0 && inRec.getGtChildRecPos() == 0) {	//削除対象レコードにLE,GTの子供レコードがナッシング
					if (wParent != null) {
						if (wParent.getLtChildRecPos() == inRec.getRecPos()) {
							wParent.setLtChildRecPos(0);
						}
						else {
							wParent.setGtChildRecPos(0);
						}
					}
				}
				else if (inRec.getLtChildRecPos() == 0 && inRec.getGtChildRecPos() > 0) {	//削除対象レコードにLEがナッシングGTは存在
					// Only a right child: that child is spliced into the deleted record's place.
					if (inRec.getGtChildRecPos() == inRec.getNextRecPos()) {
						wGtChild = inDelPos.NextPos;
					}
					else {
						try {
							wRec = getRecHeader(inRec.getGtChildRecPos());
							inDelPos.GtChildPos = wRec;
							wGtChild = wRec;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー大レコード検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 8;
							throw wExc;
						}
					}
					// Deleting the root: the child becomes the root and RecRootPos is set here.
					// The child object moves into ParentPos so it is written exactly once.
					if (wParent == null) {	//自身が親だったら再整列へ
						wGtChild.setParentRecPos(0);
						RecRootPos = wGtChild.getRecPos();
						if (wGtChild.Equals(inDelPos.NextPos) == true) {
							inDelPos.ParentPos = inDelPos.NextPos;
							inDelPos.NextPos = null;
						}
						else {
							inDelPos.ParentPos = inDelPos.GtChildPos;
							inDelPos.GtChildPos = null;
						}
					}
					else {
						wGtChild.setParentRecPos(wParent.getRecPos());
						if (wParent.getLtChildRecPos() == inRec.getRecPos()) {
							wParent.setLtChildRecPos(wGtChild.getRecPos());
						}
						else {
							wParent.setGtChildRecPos(wGtChild.getRecPos());
						}
					}
				}
				else if (inRec.getLtChildRecPos() > 0 && inRec.getGtChildRecPos() == 0) {	//削除対象レコードにLEが存在GTはナッシング
					// Only a left child: mirror of the right-child case.
					if (inRec.getLtChildRecPos() == inRec.getPrevRecPos()) {
						wLtChild = inDelPos.PrevPos;
					}
					else {
						try {
							wRec = getRecHeader(inRec.getLtChildRecPos());
							inDelPos.LtChildPos = wRec;
							wLtChild = wRec;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー小レコード検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 9;
							throw wExc;
						}
					}
					if (wParent == null) {	//自身が親だったら再整列へ
						wLtChild.setParentRecPos(0);
						RecRootPos = wLtChild.getRecPos();
						if (wLtChild.Equals(inDelPos.PrevPos) == true) {
							inDelPos.ParentPos = inDelPos.PrevPos;
							inDelPos.PrevPos = null;
						}
						else {
							inDelPos.ParentPos = inDelPos.LtChildPos;
							inDelPos.LtChildPos = null;
						}
					}
					else {
						wLtChild.setParentRecPos(wParent.getRecPos());
						if (wParent.getLtChildRecPos() == inRec.getRecPos()) {
							wParent.setLtChildRecPos(wLtChild.getRecPos());
						}
						else {
							wParent.setGtChildRecPos(wLtChild.getRecPos());
						}
					}
				}
				else {	//検索レコードにLTとGTの子供レコードが存在する
					// Two children: the left child is fetched, or reused from PrevPos when it is
					// the list predecessor.
					if (inRec.getLtChildRecPos() == inRec.getPrevRecPos()) {
						wLtChild = inDelPos.PrevPos;
					}
					else {
						try {
							wRec = getRecHeader(inRec.getLtChildRecPos());
							inDelPos.LtChildPos = wRec;
							wLtChild = wRec;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー小レコード検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 10;
							throw wExc;
						}
					}
					// wLtDepth and wGtDepth count how deep the rightmost node of the left subtree and
					// the leftmost node of the right subtree lie. The side with the shallower one is
					// lifted into the deleted record's place (the right side on a tie), and the other
					// subtree hangs off that node.
					wLtDepth = 0;
					// wLtMax is the rightmost node of the left subtree; the walk follows right
					// links and counts the depth, so two steps give wLtDepth 2.
					if (wLtChild.getGtChildRecPos() == 0) {
						wLtMax = wLtChild;
					}
					else {
						try {
							wRec = getRecHeader(wLtChild.getGtChildRecPos());
							wLtDepth = 1;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー小レコード深度検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 11;
							throw wExc;
						}
						while (wRec.getGtChildRecPos() != 0) {	//削除対象レコードにLTの下にGTが存在する場合
							try {
								wWorkRec = wRec;
								wRec = getRecHeader(wRec.getGtChildRecPos());
								wLtDepth++;
								if (wWorkRec != null) wWorkRec.Dispose();
							}
							catch (Exception e) {
								wExc = new PrivaDorException("削除二分木キー小レコード深度検索時にエラーが発生しました。", e);
								wExc.ErrorCode = 1502;
								wExc.ErrorCode2 = 12;
								throw wExc;
							}
						}
						// The list predecessor is already held in PrevPos: that object takes the
						// new child too, so no stale copy of its header is written after it.
						wLtMax = (wRec.getRecPos() == inRec.getPrevRecPos()) ? inDelPos.PrevPos : wRec;
					}

					// The right child is reused from NextPos when it is the list successor.
					if (inRec.getGtChildRecPos() == inRec.getNextRecPos()) {
						wGtChild = inDelPos.NextPos;
					}
					else {
						try {
							wRec = getRecHeader(inRec.getGtChildRecPos());
							inDelPos.GtChildPos = wRec;
							wGtChild = wRec;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー大レコード検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 13;
							throw wExc;
						}
					}
					wGtDepth = 0;
					// wGtMin is the leftmost node of the right subtree, found the same way.
					if (wGtChild.getLtChildRecPos() == 0) {
						wGtMin = wGtChild;
					}
					else {
						try {
							wRec = getRecHeader(wGtChild.getLtChildRecPos());
							wGtDepth = 1;
						}
						catch (Exception e) {
							wExc = new PrivaDorException("削除二分木キー大レコード深度検索時にエラーが発生しました。", e);
							wExc.ErrorCode = 1502;
							wExc.ErrorCode2 = 14;
							throw wExc;
						}
						while (wRec.getLtChildRecPos() != 0) {	//削除対象レコードにGTの下にLTが存在する場合
							try {
								wWorkRec = wRec;
								wRec = getRecHeader(wRec.getLtChildRecPos());
								wGtDepth++;
								if (wWorkRec != null) wWorkRec.Dispose();
							}
							catch (Exception e) {
								wExc = new PrivaDorException("削除二分木キー大レコード深度検索時にエラーが発生しました。", e);
								wExc.ErrorCode = 1502;
								wExc.ErrorCode2 = 15;
								throw wExc;
							}
						}
						// As with wLtMax, the list successor held in NextPos is reused.
						wGtMin = (wRec.getRecPos() == inRec.getNextRecPos()) ? inDelPos.NextPos : wRec;
					}
					//深い方に子ノードを入替
					if (wLtDepth < wGtDepth) {
						// Left subtree lifted: with wLtDepth 1 and wGtDepth 3, the left child
						// moves into the deleted record's place.
						if (wParent == null) {	//自身が親だったら再整列へ
							wLtChild.setParentRecPos(0);
							RecRootPos = wLtChild.getRecPos();
							if (wLtChild.Equals(inDelPos.PrevPos) == true) {
								inDelPos.ParentPos = inDelPos.PrevPos;
								inDelPos.PrevPos = null;
							}
							else {
								inDelPos.ParentPos = inDelPos.LtChildPos;
								inDelPos.LtChildPos = null;
							}
						}
						else {
							wLtChild.setParentRecPos(wParent.getRecPos());
							if (wParent.getLtChildRecPos() == inRec.getRecPos()) {
								wParent.setLtChildRecPos(wLtChild.getRecPos());
							}
							else {
								wParent.setGtChildRecPos(wLtChild.getRecPos());
							}
						}
						// The right subtree hangs off wLtMax's right link, keeping key order;
						// ExtRecPos holds wLtMax when it is a separate record.
						wLtMax.setGtChildRecPos(wGtChild.getRecPos());
						wGtChild.setParentRecPos(wLtMax.getRecPos());
						if (wLtMax.Equals(wLtChild) == false) inDelPos.ExtRecPos = wLtMax;
					}
					else {
						// Right subtree lifted, which also happens on a tie.
						if (wParent == null) {	//自身が親だったら再整列へ
							wGtChild.setParentRecPos(0);
							RecRootPos = wGtChild.getRecPos();
							if (wGtChild.Equals(inDelPos.NextPos) == true) {
								inDelPos.ParentPos = inDelPos.NextPos;
								inDelPos.NextPos = null;
							}
							else {
								inDelPos.ParentPos = inDelPos.GtChildPos;
								inDelPos.GtChildPos = null;
							}
						}
						else {
							wGtChild.setParentRecPos(wParent.getRecPos());
							if (wParent.getLtChildRecPos() == inRec.getRecPos()) {
								wParent.setLtChildRecPos(wGtChild.getRecPos());
							}
							else {
								wParent.setGtChildRecPos(wGtChild.getRecPos());
							}
						}
						// The left subtree hangs off wGtMin's left link, and ExtRecPos holds
						// wGtMin when it is a separate record.
						wGtMin.setLtChildRecPos(wLtChild.getRecPos());
						wLtChild.setParentRecPos(wGtMin.getRecPos());
						if (wGtMin.Equals(wGtChild) == false) inDelPos.ExtRecPos = wGtMin;
					}
				}
			}
		}

		/********************************************************************************
			データレコード移動位置再設定
		********************************************************************************/
		private unsafe void WriteMoveRecordPos(DataRecord inRec, long inNewRecPos) {
			DataRecordPos_T						wPos;
			DataRecord							wRec;

			PrivaDorException						wExc;

			if (inRec == null) {
				wExc = new PrivaDorException("データレコードが未指定です。");
				wExc.ErrorCode = 1402;
				wExc.ErrorCode2 = 1;
				throw wExc;
			}
			// The new offset must lie past the header.
			if (inNewRecPos < (sizeof(keyType_EN) * 2 + 703)) {
				wExc = new PrivaDorException("新しいレコード位置が不正です。");
				wExc.ErrorCode = 1402;
				wExc.ErrorCode2 = 2;
				throw wExc;
			}

			wPos = new DataRecordPos_T();
			wPos.PrevPos = null;
			wPos.NextPos = null;
			wPos.ParentPos = null;
			wPos.LtChildPos = null;
			wPos.GtChildPos = null;

			try {
				// Every record that links to the old offset is redirected, starting with the list
				// predecessor and successor.
				if (inRec.getPrevRecPos() != 0) {
					wRec = getRecord(inRec.getPrevRecPos());
					wPos.PrevPos = wRec;
					wRec.setNextRecPos(inNewRecPos);
				}
				if (inRec.getNextRecPos() != 0) {
					wRec = getRecHeader(inRec.getNextRecPos());
					wPos.NextPos = wRec;
					wRec.setPrevRecPos(inNewRecPos);
				}
				if (inRec.getParentRecPos() != 0) {
					// The parent is reused from PrevPos or NextPos when it is a list neighbour, so
					// one object holds both changes; otherwise it is read, and whichever child
					// link held the old offset is changed.
					if (inRec.getParentRecPos() == inRec.getPrevRecPos()) {
						wPos.PrevPos.setGtChildRecPos(inNewRecPos);
					}
					else if (inRec.getParentRecPos() == inRec.getNextRecPos()) {
						wPos.NextPos.setLtChildRecPos(inNewRecPos);
					}
					else {
						wRec = getRecHeader(inRec.getParentRecPos());
						wPos.ParentPos = wRec;
						if (wRec.getLtChildRecPos() == inRec.getRecPos())
							wRec.setLtChildRecPos(inNewRecPos);
						else
							wRec.setGtChildRecPos(inNewRecPos);
					}
				}
				// The children's parent links move to the new offset, again reusing neighbour
				// objects where they coincide.
				if (inRec.getLtChildRecPos() != 0) {
					if (inRec.getLtChildRecPos() == inRec.getPrevRecPos()) {
						wPos.PrevPos.setParentRecPos(inNewRecPos);
					}
					else {
						wRec = getRecHeader(inRec.getLtChildRecPos());
						wPos.LtChildPos = wRec;
						wRec.setParentRecPos(inNewRecPos);
					}
				}
				if (inRec.getGtChildRecPos() != 0) {
					if (inRec.getGtChildRecPos() == inRec.getNextRecPos()) {
						wPos.NextPos.setParentRecPos(inNewRecPos);
					}
					else {
						wRec = getRecHeader(inRec.getGtChildRecPos());
						wPos.GtChildPos = wRec;
						wRec.setParentRecPos(inNewRecPos);
					}
				}
			}
			catch (Exception e) {
				wExc = new PrivaDorException("リレーションレコード検索中にエラーが発生しました。", e);
				wExc.ErrorCode = 1402;
				wExc.ErrorCode2 = 3;
				throw wExc;
			}

			try {
				// Headers are written only after every lookup succeeded, so a failed lookup leaves
				// the disk untouched.
				if (wPos.PrevPos != null) WriteRecHeader(wPos.PrevPos);
				if (wPos.NextPos != null) WriteRecHeader(wPos.NextPos);
				if (wPos.ParentPos != null) WriteRecHeader(wPos.ParentPos);
				if (wPos.LtChildPos != null) WriteRecHeader(wPos.LtChildPos);
				if (wPos.GtChildPos != null) WriteRecHeader(wPos.GtChildPos);
				if (wPos.ExtRecPos != null) WriteRecHeader(wPos.ExtRecPos);
			}
			catch (Exception e) {
				wExc = new PrivaDorException("リレーションレコードヘッダ書込時にエラーが発生しました。", e);
				wExc.ErrorCode = 1402;
				wExc.ErrorCode2 = 4;
				throw wExc;
			}
		}

		/********************************************************************************
			Dispose
		********************************************************************************/
		protected virtual void Dispose(bool disposing) {
			// Only managed cleanup is done: Close releases the stream and the sub indexes.
			if (disposing) {
				Close();
			}
		}

		/// <summary>
		/// Repeated calls find FStream null, so Close returns early.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
