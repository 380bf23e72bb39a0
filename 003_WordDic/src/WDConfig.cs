using System.Drawing;
using System.Windows.Forms;

namespace WordDic
{
	/// <summary>
	/// 設定ダイアログ: the settings are fixed in code (Form1.ReadConfig), so it only closes.
	/// </summary>
	public class WDConfig : Form
	{
		public WDConfig()
		{
			Label labelCfg = new Label();
			Button buttonOK = new Button();
			labelCfg.Text = "設定は変更できません。";
			labelCfg.Location = new Point(12, 12);
			labelCfg.Size = new Size(260, 40);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(197, 60);
			this.Text = "設定";
			this.ClientSize = new Size(284, 95);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = buttonOK;
			this.Controls.Add(labelCfg);
			this.Controls.Add(buttonOK);
		}
	}
}
