/*
 * Represents one export of a project as a directory named by a timestamp and the export name under
 * the project's exports folder. The first constructor starts a new export: it stamps the current
 * time and creates the directory. The second constructor rebuilds the same fields by splitting an
 * existing directory path back apart. Both depend on the shared date pattern, which has exactly
 * one space, between the date and the time.
 */
using System;
using System.Globalization;
using System.IO;

using UnityEngine;

namespace WorldBuilder.Publishing
{
    public class Export
    {
        private const string DATE_FORMAT_PATTERN = "yyyy-MM-dd HH-mm-ss";

        private string m_ExportPath;
        
        private DateTime m_ExportTimeStamp;
        private string m_Name;
        private string m_ProjectName;

        public string ExportPath => m_ExportPath;
        public DateTime ExportTimeStamp => m_ExportTimeStamp;
        public string Name => m_Name;
        public string ProjectName => m_ProjectName;

        public Export(Core.IProject project, string name)
        {
            // The directory name is built from a second DateTime.Now read, not from
            // m_ExportTimeStamp.
            m_Name = name;
            m_ProjectName = project.Name;
            m_ExportTimeStamp = DateTime.Now;
            
            var directoryName = DateTime.Now.ToString(DATE_FORMAT_PATTERN) + " " + name;
            m_ExportPath = Path.Combine(project.ExportsPath, directoryName);
   
            // An existing directory with the same name is reused rather than treated as an error.
            if (!Directory.Exists(m_ExportPath)) Directory.CreateDirectory(m_ExportPath);
        }

        /**
         * Restores an existing export based on a directorized export.
         
         * The export path is assumed to be formatted as follows:
         *      [existing path]/[project name]/[date-time] [export name]
         */
        public Export(string exportPath)
        {
            m_ExportPath = exportPath;
            
            var exportDirectory = new DirectoryInfo(exportPath);
            // The parent folder's name becomes the project name, so the path must end in the
            // project folder followed by the export folder.
            m_ProjectName = exportDirectory.Parent.Name;

            var folder = exportDirectory.Name;
            // The pattern has one inner space, so the second space in the folder name ends the
            // timestamp. The name may itself contain spaces and stays whole after that point. With
            // fewer than two spaces this index is -1, and the Substring call below throws
            // ArgumentOutOfRangeException.
            var spaceIndex = folder.IndexOf(' ', folder.IndexOf(' ') + 1);

            var timestampString = folder.Substring(0, spaceIndex);
            // Parsing is exact and uses the invariant culture, so the folder's timestamp must
            // match the pattern character for character.
            var timeParsesCorrectly = DateTime.TryParseExact(timestampString, DATE_FORMAT_PATTERN, CultureInfo.InvariantCulture, DateTimeStyles.None, out m_ExportTimeStamp);
            
            if(!timeParsesCorrectly) throw new Exception("Parsing of export path for a time stamp failed: " + exportPath);
 
            m_Name = folder.Substring(spaceIndex + 1);
        }
    }
}
