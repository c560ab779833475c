using System;

namespace WorldBuilder.Misc
{
    /// <summary>
    /// Apply to a plugin that should have RuntimeBindings generated for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class GenerateRuntimeBindingsAttribute : Attribute
    {
        
    }
}
