using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using PDFtoImage;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Document pages as images: PDF pages are rendered with PDFium; slide decks are turned into a PDF by
    /// LibreOffice, which stands in for PowerPoint.
    /// </summary>
    public partial class AssetImporter
    {
        #region Methods
        /// <summary>
        /// Renders every page of the PDF to a temporary PNG ("[name]_001.png", ...) and passes their paths in page
        /// order; passes null when the file can't be rendered.
        /// </summary>
        public IEnumerator CreateTempPDFImages(string path, Action<List<string>> resultCallback)
        {
            byte[] pdf = null;
            int pageCount = 0;
            if (!TryDocumentStep(path, () => pageCount = Conversion.GetPageCount(pdf = File.ReadAllBytes(path))))
            {
                resultCallback?.Invoke(null);
                yield break;
            }
            string folder = Directory.CreateTempSubdirectory("WorldBuilder").FullName;
            string name = Path.GetFileNameWithoutExtension(path);
            var images = new List<string>();
            for (int page = 0; page < pageCount; page++)
            {
                string image = Path.Combine(folder, $"{name}_{page + 1:D3}.png");
                int index = page;
                if (!TryDocumentStep(path, () => Conversion.SavePng(image, pdf, index, options: new RenderOptions(Dpi: PDF_DPI))))
                {
                    Directory.Delete(folder, true);
                    resultCallback?.Invoke(null);
                    yield break;
                }
                images.Add(image);
                // One page a frame, so the frame loop goes on while a long document renders.
                yield return null;
            }
            resultCallback?.Invoke(images);
        }

        /// <summary>
        /// Converts the slide deck to PDF with LibreOffice (`soffice --headless --convert-to pdf` in a temporary
        /// folder), then renders its pages as CreateTempPDFImages does. The converter's console output is passed
        /// along; when the converter can't run or writes no PDF, the list is empty.
        /// </summary>
        public IEnumerator CreateTempPowerPointImages(string path, Action<List<string>, string> resultCallback)
        {
            string folder = Directory.CreateTempSubdirectory("WorldBuilder").FullName;
            var info = new ProcessStartInfo(CONVERTER) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // A profile of its own, so a LibreOffice the user has open does not take the job over.
            info.ArgumentList.Add("-env:UserInstallation=" + new Uri(Path.Combine(folder, "profile")).AbsoluteUri);
            foreach (string argument in new[] { "--headless", "--convert-to", "pdf", "--outdir", folder, Path.GetFullPath(path) })
                info.ArgumentList.Add(argument);
            Process converter;
            Task<string> output, errors;
            try
            {
                converter = Process.Start(info);
                output = converter.StandardOutput.ReadToEndAsync();
                errors = converter.StandardError.ReadToEndAsync();
            }
            catch (Exception e)
            {
                Directory.Delete(folder, true);
                resultCallback?.Invoke(new List<string>(), CONVERTER + " could not be started: " + e.Message);
                yield break;
            }
            while (!converter.HasExited || !output.IsCompleted || !errors.IsCompleted) yield return null;
            converter.Dispose();

            List<string> images = new List<string>();
            string pdf = Path.Combine(folder, Path.GetFileNameWithoutExtension(path) + ".pdf");
            if (File.Exists(pdf)) yield return CreateTempPDFImages(pdf, result => images = result);
            Directory.Delete(folder, true);
            resultCallback?.Invoke(images, output.Result + errors.Result);
        }

        private static bool TryDocumentStep(string path, Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("PDF " + path + " could not be rendered: " + e.Message);
                return false;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// LibreOffice's command line program.
        /// </summary>
        private const string CONVERTER = "soffice";

        /// <summary>
        /// Resolution pages are rendered at.
        /// </summary>
        private const int PDF_DPI = 150;
        #endregion
    }
}
