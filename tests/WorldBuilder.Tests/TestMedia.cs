using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using UnityEngine;
using UnityEngine.UIElements;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Documents the importer turns into page images, and pacing the frame loop while LibreOffice converts them.
    /// </summary>
    internal static class TestMedia
    {
        #region Methods
        /// <summary>
        /// Writes into the folder a two-page PDF (portrait, then landscape), or a two-slide deck LibreOffice saves as
        /// PPTX; the document's path.
        /// </summary>
        public static string MakeDocument(string folder, string file)
        {
            string path = Path.Combine(folder, file);
            if (file.EndsWith(".pdf"))
            {
                File.WriteAllText(path, TWO_PAGE_PDF, Encoding.ASCII);
                return path;
            }
            string flat = Path.ChangeExtension(path, ".fodp");
            File.WriteAllText(flat, TWO_SLIDE_PRESENTATION);
            var info = new ProcessStartInfo("soffice") { RedirectStandardOutput = true };
            info.ArgumentList.Add("-env:UserInstallation=" + new Uri(Path.Combine(folder, "profile")).AbsoluteUri);
            foreach (string argument in new[] { "--headless", "--convert-to", "pptx", "--outdir", folder, flat })
                info.ArgumentList.Add(argument);
            using (var soffice = System.Diagnostics.Process.Start(info))
            {
                soffice.StandardOutput.ReadToEnd();
                soffice.WaitForExit();
            }
            return path;
        }

        /// <summary>
        /// Steps the frame loop until done, pacing the frames since LibreOffice takes seconds.
        /// </summary>
        public static void Pace(Func<bool> done)
        {
            for (int frame = 0; frame < 6000 && !done(); frame++)
            {
                Engine.Step();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Closes the popup shown, after checking that its text names the file.
        /// </summary>
        public static void ClosePopupNaming(string file)
        {
            VisualElement popup = Builder.Provider.GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>(className: "popup");
            Assert.Contains(file, popup.Q<Label>("text").text);
            popup.Q<Button>().Click();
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
        /// A flat OpenDocument presentation with two empty slides.
        /// </summary>
        private const string TWO_SLIDE_PRESENTATION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
            "xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" office:version=\"1.2\" " +
            "office:mimetype=\"application/vnd.oasis.opendocument.presentation\"><office:body><office:presentation>" +
            "<draw:page draw:name=\"A\"/><draw:page draw:name=\"B\"/></office:presentation></office:body></office:document>";
        #endregion
    }
}
