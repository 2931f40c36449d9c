namespace Telecontrol.Controls
{
    using System;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// The address dropdown: one label per address, one under another; clicking one raises _lbl_Click with its text.
    /// </summary>
    public class LocalIpList : UserControl
    {
        public event Action<string> _lbl_Click;

        /// <summary>
        /// Adds one label per match without removing earlier ones, then sizes the control to 330
        /// pixels wide and 36 per match. An empty collection gives zero height.
        /// </summary>
        public MatchCollection collection
        {
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    Label label = new Label();
                    label.AutoSize = true;
                    label.Cursor = Cursors.Hand;
                    label.Font = new Font("微软雅黑", 24f, FontStyle.Regular, GraphicsUnit.Pixel);
                    label.ForeColor = Color.FromArgb(0xff, 0xa1, 13);
                    // Rows are 36 pixels apart, the same step used for the height: three matches
                    // give 108 pixels.
                    label.Location = new Point(14, i * 0x24);
                    label.Text = value[i].Value;
                    label.Click += new EventHandler(this.lbl_Click);
                    base.Controls.Add(label);
                }
                base.Size = new Size(0x14a, value.Count * 0x24);
            }
        }

        private void lbl_Click(object sender, EventArgs e)
        {
            if (this._lbl_Click != null)
            {
                // Handlers get the address as the label shows it.
                this._lbl_Click(((Label)sender).Text);
            }
        }
    }
}
