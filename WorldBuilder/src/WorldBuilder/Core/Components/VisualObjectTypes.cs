/*
 * Two serializable enums; ScreenDataTypes repeats VisualObjectTypes without Ghost, so Grabbable is
 * 3 in one and 2 in the other.
 */
using System;
using Newtonsoft.Json;

namespace WorldBuilder.Core.Components
{
    [Serializable]
    public enum VisualObjectTypes
    {
        Solid,
        SolidAndTeleport,
        Ghost,
        Grabbable,
    }
    
    [Serializable]
    public enum ScreenDataTypes
    {
        Solid,
        SolidAndTeleport,
        Grabbable,
    }
}
