namespace EduLock
{
    partial class LockForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerSaat = new System.Windows.Forms.Timer(this.components);
            this.panelUstBar = new System.Windows.Forms.Panel();
            this.lblMarka = new System.Windows.Forms.Label();
            this.lblKolejAdi = new System.Windows.Forms.Label();
            this.lblSaat = new System.Windows.Forms.Label();
            this.lblTarih = new System.Windows.Forms.Label();
            this.panelAltBar = new System.Windows.Forms.Panel();
            this.lblSonrakiDers = new System.Windows.Forms.Label();
            this.btnYoneticiErisimi = new System.Windows.Forms.Button();
            this.panelOrta = new System.Windows.Forms.Panel();
            this.btnBilgilendirme = new System.Windows.Forms.Button();
            this.btnYetkiliAcma = new System.Windows.Forms.Button();
            this.panelUstBar.SuspendLayout();
            this.panelAltBar.SuspendLayout();
            this.panelOrta.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerSaat
            // 
            this.timerSaat.Interval = 1000;
            this.timerSaat.Tick += new System.EventHandler(this.timerSaat_Tick);
            // 
            // panelUstBar
            // 
            this.panelUstBar.BackColor = System.Drawing.Color.FromArgb(4, 12, 38);
            this.panelUstBar.Controls.Add(this.lblMarka);
            this.panelUstBar.Controls.Add(this.lblKolejAdi);
            this.panelUstBar.Controls.Add(this.lblSaat);
            this.panelUstBar.Controls.Add(this.lblTarih);
            this.panelUstBar.Name = "panelUstBar";
            // 
            // lblMarka
            // 
            this.lblMarka.ForeColor = System.Drawing.Color.White;
            this.lblMarka.Name = "lblMarka";
            this.lblMarka.Text = "EduLock";
            // 
            // lblKolejAdi
            // 
            this.lblKolejAdi.ForeColor = System.Drawing.Color.White;
            this.lblKolejAdi.Name = "lblKolejAdi";
            this.lblKolejAdi.Text = "XYZ KOLEJİ";
            // 
            // lblSaat
            // 
            this.lblSaat.ForeColor = System.Drawing.Color.White;
            this.lblSaat.Name = "lblSaat";
            // 
            // lblTarih
            // 
            this.lblTarih.ForeColor = System.Drawing.Color.FromArgb(190, 205, 225);
            this.lblTarih.Name = "lblTarih";
            // 
            // panelAltBar
            // 
            this.panelAltBar.Controls.Add(this.lblSonrakiDers);
            this.panelAltBar.Controls.Add(this.btnYoneticiErisimi);
            this.panelAltBar.Name = "panelAltBar";
            // 
            // lblSonrakiDers
            // 
            this.lblSonrakiDers.Name = "lblSonrakiDers";
            // 
            // btnYoneticiErisimi
            // 
            this.btnYoneticiErisimi.Name = "btnYoneticiErisimi";
            this.btnYoneticiErisimi.Text = "Yönetici Erişimi";
            this.btnYoneticiErisimi.Click += new System.EventHandler(this.BtnYoneticiPaneliAc);
            // 
            // panelOrta
            // 
            this.panelOrta.BackColor = System.Drawing.Color.Transparent;
            this.panelOrta.Controls.Add(this.btnBilgilendirme);
            this.panelOrta.Controls.Add(this.btnYetkiliAcma);
            this.panelOrta.Name = "panelOrta";
            // 
            // btnBilgilendirme
            // 
            this.btnBilgilendirme.Name = "btnBilgilendirme";
            this.btnBilgilendirme.Text = "Bilgilendirme";
            // 
            // btnYetkiliAcma
            // 
            this.btnYetkiliAcma.Name = "btnYetkiliAcma";
            this.btnYetkiliAcma.Text = "Yetkili Açma";
            this.btnYetkiliAcma.Click += new System.EventHandler(this.BtnYetkiliAcma_Click);
            // 
            // LockForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(8, 22, 72);
            this.ClientSize = new System.Drawing.Size(1280, 720);
            this.Controls.Add(this.panelUstBar);
            this.Controls.Add(this.panelAltBar);
            this.Controls.Add(this.panelOrta);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LockForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EduLock";
            this.panelUstBar.ResumeLayout(false);
            this.panelAltBar.ResumeLayout(false);
            this.panelOrta.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer timerSaat;
        private System.Windows.Forms.Panel panelUstBar;
        private System.Windows.Forms.Label lblMarka;
        private System.Windows.Forms.Label lblKolejAdi;
        private System.Windows.Forms.Label lblSaat;
        private System.Windows.Forms.Label lblTarih;
        private System.Windows.Forms.Panel panelAltBar;
        private System.Windows.Forms.Label lblSonrakiDers;
        private System.Windows.Forms.Button btnYoneticiErisimi;
        private System.Windows.Forms.Panel panelOrta;
        private System.Windows.Forms.Button btnBilgilendirme;
        private System.Windows.Forms.Button btnYetkiliAcma;
    }
}
