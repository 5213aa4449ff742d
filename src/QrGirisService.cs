using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Security.Cryptography;
using System.Threading.Tasks;
using QRCoder;

namespace EduLock
{
    /// <summary>
    /// QR ile giriş kodları: her cihaz için süresi dolan, bir kez kullanılan 6 haneli kod.
    /// </summary>
    public static class QrGirisService
    {
        private static readonly TimeSpan KodGecerlilikSuresi = TimeSpan.FromMinutes(2);

        private static readonly ConcurrentDictionary<string, (string Kod, DateTime Bitis)> Kodlar = new();

        /// <summary>
        /// Cihaz için yeni kod üretir ve saklar; QR görüntüsü cihaz adını ve kodu taşır.
        /// </summary>
        public static Task<(Bitmap, string)> KodUretVeGonderAsync(string cihazAdi)
        {
            return Task.Run(() =>
            {
                byte[] rastgele = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(rastgele);
                string kod = (BitConverter.ToUInt32(rastgele, 0) % 1000000).ToString("D6");

                Kodlar[cihazAdi ?? ""] = (kod, DateTime.Now + KodGecerlilikSuresi);

                using QRCodeGenerator uretici = new QRCodeGenerator();
                using QRCodeData veri = uretici.CreateQrCode("EDULOCK|" + cihazAdi + "|" + kod, QRCodeGenerator.ECCLevel.Q);
                using QRCode qr = new QRCode(veri);
                return (qr.GetGraphic(10), kod);
            });
        }

        /// <summary>
        /// Canlı kod için bir kez true döner; yanlış ya da süresi dolmuş kod için false.
        /// </summary>
        public static bool KodDogrula(string cihazAdi, string kod)
        {
            if (!Kodlar.TryGetValue(cihazAdi ?? "", out var kayit)) return false;

            if (DateTime.Now > kayit.Bitis)
            {
                Kodlar.TryRemove(cihazAdi ?? "", out _);
                return false;
            }

            if (string.IsNullOrEmpty(kod) || kod != kayit.Kod) return false;

            return Kodlar.TryRemove(cihazAdi ?? "", out _);
        }
    }
}
