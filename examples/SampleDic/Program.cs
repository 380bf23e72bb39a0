/*
 * Rebuilds the sample dictionary files in one output folder from string tables whose rows hold
 * fields split on '|'. Main runs the Make methods one after another. Each one calls Create, which
 * deletes any old .fis file and its sub-index files, then makes the file with its first key as the
 * main key and the other keys as sub-indexes. Each row becomes a WDDatas record whose DataRecord
 * is pointed at the open file before it is written. The file is closed when its table is done. Any
 * exception stops the run, prints the chain of messages and exits with 1.
 */
using System;
using System.IO;
using System.Text;
using PrivaDor;
using WDDatas;

/*
 * SampleDic : 見本辞書の作成(PrivaDor と WDDatas の使用例)
 *   ことばの辞典(003_WordDic)が開く10個の辞書ファイル(.fis とサブインデックス .fsNN)を
 *   下の表から作り直す。  使い方 : MONO_IOMAP=all mono SampleDic.exe <出力フォルダ>
 *   A = 日本語、B = ポルトガル語。翻訳は A⇔B、関連語は同じ言語の中を指す。
 *   区分ID : 1 品詞、2 実用、3 文法、4 単複、5 性別、6 活用タイプ(読み方パターンの見出し)、
 *            7 関連語タイプ、8 ランク。区分Noは表の並び順(0 から、空の名前は 0 だけ作る)。
 */
namespace SampleDic
{
    class Program
    {
        // 分類 : 分類大小(ASCII 4桁)|名称|略称。先頭はルート、小分類 "00" は大分類
        static readonly string[] Groups = {
            "0000|ことばの分類|分類",
            "0100|自然|自然", "0101|動物|動物", "0102|天気|天気",
            "0200|人の暮らし|暮らし", "0201|飲食|飲食", "0202|国と地域|国・地域",
        };
        // 区分 : 区分ID|区分No 0 の名前/1 の名前/...
        static readonly string[] SegmentsA = {
            "1|/名詞/動詞", "2|//古語", "3|/終止形/連用形(ます形)/過去形(た形)", "4|/単数/複数",
            "5|/男性/女性", "6|*/五段活用/下一段活用", "7|/同義語/反意語/関連語", "8|/最重要語/重要語/一般語",
        };
        static readonly string[] SegmentsB = {
            "1|/名詞/動詞", "2|//古語", "3|/不定詞/直説法現在/直説法完全過去", "4|/単数/複数",
            "5|/男性/女性", "6|*/-ar動詞/-er動詞/-ir動詞", "7|/同義語/反意語/関連語", "8|/最重要語/重要語/一般語",
        };
        // 単語 : 単語ID|活用タイプ|単語|読み1|読み2|読み方パターン|基本(1)|実用|単複|文法|性別
        // A の読み1はひらがな、読み2はローマ字。B の読み1は発音記号、読み2はカタカナ。
        static readonly string[] WordsA = {
            "1|0|日本|にほん|nihon|0|1|0|0|0|0", "1|0|日本|にっぽん|nippon|1|1|0|0|0|0",
            "2|0|猫|ねこ|neko|0|1|0|0|0|0",
            "3|0|犬|いぬ|inu|0|1|0|0|0|0",
            "4|2|食べる|たべる|taberu|0|1|0|0|1|0", "4|2|食べます|たべます|tabemasu|0|0|0|0|2|0",
            "4|2|食べた|たべた|tabeta|0|0|0|0|3|0", "4|2|食ぶ|たぶ|tabu|0|0|2|0|1|0",
            "5|1|飲む|のむ|nomu|0|1|0|0|1|0", "5|1|飲みます|のみます|nomimasu|0|0|0|0|2|0",
            "5|1|飲んだ|のんだ|nonda|0|0|0|0|3|0",
            "6|0|雨|あめ|ame|0|1|0|0|0|0",
        };
        /// <summary>
        /// Inflected forms share their word ID, and the base flag column is 1 on one row of each
        /// ID. For example, ID 1 has four rows whose plurality is 1 or 2 and whose sex is 1 or 2.
        /// </summary>
        static readonly string[] WordsB = {
            "1|0|gato|ˈɡatu|ガト|0|1|0|1|0|1", "1|0|gatos|ˈɡatus|ガトス|0|0|0|2|0|1",
            "1|0|gata|ˈɡata|ガタ|0|0|0|1|0|2", "1|0|gatas|ˈɡatas|ガタス|0|0|0|2|0|2",
            "2|0|cão|ˈkɐ̃w̃|カォン|0|1|0|1|0|1", "2|0|cães|ˈkɐ̃j̃s|カインス|0|0|0|2|0|1",
            "3|2|comer|koˈmeɾ|コメール|0|1|0|0|1|0", "3|2|como|ˈkomu|コモ|0|0|0|0|2|0",
            "3|2|comeu|koˈmew|コメウ|0|0|0|0|3|0",
            "4|2|beber|beˈbeɾ|ベベール|0|1|0|0|1|0",
            "5|0|chuva|ˈʃuvɐ|シューヴァ|0|1|0|1|0|2",
            "6|0|Japão|ʒaˈpɐ̃w̃|ジャパォン|0|1|0|1|0|1",
            "7|0|cachorro|kaˈʃoʁu|カショーホ|0|1|0|1|0|1", "7|0|cachorros|kaˈʃoʁus|カショーホス|0|0|0|2|0|1",
        };
        // 意味 : 単語ID|意味No|品詞|ランク|分類(先頭は意味本文を持つレコード、続きは分類だけのレコード)|意味|用例
        static readonly string[] MeansA = {
            "1|1|1|1|0202,0200|アジア東部の島国。首都は東京。|日本の四季は美しい。",
            "2|1|1|1|0101,0100|ネコ科の小型の哺乳類。人に飼われる。|猫が日なたで寝ている。",
            "3|1|1|1|0101,0100|イヌ科の哺乳類。番犬や愛玩用に飼われる。|犬を散歩に連れて行く。",
            "4|1|2|1|0201,0200|食べ物をかんで飲み込む。|パンを食べる。",
            "4|2|2|2|0200|生計を立てる。|絵を描いて食べていく。",
            "5|1|2|1|0201,0200|液体を口から体に入れる。|水を飲む。",
            "5|2|2|3|0200|要求をしかたなく受け入れる。|条件を飲む。",
            "6|1|1|1|0102,0100|空から降ってくる水滴。|雨が降る。",
            "6|2|1|3|0102|絶え間なく降り注ぐもの。|拍手の雨。",
        };
        static readonly string[] MeansB = {
            "1|1|1|1|0101,0100|猫。|O gato dorme.（猫が寝ている。）",
            "1|2|1|3|0200|（口語）かっこいい人。|Ele é um gato!（彼はかっこいい！）",
            "2|1|1|2|0101,0100|犬。（ブラジルでは cachorro が普通）|O cão late.（犬がほえる。）",
            "3|1|2|1|0201,0200|食べる。|Vamos comer.（食べよう。）",
            "4|1|2|1|0201,0200|飲む。|Bebo água.（水を飲む。）",
            "5|1|1|1|0102,0100|雨。|A chuva parou.（雨がやんだ。）",
            "6|1|1|1|0202,0200|日本。|Moro no Japão.（日本に住んでいる。）",
            "7|1|1|1|0101,0100|犬。|O cachorro late.（犬がほえる。）",
        };
        // 翻訳 : 単語ID|意味No|相手言語の単語ID:意味No,...
        static readonly string[] TransA = { "1|1|6:1", "2|1|1:1", "3|1|7:1,2:1", "4|1|3:1", "5|1|4:1", "6|1|5:1" };
        /// <summary>
        /// Targets point into the other language's word table. For example, the A row "3|1|7:1,2:1"
        /// links word 3 meaning 1 to B word 7 meaning 1 and to B word 2 meaning 1.
        /// </summary>
        static readonly string[] TransB = { "1|1|2:1", "2|1|3:1", "3|1|4:1", "4|1|5:1", "5|1|6:1", "6|1|1:1", "7|1|3:1" };
        // 関連語 : 単語ID|意味No|関連語タイプ:単語ID:意味No,...
        static readonly string[] RelationsA = { "2|1|3:3:1", "3|1|3:2:1", "4|1|3:5:1", "5|1|3:4:1" };
        /// <summary>
        /// Relations stay inside one table. For example, "2|1|1:7:1,3:1:1" gives word 2 meaning 1 a
        /// type-1 link to word 7 meaning 1 and a type-3 link to word 1 meaning 1.
        /// </summary>
        static readonly string[] RelationsB = { "1|1|3:2:1,3:7:1", "2|1|1:7:1,3:1:1", "7|1|1:2:1,3:1:1", "3|1|3:4:1", "4|1|3:3:1" };

        /// <summary>
        /// Set once in Main before any file is made. Create builds every path from it.
        /// </summary>
        static string Dir;      // 出力フォルダ

        /// <summary>
        /// The return value is the process exit code: 0 when every file was written, and 1 on bad
        /// arguments or any exception.
        /// </summary>
        static int Main(string[] args)
        {
            // Exactly one argument is accepted. No argument, or two, prints the usage line and
            // exits with 1 before anything is written.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("使い方: SampleDic.exe <出力フォルダ>");
                return 1;
            }
            // A relative folder is resolved once against the current directory, so every file
            // lands in the same place.
            Dir = Path.GetFullPath(args[0]);
            // CreateDirectory also accepts a folder that already exists, so a second run writes
            // over the same folder.
            Directory.CreateDirectory(Dir);
            try
            {
                MakeGroup("GroupJa-jp");
                MakeSegment("SegmentJa-jp_Ja-jp", SegmentsA);
                MakeSegment("SegmentPt-br_Ja-jp", SegmentsB);
                MakeWord("WordJa-jp", WordsA, true);
                MakeWord("WordPt-br", WordsB, false);
                MakeMean("MeanJa-jp_Ja-jp", MeansA);
                MakeMean("MeanPt-br_Ja-jp", MeansB);
                // false selects translation records, whose targets are word:meaning pairs. true,
                // on the relation lines below, selects triples that begin with a relation type.
                MakeLink("TransJa-jp_Pt-br", TransA, false);
                MakeLink("TransPt-br_Ja-jp", TransB, false);
                MakeLink("RelationJa-jp", RelationsA, true);
                MakeLink("RelationPt-br", RelationsB, true);
            }
            catch (Exception e)
            {
                // 例外の連鎖を表示する
                for (Exception x = e; x != null; x = x.InnerException)
                {
                    // Walks from the outer exception through each InnerException, printing every
                    // type name and message, outermost first.
                    Console.Error.WriteLine("{0}: {1}", x.GetType().Name, x.Message);
                }
                // Only the outer exception's stack trace is printed.
                Console.Error.WriteLine(e.StackTrace);
                return 1;
            }
            return 0;
        }

        // キー定義(昇順、重複可)。ソートキーは同じキーのレコードの並び順(長さ0は指定なし)
        static KeyInfo Key(string inName, int inPos, int inLen, keyType_EN inType, int inSrtPos, int inSrtLen, keyType_EN inSrtType)
        {
            // Fixes the order and unique-flag values for every key, so callers give only
            // positions, lengths and types. A sort key of length 0 means the key has no sort key.
            return new KeyInfo(inName, inPos, inLen, inType, 0x41, 0x00, inSrtPos, inSrtLen, inSrtType, 0x41);
        }

        // 単語ID(0, 4, int)、ソートキー 意味No(4, 4, int) : 意味・翻訳・関連語の主キー
        static KeyInfo IdKey()
        {
            // Meaning, translation and relation records must start with the word ID at bytes 0 to
            // 3 and the meaning number at bytes 4 to 7, both read as signed ints.
            return Key("WORDID", 0, 4, keyType_EN.ISKEY_SNUM, 4, 4, keyType_EN.ISKEY_SNUM);
        }

        // ファイル作成 : 1つ目のキーが主キー、残りがサブインデックス(.fs02, .fs03, ...)
        static FIsam Create(string inName, string inFID, params KeyInfo[] inKeys)
        {
            string path = Path.Combine(Dir, inName + ".fis");
            // Deleting a file that is not there is not an error, so a first run into an empty
            // folder works.
            File.Delete(path);
            // The pattern matches two characters after .fs, such as name.fs02 and name.fs03.
            // Sub-index files from an earlier run are removed with the data file.
            foreach (string sub in Directory.GetFiles(Dir, inName + ".fs??"))
            {
                File.Delete(sub);
            }
            FIsam file = new FIsam();
            // The first key passed in becomes index 1.
            file.Create(path, inFID, inKeys[0], "ことばの辞典 見本辞書", 4096, null);
            // Sub-indexes are numbered in call order from 2. The word file's order WORD, WORDID,
            // READ1, READ2 gives indexes 1 to 4.
            for (int i = 1; i < inKeys.Length; i++)
            {
                file.CreateSubIndex(inKeys[i]);
            }
            Console.WriteLine("{0}.fis : 索引 {1}", inName, inKeys.Length);
            // The file is returned open, and each Make method closes it after its last row.
            return file;
        }

        // 新規レコードの書込み
        static void Write(WDRec inRec, FIsam inFile)
        {
            // The record's DataRecord must know its file before Write is called, because Write is
            // called on the record and not on the file.
            inRec.getRecord().setParentFile(inFile);
            inRec.Write();
        }

        // 分類 : 1 分類大+分類小(0, 4, byte)
        static void MakeGroup(string inName)
        {
            // The group key is the 4 code bytes, compared as bytes, with no sort key.
            FIsam file = Create(inName, "GROUP", Key("GROUP", 0, 4, keyType_EN.ISKEY_BYTE, 0, 0, keyType_EN.ISKEY_BYTE));
            foreach (string line in Groups)
            {
                string[] c = line.Split('|');
                WDGroup rec = new WDGroup();
                // Splits the 4-character code in two: "0202" gives "02" as the larger group and
                // "02" as the smaller. The root row "0000" gives "00" twice.
                rec.setGroupGt(Encoding.ASCII.GetBytes(c[0].Substring(0, 2)));
                rec.setGroupLt(Encoding.ASCII.GetBytes(c[0].Substring(2, 2)));
                rec.setName(c[1]);
                rec.setShortName(c[2]);
                Write(rec, file);
            }
            file.Close();
        }

        // 区分 : 1 区分ID(0, 4, int)、ソートキー 区分No(4, 4, int)
        static void MakeSegment(string inName, string[] inTable)
        {
            // Rows with the same segment ID are kept in segment-number order by the sort key at
            // bytes 4 to 7.
            FIsam file = Create(inName, "SEGMENT", Key("SEGMENTID", 0, 4, keyType_EN.ISKEY_SNUM, 4, 4, keyType_EN.ISKEY_SNUM));
            foreach (string line in inTable)
            {
                string[] c = line.Split('|');
                // Splitting on '/' makes the position of each name its segment number.
                string[] names = c[1].Split('/');
                for (int no = 0; no < names.Length; no++)
                {
                    // Number 0 is always written, even with an empty name, and an empty name at
                    // any other number is skipped. For example, "2|//古語" splits into "", "" and
                    // "古語", which writes numbers 0 and 2 and skips 1.
                    if (no != 0 && names[no].Length == 0) continue;
                    WDSegment rec = new WDSegment();
                    rec.setSegmentID(int.Parse(c[0]));
                    rec.setSegmentNo(no);
                    rec.setName(names[no]);
                    // The short name is the first 5 UTF-16 characters. An 8-character name keeps
                    // its first 5, and a name of 5 or fewer is kept whole.
                    rec.setShortName(names[no].Length > 5 ? names[no].Substring(0, 5) : names[no]);
                    Write(rec, file);
                }
            }
            file.Close();
        }

        // 単語 : 1 単語(0, 100, Unicode)、2 単語ID(300, 4, int)、3 読み1(100, 100, Unicode)、4 読み2(200, 100, Unicode)
        //        B は読み1の索引がなく 3 が読み2。単語IDの索引は読み方パターン順、同じパターンは基本語が先
        static void MakeWord(string inName, string[] inTable, bool inRead1Idx)
        {
            // Each text key spans 100 bytes, which is 50 UTF-16 characters. Word, READ1 and READ2
            // all use the word ID at byte 300 as their sort key, so equal spellings fall in ID
            // order.
            KeyInfo word = Key("WORD", 0, 100, keyType_EN.ISKEY_UNICODE, 300, 4, keyType_EN.ISKEY_SNUM);
            KeyInfo id = Key("WORDID", 300, 4, keyType_EN.ISKEY_SNUM, 304, 1, keyType_EN.ISKEY_BYTE);
            KeyInfo read1 = Key("READ1", 100, 100, keyType_EN.ISKEY_UNICODE, 300, 4, keyType_EN.ISKEY_SNUM);
            KeyInfo read2 = Key("READ2", 200, 100, keyType_EN.ISKEY_UNICODE, 300, 4, keyType_EN.ISKEY_SNUM);
            // Side A gets 4 indexes. Side B has no READ1 index, so READ2 becomes its index 3.
            FIsam file = inRead1Idx ? Create(inName, "WORD", word, id, read1, read2) : Create(inName, "WORD", word, id, read2);
            foreach (string line in inTable)
            {
                string[] c = line.Split('|');
                WDWord rec = new WDWord();
                // Columns map in table order. A value that does not parse, or a byte above 255,
                // throws and ends the run through Main's catch.
                rec.setWordID(int.Parse(c[0]));
                rec.setType(int.Parse(c[1]));
                rec.setWord(c[2]);
                rec.setRead1(c[3]);
                rec.setRead2(c[4]);
                rec.setReadPattern(byte.Parse(c[5]));
                // Only the exact text "1" sets the base flag. For example,
                // "4|2|食べます|...|0|0|0|0|2|0" is a non-base form with grammar class 2.
                rec.setBaseFlg(c[6] == "1");
                rec.setPractical(byte.Parse(c[7]));
                rec.setPlurality(byte.Parse(c[8]));
                rec.setGramatical(byte.Parse(c[9]));
                rec.setSex(byte.Parse(c[10]));
                Write(rec, file);
            }
            file.Close();
        }

        // 意味 : 1 単語ID、ソートキー 意味No、2 分類大+分類小(12, 4, byte)、ソートキー 単語ID
        //        分類1つにつき1レコード(意味フラグ 0 は本文付きの1000バイト、1 は分類だけの20バイト)
        static void MakeMean(string inName, string[] inTable)
        {
            // Index 2 lists meanings by the group bytes at 12 to 15, with rows of the same group
            // kept in word-ID order.
            FIsam file = Create(inName, "MEAN", IdKey(), Key("GROUP", 12, 4, keyType_EN.ISKEY_BYTE, 0, 4, keyType_EN.ISKEY_SNUM));
            foreach (string line in inTable)
            {
                string[] c = line.Split('|');
                WDMean rec = new WDMean();
                rec.setWordID(int.Parse(c[0]));
                rec.setMeanNo(int.Parse(c[1]));
                rec.setSpeech(byte.Parse(c[2]));
                rec.setRank(byte.Parse(c[3]));
                // Each code in the list adds one record. For example, "0101,0100" gives two
                // records, and the first of them is the one that carries the text.
                string[] groups = c[4].Split(',');
                for (int i = 0; i < groups.Length; i++)
                {
                    byte[] code = Encoding.ASCII.GetBytes(groups[i]);
                    // The first two characters of the code become the larger group and the last
                    // two the smaller. Index 0 is passed 0 and every later index is passed 1.
                    rec.setGroup(i == 0 ? 0 : 1, new byte[] { code[0], code[1] }, new byte[] { code[2], code[3] }, 1);
                }
                rec.setMean(c[5]);
                rec.setExample(c[6]);
                // A WDMean holds one DataRecord per group, so each one is pointed at the file and
                // written by its index. The shared Write helper only handles a record's single
                // DataRecord.
                for (int i = 0; i < rec.MeanGroupCount(); i++)
                {
                    rec.getRecord(i).setParentFile(file);
                    rec.Write(i);
                }
            }
            file.Close();
        }

        // 翻訳・関連語 : 1 単語ID、ソートキー 意味No。1レコードに複数の相手を持つ
        static void MakeLink(string inName, string[] inTable, bool inRelation)
        {
            // Translation and relation files have only the word-ID index.
            FIsam file = Create(inName, inRelation ? "RELATION" : "TRANS", IdKey());
            foreach (string line in inTable)
            {
                string[] c = line.Split('|');
                // Both objects are built for every row, but only the one that matches inRelation
                // is filled and written.
                WDRelation rel = new WDRelation();
                WDTrans trans = new WDTrans();
                foreach (string item in c[2].Split(','))
                {
                    // Splits an item on ':' and parses each part. For example, "3:7:1" gives [3,
                    // 7, 1] for a relation, and "7:1" gives [7, 1] for a translation.
                    int[] t = Array.ConvertAll(item.Split(':'), int.Parse);
                    // A relation takes type, word ID and meaning number, and a translation takes
                    // word ID and meaning number.
                    if (inRelation) rel.AddRelation(t[0], t[1], t[2]);
                    else trans.AddTransID(t[0], t[1]);
                }
                if (inRelation)
                {
                    // The record's own word ID and meaning number form its IdKey, so they are set
                    // before it is written.
                    rel.setWordID(int.Parse(c[0]));
                    rel.setMeanNo(int.Parse(c[1]));
                    Write(rel, file);
                }
                else
                {
                    trans.setWordID(int.Parse(c[0]));
                    trans.setMeanNo(int.Parse(c[1]));
                    Write(trans, file);
                }
            }
            // The file is closed once every row of the table is written.
            file.Close();
        }
    }
}
