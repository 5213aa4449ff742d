using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EduLock
{
    /// <summary>
    /// Kurulumda seçilen rol ve okul/sınıf bilgileri.
    /// </summary>
    public class EduLockConfig
    {
        public EduLockRole Role { get; set; }
        public string SchoolName { get; set; } = "";
        public string ClassName { get; set; } = "";
        public string DeviceName { get; set; } = "";
    }

    /// <summary>
    /// Ayar dosyasını (ProgramData\EduLock\config.json) okur ve yazar.
    /// </summary>
    public static class RoleManager
    {
        /// <summary>
        /// CommonApplicationData is shared by all users, so every account reads the same config.
        /// </summary>
        public static readonly string VeriKlasoru = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "EduLock");

        public static string ConfigDosyasi => Path.Combine(VeriKlasoru, "config.json");

        /// <summary>
        /// Property names match case-insensitively, and enums are read and written as their names.
        /// </summary>
        private static readonly JsonSerializerOptions JsonAyarlari = new()
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// Dosya yoksa ya da okunamıyorsa null döner.
        /// </summary>
        public static EduLockConfig? LoadConfig()
        {
            try
            {
                if (!File.Exists(ConfigDosyasi)) return null;
                // A file containing only JSON null also yields null, the same as a missing or
                // unreadable file.
                return JsonSerializer.Deserialize<EduLockConfig>(File.ReadAllText(ConfigDosyasi, Encoding.UTF8), JsonAyarlari);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike LoadConfig, this does not catch exceptions, so IO errors reach the caller. It
        /// overwrites the whole file.
        /// </summary>
        public static void SaveConfig(EduLockConfig config)
        {
            Directory.CreateDirectory(VeriKlasoru);
            File.WriteAllText(ConfigDosyasi, JsonSerializer.Serialize(config, JsonAyarlari), Encoding.UTF8);
        }
    }
}
