/*
 * Tests the QR login service and the popup that uses it. The first test shows that a six-digit
 * code is tied to the device it was issued for, works once, and fails after expiry. Expiry is
 * forced by rewriting the private static Kodlar dictionary. The second test opens the popup from
 * the QR panel handler. Because the popup is modal, a 100 ms timer on the same message loop checks
 * its layout, types a wrong code, then types the live code with one correction, while Diyaloglar
 * records the warning.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J3 QR ile giriş: kod kuralları ve açılan pencere.
    /// </summary>
    [Collection("Ekran")]
    public class QrTestleri
    {
        private static string CanliKod(string cihaz)
        {
            // Reads Kodlar by reflection; each value is a tuple with the code as Item1 and, as the
            // expiry test shows, a time as the second item.
            IDictionary kodlar = (IDictionary)typeof(QrGirisService).GetField("Kodlar", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!.GetValue(null)!;
            return (string)kodlar[cihaz]!.GetType().GetField("Item1")!.GetValue(kodlar[cihaz]);
        }

        [Fact]
        public async Task Kod_CihazaOzel_BirKezGecer_YanlisVeSuresiDolmusGecmez()
        {
            var (resim, kod) = await QrGirisService.KodUretVeGonderAsync("TAHTA-Q");
            // The bitmap is disposed right after its size check; only the code is kept.
            using (resim)
            {
                Assert.Matches("^[0-9]{6}$", kod);
                Assert.True(resim.Width > 50);
            }

            // Chooses a wrong code that always differs from the issued one.
            string yanlis = kod == "000000" ? "000001" : "000000";
            Assert.False(QrGirisService.KodDogrula("TAHTA-Q", yanlis));
            // A code issued for one device fails for another, passes once for its own device, and
            // fails on the second use.
            Assert.False(QrGirisService.KodDogrula("BASKA-TAHTA", kod));
            Assert.True(QrGirisService.KodDogrula("TAHTA-Q", kod));
            Assert.False(QrGirisService.KodDogrula("TAHTA-Q", kod));

            // Süresi dolmuş kod: kaydın bitiş zamanı geçmişe alınır.
            string yeni = (await QrGirisService.KodUretVeGonderAsync("TAHTA-Q")).Item2;
            IDictionary kodlar = (IDictionary)typeof(QrGirisService).GetField("Kodlar", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!.GetValue(null)!;
            // Keeps the same code but with a time in the past, so only expiry can cause the
            // failure.
            kodlar["TAHTA-Q"] = (yeni, DateTime.Now.AddSeconds(-1));
            Assert.False(QrGirisService.KodDogrula("TAHTA-Q", yeni));
        }

        [Fact]
        public void QrPenceresi_YanlisKodUyarir_DogruKodAcar()
        {
            Ui.Ekranda(EduLockRole.Board, null, (form, d) =>
            {
                // Pencere kalıcı açılır; adımlar onun ileti döngüsünde bir zamanlayıcıyla yürür.
                int adim = 0;
                string canli = "";
                Exception? hata = null;
                using Timer surucu = new Timer { Interval = 100 };
                surucu.Tick += (_, _) =>
                {
                    // Looks for a modal form other than the lock form and the message boxes that
                    // Diyaloglar handles; until one appears each tick returns at once.
                    Form? popup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != form && f.GetType().Name != "MessageBoxForm");
                    if (popup == null) return;
                    try
                    {
                        // TAHTA-9-C is the device name Ui.Config derives from the default class.
                        canli = CanliKod("TAHTA-9-C");
                        Control anaKart = popup.Controls[0];
                        TableLayoutPanel tuslar = anaKart.Controls.OfType<TableLayoutPanel>().Single();
                        void Yaz(string kod)
                        {
                            // Enters digits by clicking the keypad button whose text is that
                            // digit.
                            foreach (char c in kod) tuslar.Controls.OfType<Button>().Single(b => b.Text == c.ToString()).PerformClick();
                        }

                        if (adim == 0)
                        {
                            Button giris = anaKart.Controls.OfType<Button>().Single(b => b.Text == "GİRİŞ YAP");
                            Panel qrHost = anaKart.Controls.OfType<Panel>().Single(p => p.Controls.Count == 1 && p.Controls[0].Controls.OfType<PictureBox>().Any());

                            // QR, tuş takımı ve GİRİŞ YAP birbirini örtmez; hepsi kartın içindedir.
                            Assert.False(tuslar.Bounds.IntersectsWith(giris.Bounds));
                            Assert.False(tuslar.Bounds.IntersectsWith(qrHost.Bounds));
                            Assert.False(qrHost.Bounds.IntersectsWith(giris.Bounds));
                            Assert.True(anaKart.ClientRectangle.Contains(qrHost.Bounds) && anaKart.ClientRectangle.Contains(tuslar.Bounds));
                            Assert.True(qrHost.ClientRectangle.Contains(qrHost.Controls[0].Bounds));

                            adim = 1;
                            // Types a wrong code (123456, or 654321 if that is the live code); the
                            // next step waits for the one recorded warning.
                            Yaz(canli == "123456" ? "654321" : "123456");
                        }
                        else if (adim == 1 && d.Mesajlar.Count == 1)
                        {
                            // SİL son haneyi siler; altıncı hane girilince giriş kendiliğinden yapılır.
                            adim = 2;
                            // Types four correct digits and a wrong fifth, deletes it, then types
                            // the last two; for a live code of 482915 this enters 4829 and 0, SİL,
                            // then 15.
                            Yaz(canli.Substring(0, 4) + (canli[4] == '0' ? "1" : "0"));
                            tuslar.Controls.OfType<Button>().Single(b => b.Text == "SİL").PerformClick();
                            Yaz(canli.Substring(4));
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure inside the tick is stored and the popup closed, so the
                        // blocking handler call returns and the test rethrows it.
                        hata = e;
                        popup.Close();
                    }
                };
                surucu.Start();

                // The handler blocks in the modal popup's loop until the popup closes.
                Ozel.Cagir(form, "QrPanel_Click", form, EventArgs.Empty);
                Assert.True(Ui.Bekle(() => !form.Visible || hata != null, 15000));
                surucu.Stop();
                if (hata != null) throw hata;
                // Only the wrong-code warning is recorded, and a correct login opens the mini
                // panel.
                Assert.Equal(new[] { "QR giriş kodu hatalı veya süresi dolmuş." }, d.Mesajlar);
                Assert.True(Ozel.Al<Form>(form, "miniKontrolForm").Visible);
            });
        }
    }
}
