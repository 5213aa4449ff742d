/*
 * Drives the password dialogs behind the emergency exit and admin buttons by calling their click
 * handlers through reflection. Meanwhile Diyaloglar types d.Sifre into the password page, or
 * cancels it when d.Sifre is null. In the emergency test 9999 unlocks, and only the wrong and
 * empty attempts warn. The admin test writes a Base64 admin password to genel.txt before the form
 * loads, so that password opens the screen, and the access time is checked after relocking.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J2 Acil Çıkış ve J4 Yönetici Girişi: şifre sayfası, uyarı, kilidin açılması.
    /// </summary>
    [Collection("Ekran")]
    public class SifreTestleri
    {
        /// <summary>
        /// Invokes a private event handler with the form as sender and empty event args.
        /// </summary>
        private static void Tikla(LockForm form, string olay) =>
            Ozel.Cagir(form, olay, form, EventArgs.Empty);

        [Fact]
        public void AcilCikis_DogruSifreAcar_YanlisVeBosSifreUyariVerir()
        {
            Ui.Ekranda(EduLockRole.Board, null, (form, d) =>
            {
                // A wrong password and an empty one each give the same warning and keep the lock.
                foreach (string yanlis in new[] { "1111", "" })
                {
                    d.Sifre = yanlis;
                    Tikla(form, "BtnYetkiliAcma_Click");
                    Assert.True(form.Visible);
                }
                Assert.Equal(new[] { "Şifre boş veya hatalı.", "Şifre boş veya hatalı." }, d.Mesajlar);

                // Vazgeçmek uyarı vermez, kilit kalır.
                d.Sifre = null;
                Tikla(form, "BtnYetkiliAcma_Click");
                Assert.True(form.Visible);
                Assert.Equal(2, d.Mesajlar.Count);

                d.Sifre = "9999";
                Tikla(form, "BtnYetkiliAcma_Click");
                // The correct password hides the form, shows the mini panel and stops the taskbar
                // guard timer.
                Assert.False(form.Visible);
                Assert.True(Ozel.Al<Form>(form, "miniKontrolForm").Visible);
                Assert.False(Ozel.Al<Timer>(form, "gorevCubuguKorumaTimer").Enabled);
            });
        }

        [Fact]
        public void YoneticiGirisi_ErisimZamaniniKaydeder_GenelAyarSifresiSonrakiAcilistaGecer()
        {
            Ui.Ekranda(EduLockRole.Board, () =>
            {
                string klasor = Path.Combine(RoleManager.VeriKlasoru, "Ayarlar");
                Directory.CreateDirectory(klasor);
                // The file is written in the preparation step, before the form reads its settings
                // on load.
                File.WriteAllText(Path.Combine(klasor, "genel.txt"), "YONETICI\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes("kilit42")) + "\n", Encoding.UTF8);
            }, (form, d) =>
            {
                // 1234 is rejected with one message, and no access time is recorded yet.
                d.Sifre = "1234";
                Tikla(form, "BtnYoneticiPaneliAc");
                Assert.True(form.Visible);
                Assert.Single(d.Mesajlar);
                Assert.Equal("Henüz erişim yok", Ozel.Al<Label>(form, "lblVipSonSag").Text);

                d.Sifre = "kilit42";
                Tikla(form, "BtnYoneticiPaneliAc");
                Assert.False(form.Visible);

                Ozel.Cagir(form, "KilidiMobilKomutlaKilitle");
                Assert.True(form.Visible);
                // The expected string uses the minute-resolution format of the stored field and
                // the label.
                string zaman = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                Assert.Equal(zaman, Ozel.Al<string>(form, "sonYoneticiErisimi"));
                Assert.Equal(zaman, Ozel.Al<Label>(form, "lblVipSonSag").Text);
            });
        }
    }
}
