using System;
using System.Drawing;
using System.Windows.Forms;

namespace Simulator
{
    /// <summary>
    /// A small borderless message window: ShowMsg shows the text for a moment, then the window hides
    /// itself.
    /// </summary>
    public class TransForm : Form
    {
        private Label lblMsg = new Label();
        private Timer timer = new Timer();

        public TransForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(65, 87, 110);
            Opacity = 0.9;
            Size = new Size(300, 60);
            lblMsg.Dock = DockStyle.Fill;
            lblMsg.ForeColor = Color.White;
            lblMsg.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblMsg);
            timer.Interval = 1500;
            timer.Tick += (s, e) => { timer.Stop(); Hide(); };
        }

        public void ShowMsg(string msg)
        {
            lblMsg.Text = msg;
            Show();
            timer.Stop();
            timer.Start();
        }
    }
}
