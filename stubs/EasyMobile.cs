// Stands in for the Easy Mobile plug-in: screenshots saved as blank PNG files, sharing logged, and the types the game names.
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// SaveScreenshot here writes a white 8-bit greyscale PNG sized to Screen instead of capturing
    /// the screen, and ShareImage only logs where Easy Mobile opens the platform's share sheet.
    /// </summary>
    public static class Sharing
    {
        /// <summary>Writes a blank, screen-sized PNG named name.png in persistentDataPath and returns its path.</summary>
        public static string SaveScreenshot(string filename)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var path = Path.Combine(Application.persistentDataPath, filename + ".png");
            File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height));
            return path;
        }

        public static void ShareImage(string imagePath, string subject = "", string message = "") =>
            EngineHost.Log($"[share] {imagePath} {subject} {message}");

        private static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }); // 8-bit greyscale
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[width + 1];
                for (int i = 1; i < row.Length; i++) row[i] = 255;
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(Stream s, int v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

        private static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public class SavedGame { }
    public class TurnBasedMatch { }
    public class MatchRequest { }
    public class Invitation { }
    public class Participant { }
    public class MatchOutcome { }
}
