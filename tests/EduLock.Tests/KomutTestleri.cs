/*
 * Exercises the remote command listeners on ports 5050 and 5051 of a board-role lock screen. Each
 * command is a newline-terminated UTF-8 line sent over TCP, and the tests then check form
 * visibility, labels, panels, written files and recorded dialogs. Gonder sends a command and
 * expects no reply, while Sor sends a license query from a worker task and keeps the UI loop
 * pumping until the reply arrives. Without a license, only the query is answered and every command
 * is ignored. The second test checks how LisansDurumu depends on expiry, device id and the active
 * flag, and the third runs every command under a valid license, resetting the shared license in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J6 uzaktan komutlar (5050, 5051) ve yönetici paketi lisansı.
    /// </summary>
    [Collection("Ekran")]
    public class KomutTestleri
    {
        /// <summary>
        /// Opens a new connection for each command and closes it on return; the appended newline
        /// ends the line, so an empty command still sends a bare line.
        /// </summary>
        private static void Gonder(int port, string komut)
        {
            using TcpClient istemci = new TcpClient("127.0.0.1", port);
            byte[] veri = Encoding.UTF8.GetBytes(komut + "\n");
            istemci.GetStream().Write(veri, 0, veri.Length);
        }

        // 5051 dinleyicisi bağlantıyı arayüz iş parçacığında kabul eder: yanıt beklenirken ileti döngüsü işler.
        private static string Sor(int port)
        {
            Task<string> yanit = Task.Run(() =>
            {
                using TcpClient istemci = new TcpClient("127.0.0.1", port);
                NetworkStream akis = istemci.GetStream();
                // The five-second read timeout is shorter than the caller's six-second wait, so a
                // listener that never answers faults the task before the assert gives up.
                akis.ReadTimeout = 5000;
                byte[] veri = Encoding.UTF8.GetBytes("LISANS?\n");
                akis.Write(veri, 0, veri.Length);
                // BOM ayıklanmaz: yanıt doğrudan "LISANS|" ile başlamalıdır.
                return new StreamReader(akis, new UTF8Encoding(false), false).ReadLine()!;
            });
            // Bekle pumps messages while polling; blocking on the task directly would stall the UI
            // thread that accepts the connection.
            Assert.True(Ui.Bekle(() => yanit.IsCompleted, 6000));
            // GetAwaiter().GetResult rethrows the task's own exception rather than wrapping it in
            // an AggregateException.
            return yanit.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Encodes a value as Base64 of its UTF-8 bytes, the form in which GENELAYAR fields are
        /// sent; the settings-file check shows the stored value keeps it.
        /// </summary>
        private static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        [Fact]
        public void LisansYokken_LisansSorusuYanitlanir_KomutlarReddedilir()
        {
            // No preparation step sets a license here, so the form loads unlicensed.
            Ui.Ekranda(EduLockRole.Board, null, (form, d) =>
            {
                // The reply joins fixed fields with the device id from CihazKimlikServisi and the
                // default class 9-C written by Ui.Config, and both ports must give the same line.
                string beklenen = "LISANS|FREE|FREE|0001-01-01|" + CihazKimlikServisi.CihazKimligiAl() + "|9-C";
                Assert.Equal(beklenen, Sor(5050));
                Assert.Equal(beklenen, Sor(5051));

                // Open, announcement and empty commands on either port are all dropped: after
                // pumping, the form is still shown, the authority label keeps its initial text and
                // the announcement strip stays hidden.
                Gonder(5050, "AC|OGRETMEN|Ayşe");
                Gonder(5050, "DUYURU|Toplantı 14:00");
                Gonder(5051, "AC|OGRETMEN|Ayşe");
                Gonder(5050, "");
                Ui.Pompala(800);
                Assert.True(form.Visible);
                Assert.Equal("Henüz bağlantı yok", Ozel.Al<Label>(form, "lblGuvenlikYetkili").Text);
                Assert.False(Ozel.Al<Panel>(form, "panelUstDuyuru").Visible);

                // Unlocking through the mobile-command method first means only KILITLE could bring
                // the form back, so it staying hidden shows lock is refused too, and none of the
                // refusals opens a message box.
                Ozel.Cagir(form, "KilidiMobilKomutlaAc");
                Gonder(5050, "KILITLE");
                Ui.Pompala(500);
                Assert.False(form.Visible);
                Assert.Empty(d.Mesajlar);

                // Kullanıcıya gösterilen ret mesajı.
                Assert.Equal(false, Ozel.Cagir(form, "YoneticiPaketiKontrol", "Duyuru gönderme", true));
                // The feature name passed in becomes the start of the single recorded message.
                Assert.Equal(new[] { "Duyuru gönderme için Yönetici Paketi lisansı gerekir." }, d.Mesajlar);
            });
        }

        [Fact]
        public void Lisans_SureVeCihazKimligiTutmazsaFree()
        {
            // Two calls must return the same id, because the license check compares the stored id
            // against it.
            string kimlik = CihazKimlikServisi.CihazKimligiAl();
            Assert.Equal(kimlik, CihazKimlikServisi.CihazKimligiAl());
            try
            {
                // Each case changes one field of a valid license: future expiry, matching device
                // and Aktif true give AKTIF, while yesterday's expiry, another device id or Aktif
                // false each give FREE.
                OrtakVeri.Lisans = new LisansBilgisi { Aktif = true, BitisTarihi = DateTime.Now.AddDays(1), CihazKimligi = kimlik, Paket = "YONETICI" };
                Assert.Equal("AKTIF", OrtakVeri.LisansDurumu);

                OrtakVeri.Lisans = new LisansBilgisi { Aktif = true, BitisTarihi = DateTime.Now.AddDays(-1), CihazKimligi = kimlik, Paket = "YONETICI" };
                Assert.Equal("FREE", OrtakVeri.LisansDurumu);

                OrtakVeri.Lisans = new LisansBilgisi { Aktif = true, BitisTarihi = DateTime.Now.AddDays(1), CihazKimligi = "BASKA-MAKINE", Paket = "YONETICI" };
                Assert.Equal("FREE", OrtakVeri.LisansDurumu);

                OrtakVeri.Lisans = new LisansBilgisi { Aktif = false, BitisTarihi = DateTime.Now.AddDays(1), CihazKimligi = kimlik, Paket = "YONETICI" };
                Assert.Equal("FREE", OrtakVeri.LisansDurumu);
            }
            finally { OrtakVeri.Lisans = new LisansBilgisi(); }
        }

        [Fact]
        public void LisansliykenKomutlarCalisir()
        {
            try
            {
                Ui.Ekranda(EduLockRole.Board, () =>
                {
                    // The license is set in the preparation step, before EkraniAc, so it is
                    // already in place when the form loads.
                    OrtakVeri.Lisans = new LisansBilgisi { Aktif = true, BitisTarihi = DateTime.Now.AddDays(30), CihazKimligi = CihazKimlikServisi.CihazKimligiAl(), Paket = "YONETICI" };
                }, (form, d) =>
                {
                    Panel serit = Ozel.Al<Panel>(form, "panelUstDuyuru");
                    Label seritYazi = Ozel.Al<Label>(form, "lblUstDuyuru");

                    // Kilitliyken duyuru kayan şeritte görünür.
                    Gonder(5050, "DUYURU|Toplantı 14:00");
                    Assert.True(Ui.Bekle(() => serit.Visible));
                    // The strip text joins a prefix and the message with a bullet separator.
                    Assert.Equal("DUYURU  •  Toplantı 14:00", seritYazi.Text);
                    int x = seritYazi.Left;
                    // The label's Left must drop by more than 10 pixels within two seconds, which
                    // shows the strip is scrolling.
                    Assert.True(Ui.Bekle(() => seritYazi.Left < x - 10, 2000));

                    Gonder(5050, "AC|OGRETMEN|Ayşe");
                    Assert.True(Ui.Bekle(() => !form.Visible));
                    // After AC the form hides and the authority label shows the third field of the
                    // command.
                    Assert.Equal("Ayşe", Ozel.Al<Label>(form, "lblGuvenlikYetkili").Text);

                    // Açıkken art arda iki duyuru: ikisi de pencere olarak görünür, sonuncusu açık kalır.
                    Gonder(5050, "DUYURU|Birinci");
                    Assert.True(Ui.Bekle(() => Ozel.Al<Form?>(form, "aktifDuyuruToast")?.Visible == true));
                    Gonder(5050, "DUYURU|İkinci");
                    Assert.True(Ui.Bekle(() => Ozel.Al<Form?>(form, "aktifDuyuruToast")?.Controls[0].Text.Contains("İkinci") == true));
                    // aktifDuyuruToast holds the latest toast; after the second announcement it
                    // shows the new text and only one DuyuruToastForm is visible.
                    Assert.Equal(1, Application.OpenForms.OfType<DuyuruToastForm>().Count(t => t.Visible));

                    // The lock command is accepted on port 5051 as well.
                    Gonder(5051, "KILITLE");
                    Assert.True(Ui.Bekle(() => form.Visible));

                    // After this GORUNUM line the clock label hides, gorunum.txt holds a SAAT line
                    // set to 0 and the form background takes a fixed color.
                    Gonder(5050, "GORUNUM|0|0|1|1|0||");
                    Assert.True(Ui.Bekle(() => !Ozel.Al<Label>(form, "lblSaat").Visible));
                    Assert.Contains("SAAT\t0", File.ReadAllLines(Path.Combine(RoleManager.VeriKlasoru, "Gorunum", "gorunum.txt")));
                    Assert.Equal(System.Drawing.Color.FromArgb(18, 76, 140).ToArgb(), form.BackColor.ToArgb());

                    Gonder(5050, "GENELAYAR|" + B64("Yeni Okul") + "|" + B64("5555") + "|" + B64("6666"));
                    // The school label shows the decoded name upper-cased with invariant rules, so
                    // the i becomes a plain I, and the saved config holds the same value.
                    Assert.True(Ui.Bekle(() => Ozel.Al<Label>(form, "lblKolejAdi").Text == "YENI OKUL"));
                    Assert.Contains("ACIL\t" + B64("6666"), File.ReadAllLines(Path.Combine(RoleManager.VeriKlasoru, "Ayarlar", "genel.txt")));
                    Assert.Equal("Yeni Okul".ToUpperInvariant(), RoleManager.LoadConfig()!.SchoolName);

                    Gonder(5050, "OTOMASYON|Ders|0|" + B64("MATEMATİK DERSİ BAŞLAMIŞTIR"));
                    // An OTOMASYON Ders command decodes its Base64 message into the strip under a
                    // DERS BİLGİSİ prefix and shows the lesson icon panel.
                    Assert.True(Ui.Bekle(() => seritYazi.Text == "DERS BİLGİSİ  •  MATEMATİK DERSİ BAŞLAMIŞTIR"));
                    Assert.True(Ozel.Al<Panel>(form, "panelDersBildirimIkonu").Visible);
                });
            }
            finally { OrtakVeri.Lisans = new LisansBilgisi(); }
        }
    }
}
