// Stand-in for UnityEngine.Video.VideoPlayer / VideoClip / VideoSource (Unity engine): the player's settings and
// play state. No picture is decoded: width, height, frame count and duration are read from the MP4 header of the
// url's local file (0 while unknown); while playing, time and frame advance with the frame loop's delta time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    /// <summary>
    /// Where a VideoPlayer takes its video from.
    /// </summary>
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    /// <summary>
    /// A video file.
    /// </summary>
    public sealed class VideoClip : Object
    {
    }

    /// <summary>
    /// A component that plays a video from a clip or a URL.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        /// <summary>
        /// Handler of the player's events.
        /// </summary>
        public delegate void EventHandler(VideoPlayer source);

        #region Properties
        /// <summary>
        /// Whether clip or url is played (VideoClip by default).
        /// </summary>
        public VideoSource source { get; set; } = VideoSource.VideoClip;

        /// <summary>
        /// The video's URL or file path, used when source is Url; setting it stops playback and reads the size,
        /// frame count and duration from the file's MP4 header (all 0 for a missing or unreadable file).
        /// </summary>
        public string url
        {
            get => m_Url;
            set
            {
                m_Url = value;
                Stop();
                ReadHeader(value);
            }
        }

        /// <summary>
        /// The video clip, used when source is VideoClip.
        /// </summary>
        public VideoClip clip { get; set; }

        /// <summary>
        /// Whether playback starts when the component wakes (true by default).
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        /// <summary>
        /// Whether playback restarts at the end.
        /// </summary>
        public bool isLooping { get; set; }

        /// <summary>
        /// True between Play and Pause/Stop or the end of a non-looping video.
        /// </summary>
        public bool isPlaying => m_IsPlaying;

        /// <summary>
        /// Play position in seconds (within the video's length when known); the frame follows it.
        /// </summary>
        public double time
        {
            get => m_Time;
            set
            {
                m_Time = m_Duration > 0 ? Math.Clamp(value, 0, m_Duration) : Math.Max(0, value);
                UpdateFrame();
            }
        }

        /// <summary>
        /// Index of the current frame; -1 while stopped or while the frame count is unknown.
        /// </summary>
        public long frame => m_Frame;

        /// <summary>
        /// Number of frames of the video; 0 while unknown.
        /// </summary>
        public ulong frameCount => m_FrameCount;

        /// <summary>
        /// Width of the video in pixels; 0 while unknown.
        /// </summary>
        public uint width => m_Width;

        /// <summary>
        /// Height of the video in pixels; 0 while unknown.
        /// </summary>
        public uint height => m_Height;
        #endregion

        #region Events
        /// <summary>
        /// Raised when playback reaches the end of the video.
        /// </summary>
        public event EventHandler loopPointReached;
        #endregion

        #region Methods
        static VideoPlayer()
        {
            Engine.OnFrame += AdvancePlaying;
        }

        /// <summary>
        /// Starts or resumes playback (from the start once the end was reached); nothing plays without a url
        /// (source Url) or clip (source VideoClip).
        /// </summary>
        public void Play()
        {
            if (m_Duration > 0 && m_Time >= m_Duration)
                m_Time = 0;
            SetPlaying(source == VideoSource.Url ? !string.IsNullOrEmpty(url) : clip != null);
            if (m_IsPlaying)
                UpdateFrame();
        }

        /// <summary>
        /// Pauses playback, keeping the position.
        /// </summary>
        public void Pause()
        {
            SetPlaying(false);
        }

        /// <summary>
        /// Stops playback and rewinds (time 0, frame -1).
        /// </summary>
        public void Stop()
        {
            SetPlaying(false);
            m_Time = 0;
            m_Frame = -1;
        }

        /// <summary>
        /// A destroyed player stops playing.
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

        /// <summary>
        /// The frame shown at the current time (the last frame at the end); unchanged while the frame count is unknown.
        /// </summary>
        private void UpdateFrame()
        {
            if (m_FrameCount == 0 || m_Duration <= 0)
                return;
            m_Frame = Math.Min((long)(m_Time / m_Duration * m_FrameCount), (long)m_FrameCount - 1);
        }

        /// <summary>
        /// Advances each playing, enabled and active player by the frame time; at the end it raises
        /// loopPointReached, then wraps around when looping or stops on the last frame.
        /// </summary>
        private static void AdvancePlaying()
        {
            foreach (VideoPlayer player in new List<VideoPlayer>(s_Playing))
            {
                if (!player.enabled || !player.gameObject.activeInHierarchy)
                    continue;
                player.m_Time += Time.deltaTime;
                if (player.m_Duration > 0 && player.m_Time >= player.m_Duration)
                {
                    if (player.isLooping)
                        player.m_Time %= player.m_Duration;
                    else
                    {
                        player.m_Time = player.m_Duration;
                        player.SetPlaying(false);
                    }
                    player.UpdateFrame();
                    player.loopPointReached?.Invoke(player);
                    continue;
                }
                player.UpdateFrame();
            }
        }

        /// <summary>
        /// Reads width, height (tkhd), duration (mdhd) and frame count (stsz) of the first video track ("vide"
        /// handler) from the moov box of the url's local file; leaves them 0 when there is none.
        /// </summary>
        private void ReadHeader(string videoUrl)
        {
            m_Width = 0;
            m_Height = 0;
            m_FrameCount = 0;
            m_Duration = 0;
            string path = videoUrl;
            if (Uri.TryCreate(videoUrl, UriKind.Absolute, out Uri uri) && uri.IsFile)
                path = uri.LocalPath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            try
            {
                using FileStream stream = File.OpenRead(path);
                byte[] moov = null;
                byte[] head = new byte[16];
                while (moov == null && stream.Read(head, 0, 8) == 8)
                {
                    long size = ReadUInt(head, 0);
                    int headerSize = 8;
                    if (size == 1 && stream.Read(head, 8, 8) == 8)
                    {
                        size = ReadUInt(head, 8) << 32 | ReadUInt(head, 12);
                        headerSize = 16;
                    }
                    else if (size == 0)
                        size = stream.Length - stream.Position + 8;
                    if (size < headerSize)
                        return;
                    if (Encoding.ASCII.GetString(head, 4, 4) == "moov")
                    {
                        moov = new byte[size - headerSize];
                        stream.ReadExactly(moov);
                    }
                    else
                        stream.Seek(size - headerSize, SeekOrigin.Current);
                }
                if (moov == null)
                    return;
                foreach ((int start, int end) in Boxes(moov, 0, moov.Length, "trak"))
                    if (ReadTrack(moov, start, end))
                        return;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Debug.LogWarning($"Video header of '{videoUrl}' could not be read: {e.Message}");
            }
        }

        /// <summary>
        /// Takes the size, duration and frame count from a trak box when it is a video track.
        /// </summary>
        private bool ReadTrack(byte[] data, int start, int end)
        {
            (int mdia, int mdiaEnd) = First(data, start, end, "mdia");
            (int hdlr, _) = First(data, mdia, mdiaEnd, "hdlr");
            if (hdlr < 0 || Encoding.ASCII.GetString(data, hdlr + 8, 4) != "vide")
                return false;
            (int tkhd, _) = First(data, start, end, "tkhd");
            int dims = tkhd + (data[tkhd] == 1 ? 36 : 24) + 52;
            m_Width = (uint)(ReadUInt(data, dims) >> 16);
            m_Height = (uint)(ReadUInt(data, dims + 4) >> 16);
            (int mdhd, _) = First(data, mdia, mdiaEnd, "mdhd");
            bool long64 = data[mdhd] == 1;
            double timescale = ReadUInt(data, mdhd + (long64 ? 20 : 12));
            double duration = long64 ? ReadUInt(data, mdhd + 24) << 32 | ReadUInt(data, mdhd + 28)
                : ReadUInt(data, mdhd + 16);
            m_Duration = timescale > 0 ? duration / timescale : 0;
            (int minf, int minfEnd) = First(data, mdia, mdiaEnd, "minf");
            (int stbl, int stblEnd) = First(data, minf, minfEnd, "stbl");
            (int stsz, _) = First(data, stbl, stblEnd, "stsz");
            m_FrameCount = stsz < 0 ? 0 : (ulong)ReadUInt(data, stsz + 8);
            return true;
        }

        /// <summary>
        /// The content ranges of the child boxes of the given type within data[start..end).
        /// </summary>
        private static IEnumerable<(int, int)> Boxes(byte[] data, int start, int end, string type)
        {
            int position = start;
            while (start >= 0 && position + 8 <= end)
            {
                long size = ReadUInt(data, position);
                int headerSize = 8;
                if (size == 1)
                {
                    size = ReadUInt(data, position + 8) << 32 | ReadUInt(data, position + 12);
                    headerSize = 16;
                }
                else if (size == 0)
                    size = end - position;
                if (size < headerSize || position + size > end)
                    yield break;
                if (Encoding.ASCII.GetString(data, position + 4, 4) == type)
                    yield return (position + headerSize, (int)(position + size));
                position += (int)size;
            }
        }

        /// <summary>
        /// The content range of the first child box of the given type, or (-1, -1).
        /// </summary>
        private static (int, int) First(byte[] data, int start, int end, string type)
        {
            foreach ((int, int) box in Boxes(data, start, end, type))
                return box;
            return (-1, -1);
        }

        private static long ReadUInt(byte[] data, int offset)
        {
            return (long)data[offset] << 24 | (long)data[offset + 1] << 16 | (long)data[offset + 2] << 8 | data[offset + 3];
        }
        #endregion

        #region Fields
        private static readonly HashSet<VideoPlayer> s_Playing = new HashSet<VideoPlayer>(ReferenceEqualityComparer.Instance);
        private string m_Url;
        private double m_Time;
        private double m_Duration;
        private bool m_IsPlaying;
        private long m_Frame = -1;
        private ulong m_FrameCount;
        private uint m_Width;
        private uint m_Height;
        #endregion
    }
}
