// Stand-in for UnityEngine.ImageConversion (Unity engine): PNG encoding (StbImageWriteSharp) and image decoding
// (StbImageSharp) of a Texture2D. Image files store the top row first, textures the bottom row first.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Extension methods that encode a texture to PNG and load an image file into a texture.
    /// </summary>
    public static class ImageConversion
    {
        #region Methods
        /// <summary>
        /// Encodes the texture's pixels as an RGBA PNG file.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            Color[] pixels = tex.RawPixels;
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    data[i] = ToByte(c.r);
                    data[i + 1] = ToByte(c.g);
                    data[i + 2] = ToByte(c.b);
                    data[i + 3] = ToByte(c.a);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes a PNG, JPG (or other stb-readable) image into the texture, resizing it to the image; returns
        /// false and leaves the texture unchanged when the data is not a readable image.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Width <= 0 || image.Height <= 0)
                return false;

            int w = image.Width, h = image.Height;
            tex.Resize(w, h);
            Color[] pixels = tex.RawPixels;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    pixels[(h - 1 - y) * w + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f,
                                                            image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            // Images with an alpha channel load as RGBA32, the others as RGB24.
            bool hasAlpha = image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha ||
                            image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
            tex.format = hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            tex.Apply();
            return true;
        }

        private static byte ToByte(float f)
        {
            return (byte)MathF.Round(Math.Clamp(f, 0f, 1f) * 255f);
        }
        #endregion
    }
}
