/*
 * Holds one shared registry of identifiers keyed by Guid, reached through a static Instance that
 * the first manager to wake claims and releases when it is destroyed. Registering and
 * deregistering raise OnLocationObjectsChanged with a fresh list of all objects. Lookups return
 * null for Guids that are unknown or cannot be parsed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class ObjectManager : MonoBehaviour
    {
        public static ObjectManager Instance { get; private set; }

        /// <summary>
        /// Builds a new list on each access, so callers can change it without touching the
        /// registry.
        /// </summary>
        public List<ObjectIdentifierData> Objects => m_Objects.Values.ToList();
        private Dictionary<System.Guid, ObjectIdentifierData> m_Objects = new();



        public event System.Action<List<ObjectIdentifierData>> OnLocationObjectsChanged;


        private void Awake()
        {
            if(Instance == null)
                Instance = this;

        }

        private void OnDestroy()
        {
            if(Instance == this)
                Instance = null;
        }

        public void RegisterObject(ObjectIdentifierData objectIdentifier)
        {
            if(objectIdentifier == null)
                return;

            // Dictionary.Add throws if the Guid is already registered, so an identifier must be
            // deregistered before it is registered again under the same Guid.
            m_Objects.Add(objectIdentifier.Guid, objectIdentifier);
            OnLocationObjectsChanged?.Invoke(Objects);
        }

        public void DeregisterObject(ObjectIdentifierData objectIdentifier)
        {
            if(objectIdentifier == null)
                return;

            m_Objects.Remove(objectIdentifier.Guid);
            OnLocationObjectsChanged?.Invoke(Objects);
        }

        public ObjectIdentifierData GetObjectIdentifierData(System.Guid guid)
        {
            m_Objects.TryGetValue(guid, out ObjectIdentifierData objectIdentifierData);
            return objectIdentifierData;
        }

        public ObjectIdentifierData GetObjectIdentifierData(string guid)
        {
            if(!System.Guid.TryParse(guid, out System.Guid result))
                return null;
            return GetObjectIdentifierData(result);
        }


        public Dictionary<System.Guid, ObjectIdentifierData> GetObjectIdentifierDict() 
        {
            // Returns the live dictionary itself, so changes made by callers alter the registry
            // without raising the change event.
            return m_Objects;
        }

        public List<ObjectIdentifierData> GetList(System.Type filterType = null)
        {
            if(filterType == null)
                return Objects;

            return Objects.Where(x => x.GetComponent(filterType) != null).ToList();
        }

        public void InvokeOnLocationObjectsChanged()
        {
            OnLocationObjectsChanged?.Invoke(Objects);
        }

        public void ClearAllObjects()
        {
            // No change event is raised here.
            m_Objects.Clear();
        }
    }
}
