/*
 * Packs the given files into one asset bundle at m_AssetFilePath with AssetFileHelper.Create, then
 * deletes every source file, all in a single step with no progress updates.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Daltavio.Processes;
using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    public class CreateWBBFileFromPathsProcess : Process
    {
        private string m_AssetFilePath;
        private List<string> m_Paths;

        public CreateWBBFileFromPathsProcess(string assetFilePath, List<string> paths) : base("CreateWBBFileFromPaths", null)
        {
            m_AssetFilePath = assetFilePath;
            m_Paths = paths;
        }

        protected override IEnumerator ProcessFunc()
        {
            AssetFileHelper.Create(m_AssetFilePath, m_Paths.ToArray());
            // Deletion follows Create so the files are still present while they are packed.
            foreach (string filePath in m_Paths) File.Delete(filePath);
            yield break;
        }
    }
}
