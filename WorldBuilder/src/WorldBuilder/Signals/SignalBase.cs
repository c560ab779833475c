/*
 * Abstract base for signals, carrying a name, an always-invoke flag and a Guid identity. The Guid
 * lives in a field Json.NET does not write. It is copied into a string field just before
 * serialization and parsed back just after deserialization, so the identity survives a save and
 * load. Subclasses supply the type tag and the reset to a default value.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilder.Signals
{
    [Serializable]
    public abstract class SignalBase
    {
        [JsonProperty("Name")]
        private string m_Name = "";
        
        [JsonProperty("AlwaysInvoke")]
        protected bool m_AlwaysInvoke = true;

        [JsonIgnore]
        public Guid Id
        {
            get => m_Id;
        }
        
        [JsonIgnore]
        public string IdAsString
        {
            get => m_Id.ToString();
        }
        
        /// <summary>
        /// A fresh Guid is created at every construction, including during deserialization.
        /// OnDeserializedMethod then replaces it with the stored one.
        /// </summary>
        private Guid m_Id = Guid.NewGuid();

        [JsonProperty("Guid")]
        private string m_IdAsString;

        [JsonIgnore]
        public string Name
        {
            get => m_Name;
        }

        [JsonIgnore]
        public bool AlwaysInvoke
        {
            get => m_AlwaysInvoke;
        }
        
        [JsonIgnore]
        public abstract SignalTypes SignalType { get; }

        public SignalBase(){}
        
        public SignalBase(string name, bool alwaysInvoke)
        {
            m_Name = name;
            m_AlwaysInvoke = alwaysInvoke;
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        public void SetAlwaysInvoke(bool alwaysInvoke)
        {
            m_AlwaysInvoke = alwaysInvoke;
        }

        public abstract void SetToDefaultValue();
        
        [System.Runtime.Serialization.OnSerializing]
        internal void OnSerializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Refreshed on every serialization, so the string always matches the current Guid.
            m_IdAsString = m_Id.ToString();
        }
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Guid.Parse throws if the JSON had no Guid entry or held a malformed one.
            m_Id = Guid.Parse(m_IdAsString);
        }
    }
}
