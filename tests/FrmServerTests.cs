namespace Telecontrol.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Telecontrol.Controls;
    using Telecontrol.Properties;
    using Xunit;
    using ZXing;

    public class FrmServerTests
    {
        [Fact]
        public void Start_ShowsTitleButtonsQrCodeOfEveryAddressAndLogs()
        {
            FrmServer form = Open();
            Assert.Equal("优课连接助手", form.Text);
            foreach (string name in new string[] { "picClose", "picMin", "picAbout", "picSetting" })
            {
                Assert.NotNull(Field<PictureBox>(form, name).Image);
            }
            Assert.NotEqual(0, FrmServer.GetClassLong(form.Handle, -26) & 0x20000);
            IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName()).Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
            // Every IPv4 address followed by a space, the last one included. Two addresses give "a
            // b ", and the QR text must match that exactly.
            string list = string.Concat(addresses.Select(a => a + " "));
            Assert.Equal(list, new BarcodeReader().Decode((Bitmap)Field<PictureBox>(form, "picQRcode").Image).Text);
            Assert.Equal(addresses[0].ToString(), Field<Label>(form, "lblCurrentIp").Text);
            foreach (string step in new string[] { "记录本地IP地址", "创建二维码", "准备开启监听服务" })
            {
                Assert.Contains("Telecontrol.FrmServer " + step, Log());
            }
            form.Dispose();
        }

        [Fact]
        public void Dropdown_PickedAddressBecomesCurrentAndListHides()
        {
            FrmServer form = Open();
            Panel list = Field<Panel>(form, "pnlLocalIpList");
            Label current = Field<Label>(form, "lblCurrentIp");
            Click(Field<Panel>(form, "pnlDisplayButton"));
            Assert.True(list.Visible);
            // Cleared so the assertion below shows that the click set it.
            current.Text = string.Empty;
            // The last label, so that with several addresses the pick differs from the first one
            // shown by default.
            Label address = list.Controls.OfType<LocalIpList>().Single().Controls.OfType<Label>().Last();
            Click(address);
            Assert.Equal(address.Text, current.Text);
            Assert.False(list.Visible);
            form.Dispose();
        }

        [Fact]
        public void Minimize_MinimizesTheWindow()
        {
            FrmServer form = Open();
            Click(Field<PictureBox>(form, "picMin"));
            // The window state changes asynchronously, so poll for it.
            Until(() => form.WindowState == FormWindowState.Minimized);
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            form.Dispose();
        }

        [Fact]
        public void Service_LogsClientConnectionLinesAndDisconnection()
        {
            FrmServer form = Open();
            string client;
            // Loopback works because the listener binds every local address. Disposing the client
            // closes it, which ends the server's read loop.
            using (TcpClient tcp = new TcpClient("127.0.0.1", Settings.Default.Port))
            {
                client = tcp.Client.LocalEndPoint.ToString();
                // The newline ends the line that the server logs.
                byte[] data = Encoding.UTF8.GetBytes("你好 tablet\n");
                tcp.GetStream().Write(data, 0, data.Length);
            }
            // Client threads log on their own schedule, so wait for the last entry before checking
            // the others.
            Until(() => Log().Contains("客户端断开 " + client));
            Assert.Contains("Server.Common.ServerManger 客户端连接 " + client, Log());
            Assert.Contains("收到 " + client + " 你好 tablet", Log());
            Assert.Contains("客户端断开 " + client, Log());
            form.Dispose();
        }

        [Fact]
        public void Close_AsksAndEndsTheMessageLoopOnlyOnOk()
        {
            FrmServer form = new FrmServer();
            bool keptOnCancel = false;
            FrmPrompt cancelled = null;
            // Run starts the message loop that these timers need. The second WhenOpen is queued
            // before the second click, because the modal prompt blocks inside Click.
            WhenOpen<FrmServer>(delegate (FrmServer f)
            {
                WhenOpen<FrmPrompt>(delegate (FrmPrompt p)
                {
                    cancelled = p;
                    Press(p, "取消");
                });
                Click(Field<PictureBox>(f, "picClose"));
                // Read after the cancelled prompt has returned.
                keptOnCancel = f.Visible;
                WhenOpen<FrmPrompt>(p => Press(p, "确定"));
                Click(Field<PictureBox>(f, "picClose"));
            });
            // Returns only when the form closes, so the test hangs if 确定 fails to close it.
            Application.Run(form);
            Assert.True(keptOnCancel);
            Assert.True(cancelled.IsDisposed);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void About_ShowsNameAndVersion()
        {
            FrmServer form = Open();
            string texts = null;
            WhenOpen<FrmAbout>(delegate (FrmAbout a)
            {
                texts = string.Join(" ", a.Controls.OfType<Label>().Select(l => l.Text));
                Press(a, "确定");
            });
            Click(Field<PictureBox>(form, "picAbout"));
            Assert.Contains("优课连接助手", texts);
            Assert.Contains(typeof(FrmServer).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, texts);
            form.Dispose();
        }

        [Fact]
        public void Settings_OkStoresThePortCancelLeavesIt()
        {
            FrmServer form = Open();
            int port = Settings.Default.Port;
            try
            {
                // Cancel comes first so the unchanged port is checked against a known baseline.
                foreach (string button in new string[] { "取消", "确定" })
                {
                    WhenOpen<FrmSetting>(delegate (FrmSetting s)
                    {
                        Field<NumericUpDown>(s, "numPort").Value = port + 1;
                        Press(s, button);
                    });
                    Click(Field<PictureBox>(form, "picSetting"));
                    // Reload rereads what was saved, so the assertion checks Save, not just the
                    // value in memory.
                    Settings.Default.Reload();
                    Assert.Equal(button == "确定" ? port + 1 : port, Settings.Default.Port);
                }
            }
            finally
            {
                // Restores the original port so later runs and tests listen where they expect.
                Settings.Default.Port = port;
                Settings.Default.Save();
                form.Dispose();
            }
        }

        [Fact]
        public void TrayMenu_AboutOpensAboutAndExitAsks()
        {
            FrmServer form = Open();
            bool about = false;
            WhenOpen<FrmAbout>(delegate (FrmAbout a)
            {
                about = true;
                Press(a, "确定");
            });
            Field<ToolStripMenuItem>(form, "关于ToolStripMenuItem").PerformClick();
            Assert.True(about);
            WhenOpen<FrmPrompt>(p => Press(p, "取消"));
            // Cancelling the exit prompt must leave the form open.
            Field<ToolStripMenuItem>(form, "退出ToolStripMenuItem").PerformClick();
            Assert.True(form.Visible);
            form.Dispose();
        }

        private static FrmServer Open()
        {
            FrmServer form = new FrmServer();
            form.Show();
            // Lets the handlers queued by Show run before the test inspects the form.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Reads a private instance field by name. A misspelt name returns null and fails with
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Click(Control control)
        {
            // Invokes OnClick directly because PictureBox and Panel have no PerformClick. Click
            // fires without a mouse.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        private static void Press(Form form, string text)
        {
            // Single throws unless exactly one button carries the text.
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// A modal dialog blocks the call that opens it, so the action is queued first on a UI
        /// timer. Every 100 ms it looks for a visible form of T and disposes itself so the action
        /// runs once.
        /// </summary>
        private static void WhenOpen<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        private static void Until(Func<bool> done)
        {
            // Waits at most 50 × 100 ms, 5 seconds, then returns without failing. The caller's
            // assertions report a timeout.
            for (int i = 0; i < 50 && !done(); i++)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
        }

        private static string Log()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(FrmServer).Assembly.Location), "log.txt");
            // FileShare.ReadWrite lets the read proceed while the program may still be appending.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
