/*
 * Plays one audio clip, picked by asset GUID, through an AudioSource on the same object, and saves
 * its settings and signal connectors to JSON through private fields. After loading,
 * AfterDeserialization loads the clip again, applies the saved 3D, Doppler and distance settings,
 * and connects the incoming connectors to Play, Stop, Pause, PlayStop and ChangeVolume. Each
 * frame, Update compares the source's playing state with the last value seen and sends any change
 * out on the is-playing connector. Play, Stop and Pause use a ManagedAudioSource once
 * RegisterOnStoppedCallback has created one, and otherwise call the AudioSource directly.
 */
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Core.Gizmos;
using WorldBuilder.Signals;

namespace WorldBuilder.Core.Components
{
    public class AudioData : DataComponentBase
    {
        [JsonIgnore] public string AssetGuid => m_AssetGuid;
        /// <summary>
        /// Each value is saved from its private field under the given JSON name, while the public
        /// getter is marked JsonIgnore so it is not written a second time.
        /// </summary>
        [JsonProperty("AssetGuid")] private string m_AssetGuid;
        
        [JsonIgnore] public bool IsLooping => m_IsLooping;
        [JsonProperty("IsLooping")] private bool m_IsLooping = false;
        
        [JsonIgnore] public bool PlayOnStart => m_PlayOnStart;
        [JsonProperty("PlayOnStart")] private bool m_PlayOnStart = false;
        
        [JsonIgnore] public float Volume => m_Volume;
        [JsonProperty("Volume")] private float m_Volume = 1f;
        
        [JsonIgnore] public bool Is3DAudio => m_Is3DAudio;
        [JsonProperty("Is3DAudio")] private bool m_Is3DAudio = true;
        
        [JsonIgnore] public float Doppler => m_Doppler;
        [JsonProperty("Doppler")] private float m_Doppler = 1f;
        
        [JsonIgnore] public float MaxVolumeDistance => m_MaxVolumeDistance;
        /// <summary>
        /// This value goes to AudioSource.minDistance, the distance within which the clip stays at
        /// full volume.
        /// </summary>
        [JsonProperty("MaxVolumeDistance")] private float m_MaxVolumeDistance = 1f;
        
        [JsonIgnore] public SignalConnector VolumeSignalConnector => m_VolumeSignalConnector;
        /// <summary>
        /// The Float type comes first here, which matches the IncomingFloatActions handler attached
        /// in AfterDeserialization; the is-playing connector has Boolean second and sends values
        /// out with SetBool.
        /// </summary>
        [JsonProperty("VolumeSignalConnector")] private SignalConnector m_VolumeSignalConnector = new(SignalTypes.Float, SignalTypes.Unknown);
        
        /// <summary>
        /// Reads the live source instead of a saved field, so it is never written to JSON.
        /// </summary>
        [JsonIgnore] public bool IsPlaying => m_AudioSource.isPlaying;
        [JsonIgnore] public SignalConnector IsPlayingSignalConnector => m_IsPlayingSignalConnector;
        [JsonProperty("IsPlayingSignalConnector")] private SignalConnector m_IsPlayingSignalConnector = new(SignalTypes.Unknown, SignalTypes.Boolean);
        
        [JsonIgnore] public SignalConnector PlaySignalConnector => m_PlaySignalConnector;
        [JsonProperty("PlaySignalConnector")] private SignalConnector m_PlaySignalConnector = new(SignalTypes.Boolean, SignalTypes.Unknown);
        
        [JsonIgnore] public SignalConnector StopSignalConnector => m_StopSignalConnector;
        [JsonProperty("StopSignalConnector")] private SignalConnector m_StopSignalConnector = new (SignalTypes.Boolean, SignalTypes.Unknown);
        
        [JsonIgnore] public SignalConnector PauseSignalConnector => m_PauseSignalConnector;
        [JsonProperty("PauseSignalConnector")] private SignalConnector m_PauseSignalConnector = new (SignalTypes.Boolean, SignalTypes.Unknown);
        
        [JsonIgnore] public SignalConnector PlayStopSignalConnector => m_PlayStopSignalConnector;
        [JsonProperty("PlayStopSignalConnector")] private SignalConnector m_PlayStopSignalConnector = new(SignalTypes.Boolean, SignalTypes.Unknown);
        
        [JsonIgnore] private AudioSource m_AudioSource = null;
        /// <summary>
        /// Holds the last isPlaying value that DetectIsPlayingChanges saw, so the connector fires
        /// on a change and not on every frame.
        /// </summary>
        [JsonIgnore] private bool m_AudioSourceIsPlayingLastValue = false;

        protected void Awake()
        {
            // The setters below use m_AudioSource without a null check, so they depend on this
            // assignment or on SetAsset.
            m_AudioSource = this.AddOrGetComponent<AudioSource>();
            GizmoSpawner.Instance?.SpawnGizmo(this);
        }

        private void Update()
        {
            DetectIsPlayingChanges();
        }

        public override System.Collections.Generic.List<string> GetAssetReferences()
        {
            // Returns null, not an empty list, when no clip is assigned.
            if (string.IsNullOrEmpty(m_AssetGuid))
                return null;
            
            var assetReferences = new System.Collections.Generic.List<string>();
            assetReferences.Add(m_AssetGuid);
            return assetReferences;
        }

        public override void AfterDeserialization()
        {
            // A saved component with no asset assigned keeps its connectors below.
            if (System.Guid.TryParse(m_AssetGuid, out System.Guid assetGuid))
                SetAsset(assetGuid);
            
            // Starts the last value from the current state, so a source that is already playing
            // sends nothing on the first Update.
            m_IsPlayingSignalConnector.Setup();
            if(m_AudioSource != null)
                m_AudioSourceIsPlayingLastValue = m_AudioSource.isPlaying;
            else
                m_AudioSourceIsPlayingLastValue = false;
            
            m_VolumeSignalConnector.Setup();
            // Removing the handler before adding it leaves one subscription even if this method
            // runs again, so each incoming value changes the volume once.
            m_VolumeSignalConnector.IncomingFloatActions -= ChangeVolume;
            m_VolumeSignalConnector.IncomingFloatActions += ChangeVolume;
            
            // Pushes the saved values onto the source; volume and loop are set in SetAsset
            // instead, and only when the GUID parses.
            ChangeIs3DAudio(m_Is3DAudio);
            ChangeDoppler(m_Doppler);
            ChangeMaxVolumeDistance(m_MaxVolumeDistance);

            m_PlaySignalConnector.Setup();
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
        }

        public void Play()
        {
            // Without a managed source, IsAudioSourcePaused decides the case: a stopped clip at
            // time 2.5 resumes there through UnPause, and one at time 0 starts from the beginning.
            if (m_ManagedAudioSource != null)
            {
                if (m_ManagedAudioSource.IsPaused)
                    m_ManagedAudioSource.UnPause();
                else
                    m_ManagedAudioSource.Play();
            }
            else if(IsAudioSourcePaused())
                m_AudioSource?.UnPause();
            else
                m_AudioSource.Play();
        }

        public void Stop()
        {
            if (m_ManagedAudioSource != null)
            {
                m_ManagedAudioSource.Stop();
            }
            else
                m_AudioSource?.Stop();
        }

        public void Pause()
        {
            if (m_ManagedAudioSource != null)
            {
                m_ManagedAudioSource.Pause();
            }
            else
                m_AudioSource?.Pause();
        }

        public void SetAsset(System.Guid id)
        {
            m_AssetGuid = id.ToString();
            // The clip is looked up by the GUID string, and the saved volume and loop flag are
            // copied onto the source. With PlayOnStart set, a loaded component starts playing
            // during AfterDeserialization.
            var audioClip = this.GetObjectFromAssetGuid<AudioClip>(m_AssetGuid);
            m_AudioSource = this.AddOrGetComponent<AudioSource>();
            m_AudioSource.clip = audioClip;
            m_AudioSource.volume = m_Volume;
            m_AudioSource.loop = m_IsLooping;
            if(m_PlayOnStart)
                m_AudioSource.Play();
        }

        public void ChangePlayOnStart(bool value)
        {
            m_PlayOnStart = value;
            // Turning the flag on also plays the clip right away; turning it off does not stop it.
            if (m_PlayOnStart)
                Play();
        }

        public void ChangeIsLooping(bool value)
        {
            m_IsLooping = value;
            m_AudioSource.loop = m_IsLooping;
        }

        public void ChangeIs3DAudio(bool value)
        {
            m_Is3DAudio = value;
            // A spatial blend of 1 makes the sound fully 3D and 0 makes it fully 2D.
            m_AudioSource.spatialBlend = m_Is3DAudio ? 1 : 0;
        }
        
        public void ChangeDoppler(float value)
        {
            m_Doppler = value;
            m_AudioSource.dopplerLevel = m_Doppler;
        }

        public void ChangeMaxVolumeDistance(float value)
        {
            m_MaxVolumeDistance = value;
            m_AudioSource.minDistance = m_MaxVolumeDistance;
        }
        
        public void ChangeVolume(float value)
        {
            m_Volume = value;
            m_AudioSource.volume = m_Volume;
        }
        
        public void ChangeTime(float value)
        {
            // When the source is not playing, it plays, seeks and pauses, so the position is kept.
            // For example, ChangeTime(3) on a stopped clip leaves it paused at 3, and a later Play
            // resumes from there because the time is above 0.
            if(IsPlaying)
                m_AudioSource.time = value;
            else
            {
                m_AudioSource.Play();
                m_AudioSource.time = value;
                m_AudioSource.Pause();
            }
        }

        public void RegisterOnStoppedCallback(System.Action onStoppedCallback)
        {
            // The managed source is created once, on first use, and later callbacks attach to the
            // same one.
            if(m_ManagedAudioSource == null)
                m_ManagedAudioSource = new ManagedAudioSource(AudioManager.Instance, m_AudioSource);
            
            m_ManagedAudioSource.RegisterOnStoppedCallback(onStoppedCallback);
        }

        public override void OnInspectorClosed()
        {
            // After deregistering, Play, Stop and Pause go straight to the AudioSource until a
            // callback is registered again.
            DeregisterManagedAudioSource();
        }

        /// <summary>
        /// These handlers ignore the old value. Only true acts, except PlayStop, which plays on
        /// true and stops on false.
        /// </summary>
        private void Play(bool oldValue, bool newValue)
        {
            if(newValue)
                Play();
        }
        
        private void Pause(bool oldValue, bool newValue)
        {
            if(newValue)
                Pause();
        }

        private void Stop(bool oldValue, bool newValue)
        {
            if(newValue)
                Stop();
        }

        private void PlayStop(bool oldValue, bool newValue)
        {
            if(newValue)
                Play();
            else
                Stop();
        }

        /// <summary>
        /// Adapts the two-argument signature of the connector to the public setter.
        /// </summary>
        private void ChangeVolume(float oldValue, float newValue)
        {
            ChangeVolume(newValue);
        }

        private void DetectIsPlayingChanges()
        {
            if (m_AudioSource == null) return;
            
            // Sends only when the state differs from the last value seen, then saves the new value
            // so the same change is not sent twice.
            if (m_AudioSource.isPlaying != m_AudioSourceIsPlayingLastValue)
            {
                m_AudioSourceIsPlayingLastValue = m_AudioSource.isPlaying;
                m_IsPlayingSignalConnector.SetBool(m_AudioSource.isPlaying, true);
            }
        }
        
        private void DeregisterManagedAudioSource()
        {
            if(m_ManagedAudioSource == null)
                return;
            
            AudioManager.Instance?.DeregisterSource(m_ManagedAudioSource);
            // Clearing the field lets the next RegisterOnStoppedCallback build a new managed
            // source.
            m_ManagedAudioSource = null;
        }

        [JsonIgnore] private ManagedAudioSource m_ManagedAudioSource = null;
        
        //checks to see if the audio source is for purposes of pause, and not to start playing it.
        private bool IsAudioSourcePaused()
        {
            // A missing source counts as not paused, so Play takes the plain Play branch.
            if (m_AudioSource == null) return false;
            
            // A source that is not playing and has a time above 0 counts as paused; at time 0 it
            // counts as stopped.
            return !m_AudioSource.isPlaying && m_AudioSource.time > 0;
        }
    }
}
