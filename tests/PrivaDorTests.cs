/*
 * xUnit tests for PrivaDor's FIsam indexed files. Every test instance works in its own new temp
 * folder and deletes it with its contents when disposed. Most tests build a 36-byte customer file
 * with three indexes and add Row values. Check then compares forward and backward walks and key
 * lookups on each index with a LINQ-sorted model of the same rows. The other tests cover header
 * getters after a reopen, the KeyInfo block layout, error codes, and updates and deletes that
 * reshape the index trees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PrivaDor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// IDisposable lets the runner remove the folder after every test, pass or fail.
    /// </summary>
    public class PrivaDorTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so no two instances share a folder.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "pdtest_" + Guid.NewGuid().ToString("N"));

        public PrivaDorTests() { Directory.CreateDirectory(Dir); }

        /// <summary>
        /// The recursive delete also removes the .fis and .fsNN files the test made.
        /// </summary>
        public void Dispose() { Directory.Delete(Dir, true); }

        // 40-byte record: name (0, 20, Unicode) and age (20, 4, int).
        private static DataRecord Rec(string name, int age)
        {
            // 20 bytes hold 10 UTF-16 characters of name, and the age sits at byte 20. Unused
            // bytes stay zero, which Name trims back off.
            byte[] data = new byte[40];
            Encoding.Unicode.GetBytes(name).CopyTo(data, 0);
            SyriVan.Int32ToArray(age).CopyTo(data, 20);
            DataRecord rec = new DataRecord();
            rec.setData(data, data.Length);
            return rec;
        }

        private static string Name(DataRecord rec)
        {
            return Encoding.Unicode.GetString(rec.getData(null), 0, 20).TrimEnd('\0');
        }

        [Fact]
        public void MainKeyFileAddsAndReadsRecords()
        {
            string path = Path.Combine(Dir, "cust.fis");
            using (FIsam file = new FIsam())
            {
                // A single-index file: the NAME key covers bytes 0 to 19 and has no sort key.
                file.Create(path, "CUST", new KeyInfo("NAME", 0, 20, keyType_EN.ISKEY_UNICODE, 0x41, 0xff, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41), "users", 4096, null);
                foreach (string n in new[] { "Tanaka", "Abe", "Mori" })
                {
                    DataRecord rec = Rec(n, 30);
                    rec.setParentFile(file);
                    file.AddRecord(rec);
                }
                // A copy of a new record has no data, and a record read as its header only
                // takes data.
                DataRecord empty = new DataRecord(new DataRecord());
                Assert.Equal(0, empty.getDataLength());
                DataRecord head = new DataRecord(SyriVan.Int32ToArray(40, new byte[46]), file, FIsam.Length(), true, 1, null);
                head.setData(Rec("Kudo", 20).getData(null), 40);
                Assert.Equal("Kudo", Name(head));
                // Close runs before the using block's Dispose, so the reopen below reads a
                // finished file.
                file.Close();
            }
            using (FIsam file = new FIsam(path, 4096, IsamOpenMode.READ_ONLY))
            {
                Assert.Equal(3u, file.getRecCnt());
                // The lookup key is "Mori" padded with '\0' to the full 20-byte key length. The
                // other tests look up with keys shorter than the key, such as 6 bytes for "C03".
                Assert.Equal("Mori", Name(file.ReadRecord(Encoding.Unicode.GetBytes("Mori".PadRight(10, '\0')), 1)));
                // Index 1 walks names in order, so Abe comes before Mori, with Tanaka last.
                DataRecord r = file.FirstRecord(1);
                Assert.Equal("Abe", Name(r));
                r = file.NextRecord(r);
                Assert.Equal("Mori", Name(r));
            }
        }

        // Customer file: index 1 CUSTOMERCODE (0, 12, Unicode, sort key AGE), index 2 NAME
        // (12, 20, Unicode, duplicates, no sort key), index 3 AGE (32, 4, int, duplicates,
        // sort key NAME compared as bytes). A record is 36 bytes plus Extra filler bytes.
        private class Row
        {
            /// <summary>
            /// Extra adds zero bytes after the 36 used bytes, to test longer records.
            /// </summary>
            public string Code, Name; public int Age, Extra;
            public Row(string code, string name, int age, int extra = 0) { Code = code; Name = name; Age = age; Extra = extra; }
            /// <summary>
            /// Matches the text Show builds, length included, so the model rows and the read
            /// records compare as strings.
            /// </summary>
            public override string ToString() { return Code + "/" + Name + "/" + Age + "/" + (36 + Extra); }
        }

        private string CustPath { get { return Path.Combine(Dir, "cust.fis"); } }

        private FIsam CreateCustomers(string path = null)
        {
            FIsam f = new FIsam();
            // Index 1 is the code with age as its sort key, index 2 is the name with no sort key,
            // and index 3 is the age with the name as a byte-compared sort key.
            f.Create(path ?? CustPath, "CUST", new KeyInfo("CUSTOMERCODE", 0, 12, keyType_EN.ISKEY_UNICODE, 0x41, 0xff, 32, 4, keyType_EN.ISKEY_SNUM, 0x41), "users", 4096, null);
            f.CreateSubIndex(new KeyInfo("NAME", 12, 20, keyType_EN.ISKEY_UNICODE, 0x41, 0x00, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41));
            f.CreateSubIndex(new KeyInfo("AGE", 32, 4, keyType_EN.ISKEY_SNUM, 0x41, 0x00, 12, 20, keyType_EN.ISKEY_BYTE, 0x41));
            return f;
        }

        private static FIsam Reopen(FIsam f, string path, IsamOpenMode mode)
        {
            // The old object is closed and disposed before a new FIsam opens the same path in the
            // given mode.
            f.Close();
            f.Dispose();
            return new FIsam(path, 4096, mode);
        }

        private static byte[] Data(Row r)
        {
            // The code takes bytes 0 to 11 (6 characters), the name bytes 12 to 31 (10 characters)
            // and the age bytes 32 to 35. Longer text would overrun its field.
            byte[] data = new byte[36 + r.Extra];
            Encoding.Unicode.GetBytes(r.Code).CopyTo(data, 0);
            Encoding.Unicode.GetBytes(r.Name).CopyTo(data, 12);
            SyriVan.Int32ToArray(r.Age).CopyTo(data, 32);
            return data;
        }

        private static void Add(FIsam f, params Row[] rows)
        {
            foreach (Row r in rows)
            {
                DataRecord rec = new DataRecord();
                byte[] data = Data(r);
                rec.setData(data, data.Length);
                f.AddRecord(rec);
            }
        }

        private static string Str(byte[] d, int pos, int len) { return Encoding.Unicode.GetString(d, pos, len).TrimEnd('\0'); }

        private static string Show(DataRecord rec)
        {
            byte[] d = rec.getData(null);
            // Reads the age back with BitConverter, so Check passing shows it agrees with how
            // SyriVan.Int32ToArray wrote it.
            return Str(d, 0, 12) + "/" + Str(d, 12, 20) + "/" + BitConverter.ToInt32(d, 32) + "/" + rec.getDataLength();
        }

        private static byte[] Key(Row r, int idx)
        {
            // Lookup keys are the unpadded text bytes or the 4 BitConverter bytes, so a text key
            // is usually shorter than its key field.
            return idx == 1 ? Encoding.Unicode.GetBytes(r.Code) : idx == 2 ? Encoding.Unicode.GetBytes(r.Name) : BitConverter.GetBytes(r.Age);
        }

        // Rows in insertion order; a stable sort gives each index's order, duplicates of NAME
        // staying in insertion order.
        private static List<Row> Ordered(Row[] rows, int idx)
        {
            // The model compares code and name in upper case, since the Unicode keys match
            // "yamada" to "Yamada". OrderBy is stable, so equal names on index 2 keep insertion
            // order. Index 3 breaks age ties by ordinal name.
            if (idx == 1) return rows.OrderBy(r => r.Code.ToUpperInvariant(), StringComparer.Ordinal).ThenBy(r => r.Age).ToList();
            if (idx == 2) return rows.OrderBy(r => r.Name.ToUpperInvariant(), StringComparer.Ordinal).ToList();
            return rows.OrderBy(r => r.Age).ThenBy(r => r.Name, StringComparer.Ordinal).ToList();
        }

        // Every index walks to exactly these rows both ways and finds each row's key at the
        // head of its key group.
        private static void Check(FIsam f, params Row[] rows)
        {
            // The record count must match before any walk.
            Assert.Equal((uint)rows.Length, f.getRecCnt());
            for (int idx = 1; idx <= 3; idx++)
            {
                List<Row> exp = Ordered(rows, idx);
                List<string> fw = new List<string>(), bw = new List<string>();
                for (DataRecord r = f.FirstRecord(idx); r != null; r = f.NextRecord(r)) fw.Add(Show(r));
                // The backward walk inserts at the front, so bw ends in forward order and must
                // equal fw.
                for (DataRecord r = f.LastRecord(idx); r != null; r = f.PrevRecord(r)) bw.Insert(0, Show(r));
                Assert.Equal(exp.Select(r => r.ToString()).ToList(), fw);
                Assert.Equal(fw, bw);
                foreach (Row row in rows)
                {
                    // A lookup must return the first model row with equal key bytes. For example,
                    // with four rows of age 30, looking up 30 gives the one whose name sorts
                    // first.
                    DataRecord hit = f.ReadRecord(Key(row, idx), idx);
                    Assert.NotNull(hit);
                    Assert.Equal(exp.First(e => Key(e, idx).SequenceEqual(Key(row, idx))).ToString(), Show(hit));
                }
            }
        }

        private static void Gone(FIsam f, Row r, params int[] idxs)
        {
            // Every listed index must find nothing for the row's old key.
            foreach (int idx in idxs) Assert.Null(f.ReadRecord(Key(r, idx), idx));
        }

        [Fact]
        public void CreateWithSubIndexesAndReopenReadOnlyAndReadWrite()
        {
            Row a = new Row("C02", "Tanaka", 40), b = new Row("C01", "Abe", 30), c = new Row("C03", "Mori", 50);
            FIsam f = CreateCustomers();
            Add(f, a, b);
            // The first reopen is read-only, and the index count of 3 shows the sub-indexes were
            // found again.
            f = Reopen(f, CustPath, IsamOpenMode.READ_ONLY);
            Assert.Equal(3, f.getIdxCnt());
            Check(f, a, b);
            f = Reopen(f, CustPath, IsamOpenMode.READ_WRITE);
            Add(f, c);
            Check(f, a, b, c);
            f = Reopen(f, CustPath, IsamOpenMode.READ_ONLY);
            Check(f, a, b, c);
            f.Dispose();
            // A bare file name keeps the sub-index files beside the data file.
            string cwd = Directory.GetCurrentDirectory();
            // With a bare file name and the current directory set to Dir, the sub-index files must
            // appear in Dir. The old directory is put back in finally, even on failure.
            Directory.SetCurrentDirectory(Dir);
            try
            {
                f = Reopen(CreateCustomers("bare.fis"), "bare.fis", IsamOpenMode.READ_ONLY);
                Assert.Equal(3, f.getIdxCnt());
                f.Dispose();
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            Assert.True(File.Exists(Path.Combine(Dir, "bare.fs03")));
        }

        [Fact]
        public void AddAndReadByKeyOnEveryIndex()
        {
            // The rows are added out of key order on every index.
            Row[] rows = { new Row("C05", "Mori", 40), new Row("C02", "Abe", 30), new Row("C08", "Yamada", 60), new Row("C01", "Sato", 20), new Row("C09", "Kato", 50) };
            using (FIsam f = CreateCustomers())
            {
                Add(f, rows);
                Check(f, rows);
                // A lower-case key shorter than the field finds "Yamada".
                Assert.Equal("C08/Yamada/60/36", Show(f.ReadRecord(Encoding.Unicode.GetBytes("yamada"), 2)));
                Assert.Equal("C01/Sato/20/36", Show(f.ReadRecord(BitConverter.GetBytes(20), 3)));
                // Keys that are not there give null, not an exception, on every key type.
                Assert.Null(f.ReadRecord(Encoding.Unicode.GetBytes("C03"), 1));
                Assert.Null(f.ReadRecord(Encoding.Unicode.GetBytes("Ueda"), 2));
                Assert.Null(f.ReadRecord(BitConverter.GetBytes(35), 3));
            }
        }

        [Fact]
        public void SubIndexWalksDuplicatesInSortKeyOrderBothWays()
        {
            // Same age, sort key NAME compared as bytes: every byte counts ("Ax" before "Ay").
            Row[] rows = { new Row("C01", "Ay", 30), new Row("C02", "B", 30), new Row("C03", "Ax", 30), new Row("C04", "Axe", 30), new Row("C05", "Old", 70), new Row("C06", "Kid", 10) };
            using (FIsam f = CreateCustomers())
            {
                Add(f, rows);
                Check(f, rows);
                List<string> names = new List<string>();
                // Walking index 3 backward gives Old, then the age-30 group reversed, then Kid.
                for (DataRecord r = f.LastRecord(3); r != null; r = f.PrevRecord(r)) names.Add(Str(r.getData(null), 12, 20));
                Assert.Equal(new[] { "Old", "B", "Ay", "Axe", "Ax", "Kid" }, names);
                // The lookup for 30 returns the head of the group, Ax.
                Assert.Equal("C03/Ax/30/36", Show(f.ReadRecord(BitConverter.GetBytes(30), 3)));
            }
        }

        [Fact]
        public void ReadRecordWordsSearchesPrefixFoldingCaseAndAccents()
        {
            Row[] rows = { new Row("C01", "Bravo", 30), new Row("c02", "Álvarez", 40), new Row("C03", "alonso", 50), new Row("D01", "Ðora", 60), new Row("C04", "Dario", 70), new Row("E01", "O Neil", 80) };
            // A null result stays null, so a search with no hits is told apart from an empty list.
            Func<List<DataRecord>, string> codes = l => l == null ? null : string.Join(",", l.Select(r => Str(r.getData(null), 0, 12)));
            using (FIsam f = CreateCustomers())
            {
                Add(f, rows);
                // "AL" finds alonso and Álvarez, with case and accent ignored. They come in index
                // order, and ALONSO sorts before ALVAREZ, so C03 comes before c02.
                Assert.Equal("C03,c02", codes(f.ReadRecordWords("AL", 2)));
                // Ðora folds to D, so "d" finds Dario and Ðora in that order.
                Assert.Equal("C04,D01", codes(f.ReadRecordWords("d", 2)));
                // On the code index, "c" finds C01 through C04 whatever their case, but not D01 or
                // E01.
                Assert.Equal("C01,c02,C03,C04", codes(f.ReadRecordWords("c", 1)));
                Assert.Equal("D01", codes(f.ReadRecordWords("d0", 1)));
                // No hit gives null.
                Assert.Null(f.ReadRecordWords("Z", 2));
                // Spaces and apostrophes are left out of the prefix.
                Assert.Equal("E01", codes(f.ReadRecordWords("o'n", 2)));
                Assert.Equal("D01", codes(f.ReadRecordWords("D 0", 1)));
            }
            // A descending index is searched in its own order.
            using (FIsam f = new FIsam())
            {
                // Order 0x44 on both indexes turns every result list around: "AL" now gives c02
                // before C03.
                f.Create(Path.Combine(Dir, "desc.fis"), "DESC", new KeyInfo("CUSTOMERCODE", 0, 12, keyType_EN.ISKEY_UNICODE, 0x44, 0xff, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41), "users", 4096, null);
                f.CreateSubIndex(new KeyInfo("NAME", 12, 20, keyType_EN.ISKEY_UNICODE, 0x44, 0x00, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41));
                Add(f, rows);
                Assert.Equal("c02,C03", codes(f.ReadRecordWords("AL", 2)));
                Assert.Equal("C04,C03,c02,C01", codes(f.ReadRecordWords("c", 1)));
                Assert.Equal("E01", codes(f.ReadRecordWords("E", 1)));
            }
        }

        [Fact]
        public void HeaderGettersAfterReopenAndSetUserInfo()
        {
            FIsam f = CreateCustomers();
            Add(f, new Row("C01", "Abe", 30), new Row("C02", "Sato", 40, 10));
            // The user info is set after the records and must survive the reopen.
            f.setUserInfo("owner: sales");
            f = Reopen(f, CustPath, IsamOpenMode.READ_ONLY);
            Assert.Equal("CUST", f.getFID(null).TrimEnd('\0'));
            Assert.Equal("owner: sales", f.getUserInfo(null).TrimEnd('\0'));
            // A non-null argument gets the same values.
            Assert.Equal(new[] { f.getFID(null), f.getVersion(null), f.getUserInfo(null), f.getFilePath(null) }, new[] { f.getFID(""), f.getVersion("x"), f.getUserInfo(""), f.getFilePath("") });
            // Two records and no deletions: record, all-record and key counts are 2 and the
            // deleted count is 0.
            Assert.Equal(new uint[] { 2, 2, 2, 0 }, new[] { f.getRecCnt(), f.getAllRecCnt(), f.getKeyCnt(), f.getDelRecCnt() });
            // Max length 46 is 36 plus Extra 10, and min length 36 is the other row.
            Assert.Equal(new[] { 46, 36, 3 }, new[] { f.getRecMaxLen(), f.getRecMinLen(), f.getIdxCnt() });
            string[] names = { "CUSTOMERCODE", "NAME", "AGE" };
            for (int i = 1; i <= 3; i++)
            {
                Assert.Equal(names[i - 1], f.getKeyName(i, null).TrimEnd('\0'));
                Assert.Equal(names[i - 1], f.getKeyName(i, "").TrimEnd('\0'));
                // Index numbers are 1-based and found by key name.
                Assert.Equal(i, f.getIdxNum(names[i - 1]));
            }
            Assert.Equal(new[] { 0, 12, 12, 20, 32, 4 }, new[] { f.getKeyPos(1), f.getKeyLen(1), f.getKeyPos(2), f.getKeyLen(2), f.getKeyPos(3), f.getKeyLen(3) });
            Assert.Equal(new[] { 32, 4, 0, 0, 12, 20 }, new[] { f.getSrtKeyPos(1), f.getSrtKeyLen(1), f.getSrtKeyPos(2), f.getSrtKeyLen(2), f.getSrtKeyPos(3), f.getSrtKeyLen(3) });
            Assert.Equal(new[] { keyType_EN.ISKEY_UNICODE, keyType_EN.ISKEY_UNICODE, keyType_EN.ISKEY_SNUM }, new[] { f.getKeyType(1), f.getKeyType(2), f.getKeyType(3) });
            Assert.Equal(new[] { keyType_EN.ISKEY_SNUM, keyType_EN.ISKEY_BYTE }, new[] { f.getSrtKeyType(1), f.getSrtKeyType(3) });
            // The order and unique flag read back as given at create. Only index 3 has a sort-key
            // order to check.
            Assert.Equal(new byte[] { 0x41, 0xff, 0x41, 0x00, 0x41, 0x00, 0x41 }, new[] { f.getKeyOrder(1), f.getKeyUniqueFlg(1), f.getKeyOrder(2), f.getKeyUniqueFlg(2), f.getKeyOrder(3), f.getKeyUniqueFlg(3), f.getSrtKeyOrder(3) });
            f.Dispose();
        }

        [Fact]
        public void KeyInfoBlockReadsBackWhatSetTookAndRefusesBadTypes()
        {
            // Layout: name 0-39, position 40, length 44, type 48, order 52, unique 53, sort key
            // position 54, length 58, type 62, order 66.
            byte[] block = new byte[KeyInfo.Length()];
            new KeyInfo("NAME", 12, 20, keyType_EN.ISKEY_UNICODE, 0x41, 0x00, 0, 0, keyType_EN.ISKEY_UNICODE, 0x00).Write(block, 0);
            KeyInfo k = new KeyInfo();
            // Read returns the bytes it used: the last field, the sort-key order, is 1 byte at
            // offset 66, so 67.
            Assert.Equal(67, k.Read(block, 0));
            // The sort-key length and order come back as the 0 values given.
            Assert.Equal(new[] { 12, 20, 0, 0 }, new[] { k.getKeyPos(), k.getKeyLen(), k.getSrtKeyLen(), k.getSrtKeyOrder() });
            // Writes -1 or 5 over the key type at offset 48 and the sort-key type at offset 62.
            // Each value must be refused, with an inner error code of 4 or 7 depending on the
            // field.
            foreach (int at in new[] { 48, 62 })
                foreach (int type in new[] { -1, 5 })
                {
                    byte[] bad = (byte[])block.Clone();
                    SyriVan.Int32ToArray(type, bad, at);
                    PrivaDorException e = Assert.Throws<PrivaDorException>(() => new KeyInfo().Read(bad, 0));
                    Assert.Equal(at == 48 ? 4 : 7, ((PrivaDorException)e.InnerException).ErrorCode2);
                }
        }

        [Fact]
        public void ErrorPathsRefuseWithoutHarm()
        {
            Row a = new Row("C01", "Abe", 30), b = new Row("C02", "Sato", 40);
            FIsam f = CreateCustomers();
            Add(f, a);
            // Adding a sub-index to a file that already holds a record is refused with ErrorCode
            // 1003.
            Assert.Equal(1003, Assert.Throws<PrivaDorException>(() => f.CreateSubIndex(new KeyInfo("CITY", 0, 12, keyType_EN.ISKEY_UNICODE, 0x41, 0x00, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41))).ErrorCode);
            DataRecord shortRec = new DataRecord();
            shortRec.setData(new byte[30], 30);
            // A 30-byte record ends before the age field at bytes 32 to 35 and is refused with
            // code 3.
            Assert.Equal(3, Assert.Throws<PrivaDorException>(() => f.AddRecord(shortRec)).ErrorCode2);
            Add(f, b);
            // Index 4 is past the 3 indexes and gives code 2. Index 0 gives code 1, since
            // numbering starts at 1.
            Assert.Equal(2, Assert.Throws<PrivaDorException>(() => f.ReadRecord(Key(a, 1), 4)).ErrorCode2);
            Assert.Equal(1, Assert.Throws<PrivaDorException>(() => f.FirstRecord(0)).ErrorCode2);
            f = Reopen(f, CustPath, IsamOpenMode.READ_ONLY);
            Assert.Equal(3, f.getIdxCnt());
            // Adding to a read-only file gives code 5. The Check after it shows the refusals left
            // only a and b.
            Assert.Equal(5, Assert.Throws<PrivaDorException>(() => Add(f, new Row("C03", "Mori", 50))).ErrorCode2);
            Check(f, a, b);
            f.Dispose();
        }

        private static void Update(FIsam f, int idx, Row from, Row to)
        {
            // The record is read through the given index, so each update also tests finding it
            // that way. Its old contents are checked before the new data replaces them.
            DataRecord rec = f.ReadRecord(Key(from, idx), idx);
            Assert.Equal(from.ToString(), Show(rec));
            byte[] data = Data(to);
            rec.setData(data, data.Length);
            f.UpdateRecord(rec);
        }

        [Fact]
        public void UpdateKeepsEveryIndexRight()
        {
            Row a = new Row("C03", "Tanaka", 25), b = new Row("C01", "Abe", 40), c = new Row("C04", "Mori", 30), d = new Row("C02", "Sato", 40);
            FIsam f = CreateCustomers();
            Add(f, a, b, c, d);
            // Into the root's main key group ahead of the root, read through index 2, and back.
            Row d0 = new Row("C03", "Sato", 20);
            Update(f, 2, d, d0);
            Check(f, a, b, c, d0);
            Update(f, 1, d0, d);
            Check(f, a, b, c, d);
            // Longer records with unchanged keys move to the end of the file: root, first, last.
            Row a1 = new Row("C03", "Tanaka", 25, 8), b1 = new Row("C01", "Abe", 40, 8), c1 = new Row("C04", "Mori", 30, 8);
            Update(f, 1, a, a1); Update(f, 1, b, b1); Update(f, 1, c, c1);
            Check(f, a1, b1, c1, d);
            // The main key of the last record: it becomes the first.
            Row c2 = new Row("C00", "Mori", 30, 8);
            // C00 sorts before C01, so c moves from last to first on index 1 and its old key C04
            // is gone.
            Update(f, 1, c1, c2);
            Check(f, a1, b1, c2, d);
            Gone(f, c1, 1);
            // A sub-index key of the root, read through that index.
            Row a2 = new Row("C03", "Yamada", 25, 8);
            Update(f, 2, a1, a2);
            Check(f, a2, b1, c2, d);
            Gone(f, a1, 2);
            // The int key (and the main sort key) of the root of index 3.
            Row a3 = new Row("C03", "Yamada", 60, 8);
            Update(f, 3, a2, a3);
            Check(f, a3, b1, c2, d);
            Gone(f, a2, 3);
            // Longer and renamed at once, read through index 2.
            Row d1 = new Row("C02", "Baba", 40, 20);
            Update(f, 2, d, d1);
            Check(f, a3, b1, c2, d1);
            Gone(f, d, 2);
            f = Reopen(f, CustPath, IsamOpenMode.READ_WRITE);
            Check(f, a3, b1, c2, d1);
            // Four adds plus four lengthened updates (a1, b1, c1 and d1) make 8 records in all.
            // The four old copies count as deleted and 4 stay live, while the same-length updates
            // added nothing.
            Assert.Equal(new uint[] { 4, 8, 4 }, new[] { f.getRecCnt(), f.getAllRecCnt(), f.getDelRecCnt() });
            f.Dispose();
        }

        private static void Delete(FIsam f, int idx, Row r)
        {
            // Deleting through different indexes checks that each index can find the record and
            // unlink it everywhere.
            DataRecord rec = f.ReadRecord(Key(r, idx), idx);
            Assert.Equal(r.ToString(), Show(rec));
            f.DeleteRecord(rec);
        }

        [Fact]
        public void DeleteKeepsEveryIndexRight()
        {
            // r is the root of every index and heads a group on each: C05 (x), Mori (x), 40 (y).
            Row r = new Row("C05", "Mori", 40), x = new Row("C05", "Mori", 41), y = new Row("C06", "Nomura", 40);
            Row leaf = new Row("C02", "Abe", 30), g = new Row("C09", "Ueda", 60);
            FIsam f = CreateCustomers();
            Add(f, r, x, y, leaf, g);
            Check(f, r, x, y, leaf, g);
            Delete(f, 2, leaf);
            Check(f, r, x, y, g);
            // The deleted leaf must be gone on all three indexes, not only the one it was read
            // through.
            Gone(f, leaf, 1, 2, 3);
            Delete(f, 1, r);
            Check(f, x, y, g);
            // x is now the root of indexes 1 and 2 with one child; then y is, on every index.
            Delete(f, 3, x);
            Check(f, y, g);
            Gone(f, x, 1, 2, 3);
            Delete(f, 2, y);
            Check(f, g);
            Gone(f, y, 1, 2, 3);
            f = Reopen(f, CustPath, IsamOpenMode.READ_WRITE);
            Check(f, g);
            // Five adds and four deletes leave 1 live record, 5 in all and 4 deleted. Deleted
            // records stay in the all-record count.
            Assert.Equal(new uint[] { 1, 5, 4 }, new[] { f.getRecCnt(), f.getAllRecCnt(), f.getDelRecCnt() });
            Add(f, leaf);
            Check(f, g, leaf);
            Delete(f, 1, g);
            Delete(f, 1, leaf);
            // After the last delete, every walk starts at null.
            Assert.Null(f.FirstRecord(2));
            Assert.Null(f.LastRecord(3));
            // Inner nodes of index 2 with two children whose key-order neighbour lies a level
            // further down: Mori's predecessor Fuji, then Tanaka's successor Ueda.
            Row[] t = { new Row("C01", "Mori", 10), new Row("C02", "Doi", 20), new Row("C03", "Tanaka", 30), new Row("C04", "Fuji", 40), new Row("C05", "Pak", 50), new Row("C06", "Ono", 60) };
            Add(f, t);
            Delete(f, 2, t[0]);
            Row rin = new Row("C07", "Rin", 70), uno = new Row("C08", "Uno", 80), ueda = new Row("C09", "Ueda", 90);
            Add(f, rin, uno, ueda);
            Check(f, t[1], t[2], t[3], t[4], t[5], rin, uno, ueda);
            Delete(f, 2, t[2]);
            Check(f, t[1], t[3], t[4], t[5], rin, uno, ueda);
            // Two children, with the list neighbour deeper down: C50 lifts its left subtree, C70
            // its right one. Equal names and ages keep the sub-indexes to one group.
            Row[] m = new[] { "C10", "C50", "C30", "C70", "C60", "C20", "C40", "C55", "C65", "C75", "C72" }.Select(c => new Row(c, "Mori", 40)).ToArray();
            Row[] kept = { t[1], t[3], t[4], t[5], rin, uno, ueda };
            // The first eight codes go in as C10, C50, C30, C70, C60, C20, C40 and C55 before C50
            // is deleted.
            Add(f, m.Take(8).ToArray());
            Delete(f, 1, m[1]);
            Check(f, kept.Concat(m.Take(8).Where(e => e != m[1])).ToArray());
            // C65, C75 and C72 are added before C70 is deleted.
            Add(f, m.Skip(8).ToArray());
            Delete(f, 1, m[3]);
            Check(f, kept.Concat(m.Where(e => e != m[1] && e != m[3])).ToArray());
            f.Dispose();
        }
    }
}
