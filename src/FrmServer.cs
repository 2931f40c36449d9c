/*
 * Shows a borderless window that publishes this machine's IPv4 addresses as a QR code and as a
 * pick list, then starts the listening service. On load, GetLocalV4IpList builds one
 * space-separated address string, which feeds the QR image. LoadListView builds its own copy of
 * that string and splits it into the drop-down list, whose first entry goes into lblCurrentIp. The
 * custom title bar hands mouse drags to Windows as caption clicks so the window can be moved. The
 * close button asks for confirmation, and any close of this form ends the application.
 */
namespace Telecontrol
{
    using AllCommon;
    using AllCommon.Helper;
    using Server.Common;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Telecontrol.Controls;
    using Telecontrol.Properties;

    public class FrmServer : Form
    {
        /// <summary>
        /// Win32 values for the GetClassLong, SetClassLong and SendMessage calls below; they follow
        /// the user32 definitions, not WinForms enums.
        /// </summary>
        private const int CS_DROPSHADOW = 0x20000;
        private IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private const int GCL_STYLE = -26;
        private const int HT_CAPTION = 2;
        private Label label2;
        private Label lblCurrentIp;
        private Label lblServerIp;
        private Label lblTitle;
        private NotifyIcon Notify1;
        private Panel panel1;
        private Panel panel2;
        private PictureBox picAbout;
        private PictureBox picClose;
        private PictureBox picMin;
        private PictureBox picQRcode;
        private PictureBox picSetting;
        private Panel pnlDisplayButton;
        private Panel pnlLocalIpList;
        private Panel pnlQR;
        private Panel pnlTitle;
        private ToolStripSeparator toolStripMenuItem1;
        private const int WM_NCLBUTTONDOWN = 0xa1;
        private ToolStripMenuItem 关于ToolStripMenuItem;
        private ToolStripMenuItem 退出ToolStripMenuItem;

        public FrmServer()
        {
            this.InitializeComponent();
            // UserPaint, OptimizedDoubleBuffer and AllPaintingInWmPaint together paint the form
            // off-screen in one pass, which cuts flicker on resize; UpdateStyles applies the new
            // styles at once.
            base.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            base.UpdateStyles();
            // GCL_STYLE with CS_DROPSHADOW adds a drop shadow to the window class,
            // which FormBorderStyle.None otherwise leaves without a frame. The change applies to
            // every window of this class.
            SetClassLong(base.Handle, GCL_STYLE, GetClassLong(base.Handle, GCL_STYLE) | CS_DROPSHADOW);
            // The form icon and the tray icon both come from the same resource, so they always
            // match.
            base.Icon = Resources.移动授课;
            this.Notify1.Icon = Resources.移动授课;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FrmServer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends the whole message loop, not just this form, so closing here also ends the rest
            // of the application. Application.Exit closes this form again with ApplicationExitCall,
            // which must not call it once more.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                Application.Exit();
            }
        }

        private void FrmServer_Load(object sender, EventArgs e)
        {
            LogHelper.WriteLog(typeof(FrmServer), "记录本地IP地址");
            // An empty string means no IPv4 address was found, which is why the QR step below
            // tests Length.
            string localV4IpList = this.GetLocalV4IpList();
            LogHelper.WriteLog(typeof(FrmServer), "创建二维码");
            // The QR payload is the whole space-separated list, so the tablet receives every
            // candidate address. Without an IPv4 address there is nothing to encode.
            if (localV4IpList.Length > 0)
            {
                this.picQRcode.Image = QRCode.CreateQRCodeImage(localV4IpList);
            }
            this.LoadListView();
            LogHelper.WriteLog(typeof(FrmServer), "准备开启监听服务");
            // The listener starts only after the UI is filled.
            ServerManger.Instance.Start();
        }

        private IPAddress GetLocalV4IP()
        {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                // InterNetwork is IPv4, so IPv6 addresses are skipped.
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address;
                }
            }
            return IPAddress.Parse("192.168.0.1");
        }

        private string GetLocalV4IpList()
        {
            string str = string.Empty;
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    str = str + address.ToString() + " ";
                }
            }
            return str;
        }

        /// <summary>
        /// Both pnlTitle and lblTitle send MouseDown to pnlTitle_MouseDown, so dragging either
        /// moves the window; the tray menu reuses picAbout_Click and picClose_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(FrmServer));
            this.pnlTitle = new Panel();
            this.picClose = new PictureBox();
            this.picAbout = new PictureBox();
            this.picMin = new PictureBox();
            this.picSetting = new PictureBox();
            this.lblTitle = new Label();
            this.label2 = new Label();
            this.picQRcode = new PictureBox();
            this.pnlQR = new Panel();
            this.Notify1 = new NotifyIcon(this.components);
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.关于ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.退出ToolStripMenuItem = new ToolStripMenuItem();
            this.panel1 = new Panel();
            this.pnlLocalIpList = new Panel();
            this.panel2 = new Panel();
            this.lblCurrentIp = new Label();
            this.pnlDisplayButton = new Panel();
            this.lblServerIp = new Label();
            this.pnlTitle.SuspendLayout();
            ((ISupportInitialize)this.picClose).BeginInit();
            ((ISupportInitialize)this.picAbout).BeginInit();
            ((ISupportInitialize)this.picMin).BeginInit();
            ((ISupportInitialize)this.picSetting).BeginInit();
            ((ISupportInitialize)this.picQRcode).BeginInit();
            this.pnlQR.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.pnlTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTitle.BackColor = Color.FromArgb(0xf7, 0xa6, 0x23);
            this.pnlTitle.Controls.Add(this.picClose);
            this.pnlTitle.Controls.Add(this.picAbout);
            this.pnlTitle.Controls.Add(this.picMin);
            this.pnlTitle.Controls.Add(this.picSetting);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Location = new Point(1, 1);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new Size(0x406, 0x4b);
            this.pnlTitle.TabIndex = 0;
            this.pnlTitle.MouseDown += new MouseEventHandler(this.pnlTitle_MouseDown);
            this.picClose.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.picClose.Image = Resources.close;
            this.picClose.Location = new Point(0x3bd, 20);
            this.picClose.Name = "picClose";
            this.picClose.Size = new Size(0x22, 0x22);
            this.picClose.SizeMode = PictureBoxSizeMode.Zoom;
            this.picClose.TabIndex = 4;
            this.picClose.TabStop = false;
            this.picClose.Click += new EventHandler(this.picClose_Click);
            this.picAbout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.picAbout.BackColor = Color.Transparent;
            this.picAbout.Cursor = Cursors.Hand;
            this.picAbout.Image = (Image)manager.GetObject("picAbout.Image");
            this.picAbout.Location = new Point(0x35e, 20);
            this.picAbout.Name = "picAbout";
            this.picAbout.Size = new Size(0x22, 0x22);
            this.picAbout.TabIndex = 2;
            this.picAbout.TabStop = false;
            this.picAbout.Click += new EventHandler(this.picAbout_Click);
            this.picMin.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.picMin.BackColor = Color.Transparent;
            this.picMin.Cursor = Cursors.Hand;
            this.picMin.Image = Resources.窗口最小化按钮;
            this.picMin.Location = new Point(0x2af, 20);
            this.picMin.Name = "picMin";
            this.picMin.Size = new Size(0x22, 0x22);
            this.picMin.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picMin.TabIndex = 1;
            this.picMin.TabStop = false;
            this.picMin.Click += new EventHandler(this.picMin_Click);
            this.picSetting.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.picSetting.BackColor = Color.Transparent;
            this.picSetting.Cursor = Cursors.Hand;
            this.picSetting.Image = (Image)manager.GetObject("picSetting.Image");
            this.picSetting.Location = new Point(0x305, 20);
            this.picSetting.Name = "picSetting";
            this.picSetting.Size = new Size(0x22, 0x22);
            this.picSetting.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picSetting.TabIndex = 1;
            this.picSetting.TabStop = false;
            this.picSetting.Click += new EventHandler(this.picSetting_Click);
            this.lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("微软雅黑", 27f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.lblTitle.ForeColor = Color.White;
            this.lblTitle.Location = new Point(12, 0x10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(0xec, 0x2e);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "优课连接助手";
            this.lblTitle.MouseDown += new MouseEventHandler(this.pnlTitle_MouseDown);
            this.label2.Anchor = AnchorStyles.Top;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("微软雅黑", 22f);
            this.label2.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.label2.Location = new Point(0xe1, 0x1b);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x25a, 0x27);
            this.label2.TabIndex = 0;
            this.label2.Text = "扫描二维码，连接教师PAD和白板/一体机。";
            this.picQRcode.Anchor = AnchorStyles.Top;
            this.picQRcode.Location = new Point(0x39, 0x13);
            this.picQRcode.Name = "picQRcode";
            this.picQRcode.Size = new Size(0xe8, 0xe8);
            this.picQRcode.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picQRcode.TabIndex = 0;
            this.picQRcode.TabStop = false;
            this.pnlQR.Anchor = AnchorStyles.Top;
            this.pnlQR.BorderStyle = BorderStyle.FixedSingle;
            this.pnlQR.Controls.Add(this.picQRcode);
            this.pnlQR.Enabled = false;
            this.pnlQR.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.pnlQR.Location = new Point(0x150, 0x55);
            this.pnlQR.Name = "pnlQR";
            this.pnlQR.Size = new Size(0x160, 0x112);
            this.pnlQR.TabIndex = 1;
            this.Notify1.ContextMenuStrip = this.contextMenuStrip1;
            this.Notify1.Text = "优课连接助手";
            this.Notify1.Visible = true;
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.关于ToolStripMenuItem, this.toolStripMenuItem1, this.退出ToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(0x65, 0x36);
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new Size(0x64, 0x16);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new EventHandler(this.picAbout_Click);
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(0x61, 6);
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new Size(0x64, 0x16);
            this.退出ToolStripMenuItem.Text = "退出";
            this.退出ToolStripMenuItem.Click += new EventHandler(this.picClose_Click);
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.pnlLocalIpList);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.lblServerIp);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.pnlQR);
            this.panel1.Location = new Point(1, 0x4c);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x406, 0x22e);
            this.panel1.TabIndex = 4;
            this.pnlLocalIpList.Anchor = AnchorStyles.Top;
            this.pnlLocalIpList.AutoScroll = true;
            this.pnlLocalIpList.BackgroundImage = Resources.服务端_下来条背景;
            this.pnlLocalIpList.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlLocalIpList.Location = new Point(0x150, 0x1ad);
            this.pnlLocalIpList.Name = "pnlLocalIpList";
            this.pnlLocalIpList.Size = new Size(350, 0x75);
            this.pnlLocalIpList.TabIndex = 5;
            this.pnlLocalIpList.Visible = false;
            this.panel2.Anchor = AnchorStyles.Top;
            this.panel2.BackgroundImage = Resources.服务端_文本框背景;
            this.panel2.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel2.Controls.Add(this.lblCurrentIp);
            this.panel2.Controls.Add(this.pnlDisplayButton);
            this.panel2.Location = new Point(0x150, 0x181);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x160, 0x30);
            this.panel2.TabIndex = 4;
            this.lblCurrentIp.Anchor = AnchorStyles.Top;
            this.lblCurrentIp.AutoSize = true;
            this.lblCurrentIp.Font = new Font("微软雅黑", 24f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.lblCurrentIp.ForeColor = Color.FromArgb(0xff, 0xa1, 13);
            this.lblCurrentIp.Location = new Point(14, 8);
            this.lblCurrentIp.Name = "lblCurrentIp";
            this.lblCurrentIp.Size = new Size(0xc8, 0x1f);
            this.lblCurrentIp.TabIndex = 1;
            this.lblCurrentIp.Text = "192.168.191.191";
            this.pnlDisplayButton.Anchor = AnchorStyles.Top;
            this.pnlDisplayButton.BackColor = Color.Transparent;
            this.pnlDisplayButton.BackgroundImage = Resources.服务端_下拉按钮;
            this.pnlDisplayButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlDisplayButton.Location = new Point(0x12b, 1);
            this.pnlDisplayButton.Name = "pnlDisplayButton";
            this.pnlDisplayButton.Size = new Size(0x33, 0x2d);
            this.pnlDisplayButton.TabIndex = 0;
            this.pnlDisplayButton.Click += new EventHandler(this.pnlDisplayButton_Click);
            this.lblServerIp.Anchor = AnchorStyles.Top;
            this.lblServerIp.AutoSize = true;
            this.lblServerIp.Font = new Font("微软雅黑", 24f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.lblServerIp.ForeColor = Color.FromArgb(0xf7, 0xa6, 0x23);
            this.lblServerIp.Location = new Point(0xe0, 0x18a);
            this.lblServerIp.Name = "lblServerIp";
            this.lblServerIp.Size = new Size(0x61, 0x1f);
            this.lblServerIp.TabIndex = 2;
            this.lblServerIp.Text = "当前IP :";
            this.lblServerIp.TextAlign = ContentAlignment.MiddleCenter;
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(0x55, 0x55, 0x55);
            base.ClientSize = new Size(0x408, 0x27b);
            base.Controls.Add(this.pnlTitle);
            base.Controls.Add(this.panel1);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "FrmServer";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "优课连接助手";
            base.FormClosing += new FormClosingEventHandler(this.FrmServer_FormClosing);
            base.Load += new EventHandler(this.FrmServer_Load);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((ISupportInitialize)this.picClose).EndInit();
            ((ISupportInitialize)this.picAbout).EndInit();
            ((ISupportInitialize)this.picMin).EndInit();
            ((ISupportInitialize)this.picSetting).EndInit();
            ((ISupportInitialize)this.picQRcode).EndInit();
            this.pnlQR.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            base.ResumeLayout(false);
        }

        private void LoadListView()
        {
            MatchCollection collection = Regex.Matches(this.GetLocalV4IpList(), @"(\d{1,3}\.{1}){3}\d{1,3}");
            LocalIpList list1 = new LocalIpList();
            list1.collection = collection;
            // Picking an entry copies it into lblCurrentIp and hides the panel that
            // pnlDisplayButton_Click showed.
            list1._lbl_Click += delegate (string s) {
                this.lblCurrentIp.Text = s;
                this.pnlLocalIpList.Visible = false;
            };
            list1.Location = new Point(1, 1);
            // The list lives inside pnlLocalIpList, which stays hidden until the drop-down button
            // is clicked.
            this.pnlLocalIpList.Controls.Add(list1);
            // Left empty when no IPv4 address was found.
            this.lblCurrentIp.Text = (collection.Count > 0) ? collection[0].Value : string.Empty;
        }

        private void picAbout_Click(object sender, EventArgs e)
        {
            using (FrmAbout about = new FrmAbout())
            {
                about.ShowDialog();
            }
        }

        /// <summary>
        /// Shared by the close picture and the tray exit item; Close raises FormClosing, which then
        /// ends the whole application.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            using (FrmPrompt prompt = new FrmPrompt("关闭可能会导致移动授课退出\n是否关闭？", MessageBoxButtons.OKCancel))
            {
                if (prompt.ShowDialog() == DialogResult.OK)
                {
                    this.Close();
                }
            }
        }

        private void picMin_Click(object sender, EventArgs e)
        {
            base.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Only shows the list; it is hidden again when an entry is picked in LoadListView's
        /// handler.
        /// </summary>
        private void pnlDisplayButton_Click(object sender, EventArgs e)
        {
            this.pnlLocalIpList.Visible = true;
        }

        /// <summary>
        /// Releasing mouse capture and sending WM_NCLBUTTONDOWN with HT_CAPTION makes Windows treat
        /// the press as a title-bar press and run its own move loop; only single left clicks start
        /// a drag, so double clicks do nothing here.
        /// </summary>
        private void pnlTitle_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (e.Clicks == 1))
            {
                if (Environment.OSVersion.Version.Major == 5)
                {
                    ReleaseCapture();
                    SendMessageSafe(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                }
                else
                {
                    ReleaseCapture();
                    SendMessageSafe(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                }
            }
        }

        private void picSetting_Click(object sender, EventArgs e)
        {
            using (FrmSetting setting = new FrmSetting())
            {
                setting.ShowDialog();
            }
        }

        /// <summary>
        /// These signatures pass the class style as a 32-bit int, which is enough to read and set
        /// the CS_DROPSHADOW bit.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern int GetClassLong(IntPtr hwnd, int nIndex);
        [DllImport("user32.dll", SetLastError=true)]
        public static extern int ReleaseCapture();
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern int SetClassLong(IntPtr hwnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", SetLastError=true)]
        private static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        /// <summary>
        /// Public wrapper around the private SendMessage import; it passes the arguments and the
        /// result through unchanged.
        /// </summary>
        public static IntPtr SendMessageSafe(IntPtr hwnd, int wMsg, int wParam, int lParam)
        {
            return SendMessage(hwnd, wMsg, wParam, lParam);
        }
    }
}
