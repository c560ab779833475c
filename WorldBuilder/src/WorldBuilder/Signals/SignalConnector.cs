/*
 * Links an owner to signals registered in SignalsManager, referenced by Guid. Incoming Guids
 * subscribe this connector's handlers to each signal's OnValueChanged, so changes reach the owner
 * through the Incoming events. Outgoing Guids are resolved into typed lists, and the Set methods
 * push values into those signals. Only the Guid sets and allowed types are serialized, so after
 * loading, Setup must run once the referenced signals are in SignalsManager to rebuild
 * subscriptions and lists. SetBool, SetInt, SetFloat and SetString convert between each other, so
 * one value reaches outgoing signals of all four kinds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class SignalConnector
    {
        [JsonProperty("IncomingSignalGuids")]
        private HashSet<string> m_IncomingSignalGuids = new HashSet<string>();

        [JsonIgnore]
        public HashSet<string> IncomingSignalGuids
        {
            get => m_IncomingSignalGuids;
        }
        
        [JsonProperty("OutgoingSignalGuids")]
        private HashSet<string> m_OutgoingSignalGuids = new HashSet<string>();

        [JsonIgnore]
        public HashSet<string> OutgoingSignalGuids
        {
            get => m_OutgoingSignalGuids;
        }
        
        [JsonProperty("AllowedIncomingTypes")]
        private SignalTypes m_AllowedIncomingTypes;
        
        [JsonProperty("AllowedOutgoingTypes")] 
        private SignalTypes m_AllowedOutgoingTypes;

        [JsonIgnore]
        public SignalTypes AllowedIncomingTypes
        {
            get => m_AllowedIncomingTypes;
        }
        
        [JsonIgnore]
        public SignalTypes AllowedOutgoingTypes
        {
            get => m_AllowedOutgoingTypes;
        }
        
        /// <summary>
        /// Runtime caches that Json.NET skips because they are private and unattributed.
        /// SetupOutgoing and AddOutgoing rebuild them from the Guid set.
        /// </summary>
        private List<BoolSignal> m_OutgoingBooleanSignals = new List<BoolSignal>();
        private List<IntSignal> m_OutgoingIntSignals = new List<IntSignal>();
        private List<FloatSignal> m_OutgoingFloatSignals = new List<FloatSignal>();
        private List<StringSignal> m_OutgoingStringSignals = new List<StringSignal>();
        private List<ObjectSignal> m_OutgoingObjectSignals = new List<ObjectSignal>();

        /// <summary>
        /// Each event receives the incoming signal's old and new value.
        /// </summary>
        public event Action<bool, bool> IncomingBoolActions = null;
        public event Action<int, int> IncomingIntActions = null;
        public event Action<float, float> IncomingFloatActions = null;
        public event Action<string, string> IncomingStringActions = null;
        public event Action<Core.Components.ObjectIdentifierData, Core.Components.ObjectIdentifierData> IncomingObjectActions = null;

        public SignalConnector(){}
        
        public SignalConnector(SignalTypes incomingTypes, SignalTypes outgoingTypes)
        {
            m_AllowedIncomingTypes = incomingTypes;
            m_AllowedOutgoingTypes = outgoingTypes;
        }

        /// <summary>
        /// Guids whose signal is not yet registered are skipped without error. A malformed Guid
        /// string makes Guid.Parse throw.
        /// </summary>
        public void Setup()
        {
            SetupIncoming();
            SetupOutgoing();
        }
        
        /// <summary>
        /// Cross calls pass setAll as false so they do not call each other again without end. For
        /// example, SetBool(true) also sends 1 to int outputs, 1.0 to float outputs and "True" to
        /// string outputs.
        /// </summary>
        public void SetBool(bool value, bool setAll = true)
        {
            foreach (var output in m_OutgoingBooleanSignals)
            {
                output.ChangeValue(value);
            }

            if (setAll)
            {
                SetInt(value ? 1 : 0, false);
                SetFloat(value ? 1.0f : 0.0f, false);
                SetString(value.ToString(), false);
            }
        }
        
        /// <summary>
        /// Only exactly 1 maps to true. SetInt(2) sends false to bool outputs, 2.0 to float outputs
        /// and "2" to string outputs.
        /// </summary>
        public void SetInt(int value, bool setAll = true)
        {
            foreach (var output in m_OutgoingIntSignals)
            {
                output.ChangeValue(value);
            }

            if (setAll)
            {
                SetBool(value == 1, false);
                SetFloat(value, false);
                SetString(value.ToString(), false);
            }
        }
        
        /// <summary>
        /// The int cast truncates toward zero, and only exactly 1.0 counts as true. SetFloat(2.7f)
        /// sends 2 to int outputs, false to bool outputs and the current culture's text of 2.7 to
        /// string outputs.
        /// </summary>
        public void SetFloat(float value, bool setAll = true)
        {
            foreach (var output in m_OutgoingFloatSignals)
            {
                output.ChangeValue(value);
            }

            if (setAll)
            {
               SetBool(value == 1.0f, false);
               SetInt((int)value, false);
               SetString(value.ToString(), false);
            }
        }

        /// <summary>
        /// Each parse is tried on its own, and only the ones that succeed are forwarded. "1"
        /// reaches int and float outputs but not bool outputs, since bool.TryParse accepts only
        /// true or false text. "true" reaches only bool outputs. float.TryParse uses the current
        /// culture.
        /// </summary>
        public void SetString(string value, bool setAll = true)
        {
            foreach (var output in m_OutgoingStringSignals)
            {
                output.ChangeValue(value);
            }

            if (setAll)
            {
                if (bool.TryParse(value, out var boolValue)) SetBool(boolValue, false);
                if (int.TryParse(value, out var intValue)) SetInt(intValue, false);
                if (float.TryParse(value, out var floatValue)) SetFloat(floatValue, false);
            }
        }

        /// <summary>
        /// Object values have no conversion to the other types.
        /// </summary>
        public void SetObject(Core.Components.ObjectIdentifierData value)
        {
            foreach (var output in m_OutgoingObjectSignals)
            {
                output.ChangeValue(value);
            }
        }

        /// <summary>
        /// The Guid is stored even if the signal is not registered yet, so a later Setup can still
        /// connect it. The early return keeps a signal from being added twice.
        /// </summary>
        public void AddIncoming(Guid id)
        {
            var guidAsString = id.ToString();
            
            if (m_IncomingSignalGuids.Contains(guidAsString)) return;
            
            m_IncomingSignalGuids.Add(guidAsString);
            AddIncomingSignalFromGuid(id);
        }
        
        public void AddOutgoing(Guid id)
        {
            var guidAsString = id.ToString();
            
            if (m_OutgoingSignalGuids.Contains(guidAsString)) return;
            
            m_OutgoingSignalGuids.Add(guidAsString);
            AddOutgoingSignalFromGuid(id);
        }
        
        /// <summary>
        /// Removing a Guid that was never added leaves both the set and the subscriptions
        /// unchanged.
        /// </summary>
        public void RemoveIncoming(Guid id)
        {
            var guidAsString = id.ToString();
            
            m_IncomingSignalGuids.Remove(guidAsString);
            RemoveIncomingSignalFromGuid(id);
        }
        
        public void RemoveOutgoing(Guid id)
        {
            var guidAsString = id.ToString();
            
            m_OutgoingSignalGuids.Remove(guidAsString);
            RemoveOutgoingSignalFromGuid(id);
        }

        /// <summary>
        /// True as soon as one stored Guid parses and is found in SignalsManager. Unlike Setup,
        /// malformed strings are skipped here.
        /// </summary>
        public bool IsConnectedToValidIncomingSignal()
        {
            if (m_IncomingSignalGuids.Count == 0) return false;

            foreach (var idStr in m_IncomingSignalGuids)
            {
                if (Guid.TryParse(idStr, out var id))
                {
                    if (SignalsManager.Instance.GetValueByGuid(id) != null) return true;
                }
            }
            
            return false;
        }
        
        public bool IsConnectedToValidOutgoingSignal()
        {
            if (m_OutgoingSignalGuids.Count == 0) return false;

            foreach (var idStr in m_OutgoingSignalGuids)
            {
                if (Guid.TryParse(idStr, out var id))
                {
                    if (SignalsManager.Instance.GetValueByGuid(id) != null) return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// The lists are not cleared first. Repeated calls stay idempotent because
        /// AddIncomingSignalFromGuid unsubscribes before it subscribes.
        /// </summary>
        private void SetupIncoming()
        {
            foreach (var idStr in m_IncomingSignalGuids)
            {
                AddIncomingSignalFromGuid(Guid.Parse(idStr));
            }
        }
        
        private void SetupOutgoing()
        {
            // Clearing first keeps repeated Setup calls from adding the same signal to a list
            // twice.
            m_OutgoingBooleanSignals.Clear();
            m_OutgoingIntSignals.Clear();
            m_OutgoingFloatSignals.Clear();
            m_OutgoingStringSignals.Clear();
            m_OutgoingObjectSignals.Clear();
            
            foreach (var idStr in m_OutgoingSignalGuids)
            {
                AddOutgoingSignalFromGuid(Guid.Parse(idStr));
            }
        }

        private void AddOutgoingSignalFromGuid(Guid id)
        {
            var signal = SignalsManager.Instance.GetValueByGuid(id);

            if (signal != null)
            {
                // The declared SignalType, not the runtime class, chooses the list for the signal.
                switch (signal.SignalType)
                {
                    case SignalTypes.Boolean:
                        m_OutgoingBooleanSignals.Add(signal as BoolSignal);
                        break;
                    case SignalTypes.Int:
                        m_OutgoingIntSignals.Add(signal as IntSignal);
                        break;
                    case SignalTypes.Float:
                        m_OutgoingFloatSignals.Add(signal as FloatSignal);
                        break;
                    case SignalTypes.String:
                        m_OutgoingStringSignals.Add(signal as StringSignal);
                        break;
                    case SignalTypes.Object:
                        m_OutgoingObjectSignals.Add(signal as ObjectSignal);
                        break;
                }
            }
        }
        
        private void RemoveOutgoingSignalFromGuid(Guid id)
        {
            // The signal is removed from whichever list holds it. For the other lists the as-cast
            // gives null, so Remove only finds a stored null entry.
            var signal = SignalsManager.Instance.GetValueByGuid(id);
            
            m_OutgoingBooleanSignals.Remove(signal as BoolSignal);
            m_OutgoingIntSignals.Remove(signal as IntSignal);
            m_OutgoingFloatSignals.Remove(signal as FloatSignal);
            m_OutgoingStringSignals.Remove(signal as StringSignal);
            m_OutgoingObjectSignals.Remove(signal as ObjectSignal);
        }
        
        private void AddIncomingSignalFromGuid(Guid id)
        {
            var signal = SignalsManager.Instance.GetValueByGuid(id);

            if (signal != null)
            {
                switch (signal.SignalType)
                {
                    case SignalTypes.Boolean: 
                        var boolSignal = signal as BoolSignal;
                        // Unsubscribing first leaves exactly one subscription from this connector,
                        // even when Setup runs after AddIncoming for the same signal. Removing a
                        // handler that is not attached does nothing.
                        boolSignal.OnValueChanged -= InvokeBoolActions;
                        boolSignal.OnValueChanged += InvokeBoolActions;
                        break;
                    case SignalTypes.Int:
                        var intSignal = signal as IntSignal;
                        intSignal.OnValueChanged -= InvokeIntActions;
                        intSignal.OnValueChanged += InvokeIntActions;
                        break;
                    case SignalTypes.Float:
                        var floatSignal = signal as FloatSignal;
                        floatSignal.OnValueChanged -= InvokeFloatActions;
                        floatSignal.OnValueChanged += InvokeFloatActions;
                        break;
                    case SignalTypes.String:
                        var stringSignal = signal as StringSignal;
                        stringSignal.OnValueChanged -= InvokeStringActions;
                        stringSignal.OnValueChanged += InvokeStringActions;
                        break;
                    case SignalTypes.Object:
                        var objectSignal = signal as ObjectSignal;
                        objectSignal.OnValueChanged -= InvokeObjectActions;
                        objectSignal.OnValueChanged += InvokeObjectActions;
                        break;
                }
            }
        }
        
        private void RemoveIncomingSignalFromGuid(Guid id)
        {
            // The signal is found through the manager, so this must run while the signal is still
            // registered. A signal not found there is left as it is.
            var signal = SignalsManager.Instance.GetValueByGuid(id);

            if (signal != null)
            {
                switch (signal.SignalType)
                {
                      case SignalTypes.Boolean: 
                        var boolSignal = signal as BoolSignal;
                        boolSignal.OnValueChanged -= InvokeBoolActions;
                        break;
                    case SignalTypes.Int:
                        var intSignal = signal as IntSignal;
                        intSignal.OnValueChanged -= InvokeIntActions;
                        break;
                    case SignalTypes.Float:
                        var floatSignal = signal as FloatSignal;
                        floatSignal.OnValueChanged -= InvokeFloatActions;
                        break;
                    case SignalTypes.String:
                        var stringSignal = signal as StringSignal;
                        stringSignal.OnValueChanged -= InvokeStringActions;
                        break;
                    case SignalTypes.Object:
                        var objectSignal = signal as ObjectSignal;
                        objectSignal.OnValueChanged -= InvokeObjectActions;
                        break;
                }
            }
        }

        /// <summary>
        /// Named methods are used rather than lambdas, so the same delegate can be detached later
        /// with -=.
        /// </summary>
        private void InvokeBoolActions(bool oldValue, bool newValue)
        {
            IncomingBoolActions?.Invoke(oldValue, newValue);
        }
        
        private void InvokeIntActions(int oldValue, int newValue)
        {
            IncomingIntActions?.Invoke(oldValue, newValue);
        }
        
        private void InvokeFloatActions(float oldValue, float newValue)
        {
            IncomingFloatActions?.Invoke(oldValue, newValue);
        }
        
        private void InvokeStringActions(string oldValue, string newValue)
        {
            IncomingStringActions?.Invoke(oldValue, newValue);
        }
        
        private void InvokeObjectActions(Core.Components.ObjectIdentifierData oldValue, Core.Components.ObjectIdentifierData newValue)
        {
            IncomingObjectActions?.Invoke(oldValue, newValue);
        }
    }
}
