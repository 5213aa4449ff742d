// STAND-IN: the update server the program asks for its newest version can't be had here. This small
// server takes its place on this machine: it serves the version JSON built from what it is given at
// start (GET /api/Surum/kontrol) and a zip of the folder it is given (GET /EduLock.zip).
// Point the program at it with EDULOCK_SURUM_ADRESI=http://127.0.0.1:PORT/api/Surum/kontrol.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace EduLock.Stubs
{
    public sealed class GuncellemeSunucusu : IDisposable
    {
        private readonly HttpListener dinleyici = new HttpListener();
        private readonly string surum;
        private readonly string klasor;
        private readonly string aciklama;
        private readonly bool zorunlu;
        private readonly int port;

        public GuncellemeSunucusu(string surum, string klasor, int port, bool zorunlu = false, string aciklama = "")
        {
            this.surum = surum;
            this.klasor = klasor;
            this.port = port;
            this.zorunlu = zorunlu;
            this.aciklama = aciklama;
            dinleyici.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public string SurumAdresi => $"http://127.0.0.1:{port}/api/Surum/kontrol";

        public void Baslat()
        {
            dinleyici.Start();
            Task.Run(async () =>
            {
                while (dinleyici.IsListening)
                {
                    HttpListenerContext istek;
                    try { istek = await dinleyici.GetContextAsync(); }
                    catch { return; }
                    try { Cevapla(istek); } catch { }
                }
            });
        }

        private void Cevapla(HttpListenerContext istek)
        {
            byte[] govde;
            string yol = istek.Request.Url.AbsolutePath;

            if (yol == "/api/Surum/kontrol")
            {
                string json = "{\"surum\":\"" + Kacis(surum) + "\",\"indirmeAdresi\":\"http://127.0.0.1:" + port +
                              "/EduLock.zip\",\"aciklama\":\"" + Kacis(aciklama) + "\",\"zorunlu\":" + (zorunlu ? "true" : "false") + "}";
                govde = Encoding.UTF8.GetBytes(json);
                istek.Response.ContentType = "application/json; charset=utf-8";
            }
            else if (yol == "/EduLock.zip")
            {
                string zip = Path.Combine(Path.GetTempPath(), "GuncellemeSunucusu_" + port + ".zip");
                File.Delete(zip);
                ZipFile.CreateFromDirectory(klasor, zip);
                govde = File.ReadAllBytes(zip);
                istek.Response.ContentType = "application/zip";
            }
            else
            {
                istek.Response.StatusCode = 404;
                govde = new byte[0];
            }

            istek.Response.ContentLength64 = govde.Length;
            istek.Response.OutputStream.Write(govde, 0, govde.Length);
            istek.Response.Close();
        }

        private static string Kacis(string s) => s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");

        public void Dispose()
        {
            try { dinleyici.Close(); } catch { }
        }

        // usage: GuncellemeSunucusu.exe SURUM KLASOR [PORT] [zorunlu] [AÇIKLAMA]
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("kullanım: GuncellemeSunucusu.exe SURUM KLASOR [PORT=8765] [zorunlu] [AÇIKLAMA]");
                return;
            }

            int port = args.Length > 2 ? int.Parse(args[2]) : 8765;
            bool zorunlu = args.Length > 3 && args[3] == "zorunlu";
            string aciklama = args.Length > 4 ? args[4] : "";

            using GuncellemeSunucusu sunucu = new GuncellemeSunucusu(args[0], args[1], port, zorunlu, aciklama);
            sunucu.Baslat();
            Console.WriteLine("Sürüm adresi: " + sunucu.SurumAdresi);
            Console.WriteLine("Durdurmak için Enter.");
            Console.ReadLine();
        }
    }
}
