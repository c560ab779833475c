/*
 * Takes script assets as named in-memory files, lists the runtime types they offer below a given
 * base type, and creates, attaches, finds and unwraps instances and components of those types,
 * including proxy instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace Scripts.Interfaces.References
{
    public interface IRuntimeScriptingManager
    {
        /// <summary>
        /// The dictionary has the same name-to-stream shape as the ones LoadLocalAssetProcess
        /// builds from a folder's files or a zip's entries.
        /// </summary>
        public void AddScriptAsset(string assetId, Dictionary<string, MemoryStream> fileMemoryStreams);

        public List<KeyValuePair<string, Type>> GetAvailableRuntimeTypes(Type baseType);

        public Dictionary<string, Type> GetAvailableRuntimeTypesDictionary(Type baseType);
        public string GetAssetIdFromType(Type type);
        public bool IsRuntimeProxyInstance(object instance);
        public Type GetRuntimeProxyInstanceType(object instance);

        public object GetRuntimeProxyInstance(object instance);

        public object AddRuntimeComponent(object targetObject, Type type);

        public object GetRuntimeComponent(object targetObject, Type type);

        public void ResetRuntimeScripting();

        public object CreateRuntimeInstance(Type type, object[] args);

        public object UnwrapRuntimeInstance(object runtimeInstance, Type type);
    }
}
