// Stand-in for UnityEngine.AudioSource (Unity engine): plays a clip in time only (no sound output): the play
// position advances with the frame loop's delta time while playing, wrapping when looping.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A component that plays an AudioClip; tracks whether it plays and the play position.
    /// </summary>
    public class AudioSource : Behaviour
    {
        #region Properties
        /// <summary>
        /// The clip to play.
        /// </summary>
        public AudioClip clip { get; set; }

        /// <summary>
        /// Volume 0..1 (1 by default).
        /// </summary>
        public float volume { get; set; } = 1f;

        /// <summary>
        /// Whether playback wraps around at the clip's end.
        /// </summary>
        public bool loop { get; set; }

        /// <summary>
        /// True between Play/UnPause and Pause/Stop or the end of a non-looping clip.
        /// </summary>
        public bool isPlaying => m_IsPlaying;

        /// <summary>
        /// Play position in seconds, kept within 0..clip length.
        /// </summary>
        public float time
        {
            get => m_Time;
            set => m_Time = clip == null ? 0f : Mathf.Max(0f, Mathf.Min(value, clip.length));
        }

        /// <summary>
        /// 0 = 2D sound, 1 = fully 3D sound.
        /// </summary>
        public float spatialBlend { get; set; }

        /// <summary>
        /// Doppler effect scale (1 by default).
        /// </summary>
        public float dopplerLevel { get; set; } = 1f;

        /// <summary>
        /// Distance within which the volume does not fall off (1 by default).
        /// </summary>
        public float minDistance { get; set; } = 1f;
        #endregion

        #region Methods
        static AudioSource()
        {
            Engine.OnFrame += AdvancePlaying;
        }

        /// <summary>
        /// Starts playing the clip from the beginning (nothing plays without a clip).
        /// </summary>
        public void Play()
        {
            m_Time = 0f;
            m_Paused = false;
            SetPlaying(clip != null);
        }

        /// <summary>
        /// Stops playing and rewinds to the beginning.
        /// </summary>
        public void Stop()
        {
            m_Time = 0f;
            m_Paused = false;
            SetPlaying(false);
        }

        /// <summary>
        /// Stops playing and keeps the position for UnPause.
        /// </summary>
        public void Pause()
        {
            m_Paused = m_IsPlaying;
            SetPlaying(false);
        }

        /// <summary>
        /// Resumes a paused source from its position.
        /// </summary>
        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_Paused = false;
            SetPlaying(clip != null);
        }

        /// <summary>
        /// A destroyed source stops playing.
        /// </summary>
        protected internal override void OnDestroyed()
        {
            base.OnDestroyed();
            SetPlaying(false);
        }

        private void SetPlaying(bool playing)
        {
            m_IsPlaying = playing;
            if (playing)
                s_Playing.Add(this);
            else
                s_Playing.Remove(this);
        }

        private static void AdvancePlaying()
        {
            foreach (AudioSource source in new List<AudioSource>(s_Playing))
            {
                float length = source.clip == null ? 0f : source.clip.length;
                source.m_Time += Time.deltaTime;
                if (source.m_Time < length)
                    continue;
                if (source.loop && length > 0f)
                    source.m_Time %= length;
                else
                    source.Stop();
            }
        }
        #endregion

        #region Fields
        private static readonly HashSet<AudioSource> s_Playing = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);
        private bool m_IsPlaying;
        private bool m_Paused;
        private float m_Time;
        #endregion
    }
}
