// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of an object's serializable fields, done by
// Newtonsoft.Json: public fields and [SerializeField] fields (not properties, not [NonSerialized]), enums as
// numbers, and the ISerializationCallbackReceiver callbacks around (de)serialization.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Converts objects to and from JSON the way Unity's serializer sees them: by their fields.
    /// </summary>
    public static class JsonUtility
    {
        #region Methods
        /// <summary>
        /// The JSON of the object's serializable fields, indented when prettyPrint; "" for null.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
                return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        /// <summary>
        /// A new T with the fields the JSON names filled in; fields the JSON lacks keep their defaults.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, s_Settings);
        }
        #endregion

        #region Fields
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
        };
        #endregion

        /// <summary>
        /// Serializes public and [SerializeField] instance fields only, and calls the serialization callbacks.
        /// </summary>
        private sealed class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                            members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }
        }
    }
}
