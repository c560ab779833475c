/*
 * Gives each scene object a Guid, a name, tags and an optional parent link, registers it with
 * ObjectManager, and lets chosen descendants be exposed as objects of their own. An exposed child
 * is stored as a path of child indices plus a Guid, held at matching positions in two parallel
 * lists. AddDataComponentsToExposedChild walks that path and attaches an identifier,
 * VisibilityData and TransformData to the descendant it reaches. Before serialization, the Guid
 * and each exposed child's visibility are copied into serialized fields; AfterDeserialization
 * restores the Guid, re-registers under it and rebuilds the exposed children's components. Parent
 * links are stored as Guid strings and resolved later by ReconstructParent.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class ObjectIdentifierData : DataComponentBase
    {
        [JsonProperty("GuidString")]
        private string m_GuidString = "";
        [JsonProperty("ObjectName")]
        private string m_ObjectName = "";
        /// <summary>
        /// Each path lists child indices from this object downward; for example, [2,0] means the
        /// first child of the third child. Its Guid sits at the same index in m_ExposedChildGuids,
        /// and the two lists are added to and removed from together.
        /// </summary>
        [JsonProperty("ExposedChildPaths")]
        private List<List<int>> m_ExposedChildPaths = new();
        [JsonProperty("ExposedChildGuids")]
        private List<string> m_ExposedChildGuids = new();
        [JsonProperty("IsExposedChildren")]
        private bool m_IsExposedChild = false;
        /// <summary>
        /// Written only during serialization, with one entry per exposed path in the same order,
        /// and read back when the exposed children are rebuilt.
        /// </summary>
        [JsonProperty("ExposedChildrenVisibilities")]
        private List<bool> m_ExposedChildrenVisibilities = new();
        [JsonProperty("ParentGuid")]
        private string m_ParentGuid = null;
        [JsonProperty("Tags")]
        private HashSet<string> m_Tags = new();
        [JsonProperty("ReconstructParent")]
        private bool m_ReconstructParent = true;

        [JsonIgnore]
        private Guid m_Guid = Guid.NewGuid();
        /// <summary>
        /// Set only for exposed children, from the owning object's Guid; it is not serialized
        /// because the owner sets it again each time it rebuilds its exposed children.
        /// </summary>
        [JsonIgnore]
        private string m_ExposedChildParentGuid = null;

        /// <summary>
        /// <para>Guid cache of this object identifier.</para>
        /// Note: The GUID of an object cannot be changed after initial creation.
        /// </summary>
        [JsonIgnore]
        public Guid Guid => m_Guid;
        /// <summary>
        /// <para>Guid string cache of this object identifier.</para>
        /// Note: The GUID of an object cannot be changed after initial creation.
        /// </summary>
        [JsonIgnore]
        public string GuidString => m_Guid.ToString();
        /// <summary>
        /// <para>The object's name as it appears in the editor. Note: Use ChangeName to change the item name.</para>
        /// </summary>
        [JsonIgnore]
        public string Name => m_ObjectName;
        [JsonIgnore]
        public List<List<int>> ExposedChildPaths => m_ExposedChildPaths;
        [JsonIgnore]
        public List<string> ExposedChildGuids => m_ExposedChildGuids;
        [JsonIgnore]
        public bool IsExposedChild => m_IsExposedChild;
        [JsonIgnore]
        public bool HasExposedChild => m_ExposedChildPaths.Count > 0;
        /// <summary>
        /// Exposed children report their owning object's Guid; other objects report the serialized
        /// parent Guid, which may be null.
        /// </summary>
        [JsonIgnore]
        public string ParentGuidAsString => m_IsExposedChild ? m_ExposedChildParentGuid : m_ParentGuid;
        [JsonIgnore]
        public HashSet<string> Tags => m_Tags;

        private void OnDestroy()
        {
            ObjectManager.Instance?.DeregisterObject(this);
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // m_Guid is ignored by JSON, so this string copy is what persists the object's
            // identity.
            m_GuidString = m_Guid.ToString();
            // The this != null check uses Unity's overloaded comparison, which is false for a
            // destroyed component.
            if(this != null && this.gameObject != null && string.IsNullOrEmpty(m_ObjectName))
                m_ObjectName = this.gameObject.name;

            // A child that is missing or has no VisibilityData counts as visible, so every path
            // keeps its own entry.
            m_ExposedChildrenVisibilities = new List<bool>();
            for (int i = 0; i < ExposedChildPaths.Count; i++)
            {
                bool isVisible = true;
                GameObject exposedGameObject = GetExposedChildById(m_ExposedChildGuids[i]);
                if(exposedGameObject != null)
                {
                    VisibilityData visibilityData = exposedGameObject.GetComponent<VisibilityData>();
                    if(visibilityData != null)
                        isVisible = visibilityData.IsVisible;
                }
                m_ExposedChildrenVisibilities.Add(isVisible);
            }
        }

        public override void AfterDeserialization()
        {
            ObjectManager.Instance?.DeregisterObject(this);
            // Deregistering first removes the entry filed under the Guid the instance was created
            // with; the stored Guid then replaces it and the object is registered again.
            m_Guid = new Guid(m_GuidString);
            ObjectManager.Instance?.RegisterObject(this);
            if(string.IsNullOrEmpty(m_ObjectName))
                m_ObjectName = gameObject.name;
            else
                gameObject.name = m_ObjectName;

            if(m_ExposedChildPaths == null)
            {
                m_ExposedChildPaths = new List<List<int>>();
            }
            for (int i = 0; i < m_ExposedChildPaths.Count; i++)
            {
                List<int> childPath = m_ExposedChildPaths[i];
                string exposedChildGuid = m_ExposedChildGuids[i];

                bool isVisible = true;
                // A null visibility list, or one with fewer entries than there are paths, falls
                // back to visible.
                if(m_ExposedChildrenVisibilities != null && m_ExposedChildrenVisibilities.Count > i)
                    isVisible = m_ExposedChildrenVisibilities[i];

                AddDataComponentsToExposedChild(childPath, exposedChildGuid, isVisible);
            }
        }

        /// <summary>
        /// Changes the object name and notifies the modified subscribers to update the UI.
        /// </summary>
        /// <param name="name"></param>
        public void ChangeName(string name)
        {
            if(string.IsNullOrEmpty(name))
            {
                return;
            }
            m_ObjectName = name;
            gameObject.name = name;
            ObjectManager.Instance.InvokeOnLocationObjectsChanged();
        }

        public void AddExposedChildPath(List<int> path)
        {
            // The first index refers to this object itself and is dropped; this changes the
            // caller's list, which is then stored as it is.
            path.RemoveAt(0); // Remove the current GameObject

            if(ContainsChildPath(path))
                return;

            if(path != null && path.Count > 0)
            {
                string guid = Guid.NewGuid().ToString();

                m_ExposedChildPaths.Add(path);
                m_ExposedChildGuids.Add(guid);
                AddDataComponentsToExposedChild(path, guid);
            }
        }

        public bool ContainsChildPath(List<int> childPath)
        {
            // Keeps the stored paths of the same length, then removes any that differ at some
            // position; for example, [1,3] matches only a stored [1,3]. The result is true only
            // when exactly one stored path remains.
            List<List<int>> matchingPaths = m_ExposedChildPaths.FindAll(x => childPath.Count == x.Count);
            for (int i = 0; i < childPath.Count; i++)
            {
                matchingPaths.RemoveAll(x => x[i] != childPath[i]);
            }
            return matchingPaths.Count == 1;
        }

        public void RemoveExposedChildPath(List<int> path)
        {
            // Removes by reference only, together with the path's guid.
            int index = m_ExposedChildPaths.IndexOf(path);
            // A path with equal content but held in a different list instance gives -1, and
            // nothing is removed.
            if (index < 0)
                return;
            m_ExposedChildPaths.RemoveAt(index);
            m_ExposedChildGuids.RemoveAt(index);
        }

        public void ClearExposedChildPaths()
        {
            m_ExposedChildPaths.Clear();
            m_ExposedChildGuids.Clear();
        }

        public void AddTag(string tag)
        {
            m_Tags.Add(tag);
        }

        public void RemoveTag(string tag)
        {
            if(!m_Tags.Remove(tag))
            {
                Debug.LogWarning("Tag " + tag + " couldn't be removed, because Object doesn't has this tag");
            }
        }

        public void SetParent(ObjectIdentifierData parent)
        {
            if (IsExposedChild)
                return;

            // A null parent detaches the object to the scene root and clears the stored parent
            // link.
            if (parent == null)
            {
                m_ParentGuid = null;
                transform.SetParent(null);
            }
            else
            {
                m_ParentGuid = parent.GuidString;
                transform.SetParent(parent.transform);
            }
        }

        public override List<string> GetAssetReferences()
        {
            return null;
        }

        public void ReconstructParent()
        {
            // Exposed children, objects with reconstruction turned off and objects without a
            // stored parent all keep their current hierarchy.
            if (string.IsNullOrEmpty(m_ParentGuid) || !m_ReconstructParent || IsExposedChild)
                return;
             
            ObjectIdentifierData parent = ObjectManager.Instance?.GetObjectIdentifierData(m_ParentGuid);
            
            // If the Guid is unknown or no ObjectManager exists, parent is null, so the object is
            // detached and its stored parent Guid is cleared.
            SetParent(parent);
        }

        public void ChangeGuid(Guid guid)
        {
            m_Guid = guid;
            m_GuidString = guid.ToString();
        }

        /// <summary>
        /// Recover the Guid of the child and set the parent guid and change the make it exposed type.
        /// This is required to (de)serialize the object correctly.
        /// </summary>
        /// <param name="parentGuid"></param>
        /// <param name="childGuid"></param>
        private void SetGuidAndParentAndRegister(string parentGuid, string childGuid)
        {
            m_ExposedChildParentGuid = parentGuid;
            m_Guid = new Guid(childGuid);
            m_IsExposedChild = true;
            ObjectManager.Instance?.RegisterObject(this);
        }

        public void SetReconstructParent(bool value)
        {
            m_ReconstructParent = value;
        }

        private GameObject GetChildByPath(List<int> path)
        {
            Transform current = transform;
            foreach (var index in path)
            {
                // Returns null at the first out-of-range index, for example index 4 on a transform
                // with 3 children, and logs which object it happened on.
                if (index < 0 || index >= current.childCount)
                {
                    Debug.LogWarning(string.Format("Invalid path index {0} for object {1}", index, gameObject.name));
                    return null;
                }
                current = current.GetChild(index);
            }
            return current.gameObject;
        }

        private GameObject GetExposedChildById(string exposedChildGuidString)
        {
            if(!Guid.TryParse(exposedChildGuidString, out Guid exposedChildGuid))
                return null;

            // Passing true includes inactive descendants, and the result also contains this
            // object's own identifier.
            ObjectIdentifierData[] dataList = GetComponentsInChildren<ObjectIdentifierData>(true);
            foreach (ObjectIdentifierData data in dataList)
            {
                if(data.Guid == exposedChildGuid)
                    return data.gameObject;
            }
            return null;
        }

        private void AddDataComponentsToExposedChild(List<int> path, string guid, bool isVisible = true)
        {
            GameObject childGameObject = GetChildByPath(path);
            if(childGameObject != null)
            {
                // The new identifier's generated Guid is replaced by the stored child Guid before
                // it is registered, so the child keeps the same Guid across loads.
                var oid = childGameObject.AddComponent<ObjectIdentifierData>();
                oid.SetGuidAndParentAndRegister(m_Guid.ToString(), guid);
                // ChangeName also fires the manager's change event, so listeners see the newly
                // exposed child.
                oid.ChangeName(childGameObject.name);
                var visibilityData = childGameObject.AddComponent<VisibilityData>();
                visibilityData.ChangeVisibility(isVisible);
                childGameObject.AddComponent<TransformData>();
            }
        }
    }
}
