/*
 * Holds the description of one key and an optional second Srt key (name, byte position, length,
 * type, order byte and unique flag), and converts it to and from a fixed-layout byte record. Set
 * applies the rules, and the two non-default constructors go through it, each rule throwing a
 * PrivaDorException with ErrorCode 0xbb9. Write lays the fields out as a 40-byte name followed by
 * 4-byte integers and single bytes. Read parses that layout back with its own, looser checks,
 * filling the fields directly. Both return the offset just past the record, so records can be
 * chained, and both bound-check against Length.
 */
using System;

namespace PrivaDor
{
    public sealed class KeyInfo : IDisposable
    {
        /// <summary>
        /// KeyName is at most 20 characters when set through Set. KeyOrder holds 0x41 or 0x44 after
        /// Set, and Read also accepts 0x20. KeyUniqueFlg is 0x0 or 0xff on either path.
        /// </summary>
        private string KeyName;
        private int KeyPos;
        private int KeyLen;
        private keyType_EN KeyType;
        private byte KeyOrder;
        private byte KeyUniqueFlg;
        /// <summary>
        /// The Srt fields describe a second key with the same kinds of values. A SrtKeyLen of 0
        /// turns off the check on SrtKeyOrder in both Set and Read.
        /// </summary>
        private int SrtKeyPos;
        private int SrtKeyLen;
        private keyType_EN SrtKeyType;
        private byte SrtKeyOrder;

        /// <summary>
        /// Re-runs every Set check on the source's fields. Copying a default-constructed instance
        /// therefore throws code 1 for its null name, and copying one that Read loaded with order
        /// byte 0x20 throws code 4.
        /// </summary>
        public KeyInfo(KeyInfo source)
        {
            Set(source.KeyName, source.KeyPos, source.KeyLen, source.KeyType, source.KeyOrder, source.KeyUniqueFlg, source.SrtKeyPos, source.SrtKeyLen, source.SrtKeyType, source.SrtKeyOrder);
        }

        /// <summary>
        /// Delegates to Set, so invalid arguments make the constructor throw, and the 0 that Set
        /// returns is dropped.
        /// </summary>
        public KeyInfo(string inKeyName, int inKeyPos, int inKeyLen, keyType_EN inKeyType, byte inKeyOrder, byte inKeyUniqueFlg, int inSrtKeyPos, int inSrtKeyLen, keyType_EN inSrtKeyType, byte inSrtKeyOrder)
        {
            Set(inKeyName, inKeyPos, inKeyLen, inKeyType, inKeyOrder, inKeyUniqueFlg, inSrtKeyPos, inSrtKeyLen, inSrtKeyType, inSrtKeyOrder);
        }

        /// <summary>
        /// Leaves every field at its default, with KeyName null and all numbers, types and bytes 0,
        /// until Set or Read fills them.
        /// </summary>
        public KeyInfo()
        {
        }

        private void Cleanup()
        {
        }

        /// <summary>
        /// Returns a copy of the stored name, whether or not otStr is null.
        /// </summary>
        public string getKeyName(string otStr)
        {
            // otStr is passed by value, so assigning it in the else branch does not reach the
            // caller; only the returned copy carries the name. While KeyName is still null, as
            // after the default constructor, string.Copy throws ArgumentNullException on either
            // branch.
            if ((otStr == null))
            {
                return string.Copy(this.KeyName);
            }
            else
            {
                otStr = string.Copy(this.KeyName);
                return otStr;
            }
        }

        public int getKeyLen()
        {
            return this.KeyLen;
        }

        public int getKeyPos()
        {
            return this.KeyPos;
        }

        public keyType_EN getKeyType()
        {
            return this.KeyType;
        }

        public byte getKeyOrder()
        {
            return this.KeyOrder;
        }

        public byte getKeyUniqueFlg()
        {
            return this.KeyUniqueFlg;
        }

        public int getSrtKeyLen()
        {
            return this.SrtKeyLen;
        }

        public int getSrtKeyPos()
        {
            return this.SrtKeyPos;
        }

        public keyType_EN getSrtKeyType()
        {
            return this.SrtKeyType;
        }

        public byte getSrtKeyOrder()
        {
            return this.SrtKeyOrder;
        }

        /// <summary>
        /// Validates in a fixed order and throws PrivaDorException with ErrorCode 0xbb9. ErrorCode2
        /// gives the failing rule: 1 null name, 2 name over 20 chars, 3 zero length, 4 bad order, 5
        /// bad unique flag, 6 bad sort order, 9 odd length for a Unicode key, 10 bad numeric
        /// length. Fields are assigned as checks pass, so a throw can leave the object partly
        /// updated. Returns 0 on success.
        /// </summary>
        public int Set(string inKeyName, int inKeyPos, int inKeyLen, keyType_EN inKeyType, byte inKeyOrder, byte inKeyUniqueFlg, int inSrtKeyPos, int inSrtKeyLen, keyType_EN inSrtKeyType, byte inSrtKeyOrder)
        {
            if ((inKeyName == null))
            {
                PrivaDorException engEx = new PrivaDorException("キー名が空です。");
                engEx.ErrorCode = 0xbb9;
                engEx.ErrorCode2 = 0x1;
                throw engEx;
            }
            else
            {
                // Exactly 20 characters is accepted, and 21 throws code 2.
                if ((inKeyName.Length > 20))
                {
                    PrivaDorException engEx = new PrivaDorException("キー名が長すぎます。");
                    engEx.ErrorCode = 0xbb9;
                    engEx.ErrorCode2 = 0x2;
                    throw engEx;
                }
            }

            this.KeyName = string.Copy(inKeyName);
            this.KeyPos = inKeyPos;
            // Only zero is rejected here, so a negative length passes this test.
            if ((inKeyLen == 0))
            {
                PrivaDorException engEx = new PrivaDorException("キー長が0です。");
                engEx.ErrorCode = 0xbb9;
                engEx.ErrorCode2 = 0x3;
                throw engEx;
            }

            this.KeyLen = inKeyLen;
            this.KeyType = inKeyType;
            // The order byte is tested before the unique flag, and the flag before the sort order,
            // so a call with several bad values reports the first in that sequence. For example, a
            // bad order and a bad flag together give code 4.
            switch (inKeyOrder)
            {
                case 0x41:
                case 0x44:
                    this.KeyOrder = inKeyOrder;
                    switch (inKeyUniqueFlg)
                    {
                        case 0x0:
                        case 0xff:
                            this.KeyUniqueFlg = inKeyUniqueFlg;
                            this.SrtKeyPos = inSrtKeyPos;
                            this.SrtKeyLen = inSrtKeyLen;
                            this.SrtKeyType = inSrtKeyType;
                            // The sort order is checked only when inSrtKeyLen is non-zero. A Srt
                            // length of 0 with order 0x00 is stored as is, while a Srt length of 5
                            // with order 0x00 throws code 6.
                            if (((inSrtKeyLen != 0) && (inSrtKeyOrder != 0x41)) && (inSrtKeyOrder != 0x44))
                            {
                                PrivaDorException engEx = new PrivaDorException("ソートキー順序が不正です。");
                                engEx.ErrorCode = 0xbb9;
                                engEx.ErrorCode2 = 0x6;
                                throw engEx;
                            }

                            this.SrtKeyOrder = inSrtKeyOrder;
                            if ((inKeyPos + inKeyLen) > int.MaxValue)
                            {
                                PrivaDorException engEx = new PrivaDorException("キー位置が不正です。");
                                engEx.ErrorCode = 0xbb9;
                                engEx.ErrorCode2 = 0x7;
                                throw engEx;
                            }

                            if ((inSrtKeyPos + inSrtKeyLen) > int.MaxValue)
                            {
                                PrivaDorException engEx = new PrivaDorException("ソートキー位置が不正です。");
                                engEx.ErrorCode = 0xbb9;
                                engEx.ErrorCode2 = 0x8;
                                throw engEx;
                            }

                            // The type-specific length rules run last, after every field has
                            // already been stored.
                            switch (inKeyType)
                            {
                                case keyType_EN.ISKEY_UNICODE:
                                    // A Unicode key needs an even byte length. For example, 10 is
                                    // accepted and 9 throws code 9.
                                    if ((inKeyLen % 2) == 1)
                                    {
                                        PrivaDorException engEx = new PrivaDorException("キー長が不正です(UNICODE char)。");
                                        engEx.ErrorCode = 0xbb9;
                                        engEx.ErrorCode2 = 0x9;
                                        throw engEx;
                                    }

                                    break;
                                case keyType_EN.ISKEY_SNUM:
                                case keyType_EN.ISKEY_USNUM:
                                    // Signed and unsigned numbers allow only the integer widths 1, 2, 4 or 8
                                    // bytes.
                                    if (inKeyLen == 1 || inKeyLen == 2 || inKeyLen == 4 || inKeyLen == 8)
                                    {
                                        break;
                                    }
                                    PrivaDorException engKeyLen = new PrivaDorException("キー長が不正です(numeric)。");
                                    engKeyLen.ErrorCode = 0xbb9;
                                    engKeyLen.ErrorCode2 = 0xa;
                                    throw engKeyLen;
                                // Any other key type accepts any non-zero length, for example 3
                                // bytes.
                                default:
                                    break;
                            }
                            return 0;
                        default:
                            {
                                PrivaDorException engEx = new PrivaDorException("ユニークキーフラグが不正です。");
                                engEx.ErrorCode = 0xbb9;
                                engEx.ErrorCode2 = 0x5;
                                throw engEx;
                            }
                    }
                default:
                    {
                        PrivaDorException engEx = new PrivaDorException("キー順序が不正です。");
                        engEx.ErrorCode = 0xbb9;
                        engEx.ErrorCode2 = 0x4;
                        throw engEx;
                    }
            }
        }

        /// <summary>
        /// 59 is the sum of the fixed-width fields Write emits (40 name + 4 + 4 + 1 + 1 + 4 + 4 +
        /// 1), and each of the two type fields adds sizeof(keyType_EN). Write always emits the
        /// types as 4-byte integers, so with a 4-byte enum this equals the 67 bytes actually
        /// written and read.
        /// </summary>
        public static int Length()
        {
            unsafe
            {
                return unchecked(((sizeof(keyType_EN) * 2) + 59));
            }
        }

        public int Read(byte[] inBuff, int offset)
        {
            // These three argument checks throw codes 1 to 3 directly; only failures inside the
            // try below are wrapped.
            if ((inBuff == null))
            {
                PrivaDorException engEx = new PrivaDorException("読み取り領域が空です。");
                engEx.ErrorCode = 0xbba;
                engEx.ErrorCode2 = 0x1;
                throw engEx;
            }
            else
            {
                if ((offset < 0))
                {
                    PrivaDorException engEx = new PrivaDorException("オフセット値が不正です。");
                    engEx.ErrorCode = 0xbba;
                    engEx.ErrorCode2 = 0x2;
                    throw engEx;
                }
            }

            unsafe
            {
                // At least Length() bytes must remain after offset. With a 4-byte enum, a 100-byte
                // buffer at offset 40 leaves 60 bytes and throws code 3, while offset 33 leaves
                // exactly 67 and passes.
                if ((inBuff.Length - offset) < unchecked(((sizeof(keyType_EN) * 2) + 59)))
                {
                    PrivaDorException engEx = new PrivaDorException("読み取り領域が小さすぎます。");
                    engEx.ErrorCode = 0xbba;
                    engEx.ErrorCode2 = 0x3;
                    throw engEx;
                }
            }

            // Every exception in this block is caught below and rethrown as code 9 with the
            // original as inner exception. That includes the PrivaDorExceptions thrown for bad
            // type, order or flag values, so their specific codes 4 to 8 appear only on
            // InnerException.
            try
            {
                // The name is read as 20 characters from the 40-byte name field, without the
                // padding, so that it passes Set again when the key info is copied.
                this.KeyName = SyriVan.ArrayToString(inBuff, offset, 40).TrimEnd('\0');
                offset = (offset + 40);
                // Fields are assigned straight from the buffer without Set, so zero or negative
                // lengths, numeric widths and odd Unicode lengths are not checked. Fields already
                // read stay changed if a later check throws.
                this.KeyPos = SyriVan.ArrayToInt32(inBuff, offset);
                offset = (offset + 4);
                this.KeyLen = SyriVan.ArrayToInt32(inBuff, offset);
                offset = (offset + 4);
                int keyTypeValue = SyriVan.ArrayToInt32(inBuff, offset);
                // Only integer values 0 to 4 are accepted, so 5 or -1 throws code 4.
                if ((keyTypeValue < 0) || (keyTypeValue > 4))
                {
                    PrivaDorException engEx = new PrivaDorException("キータイプが不正です。");
                    engEx.ErrorCode = 0xbba;
                    engEx.ErrorCode2 = 0x4;
                    throw engEx;
                }

                this.KeyType = ((keyType_EN)(keyTypeValue));
                offset = (offset + 4);
                byte keyOrderValue = inBuff[offset];
                this.KeyOrder = keyOrderValue;
                // Besides the 0x41 and 0x44 that Set accepts, Read also takes 0x20. The byte is
                // stored before this test, so a rejected value still stays in KeyOrder.
                switch (keyOrderValue)
                {
                    case 0x41:
                    case 0x44:
                    case 0x20:
                        offset = (offset + 1);
                        byte uniqueFlgValue = inBuff[offset];
                        this.KeyUniqueFlg = uniqueFlgValue;
                        switch (uniqueFlgValue)
                        {
                            case 0x0:
                            case 0xff:
                                offset = (offset + 1);
                                this.SrtKeyPos = SyriVan.ArrayToInt32(inBuff, offset);
                                offset = (offset + 4);
                                this.SrtKeyLen = SyriVan.ArrayToInt32(inBuff, offset);
                                offset = (offset + 4);
                                int srtKeyTypeValue = SyriVan.ArrayToInt32(inBuff, offset);
                                if ((srtKeyTypeValue < 0) || (srtKeyTypeValue > 4))
                                {
                                    PrivaDorException engEx = new PrivaDorException("ソートキータイプが不正です。");
                                    engEx.ErrorCode = 0xbba;
                                    engEx.ErrorCode2 = 0x7;
                                    throw engEx;
                                }

                                this.SrtKeyType = ((keyType_EN)(srtKeyTypeValue));
                                offset = (offset + 4);
                                // As in Set, the sort order is checked only when a sort key
                                // length is given. With SrtKeyLen 0, any order byte is taken.
                                byte srtKeyOrderValue = inBuff[offset];
                                this.SrtKeyOrder = srtKeyOrderValue;
                                switch (srtKeyOrderValue)
                                {
                                    case 0x41:
                                    case 0x44:
                                    case 0x20:
                                        offset = (offset + 1);
                                        break;
                                    default:
                                        if (this.SrtKeyLen == 0)
                                        {
                                            offset = (offset + 1);
                                            break;
                                        }
                                        {
                                            PrivaDorException engEx = new PrivaDorException("ソートキー順序が不正です。");
                                            engEx.ErrorCode = 0xbba;
                                            engEx.ErrorCode2 = 0x8;
                                            throw engEx;
                                        }
                                }
                                break;
                            default:
                                {
                                    PrivaDorException engEx = new PrivaDorException("ユニークキーフラグが不正です。");
                                    engEx.ErrorCode = 0xbba;
                                    engEx.ErrorCode2 = 0x6;
                                    throw engEx;
                                }
                        }
                        break;
                    default:
                        {
                            PrivaDorException engEx = new PrivaDorException("キー順序が不正です。");
                            engEx.ErrorCode = 0xbba;
                            engEx.ErrorCode2 = 0x5;
                            throw engEx;
                        }
                }
            }
            catch (Exception ex)
            {
                PrivaDorException engEx = new PrivaDorException("キー情報設定に失敗しました。", ex);
                engEx.ErrorCode = 0xbba;
                engEx.ErrorCode2 = 0x9;
                throw engEx;
            }
            // offset now points just past the 67 bytes consumed, so a record read from offset 10
            // returns 77.
            return offset;
        }

        /// <summary>
        /// Writes the stored fields in the same order Read parses them, without validating their
        /// values, and returns the offset past the 67 bytes written.
        /// </summary>
        public int Write(byte[] otBuff, int offset)
        {
            if ((otBuff == null))
            {
                PrivaDorException engEx = new PrivaDorException("書込領域が空です。");
                engEx.ErrorCode = 0xbbb;
                engEx.ErrorCode2 = 0x1;
                throw engEx;
            }
            else
            {
                if ((offset < 0))
                {
                    PrivaDorException engEx = new PrivaDorException("オフセット値が不正です。");
                    engEx.ErrorCode = 0xbbb;
                    engEx.ErrorCode2 = 0x2;
                    throw engEx;
                }
            }

            unsafe
            {
                // Same bound as Read: Length() bytes must fit after offset, or code 3 is thrown
                // before anything is written.
                if ((otBuff.Length - offset) < unchecked(((sizeof(keyType_EN) * 2) + 59)))
                {
                    PrivaDorException engEx = new PrivaDorException("書込領域が小さすぎます。");
                    engEx.ErrorCode = 0xbbb;
                    engEx.ErrorCode2 = 0x3;
                    throw engEx;
                }
            }

            // Any failure while writing, such as one raised by the SyriVan helpers, is rethrown as
            // ErrorCode 0xbbb, ErrorCode2 4, with the original as inner exception. Bytes already
            // written stay in otBuff.
            try
            {
                // The name is written as up to 20 characters, the whole 40-byte field. The cursor always
                // moves 40 bytes whatever the name length.
                SyriVan.StringToArray(this.KeyName, otBuff, offset, 40);
                offset = (offset + 40);
                SyriVan.Int32ToArray(this.KeyPos, otBuff, offset);
                offset = (offset + 4);
                SyriVan.Int32ToArray(this.KeyLen, otBuff, offset);
                offset = (offset + 4);
                // Each type is written as the 4-byte integer of its numeric value, which Read
                // later requires to be between 0 and 4.
                SyriVan.Int32ToArray(((int)(this.KeyType)), otBuff, offset);
                offset = (offset + 4);
                // The order and flag bytes are written exactly as stored, so values Set would
                // reject, such as a 0x20 loaded by Read, round-trip unchanged.
                otBuff[offset] = this.KeyOrder;
                offset = (offset + 1);
                otBuff[offset] = this.KeyUniqueFlg;
                offset = (offset + 1);
                SyriVan.Int32ToArray(this.SrtKeyPos, otBuff, offset);
                offset = (offset + 4);
                SyriVan.Int32ToArray(this.SrtKeyLen, otBuff, offset);
                offset = (offset + 4);
                SyriVan.Int32ToArray(((int)(this.SrtKeyType)), otBuff, offset);
                offset = (offset + 4);
                otBuff[offset] = this.SrtKeyOrder;
                offset = (offset + 1);
            }
            catch (Exception ex)
            {
                PrivaDorException engEx = new PrivaDorException("キー情報出力に失敗しました。", ex);
                engEx.ErrorCode = 0xbbb;
                engEx.ErrorCode2 = 0x4;
                throw engEx;
            }
            return offset;
        }

        private void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
