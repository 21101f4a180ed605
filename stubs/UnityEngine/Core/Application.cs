// Stand-in for UnityEngine.Application: the data folder, play state, log callback and a screenshot that writes a blank PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The folder the program runs from; the game's data files are copied there.
        /// </summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static bool isPlaying
        {
            // This is always true in this stub, whereas Unity gives false in the editor outside
            // play mode.
            get { return true; }
        }

        internal static void Report(string text, LogType type)
        {
            // The stack trace argument is always empty here, whereas Unity passes the stack trace
            // of the logged message.
            logMessageReceived?.Invoke(text, "", type);
        }

        /// <summary>
        /// Writes a PNG of the screen size times superSize. Nothing is rendered here, so the picture is blank (black).
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 0)
        {
            int scale = Math.Max(1, superSize);
            int width = Screen.width * scale, height = Screen.height * scale;
            using (var file = new FileStream(filename, FileMode.Create))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = 2;
                WriteChunk(file, "IHDR", header);
                var pixels = new MemoryStream();
                using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                {
                    var row = new byte[1 + width * 3];
                    for (int y = 0; y < height; y++)
                    {
                        z.Write(row, 0, row.Length);
                    }
                }
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 8];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            s.Write(chunk, 0, chunk.Length);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }
}
