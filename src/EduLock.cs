/*
 * Checks a remote endpoint for a newer release, asks the user, and if they accept, downloads a
 * zip, extracts it and hands off to a generated batch script that kills this process, copies the
 * new files over the install folder and relaunches. OtomatikKontrolEtAsync drives the flow: it
 * fetches the release data with SurumBilgisiniAlAsync, compares the parsed versions from SurumuCoz
 * and MevcutSurumuAl, then calls GuncellemeyiIndirVeBaslatAsync. A single static HttpClient serves
 * both the check and the download. A fixed temp folder is wiped and rebuilt on each install
 * attempt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using File = System.IO.File;
using MessageBox = System.Windows.Forms.MessageBox;

namespace EduLock
{
    public static class SurumServisi
    {
        /// <summary>
        /// Default check endpoint, used only when the environment variable read in
        /// SurumBilgisiniAlAsync is not set.
        /// </summary>
        private const string SurumKontrolAdresi =
            "https://api.update-server.example/api/Surum/kontrol";

        private static readonly HttpClient Http = new()
        {
            Timeout = TimeSpan.FromSeconds(20)
        };

        /// <summary>
        /// Returns quietly when there is no data, the version is not newer, or the user declines.
        /// The owner window may be null, which shows unowned dialogs.
        /// </summary>
        public static async Task OtomatikKontrolEtAsync(IWin32Window? pencere = null)
        {
            try
            {
                SurumBilgisi? bilgi = await SurumBilgisiniAlAsync();

                if (bilgi == null || string.IsNullOrWhiteSpace(bilgi.Surum))
                {
                    return;
                }

                Version mevcutSurum = MevcutSurumuAl();
                Version yeniSurum = SurumuCoz(bilgi.Surum);

                // Example: server "1.2.0" and current "1.1.5+abc" become 1.2.0 and 1.1.5, so the
                // prompt appears. Equal versions return here without any dialog.
                if (yeniSurum <= mevcutSurum)
                {
                    return;
                }

                string mesaj =
                    $"Yeni EduLock sürümü bulundu.\n\n" +
                    $"Mevcut sürüm: {mevcutSurum}\n" +
                    $"Yeni sürüm: {yeniSurum}\n\n";

                if (!string.IsNullOrWhiteSpace(bilgi.Aciklama))
                {
                    mesaj += bilgi.Aciklama.Trim() + "\n\n";
                }

                // A mandatory update offers only an OK button, so the user cannot decline it from
                // this dialog.
                mesaj += bilgi.Zorunlu
                    ? "Bu güncellemenin kurulması zorunludur."
                    : "Güncellemeyi şimdi kurmak ister misiniz?";

                DialogResult sonuc = MessageBox.Show(
                    pencere,
                    mesaj,
                    "EduLock Güncelleme",
                    bilgi.Zorunlu ? MessageBoxButtons.OK : MessageBoxButtons.YesNo,
                    MessageBoxIcon.Information);

                // An optional update continues only on Yes, and a mandatory one only on OK.
                if (!bilgi.Zorunlu && sonuc != DialogResult.Yes)
                {
                    return;
                }

                if (bilgi.Zorunlu && sonuc != DialogResult.OK)
                {
                    return;
                }

                await GuncellemeyiIndirVeBaslatAsync(bilgi, pencere);
            }
            catch
            {
                // Uygulama başlangıcını bozmasın.
            }
        }

        /// <summary>
        /// Returns null on a non-success status, an empty body, a network or timeout error, or JSON
        /// that fails to deserialize. Case-insensitive matching lets "surum" or "Surum" fill the
        /// same property.
        /// </summary>
        public static async Task<SurumBilgisi?> SurumBilgisiniAlAsync()
        {
            try
            {
                using HttpResponseMessage cevap =
                    await Http.GetAsync(Environment.GetEnvironmentVariable("EDULOCK_SURUM_ADRESI") ?? SurumKontrolAdresi);

                if (!cevap.IsSuccessStatusCode)
                {
                    return null;
                }

                string json = await cevap.Content.ReadAsStringAsync();

                if (string.IsNullOrWhiteSpace(json))
                {
                    return null;
                }

                return JsonSerializer.Deserialize<SurumBilgisi>(
                    json,
                    new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Download, extraction and script creation all run inside one try, so any failure ends in
        /// the error dialog instead of a half-started install.
        /// </summary>
        private static async Task GuncellemeyiIndirVeBaslatAsync(
            SurumBilgisi bilgi,
            IWin32Window? pencere)
        {
            // Without a download address, nothing is deleted or downloaded.
            if (string.IsNullOrWhiteSpace(bilgi.IndirmeAdresi))
            {
                MessageBox.Show(
                    pencere,
                    "Güncelleme indirme adresi bulunamadı.",
                    "EduLock",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }

            // The trailing separator is trimmed because a backslash right before the closing quote
            // in the robocopy command would be read as an escaped quote.
            string calismaKlasoru = AppContext.BaseDirectory.TrimEnd(
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar);

            // The running exe's file name is used to locate the package root and to relaunch after
            // copying.
            string calisanExeYolu =
                Environment.ProcessPath ??
                Process.GetCurrentProcess().MainModule?.FileName ??
                Path.Combine(calismaKlasoru, "EduLock.exe");

            string exeAdi = Path.GetFileName(calisanExeYolu);

            string geciciKlasor = Path.Combine(
                Path.GetTempPath(),
                "EduLockUpdate");

            string zipYolu = Path.Combine(
                geciciKlasor,
                "EduLock_Guncelleme.zip");

            string acmaKlasoru = Path.Combine(
                geciciKlasor,
                "YeniSurum");

            string batYolu = Path.Combine(
                geciciKlasor,
                "EduLock_Guncelle.bat");

            try
            {
                // Clearing leftovers keeps files from an earlier attempt out of the new
                // extraction. A locked file makes the recursive delete throw, which reaches the
                // error dialog.
                if (Directory.Exists(geciciKlasor))
                {
                    Directory.Delete(
                        geciciKlasor,
                        true);
                }

                Directory.CreateDirectory(geciciKlasor);
                Directory.CreateDirectory(acmaKlasoru);

                // ResponseHeadersRead streams the body to disk instead of buffering the whole zip.
                // The block disposes the FileShare.None stream before extraction reopens the zip.
                using (HttpResponseMessage cevap =
                    await Http.GetAsync(
                        bilgi.IndirmeAdresi,
                        HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-2xx status throws here and is reported by the catch below.
                    cevap.EnsureSuccessStatusCode();

                    using Stream kaynak =
                        await cevap.Content.ReadAsStreamAsync();

                    using FileStream hedef = new(
                        zipYolu,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.None);

                    await kaynak.CopyToAsync(hedef);
                }

                // Overwrite is on, although the folder was just recreated empty.
                System.IO.Compression.ZipFile.ExtractToDirectory(
                    zipYolu,
                    acmaKlasoru,
                    true);

                // Handles packages that wrap their files in a subfolder.
                string kaynakKlasor =
                    PaketKokKlasorunuBul(
                        acmaKlasoru,
                        exeAdi);

                // The script uses this PID so taskkill /F ends exactly this instance.
                int prosesId =
                    Environment.ProcessId;

                // The two-second wait after taskkill and robocopy's retries (/R:3 /W:2) give the
                // killed process time to release its files. robocopy codes below 8 mean success,
                // for example 1 for files copied.
                string bat =
                    "@echo off\r\n" +
                    "chcp 65001 >nul\r\n" +
                    "title EduLock Güncelleniyor\r\n" +
                    "echo EduLock kapatiliyor...\r\n" +
                    $"taskkill /PID {prosesId} /F >nul 2>&1\r\n" +
                    "timeout /t 2 /nobreak >nul\r\n" +
                    "echo Yeni surum kuruluyor...\r\n" +

                    // /E klasör yapısını bozmaz.
                    // %ERRORLEVEL% GEQ 8 başarısız kopyalamayı tespit eder.
                    $"robocopy \"{kaynakKlasor}\" \"{calismaKlasoru}\" " +
                    "/E " +
                    "/R:3 " +
                    "/W:2 " +
                    ">nul\r\n" +
                    "if %ERRORLEVEL% GEQ 8 (\r\n" +
                    "  echo Guncelleme dosyalari kopyalanamadi.\r\n" +
                    "  pause\r\n" +
                    "  exit /b 1\r\n" +
                    ")\r\n" +
                    "echo EduLock yeniden baslatiliyor...\r\n" +
                    $"start \"\" \"{Path.Combine(calismaKlasoru, exeAdi)}\"\r\n" +
                    "timeout /t 2 /nobreak >nul\r\n" +
                    $"rmdir /S /Q \"{geciciKlasor}\" >nul 2>&1\r\n" +
                    "exit\r\n";

                // The file is written without a BOM, because cmd would treat BOM bytes as part of
                // "@echo off". chcp 65001 makes cmd read the non-ASCII title as UTF-8.
                File.WriteAllText(
                    batYolu,
                    bat,
                    new UTF8Encoding(false));

                // The dialog blocks, so the script starts only after the user dismisses it.
                MessageBox.Show(
                    pencere,
                    "Güncelleme indirildi.\n\n" +
                    "EduLock kapanacak, yeni sürüm kurulacak ve program yeniden açılacaktır.",
                    "EduLock Güncelleme",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                // The runas verb asks Windows for elevation and works only with UseShellExecute.
                // If the user refuses the prompt, Process.Start throws and the catch reports it.
                ProcessStartInfo psi = new()
                {
                    FileName = batYolu,
                    UseShellExecute = true,
                    Verb = "runas",
                    WorkingDirectory = geciciKlasor,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                // The method then returns, and this process keeps running until the script's
                // taskkill ends it.
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    pencere,
                    "Güncelleme kurulamadı.\n\n" +
                    ex.Message,
                    "EduLock Güncelleme",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Example: if the zip holds Paket/App.exe, this returns the YeniSurum/Paket folder. With
        /// several matches, the first path returned is used.
        /// </summary>
        private static string PaketKokKlasorunuBul(
            string acmaKlasoru,
            string beklenenExeAdi)
        {
            string dogrudanExe = Path.Combine(
                acmaKlasoru,
                beklenenExeAdi);

            if (File.Exists(dogrudanExe))
            {
                return acmaKlasoru;
            }

            string[] exeler = Directory.GetFiles(
                acmaKlasoru,
                beklenenExeAdi,
                SearchOption.AllDirectories);

            if (exeler.Length == 0)
            {
                throw new FileNotFoundException(
                    "Güncelleme paketinde " +
                    beklenenExeAdi +
                    " bulunamadı.");
            }

            // GetDirectoryName returns null only for a root path, which falls back to the
            // extraction folder.
            return Path.GetDirectoryName(exeler[0])
                   ?? acmaKlasoru;
        }

        /// <summary>
        /// Prefers the informational version, whose "+metadata" suffix SurumuCoz strips. It falls
        /// back to the assembly version, which usually has four parts, and then to "1.0.0".
        /// </summary>
        private static Version MevcutSurumuAl()
        {
            string? bilgiSurumu =
                Assembly.GetEntryAssembly()?
                    .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?
                    .InformationalVersion;

            if (!string.IsNullOrWhiteSpace(bilgiSurumu))
            {
                return SurumuCoz(bilgiSurumu);
            }

            return SurumuCoz(
                Assembly.GetEntryAssembly()?
                    .GetName()
                    .Version?
                    .ToString()
                    ?? "1.0.0");
        }

        /// <summary>
        /// Strips build metadata and then the prerelease tag, so "2.1.0-rc.1+abc" becomes "2.1.0".
        /// Text that cannot be parsed, such as "v2" or a bare "2", gives 0.0.0, which is never
        /// newer than a valid current version.
        /// </summary>
        private static Version SurumuCoz(string surum)
        {
            string temiz = (surum ?? "0.0.0").Trim();

            int plusIndex = temiz.IndexOf('+');

            if (plusIndex >= 0)
            {
                temiz = temiz[..plusIndex];
            }

            int tireIndex = temiz.IndexOf('-');

            if (tireIndex >= 0)
            {
                temiz = temiz[..tireIndex];
            }

            return Version.TryParse(temiz, out Version? s)
                ? s
                : new Version(0, 0, 0);
        }
    }

    /// <summary>
    /// The string properties default to empty, so fields missing from the JSON are blank rather
    /// than null. Zorunlu defaults to false.
    /// </summary>
    public sealed class SurumBilgisi
    {
        public string Surum { get; set; } = "";
        public string IndirmeAdresi { get; set; } = "";
        public string Aciklama { get; set; } = "";
        public bool Zorunlu { get; set; }
    }
}
