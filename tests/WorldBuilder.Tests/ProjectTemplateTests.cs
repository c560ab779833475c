/*
 * Tests template unzipping and the folder-listing process inside a unique folder under the system
 * temp path. The constructor creates that folder and Dispose deletes it recursively. The unzip
 * theory builds a zip whose entries each contain their own name. It expects every file to end up
 * under a Project folder, with entries already under Project staying there and the rest placed
 * beneath it, and it expects the zip to be deleted. A missing zip must create nothing. The process
 * tests start GetProjectTemplatePathProcess and step the engine until it finishes. They expect it
 * to report only subdirectories and to create a missing root.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

using UnityEngine;

using Daltavio.Processes;

using WorldBuilder.Core;
using WorldBuilder.Core.Processes;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Unpacking project templates and listing the template folders.
    /// </summary>
    [Collection("Engine")]
    public class ProjectTemplateTests : IDisposable
    {
        #region Methods
        public ProjectTemplateTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Theory]
        [InlineData("Project/scene.json", "Project/scene.json")]
        [InlineData("scene.json", "Project/scene.json")]
        [InlineData("projectSettings.json|scene.json", "Project/projectSettings.json|Project/scene.json")]
        [InlineData("ProjectFiles/scene.json", "Project/ProjectFiles/scene.json")]
        public void UnzipPutsTheFilesUnderProjectAndDeletesTheZip(string entries, string expectedFiles)
        {
            var zipPath = Path.Combine(m_Folder, "template.zip");
            // One zip entry is written per '|'-separated name, with the entry's own path as its
            // content.
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var entry in entries.Split('|'))
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                    {
                        writer.Write(entry);
                    }
                }
            }
            var templatePath = Path.Combine(m_Folder, "Template");

            ProjectTemplateHelper.UnzipAndDeleteTemplateProjectZip(templatePath, zipPath);

            // Relative paths are turned to forward slashes and sorted ordinally, so the comparison
            // does not depend on the OS separator or the enumeration order. For example,
            // "Project/projectSettings.json" sorts before "Project/scene.json" because 'p' < 's'.
            var files = Directory.GetFiles(templatePath, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(templatePath, f).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal);
            Assert.Equal(expectedFiles.Split('|'), files);
            Assert.False(File.Exists(zipPath));
        }

        [Fact]
        public void UnzipOfAMissingZipDoesNothing()
        {
            var templatePath = Path.Combine(m_Folder, "Template");

            ProjectTemplateHelper.UnzipAndDeleteTemplateProjectZip(templatePath, Path.Combine(m_Folder, "none.zip"));

            Assert.False(Directory.Exists(templatePath));
        }

        [Fact]
        public void ProcessListsTheTemplateFolders()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "First"));
            Directory.CreateDirectory(Path.Combine(m_Folder, "Second"));
            // This plain file at the root must not show up among the listed template folders.
            File.WriteAllText(Path.Combine(m_Folder, "file.txt"), "");

            var process = RunProcess(m_Folder);

            Assert.Equal(Process.ProcessStatus.Success, process.Status);
            // The names are sorted because the order in which the process lists folders is not
            // relied on.
            Assert.Equal(new[] { "First", "Second" }, process.Paths.Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ProcessCreatesAMissingRootAndSucceeds()
        {
            var root = Path.Combine(m_Folder, "Templates");

            var process = RunProcess(root);

            Assert.Equal(Process.ProcessStatus.Success, process.Status);
            Assert.True(Directory.Exists(root));
            Assert.Empty(process.Paths);
        }

        private static GetProjectTemplatePathProcess RunProcess(string root)
        {
            var process = new GetProjectTemplatePathProcess(root);
            process.Start();
            // The loop gives the process at most 100 frames, so a process that never finishes
            // fails the assert below instead of hanging the test.
            for (int i = 0; i < 100 && !process.IsFinished(); i++)
            {
                Engine.Step();
            }
            Assert.True(process.IsFinished());
            return process;
        }
        #endregion

        #region Fields
        /// <summary>
        /// xUnit creates a new class instance for each test, and the Guid gives each instance its
        /// own folder.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        #endregion
    }
}
