// Stand-in for GLTFast.GltfImport (glTFast package): holds the scenes of an imported glTF model as node trees and
// builds GameObjects (with mesh filters and renderers for mesh nodes) from a scene on request. Binary glTF (.glb)
// files are read with SharpGLTF and turned into Unity's left-handed space (x mirrored) as glTFast does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Gltf = SharpGLTF.Schema2;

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
        /// Reads a binary glTF file: its scenes, node transforms, meshes (all triangle primitives of a mesh merged
        /// into one) and base colour materials. False, with nothing loaded, when the bytes are no valid glTF.
        /// </summary>
        public Task<bool> LoadGltfBinary(byte[] bytes)
        {
            Gltf.ModelRoot model;
            try
            {
                model = Gltf.ModelRoot.ParseGLB(new ArraySegment<byte>(bytes));
            }
            catch (Exception e)
            {
                Debug.LogError("glTF file could not be read: " + e.Message);
                return Task.FromResult(false);
            }
            var meshes = new Dictionary<Gltf.Mesh, (Mesh, Material[])>();
            foreach (var scene in model.LogicalScenes)
            {
                var roots = new List<Node>();
                foreach (var node in scene.VisualChildren) roots.Add(ReadNode(node, meshes));
                m_Scenes.Add(roots);
            }
            return Task.FromResult(true);
        }

        private static Node ReadNode(Gltf.Node source, Dictionary<Gltf.Mesh, (Mesh, Material[])> meshes)
        {
            var t = source.LocalTransform.GetDecomposed();
            var node = new Node
            {
                Name = source.Name,
                Position = new Vector3(-t.Translation.X, t.Translation.Y, t.Translation.Z),
                Rotation = new Quaternion(t.Rotation.X, -t.Rotation.Y, -t.Rotation.Z, t.Rotation.W),
                Scale = new Vector3(t.Scale.X, t.Scale.Y, t.Scale.Z)
            };
            if (source.Mesh != null)
            {
                if (!meshes.TryGetValue(source.Mesh, out var built)) meshes[source.Mesh] = built = ReadMesh(source.Mesh);
                (node.Mesh, node.Materials) = built;
            }
            foreach (var child in source.VisualChildren) node.Children.Add(ReadNode(child, meshes));
            return node;
        }

        /// <summary>
        /// One mesh from all triangle primitives (x mirrored, winding reversed, v flipped) and the first
        /// primitive's material colour.
        /// </summary>
        private static (Mesh, Material[]) ReadMesh(Gltf.Mesh source)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uv = new List<Vector2>();
            var triangles = new List<int>();
            foreach (var primitive in source.Primitives)
            {
                // Points and lines have no triangles to draw.
                if (primitive.DrawPrimitiveType < Gltf.PrimitiveType.TRIANGLES) continue;
                int offset = vertices.Count;
                var positions = primitive.GetVertexAccessor("POSITION")?.AsVector3Array();
                if (positions == null) continue;
                var normalData = primitive.GetVertexAccessor("NORMAL")?.AsVector3Array();
                var uvData = primitive.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                for (int i = 0; i < positions.Count; i++)
                {
                    vertices.Add(new Vector3(-positions[i].X, positions[i].Y, positions[i].Z));
                    normals.Add(normalData == null ? Vector3.zero : new Vector3(-normalData[i].X, normalData[i].Y, normalData[i].Z));
                    uv.Add(uvData == null ? new Vector2(0f, 0f) : new Vector2(uvData[i].X, 1f - uvData[i].Y));
                }
                foreach (var (a, b, c) in primitive.GetTriangleIndices())
                {
                    triangles.Add(offset + a);
                    triangles.Add(offset + c);
                    triangles.Add(offset + b);
                }
            }
            var mesh = new Mesh { name = source.Name, vertices = vertices.ToArray(), normals = normals.ToArray(), uv = uv.ToArray() };
            mesh.triangles = triangles.ToArray();
            var material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            var gltfMaterial = source.Primitives.Count > 0 ? source.Primitives[0].Material : null;
            var baseColor = gltfMaterial?.FindChannel("BaseColor")?.Color ?? System.Numerics.Vector4.One;
            material.name = gltfMaterial?.Name;
            material.color = new Color(baseColor.X, baseColor.Y, baseColor.Z, baseColor.W);
            return (mesh, new[] { material });
        }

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
