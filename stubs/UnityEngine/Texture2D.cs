/*
 * Stand-in for Unity's Texture2D: a width by height array of colors in memory. There is no GPU
 * here, so Apply has nothing to upload.
 */
using System;

namespace UnityEngine
{
    /// <summary>
    /// Pixel formats.
    /// </summary>
    public enum TextureFormat
    {
        /// <summary>8 bits per channel.</summary>
        RGBA32 = 4
    }

    /// <summary>
    /// An image held in memory.
    /// </summary>
    public class Texture2D : Object
    {
        private static Texture2D _whiteTexture;
        private readonly Color[] _pixels;

        /// <summary>Size in pixels.</summary>
        public int width { get; }
        /// <summary>Size in pixels.</summary>
        public int height { get; }

        /// <summary>Creates a texture.</summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>Creates a texture.</summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>A shared 4x4 white texture.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (_whiteTexture == null)
                {
                    _whiteTexture = new Texture2D(4, 4);
                    for (int i = 0; i < 16; i++)
                        _whiteTexture._pixels[i] = Color.white;
                }
                return _whiteTexture;
            }
        }

        /// <summary>Sets one pixel, counting rows from the bottom.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            _pixels[y * width + x] = color;
        }

        /// <summary>Sets every pixel, row by row; the array must hold width x height colors.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException("SetPixels needs width x height colors");
            Array.Copy(colors, _pixels, colors.Length);
        }

        /// <summary>Uploads the pixels; nothing to upload without a GPU.</summary>
        public void Apply()
        {
        }
    }
}
