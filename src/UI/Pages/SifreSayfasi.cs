using System.Drawing;
using System.Windows.Forms;

namespace EduLock.UI.Pages
{
    /// <summary>
    /// Acil Çıkış ve Yönetici Girişi için şifre sorulan küçük sayfa.
    /// </summary>
    public class SifreSayfasi : Form
    {
        private readonly TextBox txtSifre;

        /// <summary>
        /// The constructor is private, so the dialog can only be shown through SifreSor.
        /// </summary>
        private SifreSayfasi(string baslik, string aciklama)
        {
            Text = baslik;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // TopMost keeps the dialog above other windows while it waits for input.
            TopMost = true;
            BackColor = Color.FromArgb(8, 22, 72);
            ClientSize = new Size(420, 190);

            Label lblAciklama = new Label
            {
                Text = aciklama,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 12f, FontStyle.Bold),
                Bounds = new Rectangle(24, 18, 372, 40)
            };

            txtSifre = new TextBox
            {
                UseSystemPasswordChar = true,
                Font = new Font("Segoe UI", 14f),
                Bounds = new Rectangle(24, 66, 372, 34)
            };

            // Setting DialogResult on each button makes a click close the modal dialog with that
            // result.
            Button btnGiris = new Button { Text = "Giriş", DialogResult = DialogResult.OK, Bounds = new Rectangle(196, 128, 96, 40), BackColor = Color.FromArgb(0, 125, 70), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            Button btnIptal = new Button { Text = "İptal", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(300, 128, 96, 40), BackColor = Color.FromArgb(135, 10, 35), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };

            Controls.AddRange(new Control[] { lblAciklama, txtSifre, btnGiris, btnIptal });
            // Enter presses Giriş and Esc presses İptal.
            AcceptButton = btnGiris;
            CancelButton = btnIptal;
        }

        /// <summary>
        /// Girilen şifreyi döner; vazgeçilirse null.
        /// </summary>
        public static string? SifreSor(IWin32Window sahip, string baslik, string aciklama)
        {
            using SifreSayfasi sayfa = new SifreSayfasi(baslik, aciklama);
            // The text is read before using disposes the form. An empty entry confirmed with Giriş
            // returns an empty string, while İptal, Esc or closing the window returns null.
            return sayfa.ShowDialog(sahip) == DialogResult.OK ? sayfa.txtSifre.Text : null;
        }
    }
}
