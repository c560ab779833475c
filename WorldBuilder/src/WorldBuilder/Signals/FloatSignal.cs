/*
 * Float signal that reports its type as Float; value, default and change events come from
 * GenericSignal.
 */
using Newtonsoft.Json;
using System;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class FloatSignal : GenericSignal<float>
    {
        public override SignalTypes SignalType => SignalTypes.Float;

        public FloatSignal() { }

        public FloatSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
