/*
 * Shows a small topmost tool window in the primary screen's bottom-right corner, with a message
 * above a link; a click hands the URL to the shell and ignores any failure.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Simulator
{
    /// <summary>
    /// Shows one game message with its link; clicking the link opens it, and the window closes
    /// when the user closes it.
    /// </summary>
    public class PopUpForm : Form
    {
        public PopUpForm(string msg, string url)
        {
            Text = "游戏消息";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            // Manual placement is needed, or the Location set below is ignored.
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 160);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // A working area ending at 1920,1040 puts the window's top-left at 1600,880.
            Location = new Point(area.Right - Width, area.Bottom - Height);
            TopMost = true;
            Label lblMsg = new Label { Text = msg, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            LinkLabel lnkUrl = new LinkLabel { Text = url, Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, Height = 30 };
            lnkUrl.LinkClicked += (s, e) =>
            {
                try
                {
                    Process.Start(url);
                }
                catch
                {
                }
            };
            // Order matters: the link, added last, docks first and takes the bottom 30 pixels
            // before the label fills the rest.
            Controls.Add(lblMsg);
            Controls.Add(lnkUrl);
        }
    }
}
