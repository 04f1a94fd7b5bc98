// Stands in for the Unity engine's Texture2D: it keeps its pixels in memory and draws nothing.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        bool rgb;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// mipmap is ignored: one level only, where Unity builds a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
            rgb = format == TextureFormat.RGB24;
        }

        /// <summary>
        /// Pixels reset to the default Color; Unity leaves them undefined.
        /// </summary>
        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>
        /// Coordinates are not clamped or repeated by wrap mode as in Unity: an x past the width
        /// spills into the next row, and a point off the texture throws.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { pixels[y * m_Width + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { colors.CopyTo(pixels, 0); }
        public void Apply() { }

        // Nothing is rendered, so there is nothing to read: the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToPNG()
        {
            int channels = rgb ? 3 : 4;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                // PNG rows run top to bottom; Unity's row 0 is the bottom one.
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color c = pixels[y * m_Width + x];
                        z.WriteByte(ToByte(c.r));
                        z.WriteByte(ToByte(c.g));
                        z.WriteByte(ToByte(c.b));
                        if (!rgb)
                            z.WriteByte(ToByte(c.a));
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, m_Width);
            WriteInt(header, 4, m_Height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float f) { return (byte)Mathf.Round(Mathf.Clamp01(f) * 255f); }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            WriteInt(chunk, data.Length + 8, (int)Crc32.Compute(chunk, 4, data.Length + 4));
            s.Write(chunk, 0, chunk.Length);
        }
    }
}
