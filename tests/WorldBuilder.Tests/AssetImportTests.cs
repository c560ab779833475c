/*
 * Tests of asset import: AssetImportHandler.ImportAsset and the import processes, run against
 * files written into a temporary folder that each test gets for itself. Import waits, through
 * TestMedia.Pace, until the success callback gives an id, and Entries reads the entry names back
 * from the bundle at Bundle. Bundle is built from that folder and the test's id. The Engine
 * collection keeps these tests from running in parallel with other tests in that collection.
 * Dispose then deletes the folder and everything in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.AssetManagment.Processes;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Files and documents imported into asset bundles.
    /// </summary>
    [Collection("Engine")]
    public class AssetImportTests : IDisposable
    {
        #region Methods
        public void Dispose()
        {
            // xUnit calls this after each test, so the recursive delete removes that test's bundle
            // and the files it wrote.
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ASingleFileBecomesABundleHoldingIt()
        {
            const string file = "photo.png";
            // The file holds the text "content of photo.png", and the bundle entry must match it
            // byte for byte.
            string path = Write(file);

            Guid? imported = Import(AssetTypes.Image, path);

            Assert.Equal(m_Id, imported);
            Assert.Equal(new[] { file }, Entries());
            Assert.Equal(File.ReadAllBytes(path), AssetFileHelper.GetDataFromZipFile(Bundle, file));
        }

        [Fact]
        public void AVideoIsReadIntoTheBundle()
        {
            string path = Write("clip.mp4");

            // The video is passed as a file URI, yet its bundle entry is still named after the
            // bare file name.
            Guid? imported = Import(AssetTypes.Video, new Uri(path).AbsoluteUri);

            Assert.Equal(m_Id, imported);
            Assert.Equal(File.ReadAllBytes(path), AssetFileHelper.GetDataFromZipFile(Bundle, "clip.mp4"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void ImagesBecomeOneImageSequenceBundleAndAreKept(int count)
        {
            // A single image still makes a sequence bundle, and its entries keep the order of the
            // input paths.
            string[] images = Enumerable.Range(1, count).Select(i => Write($"frame{i}.png")).ToArray();

            Guid? imported = Import(AssetTypes.ImageSequence, images);

            Assert.Equal(m_Id, imported);
            Assert.Equal(images.Select(Path.GetFileName), Entries());
            Assert.All(images, image => Assert.True(File.Exists(image)));
        }

        [Theory]
        [InlineData("doc.pdf")]
        [InlineData("deck.pptx")]
        public void ADocumentBecomesABundleOfItsPageImagesAndTheTemporaryImagesGo(string file)
        {
            // Only WorldBuilder* temp folders that appear after this snapshot are checked and
            // removed below.
            string[] before = Directory.GetDirectories(Path.GetTempPath(), "WorldBuilder*");

            Guid? imported = Import(AssetTypes.ImageSequence, TestMedia.MakeDocument(m_Folder, file));

            Assert.Equal(m_Id, imported);
            string name = Path.GetFileNameWithoutExtension(file);
            // Each generated document has two pages, named after the document with one-based,
            // three-digit numbers, for example doc_001.png and doc_002.png.
            Assert.Equal(new[] { name + "_001.png", name + "_002.png" }, Entries());
            // The 2×2 size is replaced when LoadImage succeeds; the page must then be wider than
            // it is tall.
            var page = new Texture2D(2, 2);
            Assert.True(page.LoadImage(AssetFileHelper.GetDataFromZipFile(Bundle, name + "_002.png")));
            Assert.True(page.width > page.height);
            // Each new folder must already be empty of page images, because the non-recursive
            // Directory.Delete needs an empty folder.
            foreach (string folder in Directory.GetDirectories(Path.GetTempPath(), "WorldBuilder*").Except(before))
            {
                Assert.Empty(Directory.GetFiles(folder));
                Directory.Delete(folder);
            }
        }

        [Theory]
        [InlineData(AssetTypes.Video, "a.mp4|b.mp4", "Importing of many video assets at once not supported", null)]
        [InlineData(AssetTypes.Video, "missing.mp4", "Could not read video", "Failed to save local copy of video")]
        [InlineData(AssetTypes.ImageSequence, "a.png|notes.txt", "must be image files", "Failed to load image sequence")]
        [InlineData(AssetTypes.ImageSequence, "broken.pdf", "could not be rendered", "Failed to load image sequence")]
        [InlineData(AssetTypes.ImageSequence, "broken.pptx", null, "Failed to load image sequence")]
        public void AFailedImportReportsAndWritesNoBundle(AssetTypes type, string files, string logged, string handled)
        {
            // The paths are split on '|'; missing.mp4 is the only one never written, so it does
            // not exist.
            string[] paths = files.Split('|').Select(file => file == "missing.mp4" ? Path.Combine(m_Folder, file) : Write(file)).ToArray();
            Guid? imported = null;
            string error = null;

            string log = Builder.CaptureLog(() =>
            {
                AssetImportHandler.ImportAsset(Builder.Provider, type, Bundle, paths.ToList(), m_Id, id => imported = id, message => error = message);
                // When handled is null, no error callback is expected, so the wait ends at once
                // and error must stay null.
                TestMedia.Pace(() => handled == null || error != null || imported != null);
            });

            // A null logged becomes "", which every log contains, so it asks for no message.
            Assert.Contains(logged ?? "", log);
            Assert.Equal(handled, error);
            Assert.Null(imported);
            Assert.False(File.Exists(Bundle));
            // A broken .pptx leaves a popup, which is closed by its name here.
            if (files.EndsWith(".pptx"))
                TestMedia.ClosePopupNaming("broken.pptx");
        }

        [Fact]
        public void TempFilesPassImagesTurnPdfPagesAndSkipOtherFiles()
        {
            // Result count 4 traced: a.png and b.jpg pass unchanged, the pdf becomes its two pages
            // at its own position, and notes.txt is dropped but left on disk.
            string first = Write("a.png"), pdf = TestMedia.MakeDocument(m_Folder, "doc.pdf"), notes = Write("notes.txt"), last = Write("b.jpg");
            var process = new CreateTempFilesForImageSequenceProcess(Builder.Provider, new List<string> { first, pdf, notes, last });

            Builder.Run(process);

            Assert.Equal(4, process.Result.Count);
            Assert.Equal((first, last), (process.Result[0], process.Result[3]));
            Assert.Equal(new[] { "doc_001.png", "doc_002.png" }, process.Result.Skip(1).Take(2).Select(Path.GetFileName));
            Assert.False(File.Exists(pdf));
            Assert.True(File.Exists(notes));
            // The page images are made in a temporary folder, which is removed here.
            Directory.Delete(Path.GetDirectoryName(process.Result[1]), true);
        }

        [Theory]
        [InlineData("broken.pdf")]
        [InlineData("broken.pptx")]
        public void TempFilesOfABrokenDocumentShowAnErrorAndAreNone(string file)
        {
            var process = new CreateTempFilesForImageSequenceProcess(Builder.Provider, new List<string> { Write(file) });

            process.Start();
            TestMedia.Pace(process.IsFinished);

            // A failed document gives no pages at all, not a partial list.
            Assert.Empty(process.Result);
            TestMedia.ClosePopupNaming(file);
        }

        [Fact]
        public void BundleFromPathsHoldsTheFilesAndDeletesThem()
        {
            string[] files = { Write("a.png"), Write("b.txt") };

            Builder.Run(new CreateWBBFileFromPathsProcess(Bundle, files.ToList()));

            // The bundle holds both files, text included, and the source files are deleted
            // afterwards.
            Assert.Equal(new[] { "a.png", "b.txt" }, Entries());
            Assert.All(files, file => Assert.False(File.Exists(file)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AConverterWritingMuchRunsToItsEndAndOneThatCannotStartEndsToo(bool exists)
        {
            // The converter writes more than a pipe holds before it exits.
            string converter = Path.Combine(m_Folder, "convert.sh");
            // When exists is false, the converter is never written, so the run cannot start; it
            // must still finish and write no output file.
            if (exists)
            {
                // The script writes 300000 'a' bytes to stdout; the file must be executable to
                // run.
                File.WriteAllText(converter, "#!/bin/sh\nhead -c 300000 /dev/zero | tr '\\0' a\n");
                File.SetUnixFileMode(converter, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            var process = new ConversionProcess(converter, Path.Combine(m_Folder, "out"));

            Builder.CaptureLog(() =>
            {
                process.Start();
                TestMedia.Pace(process.IsFinished);
            });

            string output = Path.Combine(m_Folder, "process_output.txt");
            Assert.Equal(exists, File.Exists(output));
            // TrimEnd drops any trailing whitespace, so only the 300000 characters are compared.
            if (exists) Assert.Equal(new string('a', 300000), File.ReadAllText(output).TrimEnd());
        }

        /// <summary>
        /// Imports the paths and waits for the import callback; the id it got, or null.
        /// </summary>
        private Guid? Import(AssetTypes type, params string[] paths)
        {
            Guid? imported = null;
            // Assert.Fail is the error callback, so any reported error fails the test.
            AssetImportHandler.ImportAsset(Builder.Provider, type, Bundle, paths.ToList(), m_Id, id => imported = id, Assert.Fail);
            TestMedia.Pace(() => imported != null);
            return imported;
        }

        private string[] Entries()
        {
            // The using block disposes the archive after the names are read into the array.
            using (ZipArchive archive = ZipFile.OpenRead(Bundle))
                return archive.Entries.Select(entry => entry.Name).ToArray();
        }

        private string Write(string file)
        {
            string path = Path.Combine(m_Folder, file);
            File.WriteAllText(path, "content of " + file);
            return path;
        }
        #endregion

        #region Fields
        /// <summary>
        /// The field initializers run again for each test instance, and CreateTempSubdirectory
        /// gives each folder a unique name.
        /// </summary>
        private readonly string m_Folder = Directory.CreateTempSubdirectory("AssetImportTests").FullName;
        private readonly Guid m_Id = Guid.NewGuid();
        /// <summary>
        /// The path is derived anew on each access from the folder and id, so it matches the path
        /// given to ImportAsset.
        /// </summary>
        private string Bundle => AssetFileHelper.GenerateAssetFilePath(m_Folder, m_Id);
        #endregion

        /// <summary>
        /// Runs its file as the converter and waits while it runs.
        /// </summary>
        private class ConversionProcess : AssetImportProcess
        {
            public ConversionProcess(string converter, string outputPath) : base(converter, outputPath)
            {
            }

            protected override IEnumerator ProcessFunc()
            {
                // The converter path is run through m_FilePath with no arguments.
                RunCLConversion(m_FilePath, "");
                // The coroutine does not end until the conversion stops running, so IsFinished
                // turns true only after that.
                yield return new WaitUntil(() => !IsCLConversionRunning());
            }
        }
    }
}
