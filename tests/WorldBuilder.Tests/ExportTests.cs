/*
 * Checks export folder naming. Export with a project and a name creates a folder under the
 * project's ExportsPath, named by a second-precise time stamp, a space and the name. Export with a
 * path reads those parts back. xUnit builds a new instance per test, so each test gets its own
 * temporary folder, made by the constructor and removed recursively by Dispose.
 */
using System;
using System.Globalization;
using System.IO;

using WorldBuilder.Core;
using WorldBuilder.Publishing;
using WorldBuilder.Settings;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Export folders of a project.
    /// </summary>
    public class ExportTests : IDisposable
    {
        #region Methods
        public ExportTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Project = new TestProject(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ExportMakesATimeStampedFolderThatReadsBack()
        {
            var export = new Export(m_Project, "Final Show Room");

            // The first 19 characters are the stamp in yyyy-MM-dd HH-mm-ss form, and the rest must
            // end with a space and the name.
            var folder = Path.GetFileName(export.ExportPath);
            Assert.Equal(m_Project.ExportsPath, Path.GetDirectoryName(export.ExportPath));
            Assert.True(Directory.Exists(export.ExportPath));
            Assert.EndsWith(" Final Show Room", folder);
            Assert.True(DateTime.TryParseExact(folder.Substring(0, 19), "yyyy-MM-dd HH-mm-ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime stamp));
            // The folder name keeps only whole seconds, so the parsed stamp can differ from
            // ExportTimeStamp by a fraction; two seconds of slack covers that.
            Assert.True((stamp - export.ExportTimeStamp).Duration() < TimeSpan.FromSeconds(2));

            var restored = new Export(export.ExportPath);

            Assert.Equal("Demo Project", restored.ProjectName);
            Assert.Equal("Final Show Room", restored.Name);
            Assert.Equal(stamp, restored.ExportTimeStamp);
        }

        /// <summary>
        /// Without a space there is no stamp to split off, and a first part that is no date cannot
        /// be parsed; either folder must make the constructor throw.
        /// </summary>
        [Theory]
        [InlineData("NoSpaces")]
        [InlineData("not-a-date 12-00-00 Export")]
        public void ABadFolderNameThrows(string folder)
        {
            Assert.ThrowsAny<Exception>(() => new Export(Path.Combine(m_Project.ExportsPath, folder)));
        }
        #endregion

        #region Fields
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly TestProject m_Project;
        #endregion

        /// <summary>
        /// The project a caller hands to Export, laid out as [path]/[project name]/[export].
        /// </summary>
        private class TestProject : IProject
        {
            /// <summary>
            /// Puts exports at folder/Demo Project. The other members return the folder, null or an
            /// empty array, or do nothing.
            /// </summary>
            public TestProject(string folder)
            {
                Path = folder;
                ExportsPath = System.IO.Path.Combine(folder, Name);
            }

            public string Name => "Demo Project";
            public string Path { get; }
            public string AssetPath => Path;
            public string ExportsPath { get; }
            public string TempDirectoryPath => Path;
            public ISettingsSystem ProjectSettings => null;
            public ILocation[] ILocations => new ILocation[0];
            public string BuilderProjectSettingsFileName => "projectSettings.json";
            public void DeleteExport(Export export) { }
            public void SavePublishingTargetList() { }
            public void AddPublishingTarget(PublishingTarget target) { }
            public void DeletePublishingTarget(PublishingTarget target) { }
            public void SavePlacingSlots() { }
        }
    }
}
