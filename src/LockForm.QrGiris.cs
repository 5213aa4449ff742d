/*
 * Builds a full-screen popup where a six-digit code is typed, either on an on-screen keypad or
 * with the keyboard, to leave the lock screen, and also supplies drawing helpers for custom
 * rounded panels and buttons. The click handler first awaits QrGirisService.KodUretVeGonderAsync,
 * shows a copy of the returned bitmap beside the keypad, and keeps the typed digits in one local
 * string shared by the keypad buttons, the key handler and the code display's Paint handler.
 * Reaching six digits triggers the login button after a short delay. The code and device name then
 * go to QrGirisService.KodDogrula: a match hides the popup and the lock form and calls
 * MiniKontrolPaneliGoster, while a mismatch warns and clears the digits.
 */
using System;
using Microsoft.Win32;
using QRCoder;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace EduLock
{
    public partial class LockForm : Form
    {

        /// <summary>
        /// The panel's Tag holds its current colour: enter stores hover, leave stores normal, and
        /// each Invalidate makes the Paint handler run again with the new colour.
        /// </summary>
        private void HoverRenkleriniBagla(Panel p, Color normal, Color hover)
        {
            p.Paint += (s, e) =>
            {
                var b = (Panel)s;
                // When Tag holds no Color, as before the first mouse event or if other code puts
                // something else there, the panel paints in the normal colour.
                Color c = b.Tag is Color renk ? renk : normal;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // Math.Max keeps the width and height at least 1, so a panel smaller than the
                // inset still yields a valid rectangle.
                var h = new Rectangle(S(3), S(3), Math.Max(1, b.Width - S(7)), Math.Max(1, b.Height - S(7)));
                using var golgeYol = YuvarlakDikdortgen(h, S(18));
                // Each channel is raised by 75 (blue by 85) and capped at 255, because
                // Color.FromArgb throws on values above 255. For example, c = (200, 100, 50) gives
                // a glow of (255, 175, 135) at alpha 45.
                using var golgeKalem = new Pen(Color.FromArgb(45, Math.Min(255, c.R + 75), Math.Min(255, c.G + 75), Math.Min(255, c.B + 85)), Math.Max(2, S(5)));
                e.Graphics.DrawPath(golgeKalem, golgeYol);
                using var yol = YuvarlakDikdortgen(h, S(18));
                using var dolgu = new LinearGradientBrush(h, Aciklastir(c, 24), Koyulastir(c, 24), 90f);
                using var kenar = new Pen(Color.FromArgb(185, 255, 255, 255), Math.Max(1, S(1)));
                e.Graphics.FillPath(dolgu, yol);
                e.Graphics.DrawPath(kenar, yol);
                var serit = new Rectangle(h.X + S(5), h.Y + S(8), S(7), Math.Max(1, h.Height - S(16)));
                using var seritYol = YuvarlakDikdortgen(serit, S(4));
                using var seritFirca = new SolidBrush(Color.FromArgb(220, Aciklastir(c, 55)));
                e.Graphics.FillPath(seritFirca, seritYol);
                var parlak = new Rectangle(h.X + S(12), h.Y + S(6), Math.Max(1, h.Width - S(24)), Math.Max(S(8), h.Height / 3));
                using var parlakYol = YuvarlakDikdortgen(parlak, S(12));
                using var parlakFirca = new SolidBrush(Color.FromArgb(30, 255, 255, 255));
                e.Graphics.FillPath(parlakFirca, parlakYol);
                // Both lines meet at (dx + S(1), dy) on the vertical centre, so they form a
                // right-pointing chevron near the right edge.
                int dx = b.Width - S(28);
                int dy = b.Height / 2;
                using var ok = new Pen(Color.FromArgb(235, 255, 255, 255), Math.Max(2, S(2)));
                ok.StartCap = LineCap.Round;
                ok.EndCap = LineCap.Round;
                e.Graphics.DrawLine(ok, dx - S(6), dy - S(7), dx + S(1), dy);
                e.Graphics.DrawLine(ok, dx + S(1), dy, dx - S(6), dy + S(7));
            };
            p.MouseEnter += (s, e) =>
            {
                p.Tag = hover;
                p.Invalidate();
            };
            p.MouseLeave += (s, e) =>
            {
                p.Tag = normal;
                p.Invalidate();
            };
        }

        /// <summary>
        /// Does nothing while miniKontrolForm is null. Setting WindowState after Show restores the
        /// form if it was minimized, and then it is raised and focused.
        /// </summary>
        private void MiniKontrolFormunuGoster(object s, EventArgs e)
        {
            if (miniKontrolForm != null)
            {
                miniKontrolForm.Show();
                miniKontrolForm.WindowState = FormWindowState.Normal;
                miniKontrolForm.BringToFront();
                miniKontrolForm.Activate();
            }
        }

        /// <summary>
        /// Rounds v times the scale and never returns less than 1. With a scale of 1.25, v = 17
        /// gives 21.25, which becomes 21. With a scale of 0.05, v = 8 gives 0.4, which rounds to 0
        /// and is lifted to 1.
        /// </summary>
        private static int MiniOlcekle(float olcek, int v)
        {
            return Math.Max(1, (int)Math.Round(v * olcek));
        }

        private static Font MiniFont(float olcek, float size, FontStyle style = FontStyle.Regular)
        {
            // The scale is clamped to 0.86–1.1, and the points-to-pixels factor 4/3 (96 DPI) is
            // applied. For example, size 9 at scale 1.5 uses 1.1 and gives 13.2 px, while size 6
            // at scale 0.5 gives 6.88 px, which the next clamp lifts to 10.
            float sinir = Math.Clamp(olcek, 0.86f, 1.1f);
            float px = size * 1.3333334f * sinir;
            px = Math.Clamp(px, 10f, 34f);
            // The caller owns the returned Font and must dispose it.
            return new Font("Segoe UI", px, style, GraphicsUnit.Pixel);
        }

        private static void MiniPanelCiz(Panel panel, float olcek, PaintEventArgs e)
        {
            // All lengths in this method go through the static scaler with the given scale, so a
            // 1-pixel result is the minimum for every size.
            int O(int v) { return MiniOlcekle(olcek, v); }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var b = new Rectangle(O(8), O(8), Math.Max(1, panel.Width - O(17)), Math.Max(1, panel.Height - O(17)));
            // Runs four passes, for w = 12, 9, 6 and 3. The insets are O(6), O(4), O(3) and O(1)
            // because w / 2 is integer division. The alphas are 20, 26, 32 and 38, so the wide
            // outer rings are the faintest.
            for (int w = 12; w >= 3; w -= 3)
            {
                int x = O(w / 2);
                using var halo = YuvarlakDikdortgen(new Rectangle(b.X + x, b.Y + x, Math.Max(1, b.Width - x * 2), Math.Max(1, b.Height - x * 2)), O(27));
                using var haloKalem = new Pen(Color.FromArgb(Math.Max(10, 44 - w * 2), 160, 45, 255), Math.Max(1, O(w)));
                e.Graphics.DrawPath(haloKalem, halo);
            }
            using var yol = YuvarlakDikdortgen(b, O(28));
            using var dolgu = new LinearGradientBrush(b, Color.FromArgb(252, 7, 17, 45), Color.FromArgb(252, 2, 7, 22), 90f);
            using var kenar = new Pen(Color.FromArgb(235, 152, 65, 255), Math.Max(1, O(2)));
            e.Graphics.FillPath(dolgu, yol);
            e.Graphics.DrawPath(kenar, yol);
            var ust = new Rectangle(b.X + O(16), b.Y + O(12), b.Width - O(32), O(54));
            using var ustYol = YuvarlakDikdortgen(ust, O(18));
            using var ustDolgu = new LinearGradientBrush(ust, Color.FromArgb(24, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), 90f);
            e.Graphics.FillPath(ustDolgu, ustYol);
            // The divider sits 62 scaled units above the panel's bottom edge and spans the width
            // minus 24 units on each side.
            int cizgiY = panel.Height - O(62);
            using var cizgi = new Pen(Color.FromArgb(65, 90, 125, 210), Math.Max(1, O(1)));
            e.Graphics.DrawLine(cizgi, O(24), cizgiY, panel.Width - O(24), cizgiY);
        }

        /// <summary>
        /// Nothing is shown until the awaited call returns. Item1 of its result is used as the QR
        /// image, and everything after builds, shows and then tears down a modal popup.
        /// </summary>
        private async void QrGirisButon_Click(object s, EventArgs ev)
        {
            var bilgi = await QrGirisService.KodUretVeGonderAsync(cihazAdi);
            using var popup = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                WindowState = FormWindowState.Normal,
                TopMost = true,
                BackColor = Color.FromArgb(4, 12, 38),
                KeyPreview = true,
                ShowInTaskbar = false
            };
            var scale = new UIProfile(1.25).getScale();
            // Uses the same points-to-pixels rule as MiniFont, but the scale is capped at 1.08
            // instead of 1.1. The result still stays between 10 and 34 pixels.
            float FontPikseli(float v) { return Math.Clamp(v * 1.3333334f * Math.Clamp(scale, 0.86f, 1.08f), 10f, 34f); }


            // This local S hides the class member for the rest of the method. Math.Round rounds
            // halves to even, so at scale 1.25, S(34) = 42.5 becomes 42, and S(24) is 30.
            int S(int v) { return Math.Max(1, (int)Math.Round(v * scale)); }

            // The card's size is given in raw pixels, not through S. The layout below therefore
            // derives its widths and heights from these 1100 by 690 pixels.
            var anaKart = new Panel
            {
                Bounds = new Rectangle(S(34), S(34), 1100, 690),
                BackColor = Color.Transparent
            };
            anaKart.Paint += (_, pe) =>
            {
                pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var r = new Rectangle(0, 0, anaKart.Width - 1, anaKart.Height - 1);
                using var path = YuvarlakDikdortgen(r, S(34));
                using var glow = new LinearGradientBrush(r, Color.FromArgb(8, 32, 88), Color.FromArgb(2, 7, 24), 90f);
                using var pen = new Pen(Color.FromArgb(230, 0, 180, 255), S(2));
                pe.Graphics.FillPath(glow, path);
                pe.Graphics.DrawPath(pen, path);
                using var halo = new Pen(Color.FromArgb(55, 125, 0, 255), S(9));
                using (var haloYol = YuvarlakDikdortgen(new Rectangle(S(6), S(6), anaKart.Width - S(13), anaKart.Height - S(13)), S(32))) pe.Graphics.DrawPath(halo, haloYol);
                using var gridPen = new Pen(Color.FromArgb(100, 95, 210, 255), S(1));
                using (var gridYol = YuvarlakDikdortgen(new Rectangle(S(20), S(20), anaKart.Width - S(41), anaKart.Height - S(41)), S(25))) pe.Graphics.DrawPath(gridPen, gridYol);
            };

            var qrKart = new Panel { BackColor = Color.White };
            qrKart.Paint += (_, pe) =>
            {
                pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var r = new Rectangle(0, 0, qrKart.Width - 1, qrKart.Height - 1);
                using var path = YuvarlakDikdortgen(r, S(16));
                using var glow = new Pen(Color.FromArgb(120, 120, 60, 255), S(8));
                using var pen = new Pen(Color.FromArgb(0, 210, 255), S(3));
                pe.Graphics.DrawPath(glow, path);
                pe.Graphics.DrawPath(pen, path);
            };

            // The picture box gets a clone so that the service's bitmap can be disposed right
            // away. The clone lives until the dialog closes.
            var picQr = new PictureBox
            {
                Image = (Bitmap)bilgi.Item1.Clone(),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.White,
                Margin = Padding.Empty
            };
            bilgi.Item1.Dispose();
            qrKart.Controls.Add(picQr);

            var qrHost = new Panel { BackColor = Color.Transparent };
            qrHost.Controls.Add(qrKart);
            // The side length is the smaller host dimension minus S(12), clamped to the range
            // S(145)–S(255), and the card is centred. At scale 1, a 470×298 host gives 286, which
            // is capped to 255, with left = 107 and top = 21. The image is inset S(15) on each
            // side.
            void YerlestirQr()
            {
                int kenarUzunlugu = Math.Min(qrHost.Width, qrHost.Height) - S(12);
                kenarUzunlugu = Math.Max(S(145), Math.Min(kenarUzunlugu, S(255)));
                qrKart.Size = new Size(kenarUzunlugu, kenarUzunlugu);
                qrKart.Left = (qrHost.Width - qrKart.Width) / 2;
                qrKart.Top = (qrHost.Height - qrKart.Height) / 2;
                int qrIc = S(15);
                picQr.SetBounds(qrIc, qrIc, qrKart.Width - S(30), qrKart.Height - S(30));
            }
            qrHost.Resize += (ss, e2) => YerlestirQr();
            anaKart.Controls.Add(qrHost);
            // This first run happens before qrHost gets its bounds. The SetBounds call further
            // down changes the size, so the Resize handler lays the QR card out again.
            YerlestirQr();

            var btnQrKapat = new Button
            {
                BackColor = Color.Transparent
            };
            btnQrKapat.FlatAppearance.BorderSize = 0;
            btnQrKapat.Cursor = Cursors.Hand;
            btnQrKapat.UseVisualStyleBackColor = false;
            btnQrKapat.TabStop = false;
            btnQrKapat.Paint += (ss, pe) =>
            {
                pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var r = new Rectangle(0, 0, btnQrKapat.Width - 1, btnQrKapat.Height - 1);
                using var path = YuvarlakDikdortgen(r, S(12));
                using var bg = new LinearGradientBrush(r, Color.FromArgb(255, 35, 75), Color.FromArgb(190, 10, 38), 90f);
                using var pen = new Pen(Color.FromArgb(255, 120, 150), S(1));
                pe.Graphics.FillPath(bg, path);
                pe.Graphics.DrawPath(pen, path);
                using var p = new Pen(Color.White, S(5));
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;
                int m = S(15);
                pe.Graphics.DrawLine(p, m, m, btnQrKapat.Width - m, btnQrKapat.Height - m);
                pe.Graphics.DrawLine(p, btnQrKapat.Width - m, m, m, btnQrKapat.Height - m);
            };
            // Closing the popup ends the ShowDialog call at the bottom of this method.
            btnQrKapat.Click += (ss, ee) => popup.Close();
            anaKart.Controls.Add(btnQrKapat);

            // Keeps a 48-unit square button 24 units from the card's top and right edges, so it
            // has to be re-placed whenever the card resizes.
            void YerlestirKapat()
            {
                btnQrKapat.Size = new Size(S(48), S(48));
                btnQrKapat.Left = anaKart.Width - btnQrKapat.Width - S(24);
                btnQrKapat.Top = S(24);
            }
            anaKart.Resize += (ss, e2) =>
            {
                YerlestirKapat();
                YerlestirQr();
            };

            // The right column is S(470) wide and runs from S(360) down to S(32) above the card's
            // bottom. At scale 1, qrHost is 470×298 at x = 598.
            int sagKart = S(470);
            qrHost.SetBounds(anaKart.Width - S(32) - sagKart, S(360), sagKart, anaKart.Height - S(392));
            // The width leaves both side margins, the right column and a 28-unit gap. At scale 1
            // this is 1100 − 64 − 470 − 28 = 538.
            var kodPanel = new Panel
            {
                Bounds = new Rectangle(S(32), S(190), anaKart.Width - S(64) - sagKart - S(28), S(64)),
                BackColor = Color.Transparent
            };
            // Every keypad button, the key handler, the Paint handler and QrGirisDogrula capture
            // this one string. The keypad and key handlers keep it to at most six digits.
            string girilenKod = string.Empty;
            kodPanel.Paint += (_, pe) =>
            {
                pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var r = new Rectangle(0, 0, kodPanel.Width - 1, kodPanel.Height - 1);
                using var pathBg = YuvarlakDikdortgen(r, S(14));
                using var bg = new SolidBrush(Color.FromArgb(45, 5, 22, 60));
                using var pen = new Pen(Color.FromArgb(180, 0, 170, 255), S(2));
                pe.Graphics.FillPath(bg, pathBg);
                pe.Graphics.DrawPath(pen, pathBg);
                int gap = S(8);
                // Six cells share the width after 13-unit side paddings and five gaps. At scale 1,
                // with a 538-pixel panel, each cell is (538 − 26 − 40) / 6 = 78 pixels wide.
                int hucreGenislik = (kodPanel.Width - S(26) - gap * 5) / 6;
                int hucreYukseklik = Math.Min(S(46), kodPanel.Height - S(16));
                int baslangicX = S(13);
                int y = (kodPanel.Height - hucreYukseklik) / 2;
                using var font = new Font("Segoe UI", FontPikseli(18), FontStyle.Bold, GraphicsUnit.Pixel);
                using var fg = new SolidBrush(Color.White);
                using var fill = new SolidBrush(Color.FromArgb(40, 0, 55, 125));
                using var cell = new Pen(Color.FromArgb(135, 0, 150, 255), S(1));
                using var format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                for (int i = 0; i < 6; i++)
                {
                    var rect = new Rectangle(baslangicX + i * (hucreGenislik + gap), y, hucreGenislik, hucreYukseklik);
                    using (var path = YuvarlakDikdortgen(rect, S(8)))
                    {
                        pe.Graphics.FillPath(fill, path);
                        pe.Graphics.DrawPath(cell, path);
                    }

                    // A cell with no digit yet shows a dash.
                    string ch = i < girilenKod.Length ? girilenKod[i].ToString() : "–";
                    pe.Graphics.DrawString(ch, font, fg, rect, format);
                }
            };

            // The two command keys, SİL and GİRİŞ, get a smaller font and red or green gradients;
            // digit keys are blue. Font sizes are clamped to 15–21 px for command keys and 17–24
            // px for digits. At scale 1 a digit key computes 16.67 px and is raised to 17.
            Button TusOlustur(string text)
            {
                var b = new Button
                {
                    Text = text,
                    Dock = DockStyle.Fill,
                    Margin = new Padding(S(4), S(3), S(4), S(3)),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Cursor = Cursors.Hand,
                    UseVisualStyleBackColor = false,
                    TabStop = false,
                    Font = new Font("Segoe UI", Math.Clamp(FontPikseli(text == "SİL" || text == "GİRİŞ" ? 10.5f : 12.5f), text == "SİL" || text == "GİRİŞ" ? 15f : 17f, text == "SİL" || text == "GİRİŞ" ? 21f : 24f), FontStyle.Bold, GraphicsUnit.Pixel),
                    UseCompatibleTextRendering = true,
                    Padding = Padding.Empty
                };
                b.FlatAppearance.BorderSize = 0;
                // Each button creates its own Font, so that font is disposed together with the
                // button.
                b.Disposed += (ss, ee) => b.Font.Dispose();
                b.Paint += (ss, pe) =>
                {
                    pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    var r = new Rectangle(0, 0, b.Width - 1, b.Height - 1);
                    using var path = YuvarlakDikdortgen(r, S(11));
                    Color a = text == "SİL" ? Color.FromArgb(245, 35, 80) : text == "GİRİŞ" ? Color.FromArgb(0, 125, 70) : Color.FromArgb(0, 95, 220);
                    Color c = text == "SİL" ? Color.FromArgb(135, 10, 35) : text == "GİRİŞ" ? Color.FromArgb(0, 65, 45) : Color.FromArgb(0, 35, 105);
                    using var bg = new LinearGradientBrush(r, a, c, 90f);
                    using var pen = new Pen(Color.FromArgb(160, 0, 160, 255), S(1));
                    pe.Graphics.FillPath(bg, path);
                    pe.Graphics.DrawPath(pen, path);
                    TextRenderer.DrawText(pe.Graphics, b.Text, b.Font, r, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                };
                return b;
            }

            // This bar's click runs the check. The automatic submit at six digits reaches the same
            // check through PerformClick.
            var btnGiris = new Button
            {
                Text = "GİRİŞ YAP",
                Bounds = new Rectangle(S(32), S(270), anaKart.Width - S(64), S(78)),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnGiris.FlatAppearance.BorderSize = 0;
            btnGiris.FlatAppearance.MouseDownBackColor = Color.FromArgb(250, 150, 25);
            btnGiris.FlatAppearance.MouseOverBackColor = Color.FromArgb(165, 95, 0);
            btnGiris.Click += async (ss, ee) => await QrGirisDogrula();

            // The keypad grid has the same width as the code panel and the same vertical span as
            // the QR host, so the two sit side by side.
            var table = new TableLayoutPanel
            {
                Bounds = new Rectangle(S(32), S(360), kodPanel.Width, anaKart.Height - S(392)),
                ColumnCount = 3,
                RowCount = 4,
                Margin = Padding.Empty,
                Padding = new Padding(S(8)),
                BackColor = Color.Transparent
            };
            for (int i = 0; i < 3; i++) table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
            for (int i = 0; i < 4; i++) table.RowStyles.Add(new RowStyle(SizeType.Percent, 25f));
            // Key i goes to column i % 3 and row i / 3, which places SİL, 0 and GİRİŞ in the
            // bottom row.
            string[] liste = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "SİL", "0", "GİRİŞ" };
            for (int i = 0; i < liste.Length; i++)
            {
                // The copy made in each iteration gives every click handler its own key value.
                string deger = liste[i];
                var tus = TusOlustur(deger);
                tus.Click += async (ss, ee) =>
                {
                    if (deger == "SİL")
                    {
                        if (girilenKod.Length > 0) girilenKod = girilenKod.Substring(0, girilenKod.Length - 1);
                        kodPanel.Invalidate();
                        return;
                    }
                    if (deger == "GİRİŞ")
                    {
                        await QrGirisDogrula();
                        return;
                    }
                    if (girilenKod.Length < 6)
                    {
                        girilenKod += deger;
                        kodPanel.Invalidate();
                    }
                    // Awaiting the delay returns control to the message loop, so the sixth digit
                    // can be painted before the check runs. The test does not depend on whether a
                    // digit was just added, so any digit press on a full code submits again.
                    if (girilenKod.Length == 6)
                    {
                        await Task.Delay(120);
                        btnGiris.PerformClick();
                    }
                };
                table.Controls.Add(tus, i % 3, i / 3);
            }

            // A failed check shows a warning and empties the code for a fresh try. On success, the
            // popup is hidden first, KilitGuvenliginiDurdur is called, and the lock form loses
            // TopMost and is minimized and hidden. Only then is the popup closed and
            // MiniKontrolPaneliGoster called.
            async Task QrGirisDogrula()
            {
                if (!QrGirisService.KodDogrula(cihazAdi, girilenKod.Trim()))
                {
                    MessageBox.Show("QR giriş kodu hatalı veya süresi dolmuş.", "EduLock", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    girilenKod = string.Empty;
                    kodPanel.Invalidate();
                    return;
                }
                popup.Hide();
                KilitGuvenliginiDurdur();
                TopMost = false;
                WindowState = FormWindowState.Minimized;
                Hide();
                if (!popup.IsDisposed) popup.Close();
                MiniKontrolPaneliGoster();
            }


            anaKart.Controls.Add(kodPanel);
            anaKart.Controls.Add(table);
            anaKart.Controls.Add(btnGiris);
            popup.Controls.Add(anaKart);
            // Runs both layouts again once the popup is loaded and its controls have their final
            // sizes.
            popup.Load += (ss, ev) =>
            {
                YerlestirKapat();
                YerlestirQr();
            };
            // The popup covers the working area of the screen that holds the lock form, which
            // excludes the taskbar.
            var area = Screen.FromControl(this).WorkingArea;
            popup.SetBounds(area.Left, area.Top, area.Width, area.Height);
            // KeyPreview lets the popup see keys before its focused child does. Top-row and numpad
            // digits append, Backspace removes the last digit and Enter runs the check.
            popup.KeyDown += async (ss, e2) =>
            {
                if (e2.KeyCode >= Keys.D0 && e2.KeyCode <= Keys.D9)
                {
                    if (girilenKod.Length < 6) { girilenKod += (e2.KeyCode - Keys.D0).ToString(); kodPanel.Invalidate(); }
                }
                else if (e2.KeyCode >= Keys.NumPad0 && e2.KeyCode <= Keys.NumPad9)
                {
                    if (girilenKod.Length < 6) { girilenKod += (e2.KeyCode - Keys.NumPad0).ToString(); kodPanel.Invalidate(); }
                }
                else if (e2.KeyCode == Keys.Back)
                {
                    if (girilenKod.Length > 0) { girilenKod = girilenKod.Substring(0, girilenKod.Length - 1); kodPanel.Invalidate(); }
                }
                else if (e2.KeyCode == Keys.Enter)
                {
                    await QrGirisDogrula();
                }
                // Mirrors the keypad's automatic submit: after any key, a full six-digit code
                // triggers the login button.
                if (girilenKod.Length == 6)
                {
                    await Task.Delay(120);
                    btnGiris.PerformClick();
                }
            };
            // The dialog is modal to the lock form. The using declaration disposes the popup when
            // this method exits; the QR copy is disposed here.
            popup.ShowDialog(this);
            picQr.Image.Dispose();
        }
    }
}
