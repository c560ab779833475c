/*
 * Wraps a Unity AudioSource with pause and stop flags and a stop callback, which AudioManager
 * checks each frame. Play clears all flags. Stop invokes the callback itself. AudioManager invokes
 * it when playback ends on its own, and the invoked flag is reset on each Play.
 */
using System;
using UnityEngine;

namespace WorldBuilder.Core
{
    public class ManagedAudioSource
    {
        public ManagedAudioSource(AudioManager manager, AudioSource source)
        {
            m_Source = source;
            // With a null manager the source is never registered. Natural ends then go unnoticed,
            // and only Stop invokes the callback.
            manager?.RegisterSource(this);
        }

        #region Properties
        public AudioSource Source => m_Source;
        public bool IsPaused => m_IsPaused;
        public bool IsStopped => m_IsStopped;
        public bool OnStopActionHasBeenInvoked => m_OnStopActionHasBeenInvoked;
        #endregion
        #region Methods
        public void Play()
        {
            if (m_Source == null) return;

            m_Source.Play();
            m_IsPaused = false;
            m_IsStopped = false;
            m_OnStopActionHasBeenInvoked = false;
        }

        public void Stop()
        {
            if (m_Source == null) return;

            m_Source.Stop();
            // The callback is invoked here because AudioManager's Update skips sources already
            // marked as stopped.
            InvokeOnStopAction();
            m_IsPaused = false;
            m_IsStopped = true;
        }

        public void Pause()
        {
            if (m_Source == null) return;

            m_Source.Pause();
            m_IsPaused = true;
        }

        public void UnPause()
        {
            if (m_Source == null) return;

            m_Source.UnPause();
            m_IsPaused = false;
        }

        public void InvokeOnStopAction()
        {
            // Several callbacks can be chained through RegisterOnStoppedCallback; with none, only
            // the flag is set.
            m_OnStopAction?.Invoke();
            m_OnStopActionHasBeenInvoked = true;
        }

        public void RegisterOnStoppedCallback(Action callback)
        {
            m_OnStopAction += callback;
        }

        public void DeregisterOnStoppedCallback(Action callback)
        {
            m_OnStopAction -= callback;
        }

        public void SetIsStopped(bool isStopped)
        {
            m_IsStopped = isStopped;
        }
        #endregion
        #region Fields
        private AudioSource m_Source = null;
        private bool m_IsPaused = false;
        /// <summary>
        /// Starts true so that a source that was never played, and so is not playing, is not
        /// reported as finished by AudioManager.
        /// </summary>
        private bool m_IsStopped = true;
        private Action m_OnStopAction = null;
        private bool m_OnStopActionHasBeenInvoked = false;
        #endregion
    }
}
