/*
 * Loads one asset from entries already read into memory, keyed by entry name, and leaves the
 * result in LoadedObject. Scripts are handed over whole to the runtime scripting manager. Every
 * other kind is imported entry by entry through the asset importer, with the import chosen by the
 * asset type given to the constructor. Materials also record the texture asset they depend on in
 * DependantAssets and get that texture attached either now or once it has loaded. Videos are first
 * written to a file on disk, from the stream or from the zip at the local asset path, and then
 * loaded by file path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Daltavio.Processes;
using UnityEngine;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.Serialization;

namespace WorldBuilder.AssetManagment
{
    public class LoadAssetFromMemoryStreamProcess : Process
    {
        private string m_AssetId;
        private Dictionary<string, MemoryStream> m_AssetMemoryStreams;
        private AssetTypes m_AssetType;
        private IReferenceProvider m_ReferenceProvider;
        private string m_LocalAssetPath;
        private string m_VideoExtractionDirectory;
        private bool m_LoadVideoFromStream;
        private List<ShallowAsset> m_ShallowAssets = null;

        /// <summary>
        /// Result fields read by the caller after the process runs. For Script both stay null, and
        /// DependantAssets is set only for Material.
        /// </summary>
        public object LoadedObject = null;
        public List<string> DependantAssets = null;

        public LoadAssetFromMemoryStreamProcess(string assetId, Dictionary<string, MemoryStream> assetMemoryStreams, AssetTypes assetType, IReferenceProvider referenceProvider, string localAssetPath, string videoExtractionDirectory = null, bool loadVideoFromStream = false, List<ShallowAsset> shallowAssets = null) : base("Load Asset From Memory Stream Process", null)
        {
            m_AssetId = assetId;
            m_AssetMemoryStreams = assetMemoryStreams;
            m_AssetType = assetType;
            m_ReferenceProvider = referenceProvider;
            m_LocalAssetPath = localAssetPath;
            m_LoadVideoFromStream = loadVideoFromStream;
            m_VideoExtractionDirectory = videoExtractionDirectory;
            m_ShallowAssets = shallowAssets;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (m_AssetType == AssetTypes.Script)
            {
                m_ReferenceProvider.RuntimeScriptingManager.AddScriptAsset(m_AssetId, m_AssetMemoryStreams);
            }
            else
            {
                // For single-object kinds each entry overwrites LoadedObject, so with several
                // entries the last one enumerated wins. Image sequences instead append frames to
                // the list already held in LoadedObject.
                foreach (KeyValuePair<string, MemoryStream> entry in m_AssetMemoryStreams)
                {
                    string filename = entry.Key;
                    IAssetImporter assetImporter = m_ReferenceProvider.AssetImporter;
                    switch (m_AssetType)
                    {
                        case AssetTypes.Audio:
                            yield return assetImporter.ImportAudioFromMemoryStream(entry.Value, (clip) =>
                            {
                                LoadedObject = clip;
                            }, filename);
                            break;
                        case AssetTypes.Model3d:
                            yield return assetImporter.LoadModel3D(entry.Value, filename, (loadedObj) => LoadedObject = loadedObj);
                            break;
                        case AssetTypes.Image:
                            // ImportImage yields a list of frames; the first one, a TextureFrame,
                            // becomes the loaded object, a type ApplyTextureAssetToMaterial
                            // accepts for textures.
                            LoadedObject = assetImporter.ImportImage(entry.Value, filename)[0];
                            break;
                        case AssetTypes.Texture:
                            LoadedObject = assetImporter.ImportImage(entry.Value, filename)[0];
                            break;
                        case AssetTypes.ImageSequence:
                            yield return LoadImageSequenceCoroutine(entry.Value, filename, assetImporter);
                            break;
                        case AssetTypes.SkyBox:
                            LoadedObject = assetImporter.ImportCubemapMaterial(entry.Value, filename);
                            break;
                        case AssetTypes.Material:
                            WBMaterial wbMaterial = assetImporter.ImportMaterial(entry.Value, filename);
                            // Dependencies are taken before the material is built, because
                            // building it may start loading the texture asset.
                            DependantAssets = CreateDependantAssetsFromWBMaterial(wbMaterial);
                            LoadedObject = CreateMaterialFromWBMaterial(wbMaterial);
                            break;
                        case AssetTypes.Text:
                            LoadedObject = assetImporter.ImportText(entry.Value);
                            break;
                        case AssetTypes.Video:
                            string tempFilePath;
                            // With m_LoadVideoFromStream the entry bytes are written under
                            // m_VideoExtractionDirectory; otherwise the entry is extracted from
                            // the zip file at m_LocalAssetPath to a file beside it. In both cases
                            // an existing file is reused, and the importer loads the video from
                            // that path.
                            if (m_LoadVideoFromStream) tempFilePath = CreateTempFileFromZipEntry(entry.Value, filename);
                            else tempFilePath = CreateTempFileFromZipEntry(filename);
                            LoadedObject = assetImporter.ImportVideoFileUrl(tempFilePath);
                            break;
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Writes the stream to m_VideoExtractionDirectory under the entry name. An entry such as
        /// '../x.mp4' resolves outside that directory and raises IOException before anything is
        /// written. An existing file of that name is reused without reading the stream, and new
        /// files are registered as temporary with AssetFileHelper.
        /// </summary>
        private string CreateTempFileFromZipEntry(Stream stream, string zipEntryName)
        {
            string filepath = Path.Combine(m_VideoExtractionDirectory, zipEntryName);
            if (!IsInsideDirectory(filepath, m_VideoExtractionDirectory))
                throw new IOException("Zip entry " + zipEntryName + " resolves outside of the extraction directory.");
            if (!File.Exists(filepath))
            {
                var bytes = ReadFully(stream);
                File.WriteAllBytes(filepath, bytes);
                AssetFileHelper.RegisterTempFilePath(filepath);
            }
            return filepath;          
        }
        /// <summary>
        /// Copies from the stream's current position to its end in 16 KiB chunks until Read returns
        /// 0. The input is neither rewound nor disposed, and the returned array is a fresh copy of
        /// the bytes.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        private string CreateTempFileFromZipEntry(string zipEntryName)
        {
            // The file sits beside the asset file: for 'dir/a.' plus FILE_ENDING and entry
            // 'clip.mp4' the result is 'dir/a_clip.mp4'. Replace acts on every occurrence of the
            // dotted ending in the path.
            string filepath = m_LocalAssetPath.Replace("." + AssetFileHelper.FILE_ENDING, "_" + zipEntryName);
            if (!IsInsideDirectory(filepath, Path.GetDirectoryName(m_LocalAssetPath)))
                throw new IOException("Zip entry " + zipEntryName + " resolves outside of the asset directory.");
            if (!File.Exists(filepath))
            {
                // The entry is read from the zip only when no extracted copy exists yet.
                var bytes = AssetFileHelper.GetDataFromZipFile(m_LocalAssetPath, zipEntryName);
                File.WriteAllBytes(filepath, bytes);
                AssetFileHelper.RegisterTempFilePath(filepath);
            }
            return filepath;
        }

        /// <summary>
        /// Both paths are made absolute so '..' segments are resolved before comparing. The
        /// appended separator keeps a sibling such as 'C:\data\videos2' from matching
        /// 'C:\data\videos', and the comparison ignores case. A null or empty directory means the
        /// current working directory.
        /// </summary>
        private static bool IsInsideDirectory(string path, string directory)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) baseDir += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds frames to the list already held in LoadedObject, or to a new list, and stores it
        /// back, so frames accumulate across entries in enumeration order. Image entries are
        /// imported with their texture named after the entry. Any other ending returns without
        /// touching LoadedObject.
        /// </summary>
        private IEnumerator LoadImageSequenceCoroutine(Stream stream, string path, IAssetImporter assetImporter)
        {
            List<TextureFrame> textureFrames = LoadedObject as List<TextureFrame>;
            if (textureFrames == null) textureFrames = new List<TextureFrame>();

            string ending = Path.GetExtension(path).ToLower();
            List<TextureFrame> loadedTextureFrames;
            switch (ending)
            {
                case ".jpg": case ".jpeg": case ".png": case ".webp":
                    loadedTextureFrames = assetImporter.ImportImage(stream, path);
                    loadedTextureFrames[0].Texture.name = path;
                    if (loadedTextureFrames != null && loadedTextureFrames.Count > 0) textureFrames.AddRange(loadedTextureFrames);
                    break;
                case ".pdf":
                    loadedTextureFrames = new List<TextureFrame>();
                    if (loadedTextureFrames != null && loadedTextureFrames.Count > 0) textureFrames.AddRange(loadedTextureFrames);
                    break;
                default:
                    yield break;
            }

            LoadedObject = textureFrames;            
            yield break;
        }

        /// <summary>
        /// Returns the material at once, with or without its texture. The texture GUID goes through
        /// Guid.Parse, which throws FormatException on a malformed string. If the database has no
        /// asset with that id, the material stays without a texture.
        /// </summary>
        private Material CreateMaterialFromWBMaterial(WBMaterial wbMaterial)
        {
            Material material = wbMaterial.Material;
            if (!string.IsNullOrEmpty(wbMaterial.TextureAssetGuidAsString))
            {
                Guid id = Guid.Parse(wbMaterial.TextureAssetGuidAsString);
                Asset textureAsset = m_ReferenceProvider.AssetDatabase.Search(id);
                if (textureAsset != null)
                {
                    if (textureAsset.IsLoaded)
                    {
                        ApplyTextureAssetToMaterial(material, textureAsset);
                    }
                    else
                    {
                        // If the texture is not loaded yet, it is attached once loading finishes;
                        // the handler then removes itself.
                        Action<Asset> onTextureLoaded = null;
                        onTextureLoaded = (asset) =>
                        {
                            textureAsset.OnAssetLoaded -= onTextureLoaded;
                            ApplyTextureAssetToMaterial(material, textureAsset);
                        };
                        // Subscribing before Load means a load that finishes inside the call still
                        // reaches the handler.
                        textureAsset.OnAssetLoaded += onTextureLoaded;
                        textureAsset.Load();
                    }
                }
            }
            return material;
        }

        /// <summary>
        /// Null when the material names no texture; otherwise a one-item list holding the texture
        /// GUID string.
        /// </summary>
        private List<string> CreateDependantAssetsFromWBMaterial(WBMaterial wbMaterial)
        {
            if (string.IsNullOrEmpty(wbMaterial.TextureAssetGuidAsString)) return null;
            List < string > result = new List<string>();
            result.Add(wbMaterial.TextureAssetGuidAsString);
            return result;
        }

        /// <summary>
        /// The asset's object must be a Texture2D or a TextureFrame, as produced for images above;
        /// for a frame, its texture is used.
        /// </summary>
        private void ApplyTextureAssetToMaterial(Material material, Asset textureAsset)
        {
            Texture2D tex2d = textureAsset.GetObject() as Texture2D;
            if (tex2d == null)
            {
                TextureFrame texFrame = textureAsset.GetObject() as TextureFrame;
                tex2d = texFrame.Texture;
            }

            material.mainTexture = tex2d;
        }

    }
}
