/*
 * A Process that collects the direct subfolders of a root folder as template paths. If the root is
 * missing, it creates it and succeeds with no paths. ExtendHashset supplies the AddRange that
 * merges the directory array into the set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Daltavio.Processes;

namespace WorldBuilder.Core.Processes
{
    public class GetProjectTemplatePathProcess : Process
    {
        #region Properties
        /// <summary>
        /// Copies the set on each access; the order follows the HashSet, not the file system.
        /// </summary>
        public string[] Paths => m_Paths.ToArray();
        #endregion
        #region Methods
        public GetProjectTemplatePathProcess(string rootPath) : base("GetProjectTemplatePathProcess")
        {
            m_RootPath = rootPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Check if the root folder exists.
            if (!System.IO.Directory.Exists(m_RootPath)) 
            {
                // If it hasn't been created now, indicate success despite no file existing.
                System.IO.Directory.CreateDirectory(m_RootPath);
                // A freshly created folder has no subfolders, so there is nothing to list.
                m_Status = ProcessStatus.Success;
                yield break;
            }

            // Append all folders in root to paths.
            m_Paths.AddRange(System.IO.Directory.GetDirectories(m_RootPath));
        }
        #endregion
        #region Fields
        protected string m_RootPath = "";
        protected HashSet<string> m_Paths = new HashSet<string>();
        #endregion
    }

    public static class ExtendHashset
    {
        /// <summary>
        /// Duplicate values are skipped without error by HashSet.Add.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> hashSet, T[] values)
        {
            if (values == null) throw new System.IO.InvalidDataException("values[] may not be null");
            foreach (var entry in values)
            {
                hashSet.Add(entry);
            }
        }
    }
}
