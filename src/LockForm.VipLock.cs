/*
 * Builds and paints the lock screen's main card on the form. VipKilidiOlustur creates a nested
 * tree of panels, labels and picture boxes under vipAnaKart, wires their paint and click handlers,
 * and leaves all sizing and positioning to VipKilidiYerlesimGuncelle. Small factory methods give
 * the captions, values and rounded buttons a shared style. Each button panel keeps the colour it
 * currently shows in Tag: mouse enter and leave swap that colour, and the paint handler reads it.
 * Two paint handlers draw vector icons scaled to their panel, and a separate method keeps a single
 * announcement toast on screen, replacing any earlier one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EduLock
{
    public partial class LockForm : Form
    {
        /// <summary>
        /// Draws three stacked arcs of shrinking radius over a small filled dot, centred on the
        /// sending panel. Any exception during drawing is caught and ignored, so a paint failure
        /// does not leave this handler.
        /// </summary>
        private void VipAltWifi_Paint(object? sender, PaintEventArgs e)
        {
            try
            {
                if (sender is not Panel panel) return;
                // Panels smaller than 18 px on either side are left blank rather than drawn with
                // the clamped minimum radii.
                if (panel.Width < 18 || panel.Height < 18) return;

                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                int w = panel.Width;
                int h = panel.Height;
                int cx = w / 2;
                int cy = h / 2;
                // The outer radius leaves a 6 px margin inside the shorter side, and it is never
                // below 8. For a 60x40 panel, R3 = 20 - 6 = 14, R2 = 6 and R1 = 4 after clamping.
                int R3 = Math.Max(8, (Math.Min(w, h) / 2) - 6);
                // Each inner radius steps down from the one before it, first by 9 and then by 8,
                // with floors of 6 and 4. The pen width is R3/5 held within 2..5. For a 200x100
                // panel: R3 = 44, R2 = 35, R1 = 27 and ln = 5.
                int R2 = Math.Max(6, R3 - 9);
                int R1 = Math.Max(4, R2 - 8);
                int ln = Math.Max(2, Math.Min(5, R3 / 5));

                // Alpha 210 makes the strokes slightly translucent. The dot brush below uses the
                // same colour.
                using var pen = new Pen(Color.FromArgb(210, 220, 255, 60), ln);
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                // GDI+ measures angles in degrees clockwise from the positive x axis. A 110° sweep
                // from 215° therefore covers 215..325°, an arc centred on 270°, which is the top
                // of the circle.
                float start = 215;
                float sweep = 110;
                e.Graphics.DrawArc(pen, cx - R3, cy - R3, R3 * 2, R3 * 2, start, sweep);
                // The inner arcs' bounding boxes are moved down by 4 and 8 px. Their tops sit
                // progressively lower, so the arcs stack like a fan instead of sharing one centre.
                e.Graphics.DrawArc(pen, cx - R2, cy - R2 + 4, R2 * 2, R2 * 2, start, sweep);
                e.Graphics.DrawArc(pen, cx - R1, cy - R1 + 8, R1 * 2, R1 * 2, start, sweep);

                // The dot's diameter is R3/2 held within 5..9, and its top sits at least 5 px
                // below the centre. For R3 = 44 the dot is 9 px wide and starts 22 px below cy.
                int dot = Math.Max(5, Math.Min(9, R3 / 2));
                using var brush = new SolidBrush(Color.FromArgb(210, 220, 255, 60));
                e.Graphics.FillEllipse(brush, cx - (dot / 2), cy + Math.Max(5, R3 / 2), dot, dot);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws a clock-like icon: a circle inset from the shorter side, with two hands from its
        /// centre. The sender must be a Panel, because it is cast without a check.
        /// </summary>
        private void VipAltSure_Paint(object? sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int w = ((Panel)sender!).Width;
            int h = ((Panel)sender!).Height;

            // The diameter is the shorter side minus S(14), and it is never below S(28), even when
            // that is larger than the panel.
            int d = Math.Min(w, h) - S(14);
            if (d < S(28)) d = S(28);

            // The circle is centred in the panel. If d exceeds the panel, x and y become negative
            // and the circle is clipped equally on both sides.
            int x = (w - d) / 2;
            int y = (h - d) / 2;

            Rectangle r = new Rectangle(x, y, d, d);

            // The stroke width is S(4) but never less than 3.
            using var pen = new Pen(Color.FromArgb(180, 100, 255), Math.Max(3, S(4)));

            pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            e.Graphics.DrawEllipse(pen, r);

            int cx = x + d / 2;
            int cy = y + d / 2;

            // The first hand runs straight up to a quarter of the diameter below the top. The
            // second runs to three quarters across and d/5 below centre, pointing right and a
            // little down. For d = 40 at the origin, the centre is (20,20) and the hands end at
            // (20,10) and (30,28).
            e.Graphics.DrawLine(pen, cx, cy, cx, y + d / 4);
            e.Graphics.DrawLine(pen, cx, cy, x + d * 3 / 4, cy + d / 5);
        }

        /// <summary>
        /// Shows mesaj in a DuyuruToastForm held in aktifDuyuruToast, so each new call replaces the
        /// toast from the previous one. Blank or whitespace-only messages are ignored, and any
        /// exception is caught and dropped.
        /// </summary>
        private void WindowsUstuDuyuruGoster(string mesaj)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(mesaj))
                    return;

                // Form controls may only be touched on the thread that created them. From any
                // other thread the call re-queues itself with BeginInvoke and returns at once, so
                // the caller never waits for the toast.
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() => WindowsUstuDuyuruGoster(mesaj)));
                    return;
                }

                // Önceki toast varsa kapat
                if (aktifDuyuruToast != null && !aktifDuyuruToast.IsDisposed)
                {
                    // The old toast is closed before the new one is made. The field is cleared
                    // first, so its FormClosed handler leaves the field alone.
                    DuyuruToastForm eskiToast = aktifDuyuruToast;
                    aktifDuyuruToast = null;
                    eskiToast.Close();
                    eskiToast.Dispose();
                }

                aktifDuyuruToast = new DuyuruToastForm(mesaj);

                // The handler clears the field only while it still holds this toast, so an older
                // toast closing late never disposes a newer one.
                aktifDuyuruToast.FormClosed += (s, e) =>
                {
                    if (!ReferenceEquals(aktifDuyuruToast, s)) return;
                    try
                    {
                        // Disposes the closed toast and clears the field, so the next call finds
                        // no active toast to close.
                        aktifDuyuruToast?.Dispose();
                    }
                    catch { }

                    aktifDuyuruToast = null;
                };

                // Show is modeless, so this returns while the toast stays open.
                aktifDuyuruToast.Show();
            }
            catch { }
        }
        /// <summary>
        /// Builds the whole card the first time it is called. Later calls return at once because
        /// vipAnaKart is already set, so repeated calls never add duplicate controls. All controls
        /// are created without bounds; the final layout call places them.
        /// </summary>
        private void VipKilidiOlustur()
        {
            if (vipAnaKart != null)
                return;

            // =========================
            // ANA KART / ARKA PLAN
            // =========================

            vipAnaKart = new Panel
            {
                BackColor = Color.FromArgb(3, 12, 34),
                Visible = true
            };
            vipAnaKart.Paint += VipAnaKart_Paint;

            // Only vipAnaKart is added to the form itself. Every other control hangs under it or
            // under one of its child panels, so hiding it hides the whole card.
            this.Controls.Add(vipAnaKart);

            // =========================
            // KİLİT İKONU
            // =========================

            vipKilitIkon = new Panel
            {
                BackColor = Color.Transparent
            };
            vipKilitIkon.Paint += VipKilitIkon_Paint;

            vipAnaKart.Controls.Add(vipKilitIkon);

            // =========================
            // BAŞLIK
            // =========================

            lblVipBaslik = new Label
            {
                Text = "Tahta Kilitli",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 28, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };

            vipAnaKart.Controls.Add(lblVipBaslik);

            // =========================
            // AÇIKLAMA
            // =========================

            lblVipAciklama = new Label
            {
                Text = "Bu akıllı tahta şu anda kilitli durumdadır.",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 12.5f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };

            vipAnaKart.Controls.Add(lblVipAciklama);

            // =========================
            // ALT NOT
            // =========================

            lblVipAltNot = new Label
            {
                Text = "Yetkisiz kullanım kayıt altına alınabilir.",
                ForeColor = Color.FromArgb(140, 185, 255),
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10.5f, FontStyle.Italic),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };

            vipAnaKart.Controls.Add(lblVipAltNot);

            // =========================
            // DURUM KARTI
            // =========================

            vipDurumKart = new Panel
            {
                BackColor = Color.Transparent
            };
            vipDurumKart.Paint += VipDurumKart_Paint;

            vipAnaKart.Controls.Add(vipDurumKart);

            // Caption and value labels come in pairs. The false variant gives regular weight for
            // the caption, and true gives bold for the value.
            lblVipAgSol = VipKartLabel("Ağ Durumu", false);
            // The value texts are read from agDurumu and, below, sonYoneticiErisimi at the moment
            // the card is built.
            lblVipAgSag = VipKartLabel(agDurumu, true);
            // The network state is refreshed with the clock (AgDurumunuGuncelle).
            lblVipAgSag.ForeColor = Color.Lime;

            lblVipCihazSol = VipKartLabel("Cihaz Adı", false);
            lblVipCihazSag = VipKartLabel("TAHTA-03", true);

            lblVipSonSol = VipKartLabel("Son Yönetici Erişimi", false);
            lblVipSonSag = VipKartLabel(sonYoneticiErisimi, true);

            vipDurumKart.Controls.Add(lblVipAgSol);
            vipDurumKart.Controls.Add(lblVipAgSag);
            vipDurumKart.Controls.Add(lblVipCihazSol);
            vipDurumKart.Controls.Add(lblVipCihazSag);
            vipDurumKart.Controls.Add(lblVipSonSol);
            vipDurumKart.Controls.Add(lblVipSonSag);

            // =========================
            // SİSTEM MESAJI
            // =========================

            lblVipSistem = new Label
            {
                Text = "",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 15, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
                Visible = true,
                Enabled = true
            };

            // lblVipSistem starts with empty text and gets extra drawing from LblVipSistem_Paint.
            lblVipSistem.Paint += LblVipSistem_Paint;
            vipAnaKart.Controls.Add(lblVipSistem);

            // =========================
            // DERS KARTI
            // =========================

            vipDersKart = new Panel
            {
                BackColor = Color.FromArgb(12, 16, 48)
            };
            vipDersKart.Paint += VipDersKart_Paint;

            vipAnaKart.Controls.Add(vipDersKart);

            // The icon panel uses the same background colour as vipDersKart, so it blends into the
            // card instead of showing as a separate box.
            vipDersIkon = new Panel
            {
                BackColor = Color.FromArgb(12, 16, 48)
            };
            vipDersIkon.Paint += VipDersIkon_Paint;

            vipDersKart.Controls.Add(vipDersIkon);

            lblVipDersBaslik = new Label
            {
                Text = "Sonraki Ders",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 21, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };

            vipDersKart.Controls.Add(lblVipDersBaslik);

            lblVipDersSaat = new Label
            {
                Text = "15:00 - Fen Bilgisi",
                ForeColor = Color.FromArgb(180, 150, 255),
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 24, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };

            vipDersKart.Controls.Add(lblVipDersSaat);

            lblVipOgretmen = new Label
            {
                Text = "Öğretmen: Ayşe Demir",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 13, FontStyle.Regular),
                AutoSize = false
            };

            vipDersKart.Controls.Add(lblVipOgretmen);

            lblVipSinif = new Label
            {
                Text = "Sınıf: 7-B",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 13, FontStyle.Regular),
                AutoSize = false
            };

            vipDersKart.Controls.Add(lblVipSinif);

            // =========================
            // GENEL ANA EKRAN BUTONLARI
            // =========================

            vipButonAcil = VipButonPanel(
                Color.FromArgb(185, 18, 48),
                Color.FromArgb(240, 35, 78)
            );

            // Each button gets a darker normal colour and a brighter hover colour. VipButonPanel
            // switches between them as the pointer enters and leaves.
            vipButonQr = VipButonPanel(
                Color.FromArgb(8, 72, 190),
                Color.FromArgb(20, 120, 255)
            );

            vipButonYonetici = VipButonPanel(
                Color.FromArgb(34, 50, 82),
                Color.FromArgb(55, 85, 135)
            );

            vipAnaKart.Controls.Add(vipButonAcil);
            vipAnaKart.Controls.Add(vipButonQr);
            vipAnaKart.Controls.Add(vipButonYonetici);

            // The title and subtitle labels cover most of the button. Clicks on a child label go
            // to the label, not the panel, which is why each label is also given the button's
            // click handler below.
            lblVipAcilBaslik = VipButonBaslik("Acil Çıkış");
            lblVipAcilAlt = VipButonAlt("Acil durumlarda kullanın");

            vipButonAcil.Controls.Add(lblVipAcilBaslik);
            vipButonAcil.Controls.Add(lblVipAcilAlt);

            lblVipQrBaslik = VipButonBaslik("QR ile Giriş");
            lblVipQrAlt = VipButonAlt("Mobil uygulama ile giriş yapın");

            vipButonQr.Controls.Add(lblVipQrBaslik);
            vipButonQr.Controls.Add(lblVipQrAlt);

            if (aktifConfig != null && aktifConfig.Role == EduLockRole.Board)
            {
                lblVipYoneticiBaslik = VipButonBaslik("Yönetici Girişi");
                lblVipYoneticiAlt = VipButonAlt("Yönetici paneline giriş yapın");
            }
            else
            {
                lblVipYoneticiBaslik = VipButonBaslik("Yönetici Girişi");
                lblVipYoneticiAlt = VipButonAlt("Yönetici paneline giriş yapın");
            }

            vipButonYonetici.Controls.Add(lblVipYoneticiBaslik);
            vipButonYonetici.Controls.Add(lblVipYoneticiAlt);

            // =========================
            // İKONLAR
            // =========================

            picAcil = new PictureBox
            {
                Image = IkonYukle("exit.png"),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent
            };
            vipButonAcil.Controls.Add(picAcil);

            picQr = new PictureBox
            {
                Image = IkonYukle("qr.png"),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent
            };
            vipButonQr.Controls.Add(picQr);

            picAdmin = new PictureBox
            {
                Image = IkonYukle("admin.png"),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent
            };
            vipButonYonetici.Controls.Add(picAdmin);

            // =========================
            // BUTON TIKLAMALARI
            // =========================

            vipButonAcil.Click += BtnYetkiliAcma_Click;
            // The panel and both of its labels share one handler, so a click on the button's text
            // reaches the same action as a click on its background.
            lblVipAcilBaslik.Click += BtnYetkiliAcma_Click;
            lblVipAcilAlt.Click += BtnYetkiliAcma_Click;

            vipButonQr.Click += QrPanel_Click;
            lblVipQrBaslik.Click += QrPanel_Click;
            lblVipQrAlt.Click += QrPanel_Click;

            if (aktifConfig != null && aktifConfig.Role == EduLockRole.Board)
            {
                vipButonYonetici.Click += BtnYoneticiPaneliAc;
                lblVipYoneticiBaslik.Click += BtnYoneticiPaneliAc;
                lblVipYoneticiAlt.Click += BtnYoneticiPaneliAc;
            }
            else
            {
                vipButonYonetici.Click += BtnYoneticiPaneliAc;
                lblVipYoneticiBaslik.Click += BtnYoneticiPaneliAc;
                lblVipYoneticiAlt.Click += BtnYoneticiPaneliAc;
            }

            // Runs last, once every control exists, so the layout step can size and place all of
            // them.
            VipKilidiYerlesimGuncelle();
        }

        /// <summary>
        /// sag chooses bold for value labels and regular for captions. Every other style setting is
        /// shared.
        /// </summary>
        private Label VipKartLabel(string text, bool sag)
        {
            return new Label
            {
                Text = text,
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 12.5f, sag ? FontStyle.Bold : FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = false
            };
        }

        /// <summary>
        /// Creates a transparent panel that paints its own rounded fill and shows a hand cursor.
        /// Tag starts as normal, is set to hover while the pointer is over the panel, and goes back
        /// to normal on leave. The paint handler falls back to RGB(34, 50, 82) whenever Tag is not
        /// a Color.
        /// </summary>
        private Panel VipButonPanel(Color normal, Color hover)
        {
            Panel p = new Panel
            {
                Tag = normal,
                Cursor = Cursors.Hand,
                BackColor = Color.Transparent
            };

            p.Paint += (s, e) =>
            {
                if (s is not Panel panel) return;

                Color renk = panel.Tag is Color c ? c : Color.FromArgb(34, 50, 82);
                int h = panel.Height;
                // Each corner is drawn in a 28 px box, which gives a 14 px radius. The corners
                // assume the panel is at least 28 px in each direction.
                int arc = 28;

                using System.Drawing.Drawing2D.GraphicsPath gp = new();

                // The arcs run clockwise from the top-left corner (180°) through the top-right,
                // bottom-right and bottom-left corners. GraphicsPath joins each arc to the next
                // with a straight edge, and CloseFigure adds the final edge back to the start.
                gp.AddArc(0, 0, arc, arc, 180, 90);
                gp.AddArc(panel.Width - arc, 0, arc, arc, 270, 90);
                gp.AddArc(panel.Width - arc, h - arc, arc, arc, 0, 90);
                gp.AddArc(0, h - arc, arc, arc, 90, 90);
                gp.CloseFigure();

                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                using SolidBrush fill = new(renk);
                e.Graphics.FillPath(fill, gp);
            };

            p.MouseEnter += (s, e) =>
            {
                if (s is Panel panel)
                {
                    panel.Tag = hover;
                    // Changing Tag does not repaint the panel by itself. Invalidate schedules a
                    // repaint so the new colour shows.
                    panel.Invalidate();
                }
            };

            p.MouseLeave += (s, e) =>
            {
                if (s is Panel panel)
                {
                    panel.Tag = normal;
                    panel.Invalidate();
                }
            };

            return p;
        }

        /// <summary>
        /// Button titles are 18 pt bold white, centred within the label's bounds.
        /// </summary>
        private Label VipButonBaslik(string text)
        {
            return new Label
            {
                Text = text,
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 18, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false
            };
        }

        /// <summary>
        /// Subtitles are smaller 10.5 pt regular text in light grey, centred beneath the title.
        /// </summary>
        private Label VipButonAlt(string text)
        {
            return new Label
            {
                Text = text,
                ForeColor = Color.FromArgb(230, 230, 230),
                BackColor = Color.Transparent,
                Font = new Font("Segoe UI", 10.5f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false
            };
        }
    }
    }
