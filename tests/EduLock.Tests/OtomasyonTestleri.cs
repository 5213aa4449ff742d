/*
 * Checks that an admin-role lock screen sends the scheduled notifications in otomasyon.txt to the
 * boards listed in tahtalar.txt, and that a board-role screen sends none. TahtalarVeProgram writes
 * both files with entries for the current minute. SahteTahta listens on port 5050 of a loopback
 * address and queues the first line of each connection. The admin test waits until each fake board
 * has two lines, pumps on to show the same minute is not sent twice, then decodes the Base64
 * message field to check texts and targets.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J7 ana makinenin zamanlanmış bildirimleri: tahta listesi ve otomasyon dosyası.
    /// </summary>
    [Collection("Ekran")]
    public class OtomasyonTestleri
    {
        /// <summary>
        /// Both fake boards bind port 5050 on different loopback addresses, so the sender reaches
        /// each only through the IP given for it in tahtalar.txt.
        /// </summary>
        private sealed class SahteTahta : IDisposable
        {
            private readonly TcpListener dinleyici;
            public readonly ConcurrentQueue<string> Satirlar = new ConcurrentQueue<string>();

            public SahteTahta(string ip)
            {
                dinleyici = new TcpListener(IPAddress.Parse(ip), 5050);
                dinleyici.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                dinleyici.Start();
                Task.Run(() =>
                {
                    try
                    {
                        // Accepts connections one at a time until Stop makes AcceptTcpClient
                        // throw, which the empty catch ends quietly; a connection closed without a
                        // line is queued as an empty string.
                        while (true)
                        {
                            using TcpClient c = dinleyici.AcceptTcpClient();
                            Satirlar.Enqueue(new StreamReader(c.GetStream(), Encoding.UTF8).ReadLine() ?? "");
                        }
                    }
                    catch { }
                });
            }

            public void Dispose() => dinleyici.Stop();
        }

        private static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        /// <summary>
        /// Builds a tab-separated KAYIT line with every field in Base64 and an end time 40 minutes
        /// after the start, so a 10:15 start gives 10:55.
        /// </summary>
        private static string Kayit(string gun, string saat, string tur, string ders, string sinif, string aktif) =>
            string.Join("\t", "KAYIT", B64(gun), B64(saat), B64(DateTime.Parse(saat).AddMinutes(40).ToString("HH:mm")), B64(tur), B64(ders), B64(sinif), B64(aktif));

        private static void TahtalarVeProgram()
        {
            // From second 50 onward it sleeps past the next minute boundary so the whole test
            // falls in one minute; at second 55 it sleeps 6 seconds.
            if (DateTime.Now.Second >= 50) Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            DateTime simdi = DateTime.Now;
            // Day names come from the form's own GunAdiniAl so they match what the scheduler
            // compares against.
            string bugun = (string)Ozel.StatikCagir(typeof(LockForm), "GunAdiniAl", simdi.DayOfWeek)!;
            string dun = (string)Ozel.StatikCagir(typeof(LockForm), "GunAdiniAl", simdi.AddDays(-1).DayOfWeek)!;
            string saat = simdi.ToString("HH:mm");

            string klasor = Path.Combine(RoleManager.VeriKlasoru, "AnaMakine");
            Directory.CreateDirectory(klasor);
            File.WriteAllLines(Path.Combine(klasor, "tahtalar.txt"), new[] { "127.0.0.1\t9-C", "127.0.0.2\t10-A" });
            // Only today's active lesson and exit entries, together with the plain-text Fizik
            // entry for 10-A, are expected to reach boards; the inactive Fizik, yesterday's Kimya
            // and Teneffüs add no lines.
            File.WriteAllLines(Path.Combine(klasor, "otomasyon.txt"), new[]
            {
                "AYAR\t1\t0\t1\t1\t1\t0",
                Kayit(bugun, saat, "Ders", "Matematik", "9-C", "1"),
                Kayit(bugun, saat, "Teneffüs", "", "TÜM OKUL", "1"),
                Kayit(bugun, saat, "OKUL ÇIKIŞI", "", "TÜM OKUL", "1"),
                Kayit(bugun, saat, "Ders", "Fizik", "9-C", "0"),
                Kayit(dun, saat, "Ders", "Kimya", "9-C", "1"),
                // Düz yazı alanlar da okunur; "Ders" ve "Evet" base64 gibi görünse de çözülmez.
                string.Join("\t", "KAYIT", bugun, saat, "", "Ders", "Fizik", "10-A", "Evet"),
            });
        }

        /// <summary>
        /// Takes the fourth pipe-separated field of a received line and decodes it from Base64 as
        /// UTF-8.
        /// </summary>
        private static string Mesaj(string satir) => Encoding.UTF8.GetString(Convert.FromBase64String(satir.Split('|')[3]));

        [Fact]
        public void AnaMakine_BaslangicSaatindeHedefSinifaBirKezGonderir()
        {
            Ui.Calistir(() =>
            {
                Ui.VeriyiTemizle();
                Ui.Config(EduLockRole.Admin, sinif: "Yönetim");
                TahtalarVeProgram();
                using SahteTahta tahta9C = new SahteTahta("127.0.0.1");
                using SahteTahta tahta10A = new SahteTahta("127.0.0.2");

                LockForm form = Ui.EkraniAc();
                try
                {
                    Assert.True(Ui.Bekle(() => tahta9C.Satirlar.Count >= 2 && tahta10A.Satirlar.Count >= 2));
                    // Aynı dakikada zamanlayıcı yeniden baktığında tekrar gönderilmez.
                    Ui.Pompala(5500);

                    string[] satir9C = tahta9C.Satirlar.ToArray();
                    // Exactly two lines per board: one lesson line and one exit line.
                    Assert.Equal(2, satir9C.Length);
                    Assert.StartsWith("OTOMASYON|Ders|0|", satir9C.Single(s => s.StartsWith("OTOMASYON|Ders|")));
                    // The lesson name is upper-cased with invariant rules (Matematik becomes
                    // MATEMATIK) and followed by a fixed phrase and a newline.
                    Assert.StartsWith("MATEMATIK DERSİ BAŞLAMIŞTIR\n", Mesaj(satir9C.Single(s => s.StartsWith("OTOMASYON|Ders|"))));
                    Assert.Equal("OKUL ÇIKIŞI\nİyi günler dileriz.", Mesaj(satir9C.Single(s => s.StartsWith("OTOMASYON|OKUL ÇIKIŞI|"))));
                    string[] satir10A = tahta10A.Satirlar.ToArray();
                    Assert.Equal(2, satir10A.Length);
                    // 10-A receives the same exit line as 9-C, and it arrives before its own
                    // lesson line.
                    Assert.Equal(satir9C.Single(s => s.StartsWith("OTOMASYON|OKUL ÇIKIŞI|")), satir10A[0]);
                    Assert.StartsWith("OTOMASYON|Ders|0|", satir10A[1]);
                    Assert.StartsWith("FIZIK DERSİ BAŞLAMIŞTIR\n", Mesaj(satir10A[1]));
                }
                finally { Ui.Kapat(form); }
            });
        }

        [Fact]
        public void TahtaRolunde_ProgramGonderilmez()
        {
            Ui.Calistir(() =>
            {
                Ui.VeriyiTemizle();
                Ui.Config(EduLockRole.Board);
                TahtalarVeProgram();
                using SahteTahta tahta9C = new SahteTahta("127.0.0.1");

                LockForm form = Ui.EkraniAc();
                try
                {
                    // With the same files in board role, 1.5 seconds of pumping bring no line to
                    // the fake board.
                    Ui.Pompala(1500);
                    Assert.Empty(tahta9C.Satirlar);
                }
                finally { Ui.Kapat(form); }
            });
        }
    }
}
