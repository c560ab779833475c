/*
 * Turns a list of picked files into a flat list of image paths for an image sequence. Image files
 * pass through unchanged, while PDF and PowerPoint files are converted into temporary page images
 * by the asset importer, with the results collected by HandleResult. Result fills in input order
 * while the process runs. Files of other types are skipped without a message.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Daltavio.Processes;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    public class CreateTempFilesForImageSequenceProcess : Process
    {
        private IReferenceProvider m_ReferenceProvider = null;
        private List<string> m_FilePaths;
        private List<string> m_Result = new List<string>();
        public List<string> Result => m_Result;

        public CreateTempFilesForImageSequenceProcess(IReferenceProvider referenceProvider, List<string> filePaths) : base("CreateTempFilesForImageSequence", null)
        {
            m_ReferenceProvider = referenceProvider;
            m_FilePaths = filePaths;
        }

        protected override IEnumerator ProcessFunc()
        {
            IAssetImporter assetImporter = m_ReferenceProvider.AssetImporter;

            foreach (string file in m_FilePaths)
            {
                string ending = Path.GetExtension(file).ToLower();
                string fileName = Path.GetFileName(file);
                switch (ending)
                {
                    case ".jpg": case ".jpeg": case ".png": case ".webp":
                        m_Result.Add(file);
                        break;
                    case ".pdf":
                        // The source file is deleted once the conversion step returns, whether or
                        // not any pages came out.
                        yield return assetImporter.CreateTempPDFImages(file, (result) => HandleResult(fileName, result));
                        File.Delete(file);
                        break;
                    case ".ppt": case ".pptx":
                        // The slide converter also passes its process output, which HandleResult
                        // inspects to pick an error message.
                        yield return assetImporter.CreateTempPowerPointImages(file, (result, processOutput) => HandleResult(fileName, result, processOutput));
                        File.Delete(file);
                        break;
                    default:
                        continue;
                }
            }
            yield break;
        }

        /// <summary>
        /// A null list means failure and shows an error. An empty list with process output also
        /// shows an error, using the PowerPoint message when the output holds the checked code. In
        /// every other case the paths, possibly none, are appended to Result.
        /// </summary>
        private void HandleResult(string fileName, List<string> filePaths, string processOutput = null)
        {
            if (filePaths == null) m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file: " + fileName);
            else if (filePaths.Count == 0 && !string.IsNullOrEmpty(processOutput))
            {
                if (processOutput.Contains("80040154"))
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file: " + fileName + ", because you probably don't have Power Point installed on your device");
                }
                else
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file: " + fileName);
                }
            }
            else m_Result.AddRange(filePaths);
        }
    }
}
