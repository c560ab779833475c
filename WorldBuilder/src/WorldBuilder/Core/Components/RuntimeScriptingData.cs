using System.Collections.Generic;
using Newtonsoft.Json;
using WorldBuilder.Plugins;
using WorldBuilder.Core.Components.Inspectors;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Attaches runtime script components to the object and records their asset ids so the scripts
    /// are saved as asset references.
    /// </summary>
    public class RuntimeScriptingData : DataComponentBase
    {
        [JsonProperty("AssignedScriptAssets")]
        private List<string> m_AssignedScriptAssets = new();

        [JsonIgnore]
        public List<string> AssignedScriptAssets => m_AssignedScriptAssets;

        /// <summary>
        /// Get the names/identifier and types for available runtime scripts that are derived from the type DataComponentBase.
        /// </summary>
        /// <param name="referenceProvider"></param>
        /// <returns>
        /// List of name/identifier and types for each available script.
        /// </returns>
        public List<KeyValuePair<string, System.Type>> GetAvailableCustomDataComponents(IReferenceProvider referenceProvider)
        {
            // Lists only runtime types deriving from DataComponentBase, as name and type pairs.
            return referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentBase));
        }

        /// <summary>
        /// Get the types of the available custom data component inspector views.
        /// </summary>
        /// <param name="referenceProvider"></param>
        /// <returns>
        /// List of view types for each available script.
        /// </returns>
        public List<System.Type> GetAvailableCustomDataComponentViews(IReferenceProvider referenceProvider)
        {
            // Only the types are returned; the names are dropped.
            List<KeyValuePair<string, System.Type>> availableViews = referenceProvider.RuntimeScriptingManager.GetAvailableRuntimeTypes(typeof(DataComponentInspectorViewBase));
            List<System.Type> viewTypes = new();

            foreach (var viewPair in availableViews)
            {
                viewTypes.Add(viewPair.Value);
            }
            return viewTypes;
        }

        /// <summary>
        /// Add a custom data component with its corresponding view. 
        /// This function will always return a new allocated component.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="referenceProvider"></param>
        /// <returns>
        /// Return the instance of the added component.
        /// </returns>
        public object AddCustomDataComponent(System.Type type, IReferenceProvider referenceProvider)
        {
            // The asset id is recorded before the component is added, so it stays listed even if
            // adding fails.
            m_AssignedScriptAssets.Add(referenceProvider.RuntimeScriptingManager.GetAssetIdFromType(type));
            return referenceProvider.RuntimeScriptingManager.AddRuntimeComponent(gameObject, type);
        }

        public override List<string> GetAssetReferences()
        {
            // Returns the live list, so callers that change it change the stored assignments.
            return m_AssignedScriptAssets;
        }

        public override void AfterDeserialization()
        {
            
        }
    }
}
