using System.Drawing;
using System.Windows.Forms;

namespace WordDic
{
	/// <summary>
	/// A small modal dialog with a message and an OK button, the form of WDVerDialog and WDConfig.
	/// </summary>
	public class WDDialog : Form
	{
		public WDDialog(string inTitle, string inMessage)
		{
			Label labelMsg = new Label();
			Button buttonOK = new Button();
			labelMsg.Text = inMessage;
			labelMsg.Location = new Point(12, 12);
			labelMsg.Size = new Size(260, 40);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(197, 60);
			this.Text = inTitle;
			this.ClientSize = new Size(284, 95);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = buttonOK;
			this.Controls.Add(labelMsg);
			this.Controls.Add(buttonOK);
		}
	}
}
