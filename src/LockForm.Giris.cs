using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EduLock.UI.Pages;

namespace EduLock
{
    public partial class LockForm : Form
    {
        // =========================
        // ŞİFRE İLE AÇMA
        // =========================

        private void BtnYetkiliAcma_Click(object? sender, EventArgs e)
        {
            // The emergency password unlocks through the same path as a mobile unlock command.
            if (SifreDogrula("Acil Çıkış", "Acil çıkış şifresini girin:", acilCikisSifresi))
                KilidiMobilKomutlaAc();
        }

        private void BtnYoneticiPaneliAc(object? sender, EventArgs e)
        {
            if (!SifreDogrula("Yönetici Girişi", "Yönetici şifresini girin:", yoneticiSifresi)) return;

            // The access time is recorded and shown before unlocking, and only after a correct
            // password.
            sonYoneticiErisimi = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            if (lblVipSonSag != null) lblVipSonSag.Text = sonYoneticiErisimi;
            if (lblSonErisimDeger != null) lblSonErisimDeger.Text = sonYoneticiErisimi;

            KilidiMobilKomutlaAc();
        }

        /// <summary>
        /// Şifre sayfasını açar. Vazgeçilirse false; boş ya da yanlış şifrede uyarı gösterir.
        /// </summary>
        private bool SifreDogrula(string baslik, string aciklama, string dogruSifre)
        {
            string? girilen = SifreSayfasi.SifreSor(this, baslik, aciklama);
            // Null means the dialog was cancelled. That returns false without showing a warning.
            if (girilen == null) return false;
            // Empty input is always rejected, even when the stored password is empty.
            if (girilen.Length > 0 && girilen == dogruSifre) return true;

            MessageBox.Show(this, "Şifre boş veya hatalı.", baslik, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private void QrPanel_Click(object? sender, EventArgs e)
        {
            // A null sender is replaced with the form, so the handler always gets a sender.
            QrGirisButon_Click(sender ?? this, e);
        }

        // =========================
        // MİNİ PANEL YARDIMCILARI
        // =========================

        /// <summary>
        /// Mini panelin boyalı düz butonu; konum 500 genişlikli tasarıma göre verilir ve panelle ölçeklenir.
        /// </summary>
        private Button ModernControlButonu(string yazi, Color ust, Color alt, Color kenar, int x, int y, int w, int h)
        {
            // Positions are given for a 500 px wide design and scaled to the mini panel's width.
            // Before the panel exists the scale is 1. R keeps every size at least 1 px.
            float olcek = miniKontrolForm != null ? miniKontrolForm.Width / 500f : 1f;
            int R(int v) => Math.Max(1, (int)Math.Round(v * olcek));

            Button buton = new Button
            {
                Text = yazi,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.White,
                BackColor = Color.FromArgb(5, 8, 22),
                Font = new Font("Segoe UI", Math.Max(8f, 12f * olcek), FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                TabStop = false
            };
            buton.FlatAppearance.BorderSize = 0;
            buton.SetBounds(R(x), R(y), R(w), R(h));

            // The handler paints over the flat button each time with the captured colors and the
            // current Text and Font.
            buton.Paint += (_, pe) =>
            {
                pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle r = new Rectangle(1, 1, buton.Width - 3, buton.Height - 3);
                using var yol = YuvarlakDikdortgen(r, R(16));
                using var dolgu = new LinearGradientBrush(r, ust, alt, 90f);
                using var cerceve = new Pen(kenar, Math.Max(1, R(2)));
                pe.Graphics.FillPath(dolgu, yol);
                pe.Graphics.DrawPath(cerceve, yol);
                TextRenderer.DrawText(pe.Graphics, buton.Text, buton.Font, r, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            };

            return buton;
        }

        /// <summary>
        /// Görünüm ayarlarıyla gelen okul logosu; bir kez yüklenir, yoksa null.
        /// </summary>
        private Image? OzelLogosuYukle()
        {
            if (!ozelLogoYuklendi)
            {
                // The flag is set before loading, so a missing or failing logo is not retried. The
                // null result is cached.
                ozelLogoYuklendi = true;
                ozelLogo = GoruntuYukle(GorunumLogoDosyasi);
            }

            return ozelLogo;
        }

        /// <summary>
        /// Varsayılan logodaki okul kısaltması: okul adındaki kelimelerin baş harfleri.
        /// </summary>
        private string OkulKisaltmasiAl()
        {
            string[] kelimeler = (kolejAdi ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // This takes the initials of at most the first three space-separated words: "XYZ
            // KOLEJİ" gives "XK". A null or blank name gives "OKUL".
            string kisa = string.Concat(kelimeler.Take(3).Select(k => k[0]));
            return kisa.Length == 0 ? "OKUL" : kisa;
        }

        // =========================
        // LİSANS
        // =========================

        private string LisansCevabiOlustur()
        {
            // The fields are pipe-separated in a fixed order. A missing end date is sent as "-".
            return "LISANS|" + OrtakVeri.LisansDurumu +
                   "|" + OrtakVeri.LisansPaketAdi +
                   "|" + (OrtakVeri.LisansBitisTarihi?.ToString("yyyy-MM-dd") ?? "-") +
                   "|" + CihazKimlikServisi.CihazKimligiAl() +
                   "|" + TahtaGorunenAdiAl();
        }

        /// <summary>
        /// Özellik yönetici paketi ister; paket yoksa false, istenirse kullanıcıya da söylenir.
        /// </summary>
        private bool YoneticiPaketiKontrol(string ozellik, bool mesajGoster)
        {
            if (OrtakVeri.YoneticiPaketiAktif) return true;

            if (mesajGoster)
            {
                MessageBox.Show(this, ozellik + " için Yönetici Paketi lisansı gerekir.", "EduLock", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return false;
        }
    }
}
