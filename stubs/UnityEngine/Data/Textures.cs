// Engine stand-in: textures (placeholders; EncodeToPNG gives a blank PNG). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = width;
            m_height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Copies no pixels; Unity reads them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public void Apply() { }

        public void Apply(bool updateMipmaps) { }



        public bool LoadImage(byte[] data)
        {
            Texture2D t = FromImageBytes(data);
            m_width = t.m_width;
            m_height = t.m_height;
            // True for any non-empty bytes, even ones that are not an image, which leave the
            // texture 8x8; Unity returns false when the data cannot be decoded.
            return data != null && data.Length > 0;
        }

        // A valid PNG: a blank image of this texture's size.
        public byte[] EncodeToPNG() { return Png.Blank(m_width, m_height); }

        // A placeholder sized from a PNG header, or 8x8.
        internal static Texture2D FromImageBytes(byte[] data)
        {
            int w = 8, h = 8;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return new Texture2D(w, h);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
        }

        public static RenderTexture active { get; set; }
    }
}
