/*
 * Collects everything loaded for one dictionary word ID: its word forms, meanings, translations
 * and related words, each in its own list kept sorted by a shared comparer. The first addWord or
 * addMean fixes the group's word ID and every later add must match it; addTrans and addRelation
 * compare against the ID directly, so one of those first calls has to come before them. One add
 * call may flag its item as the search hit, which records whether the group was found by word
 * (method 1) or by meaning (method 2), and that choice can be made only once. Word forms marked as
 * base forms also go to a second list, from which ToString takes the form whose reading pattern
 * matches the searched one to build the list text. Disposing the group disposes the items it
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WDDatas;

namespace WordDic
{
    /// <summary>
    /// 単語グループクラス
    /// </summary>
    public class WDWordGrp : IDisposable
    {
        /// <summary>単語の比較オブジェクト。</summary>
        private static WDWordComparer WDWordComp = null;
        /// <summary>意味の比較オブジェクト。</summary>
        private static WDMeanComparer WDMeanComp = null;
        /// <summary>翻訳の比較オブジェクト。</summary>
        private static WDTransComparer WDTransComp = null;
        /// <summary>関連語の比較オブジェクト。</summary>
        private static WDRelationComparer WDRelationComp = null;

        /// <summary>
        /// Word forms, base forms included, re-sorted by WDWordComp after every insertion; getWord
        /// indexes into this order.
        /// </summary>
        private List<WDWord> WordLst;       //単語リスト
        /// <summary>
        /// Meanings, unique per pair of word ID and meaning number; a repeated pair is merged into
        /// the existing entry instead of being added.
        /// </summary>
        private List<WDMean> MeanLst;       //意味リスト
        /// <summary>
        /// Translations, like the related words below, skip entries their comparer rates equal and
        /// are re-sorted after each insertion.
        /// </summary>
        private List<WDTrans> TransLst;     //翻訳リスト
        private List<WDRelation> RelationLst;//関連語リスト
        /// <summary>
        /// Holds only words whose base flag is set; each of them is also in WordLst, which is how
        /// Release reaches them.
        /// </summary>
        private List<WDWord> BaseWordLst;   //基本単語リスト

        /// <summary>
        /// Set only by addWord with inSch true, together with SchMethod 1 and SchReadPattern;
        /// getSchWord returns it only in that case.
        /// </summary>
        private WDWord SchWord;             //検索単語
        /// <summary>
        /// Set by addMean with inSch true, together with SchMethod 2.
        /// </summary>
        private WDMean SchMean;             //検索意味
        /// <summary>
        /// -1 until the first addWord or addMean adopts the ID of its item.
        /// </summary>
        private int WordID;                 //単語ID
        private string XMLFname;            //XMLファイル名
        /// <summary>
        /// The constructor leaves the default 0, meaning no search method yet; 1 or 2 can be set
        /// once, after which any further search flag throws.
        /// </summary>
        private int SchMethod;              //検索方法
        private int SchLang;                //言語１
        /// <summary>
        /// Rank copied from the searched meaning's group whose flag matches; it stays 0 otherwise,
        /// and WDWordSchListComparer puts rank 0 after every non-zero rank.
        /// </summary>
        private int SchGroupRank;           //分類の条件
        /// <summary>
        /// Reading pattern that getBaseWord() and ToString use to choose the displayed base word;
        /// it keeps the default 0 unless a word was added as the search hit.
        /// </summary>
        private int SchReadPattern;         //読み方番号
        /// <summary>
        /// Ranges over 0 to 3 as set by setWordListDisp; it is 0 only when no positive value was
        /// ever given, and ToString then shows the word.
        /// </summary>
        private int DispNum;                //表示する読みの番号
        /// <summary>
        /// 0 means no subsidiary text.
        /// </summary>
        private int SubDispNum;             //補助表示する読みの番号

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inLang">抽出する言語１を指定します。</param>
        /// <param name="inDispNum">単語一覧に表示する単語の番号を指定します。</param>
        /// <param name="inSubDispNum">単語一覧に補助表示する単語の番号を指定します。</param>
        /// <remarks>
        /// inLangに指定する言語は以下の内容になります。
        ///    1 ： 日本語
        ///    2 ： 英語
        /// inDispNum、inSubDispNumに設定する番号は以下の内容になります。
        ///    1：単語
        ///    2：読み方１
        ///    3：読み方２
        /// inSubDispNumに0を指定した場合、補助表示は行いません。
        ///    
        /// スレッド危険ポイント：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDWordGrp(int inLang, int inDispNum, int inSubDispNum)
        {
            // All lists start empty, so the count getters return 0 and the index getters throw
            // until items are added.
            this.WordLst = new List<WDWord>();              //単語リスト作成
            this.MeanLst = new List<WDMean>();              //意味リスト作成
            this.TransLst = new List<WDTrans>();            //翻訳リスト作成
            this.RelationLst = new List<WDRelation>();      //関連語リスト作成
            this.BaseWordLst = new List<WDWord>();          //基本単語リスト作成

            this.SchWord = null;                            //検索単語設定
            this.WordID = -1;                               //単語ID設定
            this.SchGroupRank = 0;                          //分類の条件設定
            // Zeroed before setWordListDisp runs because that method leaves a value unchanged for
            // non-positive or negative input, e.g. new WDWordGrp(5, 0, 7) ends with language 1,
            // DispNum 0 and SubDispNum 0.
            this.DispNum = 0;                               //単語一覧に表示する単語番号設定
            this.SubDispNum = 0;                            //補助表示する単語番号設定

            //単語比較オブジェクト初期化
            if (WDWordGrp.WDWordComp == null)
            {
                // The comparers are static: the first group constructed creates them and every
                // later group reuses the same objects.
                WDWordGrp.WDWordComp = new WDWordComparer();
            }

            //意味比較オブジェクト初期化
            if (WDWordGrp.WDMeanComp == null)
            {
                WDWordGrp.WDMeanComp = new WDMeanComparer();
            }

            //翻訳比較オブジェクト初期化
            if (WDWordGrp.WDTransComp == null)
            {
                WDWordGrp.WDTransComp = new WDTransComparer();
            }

            //関連語比較オブジェクト初期化
            if (WDWordGrp.WDRelationComp == null)
            {
                WDWordGrp.WDRelationComp = new WDRelationComparer();
            }

            //言語チェック
            switch (inLang)
            {
                case 1:                         //日本語
                case 2:                         //英語
                    this.SchLang = inLang;
                    break;
                default:                        //不正
                    // Any language other than 1 or 2 falls back to 1 instead of failing, e.g. 0
                    // and 3 both give 1.
                    this.SchLang = 1;
                    break;
            }

            //単語一覧に表示する単語番号設定
            this.setWordListDisp(inDispNum, inSubDispNum);

        }

        /// <summary>
        /// デストラクタ。
        /// </summary>
        private void Release()
        {
            // Each non-null item of the four lists is disposed; base words are reached through
            // WordLst because every entry of BaseWordLst was added there as well, and the lists
            // keep their entries afterwards.
            foreach (var item in WordLst)
            {
                if (item != null)
                {
                    item.Dispose();     //単語オブジェクト解放
                }
            }
            IDisposable WordDisp = this.WordLst as IDisposable;
            if (WordDisp != null)
            {
                WordDisp.Dispose();
            }
            foreach (var item in MeanLst)
            {
                if (item != null)
                {
                    item.Dispose();     //意味オブジェクト解放
                }
            }
            IDisposable MeanDisp = this.MeanLst as IDisposable;
            if (MeanDisp != null)
            {
                MeanDisp.Dispose();
            }
            foreach (var item in TransLst)
            {
                if (item != null)
                {
                    item.Dispose();     //翻訳オブジェクト解放
                }
            }
            IDisposable TransDisp = this.TransLst as IDisposable;
            if (TransDisp != null)
            {
                TransDisp.Dispose();
            }
            foreach (var item in RelationLst)
            {
                if (item != null)
                {
                    item.Dispose();     //関連語オブジェクト解放
                }
            }
            IDisposable RelationDisp = this.RelationLst as IDisposable;
            if (RelationDisp != null)
            {
                RelationDisp.Dispose();
            }
        }

        /// <summary>
        /// 単語の取得。指定したインデックスの単語を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="idx">単語を取得する単語リストのインデックスを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDWord getWord(int idx)
        {
            // Valid indexes run from 0 to getWordCnt() - 1 in sorted order; anything else,
            // including every index on an empty group, throws code 21001.
            if(idx >= 0 && idx < this.WordLst.Count)
            {
                return this.WordLst[idx];
            }
            else
            {
                WDDatasException Ex = new WDDatasException("インデックスの指定が不正です。");
                Ex.ErrorCode = 21001;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }
        }

        /// <summary>
        /// 基本単語の取得。指定した読み方の基本単語を返します。
        /// </summary>
        /// <param name="inReadPattern">基本単語を取得する読み方を指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// 指定した読み方が存在しない場合、nullを返却します。
        /// </remarks>
        public WDWord getBaseWord(int inReadPattern)
        {
            //基本単語リスト走査
            foreach(var item in this.BaseWordLst)
            {
                //読み方同一の場合
                if (item.getReadPattern() == inReadPattern)
                {
                    // BaseWordLst is sorted, so when several base words share a reading pattern
                    // the first in comparer order is returned.
                    return item;        //該当の基本単語を返却
                }
            }

            return null;
        }

        /// <summary>
        /// 基本単語の取得。検索読み方の基本単語を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// 検索読み方が不正な場合、nullを返却します。
        /// </remarks>
        public WDWord getBaseWord()
        {
            // Same scan as getBaseWord(int) using the searched reading pattern; ToString repeats
            // this lookup.
            if (this.BaseWordLst.Count > 0)
            {
                //基本単語リスト走査
                foreach (var item in this.BaseWordLst)
                {
                    //読み方同一の場合
                    if (item.getReadPattern() == this.SchReadPattern)
                    {
                        return item;        //該当の基本単語を返却
                    }
                }
                
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 検索単語取得。検索単語を返却します。
        /// </summary>
        public WDWord getSchWord()
        {
            // The searched word is exposed only when the group was searched by word; otherwise
            // null is returned.
            if (this.SchMethod == 1)
            {
                return this.SchWord;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 意味の取得。指定したインデックスの意味を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="idx">取得する意味リストのインデックスを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDMean getMean(int idx)
        {
            if (idx >= 0 && idx < this.MeanLst.Count)
            {
                return this.MeanLst[idx];
            }
            else
            {
                WDDatasException Ex = new WDDatasException("インデックスの指定が不正です。");
                Ex.ErrorCode = 21002;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }
        }

        /// <summary>
        /// 検索された意味の取得。検索された意味オブジェクトを返します。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDMean getSchMean()
        {
            // Counterpart of getSchWord for meanings: SchMean is returned only when SchMethod is
            // 2.
            if (this.SchMethod == 2)
            {
                return this.SchMean;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 翻訳の取得。指定したインデックスの翻訳を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="idx">取得するインデックスを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDTrans getTrans(int idx)
        {
            if (idx >= 0 && idx < this.TransLst.Count)
            {
                return this.TransLst[idx];
            }
            else
            {
                WDDatasException Ex = new WDDatasException("インデックスの指定が不正です。");
                Ex.ErrorCode = 21003;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }
        }

        /// <summary>
        /// 指定した意味Noに対応する翻訳を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inNo">意味Noを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDTrans getTransNo(int inNo)
        {
            // Only positive meaning numbers are accepted; zero or negative ones throw code 21010,
            // while a positive number with no translation returns null.
            if (inNo <= 0)
            {
                WDDatasException Ex = new WDDatasException("意味Noの指定が不正です。");
                Ex.ErrorCode = 21010;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            for (int i = 0; i < this.TransLst.Count; i++)
            {
                // The list is scanned in sorted order and the first translation with this meaning
                // number is returned.
                if (this.TransLst[i].getMeanNo() == inNo)
                {
                    return this.TransLst[i];
                }
            }

            return null;
        }
        /// <summary>
        /// 関連語の取得。指定したインデックスの関連語を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="idx">取得するリストのインデックスを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDRelation getRelation(int idx)
        {
            if (idx >= 0 && idx < this.RelationLst.Count)
            {
                return this.RelationLst[idx];
            }
            else
            {
                WDDatasException Ex = new WDDatasException("インデックスの指定が不正です。");
                Ex.ErrorCode = 21004;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }
        }

        /// <summary>
        /// 指定した意味Noに対応する関連語を返します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inNo">意味Noを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public WDRelation getRelationNo(int inNo)
        {
            // Same rules as getTransNo, with code 21011 for a non-positive number.
            if (inNo <= 0)
            {
                WDDatasException Ex = new WDDatasException("意味Noの指定が不正です。");
                Ex.ErrorCode = 21011;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            for (int i = 0; i < this.RelationLst.Count; i++)
            {
                if (this.RelationLst[i].getMeanNo() == inNo)
                {
                    return this.RelationLst[i];
                }
            }

            return null;
        }

        /// <summary>
        /// XMLファイル名の取得。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public string getXMLFname()
        {
            if (this.XMLFname == null)
            {
                return null;
            }
            else
            {
                // A copy is returned, or null when setXMLFname was never called.
                return string.Copy(this.XMLFname);
            }
        }

        /// <summary>
        /// 単語IDの取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getWordID()
        {
            return this.WordID;
        }

        /// <summary>
        /// 単語数の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getWordCnt()
        {
            return this.WordLst.Count;
        }

        /// <summary>
        /// 意味数の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getMeanCnt()
        {
            return this.MeanLst.Count;
        }

        /// <summary>
        /// 翻訳数の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getTransCnt()
        {
            return this.TransLst.Count;
        }

        /// <summary>
        /// 関連語数の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getRelationCnt()
        {
            return this.RelationLst.Count;
        }

        /// <summary>
        /// 検索方法の取得。
        /// </summary>
        /// <remarks>
        /// 返却値は以下の通り
        ///   1    : 単語で検索
        ///   2    : 意味で検索
        ///   0    : 検索以外
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getSchMethod()
        {
            return this.SchMethod;
        }

        /// <summary>
        /// 検索言語の取得。
        /// </summary>
        /// <remarks>
        /// 返却値は以下の通り
        ///   1 ： 日本語
        ///   2 ： 英語
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getSchLang()
        {
            return this.SchLang;
        }

        /// <summary>
        /// 単語一覧に表示する単語の取得。
        /// </summary>
        /// <remarks>
        /// 返却値は以下の通り
        ///   1：単語
        ///   2：読み方１
        ///   3：読み方２
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getWordListDisp()
        {
            return this.DispNum;
        }

        /// <summary>
        /// 分類条件の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getSchGroupRank()
        {
            return this.SchGroupRank;
        }

        /// <summary>
        /// 読み方数の取得。
        /// </summary>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public int getReadPatternCnt()
        {
            // Counts entries of BaseWordLst, one per base word, rather than distinct reading
            // patterns.
            return this.BaseWordLst.Count;
        }

        /// <summary>
        /// 単語の追加。指定した単語を単語リストに追加します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inWord">追加する単語オブジェクトを指定します。</param>
        /// <param name="inSch">追加する単語が検索されたものかどうかを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void addWord(WDWord inWord, bool inSch)
        {
            if(inWord == null)
            {
                WDDatasException Ex = new WDDatasException("単語データが未設定です。");
                Ex.ErrorCode = 21005;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // While the ID is still -1 any word is accepted and its ID is adopted below;
            // afterwards only words with the same ID may be added.
            if (this.WordID != -1 && this.WordID != inWord.getWordID())
            {
                WDDatasException Ex = new WDDatasException("異なる単語は追加できません。");
                Ex.ErrorCode = 21005;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            // The search check runs before the duplicate check, so flagging a word as searched
            // throws once a search method exists, even when the word is already in the list.
            if (inSch == true && this.SchMethod != 0)
            {
                WDDatasException Ex = new WDDatasException("既に検索方法が設定されています。");
                Ex.ErrorCode = 21005;
                Ex.ErrorCode2 = 3;
                throw Ex;
            }

            //単語取得
            foreach (var Item in this.WordLst)
            {
                // A word the comparer rates equal to a stored one is dropped silently before any
                // state changes, so with inSch true it does not become the search word.
                if (WDWordComp.Compare(Item, inWord) == 0)
                {
                    return;     //既に取得済
                }
            }

            if (inSch == true)
            {
                this.SchMethod = 1;                         //検索方法設定
                this.SchWord = inWord;                      //検索単語設定
                // The reading pattern of the searched word decides which base word ToString and
                // getBaseWord() show.
                this.SchReadPattern = inWord.getReadPattern();  //読み方番号設定
            }

            //基本単語の場合
            if (inWord.getBaseFlg() == true)
            {
                // A base word goes into both lists, so it counts in both getWordCnt and
                // getReadPatternCnt.
                this.BaseWordLst.Add(inWord);               //基本単語リストに追加

                //ソート
                if (this.BaseWordLst.Count > 1)
                {
                    this.BaseWordLst.Sort(WDWordComp);
                }
            }

            if (this.WordID == -1)
            {
                this.WordID = inWord.getWordID();           //単語IDの設定
            }

            this.WordLst.Add(inWord);                       //単語リストに追加

            //ソート
            if (this.WordLst.Count > 1)
            {
                // Re-sorting after every insertion keeps getWord indexes in comparer order, so an
                // index taken before an add can point to a different word afterwards.
                this.WordLst.Sort(WDWordComp);
            }
        }
        /// <summary>
        /// 意味の追加。指定した意味を意味リストに追加します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <exception cref="Exception"></exception>
        /// <param name="inMean">追加する意味オブジェクトを指定します。</param>
        /// <param name="inSch">追加する意味が検索されたものかどうかを指定します。</param>
        /// <param name="inMeanFlg">意味の種類を指定します。
        /// WDConst参照。
        /// </param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void addMean(WDMean inMean, bool inSch, int inMeanFlg)
        {
            if (inMean == null)
            {
                WDDatasException Ex = new WDDatasException("意味データが未設定です。");
                Ex.ErrorCode = 21006;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // Same word-ID rule as addWord.
            if (this.WordID != -1 && this.WordID != inMean.getWordID())
            {
                WDDatasException Ex = new WDDatasException("異なる単語の意味は追加できません。");
                Ex.ErrorCode = 21006;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            if (inSch == true)
            {
                if (this.SchMethod != 0)
                {
                    WDDatasException Ex = new WDDatasException("既に検索方法が設定されています。");
                    Ex.ErrorCode = 21006;
                    Ex.ErrorCode2 = 3;
                    throw Ex;
                }

                // SchMethod and SchMean are set before the group scan, so they stay set if a null
                // group makes the method throw; when the meaning is already stored, SchMean still
                // points to inMean and not to the entry that receives the merge.
                this.SchMethod = 2;                         //検索方法設定
                this.SchMean = inMean;                      //検索意味設定

                //分類の条件設定
                for (int i = 0; i < inMean.MeanGroupCount(); i++)
                {
                    WDMeanGroup Group = inMean.getGroup(i);
                    if (Group != null)
                    {
                        // The loop does not stop at a match, so when several groups carry
                        // inMeanFlg the last one's rank is kept; with no match SchGroupRank keeps
                        // its earlier value.
                        if (Group.MeanFlg == inMeanFlg)
                        {
                            this.SchGroupRank = Group.GroupRank;
                        }
                    }
                    else
                    {
                        WDDatasException Ex = new WDDatasException("分類情報が存在しません。");
                        Ex.ErrorCode = 21006;
                        Ex.ErrorCode2 = 4;
                        throw Ex;
                    }
                }
            }

            if (this.WordID == -1)
            {
                this.WordID = inMean.getWordID();           //単語IDの設定
            }

            bool FoundFlg = false;
            try
            {
                //意味リストに追加
                foreach (var itmMean in MeanLst)
                {
                    // Equality here is by word ID and meaning number, not by WDMeanComp; each
                    // matching entry absorbs the groups of inMean, which itself is then not
                    // stored.
                    if (itmMean.getWordID() == inMean.getWordID() && itmMean.getMeanNo() == inMean.getMeanNo())
                    {
                        FoundFlg = true;             //同一データ見つかった
                        //同一データの場合分類リストをマージ
                        itmMean.MergeMean(inMean);
                    }
                }

                if (!FoundFlg)
                {
                    MeanLst.Add(inMean);                    //見つからない場合、リスト追加
                }
            }
            catch (Exception Ex)
            {
                // Failures from MergeMean or the getters are rethrown as code 21006 sub-code 5,
                // with the original as inner exception.
                WDDatasException eDatasEx = new WDDatasException("意味追加時にエラーが発生しました。", Ex);
                eDatasEx.ErrorCode = 21006;
                eDatasEx.ErrorCode2 = 5;
                throw eDatasEx;
            }

            //ソート
            if (!FoundFlg && this.MeanLst.Count > 1)
            {
                // Sorting runs only when a new entry was appended.
                this.MeanLst.Sort(WDMeanComp);
            }
        }

        /// <summary>
        /// 翻訳の追加。指定した翻訳を翻訳リストに追加します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inTrans">追加する翻訳オブジェクトを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void addTrans(WDTrans inTrans)
        {
            if (inTrans == null)
            {
                WDDatasException Ex = new WDDatasException("翻訳データが未設定です。");
                Ex.ErrorCode = 21007;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // Unlike addWord and addMean, -1 is not treated as unset here: before a word or
            // meaning has fixed the ID, only a translation whose own ID is -1 passes.
            if (this.WordID != inTrans.getWordID())
            {
                WDDatasException Ex = new WDDatasException("異なる単語の翻訳は追加できません。");
                Ex.ErrorCode = 21007;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            //翻訳リストに追加（重複は除外する）
            foreach (var item in this.TransLst)
            {
                // Duplicates are judged by WDTransComp, and a duplicate is ignored without error.
                if (WDTransComp.Compare(item, inTrans) == 0)
                {
                    return;             //追加済
                }
            }

            //翻訳リストに追加
            this.TransLst.Add(inTrans);

            //ソート
            if (this.TransLst.Count > 1)
            {
                this.TransLst.Sort(WDTransComp);
            }
        }

        /// <summary>
        /// 関連語の追加。指定した関連語を関連語リストに追加します。
        /// </summary>
        /// <exception cref="WDDatasException"></exception>
        /// <param name="inRelation">追加する関連語オブジェクトを指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void addRelation(WDRelation inRelation)
        {
            if (inRelation == null)
            {
                WDDatasException Ex = new WDDatasException("関連語データが未設定です。");
                Ex.ErrorCode = 21008;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }

            // Same ID and duplicate rules as addTrans, with WDRelationComp deciding equality.
            if (this.WordID != inRelation.getWordID())
            {
                WDDatasException Ex = new WDDatasException("異なる単語の関連語は追加できません。");
                Ex.ErrorCode = 21008;
                Ex.ErrorCode2 = 2;
                throw Ex;
            }

            //関連語リストに追加（重複は除外する）
            foreach (var item in this.RelationLst)
            {
                if (WDRelationComp.Compare(item, inRelation) == 0)
                {
                    return;             //追加済
                }
            }

            //関連語リストに追加
            this.RelationLst.Add(inRelation);

            //ソート
            if (this.RelationLst.Count > 1)
            {
                this.RelationLst.Sort(WDRelationComp);
            }
        }

        /// <summary>
        /// XMLファイル名の設定。
        /// </summary>
        /// <param name="inXMLFname">設定するXMLファイル名を指定します。</param>
        /// <remarks>
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setXMLFname(string inXMLFname)
        {
            if (inXMLFname == null)
            {
                WDDatasException Ex = new WDDatasException("XMLファイル名が未設定です。");
                Ex.ErrorCode = 21009;
                Ex.ErrorCode2 = 1;
                throw Ex;
            }
            // A copy is stored; a null name throws code 21009 and keeps the previous name.
            this.XMLFname = string.Copy(inXMLFname);
        }

        /// <summary>
        /// 単語一覧に表示する単語の設定。
        /// </summary>
        /// <param name="inDispNum">単語一覧に表示する単語の番号を指定します。</param>
        /// <param name="inSubDispNum">単語一覧に補助表示する単語の番号を指定します。</param>
        /// <remarks>
        /// 設定する番号は以下の内容になります。
        ///   1：単語
        ///   2：読み方１
        ///   3：読み方２
        /// inSubDispNumに0を指定した場合、補助表示は行いません。
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public void setWordListDisp(int inDispNum, int inSubDispNum)
        {
            //単語一覧に表示する単語の設定
            if (inDispNum > 0)
            {
                // A value above 3 falls back to the word.
                if (inDispNum < 1 || inDispNum > 3)
                {
                    this.DispNum = 1;   //単語
                }
                else
                {
                    // Zero or a negative display number leaves DispNum as it was, so a call can
                    // change only the subsidiary setting, e.g. (0, 2) keeps DispNum and sets
                    // SubDispNum to 2.
                    this.DispNum = inDispNum;
                }
            }

            //補助表示する単語の設定
            if (inSubDispNum > -1)
            {
                // A value above 3 turns subsidiary display off.
                if (inSubDispNum < 0 || inSubDispNum > 3)
                {
                    this.SubDispNum = 0;     //補助表示なし
                }
                else
                {
                    // A negative subsidiary number leaves SubDispNum unchanged, while 0 explicitly
                    // turns it off.
                    this.SubDispNum = inSubDispNum;
                }
            }

        }

        /// <summary>
        /// 単語グループの単語一覧表示用の文字列を作成する。
        /// </summary>
        /// <remarks>
        /// 戻り値は以下のとおりとなる。補助表示は補助表示単語
        ///    < 単語 >【 補助表示 】
        /// スレッド危険ポインタ：なし
        /// スレッド条件        ：なし
        /// </remarks>
        public override string ToString()
        {
            //検索読み方番号に対応する単語オブジェクトを検索
            WDWord Word = null;
            // The displayed form comes from the base word whose reading pattern equals
            // SchReadPattern; with no base words, or none with that pattern, the placeholder text
            // is returned.
            if (this.BaseWordLst.Count > 0)
            {
                //基本単語リスト走査
                foreach (var item in this.BaseWordLst)
                {
                    //読み方同一の場合
                    if (item.getReadPattern() == this.SchReadPattern)
                    {
                        Word = item;        //該当の基本単語を取得
                        break;
                    }
                }

                if (Word == null)
                {
                    return "(単語がありません)";
                }
            }
            else
            {
                return "(単語がありません)";
            }

            //メインの文字列を作成
            string ChMain;
            // DispNum 0, which remains when no positive number was ever set, falls to the default
            // branch and shows the word.
            switch (this.DispNum)
            {
                case 1:     //単語
                    ChMain = Word.getWord(null);
                    break;
                case 2:     //読み方１
                    ChMain = Word.getRead1(null);
                    break;
                case 3:     //読み方２
                    ChMain = Word.getRead2(null);
                    break;
                default:    //単語
                    ChMain = Word.getWord(null);
                    break;
            }


            switch (this.SubDispNum)
            {
                case 0:     //補助表示なし
                    // With subsidiary display off only the main text is returned.
                    return ChMain;

                default:
                    break;
            }

            //サブの文字列を作成
            string ChSub;
            switch (this.SubDispNum)
            {
                case 1:     //単語
                    ChSub = Word.getWord(null);
                    break;
                case 2:     //読み方１
                    ChSub = Word.getRead1(null);
                    break;
                case 3:     //読み方２
                    ChSub = Word.getRead2(null);
                    break;
                default:    //単語
                    ChSub = Word.getWord(null);
                    break;
            }

            // Main text, a space, then the sub text inside 【】; e.g. DispNum 2 and SubDispNum 1
            // give the first reading followed by the word in brackets.
            return string.Format("{0} 【{1}】", ChMain,ChSub);
        }


#region IDisposable メンバ

        /// <summary>
        /// Without a finalizer, Release runs only through Dispose(); an override of this method
        /// must call the base to get the items disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                this.Release();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

#endregion
    }

}
