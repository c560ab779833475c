/*
 * Routes one asset import by asset type. Videos and image sequences are handled by a process whose
 * finish status decides between the success callback and the error handler. Any other type is
 * copied into the asset file synchronously. More than one import path is accepted only for image
 * sequences; for the other types it just logs an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.AssetManagment.Processes;
using WorldBuilder.Core;
using WorldBuilder.Core.Processes;
using WorldBuilder.Plugins;
using WorldBuilder.UI;

namespace WorldBuilder.AssetManagment
{
    public static class AssetImportHandler
    {
        public static void ImportAsset(IReferenceProvider referenceProvider, AssetTypes assetType, string assetFilePath, List<string> importPaths, Guid id, Action<Guid> onAssetImportedEvent = null, Action<string> errorHandler = null)
        {
            // A null or empty path list returns silently, so neither callback is invoked.
            if (importPaths == null || importPaths.Count == 0)
                return;

            if (assetType == AssetTypes.Video)
            {
                if (importPaths.Count == 1)
                {
                    var videoLoadProcess = new DownloadVideoWebRequestProcess("LoadVideo", importPaths[0]);
                    // The handler is attached before Start, so a process that finishes inside
                    // Start still reports.
                    videoLoadProcess.onFinished += (status => 
                    {
                        if (status == Daltavio.Processes.Process.ProcessStatus.Success)
                        {
                            var binary = videoLoadProcess.ResultData;
                            // The downloaded bytes are written to assetFilePath, together with the
                            // file name of the single import path.
                            AssetFileHelper.CreateWithBinary(assetFilePath, binary, Path.GetFileName(importPaths[0]));
                            onAssetImportedEvent?.Invoke(id);
                        }
                        else
                        {
                            errorHandler?.Invoke("Failed to save local copy of video");
                        }
                    });
                    videoLoadProcess.Start();
                }
                else
                    Debug.LogError("Importing of many video assets at once not supported");
            }
            else if (assetType == AssetTypes.ImageSequence)
            {
                // Every import path is passed to the process, so ordering the sequence depends on
                // the order of importPaths.
                var imageSequenceProcess = new CreateWBBFileForImageSequenceProcess(referenceProvider, importPaths, assetFilePath);
                imageSequenceProcess.onFinished += (status => 
                {
                    if (status == Daltavio.Processes.Process.ProcessStatus.Success)
                    {
                        onAssetImportedEvent?.Invoke(id);
                    }
                    else
                    {
                        errorHandler?.Invoke("Failed to load image sequence");
                    }
                    
                });
                imageSequenceProcess.Start();
            }
            else
            {
                if (importPaths.Count == 1)
                {
                    // Runs synchronously, so the success callback fires before ImportAsset
                    // returns.
                    AssetFileHelper.Create(assetFilePath, importPaths[0], Path.GetFileName(importPaths[0]));
                    onAssetImportedEvent?.Invoke(id);
                }
                else
                    Debug.LogError("Importing of many assets at once not supported");
            }
        }
    }
}
