/*
 * Checks AssetImportData argument checks, the round trip of meta files through
 * AssetMetaFileHelper, AssetMetaData.Validate, and how AssetDatabase adds, removes and searches
 * assets. Each test instance makes a temporary folder holding a placeholder photo.png that serves
 * as an existing import file, and Dispose deletes it. Databases are components on new GameObjects,
 * destroyed at the end of their tests so none stays in the shared engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Plugins;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Import data, meta files and the asset database.
    /// </summary>
    [Collection("Engine")]
    public class AssetRecordsTests : IDisposable
    {
        #region Methods
        /// <summary>
        /// The file only needs to exist for the import checks, so its content is a single character
        /// rather than an image.
        /// </summary>
        public AssetRecordsTests()
        {
            m_File = Path.Combine(m_Folder, "photo.png");
            Directory.CreateDirectory(m_Folder);
            File.WriteAllText(m_File, "x");
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ImportDataTakesValidDataWithEitherConstructor()
        {
            AssetMetaData meta = Meta(AssetTypes.Image, "Photo");
            var single = new AssetImportData("Images", meta, new[] { m_File }, null);
            // The array constructor pairs metadata and files by count: two metadata entries take
            // two paths, even the same file twice.
            var many = new AssetImportData("Images", new[] { meta, Meta(AssetTypes.Audio, "Sound") }, new[] { m_File, m_File }, null);

            Assert.Equal(new[] { meta }, single.MetaData);
            Assert.Equal(new[] { m_File }, single.FilePaths);
            Assert.Equal(2, many.MetaData.Length);
            Assert.Equal("Images", many.AssetFolderName);
        }

        [Fact]
        public void ImportDataRejectsEachBadArgumentOfTheSingleConstructor()
        {
            AssetMetaData meta = Meta(AssetTypes.Image, "Photo");
            string[] files = { m_File };

            // Each line changes one argument of an otherwise valid call: an empty folder name,
            // null or invalid metadata (a fresh AssetMetaData has no id, name or type), a null or
            // empty file list, an empty path or a file that doesn't exist.
            Assert.Throws<ArgumentNullException>(() => new AssetImportData("", meta, files, null));
            Assert.Throws<ArgumentNullException>(() => new AssetImportData("F", (AssetMetaData)null, files, null));
            Assert.Throws<InvalidDataException>(() => new AssetImportData("F", new AssetMetaData(), files, null));
            Assert.Throws<ArgumentNullException>(() => new AssetImportData("F", meta, null, null));
            Assert.Throws<ArgumentException>(() => new AssetImportData("F", meta, new string[0], null));
            Assert.Throws<NullReferenceException>(() => new AssetImportData("F", meta, new[] { "" }, null));
            Assert.Throws<FileNotFoundException>(() => new AssetImportData("F", meta, new[] { m_File + "x" }, null));
        }

        [Fact]
        public void ImportDataRejectsEachBadArgumentOfTheArrayConstructor()
        {
            AssetMetaData[] metas = { Meta(AssetTypes.Image, "Photo") };
            string[] files = { m_File };

            Assert.Throws<ArgumentNullException>(() => new AssetImportData(null, metas, files, null));
            Assert.Throws<ArgumentNullException>(() => new AssetImportData("F", (AssetMetaData[])null, files, null));
            Assert.Throws<ArgumentException>(() => new AssetImportData("F", new AssetMetaData[0], files, null));
            Assert.Throws<NullReferenceException>(() => new AssetImportData("F", new AssetMetaData[] { null }, files, null));
            Assert.Throws<InvalidDataException>(() => new AssetImportData("F", new[] { new AssetMetaData() }, files, null));
            Assert.Throws<ArgumentNullException>(() => new AssetImportData("F", metas, null, null));
            Assert.Throws<ArgumentException>(() => new AssetImportData("F", metas, new string[0], null));
            // One metadata entry with two files is rejected, so the counts must match.
            Assert.Throws<ArgumentException>(() => new AssetImportData("F", metas, new[] { m_File, m_File }, null));
            Assert.Throws<NullReferenceException>(() => new AssetImportData("F", metas, new string[] { null }, null));
            Assert.Throws<FileNotFoundException>(() => new AssetImportData("F", metas, new[] { m_File + "x" }, null));
        }

        [Fact]
        public void MetaFileSavesAndLoadsBackWithOriginIconAndThumbnails()
        {
            var meta = new AssetMetaData();
            Texture2D icon = Checker(4, 3), texture = Checker(5, 2), creatorIcon = Checker(2, 2);
            // The icon and separate texture are checkers with a translucent colour, so the PNG
            // comparisons also show alpha survives the round trip.
            meta.ChangeValues(Guid.NewGuid(), AssetTypes.Video, "Clip", "A short clip", icon,
                new List<Thumbnail> { new Thumbnail(Thumbnail.ThumbnailType.VideoFilePath, "/videos/clip.mp4") }, texture);
            meta.Origin.ChangeValues(AssetSourceTypes.Remote, "Ada", creatorIcon, "https://c", "https://m", "https://b", "CC-BY");
            string path = AssetMetaFileHelper.GenerateAssetMetaFilePath(m_Folder, meta.Id);

            AssetMetaFileHelper.Save(path, meta);
            AssetMetaData loaded = AssetMetaFileHelper.Load(path);

            Assert.Equal(meta.Id, loaded.Id);
            Assert.Equal((AssetTypes.Video, "Clip", "A short clip"), (loaded.AssetType, loaded.Name, loaded.Description));
            Assert.Equal((AssetSourceTypes.Remote, "Ada", "https://c", "https://m", "https://b", "CC-BY"),
                (loaded.Origin.SourceType, loaded.Origin.Creator, loaded.Origin.CreatorUrl, loaded.Origin.WbmUrl, loaded.Origin.WbbUrl, loaded.Origin.License));
            Assert.Equal(icon.EncodeToPNG(), loaded.Icon.EncodeToPNG());
            Assert.Equal(creatorIcon.EncodeToPNG(), loaded.Origin.CreatorIcon.EncodeToPNG());
            // The texture passed separately to ChangeValues is stored as a second thumbnail after
            // the video path one.
            Assert.Equal(2, loaded.Thumbnails.Count);
            Assert.Equal("/videos/clip.mp4", loaded.Thumbnails[0].GetVideoFilePath());
            Assert.Equal(texture.EncodeToPNG(), loaded.Thumbnails[1].GetTextureThumbnail().EncodeToPNG());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{ \"m_IdString\": \"no guid\" }")]
        public void AMissingOrBrokenMetaFileLoadsAsNullWithAnError(string content)
        {
            string path = Path.Combine(m_Folder, "asset.wbm");
            // With null no file is written, so the load meets a missing file; the other case has
            // an Id string that is no GUID.
            if (content != null)
                File.WriteAllText(path, content);

            string log = Builder.CaptureLog(() => Assert.Null(AssetMetaFileHelper.Load(path)));

            Assert.Contains("Error: Failed to load meta file", log);
        }

        [Theory]
        [InlineData(true, "Photo", AssetTypes.Image, true)]
        [InlineData(false, "Photo", AssetTypes.Image, false)]
        [InlineData(true, "", AssetTypes.Image, false)]
        [InlineData(true, "Photo", AssetTypes.Undefined, false)]
        public void ValidateNeedsIdNameAndType(bool withId, string name, AssetTypes type, bool valid)
        {
            var meta = new AssetMetaData();
            // Guid.Empty counts as no id; only the first row, with id, name and a defined type, is
            // valid.
            meta.ChangeValues(withId ? Guid.NewGuid() : Guid.Empty, type, name, null, null);

            Assert.Equal(valid, meta.Validate());
        }

        [Fact]
        public void DatabaseAddsOnceRemovesAndKeepsTheDirtyFlag()
        {
            AssetDatabase database = NewDatabase();
            var asset = new Asset(Meta(AssetTypes.Image, "Photo"));
            var sameId = new Asset(asset.MetaData);

            database.AddAsset(asset);
            database.AddAsset(asset);
            // Adding the same asset again and another Asset with the same metadata leave one
            // entry, and the first one added is the one kept.
            database.AddAsset(sameId);

            Assert.True(database.IsDirty());
            Assert.Single(database.Search(new List<AssetTypes> { AssetTypes.Image }));
            Assert.Same(asset, database.Search(asset.MetaData.Id));
            // String lookups parse the GUID, so an upper-case form finds the asset, while a string
            // that isn't a GUID gives null.
            Assert.Same(asset, database.Search(asset.MetaData.Id.ToString().ToUpper()));
            Assert.Null(database.Search("not a guid"));

            database.SetIsDirty(false);
            // Removing an asset marks the database dirty again after the flag was cleared.
            database.RemoveAsset(asset);

            Assert.True(database.IsDirty());
            Assert.Null(database.Search(asset.MetaData.Id));
            UnityEngine.Object.Destroy(database.gameObject);
        }

        [Fact]
        public void DatabaseSearchFiltersByTypesTermCreatorAndProviders()
        {
            AssetDatabase database = NewDatabase();
            var mine = new TestAssetsProvider();
            var theirs = new TestAssetsProvider();
            var photo = new Asset(Meta(AssetTypes.Image, "Sunset Photo", "Ada Lovelace"), mine);
            var song = new Asset(Meta(AssetTypes.Audio, "Sunrise Song", "Grace"), theirs);
            var clip = new Asset(Meta(AssetTypes.Video, "Beach", "ada"), mine);
            foreach (Asset asset in new[] { photo, song, clip })
                database.AddAsset(asset);
            var media = new List<AssetTypes> { AssetTypes.Image, AssetTypes.Audio, AssetTypes.Video };

            // Results come in the order the assets were added.
            Assert.Equal(new[] { photo, song }, database.Search(new List<AssetTypes> { AssetTypes.Image, AssetTypes.Audio }));
            // The term matches names without regard to case: "SUN" finds "Sunset Photo" and
            // "Sunrise Song" but not "Beach".
            Assert.Equal(new[] { photo, song }, database.Search(media, "SUN"));
            // With the OriginCreator option the term is matched against the creator, so "ADA"
            // finds both "Ada Lovelace" and "ada".
            Assert.Equal(new[] { photo, clip }, database.Search(media, "ADA", null, IAssetDatabase.SearchOptions.OriginCreator));
            Assert.Equal(new[] { song }, database.Search(media, null, new List<IAssetsProvider> { theirs }));
            UnityEngine.Object.Destroy(database.gameObject);
        }

        private static AssetDatabase NewDatabase()
        {
            return new GameObject("Assets").AddComponent<AssetDatabase>();
        }

        private static AssetMetaData Meta(AssetTypes type, string name, string creator = null)
        {
            var meta = new AssetMetaData();
            meta.ChangeValues(Guid.NewGuid(), type, name, null, null);
            meta.Origin.ChangeValues(AssetSourceTypes.Local, creator, null, null, null, null, null);
            return meta;
        }

        /// <summary>
        /// Alternates an opaque orange and a blue of alpha 0.6, so lost pixels or alpha change the
        /// encoded PNG bytes.
        /// </summary>
        private static Texture2D Checker(int width, int height)
        {
            var texture = new Texture2D(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    texture.SetPixel(x, y, (x + y) % 2 == 0 ? new Color(1f, 0.2f, 0f, 1f) : new Color(0f, 0f, 1f, 0.6f));
            return texture;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Only the path is chosen here; the constructor creates the folder.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string m_File;
        #endregion

        /// <summary>
        /// Both providers report the same folder name "Test", so the provider filter in the search
        /// test can only tell them apart by instance.
        /// </summary>
        private class TestAssetsProvider : IAssetsProvider
        {
            public string AssetsFolderName => "Test";

            public void Refresh()
            {
            }
        }
    }
}
