/*
 * Tests the small control panel shown after unlocking and the static key filter applied while
 * locked. The first test clicks the panel's three buttons and checks that the taskbar guard timer
 * runs exactly while the full-screen lock is shown. The second builds a LockForm directly to check
 * school initials and the absence of a custom logo. The third calls KilitliykenEngellenirMi
 * through reflection with key and modifier combinations.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EduLock.Tests
{
    /// <summary>
    /// J5 mini panel ve J9 kilit güvenliği.
    /// </summary>
    [Collection("Ekran")]
    public class MiniPanelTestleri
    {
        /// <summary>
        /// Searches the buttons of the panel's first child container by a substring of their text;
        /// Single fails when none or several match.
        /// </summary>
        private static Button Dugme(Form mini, string yazi) =>
            mini.Controls[0].Controls.OfType<Button>().Single(b => b.Text.Contains(yazi));

        [Fact]
        public void MiniPanel_Kilitle_Gizle_KapatDugmeleri()
        {
            Ui.Ekranda(EduLockRole.Board, null, (form, d) =>
            {
                Timer koruma = Ozel.Al<Timer>(form, "gorevCubuguKorumaTimer");
                Assert.True(koruma.Enabled);

                Ozel.Cagir(form, "KilidiMobilKomutlaAc");
                Form mini = Ozel.Al<Form>(form, "miniKontrolForm");
                // Unlocking swaps the full screen for the mini panel and stops the guard timer.
                Assert.True(mini.Visible && !form.Visible && !koruma.Enabled);

                Dugme(mini, "KİLİTLE").PerformClick();
                Assert.True(form.Visible && koruma.Enabled && !mini.Visible);

                // GİZLE: panel gizlenir, tahta açık kalır; tepsi simgesi paneli geri getirir.
                Ozel.Cagir(form, "KilidiMobilKomutlaAc");
                Dugme(mini, "GİZLE").PerformClick();
                Ui.Pompala(100);
                Assert.False(mini.Visible);
                Assert.False(form.Visible);
                // Calls the tray icon handler directly, passing the form as sender.
                Ozel.Cagir(form, "MiniKontrolFormunuGoster", form, EventArgs.Empty);
                Assert.True(mini.Visible);

                // "—" paneli kapatır; program açık kalır ve tam ekran kilide döner.
                Dugme(mini, "—").PerformClick();
                Ui.Pompala(100);
                // The panel is disposed rather than hidden, while the lock form survives and locks
                // again.
                Assert.True(mini.IsDisposed);
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible && koruma.Enabled);
            });
        }

        [Fact]
        public void MiniPanelLogosu_OkulKisaltmasiVeOzelLogo()
        {
            Ui.Calistir(() =>
            {
                Ui.VeriyiTemizle();
                Ui.Config(EduLockRole.Board, "Atatürk Fen Lisesi");
                LockForm form = new LockForm();
                try
                {
                    // The three words of the school name yield AFL from their first letters.
                    Assert.Equal("AFL", Ozel.Cagir(form, "OkulKisaltmasiAl"));
                    // The data folder was just cleared, so there is no custom logo and the loader
                    // returns null.
                    Assert.Null(Ozel.Cagir(form, "OzelLogosuYukle"));
                }
                finally { form.Dispose(); }
            });
        }

        [Fact]
        public void KilitliykenWindowsTuslariVeKisayollarYutulur()
        {
            // Invokes the private static filter with the key, the Alt flag and the Ctrl flag in
            // that order.
            bool Engel(Keys tus, bool alt, bool ctrl) => (bool)Ozel.StatikCagir(typeof(LockForm), "KilitliykenEngellenirMi", tus, alt, ctrl)!;

            // Windows keys, Alt with Tab, Escape or F4, and Ctrl+Escape are blocked; plain Tab,
            // Ctrl+F4 and Ctrl+Alt+A pass.
            Assert.True(Engel(Keys.LWin, false, false));
            Assert.True(Engel(Keys.RWin, false, false));
            Assert.True(Engel(Keys.Tab, true, false));
            Assert.True(Engel(Keys.Escape, true, false));
            Assert.True(Engel(Keys.F4, true, false));
            Assert.True(Engel(Keys.Escape, false, true));

            Assert.False(Engel(Keys.Tab, false, false));
            Assert.False(Engel(Keys.F4, false, true));
            Assert.False(Engel(Keys.A, true, true));
        }
    }
}
