/*
 * Int signal that reports its type as Int; value, default and change events come from
 * GenericSignal.
 */
using Newtonsoft.Json;
using System;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class IntSignal : GenericSignal<int>
    {
        public override SignalTypes SignalType => SignalTypes.Int;

        public IntSignal() { }

        public IntSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
