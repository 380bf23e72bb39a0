/*
 * Checks the WDDatas record classes against real FIsam files made in a folder of their own for
 * each test. Each round-trip test builds an object and writes it through WriteAndRead, which
 * compares the bytes held by the object, by the file and by an object rebuilt from the read
 * record. It then updates the record, deletes it and checks the record count. The rejection test
 * passes records of the wrong length or kind to the constructors and checks both error codes. The
 * comparer tests sort small lists and check the order and when Compare gives zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaDor;
using WDDatas;
using Xunit;

namespace Tests
{
    public class WDDatasTests : IDisposable
    {
        /// <summary>
        /// Short aliases so the key definitions in each test fit on one line.
        /// </summary>
        private const keyType_EN U = keyType_EN.ISKEY_UNICODE, N = keyType_EN.ISKEY_SNUM, B = keyType_EN.ISKEY_BYTE;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a new GUID-named folder and
        /// the fixed file ids cannot collide between tests.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "wdtest_" + Guid.NewGuid().ToString("N"));

        public WDDatasTests() { Directory.CreateDirectory(Dir); }

        /// <summary>
        /// This runs after the test's using block has disposed its FIsam, so the recursive delete
        /// removes every file the test created.
        /// </summary>
        public void Dispose() { Directory.Delete(Dir, true); }

        // Ascending key that allows duplicates; a sort key when srtLen is not 0.
        private static KeyInfo Key(string name, int pos, int len, keyType_EN type, int srtPos = 0, int srtLen = 0)
        {
            // The type and the 0x41 byte are passed twice, once for the key and once for its sort
            // part, so both parts always share them.
            return new KeyInfo(name, pos, len, type, 0x41, 0x00, srtPos, srtLen, type, 0x41);
        }

        // A file open read-write: index 1 is main, 2.. are subs.
        private FIsam Create(string fid, KeyInfo main, params KeyInfo[] subs)
        {
            FIsam file = new FIsam();
            file.Create(Path.Combine(Dir, fid + ".fis"), fid, main, fid, 4096, null);
            // Sub indexes are numbered in the order given: Create("WORDA", WORD, WORDID, READ1,
            // READ2) makes WORDID index 2, READ1 index 3 and READ2 index 4, as the word test then
            // uses.
            foreach (KeyInfo k in subs) file.CreateSubIndex(k);
            return file;
        }

        /// <summary>
        /// Builds the key bytes for lookups on the numeric WORDID and SEGID keys, as in Id(7).
        /// </summary>
        private static byte[] Id(int id) { return SyriVan.Int32ToArray(id); }

        private static byte[] Text(string s) { return SyriVan.StringToArray(s, null, 0, 100); }

        /// <summary>
        /// ASCII gives one byte per character, so Code("01") and Code("02") written side by side
        /// match the 4-byte key Code("0102") on the B-type GROUP indexes.
        /// </summary>
        private static byte[] Code(string s) { return System.Text.Encoding.ASCII.GetBytes(s); }

        /// <summary>
        /// A zero-filled record with no parent file, used only to hand constructors a record of a
        /// chosen size.
        /// </summary>
        private static DataRecord Raw(int len)
        {
            DataRecord rec = new DataRecord();
            rec.setData(new byte[len], len);
            return rec;
        }

        // Writes obj (a new one is attached to the file first), reads it back by key, and checks
        // that the file and an object built from the read record hold the bytes written.
        private static T WriteAndRead<T>(FIsam file, T obj, byte[] key, int idx, Func<DataRecord, T> read) where T : WDRec
        {
            // Objects rebuilt from a read record are passed back in later calls, so the parent is
            // set only when none is present yet.
            if (obj.getRecord().getParentFile() == null) obj.getRecord().setParentFile(file);
            obj.Write();
            // The bytes are taken after Write, so the comparisons use what Write actually stored.
            byte[] written = obj.getRecord().getData(null);
            // A null result here would mean the written record is missing from that index.
            DataRecord rec = file.ReadRecord(key, idx);
            Assert.NotNull(rec);
            Assert.Equal(written, rec.getData(null));
            T back = read(rec);
            // This equality shows that the constructor keeps the record's bytes as read.
            Assert.Equal(written, back.getRecord().getData(null));
            return back;
        }

        /// <summary>
        /// Asserts the exact exception type and both codes, so an error of the right class with the
        /// wrong codes still fails.
        /// </summary>
        private static void Rejects(Action act, int code, int code2)
        {
            WDDatasException ex = Assert.Throws<WDDatasException>(act);
            Assert.Equal(code, ex.ErrorCode);
            Assert.Equal(code2, ex.ErrorCode2);
        }

        [Fact]
        public void WordIsWrittenReadUpdatedAndDeleted()
        {
            using (FIsam file = Create("WORDA", Key("WORD", 0, 100, U), Key("WORDID", 300, 4, N), Key("READ1", 100, 100, U), Key("READ2", 200, 100, U)))
            {
                WDWord word = new WDWord();
                // Each getter is checked with null and with a non-null argument; the stored text
                // comes back either way.
                Assert.Equal(new[] { "", "", "" }, new[] { word.getWord(null), word.getRead1(null), word.getRead2(null) });
                word.setWord("犬"); word.setRead1("いぬ"); word.setRead2("inu"); word.setWordID(7);
                Assert.Equal(new[] { "犬", "いぬ", "inu" }, new[] { word.getWord("x"), word.getRead1("x"), word.getRead2("x") });
                word.setReadPattern(1); word.setBaseFlg(true); word.setPractical(2); word.setPlurality(1);
                word.setGramatical(3); word.setSex(4); word.setType(5);
                // The word is read back on index 2, the WORDID key at offset 300, with Id(7).
                WDWord back = WriteAndRead(file, word, Id(7), 2, r => new WDWord(r));
                Assert.Equal("いぬ", back.getRead1(null));
                Assert.True(back.getBaseFlg());

                back.setRead1("けん");
                // After Read1 changes, a lookup by the new reading on index 3 finds the record,
                // the old reading no longer does, and the count stays 1, so the write updated the
                // record in place.
                back = WriteAndRead(file, back, Text("けん"), 3, r => new WDWord(r));
                Assert.Null(file.ReadRecord(Text("いぬ"), 3));
                Assert.Equal(1u, file.getRecCnt());

                // Delete must remove the entries from the main index and the sub index alike,
                // leaving the count at 0.
                back.Delete();
                Assert.Null(file.ReadRecord(Text("犬"), 1));
                Assert.Null(file.ReadRecord(Id(7), 2));
                Assert.Equal(0u, file.getRecCnt());
                file.Close();
            }
        }

        [Fact]
        public void MeanGroupsAreWrittenReadUpdatedAndDeletedOneByOne()
        {
            using (FIsam file = Create("MEANA", Key("WORDID", 0, 4, N), Key("GROUP", 12, 4, B)))
            {
                WDMean mean = new WDMean();
                mean.setWordID(7); mean.setMeanNo(1);
                // The group bytes land at offset 12 as "0102", which the GROUP sub index (index 2)
                // finds with Code("0102").
                mean.setGroup(0, Code("01"), Code("02"), 1);
                mean.setSpeech(2); mean.setRank(300); mean.setMean("動物"); mean.setExample("犬が吠える");
                WDMean back = WriteAndRead(file, mean, Code("0102"), 2, r => new WDMean(r));
                Assert.Equal(300, back.getRank());
                Assert.Equal("犬が吠える", back.getExample(null));

                // A 20-byte group record of the same meaning: alone it has no text.
                WDMean grp = new WDMean();
                grp.setWordID(7); grp.setMeanNo(1);
                grp.setGroup(1, Code("03"), Code("04"), 2);
                WDMean grpBack = WriteAndRead(file, grp, Code("0304"), 2, r => new WDMean(r));
                Assert.Equal("", grpBack.getMean(null));
                Assert.Equal("", grpBack.getExample(null));
                Assert.Equal(new[] { "", "" }, new[] { grpBack.getMean("x"), grpBack.getExample("x") });
                // Merging in the group it was read from adds nothing: the count stays 1.
                grpBack.MergeMean(grp);
                Assert.Equal(1, grpBack.MeanGroupCount());

                back.setMean("哺乳類");
                back = WriteAndRead(file, back, Code("0102"), 2, r => new WDMean(r));
                Assert.Equal("哺乳類", back.getMean(null));

                // Both records in one object: Delete(1) removes the group record only.
                back.setRecord(file.ReadRecord(Code("0304"), 2));
                Assert.Equal(2, back.MeanGroupCount());
                back.Delete(1);
                Assert.Null(file.ReadRecord(Code("0304"), 2));
                // The meaning record is still found on the main index by Id(7), and its text is
                // intact.
                Assert.Equal("哺乳類", new WDMean(file.ReadRecord(Id(7), 1)).getMean(null));
                // Delete with no argument removes the remaining record, so the file ends empty.
                back.Delete();
                Assert.Equal(0u, file.getRecCnt());
                file.Close();
            }
        }

        [Fact]
        public void TransIsWrittenShrunkAndDeleted()
        {
            using (FIsam file = Create("TRANSA", Key("WORDID", 0, 4, N)))
            {
                WDTrans trans = new WDTrans();
                trans.setWordID(7); trans.setMeanNo(1);
                // The entries are (11, 1) and (12, 2); getTransID(1) reads the second one.
                trans.AddTransID(11, 1); trans.AddTransID(12, 2);
                WDTrans back = WriteAndRead(file, trans, Id(7), 1, r => new WDTrans(r));
                Assert.Equal(12, back.getTransID(1));

                // The record shrinks to 20 bytes and is reused.
                back.RemoveTransID(0);
                // A new object built from the same record already counts 1, so RemoveTransID
                // changed the record bytes before Write.
                Assert.Equal(1, new WDTrans(back.getRecord()).CountTransID());
                back = WriteAndRead(file, back, Id(7), 1, r => new WDTrans(r));
                // The entry left is the former second one, (12, 2).
                Assert.Equal(2, back.getTransNo(0));

                back.Delete();
                Assert.Equal(0u, file.getRecCnt());
                // After Delete the object still takes new entries, and the count of 1 shows that
                // Delete also emptied its list.
                back.AddTransID(13, 1);
                Assert.Equal(1, back.CountTransID());
                file.Close();
            }
        }

        [Fact]
        public void RelationIsWrittenShrunkAndDeleted()
        {
            using (FIsam file = Create("RELA", Key("WORDID", 0, 4, N)))
            {
                WDRelation rel = new WDRelation();
                rel.setWordID(7); rel.setMeanNo(1);
                rel.AddRelation(1, 21, 1); rel.AddRelation(2, 22, 3);
                WDRelation back = WriteAndRead(file, rel, Id(7), 1, r => new WDRelation(r));
                // getRelationID(1) reads the second entry, whose ID is 22.
                Assert.Equal(22, back.getRelationID(1));

                back.RemoveRelation(0);
                Assert.Equal(1, new WDRelation(back.getRecord()).CountRelation());
                back = WriteAndRead(file, back, Id(7), 1, r => new WDRelation(r));
                // After index 0 is removed, the entry left is the one added with 22 and 3.
                Assert.Equal(3, back.getRelationNo(0));

                back.Delete();
                Assert.Equal(0u, file.getRecCnt());
                file.Close();
            }
        }

        [Fact]
        public void GroupIsWrittenReadUpdatedAndDeleted()
        {
            using (FIsam file = Create("GROUP", Key("GROUP", 0, 4, B)))
            {
                WDGroup grp = new WDGroup();
                Assert.Equal(new[] { "", "" }, new[] { grp.getName(null), grp.getShortName(null) });
                // GroupGt "01" followed by GroupLt "02" forms the 4-byte key "0102" at offset 0.
                grp.setGroupGt(Code("01")); grp.setGroupLt(Code("02")); grp.setName("動物"); grp.setShortName("動");
                Assert.Equal(new[] { "動物", "動" }, new[] { grp.getName("x"), grp.getShortName("x") });
                WDGroup back = WriteAndRead(file, grp, Code("0102"), 1, r => new WDGroup(r));
                Assert.Equal("動物", back.getName(null));

                back.setName("哺乳類");
                back = WriteAndRead(file, back, Code("0102"), 1, r => new WDGroup(r));

                back.Delete();
                Assert.Equal(0u, file.getRecCnt());
                file.Close();
            }
        }

        [Fact]
        public void SegmentIsWrittenReadUpdatedAndDeleted()
        {
            // SEGID is a numeric key on bytes 0 to 3, with a sort part on bytes 4 to 7.
            using (FIsam file = Create("SEGA", Key("SEGID", 0, 4, N, 4, 4)))
            {
                WDSegment seg = new WDSegment();
                Assert.Equal(new[] { "", "" }, new[] { seg.getName(null), seg.getShortName(null) });
                seg.setSegmentID(6); seg.setSegmentNo(2); seg.setName("名詞"); seg.setShortName("名");
                Assert.Equal(new[] { "名詞", "名" }, new[] { seg.getName("x"), seg.getShortName("x") });
                WDSegment back = WriteAndRead(file, seg, Id(6), 1, r => new WDSegment(r));
                Assert.Equal(2, back.getSegmentNo());

                back.setName("代名詞");
                // The update is read back by the same Id(6), since the key bytes did not change.
                back = WriteAndRead(file, back, Id(6), 1, r => new WDSegment(r));

                back.Delete();
                Assert.Equal(0u, file.getRecCnt());
                file.Close();
            }
        }

        [Fact]
        public void RecordsOfAnotherKindOrLengthAreRejected()
        {
            // Valid translation and relation records, passed below to the other kind's
            // constructor.
            WDTrans trans = new WDTrans();
            trans.AddTransID(1, 1);
            WDRelation rel = new WDRelation();
            rel.AddRelation(1, 1, 1);

            Rejects(() => new WDWord(Raw(100)), 10101, 1);
            Rejects(() => new WDMean(Raw(400)), 10201, 1);
            Rejects(() => new WDMean(Raw(20)), 10201, 2);        // MeanFlg 0 needs 1000 bytes
            Rejects(() => new WDGroup(Raw(400)), 10301, 1);
            Rejects(() => new WDSegment(Raw(400)), 10401, 1);
            Rejects(() => new WDTrans(Raw(8)), 10501, 1);
            // A relation record given to WDTrans fails with the second code 2, not 1 as for a
            // short record.
            Rejects(() => new WDTrans(rel.getRecord()), 10501, 2);
            Rejects(() => new WDRelation(Raw(8)), 10601, 1);
            // This rejection wraps two levels of exceptions; the innermost one carries its own
            // pair of codes, checked together with the outer pair.
            WDDatasException ex = Assert.Throws<WDDatasException>(() => new WDRelation(trans.getRecord()));
            WDDatasException inner = (WDDatasException)ex.InnerException.InnerException;
            Assert.Equal(new[] { 10601, 2, 10615, 2 }, new[] { ex.ErrorCode, ex.ErrorCode2, inner.ErrorCode, inner.ErrorCode2 });
        }

        /// <summary>
        /// Every word made here has ID 7 and differs only in reading pattern, plurality and text.
        /// </summary>
        private static WDWord W(byte pattern, byte plurality, string text)
        {
            WDWord w = new WDWord();
            w.setWordID(7); w.setWord(text); w.setRead1(text); w.setRead2(text);
            w.setReadPattern(pattern); w.setPlurality(plurality);
            return w;
        }

        [Fact]
        public void WordComparerGroupsByReadPatternAndZeroMeansTheSameWord()
        {
            WDWordComparer cmp = new WDWordComparer();
            // The null is placed last after sorting, as asserted next.
            List<WDWord> list = new List<WDWord> { null, W(1, 1, "a"), W(0, 2, "b"), W(0, 1, "c"), W(0, 1, "b") };
            list.Sort(cmp);
            Assert.Null(list[4]);
            // The order goes by reading pattern, then plurality, then word text: (0,1,b) < (0,1,c)
            // < (0,2,b) < (1,1,a).
            Assert.Equal(new[] { "0.1.b", "0.1.c", "0.2.b", "1.1.a" },
                list.Take(4).Select(w => w.getReadPattern() + "." + w.getPlurality() + "." + w.getWord(null)).ToArray());
            // Compare gives zero only when pattern, plurality and text all match; a different text
            // alone is enough for a nonzero result.
            Assert.Equal(0, cmp.Compare(W(0, 1, "b"), W(0, 1, "b")));
            Assert.NotEqual(0, cmp.Compare(W(0, 1, "b"), W(0, 1, "c")));
        }

        private static void AssertOrder<T>(IComparer<T> cmp, Func<int, int, T> make, Func<T, string> id)
        {
            // The arguments are (wordId, meanNo): sorting (8,1), (7,2), (7,1) must give 7.1, 7.2,
            // 8.1, so the word ID is compared before the meaning number.
            List<T> list = new List<T> { make(8, 1), make(7, 2), make(7, 1) };
            list.Sort(cmp);
            Assert.Equal(new[] { "7.1", "7.2", "8.1" }, list.Select(id).ToArray());
            Assert.Equal(0, cmp.Compare(make(7, 1), make(7, 1)));
        }

        [Fact]
        public void MeanTransRelationComparersOrderByWordIdThenMeanNo()
        {
            AssertOrder(new WDMeanComparer(), (w, n) => { WDMean m = new WDMean(); m.setWordID(w); m.setMeanNo(n); return m; },
                m => m.getWordID() + "." + m.getMeanNo());
            AssertOrder(new WDTransComparer(), (w, n) => { WDTrans t = new WDTrans(); t.setWordID(w); t.setMeanNo(n); return t; },
                t => t.getWordID() + "." + t.getMeanNo());
            AssertOrder(new WDRelationComparer(), (w, n) => { WDRelation r = new WDRelation(); r.setWordID(w); r.setMeanNo(n); return r; },
                r => r.getWordID() + "." + r.getMeanNo());
        }
    }
}
