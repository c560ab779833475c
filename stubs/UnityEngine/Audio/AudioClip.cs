// Stand-in for UnityEngine.AudioClip (Unity engine): PCM sample data (interleaved floats) with its channel
// count and sample rate.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A piece of audio: interleaved float samples in -1..1.
    /// </summary>
    public sealed class AudioClip : Object
    {
        #region Properties
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        /// <summary>
        /// Number of samples per channel.
        /// </summary>
        public int samples => m_Samples;

        /// <summary>
        /// Number of channels.
        /// </summary>
        public int channels => m_Channels;

        /// <summary>
        /// Sample rate in Hz.
        /// </summary>
        public int frequency => m_Frequency;
        #endregion

        #region Methods
        private AudioClip()
        {
        }

        /// <summary>
        /// Creates a silent clip of lengthSamples samples per channel; stream is accepted for Unity's signature
        /// (the data is always held in memory).
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create needs lengthSamples >= 0, channels > 0 and frequency > 0.");
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            clip.m_Data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>
        /// Writes interleaved samples starting at sample offsetSamples (per channel); data past the clip's end is
        /// dropped. Returns true.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * m_Channels;
            if (data == null || start < 0 || start > m_Data.Length)
                return false;
            Array.Copy(data, 0, m_Data, start, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }

        /// <summary>
        /// Reads interleaved samples starting at sample offsetSamples (per channel) into data; the part of data
        /// past the clip's end is left unchanged. Returns true.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * m_Channels;
            if (data == null || start < 0 || start > m_Data.Length)
                return false;
            Array.Copy(m_Data, start, data, 0, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }
        #endregion

        #region Fields
        private int m_Samples;
        private int m_Channels;
        private int m_Frequency;
        private float[] m_Data = new float[0];
        #endregion
    }
}
