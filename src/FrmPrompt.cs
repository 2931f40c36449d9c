namespace Telecontrol
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A small modal prompt in the main window's style: the message, 确定 and, with OKCancel, 取消.
    /// </summary>
    public class FrmPrompt : Form
    {
        private Button btnCancel;
        private Button btnOK;
        private Label lblMessage;
        private Label lblTitle;

        public FrmPrompt(string message, MessageBoxButtons buttons)
        {
            this.InitializeComponent();
            this.lblMessage.Text = message;
            // 取消 appears only for OKCancel. Both buttons set DialogResult, so ShowDialog returns
            // OK or Cancel.
            this.btnCancel.Visible = buttons == MessageBoxButtons.OKCancel;
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblMessage = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            base.SuspendLayout();
            this.lblTitle.BackColor = Color.FromArgb(0xf7, 0xa6, 0x23);
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.ForeColor = Color.White;
            this.lblTitle.Size = new Size(400, 40);
            this.lblTitle.Text = "提示";
            this.lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new Point(30, 60);
            this.btnOK.BackColor = Color.FromArgb(0xf7, 0xa6, 0x23);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(90, 150);
            this.btnOK.Size = new Size(100, 34);
            this.btnOK.Text = "确定";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(210, 150);
            this.btnCancel.Size = new Size(100, 34);
            this.btnCancel.Text = "取消";
            base.AcceptButton = this.btnOK;
            base.CancelButton = this.btnCancel;
            this.BackColor = Color.White;
            base.ClientSize = new Size(400, 200);
            base.Controls.Add(this.lblMessage);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.lblTitle);
            this.Font = new Font("微软雅黑", 12f);
            this.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            base.FormBorderStyle = FormBorderStyle.None;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "提示";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
