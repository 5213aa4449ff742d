/*
 * Holds the lock form's state: on-screen texts, display flags, data file paths under the shared
 * data folder, layout scale values, timers, TCP listeners with their cancellation sources, and the
 * controls built in code instead of the designer. The constructor runs the designer setup,
 * stretches the form over the primary screen, performs its build and settings-loading steps in a
 * fixed order, and only then attaches the Resize and Load handlers. The Load handler starts
 * timerSaat and the listener and automation start-up calls, and ends with a task it does not wait
 * for.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using WinFormsTimer = System.Windows.Forms.Timer;

namespace EduLock
{
    public partial class LockForm : Form
    {
        // =========================
        // AYAR VE DURUM ALANLARI
        // =========================

        private EduLockConfig? aktifConfig;

        // İlk çalıştırma değerleri; genel ayar dosyası ve config bunları değiştirir.
        private string kolejAdi = "XYZ KOLEJİ";
        private string cihazAdi = Environment.MachineName;
        private string yoneticiSifresi = "1234";
        private string acilCikisSifresi = "9999";

        /// <summary>
        /// This is a field initializer, so it runs once per instance before the constructor body.
        /// Later refreshes go through AgDurumunuGuncelle.
        /// </summary>
        private string agDurumu = AgDurumuAl();
        private string sonYoneticiErisimi = "Henüz erişim yok";
        private string sistemDurumu = "Sistem Kilitli";
        /// <summary>
        /// Copies the value OrtakVeri holds when the form is created. It does not follow later
        /// changes unless this field is reassigned.
        /// </summary>
        private string duyuruMetni = OrtakVeri.DuyuruMetni;
        private string sonrakiDersBilgisi = "";
        private string ustDuyuruMetni = "";
        private string aktifOtomasyonTuru = "";

        private bool ayarTemaKoyu = true;
        private bool ayarSaatGoster = true;
        private bool ayarAltBarGoster = true;
        private bool ayarQrGoster = true;
        private bool ayarSesliUyari;

        /// <summary>
        /// The folder paths are fixed at construction from RoleManager.VeriKlasoru. The file path
        /// properties below are recomputed from them on each access.
        /// </summary>
        private readonly string gorunumKlasoru = Path.Combine(RoleManager.VeriKlasoru, "Gorunum");
        private string GorunumAyarDosyasi => Path.Combine(gorunumKlasoru, "gorunum.txt");
        private string GorunumArkaPlanDosyasi => Path.Combine(gorunumKlasoru, "arka_plan.png");
        private string GorunumLogoDosyasi => Path.Combine(gorunumKlasoru, "logo.png");
        private readonly string genelAyarKlasoru = Path.Combine(RoleManager.VeriKlasoru, "Ayarlar");
        private string GenelAyarDosyasi => Path.Combine(genelAyarKlasoru, "genel.txt");
        private readonly string anaMakineOtomasyonDosyasi = Path.Combine(RoleManager.VeriKlasoru, "AnaMakine", "otomasyon.txt");

        // =========================
        // YERLEŞİM
        // =========================

        private bool yerlesimGuncelleniyor;
        private int sonYerlesimDpi;
        /// <summary>
        /// uiScale and the two offsets are set by CozunurlukOlceginiHesapla. S and FS use them to
        /// map the 1380 x 790 design coordinates onto the client area.
        /// </summary>
        private float uiScale = 1f;
        private int uiOffsetX;
        private int uiOffsetY;
        private Rectangle uiIcerikAlani;

        // =========================
        // ZAMANLAYICILAR, DİNLEYİCİLER
        // =========================

        private WinFormsTimer? anaMakineOtomasyonTimer;
        private bool anaMakineOtomasyonKontrolEdiliyor;
        /// <summary>
        /// Adding a key that is already present changes nothing, so each recorded key appears only
        /// once.
        /// </summary>
        private readonly HashSet<string> anaMakineTetiklenenOtomasyonlar = new HashSet<string>();

        private WinFormsTimer? yerlesimGecikmeTimer;
        private WinFormsTimer? tahtaTanitimTimer;
        private WinFormsTimer? tahtaYayinTimer;
        private WinFormsTimer? timerDuyuruKaydir;
        private WinFormsTimer? duyuruTimer;
        private WinFormsTimer? gorevCubuguKorumaTimer;

        private TcpListener? komutDinleyici;
        private TcpListener? mobilKomutSunucu;
        private TcpListener? duyuruSunucu;
        private bool komutDinleyiciAktif;
        private CancellationTokenSource? mobilKomutToken;
        private CancellationTokenSource? duyuruDinlemeToken;

        private Form? miniKontrolForm;
        private NotifyIcon? eduLockTrayIcon;
        private DuyuruToastForm? aktifDuyuruToast;
        private Image? ozelLogo;
        private bool ozelLogoYuklendi;

#nullable disable
        // =========================
        // KODLA OLUŞTURULAN KONTROLLER
        // =========================

        private Button btnAcilCikis;
        /// <summary>
        /// These controls stay null until the code that builds them runs. The nullable directive
        /// only silences warnings, which is why layout code such as CozunurlukOlceginiHesapla
        /// checks them before use.
        /// </summary>
        private Button btnYonetici;
        private Button btnQR;

        private Panel camPanel;
        private PictureBox picLogo;
        private Label lblLogoYedekYazi;
        private Label lblPanelBaslik;
        private Label lblPanelAciklama;
        private Label lblAltNot;
        private Panel durumKartPanel;
        private Label lblAgDurumuBaslik;
        private Label lblAgDurumuDeger;
        private Label lblCihazAdiBaslik;
        private Label lblCihazAdiDeger;
        private Label lblSonErisimBaslik;
        private Label lblSonErisimDeger;
        private Panel qrPanel;
        private Label lblQRBaslik;
        private Label lblQRAciklama;
        private Label lblSistemDurumu;
        private Label lblDuyuru;

        private Panel vipAnaKart;
        private Panel vipKilitIkon;
        private Label lblVipBaslik;
        private Label lblVipAciklama;
        private Label lblVipAltNot;
        private Panel vipDurumKart;
        private Label lblVipAgSol;
        private Label lblVipAgSag;
        private Label lblVipCihazSol;
        private Label lblVipCihazSag;
        private Label lblVipSonSol;
        private Label lblVipSonSag;
        private Label lblVipSistem;
        private Panel vipDersKart;
        private Panel vipDersIkon;
        private Label lblVipDersBaslik;
        private Label lblVipDersSaat;
        private Label lblVipOgretmen;
        private Label lblVipSinif;
        private Panel vipButonAcil;
        private Panel vipButonQr;
        private Panel vipButonYonetici;
        private Label lblVipAcilBaslik;
        private Label lblVipAcilAlt;
        private Label lblVipQrBaslik;
        private Label lblVipQrAlt;
        private Label lblVipYoneticiBaslik;
        private Label lblVipYoneticiAlt;
        private PictureBox picAcil;
        private PictureBox picQr;
        private PictureBox picAdmin;

        /// <summary>
        /// Created once by GuvenlikSinifPaneliOlustur. That method returns early if this field is
        /// already set or vipAnaKart is still null.
        /// </summary>
        private Panel vipGuvenlikSinifPanel;
        private Label lblGuvenlikIkon;
        private Label lblGuvenlikBaslik;
        private Label lblGuvenlikYetkiliBaslik;
        private Label lblGuvenlikYetkili;
        private Label lblSinifIkon;
        private Label lblSinifBaslik;
        private Label lblSinifAdi;

        /// <summary>
        /// Created once by VipAltBariOlustur. While it is null, CozunurlukOlceginiHesapla reserves
        /// no space at the bottom.
        /// </summary>
        private Panel vipAltBar;
        private Panel panelAltAg;
        private Label lblAltAg;
        private Panel panelAltSure;
        private Label lblAltSure;
        private Label lblAltSaat;
        private Label lblAltTarih;
        private Label lblAltOkul;
        private Label lblAltCihazBaslik;
        private Label lblAltCihaz;

        /// <summary>
        /// Created once by UstDuyuruAlaniOlustur, together with the scrolling timer.
        /// </summary>
        private Panel panelUstDuyuru;
        private Panel panelDersBildirimIkonu;
        private Label lblUstDuyuru;
#nullable restore

        public LockForm()
        {
            // Creates the designer controls and timerSaat, so it has to run before anything that
            // touches them.
            InitializeComponent();
            // Pencere yöneticisi büyütmeyi yapmasa da kilit ekranı tüm ekranı kaplar.
            Bounds = Screen.PrimaryScreen?.Bounds ?? Bounds;

            CamPanelOlustur();
            ButonlariGuzellestir();
            SaatiGuncelle();
            GenelAyarlariYukle();
            GorunumAyarlariYukle();

            // Handlers are attached after the construction steps, so the Bounds change above does
            // not run LockForm_Resize.
            Resize += LockForm_Resize;
            Load += LockForm_Load;
        }

        /// <summary>
        /// Runs when the form first loads, before it is shown. The lock and screen refresh run
        /// before any timer or listener starts.
        /// </summary>
        private void LockForm_Load(object? sender, EventArgs e)
        {
            KilidiMobilKomutlaKilitle();
            EkraniYenile();

            timerSaat.Start();
            MobilKomutDinleyiciBaslat();
            KomutDinleyiciyiBaslat();
            AnaMakineOtomasyonunuBaslat();
            // The returned task is discarded, so Load does not wait for it and does not observe
            // its exceptions.
            _ = SurumServisi.OtomatikKontrolEtAsync(this);
        }

        /// <summary>
        /// Mono'nun Control sınıfında DeviceDpi yok; formun grafik DPI'ı kullanılır.
        /// </summary>
        private new int DeviceDpi
        {
            // Hides Control.DeviceDpi. Each read creates and disposes a Graphics and rounds its
            // horizontal DPI, so 96.0 gives 96 and 144.0 gives 144.
            get
            {
                using Graphics g = CreateGraphics();
                return (int)Math.Round(g.DpiX);
            }
        }

        /// <summary>
        /// It is static because a field initializer calls it. Any exception from the network query
        /// maps to the "no connection" text. AgDurumunuGuncelle compares the result against the
        /// exact "Bağlantı Aktif" string to choose a colour.
        /// </summary>
        private static string AgDurumuAl()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable() ? "Bağlantı Aktif" : "Bağlantı Yok";
            }
            catch
            {
                return "Bağlantı Yok";
            }
        }
    }
}
