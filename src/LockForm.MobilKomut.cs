/*
 * Switches the board between its full-screen lock and an unlocked state, and carries out commands
 * sent to it over the network. A background TCP listener on port 5050 reads one command per
 * connection. It answers the license query on that same connection and hands every other command
 * to MobilKomutuIsle on the UI thread. MobilKomutuIsle routes each command by its prefix, checks
 * it with YoneticiPaketiKontrol, then calls the handler for appearance, general settings,
 * automation notices, shutdown, unlock, lock or announcements. Unlocking hides the form and shows
 * a small top-most panel; closing that panel locks again. Settings are saved as tab-separated
 * key/value lines.
 */
using EduLock;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Runtime.InteropServices;
using System.Management;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Media;


namespace EduLock
{
    public partial class LockForm : Form
    {
        /// <summary>
        /// KİLİT AÇIKKEN MİNİ KONTROL PANELİ
        /// ------------------------------------------------
        /// Mini panel kapatılınca tam ekrana geri döner.
        /// </summary>
        void MiniKontrolPaneliGoster()
        {
            // The tray icon is created only on the first call and then reused, so repeated unlocks
            // do not add more icons or more Click handlers.
            if (eduLockTrayIcon == null)
            {
                eduLockTrayIcon = new NotifyIcon
                {
                    Icon = SystemIcons.Shield,
                    Text = "EduLock - Sistem aktif",
                    Visible = true
                };
                eduLockTrayIcon.Click += MiniKontrolFormunuGoster;
            }
            // Both the hide button and locking hide the panel without disposing it, so a later
            // unlock takes this branch and shows the same controls again instead of building them
            // anew.
            if (miniKontrolForm != null && !miniKontrolForm.IsDisposed)
            {
                miniKontrolForm.Show();
                miniKontrolForm.BringToFront();
                miniKontrolForm.Activate();
                return;
            }
            // WorkingArea leaves out the taskbar. If there is no primary screen, the screen under
            // the mouse cursor is used.
            Rectangle ekran = Screen.PrimaryScreen?.WorkingArea ?? Screen.FromPoint(Cursor.Position).WorkingArea;
            // The scale compares the screen to a 1920x1080 layout and takes the smaller ratio so
            // the panel fits both ways. For example, 1366x768 gives about 0.711, which the clamp
            // raises to 0.85, and 3840x2160 gives 2.0, which the clamp lowers to 1.18.
            float olcek = Math.Min(ekran.Width / 1920f, ekran.Height / 1080f);
            olcek = Math.Clamp(olcek, 0.85f, 1.18f);
            // R scales a layout value, rounds it and never returns less than 1. At a scale of
            // 0.85, R(500)=425 and R(320)=272. F scales a font size with an 8-point floor and
            // creates a new Font on each call.
            int R(int v) => Math.Max(1, (int)Math.Round(v * olcek));
            Font F(float s, FontStyle st) => new Font("Segoe UI", Math.Max(8f, s * olcek), st);

            // The fixed MinimumSize of 425x285 keeps the borderless window from getting smaller
            // than that even at the lowest scale.
            miniKontrolForm = new Form
            {
                Text = "EduLock",
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Size = new Size(R(500), R(320)),
                MinimumSize = new Size(425, 285),
                TopMost = true,
                ShowInTaskbar = false,
                BackColor = Color.FromArgb(5, 8, 22),
                AutoScaleMode = AutoScaleMode.None
            };
            // DoubleBuffered is not public on Control, so it is set through reflection to cut
            // flicker from the custom Paint handlers. If this fails, the error is ignored and the
            // panel is still shown.
            try { typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(miniKontrolForm, true, null); } catch { }
            // Places the panel at the bottom-right corner of the working area, with a scaled
            // margin of 24 on each side.
            miniKontrolForm.Left = ekran.Right - miniKontrolForm.Width - R(24);
            miniKontrolForm.Top = ekran.Bottom - miniKontrolForm.Height - R(24);

            Panel panel = new Panel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
            panel.Paint += (_, pe) =>
            {
                var g = pe.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                using Pen border = new Pen(Color.FromArgb(45, 100, 110, 170), Math.Max(1f, olcek));
                // The semi-transparent frame is drawn 8 pixels inside the client area on every
                // side, so its width and height are each reduced by 16.
                g.DrawRectangle(border, 8, 8, miniKontrolForm.ClientSize.Width - 16, miniKontrolForm.ClientSize.Height - 16);
            };
            miniKontrolForm.Controls.Add(panel);

            Panel logo = new Panel { BackColor = Color.Transparent };
            logo.SetBounds(R(26), R(22), R(48), R(48));
            logo.Paint += (_, pe) =>
            {
                var g = pe.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                Rectangle dis = new Rectangle(0, 0, logo.Width - 1, logo.Height - 1);
                using GraphicsPath daire = new GraphicsPath();
                daire.AddEllipse(dis);
                using (SolidBrush arka = new SolidBrush(Color.White)) g.FillPath(arka, daire);
                // The custom logo is loaded again on every paint. If one exists, it is drawn over
                // the white circle and the ring drawing is skipped.
                Image? logoResim = OzelLogosuYukle();
                if (logoResim != null)
                {
                    g.DrawImage(logoResim, dis);
                    return;
                }
                int merkez = logo.Width / 2;
                Color[] renkler = { Color.FromArgb(46, 196, 25), Color.FromArgb(255, 39, 7), Color.FromArgb(255, 151, 8), Color.FromArgb(11, 211, 255) };
                using Pen halka = new Pen(renkler[0], Math.Max(4f, 4f * olcek));
                // The four arcs share one rectangle inset by 10 pixels. Each takes its own start
                // angle and sweep, and their colors come from renkler in order.
                g.DrawArc(halka, 10, 10, logo.Width - 21, logo.Height - 21, 220, 95);
                using Pen halka2 = new Pen(renkler[1], Math.Max(4f, 4f * olcek));
                g.DrawArc(halka2, 10, 10, logo.Width - 21, logo.Height - 21, 323, 185);
                using Pen halka3 = new Pen(renkler[2], Math.Max(4f, 4f * olcek));
                g.DrawArc(halka3, 10, 10, logo.Width - 21, logo.Height - 21, 22, 185);
                using Pen halka4 = new Pen(renkler[3], Math.Max(4f, 4f * olcek));
                g.DrawArc(halka4, 10, 10, logo.Width - 21, logo.Height - 21, 185, 78);
                using Font logoYaziFontu = new Font("Segoe UI", Math.Max(5f, 5f * olcek), FontStyle.Bold);
                using SolidBrush siyahYazi = new SolidBrush(Color.FromArgb(5, 8, 18));
                var ortaBicim = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                // The caption joins the school abbreviation with " EduLock" and upper-cases it.
                // Its vertical center is 47*olcek*24/48, or 23.5*olcek, which sits near the middle
                // of the 48-unit logo.
                g.DrawString((OkulKisaltmasiAl() + " EduLock").ToUpperInvariant(), logoYaziFontu, siyahYazi, new PointF(merkez, 47 * olcek * 24 / 48f), ortaBicim);
            };
            panel.Controls.Add(logo);

            Label baslik = new Label
            {
                Text = "EduLock PRO",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = F(16.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };
            baslik.SetBounds(R(84), R(20), R(245), R(34));
            panel.Controls.Add(baslik);

            Label altBaslik = new Label
            {
                Text = "Tahta kullanıma açık",
                ForeColor = Color.FromArgb(190, 205, 225),
                BackColor = Color.Transparent,
                Font = F(9.5f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };
            altBaslik.SetBounds(R(85), R(50), R(250), R(24));
            panel.Controls.Add(altBaslik);

            Button kapat = new Button
            {
                Text = "—",
                Font = F(16f, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                FlatStyle = FlatStyle.Flat,
                TextAlign = ContentAlignment.MiddleCenter
            };
            kapat.FlatAppearance.BorderSize = 0;
            kapat.FlatAppearance.MouseOverBackColor = Color.FromArgb(45, 100, 110, 170);
            // The close button is placed from the form's actual client width, so it stays at the
            // right edge even after MinimumSize has enlarged the form. Closing the form triggers
            // the FormClosed handler, which locks again.
            kapat.SetBounds(miniKontrolForm.ClientSize.Width - R(62), R(20), R(36), R(32));
            kapat.Click += (_, _) => miniKontrolForm.Close();
            panel.Controls.Add(kapat);

            // The two action buttons share a row at layout y 104. The lock button starts at x 26
            // and the hide button at x 260.
            Button kilitle = ModernControlButonu("🔒  KİLİTLE", Color.FromArgb(150, 16, 46), Color.FromArgb(65, 5, 22), Color.FromArgb(255, 45, 95), 26, 104, 214, 92);
            Button gizle = ModernControlButonu("◉  GİZLE", Color.FromArgb(5, 66, 145), Color.FromArgb(3, 27, 75), Color.FromArgb(30, 180, 255), 260, 104, 214, 92);
            panel.Controls.Add(kilitle);
            panel.Controls.Add(gizle);

            Label durum = new Label
            {
                Text = "●  EduLock servisi çalışıyor",
                ForeColor = Color.FromArgb(75, 255, 120),
                BackColor = Color.Transparent,
                Font = F(10f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };
            // The status label's width is the client width minus a scaled 105, which leaves room
            // for the gear icon on its right.
            durum.SetBounds(R(30), R(248), miniKontrolForm.ClientSize.Width - R(105), R(42));
            panel.Controls.Add(durum);

            Panel ayarIkon = new Panel { BackColor = Color.Transparent };
            ayarIkon.SetBounds(miniKontrolForm.ClientSize.Width - R(64), R(252), R(34), R(34));
            ayarIkon.Paint += (_, pe) =>
            {
                var g = pe.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // The origin moves to the icon's center so the teeth can be drawn by rotating
                // around it.
                g.TranslateTransform(ayarIkon.Width / 2f, ayarIkon.Height / 2f);
                // There are eight teeth and each is followed by a 45-degree turn. The turns add up
                // to 360 degrees, so drawing ends in the orientation it started from.
                for (int i = 0; i < 8; i++)
                {
                    g.FillRectangle(Brushes.White, new Rectangle((int)(-3 * olcek), (int)(-17 * olcek), (int)(6 * olcek), (int)(5 * olcek)));
                    g.RotateTransform(45);
                }
                // A white disc with a smaller disc in the form's background color on top gives the
                // gear its hole.
                g.FillEllipse(Brushes.White, -12 * olcek, -12 * olcek, 24 * olcek, 24 * olcek);
                using Brush merkez = new SolidBrush(Color.FromArgb(5, 8, 22));
                g.FillEllipse(merkez, -5 * olcek, -5 * olcek, 10 * olcek, 10 * olcek);
            };
            panel.Controls.Add(ayarIkon);

            kilitle.Click += (_, _) => KilidiMobilKomutlaKilitle();
            // Unlocking calls MiniKontrolPaneliGoster, which shows this panel again. Hiding it
            // afterwards, synchronously on the UI thread, leaves the board unlocked with only the
            // tray icon visible. If the steps were reversed, the panel would reappear.
            gizle.Click += (_, _) => { KilidiMobilKomutlaAc(); if (miniKontrolForm != null && !miniKontrolForm.IsDisposed) { miniKontrolForm.Hide(); } };

            // Any close of the panel locks the board, including the "—" button. A form shown
            // modelessly is disposed when it is closed, so the next unlock builds a new panel.
            miniKontrolForm.FormClosed += (_, _) => KilidiMobilKomutlaKilitle();
            miniKontrolForm.Show();
        }

        /// <summary>
        /// Tahtada yerel TCP dinleyici açar.
        /// Telefon aynı ağdan 5050 portuna KILITLE/AC komutu yollar.
        /// </summary>
        void MobilKomutDinleyiciBaslat()
        {
            try
            {
                // A non-null token means the listener has already been started, so further calls
                // do nothing.
                if (mobilKomutToken != null) return;
                mobilKomutToken = new System.Threading.CancellationTokenSource();

                Task.Run(async () =>
                {
                    try
                    {
                        // The listener accepts connections on every network interface at port
                        // 5050.
                        mobilKomutSunucu = new TcpListener(IPAddress.Any, 5050);
                        mobilKomutSunucu.Start();

                        // The cancellation check runs only between accepted connections, because
                        // AcceptTcpClientAsync is called without a token.
                        while (mobilKomutToken != null && !mobilKomutToken.IsCancellationRequested)
                        {
                            // Each accepted client is handled on its own task, so a slow client
                            // does not hold up the accept loop.
                            TcpClient client = await mobilKomutSunucu.AcceptTcpClientAsync();

                            _ = Task.Run(async () =>
                            {
                                try
                                {
                                    using (client)
                                    using (NetworkStream stream = client.GetStream())
                                    {
                                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                                        {
                                            // The command is the first text line. A closed stream
                                            // gives null, which becomes an empty string.
                                            string komut = await reader.ReadLineAsync() ?? "";
                                            // If the first line is blank, up to 4096 bytes more
                                            // are read straight from the network stream and
                                            // decoded as UTF-8 to form the command.
                                            if (string.IsNullOrWhiteSpace(komut))
                                            {
                                                byte[] buffer = new byte[4096];
                                                int okunan = await stream.ReadAsync(buffer, 0, buffer.Length);
                                                if (okunan > 0) komut = Encoding.UTF8.GetString(buffer, 0, okunan);
                                            }
                                            if (string.IsNullOrWhiteSpace(komut)) return;
                                            komut = komut.Trim();
                                            // The license query is answered on the same connection
                                            // without going through the UI thread.
                                            // UTF8Encoding(false) writes the reply with no
                                            // byte-order mark.
                                            if (komut == "LISANS?")
                                            {
                                                using StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                                                writer.AutoFlush = true;
                                                await writer.WriteLineAsync(LisansCevabiOlustur());
                                                return;
                                            }
                                            // Every other command is queued to the UI thread with
                                            // BeginInvoke and is not awaited. No reply is sent,
                                            // and the connection closes when the using blocks end.
                                            this.BeginInvoke(new Action(() => MobilKomutuIsle(komut)));
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            });
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// The configuration is read first and the settings file second, so a non-blank OKUL value
        /// in the file overrides the configured school name. The device name comes from the
        /// configuration only for the Board role and from the file only for the Admin role.
        /// </summary>
        void GenelAyarlariYukle()
        {
            try
            {
                if (aktifConfig == null)
                {
                    aktifConfig = RoleManager.LoadConfig();
                }

                if (aktifConfig != null)
                {
                    if (!string.IsNullOrWhiteSpace(aktifConfig.SchoolName))
                    {
                        kolejAdi = aktifConfig.SchoolName.Trim().ToUpperInvariant();
                    }

                    if (aktifConfig.Role == EduLockRole.Board && !string.IsNullOrWhiteSpace(aktifConfig.DeviceName))
                    {
                        cihazAdi = aktifConfig.DeviceName.Trim();
                    }
                }

                // If the settings file is missing, only the values from the configuration apply.
                if (!File.Exists(GenelAyarDosyasi)) return;
                string[] satirlar = File.ReadAllLines(GenelAyarDosyasi, Encoding.UTF8);
                foreach (string satir in satirlar)
                {
                    if (string.IsNullOrWhiteSpace(satir)) continue;
                    // Each line has the form key, tab, value. Values go through GenelAyarCoz,
                    // which decodes Base64 and falls back to the raw text.
                    string[] parcalar = satir.Split('\t');
                    if (parcalar.Length < 2) continue;
                    // Keys are upper-cased before the switch, so "okul" and "OKUL" are treated the
                    // same. Unknown keys are ignored.
                    string anahtar = parcalar[0].Trim().ToUpperInvariant();
                    string deger = GenelAyarCoz(parcalar[1]);
                    switch (anahtar)
                    {
                        case "OKUL":
                            // Blank values are skipped so they do not erase a value set earlier,
                            // such as the school name from the configuration.
                            if (string.IsNullOrWhiteSpace(deger)) break;
                            kolejAdi = deger.Trim().ToUpperInvariant();
                            break;
                        case "YONETICI":
                            if (string.IsNullOrWhiteSpace(deger)) break;
                            yoneticiSifresi = deger;
                            break;
                        case "ACIL":
                            if (string.IsNullOrWhiteSpace(deger)) break;
                            acilCikisSifresi = deger;
                            break;
                        case "CIHAZ":
                            // Cihaz adı dosyadan yalnızca Admin rolünde alınır.
                            if (aktifConfig != null && aktifConfig.Role == EduLockRole.Admin && !string.IsNullOrWhiteSpace(deger))
                                cihazAdi = deger.Trim();
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each blank argument leaves its current value in place. The settings file is read first
        /// so that lines not set here, such as CIHAZ, are written back unchanged.
        /// </summary>
        void GenelAyarlariUygulaVeKaydet(string okul, string yonetici, string acil)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(okul)) kolejAdi = okul.Trim().ToUpperInvariant();
                if (!string.IsNullOrWhiteSpace(yonetici)) yoneticiSifresi = yonetici;
                if (!string.IsNullOrWhiteSpace(acil)) acilCikisSifresi = acil;

                Directory.CreateDirectory(genelAyarKlasoru);
                Dictionary<string, string> kayit = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (File.Exists(GenelAyarDosyasi))
                {
                    foreach (string satir in File.ReadAllLines(GenelAyarDosyasi, Encoding.UTF8))
                    {
                        string[] p = satir.Split('\t');
                        // Values are kept still encoded. A later line with the same key, matched
                        // without regard to case, replaces the earlier one, and lines without a
                        // tab are dropped.
                        if (p.Length >= 2) kayit[p[0].Trim()] = p[1];
                    }
                }
                kayit["OKUL"] = GenelAyarKodla(kolejAdi);
                kayit["YONETICI"] = GenelAyarKodla(yoneticiSifresi);
                kayit["ACIL"] = GenelAyarKodla(acilCikisSifresi);
                // The whole file is rewritten, not appended to, with one key-tab-value line per
                // dictionary entry.
                using (StreamWriter yaz = new StreamWriter(GenelAyarDosyasi, false, Encoding.UTF8))
                {
                    foreach (var item in kayit) yaz.WriteLine($"{item.Key}\t{item.Value}");
                }

                if (aktifConfig == null) aktifConfig = RoleManager.LoadConfig();
                // The school name is also saved in the role configuration and shown on the screen
                // labels, so they match the file.
                if (aktifConfig != null) { aktifConfig.SchoolName = kolejAdi; RoleManager.SaveConfig(aktifConfig); }
                if (lblKolejAdi != null) lblKolejAdi.Text = kolejAdi;
                if (lblAltOkul != null) lblAltOkul.Text = kolejAdi;
                KurulumBilgileriniEkranaYansit();
                Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Values are stored as Base64 of their UTF-8 bytes, and null is treated as an empty
        /// string. For example, "ABC" becomes "QUJD".
        /// </summary>
        static string GenelAyarKodla(string deger) => Convert.ToBase64String(Encoding.UTF8.GetBytes(deger ?? ""));

        static string GenelAyarCoz(string deger)
        {
            // If the text is not valid Base64, it is returned as it is, so plain-text values in
            // the file still load.
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(deger ?? "")); }
            catch { return deger ?? ""; }
        }

        void GorunumAyarlariYukle()
        {
            try
            {
                // The defaults are set before the file is read, so any key missing from the file
                // keeps its default: dark theme, clock, bottom bar and QR on, sound off.
                ayarTemaKoyu = true; ayarSaatGoster = true; ayarAltBarGoster = true; ayarQrGoster = true; ayarSesliUyari = false;
                if (File.Exists(GorunumAyarDosyasi))
                {
                    foreach (string satir in File.ReadAllLines(GorunumAyarDosyasi, Encoding.UTF8))
                    {
                        if (string.IsNullOrWhiteSpace(satir)) continue;
                        string[] p = satir.Split('\t');
                        if (p.Length < 2) continue;
                        string anahtar = p[0].Trim().ToUpperInvariant();
                        // Only the exact text "1" counts as on. Any other value turns the option
                        // off.
                        bool acik = p[1].Trim() == "1";
                        if (anahtar == "TEMAKOYU") ayarTemaKoyu = acik;
                        else if (anahtar == "SAAT") ayarSaatGoster = acik;
                        else if (anahtar == "ALTBAR") ayarAltBarGoster = acik;
                        else if (anahtar == "QR") ayarQrGoster = acik;
                        else if (anahtar == "SES") ayarSesliUyari = acik;
                    }
                }
                // The background and logo images are reloaded before the flags are applied to the
                // controls.
                ArkaPlaniYukle();
                LogoyuYukle();
                GorunumAyarlariniUygula();
            }
            catch { }
        }

        void GorunumAyarlariniUygula()
        {
            try
            {
                // The theme flag chooses between two fixed background colors for the form.
                BackColor = ayarTemaKoyu ? Color.FromArgb(8, 22, 72) : Color.FromArgb(18, 76, 140);
                if (lblSaat != null) lblSaat.Visible = ayarSaatGoster;
                // A single flag shows or hides both the time and the date labels.
                if (lblTarih != null) lblTarih.Visible = ayarSaatGoster;
                if (vipAltBar != null)
                {
                    vipAltBar.Visible = ayarAltBarGoster;
                    // When a bar or button is hidden, it is also disabled so it cannot be used
                    // while hidden.
                    vipAltBar.Enabled = ayarAltBarGoster;
                    if (ayarAltBarGoster) vipAltBar.BringToFront();
                }
                if (vipButonQr != null) { vipButonQr.Visible = ayarQrGoster; vipButonQr.Enabled = ayarQrGoster; }
                if (btnQR != null) { btnQR.Visible = ayarQrGoster; btnQR.Enabled = ayarQrGoster; }
                // Turning QR off also closes the center camera panel if it is open.
                if (!ayarQrGoster && camPanel != null && camPanel.Visible) OrtaCamPaneliKapat();
                // Passing true repaints the child controls as well as the form.
                Invalidate(true);
            }
            catch { }
        }

        /// <summary>
        /// The expected format is GORUNUM|theme|clock|bar|qr|sound|backgroundBase64|logoBase64. A
        /// command with fewer than eight fields is ignored. For example, "GORUNUM|1|0|1|1|0||"
        /// gives a dark theme, hides the clock, shows the bar and QR, turns sound off and keeps the
        /// current images.
        /// </summary>
        void GorunumKomutunuUygula(string komut)
        {
            try
            {
                string[] p = komut.Split('|');
                if (p.Length < 8) return;
                ayarTemaKoyu = p[1] == "1"; ayarSaatGoster = p[2] == "1"; ayarAltBarGoster = p[3] == "1"; ayarQrGoster = p[4] == "1"; ayarSesliUyari = p[5] == "1";
                Directory.CreateDirectory(gorunumKlasoru);
                // An empty image field keeps the image file that is already saved. A non-empty
                // field overwrites it with the decoded bytes.
                if (!string.IsNullOrWhiteSpace(p[6])) File.WriteAllBytes(GorunumArkaPlanDosyasi, Convert.FromBase64String(p[6]));
                if (!string.IsNullOrWhiteSpace(p[7])) File.WriteAllBytes(GorunumLogoDosyasi, Convert.FromBase64String(p[7]));
                // The flags are written in the same key-tab-1/0 format that GorunumAyarlariYukle
                // reads, so they are kept after a restart.
                File.WriteAllLines(GorunumAyarDosyasi, new[]{"TEMAKOYU\t" + (ayarTemaKoyu ? "1" : "0"),"SAAT\t" + (ayarSaatGoster ? "1" : "0"),"ALTBAR\t" + (ayarAltBarGoster ? "1" : "0"),"QR\t" + (ayarQrGoster ? "1" : "0"),"SES\t" + (ayarSesliUyari ? "1" : "0")}, Encoding.UTF8);
                // After saving, the images are reloaded, the flags are applied and the layout is
                // recalculated.
                ArkaPlaniYukle(); LogoyuYukle(); GorunumAyarlariniUygula(); YerlesimiGuncelle();
                if (ayarSesliUyari) SystemSounds.Asterisk.Play();
            }
            catch { }
        }

        void PcKapatKomutunuUygula()
        {
            try
            {
                // When called from a background thread, the method queues itself to the UI thread
                // and returns, so the notice is shown on the UI thread.
                if (InvokeRequired) { BeginInvoke(new Action(PcKapatKomutunuUygula)); return; }
                try { SystemSounds.Exclamation.Play(); } catch { }
                WindowsUstuDuyuruGoster("Yönetici tarafından bilgisayar kapatma komutu gönderildi. Bilgisayar 10 saniye içinde kapanacaktır.");
                // shutdown.exe is run with /s /t 10 /f, which shuts down after 10 seconds, forces
                // running programs to close and shows the quoted message.
                Process.Start(new ProcessStartInfo { FileName = "shutdown.exe", Arguments = "/s /t 10 /f /c \"EduLock yöneticisi tarafından bilgisayar kapatılıyor.\"", UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden });
            }
            catch { try { Process.Start(new ProcessStartInfo { FileName = "cmd.exe", Arguments = "/c shutdown /s /t 10 /f", UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden }); } catch { } }
        }

        /// <summary>
        /// "KILITLE" / "AC" geldiğinde mevcut kilidi tetikler.
        /// </summary>
        void MobilKomutuIsle(string komut)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(komut)) return;
                komut = komut.Trim();

                if (komut.StartsWith("GORUNUM|", StringComparison.OrdinalIgnoreCase))
                {
                    if (!YoneticiPaketiKontrol("Görünüm ayarlarını değiştirme", false)) return;

                    GorunumKomutunuUygula(komut);
                    return;
                }
                if (komut.StartsWith("GENELAYAR|", StringComparison.OrdinalIgnoreCase))
                {
                    if (!YoneticiPaketiKontrol("Genel ayarları değiştirme", false)) return;

                    string[] g = komut.Split('|');
                    // The format is GENELAYAR|school|adminPassword|emergencyPassword, with each
                    // part Base64-encoded. A blank decoded part keeps the current value.
                    if (g.Length >= 4) GenelAyarlariUygulaVeKaydet(GenelAyarCoz(g[1]), GenelAyarCoz(g[2]), GenelAyarCoz(g[3]));
                    return;
                }
                if (komut.StartsWith("OTOMASYON|", StringComparison.OrdinalIgnoreCase))
                {
                    if (!YoneticiPaketiKontrol("Otomasyon bildirimi gönderme", false)) return;

                    // The format is OTOMASYON|type|soundFlag|messageBase64. If the message is not
                    // valid Base64, its raw text is used.
                    string[] oto = komut.Split('|');
                    if (oto.Length >= 4)
                    {
                        string tur = oto[1].Trim();
                        bool sesli = oto[2].Trim() == "1";
                        string mesaj;
                        try { mesaj = Encoding.UTF8.GetString(Convert.FromBase64String(oto[3].Trim())); }
                        catch { mesaj = oto[3].Trim(); }
                        OtomasyonDuyurusunuGoster(tur, mesaj, sesli);
                    }
                    return;
                }
                // The whole command must equal this text, ignoring case, for the shutdown to be
                // carried out.
                if (string.Equals(komut, "PC_KAPAT|SHUTDOWN-KEY-PLACEHOLDER", StringComparison.OrdinalIgnoreCase))
                {
                    if (!YoneticiPaketiKontrol("Uzaktan bilgisayar kapatma", false)) return;

                    PcKapatKomutunuUygula();
                    return;
                }
                string ogretmen = "";
                // This prefix check is case-sensitive, and any command that starts with "AC" is
                // handled as an unlock.
                if (komut.StartsWith("AC"))
                {
                    if (!YoneticiPaketiKontrol("Uzaktan tahta açma", false)) return;

                    string[] parcalar = komut.Split('|');
                    // Accepts "AC|OGRETMEN|name" or "AC|name"; a bare "AC" unlocks without a name.
                    // For example, "AC|ogretmen|T1" splits into three parts, the second matches
                    // after ToUpper, and the name is "T1".
                    if (parcalar.Length >= 3 && parcalar[1].Trim().ToUpper() == "OGRETMEN")
                        ogretmen = parcalar[2].Trim();
                    else if (parcalar.Length >= 2)
                        ogretmen = parcalar[1].Trim();

                    // The teacher labels are updated only on a board-role device and only when a
                    // name was sent.
                    if (!string.IsNullOrWhiteSpace(ogretmen) && aktifConfig != null && aktifConfig.Role == EduLockRole.Board)
                    {
                        if (lblGuvenlikYetkiliBaslik != null)
                            lblGuvenlikYetkiliBaslik.Text = "Son Yetkili";
                        if (lblGuvenlikYetkili != null)
                            lblGuvenlikYetkili.Text = ogretmen;
                        if (lblVipOgretmen != null)
                            lblVipOgretmen.Text = "Öğretmen: " + ogretmen;
                    }

                    KilidiMobilKomutlaAc();
                    return;
                }

                // Locking needs an exact, case-sensitive "KILITLE".
                if (komut == "KILITLE")
                {
                    if (!YoneticiPaketiKontrol("Uzaktan tahta kilitleme", false)) return;

                    KilidiMobilKomutlaKilitle();
                    return;
                }

                // The announcement text is everything after "DUYURU|", trimmed. It is stored in
                // OrtakVeri and also in ustDuyuruMetni.
                if (komut.StartsWith("DUYURU|"))
                {
                    if (!YoneticiPaketiKontrol("Duyuru gönderme", false)) return;

                    string duyuru = komut.Substring("DUYURU|".Length).Trim();
                    if (!string.IsNullOrWhiteSpace(duyuru))
                    {
                        OrtakVeri.DuyuruMetni = duyuru;
                        OrtakVeri.SonGuncelleme = DateTime.Now;
                        ustDuyuruMetni = duyuru;

                        // Yöneticiden gelen duyuru, kilidin üstünde de dikkat çekici olacak
                        if (Visible && WindowState != FormWindowState.Minimized)
                        {
                            // A plain announcement hides the lesson icon, while automation notices
                            // show it. The text starts at the banner's right edge.
                            if (panelDersBildirimIkonu != null) panelDersBildirimIkonu.Visible = false;
                            if (lblUstDuyuru != null)
                            {
                                lblUstDuyuru.Text = "DUYURU  •  " + duyuru;
                                lblUstDuyuru.Left = panelUstDuyuru != null ? panelUstDuyuru.Width : 0;
                            }
                            if (panelUstDuyuru != null)
                            {
                                panelUstDuyuru.Visible = true;
                                panelUstDuyuru.BringToFront();
                            }
                        }
                        else
                        {
                            // When the lock screen is hidden or minimized, the announcement is
                            // shown as a notice over Windows instead.
                            WindowsUstuDuyuruGoster(duyuru);
                        }
                    }
                }
            }
            catch
            {
            }
        }


        static string OtomasyonTurBasligiAl(string tur)
        {
            // Both Turkish-letter and ASCII spellings are accepted after invariant upper-casing,
            // so "teneffus" becomes "TENEFFUS" and maps to "TENEFFÜS". Any other type gets the
            // general EduLock heading.
            string t = (tur ?? "").Trim().ToUpperInvariant();
            if (t == "DERS") return "DERS BİLGİSİ";
            if (t == "TENEFFÜS" || t == "TENEFFUS") return "TENEFFÜS";
            if (t == "ÖĞLE ARASI" || t == "OGLE ARASI") return "ÖĞLE ARASI";
            if (t == "DERS BİTİŞİ" || t == "DERS BITISI") return "DERS BİTİŞİ";
            if (t == "OKUL ÇIKIŞI" || t == "OKUL CIKISI") return "OKUL ÇIKIŞI";
            return "EDULOCK BİLDİRİMİ";
        }

        void OtomasyonDuyurusunuGoster(string tur, string mesaj, bool sesli)
        {
            try
            {
                // A call from a background thread is queued to the UI thread with the same
                // arguments, and the method returns.
                if (InvokeRequired) { BeginInvoke(new Action(() => OtomasyonDuyurusunuGoster(tur, mesaj, sesli))); return; }
                if (string.IsNullOrWhiteSpace(mesaj)) return;

                OrtakVeri.DuyuruMetni = mesaj;
                OrtakVeri.SonGuncelleme = DateTime.Now;
                ustDuyuruMetni = mesaj;
                aktifOtomasyonTuru = tur ?? "";

                // Only the listed emoji are removed for the banner. Line breaks become separators,
                // so "a\r\nb" becomes "a   •  b".
                string temizMesaj = (mesaj ?? "").Replace("📚", "").Replace("☕", "").Replace("🍽", "").Replace("🏁", "").Replace("📢", "").Replace("🔔", "");
                temizMesaj = temizMesaj.Replace("\r", " ").Replace("\n", "  •  ").Trim();
                string baslik = OtomasyonTurBasligiAl(tur);

                if (panelDersBildirimIkonu != null)
                {
                    panelDersBildirimIkonu.Visible = true;
                    panelDersBildirimIkonu.Invalidate();
                    panelDersBildirimIkonu.BringToFront();
                }
                if (lblUstDuyuru != null)
                {
                    lblUstDuyuru.Text = baslik + "  •  " + temizMesaj;
                    lblUstDuyuru.Left = panelUstDuyuru != null ? panelUstDuyuru.Width : 0;
                }
                if (panelUstDuyuru != null)
                {
                    panelUstDuyuru.Visible = true;
                    panelUstDuyuru.BringToFront();
                }
                // The banner is always updated. When the form cannot be seen, the unedited message
                // is also shown as a notice over Windows.
                if (!Visible || WindowState == FormWindowState.Minimized)
                    WindowsUstuDuyuruGoster(mesaj);

                if (sesli) SystemSounds.Asterisk.Play();
            }
            catch { }
        }

        /// <summary>
        /// Unlocking runs on the UI thread. It stops the lock security, drops TopMost, minimizes
        /// and hides the lock form, then shows the mini panel with its tray icon.
        /// </summary>
        void KilidiMobilKomutlaAc()
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(KilidiMobilKomutlaAc));
                    return;
                }

                KilitGuvenliginiDurdur();
                this.TopMost = false;
                this.WindowState = FormWindowState.Minimized;
                this.Hide();
                MiniKontrolPaneliGoster();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Locking runs on the UI thread and hides the mini panel first. Layout is suspended while
        /// the form becomes borderless, maximized and listed in the taskbar.
        /// </summary>
        void KilidiMobilKomutlaKilitle()
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(KilidiMobilKomutlaKilitle));
                    return;
                }

                if (miniKontrolForm != null && !miniKontrolForm.IsDisposed)
                    miniKontrolForm.Hide();

                // The flag is raised for the whole rebuild and is cleared on both the normal path
                // and the catch path.
                yerlesimGuncelleniyor = true;
                this.SuspendLayout();
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
                this.ShowInTaskbar = true;

                // Each lock-screen section is created only if it does not exist yet, so later
                // locks reuse the controls already built.
                if (vipAnaKart == null) VipKilidiOlustur();
                if (vipGuvenlikSinifPanel == null) GuvenlikSinifPaneliOlustur();
                if (vipAltBar == null) VipAltBariOlustur();
                if (panelUstDuyuru == null) UstDuyuruAlaniOlustur();
                YerlesimiGuncelle();
                // The bring-to-front calls run in order, so the bottom bar ends up on top, then
                // the announcement banner, then the main card.
                vipAnaKart?.BringToFront();
                panelUstDuyuru?.BringToFront();
                vipAltBar?.BringToFront();
                // ResumeLayout(false) skips an extra layout pass, because YerlesimiGuncelle has
                // already placed the controls.
                this.ResumeLayout(false);
                yerlesimGuncelleniyor = false;
                this.Show();

                // The lock security starts only after the form is shown. The form is then made
                // top-most and given focus so it covers other windows.
                KilitGuvenliginiBaslat();
                this.TopMost = true;
                this.BringToFront();
                this.Activate();
                this.Focus();
            }
            catch
            {
                // If an error occurs, the flag is cleared and layout is resumed so the form is not
                // left with layout suspended.
                yerlesimGuncelleniyor = false;
                try { this.ResumeLayout(false); } catch { }
            }
        }
    }
}
