using System;
using System.Windows.Forms;

namespace WordDic
{
	/// <summary>
	/// バージョン情報ダイアログ: the program's name and version.
	/// </summary>
	public class WDVerDialog : WDDialog
	{
		public WDVerDialog()
			: base("バージョン情報", String.Format("{0}\nVersion {1}", Application.ProductName, Application.ProductVersion))
		{
		}
	}
}
