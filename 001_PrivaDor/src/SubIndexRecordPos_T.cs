///////////////////////////////////////////////////////////////////////////////
//
// .NET Framework 用インデックス順次編成ファイルヘルパークラス
//
///////////////////////////////////////////////////////////////////////////////


namespace PrivaDor
{
	/// <summary>
	/// Groups six SubIndexRecord references, one for each position held in a record header
	/// (previous, next, parent, lower child, upper child and data record), as plain public fields
	/// with no logic.
	/// </summary>
	public class SubIndexRecordPos_T
	{
		///  前結合レコード
		public SubIndexRecord PrevPos;
		///  次結合レコード
		public SubIndexRecord NextPos;
		///  親結合レコード
		public SubIndexRecord ParentPos;
		///  下位結合レコード
		public SubIndexRecord LtChildPos;
		///  上位結合レコード
		public SubIndexRecord GtChildPos;
		///  対応データレコード
		public SubIndexRecord ExtRecPos;
	}
}
