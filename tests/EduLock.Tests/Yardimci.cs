/*
 * Provides the shared harness for these tests. One STA thread runs Application.Run around a hidden
 * bridge control, and Calistir posts each test body to it with BeginInvoke, waits, and rethrows
 * any exception on the calling thread. Bekle and Pompala keep that thread's messages flowing while
 * polling. Ekranda clears the data folder, writes config, and opens and closes the lock screen
 * around a test, while Diyaloglar answers modal dialogs from a timer. VeriKlasoruYedegi moves the
 * real data folder aside for the Ekran collection, and Ozel reaches private members by reflection;
 * parallel runs are disabled because tests share that thread, folder and ports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EduLock.Tests
{
    /// <summary>
    /// Bütün WinForms işleri tek bir STA iş parçacığında çalışır; mesajlar DoEvents ile pompalanır.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// A control whose window handle belongs to the STA thread; BeginInvoke on it is how work
        /// reaches that thread.
        /// </summary>
        private static readonly Control Kopru;

        static Ui()
        {
            // İş parçacığı Application.Run içinde kalır ki eşitleme bağlamı kalıcı olsun.
            Control? kopru = null;
            using ManualResetEventSlim hazir = new ManualResetEventSlim();
            // The handle is forced before signalling, so BeginInvoke from another thread has a
            // window to post to; IsBackground keeps the thread from holding the process open.
            Thread t = new Thread(() =>
            {
                kopru = new Control();
                kopru.CreateControl();
                _ = kopru.Handle;
                hazir.Set();
                Application.Run();
            }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // The static constructor returns only after the bridge control exists.
            hazir.Wait();
            Kopru = kopru!;

            // Sürüm denetimi bu makinede kapalı bir porta gider.
            Environment.SetEnvironmentVariable("EDULOCK_SURUM_ADRESI", "http://127.0.0.1:9/api/Surum/kontrol");
        }

        public static void Calistir(Action is_)
        {
            Exception? hata = null;
            using ManualResetEventSlim bitti = new ManualResetEventSlim();
            // Posts the work and blocks on the event; ExceptionDispatchInfo rethrows a captured
            // exception with its original stack.
            Kopru.BeginInvoke(new Action(() =>
            {
                try { is_(); }
                catch (Exception e) { hata = e; }
                finally { bitti.Set(); }
            }));
            bitti.Wait();
            if (hata != null) ExceptionDispatchInfo.Capture(hata).Throw();
        }

        /// <summary>
        /// Koşul sağlanana ya da süre bitene dek mesajları işler.
        /// </summary>
        public static bool Bekle(Func<bool> kosul, int ms = 5000)
        {
            // Checks the condition after each DoEvents with a 10 ms sleep between passes, and
            // checks once more after the deadline.
            DateTime son = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < son)
            {
                Application.DoEvents();
                if (kosul()) return true;
                Thread.Sleep(10);
            }
            return kosul();
        }

        /// <summary>
        /// The condition is never true, so messages are pumped for the full time.
        /// </summary>
        public static void Pompala(int ms) => Bekle(() => false, ms);

        public static void VeriyiTemizle()
        {
            // Removes the whole data folder recursively and does nothing if it is absent.
            if (Directory.Exists(RoleManager.VeriKlasoru)) Directory.Delete(RoleManager.VeriKlasoru, true);
        }

        /// <summary>
        /// DeviceName is built from the class, so the default 9-C gives TAHTA-9-C, which the QR
        /// test relies on.
        /// </summary>
        public static void Config(EduLockRole rol, string okul = "Deneme Koleji", string sinif = "9-C") =>
            RoleManager.SaveConfig(new EduLockConfig { Role = rol, SchoolName = okul, ClassName = sinif, DeviceName = "TAHTA-" + sinif });

        /// <summary>
        /// Kilit ekranını programın açtığı gibi açar (Load: kilit, dinleyiciler, zamanlayıcılar).
        /// </summary>
        public static LockForm EkraniAc()
        {
            LockForm form = new LockForm();
            form.Show();
            // A non-null vipAnaKart is taken as the sign that Load has run; the extra 200 ms lets
            // timers and listeners start.
            Assert.True(Bekle(() => form.Visible && Ozel.Al<Panel>(form, "vipAnaKart") != null));
            Pompala(200);
            return form;
        }

        /// <summary>
        /// Veri klasörünü temizler, config yazar (rol verilirse), hazırlığı yapar, ekranı açar,
        /// işi diyalog yanıtlayıcıyla çalıştırır ve ekranı kapatır.
        /// </summary>
        public static void Ekranda(EduLockRole? rol, Action? hazirlik, Action<LockForm, Diyaloglar> is_)
        {
            Calistir(() =>
            {
                VeriyiTemizle();
                if (rol != null) Config(rol.Value);
                hazirlik?.Invoke();
                LockForm form = EkraniAc();
                using Diyaloglar d = new Diyaloglar();
                try { is_(form, d); }
                finally { Kapat(form); }
            });
        }

        public static void Kapat(LockForm form)
        {
            using Diyaloglar d = new Diyaloglar();
            // Closes the form under a fresh responder and pumps 300 ms, so any message box raised
            // during shutdown is recorded.
            form.Close();
            Pompala(300);
            // Kapanışta durdurulan dinleyici hata kutusu açmaz.
            Assert.Empty(d.Mesajlar);
        }
    }

    /// <summary>
    /// Testler gerçek veri klasörünü kullanır: önceki içerik saklanır, testler bitince geri konur.
    /// </summary>
    public sealed class VeriKlasoruYedegi : IDisposable
    {
        /// <summary>
        /// The backup sits next to the data folder, under the same path with a suffix.
        /// </summary>
        private readonly string yedek = RoleManager.VeriKlasoru + ".test-yedek";

        public VeriKlasoruYedegi()
        {
            // Data is moved aside only when no backup exists, so a backup left by an interrupted
            // run is kept.
            if (Directory.Exists(RoleManager.VeriKlasoru) && !Directory.Exists(yedek)) Directory.Move(RoleManager.VeriKlasoru, yedek);
        }

        public void Dispose()
        {
            if (Directory.Exists(RoleManager.VeriKlasoru)) Directory.Delete(RoleManager.VeriKlasoru, true);
            // Test data is deleted first so the backup can move back to the original path.
            if (Directory.Exists(yedek)) Directory.Move(yedek, RoleManager.VeriKlasoru);
        }
    }

    /// <summary>
    /// xUnit creates one VeriKlasoruYedegi for every class in the Ekran collection, before the
    /// first test and disposed after the last.
    /// </summary>
    [CollectionDefinition("Ekran")]
    public class EkranKoleksiyonu : ICollectionFixture<VeriKlasoruYedegi> { }

    /// <summary>
    /// Açılan kalıcı pencereleri yanıtlar: şifre sayfasına verilen şifreyi yazar, mesaj kutularını
    /// kaydedip verilen düğmeyle kapatır.
    /// </summary>
    internal sealed class Diyaloglar : IDisposable
    {
        /// <summary>
        /// A WinForms timer ticks on the thread running the message loop, so it can answer modal
        /// dialogs opened there between their messages.
        /// </summary>
        private readonly System.Windows.Forms.Timer zamanlayici = new System.Windows.Forms.Timer { Interval = 50 };
        public readonly List<string> Mesajlar = new List<string>();
        public string? Sifre;
        public string Dugme = "OK";

        public Diyaloglar()
        {
            zamanlayici.Tick += (_, _) =>
            {
                // Works on a copied list, because answering a dialog closes it and changes
                // OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    if (f is UI.Pages.SifreSayfasi)
                    {
                        // A null password cancels the page instead of filling it.
                        if (Sifre == null) { f.DialogResult = DialogResult.Cancel; continue; }
                        f.Controls.OfType<TextBox>().Single().Text = Sifre;
                        f.DialogResult = DialogResult.OK;
                    }
                    else if (f.GetType().Name == "MessageBoxForm")
                    {
                        // Reads the message box's private text and button fields, skips empty
                        // slots, and clicks the button whose text without & matches Dugme, or else
                        // the first one.
                        Mesajlar.Add(Ozel.Al<string>(f, "msgbox_text"));
                        Button[] dugmeler = Ozel.Al<Button[]>(f, "buttons").Where(b => b != null).ToArray();
                        (dugmeler.FirstOrDefault(b => b.Text.Replace("&", "") == Dugme) ?? dugmeler.First()).PerformClick();
                    }
                }
            };
            zamanlayici.Start();
        }

        public void Dispose()
        {
            zamanlayici.Stop();
            zamanlayici.Dispose();
        }
    }

    internal static class Ozel
    {
        /// <summary>
        /// Walks up the base types recursively, because GetField does not return private fields
        /// declared in a base class; it throws MissingFieldException once no base is left.
        /// </summary>
        private static FieldInfo Alan(Type t, string ad) =>
            t.GetField(ad, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? (t.BaseType != null ? Alan(t.BaseType, ad) : throw new MissingFieldException(ad));

        public static T Al<T>(object nesne, string ad) => (T)Alan(nesne.GetType(), ad).GetValue(nesne)!;

        public static void Ata(object nesne, string ad, object? deger) => Alan(nesne.GetType(), ad).SetValue(nesne, deger);

        /// <summary>
        /// Looks up the method only on the runtime type with the given arguments; an absent name
        /// fails at the Invoke call.
        /// </summary>
        public static object? Cagir(object nesne, string ad, params object?[] args) =>
            nesne.GetType().GetMethod(ad, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(nesne, args);

        public static object? StatikCagir(Type t, string ad, params object?[] args) =>
            t.GetMethod(ad, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, args);
    }
}
