// Stand-in for UnityEngine.Resources (Unity engine): loads assets from the "Resources" folder beside the program.
// A path has no file ending; the known endings of the asked type are tried in turn.
using System;
using System.IO;
using System.Text;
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
        /// .jpeg, TextAsset from .txt/.json/.csv/.bytes, AudioClip from 16-bit PCM .wav, VideoClip from .mp4.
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
                asset = ReadWav(name, File.ReadAllBytes(file));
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
        /// A clip from a RIFF/WAVE file holding 16-bit PCM samples; null for any other file.
        /// </summary>
        private static AudioClip ReadWav(string name, byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
                return null;
            int format = 0, channels = 0, rate = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (size < 0)
                    return null;
                if (id == "fmt " && body + 16 <= b.Length)
                {
                    format = BitConverter.ToInt16(b, body);
                    channels = BitConverter.ToInt16(b, body + 2);
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    if (format != 1 || bits != 16 || channels <= 0 || rate <= 0)
                        return null;
                    int count = Math.Min(size, b.Length - body) / 2 / channels * channels;
                    float[] data = new float[count];
                    for (int i = 0; i < count; i++)
                        data[i] = BitConverter.ToInt16(b, body + 2 * i) / 32768f;
                    AudioClip clip = AudioClip.Create(name, count / channels, channels, rate, false);
                    clip.SetData(data, 0);
                    return clip;
                }
                pos = body + size + (size & 1);
            }
            return null;
        }
        #endregion
    }
}
