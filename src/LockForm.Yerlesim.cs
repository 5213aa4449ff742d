/*
 * Loads the lock screen's background and logo images, styles and paints its rounded action
 * buttons, updates the clock labels, and lays out the top bar and bottom controls relative to the
 * current client size. Each image loader tries the configured appearance file first, then a file
 * of a fixed name in the application folder, and falls back to a plain color or a text label if
 * neither loads. Buttons keep their base color in Tag, and the hover and paint handlers derive
 * lighter or darker shades from it. EkraniYenile and YerlesimiGuncelle re-apply the setup values
 * from the cached aktifConfig to the labels, then recompute every bound from ClientSize, so the
 * form resize handler and the screen refresh both go through the same layout path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using EduLock.UI.Pages;
using QRCoder;
using Drawing2D = System.Drawing.Drawing2D;

#pragma warning disable CA1416

namespace EduLock
{
    public partial class LockForm : Form
    {
    /// <summary>
    /// Reads the whole image into a new Bitmap so the file stream can be closed at once.
    /// Image.FromStream otherwise needs its stream open for the image's lifetime. On any failure,
    /// or if neither file exists, the form shows a solid theme-dependent color with no image.
    /// </summary>
    private void ArkaPlaniYukle()
    {
        try
        {
            string yerelArkaPlan = Path.Combine(AppContext.BaseDirectory, "arka_plan.png");
            // The configured appearance file wins when it exists; otherwise the copy next to the
            // executable is used.
            string secilenArka =
                File.Exists(GorunumArkaPlanDosyasi)
                    ? GorunumArkaPlanDosyasi
                    : yerelArkaPlan;

            if (!File.Exists(secilenArka))
            {
                BackgroundImage = null;

                BackColor = ayarTemaKoyu
                    ? Color.FromArgb(8, 22, 72)
                    : Color.FromArgb(18, 76, 140);

                return;
            }

            // Dosya kilitlenmesin diye FileStream
            using (FileStream fs = new FileStream(secilenArka, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image okunan = Image.FromStream(fs))
            {
                Bitmap yeniArkaPlan = new Bitmap(okunan);

                // The old image is disposed only after the new one is assigned, so the form never
                // holds a disposed image while repainting.
                Image eski = this.BackgroundImage;

                this.BackgroundImage = yeniArkaPlan;
                this.BackgroundImageLayout = ImageLayout.Stretch;

                if (eski != null)
                    eski.Dispose();
            }
        }
        catch
        {
            BackgroundImage = null;

            BackColor = ayarTemaKoyu
                ? Color.FromArgb(8, 22, 72)
                : Color.FromArgb(18, 76, 140);
        }
    }

    /// <summary>
    /// Does nothing until both the picture box and its text fallback exist. Exactly one of the two
    /// is left visible: the picture on success, the label when no file is found or loading throws.
    /// </summary>
    private void LogoyuYukle()
    {
        if (picLogo is null || lblLogoYedekYazi is null)
        {
            return;
        }

        try
        {
            // The fallback is in the application folder, like the background's.
            string yerelLogo = Path.Combine(AppContext.BaseDirectory, "logo.png");
            string logoYolu =
                File.Exists(GorunumLogoDosyasi)
                    ? GorunumLogoDosyasi
                    : yerelLogo;

            if (!File.Exists(logoYolu))
            {
                picLogo.Visible = false;
                lblLogoYedekYazi.Visible = true;
                return;
            }

            using (FileStream fs = new FileStream(logoYolu, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image okunanLogo = Image.FromStream(fs))
            {
                // Copying into a Bitmap detaches the image from the stream, which is closed when
                // the using blocks end.
                Bitmap yeniLogo = new Bitmap(okunanLogo);

                Image? eskiLogo = picLogo.Image;

                picLogo.Image = yeniLogo;

                eskiLogo?.Dispose();

                picLogo.Visible = true;
                lblLogoYedekYazi.Visible = false;
            }
        }
        catch
        {
            picLogo.Visible = false;
            lblLogoYedekYazi.Visible = true;
        }
    }
    /// <summary>
    /// Each button gets its own base color, which StilVer stores in Tag for the hover and paint
    /// handlers.
    /// </summary>
    private void ButonlariGuzellestir()
    {
        StilVer(btnBilgilendirme, Color.FromArgb(47, 104, 210), Color.White);
        StilVer(btnYetkiliAcma, Color.FromArgb(205, 58, 58), Color.White);
        StilVer(btnYoneticiErisimi, Color.FromArgb(40, 60, 110), Color.White);
    }

    /// <summary>
    /// Safe to call repeatedly on the same button. Each handler is removed before it is added, so a
    /// button never ends up with duplicate Paint or mouse handlers. The pressed color is 20 darker
    /// per channel and the flat hover color 15 lighter, both clamped to 0..255.
    /// </summary>
    private void StilVer(Button btn, Color arka, Color yazi)
    {
        btn.Tag = arka;
        btn.BackColor = arka;
        btn.ForeColor = yazi;

        btn.FlatStyle = FlatStyle.Flat;
        btn.FlatAppearance.BorderSize = 0;
        btn.FlatAppearance.MouseDownBackColor = Koyulastir(arka, 20);
        btn.FlatAppearance.MouseOverBackColor = Aciklastir(arka, 15);

        btn.Font = new Font("Segoe UI", 13f, FontStyle.Bold);
        btn.Cursor = Cursors.Hand;
        btn.UseVisualStyleBackColor = false;

        btn.Paint -= PremiumButon_Paint;
        btn.Paint += PremiumButon_Paint;

        btn.MouseEnter -= PremiumButon_MouseEnter;
        btn.MouseLeave -= PremiumButon_MouseLeave;

        btn.MouseEnter += PremiumButon_MouseEnter;
        btn.MouseLeave += PremiumButon_MouseLeave;

        btn.Padding = new Padding(10, 0, 10, 0);
    }

    /// <summary>
    /// Only buttons whose Tag holds a Color react. The hover shade is always derived from the
    /// stored base color, not from the current BackColor, so repeated enter events do not keep
    /// lightening it.
    /// </summary>
    private void PremiumButon_MouseEnter(object? sender, EventArgs e)
    {
        if (sender is Button btn && btn.Tag is Color renk)
        {
            btn.BackColor = Aciklastir(renk, 18);
            btn.Invalidate();
        }
    }

    /// <summary>
    /// Restores the exact base color from Tag and repaints, undoing the hover shade.
    /// </summary>
    private void PremiumButon_MouseLeave(object? sender, EventArgs e)
    {
        if (sender is Button btn && btn.Tag is Color renk)
        {
            btn.BackColor = renk;
            btn.Invalidate();
        }
    }

    /// <summary>
    /// Paints the whole button. It draws a translucent black rounded shadow offset by (3,5), then
    /// the main rounded body with a vertical gradient from 18 lighter to BackColor. A faint white
    /// border and a soft highlight over roughly the top half follow, and the text goes last so it
    /// sits above every layer. The main rectangle is 4 px narrower and 6 px shorter than the
    /// button.
    /// </summary>
    private void PremiumButon_Paint(object? sender, PaintEventArgs e)
    {
        if (sender is not Button btn)
            return;

        e.Graphics.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;

        Rectangle shadow =
            new Rectangle(3, 5, btn.Width - 7, btn.Height - 7);

        Rectangle main =
            new Rectangle(0, 0, btn.Width - 4, btn.Height - 6);

        using (var shadowPath = YuvarlakDikdortgen(shadow, 24))
        using (var shadowBrush =
            new SolidBrush(Color.FromArgb(55, 0, 0, 0)))
        {
            e.Graphics.FillPath(shadowBrush, shadowPath);
        }

        using (var path = YuvarlakDikdortgen(main, 24))
        {
            using (var arkaFirca =
                new Drawing2D.LinearGradientBrush(
                    main,
                    Aciklastir(btn.BackColor, 18),
                    btn.BackColor,
                    90f))
            {
                e.Graphics.FillPath(arkaFirca, path);
            }

            using (var cerceve = new Pen(
                Color.FromArgb(95, 255, 255, 255),
                1f))
            {
                e.Graphics.DrawPath(cerceve, path);
            }

            // Example: a 225x62 button gives main 221x56, so the highlight is at (8,6) with size
            // 205x26.
            Rectangle highlight = new Rectangle(
                main.X + 8,
                main.Y + 6,
                main.Width - 16,
                (main.Height / 2) - 2);

            using (var highlightPath =
                YuvarlakDikdortgen(highlight, 16))
            using (var highlightBrush =
                new SolidBrush(Color.FromArgb(34, 255, 255, 255)))
            {
                e.Graphics.FillPath(highlightBrush, highlightPath);
            }

            TextRenderer.DrawText(
                e.Graphics,
                btn.Text,
                btn.Font,
                main,
                btn.ForeColor,
                TextFormatFlags.HorizontalCenter |
                TextFormatFlags.VerticalCenter |
                TextFormatFlags.EndEllipsis);
        }

        // Sets the control's Region to the same rounded shape as the body, which limits the
        // clickable and drawn area to the rounded rectangle.
        using (var roundPath = YuvarlakDikdortgen(
            new Rectangle(
                0,
                0,
                btn.Width - 4,
                btn.Height - 6),
            24))
        {
            btn.Region = new Region(roundPath);
        }
    }
    /// <summary>
    /// Adds the amount to each RGB channel, capped at 255, and keeps alpha. Example: (250,100,0)
    /// with 18 gives (255,118,18).
    /// </summary>
    private Color Aciklastir(Color renk, int miktar)
    {
        return Color.FromArgb(
            renk.A,
            Math.Min(255, renk.R + miktar),
            Math.Min(255, renk.G + miktar),
            Math.Min(255, renk.B + miktar)
        );
    }

    /// <summary>
    /// Subtracts the amount from each RGB channel, floored at 0, and keeps alpha. Example:
    /// (10,60,110) with 20 gives (0,40,90).
    /// </summary>
    private Color Koyulastir(Color renk, int miktar)
    {
        return Color.FromArgb(
            renk.A,
            Math.Max(0, renk.R - miktar),
            Math.Max(0, renk.G - miktar),
            Math.Max(0, renk.B - miktar)
        );
    }

    /// <summary>
    /// Each label is checked for null and disposal because the timer can still tick while the form
    /// is being torn down. The top and bottom clock pairs get identical texts. The date uses the
    /// current culture's month and day names. The uptime and network indicators are refreshed on
    /// the same tick.
    /// </summary>
    private void timerSaat_Tick(object? sender, EventArgs e)
    {
        DateTime now = DateTime.Now;

        string saatMetni = now.ToString("HH:mm");
        string tarihMetni = now.ToString("dd MMMM yyyy dddd");

        if (lblSaat is not null && !lblSaat.IsDisposed)
            lblSaat.Text = saatMetni;

        if (lblTarih is not null && !lblTarih.IsDisposed)
            lblTarih.Text = tarihMetni;

        if (lblAltSaat is not null && !lblAltSaat.IsDisposed)
            lblAltSaat.Text = saatMetni;

        if (lblAltTarih is not null && !lblAltTarih.IsDisposed)
            lblAltTarih.Text = tarihMetni;

        SistemAktifSuresiniGuncelle();
        AgDurumunuGuncelle();
    }

    /// <summary>
    /// Unlike the timer handler, this has no null checks, so it must run only after lblSaat and
    /// lblTarih exist.
    /// </summary>
    private void SaatiGuncelle()
    {
        DateTime now = DateTime.Now;

        lblSaat.Text = now.ToString("HH:mm");
        lblTarih.Text = now.ToString("dd MMMM yyyy dddd");
    }

        /// <summary>
        /// The yerlesimGuncelleniyor flag stops resize events raised by an ongoing layout pass from
        /// starting another one.
        /// </summary>
        private void LockForm_Resize(object? sender, EventArgs e)
        {
            if (yerlesimGuncelleniyor)
                return;

            YerlesimiGuncelleIstek();
        }



        /// <summary>
        /// Sets BackColor values that differ from the ones StilVer stored in Tag. The hover and
        /// leave handlers still use the Tag color, so after the first mouse leave the button shows
        /// its StilVer color again.
        /// </summary>
        private void ButonSekilleriniYenile()
        {
            btnBilgilendirme.Invalidate();
            btnYetkiliAcma.Invalidate();
            btnYoneticiErisimi.Invalidate();

            btnBilgilendirme.FlatAppearance.BorderSize = 0;
            btnYetkiliAcma.FlatAppearance.BorderSize = 0;

            btnBilgilendirme.BackColor = Color.FromArgb(60, 90, 200);
            btnYetkiliAcma.BackColor = Color.FromArgb(220, 60, 60);

            btnBilgilendirme.FlatStyle = FlatStyle.Flat;
            btnYetkiliAcma.FlatStyle = FlatStyle.Flat;

            btnBilgilendirme.FlatAppearance.MouseOverBackColor = Color.FromArgb(80, 120, 255);
            btnYetkiliAcma.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 90, 90);
        }



        /// <summary>
        /// Order of preference: the configured class name (trimmed, invariant upper-case), then
        /// cihazAdi, then the fixed text "TAHTA". A failed config load is swallowed and falls
        /// through to the later choices. A loaded config is cached in aktifConfig for later calls.
        /// </summary>
        private string TahtaGorunenAdiAl()
        {
            try
            {
                if (aktifConfig == null)
                {
                    aktifConfig = RoleManager.LoadConfig();
                }

                if (aktifConfig != null && !string.IsNullOrWhiteSpace(aktifConfig.ClassName))
                {
                    return aktifConfig.ClassName.Trim().ToUpperInvariant();
                }
            }
            catch
            {
            }

            if (!string.IsNullOrWhiteSpace(cihazAdi))
            {
                return cihazAdi;
            }

            return "TAHTA";
        }

        /// <summary>
        /// Loads and caches the config on first use, then returns without touching any label if
        /// none is available. Empty school or class names fall back to fixed default texts.
        /// ToUpperInvariant maps 'i' to 'I', not to the dotted capital, so " ankara " becomes
        /// "ANKARA". Every label is null-checked, so this can run before all controls exist, and
        /// any exception leaves the labels as they were.
        /// </summary>
        private void KurulumBilgileriniEkranaYansit()
        {
            try
            {
                if (aktifConfig == null)
                {
                    aktifConfig = RoleManager.LoadConfig();
                }

                if (aktifConfig == null)
                {
                    return;
                }

                string schoolName = string.IsNullOrWhiteSpace(aktifConfig.SchoolName)
                    ? "XYZ KOLEJİ"
                    : aktifConfig.SchoolName.Trim().ToUpperInvariant();

                string className = string.IsNullOrWhiteSpace(aktifConfig.ClassName)
                    ? "7-B"
                    : aktifConfig.ClassName.Trim().ToUpperInvariant();

                kolejAdi = schoolName;

                if (lblGuvenlikYetkiliBaslik != null && lblGuvenlikYetkili != null)
                {
                    // Admin devices show their role. Other devices keep a real last-authorized
                    // name but replace an empty label, or one still showing either of two fixed
                    // texts, with the no-connection message.
                    if (aktifConfig.Role == EduLockRole.Admin)
                    {
                        lblGuvenlikYetkiliBaslik.Text = "Cihaz Rolü";
                        lblGuvenlikYetkili.Text = "Yönetici";
                    }
                    else
                    {
                        lblGuvenlikYetkiliBaslik.Text = "Son Yetkili";

                        if (string.IsNullOrWhiteSpace(lblGuvenlikYetkili.Text) ||
                            string.Equals(lblGuvenlikYetkili.Text, "Deniz Kaya", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(lblGuvenlikYetkili.Text, "Yönetici", StringComparison.OrdinalIgnoreCase))
                        {
                            lblGuvenlikYetkili.Text = "Henüz bağlantı yok";
                        }
                    }
                }

                if (lblKolejAdi != null)
                {
                    lblKolejAdi.Text = schoolName;
                }

                if (lblAltOkul != null)
                {
                    lblAltOkul.Text = schoolName;
                }

                if (lblSinifAdi != null)
                {
                    lblSinifAdi.Text = className;
                }

                if (lblVipCihazSol != null)
                {
                    lblVipCihazSol.Text = "Sınıf Adı";
                }

                if (lblVipCihazSag != null)
                {
                    lblVipCihazSag.Text = className;
                }

                if (lblCihazAdiBaslik != null)
                {
                    lblCihazAdiBaslik.Text = "Sınıf Adı";
                }

                if (lblCihazAdiDeger != null)
                {
                    lblCihazAdiDeger.Text = className;
                }

                if (lblAltCihaz != null)
                {
                    lblAltCihaz.Text = className;
                }

                if (lblAltCihazBaslik != null)
                {
                    lblAltCihazBaslik.Text = "Sınıf";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// KurulumBilgileriniEkranaYansit must run first because it sets kolejAdi, which the next
        /// line copies into the school label. The full layout pass and the form invalidate come
        /// last so they use the refreshed texts and logo.
        /// </summary>
        private void EkraniYenile()
        {
            KurulumBilgileriniEkranaYansit();
            lblKolejAdi.Text = kolejAdi;
            lblSonrakiDers.Text = sonrakiDersBilgisi;
            LogoyuYukle();
            OrtaCamPaneliKapat();
            YerlesimiGuncelle();
            Invalidate();
        }

        /// <summary>
        /// Appends one tab-separated line to ekran_bilgisi.log under the common application data
        /// folder. The line holds screen bounds, client size, DPI, Windows scale, uiScale and the
        /// content area. The scale uses integer math relative to 96 DPI: 144 gives 150 and 120
        /// gives 125. Directory creation or write failures are ignored.
        /// </summary>
        private void CozunurlukBilgisiniKaydet()
        {
            try
            {
                string logKlasoru = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "EduLock",
                    "Logs");

                Directory.CreateDirectory(logKlasoru);

                string logDosyasi = Path.Combine(logKlasoru, "ekran_bilgisi.log");

                Rectangle ekran = Screen.FromControl(this).Bounds;

                string satir =
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t" +
                    $"Ekran={ekran.Width}x{ekran.Height}\t" +
                    $"Client={ClientSize.Width}x{ClientSize.Height}\t" +
                    $"DPI={DeviceDpi}\t" +
                    $"WindowsOlcek=%{DeviceDpi * 100 / 96}\t" +
                    $"UiScale={uiScale:0.000}\t" +
                    $"Icerik={uiIcerikAlani.Width}x{uiIcerikAlani.Height}";

                File.AppendAllLines(logDosyasi, new[] { satir }, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The scale is computed before anything is measured so S() and uiIcerikAlani reflect the
        /// current DPI. The resolution line is logged only when DeviceDpi differs from the last
        /// logged value. A zero-sized client area, as when minimized, stops the pass after the
        /// config labels are refreshed.
        /// </summary>
        private void YerlesimiGuncelle()
        {
            CozunurlukOlceginiHesapla();

            if (sonYerlesimDpi != DeviceDpi)
            {
                sonYerlesimDpi = DeviceDpi;
                CozunurlukBilgisiniKaydet();
            }

            KurulumBilgileriniEkranaYansit();

            if (ClientSize.Width <= 0 || ClientSize.Height <= 0)
                return;

            // Example at 1920x1080: bar height round(77.76)=78, margin round(23.04)=23, brand and
            // clock widths round(345.6)=346. That gives side areas of 392 each and a center width
            // of 1136. The clamps keep these usable on very small or very large screens.
            int ustBarYukseklik = Math.Clamp((int)Math.Round(ClientSize.Height * 0.072), 72, 118);
            int kenarBosluk = Math.Clamp((int)Math.Round(ClientSize.Width * 0.012), 14, 34);
            int markaGenislik = Math.Clamp((int)Math.Round(ClientSize.Width * 0.18), 220, 420);
            int saatGenislik = Math.Clamp((int)Math.Round(ClientSize.Width * 0.18), 230, 420);
            int solAlan = markaGenislik + kenarBosluk * 2;
            int sagAlan = saatGenislik + kenarBosluk * 2;
            int ortaGenislik = Math.Max(220, ClientSize.Width - solAlan - sagAlan);

            panelUstBar.SetBounds(0, 0, ClientSize.Width, ustBarYukseklik);

            lblMarka.AutoSize = false;
            lblMarka.TextAlign = ContentAlignment.MiddleLeft;
            // Font sizes are in pixels, proportional to the bar height and clamped. At a 78 px bar
            // the brand font is 23.4 px.
            FontuGuvenliAta(lblMarka, new Font("Segoe UI", Math.Clamp(ustBarYukseklik * 0.3f, 16f, 34f), FontStyle.Bold, GraphicsUnit.Pixel));
            lblMarka.SetBounds(kenarBosluk, 0, markaGenislik, ustBarYukseklik);

            lblKolejAdi.AutoSize = false;
            lblKolejAdi.TextAlign = ContentAlignment.MiddleCenter;
            FontuGuvenliAta(lblKolejAdi, new Font("Segoe UI", Math.Clamp(ustBarYukseklik * 0.27f, 15f, 31f), FontStyle.Bold, GraphicsUnit.Pixel));
            lblKolejAdi.SetBounds(solAlan, 0, ortaGenislik, ustBarYukseklik);
            lblKolejAdi.AutoEllipsis = true;

            lblSaat.AutoSize = false;
            lblSaat.TextAlign = ContentAlignment.MiddleRight;
            FontuGuvenliAta(lblSaat, new Font("Segoe UI", Math.Clamp(ustBarYukseklik * 0.34f, 18f, 40f), FontStyle.Bold, GraphicsUnit.Pixel));
            // The clock takes the upper half of the bar and the date the lower half, both
            // right-aligned in the same right-hand column.
            lblSaat.SetBounds(ClientSize.Width - saatGenislik - kenarBosluk, 4, saatGenislik, Math.Max(34, ustBarYukseklik / 2));

            lblTarih.AutoSize = false;
            lblTarih.TextAlign = ContentAlignment.MiddleRight;
            FontuGuvenliAta(lblTarih, new Font("Segoe UI", Math.Clamp(ustBarYukseklik * 0.17f, 10f, 20f), FontStyle.Regular, GraphicsUnit.Pixel));
            lblTarih.SetBounds(ClientSize.Width - saatGenislik - kenarBosluk, ustBarYukseklik / 2 - 2, saatGenislik, Math.Max(24, ustBarYukseklik / 2 - 4));
            lblTarih.AutoEllipsis = true;

            // The bottom bar is still sized to a fixed 94 px strip at the bottom, because the
            // buttons below use its Top as their baseline. It is then hidden, disabled and sent
            // back.
            panelAltBar.SetBounds(0, ClientSize.Height - 94, ClientSize.Width, 94);
            panelAltBar.Visible = false;
            panelAltBar.Enabled = false;
            panelAltBar.SendToBack();

            lblSonrakiDers.AutoSize = false;
            lblSonrakiDers.TextAlign = ContentAlignment.MiddleCenter;
            FontuGuvenliAta(lblSonrakiDers, new Font("Segoe UI", 14f, FontStyle.Bold));
            lblSonrakiDers.SetBounds(40, 18, panelAltBar.Width - 320, 58);
            lblSonrakiDers.ForeColor = Color.FromArgb(240, 240, 240);
            lblSonrakiDers.Visible = false;

            btnYoneticiErisimi.SetBounds(panelAltBar.Width - 230 - 24, 20, 230, 54);

            panelOrta.Visible = false;
            btnBilgilendirme.Visible = false;
            btnYetkiliAcma.Visible = false;
            btnYoneticiErisimi.Visible = false;

            OrtaCamPaneliKapat();
            ButonSekilleriniYenile();
            UstDuyuruYerlesiminiGuncelle();

            // Three scaled button slots are centered horizontally. The row's bottom sits S(14)
            // above the bottom bar's top. Slot 0 is at baslangicX and slot 2 is two widths plus
            // two gaps further right.
            int butonGenislik = S(225);
            int butonYukseklik = S(62);
            int butonAralik = S(25);
            int toplamGenislik = butonGenislik * 3 + butonAralik * 2;
            int baslangicX = (ClientSize.Width - toplamGenislik) / 2;
            int butonY = panelAltBar.Top - butonYukseklik - S(14);

            if (btnAcilCikis != null)
            {
                btnAcilCikis.Visible = true;
                btnAcilCikis.SetBounds(baslangicX, butonY, butonGenislik, butonYukseklik);
                ButonYuvarla(btnAcilCikis, 20);
                btnAcilCikis.BringToFront();
            }

            // When btnYonetici exists, this block leaves it, btnAcilCikis and btnQR all hidden,
            // keeping only their bounds and rounded shape.
            if (btnYonetici != null)
            {
                btnYonetici.Visible = true;
                btnYonetici.SetBounds(baslangicX + (butonGenislik + butonAralik) * 2, butonY, butonGenislik, butonYukseklik);
                ButonYuvarla(btnYonetici, 20);
                btnYonetici.BringToFront();

                if (btnAcilCikis != null)
                    btnAcilCikis.Visible = false;

                if (btnQR != null)
                    btnQR.Visible = false;

                if (btnYonetici != null)
                    btnYonetici.Visible = false;
            }

            panelAltBar.Visible = false;
            lblSonrakiDers.Visible = false;

            // The VIP layout and the appearance settings run last so they can override any bounds
            // or colors set above.
            VipKilidiYerlesimGuncelle();
            VipAltBariYerlesimGuncelle();
            GorunumAyarlariniUygula();
        }
    }
}
#pragma warning restore CA1416
