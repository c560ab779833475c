/*
 * Checks ThumbnailCreator and Thumbnail. It covers cropping the front face out of sky box layouts
 * and single-color swatches from sky materials. It also covers downsizing large textures to 400
 * pixels on the long side, and turning thumbnails into bytes and back. Data that does not match
 * its type makes a thumbnail invalid.
 */
using UnityEngine;

using WorldBuilder.AssetManagment;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Thumbnails from sky boxes, materials and textures, and their bytes.
    /// </summary>
    public class ThumbnailTests
    {
        #region Methods
        /// <summary>
        /// The rows are a 6:1 strip, a 4:3 cross, a 3:4 cross and a 1:6 strip, each with 10-pixel
        /// faces. faceX and faceY are the front face's bottom-left corner in the sky texture.
        /// </summary>
        [Theory]
        [InlineData(60, 10, 40, 0)]
        [InlineData(40, 30, 10, 10)]
        [InlineData(30, 40, 10, 10)]
        [InlineData(10, 60, 0, 40)]
        public void SkyBoxThumbnailCropsTheFrontFaceOfEachLayout(int width, int height, int faceX, int faceY)
        {
            var sky = new Texture2D(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    sky.SetPixel(x, y, new Color(x / 255f, y / 255f, 0f, 1f));

            Texture2D face = ThumbnailCreator.GenerateThumbnailFromSkyboxTexture(sky).GetTextureThumbnail();

            Assert.Equal((10, 10), (face.width, face.height));
            // GetPixels starts at the bottom-left, so index 0 and index 99 are the face's opposite
            // corners, 9 pixels apart on both axes.
            Assert.Equal(new Color(faceX / 255f, faceY / 255f, 0f, 1f), face.GetPixels()[0]);
            Assert.Equal(new Color((faceX + 9) / 255f, (faceY + 9) / 255f, 0f, 1f), face.GetPixels()[99]);
        }

        [Theory]
        [InlineData("_Tint", 0.5f, 0.25f, 0.125f)]
        [InlineData("_Color", 0.25f, 0.125f, 0.0625f)]
        [InlineData(null, 0f, 0f, 0f)]
        public void MaterialSwatchTakesTintTimesExposureOrColor(string property, float r, float g, float b)
        {
            var material = new Material(Shader.Find("Skybox/Panoramic"));
            if (property != null)
                material.SetColor(property, new Color(0.25f, 0.125f, 0.0625f, 0.5f));
            if (property == "_Tint")
                material.SetFloat("_Exposure", 2f);

            Thumbnail swatch = ThumbnailCreator.CreateSingleColorThumbnailFromMaterial(material);

            if (property == null)
            {
                // With neither color set, no swatch is made.
                Assert.Null(swatch);
                return;
            }
            Texture2D texture = swatch.GetTextureThumbnail();
            Assert.Equal((400, 400), (texture.width, texture.height));
            // _Tint is multiplied by _Exposure 2 in red, green and blue only, so 0.25 becomes 0.5;
            // _Color is taken as it is.
            Assert.All(texture.GetPixels(), c => Assert.Equal(new Color(r, g, b, 0.5f), c));
        }

        [Theory]
        [InlineData(800, 400, 400, 200)]
        [InlineData(300, 900, 133, 400)]
        public void DownsizingKeepsTheAspectAndThePicture(int width, int height, int newWidth, int newHeight)
        {
            // 800 by 400 halves to 400 by 200; 300 by 900 scales by 400/900 to 133.3, which comes
            // back as 133.
            var texture = new Texture2D(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    texture.SetPixel(x, y, x < width / 2 ? Color.red : Color.green);

            Texture2D small = ThumbnailCreator.CreateDownSizedThumbnailFromTexture(texture).GetTextureThumbnail();

            Assert.Equal((newWidth, newHeight), (small.width, small.height));
            Assert.Equal(Color.red, small.GetPixels()[1]);
            // Index 1 and index newWidth − 2 are one pixel in from each end of the bottom row,
            // left red and right green.
            Assert.Equal(Color.green, small.GetPixels()[newWidth - 2]);
        }

        [Fact]
        public void ATextureThatFitsIsKeptAsItIs()
        {
            var texture = new Texture2D(400, 300);

            // 400 by 300 is not larger than 400 on either side, so the same texture object comes
            // back.
            Assert.Same(texture, ThumbnailCreator.CreateDownSizedThumbnailFromTexture(texture).GetTextureThumbnail());
        }

        [Fact]
        public void ThumbnailsOfBothTypesTurnToBytesAndBack()
        {
            var texture = new Texture2D(3, 2);
            // One red pixel in a 3 by 2 texture lets the pixel comparison after the round trip
            // tell the pixels apart.
            texture.SetPixel(2, 1, Color.red);
            var picture = new Thumbnail(Thumbnail.ThumbnailType.Texture, texture);
            var video = new Thumbnail(Thumbnail.ThumbnailType.VideoFilePath, "/media/clip.mp4");

            Thumbnail pictureBack = Thumbnail.ThumbnailDeserialized(picture.Type, picture.GetThumbnailAsByteArray());
            Thumbnail videoBack = Thumbnail.ThumbnailDeserialized(video.Type, video.GetThumbnailAsByteArray());

            Assert.Equal(texture.GetPixels(), pictureBack.GetTextureThumbnail().GetPixels());
            Assert.Equal("/media/clip.mp4", videoBack.GetVideoFilePath());
        }

        [Theory]
        [InlineData(Thumbnail.ThumbnailType.VideoFilePath)]
        [InlineData(Thumbnail.ThumbnailType.Texture)]
        public void AMismatchedDataTypeTurnsInvalid(Thumbnail.ThumbnailType type)
        {
            // Each row pairs a type with the other type's data.
            object data = type == Thumbnail.ThumbnailType.Texture ? "/media/clip.mp4" : new Texture2D(2, 2);

            var thumbnail = new Thumbnail(type, data);

            Assert.Equal((Thumbnail.ThumbnailType.Invalid, null), (thumbnail.Type, thumbnail.Data));
            // An invalid thumbnail has no bytes either.
            Assert.Null(thumbnail.GetThumbnailAsByteArray());
        }
        #endregion
    }
}
