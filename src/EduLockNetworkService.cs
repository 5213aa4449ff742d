/*
 * Reads the tab-separated board list from the main-machine data folder and turns each usable line
 * into a TahtaCihazi with a trimmed IP and device name. A missing file returns an empty list. A
 * read error part-way through returns the entries collected so far, not an exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EduLock
{
    public class TahtaCihazi
    {
        public string Ip { get; set; } = "";
        public string CihazAdi { get; set; } = "";
    }

    /// <summary>
    /// Ana makinenin bildiği tahtalar: otomasyon dosyasının yanındaki listeden, satır başına
    /// bir tahta (IP, sekme, sınıf adı).
    /// </summary>
    public static class EduLockNetworkService
    {
        public static string CihazListesiDosyasi => Path.Combine(RoleManager.VeriKlasoru, "AnaMakine", "tahtalar.txt");

        public static List<TahtaCihazi> CihazlariGetir()
        {
            List<TahtaCihazi> cihazlar = new List<TahtaCihazi>();
            try
            {
                if (!File.Exists(CihazListesiDosyasi)) return cihazlar;

                foreach (string satir in File.ReadAllLines(CihazListesiDosyasi, Encoding.UTF8))
                {
                    string[] p = satir.Split('\t');
                    // Lines with fewer than two tab-separated fields, or a blank first field, are
                    // skipped. Extra fields are ignored, so "a\tb\tc" yields Ip "a" and CihazAdi
                    // "b".
                    if (p.Length < 2 || string.IsNullOrWhiteSpace(p[0])) continue;
                    cihazlar.Add(new TahtaCihazi { Ip = p[0].Trim(), CihazAdi = p[1].Trim() });
                }
            }
            catch { }

            return cihazlar;
        }
    }
}
