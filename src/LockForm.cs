/*
 * Lays out and paints the main lock card on the form. VipKilidiYerlesimGuncelle runs
 * CozunurlukOlceginiHesapla first and then sets every size and position from S(...) values. It
 * places a header, a three-row status card, a system band, a security/class panel and three
 * buttons inside vipAnaKart, and ends by fixing the z-order. Four Paint handlers draw the rounded
 * gradient backgrounds for the main card, the status card, the lesson card and the system label.
 * The last of these also draws a tick icon and a fixed status line. The status card's row height
 * is computed in both layout and paint, so the divider lines only match the label rows while the
 * two formulas stay in step.
 */
using System;
using System.Drawing;
using System.Management;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text.Json;
using System.Windows.Forms;
using Microsoft.Win32;
using QRCoder;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace EduLock
{
    public partial class LockForm : Form
    {
        /// <summary>
        /// Returns at once when vipAnaKart is null. Past that check, the status card, the header
        /// labels, the three buttons and their labels are used without null checks, so they must
        /// already exist. The system band, lesson controls, security panel and icons are each
        /// checked.
        /// </summary>
        private void VipKilidiYerlesimGuncelle()
        {
            if (vipAnaKart is null) return;

            // Both calls run before any bounds are computed, so every S(...) value and the
            // uiOffsetX/uiOffsetY origin below are read after them.
            CozunurlukOlceginiHesapla();
            KurulumBilgileriniEkranaYansit();

            // Math.Max(1, …) keeps the card at least one pixel wide and high even if S returns
            // zero or less.
            int cardW = Math.Max(1, S(1380));
            int cardH = Math.Max(1, S(790));
            int cardX = uiOffsetX;
            int cardY = uiOffsetY;

            vipAnaKart.SetBounds(cardX, cardY, cardW, cardH);
            // With S(x)=x the lock icon spans x 70–345, so the title column starting at 430 leaves
            // an 85-pixel gap beside it.
            vipKilitIkon.SetBounds(S(70), S(70), S(275), S(275));

            lblVipBaslik.TextAlign = ContentAlignment.MiddleLeft;
            lblVipAciklama.TextAlign = ContentAlignment.MiddleLeft;
            lblVipAltNot.TextAlign = ContentAlignment.MiddleLeft;

            // Başlık alanı kilit ikonu ile çakışmasın: başlık alanı sağa alındı.
            lblVipBaslik.SetBounds(S(430), S(58), S(520), S(78));
            lblVipAciklama.SetBounds(S(430), S(132), S(650), S(42));
            lblVipAltNot.SetBounds(S(430), S(172), S(650), S(34));

            LabelFontSigdir(lblVipBaslik, 31f, FontStyle.Bold, 18);
            LabelFontSigdir(lblVipAciklama, 13f, FontStyle.Regular, 9);
            LabelFontSigdir(lblVipAltNot, 11f, FontStyle.Italic, 8);

            // Durum kartı: ağ/cihaz/sonraki açılış bilgileri tek bakışta
            // görülebilsin diye geniş ve 3 satırlı sabit panel.
            vipDurumKart.SetBounds(S(430), S(225), S(850), S(175));

            int padY = S(8);
            // Each of the three rows gets a third of the card height after removing S(16) of
            // padding, with a floor of S(44). For example, with S(x)=x: (175−16)/3 = 53, giving
            // rows at y 8, 61 and 114, and the last row ends at 167 inside the 175-high card.
            int rowH = Math.Max(S(44), (vipDurumKart.Height - S(16)) / 3);
            int col1X = S(36);
            int col1W = S(300);
            int col2Right = S(500);
            // The right column fills the card up to S(28) from its right edge but never drops
            // below S(250). With S(x)=x: 850−500−28 = 322.
            int col2W = Math.Max(S(250), vipDurumKart.Width - col2Right - S(28));

            // VipDurumKart_Paint recomputes these row lines as S(8)+rowH with a floor of 1 instead
            // of S(44). Change both formulas together, or the dividers will drift off the row
            // boundaries.
            int r1 = padY;
            int r2 = padY + rowH;
            int r3 = padY + rowH * 2;

            lblVipAgSol.SetBounds(col1X, r1, col1W, rowH);
            lblVipAgSag.SetBounds(col2Right, r1, col2W, rowH);
            lblVipCihazSol.SetBounds(col1X, r2, col1W, rowH);
            lblVipCihazSag.SetBounds(col2Right, r2, col2W, rowH);
            lblVipSonSol.SetBounds(col1X, r3, col1W, rowH);
            lblVipSonSag.SetBounds(col2Right, r3, col2W, rowH);

            lblVipAgSol.TextAlign = ContentAlignment.MiddleLeft;
            lblVipAgSag.TextAlign = ContentAlignment.MiddleLeft;
            lblVipCihazSol.TextAlign = ContentAlignment.MiddleLeft;
            lblVipCihazSag.TextAlign = ContentAlignment.MiddleLeft;
            lblVipSonSol.TextAlign = ContentAlignment.MiddleLeft;
            lblVipSonSag.TextAlign = ContentAlignment.MiddleLeft;

            LabelFontSigdir(lblVipAgSol, 12.5f, FontStyle.Regular, 8);
            LabelFontSigdir(lblVipAgSag, 12.5f, FontStyle.Bold, 8);
            LabelFontSigdir(lblVipCihazSol, 12.5f, FontStyle.Regular, 8);
            LabelFontSigdir(lblVipCihazSag, 12.5f, FontStyle.Bold, 8);
            LabelFontSigdir(lblVipSonSol, 12.5f, FontStyle.Regular, 8);
            LabelFontSigdir(lblVipSonSag, 12.5f, FontStyle.Bold, 8);

            // Sistem bandı: durum kartının hemen altında, görünür şekilde.
            if (lblVipSistem != null)
            {
                lblVipSistem.Visible = true;
                lblVipSistem.Enabled = true;
                // The band matches the status card's left edge and width and sits S(18) below it.
                // With S(x)=x that is top 225+175+18 = 418 and bottom 476, and the guard panel
                // below is positioned from that bottom.
                lblVipSistem.SetBounds(vipDurumKart.Left, vipDurumKart.Bottom + S(18), vipDurumKart.Width, S(58));
            }

            // The lesson card and every lesson label are hidden, and the card is sent to the back.
            // Each is null-checked, so layout still runs when they were never created.
            if (vipDersKart != null)
            {
                vipDersKart.Visible = false;
                vipDersKart.Enabled = false;
                vipDersKart.SendToBack();
            }
            if (vipDersIkon != null) vipDersIkon.Visible = false;
            if (lblVipDersBaslik != null) lblVipDersBaslik.Visible = false;
            if (lblVipDersSaat != null) lblVipDersSaat.Visible = false;
            if (lblVipOgretmen != null) lblVipOgretmen.Visible = false;
            if (lblVipSinif != null) lblVipSinif.Visible = false;

            // Alt buton alanı: teknik bilgiler yukarı alındığı için burası büyütüldü.
            int btnW = S(409);
            int btnH = S(92);
            int btnGap = S(28);
            int btnX = S(48);
            // The button row sits S(34) above the card bottom but no higher than S(620). With
            // S(x)=x: 790−92−34 = 664, which is at least 620, so 664 is kept.
            int btnY = cardH - btnH - S(34);
            if (btnY < S(620)) btnY = S(620);

            int guardH = S(148);
            // The guard panel first aims to end S(24) above the buttons, then is pushed down to at
            // least S(22) below the system band. With S(x)=x: 664−148−24 = 492, but the band
            // bottom is 476 and 476+22 = 498, so guardY becomes 498.
            int guardY = btnY - guardH - S(24);
            if (lblVipSistem != null && guardY < lblVipSistem.Bottom + S(22)) guardY = lblVipSistem.Bottom + S(22);
            // If the panel would come within S(14) of the buttons, its height is cut to fit, but
            // not below S(122), so a tight layout can still overlap. In the example 498+148 = 646,
            // which does not pass 664−14 = 650, so the height stays 148.
            if (guardY + guardH > btnY - S(14)) guardH = Math.Max(S(122), btnY - guardY - S(14));

            if (vipGuvenlikSinifPanel != null)
            {
                vipGuvenlikSinifPanel.Visible = true;
                vipGuvenlikSinifPanel.Enabled = true;
                vipGuvenlikSinifPanel.SetBounds(S(80), guardY, S(1220), guardH);

                // Both icon labels take their height from guardH, so they shrink along with the
                // panel. The security block uses x 35–495 and the class block starts at S(660).
                lblGuvenlikIkon.SetBounds(S(35), S(12), S(105), guardH - S(24));
                lblGuvenlikBaslik.SetBounds(S(155), S(22), S(380), S(46));
                lblGuvenlikYetkiliBaslik.SetBounds(S(165), S(68), S(190), S(28));
                lblGuvenlikYetkili.SetBounds(S(165), S(98), S(330), S(42));

                lblSinifIkon.SetBounds(S(660), S(14), S(105), guardH - S(28));
                lblSinifBaslik.SetBounds(S(790), S(22), S(270), S(46));
                lblSinifAdi.SetBounds(S(790), S(72), S(330), S(62));

                // Güven dili için biraz sakin, fakat sınıf adı okunur olsun.
                lblGuvenlikIkon.Font = FS(40f, FontStyle.Bold);
                LabelFontSigdir(lblGuvenlikBaslik, 17f, FontStyle.Bold, 10);
                LabelFontSigdir(lblGuvenlikYetkiliBaslik, 10f, FontStyle.Regular, 8);
                LabelFontSigdir(lblGuvenlikYetkili, 13f, FontStyle.Bold, 9);

                lblSinifIkon.Font = FS(40f, FontStyle.Bold);
                LabelFontSigdir(lblSinifBaslik, 17f, FontStyle.Bold, 10);
                LabelFontSigdir(lblSinifAdi, 24f, FontStyle.Bold, 14);
            }

            // The buttons are spaced by width plus gap. With S(x)=x the left edges are 48, 485 and
            // 922, and the last button ends at 1331 inside the 1380-wide card.
            vipButonAcil.SetBounds(btnX, btnY, btnW, btnH);
            vipButonQr.SetBounds(btnX + btnW + btnGap, btnY, btnW, btnH);
            vipButonYonetici.SetBounds(btnX + (btnW + btnGap) * 2, btnY, btnW, btnH);

            if (picAcil != null)
            {
                // SetBounds here is relative to each picture's own parent, so the same S(15),
                // S(14) offset places all three icons alike.
                int ic = S(62);
                picAcil.SetBounds(S(15), S(14), ic, ic);
            }

            if (picQr != null)
            {
                int ic = S(62);
                picQr.SetBounds(S(15), S(14), ic, ic);
            }

            if (picAdmin != null)
            {
                int ic = S(62);
                picAdmin.SetBounds(S(15), S(14), ic, ic);
            }

            int textX = S(85);
            // Caption text starts at S(85), just right of the icon's right edge at S(15)+S(62) =
            // S(77), and stops S(12) short of the button's right side. With S(x)=x: 409−85−12 =
            // 312.
            int textW = btnW - textX - S(12);

            lblVipAcilBaslik.SetBounds(textX, S(12), textW, S(46));
            lblVipAcilAlt.SetBounds(textX, S(52), textW, S(32));

            lblVipQrBaslik.SetBounds(textX, S(12), textW, S(46));
            lblVipQrAlt.SetBounds(textX, S(52), textW, S(32));

            lblVipYoneticiBaslik.SetBounds(textX, S(12), textW, S(46));
            lblVipYoneticiAlt.SetBounds(textX, S(52), textW, S(32));

            LabelFontSigdir(lblVipAcilBaslik, 16f, FontStyle.Bold, 10);
            LabelFontSigdir(lblVipAcilAlt, 9.5f, FontStyle.Regular, 7);
            LabelFontSigdir(lblVipQrBaslik, 16f, FontStyle.Bold, 10);
            LabelFontSigdir(lblVipQrAlt, 9.5f, FontStyle.Regular, 7);
            LabelFontSigdir(lblVipYoneticiBaslik, 16f, FontStyle.Bold, 10);
            LabelFontSigdir(lblVipYoneticiAlt, 9.5f, FontStyle.Regular, 7);

            // BringToFront puts a control in front of its current siblings, so the call order sets
            // stacking. Buttons come first, then the pictures, then the caption labels.
            vipButonAcil.BringToFront();
            vipButonQr.BringToFront();
            vipButonYonetici.BringToFront();

            picAcil?.BringToFront();
            picQr?.BringToFront();
            picAdmin?.BringToFront();

            lblVipAcilBaslik.BringToFront();
            lblVipAcilAlt.BringToFront();
            lblVipQrBaslik.BringToFront();
            lblVipQrAlt.BringToFront();
            lblVipYoneticiBaslik.BringToFront();
            lblVipYoneticiAlt.BringToFront();

            // Duyuru — kart binmesin diye en son en öne
            if (panelUstDuyuru != null) panelUstDuyuru.BringToFront();
        }

        /// <summary>
        /// Like the layout method, this handler does nothing when vipAnaKart is null.
        /// </summary>
        private void VipAnaKart_Paint(object? sender, PaintEventArgs e)
        {
            if (vipAnaKart is null) return;

            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            // The card body is inset S(7) on each side and shrunk by S(15) overall, leaving a
            // margin for the glow strokes drawn around it.
            Rectangle r = new Rectangle(S(7), S(7), Math.Max(1, vipAnaKart.Width - S(15)), Math.Max(1, vipAnaKart.Height - S(15)));

            // The loop runs for i = 12, 10, 8, 6 and 4, drawing wide faint strokes first and
            // narrower, stronger ones on top. Inset is S(i/2), pen width S(i) and alpha max(8,
            // 42−2i), giving alphas 18, 22, 26, 30 and 34. When i % 4 == 0 (12, 8, 4) the colour
            // is (0,185,255); for 10 and 6 it is (95,85,255).
            for (int i = 12; i >= 4; i -= 2)
            {
                int expand = S(i / 2);
                Rectangle glow = new Rectangle(r.X + expand, r.Y + expand, Math.Max(1, r.Width - expand * 2), Math.Max(1, r.Height - expand * 2));
                using (var glowYol = YuvarlakDikdortgen(glow, S(32)))
                using (var glowKalem = new Pen(Color.FromArgb(Math.Max(8, 42 - i * 2), i % 4 == 0 ? 0 : 95, i % 4 == 0 ? 185 : 85, 255), Math.Max(1, S(i))))
                {
                    g.DrawPath(glowKalem, glowYol);
                }
            }

            // The 90° gradient runs top to bottom, from a dark navy at alpha 247 to a darker one
            // at 252, and is drawn before the cyan border so the border stays visible.
            using (var path = YuvarlakDikdortgen(r, S(32)))
            using (var bg = new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.FromArgb(247, 7, 25, 68), Color.FromArgb(252, 2, 8, 27), 90f))
            using (var border = new Pen(Color.FromArgb(225, 42, 185, 255), Math.Max(1, S(2))))
            {
                g.FillPath(bg, path);
                g.DrawPath(border, path);
            }

            // The second outline sits S(14) inside the body with a smaller radius, S(26) against
            // S(32), so the two curves stay roughly parallel.
            Rectangle innerR = Rectangle.Inflate(r, -S(14), -S(14));
            using (var innerPath = YuvarlakDikdortgen(innerR, S(26)))
            using (var innerBorder = new Pen(Color.FromArgb(75, 155, 90, 255), Math.Max(1, S(1))))
            {
                g.DrawPath(innerBorder, innerPath);
            }

            // The top sheen is S(86) tall, and its white alpha fades from 34 to 0 downward.
            Rectangle topR = new Rectangle(r.X + S(22), r.Y + S(16), r.Width - S(44), S(86));
            using (var topPath = YuvarlakDikdortgen(topR, S(22)))
            using (var topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(topR, Color.FromArgb(34, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), 90f))
            {
                g.FillPath(topBrush, topPath);
            }

            // The bottom band ends S(43) above the body's bottom (135−92) and uses a left-to-right
            // gradient with the 0° angle.
            Rectangle bottomR = new Rectangle(r.X + S(32), r.Bottom - S(135), r.Width - S(64), S(92));
            using (var bottomPath = YuvarlakDikdortgen(bottomR, S(28)))
            using (var bottomBrush = new System.Drawing.Drawing2D.LinearGradientBrush(bottomR, Color.FromArgb(0, 80, 0, 200), Color.FromArgb(25, 0, 120, 255), 0f))
            {
                g.FillPath(bottomBrush, bottomPath);
            }
        }

        private void VipDurumKart_Paint(object? sender, PaintEventArgs e)
        {
            if (vipDurumKart is null) return;

            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The body is inset S(2) and shrunk by S(5) so the S(1) border is not clipped at the
            // control edge.
            Rectangle r = new Rectangle(S(2), S(2), Math.Max(1, vipDurumKart.Width - S(5)), Math.Max(1, vipDurumKart.Height - S(5)));

            using (var path = YuvarlakDikdortgen(r, S(18)))
            using (var bg = new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.FromArgb(232, 4, 18, 45), Color.FromArgb(242, 2, 8, 25), 90f))
            using (var border = new Pen(Color.FromArgb(145, 70, 150, 240), Math.Max(1, S(1))))
            {
                g.FillPath(bg, path);
                g.DrawPath(border, path);
            }

            // The tinted backdrop starts at S(470), behind the right-hand value labels that begin
            // at S(500), and keeps S(14) clear on the right.
            Rectangle metaR = new Rectangle(S(470), S(10), Math.Max(1, vipDurumKart.Width - S(484)), Math.Max(1, vipDurumKart.Height - S(20)));
            using (var metaPath = YuvarlakDikdortgen(metaR, S(14)))
            using (var metaBg = new System.Drawing.Drawing2D.LinearGradientBrush(metaR, Color.FromArgb(30, 0, 100, 210), Color.FromArgb(8, 100, 40, 190), 0f))
            {
                g.FillPath(metaBg, metaPath);
            }

            int rowH = Math.Max(1, (vipDurumKart.Height - S(16)) / 3);
            int line1 = S(8) + rowH;
            int line2 = S(8) + rowH * 2;

            using (var divider = new Pen(Color.FromArgb(72, 120, 175, 235), Math.Max(1, S(1))))
            {
                g.DrawLine(divider, S(28), line1, vipDurumKart.Width - S(28), line1);
                g.DrawLine(divider, S(28), line2, vipDurumKart.Width - S(28), line2);
            }

            using (var divider2 = new Pen(Color.FromArgb(46, 95, 145, 215), Math.Max(1, S(1))))
            {
                // The vertical divider at S(455) sits between the left labels (ending at S(336))
                // and the backdrop starting at S(470).
                g.DrawLine(divider2, S(455), S(20), S(455), vipDurumKart.Height - S(20));
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one uses literal pixel values instead of S(...) and
        /// reads vipDersKart without a null check. The rectangle is one pixel smaller so the
        /// border's right and bottom edges are drawn inside the control.
        /// </summary>
        private void VipDersKart_Paint(object? sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Rectangle r = new Rectangle(0, 0, vipDersKart.Width - 1, vipDersKart.Height - 1);

            using (var path = YuvarlakDikdortgen(r, 16))
            using (var bg = new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.FromArgb(95, 18, 22, 62), Color.FromArgb(115, 12, 14, 42), 90f))
            using (var border = new Pen(Color.FromArgb(95, 170, 200, 255)))
            {
                g.FillPath(bg, path);
                g.DrawPath(border, path);
            }

            // İkon ve ders bilgileri arasına ince düzgün ayraç
            using (var divider = new Pen(Color.FromArgb(80, 170, 180, 255)))
            {
                g.DrawLine(divider, 212, 16, 212, vipDersKart.Height - 16);
            }
        }

        private void LblVipSistem_Paint(object? sender, PaintEventArgs e)
        {
            // Any sender that is not a Label is ignored.
            var lbl = sender as Label;
            if (lbl is null) return;

            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            Rectangle r = new Rectangle(S(2), S(2), Math.Max(1, lbl.Width - S(5)), Math.Max(1, lbl.Height - S(5)));
            using (var path = YuvarlakDikdortgen(r, S(18)))
            using (var bg = new System.Drawing.Drawing2D.LinearGradientBrush(r,
                Color.FromArgb(245, 4, 92, 51),
                Color.FromArgb(250, 10, 188, 84),
                0f))
            using (var border = new Pen(Color.FromArgb(235, 60, 255, 130), Math.Max(1, S(2))))
            {
                g.FillPath(bg, path);
                g.DrawPath(border, path);
            }

            // The glass highlight covers the top third of the band, at least S(8) tall, and stays
            // S(10) in from each side.
            Rectangle contentR = new Rectangle(r.X + S(10), r.Y + S(5), r.Width - S(20), Math.Max(S(8), r.Height / 3));
            using (var glassPath = YuvarlakDikdortgen(contentR, S(12)))
            using (var glass = new SolidBrush(Color.FromArgb(28, 255, 255, 255)))
            {
                g.FillPath(glass, glassPath);
            }

            // İkon dairesi + beyaz tik: sol tarafta kullanıcıya sistemin kilitli olduğunu hemen hissettirir.
            int iconSize = Math.Max(S(34), Math.Min(S(46), lbl.Height - S(14)));
            int iconX = S(24);
            int iconY = (lbl.Height - iconSize) / 2;
            Rectangle iconR = new Rectangle(iconX, iconY, iconSize, iconSize);
            using (var iconBg = new SolidBrush(Color.FromArgb(42, 255, 255, 255)))
            using (var iconPen = new Pen(Color.FromArgb(235, 230, 255, 235), Math.Max(2, S(2))))
            {
                g.FillEllipse(iconBg, iconR);
                g.DrawEllipse(iconPen, iconR);
                // The tick pen grows with the icon but is at least 3 wide. With a 44 icon, 44/10 =
                // 4.
                using var check = new Pen(Color.White, Math.Max(3, iconSize / 10))
                {
                    StartCap = System.Drawing.Drawing2D.LineCap.Round,
                    EndCap = System.Drawing.Drawing2D.LineCap.Round
                };
                // The tick's three points are fixed fractions of the icon box, so the mark scales
                // with iconSize: down-right from (24%, 53%) to (43%, 70%), then up to (77%, 30%).
                var p1 = new PointF(iconR.Left + iconR.Width * 0.24f, iconR.Top + iconR.Height * 0.53f);
                var p2 = new PointF(iconR.Left + iconR.Width * 0.43f, iconR.Top + iconR.Height * 0.70f);
                var p3 = new PointF(iconR.Left + iconR.Width * 0.77f, iconR.Top + iconR.Height * 0.30f);
                g.DrawLine(check, p1, p2);
                g.DrawLine(check, p2, p3);
            }

            using (var font = FS(16.5f, FontStyle.Bold))
            using (var textBrush = new SolidBrush(Color.White))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                // The text is centred in a box starting at S(90), clear of the icon. It leaves
                // S(140) of the width unused, so it stays off the icon on the left and keeps a
                // margin on the right.
                g.DrawString("Sistem Durumu: Kilit Aktif", font, textBrush, new RectangleF(S(90), 0, Math.Max(1, lbl.Width - S(140)), lbl.Height), format);
            }
        }
    }
}
