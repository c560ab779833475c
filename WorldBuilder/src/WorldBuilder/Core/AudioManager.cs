/*
 * Keeps a set of ManagedAudioSource objects and, each frame, finds those whose AudioSource stopped
 * playing on its own, so their stop callbacks run. Each ManagedAudioSource registers itself in its
 * constructor. Update reads its flags, then calls InvokeOnStopAction and SetIsStopped(true).
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilder.Core
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance { get; private set; }

        private void Awake()
        {
            // Each new instance overwrites Instance, so the last one to wake wins.
            Instance = this;
        }

        private void Update()
        {
            foreach (var managedSource in m_AudioSources)
            {
                // This fires only for a natural end. Pause sets IsPaused and Stop sets IsStopped,
                // and the invoked flag stops the callback from firing again on later frames.
                if (!managedSource.Source.isPlaying && !managedSource.IsPaused && !managedSource.IsStopped && !managedSource.OnStopActionHasBeenInvoked)
                {
                    managedSource.InvokeOnStopAction();
                    managedSource.SetIsStopped(true);
                }
            }
        }

        public void RegisterSource(ManagedAudioSource audioSource)
        {
            m_AudioSources.Add(audioSource);
        }

        public void DeregisterSource(ManagedAudioSource removeSource)
        {
            foreach (var source in m_AudioSources)
            {
                if (source == removeSource)
                {
                    m_AudioSources.Remove(source);
                    return;
                }
            }

            Debug.LogWarning($"Couldn't Deregister Audio Source.");
        }

        private HashSet<ManagedAudioSource> m_AudioSources = new HashSet<ManagedAudioSource>();
    }
}
