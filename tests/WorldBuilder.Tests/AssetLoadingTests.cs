/*
 * Builds asset bundles as zip files in a per-test temporary folder, loads them through the asset
 * load processes, steps the engine until they finish, and checks the object each asset type
 * yields. MakeAsset writes Zip(entries) to a bundle path under m_Folder and pairs it with a
 * LoadLocalAssetProcess. Load adds a check that OnAssetLoaded fired exactly once. Memory-stream
 * and built-in loads are driven directly through Builder.Run or from a folder created under
 * Resources beside the test binaries. The Engine collection keeps these tests from running in
 * parallel with others that share the engine and Builder.Provider's asset database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using GLTFast;
using Newtonsoft.Json;
using Scripts.Serialization;
using SkiaSharp;
using UnityEngine;
using UnityEngine.Video;
using WorldBuilder.AssetManagment;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Assets of each type load from their bundles through Asset.Load and the importer; built-in assets load
    /// from the engine's Resources.
    /// </summary>
    [Collection("Engine")]
    public class AssetLoadingTests : IDisposable
    {
        #region Methods
        /// <summary>
        /// xUnit makes a new instance for every test and disposes it afterwards, so each test's
        /// m_Folder and all bundles written into it are removed recursively.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Theory]
        [InlineData(AssetTypes.Image, "photo.png")]
        [InlineData(AssetTypes.Texture, "photo.jpg")]
        [InlineData(AssetTypes.Image, "photo.webp")]
        public void AnImageLoadsAsAFrameWithItsPixels(AssetTypes type, string file)
        {
            byte[] png = TwoColourPng(16, 32, Color.red, Color.green);
            // PNG cases use the bytes as they are; JPG and WebP cases re-encode the same PNG
            // through SkiaSharp at quality 100, so all three files hold the same picture.
            byte[] bytes = file.EndsWith(".png") ? png : Encode(png, file.EndsWith(".jpg") ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp);

            var texture = Assert.IsType<TextureFrame>(Load(type, (file, bytes)).GetObject()).Texture;

            Assert.Equal((16, 32), (texture.width, texture.height));
            Color[] pixels = texture.GetPixels();
            // GetPixels lists rows from the bottom, as SetPixels in TwoColourPng does, so index 31
            // * 16 = 496 is the first pixel of row 31, the top row (red), and index 0 is
            // bottom-left (green); AssertNear absorbs the lossy JPG and WebP error.
            AssertNear(Color.red, pixels[31 * 16]);
            AssertNear(Color.green, pixels[0]);
        }

        [Theory]
        [InlineData("tone.wav")]
        [InlineData("tone.mp3")]
        [InlineData("tone.ogg")]
        public void AudioLoadsAsAClipWithTheFilesLengthAndChannels(string file)
        {
            // Wav(16000, 4000) gives 4000 stereo frames at 16 kHz, a quarter second; the MP3 and
            // OGG files come from the Data folder copied beside the test binaries.
            byte[] bytes = file == "tone.wav" ? Wav(16000, 4000) : File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", file));

            var clip = Assert.IsType<AudioClip>(Load(AssetTypes.Audio, (file, bytes)).GetObject());

            // The files hold a quarter second of a stereo tone at 16 kHz; MP3 adds its encoder's padding.
            Assert.Equal((2, 16000), (clip.channels, clip.frequency));
            Assert.InRange(clip.length, 0.24f, 0.35f);
            // GetData fills interleaved samples of all channels, so the buffer needs samples *
            // channels floats.
            float[] samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            // A peak of at least 0.1 shows the clip decoded to sound rather than silence; the
            // generated tone peaks near 16000 / 32768, about 0.49.
            Assert.InRange(samples.Max(Math.Abs), 0.1f, 1f);
        }

        [Fact]
        public void AModelLoadsAsAGltfImportWhoseSceneBuildsItsNodesAndMeshes()
        {
            var import = Assert.IsType<GltfImport>(Load(AssetTypes.Model3d, ("model.glb", TriangleGlb())).GetObject());
            var parent = new GameObject("Parent");

            Assert.Equal(1, import.SceneCount);
            // InstantiateSceneAsync returns a Task<bool>; Result waits for it, so scene 0 is built
            // under parent before the hierarchy checks.
            Assert.True(import.InstantiateSceneAsync(parent.transform, 0).Result);

            // Per TriangleGlb, the scene root "Root" becomes parent's first child and "Tri",
            // holding the mesh, becomes Root's first child.
            Transform root = parent.transform.GetChild(0);
            Assert.Equal("Root", root.name);
            Transform tri = root.GetChild(0);
            Assert.NotNull(tri.GetComponent<MeshFilter>().sharedMesh);
            Assert.NotNull(tri.GetComponent<MeshRenderer>());
            UnityEngine.Object.Destroy(parent);
        }

        [Fact]
        public void AnImageSequenceLoadsItsFramesInEntryOrder()
        {
            // Entries go in as b.png, a.png, two empty directory entries and the nested two/a.png;
            // the expected names show frames keep zip entry order instead of being sorted, skip
            // directory entries and are named by their full entry path.
            var frames = Assert.IsType<List<TextureFrame>>(Load(AssetTypes.ImageSequence,
                ("b.png", TwoColourPng(4, 2, Color.red, Color.red)), ("a.png", TwoColourPng(2, 4, Color.green, Color.green)),
                ("one/", new byte[0]), ("two/", new byte[0]), ("two/a.png", TwoColourPng(3, 3, Color.red, Color.red))).GetObject());

            Assert.Equal(new[] { "b.png", "a.png", "two/a.png" }, frames.Select(f => f.Texture.name));
            // The widths tell apart the two files named a.png, confirming which bytes went to
            // which frame.
            Assert.Equal(new[] { 4, 2, 3 }, frames.Select(f => f.Texture.width));
        }

        [Theory]
        [InlineData("sky.png", 1f)]
        [InlineData("sky.hdr", 2f)]
        public void ASkyBoxLoadsAsAMaterialHoldingTheImage(string file, float red)
        {
            // The HDR pixel's expected red of 2 lies above 1, which a PNG can't hold, so that case
            // shows the loader keeps high dynamic range values.
            byte[] bytes = file.EndsWith(".png") ? TwoColourPng(2, 2, Color.red, Color.red) : RedHdr();

            var material = Assert.IsType<Material>(Load(AssetTypes.SkyBox, (file, bytes)).GetObject());

            var texture = Assert.IsType<Texture2D>(material.mainTexture);
            Assert.Equal(red, texture.GetPixels()[0].r, 3);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AMaterialLoadsWithItsColourAndItsTextureOnceThatLoads(bool textureLoadedFirst)
        {
            Asset texture = MakeAsset(AssetTypes.Texture, ("wood.png", TwoColourPng(2, 2, Color.white, Color.white)));
            // The material refers to the texture only by Id, so the texture must be in the shared
            // asset database; the finally block removes it again so later tests don't find it.
            Builder.Provider.AssetDatabase.AddAsset(texture);
            try
            {
                if (textureLoadedFirst)
                {
                    texture.Load();
                    // With textureLoadedFirst false the texture is still unloaded when the
                    // material loads, which covers a texture that arrives after the material.
                    Builder.StepUntil(() => texture.IsLoaded);
                }
                var source = new Material(Shader.Find("Universal Render Pipeline/Lit")) { color = Color.red };
                // The serialized WBMaterial holds the red colour and the texture's Id, not the
                // texture itself.
                string json = JsonConvert.SerializeObject(new WBMaterial(source, MaterialHelper.SurfaceType.Opaque, texture.MetaData.Id));

                Asset asset = Load(AssetTypes.Material, ("wood.mat", Encoding.UTF8.GetBytes(json)));
                // Waits for the texture in both cases; the material must then hold that very
                // Texture object and list the texture's Id as its one dependency.
                Builder.StepUntil(() => texture.IsLoaded);

                var material = Assert.IsType<Material>(asset.GetObject());
                Assert.Equal(Color.red, material.color);
                Assert.Same(((TextureFrame)texture.GetObject()).Texture, material.mainTexture);
                Assert.Equal(new List<string> { texture.MetaData.Id.ToString() }, asset.DependantAssets);
            }
            finally
            {
                Builder.Provider.AssetDatabase.RemoveAsset(texture);
            }
        }

        [Theory]
        [InlineData("notes.txt")]
        [InlineData("notes.odt")]
        public void ATextLoadsAsItsText(string file)
        {
            // The ODT case is a zip holding only content.xml; text:s with c="2" stands for two
            // spaces, the heading and paragraph end up on separate lines, and the span joins
            // inline, giving the same string as the TXT case.
            byte[] bytes = file.EndsWith(".txt") ? Encoding.UTF8.GetBytes("Hello  there\nWorld") : Zip(("content.xml", Encoding.UTF8.GetBytes(
                "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
                "xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\"><office:body><office:text>" +
                "<text:h>Hello<text:s text:c=\"2\"/>there</text:h><text:p>Wor<text:span>ld</text:span></text:p>" +
                "</office:text></office:body></office:document-content>")));

            Assert.Equal("Hello  there\nWorld", Load(AssetTypes.Text, (file, bytes)).GetObject());
        }

        [Fact]
        public void AVideoLoadsAsTheUrlOfAFileBesideTheBundleHoldingItsBytes()
        {
            byte[] bytes = { 1, 2, 3, 4 };

            Asset asset = Load(AssetTypes.Video, ("clip.mp4", bytes));

            string file = new Uri((string)asset.GetObject()).LocalPath;
            // The video is written beside its bundle: the bundle path's .wbb ending is replaced by
            // "_" plus the entry name, and the object returned is the file URI of that copy.
            Assert.Equal(asset.LocalAssetPath.Replace(".wbb", "_clip.mp4"), file);
            Assert.Equal(bytes, File.ReadAllBytes(file));
        }

        [Theory]
        [InlineData("clip.mp4", true)]
        [InlineData("../clip.mp4", false)]
        public void AVideoFromMemoryIsWrittenIntoTheExtractionFolderAndMayNotLeaveIt(string entry, bool loads)
        {
            // The process gets its own extraction folder inside m_Folder, so an entry escaping it
            // by "../" would land at m_Folder/clip.mp4.
            string folder = Directory.CreateDirectory(Path.Combine(m_Folder, "videos")).FullName;
            var streams = new Dictionary<string, MemoryStream> { { entry, new MemoryStream(new byte[] { 7, 8 }) } };
            var process = new LoadAssetFromMemoryStreamProcess(Guid.NewGuid().ToString(), streams, AssetTypes.Video, Builder.Provider, null, folder, true);

            Builder.Run(process);

            Assert.Equal(loads ? Daltavio.Processes.Process.ProcessStatus.Success : Daltavio.Processes.Process.ProcessStatus.Failed, process.Status);
            Assert.Equal(loads, File.Exists(Path.Combine(folder, "clip.mp4")));
            // In neither case may a file appear outside the extraction folder; for "../clip.mp4"
            // the process must fail instead.
            Assert.False(File.Exists(Path.Combine(m_Folder, "clip.mp4")));
            if (loads) Assert.Equal(new Uri(Path.Combine(folder, "clip.mp4")).AbsoluteUri, process.LoadedObject);
        }

        [Fact]
        public void AThrowInsideANestedStepEndsTheLoadAsFailedOnce()
        {
            // The image sequence's nested step indexes the frames of an image that can't be read.
            var streams = new Dictionary<string, MemoryStream> { { "broken.png", new MemoryStream(new byte[] { 1, 2, 3 }) } };
            // Three bytes are no readable image, so reading the frame fails inside the nested
            // step.
            var process = new LoadAssetFromMemoryStreamProcess(Guid.NewGuid().ToString(), streams, AssetTypes.ImageSequence, Builder.Provider, null, m_Folder, true);
            int finished = 0;
            process.onFinished += status => finished++;

            // The log is captured so the expected error output of the failing load is kept out of
            // the test output.
            Builder.CaptureLog(() => Builder.Run(process));

            Assert.Equal(Daltavio.Processes.Process.ProcessStatus.Failed, process.Status);
            // onFinished must fire exactly once, so the failure is reported once and not again by
            // an outer step.
            Assert.Equal(1, finished);
        }

        [Fact]
        public void ABundleThatIsNoZipLeavesTheAssetUnloaded()
        {
            var metaData = MetaData(AssetTypes.Image);
            string path = AssetFileHelper.GenerateAssetFilePath(m_Folder, metaData.Id);
            // The bundle file exists at the expected path but isn't a zip archive.
            File.WriteAllText(path, "not a zip");
            var process = new LoadLocalAssetProcess(metaData, Builder.Provider);
            var asset = new Asset(null, metaData, path, loadAssetProcess: process);
            bool loaded = false;
            asset.OnAssetLoaded += a => loaded = true;

            asset.Load();
            // Steps until the process ends, since IsLoaded never turns true here.
            Builder.StepUntil(process.IsFinished);

            Assert.False(asset.IsLoaded);
            Assert.False(loaded);
        }

        [Fact]
        public void AFailedDownloadLeavesTheAssetNotDownloaded()
        {
            var process = new FailingDownload();
            var asset = new Asset(null, MetaData(AssetTypes.Image), null, downloadProcess: process);
            bool downloaded = false;
            asset.OnAssetDownloaded += a => downloaded = true;

            asset.Download();
            // The download process fails in its first step, so waiting on IsFinished ends the
            // loop.
            Builder.StepUntil(process.IsFinished);

            Assert.False(asset.IsDownloaded || downloaded);
        }

        [Theory]
        [InlineData(AssetTypes.Audio, "tone.wav", typeof(AudioClip))]
        [InlineData(AssetTypes.Image, "photo.png", typeof(Texture2D))]
        [InlineData(AssetTypes.Script, "code.txt", typeof(string))]
        [InlineData(AssetTypes.Video, "clip.mp4", typeof(VideoClip))]
        [InlineData(AssetTypes.Model3d, "model.glb", typeof(GameObject))]
        [InlineData(AssetTypes.Material, "material.json", typeof(Material))]
        public void ABuiltInAssetLoadsFromTheResourcesFolder(AssetTypes type, string file, Type expected)
        {
            // A unique folder name keeps concurrent or leftover test files in Resources apart; it
            // is deleted in the finally block.
            string folderName = "LoadingTest_" + Guid.NewGuid().ToString("N");
            string folder = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources", folderName)).FullName;
            try
            {
                // The default branch gives both the Script and the Video cases a small text file.
                byte[] bytes = type switch
                {
                    AssetTypes.Audio => Wav(8000, 800),
                    AssetTypes.Image => TwoColourPng(2, 2, Color.red, Color.red),
                    AssetTypes.Model3d => TriangleGlb(),
                    AssetTypes.Material => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Material(Shader.Find("Universal Render Pipeline/Lit")) { color = Color.red })),
                    _ => Encoding.UTF8.GetBytes("class A { }")
                };
                File.WriteAllBytes(Path.Combine(folder, file), bytes);
                var metaData = MetaData(type);
                // The origin carries the Resources-relative path without file extension, the form
                // Resources lookups take.
                metaData.Origin.ChangeValues(AssetSourceTypes.Local, null, null, null, null, folderName + "/" + Path.GetFileNameWithoutExtension(file), null);
                var asset = new Asset(null, metaData, null, loadAssetProcess: new LoadBuiltInAssetProcess(metaData));

                asset.Load();
                Builder.StepUntil(() => asset.IsLoaded);

                Assert.Equal(expected, asset.GetObject()?.GetType());
                if (type == AssetTypes.Script) Assert.Equal("class A { }", asset.GetObject());
                if (type == AssetTypes.Material) Assert.Equal(Color.red, ((Material)asset.GetObject()).color);
                // A built-in model arrives as an instantiated GameObject whose first child is the
                // GLB's Root node; it is destroyed so it doesn't linger in the shared engine.
                if (asset.GetObject() is GameObject model)
                {
                    Assert.Equal("Root", model.transform.GetChild(0).name);
                    UnityEngine.Object.Destroy(model);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Loads a bundle of the entries as an asset of the type and checks that OnAssetLoaded fired once.
        /// </summary>
        private Asset Load(AssetTypes type, params (string Name, byte[] Data)[] entries)
        {
            Asset asset = MakeAsset(type, entries);
            int loadedEvents = 0;
            asset.OnAssetLoaded += a => loadedEvents++;

            asset.Load();
            Builder.StepUntil(() => asset.IsLoaded);
            // One further engine step after IsLoaded lets any OnAssetLoaded raised late be counted
            // before asserting exactly one.
            Engine.Step();

            Assert.Equal(1, loadedEvents);
            return asset;
        }

        private Asset MakeAsset(AssetTypes type, params (string Name, byte[] Data)[] entries)
        {
            var metaData = MetaData(type);
            string path = AssetFileHelper.GenerateAssetFilePath(m_Folder, metaData.Id);
            // The bundle path comes from AssetFileHelper.GenerateAssetFilePath under m_Folder,
            // named by the metadata Id.
            File.WriteAllBytes(path, Zip(entries));
            return new Asset(null, metaData, path, loadAssetProcess: new LoadLocalAssetProcess(metaData, Builder.Provider));
        }

        private static AssetMetaData MetaData(AssetTypes type)
        {
            var metaData = new AssetMetaData();
            metaData.ChangeValues(Guid.NewGuid(), type, "Test " + type, "", null);
            return metaData;
        }

        private static byte[] Zip(params (string Name, byte[] Data)[] entries)
        {
            using (var stream = new MemoryStream())
            {
                // The archive must be disposed before ToArray so its central directory is written
                // to the stream; entries keep the order given, and names ending in "/" become
                // directory entries.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var (name, data) in entries)
                    {
                        using (Stream entry = zip.CreateEntry(name).Open()) entry.Write(data);
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A PNG whose top half has one colour and bottom half another.
        /// </summary>
        internal static byte[] TwoColourPng(int width, int height, Color top, Color bottom)
        {
            var texture = new Texture2D(width, height);
            // Rows are counted from the bottom: for width 2 and height 4, indices 0 to 3 lie in
            // rows 0 and 1 (i / 2 < 2) and get bottom, indices 4 to 7 get top.
            texture.SetPixels(Enumerable.Range(0, width * height).Select(i => i / width < height / 2 ? bottom : top).ToArray());
            return texture.EncodeToPNG();
        }

        private static byte[] Encode(byte[] png, SKEncodedImageFormat format)
        {
            // Quality 100 keeps the lossy formats as close to the PNG colours as the encoder
            // allows.
            using (var image = SKImage.FromEncodedData(png)) return image.Encode(format, 100).ToArray();
        }

        /// <summary>
        /// A 16-bit stereo WAV file of a tone, made by hand.
        /// </summary>
        private static byte[] Wav(int frequency, int samples)
        {
            // Writes a RIFF/WAVE header: fmt chunk of 16 bytes, PCM format 1, 2 channels, byte
            // rate frequency * 4 and block align 4, for two 16-bit channels per frame.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts the rest of the file: 36 header bytes plus the data; for 4000
            // frames that is 36 + 16000 = 16036.
            writer.Write(36 + samples * 4);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)2);
            writer.Write(frequency);
            writer.Write(frequency * 4);
            writer.Write((short)4);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 4);
            // Each frame holds two interleaved shorts, so samples * 2 values of amplitude 16000
            // are written.
            for (int i = 0; i < samples * 2; i++) writer.Write((short)(16000 * Math.Sin(i * 0.3)));
            return stream.ToArray();
        }

        /// <summary>
        /// A 2x1 Radiance HDR image, flat RGBE pixels: red of 2.0, then blue of 0.5.
        /// </summary>
        private static byte[] RedHdr()
        {
            // The blank line ends the header, and "-Y 1 +X 2" gives one row of two pixels, so the
            // eight bytes that follow are two flat 4-byte pixels.
            return Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y 1 +X 2\n").Concat(new byte[] { 128, 0, 0, 130, 0, 0, 128, 128 }).ToArray();
        }

        /// <summary>
        /// A glTF binary with node "Root" at (1, 2, 3) whose child "Tri" holds a one-triangle mesh.
        /// </summary>
        private static byte[] TriangleGlb()
        {
            // Built with SharpGLTF so the GLB doesn't depend on the loader under test.
            var model = SharpGLTF.Schema2.ModelRoot.CreateModel();
            var primitive = model.CreateMesh("Tri").CreatePrimitive();
            var positions = model.CreateAccessor();
            // 36 bytes hold three VEC3 float positions of 12 bytes each.
            positions.SetVertexData(model.UseBufferView(new byte[36]), 0, 3, new SharpGLTF.Memory.AttributeFormat(SharpGLTF.Schema2.DimensionType.VEC3));
            var values = positions.AsVector3Array();
            (values[0], values[1], values[2]) = (System.Numerics.Vector3.Zero, System.Numerics.Vector3.UnitX, System.Numerics.Vector3.UnitY);
            // glTF requires min and max bounds on POSITION accessors, so they are computed after
            // the values are set.
            positions.UpdateBounds();
            primitive.SetVertexAccessor("POSITION", positions);
            var root = model.UseScene(0).CreateNode("Root");
            root.LocalTransform = new SharpGLTF.Transforms.AffineTransform(null, null, new System.Numerics.Vector3(1f, 2f, 3f));
            // LogicalParent is the mesh that owns the primitive, so Tri gets the one-triangle
            // mesh.
            root.CreateNode("Tri").Mesh = primitive.LogicalParent;
            return model.WriteGLB().ToArray();
        }

        private static void AssertNear(Color expected, Color actual)
        {
            // Each colour channel may differ by under 0.1; alpha isn't compared.
            Assert.True(Math.Abs(expected.r - actual.r) < 0.1f && Math.Abs(expected.g - actual.g) < 0.1f && Math.Abs(expected.b - actual.b) < 0.1f,
                $"Expected {expected}, got {actual}");
        }
        #endregion

        #region Fields
        /// <summary>
        /// Creates a new uniquely named temporary folder for every test instance.
        /// </summary>
        private readonly string m_Folder = Directory.CreateTempSubdirectory("AssetLoadingTests").FullName;
        #endregion

        /// <summary>
        /// A download that fails.
        /// </summary>
        private class FailingDownload : DownloadAssetProcessBase
        {
            public FailingDownload() : base(null)
            {
            }

            protected override IEnumerator ProcessFunc()
            {
                m_Status = ProcessStatus.Failed;
                yield break;
            }
        }
    }
}
