/*
 * Builds a short identifier for this machine by hashing its name, processor count and network
 * adapter addresses with SHA-256, then formatting the first 8 hash bytes as four dash-separated
 * groups of four hex characters.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace EduLock
{
    /// <summary>
    /// Bu makinenin kalıcı kimliği: makine adı, işlemci sayısı ve fiziksel ağ kartlarının
    /// adreslerinden üretilen özet.
    /// </summary>
    public static class CihazKimlikServisi
    {
        public static string CihazKimligiAl()
        {
            string adresler = "";
            try
            {
                // Loopback and empty addresses are dropped. The ordinal sort keeps the joined text
                // the same whatever order the interfaces are listed in. If enumeration throws, the
                // address part stays empty and only the name and count feed the hash.
                adresler = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(a => !string.IsNullOrEmpty(a))
                    .OrderBy(a => a, StringComparer.Ordinal));
            }
            catch { }

            string veri = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + adresler;

            using SHA256 sha = SHA256.Create();
            byte[] ozet = sha.ComputeHash(Encoding.UTF8.GetBytes(veri));
            // 8 bytes give 16 hex characters, which the four 4-character substrings below use up
            // exactly; for example 0123456789ABCDEF becomes 0123-4567-89AB-CDEF.
            string hex = BitConverter.ToString(ozet, 0, 8).Replace("-", "");
            return hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
        }
    }
}
