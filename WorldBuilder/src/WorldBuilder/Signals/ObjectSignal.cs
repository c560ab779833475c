/*
 * Signal whose value is an object reference stored as a GUID string. Value and default are
 * serialized as strings and resolved through ObjectManager each time Value or DefaultValue is
 * read.
 */
using Newtonsoft.Json;
using System;
using WorldBuilder.Core.Components;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class ObjectSignal : SignalBase
    {
        [JsonProperty(nameof(Value))]
        private string m_Value;

        [JsonProperty(nameof(DefaultValue))]
        private string m_DefaultValue;

        public override SignalTypes SignalType => SignalTypes.Object;

        [JsonIgnore]
        public ObjectIdentifierData Value => ObjectManager.Instance.GetObjectIdentifierData(m_Value);

        [JsonIgnore]
        public ObjectIdentifierData DefaultValue => ObjectManager.Instance.GetObjectIdentifierData(m_DefaultValue);

        public event Action<ObjectIdentifierData, ObjectIdentifierData> OnValueChanged;

        public ObjectSignal()
        {
            // An empty GUID stands for no object until a value is set.
            m_Value = Guid.Empty.ToString();
            m_DefaultValue = Guid.Empty.ToString();
        }

        public ObjectSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke)
        {
            m_Value = Guid.Empty.ToString();
            m_DefaultValue = Guid.Empty.ToString();
        }

        public void SetDefaultValue(ObjectIdentifierData value)
        {
            if (value == null)
            {
                // A null default is kept as null, unlike ChangeValue, which stores the empty GUID
                // for null.
                m_DefaultValue = null;
                return;
            }
            m_DefaultValue = value.GuidString;
        }

        public override void SetToDefaultValue()
        {
            ChangeValue(DefaultValue);
        }

        public void ChangeValue(ObjectIdentifierData value)
        {
            // The old value is resolved before the string is overwritten, so listeners receive the
            // previous object.
            ObjectIdentifierData oldValue = Value;
            m_Value = value != null ? value.GuidString : Guid.Empty.ToString();

            // With alwaysInvoke off, the event fires only when the resolved old value differs from
            // the passed value under the != operator.
            if (m_AlwaysInvoke || oldValue != value)
                OnValueChanged?.Invoke(oldValue, value);
        }
    }
}
