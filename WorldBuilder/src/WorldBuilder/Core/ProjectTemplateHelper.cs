using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

using WorldBuilder.Settings;
using WorldBuilder.Parameter;

namespace WorldBuilder.Core
{
    /// <summary>
    /// Holds naming conventions for project templates and functions to unpack them.
    /// </summary>
    public static class ProjectTemplateHelper
    {
        #region Public
        /// <summary>
        /// These names are static fields, not constants, so any code can change them.
        /// </summary>
        public static string BANNER_FILENAME = "Template_Banner.png";

        public static string DESCRIPTION_FILENAME = "Description.txt";

        public static string PROJECT_FOLDER_NAME = "Project";

        public static string PROJECT_SETTINGS_FILE_NAME = "projectSettings.json";

        public static string DATETIME_FILENAME = "DateTime.txt";
        #endregion

        /// <summary>
        /// Unzip template project downloaded from the file cloud server.
        /// </summary>
        /// <param name="templatePath"> Typically home/KEY_STORE then "/world-builder-projecttemplates/Templates/ExampleProject1"</param>
        /// <param name="filePath"> Should let you select the downloaded zip file. For example: /local/path/to/main/htc_viveport_64_win/library/2044784536_Project_template.zip"</param>
        public static void UnzipAndDeleteTemplateProjectZip(string templatePath, string filePath)
        {
            // If the template has been downloaded from cloud storage, it will be a .zip file, so we need to extract and delete the zip file first
            if (!System.IO.File.Exists(filePath)) // We are dealing with a .wbt file and don't need to worry about unzipping
                return;

            // At this point, we are dealing with .zip, so we are going to extract and then delete it
            // We want to prioritize zips<--Project<--files

            // Forunately, this seems to be the default behavior of ZipFile.ExtractToDirectory()

            // destinationDirectoryName
            // String.-> string The path to the directory to place the extracted files in, specified as a relative or absolute path. 
            // A relative path is interpreted as relative to the current working directory.

            // Example:
            // destinationDirectoryName: /Users/developer/Library/Application Support/A Daltavio Company/World Builder/projecttemplates/Templates/ExampleProject1
            // sourceArchiveFileName: /local/path/to/main/htc_viveport_64_win/library/2044784536_Project_template.wbt

            // This is the default behavior, but if we want to support zip files that are not provided by our own servers (ie. a user manually chooses the .zip file via 'Choose Project Template File')
            // We will check if the zip file already has a 'Project' folder within it's root or if it is a bunch of files & folders without the enclosure of the project folder

            // We should go through the zip files root directory and if we find 'Project' then we extract to destinationDirectoryName (above)
            // If we see a bunch of files all around in the source zip we must first create a 'Project' folder inside destinationDirectoryName, then extract

            // Default to extracting the zip file regardless if it has a root folder or not, only not nest further if the zip file has a root folder in it's zip hierarchy
            bool sourceZipHasRootFolder = false;

            // Operate on the zip archive
            using (ZipArchive archive = ZipFile.Open(filePath, ZipArchiveMode.Read))
            {
                // PROJECT_FOLDER_NAME = "Project"
                string projectFolderName = ProjectTemplateHelper.PROJECT_FOLDER_NAME.ToLower();
                // A case-insensitive match of a root "Project/" folder.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Prevent: "/local/path/to/main/htc_viveport_64_win/library/2044784536_Project_template.zip/Project/zones<--Project<--pictures/wbt_project_settings.json" from being caught and enabling sourceZipHasRootFolder
                    if (entry.FullName.ToLower().StartsWith(projectFolderName + "/") && !entry.FullName.Contains(PROJECT_SETTINGS_FILE_NAME))
                    {
                        sourceZipHasRootFolder = true;
                        break;
                    }
                }
            }

            // Without a root folder, the files go into a new Project folder, so both layouts end
            // up the same.
            var destinationDirectoryName = sourceZipHasRootFolder ? templatePath :
                                        System.IO.Path.Combine(templatePath, PROJECT_FOLDER_NAME);

            // Throws if a file with the same path already exists in the destination, and then the
            // zip is not deleted.
            ZipFile.ExtractToDirectory(filePath, destinationDirectoryName);

            // cleanup
            File.Delete(filePath);
        }
    }
}
