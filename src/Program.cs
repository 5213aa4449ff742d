using System;
using System.Windows.Forms;

namespace EduLock
{
    internal static class Program
    {
        /// <summary>
        /// Uygulamanın giriş noktası: kilit ekranını açar.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LockForm());
        }
    }
}
