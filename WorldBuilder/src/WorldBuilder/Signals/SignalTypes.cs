using System;

namespace WorldBuilder.Signals
{
    /// <summary>
    /// Value types a signal can carry; a set of them is combined with | and saved as its number.
    /// </summary>
    [Flags]
    public enum SignalTypes
    {
        Unknown = 0,
        Boolean = 1,
        Int = 2,
        Float = 4,
        String = 8,
        Object = 16
    }
}
