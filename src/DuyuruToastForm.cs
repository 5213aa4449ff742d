/*
 * Shows an announcement in a borderless, always-on-top window 24 pixels in from the bottom-right
 * of the working area, and closes it by itself after eight seconds. The countdown starts from the
 * Shown event, so it runs only once the window is actually displayed, and the timer is disposed
 * together with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EduLock
{
    /// <summary>
    /// Tahta kilitli değilken gelen duyuruyu ekranın sağ alt köşesinde birkaç saniye gösterir.
    /// </summary>
    public class DuyuruToastForm : Form
    {
        /// <summary>
        /// Interval is in milliseconds. Each tick calls Close on the form.
        /// </summary>
        private readonly Timer kapanmaTimer = new Timer { Interval = 8000 };

        public DuyuruToastForm(string mesaj)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.FromArgb(8, 22, 72);
            Size = new Size(420, 130);

            Label lblMesaj = new Label
            {
                Text = "DUYURU\r\n" + mesaj,
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 12f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(16, 8, 16, 8)
            };
            Controls.Add(lblMesaj);

            // When no primary screen is reported, it falls back to the working area of the screen
            // under the cursor.
            Rectangle alan = Screen.PrimaryScreen?.WorkingArea ?? Screen.FromPoint(Cursor.Position).WorkingArea;
            // Example: a 1920 x 1040 working area at the origin puts the 420 x 130 window at
            // (1476, 886).
            Location = new Point(alan.Right - Width - 24, alan.Bottom - Height - 24);

            kapanmaTimer.Tick += (_, _) => Close();
            Shown += (_, _) => kapanmaTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is not in a components container, so it is disposed here explicitly.
            if (disposing) kapanmaTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
