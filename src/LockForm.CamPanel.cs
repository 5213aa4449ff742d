/*
 * Builds the frosted-glass panel that the lock form shows. CamPanelOlustur creates camPanel and
 * all its labels, the status card and the QR area once, setting only their text, colours and
 * fonts; it gives none of them a Location or Size. CamPanel_Paint then draws the panel's
 * translucent rounded background, highlight bands, border and separator line from the panel's
 * current size. The status, device, admin, system and announcement texts are copied from form
 * fields when the controls are created.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Win32;
using QRCoder;
using System.Windows.Forms;

namespace EduLock
{
    public partial class LockForm : Form
    {
        // --- ANA PANELI VE ICINDEKILERI OLUSTUR ---
        private void CamPanelOlustur()
        {
            // Repeat calls return early and keep the existing controls, so the field values below
            // are read only on the first call; later changes to agDurumu, cihazAdi and the other
            // fields must be written to the labels directly.
            if (camPanel != null) return;

            camPanel = new Panel();
            // A transparent back colour lets the form show through, so the semi-transparent fills
            // in CamPanel_Paint give the glass look.
            camPanel.BackColor = Color.Transparent;
            // The handler reads camPanel.Width and Height on every paint, so the drawing follows
            // whatever size the panel is given.
            camPanel.Paint += CamPanel_Paint;
            this.Controls.Add(camPanel);

            // Logo
            picLogo = new PictureBox();
            picLogo.BackColor = Color.Transparent;
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            // The logo starts hidden; the label below has no Visible setting, so it shows by
            // default as the placeholder.
            picLogo.Visible = false;
            camPanel.Controls.Add(picLogo);

            lblLogoYedekYazi = new Label();
            lblLogoYedekYazi.Text = "OKUL\r\nLOGOSU";
            lblLogoYedekYazi.ForeColor = Color.White;
            // An alpha of 160 out of 255 makes the placeholder about 63% opaque over the glass.
            lblLogoYedekYazi.BackColor = Color.FromArgb(160, 120, 170, 235);
            lblLogoYedekYazi.Font = new Font("Segoe UI", 14, FontStyle.Bold);
            lblLogoYedekYazi.TextAlign = ContentAlignment.MiddleCenter;
            camPanel.Controls.Add(lblLogoYedekYazi);

            // Sol taraf metinleri
            lblPanelBaslik = new Label();
            lblPanelBaslik.Text = "Tahta Kilitli";
            lblPanelBaslik.ForeColor = Color.FromArgb(20, 35, 75);
            lblPanelBaslik.BackColor = Color.Transparent;
            lblPanelBaslik.Font = new Font("Segoe UI", 30, FontStyle.Bold);
            lblPanelBaslik.TextAlign = ContentAlignment.MiddleLeft;
            // With AutoSize off, the label keeps the size it is given and its text wraps or is cut
            // inside that box rather than resizing it.
            lblPanelBaslik.AutoSize = false;
            camPanel.Controls.Add(lblPanelBaslik);

            lblPanelAciklama = new Label();
            lblPanelAciklama.Text = "Bu akıllı tahta şu anda kilitli\r\ndurumdadır.";
            lblPanelAciklama.ForeColor = Color.FromArgb(55, 65, 85);
            lblPanelAciklama.BackColor = Color.Transparent;
            lblPanelAciklama.Font = new Font("Segoe UI", 12, FontStyle.Regular);
            lblPanelAciklama.TextAlign = ContentAlignment.TopLeft;
            lblPanelAciklama.AutoSize = false;
            camPanel.Controls.Add(lblPanelAciklama);

            lblAltNot = new Label();
            lblAltNot.Text = "Yetkisiz kullanım kayıt altına alınabilir.";
            lblAltNot.ForeColor = Color.FromArgb(110, 110, 110);
            lblAltNot.BackColor = Color.Transparent;
            lblAltNot.Font = new Font("Segoe UI", 10, FontStyle.Italic);
            lblAltNot.TextAlign = ContentAlignment.MiddleLeft;
            lblAltNot.AutoSize = false;
            camPanel.Controls.Add(lblAltNot);

            // Durum kutusu: Ag Durumu / Cihaz Adi / Son Yonetici.
            durumKartPanel = new Panel();
            durumKartPanel.BackColor = Color.FromArgb(185, 78, 92, 126);
            durumKartPanel.BorderStyle = BorderStyle.None;
            camPanel.Controls.Add(durumKartPanel);

            Color mavi = Color.FromArgb(185, 78, 92, 126);

            lblAgDurumuBaslik = new Label();
            lblAgDurumuBaslik.Text = "Ağ Durumu"; lblAgDurumuBaslik.ForeColor = Color.White;
            lblAgDurumuBaslik.BackColor = mavi; lblAgDurumuBaslik.Font = new Font("Segoe UI", 11, FontStyle.Regular);
            lblAgDurumuBaslik.TextAlign = ContentAlignment.MiddleLeft; lblAgDurumuBaslik.AutoSize = false;
            durumKartPanel.Controls.Add(lblAgDurumuBaslik);

            lblAgDurumuDeger = new Label();
            // The value colour is always LightGreen, whatever text agDurumu holds.
            lblAgDurumuDeger.Text = agDurumu; lblAgDurumuDeger.ForeColor = Color.LightGreen;
            lblAgDurumuDeger.BackColor = mavi; lblAgDurumuDeger.Font = new Font("Segoe UI", 11, FontStyle.Bold);
            lblAgDurumuDeger.TextAlign = ContentAlignment.MiddleLeft; lblAgDurumuDeger.AutoSize = false;
            durumKartPanel.Controls.Add(lblAgDurumuDeger);

            lblCihazAdiBaslik = new Label();
            lblCihazAdiBaslik.Text = "Cihaz Adı"; lblCihazAdiBaslik.ForeColor = Color.White;
            lblCihazAdiBaslik.BackColor = mavi; lblCihazAdiBaslik.Font = new Font("Segoe UI", 11, FontStyle.Regular);
            lblCihazAdiBaslik.TextAlign = ContentAlignment.MiddleLeft; lblCihazAdiBaslik.AutoSize = false;
            durumKartPanel.Controls.Add(lblCihazAdiBaslik);

            lblCihazAdiDeger = new Label();
            lblCihazAdiDeger.Text = cihazAdi; lblCihazAdiDeger.ForeColor = Color.White;
            lblCihazAdiDeger.BackColor = mavi; lblCihazAdiDeger.Font = new Font("Segoe UI", 11, FontStyle.Bold);
            lblCihazAdiDeger.TextAlign = ContentAlignment.MiddleLeft; lblCihazAdiDeger.AutoSize = false;
            durumKartPanel.Controls.Add(lblCihazAdiDeger);

            lblSonErisimBaslik = new Label();
            lblSonErisimBaslik.Text = "Son Yönetici"; lblSonErisimBaslik.ForeColor = Color.White;
            lblSonErisimBaslik.BackColor = mavi; lblSonErisimBaslik.Font = new Font("Segoe UI", 11, FontStyle.Regular);
            lblSonErisimBaslik.TextAlign = ContentAlignment.MiddleLeft; lblSonErisimBaslik.AutoSize = false;
            durumKartPanel.Controls.Add(lblSonErisimBaslik);

            lblSonErisimDeger = new Label();
            // Gold sets the last admin value apart from the white device name above.
            lblSonErisimDeger.Text = sonYoneticiErisimi; lblSonErisimDeger.ForeColor = Color.Gold;
            lblSonErisimDeger.BackColor = mavi; lblSonErisimDeger.Font = new Font("Segoe UI", 11, FontStyle.Bold);
            lblSonErisimDeger.TextAlign = ContentAlignment.MiddleLeft; lblSonErisimDeger.AutoSize = false;
            durumKartPanel.Controls.Add(lblSonErisimDeger);


            // QR Paneli
            qrPanel = new Panel();
            qrPanel.BackColor = Color.White;
            qrPanel.Cursor = Cursors.Hand;
            qrPanel.Paint += QrPanel_Paint;
            qrPanel.Click += QrPanel_Click;
            camPanel.Controls.Add(qrPanel);

            // The QR title and description are children of camPanel, not qrPanel, so they are
            // placed in camPanel's coordinates next to the QR box.
            lblQRBaslik = new Label();
            lblQRBaslik.Text = "QR ile Yetkili Giriş";
            lblQRBaslik.ForeColor = Color.FromArgb(28, 45, 78);
            lblQRBaslik.BackColor = Color.Transparent;
            lblQRBaslik.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
            lblQRBaslik.TextAlign = ContentAlignment.MiddleCenter;
            lblQRBaslik.AutoSize = false;
            camPanel.Controls.Add(lblQRBaslik);

            lblQRAciklama = new Label();
            lblQRAciklama.Text = "Yetkili cihaz ile\r\nQR okutun";
            lblQRAciklama.ForeColor = Color.FromArgb(90, 95, 105);
            lblQRAciklama.BackColor = Color.Transparent;
            lblQRAciklama.Font = new Font("Segoe UI", 9.5f, FontStyle.Regular);
            lblQRAciklama.TextAlign = ContentAlignment.MiddleCenter;
            lblQRAciklama.AutoSize = false;
            camPanel.Controls.Add(lblQRAciklama);

            // Durum Yazisi
            lblSistemDurumu = new Label();
            lblSistemDurumu.Text = sistemDurumu;
            // Alpha 125 gives a half-transparent band behind the system status text.
            lblSistemDurumu.BackColor = Color.FromArgb(125, 120, 145, 100);
            lblSistemDurumu.ForeColor = Color.White;
            lblSistemDurumu.Font = new Font("Segoe UI", 11, FontStyle.Bold);
            lblSistemDurumu.TextAlign = ContentAlignment.MiddleCenter;
            lblSistemDurumu.AutoSize = false;
            camPanel.Controls.Add(lblSistemDurumu);

            // Duyuru satiri varsayilan gizli.
            lblDuyuru = new Label();
            lblDuyuru.Text = duyuruMetni;
            lblDuyuru.ForeColor = Color.White;
            lblDuyuru.BackColor = Color.FromArgb(80, 30, 30, 30);
            lblDuyuru.Font = new Font("Segoe UI", 11, FontStyle.Bold);
            lblDuyuru.TextAlign = ContentAlignment.MiddleCenter;
            // The announcement stays hidden until other code sets Visible; its text is still set
            // now from duyuruMetni.
            lblDuyuru.Visible = false;
            camPanel.Controls.Add(lblDuyuru);
        }

        private void CamPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Subtracting 1 keeps the 2 px border's right and bottom edges inside the client area.
            // For example, a 600×400 panel gives a rectangle from 0,0 with size 599×399.
            Rectangle rect = new Rectangle(0, 0, camPanel.Width - 1, camPanel.Height - 1);
            // The same path p is used for the background fill and for both border strokes, so the
            // fill and the outline share one shape.
            using (GraphicsPath p = YuvarlakDikdortgen(rect, 34))
            {
                // The 90° angle makes the gradient vertical: white at alpha 195 at the top fading
                // to alpha 95 at the bottom.
                using (LinearGradientBrush gb = new LinearGradientBrush(rect, Color.FromArgb(195, 255, 255, 255), Color.FromArgb(95, 255, 255, 255), 90f))
                    g.FillPath(gb, p);

                // The top highlight is inset 14 px on each side and 12 px from the top, with a
                // fixed height of 95. A 600 px wide panel gets a band 572 px wide.
                Rectangle r1 = new Rectangle(14, 12, camPanel.Width - 28, 95);
                using (GraphicsPath g1 = YuvarlakDikdortgen(r1, 24))
                using (LinearGradientBrush b1 = new LinearGradientBrush(r1, Color.FromArgb(90, 255, 255, 255), Color.FromArgb(10, 255, 255, 255), 90f))
                    g.FillPath(b1, g1);

                // The bottom band starts 120 px above the bottom edge and is 80 px tall, so it
                // ends 40 px above the bottom, with 18 px side margins. On a panel shorter than
                // 120 px it starts above the top edge.
                Rectangle r2 = new Rectangle(18, camPanel.Height - 120, camPanel.Width - 36, 80);
                using (GraphicsPath g2 = YuvarlakDikdortgen(r2, 22))
                using (LinearGradientBrush b2 = new LinearGradientBrush(r2, Color.FromArgb(18, 90, 120, 170), Color.FromArgb(4, 90, 120, 170), 90f))
                    g.FillPath(b2, g2);

                // The 8 px glow is drawn after the 2 px white border and lies over it. Half of its
                // stroke falls outside the rectangle and is clipped at the panel edge.
                using (Pen beyaz = new Pen(Color.FromArgb(220, 255, 255, 255), 2f)) g.DrawPath(beyaz, p);
                using (Pen glow = new Pen(Color.FromArgb(40, 255, 255, 255), 8f)) g.DrawPath(glow, p);
                using (Pen ayrac = new Pen(Color.FromArgb(45, 255, 255, 255), 1f))
                    g.DrawLine(ayrac, 225, 205, camPanel.Width - 40, 205);
            }
        }

    }
}
