/*
 * Scene-level registry of all signals, exposed as a MonoBehaviour singleton through Instance,
 * which SignalConnector uses to resolve Guids. Lookups by Guid, name or type flags scan the list
 * in order. SetSignals replaces the whole list and resets each signal to its default value. A
 * helper runs an action one frame later through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WorldBuilder.Signals
{
    public class SignalsManager : MonoBehaviour
    {
        public static SignalsManager Instance { get; private set; }

        private List<SignalBase> m_Signals = new List<SignalBase>();
        
        public List<SignalBase> Signals { get => m_Signals; }

        private void Awake()
        {
            // The first instance to wake keeps the slot, and later instances leave it unchanged.
            // Instance is null until this runs.
            if (Instance == null) Instance = this;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the slot, so destroying an extra instance does
            // not disconnect the active one.
            if (Instance == this) Instance = null;
        }

        public void Add(SignalBase signal)
        {
            // No duplicate check is made, so the same signal can be listed twice.
            m_Signals.Add(signal);
        }

        public void Delete(SignalBase signal)
        {
            m_Signals.Remove(signal);
        }

        public void Delete(Guid id)
        {
            // Only the first signal with this Guid is removed.
            var index = m_Signals.FindIndex(x => x.Id == id);
            if (index != -1) {
                m_Signals.RemoveAt(index);
            }
        }
        
        public List<SignalBase> Search(string searchTerm)
        {
            if (String.IsNullOrEmpty(searchTerm)) {
                // A copy is returned, so changing the result does not change the registry.
                return new List<SignalBase>(m_Signals);
            }

            searchTerm = searchTerm.ToLower();
            // Matches case-insensitively on any part of the name, so "door" finds "Front Door".
            return m_Signals.FindAll(x => x.Name.ToLower().Contains(searchTerm));

        }

        public SignalBase GetValueByGuid(Guid id)
        {
            return m_Signals.Find(x => x.Id == id);
        }

        public bool SignalNameExists(string name)
        {
            // Unlike Search, this comparison is exact and case-sensitive.
            return m_Signals.Find(x => x.Name == name) != null;
        }

        public void SetSignals(List<SignalBase> signals)
        {
            if (signals == null) signals = new List<SignalBase>();
            // The given list becomes the registry itself, not a copy of it.
            m_Signals = signals;
            foreach (var signal in signals)
            {
                signal.SetToDefaultValue();
            }
        }

        public List<SignalBase> GetAllSignalsByTypes(SignalTypes types)
        {
            // A signal matches when any of its flag bits are in types, so Boolean combined with
            // Int returns both bool and int signals.
            return m_Signals.Where(x => (types & x.SignalType) != 0).ToList();
        }

        public void StartCoroutineActionAfterOneFrame(Action action)
        {
            StartCoroutine(InvokeActionAfterOneFrame(action));
        }

        private IEnumerator InvokeActionAfterOneFrame(Action action)
        {
            // Returning null resumes the coroutine on the next frame. Unity stops it if this
            // object is destroyed before then.
            yield return null;
            action?.Invoke();
        }
    }
}
