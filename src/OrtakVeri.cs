/*
 * Holds shared static state (announcement text, last-update time, license record) and derives
 * license status strings from whether that license is valid on this device.
 */
using System;

namespace EduLock;

public static class OrtakVeri
{
    public static string DuyuruMetni = "Sistem hazır.";
    public static DateTime SonGuncelleme = DateTime.Now;
    public static LisansBilgisi Lisans = new LisansBilgisi();
    public static bool YoneticiPaketiAktif
    {
        get
        {
            string cihazKimligi = CihazKimlikServisi.CihazKimligiAl();
            // True only if the license is active, now is on or before BitisTarihi, and its device
            // ID matches the one fetched on each read.
            return Lisans.Aktif
                && DateTime.Now <= Lisans.BitisTarihi
                && Lisans.CihazKimligi == cihazKimligi;
        }
    }
    public static string LisansDurumu => YoneticiPaketiAktif ? "AKTIF" : "FREE";
    public static string LisansPaketAdi => Lisans.Paket;
    public static DateTime? LisansBitisTarihi => Lisans.BitisTarihi;
}
