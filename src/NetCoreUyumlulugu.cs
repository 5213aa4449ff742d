using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace EduLock
{
    /// <summary>
    /// net48'de olmayan .NET Core üyeleri. Çağıranlar değişmeden derlensin diye
    /// statik uzantı blokları olarak yazıldı.
    /// </summary>
    internal static class NetCoreUyumlulugu
    {
        /// <summary>
        /// Extension blocks add static members to Math, Environment, File and ZipFile, so calls
        /// such as Math.Clamp compile unchanged on net48.
        /// </summary>
        extension(Math)
        {
            // Values below min give min and values above max give max. For example, Clamp(130, 72,
            // 118) returns 118.
            public static int Clamp(int deger, int min, int max) => deger < min ? min : deger > max ? max : deger;

            public static float Clamp(float deger, float min, float max) => deger < min ? min : deger > max ? max : deger;
        }

        extension(Environment)
        {
            public static int ProcessId => Process.GetCurrentProcess().Id;

            // Mono altında işlem "mono" olduğundan programın kendi exe'si giriş derlemesinden alınır.
            public static string? ProcessPath => Assembly.GetEntryAssembly()?.Location;
        }

        extension(File)
        {
            // This still reads synchronously, but on a thread-pool thread.
            public static Task<string[]> ReadAllLinesAsync(string yol, Encoding kodlama) => Task.Run(() => File.ReadAllLines(yol, kodlama));
        }

        extension(ZipFile)
        {
            public static void ExtractToDirectory(string zipYolu, string hedefKlasor, bool uzerineYaz)
            {
                using ZipArchive arsiv = ZipFile.OpenRead(zipYolu);
                string kok = Path.GetFullPath(hedefKlasor);

                foreach (ZipArchiveEntry giris in arsiv.Entries)
                {
                    string hedef = Path.GetFullPath(Path.Combine(kok, giris.FullName));
                    // Any entry whose full path leaves the target root, for example through "..",
                    // stops extraction with an IOException. Entries extracted before it stay on
                    // disk.
                    if (!hedef.StartsWith(kok.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                        throw new IOException("Zip girdisi hedef klasörün dışına çıkıyor: " + giris.FullName);

                    // An empty Name means the entry is a directory.
                    if (string.IsNullOrEmpty(giris.Name))
                    {
                        Directory.CreateDirectory(hedef);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(hedef)!);
                    giris.ExtractToFile(hedef, uzerineYaz);
                }
            }
        }
    }
}
