using System;

namespace EduLock;

/// <summary>
/// Tahtanın lisans bilgisi. Program hiçbir yerde lisans yüklemez; varsayılan değer FREE'dir.
/// </summary>
public class LisansBilgisi
{
    public bool Aktif { get; set; }
    public DateTime BitisTarihi { get; set; } = DateTime.MinValue;
    public string CihazKimligi { get; set; } = "";
    public string Paket { get; set; } = "FREE";
}
