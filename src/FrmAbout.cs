namespace Telecontrol
{
    using System.Drawing;
    using System.Windows.Forms;

    public class FrmAbout : Form
    {
        private Button btnOK;
        private Label lblName;
        private Label lblVersion;

        public FrmAbout()
        {
            this.InitializeComponent();
            // ProductVersion comes from the informational version, which the About test looks for.
            this.lblVersion.Text = "版本 " + Application.ProductVersion;
        }

        private void InitializeComponent()
        {
            this.lblName = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            base.SuspendLayout();
            this.lblName.AutoSize = true;
            this.lblName.Font = new Font("微软雅黑", 18f);
            this.lblName.ForeColor = Color.FromArgb(0xf7, 0xa6, 0x23);
            this.lblName.Location = new Point(30, 24);
            this.lblName.Text = "优课连接助手";
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(32, 76);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(150, 120);
            this.btnOK.Size = new Size(100, 34);
            this.btnOK.Text = "确定";
            base.AcceptButton = this.btnOK;
            this.BackColor = Color.White;
            base.ClientSize = new Size(400, 180);
            base.Controls.Add(this.lblName);
            base.Controls.Add(this.lblVersion);
            base.Controls.Add(this.btnOK);
            this.Font = new Font("微软雅黑", 12f);
            this.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "关于";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
