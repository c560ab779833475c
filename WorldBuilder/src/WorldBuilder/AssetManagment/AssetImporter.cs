using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using GLTFast;
using NAudio.Wave;
using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Turns asset files into engine objects: images (PNG, JPEG, WebP), audio (WAV, MP3, OGG), binary glTF models,
    /// sky box and material files, texts and videos; renders PDF pages and slide decks to temporary images.
    /// </summary>
    public partial class AssetImporter : IAssetImporter
    {
        #region Methods
        /// <summary>
        /// One frame holding the decoded image; an empty list when the data is no readable image.
        /// </summary>
        public List<TextureFrame> ImportImage(Stream stream, string path)
        {
            byte[] bytes = ReadAllBytes(stream);
            // WebP is not an engine image format: it is turned into PNG first.
            if (HasEnding(path, ".webp")) bytes = WebpToPng(bytes);
            var frames = new List<TextureFrame>();
            Texture2D texture = ReadImage(bytes);
            if (texture != null)
            {
                texture.name = Path.GetFileName(path);
                frames.Add(new TextureFrame { Texture = texture });
            }
            else Debug.LogError("Image " + path + " could not be read.");
            return frames;
        }

        /// <summary>
        /// Reads the image file at path.
        /// </summary>
        public List<TextureFrame> ImportImage(string path)
        {
            using (var stream = File.OpenRead(path)) return ImportImage(stream, path);
        }

        /// <summary>
        /// Decodes a WAV, MP3 or OGG file (by its ending) into a clip named after the file; the callback gets
        /// null when the file can't be decoded.
        /// </summary>
        public IEnumerator ImportAudioFromMemoryStream(MemoryStream ms, Action<AudioClip> callback, string filename)
        {
            AudioClip clip = null;
            try
            {
                clip = DecodeAudio(ms, filename);
            }
            catch (Exception e)
            {
                Debug.LogError("Audio " + filename + " could not be decoded: " + e.Message);
            }
            callback?.Invoke(clip);
            yield break;
        }

        /// <summary>
        /// A GltfImport loaded from the binary glTF (.glb) bytes; onLoaded gets null when they can't be read.
        /// </summary>
        public IEnumerator LoadModel3D(Stream stream, string path, Action<object> onLoaded)
        {
            var import = new GltfImport();
            Task<bool> loading = import.LoadGltfBinary(ReadAllBytes(stream));
            yield return new WaitUntil(() => loading.IsCompleted);
            onLoaded?.Invoke(loading.Result ? import : null);
        }

        /// <summary>
        /// The model's scenes instantiated under a new GameObject named after the file; null when the file can't
        /// be read.
        /// </summary>
        public GameObject ImportModel(Stream stream, string path)
        {
            var import = new GltfImport();
            if (!import.LoadGltfBinary(ReadAllBytes(stream)).Result) return null;
            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            for (int i = 0; i < import.SceneCount; i++) import.InstantiateSceneAsync(root.transform, i).Wait();
            return root;
        }

        /// <summary>
        /// A panoramic sky box material whose "_MainTex" holds the JPG, PNG or HDR image (HDR keeps its
        /// values above 1); null when the image can't be read.
        /// </summary>
        public Material ImportCubemapMaterial(Stream stream, string path)
        {
            byte[] bytes = ReadAllBytes(stream);
            Texture2D texture = HasEnding(path, ".hdr") ? ReadHdr(bytes) : ReadImage(bytes);
            if (texture == null)
            {
                Debug.LogError("Sky box image " + path + " could not be read.");
                return null;
            }
            texture.name = Path.GetFileName(path);
            var material = new Material(Shader.Find("Skybox/Panoramic")) { name = Path.GetFileNameWithoutExtension(path) };
            material.SetTexture("_MainTex", texture);
            return material;
        }

        /// <summary>
        /// Reads the sky box image file at path.
        /// </summary>
        public Material ImportCubemapMaterial(string path)
        {
            using (var stream = File.OpenRead(path)) return ImportCubemapMaterial(stream, path);
        }

        /// <summary>
        /// The WBMaterial written in the file's JSON.
        /// </summary>
        public WBMaterial ImportMaterial(Stream stream, string path)
        {
            // WBMaterial has no constructor for the serializer: its fields are filled in on an empty object.
            var material = (WBMaterial)RuntimeHelpers.GetUninitializedObject(typeof(WBMaterial));
            JsonConvert.PopulateObject(Encoding.UTF8.GetString(ReadAllBytes(stream)), material);
            return material;
        }

        /// <summary>
        /// The text of the file; an OpenDocument text (a zip holding content.xml) gives its paragraphs, one a line.
        /// </summary>
        public string ImportText(Stream stream)
        {
            byte[] bytes = ReadAllBytes(stream);
            if (bytes.Length > 4 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                using (var archive = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    ZipArchiveEntry content = archive.GetEntry("content.xml");
                    if (content != null)
                    {
                        using (var contentStream = content.Open()) return ReadOpenDocumentParagraphs(XDocument.Load(contentStream));
                    }
                }
            }
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return reader.ReadToEnd();
        }

        /// <summary>
        /// The file URL of the video file at path.
        /// </summary>
        public string ImportVideoFileUrl(string path)
        {
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }

        private static AudioClip DecodeAudio(MemoryStream ms, string filename)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            float[] samples;
            int channels, frequency;
            switch (Path.GetExtension(filename).ToLowerInvariant())
            {
                case ".wav":
                    using (var wav = new WaveFileReader(ms))
                    {
                        (channels, frequency) = (wav.WaveFormat.Channels, wav.WaveFormat.SampleRate);
                        ISampleProvider provider = wav.ToSampleProvider();
                        samples = ReadAllSamples((buffer, offset, count) => provider.Read(buffer.AsSpan(offset, count)), channels);
                    }
                    break;
                case ".mp3":
                    using (var mpeg = new NLayer.MpegFile(ms))
                    {
                        (channels, frequency) = (mpeg.Channels, mpeg.SampleRate);
                        samples = ReadAllSamples(mpeg.ReadSamples, channels);
                    }
                    break;
                case ".ogg":
                    using (var vorbis = new NVorbis.VorbisReader(ms, false))
                    {
                        (channels, frequency) = (vorbis.Channels, vorbis.SampleRate);
                        samples = ReadAllSamples(vorbis.ReadSamples, channels);
                    }
                    break;
                default:
                    throw new NotSupportedException("Unknown audio file type.");
            }
            if (samples.Length == 0) throw new InvalidDataException("No audio samples found.");
            AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
            clip.SetData(samples, 0);
            return clip;
        }

        private static float[] ReadAllSamples(Func<float[], int, int, int> read, int channels)
        {
            var samples = new List<float>();
            var buffer = new float[4096 * Math.Max(1, channels)];
            int count;
            while ((count = read(buffer, 0, buffer.Length)) > 0) samples.AddRange(new ArraySegment<float>(buffer, 0, count));
            return samples.ToArray();
        }

        /// <summary>
        /// A texture of a PNG or JPEG image; null when the data is no readable image.
        /// </summary>
        private static Texture2D ReadImage(byte[] bytes)
        {
            var texture = new Texture2D(2, 2);
            return bytes != null && texture.LoadImage(bytes) ? texture : null;
        }

        /// <summary>
        /// A float texture of a Radiance HDR image; null when the data is no readable image.
        /// </summary>
        private static Texture2D ReadHdr(byte[] bytes)
        {
            StbImageSharp.ImageResultFloat image;
            try
            {
                image = StbImageSharp.ImageResultFloat.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            int w = image.Width, h = image.Height;
            var texture = new Texture2D(w, h, TextureFormat.RGBAFloat, false);
            var pixels = new Color[w * h];
            // Image files store the top row first, textures the bottom row first.
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    pixels[(h - 1 - y) * w + x] = new Color(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        private static byte[] WebpToPng(byte[] webp)
        {
            using (var image = SkiaSharp.SKImage.FromEncodedData(webp))
            {
                if (image == null) return null;
                using (var png = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100)) return png.ToArray();
            }
        }

        /// <summary>
        /// The text of each paragraph and heading of an OpenDocument content.xml, one a line.
        /// </summary>
        private static string ReadOpenDocumentParagraphs(XDocument content)
        {
            var paragraphs = content.Descendants().Where(e => e.Name == s_TextNs + "p" || e.Name == s_TextNs + "h");
            return string.Join("\n", paragraphs.Select(ParagraphText));
        }

        private static string ParagraphText(XElement element)
        {
            var text = new StringBuilder();
            foreach (XNode node in element.Nodes())
            {
                if (node is XText plain) text.Append(plain.Value);
                else if (node is XElement child)
                {
                    string local = child.Name.LocalName;
                    if (child.Name.Namespace == s_TextNs && local == "s") text.Append(' ', (int?)child.Attribute(s_TextNs + "c") ?? 1);
                    else if (child.Name.Namespace == s_TextNs && local == "tab") text.Append('\t');
                    else if (child.Name.Namespace == s_TextNs && local == "line-break") text.Append('\n');
                    // Paragraphs inside a paragraph (frames, notes) are lines of their own.
                    else if (!(child.Name.Namespace == s_TextNs && (local == "p" || local == "h"))) text.Append(ParagraphText(child));
                }
            }
            return text.ToString();
        }

        private static bool HasEnding(string path, string ending)
        {
            return string.Equals(Path.GetExtension(path), ending, StringComparison.OrdinalIgnoreCase);
        }

        private static byte[] ReadAllBytes(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
        #endregion

        #region Fields
        private static readonly XNamespace s_TextNs = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        #endregion
    }
}
