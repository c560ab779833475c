using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using WorldBuilder.AssetManagment;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The importer's document pages: PDF pages and LibreOffice-converted slides become images for an image sequence.
    /// </summary>
    [Collection("Engine")]
    public class ImporterTests : IDisposable
    {
        #region Methods
        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void APdfGivesOneImagePerPageInPageOrder()
        {
            List<string> images = ImagesOf(TestMedia.MakeDocument(m_Folder, "doc.pdf"));

            // Page 1 is portrait, page 2 landscape.
            Assert.Equal(2, images.Count);
            Texture2D first = Read(images[0]), second = Read(images[1]);
            Assert.True(first.width < first.height && second.width > second.height);
        }

        [Fact]
        public void ASlideDeckGivesOneImagePerSlide()
        {
            List<string> images = ImagesOf(TestMedia.MakeDocument(m_Folder, "deck.pptx"));

            Assert.Equal(2, images.Count);
            Assert.All(images, image => Assert.True(Read(image).width > Read(image).height));
        }

        [Theory]
        [InlineData("broken.pdf")]
        [InlineData("broken.pptx")]
        public void ABrokenDocumentShowsAnErrorAndGivesNoImages(string file)
        {
            string path = Path.Combine(m_Folder, file);
            File.WriteAllText(path, "no document");

            Assert.Empty(ImagesOf(path));
            TestMedia.ClosePopupNaming(file);
        }

        /// <summary>
        /// The images the import of an image sequence makes from the document (moved into the test folder). The
        /// frames are paced, since the converter takes seconds.
        /// </summary>
        private List<string> ImagesOf(string path)
        {
            var process = new CreateTempFilesForImageSequenceProcess(Builder.Provider, new List<string> { path });
            process.Start();
            TestMedia.Pace(process.IsFinished);
            var images = process.Result.Select(image => Path.Combine(m_Folder, Path.GetFileName(image))).ToList();
            for (int i = 0; i < images.Count; i++) File.Move(process.Result[i], images[i]);
            foreach (string folder in process.Result.Select(Path.GetDirectoryName).Distinct()) Directory.Delete(folder);
            return images;
        }

        private static Texture2D Read(string image)
        {
            var texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(File.ReadAllBytes(image)));
            return texture;
        }
        #endregion

        #region Fields
        private readonly string m_Folder = Directory.CreateTempSubdirectory("ImporterTests").FullName;
        #endregion
    }
}
