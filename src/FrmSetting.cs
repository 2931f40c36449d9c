namespace Telecontrol
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Telecontrol.Properties;

    public class FrmSetting : Form
    {
        private Button btnCancel;
        private Button btnOK;
        private Label lblNote;
        private Label lblPort;
        private NumericUpDown numPort;

        public FrmSetting()
        {
            this.InitializeComponent();
            // The stored port must lie within 1 to 65535, or setting Value throws
            // ArgumentOutOfRangeException.
            this.numPort.Value = Settings.Default.Port;
        }

        /// <summary>
        /// Saved at once, but a running listener keeps its port until the next start.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Settings.Default.Port = (int)this.numPort.Value;
            Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            this.lblPort = new Label();
            this.numPort = new NumericUpDown();
            this.lblNote = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)this.numPort).BeginInit();
            base.SuspendLayout();
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(30, 32);
            this.lblPort.Text = "监听端口";
            this.numPort.Location = new Point(130, 28);
            this.numPort.Maximum = 65535;
            this.numPort.Minimum = 1;
            this.numPort.Size = new Size(120, 30);
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new Point(30, 76);
            this.lblNote.Text = "新端口在下次启动时生效。";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(90, 120);
            this.btnOK.Size = new Size(100, 34);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(210, 120);
            this.btnCancel.Size = new Size(100, 34);
            this.btnCancel.Text = "取消";
            base.AcceptButton = this.btnOK;
            base.CancelButton = this.btnCancel;
            this.BackColor = Color.White;
            base.ClientSize = new Size(400, 180);
            base.Controls.Add(this.lblPort);
            base.Controls.Add(this.numPort);
            base.Controls.Add(this.lblNote);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.btnCancel);
            this.Font = new Font("微软雅黑", 12f);
            this.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "设置";
            ((ISupportInitialize)this.numPort).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
