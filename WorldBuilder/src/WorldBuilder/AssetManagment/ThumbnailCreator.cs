/*
 * Builds and stores asset thumbnails. Thumbnail holds either a Texture2D or a video file path,
 * tagged by ThumbnailType, and converts to PNG or ASCII bytes and back; the type is not inside
 * those bytes, so it has to be stored next to them. ThumbnailCreator makes texture thumbnails in
 * three ways: by cropping a region chosen by aspect ratio out of a skybox texture, by filling a
 * 400-pixel square with a material's color, or by scaling a texture so its longer side is at most
 * 400 pixels.
 */
using UnityEngine;
using UnityEngine.UIElements;
namespace WorldBuilder.AssetManagment
{
    public class TextureFrame
    {
        public Texture2D Texture;
        public int TimeStampMS;
        public int PageNumber;
    }
    public class Thumbnail
    {
        public enum ThumbnailType
        {
            Invalid,
            Texture,
            VideoFilePath
        }
        /// <summary>
        /// Used as the side of single-color thumbnails and as the cap on the longer side when
        /// downsizing.
        /// </summary>
        public const int MAX_TEXTURE_THUMBNAIL_SIZE = 400;

        public ThumbnailType Type;

        public object Data = null;

        /// <summary>
        /// Data must match the type exactly: Texture needs a Texture2D and VideoFilePath needs a
        /// string. On a mismatch the thumbnail becomes Invalid with null Data and a warning is
        /// logged; Invalid accepts any data unchecked.
        /// </summary>
        public Thumbnail(ThumbnailType type, object data)
        {
            Type = type;
            Data = data;
            if (type == ThumbnailType.VideoFilePath)
            {
                if (data.GetType() != typeof(string))
                {
                    Debug.LogWarning("Couldn't construct Thumbnail properly. Data is not a string, as expected from thumbnail type");
                    Type = ThumbnailType.Invalid;
                    Data = null;
                }
            }
            else if (type == ThumbnailType.Texture)
            {
                if (data.GetType() != typeof(Texture2D))
                {
                    Debug.LogWarning("Couldn't construct Thumbnail properly. Data is not a Texture2D, as expected from thumbnail type");
                    Type = ThumbnailType.Invalid;
                    Data = null;
                }
            }
        }

        /// <summary>
        /// Invalid or null Data gives null. Otherwise the path is returned as ASCII bytes or the
        /// texture as PNG, the two forms ThumbnailDeserialized reads back.
        /// </summary>
        public byte[] GetThumbnailAsByteArray()
        {
            if (Data == null || Type == ThumbnailType.Invalid)
            {
                return null;
            }
            else if (Type == ThumbnailType.VideoFilePath)
            {
                return System.Text.Encoding.ASCII.GetBytes((string)Data);
            }
            else if (Type == ThumbnailType.Texture)
            {
                return ((Texture2D)Data).EncodeToPNG();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Only Texture thumbnails return a texture; a VideoFilePath thumbnail gives null without a
        /// warning.
        /// </summary>
        public Texture2D GetTextureThumbnail()
        {
            if (Data == null)
            {
                Debug.LogWarning("No Data to load from ");
            }
            else if (Type == ThumbnailType.Invalid)
            {
                Debug.LogWarning("Thumbnail Type is marked as invalid");
            }
            else if (Type == ThumbnailType.Texture)
            {
                if (Data is Texture2D texture)
                {
                    return texture;
                }
                else
                {
                    // Type and Data are public and can be reassigned after construction, so a
                    // disagreement found here marks the thumbnail Invalid.
                    Type = ThumbnailType.Invalid;
                    return null;
                }
            }
            return null;
        }

        public string GetVideoFilePath()
        {
            if (Type == ThumbnailType.VideoFilePath)
            {
                return (string)Data;
            }
            else
            {
                Debug.LogWarning("Thumbnail type is not a video file path");
                return null;
            }
        }

        /// <summary>
        /// Callers pass the type stored with the bytes. Invalid yields an Invalid thumbnail, and a
        /// value outside the three known ones yields null.
        /// </summary>
        public static Thumbnail ThumbnailDeserialized(ThumbnailType type, byte[] thumbnailSerialized)
        {
            if (type == ThumbnailType.Invalid)
            {
                return new Thumbnail(type, null);
            }
            else if (type == ThumbnailType.Texture)
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(thumbnailSerialized);
                return new Thumbnail(type, texture);
            }
            else if (type == ThumbnailType.VideoFilePath)
            {
                var videoFilePath = System.Text.Encoding.ASCII.GetString(thumbnailSerialized);
                return new Thumbnail(type, videoFilePath);
            }

            return null;
        }
    }
    public static class ThumbnailCreator
    {
        /// <summary>
        /// Chooses a crop rectangle from the width-to-height ratio, with rows counted from the
        /// bottom as in Unity's GetPixels. A ratio below 0.15666667 leaves every bound at zero, so
        /// the extraction rejects it and the method warns and returns null.
        /// </summary>
        public static Thumbnail GenerateThumbnailFromSkyboxTexture(Texture2D texture)
        {
            //find out what the aspect ratio is and accordingly crop the skybox thumbnail to a center view.
            //margins are just a guess - must contain center view of skybox/environment in skybox texture
            float textureAspectRatio = (float)texture.width / texture.height;

            int textureColumnThumbnailStart = 0;
            int textureColumnThumbnailEnd = 0;
            int textureRowThumbnailStart = 0;
            int textureRowThumbnailEnd = 0;

            //may work if texture has not been crunched (like 500 MB textures)
            if (textureAspectRatio >= 5.99f) //anything greater or equal may have many views and may not be center-adjusted(front/back cube faces may not be the last/first view)
            {
                // Example: 6144x1024 (ratio 6) gives columns 4096 to 5120 over the full height.
                // The division truncates before the multiply.
                textureColumnThumbnailStart = (texture.width / 6) * 4;
                textureColumnThumbnailEnd = (texture.width / 6) * 5;
                textureRowThumbnailStart = 0;
                textureRowThumbnailEnd = texture.height;
            }
            else if (textureAspectRatio >= 1.3233334f) //this could be 1:3, 1:4, 1:5, .. 1:6
            {
                // Example: 4096x3072 (ratio about 1.33) gives columns 1024 to 2048 and rows 1024
                // to 2048.
                textureColumnThumbnailStart = texture.width / 4;
                textureColumnThumbnailEnd = (texture.width / 4) * 2;
                textureRowThumbnailStart = texture.height / 3;
                textureRowThumbnailEnd = (texture.height / 3) * 2;
            }
            else if (textureAspectRatio >= 0.74f)
            {
                // Example: 3072x4096 (ratio 0.75) gives columns 1024 to 2048 and rows 1024 to
                // 2048.
                textureColumnThumbnailStart = texture.width / 3;
                textureColumnThumbnailEnd = (texture.width / 3) * 2;
                textureRowThumbnailStart = texture.height / 4;
                textureRowThumbnailEnd = (texture.height / 4) * 2;
            }
            else if (textureAspectRatio >= 0.15666667f)
            {
                // Example: 1024x6144 (ratio about 0.167) gives the full width and rows 4096 to
                // 5120.
                textureColumnThumbnailStart = 0;
                textureColumnThumbnailEnd = texture.width;
                textureRowThumbnailStart = (texture.height / 6) * 4;
                textureRowThumbnailEnd = (texture.height / 6) * 5;
            }

            // The bounds above are exclusive, but the extraction takes inclusive ends; for
            // 6144x1024 it receives rows 0 to 1023 and columns 4096 to 5119, a 1024x1024 crop.
            var thumbnailSegmentedTexture = ExtractSectionOfTexture(texture, textureRowThumbnailStart, textureRowThumbnailEnd - 1, textureColumnThumbnailStart, textureColumnThumbnailEnd - 1);

            if (thumbnailSegmentedTexture != null)
            {
                //skybox was successfully transformed to thumbnail
                return new Thumbnail(Thumbnail.ThumbnailType.Texture, thumbnailSegmentedTexture);
            }
            else
            {
                Debug.LogWarning("Couldn't create thumbnail from sky box texture");
                return null;
            }
        }
        /// <summary>
        /// Returns null for a null material, and for a material with neither the _Tint and
        /// _Exposure pair nor _Color.
        /// </summary>
        public static Thumbnail CreateSingleColorThumbnailFromMaterial(Material material)
        {
            if (material == null)
                return null;

            Texture2D colorTexture = new Texture2D(Thumbnail.MAX_TEXTURE_THUMBNAIL_SIZE, Thumbnail.MAX_TEXTURE_THUMBNAIL_SIZE); // Adjust size as needed

            // Create an array of colors with the desired size
            Color[] colors = new Color[colorTexture.width * colorTexture.height];

            // Check if the material has tint and exposure properties
            if (material.HasProperty("_Tint") && material.HasProperty("_Exposure"))
            {
                // Fill the array with the material's tint
                Color materialColor = material.GetColor("_Tint");
                // Exposure scales red, green and blue but not alpha: tint (0.5, 0.25, 0.1, 1) at
                // exposure 2 gives (1, 0.5, 0.2, 1).
                float materialExposure = material.GetFloat("_Exposure");

                // Apply the exposure value directly to the material color
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = new Color(materialColor.r * materialExposure, materialColor.g * materialExposure, materialColor.b * materialExposure, materialColor.a);
                }


            }
            else if(material.HasProperty("_Color"))
            {
                // Fill the array with the material's color
                Color materialColor = material.color;

                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = materialColor;
                }
            }
            else
            {
                return null;
            }


            // Assign the color data to the texture
            colorTexture.SetPixels(colors);

            // Apply the changes to the texture
            colorTexture.Apply();

            return new Thumbnail(Thumbnail.ThumbnailType.Texture, colorTexture);
        }
        /// <summary>
        /// A null texture gives an Invalid thumbnail rather than null.
        /// </summary>
        public static Thumbnail CreateDownSizedThumbnailFromTexture(Texture2D texture)
        {
            if (texture == null)
                return new Thumbnail(Thumbnail.ThumbnailType.Invalid, null);

            // A texture already within 400 pixels comes back as is, so the thumbnail then shares
            // the caller's Texture2D object.
            Texture2D thumbnailTexture = ResizeTexture(texture, Thumbnail.MAX_TEXTURE_THUMBNAIL_SIZE);

            if (thumbnailTexture == null)
            {
                return new Thumbnail(Thumbnail.ThumbnailType.Invalid, null);
            }

            return new Thumbnail(Thumbnail.ThumbnailType.Texture, thumbnailTexture);
        }
        /// <summary>
        /// Copies an inclusive rectangle into a new texture of the source format without mipmaps;
        /// out-of-range or reversed indices log an error and return null.
        /// </summary>
        static Texture2D ExtractSectionOfTexture(Texture2D sourceTexture, int startRowIndex, int endRowIndex, int startColumnIndex, int endColumnIndex)
        {
            // Ensure indices are within bounds
            if (startRowIndex < 0 || endRowIndex >= sourceTexture.height ||
                startColumnIndex < 0 || endColumnIndex >= sourceTexture.width)
            {
                Debug.LogError("Indices are out of bounds");
                return null;
            }

            // Ensure start indices are less than or equal to end indices
            if (startRowIndex > endRowIndex || startColumnIndex > endColumnIndex)
            {
                Debug.LogError("Start indices must be less than or equal to end indices");
                return null;
            }

            // Calculate dimensions of the section to be extracted
            int sectionWidth = endColumnIndex - startColumnIndex + 1;
            // Inclusive bounds add one: rows 0 to 1023 give height 1024.
            int sectionHeight = endRowIndex - startRowIndex + 1;

            // Create a new Texture2D with the dimensions of the section
            Texture2D sectionTexture = new Texture2D(sectionWidth, sectionHeight, sourceTexture.format, false);

            // Copy pixels from source texture to the section texture
            Color[] sectionPixels = sourceTexture.GetPixels(startColumnIndex, startRowIndex, sectionWidth, sectionHeight);
            sectionTexture.SetPixels(sectionPixels);

            // Apply changes to the section texture
            sectionTexture.Apply();

            return sectionTexture;
        }
        /// <summary>
        /// Scales so the longer side equals maxDimension while keeping the aspect ratio; when the
        /// longer side is already at most maxDimension, the input object itself is returned.
        /// </summary>
        public static Texture2D ResizeTexture(Texture2D originalTexture, int maxDimension)
        {
            int originalWidth = originalTexture.width;
            int originalHeight = originalTexture.height;

            float scale = 1.0f;

            if (originalWidth > originalHeight)
            {
                if (originalWidth > maxDimension)
                {
                    scale = (float)maxDimension / originalWidth;
                }
            }
            else
            {
                if (originalHeight > maxDimension)
                {
                    scale = (float)maxDimension / originalHeight;
                }
            }

            if (scale == 1.0f)
            {
                return originalTexture;
            }

            // Example: 1600x900 with maxDimension 400 gives scale 0.25 and a 400x225 result.
            int newWidth = Mathf.RoundToInt(originalWidth * scale);
            int newHeight = Mathf.RoundToInt(originalHeight * scale);

            // An uncompressed format, since pixels cannot be written into a compressed one.
            Texture2D resizedTexture = new Texture2D(newWidth, newHeight, TextureFormat.RGBA32, false);
            resizedTexture.filterMode = FilterMode.Bilinear;
            resizedTexture.wrapMode = TextureWrapMode.Clamp;

            Color[] originalPixels = originalTexture.GetPixels();
            // Read only to get an array of newWidth times newHeight entries; the loop overwrites
            // every entry.
            Color[] resizedPixels = resizedTexture.GetPixels(0);

            float widthScale = 1.0f / scale;
            float heightScale = 1.0f / scale;

            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    // Maps a target pixel back to source pixels and then to 0..1 coordinates for
                    // GetPixelBilinear; at scale 0.25, target x 100 samples source x 400, which is
                    // u 0.25 of 1600.
                    float originalX = x * widthScale;
                    float originalY = y * heightScale;

                    resizedPixels[y * newWidth + x] = originalTexture.GetPixelBilinear(originalX / originalWidth, originalY / originalHeight);
                }
            }

            resizedTexture.SetPixels(resizedPixels);
            resizedTexture.Apply();

            return resizedTexture;
        }
    }
}
