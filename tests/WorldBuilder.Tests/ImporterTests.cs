using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.AssetManagment;
using WorldBuilder.UI;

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
            string pdf = Path.Combine(m_Folder, "doc.pdf");
            File.WriteAllText(pdf, TWO_PAGE_PDF, Encoding.ASCII);

            List<string> images = ImagesOf(pdf);

            // Page 1 is portrait, page 2 landscape.
            Assert.Equal(2, images.Count);
            Texture2D first = Read(images[0]), second = Read(images[1]);
            Assert.True(first.width < first.height && second.width > second.height);
        }

        [Fact]
        public void ASlideDeckGivesOneImagePerSlide()
        {
            string flat = Path.Combine(m_Folder, "deck.fodp");
            File.WriteAllText(flat, TWO_SLIDE_FLAT_PRESENTATION);
            RunLibreOffice("--convert-to", "pptx", "--outdir", m_Folder, flat);

            List<string> images = ImagesOf(Path.Combine(m_Folder, "deck.pptx"));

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

            VisualElement popup = ((PopupSystem)Builder.Provider.PopupSystem).CurrentPopup;
            Assert.Contains(file, popup.Q<Label>("text").text);
            popup.Q<Button>().Click();
        }

        /// <summary>
        /// The images the import of an image sequence makes from the document (moved into the test folder). The
        /// frames are paced, since the converter takes seconds.
        /// </summary>
        private List<string> ImagesOf(string path)
        {
            var process = new CreateTempFilesForImageSequenceProcess(Builder.Provider, new List<string> { path });
            process.Start();
            for (int frame = 0; frame < 6000 && !process.IsFinished(); frame++)
            {
                Engine.Step();
                Thread.Sleep(10);
            }
            Assert.True(process.IsFinished());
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

        private void RunLibreOffice(params string[] arguments)
        {
            var info = new ProcessStartInfo("soffice") { RedirectStandardOutput = true };
            info.ArgumentList.Add("-env:UserInstallation=" + new Uri(Path.Combine(m_Folder, "profile")).AbsoluteUri);
            info.ArgumentList.Add("--headless");
            foreach (string argument in arguments) info.ArgumentList.Add(argument);
            using (var soffice = System.Diagnostics.Process.Start(info))
            {
                soffice.StandardOutput.ReadToEnd();
                soffice.WaitForExit();
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Two empty pages, 100x200 and 300x100 points (PDFium finds the objects without a cross-reference table).
        /// </summary>
        private const string TWO_PAGE_PDF = "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n" +
            "2 0 obj<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2>>endobj\n" +
            "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 100 200]>>endobj\n" +
            "4 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 300 100]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF";

        /// <summary>
        /// A flat OpenDocument presentation with two slides.
        /// </summary>
        private const string TWO_SLIDE_FLAT_PRESENTATION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
            "xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" " +
            "xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\" " +
            "office:mimetype=\"application/vnd.oasis.opendocument.presentation\"><office:body><office:presentation>" +
            "<draw:page draw:name=\"A\"><draw:frame svg:x=\"1cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"3cm\"><draw:text-box><text:p>One</text:p></draw:text-box></draw:frame></draw:page>" +
            "<draw:page draw:name=\"B\"><draw:frame svg:x=\"1cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"3cm\"><draw:text-box><text:p>Two</text:p></draw:text-box></draw:frame></draw:page>" +
            "</office:presentation></office:body></office:document>";

        private readonly string m_Folder = Directory.CreateTempSubdirectory("ImporterTests").FullName;
        #endregion
    }
}
