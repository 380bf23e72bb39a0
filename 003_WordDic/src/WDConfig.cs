namespace WordDic
{
	/// <summary>
	/// 設定ダイアログ: the settings are fixed in code (Form1.ReadConfig), so it only closes.
	/// </summary>
	public class WDConfig : WDDialog
	{
		public WDConfig()
			: base("設定", "設定は変更できません。")
		{
		}
	}
}
