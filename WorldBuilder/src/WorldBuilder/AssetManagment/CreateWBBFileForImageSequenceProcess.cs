/*
 * Builds one asset bundle file at the destination path from either a single document or a set of
 * images. A single PDF or PowerPoint file is first converted into temporary page images through
 * the asset importer; a single image is used as it is; several files must all be images. The image
 * paths are then packed with AssetFileHelper.Create, progress is reported in steps, and temporary
 * page images are removed afterwards. Unsupported input sets the status to Failed and ends the
 * coroutine before anything is written.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Daltavio.Processes;
using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    public class CreateWBBFileForImageSequenceProcess : Process
    {
        private IReferenceProvider m_ReferenceProvider = null;
        private List<string> m_ImportPaths;
        private string m_DestinationPath;

        public CreateWBBFileForImageSequenceProcess(IReferenceProvider referenceProvider, List<string> importPaths, string destinationPath) : base("CreateWBBFileForImageSequence", null)
        {
            m_ReferenceProvider = referenceProvider;
            m_ImportPaths = importPaths;
            m_DestinationPath = destinationPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            List<string> imagePaths = null;
            // Progress runs 0, 0.33, 0.66 for a single file and 0, 0.5 for several, with a yield
            // between steps.
            ChangeProgress(0);
            if (m_ImportPaths.Count == 1)
            {
                string ending = Path.GetExtension(m_ImportPaths[0]).ToLower();
                IAssetImporter assetImporter = m_ReferenceProvider.AssetImporter;
                if (ending == ".pdf")
                {
                    // imagePaths is read right after this yield, so the check below depends on the
                    // callback having run before the coroutine resumes.
                    yield return assetImporter.CreateTempPDFImages(m_ImportPaths[0], (result) => imagePaths = result);
                    // An empty or failed conversion ends the process as failed with no bundle
                    // written. For slides, the error is reported through HandleProcessOutput.
                    if (imagePaths == null || imagePaths.Count == 0)
                    {
                        m_Status = ProcessStatus.Failed;
                        yield break;
                    }
                }
                else if (ending == ".ppt" || ending == ".pptx")
                {
                    // The callback both stores the result and reports errors, so a failed slide
                    // conversion has already shown its popup by the status check below.
                    yield return assetImporter.CreateTempPowerPointImages(m_ImportPaths[0], (result, processOutput) =>
                    {
                        imagePaths = result;
                        HandleProcessOutput(imagePaths, processOutput, Path.GetFileName(m_ImportPaths[0]));
                    });
                    if (imagePaths == null || imagePaths.Count == 0)
                    {
                        m_Status = ProcessStatus.Failed;
                        yield break;
                    }
                }
                else if (AssetTypeUtilities.GetAssetTypeByFileEnding(ending) == AssetTypes.Image)
                {
                    // The same list object is assigned, not copied; the reference comparison
                    // before deletion relies on this to recognise the user's file.
                    imagePaths = m_ImportPaths;
                }
                else
                {
                    Debug.LogError(" File Ending " + ending + " not supported. ");
                    m_Status = ProcessStatus.Failed;
                    yield break;
                }
                ChangeProgress(0.33f);
                yield return null;
                // Create runs between progress updates, and the temporary images must still exist
                // at this point, which is why deletion comes after it.
                AssetFileHelper.Create(m_DestinationPath, imagePaths.ToArray());
                ChangeProgress(0.66f);
                yield return null;
                // Only the temporary page images are deleted; a single plain image is the user's
                // own file and is kept.
                if (imagePaths != m_ImportPaths) foreach (var path in imagePaths) File.Delete(path);
            }
            else
            {
                // The first file that is not an image fails the whole import before anything is
                // written. With an empty list, imagePaths stays null and ToArray throws.
                foreach(string file in m_ImportPaths)
                {
                    string ending = Path.GetExtension(file).ToLower();
                    if (AssetTypeUtilities.GetAssetTypeByFileEnding(ending) != AssetTypes.Image)
                    {
                        Debug.LogError("All Files selected for import must be image files. One has the wrong file ending " + ending);
                        m_Status = ProcessStatus.Failed;
                        yield break;
                    }
                    else imagePaths = m_ImportPaths;
                }
                ChangeProgress(0.5f);
                yield return null;
                AssetFileHelper.Create(m_DestinationPath, imagePaths.ToArray());
            }
        }

        /// <summary>
        /// Only reports errors and stores nothing; the caller checks imagePaths itself. A null list
        /// shows a generic error. An empty list with output shows the PowerPoint message when the
        /// output holds the checked code, and a generic one otherwise.
        /// </summary>
        private void HandleProcessOutput(List<string> imagePaths, string processOutput, string fileName)
        {
            if (imagePaths == null) m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file: " + fileName);
            else if (imagePaths.Count == 0 && !string.IsNullOrEmpty(processOutput))
            {
                if (processOutput.Contains("80040154"))
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file " + fileName + ", because Power Point is not installed on your device");
                }
                else
                {
                    m_ReferenceProvider.PopupSystem.ShowErrorPopup("Failed to generate image sequence for file " + fileName);
                }
            }
        }
    }
}
