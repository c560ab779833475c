/*
 * String variant of the generic signal. It reports SignalTypes.String, so SignalConnector and
 * SignalsManager route it to string lists and handlers.
 */
using System;

namespace WorldBuilder.Signals
{
    [Serializable]
    public class StringSignal : GenericSignal<string>
    {
        public override SignalTypes SignalType{ get { return SignalTypes.String; } }
        
        public StringSignal() : base(){}
        
        public StringSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke){}
    }
}
