// Stand-in for UnityEngine.Video.VideoPlayer / VideoClip / VideoSource (Unity engine): the player's settings and
// play state. No video is decoded: width, height and frameCount stay 0 and frame stays -1 (unknown) until the
// video's file is read.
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
    /// A video file known by its path.
    /// </summary>
    public sealed class VideoClip : Object
    {
        #region Properties
        /// <summary>
        /// Path of the video file.
        /// </summary>
        public string originalPath { get; }
        #endregion

        #region Methods
        /// <summary>
        /// A clip for the video file at path.
        /// </summary>
        internal VideoClip(string path)
        {
            originalPath = path;
        }
        #endregion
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
        /// The video's URL or file path, used when source is Url.
        /// </summary>
        public string url { get; set; }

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
        /// True between Play and Pause/Stop.
        /// </summary>
        public bool isPlaying => m_IsPlaying;

        /// <summary>
        /// Play position in seconds.
        /// </summary>
        public double time { get; set; }

        /// <summary>
        /// Index of the current frame; -1 while the video is not prepared.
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
        /// <summary>
        /// Starts or resumes playback; nothing plays without a url (source Url) or clip (source VideoClip).
        /// </summary>
        public void Play()
        {
            m_IsPlaying = source == VideoSource.Url ? !string.IsNullOrEmpty(url) : clip != null;
        }

        /// <summary>
        /// Pauses playback, keeping the position.
        /// </summary>
        public void Pause()
        {
            m_IsPlaying = false;
        }

        /// <summary>
        /// Stops playback and rewinds (time 0, frame -1).
        /// </summary>
        public void Stop()
        {
            m_IsPlaying = false;
            time = 0;
            m_Frame = -1;
        }
        #endregion

        #region Fields
        private bool m_IsPlaying;
        private long m_Frame = -1;
        private ulong m_FrameCount;
        private uint m_Width;
        private uint m_Height;
        #endregion
    }
}
