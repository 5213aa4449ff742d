/*
 * Runs a TCP command listener on port 5051 and a scheduler that sends timed announcements to
 * classroom devices on port 5050, and releases resources when the form closes. The listener
 * answers a license query on the same connection and passes any other text to the mobile command
 * handler on the UI thread. For the Admin role only, the scheduler reads a tab-separated
 * automation file every 5 seconds and fires records whose start or end time equals the current
 * minute. It stores a per-day key for each send in a shared set so the later ticks of that minute
 * do not repeat it. OnFormClosing stops the listeners, cancels the tokens, disposes the timers,
 * tray icon and toast, and removes the keyboard hook.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Web.WebView2.WinForms;
using QRCoder;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;

namespace EduLock
{
    public partial class LockForm : Form
    {
        /// <summary>
        /// The loop runs until OnFormClosing clears komutDinleyiciAktif and stops the listener.
        /// Stopping the listener ends the pending accept with an exception, which lands in the
        /// outer catch. Each client is handed to the thread pool, so the loop goes straight back to
        /// accepting.
        /// </summary>
        private async void KomutDinleyiciyiBaslat()
        {
            try
            {
                // Guards against a second start, which would fail to bind port 5051 again.
                if (komutDinleyiciAktif) return;
                komutDinleyici = new TcpListener(IPAddress.Any, 5051);
                komutDinleyici.Start();
                komutDinleyiciAktif = true;
                while (komutDinleyiciAktif)
                {
                    TcpClient client = await komutDinleyici.AcceptTcpClientAsync();
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            using NetworkStream stream = client.GetStream();
                            byte[] buffer = new byte[4096];
                            // Only one read is made, so the command is whatever bytes arrived in
                            // it, at most 4096.
                            int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
                            string komut = Encoding.UTF8.GetString(buffer, 0, bytesRead).Trim();

                            // The license query is answered on the same connection with a
                            // newline-terminated reply and never reaches the UI.
                            if (komut == "LISANS?")
                            {
                                string cevap = LisansCevabiOlustur() + "\n";
                                byte[] cevapBytes = Encoding.UTF8.GetBytes(cevap);
                                await stream.WriteAsync(cevapBytes, 0, cevapBytes.Length);
                                return;
                            }

                            // Invoke runs the handler on the UI thread and blocks this worker
                            // until it finishes. The finally block then closes the client, and any
                            // error along the way is swallowed.
                            this.Invoke(new Action(() => KomutuIsle(komut)));
                        }
                        catch { }
                        finally
                        {
                            client.Close();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                if (!IsDisposed) MessageBox.Show("Komut dinleyici başlatılamadı: " + ex.Message);
            }
        }
        private void KomutuIsle(string komut)
        {
            MobilKomutuIsle(komut);
        }

        private void AnaMakineOtomasyonunuBaslat()
        {
            // A second call is a no-op once the timer exists.
            if (anaMakineOtomasyonTimer != null) return;

            anaMakineOtomasyonTimer = new System.Windows.Forms.Timer
            {
                Interval = 5000
            };

            anaMakineOtomasyonTimer.Tick += async (s, e) =>
            {
                // The Tick runs on the UI thread, but an awaited check can outlast 5 seconds,
                // since each send may wait 1.8 s. This flag makes overlapping ticks skip, and it
                // is shared with the first run below.
                if (anaMakineOtomasyonKontrolEdiliyor) return;
                anaMakineOtomasyonKontrolEdiliyor = true;
                try
                {
                    await AnaMakineOtomasyonlariniKontrolEt();
                }
                catch { }
                finally
                {
                    anaMakineOtomasyonKontrolEdiliyor = false;
                }
            };

            anaMakineOtomasyonTimer.Start();

            // Queues one check right away instead of waiting for the first 5-second tick.
            BeginInvoke(new Action(async () =>
            {
                if (anaMakineOtomasyonKontrolEdiliyor) return;
                anaMakineOtomasyonKontrolEdiliyor = true;
                try
                {
                    await AnaMakineOtomasyonlariniKontrolEt();
                }
                catch { }
                finally
                {
                    anaMakineOtomasyonKontrolEdiliyor = false;
                }
            }));
        }

        private async Task AnaMakineOtomasyonlariniKontrolEt()
        {
            if (aktifConfig == null || aktifConfig.Role != EduLockRole.Admin) return;
            if (!File.Exists(anaMakineOtomasyonDosyasi)) return;

            string[] satirlar;
            try
            {
                satirlar = await File.ReadAllLinesAsync(anaMakineOtomasyonDosyasi, Encoding.UTF8);
            }
            catch
            {
                return;
            }

            // With no usable AYAR line, every type stays enabled and sound stays off.
            bool dersAktif = true, teneffusAktif = true, ogleAktif = true, bitisAktif = true, cikisAktif = true, sesli = false;
            foreach (string satir in satirlar)
            {
                // Only the first AYAR line counts. If it has fewer than 7 fields the search stops
                // and the defaults stay. For example, "AYAR\t1\t0\t1\t1\t1\t0" turns breaks off
                // and leaves sound off.
                if (!satir.StartsWith("AYAR\t", StringComparison.Ordinal)) continue;
                string[] p = satir.Split('\t');
                if (p.Length < 7) break;
                dersAktif = p[1] == "1";
                teneffusAktif = p[2] == "1";
                ogleAktif = p[3] == "1";
                bitisAktif = p[4] == "1";
                cikisAktif = p[5] == "1";
                sesli = p[6] == "1";
                break;
            }

            DateTime simdi = DateTime.Now;
            string bugun = GunAdiniAl(simdi.DayOfWeek);
            // Matching is on exact "HH:mm" strings. A record starting at 08:30 therefore matches
            // about twelve ticks, from 08:30:00 to 08:30:59.
            string saat = simdi.ToString("HH:mm");
            // Counts every well-formed KAYIT row, including inactive ones and rows for other days.
            // The number becomes part of the dedup key.
            int kayitNo = 0;

            foreach (string satir in satirlar)
            {
                if (string.IsNullOrWhiteSpace(satir)) continue;
                string[] p = satir.Split('\t');
                // Field layout: 0 KAYIT, 1 day, 2 start, 3 end, 4 type, 5 lesson, 6 class, 7
                // active flag. Each field is decoded through TsvCoz.
                if (p.Length < 8 || !TsvCoz(p[0]).Equals("KAYIT", StringComparison.OrdinalIgnoreCase)) continue;
                kayitNo++;

                string gun = TsvCoz(p[1]);
                string baslangic = SaatDuzenle(TsvCoz(p[2]));
                string bitis = SaatDuzenle(TsvCoz(p[3]));
                string tur = TsvCoz(p[4]);
                string ders = TsvCoz(p[5]);
                string sinif = TsvCoz(p[6]);
                if (!AktifKayitMi(TsvCoz(p[7]))) continue;
                if (!gun.Equals(bugun, StringComparison.OrdinalIgnoreCase)) continue;

                // Types that are not recognised count as enabled.
                if (OtomasyonTuruAktifMi(tur, dersAktif, teneffusAktif, ogleAktif, bitisAktif, cikisAktif) && baslangic == saat)
                {
                    // For record 3 at 08:30 the key is today's yyyyMMdd, then "|3|B|08:30".
                    string anahtar = simdi.ToString("yyyyMMdd") + "|" + kayitNo + "|B|" + saat;
                    // Add returns false when the key is already present, so the remaining ticks of
                    // the minute send nothing.
                    if (anaMakineTetiklenenOtomasyonlar.Add(anahtar))
                    {
                        string mesaj = OtomasyonMesajiniOlustur(tur, ders, baslangic, bitis);
                        await AnaMakinedenOtomasyonGonder(sinif, tur, mesaj, sesli);
                    }
                }

                // The end trigger exists only for "Ders" rows. It needs the end-of-lesson setting
                // on and is sent as type "Ders Bitişi".
                if (tur.Equals("Ders", StringComparison.OrdinalIgnoreCase) && bitisAktif && !string.IsNullOrWhiteSpace(bitis) && bitis == saat)
                {
                    string anahtar = simdi.ToString("yyyyMMdd") + "|" + kayitNo + "|S|" + saat;
                    if (anaMakineTetiklenenOtomasyonlar.Add(anahtar))
                    {
                        string mesaj = OtomasyonMesajiniOlustur("Ders Bitişi", ders, baslangic, bitis);
                        await AnaMakinedenOtomasyonGonder(sinif, "Ders Bitişi", mesaj, sesli);
                    }
                }
            }

            string bugunOnEk = simdi.ToString("yyyyMMdd") + "|";
            // Drops keys from other days so the set holds only today's sends.
            anaMakineTetiklenenOtomasyonlar.RemoveWhere(x => !x.StartsWith(bugunOnEk, StringComparison.Ordinal));
        }

        private async Task AnaMakinedenOtomasyonGonder(string hedefSinif, string tur, string mesaj, bool sesli)
        {
            // Base64 keeps newlines and '|' in the message from breaking the pipe-delimited,
            // newline-terminated command.
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(mesaj));
            string komut = "OTOMASYON|" + tur + "|" + (sesli ? "1" : "0") + "|" + base64;
            // An empty target, "TÜM OKUL", "TUM OKUL" or "*" means every device.
            bool tumOkul = string.IsNullOrWhiteSpace(hedefSinif) || hedefSinif.Equals("TÜM OKUL", StringComparison.OrdinalIgnoreCase) || hedefSinif.Equals("TUM OKUL", StringComparison.OrdinalIgnoreCase) || hedefSinif.Equals("*", StringComparison.OrdinalIgnoreCase);
            // Matches the target class against the device name. Devices with no IP are skipped.
            var cihazlar = EduLockNetworkService.CihazlariGetir().Where(c => !string.IsNullOrWhiteSpace(c.Ip) && (tumOkul || SiniflarEslesiyor(c.CihazAdi, hedefSinif))).ToList();
            if (cihazlar.Count == 0) return;
            // Sends go out in parallel, so the wait is about as long as the slowest device, at
            // most about 1.8 s for connecting.
            await Task.WhenAll(cihazlar.Select(c => OtomasyonKomutuGonderIp(c.Ip, komut)));
        }

        private async Task OtomasyonKomutuGonderIp(string ip, string komut)
        {
            try
            {
                using var client = new TcpClient();
                // A connect that does not finish within 1.8 s is abandoned, and the using block
                // disposes the client. A connect error is swallowed by the catch.
                Task baglanma = client.ConnectAsync(ip, 5050);
                Task zaman = Task.Delay(1800);
                Task biten = await Task.WhenAny(baglanma, zaman);
                if (biten != baglanma) return;
                using NetworkStream stream = client.GetStream();
                byte[] data = Encoding.UTF8.GetBytes(komut + "\n");
                await stream.WriteAsync(data, 0, data.Length);
                await stream.FlushAsync();
            }
            catch { }
        }

        /// <summary>
        /// Turkish day names are compared case-insensitively with the file's day field.
        /// </summary>
        private static string GunAdiniAl(DayOfWeek gun) => gun switch
        {
            DayOfWeek.Monday => "Pazartesi",
            DayOfWeek.Tuesday => "Salı",
            DayOfWeek.Wednesday => "Çarşamba",
            DayOfWeek.Thursday => "Perşembe",
            DayOfWeek.Friday => "Cuma",
            DayOfWeek.Saturday => "Cumartesi",
            DayOfWeek.Sunday => "Pazar",
            _ => ""
        };

        private static string SaatDuzenle(string deger)
        {
            // TryParse uses the current culture, so "8:30" becomes "08:30". Text that cannot be
            // parsed is returned trimmed as it stands.
            if (DateTime.TryParse(deger, out DateTime saat)) return saat.ToString("HH:mm");
            return (deger ?? "").Trim();
        }

        private static bool AktifKayitMi(string deger)
        {
            // Any other value, including empty, marks the record inactive.
            string v = (deger ?? "").Trim().ToUpperInvariant();
            return v == "1" || v == "EVET" || v == "AKTİF" || v == "AKTIF" || v == "TRUE";
        }

        private static bool OtomasyonTuruAktifMi(string tur, bool ders, bool teneffus, bool ogle, bool bitis, bool cikis)
        {
            string t = (tur ?? "").Trim().ToUpperInvariant();
            if (t == "DERS") return ders;
            if (t == "TENEFFÜS" || t == "TENEFFUS") return teneffus;
            if (t == "ÖĞLE ARASI" || t == "OGLE ARASI") return ogle;
            if (t == "DERS BİTİŞİ" || t == "DERS BITISI") return bitis;
            if (t == "OKUL ÇIKIŞI" || t == "OKUL CIKISI") return cikis;
            return true;
        }

        private static string OtomasyonMesajiniOlustur(string tur, string ders, string baslangic, string bitis)
        {
            string turUpper = (tur ?? "").Trim().ToUpperInvariant();
            // Start 08:30 and end 09:10 give "08:30 - 09:10". An empty end, or one equal to the
            // start, gives just "08:30".
            string aralik = string.IsNullOrWhiteSpace(bitis) || baslangic == bitis
                ? baslangic
                : baslangic + " - " + bitis;
            // Lesson "matematik" gives "MATEMATIK DERSİ BAŞLAMIŞTIR", then the time range, then
            // "İyi dersler.".
            if (turUpper == "DERS") return (string.IsNullOrWhiteSpace(ders) ? "DERS" : ders.Trim().ToUpperInvariant()) + " DERSİ BAŞLAMIŞTIR\n" + aralik + "\nİyi dersler.";
            if (turUpper == "DERS BİTİŞİ" || turUpper == "DERS BITISI") return "DERS SONA ERMİŞTİR\nİyi dinlenmeler.";
            if (turUpper == "TENEFFÜS" || turUpper == "TENEFFUS") return "TENEFFÜS BAŞLAMIŞTIR\nİyi dinlenmeler.";
            if (turUpper == "ÖĞLE ARASI" || turUpper == "OGLE ARASI") return "ÖĞLE ARASI BAŞLAMIŞTIR\nAfiyet olsun.";
            if (turUpper == "OKUL ÇIKIŞI" || turUpper == "OKUL CIKISI") return "OKUL ÇIKIŞI\nİyi günler dileriz.";
            // Other types show the lesson name, or the type itself when the lesson is empty.
            return "📢  " + (string.IsNullOrWhiteSpace(ders) ? tur : ders);
        }

        private static bool SiniflarEslesiyor(string cihazSinifi, string hedefSinif)
        {
            return SinifDuzenle(cihazSinifi) == SinifDuzenle(hedefSinif);
        }

        private static string SinifDuzenle(string deger)
        {
            // "10 - a" and "10_A" both become "10-A", so they match.
            return (deger ?? "").Trim().ToUpperInvariant().Replace(" ", "").Replace("_", "-");
        }

        /// <summary>
        /// A field may hold Base64-encoded UTF-8 or plain text with backslash escapes. Blank input
        /// returns empty.
        /// </summary>
        private static string TsvCoz(string deger)
        {
            if (string.IsNullOrWhiteSpace(deger)) return string.Empty;

            string temiz = deger.Trim();
            try
            {
                // Çözülen değer geçerli UTF-8 yazı değilse alan düz yazıdır (örn. "Ders", "Evet").
                byte[] bytes = Convert.FromBase64String(temiz);
                // The strict decoder throws on invalid UTF-8, which sends the value down the
                // plain-text path.
                string metin = new UTF8Encoding(false, true).GetString(bytes).Trim();
                if (metin.Any(char.IsControl)) throw new FormatException();
                return metin;
            }
            catch
            {
                // Turns literal \t, \r, \n and \\ sequences back into their characters.
                return temiz
                    .Replace("\\t", "\t")
                    .Replace("\\r", "\r")
                    .Replace("\\n", "\n")
                    .Replace("\\\\", "\\")
                    .Trim();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Lock protection is stopped first, before the timers and listeners go.
            KilitGuvenliginiDurdur();

            gorevCubuguKorumaTimer?.Stop();
            gorevCubuguKorumaTimer?.Dispose();
            gorevCubuguKorumaTimer = null;
            // The flag is cleared before Stop so the accept loop exits instead of waiting for
            // another client.
            komutDinleyiciAktif = false;
            try { komutDinleyici?.Stop(); } catch { }
            try { mobilKomutToken?.Cancel(); } catch { }
            try { mobilKomutSunucu?.Stop(); } catch { }
            try { duyuruDinlemeToken?.Cancel(); } catch { }
            try { duyuruSunucu?.Stop(); } catch { }
            yerlesimGecikmeTimer?.Stop();
            yerlesimGecikmeTimer?.Dispose();
            tahtaTanitimTimer?.Stop();
            tahtaTanitimTimer?.Dispose();
            tahtaYayinTimer?.Stop();
            tahtaYayinTimer?.Dispose();
            timerDuyuruKaydir?.Stop();
            timerDuyuruKaydir?.Dispose();
            duyuruTimer?.Stop();
            duyuruTimer?.Dispose();
            anaMakineOtomasyonTimer?.Stop();
            anaMakineOtomasyonTimer?.Dispose();
            anaMakineOtomasyonTimer = null;

            // The toast is closed and disposed only if it still exists, then the field is cleared.
            if (aktifDuyuruToast != null && !aktifDuyuruToast.IsDisposed)
            {
                aktifDuyuruToast.Close();
                aktifDuyuruToast?.Dispose();
                aktifDuyuruToast = null;
            }

            if (eduLockTrayIcon != null)
            {
                eduLockTrayIcon.Visible = false;
                eduLockTrayIcon.Dispose();
                eduLockTrayIcon = null;
            }

            // Removes the keyboard hook so it does not outlive the form. Zeroing the handle
            // prevents a second unhook.
            if (klavyeHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(klavyeHook);
                klavyeHook = IntPtr.Zero;
            }

            // The base handler runs last, after all cleanup.
            base.OnFormClosing(e);
        }

        private void lblSaat_Click(object sender, EventArgs e)
        {

        }

        private void LockForm_Load_1(object sender, EventArgs e)
        {

        }

        private void panelAltBar_Paint(object sender, PaintEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the designer's component container when called from Dispose rather than
                // a finalizer.
                components?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
