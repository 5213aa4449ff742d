using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using EduLock.Stubs;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J8 açılışta sürüm denetimi, yerel güncelleme sunucusu yedeğiyle.
    /// </summary>
    [Collection("Ekran")]
    public class GuncellemeTestleri
    {
        /// <summary>
        /// The update is downloaded and unpacked under this temp folder. The tests inspect it or
        /// delete it.
        /// </summary>
        private static readonly string GeciciKlasor = Path.Combine(Path.GetTempPath(), "EduLockUpdate");

        private static GuncellemeSunucusu Sunucu(string surum, bool zorunlu, string klasor)
        {
            // The port is fixed. Tests in the same xUnit collection ("Ekran") never run in
            // parallel, so only one server holds it at a time.
            GuncellemeSunucusu sunucu = new GuncellemeSunucusu(surum, klasor, 18765, zorunlu, "Yeni ekran düzeni.");
            sunucu.Baslat();
            // The program under test reads the version-check address from this environment
            // variable.
            Environment.SetEnvironmentVariable("EDULOCK_SURUM_ADRESI", sunucu.SurumAdresi);
            return sunucu;
        }

        private static Diyaloglar Denetle(string dugme)
        {
            Diyaloglar d = new Diyaloglar { Dugme = dugme };
            // The check runs with a null argument here, without opening the lock screen.
            Task denetim = SurumServisi.OtomatikKontrolEtAsync(null);
            Assert.True(Ui.Bekle(() => denetim.IsCompleted, 15000));
            return d;
        }

        [Fact]
        public void Acilista_YeniSurumSorulur_HayirKilitliBirakir()
        {
            Ui.Calistir(() =>
            {
                Ui.VeriyiTemizle();
                // The folder is deleted first so the later Exists check proves that answering "No"
                // downloaded nothing.
                if (Directory.Exists(GeciciKlasor)) Directory.Delete(GeciciKlasor, true);
                using Diyaloglar d = new Diyaloglar { Dugme = "No" };
                using GuncellemeSunucusu sunucu = Sunucu("99.0.0", false, Path.GetTempPath());
                // 99.0.0 is above the running version, so opening the screen must show exactly one
                // prompt.
                LockForm form = Ui.EkraniAc();
                try
                {
                    Assert.True(Ui.Bekle(() => d.Mesajlar.Count == 1, 10000));
                    Assert.StartsWith("Yeni EduLock sürümü bulundu.", d.Mesajlar[0]);
                    Assert.Contains("Yeni sürüm: 99.0.0", d.Mesajlar[0]);
                    Assert.Contains("Yeni ekran düzeni.", d.Mesajlar[0]);
                    Assert.EndsWith("Güncellemeyi şimdi kurmak ister misiniz?", d.Mesajlar[0]);
                    Ui.Pompala(500);
                    Assert.True(form.Visible);
                    Assert.False(Directory.Exists(GeciciKlasor));
                }
                finally
                {
                    // This points later tests at an address with no update server, so a leftover
                    // setting cannot prompt them.
                    Environment.SetEnvironmentVariable("EDULOCK_SURUM_ADRESI", "http://127.0.0.1:9/api/Surum/kontrol");
                    Ui.Kapat(form);
                }
            });
        }

        [Fact]
        public void Evet_PaketiIndirirAcarVeGuncellemeBetiginiYazar_ZorunluYalnizTamamSorar()
        {
            Ui.Calistir(() =>
            {
                // Paket, çalışan programın exe adını taşımalıdır.
                string exe = Path.GetFileName(Assembly.GetEntryAssembly()?.Location ?? Process.GetCurrentProcess().MainModule!.FileName);
                // The zip must contain a file named like the running exe, and the test expects it
                // under YeniSurum.
                string paket = Path.Combine(Path.GetTempPath(), "EduLockTestPaketi");
                Directory.CreateDirectory(paket);
                File.WriteAllText(Path.Combine(paket, exe), "yeni");
                try
                {
                    // Both paths use the same package: the optional one answers "Yes", and the
                    // mandatory one only offers "OK".
                    foreach (bool zorunlu in new[] { false, true })
                    {
                        using GuncellemeSunucusu sunucu = Sunucu("99.0.0", zorunlu, paket);
                        using Diyaloglar d = Denetle(zorunlu ? "OK" : "Yes");

                        Assert.EndsWith(zorunlu ? "Bu güncellemenin kurulması zorunludur." : "Güncellemeyi şimdi kurmak ister misiniz?", d.Mesajlar[0]);
                        Assert.StartsWith("Güncelleme indirildi.", d.Mesajlar[1]);
                        Assert.Equal("yeni", File.ReadAllText(Path.Combine(GeciciKlasor, "YeniSurum", exe)));
                        string bat = File.ReadAllText(Path.Combine(GeciciKlasor, "EduLock_Guncelle.bat"));
                        // The batch script must kill this process by PID and restart the exe from
                        // the app base folder.
                        Assert.Contains("taskkill /PID " + Process.GetCurrentProcess().Id, bat);
                        Assert.Contains("start \"\" \"" + Path.Combine(AppContext.BaseDirectory.TrimEnd('/', '\\'), exe) + "\"", bat);
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("EDULOCK_SURUM_ADRESI", "http://127.0.0.1:9/api/Surum/kontrol");
                    Directory.Delete(paket, true);
                }
            });
        }

        [Fact]
        public void EskiSurumdeYaDaSunucuYokkenSorulmaz()
        {
            Ui.Calistir(() =>
            {
                try
                {
                    // 0.9.0 is an older version, so no prompt appears.
                    using (GuncellemeSunucusu sunucu = Sunucu("0.9.0", false, Path.GetTempPath()))
                    using (Diyaloglar d = Denetle("Yes"))
                        Assert.Empty(d.Mesajlar);

                    // The server is disposed by now, but the variable still holds its address, and
                    // a check that gets no answer must stay silent.
                    using (Diyaloglar d = Denetle("Yes"))
                        Assert.Empty(d.Mesajlar);
                }
                finally { Environment.SetEnvironmentVariable("EDULOCK_SURUM_ADRESI", "http://127.0.0.1:9/api/Surum/kontrol"); }
            });
        }
    }
}
