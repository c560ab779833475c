// Stand-in for GLTFast.GltfImport (glTFast package): holds the scenes of an imported glTF model as node trees and
// builds GameObjects (with mesh filters and renderers for mesh nodes) from a scene on request.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace GLTFast
{
    /// <summary>
    /// An imported glTF model: its scenes, each a list of root nodes.
    /// </summary>
    public class GltfImport
    {
        #region Properties
        /// <summary>
        /// Number of scenes held.
        /// </summary>
        public int SceneCount => m_Scenes.Count;
        #endregion

        #region Methods
        /// <summary>
        /// Creates one GameObject per node of the scene under the parent; false when the index is out of range.
        /// </summary>
        public Task<bool> InstantiateSceneAsync(Transform parent, int sceneIndex)
        {
            if (sceneIndex < 0 || sceneIndex >= m_Scenes.Count) return Task.FromResult(false);
            foreach (var node in m_Scenes[sceneIndex]) Instantiate(node, parent);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Creates the node's GameObject under the parent, then its children under it.
        /// </summary>
        private static void Instantiate(Node node, Transform parent)
        {
            var go = new GameObject(node.Name ?? "Node");
            go.transform.SetParent(parent, false);
            go.transform.localPosition = node.Position;
            go.transform.localRotation = node.Rotation;
            go.transform.localScale = node.Scale;
            if (node.Mesh != null)
            {
                go.AddComponent<MeshFilter>().sharedMesh = node.Mesh;
                var renderer = go.AddComponent<MeshRenderer>();
                if (node.Materials != null) renderer.materials = node.Materials;
            }
            foreach (var child in node.Children) Instantiate(child, go.transform);
        }
        #endregion

        #region Fields
        /// <summary>
        /// The scenes, each given as its list of root nodes (filled by the loader).
        /// </summary>
        internal readonly List<List<Node>> m_Scenes = new List<List<Node>>();
        #endregion

        /// <summary>
        /// A node of a scene: name, local transform, optional mesh with materials, children.
        /// </summary>
        internal sealed class Node
        {
            internal string Name;
            internal Vector3 Position = Vector3.zero;
            internal Quaternion Rotation = Quaternion.identity;
            internal Vector3 Scale = Vector3.one;
            internal Mesh Mesh;
            internal Material[] Materials;
            internal readonly List<Node> Children = new List<Node>();
        }
    }
}
