using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J1: kilit ekranı, ayar dosyaları ve yerleşim.
    /// </summary>
    [Collection("Ekran")]
    public class EkranTestleri
    {
        [Fact]
        public void KilitEkrani_ConfigdekiOkulVeSinifiGosterir_SaatIsler()
        {
            Ui.Ekranda(EduLockRole.Board, null, (form, d) =>
            {
                // In the Board role the lock screen covers the whole primary screen bounds, not
                // only the work area.
                Assert.Equal(Screen.PrimaryScreen!.Bounds, form.Bounds);
                foreach (string ad in new[] { "lblKolejAdi", "lblAltOkul" })
                    Assert.Equal("DENEME KOLEJI", Ozel.Al<Label>(form, ad).Text);
                foreach (string ad in new[] { "lblVipCihazSag", "lblSinifAdi", "lblAltCihaz" })
                    Assert.Equal("9-C", Ozel.Al<Label>(form, ad).Text);

                // Ağ durumu sabit yazı değil, makinenin durumu; alt bar da aynısını gösterir.
                string ag = Ozel.Al<string>(form, "agDurumu");
                Assert.Equal(ag, Ozel.Al<Label>(form, "lblVipAgSag").Text);
                Assert.Equal(ag, Ozel.Al<Label>(form, "lblAltAg").Text);
                Assert.Equal("Henüz erişim yok", Ozel.Al<Label>(form, "lblVipSonSag").Text);

                Label sure = Ozel.Al<Label>(form, "lblAltSure");
                string ilk = sure.Text;
                // The elapsed-time label must change within 2.5 s, so its timer has to tick at
                // least once in that window.
                Assert.True(Ui.Bekle(() => sure.Text != ilk, 2500));
                Assert.Equal(DateTime.Now.ToString("HH:mm"), Ozel.Al<Label>(form, "lblAltSaat").Text);
            });
        }

        [Fact]
        public void ConfigYoksa_VarsayilanYazilarlaAcilir()
        {
            // With no config written, the form falls back to its built-in school and class texts.
            Ui.Ekranda(null, null, (form, d) =>
            {
                Assert.Equal("XYZ KOLEJİ", Ozel.Al<Label>(form, "lblKolejAdi").Text);
                Assert.Equal("7-B", Ozel.Al<Label>(form, "lblSinifAdi").Text);
                Assert.True(Ozel.Al<Panel>(form, "vipAnaKart").Visible);
            });
        }

        [Fact]
        public void GorunumDosyasi_ArkaPlanVeLogo_SonrakiAcilistaUygulanir()
        {
            Ui.Ekranda(null, () =>
            {
                string klasor = Path.Combine(RoleManager.VeriKlasoru, "Gorunum");
                Directory.CreateDirectory(klasor);
                // These are tab-separated key/value lines written before the form opens. The 0
                // values are what the asserts below expect to hide the clock, bottom bar and QR
                // button.
                File.WriteAllLines(Path.Combine(klasor, "gorunum.txt"), new[] { "TEMAKOYU\t0", "SAAT\t0", "ALTBAR\t0", "QR\t0", "SES\t0" });
                using (Bitmap resim = new Bitmap(8, 8))
                {
                    // An 8x8 image is enough, because the test only checks that a background and a
                    // logo get loaded.
                    resim.Save(Path.Combine(klasor, "arka_plan.png"), ImageFormat.Png);
                    resim.Save(Path.Combine(klasor, "logo.png"), ImageFormat.Png);
                }
            }, (form, d) =>
            {
                Assert.False(Ozel.Al<Label>(form, "lblSaat").Visible);
                Assert.False(Ozel.Al<Panel>(form, "vipAltBar").Visible);
                Assert.False(Ozel.Al<Panel>(form, "vipButonQr").Visible);
                Assert.Equal(Color.FromArgb(18, 76, 140).ToArgb(), form.BackColor.ToArgb());
                Assert.NotNull(form.BackgroundImage);
                Assert.NotNull(Ozel.Al<PictureBox>(form, "picLogo").Image);

                // Alt bar gizliyken kart alanı ekranın altına kadar uzar.
                Rectangle alan = Ozel.Al<Rectangle>(form, "uiIcerikAlani");
                Assert.Equal(form.ClientSize.Height, alan.Bottom);
            });
        }

        [Fact]
        public void BoyutDegisince_KartUstVeAltBarArasinaYenidenYerlesir()
        {
            Ui.Ekranda(null, null, (form, d) =>
            {
                Panel kart = Ozel.Al<Panel>(form, "vipAnaKart");
                Rectangle once = kart.Bounds;

                // Shrinking to 800x600 must trigger a relayout. The wait allows up to 3 s for it
                // to happen.
                form.Bounds = new Rectangle(0, 0, 800, 600);
                Assert.True(Ui.Bekle(() => kart.Bounds != once, 3000));

                Panel ustBar = Ozel.Al<Panel>(form, "panelUstBar");
                Panel altBar = Ozel.Al<Panel>(form, "vipAltBar");
                Assert.Equal(800, ustBar.Width);
                Assert.True(kart.Top >= ustBar.Bottom && kart.Bottom <= altBar.Top);
                Assert.True(kart.Left >= 0 && kart.Right <= 800);
                // Kart alana ortalanır.
                Assert.InRange(kart.Left - (800 - kart.Right), -2, 2);
            });
        }
    }
}
