using System;
using System.Drawing;
using System.Windows.Forms;

namespace WordDic
{
	/// <summary>
	/// バージョン情報ダイアログ: the program's name and version.
	/// </summary>
	public class WDVerDialog : Form
	{
		public WDVerDialog()
		{
			Label labelVer = new Label();
			Button buttonOK = new Button();
			labelVer.Text = String.Format("{0}\nVersion {1}", Application.ProductName, Application.ProductVersion);
			labelVer.Location = new Point(12, 12);
			labelVer.Size = new Size(260, 40);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(197, 60);
			this.Text = "バージョン情報";
			this.ClientSize = new Size(284, 95);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = buttonOK;
			this.Controls.Add(labelVer);
			this.Controls.Add(buttonOK);
		}
	}
}
