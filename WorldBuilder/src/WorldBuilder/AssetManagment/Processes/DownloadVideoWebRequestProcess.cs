using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Daltavio.Processes;

namespace WorldBuilder.AssetManagment.Processes
{
    /// <summary>
    /// Reads a video from a local path or a file:// URL into ResultData. A file that can't be read
    /// ends the process with Failed and leaves ResultData null.
    /// </summary>
    public class DownloadVideoWebRequestProcess : Process
    {
        #region Properties
        /// <summary>
        /// The video's bytes once the process has succeeded.
        /// </summary>
        public byte[] ResultData => m_ResultData;
        #endregion

        #region Methods
        /// <summary>
        /// A process reading the video at path (a local path or a file:// URL).
        /// </summary>
        public DownloadVideoWebRequestProcess(string name, string path) : base(name)
        {
            m_Path = path;
        }

        protected override IEnumerator ProcessFunc()
        {
            try
            {
                string path = m_Path.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(m_Path).LocalPath : m_Path;
                m_ResultData = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not read video [{m_Path}]: {e.Message}");
                m_Status = ProcessStatus.Failed;
            }
            yield break;
        }
        #endregion

        #region Fields
        private string m_Path = null;
        private byte[] m_ResultData = null;
        #endregion
    }
}
