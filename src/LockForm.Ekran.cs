/*
 * Fits a fixed 1380 x 790 design into the space between the top bar and the optional bottom bar,
 * and supplies scaled size and font helpers plus a loop that shrinks a label's font until its text
 * fits. It builds, once each, the security and class panel, the bottom status bar and the
 * scrolling top announcement strip, and lays them out from the client size. It also paints the
 * lock, book and QR-corner icons with GDI+. Layout requests are debounced through a 150 ms timer
 * before YerlesimiGuncelle runs. Every font swap goes through FontuGuvenliAta, so replaced fonts
 * are released without disposing inherited ones.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using WinFormsTimer = System.Windows.Forms.Timer;

namespace EduLock
{
    public partial class LockForm : Form
    {
        // =========================
        // ÖLÇEK YARDIMCILARI
        // =========================

        /// <summary>
        /// 1380 x 790 tasarım kartını üst bar ile alt bar arasındaki alana ortalayarak sığdırır.
        /// </summary>
        private void CozunurlukOlceginiHesapla()
        {
            int ust = panelUstBar != null ? panelUstBar.Bottom : 0;
            // Bottom space is reserved only when the bottom bar exists and is enabled. It uses the
            // same height formula that positions that bar.
            int alt = vipAltBar != null && ayarAltBarGoster ? AltBarYuksekligi() : 0;

            // Width and height are floored at 1, so the rectangle never goes empty or negative
            // when the bars are taller than the client.
            uiIcerikAlani = new Rectangle(0, ust, Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height - ust - alt));
            // A 24 px margin is kept, and the smaller ratio wins so the whole card fits. Example:
            // a 1920 x 1080 client with a 60 px top bar and a 70 px bottom bar gives an area
            // height of 950. The ratios are 1896/1380 ≈ 1.374 and 926/790 ≈ 1.172, so uiScale ≈
            // 1.172. The 0.1 floor keeps S and FS from collapsing to zero.
            uiScale = Math.Max(0.1f, Math.Min((uiIcerikAlani.Width - 24) / 1380f, (uiIcerikAlani.Height - 24) / 790f));
            // Centres the scaled card. In the example, S(1380) = 1618, so uiOffsetX = (1920 −
            // 1618) / 2 = 151. S(790) = 926, so uiOffsetY = 60 + (950 − 926) / 2 = 72.
            uiOffsetX = uiIcerikAlani.X + (uiIcerikAlani.Width - S(1380)) / 2;
            uiOffsetY = uiIcerikAlani.Y + (uiIcerikAlani.Height - S(790)) / 2;
        }

        /// <summary>
        /// Takes 6.5% of the client height, clamped to 52..90 px. For example, 720 → 46.8 → 47 →
        /// 52; 1080 → 70; 1440 → 93.6 → 94 → 90.
        /// </summary>
        private int AltBarYuksekligi() => Math.Clamp((int)Math.Round(ClientSize.Height * 0.065), 52, 90);

        /// <summary>
        /// Converts a design-space length to pixels using the last computed uiScale. Math.Round
        /// rounds halves to even.
        /// </summary>
        private int S(int deger) => (int)Math.Round(deger * uiScale);

        /// <summary>
        /// Returns a new Font on every call, with the size floored at 1 point. Callers here either
        /// pass it to FontuGuvenliAta or dispose it.
        /// </summary>
        private Font FS(float boyut, FontStyle stil) => new Font("Segoe UI", Math.Max(1f, boyut * uiScale), stil);

        /// <summary>
        /// En büyük boyuttan başlayıp metnin etikete sığdığı ilk boyutu verir; hiçbiri sığmazsa en küçüğü.
        /// </summary>
        private void LabelFontSigdir(Label lbl, float enBuyuk, FontStyle stil, float enKucuk)
        {
            if (lbl == null) return;

            // Steps down by 0.5 from enBuyuk. A size is accepted when the text fits, or when the
            // next step would fall below enKucuk. With enBuyuk 20 and enKucuk 12, sizes 20, 19.5,
            // … are tried and 12 is reached at the latest. Each rejected font is disposed before
            // the next try.
            for (float boyut = enBuyuk; ; boyut -= 0.5f)
            {
                Font font = FS(boyut, stil);
                // Measures with word wrapping against the label's width and unlimited height, so
                // the wrapped block can be compared with the label's bounds.
                Size olcu = TextRenderer.MeasureText(lbl.Text, font, new Size(Math.Max(1, lbl.Width), int.MaxValue), TextFormatFlags.WordBreak);

                if (boyut - 0.5f < enKucuk || (olcu.Width <= lbl.Width && olcu.Height <= lbl.Height))
                {
                    FontuGuvenliAta(lbl, font);
                    return;
                }

                font.Dispose();
            }
        }

        /// <summary>
        /// Yeni yazı tipini atar, kontrolün kendi eski yazı tipini (üst kontrolden gelen değilse) bırakır.
        /// </summary>
        private static void FontuGuvenliAta(Control kontrol, Font font)
        {
            Font eski = kontrol.Font;
            kontrol.Font = font;

            // The old font is disposed only if it belonged to the control itself. It must not be
            // the new font, the parent's font it inherited, or the shared default font. Disposing
            // either of the last two would affect every other control that uses them.
            if (!ReferenceEquals(eski, font) &&
                !ReferenceEquals(eski, kontrol.Parent?.Font) &&
                !ReferenceEquals(eski, Control.DefaultFont))
            {
                eski.Dispose();
            }
        }

        /// <summary>
        /// The Region follows the button's current size, so it has to be rebuilt after a resize.
        /// The path is released once the Region has been made from it.
        /// </summary>
        private static void ButonYuvarla(Button buton, int yaricap)
        {
            using GraphicsPath yol = YuvarlakDikdortgen(new Rectangle(0, 0, buton.Width, buton.Height), yaricap);
            buton.Region = new Region(yol);
        }

        private static GraphicsPath YuvarlakDikdortgen(Rectangle r, int yaricap)
        {
            GraphicsPath yol = new GraphicsPath();
            // The diameter is capped at the shorter side, so an oversized radius gives fully
            // rounded ends instead of overlapping arcs. For example, a 100 x 40 rectangle with
            // radius 30 uses diameter 40. A zero or negative diameter falls back to a plain
            // rectangle.
            int cap = Math.Min(yaricap * 2, Math.Min(r.Width, r.Height));

            if (cap <= 0)
            {
                yol.AddRectangle(r);
                return yol;
            }

            // The corners are added clockwise from top-left with start angles 180, 270, 0 and 90,
            // each sweeping 90°. CloseFigure joins them with straight edges.
            yol.AddArc(r.X, r.Y, cap, cap, 180, 90);
            yol.AddArc(r.Right - cap, r.Y, cap, cap, 270, 90);
            yol.AddArc(r.Right - cap, r.Bottom - cap, cap, cap, 0, 90);
            yol.AddArc(r.X, r.Bottom - cap, cap, cap, 90, 90);
            yol.CloseFigure();
            return yol;
        }

        private void YerlesimiGuncelleIstek()
        {
            // The timer is created on first use and then reused.
            if (yerlesimGecikmeTimer == null)
            {
                yerlesimGecikmeTimer = new WinFormsTimer { Interval = 150 };
                yerlesimGecikmeTimer.Tick += (_, _) =>
                {
                    // Stopping inside the tick makes each countdown fire only once.
                    yerlesimGecikmeTimer.Stop();
                    YerlesimiGuncelle();
                };
            }

            // Restarting the countdown means a burst of requests produces a single
            // YerlesimiGuncelle call, 150 ms after the last request.
            yerlesimGecikmeTimer.Stop();
            yerlesimGecikmeTimer.Start();
        }

        private void OrtaCamPaneliKapat()
        {
            if (camPanel != null) camPanel.Visible = false;
        }

        // =========================
        // İKONLAR
        // =========================

        private void VipKilitIkon_Paint(object? sender, PaintEventArgs e)
        {
            if (sender is not Panel panel) return;

            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // All geometry is a percentage of the shorter side m, centred horizontally. Below 10
            // px nothing is drawn.
            int m = Math.Min(panel.Width, panel.Height);
            if (m < 10) return;
            int x = (panel.Width - m) / 2;

            // Kilit gövdesi alt yarıda, halka üstte.
            Rectangle govde = new Rectangle(x + m * 14 / 100, m * 44 / 100, m * 72 / 100, m * 50 / 100);
            // With m = 100, the body is (x+14, 44, 72, 50) and the shackle ellipse is (x+28, 8,
            // 44, 60).
            Rectangle halka = new Rectangle(x + m * 28 / 100, m * 8 / 100, m * 44 / 100, m * 60 / 100);

            using (var kalem = new Pen(Color.FromArgb(235, 140, 200, 255), Math.Max(3, m / 11)))
            {
                // The upper half of the ellipse forms the shackle. The two lines drop from its
                // mid-height (38 when m = 100) to the body's top (44).
                g.DrawArc(kalem, halka, 180, 180);
                g.DrawLine(kalem, halka.Left, halka.Top + halka.Height / 2, halka.Left, govde.Top);
                g.DrawLine(kalem, halka.Right, halka.Top + halka.Height / 2, halka.Right, govde.Top);
            }

            using (var yol = YuvarlakDikdortgen(govde, m / 12))
            using (var dolgu = new LinearGradientBrush(govde, Color.FromArgb(40, 160, 255), Color.FromArgb(95, 45, 220), 90f))
            using (var kenar = new Pen(Color.FromArgb(200, 255, 255, 255), Math.Max(1, m / 90)))
            {
                g.FillPath(dolgu, yol);
                g.DrawPath(kenar, yol);
            }

            // Draws the keyhole: a circle of diameter m/9 one third of the way down the body, with
            // a narrow bar below it.
            int delik = m / 9;
            int cx = govde.Left + govde.Width / 2;
            using (var koyu = new SolidBrush(Color.FromArgb(3, 12, 34)))
            {
                g.FillEllipse(koyu, cx - delik / 2, govde.Top + govde.Height / 3, delik, delik);
                g.FillRectangle(koyu, cx - delik / 5, govde.Top + govde.Height / 3 + delik / 2, Math.Max(2, delik * 2 / 5), govde.Height / 3);
            }
        }

        private void VipDersIkon_Paint(object? sender, PaintEventArgs e)
        {
            if (sender is not Panel panel) return;

            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int m = Math.Min(panel.Width, panel.Height);
            if (m < 10) return;
            int x = (panel.Width - m) / 2;
            int y = (panel.Height - m) / 2;

            // Açık kitap: iki sayfa ve sayfa çizgileri.
            using var kalem = new Pen(Color.FromArgb(255, 215, 90), Math.Max(2, m / 16));
            for (int i = 0; i < 2; i++)
            {
                // The second page is offset by 36% of m. With m = 100, the pages start at x+14 and
                // x+50, each 36 wide and 52 tall, beginning at y+24.
                Rectangle sayfa = new Rectangle(x + m * (14 + i * 36) / 100, y + m * 24 / 100, m * 36 / 100, m * 52 / 100);
                using var yol = YuvarlakDikdortgen(sayfa, m / 16);
                g.DrawPath(kalem, yol);
                g.DrawLine(kalem, sayfa.Left + m / 10, sayfa.Top + sayfa.Height / 3, sayfa.Right - m / 10, sayfa.Top + sayfa.Height / 3);
                g.DrawLine(kalem, sayfa.Left + m / 10, sayfa.Top + sayfa.Height * 2 / 3, sayfa.Right - m / 10, sayfa.Top + sayfa.Height * 2 / 3);
            }
        }

        /// <summary>
        /// Program klasöründeki ikon dosyasını yükler; dosya yoksa null.
        /// </summary>
        private static Image? IkonYukle(string dosya) => GoruntuYukle(Path.Combine(AppContext.BaseDirectory, dosya));

        private static Image? GoruntuYukle(string yol)
        {
            try
            {
                if (!File.Exists(yol)) return null;

                using FileStream fs = new FileStream(yol, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using Image okunan = Image.FromStream(fs);
                // The decoded image is copied into a new Bitmap so the stream can close. A GDI+
                // image read from a stream otherwise needs that stream kept open.
                // FileShare.ReadWrite allows opening while another process is writing the file.
                return new Bitmap(okunan);
            }
            catch
            {
                // Any read or decode failure returns null, just as a missing file does.
                return null;
            }
        }

        private void QrPanel_Paint(object? sender, PaintEventArgs e)
        {
            if (sender is not Panel panel || panel.Width < 20 || panel.Height < 20) return;

            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // k is a quarter of the shorter side. Each finder square sits 10 px in from its
            // corner, with a filled centre one third of its size. A 120 x 120 panel gives k = 30
            // and squares at (10,10), (80,10) and (10,80).
            int k = Math.Min(panel.Width, panel.Height) / 4;

            using var kalem = new Pen(Color.FromArgb(28, 45, 78), 3);
            using (var yol = YuvarlakDikdortgen(new Rectangle(1, 1, panel.Width - 3, panel.Height - 3), 12))
                g.DrawPath(kalem, yol);

            // QR kutusunun üç köşe işareti.
            foreach (Point n in new[] { new Point(10, 10), new Point(panel.Width - 10 - k, 10), new Point(10, panel.Height - 10 - k) })
            {
                g.DrawRectangle(kalem, n.X, n.Y, k, k);
                g.FillRectangle(Brushes.Black, n.X + k / 3, n.Y + k / 3, k / 3 + 1, k / 3 + 1);
            }
        }

        // =========================
        // GÜVENLİK / SINIF PANELİ
        // =========================

        private void GuvenlikSinifPaneliOlustur()
        {
            // Builds the panel only once, and only after vipAnaKart exists.
            if (vipAnaKart == null || vipGuvenlikSinifPanel != null) return;

            vipGuvenlikSinifPanel = new Panel { BackColor = Color.Transparent };
            vipGuvenlikSinifPanel.Paint += (s, e) =>
            {
                Panel p = vipGuvenlikSinifPanel;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // The card is inset by S(2) and trimmed by S(5) in width and height, so the border
                // pen stays inside the panel. Sizes come from the current uiScale at paint time.
                Rectangle r = new Rectangle(S(2), S(2), Math.Max(1, p.Width - S(5)), Math.Max(1, p.Height - S(5)));
                using (var yol = YuvarlakDikdortgen(r, S(20)))
                using (var dolgu = new LinearGradientBrush(r, Color.FromArgb(230, 6, 24, 60), Color.FromArgb(240, 3, 10, 30), 90f))
                using (var kenar = new Pen(Color.FromArgb(140, 95, 120, 255), Math.Max(1, S(1))))
                {
                    e.Graphics.FillPath(dolgu, yol);
                    e.Graphics.DrawPath(kenar, yol);
                }

                using var ayrac = new Pen(Color.FromArgb(60, 120, 175, 235), Math.Max(1, S(1)));
                // Draws the vertical divider at design x = 610, inset S(18) from the top and
                // bottom.
                e.Graphics.DrawLine(ayrac, S(610), S(18), S(610), p.Height - S(18));
            };
            vipAnaKart.Controls.Add(vipGuvenlikSinifPanel);

            lblGuvenlikIkon = VipKartLabel("✔", true);
            lblGuvenlikIkon.ForeColor = Color.FromArgb(60, 255, 130);
            lblGuvenlikIkon.TextAlign = ContentAlignment.MiddleCenter;
            lblGuvenlikBaslik = VipKartLabel("Güvenli Kilit Aktif", true);
            lblGuvenlikYetkiliBaslik = VipKartLabel("Son Yetkili", false);
            lblGuvenlikYetkiliBaslik.ForeColor = Color.FromArgb(140, 185, 255);
            lblGuvenlikYetkili = VipKartLabel("Henüz bağlantı yok", true);

            lblSinifIkon = VipKartLabel("⌂", true);
            lblSinifIkon.ForeColor = Color.FromArgb(255, 215, 90);
            lblSinifIkon.TextAlign = ContentAlignment.MiddleCenter;
            lblSinifBaslik = VipKartLabel("Sınıf", true);
            lblSinifAdi = VipKartLabel("7-B", true);
            lblSinifAdi.ForeColor = Color.FromArgb(255, 215, 90);

            vipGuvenlikSinifPanel.Controls.AddRange(new Control[]
            {
                lblGuvenlikIkon, lblGuvenlikBaslik, lblGuvenlikYetkiliBaslik, lblGuvenlikYetkili,
                lblSinifIkon, lblSinifBaslik, lblSinifAdi
            });
        }

        // =========================
        // ALT BAR
        // =========================

        private void VipAltBariOlustur()
        {
            // Builds the bar only once. It is added directly to the form, so
            // VipAltBariYerlesimGuncelle places it in form pixels rather than through S.
            if (vipAltBar != null) return;

            vipAltBar = new Panel { BackColor = Color.FromArgb(4, 12, 38) };
            this.Controls.Add(vipAltBar);

            panelAltAg = new Panel { BackColor = Color.Transparent };
            panelAltAg.Paint += VipAltWifi_Paint;
            lblAltAg = VipKartLabel(agDurumu, true);
            panelAltSure = new Panel { BackColor = Color.Transparent };
            panelAltSure.Paint += VipAltSure_Paint;
            lblAltSure = VipKartLabel("", true);
            lblAltSaat = VipKartLabel(DateTime.Now.ToString("HH:mm"), true);
            lblAltTarih = VipKartLabel(DateTime.Now.ToString("dd MMMM yyyy dddd"), false);
            lblAltOkul = VipKartLabel(kolejAdi, true);
            lblAltCihazBaslik = VipKartLabel("Sınıf", false);
            lblAltCihazBaslik.ForeColor = Color.FromArgb(140, 185, 255);
            lblAltCihaz = VipKartLabel(TahtaGorunenAdiAl(), true);

            vipAltBar.Controls.AddRange(new Control[]
            {
                panelAltAg, lblAltAg, panelAltSure, lblAltSure, lblAltSaat, lblAltTarih, lblAltOkul, lblAltCihazBaslik, lblAltCihaz
            });

            // Called here once so the network and uptime labels show current values instead of
            // their initial text.
            AgDurumunuGuncelle();
            SistemAktifSuresiniGuncelle();
        }

        private void VipAltBariYerlesimGuncelle()
        {
            if (vipAltBar == null) return;

            // Uses the same height that CozunurlukOlceginiHesapla reserves, so the bar fills
            // exactly the space left below the card area.
            int h = AltBarYuksekligi();
            vipAltBar.SetBounds(0, ClientSize.Height - h, ClientSize.Width, h);

            // Soldan sağa: ağ, aktif süre, saat, tarih, okul, sınıf.
            float[] oranlar = { 0.17f, 0.17f, 0.09f, 0.23f, 0.20f, 0.14f };
            Rectangle[] alan = new Rectangle[oranlar.Length];
            // The columns start h/4 from the left and share the width minus h/2; the ratios add up
            // to 1.00. With a 1920 px client and h = 70, the usable width is 1885 px and the first
            // column is (int)(1885 × 0.17) = 320 px. Truncation can leave a few pixels unused on
            // the right.
            int x = h / 4;
            for (int i = 0; i < oranlar.Length; i++)
            {
                int w = (int)((ClientSize.Width - h / 2) * oranlar[i]);
                alan[i] = new Rectangle(x, 0, w, h);
                x += w;
            }

            // Icons take 60% of the bar height, vertically centred, and each label starts 6 px to
            // the right of its icon.
            int ikon = h * 6 / 10;
            panelAltAg.SetBounds(alan[0].X, (h - ikon) / 2, ikon, ikon);
            lblAltAg.SetBounds(alan[0].X + ikon + 6, 0, alan[0].Width - ikon - 6, h);
            panelAltSure.SetBounds(alan[1].X, (h - ikon) / 2, ikon, ikon);
            lblAltSure.SetBounds(alan[1].X + ikon + 6, 0, alan[1].Width - ikon - 6, h);
            lblAltSaat.Bounds = alan[2];
            lblAltTarih.Bounds = alan[3];
            lblAltOkul.Bounds = alan[4];
            lblAltCihazBaslik.SetBounds(alan[5].X, 0, alan[5].Width, h / 2);
            // The class column has two rows: the caption in the top half and the name below,
            // overlapping it by 4 px.
            lblAltCihaz.SetBounds(alan[5].X, h / 2 - 4, alan[5].Width, h / 2);

            foreach (Label lbl in new[] { lblAltAg, lblAltSure, lblAltSaat, lblAltTarih, lblAltOkul, lblAltCihaz })
            {
                // Font sizes are in pixels: 24% of the bar height with a 10 px floor (h = 70 gives
                // 16.8 px). Each layout pass creates new fonts, and FontuGuvenliAta disposes the
                // ones they replace.
                FontuGuvenliAta(lbl, new Font("Segoe UI", Math.Max(10f, h * 0.24f), lbl == lblAltTarih ? FontStyle.Regular : FontStyle.Bold, GraphicsUnit.Pixel));
                lbl.AutoEllipsis = true;
            }

            FontuGuvenliAta(lblAltCihazBaslik, new Font("Segoe UI", Math.Max(9f, h * 0.18f), FontStyle.Regular, GraphicsUnit.Pixel));
            lblAltCihazBaslik.TextAlign = ContentAlignment.BottomLeft;
        }

        private void SistemAktifSuresiniGuncelle()
        {
            // Does nothing before the bar exists or after its label has been disposed.
            if (lblAltSure is null || lblAltSure.IsDisposed) return;

            // Environment.TickCount sistem açılışından beri geçen milisaniyedir.
            TimeSpan sure = TimeSpan.FromMilliseconds(Environment.TickCount & int.MaxValue);
            // Hours are not wrapped at 24, so 90,061,000 ms prints "Aktif 25:01:01".
            lblAltSure.Text = $"Aktif {(int)sure.TotalHours:00}:{sure.Minutes:00}:{sure.Seconds:00}";
        }

        private void AgDurumunuGuncelle()
        {
            agDurumu = AgDurumuAl();
            // The colour depends on an exact match with the text AgDurumuAl returns when a network
            // is available.
            Color renk = agDurumu == "Bağlantı Aktif" ? Color.Lime : Color.Orange;

            // Updates whichever of the three labels exist; depending on which layout was built,
            // any of them may be null or disposed.
            foreach (Label? lbl in new[] { lblVipAgSag, lblAltAg, lblAgDurumuDeger })
            {
                if (lbl is null || lbl.IsDisposed) continue;
                lbl.Text = agDurumu;
                lbl.ForeColor = renk;
            }
        }

        // =========================
        // ÜST DUYURU ŞERİDİ
        // =========================

        private void UstDuyuruAlaniOlustur()
        {
            // Builds the strip once. It starts hidden, and the scroll tick does nothing while it
            // is hidden.
            if (panelUstDuyuru != null) return;

            panelUstDuyuru = new Panel { BackColor = Color.FromArgb(150, 20, 45), Visible = false };
            panelDersBildirimIkonu = new Panel { BackColor = panelUstDuyuru.BackColor, Visible = false };
            panelDersBildirimIkonu.Paint += VipDersIkon_Paint;
            lblUstDuyuru = new Label { AutoSize = true, ForeColor = Color.White, BackColor = Color.Transparent, Text = ustDuyuruMetni };

            panelUstDuyuru.Controls.Add(panelDersBildirimIkonu);
            panelUstDuyuru.Controls.Add(lblUstDuyuru);
            this.Controls.Add(panelUstDuyuru);

            // Şerit görünürken yazı sola kayar, tamamen çıkınca sağ kenardan yeniden girer.
            timerDuyuruKaydir = new WinFormsTimer { Interval = 30 };
            timerDuyuruKaydir.Tick += (_, _) =>
            {
                if (!panelUstDuyuru.Visible) return;
                // The step scales with strip height, with at least 2 px per 30 ms tick. A 48 px
                // strip moves 3 px per tick, about 100 px per second.
                lblUstDuyuru.Left -= Math.Max(2, panelUstDuyuru.Height / 16);
                // Once the label's right edge passes the left side, it restarts just beyond the
                // right edge.
                if (lblUstDuyuru.Right < 0) lblUstDuyuru.Left = panelUstDuyuru.Width;
            };
            timerDuyuruKaydir.Start();
        }

        private void UstDuyuruYerlesiminiGuncelle()
        {
            if (panelUstDuyuru == null) return;

            // Takes 5% of the client height, clamped to 36..64 px; 1080 gives 54.
            int h = Math.Clamp((int)Math.Round(ClientSize.Height * 0.05), 36, 64);
            // Placed directly below the designer's top bar, so panelUstBar needs its final bounds
            // first.
            panelUstDuyuru.SetBounds(0, panelUstBar.Bottom, ClientSize.Width, h);
            panelDersBildirimIkonu.SetBounds(0, 0, h, h);
            // The text is 45% of the strip height in pixels. AutoSize recomputes the label height
            // from the new font, and the next line uses that height to centre it vertically.
            FontuGuvenliAta(lblUstDuyuru, new Font("Segoe UI", h * 0.45f, FontStyle.Bold, GraphicsUnit.Pixel));
            lblUstDuyuru.Top = (h - lblUstDuyuru.Height) / 2;
        }
    }
}
