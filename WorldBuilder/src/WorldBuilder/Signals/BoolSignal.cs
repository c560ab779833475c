/*
 * Boolean signal that reports its type as Boolean; value, default and change events come from
 * GenericSignal.
 */
using Newtonsoft.Json;
using System;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class BoolSignal : GenericSignal<bool>
    {
        public override SignalTypes SignalType => SignalTypes.Boolean;

        public BoolSignal() { }

        public BoolSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
