/*
 * Compares two binary keys field by field and converts typed values to and from byte arrays.
 * KeyCompare uses the positions, lengths, types and orders in a KeyInfo to find the main key and
 * the sort key in inKey and inData. It decodes each field as text, raw bytes or a signed or
 * unsigned integer through ArrayToString, KeyStringConv and the ArrayTo* readers, then applies
 * ascending or descending order. The *ToArray writers store values in the same raw memory layout
 * the readers expect, so a value written at an offset reads back unchanged from that offset. Each
 * failed check raises a PrivaDorException: ErrorCode names the method and ErrorCode2 names the
 * check. The class has no fields, so calls share no state.
 */
using System;

namespace PrivaDor
{
    /// <summary>
    /// このクラスは各種ユーティリティメソッドを提供する為のクラスです。
    /// </summary>
    /// <seealso cref="System"/>
    public class SyriVan
    {
        /// <summary>
        /// キーの比較を行います。
        /// </summary>
        /// <param name="inKey">キー</param>
        /// <param name="inData">データ</param>
        /// <param name="inKeyInfo">キー情報</param>
        /// <param name="inIdxNum">インデックス番号</param>
        /// <param name="Opt">キー比較オプション</param>
        /// <returns>比較結果：1・0・-1のいずれか</returns>
        public static int KeyCompare(byte[] inKey, byte[] inData, KeyInfo inKeyInfo, int inIdxNum, KeyCmpOpt_EN Opt)
        {
            // rc holds the result in ascending sense; descending order is applied only when
            // returning. lpKeyPos and lpDataPos are the byte offsets of the field being compared
            // in inKey and inData. mKeyLen is that field's byte length, first for the main key and
            // then reused for the sort key.
            int rc = 0;
            int lpKeyPos = 0;
            int lpDataPos = 0;
            int lpLen = 0;
            int lpIdx = 0;
            int mKeyLen = 0;

            // パラメータのﾁｪｯｸ

            if (inKeyInfo == null)
            {
                // キー情報が設定されていおらず、使用できません。
                throw new PrivaDorException("キー情報が未設定です。") { ErrorCode = 5001, ErrorCode2 = 1 };
            }

            // The null checks run only for Key and All, and only when a sort key length is set. In
            // every other case inKey and inData pass this point unchecked.
            if (Opt != KeyCmpOpt_EN.Srt)
            {
                // ソートキーの項目長が０でない時、比較キーにNULLが設定されているとエラー
                if (inKeyInfo.getSrtKeyLen() != 0 && inKey == null)
                {
                    // 比較キーが未設定です。
                    throw new PrivaDorException("キーデータが未設定です。") { ErrorCode = 5001, ErrorCode2 = 2 };
                }

                // ソートキーの項目長が０でない時、比較データにNULLが設定されているとエラー
                if (inKeyInfo.getSrtKeyLen() != 0 && inData == null)
                {
                    // 比較データが未設定です。
                    throw new PrivaDorException("データが未設定です。") { ErrorCode = 5001, ErrorCode2 = 3 };
                }
            }

            // Any non-negative index is accepted. Indexes 0 and 1 have their own layouts below,
            // and every larger value takes the default layout.
            if (inIdxNum < 0)
            {
                // パラメータが範囲外です。（インデックス番号は０以上です。）
                throw new PrivaDorException("インデックス番号が不正です。") { ErrorCode = 5001, ErrorCode2 = 4 };
            }

            // Key compares only the main key and returns 0 when it matches. All uses the sort key
            // as a tie-breaker when the main keys are equal. Srt skips the main key and compares
            // only the sort key.
            if (Opt == KeyCmpOpt_EN.Key || Opt == KeyCmpOpt_EN.All)
            {
                //主キー・複合キーの比較
                mKeyLen = inKeyInfo.getKeyLen();
                // The index number chooses where the main key is read in each buffer. Index 0
                // reads both buffers at the same offset, getKeyPos. Index 1 reads inKey from byte
                // 0 but inData from getKeyPos. Index 2 and above read both from byte 0. Example:
                // with getKeyPos 10, index 1 reads inKey from byte 0 and inData from byte 10.
                switch (inIdxNum)
                {
                    case 0:
                        // 主キー比較
                        lpKeyPos = inKeyInfo.getKeyPos();
                        lpDataPos = inKeyInfo.getKeyPos();
                        break;
                    case 1:
                        // 複合キー比較
                        lpKeyPos = 0;
                        lpDataPos = inKeyInfo.getKeyPos();
                        break;
                    default:
                        // 複合キー以上のインデックス
                        lpKeyPos = 0;
                        lpDataPos = 0;
                        break;
                }

                // These length checks sit outside the try block, so ErrorCode2 5 and 6 reach the
                // caller unwrapped. Example: getKeyPos 10 and getKeyLen 8 at index 0 need at least
                // 18 bytes in each buffer.
                if (inKey.Length < lpKeyPos + mKeyLen)
                {
                    // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                    throw new PrivaDorException("キー長が不足しています。") { ErrorCode = 5001, ErrorCode2 = 5 };
                }

                if (inData.Length < lpDataPos + mKeyLen)
                {
                    // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                    throw new PrivaDorException("データ長が不足しています。") { ErrorCode = 5001, ErrorCode2 = 6 };
                }


                // Every exception thrown inside this block, including the PrivaDorException for a
                // bad length or type, is rewrapped with ErrorCode2 10. Callers see the specific
                // code only as the inner exception.
                try
                {
                    // Each branch leaves rc negative when the inKey field orders first, zero when
                    // the fields match, and positive otherwise. The order setting is applied after
                    // the try block.
                    switch (inKeyInfo.getKeyType())
                    {
                        case keyType_EN.ISKEY_UNICODE:
                            // 名称型（Unicode文字列）
                            {   // 全角小文字を全角大文字に変換して比較する。

                                // ArrayToString needs an even length of at least 2. A Unicode key
                                // with an odd or zero length therefore fails there with ErrorCode
                                // 5002, which the catch rewraps as ErrorCode2 10. Both strings
                                // pass through KeyStringConv first, so case, spaces, apostrophes
                                // and the listed accented letters do not change the result.
                                string sKey = KeyStringConv(SyriVan.ArrayToString(inKey, lpKeyPos, mKeyLen));
                                string sCmpData = KeyStringConv(SyriVan.ArrayToString(inData, lpDataPos, mKeyLen));
                                // CompareOrdinal compares UTF-16 code unit values. Its contract
                                // fixes only the sign, so rc may carry a magnitude other than 1
                                // here; use only its sign.
                                rc = string.CompareOrdinal(sKey, sCmpData);
                                break;
                            }
                        case keyType_EN.ISKEY_CHAR:
                            // 名称型（SJIS文字列）
                            rc = 0;
                            // Bytes are compared one at a time and the first difference decides;
                            // later bytes are not read. Each byte from 'a' to 'z' (97 to 122)
                            // first has 32 subtracted, giving 'A' to 'Z' (65 to 90), so "abc" and
                            // "ABC" compare equal.
                            for (lpLen = 0; lpLen < mKeyLen; lpLen = lpLen + 1)
                            {
                                byte cKey, Data;

                                cKey = inKey[lpLen + lpKeyPos];

                                if (cKey >= 'a' && cKey <= 'z') cKey -= 32;

                                Data = inData[lpLen + lpDataPos];

                                if (Data >= 'a' && Data <= 'z') Data -= 32;


                                rc = cKey.CompareTo(Data);

                                if (rc != 0)
                                {
                                    break;
                                }
                            }
                            break;
                        case keyType_EN.ISKEY_BYTE:
                            // 英数混合文字列（ソートしない）
                            rc = 0;
                            // Same first-difference loop, but without case folding. Bytes compare
                            // as unsigned values from 0 to 255, so 0x80 orders after 0x7F and 'a'
                            // after 'Z'.
                            for (lpLen = 0; lpLen < mKeyLen; lpLen = lpLen + 1)
                            {
                                byte cKey, Data;

                                cKey = inKey[lpLen + lpKeyPos];
                                Data = inData[lpLen + lpDataPos];

                                rc = cKey.CompareTo(Data);

                                if (rc != 0)
                                {
                                    break;
                                }
                            }
                            break;
                        // Integers are decoded before comparing. The stored bytes are in machine
                        // byte order, where on a little-endian machine the low byte comes first
                        // and a negative value has its top bit set, so raw bytes would not sort
                        // numerically. The switch is on mKeyLen - 1: cases 0, 1, 3 and 7 mean keys
                        // of 1, 2, 4 and 8 bytes. Lengths 3, 5, 6 and 7 throw ErrorCode2 7, and
                        // the catch below rewraps it as 10.
                        case keyType_EN.ISKEY_SNUM:
                            // 符号つき数値型
                            switch (mKeyLen - 1)
                            {
                                case 0:
                                    {
                                        sbyte cKey, Data;
                                        // Example: bytes 0xFF and 0x01 read as -1 and 1, so rc
                                        // becomes -1 although 0xFF is the larger byte.
                                        cKey = SyriVan.ArrayToSByte(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToSByte(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                case 1:
                                    {
                                        Int16 cKey, Data;
                                        // Example on a little-endian machine: bytes 00 01 read as
                                        // 256 and bytes 01 00 read as 1. The 256 orders after the
                                        // 1 even though its first byte is smaller.
                                        cKey = SyriVan.ArrayToInt16(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToInt16(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                case 2:
                                case 4:
                                case 5:
                                case 6:
                                    throw new PrivaDorException("符号つき数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 7 };
                                case 3:
                                    {
                                        // データは４バイト固定長
                                        int cKey, Data;
                                        // int.CompareTo gives the same sign that the explicit if
                                        // chains give for the other widths.
                                        cKey = SyriVan.ArrayToInt32(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToInt32(inData, lpDataPos);
                                        rc = cKey.CompareTo(Data);
                                        break;
                                    }
                                case 7:
                                    {
                                        // データは８バイト固定長
                                        Int64 cKey, Data;
                                        cKey = SyriVan.ArrayToInt64(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToInt64(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                default:
                                    // The default case covers lengths above 8 and a zero length,
                                    // for which mKeyLen - 1 is -1.
                                    throw new PrivaDorException("符号つき数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 7 };
                            }

                            break;
                        // Unsigned integers follow the same length rule as the signed branch, with
                        // ErrorCode2 8 for an unsupported length. Values are read without sign:
                        // bytes FF FF read as 65535, not -1, and on a little-endian machine they
                        // order after 01 00, which reads as 1.
                        case keyType_EN.ISKEY_USNUM:
                            // 符号なし数値型
                            switch (mKeyLen - 1)
                            {
                                case 0:
                                    {
                                        byte cKey, Data;
                                        // A one-byte unsigned key needs no decoding and is read
                                        // straight from the arrays. Its bounds were already
                                        // checked before the try block.
                                        cKey = inKey[lpKeyPos];
                                        Data = inData[lpDataPos];
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                case 1:
                                    {
                                        // データは２バイト固定長
                                        UInt16 cKey, Data;
                                        cKey = SyriVan.ArrayToUInt16(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToUInt16(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                case 2:
                                case 4:
                                case 5:
                                case 6:
                                    throw new PrivaDorException("符号なし数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 8 };
                                case 3:
                                    {
                                        // データは４バイト固定長
                                        UInt32 cKey, Data;
                                        cKey = SyriVan.ArrayToUInt32(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToUInt32(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                case 7:
                                    {
                                        // データは８バイト固定長
                                        UInt64 cKey, Data;
                                        cKey = SyriVan.ArrayToUInt64(inKey, lpKeyPos);
                                        Data = SyriVan.ArrayToUInt64(inData, lpDataPos);
                                        if (cKey == Data)
                                        {
                                            rc = 0;
                                        }
                                        if (cKey > Data)
                                        {
                                            rc = +1;
                                        }
                                        if (cKey < Data)
                                        {
                                            rc = -1;
                                        }
                                        break;
                                    }
                                default:
                                    throw new PrivaDorException("符号なし数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 8 };
                            }
                            break;

                        // A key type other than the five handled here throws ErrorCode2 9, which
                        // the catch rewraps as 10.
                        default:
                            throw new PrivaDorException("データタイプが不正です。") { ErrorCode = 5001, ErrorCode2 = 9 };
                    }
                }
                catch (Exception e)
                {
                    // キーが不正なため、比較できません。  （カンド数が不正・符号付数値・符号無し数値等のデータがインデックス定義に従っていない）
                    throw new PrivaDorException("キーが不正のため比較できません。", e) { ErrorCode = 5001, ErrorCode2 = 10 };
                }

                // Only the order character 'A' keeps the computed sign; any other character
                // negates it. Example: rc of 1 on a key whose order is not 'A' returns -1.
                if (rc != 0)
                {
                    if (inKeyInfo.getKeyOrder() == 'A')
                    {
                        // 昇順
                        return rc;
                    }
                    else
                    {
                        // 降順 ※昇順で求めた値を反転させる
                        return (-rc);
                    }
                }
                else
                {
                    // Under All, equal main keys fall through to the sort key comparison below as
                    // a tie-breaker. Key returns in both branches above, so it never reaches the
                    // sort key.
                    if (Opt == KeyCmpOpt_EN.Key)
                    {
                        // 比較対象が同一なので０を返す
                        return 0;
                    }
                }

            }

            // ソートキーの比較
            mKeyLen = inKeyInfo.getSrtKeyLen();

            // With no sort key the method returns 1 rather than 0. This applies to Srt and also to
            // All after equal main keys, so neither mode reports a match without a sort key
            // length. The 1 is returned before the order is applied, so the sort key order does
            // not flip it.
            if (mKeyLen == 0)
            {
                // 比較対象キーが存在しないので、一致しない値で返す
                return 1;
            }

            // Sort key positions follow the same index rule as the main key, with one difference.
            // Outside Srt, inKey holds the main key first, so at index 1 the sort key in inKey
            // starts at getKeyLen. Srt reads inKey from 0 as if it held the sort key alone.
            // Example: getKeyLen 8 and getSrtKeyPos 20 at index 1 under All read inKey from byte 8
            // and inData from byte 20.
            switch (inIdxNum)
            {
                case 0:
                    // 主キー比較
                    lpKeyPos = inKeyInfo.getSrtKeyPos();
                    lpDataPos = inKeyInfo.getSrtKeyPos();
                    break;
                case 1:
                    // 複合キー比較
                    if (Opt == KeyCmpOpt_EN.Srt)
                    {
                        lpKeyPos = 0;
                    }
                    else
                    {
                        lpKeyPos = inKeyInfo.getKeyLen();
                    }
                    lpDataPos = inKeyInfo.getSrtKeyPos();
                    break;
                // For index 2 and above both buffers use the same offset. It is 0 under Srt, and
                // getKeyLen otherwise, which is just past the main key placed at byte 0 above.
                default:
                    // 複合キー以上のインデックス
                    if (Opt == KeyCmpOpt_EN.Srt)
                    {
                        lpKeyPos = 0;
                        lpDataPos = 0;
                    }
                    else
                    {
                        lpKeyPos = inKeyInfo.getKeyLen();
                        lpDataPos = inKeyInfo.getKeyLen();
                    }
                    break;
            }

            // As for the main key, these length checks sit outside the try block, so ErrorCode2 11
            // and 12 reach the caller directly.
            if (inKey.Length < (lpKeyPos + mKeyLen))
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException("キー長が不足しています。") { ErrorCode = 5001, ErrorCode2 = 11 };
            }

            if (inData.Length < (lpDataPos + mKeyLen))
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException("データ長が不足しています。") { ErrorCode = 5001, ErrorCode2 = 12 };
            }

            try
            {
                // The sort key is decoded by the same rules as the main key, with its own type
                // from getSrtKeyType. Its own error numbers are 13 and 14 for unsupported signed
                // and unsigned lengths and 15 for an unknown type; the catch rewraps all of them
                // as 16.
                switch (inKeyInfo.getSrtKeyType())
                {
                    case keyType_EN.ISKEY_UNICODE:

                        {
                            string sKey = KeyStringConv(
                                SyriVan.ArrayToString(inKey, lpKeyPos, mKeyLen));
                            string sCmpData = KeyStringConv(
                                SyriVan.ArrayToString(inData, lpDataPos, mKeyLen));
                            // The main key uses an ordinal comparison, but here string.Compare
                            // with ignoreCase true applies the current culture's ordering rules.
                            // The same two strings can therefore order differently as a sort key
                            // than as a main key.
                            rc = string.Compare(sKey, sCmpData, true);
                            break;
                        }
                    case keyType_EN.ISKEY_CHAR:
                        // 名称型（SJIS文字列）
                        rc = 0;
                        for (lpLen = 0; lpLen < mKeyLen; lpLen = lpLen + 1)
                        {
                            byte cKey, Data;

                            cKey = inKey[lpLen + lpKeyPos];

                            if (cKey >= 'a' && cKey <= 'z') cKey -= 32;

                            Data = inData[lpLen + lpDataPos];

                            if (Data >= 'a' && Data <= 'z') Data -= 32;


                            rc = cKey.CompareTo(Data);

                            if (rc != 0)
                            {
                                break;
                            }
                        }
                        break;
                    case keyType_EN.ISKEY_BYTE:
                        // 英数混合文字列（ソートしない）
                        {
                            rc = 0;
                            // The rc == 0 test in the loop header stops at the first differing
                            // byte, the same effect as the break in the other byte loops.
                            for (lpIdx = 0; lpIdx < mKeyLen && rc == 0; lpIdx++)
                            {
                                byte cKey, Data;

                                cKey = inKey[lpIdx + lpKeyPos];
                                Data = inData[lpIdx + lpDataPos];

                                rc = cKey.CompareTo(Data);

                            }
                            break;
                        }
                    case keyType_EN.ISKEY_SNUM:
                        // 符号つき数値型
                        switch (mKeyLen - 1)
                        {
                            case 0:
                                {
                                    sbyte cKey, Data;
                                    cKey = SyriVan.ArrayToSByte(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToSByte(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            case 1:
                                {
                                    Int16 cKey, Data;
                                    cKey = SyriVan.ArrayToInt16(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToInt16(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            case 2:
                            case 4:
                            case 5:
                            case 6:
                                throw new PrivaDorException("符号つき数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 13 };
                            case 3:
                                {
                                    // データは４バイト固定長
                                    int cKey, Data;
                                    cKey = SyriVan.ArrayToInt32(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToInt32(inData, lpDataPos);
                                    rc = cKey.CompareTo(Data);
                                    break;
                                }
                            case 7:
                                {
                                    // データは８バイト固定長
                                    Int64 cKey, Data;
                                    cKey = SyriVan.ArrayToInt64(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToInt64(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            default:
                                throw new PrivaDorException("符号つき数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 13 };
                        }
                        break;
                    case keyType_EN.ISKEY_USNUM:
                        // 符号なし数値型
                        switch (mKeyLen - 1)
                        {
                            case 0:
                                // データは１バイト固定長
                                {
                                    byte cKey, Data;

                                    cKey = inKey[lpKeyPos];
                                    Data = inData[lpDataPos];

                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            case 1:
                                {
                                    // データは２バイト固定長
                                    UInt16 cKey, Data;
                                    cKey = SyriVan.ArrayToUInt16(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToUInt16(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            case 2:
                            case 4:
                            case 5:
                            case 6:
                                throw new PrivaDorException("符号なし数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 14 };
                            case 3:
                                {
                                    // データは４バイト固定長
                                    UInt32 cKey, Data;
                                    cKey = SyriVan.ArrayToUInt32(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToUInt32(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            case 7:
                                {
                                    // データは８バイト固定長
                                    UInt64 cKey, Data;
                                    cKey = SyriVan.ArrayToUInt64(inKey, lpKeyPos);
                                    Data = SyriVan.ArrayToUInt64(inData, lpDataPos);
                                    if (cKey == Data)
                                    {
                                        rc = 0;
                                    }
                                    if (cKey > Data)
                                    {
                                        rc = +1;
                                    }
                                    if (cKey < Data)
                                    {
                                        rc = -1;
                                    }
                                    break;
                                }
                            default:
                                throw new PrivaDorException("符号なし数値のキー長が不正です。") { ErrorCode = 5001, ErrorCode2 = 14 };
                        }
                        break;

                    default:
                        // これ以前の処理で不正な値は存在せず
                        throw new PrivaDorException("データタイプが不正です。") { ErrorCode = 5001, ErrorCode2 = 15 };
                }
            }
            catch (Exception e)
            {
                // キーが不正なため、比較できません。  （カンド数が不正・符号付数値・符号無し数値等のデータがインデックス定義に従っていない）
                throw new PrivaDorException("キーが不正のため比較できません。", e) { ErrorCode = 5001, ErrorCode2 = 16 };
            }

            // The final sign follows the sort key's own order, independent of the main key order.
            // With 'A', rc is returned as computed; any other character negates it.
            if (inKeyInfo.getSrtKeyOrder() == 'A')
            {
                // 昇順
                return rc;
            }
            else
            {
                // 降順 ※昇順で求めた値を反転させる
                return (-rc);
            }

        }

        /// <summary>
        /// Byte配列からstring型に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <param name="inLen">長さ</param>
        /// <returns>string型変数</returns>
        public static String ArrayToString(byte[] inData, int inOffset, int inLen)
        {
            // The checks run in this order: null array, negative offset, length rule, bounds. A
            // null array with a bad length therefore reports ErrorCode2 1, not 3. A negative or
            // odd inLen fails the length rule with ErrorCode2 3.
            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5002, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5002, ErrorCode2 = 2 };
            }
            else if (inLen > 1 && ((inLen % 2) == 0))
            {
                // The bounds check runs only after inLen is known to be even and at least 2.
                // Example: offset 4 with length 6 needs at least 10 bytes.
                if (inData.Length < inOffset + inLen)
                {
                    // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5002, ErrorCode2 = 4 };
                }

                // The char array has one slot more than the number of copied characters.
                // Buffer.BlockCopy takes byte counts, so it fills the first inLen / 2 chars,
                // pairing the raw bytes into UTF-16 code units in machine byte order. The extra
                // last slot is set to '\0', so the returned string always ends with a NUL.
                // Example: 6 bytes give 3 characters plus the NUL, a string of length 4.
                int charCount = 0;
                char[] ch;
                charCount = inLen / 2;
                ch = new char[charCount + 1];

                Buffer.BlockCopy(inData, inOffset, ch, 0, inLen);

                ch[charCount] = '\0';

                return new string(ch);
            }
            else
            {
                // パラメータが不正です。（inLenが２以上ではないこと・inLenが偶数でないことによるエラー）
                throw new PrivaDorException(" データ長が不正です。") { ErrorCode = 5002, ErrorCode2 = 3 };
            }
        }


        /// <summary>
        /// Byte配列から符号付1byte整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>符号付1byte整数変数</returns>
        public static sbyte ArrayToSByte(byte[] inData, int inOffset)
        {
            // A one-element array is the copy target because Buffer.BlockCopy works only on arrays
            // of primitive types. The byte is reinterpreted, not converted, so 0xFF reads as -1
            // and 0x80 as -128.
            var tmp = new sbyte[1];
            tmp[0] = 0;

            // The checks report ErrorCode2 1 for a null array, 2 for a negative offset, and 4 when
            // no byte exists at inOffset. The integer readers below use the same numbering with
            // their own ErrorCode.
            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5003, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5003, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 1)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5003, ErrorCode2 = 4 };
            }

            // オフセットからコピー
            System.Buffer.BlockCopy(inData, inOffset, tmp, 0, 1);

            return tmp[0];

        }


        /// <summary>
        /// Byte配列から16bit符号付き整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>16bit符号付き整数変数</returns>
        public static short ArrayToInt16(byte[] inData, int inOffset)
        {
            // The two bytes at inOffset are copied unchanged into a short, so they are read in
            // machine byte order. On a little-endian machine, bytes 34 12 give 0x1234 (4660).
            // Int16ToArray writes the same layout, so values round-trip between the two methods.
            var tmp = new short[1];

            tmp[0] = 0;


            // The array needs inOffset + 2 bytes. For a 10-byte array the last valid offset is 8.
            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5004, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5004, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 2)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5004, ErrorCode2 = 4 };
            }

            // オフセットからコピー
            System.Buffer.BlockCopy(inData, inOffset, tmp, 0, 2);


            return tmp[0];
        }


        /// <summary>
        /// Byte配列から16bit符号なし整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>16bit符号なし整数変数</returns>
        public static UInt16 ArrayToUInt16(byte[] inData, int inOffset)
        {
            // Same layout as ArrayToInt16, read without sign: bytes FF FF give 65535 instead of
            // -1. KeyCompare uses this for 2-byte unsigned keys.
            var tmp = new UInt16[1];

            tmp[0] = 0;

            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5005, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5005, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 2)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5005, ErrorCode2 = 4 };
            }

            // オフセットからコピー
            System.Buffer.BlockCopy(inData, inOffset, tmp, 0, 2);

            return tmp[0];
        }
        

        /// <summary>
        /// Byte配列から32bit符号付き整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>32bit符号付整数</returns>
        public static int ArrayToInt32(byte[] inData, int inOffset)
        {
            // Four bytes from inOffset are reinterpreted as an int in machine byte order. On a
            // little-endian machine, 01 00 00 00 reads as 1 and FF FF FF FF as -1. The array needs
            // at least inOffset + 4 bytes.
            var tmp = new Int32[1];

            tmp[0] = 0;


            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5006, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5006, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 4)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5006, ErrorCode2 = 4 };
            }

            Buffer.BlockCopy(inData, inOffset, tmp, 0, 4);

            return tmp[0];
        }



        /// <summary>
        /// Byte配列から32bit符号なし整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>32bit符号なし整数</returns>
        public static UInt32 ArrayToUInt32(byte[] inData, int inOffset)
        {
            // Unsigned counterpart of ArrayToInt32: FF FF FF FF reads as 4294967295. It reads back
            // what UInt32ToArray writes.
            var tmp = new UInt32[1];

            tmp[0] = 0;


            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5007, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5007, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 4)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5007, ErrorCode2 = 4 };
            }

            Buffer.BlockCopy(inData, inOffset, tmp, 0, 4);

            return tmp[0];
        }


        /// <summary>
        /// Byte配列から64bit符号付き整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>64bit符号付き整数変数</returns>
        public static Int64 ArrayToInt64(byte[] inData, int inOffset)
        {
            // Eight bytes are reinterpreted as a long in machine byte order. A 12-byte array
            // allows offsets 0 to 4.
            var tmp = new Int64[1];

            tmp[0] = 0;


            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5008, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5008, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 8)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5008, ErrorCode2 = 4 };
            }

            Buffer.BlockCopy(inData, inOffset, tmp, 0, 8);

            return tmp[0];
        }


        /// <summary>
        /// Byte配列から64bit符号なし整数に変換します。
        /// </summary>
        /// <param name="inData">変換するデータ</param>
        /// <param name="inOffset">オフセット</param>
        /// <returns>64bit符号なし整数変数</returns>
        public static UInt64 ArrayToUInt64(byte[] inData, int inOffset)
        {
            // Unsigned counterpart of ArrayToInt64, used by KeyCompare for 8-byte unsigned keys.
            // The full 0 to 2^64 - 1 range can be represented.
            var tmp = new UInt64[1];

            tmp[0] = 0;


            if (inData == null)
            {
                // パラメータが未定義です。
                // inDataがnullであることによるエラー
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5009, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5009, ErrorCode2 = 2 };
            }
            else if (inData.Length < inOffset + 8)
            {
                // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5009, ErrorCode2 = 4 };
            }

            Buffer.BlockCopy(inData, inOffset, tmp, 0, 8);

            return tmp[0];
        }


        /// <summary>
        /// string型からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する文字列</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセット</param>
        /// <param name="inLen">変換長</param>
        /// <returns>Byte配列</returns>
        public static byte[] StringToArray(string inSrc, byte[] inDest = null, int inOffset = 0, int inLen = 0)
        {
            byte[] dest;
            int lpLen;

            // The checks run in this order: null source, negative offset, then the length rule.
            // inLen must be even and at least 2. Its default of 0 fails with ErrorCode2 3, so it
            // has to be given.
            if (inSrc == null)
            {
                // パラメータが未定義です。
                // inSrcがnullであることによるエラー
                throw new PrivaDorException("コピー元データが未設定です。") { ErrorCode = 5010, ErrorCode2 = 1 };
            }
            else if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5010, ErrorCode2 = 2 };
            }
            else if (inLen > 1 && ((inLen % 2) == 0))
            {
                // Without a target, a new array of inOffset + inLen bytes is allocated, with zeros
                // before inOffset. With a target, the bytes are written into that array in place,
                // and the same array is returned. It must reach at least inOffset + inLen bytes.
                if (inDest == null)
                {
                    dest = new byte[inOffset + inLen];
                }
                else
                {
                    if (inDest.Length < inOffset + inLen)
                    {
                        // レングス不正です。（インデックス数分のデータ位置・キー項目データ構造体で指定された項目レングス以上のレングスが必要です。）
                        throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5010, ErrorCode2 = 4 };
                    }
                    //copy設定
                    dest = inDest;
                }

                try
                {

                    // inSrc.Length << 1 is the string's size in bytes, at two bytes per UTF-16
                    // char. When that size is at least inLen, only the first inLen bytes are
                    // copied and the rest of the string is dropped. Example: "ABCDE" with inLen 6
                    // stores "ABC".
                    if ((inSrc.Length << 1) >= inLen)
                    {
                        Buffer.BlockCopy(inSrc.ToCharArray(), 0, dest, inOffset, inLen);
                    }
                    else
                    {
                        // 文字列が足りない場合、足りない分は0埋め

                        Buffer.BlockCopy(inSrc.ToCharArray(), 0, dest, inOffset, inSrc.Length << 1);

                        // sLen is the number of bytes still to fill. Example: "AB" with inLen 8
                        // copies 4 bytes and zero-fills the 4 bytes from inOffset + 4 to inOffset
                        // + 7. The fill matters for a given target, whose old bytes would
                        // otherwise stay; a new array is already zero.
                        var sLen = inLen - (inSrc.Length << 1);

                        for (lpLen = 0; lpLen < sLen; lpLen = lpLen + 1)
                        {
                            // The byte index is inOffset plus the bytes already copied from the
                            // string plus lpLen.
                            Buffer.SetByte(dest, inSrc.Length * 2 + lpLen + inOffset, 0);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the copy is rewrapped as ErrorCode2 5, with the original
                    // kept as the inner exception.
                    throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5010, ErrorCode2 = 5 };
                }

                return dest;

            }
            else
            {
                // パラメータが不正です。（inLenが２以上ではないこと・inLenが偶数でないことによるエラー）
                // パラメータ不正であることによるエラー
                throw new PrivaDorException(" データ長が不正です。") { ErrorCode = 5010, ErrorCode2 = 3 };
            }
        }

        /// <summary>
        /// 符号付き1byte整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号付き1byte整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] SByteToArray(sbyte inSrc, byte[] inDest = null, int inOffset = 0)
        {
            // The writers check the offset before anything else and number their errors
            // differently from the readers. Each uses 1 for a negative offset, 2 for a target that
            // is too short, and 3 for a failed copy.
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5011, ErrorCode2 = 1 };
            }

            byte[] dest;

            // A new array has inOffset + 1 bytes, with zeros before the value. A given array is
            // written in place and returned as it is.
            if (inDest == null)
            {
                dest = new byte[inOffset + 1];
            }
            else
            {
                if (inDest.Length < inOffset + 1)
                {
                    // パラメータが範囲外です。（オフセット+1>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5011, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                // The value goes through a one-element sbyte array because Buffer.BlockCopy needs
                // arrays of primitive types. The bits are kept, so -1 is stored as 0xFF.
                var tmp = new sbyte[1];
                tmp[0] = inSrc;
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 1);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5011, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        /// 16bit符号付き整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号付き整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] Int16ToArray(Int16 inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5012, ErrorCode2 = 1 };
            }

            byte[] dest;

            // A new array has inOffset + 2 bytes. A given array must reach inOffset + 2 and is
            // written in place.
            if (inDest == null)
            {
                // 初期化
                dest = new byte[inOffset + 2];
            }
            else
            {
                if (inDest.Length < inOffset + 2)
                {
                    // パラメータが範囲外です。（オフセット+2>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5012, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                // The short's two bytes are stored in machine byte order, the layout ArrayToInt16
                // reads back. On a little-endian machine, 0x1234 is stored as 34 12.
                var tmp = new short[1];
                tmp[0] = inSrc;
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 2);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5012, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        ///16bit符号なし整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号なし整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] UInt16ToArray(UInt16 inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5013, ErrorCode2 = 1 };
            }

            byte[] dest;

            if (inDest == null)
            {
                dest = new byte[inOffset + 2];
            }
            else
            {
                if (inDest.Length < inOffset + 2)
                {
                    // パラメータが範囲外です。（オフセット+2>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5013, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                // Stores the two bytes of the unsigned value. 65535 becomes FF FF, the same bytes
                // Int16ToArray writes for -1.
                var tmp = new UInt16[1];
                tmp[0] = inSrc;
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 2);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5013, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        /// 32bit符号付き整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号付き整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] Int32ToArray(int inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5014, ErrorCode2 = 1 };
            }

            byte[] dest;

            if (inDest == null)
            {
                // A new array has inOffset + 4 bytes, with zeros before the value.
                dest = new byte[inOffset + 4];
            }
            else
            {
                if (inDest.Length < inOffset + 4)
                {
                    // パラメータが範囲外です。（オフセット+4>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5014, ErrorCode2 = 2 };
                }
                dest = inDest;
            }

            try
            {
                var tmp = new Int32[1];
                tmp[0] = inSrc;
                // On a little-endian machine, Int32ToArray(1) gives 01 00 00 00 and
                // Int32ToArray(-1) gives FF FF FF FF. ArrayToInt32 at the same offset returns the
                // original value.
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 4);
                tmp = null;

            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5014, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        /// 32bit符号なし整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号なし整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] UInt32ToArray(UInt32 inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5015, ErrorCode2 = 1 };
            }

            byte[] dest;

            if (inDest == null)
            {
                dest = new byte[inOffset + 4];
            }
            else
            {
                if (inDest.Length < inOffset + 4)
                {
                    // パラメータが範囲外です。（オフセット+4>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5015, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                // The unsigned value's four bytes are stored in machine byte order, which
                // ArrayToUInt32 reads back. 4294967295 is stored as FF FF FF FF.
                var tmp = new UInt32[1];
                tmp[0] = inSrc;
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 4);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5015, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        /// 64bit符号付き整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号付き整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] Int64ToArray(Int64 inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5016, ErrorCode2 = 1 };
            }

            byte[] dest;

            if (inDest == null)
            {
                // With inOffset 4 and no target, the result has 12 bytes: four zeros, then the
                // eight bytes of the value.
                dest = new byte[inOffset + 8];
            }
            else
            {
                if (inDest.Length < inOffset + 8)
                {
                    // パラメータが範囲外です。（オフセット+8>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5016, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                var tmp = new Int64[1];
                tmp[0] = inSrc;
                // The eight bytes are stored in machine byte order, the layout read by
                // ArrayToInt64 and by KeyCompare's 8-byte signed branch.
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 8);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5016, ErrorCode2 = 3 };
            }

            return dest;
        }


        /// <summary>
        /// 64bit符号なし整数からByte配列に変換します。
        /// </summary>
        /// <param name="inSrc">変換する符号なし整数</param>
        /// <param name="inDest">copy先データ</param>
        /// <param name="inOffset">オフセットデータ</param>
        /// <returns>Byte配列</returns>
        public static byte[] UInt64ToArray(UInt64 inSrc, byte[] inDest = null, int inOffset = 0)
        {
            if (inOffset < 0)
            {
                // パラメータが範囲外です。（オフセットに負の値が入ったことによるエラー）
                throw new PrivaDorException("オフセット値が不正です。") { ErrorCode = 5017, ErrorCode2 = 1 };
            }

            byte[] dest;

            if (inDest == null)
            {
                // With no target the new array has inOffset + 8 bytes. A given target must reach
                // that length.
                dest = new byte[inOffset + 8];
            }
            else
            {
                if (inDest.Length < inOffset + 8)
                {
                    // パラメータが範囲外です。（オフセット+8>受け取る変数のバイト数）
                    throw new PrivaDorException(" データが短すぎます。") { ErrorCode = 5017, ErrorCode2 = 2 };
                }
                //copy設定
                dest = inDest;
            }

            try
            {
                var tmp = new UInt64[1];
                tmp[0] = inSrc;
                // The unsigned counterpart of Int64ToArray. UInt64.MaxValue is stored as eight FF
                // bytes.
                Buffer.BlockCopy(tmp, 0, dest, inOffset, 8);
                tmp = null;
            }
            catch (Exception e)
            {
                throw new PrivaDorException(" データコピーに失敗しました。", e) { ErrorCode = 5017, ErrorCode2 = 3 };
            }

            return dest;
        }

        /// <summary>
        /// 名称型のキー比較用変換関数
        /// </summary>
        /// <param name="inStr">処理対象文字列</param>
        /// <returns>キー比較・キー保存用の文字列（大文字、空白・アポストロフィ除去、アクセント記号除去）</returns>
        public static string KeyStringConv(string inStr)
        {
            int mOutPos;

            // A null string is rejected. An empty string passes and returns an empty string. The
            // ToUpper call below uses the current culture's rules, so the folded result can depend
            // on the culture of the running thread.
            if (inStr == null)
            {
                // パラメータがNULLポインタです。
                throw new PrivaDorException("データが未設定です。") { ErrorCode = 5018, ErrorCode2 = 1 };
            }

            // 全角漢字を扱う場合、Byte配列への変換を行うとToUpperCase()で正常に変換が行われない
            // そのため、この段階で大文字変換を行う
            char[] c = inStr.ToUpper().ToCharArray();

            // 格納位置を初期化
            mOutPos = 0;

            // buff has the input's length because characters are only removed or replaced one for
            // one, never added. Unused slots stay '\0', so the returned string keeps the input's
            // length and ends in NUL characters when anything was removed.
            char[] buff = new char[c.Length];

            for (int lp = 0; lp < c.Length; lp++)
            {
                char sData = c[lp];

                switch (sData)
                {
                    // For a removed character, mOutPos is decremented here and incremented again
                    // after the switch, so the next kept character reuses the same slot. Example:
                    // "A B" writes 'A' at 0, skips the space, and writes 'B' at 1. The result is
                    // A, B and a NUL, a string of length 3.
                    case ' ':       // 空白・アポストロフィ・全角空白は詰める
                    case '\'':
                    case '\u3000':
                        mOutPos--;
                        break;

                    // Only uppercase accented letters are listed because ToUpper has already run.
                    // Each maps to a single plain letter, so 'Æ' becomes one 'A' and the string
                    // never grows.
                    case 'À':       // アクセント付き文字は基本文字に置き換える
                    case 'Á':
                    case 'Â':
                    case 'Ã':
                    case 'Ä':
                    case 'Å':
                    case 'Æ':
                        buff[mOutPos] = 'A';
                        break;

                    case 'Ç':
                        buff[mOutPos] = 'C';
                        break;

                    case 'È':
                    case 'É':
                    case 'Ê':
                    case 'Ë':
                        buff[mOutPos] = 'E';
                        break;

                    case 'Ì':
                    case 'Í':
                    case 'Î':
                    case 'Ï':
                        buff[mOutPos] = 'I';
                        break;

                    case 'Ð':
                        buff[mOutPos] = 'D';
                        break;

                    case 'Ñ':
                        buff[mOutPos] = 'N';
                        break;

                    case 'Ò':
                    case 'Ó':
                    case 'Ô':
                    case 'Õ':
                    case 'Ö':
                    case 'Ø':
                        buff[mOutPos] = 'O';
                        break;

                    case 'Ù':
                    case 'Ú':
                    case 'Û':
                    case 'Ü':
                        buff[mOutPos] = 'U';
                        break;

                    case 'Ý':
                        buff[mOutPos] = 'Y';
                        break;

                    case 'Þ':
                        buff[mOutPos] = 'T';
                        break;

                    // 'ß' has no single-character uppercase form, so ToUpper leaves it unchanged.
                    // It is mapped here to a single 'S'.
                    case 'ß':
                        buff[mOutPos] = 'S';
                        break;

                    // Every other character is kept as it is, including the trailing '\0' that
                    // ArrayToString appends.
                    default:
                        // 他はそのまま
                        buff[mOutPos] = sData;
                        break;
                }

                mOutPos++;
            }

            // When at least one character was removed, a '\0' marks the end of the kept text. The
            // slots after it are already '\0' from the array allocation.
            if (mOutPos < c.Length)
            {
                buff[mOutPos] = '\0';
            }

            return new string(buff);
        }
    }
}
