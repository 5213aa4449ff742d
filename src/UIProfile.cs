using System;
using System.Windows.Forms;

namespace EduLock
{
    /// <summary>
    /// Açılır pencerelerin ölçeği: 1920x1080 tasarımına göre ekrana sığdırır, üst sınırı verilir.
    /// </summary>
    public class UIProfile
    {
        private readonly double enBuyukOlcek;

        public UIProfile(double enBuyukOlcek)
        {
            this.enBuyukOlcek = enBuyukOlcek;
        }

        public float getScale()
        {
            var ekran = Screen.PrimaryScreen?.WorkingArea ?? Screen.FromPoint(Cursor.Position).WorkingArea;
            double olcek = Math.Min(ekran.Width / 1920.0, ekran.Height / 1080.0);
            return (float)Math.Max(0.5, Math.Min(enBuyukOlcek, olcek));
        }
    }
}
