// Stands in for Unity's textures and sprites: Texture, Texture2D (with a real PNG encoder/decoder), RenderTexture and Sprite.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Pixels live only in a managed Color32 array with no GPU copy, so Apply has nothing to
    /// upload, and every texture keeps four channels whatever format is asked for.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            pixels = new Color32[w * h];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped, where Unity clamps or repeats them by the
        /// texture's wrap mode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() { return Array.ConvertAll(pixels, c => (Color)c); }
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Fills the area with a fixed color, black while a RenderTexture is active and clear
            // otherwise, instead of copying rendered pixels as Unity does.
            Color fill = RenderTexture.active != null ? Color.black : Color.clear;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, fill);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            try
            {
                // Only PNG is read here, and only 8-bit, non-interlaced gray or RGB with or
                // without alpha; Unity's LoadImage also takes JPG.
                if (data == null || data.Length < 8 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
                int pos = 8, w = 0, h = 0, colorType = 0;
                var idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int len = (int)ReadBigEndian(data, pos);
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    if (type == "IHDR")
                    {
                        w = (int)ReadBigEndian(data, pos + 8);
                        h = (int)ReadBigEndian(data, pos + 12);
                        if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
                        colorType = data[pos + 17];
                    }
                    else if (type == "IDAT") idat.Write(data, pos + 8, len);
                    else if (type == "IEND") break;
                    pos += len + 12;
                }
                int bpp = colorType == 6 ? 4 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 0 ? 1 : 0;
                if (bpp == 0 || w <= 0 || h <= 0) return false;
                idat.Position = 0;
                var raw = new MemoryStream();
                using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
                byte[] bytes = raw.ToArray();
                int stride = w * bpp;
                var prev = new byte[stride];
                Resize(w, h);
                for (int row = 0; row < h; row++)
                {
                    int filter = bytes[row * (stride + 1)];
                    var line = new byte[stride];
                    Array.Copy(bytes, row * (stride + 1) + 1, line, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                        line[i] = (byte)(line[i] + add);
                    }
                    for (int x = 0; x < w; x++)
                    {
                        int o = x * bpp;
                        pixels[(h - 1 - row) * w + x] = bpp >= 3
                            ? new Color32(line[o], line[o + 1], line[o + 2], bpp == 4 ? line[o + 3] : (byte)255)
                            : new Color32(line[o], line[o], line[o], bpp == 2 ? line[o + 1] : (byte)255);
                    }
                    prev = line;
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static uint ReadBigEndian(byte[] b, int at) { return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]); }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + body.Length; i++)
            {
                crc ^= i < 8 ? head[i] : body[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, ~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public bool packed { get { return false; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is dropped, where Unity keeps it as the sprite's pivot.
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
