/*
 * Holds a typed signal value with a default. Only the default is serialized to JSON, so a loaded
 * signal's current value starts at the type's default until SetToDefaultValue or ChangeValue runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WorldBuilder.Signals
{
    [Serializable]
    public abstract class GenericSignal<T> : SignalBase
    {
        [JsonIgnore]
        private T m_Value = default;

        [JsonProperty(nameof(DefaultValue))]
        private T m_DefaultValue = default;

        [JsonIgnore]
        public T Value => m_Value;

        [JsonIgnore]
        public T DefaultValue => m_DefaultValue;

        public event Action<T, T> OnValueChanged;

        public GenericSignal() { }

        public GenericSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }

        public void SetDefaultValue(T value)
        {
            m_DefaultValue = value;
        }

        public override void SetToDefaultValue()
        {
            ChangeValue(m_DefaultValue);
        }

        public void ChangeValue(T value)
        {
            T oldValue = m_Value;
            m_Value = value;

            // Listeners get the old and new values; with alwaysInvoke off, setting a value equal
            // under the default equality comparer raises nothing.
            if (m_AlwaysInvoke || !EqualityComparer<T>.Default.Equals(oldValue, m_Value))
                OnValueChanged?.Invoke(oldValue, m_Value);
        }
    }
}
