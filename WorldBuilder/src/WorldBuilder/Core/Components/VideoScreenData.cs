/*
 * Plays video on a Unity VideoPlayer from either a typed URL or a URL looked up from an asset
 * GUID, and draws a control bar with a timeline and a moving time indicator under the screen. Its
 * settings and signal connectors are saved through Json.NET, while the player and control-bar
 * objects are rebuilt at runtime. Awake and AfterDeserialization both set up the player.
 * AfterDeserialization then applies the stored source and wires incoming signals to Play, Stop,
 * Pause, PlayStop and URL changes. Each source change starts one coroutine that waits for the
 * video's pixel size and then resizes the screen. Update reports isPlaying changes through a
 * signal and moves the indicator during playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Video;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    public class VideoScreenData : ScreenData
    {
        /// <summary>
        /// Chooses whether SetAsset or SetVideoUrl feeds the player. The value is persisted, so
        /// existing numbers must keep their meaning.
        /// </summary>
        public enum VideoScreenTypes : byte
        {
            Url = 0,
            Asset = 1,
        }

        /// <summary>
        /// An empty string means no asset is set, and GetAssetReferences then reports nothing.
        /// </summary>
        [JsonProperty("AssetGuid")]
        private string m_AssetGuid = "";

        [JsonIgnore]
        public string AssetGuid => m_AssetGuid;

        [JsonProperty("VideoScreenType")]
        private VideoScreenTypes m_VideoScreenType = VideoScreenTypes.Asset;

        [JsonIgnore]
        public VideoScreenTypes VideoScreenType => m_VideoScreenType;

        /// <summary>
        /// Null when no URL is set. Otherwise it holds the normalised absolute form written by
        /// SetVideoUrl.
        /// </summary>
        [JsonProperty("VideoUrl")]
        private string m_VideoUrl;

        [JsonIgnore]
        public string VideoUrl => m_VideoUrl;

        [JsonProperty("IsLooping")]
        private bool m_IsLooping = false;

        [JsonIgnore]
        public bool IsLooping => m_IsLooping;

        [JsonProperty("PlayOnStart")]
        private bool m_PlayOnStart = false;

        [JsonIgnore]
        public bool PlayOnStart => m_PlayOnStart;

        /// <summary>
        /// Reads the player directly rather than a cached flag.
        /// </summary>
        [JsonIgnore]
        public bool IsPlaying => m_VideoPlayer.isPlaying;

        /// <summary>
        /// The Play, Stop, Pause and PlayStop connectors accept Boolean input and send nothing. The
        /// IsPlaying connector only sends Boolean, and the SetUrl connector accepts a String.
        /// </summary>
        [JsonProperty("PlaySignalConnector")]
        private SignalConnector m_PlaySignalConnector = new SignalConnector(
            SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector IsPlayingSignalConnector => m_IsPlayingSignalConnector;

        [JsonProperty("StopSignalConnector")]
        private SignalConnector m_StopSignalConnector = new SignalConnector(
            SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector PlaySignalConnector => m_PlaySignalConnector;

        [JsonProperty("PauseSignalConnector")]
        private SignalConnector m_PauseSignalConnector = new SignalConnector(
            SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector StopSignalConnector => m_StopSignalConnector;

        [JsonProperty("PlayStopSignalConnector")]
        private SignalConnector m_PlayStopSignalConnector = new SignalConnector(
            SignalTypes.Boolean, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector PauseSignalConnector => m_PauseSignalConnector;

        [JsonProperty("IsPlayingSignalConnector")]
        private SignalConnector m_IsPlayingSignalConnector = new SignalConnector(
            SignalTypes.Unknown, SignalTypes.Boolean);
        
        [JsonIgnore]
        public SignalConnector PlayStopSignalConnector => m_PlayStopSignalConnector;

        [JsonProperty("SetUrlSignalConnector")]
        private SignalConnector m_SetUrlSignalConnector = new SignalConnector(
            SignalTypes.String, SignalTypes.Unknown);

        [JsonIgnore]
        public SignalConnector SetUrlSignalConnector => m_SetUrlSignalConnector;

        /// <summary>
        /// The runtime objects below are not serialized; SetupVideoPlayer and SetupControlBar fill
        /// them in again.
        /// </summary>
        [JsonIgnore]
        private VideoPlayer m_VideoPlayer = null;
        
        [JsonIgnore]
        private GameObject m_Timeline = null;

        [JsonIgnore]
        private GameObject m_TimeIndicator = null;

        [JsonIgnore]
        private MeshFilter m_MeshFilterTimeline = null;
        
        [JsonIgnore]
        private MeshFilter m_MeshFilterTimeIndicator = null;
        
        [JsonIgnore]
        private MeshRenderer m_MeshRendererTimeline = null;
        
        [JsonIgnore]
        private MeshRenderer m_MeshRendererTimeIndicator = null;

        /// <summary>
        /// Recomputed as 10% of the screen height in SetupControlBar and ChangeHeight; for example,
        /// a height of 0.6 gives 0.06.
        /// </summary>
        [JsonIgnore]
        private float m_HeightControlBar = 0.06f;
        
        /// <summary>
        /// Fraction of the screen width used both for the indicator's width and for its margin; for
        /// example, a width of 2 gives an indicator 0.02 wide.
        /// </summary>
        [JsonIgnore]
        private const float TIME_INDICATOR_RELATIVE_WIDTH = 0.01f;

        /// <summary>
        /// Non-null while an adjust coroutine is running, which keeps a second one from starting.
        /// </summary>
        [JsonIgnore]
        private Coroutine m_InitialAdjustScreenCoroutine = null;

        /// <summary>
        /// Last isPlaying value seen, so the outgoing signal fires only when playback starts or
        /// stops.
        /// </summary>
        [JsonIgnore]
        private bool m_VideoPlayerIsPlayingLastValue = false;

        /// <summary>
        /// The player must exist before UpdateContentRatio reads its size and before
        /// SetupControlBar places the indicator. UpdateContentRatio returns early while the size is
        /// still zero.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            SetupVideoPlayer();
            UpdateContentRatio();
            SetupControlBar();
        }

        private void Update()
        {
            DetectIsPlayingChanges();
            if (m_VideoPlayer != null && m_VideoPlayer.isPlaying)
            {
                SetPositionTimeIndicator();
            }
        }

        /// <summary>
        /// Restores the player from saved data, then re-wires every signal connector.
        /// </summary>
        public override void AfterDeserialization()
        {
            // Base.
            base.AfterDeserialization();
  
            // Setup.
            SetupVideoPlayer();

            // URL or Asset.
            if (m_VideoScreenType == VideoScreenTypes.Asset)
            {
                // A GUID that cannot be parsed, or an empty one, falls back to Guid.Empty, which
                // clears the player URL.
                if (Guid.TryParse(m_AssetGuid, out var guid))
                {
                    SetAsset(guid);
                }
                else 
                {
                    SetAsset(Guid.Empty);
                }
            }
            else
            {
                SetVideoUrl(m_VideoUrl);
            }

            // Signal Connectors.
            m_IsPlayingSignalConnector.Setup();
            // Seeding the last value from the current state keeps the first Update from sending a
            // change that did not happen.
            if (m_VideoPlayer != null)
            {
                m_VideoPlayerIsPlayingLastValue = m_VideoPlayer.isPlaying;
            }
            else
            {
                m_VideoPlayerIsPlayingLastValue = false;
            }

            m_PlaySignalConnector.Setup();
            // Removing each handler before adding it means repeated calls leave only one
            // subscription.
            m_PlaySignalConnector.IncomingBoolActions -= Play;
            m_PlaySignalConnector.IncomingBoolActions += Play;

            m_StopSignalConnector.Setup();
            m_StopSignalConnector.IncomingBoolActions -= Stop;
            m_StopSignalConnector.IncomingBoolActions += Stop;

            m_PauseSignalConnector.Setup();
            m_PauseSignalConnector.IncomingBoolActions -= Pause;
            m_PauseSignalConnector.IncomingBoolActions += Pause;

            m_PlayStopSignalConnector.Setup();
            m_PlayStopSignalConnector.IncomingBoolActions -= PlayStop;
            m_PlayStopSignalConnector.IncomingBoolActions += PlayStop;

            m_SetUrlSignalConnector.IncomingStringActions -= SetUrlFromSignal;
            m_SetUrlSignalConnector.IncomingStringActions += SetUrlFromSignal;
            m_SetUrlSignalConnector.Setup();
        }

        /// <summary>
        /// Clears the clip so playback comes from the URL. For a real GUID, the asset lookup result
        /// is cast with as, so any non-string result sets a null URL. Looping and play-on-start are
        /// then applied, and the size adjustment starts. Guid.Empty stores an empty GUID and clears
        /// the URL.
        /// </summary>
        public void SetAsset(Guid guid)
        {
            m_VideoPlayer.clip = null;

            if (guid == Guid.Empty)
            {
                m_AssetGuid = "";
                m_VideoPlayer.url = null;
            }
            else
            {
                m_AssetGuid = guid.ToString();
                var url = GetObjectFromAssetGuid<object>(m_AssetGuid) as string;
                m_VideoPlayer.url = url;
                m_VideoPlayer.isLooping = m_IsLooping;

                if (m_PlayOnStart)
                {
                    m_VideoPlayer.Play();
                }

                if (m_InitialAdjustScreenCoroutine == null)
                    m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no asset is set.
        /// </summary>
        public override List<string> GetAssetReferences()
        {
            if (string.IsNullOrEmpty(m_AssetGuid))
            {
                return null;
            }
            else
            {
                var ret = new List<string>();
                ret.Add(m_AssetGuid);
                return ret;
            }
        }

        /// <summary>
        /// Called during serializing.
        /// Unused.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
        }

        /// <summary>
        /// Applies only in URL mode and only to a different string. SetVideoUrl may still reject
        /// the string.
        /// </summary>
        public void ChangeVideoUrl(string url)
        {
            if (m_VideoScreenType != VideoScreenTypes.Url) return;
            if (url == m_VideoUrl) return;
            SetVideoUrl(url);
        }

        /// <summary>
        /// Switches mode and re-applies the stored value of the chosen source, so the other
        /// source's value is kept for switching back.
        /// </summary>
        public void ChangeVideoSource(VideoScreenTypes source)
        {
            m_VideoScreenType = source;
            if (source == VideoScreenTypes.Url)
            {
                SetVideoUrl(m_VideoUrl);
            }
            else
            {
                if (Guid.TryParse(m_AssetGuid, out var guid))
                {
                    SetAsset(guid);
                }
                else 
                {
                    SetAsset(Guid.Empty);
                }
            }

            if (m_InitialAdjustScreenCoroutine == null)
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
        }

        /// <summary>
        /// Reads m_Height after the base call to size the bar, then rebuilds both bar meshes. The
        /// indicator's position is not changed here.
        /// </summary>
        public override void ChangeHeight(float height, bool ignoreScreenType=false)
        {
            base.ChangeHeight(height, ignoreScreenType);
            m_HeightControlBar = 0.1f * m_Height;
            TransformTimeline();
            ScaleTimeIndicator();
        }

        public override void ChangeWidth(float width, bool ignoreScreenType=false)
        {
            base.ChangeWidth(width, ignoreScreenType);
            TransformTimeline();
            ScaleTimeIndicator();
        }

        /// <summary>
        /// Copies the shadow setting to the control-bar renderers. Each renderer is null-checked
        /// because those children may not exist.
        /// </summary>
        public override void ChangeHasShadow(bool value)
        {
            base.ChangeHasShadow(value);
            if (!value)
            {
                if (m_MeshRendererTimeline != null) m_MeshRendererTimeline.shadowCastingMode = ShadowCastingMode.Off;
                if (m_MeshRendererTimeIndicator != null) m_MeshRendererTimeIndicator.shadowCastingMode = ShadowCastingMode.Off;
            }
            else
            {
                if (m_MeshRendererTimeline != null) m_MeshRendererTimeline.shadowCastingMode = ShadowCastingMode.On;
                if (m_MeshRendererTimeIndicator != null) m_MeshRendererTimeIndicator.shadowCastingMode = ShadowCastingMode.On;
            }
        }

        public void PlayPause()
        {
            // Null.
            if (m_VideoPlayer == null) return;

            // Play or pause.
            if (m_VideoPlayer.isPlaying) Pause();
            else Play();
        }

        /// <summary>
        /// In URL mode with no URL this does nothing. In asset mode, Play is called even if the URL
        /// is empty.
        /// </summary>
        public void Play()
        {
            // Null.
            if (m_VideoPlayer == null) return;

            // URL.
            if (m_VideoScreenType == VideoScreenTypes.Url)
            {
                if (string.IsNullOrEmpty(m_VideoUrl)) return;
            }

            // Play video.
            m_VideoPlayer.Play();
        }

        /// <summary>
        /// Update moves the indicator only during playback, so it is placed here once more after
        /// pausing.
        /// </summary>
        public void Pause()
        {
            // Null.
            if (m_VideoPlayer == null) return;

            // Pause video.
            m_VideoPlayer.Pause();

            // Time indicator.
            SetPositionTimeIndicator();
        }

        public void Stop()
        {
            // Null.
            if (m_VideoPlayer == null) return;

            // Stop video.
            m_VideoPlayer.Stop();

            // Time indicator.
            SetPositionTimeIndicator();
        }

        /// <summary>
        /// When there is no player, m_IsLooping is left unchanged as well.
        /// </summary>
        public void ChangeIsLooping(bool value)
        {
            // Null.
            if (m_VideoPlayer == null) return;

            // Change media looping.
            m_IsLooping = value;
            m_VideoPlayer.isLooping = value;
        }

        /// <summary>
        /// The value is a time in seconds. A video that is not playing is briefly started so the
        /// seek takes effect, then paused, so it ends paused at that time.
        /// </summary>
        public void ChangeTime(float value)
        {
            if (IsPlaying)
            {
                m_VideoPlayer.time = value;
            }
            else
            {
                m_VideoPlayer.Play();
                m_VideoPlayer.time = value;
                m_VideoPlayer.Pause();
            }
        }

        /// <summary>
        /// Enabling this starts playback at once; disabling it does not stop playback.
        /// </summary>
        public void ChangePlayOnStart(bool value)
        {
            m_PlayOnStart = value;
            if (m_PlayOnStart) Play();
        }

        /// <summary>
        /// Extends the collider down to cover the control bar. For example, width 2, height 1 and
        /// bar height 0.1 give size (2, 1.1) and centre y 0.45, spanning y from -0.1 to 1.0.
        /// </summary>
        protected override void ScaleCollider(float width, float height)
        {
            // Box collider.
            var boxCollider = this.AddOrGetComponent<BoxCollider>();

            // Size.
            height += m_HeightControlBar;
            boxCollider.size = new Vector3(width, height, TIME_INDICATOR_RELATIVE_WIDTH);

            // Center.
            boxCollider.center = new Vector3(width / 2, height / 2 - m_HeightControlBar, boxCollider.center.z);
        }

        /// <summary>
        /// Signal handler that reacts only to true; false is ignored. The same holds for Pause and
        /// Stop below.
        /// </summary>
        private void Play(bool oldValue, bool newValue)
        {
            if (newValue) Play();
        }

        private void Pause(bool oldValue, bool newValue)
        {
            if (newValue) Pause();
        }

        private void Stop(bool oldValue, bool newValue)
        {
            if (newValue) Stop();
        }

        /// <summary>
        /// True plays and false stops, so one Boolean source can drive playback.
        /// </summary>
        private void PlayStop(bool oldValue, bool newValue)
        {
            if (newValue) Play();
            else Stop();
        }

        private void SetUrlFromSignal(string oldValue, string newValue)
        {
            ChangeVideoUrl(newValue);
        }

        /// <summary>
        /// AddOrGetComponent reuses an existing player, so the calls from Awake and
        /// AfterDeserialization share one component.
        /// </summary>
        private void SetupVideoPlayer()
        {
            // Video player.
            m_VideoPlayer = this.AddOrGetComponent<VideoPlayer>();

            // Default settings.
            m_VideoPlayer.source = VideoSource.Url;
            m_VideoPlayer.playOnAwake = false;

            // Loop reach.
            m_VideoPlayer.loopPointReached -= OnLoopPointReached;
            m_VideoPlayer.loopPointReached += OnLoopPointReached;
        }

        /// <summary>
        /// Looks for direct children named exactly "Timeline" and "TimeIndicator", adding mesh
        /// components if they are missing. A child that is absent leaves its fields null, and the
        /// bar methods then return early.
        /// </summary>
        private void SetupControlBar()
        {
            m_HeightControlBar = 0.1f * m_Height;

            foreach (Transform child in gameObject.transform)
            {
                // Timeline.
                if (child.name == "Timeline")
                {
                    m_Timeline = child.gameObject;

                    m_MeshFilterTimeline = m_Timeline.GetComponent<MeshFilter>();
                    if (m_MeshFilterTimeline == null) m_MeshFilterTimeline = m_Timeline.AddComponent<MeshFilter>();
                    m_MeshRendererTimeline = m_Timeline.GetComponent<MeshRenderer>();
                    if (m_MeshRendererTimeline == null) m_MeshRendererTimeline = m_Timeline.AddComponent<MeshRenderer>();
                    m_MeshRendererTimeline.enabled = true;

                    TransformTimeline();
                }
                // Time indicator.
                else if (child.name == "TimeIndicator")
                {
                    m_TimeIndicator = child.gameObject;

                    m_MeshFilterTimeIndicator = m_TimeIndicator.GetComponent<MeshFilter>();
                    if (m_MeshFilterTimeIndicator == null) m_MeshFilterTimeIndicator = m_TimeIndicator.AddComponent<MeshFilter>();
                    m_MeshRendererTimeIndicator = m_TimeIndicator.GetComponent<MeshRenderer>();
                    if (m_MeshRendererTimeIndicator == null) m_MeshRendererTimeIndicator = m_TimeIndicator.AddComponent<MeshRenderer>();
                    m_MeshRendererTimeIndicator.enabled = true;

                    ScaleTimeIndicator();
                    SetPositionTimeIndicator();
                }
            }
        }

        /// <summary>
        /// Builds a mesh the width of the screen and the height of the bar, one bar height below
        /// the screen origin along local down.
        /// </summary>
        private void TransformTimeline()
        {
            // NULL.
            if (m_Timeline == null || m_MeshFilterTimeline == null) return;

            // Mesh.
            GenerateMesh(m_Width, m_HeightControlBar, m_IsDoubleSided, m_ScreenType, m_MeshFilterTimeline);

            // Model position adjustment.
            m_Timeline.transform.position = gameObject.transform.position + gameObject.transform.rotation * Vector3.down * m_HeightControlBar;
            // A small shift along forward, so the timeline does not lie exactly in the screen's
            // plane.
            m_Timeline.transform.position += gameObject.transform.forward * 0.001f;
        }

        private void ScaleTimeIndicator()
        {
            // NULL.
            if (m_TimeIndicator == null || m_MeshFilterTimeIndicator == null) return;

            // Mesh.
            GenerateMesh(m_Width * TIME_INDICATOR_RELATIVE_WIDTH, m_HeightControlBar, m_IsDoubleSided, m_ScreenType, m_MeshFilterTimeIndicator);
        }

        /// <summary>
        /// Starts one indicator width in from the left edge and moves along a travel of width minus
        /// two indicator widths. For example, width 2 gives a travel of 1.96; frame 150 of 300 adds
        /// 0.98, putting the indicator 1.0 from the origin.
        /// </summary>
        private void SetPositionTimeIndicator()
        {
            // NULL.
            if (m_TimeIndicator == null || m_VideoPlayer == null) return;
            
            // Model position adjustment.
            m_TimeIndicator.transform.position = gameObject.transform.position + gameObject.transform.rotation * Vector3.down * m_HeightControlBar;
            m_TimeIndicator.transform.position += gameObject.transform.rotation * Vector3.right * m_Width * TIME_INDICATOR_RELATIVE_WIDTH;

            // Check frame is valid.
            if (m_VideoPlayer.frame == -1 || m_VideoPlayer.frameCount == 0) return;

            // Indicator frame position.
            var relativePosition = (float) m_VideoPlayer.frame / m_VideoPlayer.frameCount;
            var travelWidth = m_Width - m_Width * TIME_INDICATOR_RELATIVE_WIDTH * 2;
            
            m_TimeIndicator.transform.position += gameObject.transform.rotation * Vector3.right * relativePosition * travelWidth;
        }

        private void OnLoopPointReached(VideoPlayer videoPlayer)
        {
        }

        /// <summary>
        /// Waits as long as the pixel size stays zero, and no other adjust coroutine can start in
        /// that time. The handle is cleared only after AdjustSize runs.
        /// </summary>
        private IEnumerator InitialAdjustScreenCoroutine()
        {
            yield return new WaitUntil(() => m_VideoPlayer.width != 0 && m_VideoPlayer.height != 0);

            UpdateContentRatio();
            AdjustSize();

            m_InitialAdjustScreenCoroutine = null;
        }

        /// <summary>
        /// For example, 1920 by 1080 gives about 1.778. A zero size keeps the previous ratio.
        /// </summary>
        private void UpdateContentRatio()
        {
            if (m_VideoPlayer.width == 0 || m_VideoPlayer.height == 0) return;
            m_ContentRatio = (float) m_VideoPlayer.width / m_VideoPlayer.height;
        }

        /// <summary>
        /// Polled each frame because the player's isPlaying is not raised as an event here.
        /// </summary>
        private void DetectIsPlayingChanges()
        {
            // NULL.
            if (m_VideoPlayer == null) return;

            // is playing changed.
            if (m_VideoPlayer.isPlaying != m_VideoPlayerIsPlayingLastValue)
            {
                m_VideoPlayerIsPlayingLastValue = m_VideoPlayer.isPlaying;
                m_IsPlayingSignalConnector.SetBool(m_VideoPlayer.isPlaying, true);
            }
        }

        /// <summary>
        /// An empty URL clears the stored value but leaves the player's current URL and clip
        /// untouched.
        /// </summary>
        private void SetVideoUrl(string url)
        {
            // Empty URL.
            if (string.IsNullOrEmpty(url))
            {
                m_VideoUrl = null;
            }
            // Non-empty URL.
            else
            {                   
                // Round-tripping through Uri normalises the address. A relative or malformed
                // string is not applied, and the player is not touched.
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    return;
                // Uri.ToString lower-cases the scheme and host and adds a trailing slash to a bare
                // host, so ChangeVideoUrl may later see a different string from the one it was
                // given.
                m_VideoUrl = uri.ToString();
                m_VideoPlayer.clip = null;
                m_VideoPlayer.url = m_VideoUrl;
                // Set again here because SetupVideoPlayer's default may have been changed since.
                m_VideoPlayer.source = VideoSource.Url;
                m_VideoPlayer.isLooping = m_IsLooping;
                
                if (m_PlayOnStart)
                {
                    m_VideoPlayer.Play();
                }

                if (m_InitialAdjustScreenCoroutine == null)
                    m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
            }
        }
    }
}
