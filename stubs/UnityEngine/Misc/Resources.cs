// Stand-in for UnityEngine.Resources (Unity engine): loads assets from the "Resources" folder beside the program.
// A path has no file ending; the known endings of the asked type are tried in turn.
using System;
using System.IO;
using GLTFast;
using NAudio.Wave;
using Newtonsoft.Json;
using UnityEngine.Video;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path from the program's Resources folder.
    /// </summary>
    public static class Resources
    {
        #region Methods
        /// <summary>
        /// Loads the asset at path (relative to the Resources folder, without ending): Texture2D from .png/.jpg/
        /// .jpeg, TextAsset from .txt/.json/.csv/.bytes, AudioClip from .wav, VideoClip from .mp4, GameObject from
        /// .glb (the model's scenes under one object), Material from .json (the Material stand-in's JSON form).
        /// Null when no such file exists, it cannot be read as that type, or the type has no file form here.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            Object asset = null;
            if (typeof(T).IsAssignableFrom(typeof(Texture2D)) && TryFind(basePath, out string file, ".png", ".jpg", ".jpeg"))
            {
                Texture2D texture = new Texture2D(2, 2);
                asset = texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
            }
            else if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && TryFind(basePath, out file, ".txt", ".json", ".csv", ".bytes"))
                asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(T).IsAssignableFrom(typeof(AudioClip)) && TryFind(basePath, out file, ".wav"))
                asset = ReadWav(name, file);
            else if (typeof(T).IsAssignableFrom(typeof(GameObject)) && TryFind(basePath, out file, ".glb"))
                asset = ReadModel(name, file);
            else if (typeof(T).IsAssignableFrom(typeof(Material)) && TryFind(basePath, out file, ".json"))
                asset = JsonConvert.DeserializeObject<Material>(File.ReadAllText(file));
            else if (typeof(T).IsAssignableFrom(typeof(VideoClip)) && TryFind(basePath, out file, ".mp4"))
                asset = new VideoClip();
            if (asset != null)
                asset.name = name;
            return asset as T;
        }

        private static bool TryFind(string basePath, out string file, params string[] endings)
        {
            foreach (string ending in endings)
            {
                file = basePath + ending;
                if (File.Exists(file))
                    return true;
            }
            file = null;
            return false;
        }

        /// <summary>
        /// A clip of a WAV file's samples; null for a file that isn't a WAV file NAudio can read.
        /// </summary>
        private static AudioClip ReadWav(string name, string file)
        {
            try
            {
                using (WaveFileReader wav = new WaveFileReader(file))
                {
                    int channels = wav.WaveFormat.Channels;
                    float[] data = new float[wav.SampleCount * channels];
                    int frames = wav.ToSampleProvider().Read(data) / channels;
                    AudioClip clip = AudioClip.Create(name, frames, channels, wav.WaveFormat.SampleRate, false);
                    clip.SetData(data, 0);
                    return clip;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// An object holding the scenes of a binary glTF file, read through the GLTFast replacement; null when the
        /// file is no valid glTF. It stands in the scene, as the stand-in has no prefab assets.
        /// </summary>
        private static GameObject ReadModel(string name, string file)
        {
            GltfImport import = new GltfImport();
            if (!import.LoadGltfBinary(File.ReadAllBytes(file)).Result)
                return null;
            GameObject model = new GameObject(name);
            for (int i = 0; i < import.SceneCount; i++)
                import.InstantiateSceneAsync(model.transform, i).Wait();
            return model;
        }
        #endregion
    }
}
