/*
 * A scene singleton that puts a gizmo prefab under a data component as its child. It finds the
 * prefab by the component's type name in a list set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WorldBuilder.Core.Gizmos
{
    public class GizmoSpawner : MonoBehaviour
    {
        #region Singleton
        public static GizmoSpawner Instance
        {
            get;
            private set;
        }

        void Awake()
        {
            // Only the first instance to wake becomes Instance; later ones are ignored.
            if (Instance == null) Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        #endregion

        /// <summary>
        /// Spawns a matching gizmo as a child of the data component.
        /// </summary>
        public void SpawnGizmo(WorldBuilder.Core.Components.DataComponentBase dataComponent)
        {
            if (dataComponent == null) return;

            var dataComponentType = dataComponent.GetType().ToString();
            // The match is an exact string compare against GetType().ToString(), which is the
            // namespace-qualified type name. So entries must be written in that form, and only the
            // first matching entry is used.
            var gizmoData = m_GizmoData.Find((x) => x.DataComponentType == dataComponentType);
            if (gizmoData != null && gizmoData.Prefab != null)
            {
                GameObject.Instantiate(gizmoData.Prefab, dataComponent.transform);
            }
            else
            {
                Debug.LogError("Couldn't find entry for: " + dataComponentType);
            }
        }

        /// <summary>
        /// Entries are filled in the inspector. An entry with a missing prefab is reported the same
        /// way as a missing entry.
        /// </summary>
        [SerializeField]
        private List<GizmoData> m_GizmoData = new List<GizmoData>();

        [System.Serializable]
        public class GizmoData
        {
            public string DataComponentType;
            public GameObject Prefab;
        }
    }
}
