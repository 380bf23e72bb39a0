/*
 * Holds the program's settings as public fields, which other code fills and reads directly. Fields
 * ending in A and in B hold the same kind of setting for two sides, while a single group file name
 * serves both.
 */
namespace WordDic
{
	/// <summary>
	/// The program's settings, filled in code by Form1.ReadConfig.
	/// </summary>
	public class WordDicCfg
	{
		// 単語検索で読む読み方インデックス番号(0:読まない)
		public int Read1IdxA;
		public int Read2IdxA;
		public int Read1IdxB;
		public int Read2IdxB;
		// 単語リスト表示設定
		public int WordListSortA1;
		public int WordListSortA2;
		public int WordListDispA;
		public int WordListSubDispA;
		public int WordListSortB1;
		public int WordListSortB2;
		public int WordListDispB;
		public int WordListSubDispB;
		// 辞書ファイル名
		public string GroupFName;
		/// <summary>
		/// Each side has its own segment, word, meaning, translation and relation file names, while
		/// the one group file is shared.
		/// </summary>
		public string SegmentFNameA;
		public string SegmentFNameB;
		public string WordFNameA;
		public string MeanFNameA;
		public string TransFNameA;
		public string RelationFNameA;
		public string WordFNameB;
		public string MeanFNameB;
		public string TransFNameB;
		public string RelationFNameB;
		// 表示用スタイルシート名
		public string XSLTFNameA;
		public string XSLTFNameB;
		// 検索結果メッセージ
		public string WordSchZero;
		public string WordSchAny;
	}
}
